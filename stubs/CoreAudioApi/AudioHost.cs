// Stand-in for Windows' audio endpoint system (the CoreAudioApi wrapper over Core Audio).
// One in-process store of endpoints, loaded at first use from AudioDevices.xml beside this
// assembly. AudioHost's public members are the host's own side (a device plugged in or removed,
// a default changed); they change the store and raise the same notifications.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace CoreAudioApi
{
    public static class AudioHost
    {
        private static readonly object _lock = new object();
        private static List<Endpoint> _endpoints;
        private static Dictionary<string, string> _defaults;
        private static readonly List<WeakReference<MMDeviceEnumerator>> _enumerators = new List<WeakReference<MMDeviceEnumerator>>();

        /// <summary>
        /// Loads the device list again, as the host has it after a restart.
        /// </summary>
        public static void Reset()
        {
            lock (_lock)
            {
                _endpoints = new List<Endpoint>();
                _defaults = new Dictionary<string, string>();
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(Path.GetDirectoryName(typeof(AudioHost).Assembly.Location), "AudioDevices.xml"));
                foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Device"))
                {
                    Endpoint ep = new Endpoint(e);
                    _endpoints.Add(ep);
                    foreach (string role in e.GetAttribute("default").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        _defaults[DefaultKey(ep.Flow, (ERole)Enum.Parse(typeof(ERole), role))] = ep.Id;
                    }
                }
            }
        }

        /// <summary>
        /// A device plugged in, removed, disabled or unplugged.
        /// </summary>
        public static void SetState(string id, EDeviceState state)
        {
            Find(id).State = state;
            foreach (MMDeviceEnumerator en in LiveEnumerators())
            {
                en.RaiseDeviceStateChanged(new AudioDeviceStateChangedData(id));
            }
        }

        /// <summary>
        /// Makes the endpoint the default for the role of its flow. An endpoint that is not active
        /// is refused with E_INVALIDARG and nothing changes.
        /// </summary>
        public static int SetDefault(string id, ERole role)
        {
            Endpoint ep = Find(id);
            if (ep.State != EDeviceState.DEVICE_STATE_ACTIVE)
            {
                return unchecked((int)0x80070057);
            }
            lock (_lock)
            {
                _defaults[DefaultKey(ep.Flow, role)] = id;
            }
            foreach (MMDeviceEnumerator en in LiveEnumerators())
            {
                en.RaiseDefaultDeviceChanged(new AudioDefaultDeviceChangedData(ep.Flow));
            }
            return 0;
        }

        internal static List<Endpoint> Endpoints
        {
            get
            {
                if (_endpoints == null)
                {
                    Reset();
                }
                return _endpoints;
            }
        }

        internal static Endpoint Find(string id)
        {
            return Endpoints.Find(ep => ep.Id == id);
        }

        internal static Endpoint FindDefault(EDataFlow flow, ERole role)
        {
            string id;
            List<Endpoint> all = Endpoints;
            lock (_lock)
            {
                if (!_defaults.TryGetValue(DefaultKey(flow, role), out id))
                {
                    return null;
                }
            }
            return all.Find(ep => ep.Id == id);
        }

        internal static void Register(MMDeviceEnumerator enumerator)
        {
            lock (_lock)
            {
                _enumerators.Add(new WeakReference<MMDeviceEnumerator>(enumerator));
            }
        }

        private static List<MMDeviceEnumerator> LiveEnumerators()
        {
            List<MMDeviceEnumerator> live = new List<MMDeviceEnumerator>();
            lock (_lock)
            {
                _enumerators.RemoveAll(w => { MMDeviceEnumerator en; if (w.TryGetTarget(out en)) { live.Add(en); return false; } return true; });
            }
            return live;
        }

        private static string DefaultKey(EDataFlow flow, ERole role)
        {
            return flow + "/" + role;
        }
    }

    /// <summary>
    /// One endpoint of the store. MMDevice wrappers are made afresh on every call and share it.
    /// </summary>
    internal class Endpoint
    {
        public readonly string Id;
        public readonly string Name;
        public readonly string HardwareId;
        public readonly EDataFlow Flow;
        public EDeviceState State;
        public readonly float[] Peaks;
        public readonly float Signal;
        public readonly AudioEndpointVolume Volume;
        public readonly AudioVolumeLevel Boost;

        public Endpoint(XmlElement e)
        {
            Id = e.GetAttribute("id");
            Name = e.GetAttribute("name");
            HardwareId = e.GetAttribute("hwid").ToLowerInvariant();
            Flow = (EDataFlow)Enum.Parse(typeof(EDataFlow), e.GetAttribute("flow"));
            State = (EDeviceState)int.Parse(e.GetAttribute("state"));
            int channels = int.Parse(e.GetAttribute("channels"));
            Peaks = new float[channels];
            for (int i = 0; i < channels; i++)
            {
                Peaks[i] = Number(e, "peak", 0);
            }
            Signal = Number(e, "signal", 0);
            Volume = new AudioEndpointVolume(channels, Number(e, "volume", 1), e.GetAttribute("mute") == "true");
            if (e.HasAttribute("boost"))
            {
                Boost = new AudioVolumeLevel(Number(e, "boost", 0), Number(e, "boostMin", 0), Number(e, "boostMax", 0), Number(e, "boostStep", 0));
            }
        }

        internal static float Number(XmlElement e, string name, float missing)
        {
            string s = e.GetAttribute(name);
            return s.Length == 0 ? missing : float.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
