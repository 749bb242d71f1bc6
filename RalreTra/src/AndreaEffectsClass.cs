/*
 * Builds a bindable model of the Andrea audio effects on one audio endpoint. The constructor looks
 * in the registry to find whether the endpoint's effect chain holds the Andrea render (GFX) or
 * capture (LFX) component. If it finds one, it opens an AndreaAPOInterface and marks the model
 * Initialized when the reported version is 2 or higher. For a capture endpoint it then decodes a
 * feature mask into the Available flags and loads each effect's current state. The Enabled setters
 * do nothing until Initialized is set; after that they push each change to the driver, keep the
 * two beam-forming variants mutually exclusive, and maintain the summary flags that bindings
 * observe through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using CoreAudioApi;
using TelneRia;
using Microsoft.Win32;

namespace RalreTra
{
    public class AndreaEffectsClass : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the custom add and remove accessors swap it
        /// atomically instead of taking a lock.
        /// </summary>
        private PropertyChangedEventHandler p;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Combines the handler into a copy and publishes it only if the field still holds the
            // value first read; if another thread changed it in between, CompareExchange returns
            // that newer value and the loop retries on top of it.
            add { PropertyChangedEventHandler p2 = this.p, p3; do { p3 = p2; PropertyChangedEventHandler p4 = (PropertyChangedEventHandler)Delegate.Combine(p3, value); p2 = System.Threading.Interlocked.CompareExchange(ref this.p, p4, p3); } while ((object)p2 != (object)p3); }
            remove { PropertyChangedEventHandler p2 = this.p, p3; do { p3 = p2; PropertyChangedEventHandler p4 = (PropertyChangedEventHandler)Delegate.Remove(p3, value); p2 = System.Threading.Interlocked.CompareExchange(ref this.p, p4, p3); } while ((object)p2 != (object)p3); }
        }
        /// <summary>
        /// Raises PropertyChanged with the given property name, or does nothing when there are no
        /// subscribers.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (p != null)
                p(this, new PropertyChangedEventArgs(name));
        }

        private MMDevice _mmDevice;
        public MMDevice TheMMDevice
        {
            get
            {
                return (_mmDevice);
            }
            set
            {
                _mmDevice = value;
            }
        }

        private Boolean _GFXExists;
        /// <summary>
        /// Setting either GFXExists or LFXExists recomputes Exists from both flags, so Exists
        /// raises its own change notification before the flag that was just set raises its own.
        /// </summary>
        public Boolean GFXExists
        {
            get
            {
                return (_GFXExists);
            }
            set
            {
                _GFXExists = value;
                Exists = LFXExists || GFXExists;
                OnPropertyChanged("GFXExists");
            }
        }

        private Boolean _LFXExists;
        public Boolean LFXExists
        {
            get
            {
                return (_LFXExists);
            }
            set
            {
                _LFXExists = value;
                Exists = LFXExists || GFXExists;
                OnPropertyChanged("LFXExists");
            }
        }

        private Boolean _exists;
        public Boolean Exists
        {
            get
            {
                return (_exists);
            }
            set
            {
                _exists = value;
                OnPropertyChanged("Exists");
            }
        }

        private Boolean _initialized;
        /// <summary>
        /// Gate for every Enabled setter: until it is true they return without storing, notifying
        /// or calling the driver. It raises no change notification.
        /// </summary>
        public Boolean Initialized
        {
            get
            {
                return (_initialized);
            }
            set
            {
                _initialized = value;
            }
        }

// Capture pin Andrea effects
        private Boolean _CaptureNoiseCancellationAvailable;
        /// <summary>
        /// The Available flags are plain properties without notification; for capture effects
        /// InitializeProperties sets them from the feature mask.
        /// </summary>
        public Boolean CaptureNoiseCancellationAvailable
        {
            get
            {
                return (_CaptureNoiseCancellationAvailable);
            }
            set
            {
                _CaptureNoiseCancellationAvailable = value;
            }
        }

        private Boolean _CaptureNoiseCancellationEnabled;
        /// <summary>
        /// Order in the setter: store and notify, send the value to the driver, then fix the
        /// summary flag. Turning the effect off clears AnyAndreaCaptureEffectsEnabled only when
        /// light and aggressive beam forming and echo cancellation are also off.
        /// </summary>
        public Boolean CaptureNoiseCancellationEnabled
        {
            get
            {
                return (_CaptureNoiseCancellationEnabled);
            }
            set
            {
                if (Initialized == false)
                    return;

                // always update the UI immediately
                _CaptureNoiseCancellationEnabled = value;
                OnPropertyChanged("CaptureNoiseCancellationEnabled");

                // send the new value to the driver
                TheAndreaAPOInterface.SetPureAudioState(Convert.ToBoolean(value));

                // manage related UI
                if (value == true) // Andrea effect enabled
                    AnyAndreaCaptureEffectsEnabled = true;
                else // NC effect disabled
                    if ((LightBeamFormingEnabled == false) && (AggressiveBeamFormingEnabled == false) && (AcousticEchoCancellationEnabled == false))
                        AnyAndreaCaptureEffectsEnabled = false;
            }
        }

        private Boolean _LightBeamFormingAvailable;
        public Boolean LightBeamFormingAvailable
        {
            get
            {
                return (_LightBeamFormingAvailable);
            }
            set
            {
                _LightBeamFormingAvailable = value;
            }
        }

        private Boolean _LightBeamFormingEnabled;
        /// <summary>
        /// Light and aggressive beam forming exclude each other, and each setter turns the other
        /// off when it is turned on. The recursion stops after one level because the off branch
        /// never touches the other variant.
        /// </summary>
        public Boolean LightBeamFormingEnabled
        {
            get
            {
                return (_LightBeamFormingEnabled);
            }
            set
            {
                if (Initialized == false)
                    return;

                // The field is written before AggressiveBeamFormingEnabled is forced off. That way
                // the aggressive setter's off branch sees light beam forming already on, does not
                // set NoAndreaBeamFormingEffectsEnabled to true, and does not clear the capture
                // summary flag.
                _LightBeamFormingEnabled = value;
                OnPropertyChanged("LightBeamFormingEnabled");
                TheAndreaAPOInterface.SetLightBeamFormingState(Convert.ToBoolean(value));
                if (value == true)
                {   // Andrea effect enabled
                    // This runs even when aggressive beam forming is already off, so the driver is
                    // sent false again and another change notification is raised.
                    AggressiveBeamFormingEnabled = false;
                    AnyAndreaCaptureEffectsEnabled = true;
                    NoAndreaBeamFormingEffectsEnabled = false;
                }
                else // variant of beam forming effect disabled
                {
                    // NoAndreaBeamFormingEffectsEnabled becomes true only when both beam-forming
                    // variants are off.
                    if (_AggressiveBeamFormingEnabled == false) // If the other effect is not enabled either
                        NoAndreaBeamFormingEffectsEnabled = true; // no beam forming effect is active

                    if ((CaptureNoiseCancellationEnabled == false) && (AggressiveBeamFormingEnabled == false) && (AcousticEchoCancellationEnabled == false))
                        AnyAndreaCaptureEffectsEnabled = false;
                }
            
            }
        }

        private Boolean _AggressiveBeamFormingAvailable;
        public Boolean AggressiveBeamFormingAvailable 
        {
            get
            {
                return (_AggressiveBeamFormingAvailable);
            }
            set
            {
                _AggressiveBeamFormingAvailable = value;
            }
        }
        
        private Boolean _AggressiveBeamFormingEnabled;
        /// <summary>
        /// Mirror of LightBeamFormingEnabled. Turning this on forces light beam forming off, and
        /// light's off branch then finds this field already true and leaves the summary flags
        /// alone.
        /// </summary>
        public Boolean AggressiveBeamFormingEnabled
        {
            get
            {
                return(_AggressiveBeamFormingEnabled);
            }
            set
            {
                if (Initialized == false)
                    return;

                _AggressiveBeamFormingEnabled = value;
                OnPropertyChanged("AggressiveBeamFormingEnabled");
                TheAndreaAPOInterface.SetAggressiveBeamFormingState(Convert.ToBoolean(value));
                if (value == true)
                {   // Andrea effect just enabled
                    LightBeamFormingEnabled = false;
                    AnyAndreaCaptureEffectsEnabled = true;
                    NoAndreaBeamFormingEffectsEnabled = false;
                }
                else  // variant of beam forming effect just disabled
                {
                    if (_LightBeamFormingEnabled == false) // If the other effect is not enabled either
                        NoAndreaBeamFormingEffectsEnabled = true; // no beam forming effect is active

                    if ((CaptureNoiseCancellationEnabled == false) && (LightBeamFormingEnabled == false) && (AcousticEchoCancellationEnabled == false))
                        AnyAndreaCaptureEffectsEnabled = false;
                }
            }
        }

        private Boolean _AcousticEchoCancellationAvailable;
        public Boolean AcousticEchoCancellationAvailable
        {
            get
            {
                return (_AcousticEchoCancellationAvailable);
            }
            set
            {
                _AcousticEchoCancellationAvailable = value;
            }
        }

        private Boolean _AcousticEchoCancellationEnabled;
        /// <summary>
        /// Echo cancellation has no exclusion rule. It only sets the capture summary flag, or
        /// clears it when the other three capture effects are off.
        /// </summary>
        public Boolean AcousticEchoCancellationEnabled
        {
            get
            {
                return (_AcousticEchoCancellationEnabled);
            }
            set
            {
                if (Initialized == false)
                    return;

                _AcousticEchoCancellationEnabled = value;
                OnPropertyChanged("AcousticEchoCancellationEnabled");
                TheAndreaAPOInterface.SetAcousticEchoCancellationState(Convert.ToBoolean(value));
                if (value == true) // Andrea effect enabled
                    AnyAndreaCaptureEffectsEnabled = true;
                else // AEC effect disabled
                    if ((CaptureNoiseCancellationEnabled == false) && (LightBeamFormingEnabled == false) && (AggressiveBeamFormingEnabled == false))
                        AnyAndreaCaptureEffectsEnabled = false;
            }
        }

        private Boolean _AnyAndreaCaptureEffectsEnabled;
        /// <summary>
        /// Summary flag for the capture effects, written only by the capture Enabled setters and by
        /// the final check in InitializeProperties; it raises a notification each time it is
        /// written.
        /// </summary>
        public Boolean AnyAndreaCaptureEffectsEnabled
        {
            get
            {
                return (_AnyAndreaCaptureEffectsEnabled);
            }
            set
            {
                _AnyAndreaCaptureEffectsEnabled = value;
                OnPropertyChanged("AnyAndreaCaptureEffectsEnabled");
            }
        }

        private Boolean _NoAndreaBeamFormingEffectsEnabled;
        /// <summary>
        /// Summary flag that only the two beam-forming setters write: true once both variants are
        /// off, false as soon as either one is turned on.
        /// </summary>
        public Boolean NoAndreaBeamFormingEffectsEnabled
        {
            get
            {
                return (_NoAndreaBeamFormingEffectsEnabled);
            }
            set
            {
                _NoAndreaBeamFormingEffectsEnabled = value;
                OnPropertyChanged("NoAndreaBeamFormingEffectsEnabled");
            }
        }

/// <summary>
/// Render effects
/// </summary>

        private Boolean _RenderNoiseCancellationAvailable;
        public Boolean RenderNoiseCancellationAvailable
        {
            get
            {
                return (_RenderNoiseCancellationAvailable);
            }
            set
            {
                _RenderNoiseCancellationAvailable = value;
            }
        }

        private Boolean _RenderNoiseCancellationEnabled;
        /// <summary>
        /// Same pattern as the capture noise-cancellation setter, but for render. When turned off,
        /// it clears AnyAndreaRenderEffectsEnabled only if the Andrea EQ is also off.
        /// </summary>
        public Boolean RenderNoiseCancellationEnabled
        {
            get
            {
                return (_RenderNoiseCancellationEnabled);
            }
            set
            {
                if (Initialized == false)
                    return;

                // Always update the UI state
                _RenderNoiseCancellationEnabled = value;
                OnPropertyChanged("RenderNoiseCancellationEnabled");

                // Tell the driver
                TheAndreaAPOInterface.SetRenderPureAudioState(Convert.ToBoolean(value));

                if (value == true) // Andrea effect enabled
                    AnyAndreaRenderEffectsEnabled = true;
                else // render NC effect disabled
                    if (!AndreaEQEnabled)
                        AnyAndreaRenderEffectsEnabled = false;
            }
        }
        
        private Boolean _AndreaEQAvailable;
        public Boolean AndreaEQAvailable
        {
            get
            {
                return (_AndreaEQAvailable);
            }
            set
            {
                _AndreaEQAvailable = value;
            }
        }
    
        private Boolean _AndreaEQEnabled;
        /// <summary>
        /// Render EQ toggle. Turning it on sets the render summary flag; turning it off clears that
        /// flag only when render noise cancellation is also off.
        /// </summary>
        public Boolean AndreaEQEnabled
        {
            get
            {
                return (_AndreaEQEnabled);
            }
            set
            {
                if (Initialized == false)
                    return;

                _AndreaEQEnabled = value;
                OnPropertyChanged("AndreaEQEnabled");
                TheAndreaAPOInterface.SetAndreaEQEnabled(Convert.ToBoolean(value));

                if (value == true) // Andrea effect enabled
                    AnyAndreaRenderEffectsEnabled = true;
                else // EQ effect disabled
                    if (RenderNoiseCancellationEnabled == false)
                        AnyAndreaRenderEffectsEnabled = false;
            }
        }
 
        private Boolean _AnyAndreaRenderEffectsEnabled;
        /// <summary>
        /// Summary flag for the render effects, written only by the two render Enabled setters.
        /// </summary>
        public Boolean AnyAndreaRenderEffectsEnabled
        {
            get
            {
                return (_AnyAndreaRenderEffectsEnabled);
            }
            set
            {
                _AnyAndreaRenderEffectsEnabled = value;
                OnPropertyChanged("AnyAndreaRenderEffectsEnabled");
            }
        }

        private AndreaAPOInterface _TheAndreaAPOInterface;
        /// <summary>
        /// Created in InitializeProperties only when the Andrea component is found; otherwise it
        /// stays null. The Enabled setters avoid calling it in that case because Initialized is
        /// then false.
        /// </summary>
        public AndreaAPOInterface TheAndreaAPOInterface
        {
            get
            {
                return (_TheAndreaAPOInterface);
            }
            set
            {
                _TheAndreaAPOInterface = value;
            }
        }

        /// <summary>
        /// The device is stored before the registry lookup. When the constructor returns,
        /// GFXExists, LFXExists and Exists reflect what that lookup found.
        /// </summary>
        public AndreaEffectsClass(MMDevice mmDevice)
        {
            TheMMDevice = mmDevice;
            InitializeProperties(mmDevice);
        }

        /// <summary>
        /// Runs the registry check, opens the driver interface, and for capture endpoints decodes
        /// the feature mask. Each Enabled value it assigns goes through its setter, so the state
        /// read from the driver is also written back to it.
        /// </summary>
        private void InitializeProperties(MMDevice mmDevice)
        {
            // Stays 0 unless the capture path of DetermineAndreaExistance reads the
            // exposed-features value.
            int nPinMask = 0;

            // Bit positions within the low byte of the feature mask.
            const int nCaptureNoiseCancellationIndex = 0;
            const int nLightBeamFormingIndex = 1;
            const int nAggressiveBeamFormingIndex = 2;
            const int nAEC_Index = 3;

            // If no Andrea component is found, the method returns here. Initialized and every
            // Available and Enabled flag then keep their default of false.
            if(DetermineAndreaExistance(mmDevice, out nPinMask))
            {
                TheAndreaAPOInterface = new AndreaAPOInterface();

                int nAndreaVersion = TheAndreaAPOInterface.GetAndreaVersion();
                // For a version below 2, Initialized stays false, which skips the capture block
                // below and makes every Enabled setter a no-op.
                if(nAndreaVersion >= 2) // Need at least version 2 to be assured the Interop is functional
                    Initialized = true;

                bool bEnabled = TheAndreaAPOInterface.IsAndreaAPOEnabled(); // Not currently exposed in the UI
            }
            else
            {
                return;
            }

            // Process all of the capture pin details 
            if(Initialized && LFXExists)
            {
                // GetBytes returns the bytes in machine order; reversing them on little-endian
                // hardware puts them in big-endian order on every platform, so inValue[3] is
                // always the least significant byte. Example: a mask of 0x0B gives {0,0,0,0x0B},
                // so bits 0, 1 and 3 are set and noise cancellation, light beam forming and echo
                // cancellation are available, but aggressive beam forming is not.
                byte[] byteArray = BitConverter.GetBytes(nPinMask);
                if(BitConverter.IsLittleEndian == true)
                   Array.Reverse(byteArray);

                byte[] inValue = byteArray;

                // A set mask bit only marks the effect Available. Its current state is read, and
                // pushed back through the setter, only when the interface also reports the effect
                // as available.
                if(IsBitSet(inValue[3], nCaptureNoiseCancellationIndex))
                {
                    CaptureNoiseCancellationAvailable = true;

                    if(TheAndreaAPOInterface.IsAndreaPureAudioAvailable())
                        CaptureNoiseCancellationEnabled = TheAndreaAPOInterface.GetPureAudioState();
                }
                else
                {
                    CaptureNoiseCancellationAvailable = false;
                }

                // If the driver reports both beam-forming variants on, the one processed last
                // wins. Light is set first and forces aggressive off, then the aggressive
                // assignment below turns aggressive on and light off.
                if(IsBitSet(inValue[3], nLightBeamFormingIndex))
                {
                    LightBeamFormingAvailable = true;

                    if(TheAndreaAPOInterface.IsAndreaLightBeamFormingAvailable())
                        LightBeamFormingEnabled = TheAndreaAPOInterface.GetLightBeamFormingState();
                }
                else
                {
                    LightBeamFormingAvailable = false;
                }

                if(IsBitSet(inValue[3], nAggressiveBeamFormingIndex))
                {
                    AggressiveBeamFormingAvailable = true;

                    if(TheAndreaAPOInterface.IsAndreaAggressiveBeamFormingAvailable())
                        AggressiveBeamFormingEnabled = TheAndreaAPOInterface.GetAggressiveBeamFormingState();
                }
                else
                {
                    AggressiveBeamFormingAvailable = false;
                }

                if(IsBitSet(inValue[3], nAEC_Index))
                {
                    AcousticEchoCancellationAvailable = true;

                    if(TheAndreaAPOInterface.IsAndreaAcousticEchoCancellationAvailable())
                        AcousticEchoCancellationEnabled = TheAndreaAPOInterface.GetAcousticEchoCancellationState();
                }
                else
                {
                    AcousticEchoCancellationAvailable = false;
                }

                // This final check can only set the capture summary flag, never clear it.
                if((CaptureNoiseCancellationEnabled == true) || (LightBeamFormingEnabled == true) || (AggressiveBeamFormingEnabled == true) || (AcousticEchoCancellationEnabled == true))
                {
                    AnyAndreaCaptureEffectsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Tests bit pos of a single byte, so pos is meaningful from 0 to 7. Example: b = 0x0B and
        /// pos = 2 gives 0x0B &amp; 0x04 = 0, so the result is false.
        /// </summary>
        private bool IsBitSet(byte b,int pos)
        {
            return(((b & (1 << pos)) == 0) ? false : true);
        }

        /// <summary>
        /// Picks render or capture from the ID prefix and builds that endpoint's FxProperties key
        /// under HKLM. It first follows a chain ID to the chain's registry key and compares each
        /// listed value with the Andrea CLSID, then falls back to the endpoint's own SYSFX CLSID
        /// value. On a match it sets GFXExists or LFXExists and returns true. Only a capture match
        /// fills iAndreaFeatures.
        /// </summary>
        private bool DetermineAndreaExistance(MMDevice mmDevice, out int iAndreaFeatures)
        {
            bool bRetVal = false;
            string strDeviceIDRender = "{0.0.0.00000000}.";
            string strDeviceIDCapture = "{0.0.1.00000000}.";
            string strSub;
            string strKey;
            string strNameValue;
            int nChainID = 0;
            bool bStatus = false;
            iAndreaFeatures = 0;

            if(mmDevice.ID.StartsWith(strDeviceIDRender) == true)
            {
                // Replace with null removes the prefix, leaving the endpoint's own identifier to
                // use as the registry subkey name.
                strSub = mmDevice.ID.Replace(strDeviceIDRender, null);
                strKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render\" + strSub + @"\FxProperties";
                bStatus = CRegistryIO.ReadDWORD(Registry.LocalMachine, strKey, BindingDefines.csPropertyKey_ChainFX_GFX_ChainID, out nChainID);
                if(bStatus)
                {
                    int items = 0;
                    string chainKey = "Software\\Brinovel\\APO\\ChainAPO\\GFX\\" + nChainID;
                    // Only values named "0" up to the count minus one are read, so the chain's
                    // entries are expected under consecutive numeric names.
                    bStatus = CRegistryIO.ValueCount(Registry.LocalMachine, chainKey, out items);
                    for(int ix = 0; ix < items; ix++)
                    {
                        bStatus = CRegistryIO.ReadString(Registry.LocalMachine, chainKey, ix.ToString(), out strNameValue);
                        if(bStatus && strNameValue == BindingDefines.csAndrea_SYSFX_POSTMIX_CLSID)
                        {
                            GFXExists = true;
                            return true;
                        }
                    }
                }

                // Fallback when there is no chain ID or the chain holds no Andrea entry: the
                // endpoint's direct post-mix CLSID value is compared with the Andrea post-mix
                // CLSID.
                bStatus = CRegistryIO.ReadString(Registry.LocalMachine, strKey, BindingDefines.csPropertyKey_SYSFX_POSTMIX_CLSID, out strNameValue);
                if(bStatus && strNameValue == BindingDefines.csAndrea_SYSFX_POSTMIX_CLSID)
                {
                    GFXExists = true;
                    return true;
                }
            }

            // A render ID that found no match falls through to here, but it cannot also start with
            // the capture prefix, so it ends with a return of false.
            if(mmDevice.ID.StartsWith(strDeviceIDCapture) == true)
            {
                    strSub = mmDevice.ID.Replace(strDeviceIDCapture, null);
                    strKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture\" + strSub + @"\FxProperties";
                    nChainID = 0;
                    bStatus = false;
    
                    bStatus = CRegistryIO.ReadDWORD(Registry.LocalMachine, strKey, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, out nChainID);
                    if(bStatus)
                    {
                        int items = 0;
                        string chainKey = "Software\\Brinovel\\APO\\ChainAPO\\LFX\\" + nChainID;
                        bStatus = CRegistryIO.ValueCount(Registry.LocalMachine, chainKey, out items);
                        for(int ix = 0; ix < items; ix++)
                        {
                            bStatus = CRegistryIO.ReadString(Registry.LocalMachine, chainKey, ix.ToString(), out strNameValue);
                            if(bStatus && strNameValue == BindingDefines.csAndrea_SYSFX_PREMIX_CLSID)
                            {
                                LFXExists = true;
                                // The feature mask is read from the endpoint's FxProperties key,
                                // not from the chain key, before returning true.
                                bStatus = CRegistryIO.ReadDWORD(Registry.LocalMachine, strKey, BindingDefines.csAndrea_ExposedFeatures, out iAndreaFeatures);
                                return true;
                            }
                        }
                    }

                    // Capture fallback: the endpoint's direct pre-mix CLSID value is compared with
                    // the Andrea pre-mix CLSID.
                    bStatus = CRegistryIO.ReadString(Registry.LocalMachine, strKey, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, out strNameValue);
                    if(bStatus && strNameValue == BindingDefines.csAndrea_SYSFX_PREMIX_CLSID)
                    {
                        LFXExists = true;
                        bStatus = CRegistryIO.ReadDWORD(Registry.LocalMachine, strKey, BindingDefines.csAndrea_ExposedFeatures, out iAndreaFeatures);
                        return true;
                    }
            }
            // Reached only when neither path matched; bRetVal is never changed, so this returns
            // false.
            return bRetVal;
        }
    }
 }
