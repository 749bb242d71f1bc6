using System;
using System.Runtime.InteropServices;
using System.Threading;
using JackDriver;

namespace RalreTra
{
    /// <summary>
    /// The sound card driver's jack detection: the event it signals when a jack is inserted, and
    /// the type the jack is retasked to ("Headphones" or "Line In"). An event handle is a GCHandle
    /// of the event. Calls return 0 on success, as the driver's do.
    /// </summary>
    public class PlugDetect
    {
        private const uint WAIT_OBJECT_0 = 0x0;
        private const uint WAIT_FAILED = 0xFFFFFFFF;

        /// <summary>
        /// False when the driver's jack detection is not there.
        /// </summary>
        public bool Initialize()
        {
            return JackDetection.IsPresent;
        }

        public IntPtr CreateTheInsertionEvent()
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(new AutoResetEvent(false)));
        }

        public int RegisterForEvent(IntPtr eventHandle, ref int result)
        {
            result = JackDetection.RegisterInsertionEvent(EventOf(eventHandle)) ? 0 : -1;
            return result;
        }

        public int GetDeviceType(ref string deviceType, ref int result)
        {
            deviceType = JackDetection.DeviceType;
            result = 0;
            return result;
        }

        public int SetDeviceType(string deviceType, ref int result)
        {
            JackDetection.DeviceType = deviceType;
            result = 0;
            return result;
        }

        /// <summary>
        /// Blocks until the driver signals an insertion: WAIT_OBJECT_0, or WAIT_FAILED once the
        /// handle is closed.
        /// </summary>
        public uint WaitForObj(IntPtr eventHandle)
        {
            try
            {
                return EventOf(eventHandle).WaitOne() ? WAIT_OBJECT_0 : WAIT_FAILED;
            }
            catch (ObjectDisposedException)
            {
                return WAIT_FAILED;
            }
        }

        public void CloseEventHandle(IntPtr eventHandle)
        {
            if (eventHandle == IntPtr.Zero)
            {
                return;
            }
            GCHandle handle = GCHandle.FromIntPtr(eventHandle);
            EventWaitHandle insertionEvent = (EventWaitHandle)handle.Target;
            JackDetection.UnregisterInsertionEvent(insertionEvent);
            insertionEvent.Close();
            handle.Free();
        }

        private static EventWaitHandle EventOf(IntPtr eventHandle)
        {
            return (EventWaitHandle)GCHandle.FromIntPtr(eventHandle).Target;
        }
    }
}
