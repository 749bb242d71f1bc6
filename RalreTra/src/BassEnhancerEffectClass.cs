/*
 * Exposes a bass-enhancer audio effect on one audio endpoint as an object that raises
 * PropertyChanged, with an enabled state for each slot and five integer parameters shared by both
 * slots. Construction calls InitializeProperties, which uses DetermineCBEExistance to search the
 * registry for the effect's CLSID in the device's GFX or LFX chain, or in its pre-mix or post-mix
 * slot. Only on a match is a BassEnhancerAPOInterface created and initialized. Initialized gates
 * every parameter setter. Once it is set, each change updates the field, raises PropertyChanged
 * and is passed to the interface, and start-up loads the current values from the interface through
 * those setters.
 */
#region Using Directives
using System;
using System.ComponentModel;

using CoreAudioApi;
using TelneRia;
#endregion // Using Directives

namespace RalreTra
{
    #region BassEnhancerEffectClass Class

    public class BassEnhancerEffectClass : INotifyPropertyChanged
    {
        #region PropertyChanged event and OnPropertyChanged function

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first keeps the null check and the call on the same
            // reference, even if a handler is removed meanwhile.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion // PropertyChanged event and OnPropertyChanged function

        #region MMDevice related members

        private MMDevice _mmDevice;
        public MMDevice TheMMDevice
        {
            get { return _mmDevice; }
            set { _mmDevice = value; }
        }

        #endregion // MMDevice related members

        #region Exists related members
        bool _GFXExists;
        public bool GFXExists
        {
            get { return _GFXExists; }
            set
            {
                _GFXExists = value;
                // Exists is recalculated before this property's own notification, so listeners
                // receive the Exists change first and then GFXExists.
                Exists = LFXExists || GFXExists;
                OnPropertyChanged("GFXExists");
            } 
        }

        bool _LFXExists;
        public bool LFXExists
        {
            get { return _LFXExists; }
            set
            {
                _LFXExists = value;
                Exists = LFXExists || GFXExists;
                OnPropertyChanged("LFXExists");
            } 
        }

        bool _Exists;
        public bool Exists
        {
            get { return _Exists; }
            // There is no equality check, so every assignment raises PropertyChanged("Exists"),
            // including the one made each time either flag is set.
            set { _Exists = value; OnPropertyChanged("Exists"); }
        }
        #endregion // Exists related members

        #region Initialized related members
        /// <summary>
        /// Becomes true only when InitializeBassEnhancer returns something other than -1. While it
        /// is false, every parameter setter ignores its value.
        /// </summary>
        bool _initialized = false;
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }
        #endregion // Initialized related members

        #region Enabled state related members
        bool _GFXEnabledState;
        public bool GFXEnabledState
        {
            get { return _GFXEnabledState; }
            set
            {
                // An uninitialized object drops the value silently. The field, the listeners and
                // the interface, which may be null here, are all left alone.
                if (Initialized)
                {
                    _GFXEnabledState = value;
                    OnPropertyChanged("GFXEnabledState");
                    // The interface takes the state as an int: true becomes 1 and false becomes 0.
                    TheBassEnhancerAPOInterface.SetGFXEnableState(Convert.ToInt32(value));
                }
            }
        }

        bool _LFXEnabledState;
        public bool LFXEnabledState
        {
            get { return _LFXEnabledState; }
            set
            {
                if (Initialized)
                {
                    _LFXEnabledState = value;
                    OnPropertyChanged("LFXEnabledState");
                    TheBassEnhancerAPOInterface.SetLFXEnableState(Convert.ToInt32(value));
                }
            }
        }
        #endregion // Enabled state related members

        #region Frequency value related members
        int _Frequency;
        public int Frequency
        {
            get { return _Frequency; }
            set
            {
                // Like every parameter setter in this class, the value is stored and announced
                // before it is passed to the interface. A value assigned before initialization is
                // lost and not replayed later.
                if (Initialized)
                {
                    _Frequency = value;
                    OnPropertyChanged("Frequency");
                    TheBassEnhancerAPOInterface.SetFrequencyValue(value);
                }
            }
        }
        #endregion // Frequency value related members

        #region Threshold value related members
        int _Threshold;
        public int Threshold
        {
            get { return _Threshold; }
            set
            {
                if (Initialized)
                {
                    _Threshold = value;
                    OnPropertyChanged("Threshold");
                    // The interface names this parameter Thresh in both directions, SetThreshValue
                    // here and GetThreshValue at start-up.
                    TheBassEnhancerAPOInterface.SetThreshValue(value);
                }
            }
        }
        #endregion // Threshold value related members

        #region Attack value related members
        int _Attack;
        public int Attack
        {
            get { return _Attack; }
            set
            {
                if (Initialized)
                {
                    _Attack = value;
                    OnPropertyChanged("Attack");
                    TheBassEnhancerAPOInterface.SetAttackValue(value);
                }
            }
        }
        #endregion // Attack value related members

        #region InputLevel value related members
        int _InputLevel;
        public int InputLevel
        {
            get { return _InputLevel; }
            set
            {
                if (Initialized)
                {
                    _InputLevel = value;
                    OnPropertyChanged("InputLevel");
                    TheBassEnhancerAPOInterface.SetInputLevelValue(value);
                }
            }
        }
        #endregion // InputLevel value related members

        #region SchLevel value related members
        int _SchLevel;
        public int SchLevel
        {
            get { return _SchLevel; }
            set
            {
                if (Initialized)
                {
                    _SchLevel = value;
                    OnPropertyChanged("SchLevel");
                    TheBassEnhancerAPOInterface.SetSchLevelValue(value);
                }
            }
        }
        #endregion // SchLevel value related members

        #region TheBassEnhancerAPOInterface related members
        private BassEnhancerAPOInterface _TheBassEnhancerAPOInterface;
        public BassEnhancerAPOInterface TheBassEnhancerAPOInterface
        {
            get { return _TheBassEnhancerAPOInterface; }
            set { _TheBassEnhancerAPOInterface = value; }
        }
        #endregion // TheBassEnhancerAPOInterface related members

        /// <summary>
        /// All detection and loading of values happen inside the constructor, so the object is
        /// fully set up, or permanently inert, once this returns.
        /// </summary>
        public BassEnhancerEffectClass(MMDevice mmDevice)
        {
            TheMMDevice = mmDevice;
            InitializeProperties(mmDevice);
        }

        private void InitializeProperties(MMDevice mmDevice)
        {
			// The interface is created only after the registry shows the effect on this device. A
			// result of -1 from InitializeBassEnhancer keeps Initialized false.
			if (DetermineCBEExistance(mmDevice))
			{
				TheBassEnhancerAPOInterface = new BassEnhancerAPOInterface();
				if (TheBassEnhancerAPOInterface.InitializeBassEnhancer() != -1)
				{
					Initialized = true;
				}
			}

			// DetermineCBEExistance sets at most one flag before returning, so at most one of the
			// two branches below runs.
			if (Initialized)
			{
				if (GFXExists)
				{
					int tStateValue = 0;
					TheBassEnhancerAPOInterface.GetGFXEnabledState(ref tStateValue);
					// Initialized is already true, so each assignment here also sends the value it
					// just read back through the matching Set method. For example, a Frequency
					// read as 80 is stored, announced and then passed to SetFrequencyValue(80).
					GFXEnabledState = Convert.ToBoolean(tStateValue);
                    Int32 tFrequencyValue = 0;
                    TheBassEnhancerAPOInterface.GetFrequencyValue(ref tFrequencyValue);
                    Frequency = tFrequencyValue;
                    Int32 tThreshValue = 0;
                    TheBassEnhancerAPOInterface.GetThreshValue(ref tThreshValue);
                    Threshold = tThreshValue;
                    Int32 tAttackValue = 0;
                    TheBassEnhancerAPOInterface.GetAttackValue(ref tAttackValue);
                    Attack = tAttackValue;
                    Int32 tInputLevelValue = 0;
                    TheBassEnhancerAPOInterface.GetInputLevelValue(ref tInputLevelValue);
                    InputLevel = tInputLevelValue;
                    Int32 tSchLevelValue = 0;
                    TheBassEnhancerAPOInterface.GetSchLevelValue(ref tSchLevelValue);
                    SchLevel = tSchLevelValue;
				}
				// This branch reads the same five shared parameters as the GFX branch and differs
				// only in using the LFX enabled-state getter and setter.
				if (LFXExists)
				{
					int tStateValue = 0;
					TheBassEnhancerAPOInterface.GetLFXEnabledState(ref tStateValue);
					LFXEnabledState = Convert.ToBoolean(tStateValue);
                    Int32 tFrequencyValue = 0;
                    TheBassEnhancerAPOInterface.GetFrequencyValue(ref tFrequencyValue);
                    Frequency = tFrequencyValue;
                    Int32 tThreshValue = 0;
                    TheBassEnhancerAPOInterface.GetThreshValue(ref tThreshValue);
                    Threshold = tThreshValue;
                    Int32 tAttackValue = 0;
                    TheBassEnhancerAPOInterface.GetAttackValue(ref tAttackValue);
                    Attack = tAttackValue;
                    Int32 tInputLevelValue = 0;
                    TheBassEnhancerAPOInterface.GetInputLevelValue(ref tInputLevelValue);
                    InputLevel = tInputLevelValue;
                    Int32 tSchLevelValue = 0;
                    TheBassEnhancerAPOInterface.GetSchLevelValue(ref tSchLevelValue);
                    SchLevel = tSchLevelValue;
				}
			}
        }

		/// <summary>
		/// Returns true and sets GFXExists or LFXExists when this render device carries the effect.
		/// Capture devices clear both flags and return false. Render devices are checked in order,
		/// and the first match wins: the GFX chain list with the post-mix CLSID, the LFX chain list
		/// with the pre-mix CLSID, the pre-mix slot value, then the post-mix slot value.
		/// </summary>
		bool DetermineCBEExistance(MMDevice mmDevice)
		{
			if(mmDevice.DataFlow == EDataFlow.eCapture)
			{
				GFXExists = false;
				LFXExists = false;
                return false;
			}
			
			bool retVal = false;
			
	        const string k = "{0.0.0.00000000}.";
	        // A device ID without this prefix skips all lookups. With it, every occurrence of the
	        // prefix is removed, and the rest selects the endpoint's FxProperties key under
	        // Render.
	        if (mmDevice.ID.StartsWith(k))
	        {
	            string foundCLSID;
	            string theID = mmDevice.ID.Replace(k, null);
	            
	            string keyname = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render\" + theID + @"\FxProperties";
	        
	            Int32 chainIdValue = 0;
	            bool success = false;
	            // The GFX chain ID read from FxProperties picks a chain key. Its values, named by
	            // index from "0" up to the value count, each hold one CLSID. For example, chain ID
	            // 5 with three values has "0", "1" and "2" compared in turn.
	            success = CRegistryIO.ReadDWORD(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_ChainFX_GFX_ChainID, out chainIdValue);
	            if (success)
	            {
				    Int32 numCLSIDs = 0;
					string keyNameChain = @"Software\Brinovel\APO\ChainAPO\GFX\" + chainIdValue;
				    success = CRegistryIO.ValueCount(Microsoft.Win32.Registry.LocalMachine, keyNameChain, out numCLSIDs);
				    for (int i = 0; i < numCLSIDs; i++)
				    {
					    success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyNameChain, i.ToString(), out foundCLSID);
					    if (success && (foundCLSID == BindingDefines.csBassEnhancer_SYSFX_POSTMIX_CLSID))
					    {
					        GFXExists = true;
					        return true;
					    }
				    }
	            
	            }
	            
	            // Reached when the GFX chain ID is absent or that chain does not list the post-mix
	            // CLSID. The LFX chain is then searched for the pre-mix CLSID.
	            success = CRegistryIO.ReadDWORD(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, out chainIdValue);
	            if (success)
	            {
				    Int32 numCLSIDs = 0;
					string keyNameChain = @"Software\Brinovel\APO\ChainAPO\LFX\" + chainIdValue;
				    success = CRegistryIO.ValueCount(Microsoft.Win32.Registry.LocalMachine, keyNameChain, out numCLSIDs);
				    for (int i = 0; i < numCLSIDs; i++)
				    {
					    success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyNameChain, i.ToString(), out foundCLSID);
					    if (success && (foundCLSID == BindingDefines.csBassEnhancer_SYSFX_PREMIX_CLSID))
					    {
					        LFXExists = true;
					        return true;
					    }
				    }
				}
				
	            // If neither chain lists the effect, the pre-mix slot under FxProperties is
	            // compared directly, and a match marks the LFX slot.
	            success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, out foundCLSID);
	            if (success)
	            {
				    if (foundCLSID == BindingDefines.csBassEnhancer_SYSFX_PREMIX_CLSID)
				    {
				        LFXExists = true;
				        return true;
				    }
				}

	            // The last check compares the post-mix slot, and a match marks the GFX slot.
	            success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_SYSFX_POSTMIX_CLSID, out foundCLSID);
	            if (success)
	            {
				    if (foundCLSID == BindingDefines.csBassEnhancer_SYSFX_POSTMIX_CLSID)
				    {
				        GFXExists = true;
				        return true;
				    }
				}
	        }
	        // retVal stays false throughout, so reaching this line means no lookup matched and
	        // neither flag was set by this call.
	        return retVal;
		}
    }

    #endregion // BassEnhancerEffectClass Class

} // RalreTra namespace
