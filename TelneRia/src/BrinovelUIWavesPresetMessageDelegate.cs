/*
 * Delegate types for preset and parameter change notifications; the two marked Cdecl match native
 * callback pointers, and each hands caller data back through pUserData.
 */
using System;
using System.Runtime.InteropServices;

namespace TelneRia
{
	public delegate void BrinovelUIWavesPresetMessageDelegate(int nOutputMode, int nSoundMode, IntPtr pUserData);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void WavesCallbackParameterChangedDelegate(uint nFuture, double dFuture, IntPtr pUserData);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void WavesCallbackPresetChangedDelegate(int nOutputMode, int nSoundMode, IntPtr pUserData);
    
}
