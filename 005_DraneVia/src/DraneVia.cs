#define DEBUG
#pragma warning disable 109

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Holds a GCHandle as a 4-byte int, so it is sized for 32-bit pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HandleWrapper
{
    /// <summary>
    /// Allocates a new normal GCHandle to the same object instead of copying the handle value, so
    /// source and target must each be freed.
    /// </summary>
    public static unsafe void DuplicateHandle(HandleWrapper* target, HandleWrapper* source)
    {
        GCHandle sourceHandle = GCHandle.FromIntPtr(new IntPtr(*(int*)source));
        IntPtr copy = GCHandle.ToIntPtr(GCHandle.Alloc(sourceHandle.Target));
        *(int*)target = copy.ToInt32();
    }

    public static unsafe void FreeHandle(HandleWrapper* handle)
    {
        Module1.ReleaseHandle(handle);
    }
}

namespace DraneVia
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Microsoft.Win32;

    public partial class SoundRecorder : IDisposable
    {
        private Thread _recordingThread;
        private Mutex _recordingMutex;
        private bool _allowRecording;
        private bool _isRecording;
        private bool _streamOnly;
        private bool _disposed;

        /// <summary>
        /// COM is initialized here for the constructing thread and balanced by CoUninitialize in
        /// ReleaseNative, so dispose on the same thread.
        /// </summary>
        public unsafe SoundRecorder()
        {
            _allowRecording = false;
            _streamOnly = false;
            _disposed = false;
            Module1.CoInitializeEx(null, 2u); // COINIT_APARTMENTTHREADED
            // A named mutex is shared by every process that opens the same name, so recorder
            // instances in other processes serialize on it too.
            _recordingMutex = new Mutex(false, "Recording Mutex");
        }

        ~SoundRecorder()
        {
            Dispose(false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsRecording()
        {
            _recordingMutex.WaitOne();
            bool isRecording = _isRecording;
            _recordingMutex.ReleaseMutex();
            return isRecording;
        }

        /// <summary>
        /// bResume is not used. _streamOnly is set before the thread starts, so StartEngine sees
        /// it.
        /// </summary>
        public void StartRecording([MarshalAs(UnmanagedType.U1)] bool bResume, [MarshalAs(UnmanagedType.U1)] bool bStreamOnly)
        {
            // The state check and the setting of _allowRecording take separate lock acquisitions,
            // so two callers can both see "not recording" and each start a thread.
            _recordingMutex.WaitOne();
            bool isRecording = _isRecording;
            _recordingMutex.ReleaseMutex();
            if (!isRecording)
            {
                _recordingMutex.WaitOne();
                _allowRecording = true;
                _recordingMutex.ReleaseMutex();
                _streamOnly = bStreamOnly;
                Thread thread = new Thread(new ParameterizedThreadStart(StartEngine));
                _recordingThread = thread;
                thread.Start(this);
            }
        }

        public void StopRecording()
        {
            KillRecordingThread();
        }

        public void TestOfTheDay(int testNum)
        {
            ReadWav("C:\\Temp\\audacitySine.wav");
            ReadWav("C:\\Temp\\capturedRecording.wav");
        }

        public void TestOfTheDay()
        {
            new Thread(new ParameterizedThreadStart(StartEngine));
        }

        protected void EnableRecording([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            _recordingMutex.WaitOne();
            _allowRecording = bEnable;
            _recordingMutex.ReleaseMutex();
        }

        /// <summary>
        /// Only clears the flags. It neither waits for nor aborts _recordingThread, so the worker
        /// must poll _allowRecording to stop.
        /// </summary>
        protected void KillRecordingThread()
        {
            _recordingMutex.WaitOne();
            _allowRecording = false;
            _recordingMutex.ReleaseMutex();
            _recordingMutex.WaitOne();
            _isRecording = false;
            _recordingMutex.ReleaseMutex();
        }

        /// <summary>
        /// Reads the 12-byte RIFF header and the next 24 bytes into local buffers. Nothing is
        /// parsed or returned, and any exception is only logged.
        /// </summary>
        protected void ReadWav(string fileName)
        {
            try
            {
                FileStream stream = File.OpenRead(fileName);
                byte[] riffHeader = new byte[12];
                stream.Read(riffHeader, 0, 12);
                IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(riffHeader[0]) * riffHeader.Length);
                Marshal.Copy(riffHeader, 0, buffer, 12);
                Marshal.FreeHGlobal(buffer);
                byte[] formatChunk = new byte[24];
                stream.Read(formatChunk, 0, 24);
            }
            catch (Exception e)
            {
                Debug.WriteLine("ReadWav(): Exception caught!" + e.Message);
            }
        }

        protected void SetRecordingState([MarshalAs(UnmanagedType.U1)] bool bRecording)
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

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
        /// is torn down on this thread.
        /// </summary>
        private void DisposeManaged()
        {
            if (!_disposed)
            {
                KillRecordingThread();
                ReleaseNative();
                _disposed = true;
            }
        }

        private void ReleaseNative()
        {
            if (!_disposed)
            {
                Module1.CoUninitialize();
                _disposed = true;
            }
        }
    }
}
