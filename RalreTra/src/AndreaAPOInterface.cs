using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Resources;
using System.Windows;
using System.Threading;

namespace RalreTra
{
    /// <summary>
    /// Andrea Audio Filters COM Object Interface for 32 bit
    /// </summary>
    #region Andrea CoreAudio Interface Import 32 bit
    // WORKS IN 32 and 64 bit (self identifies) in COM .NET Wrapper (AECLCom.dll in 32bit / AECLCo64.dll in 64bit)
    //register non-managed unmanaged com object dll at: To register C:\Windows\Microsoft.NET\Framework\v4.0.30319\RegAsm.exe AECLCom.dll
    //To unregister C:\Windows\Microsoft.NET\Framework\v4.0.30319\RegAsm.exe /U AECLCom.dll
    //32 bit Com Interface
    public class AndreaAPOInterface
    {
        #region Import version 32 bit
        /// <summary>
        /// Without EntryPoint the exported name is taken from the method name. The 64-bit imports
        /// below carry a _64 suffix, so they name their export explicitly.
        /// </summary>
        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AEGetVersion();
        #endregion

        #region Import Pure Audio 32 bit
        /// <summary>
        /// By default a bool return is marshalled as a 4-byte Win32 BOOL, where any nonzero value
        /// reads as true. The bool parameters of the Set imports are marshalled the same way.
        /// </summary>
        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsAPODisabled();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsRenderPureAudioAvailable();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetRenderPureAudio();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetRenderPureAudio(bool bPureAudioValue);

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsPureAudioAvailable();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetPureAudio();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetPureAudio(bool bPureAudioValue);
        #endregion

        #region Import Echo Cancellation 32 bit
        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsEchoStopAvailable();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetEchoStop();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetEchoStop(bool bEchoStopValue);
        #endregion

        #region Import Intel Beam Forming DSDA2 and DSDA 3 32 bit

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsDSDA2Available();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetDSDA2();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetDSDA2(bool bLightBeamValue);

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsDSDA3Available();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetDSDA3();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetDSDA3(bool bAggressiveBeamValue);

        #endregion

        #region Register Callback for Dynamic Andrea Filter Changes in Andrea Shell, Core Audio Manager etc
        //Use callback to force state changes to UI in WPF etc 32 bit
        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AERegisterNotificationCallback(AEAPOCTRLCALLBACK fnCallback, IntPtr lpContext);

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AEUnregisterNotificationCallback(AEAPOCTRLCALLBACK fnCallback);
        #endregion

        #region Andrea Filters 3.0 initial definition 32 bit
        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsEQAvailable();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetEQEnabled();

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetEQEnabled(bool bEQEnabledValue);

        /// <summary>
        /// A float[] is blittable, so it is pinned for the call and passed as a pointer to its
        /// first element. Values the library writes land directly in the caller's array. Nothing
        /// here checks the array's length, so the caller decides its size.
        /// </summary>
        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AEGetEQValues(float[] farrayEQGetFloatValues);

        [DllImport("AECLCom.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetEQValues(float[] farrayEQSetFloatValues);


        #endregion

        #region Import version 64 bit
        /// <summary>
        /// P/Invoke binds an import on its first call, so AECLCo64.dll is loaded only when a _64
        /// method runs, and AECLCom.dll only when a 32-bit one does. The other library need not be
        /// present as long as its imports are never called.
        /// </summary>
        [DllImport("AECLCo64.dll", EntryPoint = "AEGetVersion", CallingConvention = CallingConvention.StdCall)]
        static extern int AEGetVersion_64();
        #endregion

        #region Import Pure Audio 64 bit
        [DllImport("AECLCo64.dll", EntryPoint = "AEIsAPODisabled", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsAPODisabled_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEIsRenderPureAudioAvailable", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsRenderPureAudioAvailable_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetRenderPureAudio", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetRenderPureAudio_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AESetRenderPureAudio", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetRenderPureAudio_64(bool bPureAudioValue);

        [DllImport("AECLCo64.dll", EntryPoint = "AEIsPureAudioAvailable", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsPureAudioAvailable_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetPureAudio", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetPureAudio_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AESetPureAudio", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetPureAudio_64(bool bPureAudioValue);
        #endregion

        #region Import Echo Cancellation 64 bit
        [DllImport("AECLCo64.dll", EntryPoint = "AEIsEchoStopAvailable", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsEchoStopAvailable_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetEchoStop", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetEchoStop_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AESetEchoStop", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetEchoStop_64(bool bEchoStopValue);
        #endregion

        #region Import Intel Beam Forming DSDA2 and DSDA 3 64 bit
        [DllImport("AECLCo64.dll", EntryPoint = "AEIsDSDA2Available", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsDSDA2Available_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetDSDA2", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetDSDA2_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AESetDSDA2", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetDSDA2_64(bool bLightBeamValue);

        [DllImport("AECLCo64.dll", EntryPoint = "AEIsDSDA3Available", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsDSDA3Available_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetDSDA3", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetDSDA3_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AESetDSDA3", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetDSDA3_64(bool bAggressiveBeamValue);

        #endregion

        #region Register Callback for Dynamic Andrea Filter Changes in Andrea Shell, Core Audio Manager etc
        //Use callback to force state changes to UI in WPF etc 64 bit

        [DllImport("AECLCo64.dll", EntryPoint = "AERegisterNotificationCallback", CallingConvention = CallingConvention.StdCall)]
        static extern int AERegisterNotificationCallback_64(AEAPOCTRLCALLBACK fnCallback, IntPtr lpContext);

        [DllImport("AECLCo64.dll", EntryPoint = "AEUnregisterNotificationCallback", CallingConvention = CallingConvention.StdCall)]
        static extern int AEUnregisterNotificationCallback_64(AEAPOCTRLCALLBACK fnCallback);
        #endregion

        #region Andrea Filters 3.0 initial definition 64 bit
        [DllImport("AECLCo64.dll", EntryPoint = "AEIsEQAvailable", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEIsEQAvailable_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetEQEnabled", CallingConvention = CallingConvention.StdCall)]
        static extern bool AEGetEQEnabled_64();

        [DllImport("AECLCo64.dll", EntryPoint = "AESetEQEnabled", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetEQEnabled_64(bool bEQEnabledValue);

        [DllImport("AECLCo64.dll", EntryPoint = "AEGetEQValues", CallingConvention = CallingConvention.StdCall)]
        static extern int AEGetEQValues_64(float[] farrayEQGetFloatValues);

        [DllImport("AECLCo64.dll", EntryPoint = "AESetEQValues", CallingConvention = CallingConvention.StdCall)]
        static extern int AESetEQValues_64(float[] farrayEQSetFloatValues);

        #endregion

        #region Private Variables for Andrea COM object
        /// <summary>
        /// This holds the last context value received by the callback.
        /// </summary>
        private IntPtr pThis;
        private GCHandle m_gch;
        /// <summary>
        /// This holds the single delegate instance passed at registration and again at
        /// unregistration. While this field is reachable the delegate is not collected, so the
        /// function pointer held by the native library stays valid.
        /// </summary>
        private AEAPOCTRLCALLBACK m_AECallBack;
        #endregion

        #region Private Variables for Andrea Callback
        // from http://www.codeproject.com/Articles/9068/Dive-into-Unmanaged-NET-Callbacks-using-C

        // All internal/unmanaged callbacks need to goto externally to deregister
        // and deal with multiple thread issues in app delegate which created the object.

        private int RealType;
        private int RealValue;

        //This is bound to app.cs in delegate to deal with multiple threads in WPF etc.
        private BrinovelUIAndreaMessageDelegate m_activateEventHandlers;
        #endregion

        #region Private Variables to detect OS version to call 64/32 bit binaries
        /// <summary>
        /// The flag is set once in the constructor from the process's bitness, since a process
        /// loads only a library of its own bitness. Every wrapper and the finalizer branch on it,
        /// so registration and unregistration always go to the same library.
        /// </summary>
        private bool bIs64bitOS;
        #endregion

        #region Deregister in destructor
        // Deregister call back from Andrea AEAPO2Ctrl.dll Object.
        // Due to .net problem of exception thrown in catch, we trap and
        // gracefully deregister in the destructor

        ~AndreaAPOInterface()
        {
            // The finalizer runs on the finalizer thread. It passes the same delegate instance
            // that was registered, because the library identifies the callback to remove by that
            // pointer.
            if (bIs64bitOS == true)
            {
                AEUnregisterNotificationCallback_64(m_AECallBack);
            }
            else
            {
                AEUnregisterNotificationCallback(m_AECallBack);
            }

            // This runs only after the unregister call above, so the library has stopped using the
            // context pointer made from this handle before the handle is released. The constructor
            // always allocates the handle, so Free is never called on an empty one.
            m_gch.Free();
        }

        #endregion

        internal AndreaAPOInterface()
        {
            //test whether we need to use 32 or 64 bit binaries to call Andrea Audio Filters.
            bIs64bitOS = Environment.Is64BitProcess;

            // This is important for edge case situations and when reentering is possible  
            //  gch will be used to avoid premature gc interference when used with unmanaged code.
            // A weak handle does not root this object, so the finalizer can run and unregister
            // the callback once the object is dropped. The handle is released only there.
            m_gch = GCHandle.Alloc(this, GCHandleType.Weak);

            // Create delegate before calling in.  If it is created in the call parameter,  
            //  the runtime loses track of it after the call returns and we crash  
            //  This is for .NET GC, using GCHandle also to GC collect on unmanaged objects (C#)

            m_AECallBack = FiltersCallback;

            //register callback
            if (bIs64bitOS == true)
            {
                // The context passed here comes back as lpContext on every callback.
                AERegisterNotificationCallback_64(m_AECallBack, GCHandle.ToIntPtr(m_gch));
            }
            else
            {
                AERegisterNotificationCallback(m_AECallBack, GCHandle.ToIntPtr(m_gch));
            }

        }

        /// <summary>
        /// The native library calls this on whatever thread it uses, and the handlers reached
        /// through FireEvent run synchronously on that same thread. WPF handlers have to hand work
        /// to the dispatcher before touching controls. lpContext is the value GCHandle.ToIntPtr
        /// produced at registration.
        /// </summary>
        private void FiltersCallback(int iType, int iValue, IntPtr lpContext)
        {
            pThis = lpContext;

            // The values are kept in fields because FireEvent takes no arguments. Each callback
            // overwrites the previous pair, and FireEvent reports whatever pair is stored when it
            // reads them.
            RealType = iType;
            RealValue = iValue;

            //Notify main program
            FireEvent();                      // throws callback.
        }

        /// <summary>
        /// Explicit accessors replace the compiler-generated event field. Handlers are stored in
        /// m_activateEventHandlers, which FireEvent reads directly.
        /// </summary>
        public event BrinovelUIAndreaMessageDelegate ActivateEvent
        {
            add
            {
                BrinovelUIAndreaMessageDelegate oldHandlers;
                BrinovelUIAndreaMessageDelegate newHandlers;

                // This is a lock-free add. If another thread changed m_activateEventHandlers between
                // the read and the exchange, CompareExchange returns the newer value and the loop
                // retries with it. Combining with a null oldHandlers yields value itself.
                do
                {
                    oldHandlers = m_activateEventHandlers;
                    newHandlers = (BrinovelUIAndreaMessageDelegate)Delegate.Combine(oldHandlers, value);
                }
                while (Interlocked.CompareExchange(ref m_activateEventHandlers, newHandlers, oldHandlers) != oldHandlers);
            }

            remove
            {
                BrinovelUIAndreaMessageDelegate oldHandlers;
                BrinovelUIAndreaMessageDelegate newHandlers;

                // This uses the same retry scheme as add. Removing the last handler leaves
                // m_activateEventHandlers null, which FireEvent checks. Removing a handler that was
                // never added leaves m_activateEventHandlers unchanged.
                do
                {
                    oldHandlers = m_activateEventHandlers;
                    newHandlers = (BrinovelUIAndreaMessageDelegate)Delegate.Remove(oldHandlers, value);
                }
                while (Interlocked.CompareExchange(ref m_activateEventHandlers, newHandlers, oldHandlers) != oldHandlers);
            }
        }

        //We need to use this when we integrate with WPF, visual C#, etc.  Ensures thread safety.
        public void FireEvent()
        {
            BrinovelUIAndreaMessageDelegate func = m_activateEventHandlers; //Copy to a temporary variable to be thread-safe.
            if (func != null)
                func(RealType, RealValue);
        }

        public int GetAndreaVersion()
        {
            int iVersion = 0;
            if (bIs64bitOS == true)
            {
                iVersion = AEGetVersion_64();
            }
            else
            {
                iVersion = AEGetVersion();
            }
            return iVersion;
        }

        public bool IsAndreaAPOEnabled()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = !AEIsAPODisabled_64();
            }
            else
            {
                bResult = !AEIsAPODisabled();
            }
            return bResult;
        }

        public bool IsAndreaRenderPureAudioAvailable()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEIsRenderPureAudioAvailable_64();
            }
            else
            {
                bResult = AEIsRenderPureAudioAvailable();
            }
            return bResult;
        }

        public bool GetRenderPureAudioState()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEGetRenderPureAudio_64();
            }
            else
            {
                bResult = AEGetRenderPureAudio();
            }
            return bResult;
        }

        /// <summary>
        /// The native status is returned unchanged. The initial 0 is replaced on both branches, so
        /// it is never what the caller sees. The other Set methods follow the same pattern.
        /// </summary>
        public int SetRenderPureAudioState(bool bPureAudioRenderState)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetRenderPureAudio_64(bPureAudioRenderState);
            }
            else
            {
                iResult = AESetRenderPureAudio(bPureAudioRenderState);
            }
            return iResult;
        }

        public bool IsAndreaEQAvailable()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEIsEQAvailable_64();
            }
            else
            {
                bResult = AEIsEQAvailable();
            }
            return bResult;
        }

        public bool IsAndreaEQEnabled()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEGetEQEnabled_64();
            }
            else
            {
                bResult = AEGetEQEnabled();
            }
            return bResult;
        }

        public int SetAndreaEQEnabled(bool bEQEnabledState)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetEQEnabled_64(bEQEnabledState);
            }
            else
            {
                iResult = AESetEQEnabled(bEQEnabledState);
            }
            return iResult;
        }

        /// <summary>
        /// The caller allocates the array. The library fills it in place, and the same reference is
        /// returned rather than a new array; when the library reports an error, null is returned.
        /// </summary>
        public float[] GetAndreaEQValues(float[] farrayEQGetValues)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AEGetEQValues_64(farrayEQGetValues);
            }
            else
            {
                iResult = AEGetEQValues(farrayEQGetValues);
            }
            return iResult == 0 ? farrayEQGetValues : null;
        }

        public int SetAndreaEQValues(float[] farrayEQSetValues)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetEQValues_64(farrayEQSetValues);
            }
            else
            {
                iResult = AESetEQValues(farrayEQSetValues);
            }
            return iResult;
        }

        public bool IsAndreaPureAudioAvailable()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEIsPureAudioAvailable_64();
            }
            else
            {
                bResult = AEIsPureAudioAvailable();
            }
            return bResult;
        }

        public bool GetPureAudioState()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEGetPureAudio_64();
            }
            else
            {
                bResult = AEGetPureAudio();
            }
            return bResult;
        }

        public int SetPureAudioState(bool bPureAudioState)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetPureAudio_64(bPureAudioState);
            }
            else
            {
                iResult = AESetPureAudio(bPureAudioState);
            }
            return iResult;
        }

        public bool IsAndreaAcousticEchoCancellationAvailable()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEIsEchoStopAvailable_64();
            }
            else
            {
                bResult = AEIsEchoStopAvailable();
            }
            return bResult;
        }

        public bool GetAcousticEchoCancellationState()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEGetEchoStop_64();
            }
            else
            {
                bResult = AEGetEchoStop();
            }
            return bResult;
        }

        public int SetAcousticEchoCancellationState(bool bEchoStopState)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetEchoStop_64(bEchoStopState);
            }
            else
            {
                iResult = AESetEchoStop(bEchoStopState);
            }
            return iResult;
        }

        public bool IsAndreaLightBeamFormingAvailable()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEIsDSDA2Available_64();
            }
            else
            {
                bResult = AEIsDSDA2Available();
            }
            return bResult;
        }

        public bool GetLightBeamFormingState()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEGetDSDA2_64();
            }
            else
            {
                bResult = AEGetDSDA2();
            }
            return bResult;
        }

        public int SetLightBeamFormingState(bool bLightBeamState)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetDSDA2_64(bLightBeamState);
            }
            else
            {
                iResult = AESetDSDA2(bLightBeamState);
            }
            return iResult;
        }

        public bool IsAndreaAggressiveBeamFormingAvailable()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEIsDSDA3Available_64();
            }
            else
            {
                bResult = AEIsDSDA3Available();
            }
            return bResult;
        }

        public bool GetAggressiveBeamFormingState()
        {
            bool bResult = false;
            if (bIs64bitOS == true)
            {
                bResult = AEGetDSDA3_64();
            }
            else
            {
                bResult = AEGetDSDA3();
            }
            return bResult;
        }

        public int SetAggressiveBeamFormingState(bool bAggressiveBeamState)
        {
            int iResult = 0;
            if (bIs64bitOS == true)
            {
                iResult = AESetDSDA3_64(bAggressiveBeamState);
            }
            else
            {
                iResult = AESetDSDA3(bAggressiveBeamState);
            }
            return iResult;
        }

        /// <summary>
        /// Each filter counts only when it is both available and switched on. The &amp;&amp; skips
        /// the state query when a filter is unavailable. The method returns at the first match.
        /// Render pure audio and the equalizer are not consulted here.
        /// </summary>
        public bool IsAnyAndreaProcessingEnabled()
        {
            if (IsAndreaPureAudioAvailable() && GetPureAudioState())
            {
                return true;
            }
            if (IsAndreaAcousticEchoCancellationAvailable() && GetAcousticEchoCancellationState())
            {
                return true;
            }
            if (IsAndreaLightBeamFormingAvailable() && GetLightBeamFormingState())
            {
                return true;
            }
            if (IsAndreaAggressiveBeamFormingAvailable() && GetAggressiveBeamFormingState())
            {
                return true;
            }
            return false;
        }
    }
    #endregion
}
