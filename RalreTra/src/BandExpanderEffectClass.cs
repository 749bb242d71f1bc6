/*
 * Wraps a band-expander audio effect on one audio endpoint as an object that raises
 * PropertyChanged. The constructor calls InitializeProperties, which first asks
 * DetermineSBEExistance to search the registry for the effect's CLSID in the device's GFX or LFX
 * chain list, or in its pre-mix or post-mix slot. Only if it is found is a
 * BandExpanderAPOInterface created and initialized. Once Initialized is true, the enabled-state
 * and Gain setters store each value, raise PropertyChanged and pass it to that interface, and
 * start-up loads the current values back through those same setters.
 */
#region Using Directives
using System;
using System.ComponentModel;

using CoreAudioApi;
using TelneRia;
#endregion // Using Directives

namespace RalreTra
{
    #region BandExpanderEffectClass Class

    public class BandExpanderEffectClass : INotifyPropertyChanged
    {
        #region PropertyChanged event and OnPropertyChanged function

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot leave a null to invoke.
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
                // Exists is recomputed from both flags on every set, so clearing GFXExists while
                // LFXExists is true still leaves Exists true.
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

        bool _exists;
        public bool Exists
        {
            get { return _exists; }
            set { _exists = value; }
        }
        #endregion // Exists related members

        #region Initialized related members
        /// <summary>
        /// Set to true only in InitializeProperties, after InitializeBandExpander returns something
        /// other than -1; until then the setters below discard every value.
        /// </summary>
        bool _initialized = false;
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }
        #endregion // Initialized related members

        #region Specific parameter-change-enable related members
        bool _GFXEnabledState;
        public bool GFXEnabledState
        {
            get { return _GFXEnabledState; }
            set
            {
                // Before initialization the assignment is dropped: the field keeps its old value,
                // no event fires, and the interface, which may still be null, is not called.
                if (Initialized)
                {
                    _GFXEnabledState = value;
                    OnPropertyChanged("GFXEnabledState");
                    // Convert.ToInt32 turns true into 1 and false into 0 for the interface.
                    TheBandExpanderAPOInterface.SetGFXEnableState(Convert.ToInt32(value));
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
                    TheBandExpanderAPOInterface.SetLFXEnableState(Convert.ToInt32(value));
                }
            }
        }
        #endregion // Specific parameter-change-enable related members

        #region Gain value related members
        int _Gain;
        public int Gain
        {
            get { return _Gain; }
            set
            {
                // The same Gain field serves both the GFX and the LFX slot, and it is gated like
                // the enabled states.
                if (Initialized)
                {
                    _Gain = value;
                    OnPropertyChanged("Gain");
                    TheBandExpanderAPOInterface.SetGainValue(value);
                }
            }
        }
        #endregion // Gain value related members

        #region TheBandExpanderAPOInterface related members
        private BandExpanderAPOInterface _TheBandExpanderAPOInterface;
        public BandExpanderAPOInterface TheBandExpanderAPOInterface
        {
            get { return _TheBandExpanderAPOInterface; }
            set { _TheBandExpanderAPOInterface = value; }
        }
        #endregion // TheBandExpanderAPOInterface related members

        public BandExpanderEffectClass(MMDevice mmDevice)
        {
            TheMMDevice = mmDevice;
            InitializeProperties(mmDevice);
        }
        
        private void InitializeProperties(MMDevice mmDevice)
        {
			// If InitializeBandExpander returns -1, the interface object stays assigned but
			// Initialized stays false, so every parameter setter remains inert.
			if (DetermineSBEExistance(mmDevice))
			{
				TheBandExpanderAPOInterface = new BandExpanderAPOInterface();
				if (TheBandExpanderAPOInterface.InitializeBandExpander() != -1)
				{
					Initialized = true;
				}
			}

			// DetermineSBEExistance returns as soon as it sets one flag, so at most one of these
			// branches runs. Each value read goes through its property setter, which also writes
			// it back. For example, a state read as 1 becomes true and is sent again as 1.
			if (Initialized)
			{
				if (GFXExists)
				{
					int tStateValue = 0;
					TheBandExpanderAPOInterface.GetGFXEnabledState(ref tStateValue);
					GFXEnabledState = Convert.ToBoolean(tStateValue);
					
					Int32 tGainValue = 0;
					TheBandExpanderAPOInterface.GetGainValue(ref tGainValue);
					Gain = tGainValue;
				}
				if (LFXExists)
				{
					int tStateValue = 0;
					TheBandExpanderAPOInterface.GetLFXEnabledState(ref tStateValue);
					LFXEnabledState = Convert.ToBoolean(tStateValue);
					
					Int32 tGainValue = 0;
					TheBandExpanderAPOInterface.GetGainValue(ref tGainValue);
					Gain = tGainValue;
				}
			}
        }

		/// <summary>
		/// Returns true and sets GFXExists or LFXExists when this render device carries the effect.
		/// Capture devices clear both flags and return false. Render devices are checked in a fixed
		/// order that stops at the first match: the GFX chain list, the LFX chain list, the pre-mix
		/// CLSID value, then the post-mix CLSID value.
		/// </summary>
		bool DetermineSBEExistance(MMDevice mmDevice)
		{
			if(mmDevice.DataFlow == EDataFlow.eCapture)
			{
				GFXExists = false;
				LFXExists = false;
                return false;
			}
			
			bool retVal = false;
			
	        const string k = "{0.0.0.00000000}.";
	        // An ID without this prefix skips every lookup. Replace removes each occurrence of the
	        // prefix, and what remains becomes the endpoint's subkey under the Render key.
	        if (mmDevice.ID.StartsWith(k))
	        {
	            string foundCLSID;
	            string theID = mmDevice.ID.Replace(k, null);
	            
	            string keyname = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render\" + theID + @"\FxProperties";
	        
	            Int32 chainIdValue = 0;
	            bool success = false;
	            // The DWORD chain ID names a chain key whose values are named "0", "1" and so on,
	            // up to the value count, and each holds one CLSID string. For example, chain ID 3
	            // with two values has "0" and "1" checked under GFX key 3.
	            success = CRegistryIO.ReadDWORD(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_ChainFX_GFX_ChainID, out chainIdValue);
	            if (success)
	            {
				    Int32 numCLSIDs = 0;
					string keyNameChain = @"Software\Brinovel\APO\ChainAPO\GFX\" + chainIdValue;
				    success = CRegistryIO.ValueCount(Microsoft.Win32.Registry.LocalMachine, keyNameChain, out numCLSIDs);
				    for (int i = 0; i < numCLSIDs; i++)
				    {
					    success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyNameChain, i.ToString(), out foundCLSID);
					    if (success && (foundCLSID == BindingDefines.csBandExpander_SYSFX_POSTMIX_CLSID))
					    {
					        GFXExists = true;
					        return true;
					    }
				    }
	            
	            }
	            
	            // Reached when there is no GFX chain ID or that chain lacks the post-mix CLSID.
	            // The LFX chain is then searched for the pre-mix CLSID instead.
	            success = CRegistryIO.ReadDWORD(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, out chainIdValue);
	            if (success)
	            {
				    Int32 numCLSIDs = 0;
					string keyNameChain = @"Software\Brinovel\APO\ChainAPO\LFX\" + chainIdValue;
				    success = CRegistryIO.ValueCount(Microsoft.Win32.Registry.LocalMachine, keyNameChain, out numCLSIDs);
				    for (int i = 0; i < numCLSIDs; i++)
				    {
					    success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyNameChain, i.ToString(), out foundCLSID);
					    if (success && (foundCLSID == BindingDefines.csBandExpander_SYSFX_PREMIX_CLSID))
					    {
					        LFXExists = true;
					        return true;
					    }
				    }
				}
				
	            // The fallback when neither chain lists the effect compares the pre-mix slot value
	            // under FxProperties directly, and a match counts as LFX.
	            success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, out foundCLSID);
	            if (success)
	            {
				    if (foundCLSID == BindingDefines.csBandExpander_SYSFX_PREMIX_CLSID)
				    {
				        LFXExists = true;
				        return true;
				    }
				}

	            // A match in the post-mix slot counts as GFX.
	            success = CRegistryIO.ReadString(Microsoft.Win32.Registry.LocalMachine, keyname, BindingDefines.csPropertyKey_SYSFX_POSTMIX_CLSID, out foundCLSID);
	            if (success)
	            {
				    if (foundCLSID == BindingDefines.csBandExpander_SYSFX_POSTMIX_CLSID)
				    {
				        GFXExists = true;
				        return true;
				    }
				}
	        }
	        // retVal is never reassigned, so this path always returns false without setting either
	        // flag.
	        return retVal;
		}
    }

    #endregion // BandExpanderEffectClass Class

} // RalreTra
