using System;
using System.Runtime.InteropServices;

/// <summary>
/// The module's own functions: COM apartment set-up (ole32), the gcroot release and the
/// teardown of the native volume callback.
/// </summary>
internal static unsafe class NativeMethods
{
    [DllImport("ole32.dll")]
    public static extern int CoInitializeEx(void* pvReserved, uint dwCoInit);

    [DllImport("ole32.dll")]
    public static extern void CoUninitialize();

    public static void ReleaseHandle(HandleWrapper* handle)
    {
        GCHandle.FromIntPtr(new IntPtr(*(int*)handle)).Free();
    }

    /// <summary>
    /// Frees the callback's gcroot back to its controller.
    /// </summary>
    public static void DestroyVolumeCallback(DraneVia.CAudioEndpointVolumeCallback* callback)
    {
        GCHandle.FromIntPtr(callback->controller).Free();
        callback->controller = IntPtr.Zero;
    }

    public static void Free(void* p)
    {
        Marshal.FreeHGlobal(new IntPtr(p));
    }
}

namespace DraneVia
{
    /// <summary>
    /// A DeviceTopology part (IPart). In this module the COM object is a GCHandle of the
    /// CoreAudioApi part it stands for.
    /// </summary>
    public struct IPart
    {
        public IntPtr part;
    }

    /// <summary>
    /// The module's native volume and control-change callback: a gcroot back to its controller.
    /// </summary>
    public struct CAudioEndpointVolumeCallback
    {
        public IntPtr controller;
    }

    /// <summary>
    /// endpointvolume.h layout; afChannelVolumes runs on for nChannels entries.
    /// </summary>
    public unsafe struct AUDIO_VOLUME_NOTIFICATION_DATA
    {
        public Guid guidEventContext;
        public int bMuted;
        public float fMasterVolume;
        public uint nChannels;
        public fixed float afChannelVolumes[1];
    }

    /// <summary>
    /// mmreg.h WAVEFORMATEX, packed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct tWAVEFORMATEX
    {
        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;
    }
}
