using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using CoreAudioApi;

namespace RalreTra
{
    /// <summary>
    /// The sound card's endpoints that are not gone from the system, made once for the whole
    /// program, with the jack retask and the codec verbs of the card.
    /// </summary>
    public class AudioEndpoints : ObservableCollection<AudioEndpoint>
    {
        public AudioEndpoints()
        {
            MMDeviceCollection devices = new MMDeviceEnumerator().EnumerateAudioEndPoints(EDataFlow.eAll,
                EDeviceState.DEVICE_STATE_ACTIVE | EDeviceState.DEVICE_STATE_DISABLED | EDeviceState.DEVICE_STATE_UNPLUGGED);
            for (int i = 0; i < devices.Count; i++)
            {
                MMDevice device = devices[i];
                if (TelneRia.TelneRia.IsBrinovelDevice(device))
                {
                    Add(new AudioEndpoint(device));
                    if (Codec == 0)
                    {
                        Codec = CodecOf(device.EndpointHardwareID);
                    }
                }
            }
            JackRetask = new JackRetask(Codec);
            SendVerbs = new SendVerbsForL20();
        }

        public int NumEndpoints
        {
            get { return Count; }
        }

        public bool AnyEffects
        {
            get { return this.Any(endpoint => endpoint.AnyEffects); }
        }

        /// <summary>
        /// The codec number that the hardware ID names, as "dev_4210" gives 4210; 0 when it names none.
        /// </summary>
        public int Codec { get; private set; }

        public JackRetask JackRetask { get; private set; }

        public SendVerbsForL20 SendVerbs { get; private set; }

        /// <summary>
        /// This collection's own entry for the default endpoint of the flow, or null.
        /// </summary>
        public AudioEndpoint GetDefaultDevice(EDataFlow dataFlow)
        {
            MMDevice device;
            try
            {
                device = new MMDeviceEnumerator().GetDefaultAudioEndpoint(dataFlow, ERole.eMultimedia);
            }
            catch (COMException)
            {
                return null;
            }
            return this.FirstOrDefault(endpoint => endpoint.ID == device.ID);
        }

        /// <summary>
        /// The index of the device's entry, or -1, and whether that entry follows the device's volume.
        /// </summary>
        public static int IsInCollection(ref MMDevice mmDevice, ref ObservableCollection<AudioEndpoint> endpoints, out bool isRegisteredForVolumeCallbacks)
        {
            for (int i = 0; i < endpoints.Count; i++)
            {
                if (endpoints[i].ID == mmDevice.ID)
                {
                    isRegisteredForVolumeCallbacks = endpoints[i].IsRegisteredForVolumeCallbacks;
                    return i;
                }
            }
            isRegisteredForVolumeCallbacks = false;
            return -1;
        }

        private static int CodecOf(string hardwareId)
        {
            int codec;
            int index = hardwareId.IndexOf("dev_");
            if (index < 0 || hardwareId.Length < index + 8 || !int.TryParse(hardwareId.Substring(index + 4, 4), out codec))
            {
                return 0;
            }
            return codec;
        }
    }
}
