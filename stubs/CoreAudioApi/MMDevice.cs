// Stand-in for Windows' audio endpoint system (the CoreAudioApi wrapper over Core Audio):
// an endpoint of the in-memory store, its volume, its meter and its property types.
using System;
using System.IO;

namespace CoreAudioApi
{
    /// <summary>
    /// Each MMDevice is a view over one shared Endpoint in the store that AudioHost loads, and so
    /// are the volume, channel and meter objects it hands out. A change made through one of them is
    /// therefore seen by all the others, and by every later wrapper of the same endpoint.
    /// </summary>
    public class MMDevice
    {
        private readonly Endpoint _endpoint;

        internal MMDevice(Endpoint endpoint)
        {
            _endpoint = endpoint;
        }

        public string ID
        {
            get { return _endpoint.Id; }
        }

        public EDataFlow DataFlow
        {
            get { return _endpoint.Flow; }
        }

        public string FriendlyName
        {
            get { return _endpoint.Name; }
        }

        public EDeviceState State
        {
            get { return _endpoint.State; }
        }

        /// <summary>
        /// Lower case, as the device topology reports it.
        /// </summary>
        public string EndpointHardwareID
        {
            get { return _endpoint.HardwareId; }
        }

        /// <summary>
        /// This store is empty and has nothing to read. On Windows, an endpoint's property store
        /// holds its properties, such as PKEY_AudioEngine_DeviceFormat.
        /// </summary>
        public PropertyStore Properties
        {
            get { return new PropertyStore(); }
        }

        public AudioEndpointVolume AudioEndpointVolume
        {
            get { return _endpoint.Volume; }
        }

        public AudioMeterInformation AudioMeterInformation
        {
            get { return new AudioMeterInformation(_endpoint.Peaks); }
        }

        /// <summary>
        /// The microphone boost part of the endpoint's topology; null where it has none.
        /// </summary>
        public AudioVolumeLevel MicrophoneBoost
        {
            get { return _endpoint.Boost; }
        }

        public AudioCaptureStream OpenCaptureStream(uint sampleRate, int channels)
        {
            return new AudioCaptureStream(_endpoint, sampleRate, channels);
        }
    }

    public class AudioVolumeNotificationData
    {
        internal AudioVolumeNotificationData(float master, bool muted, float[] channels, Guid context)
        {
            MasterVolume = master;
            Muted = muted;
            ChannelVolume = channels;
            EventContext = context;
        }

        public float MasterVolume { get; private set; }
        public bool Muted { get; private set; }
        public float[] ChannelVolume { get; private set; }
        public Guid EventContext { get; private set; }
    }

    public delegate void AudioEndpointVolumeNotificationDelegate(AudioVolumeNotificationData data);

    /// <summary>
    /// Master and channel levels are scalars (0..1), kept apart. Every change, the program's own
    /// included, raises OnVolumeNotification, as Windows does.
    /// </summary>
    public class AudioEndpointVolume
    {
        private readonly float[] _channels;
        private float _master;
        private bool _mute;

        public event AudioEndpointVolumeNotificationDelegate OnVolumeNotification;

        internal AudioEndpointVolume(int channels, float master, bool mute)
        {
            _channels = new float[channels];
            for (int i = 0; i < channels; i++)
            {
                _channels[i] = master;
            }
            _master = master;
            _mute = mute;
        }

        public AudioEndpointVolumeChannels Channels
        {
            get { return new AudioEndpointVolumeChannels(this, _channels.Length); }
        }

        public float MasterVolumeLevelScalar
        {
            get { return _master; }
            // Setting the master level here leaves the channel levels untouched. On Windows, the
            // master level is tied to the channel levels: it follows the loudest channel, and
            // moving it scales every channel.
            set
            {
                _master = Math.Max(0f, Math.Min(1f, value));
                Notify();
            }
        }

        public bool Mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                Notify();
            }
        }

        internal float GetChannel(int index)
        {
            return _channels[index];
        }

        internal void SetChannel(int index, float scalar)
        {
            _channels[index] = Math.Max(0f, Math.Min(1f, scalar));
            Notify();
        }

        private void Notify()
        {
            AudioEndpointVolumeNotificationDelegate handler = OnVolumeNotification;
            if (handler != null)
            {
                handler(new AudioVolumeNotificationData(_master, _mute, (float[])_channels.Clone(), Guid.Empty));
            }
        }
    }

    public class AudioEndpointVolumeChannels
    {
        private readonly AudioEndpointVolume _volume;

        internal AudioEndpointVolumeChannels(AudioEndpointVolume volume, int count)
        {
            _volume = volume;
            Count = count;
        }

        public int Count { get; private set; }

        public AudioEndpointVolumeChannel this[int index]
        {
            get { return new AudioEndpointVolumeChannel(_volume, index); }
        }
    }

    /// <summary>
    /// VolumeLevel is in dB (20·log10 of the scalar, down to -96 dB); VolumeLevelScalar is 0..1.
    /// </summary>
    public class AudioEndpointVolumeChannel
    {
        private const float MinDb = -96f;
        private readonly AudioEndpointVolume _volume;
        private readonly int _index;

        internal AudioEndpointVolumeChannel(AudioEndpointVolume volume, int index)
        {
            _volume = volume;
            _index = index;
        }

        public float VolumeLevel
        {
            get
            {
                float scalar = _volume.GetChannel(_index);
                return scalar <= 0 ? MinDb : Math.Max(MinDb, (float)(20 * Math.Log10(scalar)));
            }
            set { _volume.SetChannel(_index, value <= MinDb ? 0f : (float)Math.Pow(10, Math.Min(0f, value) / 20)); }
        }

        public float VolumeLevelScalar
        {
            get { return _volume.GetChannel(_index); }
            set { _volume.SetChannel(_index, value); }
        }
    }

    public class AudioMeterInformation
    {
        private readonly float[] _peaks;

        internal AudioMeterInformation(float[] peaks)
        {
            _peaks = peaks;
        }

        public float MasterPeakValue
        {
            get
            {
                float max = 0;
                foreach (float peak in _peaks)
                {
                    max = Math.Max(max, peak);
                }
                return max;
            }
        }

        public AudioMeterInformationChannels PeakValues
        {
            get { return new AudioMeterInformationChannels(_peaks); }
        }
    }

    public class AudioMeterInformationChannels
    {
        private readonly float[] _peaks;

        internal AudioMeterInformationChannels(float[] peaks)
        {
            _peaks = peaks;
        }

        public int Count
        {
            get { return _peaks.Length; }
        }

        public float this[int index]
        {
            get { return _peaks[index]; }
        }
    }

    public class PropertyStore
    {
    }

    public struct PropVariant
    {
        internal PropVariant(byte[] blob)
        {
            Value = blob;
        }

        /// <summary>
        /// The VT_BLOB's bytes.
        /// </summary>
        public object Value { get; private set; }
    }

    public struct PKEY
    {
        public Guid fmtid;
        public int pid;

        public static readonly PKEY PKEY_AudioEngine_DeviceFormat = new PKEY { fmtid = new Guid("f19f064d-082c-4e27-bc73-6882a1bb8e4c"), pid = 0 };
    }

    /// <summary>
    /// A PCM format, stored as WAVEFORMATEXTENSIBLE.
    /// </summary>
    public class WaveFormatEx
    {
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;

        /// <summary>
        /// The property blob as the endpoint's property store keeps it: VT_BLOB (0x41), the
        /// length, then the 40 bytes of the WAVEFORMATEXTENSIBLE.
        /// </summary>
        public PropVariant ToPropVar()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(0x41);
            writer.Write(40);
            writer.Write((ushort)0xFFFE);           // WAVE_FORMAT_EXTENSIBLE
            writer.Write(nChannels);
            writer.Write(nSamplesPerSec);
            writer.Write(nAvgBytesPerSec);
            writer.Write(nBlockAlign);
            writer.Write(wBitsPerSample);
            writer.Write((ushort)22);               // cbSize
            writer.Write(wBitsPerSample);           // wValidBitsPerSample
            writer.Write((1 << nChannels) - 1);     // dwChannelMask
            writer.Write(new Guid("00000001-0000-0010-8000-00aa00389b71").ToByteArray()); // KSDATAFORMAT_SUBTYPE_PCM
            return new PropVariant(stream.ToArray());
        }
    }
}

namespace CoreAudioApi.Interfaces
{
    /// <summary>
    /// The COM interfaces live here in the wrapper; the stand-in has none.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
