// Stand-in for Windows' audio endpoint system (the CoreAudioApi wrapper over Core Audio):
// the enumerator over the in-memory store, its collection, enums and notifications.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CoreAudioApi
{
    /// <summary>
    /// A mask with bits outside the four states is accepted in this stub, while Windows'
    /// EnumAudioEndpoints rejects it with E_INVALIDARG.
    /// </summary>
    public enum EDataFlow
    {
        eRender = 0,
        eCapture = 1,
        eAll = 2
    }

    public enum ERole
    {
        eConsole = 0,
        eMultimedia = 1,
        eCommunications = 2
    }

    /// <summary>
    /// Windows' values.
    /// </summary>
    [Flags]
    public enum EDeviceState
    {
        DEVICE_STATE_ACTIVE = 0x1,
        DEVICE_STATE_DISABLED = 0x2,
        DEVICE_STATE_NOTPRESENT = 0x4,
        DEVICE_STATE_UNPLUGGED = 0x8
    }

    public class AudioDefaultDeviceChangedData
    {
        internal AudioDefaultDeviceChangedData(EDataFlow flow)
        {
            DataFlow = flow;
        }

        public EDataFlow DataFlow { get; private set; }
    }

    public class AudioDeviceStateChangedData
    {
        internal AudioDeviceStateChangedData(string id)
        {
            DeviceId = id;
        }

        public string DeviceId { get; private set; }
    }

    public delegate void AudioDefaultDeviceChangedDelegate(AudioDefaultDeviceChangedData data);
    public delegate void AudioDeviceStateChangedDelegate(AudioDeviceStateChangedData data);

    /// <summary>
    /// Notifications reach every live enumerator, raised on the thread that changed the store.
    /// </summary>
    public class MMDeviceEnumerator
    {
        public event AudioDefaultDeviceChangedDelegate OnDefaultDeviceChangedNotification;
        public event AudioDeviceStateChangedDelegate OnDeviceStateChangedNotification;

        public MMDeviceEnumerator()
        {
            AudioHost.Register(this);
        }

        public MMDeviceCollection EnumerateAudioEndPoints(EDataFlow dataFlow, EDeviceState dwStateMask)
        {
            List<MMDevice> devices = new List<MMDevice>();
            foreach (Endpoint ep in AudioHost.Endpoints)
            {
                if ((dataFlow == EDataFlow.eAll || dataFlow == ep.Flow) && (ep.State & dwStateMask) != 0)
                {
                    devices.Add(new MMDevice(ep));
                }
            }
            return new MMDeviceCollection(devices);
        }

        /// <summary>
        /// Throws E_NOTFOUND, as Windows does, when the flow has no default endpoint.
        /// </summary>
        public MMDevice GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role)
        {
            Endpoint ep = AudioHost.FindDefault(dataFlow, role);
            if (ep == null)
            {
                throw new COMException("Element not found.", unchecked((int)0x80070490));
            }
            return new MMDevice(ep);
        }

        /// <summary>
        /// An id that matches no endpoint gives null in this stub, whereas Windows'
        /// IMMDeviceEnumerator::GetDevice fails with E_NOTFOUND.
        /// </summary>
        public MMDevice GetDevice(string id)
        {
            Endpoint ep = AudioHost.Find(id);
            return ep == null ? null : new MMDevice(ep);
        }

        internal void RaiseDefaultDeviceChanged(AudioDefaultDeviceChangedData data)
        {
            AudioDefaultDeviceChangedDelegate handler = OnDefaultDeviceChangedNotification;
            if (handler != null)
            {
                handler(data);
            }
        }

        internal void RaiseDeviceStateChanged(AudioDeviceStateChangedData data)
        {
            AudioDeviceStateChangedDelegate handler = OnDeviceStateChangedNotification;
            if (handler != null)
            {
                handler(data);
            }
        }
    }

    public class MMDeviceCollection
    {
        private readonly List<MMDevice> _devices;

        internal MMDeviceCollection(List<MMDevice> devices)
        {
            _devices = devices;
        }

        public int Count
        {
            get { return _devices.Count; }
        }

        public MMDevice this[int index]
        {
            get { return _devices[index]; }
        }
    }
}
