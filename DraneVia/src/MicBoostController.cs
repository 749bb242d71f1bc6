/*
 * Holds the device-pairing type and the rest of MicBoostController: lookups over registered
 * devices, sample-rate and wave-format helpers, event raising and disposal. Devices are matched by
 * their ID string, so different MMDevice objects for one endpoint count as the same device.
 * PopulateWfe fills the WAVEFORMATEX part of a WAVE_FORMAT_EXTENSIBLE buffer, and StartEngine
 * completes the rest. Disposal unregisters each registered device before it releases the callback
 * block and balances the constructor's CoInitializeEx.
 */
#define DEBUG

namespace DraneVia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using CoreAudioApi;

    /// <summary>
    /// Pairs a device with the unmanaged IPart block whose handle keeps its boost control alive;
    /// Unregister frees that block through _pBoost.
    /// </summary>
    public class BoostCoupler
    {
        public MMDevice _dev;
        public unsafe IPart* _pBoost;

        public unsafe BoostCoupler(MMDevice theDev, IPart* pTheBoost)
        {
            _dev = theDev;
            _pBoost = pTheBoost;
        }

        public bool IsMatch(MMDevice theDevice)
        {
            return theDevice.ID.Equals(_dev.ID);
        }
    }

    public partial class MicBoostController : IDisposable
    {
        protected unsafe CAudioEndpointVolumeCallback* m_pEPVolEvents;
        protected List<MMDevice> m_registeredMicBoostDevices;
        protected ArrayList m_registeredMicBoostIParts;
        private bool _disposed;

        public delegate void AudioEndpointPropertyChangedHandler(uint dwSenderProcessId, ValueType guidEventContext);

        public event AudioEndpointPropertyChangedHandler OnAudioEndpointPropertyChanged;

        ~MicBoostController()
        {
            Dispose(false);
        }

        public unsafe int GetCurrentMicBoostLevel(MMDevice theDevice, float* pBoostLevel)
        {
            if (theDevice == null)
            {
                return unchecked((int)0x80070057); // E_INVALIDARG
            }
            return GetCurrentMicBoostLevel(theDevice.ID, pBoostLevel);
        }

        public bool GetSampleRate()
        {
            return true;
        }

        public bool IsDeviceRegistered(MMDevice theDevice)
        {
            foreach (MMDevice device in m_registeredMicBoostDevices)
            {
                if (theDevice.ID.Equals(device.ID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts the same four rates as PopulateWfe, so for example 22050 returns false.
        /// </summary>
        public bool IsValidSampleRate(uint samplesPerSecond)
        {
            switch (samplesPerSecond)
            {
                case 44100:
                case 48000:
                case 96000:
                case 192000:
                    return true;
            }
            return false;
        }

        public unsafe void OnAevcNotify(AUDIO_VOLUME_NOTIFICATION_DATA* pNotify)
        {
        }

        public int TestOfTheDay()
        {
            foreach (BoostCoupler coupler in m_registeredMicBoostIParts)
            {
                MMDevice device = coupler._dev;
            }
            return 42;
        }

        protected internal static unsafe bool PopulateWfe(tWAVEFORMATEX* pWfe, ushort numBitsPerSample, uint samplesPerSecond, ushort numChannels)
        {
            // Fields are written by byte offset: wFormatTag 0, nChannels 2, nSamplesPerSec 4,
            // nAvgBytesPerSec 8, nBlockAlign 12, wBitsPerSample 14 and cbSize 16, so pWfe must
            // point to at least 18 writable bytes.
            byte* pBytes = (byte*)pWfe;

            // cbSize, wFormatTag (WAVE_FORMAT_EXTENSIBLE) and nChannels
            *(ushort*)(pBytes + 16) = 22;
            *(ushort*)pBytes = 0xFFFE;
            *(ushort*)(pBytes + 2) = numChannels;

            // Tag, channels and cbSize are already written at this point, so a false return leaves
            // the buffer partly filled.
            switch (samplesPerSecond)
            {
                case 44100:
                case 48000:
                case 96000:
                case 192000:
                    break;
                default:
                    Debug.WriteLine("PopulateWfe(): " + samplesPerSecond + " is not a valid sample rate");
                    return false;
            }

            // nSamplesPerSec
            *(uint*)(pBytes + 4) = samplesPerSecond;

            // wBitsPerSample
            ushort* pBitsPerSample = (ushort*)(pBytes + 14);
            // 24-bit samples go in 32-bit containers, so wBitsPerSample holds the container size;
            // any depth other than 16 or 24 fails.
            if (numBitsPerSample == 24)
            {
                *pBitsPerSample = 32;
            }
            else if (numBitsPerSample == 16)
            {
                *pBitsPerSample = 16;
            }
            else
            {
                Debug.WriteLine("PopulateWfe(): " + numBitsPerSample + " is not a valid number of bits per sample");
                return false;
            }

            // nBlockAlign and nAvgBytesPerSec
            ushort blockAlign = (ushort)((*pBitsPerSample >> 3) * numChannels);
            *(ushort*)(pBytes + 12) = blockAlign;
            *(int*)(pBytes + 8) = blockAlign * (int)samplesPerSecond;
            // As a worked case, 24 bits and 2 channels at 96000 use 32-bit containers, giving
            // blockAlign (32 >> 3) * 2 = 8 and nAvgBytesPerSec 768000.
            return true;
        }

        protected void RemoveRegisteredBoostDevice(MMDevice theDevice)
        {
            foreach (MMDevice device in m_registeredMicBoostDevices)
            {
                if (theDevice.ID.Equals(device.ID))
                {
                    // The break is needed because removing from the list during foreach would make
                    // the next MoveNext throw; only the first entry with the matching ID is
                    // removed.
                    m_registeredMicBoostDevices.Remove(device);
                    break;
                }
            }
        }

        protected void RaiseAudioEndpointPropertyChanged(uint dwSenderProcessId, ValueType guidEventContext)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate
            // if a handler unsubscribes in between.
            AudioEndpointPropertyChangedHandler handler = OnAudioEndpointPropertyChanged;
            if (handler != null)
            {
                handler(dwSenderProcessId, guidEventContext);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                ReleaseNative();
            }
        }

        private void DisposeManaged()
        {
            if (!_disposed)
            {
                // The loop runs downward because each Unregister call removes one entry from this
                // list and shrinks Count.
                for (int i = m_registeredMicBoostDevices.Count - 1; i >= 0; i--)
                {
                    UnregisterMicBoostLevelNotifications(m_registeredMicBoostDevices[i]);
                }
                ReleaseNative();
                _disposed = true;
            }
        }

        private unsafe void ReleaseNative()
        {
            // The _disposed guard makes sure the block is destroyed and COM is uninitialized at
            // most once.
            if (!_disposed)
            {
                CAudioEndpointVolumeCallback* callback = m_pEPVolEvents;
                if (callback != null)
                {
                    NativeMethods.DestroyVolumeCallback(callback);
                    NativeMethods.Free(callback);
                }
                NativeMethods.CoUninitialize();
                _disposed = true;
            }
        }
    }
}
