/*
 * Wraps a native band-expander audio-processing DLL behind instance methods that return Int32
 * status codes, where 0 means success. InitializeBandExpander must be called first. It confirms
 * the DLL file exists in the Windows system directory and calls the native Init. Only when Init
 * returns 0 does it set the flag that every getter and setter checks. Until then each wrapper
 * skips the native call and returns -1, and UnInitialize calls the native Cleanup only after a
 * successful initialization.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace RalreTra
{
    public class BandExpanderAPOInterface
    {
        /// <summary>
        /// Only File.Exists uses this full path; the DllImport attributes below name the bare file
        /// and leave loading to the runtime's DLL search.
        /// </summary>
        string sCBXAPOFilePath = Path.Combine(Environment.SystemDirectory, "SBEAPIDll.dll");
        /// <summary>
        /// This flag gates every native call except Init and Cleanup, and it becomes true only when
        /// Init returns 0.
        /// </summary>
        bool bIsBrinovelBandExpanderInitialized = false;

        /// <summary>
        /// The runtime loads the DLL on the first call to any of these externs. Each ref Int32 is
        /// marshalled as a pointer, so the native side writes its result straight into the caller's
        /// variable.
        /// </summary>
        [DllImport("SBEAPIDll.dll")]
        static extern void Cleanup();
        [DllImport("SBEAPIDll.dll")]
        static extern Int32 Init();
        [DllImport("SBEAPIDll.dll")]
        static extern void APICleanup();        
        [DllImport("SBEAPIDll.dll")]
        static extern Int32 IsLFXEnabled(ref Int32 iLFXValue);
        [DllImport("SBEAPIDll.dll")]
        static extern Int32 EnableLFX(Int32 iLFXEnable);  
        [DllImport("SBEAPIDll.dll")]
        static extern Int32 IsGFXEnabled(ref Int32 iGFXValue);
        [DllImport("SBEAPIDll.dll")]
        static extern Int32 EnableGFX(Int32 iGFXEnable);

        [DllImport("SBEAPIDll.dll")]
        static extern Int32 GetGain(ref Int32 value);
       [DllImport("SBEAPIDll.dll")]
        static extern Int32 SetGain(Int32 value);        
        /// <summary>
        /// Initialize the Dll. this should be called once at the start
        /// </summary>
        public Int32 InitializeBandExpander()
        {
            Int32 hr = -1;
            // Checking the file first keeps Init from running when the DLL is absent, since a
            // first P/Invoke call that can't load its library throws DllNotFoundException; hr then
            // stays -1.
            if(File.Exists(sCBXAPOFilePath))
            {
                hr = Init();
                // A nonzero Init result is returned unchanged and leaves the wrapper
                // uninitialized: Init returning 5 yields 5, and later calls return -1.
                if (hr == 0)
                {
                    bIsBrinovelBandExpanderInitialized = true;
                }                               
            }
            return hr;
        }
        /// <summary>
        /// Get LFX enabled state. Return Zero if succeeded
        /// </summary>
        public Int32 GetLFXEnabledState(ref Int32 iLFXState) 
        {
            Int32 hr = -1;
            // Before a successful initialization, iLFXState keeps whatever the caller passed in,
            // so read it only when the returned hr is 0.
            if(bIsBrinovelBandExpanderInitialized)
            {
                hr = IsLFXEnabled(ref iLFXState);
            }            
            return hr;
        }
        /// <summary>
        /// Set LFX enabled state with 0 and 1. Return Zero if succeeded
        /// </summary>
        public Int32 SetLFXEnableState(Int32 iLFXEnableState)
        {
            Int32 hr = -1;
            if (bIsBrinovelBandExpanderInitialized)
            {
                 hr = EnableLFX(iLFXEnableState);
            }
            return hr;
        }
        /// <summary>
        /// Get GFX enabled state. Return Zero if succeeded
        /// </summary>
        public Int32 GetGFXEnabledState(ref Int32 iGFXState)
        {
            Int32 hr = -1;
            if(bIsBrinovelBandExpanderInitialized)
            {
                hr = IsGFXEnabled(ref iGFXState);
            }            
            return hr;
        }
        /// <summary>
        /// Set GFX enabled state with 0 and 1. Return Zero if succeeded
        /// </summary>
        public Int32 SetGFXEnableState(Int32 iGFXEnableState)
        {
            Int32 hr = -1;
            if (bIsBrinovelBandExpanderInitialized)
            {
                hr = EnableGFX(iGFXEnableState);
            }            
            return hr;
        }
        public Int32 GetGainValue(ref Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBandExpanderInitialized)
            {
                hr = GetGain(ref iValue);
            }
            return hr;
        }
        public Int32 SetGainValue(Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBandExpanderInitialized)
            {
                hr = SetGain(iValue);
            }
            return hr;
        }      
        public void UnInitialize()
        {
            // Both conditions must hold, so calling this without a successful Init, or after the
            // DLL file is gone, does nothing.
            if (File.Exists(sCBXAPOFilePath) && bIsBrinovelBandExpanderInitialized)
            {
                Cleanup();
            }
        }
    }
}
