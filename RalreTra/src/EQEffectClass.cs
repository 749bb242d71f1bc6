using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel; // for INotifyPropertyChanged
using CoreAudioApi; // for MMDevice and others


namespace RalreTra
{
    /// <summary>
    /// Binds one render device's equalizer effect for the UI. When the effect is not found, EQAPO
    /// and EQBands stay null, and only Exists, Enabled and SelectedPresetName can be read,
    /// returning false, false and an empty string.
    /// </summary>
    public class EQEffectClass: INotifyPropertyChanged {
        #region Class attributes
        // to implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set while a preset name is assigned because of a gain edit or a save. The
        /// SelectedPresetName setter then skips reloading the preset, which would overwrite the
        /// band gains.
        /// </summary>
        private bool                _callbackInProgress;

 
        #region Private Attributes
        // private variables for properties
        MMDevice                    _mmDevice;
        CLEQAPO                     _EQAPO;
        EQBandsClass                _EQBands;
        ObservableCollection<string> _presetNames = new ObservableCollection<string>();
        string                      _selectedPresetName;
        bool                        _exists;
        bool                        _enabled;
        #endregion

        #endregion


        #region Properties
        public void OnPropertyChanged(string name) {
            if (PropertyChanged != null)
               PropertyChanged(this, new PropertyChangedEventArgs(name));


        }

        #region Access functions
	    public MMDevice TheMMDevice {
		    get { return _mmDevice;}
		    set { _mmDevice = value;}
	    }

        private CLEQAPO EQAPO {
            get { return _EQAPO; }
            set { _EQAPO = value; }
        }

	    public EQBandsClass EQBands {
		    get { return _EQBands;}
		    set { _EQBands = value; OnPropertyChanged("EQBands");}
	    }

	    public ObservableCollection<string> PresetNames {
		    get { return _presetNames;}
		    set { _presetNames = value; OnPropertyChanged("PresetNames");}
	    }

	    /// <summary>
	    /// The getter reads the name from the effect object, not from _selectedPresetName, so the
	    /// UI shows whatever the band setters or a save last wrote.
	    /// </summary>
	    public string SelectedPresetName {
		    get {
			    if (EQAPO != null)
				    return EQAPO.CurrentPresetName;
			    else
				    return String.Empty;
		    }
		    set {
			    _selectedPresetName = value;
                // Loading a preset reassigns every band gain. Each change calls
                // EQEffect_PropertyChanged, which sets this property again with the flag set, so
                // the reload does not repeat.
                if (!_callbackInProgress) {
                    EQAPO.LoadPreset(_selectedPresetName);
                    EQBands.RefreshBandGains();
                }
                OnPropertyChanged("SelectedPresetName");
            }
	    }

	    public bool Exists {
		    get { return _exists;}
		    set { _exists = value; OnPropertyChanged("Exists");}
	    }
	    public bool Enabled {
		    get {
			    if (EQAPO == null)
				    return false;
			    else
				    return EQAPO.Enabled;
		    }
		    set {
			    _enabled = value;
			    EQAPO.Enabled = value;
			    OnPropertyChanged("Enabled");
		    }
	    }

        #endregion
        #endregion

        #region Constructors

        public EQEffectClass(MMDevice mmDevice) {
            TheMMDevice = mmDevice;

            // Every member used below needs the effect object, so for capture devices or devices
            // without the effect nothing else is set up.
            if (DetermineCLEQExistance(mmDevice)) {
                // create the CLEQAPO object which provides an interface to the all-purpose CL EQ APO registry format
                _EQAPO = new CLEQAPO(mmDevice);

                // create the EQBandsClass which provides observable EQBandClass objects
                int numBands = 10;
                _EQBands = new EQBandsClass(this.TheMMDevice, numBands, ref _EQAPO);
                // listen for this property being changed
                for (int i=0; i < numBands; i++) {
                    // Subscribing before InitializeProperties means the gains loaded there already
                    // refresh SelectedPresetName.
                    EQBands.EQBands[i].PropertyChanged += new PropertyChangedEventHandler(EQEffect_PropertyChanged);
                }

                // fill the observable preset list
                InitializeProperties();

                TestOfTheDay();

                // Set last, so the gain assignments made during InitializeProperties only notify
                // the UI and are not written back through UpdatePreset.
                EQBands.DoneInitializing = true;

            }

            
        }

        // called when a band's gain has been modified
        // this modified our current preset, which may have
        // been another preset or the custom one
        // we need to modify our preset name to
        // reflect that we've entered the custom band gains
        void EQEffect_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // For an edit from the UI, the band setter has already renamed the preset to "Custom".
            // Reading the name back with the flag set only notifies the UI. Loading it here would
            // discard the edit.
            if (e.PropertyName == "Gain") {
                _callbackInProgress = true;
                SelectedPresetName = EQAPO.CurrentPresetName;
                _callbackInProgress = false;
            }
        }


        #endregion

        #region Methods
        /// <summary>
        /// "Custom" always comes last, after the stored presets. If a read throws, the list keeps
        /// the names added so far and construction continues.
        /// </summary>
        private void InitializeProperties() {
            try {

                // first load up the observable Preset Name list from the CLAPO
                ArrayList alPresetNames = EQAPO.GetPresetNames();
                foreach (string presetName in alPresetNames) {
                    this.PresetNames.Add(presetName);
                }
                this.PresetNames.Add("Custom");

                // first we set our current preset to whatever's in the registry
                EQAPO.LoadPreset(EQAPO.CurrentPresetName);
                EQBands.RefreshBandGains();

            } catch (Exception) {
            }
        }

        // this function is called when the save button is clicked
        // it stores the current preset under the custom preset
        // name, and sets the current preset to the custom preset's data
        public void SaveCustomPreset() {

            if (EQAPO != null) {

                // Store first, then switch the name with the flag set, so "Custom" is not loaded
                // back over the gains just saved.
                EQAPO.StoreCustomPreset(true);

                _callbackInProgress = true;
                // set our current preset name to the custom one, since we just saved it
                SelectedPresetName = "Custom";
                _callbackInProgress = false;
            }

        }

        private void TestOfTheDay() {
        }

        /// <summary>
        /// Exists is set true only on a match and otherwise keeps its default false. The v2 chain
        /// layout is checked before the v1 layout, which holds a single CLSID.
        /// </summary>
        private bool  DetermineCLEQExistance(MMDevice mmDevice) {
            if (EDataFlow.eCapture == mmDevice.DataFlow) {
                // the EQ Effect doesn't support capture devices
                this.Exists = false;
    		    return false;
            }
            bool retval = false;

            // go through each bit of this device's ID.
            // there are two things we know about it.
            //        it begins with a stupid header
            //        it's different than the end of the
            //        registry path to the device.  we can replace
            //        the "static prefix" with an empty string,
            //        and we'll be only left with the path objects
            //        we care about.
            // once we're done we can look for the registry entry
            // that will tell us whether or not this device has
            // the EQ installed.
            string staticPrefix = "{0.0.0.00000000}.";
            // IDs without this prefix are not looked up and count as not installed. Removing the
            // prefix turns an ID such as "{0.0.0.00000000}.{id}" into "{id}", the device key under
            // MMDevices\Audio\Render. Replace removes every occurrence.
            if (mmDevice.ID.StartsWith(staticPrefix)) {
                string csFXCLSID_of_SYSFX_PREMIX_of_DEVICE;
                string device = mmDevice.ID.Replace(staticPrefix, null);
                string fx_properties_key = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio\\Render\\" + device + "\\FxProperties";
                int chainID = 0;
                bool ret = false;

                // we're gonna check if we're installed in v2 first, so we need to make
                // sure we figure out the right GUID for the default SYSFX_PREMIX
                ret = TelneRia.CRegistryIO.ReadDWORD(Microsoft.Win32.Registry.LocalMachine, fx_properties_key, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, out chainID);
                if (ret) {
                    int numAPOs = 0;
                    string path = "Software\\Brinovel\\APO\\ChainAPO\\LFX\\" + chainID;

                    // obtain the number of APOs contained in this service chain
                    ret = TelneRia.CRegistryIO.ValueCount(Microsoft.Win32.Registry.LocalMachine, path, out numAPOs);

                    // Values are named "0", "1" and so on, up to the value count minus one, and
                    // each holds a CLSID. The == comparison is exact and case-sensitive.
                    for (int i = 0; i < numAPOs; i++) {
                        // read the string
                        ret = TelneRia.CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, path, i.ToString(), out csFXCLSID_of_SYSFX_PREMIX_of_DEVICE);
                        if (ret) {
                            if (csFXCLSID_of_SYSFX_PREMIX_of_DEVICE == BindingDefines.csUserEqualizer_SYSFX_PREMIX_CLSID) {
                                this.Exists = true;
                                return true;
                            }
                        }
                    }
                }

                // Now check v1
                // v1 SYSFX_PREMIX GUID
                ret = TelneRia.CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, fx_properties_key, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, out csFXCLSID_of_SYSFX_PREMIX_of_DEVICE);
                if (ret) {
                    if (csFXCLSID_of_SYSFX_PREMIX_of_DEVICE == BindingDefines.csUserEqualizer_SYSFX_PREMIX_CLSID) {
                        this.Exists = true;
                        return true;
                    }
                }
            }

            return retval;
        }
        #endregion
    }
}
