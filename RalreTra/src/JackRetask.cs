using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace RalreTra
{
    /// <summary>
    /// Tracks the jack state, shows the headphone/line-in popup when a plug is inserted, and passes
    /// the chosen device type to the plug detect object. It also exposes bindable state through
    /// PropertyChanged.
    /// </summary>
    public class JackRetask : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        #region Data Members and Properties
        private PropertyChangedEventHandler mPropertyChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { mPropertyChangedEvent += value; }
            remove { mPropertyChangedEvent -= value; }
        }
        public void OnPropertyChanged(string name)
        {
            if (mPropertyChangedEvent != null)
            {
                mPropertyChangedEvent(this, new PropertyChangedEventArgs(name));
            }
        }

        private IntPtr _pPlugDetectEventHandle;
        private BackgroundWorker _bgwPlugDetectAsyncThread;
        private string _sDriverControlClassKey;
        private RegistryChangeMonitor _oRegistryChangeMonitor;
        private PlugDetect _oPlugDetectObject = new PlugDetect();
        private TelneRia.CRegistryIO _crioRegistryObject = new TelneRia.CRegistryIO();

        private int _iCodec;
        private string _sJackInsertedKey;
        private string _sDriverKeyForPlugState;

        /// <summary>
        /// True when the jack retask enable value is present in the registry, whatever that value
        /// is.
        /// </summary>
        private bool _exists = false;
        public bool Exists
        {
            get { return _exists; }
            set
            { _exists = value; OnPropertyChanged("Exists"); }
        }

        private bool _enabled = false;
        public bool Enabled
        {
            get { return _enabled; }
            set
            { _enabled = value; OnPropertyChanged("Enabled"); }
        }

        private double _popupHorizontalOffset;
        public double PopupHorizontalOffset
        {
            get { return _popupHorizontalOffset; }
            set
            { _popupHorizontalOffset = value; OnPropertyChanged("PopupHorizontalOffset"); }
        }

        private double _popupVerticalOffset;
        public double PopupVerticalOffset
        {
            get { return _popupVerticalOffset; }
            set
            { _popupVerticalOffset = value; OnPropertyChanged("PopupVerticalOffset"); }
        }

        private bool _popupIsOpen = false;
        public bool PopupIsOpen
        {
            // The popup reports open only while popups are allowed, so clearing AllowPopupVisible
            // hides an open popup without changing _popupIsOpen.
            get { return _allowPopupVisible && _popupIsOpen; }
            set
            {
                // When the popup closes, start waiting in the background
                // for the next plug event.
                if (_allowPopupVisible && (false == value))
                {
                    // The wait is started before _popupIsOpen changes, and only on a set to false;
                    // setting true, as the worker does after an insertion, never starts a second
                    // wait.
                    WaitForPlugEvent();
                }
                _popupIsOpen = value;
                // This is to ensure that the dependant property "IsKeyboardFocusWithin"
                // is calculated prior to updating the display correctly. The dependant
                // property is important to ensure this window does and always has focus
                // unless the monitor system changes its state.  The dependant property
                // "IsKeyboardFocusWithin" depends on the click through property of this
                // window which is changed as a result of the popup being visible.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    // Update the Popup Is Open property on the Windows UI Thread
                    OnPropertyChanged("PopupIsOpen");
                }));
            }
        }

        private bool _isPluggedIn = false;
        public bool IsPluggedIn
        {
            get { return _isPluggedIn; }
            set
            { _isPluggedIn = value; OnPropertyChanged("IsPluggedIn"); }
        }

        private bool _allowPopupVisible = false;
        public bool AllowPopupVisible
        {
            get { return _allowPopupVisible; }
            set
            {
                // The registry is written before the field, so the stored choice is kept for the
                // next start.
                TelneRia.RegKey oRegKey = new TelneRia.RegKey(BindingRegKeys.cmJackRetaskPopupVisible);
                oRegKey.WriteKey(value);
                _allowPopupVisible = value; OnPropertyChanged("AllowPopupVisible");
            }
        }

        private bool _deviceIsHP = false;
        public bool DeviceIsHP
        {
            get { return _deviceIsHP; }
            set
            {
                if (value)
                {
                    // Need to make sure the other is false
                    _deviceIsLineIn = false;
                    SetCurrentDeviceType("Headphones");
                }
                _deviceIsHP = value;
                OnPropertyChanged("DeviceIsHP");
            }
        }

        private bool _deviceIsLineIn = false;
        public bool DeviceIsLineIn
        {
            get { return _deviceIsLineIn; }
            set
            {
                if (value)
                {
                    // Need to make sure the other is false
                    _deviceIsHP = false;
                    SetCurrentDeviceType("Line In");
                }
                _deviceIsLineIn = value;
                OnPropertyChanged("DeviceIsLineIn");
            }
        }
        #endregion

        public JackRetask(int iCodec)
        {
            _iCodec = iCodec;
            InitializeJackRetaskClass(_iCodec);
        }

        public void InitializeJackRetaskClass(int iCodec)
        {
            // Determine the correct Text Device Type
            if (4210 == iCodec)         // 28E-C-MIC2
            {
                _sJackInsertedKey = "n05HpLiJackInserted";
            }
            else if (4213 == iCodec)    // 28U-C-MIC2
            {
                _sJackInsertedKey = "n04HpLiJackInserted";
            }
            else
            {
                // the audio codec is not 28u or 28e (should never happen, but return anyway)
                return;
            }

            // Determine if Retask has been implemented for this product
            // before wasting time looking for the driver key.
            if (DetermineJRExistance())
            {
                object oJackRetaskEnable = null;
                TelneRia.RegKey oBindingRegKey = new TelneRia.RegKey(BindingRegKeys.cmJackRetaskEnable);
                // The same key decides both existence and enable: it must be present, and its
                // value must convert to true.
                if (TelneRia.CRegistryIO.ReadKey(oBindingRegKey, out oJackRetaskEnable))
                {
                    Enabled = Convert.ToBoolean(oJackRetaskEnable);
                }
                else
                    Enabled = false;
            }

            if (Enabled)
            {
                // Init the Plug Detect SwDevice and Waves objects
                // Create the event that reports back when a jack
                // has been inserted. initialize output parameter
                InitializePlugDetectSequence();
                // Init the plug detect device type object used to determine
                // if a Headphone or Line-in jack has been inserted
                GetCurrentDeviceType();
                // Find the right driver key to watch to determine the current
                // plug state for the jack.
                GetDriverRegKeyForPlugState();
                GetPlugState();
                // Initialize the Popup Visible Boolean value
                DetermineJackRetaskPopupVisible();
                // Do not Start the Popup if the Event Handle is 0
                if (_pPlugDetectEventHandle != IntPtr.Zero)
                {
                    if (AllowPopupVisible && IsPluggedIn)
                    {
                        PopupIsOpen = true;
                        InitUnplugMonitor();
                    }
                    else
                    {
                        // Closing the popup here is what starts the first background wait for an
                        // insertion; if popups are not allowed, no wait is started.
                        PopupIsOpen = false;
                    }
                }
            }
        }

        private bool DetermineJRExistance()
        {
            bool bJRExists = false;
            object oJackRetaskEnable = null;
            TelneRia.RegKey oBindingRegKey = new TelneRia.RegKey(BindingRegKeys.cmJackRetaskEnable);
            if (TelneRia.CRegistryIO.ReadKey(oBindingRegKey, out oJackRetaskEnable))
            {
                Exists = true;
                bJRExists = true;
            }
            else
                Exists = false;

            return bJRExists;
        }

        private bool DetermineJackRetaskPopupVisible()
        {
            bool bAllow = false;
            object oAllowPopupVisible = null;
            TelneRia.RegKey oBindingRegKey = new TelneRia.RegKey(BindingRegKeys.cmJackRetaskPopupVisible);
            if (TelneRia.CRegistryIO.ReadKey(oBindingRegKey, out oAllowPopupVisible))
            {
                // The field is written directly so that loading the value does not write it back
                // to the registry through the property setter.
                _allowPopupVisible = Convert.ToBoolean(oAllowPopupVisible);
                bAllow = AllowPopupVisible;
            }
            else
                _allowPopupVisible = false;

            return bAllow;
        }

        public void InitializePlugDetectSequence()
        {
            int iRetVal = 0;
            int iRetCode = -1;
            IntPtr pEventHandle = IntPtr.Zero;

            // Initialize the Plug Detect SwDevice and Waves objects
            if (_oPlugDetectObject.Initialize())
            {
                // Create the event that reports back when a jack
                // has been inserted.
                pEventHandle = _oPlugDetectObject.CreateTheInsertionEvent();
            }
            // initialize output parameter
            if (pEventHandle != IntPtr.Zero)
            {
                iRetCode = _oPlugDetectObject.RegisterForEvent(pEventHandle, ref iRetVal);
            }

            // The handle is kept only when registration returns 0; otherwise it is closed and the
            // field stays zero, and device type calls, the wait and the popup are all skipped.
            if (0 == iRetCode)
                _pPlugDetectEventHandle = pEventHandle;
            else if (pEventHandle != IntPtr.Zero)
                _oPlugDetectObject.CloseEventHandle(pEventHandle);
        }
        
        public void GetDriverRegKeyForPlugState()
        {
            StringBuilder sbTempStr;
            string sTempStr = null;
            string sCS420xString = @"\cs420x";
            string sFinalString = "";
            int iNumOfDrivers = 0;

            // SYSTEM\CurrentControlSet\Control\Class\{4d36e96c-e325-11ce-bfc1-08002be10318}
            sbTempStr = new StringBuilder(string.Empty);
            _crioRegistryObject.SetDriverControlClassBaseKey();
            sbTempStr.Append(_crioRegistryObject.DriverControlClassBaseKey);
            // Get the number of drivers
            iNumOfDrivers = _crioRegistryObject.GetSubKeyCount(sbTempStr.ToString());
            // go to highest index (start at index 0 so need to subtract one from count)
            iNumOfDrivers--;

            for (Int32 i = iNumOfDrivers; i >= 0; i--)
            {
                // SYSTEM\CurrentControlSet\Control\Class\{4d36e96c-e325-11ce-bfc1-08002be10318}\0008
                sbTempStr = new StringBuilder(string.Empty);
                _crioRegistryObject.SetDriverControlClassBaseKey();
                sbTempStr.Append(_crioRegistryObject.DriverControlClassBaseKey);
                // Subkey names are four digits: 7 gives "\0007", 42 gives "\0042", 123 gives
                // "\0123"; an index of 1000 or more ends the search.
                if ((i >= 0) && (i < 10))
                {
                    sbTempStr.Append(@"\000");
                    sbTempStr.Append(i.ToString());
                }
                else if ((i > 9) && (i < 100))
                {
                    sbTempStr.Append(@"\00");
                    sbTempStr.Append(i.ToString());
                }
                else
                {
                    if ((i > 99) & (i < 1000))
                    {
                        sbTempStr.Append(@"\0");
                        sbTempStr.Append(i.ToString());
                    }
                    else
                        break;
                }

                // Append the cs420x key.
                sbTempStr.Append(sCS420xString);

                // Try to read the desired key.
                sTempStr = _crioRegistryObject.ReadBinaryValue(sbTempStr.ToString(), _sJackInsertedKey);

                // If it exists then this is the correct driver key.
                if (null != sTempStr)
                {
                    sFinalString = sbTempStr.ToString();
                    // This path stays relative and is used for value reads; the copy with
                    // BaseRegistryKey in front is the one the change monitor watches. If no driver
                    // matches, this stays null and _sDriverKeyForPlugState is set to an empty
                    // string.
                    this._sDriverControlClassKey = sFinalString;
                    //SYSTEM\CurrentControlSet\Control\Class\{4d36e96c-e325-11ce-bfc1-08002be10318}\0009\cs420x
                    sbTempStr = new StringBuilder(string.Empty);
                    sbTempStr.Append(_crioRegistryObject.BaseRegistryKey);
                    sbTempStr.Append(@"\");
                    sbTempStr.Append(sFinalString);
                    sFinalString = sbTempStr.ToString();
                    break;
                }
            }
            // write the registry path to the driver key that will be read to
            // determine plug state.
            this._sDriverKeyForPlugState = sFinalString;
        }

        public void InitUnplugMonitor()
        {
            if (_sDriverKeyForPlugState != null)
            {
                // get the current driver state -- need to know when it changes
                if (_oRegistryChangeMonitor == null)
                {
                    // Created only once; LAST_SET reports changes to values under the driver key.
                    _oRegistryChangeMonitor = new RegistryChangeMonitor(_sDriverKeyForPlugState, RegistryChangeMonitor.REG_NOTIFY_CHANGE.LAST_SET);
                    _oRegistryChangeMonitor.Changed += new RegistryChangeHandler(GetPlugStateHandler);
                    _oRegistryChangeMonitor.Start();
                }
            }
        }

        public void GetPlugStateHandler(Object sender, RegistryChangeEventArgs e)
        {
            string sTempStr;

            if ((_sDriverControlClassKey != "") && (_sDriverControlClassKey != null))
            {
                // Try to read the desired key.
                sTempStr = _crioRegistryObject.ReadBinaryValue(_sDriverControlClassKey, _sJackInsertedKey);

                // If it exists then this is the correct driver key.
                if (null != sTempStr)
                {
                    // Only an unplug ("0") is handled here; insertions arrive through the plug
                    // event wait. Closing the popup starts that wait again when popups are
                    // allowed.
                    if (sTempStr == "0")
                    {
                        IsPluggedIn = false;
                        PopupIsOpen = false;
                    }
                }
            }
        }

        public bool GetPlugState()
        {
            string sTempStr;
            bool bIsPluggedIn = false;

            if ((_sDriverControlClassKey != "") && (_sDriverControlClassKey != null))
            {
                // Try to read the desired key.
                sTempStr = _crioRegistryObject.ReadBinaryValue(_sDriverControlClassKey, _sJackInsertedKey);

                // If it exists then this is the correct driver key.
                if (null != sTempStr)
                {
                    // Values other than "0" and "1" leave IsPluggedIn unchanged and return false.
                    if (sTempStr == "0")
                    {
                        IsPluggedIn = false;
                    }
                    else if (sTempStr == "1")
                    {
                        IsPluggedIn = true;
                        bIsPluggedIn = true;
                    }
                }
            }

            return bIsPluggedIn;
        }

        public void GetCurrentDeviceType()
        {
            int iRetVal = 0;
            int iRetCode = -1;
            string sDeviceType = "";

            if (_pPlugDetectEventHandle != IntPtr.Zero)
            {
                iRetCode = _oPlugDetectObject.GetDeviceType(ref sDeviceType, ref iRetVal);
            }

            if (0 == iRetCode)
            {
                // Parse the device back and determine it's type;
                if (sDeviceType == "Headphones")
                {
                    // Setting through the property also passes the same type back to the driver
                    // via SetCurrentDeviceType.
                    DeviceIsHP = true;
                }
                else if (sDeviceType == "Line In")
                {
                    DeviceIsLineIn = true;
                }
                else
                {
                    // Any other reported type clears both flags.
                    DeviceIsHP = false;
                    DeviceIsLineIn = false;
                }
            }
        }

        public void SetCurrentDeviceType(string sDeviceType)
        {
            int iRetVal = 0;

            // Update the device type in the plug detect object.
            if ((sDeviceType != "") && (sDeviceType != null))
            {
                if (_pPlugDetectEventHandle != IntPtr.Zero)
                {
                    _oPlugDetectObject.SetDeviceType(sDeviceType, ref iRetVal);
                }
            }
        }

        public void WaitForPlugEvent()
        {
            // Setup the Background Worker once.
            if (_bgwPlugDetectAsyncThread == null)
            {
                _bgwPlugDetectAsyncThread = new BackgroundWorker();
                _bgwPlugDetectAsyncThread.DoWork += new DoWorkEventHandler(WorkerDoWork_WaitForPlugEvent);
                // Start the worker if it is not already running.
                if (!_bgwPlugDetectAsyncThread.IsBusy)
                {
                    _bgwPlugDetectAsyncThread.RunWorkerAsync();
                }
            }
            else
            {
                // Start the worker if it is not already running.
                if (!_bgwPlugDetectAsyncThread.IsBusy)
                {
                    _bgwPlugDetectAsyncThread.RunWorkerAsync();
                }
            }
        }

        public void WorkerDoWork_WaitForPlugEvent(Object sender, DoWorkEventArgs e)
        {
            // Starts non-zero so that without an event handle the worker ends without reporting an
            // insertion.
            UInt32 iWaitForEventRetCode = 1;

            if (_pPlugDetectEventHandle != IntPtr.Zero)
            {
                iWaitForEventRetCode = _oPlugDetectObject.WaitForObj(_pPlugDetectEventHandle);
            }

            // Zero is taken to mean the insertion event fired.
            if (iWaitForEventRetCode == 0x0)
            {
                IsPluggedIn = true;
                // This runs on the worker thread; PopupIsOpen raises its change on the Dispatcher,
                // so the popup update reaches the UI thread.
                PopupIsOpen = true;
            }
        }

        public void ExitJackRetask()
        {
            if (_oRegistryChangeMonitor != null)
            {
                _oRegistryChangeMonitor.Stop();
                _oRegistryChangeMonitor.Dispose();
            }
            _oRegistryChangeMonitor = null;
            _oPlugDetectObject.CloseEventHandle(_pPlugDetectEventHandle);
            // Zeroing the handle makes later device type calls and waits do nothing.
            _pPlugDetectEventHandle = IntPtr.Zero;
        }
    }
}
