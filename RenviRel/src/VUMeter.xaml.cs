/*
 * Drives a meter level from one of two sources and reports each change through PropertyChanged.
 * While UseMasterVolume is true, a DispatcherTimer polls the default playback endpoint's peak
 * level into MeterLevelScalar, and endpoint volume notifications write the master volume into that
 * same property. When it is false, changes to the Value dependency property are copied into
 * MeterLevelScalar instead. Each write to MeterLevelScalar recomputes PeakThresholdHit against
 * PeakThreshold. Loaded and Unloaded start and stop the timer and attach and detach the volume
 * notification, so a meter outside its window holds neither.
 */
namespace RenviRel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using CoreAudioApi;

    /// <summary>
    /// Interaction logic for Vumeter.xaml
    /// </summary>
    public partial class VUMeter : UserControl, INotifyPropertyChanged
    {
        #region Globals

        private float _meterLevelScalar = 0.0f;

        private MMDevice _defaultRenderDevice = null;

        /// <summary>
        /// Backing store for the PropertyChanged event; the accessors below update it without a
        /// lock.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this._propertyChanged;

                PropertyChangedEventHandler comparand;

                // Builds the combined delegate from a snapshot and stores it only if the field
                // still holds that snapshot. If another thread changed the field in the meantime,
                // CompareExchange returns the newer value and the loop retries with it, so no
                // concurrent subscription is lost.
                do
                {
                    comparand = handler;

                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);

                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, value2, comparand);
                }
                while (handler != comparand);
            }

            remove
            {
                PropertyChangedEventHandler handler = this._propertyChanged;

                PropertyChangedEventHandler comparand;

                // Same retry loop as add. Removing a handler that was never added leaves the
                // delegate unchanged, and removing the last one leaves the field null.
                do
                {
                    comparand = handler;

                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);

                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, value2, comparand);
                }
                while (handler != comparand);
            }
        }

        #endregion

        #region Public Properties

        public float MeterLevelScalar
        {
            get { return _meterLevelScalar; }
            set
            {
                _meterLevelScalar = value;

                // Each level write, from either source, recomputes the flag with the inclusive
                // test. With PeakThreshold 0.8, a level of exactly 0.8 sets it true.
                PeakThresholdHit = MeetsOrExceedsPeakThreshold(value, false);

                OnPropertyChanged("MeterLevelScalar");
                OnPropertyChanged("PeakThresholdHit");
            }
        }

        private float _peakThreshold;
        public float PeakThreshold
        {
            get { return _peakThreshold; }
            set
            {
                // Only stores the value. PeakThresholdHit is not recomputed until the next
                // MeterLevelScalar write.
                _peakThreshold = value;

                OnPropertyChanged("PeakThreshold");
            }
        }

        private bool _peakThresholdHit = false;

        public bool PeakThresholdHit
        {
            get { return _peakThresholdHit; }
            set
            {
                _peakThresholdHit = value;

                OnPropertyChanged("PeakThresholdHit");
            }
        }

        // VUMeter properties
        private Point _origin = new Point(160, 297);
        /// <summary>
        /// These settings, like Origin above, are plain properties that are only stored and
        /// announced through PropertyChanged. Unlike Value, they are not dependency properties, so
        /// they can serve as a binding source but not as a binding target or style setter.
        /// </summary>
        private bool _useDropShadowEffect = true;
        private DropShadowEffect _meterDropShadowEffect = new DropShadowEffect();
        private double _radius = 233;

        private double _thetaLeft = 124;
        private double _thetaRight = 60.8;

        /// <summary>
        /// Gets or sets whether or not the meter will appear with a DropShadowEffect
        /// </summary>
        public bool UseDropShadowEffect
        {
            get { return _useDropShadowEffect; }
            set
            {
                _useDropShadowEffect = value;
                OnPropertyChanged("UseDropShadowEffect");
            }
        }

        /// <summary>
        /// Gets or sets the DropShadowEffect to be applied to the meter
        /// </summary>
        public DropShadowEffect MeterDropShadowEffect
        {
            get { return _meterDropShadowEffect; }
            set
            {
                _meterDropShadowEffect = value;
                OnPropertyChanged("MeterDropShadowEffect");
            }
        }

        /// <summary>
        /// Interval for the polling timer
        /// </summary>
        DispatcherTimer _pollingTimer = new DispatcherTimer();
        public int PollingIntervalMs
        {
            // The cast truncates, so an interval of 2.7 ms reads back as 2.
            get
            {
                // return it as a whole number, just for display
                return (int)_pollingTimer.Interval.TotalMilliseconds;
            }
            set
            {
                if (_pollingTimer != null)
                {
                    // SetupPollingTimer sets the interval back to 1 ms, so a value set here is
                    // lost whenever UseMasterVolume is set to true.
                    _pollingTimer.Interval = TimeSpan.FromMilliseconds(value);
                    OnPropertyChanged("PollingIntervalMs");
                }
            }
        }

        /// <summary>
        /// Gets or sets the left bound (in degrees) of the VUMeter
        /// </summary>
        public double ThetaLeft
        {
            get { return _thetaLeft; }
            set
            {
                _thetaLeft = value;
                OnPropertyChanged("ThetaLeft");
            }
        }

        /// <summary>
        /// Gets or sets the right bound (in degrees) of the VUMeter
        /// </summary>
        public double ThetaRight
        {
            get { return _thetaRight; }
            set
            {
                _thetaRight = value;
                OnPropertyChanged("ThetaRight");
            }
        }

        /// <summary>
        /// Gets or sets the (x, y) cartesian coordinates of the 'pivot' of the needle,
        /// e.g. the seat of the polar coordinate system
        /// </summary>
        public Point Origin
        {
            get { return _origin; }
            set
            {
                _origin = value;
                OnPropertyChanged("Origin");
            }
        }

        /// <summary>
        /// Gets or sets the radius of the VUMeter
        /// </summary>
        public double Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                OnPropertyChanged("Radius");
            }
        }

        #endregion

        #region Constructors

        // VUMeter constructor
        public VUMeter()
        {
            InitializeComponent();

            _meterDropShadowEffect.Direction = 180;
            _meterDropShadowEffect.ShadowDepth = 10;

            // UseMasterVolume starts true, so a new meter always polls and always looks for the
            // default playback device.
            if (UseMasterVolume)
            {
                // The timer starts before the device lookup, so it runs even when no endpoint is
                // found. Its ticks then do nothing because _defaultRenderDevice stays null.
                SetupPollingTimer();

                MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator();
                try
                {
                    _defaultRenderDevice = deviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                    _defaultRenderDevice.AudioEndpointVolume.OnVolumeNotification += new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // No playback endpoint: the meter has no master volume to show.
                }
            }

            this.Loaded += new RoutedEventHandler(VUMeter_Loaded);
            this.Unloaded += new RoutedEventHandler(VUMeter_Unloaded);
        }

        #endregion

        #region Static Constructors

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                                        typeof(float),
                                        typeof(VUMeter),
                                        new PropertyMetadata(new PropertyChangedCallback(ValuePropertyChanged)));

        #endregion

        #region Static Methods

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered with VUMeter as owner, so d is a VUMeter. While
            // UseMasterVolume is true the new Value is dropped, and switching to false later does
            // not replay it: the meter keeps its last level until Value changes again. Setting
            // Value to the value it already holds does not raise this callback.
            VUMeter vu = d as VUMeter;
            if (vu.UseMasterVolume == false)
                vu.MeterLevelScalar = (float)e.NewValue;
        }

        #endregion

        #region Public Properties
        bool _useMasterVolume = true;
        public bool UseMasterVolume
        {
            get { return _useMasterVolume; }
            set
            {
                _useMasterVolume = value;

                // Setting true, even when it already was true, resets the interval to 1 ms and
                // starts the timer, even on an unloaded meter. Setting false stops the timer but
                // leaves the volume notification attached; its handler checks this flag and
                // ignores the data.
                if (_useMasterVolume == true)
                {
                    SetupPollingTimer();
                }
                else if (_pollingTimer != null && _pollingTimer.IsEnabled)
                {
                    _pollingTimer.Stop();
                }

                OnPropertyChanged("UseMasterVolume");
            }
        }

        public float Value
        {
            get { return (float) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Public Methods

        private void SetupPollingTimer()
        {
            _pollingTimer.Interval = TimeSpan.FromMilliseconds(1);
            // Removing the Tick handler before adding it keeps repeated calls from stacking
            // handlers, which would make each tick read the device more than once.
            _pollingTimer.Tick -= new EventHandler(pollingTimer_Tick);
            _pollingTimer.Tick += new EventHandler(pollingTimer_Tick);
            _pollingTimer.Start();
        }

        /// <summary>
        /// bExceedsOnly selects the strict test: with PeakThreshold 0.5, a level of 0.5 passes only
        /// when it is false. The only caller here passes false.
        /// </summary>
        protected bool MeetsOrExceedsPeakThreshold(float fVal, bool bExceedsOnly)
        {
            bool fRet = false;
            if (bExceedsOnly)
            {
                fRet = (fVal > PeakThreshold);
            }
            else
            {
                fRet = (fVal >= PeakThreshold);
            }
            return fRet;
        }
        #endregion

        #region Events

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The first Content assignment, with null old content, passes; any later replacement
            // throws, so the content stays fixed once set.
            if (oldContent != null)
            {
                throw new InvalidOperationException("You can't change the Content of the VUMeter!");
            }
        }

        /// <summary>
        /// A meter taken out of its window stops polling and lets go of the device's volume
        /// notification, which would keep it alive; Loaded takes both up again when it comes back.
        /// </summary>
        private void VUMeter_Unloaded(object sender, RoutedEventArgs e)
        {
            _pollingTimer.Stop();
            if (_defaultRenderDevice != null)
            {
                _defaultRenderDevice.AudioEndpointVolume.OnVolumeNotification -= new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
            }
        }

        private void VUMeter_Loaded(object sender, RoutedEventArgs e)
        {
            if (UseMasterVolume)
            {
                // Restarts with the interval the timer already has. It does not call
                // SetupPollingTimer, so the Tick handler is not added again.
                _pollingTimer.Start();
            }
            if (_defaultRenderDevice != null)
            {
                // Removing first keeps the first Loaded from attaching it a second time.
                _defaultRenderDevice.AudioEndpointVolume.OnVolumeNotification -= new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
                _defaultRenderDevice.AudioEndpointVolume.OnVolumeNotification += new AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
            }
        }

        void pollingTimer_Tick(object sender, EventArgs e)
        {
            if (UseMasterVolume && _defaultRenderDevice != null)
            {
                // Each tick writes the current peak, which also recomputes PeakThresholdHit and
                // raises its change events every time.
                MeterLevelScalar = _defaultRenderDevice.AudioMeterInformation.MasterPeakValue;    
            }
        }

        protected void OnPropertyChanged(string info)
        {
            // Reading the delegate once into a local means a handler removed on another thread
            // after the null check cannot leave a null to call.
            PropertyChangedEventHandler handler = this._propertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        private void AudioEndpointVolume_OnVolumeNotification(AudioVolumeNotificationData data)
        {
            if (UseMasterVolume)
            {
                // Writes the endpoint's master volume into the same property the timer fills with
                // peak readings, so the next tick replaces it.
                MeterLevelScalar = data.MasterVolume;
            }
        }

        #endregion
    }
}
