/*
 * Binds the render and capture effects panels to this program's entries for the current default
 * endpoints, and rebinds them whenever the default changes. The enumerator's notification queues
 * SetEndpointsToDD on the page's dispatcher, and Dispose detaches that handler so the page stops
 * following default changes. The save button acts only on the render panel's endpoint.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CoreAudioApi;
using RalreTra;

namespace ClapGUI
{
    /// <summary>
    /// Shows the effect models of the default playback and recording endpoints, and follows
    /// the defaults when they change.
    /// </summary>
    public partial class EffectsPage : UserControl, IDisposable
    {
        private AudioEndpoints _allEndpoints;
        /// <summary>
        /// Kept for the page's lifetime, since its default-device notification is what keeps the
        /// panels current.
        /// </summary>
        private MMDeviceEnumerator _mmDeviceEnumerator = new MMDeviceEnumerator();
        private bool _disposed = false;

        public EffectsPage(ref AudioEndpoints AllEndpoints, MainWindow mainWindow)
        {
            InitializeComponent();

            _allEndpoints = AllEndpoints;
            _mmDeviceEnumerator.OnDefaultDeviceChangedNotification += new AudioDefaultDeviceChangedDelegate(DefaultDeviceChangedNotificationHandler);
            SetEndpointsToDD();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _mmDeviceEnumerator.OnDefaultDeviceChangedNotification -= new AudioDefaultDeviceChangedDelegate(DefaultDeviceChangedNotificationHandler);
                _disposed = true;
            }
        }

        private void SetEndpointsToDD()
        {
            // GetDefaultDevice gives null when there is no default or it is not in the collection,
            // which leaves that panel with no DataContext.
            RenderEffectsPanel.DataContext = _allEndpoints.GetDefaultDevice(EDataFlow.eRender);
            CaptureEffectsPanel.DataContext = _allEndpoints.GetDefaultDevice(EDataFlow.eCapture);
        }

        private void DefaultDeviceChangedNotificationHandler(AudioDefaultDeviceChangedData data)
        {
            // BeginInvoke queues the rebinding on the dispatcher that owns the panels, so
            // DataContext is set on the panels' own thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(SetEndpointsToDD));
        }

        private void SaveCustomPresetButton_Click(object sender, RoutedEventArgs e)
        {
            AudioEndpoint audioEndpoint = RenderEffectsPanel.DataContext as AudioEndpoint;
            // Null when the render panel has no default endpoint bound.
            if (audioEndpoint != null)
            {
                audioEndpoint.EQEffect.SaveCustomPreset();
            }
        }
    }
}
