using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;
using RalreTra;
using TelneRia;
using CoreAudioApi;
using DraneVia;
using RenviRel;


namespace ClapGUI
{
	public partial class RecordingPage : System.Windows.Controls.UserControl, IDisposable, INotifyPropertyChanged
	{

	#region Class Data

		private CollectionViewSource _myCaptureCVS;
        private ICollectionView _view;
		private MMDeviceEnumerator _mmDeviceEnumerator = new MMDeviceEnumerator();
        private DispatcherTimer _pollingTimer = null;
        private bool _disposed = false;
		private DraneVia.SoundRecorder m_streamOnlyRecorder;
		private bool _bIsCurrentDeviceActive = false;
		private bool _bInitComplete = false;
		private MainWindow _mainWindow;
		private float _leftChannelLevel;
		private float _rightChannelLevel;

	#endregion


	#region Public API

		/// <summary>
		/// Constructor - The constructor runs on the UI thread since it is
		/// created from the main thread.
		/// </summary>
		public RecordingPage(ref AudioEndpoints AllEndpoints, MainWindow mainWindow)
            : base()
        {
            InitializeComponent();

			_mainWindow = mainWindow;
			_myCaptureCVS = this.FindResource("myCaptureCVS") as CollectionViewSource;
			_myCaptureCVS.Source = AllEndpoints;
			_view = _myCaptureCVS.View;

			// Setup Device Enumeration Notification
			_mmDeviceEnumerator.OnDefaultDeviceChangedNotification += new AudioDefaultDeviceChangedDelegate(DefaultDeviceChangedNotificationHandler);
			_mmDeviceEnumerator.OnDeviceStateChangedNotification += new AudioDeviceStateChangedDelegate(DeviceStateChangedNotificationHandler);
			AddFiltering();
			SetCurrentEndpointToDD();
			SetupVuMeterBindings();
			SetCurrentDeviceActiveState();
			_bInitComplete = true;
		}
	#endregion

	#region Public properties

		/// <summary>
		/// Bound to the left VU meter in SetupVuMeterBindings; each set raises PropertyChanged so
		/// the meter redraws on every tick.
		/// </summary>
		public float LeftChannelLevel
		{
			get { return _leftChannelLevel; }      
			set
			{
				_leftChannelLevel = value;
				OnPropertyChanged("LeftChannelLevel");
			}
		}

		public float RightChannelLevel
		{
			get { return _rightChannelLevel; }
			set
			{
				_rightChannelLevel = value;
				OnPropertyChanged("RightChannelLevel");
			}
		}
	#endregion

	#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

	#endregion

	#region IDisposable Support

		~RecordingPage()
		{
			Dispose(false);
		}

		public void Dispose()
		{
            Dispose(true);
            GC.SuppressFinalize(this);
		}

        /// <summary>
        /// Cleanup
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The finalizer path only marks the object disposed; the timer, session and event
                // handler are released only through Dispose().
                if (disposing)
                {
                    StopPollingTimer();
                    StopAudioSession();
					// Removes this page's handler from the main window's event so the main window
					// no longer calls into a disposed page.
					_mainWindow.m_micBoostController.OnAudioEndpointPropertyChanged -= MicBoostAudioEndpointPropertyChangedHandler;
				}
            }

            _disposed = true;
        }

	#endregion

	#region Protected methods

        private void DefaultDeviceChangedNotificationHandler(AudioDefaultDeviceChangedData data)
        {
            if (data.DataFlow == EDataFlow.eCapture)
                SetCurrentEndpointToDD();

        }

        protected void DeviceStateChangedNotificationHandler(AudioDeviceStateChangedData data)
        {
            // We receive NotSupported, Active, Unplugged, and Disconnected
            String strDeviceId = data.DeviceId;            

			bool bIsRegVolCallbacks = false;
            try
            {
                // The collection is bound to the ListBox through the CollectionViewSource, so it
                // must only change on the UI thread; the update is queued and runs later.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
                {
					// Why create a new MMDeviceEnumerator object here?
					// Because we may have removed the audio endpoint from the ObservableCollection
					MMDeviceEnumerator mmDeviceEnumerator = new MMDeviceEnumerator();
                    MMDevice device = mmDeviceEnumerator.GetDevice(strDeviceId);
                    if (device != null && device.DataFlow == EDataFlow.eCapture)
                    {
                        ObservableCollection<AudioEndpoint> observableCapture = (ObservableCollection<AudioEndpoint>)_myCaptureCVS.Source;
                        // -1 means the device is not in the list; the out flag tells whether the
                        // listed entry has volume callbacks registered.
                        int idx = AudioEndpoints.IsInCollection(ref device, ref observableCapture, out bIsRegVolCallbacks);
                        if (device.State == EDeviceState.DEVICE_STATE_ACTIVE)
                        {
                            if (idx == (-1))
                            {
                                AudioEndpoint audioEndpoint = new AudioEndpoint(device);
                                observableCapture.Add(audioEndpoint);
                            }
                            // On Windows 7, we may get a Active notification, when the device is already in the list
                            // if the device was disabled, then enabled, and finally the configuration has that device listed.
							//
							// NOTE: As of Windows 7 Final there is a different notification now for the on demand vs profile scenario.
                            else if (!bIsRegVolCallbacks)
                            {
                                // An entry without registered volume callbacks is replaced with a
                                // fresh AudioEndpoint at the end of the list rather than kept.
                                observableCapture.RemoveAt(idx);
                                AudioEndpoint audioEndpoint = new AudioEndpoint(device);
                                observableCapture.Add(audioEndpoint);
                            }
                        }
                        else if (device.State == EDeviceState.DEVICE_STATE_NOTPRESENT)
                        {
                            if (idx != (-1))
                            {
                                observableCapture.RemoveAt(idx);
                            }
                        }
                    }
                }
                ));
            }
            catch (Exception)
            {
            }

        }

        private void CaptureDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_view == null)
                    return;

				// Runs on every selection change, including those raised during
				// InitializeComponent before _bInitComplete is set.
				InitializeBoostLevels();

				// Important: We have to also check the _bInitComplete flag since InitializeComponent fires the SelectionChanged event.
				if (_bInitComplete && e.RemovedItems.Count > 0)
                {
                    ListBox listBox = sender as ListBox;
                    AudioEndpoint removedAudioEndpoint = (AudioEndpoint)e.RemovedItems[0];
					AudioEndpoint currentAudioEndpoint = listBox.SelectedItem as AudioEndpoint;
                    if (removedAudioEndpoint != null && currentAudioEndpoint != null)
                    {
						_bIsCurrentDeviceActive = currentAudioEndpoint.ActiveState;
						if (!_bIsCurrentDeviceActive)
						{
							StopPollingTimer();
							StopAudioSession();
						}
						else if (_bIsCurrentDeviceActive)
						{
							// Kill the prior timer and logic audio interface
							StopPollingTimer();
							StopAudioSession();
							// Now start the newly selected device
							RecordingPage recordingPage = this;
							// The session and timer only start while the page is visible; Loaded
							// starts them later otherwise.
							if (recordingPage != null && recordingPage.IsVisible && _bIsCurrentDeviceActive)
							{
								StartAudioSession();
								StartPollingTimer();
							}
						}
                    }
                }
            }
            catch (Exception)
            {
            }
        }

		private void boostSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
			// This assumes a device was selected
			AudioEndpoint audioEndpoint = (AudioEndpoint)_view.CurrentItem;
			if (audioEndpoint == null)
				return;
			String friendlyName = audioEndpoint.Name;
			// The slider snaps to ticks, so with a range of 0 to 30 and an increment of 10 only 0,
			// 10, 20 and 30 reach the device.
			float boost = (float)e.NewValue;
			int hr = _mainWindow.m_micBoostController.SetMicBoostLevel(audioEndpoint.MMDevice, boost);
			// The stored level changes only when the device accepted the new value.
			if (hr == 0)
			{
				// It worked, update our documented level.
				audioEndpoint.BoostLevelDb = boost;
			}
        }

        void pollingTimer_Tick(object sender, EventArgs e)
        {
            // A tick already queued when the timer was stopped still arrives, so the enabled check
            // drops it.
            if (_pollingTimer != null && _pollingTimer.IsEnabled)
            {
                // Poll Current Audio Endpoint, get the peak meter values, and do something with it
				AudioEndpoint audioEndpoint = (AudioEndpoint)_view.CurrentItem;
				if (audioEndpoint == null)
					return;
				MMDevice device = audioEndpoint.MMDevice;
                try
                {
					// Index 0 is read unconditionally; the right level is only updated for two or
					// more channels, so a mono device leaves it at its last value.
					LeftChannelLevel = device.AudioMeterInformation.PeakValues[0];
					if (device.AudioMeterInformation.PeakValues.Count >= 2)
					{
						RightChannelLevel = device.AudioMeterInformation.PeakValues[1];
					}
                }
                catch (Exception)
                {
                }
            }
            
        }

        private void SetCurrentEndpointToDD()
        {
            // Queued, so during construction this runs only after the constructor returns.
            // SetCurrentDeviceActiveState in the constructor therefore reads the item that was
            // current before the default device is selected.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
            {
                MMDeviceEnumerator mmDeviceEnumerator = new MMDeviceEnumerator();
                MMDevice device;
                try
                {
                    device = mmDeviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // No capture endpoint: there is no default to select.
                    return;
                }

				if (_view != null)
				{
					foreach(AudioEndpoint audioEndpoint in _view.SourceCollection)
					{
						if (device.ID == audioEndpoint.ID)
						{
							// With IsSynchronizedWithCurrentItem the ListBox selection follows, so
							// SelectionChanged fires and its session handling applies.
							_view.MoveCurrentTo(audioEndpoint);
							break;
						}
					}
				}
            }
            ));
        }

		private void SetCurrentDeviceActiveState()
		{
			// This assumes a device was selected
			AudioEndpoint audioEndpoint = (AudioEndpoint)_view.CurrentItem;
			if (audioEndpoint == null)
				return;

			_bIsCurrentDeviceActive = audioEndpoint.ActiveState;

		}	// SetCurrentDeviceActiveState()


		
		private unsafe void InitializeBoostLevels()
		{
			// This assumes a device was selected
			AudioEndpoint audioEndpoint = (AudioEndpoint)_view.CurrentItem;
			if (audioEndpoint == null)
				return;
			String friendlyName = audioEndpoint.Name;
			float fMinBoost = 0.0f;
			float fMaxBoost = 0.0f;
			float fIncBoost = 0.0f;
			float currentBoostLevel = 0.0f;
			int hr = _mainWindow.m_micBoostController.GetMicBoostLevelRange(audioEndpoint.MMDevice, &fMinBoost, &fMaxBoost, &fIncBoost);
			Thickness leftThickness = LeftVUMeterGrid.Margin;
			Thickness rightThickness = RightVUMeterGrid.Margin;

			// NOTE: Hide the right vumeter if the device is mono (only one channel)
			if (audioEndpoint.IsRegisteredForVolumeCallbacks)
			{
				if (audioEndpoint.EndpointChannelLevels.Count == 1)
				{
					RightVUMeterGrid.Visibility = System.Windows.Visibility.Hidden;
					LeftVUMeterLabel.Visibility = System.Windows.Visibility.Hidden;
					// Since we hid the right vu meter, need to readjust the left meter over some:
					leftThickness.Left = 520;
					LeftVUMeterGrid.Margin = leftThickness;
				}
				else
				{
					RightVUMeterGrid.Visibility = System.Windows.Visibility.Visible;
					LeftVUMeterLabel.Visibility = System.Windows.Visibility.Visible;
					leftThickness.Left = 420;
					LeftVUMeterGrid.Margin = leftThickness;
				}
			}


			// NOTE: When at 0, 0 --> This device doesn't work.
			if (hr == 0) // Since the call succeeds even if they are both 0's.
			{
				// This device doesn't support mic boosting.
				if (0.0f == fMinBoost && 0.0f == fMaxBoost)
				{
					BoostGrid.Visibility = System.Windows.Visibility.Hidden;
					// With the boost row hidden, the meters move up from a top margin of 185 to
					// 15.
					leftThickness.Top = 15;
					rightThickness.Top = 15;
					LeftVUMeterGrid.Margin = leftThickness;
					RightVUMeterGrid.Margin = rightThickness;
					// Returning here skips reading the current level and registering boost
					// notifications for a device with no boost range.
					return;
				}
				else
				{
					BoostGrid.Visibility = System.Windows.Visibility.Visible;
					leftThickness.Top = 185;
					rightThickness.Top = 185;
					LeftVUMeterGrid.Margin = leftThickness;
					RightVUMeterGrid.Margin = rightThickness;
					audioEndpoint.MinBoostDb = fMinBoost;
					audioEndpoint.MaxBoostDb = fMaxBoost;
					audioEndpoint.IncBoostDb = fIncBoost;

					// Changing Minimum or Maximum can coerce Value and raise ValueChanged, which
					// calls SetMicBoostLevel.
					boostSlider.Minimum = fMinBoost;
					boostSlider.Maximum = fMaxBoost;
					boostSlider.TickFrequency = fIncBoost;
					boostSlider.LargeChange = fIncBoost;
				}
			}

			hr = _mainWindow.m_micBoostController.GetCurrentMicBoostLevel(audioEndpoint.MMDevice, &currentBoostLevel);
			if (hr == 0)
			{
				audioEndpoint.BoostLevelDb = currentBoostLevel;
				// Setting Value raises ValueChanged, which writes the level just read back to the
				// device.
				boostSlider.Value = currentBoostLevel;
			}

			// Register this device for changes in boost level for this device.
			if (!_mainWindow.m_micBoostController.IsDeviceRegistered(audioEndpoint.MMDevice))
			{
				// One handler serves every registered device, so it is attached only once.
				_mainWindow.m_micBoostController.OnAudioEndpointPropertyChanged -= MicBoostAudioEndpointPropertyChangedHandler;
				_mainWindow.m_micBoostController.OnAudioEndpointPropertyChanged += MicBoostAudioEndpointPropertyChangedHandler;
				hr = _mainWindow.m_micBoostController.RegisterMicBoostLevelNotifications(audioEndpoint.MMDevice);
			}

		}	// InitializeBoostLevels()


		
		private void SetupVuMeterBindings()
		{
			Binding left = new Binding("LeftChannelLevel");
			left.Source = this;
			BindingOperations.SetBinding(leftVuMeter, VUMeter.ValueProperty, left);

			Binding right = new Binding("RightChannelLevel");
			right.Source = this;
			BindingOperations.SetBinding(rightVuMeter, VUMeter.ValueProperty, right);
		}	// SetupVuMeterBindings()


	#endregion

	#region Private methods

		private void StartPollingTimer()
		{
			// No timer is created for an inactive device, so _pollingTimer stays null and
			// StopPollingTimer does nothing.
			if(_bIsCurrentDeviceActive)
			{
				_pollingTimer = new DispatcherTimer();
				// A 1 ms interval asks for ticks as often as the dispatcher will run them.
				_pollingTimer.Interval = TimeSpan.FromMilliseconds(ClapDefines.cPollingIntervalMs);
				_pollingTimer.Tick += new EventHandler(pollingTimer_Tick);
				_pollingTimer.Start();
			}
		}	// StartPollingTimer()


		
		private void StopPollingTimer()
		{
			if (_pollingTimer != null)
			{
				_pollingTimer.Stop();
				_pollingTimer = null;
			}
		}	// StopPollingTimer()


		
		private void AddFiltering()
		{
			_myCaptureCVS.Filter += new FilterEventHandler(ShowOnlyCaptureDevices_Filter);
		}	// AddFiltering()


		
		/// <summary>
		/// Items that are not AudioEndpoint leave Accepted unchanged.
		/// </summary>
		private void ShowOnlyCaptureDevices_Filter(object sender, FilterEventArgs e)
		{
			AudioEndpoint audioEndpoint = e.Item as AudioEndpoint;
			if (audioEndpoint != null)
			{
				if (audioEndpoint.IsCapture())
				{
					e.Accepted = true;
				}
				else
				{
					e.Accepted = false;
				}
			}
		}	// ShowOnlyCaptureDevices_Filter()


		
		private void TestButton_Click(object sender, RoutedEventArgs e)
		{
		}

		

		// Show the Balance Window.
		private void balanceButton_Click(object sender, RoutedEventArgs e)
		{
			AudioEndpoint audioEndpoint = (AudioEndpoint)_view.CurrentItem;
			if (audioEndpoint == null)
				return;
			BalanceWindow balanceWindow = new BalanceWindow(audioEndpoint);
			balanceWindow.ShowDialog();

		}	// balanceButton_Click()



		// We get this even if the device is not yet selected.

		private void MicBoostAudioEndpointPropertyChangedHandler(uint dwSenderProcessId, ValueType guidEventContext)
		{
			// Volume events are ignored; any other property change reloads the boost range and
			// level on the UI thread.
			if ((Guid)guidEventContext != TelneRiaDefines.MitaRixVolumeGuid)
			{
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
				{
					InitializeBoostLevels();
				}
				));
			}
		}	// MicBoostAudioEndpointPropertyChangedHandler()



		private void theCapturePage_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				RecordingPage temp = sender as RecordingPage;
				if (temp.IsVisible && _bIsCurrentDeviceActive)
				{
					StartAudioSession();
					StartPollingTimer();
				}
			}
			catch (Exception)
			{
			}

		}	// theCapturePage_Loaded()



		private void theCapturePage_Unloaded(object sender, RoutedEventArgs e)
		{
			StopPollingTimer();
			StopAudioSession();

		}	// theCapturePage_Unloaded()



		// Used to create our LSPP Sound Session (ie TelneRia++) w/o recording.
		protected void StartAudioSession()
		{
			// An existing recorder is reused, so a repeated start does not create a second one.
			if (m_streamOnlyRecorder == null)
			{
				m_streamOnlyRecorder = new DraneVia.SoundRecorder();
			}
			m_streamOnlyRecorder.StartRecording(false, true);
		}	// StartAudioSession()



		private void StopAudioSession()
		{
			if (m_streamOnlyRecorder != null)
			{
				// Stopped before it is disposed; clearing the field makes the next
				// StartAudioSession build a new recorder.
				m_streamOnlyRecorder.StopRecording();
				m_streamOnlyRecorder.Dispose();
				m_streamOnlyRecorder = null;
			}
		}	// StopAudioSession()



		private void recordButton_Checked(object sender, RoutedEventArgs e)
		{
		}	// recordButton_Checked()




		private void recordButton_Unchecked(object sender, RoutedEventArgs e)
		{
		}	// recordButton_Unchecked()




		private void ActiveDevice_MouseUp(object sender, MouseButtonEventArgs e)
		{
			AudioEndpoint audioEndpoint = (AudioEndpoint)_view.CurrentItem;
			if (audioEndpoint == null)
				return;

			// Kill the audio session for the current device before switching to a new one.
			StopAudioSession();

            _mainWindow.m_micBoostController.SetDefaultDevice(audioEndpoint.MMDevice, ERole.eMultimedia);

			// Restart the new default device
			StartAudioSession();
		}	// ActiveDevice_MouseUp()


	#endregion


	}	// RecordingPage()

}	// ClapGUI
