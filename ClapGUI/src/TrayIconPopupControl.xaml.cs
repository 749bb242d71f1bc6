using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using RalreTra;
using CoreAudioApi;
using RenviRel;

namespace ClapGUI
{
    /// <summary>
    /// Interaction logic for TrayIconPopupControl.xaml
    /// </summary>
    public partial class TrayIconPopupControl : UserControl
    {
        private AudioEndpoint _defaultRenderEndpoint;

        /// <summary>
        /// Kept in a field for the control's lifetime, since this enumerator raises the
        /// default-device notifications handled below.
        /// </summary>
        private CoreAudioApi.MMDeviceEnumerator _mmde = new CoreAudioApi.MMDeviceEnumerator();

        #region Init
        public TrayIconPopupControl()
        {
            InitializeComponent();

            InitializeProperties();
        }

        private void InitializeProperties()
        {
            // Tray icon's volume control changes when the default device has changed, so listen for the event.
            _mmde.OnDefaultDeviceChangedNotification += this.OnDefaultDeviceChangedNotification;

            // Initialize default device's volume control.
            UpdateToDefaultDevice();
        }
        #endregion

        #region Audio Events
        /// <summary>
        /// Core Audio may raise this off the UI thread, so the rebinding is marshalled onto the
        /// dispatcher.
        /// </summary>
        void OnDefaultDeviceChangedNotification(AudioDefaultDeviceChangedData data)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                UpdateToDefaultDevice();
            }));
        }
        #endregion
        #region Audio Functions
        /// <summary>
        /// Binds GUI to the current default device.
        /// </summary>
        private void UpdateToDefaultDevice()
        {
            // FindResource throws if the key is missing; the null check covers only a null
            // resource value.
            AudioEndpoints endpoints = (AudioEndpoints)FindResource("allEndpoints");
            if (endpoints != null)
            {
                // Each call replaces the earlier bindings, so the controls always follow whichever
                // device is now the default.
                _defaultRenderEndpoint = endpoints.GetDefaultDevice(CoreAudioApi.EDataFlow.eRender);

                BindVolumeSliderToMasterVolume();
                BindEndpointNameToDefaultDeviceName();
                BindMuteToggleToCurrentDevice();
            }
        }
        /// <summary>
        /// Binds the Mute dialog above the volume control
        /// to the current endpoint.
        /// </summary>
        private void BindMuteToggleToCurrentDevice()
        {
            Binding binding = new Binding("IsMuted");
            binding.Source = _defaultRenderEndpoint;

            renderMuteToggleButton.SetBinding(ContentToggleButton.IsCheckedProperty, binding);

            // Bind "ActiveState" to whether endpoint is active or not.
            binding = new Binding("ActiveState");
            binding.Source = _defaultRenderEndpoint;

            // An inactive endpoint disables the mute toggle rather than hiding it.
            renderMuteToggleButton.SetBinding(ContentToggleButton.IsEnabledProperty, binding);
        }
        /// <summary>
        /// Binds the top dialog of the GUI to the endpoints's friendly name.
        /// </summary>
        private void BindEndpointNameToDefaultDeviceName()
        {
            Binding binding = new Binding("Name");
            binding.Source = _defaultRenderEndpoint;

            renderDefaultDeviceNameTB.SetBinding(TextBlock.TextProperty, binding);
        }
        /// <summary>
        /// Bind the volume control to endpoint's volume level property.
        /// </summary>
        private void BindVolumeSliderToMasterVolume()
        {
            Binding binding = new Binding("VolumeLevel");
            binding.Source = _defaultRenderEndpoint;
            // TwoWay so moving the slider writes VolumeLevel back to the endpoint, not just
            // displays it.
            binding.Mode = BindingMode.TwoWay;

            renderDefaultDeviceVolumeSlider.SetBinding(LightUpSlider.ValueProperty, binding);
        }
        #endregion
    }
}
