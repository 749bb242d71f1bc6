/*
 * Records from the default capture endpoint on a worker thread and manages microphone boost levels
 * and their change notifications. SoundRecorder keeps its recording flags behind one named Mutex:
 * StartRecording sets them and starts StartEngine, which polls IsRecordingAllowed between reads
 * and, unless the session is stream-only, writes a WAV file whose size fields it patches once the
 * loop ends. StopRecording and Dispose clear the flags, and Dispose also joins the worker.
 * MicBoostController looks endpoints up, reads and sets their boost part, and pairs each device
 * registered for notifications with an unmanaged IPart that holds a handle to its boost control.
 * HandleWrapper stores a GCHandle as a 32-bit value.
 */
#define DEBUG

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The four bytes hold a GCHandle's IntPtr value, read and written as an int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HandleWrapper
{
    public static unsafe void DuplicateHandle(HandleWrapper* target, HandleWrapper* source)
    {
        GCHandle sourceHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)source));
        // The copy is a separate GCHandle to the same object, so freeing either handle leaves the
        // other valid; the new one written into target must be freed on its own.
        IntPtr copy = GCHandle.ToIntPtr(GCHandle.Alloc(sourceHandle.Target));
        *(int*)target = copy.ToInt32();
    }

    public static unsafe void FreeHandle(HandleWrapper* handle)
    {
        NativeMethods.ReleaseHandle(handle);
    }
}

namespace DraneVia
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using CoreAudioApi;
    using Microsoft.Win32;

    public partial class SoundRecorder : IDisposable
    {
        /// <summary>
        /// Where a recording goes; TestOfTheDay reads it back from there.
        /// </summary>
        public const string RecordingFileName = "C:\\Temp\\capturedRecording.wav";

        private Thread _recordingThread;
        private Mutex _recordingMutex;
        /// <summary>
        /// _allowRecording keeps the worker loop reading, and _isRecording tells callers that a
        /// session is active; after construction both are read and written only under
        /// _recordingMutex.
        /// </summary>
        private bool _allowRecording;
        private bool _isRecording;
        /// <summary>
        /// Written before Thread.Start, so the worker sees the value for its own session.
        /// </summary>
        private bool _streamOnly;
        private bool _disposed;

        /// <summary>
        /// COM is initialized here for the constructing thread and balanced by CoUninitialize in
        /// DisposeManaged, so dispose on the same thread.
        /// </summary>
        public unsafe SoundRecorder()
        {
            _allowRecording = false;
            _streamOnly = false;
            _disposed = false;
            NativeMethods.CoInitializeEx(null, 2u); // COINIT_APARTMENTTHREADED
            // A named mutex is a system-wide kernel object, so any code that opens the same name
            // shares this lock; WaitOne and ReleaseMutex must pair on one thread, which each
            // method here does within a single call.
            _recordingMutex = new Mutex(false, "Recording Mutex");
        }

        ~SoundRecorder()
        {
            Dispose(false);
        }

        public bool IsRecording()
        {
            // The result is a snapshot: the worker may change the flag as soon as the lock is
            // released.
            _recordingMutex.WaitOne();
            bool isRecording = _isRecording;
            _recordingMutex.ReleaseMutex();
            return isRecording;
        }

        public void StartRecording(bool bResume, bool bStreamOnly)
        {
            // The state is checked and set under one lock acquisition, so of two callers only
            // the first sees "not recording" and starts a thread.
            _recordingMutex.WaitOne();
            bool isRecording = _isRecording;
            if (!isRecording)
            {
                _isRecording = true;
                _allowRecording = true;
            }
            _recordingMutex.ReleaseMutex();
            // A second call while a session runs does nothing, and its bStreamOnly is ignored.
            if (!isRecording)
            {
                // _recordingThread keeps only the latest worker, and that is the one
                // DisposeManaged joins.
                _streamOnly = bStreamOnly;
                Thread thread = new Thread(new ParameterizedThreadStart(StartEngine));
                _recordingThread = thread;
                thread.Start(this);
            }
        }

        public void StopRecording()
        {
            // Clears both flags but does not wait. The worker finishes its current Read, patches
            // the WAV header and then clears _isRecording again, so IsRecording can report false
            // while the file is still being finished.
            KillRecordingThread();
        }

        public void TestOfTheDay(int testNum)
        {
            ReadWav("C:\\Temp\\audacitySine.wav");
            ReadWav(RecordingFileName);
        }

        public void TestOfTheDay()
        {
            new Thread(new ParameterizedThreadStart(StartEngine));
        }

        protected void EnableRecording(bool bEnable)
        {
            _recordingMutex.WaitOne();
            // Clearing the flag ends the worker loop at its next check without touching
            // _isRecording; setting it again before that check lets the session go on.
            _allowRecording = bEnable;
            _recordingMutex.ReleaseMutex();
        }

        protected void KillRecordingThread()
        {
            _recordingMutex.WaitOne();
            _allowRecording = false;
            _recordingMutex.ReleaseMutex();
            // The two flags are set under separate acquisitions, so in between another thread can
            // see recording not allowed while still recording.
            _recordingMutex.WaitOne();
            _isRecording = false;
            _recordingMutex.ReleaseMutex();
        }

        protected void ReadWav(string fileName)
        {
            // Only the 12-byte RIFF header and the 24 bytes after it are read; any exception, such
            // as a missing file, is caught and only reported to Debug output.
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    byte[] riffHeader = new byte[12];
                    stream.Read(riffHeader, 0, 12);
                    IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(riffHeader[0]) * riffHeader.Length);
                    Marshal.Copy(riffHeader, 0, buffer, 12);
                    Marshal.FreeHGlobal(buffer);
                    byte[] formatChunk = new byte[24];
                    stream.Read(formatChunk, 0, 24);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("ReadWav(): Exception caught!" + e.Message);
            }
        }

        /// <summary>
        /// The capture thread: opens the stream of the default capture endpoint (eMultimedia, the
        /// role the pages set), reads it until recording is no longer allowed and, unless the
        /// session is stream-only, writes what it captured to RecordingFileName as a WAV file.
        /// </summary>
        private static unsafe void StartEngine(object recorder)
        {
            SoundRecorder self = (SoundRecorder)recorder;
            MMDevice device;
            try
            {
                device = new MMDeviceEnumerator().GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);
            }
            catch (COMException e)
            {
                // No capture endpoint: there is nothing to record.
                Debug.WriteLine("StartEngine(): " + e.Message);
                // StartRecording already set _isRecording, so it must be cleared here or
                // IsRecording would stay true with no worker running.
                self.SetRecordingState(false);
                return;
            }
            // The channel count comes from the endpoint's volume channels, and both the channel
            // mask and the buffer size below follow it.
            ushort numChannels = (ushort)device.AudioEndpointVolume.Channels.Count;
            // The 40 bytes are WAVEFORMATEX (18 bytes) plus the 22 extensible bytes that the
            // cbSize written by PopulateWfe announces.
            byte[] format = new byte[40];
            fixed (byte* pFormat = format)
            {
                // The format is fixed at 16-bit, 48 kHz; for 2 channels PopulateWfe gives
                // nBlockAlign 4 and nAvgBytesPerSec 192000.
                if (!MicBoostController.PopulateWfe((tWAVEFORMATEX*)pFormat, 16, 48000, numChannels))
                {
                    self.SetRecordingState(false);
                    return;
                }
                // The WAVEFORMATEXTENSIBLE tail: valid bits, channel mask and KSDATAFORMAT_SUBTYPE_PCM.
                *(ushort*)(pFormat + 18) = 16;
                *(int*)(pFormat + 20) = (1 << numChannels) - 1;
                // The mask has one bit per channel, so 2 channels give (1 << 2) - 1 = 3.
                // Guid.ToByteArray yields the mixed-endian layout a GUID has in memory, so the
                // bytes at offset 24 match the native SubFormat field.
                new Guid("00000001-0000-0010-8000-00aa00389b71").ToByteArray().CopyTo(format, 24);
            }

            // If StopRecording has already run, the loop below exits at once and the state is
            // cleared again at the end.
            self.SetRecordingState(true);
            BinaryWriter wav = null;
            if (!self._streamOnly)
            {
                string folder = Path.GetDirectoryName(RecordingFileName);
                // CreateDirectory returns without error when the folder already exists.
                if (folder.Length > 0)
                {
                    Directory.CreateDirectory(folder);
                }
                // File.Create truncates any earlier recording at the same path.
                wav = new BinaryWriter(File.Create(RecordingFileName));
                // The bytes are RIFF, a size to patch later, WAVE and the fmt chunk id; the
                // chunk's 4-byte length follows as format.Length, which is 40.
                wav.Write(new byte[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F', 0, 0, 0, 0, (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                wav.Write(format.Length);
                wav.Write(format);
                // The data chunk size is written as 0 and patched after capture, which makes the
                // header 12 + 8 + 40 + 8 = 68 bytes.
                wav.Write(new byte[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a', 0, 0, 0, 0 });
            }

            int dataBytes = 0;
            // 4800 frames per read is 100 ms at 48 kHz, multiplied by the channel count for
            // interleaved samples.
            short[] buffer = new short[4800 * numChannels];
            using (AudioCaptureStream stream = device.OpenCaptureStream(48000, numChannels))
            {
                while (self.IsRecordingAllowed())
                {
                    // count is treated as a number of 16-bit samples, since each one adds 2 bytes
                    // to dataBytes.
                    int count = stream.Read(buffer);
                    if (wav != null)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            // BinaryWriter writes each short little-endian, the byte order that
                            // WAV PCM uses.
                            wav.Write(buffer[i]);
                        }
                        dataBytes += count * 2;
                    }
                    // The sleep keeps the loop from spinning between reads; a stop request takes
                    // effect only at the next check of the flag.
                    Thread.Sleep(10);
                }
            }

            if (wav != null)
            {
                // The RIFF size is the file length minus 8: 4 + 8 + 40 + 8 + dataBytes = 20 +
                // format.Length + dataBytes. One second of 48 kHz stereo gives 192000 data bytes
                // and 192060 here.
                wav.Seek(4, SeekOrigin.Begin);
                wav.Write(20 + format.Length + dataBytes);
                // The data size field sits at 12 + 8 + 40 + 4 = 64, which is 24 + format.Length.
                wav.Seek(24 + format.Length, SeekOrigin.Begin);
                wav.Write(dataBytes);
                wav.Close();
            }
            // This also clears the flag when the loop ended through EnableRecording(false), which
            // leaves _isRecording alone.
            self.SetRecordingState(false);
        }

        private bool IsRecordingAllowed()
        {
            _recordingMutex.WaitOne();
            bool allowed = _allowRecording;
            _recordingMutex.ReleaseMutex();
            return allowed;
        }

        protected void SetRecordingState(bool bRecording)
        {
            _recordingMutex.WaitOne();
            _isRecording = bRecording;
            _recordingMutex.ReleaseMutex();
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

        /// <summary>
        /// KillRecordingThread runs before CoUninitialize, so the worker is told to stop before COM
        /// is torn down on this thread. The worker uses the mutex until it ends, so it is waited
        /// for before ReleaseNative closes the mutex.
        /// </summary>
        private void DisposeManaged()
        {
            // _disposed makes a second Dispose do nothing; ReleaseNative sets it as well.
            if (!_disposed)
            {
                KillRecordingThread();
                if (_recordingThread != null)
                {
                    _recordingThread.Join();
                }
                NativeMethods.CoUninitialize();
                ReleaseNative();
                _disposed = true;
            }
        }

        /// <summary>
        /// Also runs on the finalizer thread, which never initialized COM here, so it only closes
        /// the mutex.
        /// </summary>
        private void ReleaseNative()
        {
            if (!_disposed)
            {
                _recordingMutex.Close();
                _disposed = true;
            }
        }
    }

    public partial class MicBoostController
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);

        /// <summary>
        /// COM is initialized here for the constructing thread; ReleaseNative balances it.
        /// </summary>
        public unsafe MicBoostController()
        {
            m_registeredMicBoostDevices = new List<MMDevice>();
            m_registeredMicBoostIParts = new ArrayList();
            NativeMethods.CoInitializeEx(null, 2u); // COINIT_APARTMENTTHREADED
            // The callback block lives on the unmanaged heap, outside the GC, and ReleaseNative
            // passes it to DestroyVolumeCallback and Free.
            m_pEPVolEvents = (CAudioEndpointVolumeCallback*)Marshal.AllocHGlobal(sizeof(CAudioEndpointVolumeCallback));
            // A weak handle does not keep the controller alive, so it can still be collected and
            // finalized while the block points at it.
            m_pEPVolEvents->controller = GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Weak));
        }

        public unsafe int GetCurrentMicBoostLevel(string deviceId, float* pBoostLevel)
        {
            // The endpoint is looked up by its ID string; a null device or one without a boost
            // part returns E_NOTFOUND and leaves *pBoostLevel unwritten.
            MMDevice device = new MMDeviceEnumerator().GetDevice(deviceId);
            AudioVolumeLevel boost = device == null ? null : device.MicrophoneBoost;
            if (boost == null)
            {
                return E_NOTFOUND;
            }
            *pBoostLevel = boost.LevelDb;
            return 0;
        }

        /// <summary>
        /// Succeeds with min = max = 0 for a device that has no boost part.
        /// </summary>
        public unsafe int GetMicBoostLevelRange(MMDevice theDevice, float* pMinLevelDb, float* pMaxLevelDb, float* pStepDb)
        {
            AudioVolumeLevel boost = theDevice.MicrophoneBoost;
            *pMinLevelDb = boost == null ? 0.0f : boost.MinLevelDb;
            *pMaxLevelDb = boost == null ? 0.0f : boost.MaxLevelDb;
            *pStepDb = boost == null ? 0.0f : boost.StepDb;
            return 0;
        }

        public int SetMicBoostLevel(MMDevice theDevice, float levelDb)
        {
            AudioVolumeLevel boost = theDevice.MicrophoneBoost;
            if (boost == null)
            {
                return E_NOTFOUND;
            }
            boost.SetLevel(levelDb, Guid.Empty);
            return 0;
        }

        /// <summary>
        /// Makes the endpoint the default for the role (IPolicyConfig::SetDefaultEndpoint).
        /// </summary>
        public int SetDefaultDevice(MMDevice theDevice, ERole role)
        {
            return AudioHost.SetDefault(theDevice.ID, role);
        }

        public unsafe int RegisterMicBoostLevelNotifications(MMDevice theDevice)
        {
            AudioVolumeLevel boost = theDevice.MicrophoneBoost;
            if (boost == null)
            {
                return E_NOTFOUND;
            }
            // The IPart block is unmanaged and holds a normal strong GCHandle, which keeps the
            // boost object and its subscription alive until Unregister frees both.
            IPart* pBoost = (IPart*)Marshal.AllocHGlobal(sizeof(IPart));
            pBoost->part = GCHandle.ToIntPtr(GCHandle.Alloc(boost));
            boost.OnControlChange += OnBoostControlChange;
            // Registering the same device twice adds a second entry to both lists, and each
            // Unregister call removes only one of them.
            m_registeredMicBoostDevices.Add(theDevice);
            m_registeredMicBoostIParts.Add(new BoostCoupler(theDevice, pBoost));
            return 0;
        }

        public unsafe int UnregisterMicBoostLevelNotifications(MMDevice theDevice)
        {
            foreach (BoostCoupler coupler in m_registeredMicBoostIParts)
            {
                if (coupler.IsMatch(theDevice))
                {
                    // The handler is removed through the handle's Target before Free, because
                    // Target can no longer be read once the handle is freed.
                    GCHandle part = GCHandle.FromIntPtr(coupler._pBoost->part);
                    ((AudioVolumeLevel)part.Target).OnControlChange -= OnBoostControlChange;
                    part.Free();
                    NativeMethods.Free(coupler._pBoost);
                    // Returning right after Remove keeps the foreach from advancing its enumerator
                    // over the changed ArrayList, which would throw.
                    m_registeredMicBoostIParts.Remove(coupler);
                    RemoveRegisteredBoostDevice(theDevice);
                    return 0;
                }
            }
            return E_NOTFOUND;
        }

        private void OnBoostControlChange(uint dwSenderProcessId, Guid guidEventContext)
        {
            // The Guid is boxed into the ValueType parameter of the public event.
            RaiseAudioEndpointPropertyChanged(dwSenderProcessId, guidEventContext);
        }
    }
}
