using System;
using System.Runtime.InteropServices;

namespace RalreTra
{
    /// <summary>
    /// The Andrea filters' notification: which filter changed, its new value, and the context
    /// given at registration.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AEAPOCTRLCALLBACK(int iType, int iValue, IntPtr lpContext);

    /// <summary>
    /// The same notification handed on to the UI.
    /// </summary>
    public delegate void BrinovelUIAndreaMessageDelegate(int iType, int iValue);
}
