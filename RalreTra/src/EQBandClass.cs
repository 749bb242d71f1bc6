// to implement INotifyPropertyChanged
using System.ComponentModel;

using CoreAudioApi; // for MMDevice and enums

namespace RalreTra {
    /// <summary>
    /// One band's gain, read from and written to the shared effect's current preset at index
    /// BandNum.
    /// </summary>
    public class EQBandClass : INotifyPropertyChanged {
        #region Class Attributes

        #region Private Attributes
        // private variables for properties
        private MMDevice    _mmDevice;
        /// <summary>
        /// Set through EQBandsClass.DoneInitializing. Until it is true, the Gain setter writes
        /// nothing to the effect and only raises the notification.
        /// </summary>
        public bool         _doneInitializing=false;

        // to implement INotifyPropertyChanged
        public event PropertyChangedEventHandler    PropertyChanged;
        private bool _enableCustomPresetNameChange = true;

        CLEQAPO             _EQAPO;
        uint                _bandNum;
        double              _gain;
        #endregion


        #endregion

        #region Properties
        public void OnPropertyChanged(string name) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }


        #region Access functions

        internal EQBandClass(MMDevice mmDevice, uint bandNum, ref CLEQAPO eqApo) {
            _mmDevice = mmDevice;
            BandNum = bandNum;
            _EQAPO = eqApo;
        }

        /// <summary>
        /// True by default. RefreshBandGains clears it while copying stored gains, so those
        /// assignments keep the loaded preset's name.
        /// </summary>
        public bool EnableCustomPresetNameChange {
            // if we are initializing, this should be false so
            // we don't turn our preset to custom due to our initial
            get {
                return _enableCustomPresetNameChange;
            }
            set {
                _enableCustomPresetNameChange = value;
            }
        }

        private CLEQAPO EQAPO {
            get { return _EQAPO; }
            set { _EQAPO = value; }
        }


        public uint BandNum {
            get { return _bandNum; }
            set { _bandNum = value; OnPropertyChanged("BandNum"); }
        }

        public double Gain {
            // Reads the preset every time rather than _gain.
            get { 

                // this occurs when switching to gain slope or space
                // for which we don't have our 10 gain bands locally
                if ((EQAPO.CurrentPreset == null) ||
                    (EQAPO.CurrentPreset.Bands[BandNum] == null)) {
                    return 0;
                }

                return EQAPO.CurrentPreset.Bands[BandNum].Gain; 
            }
            set { 
                _gain = value; 

                // The gain is written and the preset updated before the name changes to "Custom".
                // The notification comes last, so EQEffect_PropertyChanged already reads the new
                // name.
                if (_doneInitializing) {

                    // set the current preset's band gain to this new value
                    EQAPO.CurrentPreset.Bands[BandNum].Gain = value;

                    // after modifying a property in this preset, 
                    // this performs a "manual update" which is stored
                    // determined by CLEQAPO::PresetUpdatingModes.
                    EQAPO.UpdatePreset();

                    // if the band gain was modified by the GUI, we need to
                    // signal that we are custom now
                    if (EnableCustomPresetNameChange) {
                        EQAPO.CurrentPresetName = "Custom";
                    }
                }
                OnPropertyChanged("Gain"); 
            }
        }
        #endregion Access Functions
        #endregion
    }
}
