/*
 * Keeps a set of per-band gain objects that all share one CLEQAPO reference, with band numbers 0
 * through numBands-1. Setting DoneInitializing copies the flag to each band, and bands only write
 * gains into the preset after that. RefreshBandGains copies the current preset's gains into the
 * bands without renaming the preset to Custom.
 */
using System.Collections.ObjectModel;

// to implement INotifyPropertyChanged
using System.ComponentModel;


using CoreAudioApi; // for MMDevice and enums

namespace RalreTra {
    public class EQBandsClass : INotifyPropertyChanged {
        #region Class Attributes
        #region Private Attributes
        // private variables for properties
        private ObservableCollection<EQBandClass>   _EQBands = new ObservableCollection<EQBandClass>();
        MMDevice                                    _mmDevice;
        // to implement INotifyPropertyChanged
        public event PropertyChangedEventHandler    PropertyChanged;
        CLEQAPO                                     _EQAPO;
        private bool                                _doneInitializing;
        #endregion
        #endregion

        #region Properties
        public void OnPropertyChanged(string name) {
            if (PropertyChanged != null)
               PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region Access functions
        public ObservableCollection<EQBandClass>
            EQBands {
            get { return _EQBands; }
            set { _EQBands = value; OnPropertyChanged("EQBands"); }
        }

        private CLEQAPO EQAPO {
            get { return _EQAPO; }
            set { _EQAPO = value; }
        }

        public int
            NumBands {
            // The live count of the collection, so assigning a new collection through EQBands
            // changes it.
            get { return _EQBands.Count; }
        }

        public bool DoneInitializing {
            get { return _doneInitializing;}
            set { 
                _doneInitializing = value;
                // Only bands already in the collection get the flag; bands in a collection
                // assigned later keep their own values.
                foreach (EQBandClass band in EQBands) {
                    band._doneInitializing = value;
                }
            }
        }
        #endregion
        #endregion

        internal EQBandsClass(MMDevice mmDevice, int numBands, ref CLEQAPO eqApo) {
            _mmDevice = mmDevice;
            _EQAPO = eqApo;

            // Band numbers start at 0 so each one matches the preset's Bands index used in
            // RefreshBandGains; a numBands of zero or less creates no bands.
            for (uint i=0;i<numBands;i++) {
                _EQBands.Add(new EQBandClass(mmDevice, i, ref eqApo));
            }

        }

        // Called only when the preset
        // name changes in the outer EQ class
        // In this case, we are no longer custom
        internal void RefreshBandGains() {
         
            for (int i = 0; i < NumBands; i++) {
                // After initialization, setting Gain writes back to the preset, and without this
                // it would also rename the preset to Custom. The flag is restored right after so
                // GUI edits still switch to Custom.
                EQBands[i].EnableCustomPresetNameChange = false;
                EQBands[i].Gain = EQAPO.CurrentPreset.Bands[i].Gain;
                EQBands[i].EnableCustomPresetNameChange = true;
            }
        }
    }
}
