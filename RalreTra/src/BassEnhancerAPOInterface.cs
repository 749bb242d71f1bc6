/*
 * Wraps a native bass-enhancer audio-processing DLL, exposing its LFX and GFX enable switches and
 * five knob values (frequency, threshold, attack, input level and Sch level) as paired get and set
 * methods. InitializeBassEnhancer must run first. It verifies the DLL exists in the Windows system
 * directory, calls the native Init and, on a 0 result, sets the flag that gates every other
 * wrapper. Each wrapper returns the native Int32 status, with 0 meaning success, or returns -1
 * without touching native code while uninitialized. UnInitialize releases the native side through
 * Cleanup.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace RalreTra
{
    public class BassEnhancerAPOInterface
    {
        /// <summary>
        /// This absolute path is used only by the File.Exists checks in initialization and
        /// UnInitialize; the library itself is loaded by the DllImport file name.
        /// </summary>
        string sCBEAPOFilePath = Path.Combine(Environment.SystemDirectory, "CBEAPIDll.dll");
        /// <summary>
        /// Set only when Init returns 0; every getter and setter tests it before calling into the
        /// native library.
        /// </summary>
        bool bIsBrinovelBassEnhancerInitialized = false;

        /// <summary>
        /// Knob getters take a ref Int32 that the native code writes into, and setters pass the
        /// value directly. No range check happens on the managed side, so the native DLL alone
        /// decides which values it accepts.
        /// </summary>
        [DllImport("CBEAPIDll.dll")]
        static extern void Cleanup();
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 Init();
        /// <summary>
        /// EntryPoint binds the managed name APICleanup to the same native Cleanup export that the
        /// Cleanup declaration above uses.
        /// </summary>
        [DllImport("CBEAPIDll.dll", EntryPoint = "Cleanup")]
        static extern void APICleanup();
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 IsLFXEnabled(ref Int32 iLFXValue);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 EnableLFX(Int32 iLFXEnable);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 IsGFXEnabled(ref Int32 iGFXValue);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 EnableGFX(Int32 iGFXEnable);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 GetFrequency(ref Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 SetFrequency(Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 GetThresh(ref Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 SetThresh(Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 GetAttack(ref Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 SetAttack(Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 GetInputLevel(ref Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 SetInputLevel(Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 GetSchLevel(ref Int32 value);
        [DllImport("CBEAPIDll.dll")]
        static extern Int32 SetSchLevel(Int32 value);
        /// <summary>
        /// Initialize the Dll. this should be called once at the start
        /// </summary>
        public Int32 InitializeBassEnhancer()
        {
            Int32 hr = -1;
            // Without the file, Init is never attempted, which avoids the DllNotFoundException a
            // failed P/Invoke load would raise; the method then returns -1.
            if (File.Exists(sCBEAPOFilePath))
            {
                hr = Init();
                // Only an exact 0 counts as success. A nonzero code such as 1 is returned as is,
                // and every other wrapper keeps returning -1.
                if (hr == 0)
                {
                    bIsBrinovelBassEnhancerInitialized = true;
                }
            }
            return hr;
        }

        public Int32 GetLFXEnabledState(ref Int32 iLFXState)
        {
            Int32 hr = -1;
            // On the uninitialized path iLFXState is left as the caller passed it, so its value
            // means something only when hr is 0.
            if (bIsBrinovelBassEnhancerInitialized)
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
            if (bIsBrinovelBassEnhancerInitialized)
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
            if (bIsBrinovelBassEnhancerInitialized)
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
            // The 0/1 convention from the summary is not enforced here, so a value such as 2 goes
            // straight to EnableGFX and its status is returned.
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = EnableGFX(iGFXEnableState);
            }
            return hr;
        }
        /// <summary>
        /// Get Frequency Knob value
        /// </summary>
        public Int32 GetFrequencyValue(ref Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = GetFrequency(ref iValue);
            }
            return hr;
        }
        /// <summary>
        /// Set Frequency Knob value
        /// </summary>
        public Int32 SetFrequencyValue(Int32 iValue)
        {
            // For example, before a successful init SetFrequencyValue(100) returns -1 and nothing
            // reaches the native DLL; afterwards it returns SetFrequency's own status.
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = SetFrequency(iValue);
            }
            return hr;
        }        
        /// <summary>
        /// Get Threshold Knob value
        /// </summary>
        public Int32 GetThreshValue(ref Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = GetThresh(ref iValue);
            }
            return hr;
        }
        /// <summary>
        /// Set Threshold Knob value
        /// </summary>
        public Int32 SetThreshValue(Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = SetThresh(iValue);
            }
            return hr;
        }

        public Int32 GetAttackValue(ref Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = GetAttack(ref iValue);
            }
            return hr;
        }

        public Int32 SetAttackValue(Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = SetAttack(iValue);
            }
            return hr;
        }
        /// <summary>
        /// Get input level Knob value
        /// </summary>
        public Int32 GetInputLevelValue(ref Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = GetInputLevel(ref iValue);
            }
            return hr;
        }
        /// <summary>
        /// Set input level Knob Value
        /// </summary>
        public Int32 SetInputLevelValue(Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = SetInputLevel(iValue);
            }
            return hr;
        }        
        /// <summary>
        /// Get Sch level Knob value
        /// </summary>
        public Int32 GetSchLevelValue(ref Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = GetSchLevel(ref iValue);
            }
            return hr;
        }
        /// <summary>
        /// Set Sch level knob Value
        /// </summary>
        public Int32 SetSchLevelValue(Int32 iValue)
        {
            Int32 hr = -1;
            if (bIsBrinovelBassEnhancerInitialized)
            {
                hr = SetSchLevel(iValue);
            }
            return hr;
        }
               
        public void UnInitialize() 
        {
            // Cleanup is skipped unless Init succeeded and the file is still present, so
            // UnInitialize does nothing after a failed or skipped initialization.
            if (File.Exists(sCBEAPOFilePath) && bIsBrinovelBassEnhancerInitialized)
            {
                Cleanup();
            }
        }
    }
}
