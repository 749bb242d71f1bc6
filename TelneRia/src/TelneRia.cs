/*
 * Runs as a single-instance WCF service that answers test calls and sets the audio format of the
 * default console playback device, with static helpers that match devices by hardware ID.
 * SetSampleRate gets that endpoint through the CoreAudioApi enumerator, builds a wave format from
 * the requested bits, rate and channels, packs it as a property value and writes it under the
 * endpoint's registry Properties key. GetServiceChannel builds a named-pipe client proxy on first
 * use and caches it together with its factory; Dispose aborts the factory and clears both
 * references so a later call builds new ones.
 */
using System;
using BrinovelServiceInterface;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Threading;
using CoreAudioApi;
using CoreAudioApi.Interfaces;
using System.Security;


namespace TelneRia
{
    /// <summary>
    /// Single mode means one object serves every client, so m_test and the cached proxy are shared
    /// by all calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class TelneRia : IBrinovelService, IDisposable
    {
        /// <summary>
        /// Call counter for FreshTest; it lasts as long as the single service instance.
        /// </summary>
        int m_test = 0;
        #region IBrinovelService Implementation
 
        /// <summary>
        /// Returns the call count after incrementing it; each even-numbered call blocks four
        /// seconds first, so the second call returns 2 after the delay while the first and third
        /// return at once.
        /// </summary>
        public Int32 FreshTest(string value)
        {
            Int32 iRval = -1;

            m_test++;

            if(m_test % 2 == 0)
            {
                System.Threading.Thread.Sleep(4000);
            }

            iRval = m_test;

            return iRval;
        }

        public bool SetSampleRate( UInt16 numBitsPerSample, UInt32 samplesPerSecond, UInt16 numChannels)
        {
            // set the sample rate for the default render endpoint.
            MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
            MMDevice device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eConsole);
            // Returns false without writing anything when the overload below rejects the bit depth
            // or the rate.
            return SetSampleRate(ref device, numBitsPerSample, samplesPerSecond, numChannels);
        }


        #endregion

        protected IBrinovelService m_servicePipeProxy = null;
        protected ChannelFactory<IBrinovelService> m_pipeFactory = null;

        private bool disposed = false;

        public TelneRia()
        { }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposed)
            {
                if (disposing)
                {
                    // Aborting the factory closes the channel it made as well.
                    if (m_pipeFactory != null)
                        m_pipeFactory.Abort();
                    m_pipeFactory = null;
                    m_servicePipeProxy = null;
                }
                disposed = true; // Note disposing has been done.
            }
        }

        #endregion

        public IBrinovelService GetServiceChannel()
        {
            // The proxy is built on first use and then reused. Dispose closes the factory and its
            // channel and clears the references, so a later call builds a new one.
            if (null == m_servicePipeProxy)
            {
                string strNetPipeEndPointAddress = "net.pipe://localhost/BrinovelServiceHost";
                // Create a channel
                m_pipeFactory =
                new ChannelFactory<IBrinovelService>(new NetNamedPipeBinding(),
                new EndpointAddress(strNetPipeEndPointAddress));

                m_servicePipeProxy = m_pipeFactory.CreateChannel();
            }

            return m_servicePipeProxy;
        }

        public int TestOfTheDay()
        {
            Int32 iRval = -1;

            MMDeviceEnumerator devEnum = new MMDeviceEnumerator();

            MMDevice device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eConsole);

            PropertyStore ps = device.Properties;

            return iRval;
        }

        /// <summary>
        /// A match is a substring match, so any ID that contains a listed ID counts; a null devId
        /// throws on Contains.
        /// </summary>
        public static Boolean IsBrinovelEndpointHardwareId( string devId)
        {
            Boolean bRval = false;

            foreach(string endpointId in TelneRiaDefines.BrinovelEndpointHWIDs)
            {
                if (devId.Contains(endpointId))
                {
                    bRval = true;
                    break;
                }
            }

            return bRval;
        }

        /// <summary>
        /// Accepts only 16 or 24 bits and the rates IsValidSampleRate allows; numChannels is used
        /// as given. The format goes straight to the registry value for this endpoint.
        /// </summary>
        protected Boolean SetSampleRate(ref MMDevice pDevice, UInt16 numBitsPerSample, UInt32 samplesPerSecond, UInt16 numChannels)
        {
            WaveFormatEx deviceWaveFormat = new WaveFormatEx();


            deviceWaveFormat.nChannels = numChannels;

            if(numBitsPerSample == 24)
            {
                // Padded 24, can't handle 32. Can handle 16
                deviceWaveFormat.wBitsPerSample = 32;
            }
            else if(numBitsPerSample == 16)
            {
                deviceWaveFormat.wBitsPerSample = 16;
            }
            else
            {
                // invalid numBits
                return false;
            }

            // Bytes per frame: 2 channels at 24 bits, stored as 32, give 2 * (32 / 8) = 8.
            deviceWaveFormat.nBlockAlign = (UInt16) (deviceWaveFormat.nChannels * (deviceWaveFormat.wBitsPerSample / 8));
            
            if(IsValidSampleRate(samplesPerSecond))
            {
                deviceWaveFormat.nSamplesPerSec = samplesPerSecond;
            }
            else
            {
                return false;
            }

            // Continuing that example at 48000 Hz gives 48000 * 8 = 384000 bytes per second.
            deviceWaveFormat.nAvgBytesPerSec = deviceWaveFormat.nSamplesPerSec * deviceWaveFormat.nBlockAlign;

            PropVariant pValue = deviceWaveFormat.ToPropVar();


            PropertyStore ps = pDevice.Properties;
            PKEY key = PKEY.PKEY_AudioEngine_DeviceFormat;


            // get the GUID
            // need to store key value
            // then write it to registry
            CRegistryIO regIO = new CRegistryIO();

            String strGUID = pDevice.ID;

            // Drops the first 17 characters of the endpoint ID, and the rest names this endpoint's
            // subkey under Render.
            strGUID = strGUID.Substring(17);

            regIO.AudioSubKey += String.Concat("\\Render\\", strGUID, "\\Properties");

            // The packed format bytes are stored under this value name in the endpoint's
            // Properties subkey.
            regIO.WriteBinary("{f19f064d-082c-4e27-bc73-6882a1bb8e4c},0", pValue.Value);


            return true;


        }


        /// <summary>
        /// True only for 44100, 48000, 96000 and 192000; any other rate, 0 included, gives false.
        /// </summary>
        protected internal Boolean IsValidSampleRate(UInt32 samplesPerSecond)
        {
            Boolean bRval = false;

            switch (samplesPerSecond)
            {
                case 44100:
                case 48000:
                case 96000:
                case 192000:
                    bRval = true;
                    break;

                default:
                    break;
            }

            return bRval;
        }

        /// <summary>
        /// Tests only the endpoint hardware ID for this substring and does not use the
        /// BrinovelEndpointHWIDs list that IsBrinovelEndpointHardwareId checks.
        /// </summary>
        public static Boolean IsBrinovelDevice(MMDevice theDevice)
        {
            Boolean bRval = false;

            if(theDevice.EndpointHardwareID.Contains("ven_1013"))
            {
                bRval = true;
            }

            return bRval;
        }
    }
}
