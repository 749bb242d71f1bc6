/*
 * Shows the render audio endpoints from a shared collection, keeps the view's current item as the
 * selected device, and drives two VU meters from its peak levels. The constructor points the XAML
 * CollectionViewSource at the endpoint collection, filters it to render devices, binds the meters
 * to LeftChannelLevel and RightChannelLevel, and subscribes to enumerator notifications. Device
 * notifications queue their work on the Dispatcher before touching the collection or the view. A
 * DispatcherTimer polls peak values only while the current device is active. Selection changes
 * pause the timer or resume it, and unloading discards it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RenviRel;
using System.Windows.Controls.Primitives;
using CoreAudioApi;
using System.Windows.Threading;
using System.ComponentModel;
using RalreTra;

namespace ClapGUI
{
    /// <summary>
    /// Interaction logic for PlaybackPage.xaml
    /// </summary>
    public partial class PlaybackPage : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Comes from the "myRenderCVS" resource. The state-change handler casts its Source to
        /// ObservableCollection&lt;AudioEndpoint&gt;, so the collection passed to the constructor
        /// must be of that type.
        /// </summary>
        private System.Windows.Data.CollectionViewSource _myRenderCVS;
        /// <summary>
        /// CurrentItem on this view is the "current endpoint" read by the timer, the balance button
        /// and the set-default click.
        /// </summary>
        private System.ComponentModel.ICollectionView    _view;

        /// <summary>
        /// Null means stopped. A non-null timer may also be paused, with IsEnabled false, after
        /// selecting an inactive device.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _pollingTimer;

        /// <summary>
        /// Gates StartPollingTimer. It is refreshed from the selected endpoint's ActiveState.
        /// </summary>
        private bool _bIsCurrentDeviceActive;
        /// <summary>
        /// Set as the constructor's last step, so SelectionChanged ignores selection events raised
        /// while the view is being built.
        /// </summary>
        private bool _bInitComplete;

        private bool _disposed;

        private MainWindow _mainWindow;

        private MMDeviceEnumerator _mmDeviceEnumerator = new MMDeviceEnumerator();

        private float _leftChannelLevel;
        public float LeftChannelLevel
        {
            get { return _leftChannelLevel; } 
            set
            {
                // The setter raises PropertyChanged even when the value is unchanged, so every
                // timer tick reaches the bound meter.
                _leftChannelLevel = value;
                OnPropertyChanged("LeftChannelLevel");
            }
        }

        private float _rightChannelLevel;
        public float RightChannelLevel
        {
            get { return _rightChannelLevel; }
            set
            {
                _rightChannelLevel = value;
                OnPropertyChanged("RightChannelLevel");
            }
        }
        
        public void DefaultDeviceChangedNotificationHandler(AudioDefaultDeviceChangedData data)
        {
            // Only render-flow changes are handled; capture default changes are ignored.
            // SetCurrentEndpointToDD always asks for the multimedia role.
            if(data.DataFlow == EDataFlow.eRender)
            {
                SetCurrentEndpointToDD();
            }
        }

        /// <summary>
        /// Reacts to a device's state change by adding, replacing or removing its entry in the
        /// shared collection. The catch only guards queueing the work. Exceptions thrown inside the
        /// queued lambda surface later on the Dispatcher, not here.
        /// </summary>
        protected void DeviceStateChangedNotificationHandler(AudioDeviceStateChangedData data)
        {
            {
                String deviceId = data.DeviceId;

                bool bIsRegVolCallbacks = false;

                try
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {

                        MMDeviceEnumerator enumerator2 = new MMDeviceEnumerator();
                        MMDevice dev = enumerator2.GetDevice(deviceId);

                        if (dev != null)
                        {

                            if (dev.DataFlow == EDataFlow.eRender)
                            {
                                ObservableCollection<AudioEndpoint> AudioEndpointsCollection = (ObservableCollection<AudioEndpoint>)_myRenderCVS.Source;

                                // Returns the entry's index, or -1 when the device isn't listed.
                                // It also sets bIsRegVolCallbacks, which decides whether an
                                // existing entry is rebuilt.
                                int result = AudioEndpoints.IsInCollection(ref dev, ref AudioEndpointsCollection, out bIsRegVolCallbacks);

                                if (dev.State == EDeviceState.DEVICE_STATE_ACTIVE)
                                {
                                    if(result == -1) // Its a brand new device benig added for the first time.
                                    {
                                        AudioEndpoint ep = new AudioEndpoint(dev);
                                        AudioEndpointsCollection.Add(ep);
                                    }
                                    else if(!bIsRegVolCallbacks)
                                    {
                                        // A listed entry is replaced by a fresh AudioEndpoint,
                                        // which is appended at the end of the collection. When the
                                        // flag is true, the existing entry is kept untouched.
                                        AudioEndpointsCollection.RemoveAt(result);
                                        AudioEndpoint ep = new AudioEndpoint(dev);
                                        AudioEndpointsCollection.Add(ep);
                                    }
                                    
                                }
                                else if (dev.State == EDeviceState.DEVICE_STATE_NOTPRESENT) 
                                {
                                    // Only NOTPRESENT removes an entry. Other inactive states
                                    // leave it listed.
                                    if (result != -1)
                                    {
                                        AudioEndpointsCollection.RemoveAt(result);
                                    }
                                }
                                
                            } //EDataFlow.eRender
                        }                                   
                    }));               
                }
                catch (System.Exception ex)
                {
                   
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name)); 
            }
        }

        /// <summary>
        /// Order matters: InitializeComponent creates leftVuMeter and rightVuMeter before the
        /// bindings use them. The view must exist before the default device is selected. Setting
        /// _bInitComplete last keeps SelectionChanged inert until then.
        /// </summary>
        public PlaybackPage(ref AudioEndpoints AllEndpoints, MainWindow mainWindow)
        {
            InitializeComponent();

            _mainWindow = mainWindow;

            _myRenderCVS = this.FindResource("myRenderCVS") as System.Windows.Data.CollectionViewSource;
            _myRenderCVS.Source = AllEndpoints;
            _view = _myRenderCVS.View;

            _mmDeviceEnumerator.OnDefaultDeviceChangedNotification += new AudioDefaultDeviceChangedDelegate(DefaultDeviceChangedNotificationHandler);
            _mmDeviceEnumerator.OnDeviceStateChangedNotification += new AudioDeviceStateChangedDelegate(DeviceStateChangedNotificationHandler);

            AddFiltering();

            SetupVuMeterBindings();

            // This only queues work, so the next line reads the view's current item as it stands
            // before the default device is selected.
            SetCurrentEndpointToDD();

            SetCurrentDeviceActiveState();

            // Does nothing unless the device read above is active.
            StartPollingTimer();

            _bInitComplete = true;
        }

        ~PlaybackPage()
        {
            Dispose(false);
        } 

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets _disposed. A second call, or the finalizer's call, changes nothing more.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// Queued on the Dispatcher. It looks up the default multimedia render device and makes the
        /// entry with the same ID current. If there is no render endpoint, or no entry matches, the
        /// current item stays as it was. It does not refresh _bIsCurrentDeviceActive or the timer.
        /// </summary>
        private void SetCurrentEndpointToDD()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                MMDeviceEnumerator enumerator2 = new MMDeviceEnumerator();
                MMDevice dev;
                try
                {
                    dev = enumerator2.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // No render endpoint: there is no default to select.
                    return;
                }

                if (_view != null)
                {
                    foreach (AudioEndpoint ep in _view.SourceCollection)
                    {
                        if (dev.ID == ep.ID)
                        {
                            _view.MoveCurrentTo(ep);
                            break;
                        }
                    }
                }

            }));
        }

        /// <summary>
        /// A null current item leaves the flag at its previous value.
        /// </summary>
        private void SetCurrentDeviceActiveState()
        {
            var current_ep = (AudioEndpoint)_view.CurrentItem;
            if (current_ep == null)
            {
                return;
            }

            _bIsCurrentDeviceActive = current_ep.ActiveState;
        }

        /// <summary>
        /// The bindings use this control as their source, so meter updates depend on the
        /// PropertyChanged events raised by the level setters.
        /// </summary>
        private void SetupVuMeterBindings()
        {
            // setting up Binding for left channel VU meter.
            var leftBinding = new System.Windows.Data.Binding("LeftChannelLevel");
            leftBinding.Source = this;
            BindingOperations.SetBinding(leftVuMeter, VUMeter.ValueProperty, leftBinding);

            // setting up Binding for right channel VU meter.
            var rightBinding = new System.Windows.Data.Binding("RightChannelLevel");
            rightBinding.Source = this;
            BindingOperations.SetBinding(rightVuMeter, VUMeter.ValueProperty, rightBinding);
        }

        private void StartPollingTimer()
        {
            // Stopping first ensures only one timer is ever attached to pollingTimer_Tick.
            if (_bIsCurrentDeviceActive)
            {
                // Any existing timer is stopped and dropped before a new one is created. An
                // inactive device leaves any existing timer untouched.
                StopPollingTimer();
                _pollingTimer = new DispatcherTimer();
                _pollingTimer.Interval = TimeSpan.FromMilliseconds(ClapDefines.cPollingIntervalMs);
                _pollingTimer.Tick += new EventHandler(pollingTimer_Tick);
                _pollingTimer.Start();
            }
        }

        private void StopPollingTimer()
        {
            if(_pollingTimer != null)
            {
                _pollingTimer.Stop();
                // A null _pollingTimer is what SelectionChanged uses to decide between resuming
                // and creating a timer.
                _pollingTimer = null;
            }            
        }
      
        private void AddFiltering()
        {
            _myRenderCVS.Filter += new FilterEventHandler(ShowOnlyRenderDevices_Filter);
        }

        /// <summary>
        /// Items that aren't AudioEndpoint leave e.Accepted unchanged.
        /// </summary>
        private void ShowOnlyRenderDevices_Filter(Object sender, FilterEventArgs e)
        {
            AudioEndpoint theEndpoint = e.Item as AudioEndpoint;
            if (theEndpoint != null)
            {
                if (theEndpoint.IsRender())
                {
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        #region Events

        private void pollingTimer_Tick(object sender, EventArgs e)
        {
            // A paused timer, or one already discarded, skips the update.
            if(_pollingTimer != null && _pollingTimer.IsEnabled)
            {
                var current_ep = (AudioEndpoint)_view.CurrentItem;
                if(current_ep == null)
                {
                    return; // we can't do anything if we didn't get
                            // an endpoint object. 
                }
                var theCurrentDevice = current_ep.MMDevice;

                // For PeakValues [0.5, 0.25], the left level becomes 0.5 and the right 0.25. A
                // single-channel device updates only the left level, so the right level keeps its
                // last value.
                LeftChannelLevel = (float)theCurrentDevice.AudioMeterInformation.PeakValues[0];
                if(theCurrentDevice.AudioMeterInformation.PeakValues.Count >= 2)
                {
                    RightChannelLevel = (float)theCurrentDevice.AudioMeterInformation.PeakValues[1];
                }               
            }            
        }


        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            MMDevice dev = enumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);

            var current_ep = (AudioEndpoint)_view.CurrentItem;
            var theCurrentDevice = current_ep.MMDevice;
            float masterVolume = theCurrentDevice.AudioMeterInformation.MasterPeakValue;

        }

        private void balanceButton_Click(object sender, RoutedEventArgs e)
        {
            var current_ep = (AudioEndpoint)_view.CurrentItem;
            if (current_ep == null)
            {
                return;
            }
            // Opens modally for the current endpoint. Nothing here runs until the window closes.
            BalanceWindow win = new BalanceWindow(current_ep);

            win.ShowDialog();
        }

        private void thePlaybackPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var pb = sender as PlaybackPage;
                
                // The timer is started only when the page is visible and the current device is
                // active.
                if (pb.IsVisible)
                {
                    if (_bIsCurrentDeviceActive)
                    {
                        StartPollingTimer();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void thePlaybackPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the timer entirely, so the next Loaded or SelectionChanged creates a new one.
            StopPollingTimer();
        }

        private void PlaybackDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_bInitComplete)
                {
                    // The first selection has no removed item and is ignored. Default selection is
                    // handled by SetCurrentEndpointToDD instead.
                    if (e.RemovedItems.Count == 0)
                    {
                        return;
                    }

                    var box = (sender as ListBox);

                    var removedItem = (AudioEndpoint)e.RemovedItems[0];
                    var selectedItem = box.SelectedItem as AudioEndpoint;
                    if (removedItem != null && selectedItem != null)
                    {
                        // Selecting an inactive device pauses the existing timer rather than
                        // discarding it. Selecting an active device resumes a paused timer or,
                        // when _pollingTimer is null, creates one.
                        _bIsCurrentDeviceActive = selectedItem.ActiveState;

                        if (!_bIsCurrentDeviceActive)
                        {
                            if (_pollingTimer != null)
                            {
                                _pollingTimer.IsEnabled = false;
                            }
                        }
                        else if (_bIsCurrentDeviceActive)
                        {
                            if (_pollingTimer != null)
                            {
                                _pollingTimer.IsEnabled = true;
                            }
                            else
                            {
                                StartPollingTimer();
                            }
                        }

                    }                    
                }
            }
            catch(Exception ex)
            {

            }
        }

        private void ActiveDevice_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var current_ep = (AudioEndpoint)_view.CurrentItem;
            if (current_ep == null)
            {
                return;
            }
            // Makes the current endpoint the system default for the multimedia role, through the
            // main window's controller.
            _mainWindow.m_micBoostController.SetDefaultDevice(current_ep.MMDevice, ERole.eMultimedia);
        }

        private void OnTodButton_Click(object sender, RoutedEventArgs e)
        {
            throw new Exception("Zoinks!");
        }
        #endregion       

    }
}
