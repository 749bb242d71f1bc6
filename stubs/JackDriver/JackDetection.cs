// Stand-in for the sound card driver's jack detection (the driver side of RalreTra.PlugDetect), a
// device that is not here. It keeps the type the jack is retasked to and signals the insertion
// events registered with it. IsPresent and InsertJack are the host's side: whether the driver is
// loaded, and a plug going into the jack.
using System.Collections.Generic;
using System.Threading;

namespace JackDriver
{
    public static class JackDetection
    {
        private static readonly object _lock = new object();
        private static readonly List<EventWaitHandle> _insertionEvents = new List<EventWaitHandle>();
        private static string _deviceType = "Headphones";

        static JackDetection()
        {
            IsPresent = true;
        }

        public static bool IsPresent { get; set; }

        public static string DeviceType
        {
            get { lock (_lock) { return _deviceType; } }
            set { lock (_lock) { _deviceType = value; } }
        }

        public static bool RegisterInsertionEvent(EventWaitHandle insertionEvent)
        {
            lock (_lock)
            {
                if (!IsPresent)
                {
                    return false;
                }
                _insertionEvents.Add(insertionEvent);
                return true;
            }
        }

        public static void UnregisterInsertionEvent(EventWaitHandle insertionEvent)
        {
            lock (_lock)
            {
                _insertionEvents.Remove(insertionEvent);
            }
        }

        public static void InsertJack()
        {
            lock (_lock)
            {
                foreach (EventWaitHandle insertionEvent in _insertionEvents)
                {
                    insertionEvent.Set();
                }
            }
        }
    }
}
