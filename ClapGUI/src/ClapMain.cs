/*
 * Shared constants and enums for the UI: page and effect indexes, polling and swipe settings,
 * window message ids, a native rectangle and single-instance modes.
 */
#region Using Statements

using System.Windows;
using TelneRia;

#endregion

#region namespace and class declaration
 
namespace ClapGUI
{
    public static class ClapDefines
    {
        public enum Pages
        {
            Playback,
            Recording,
            Effects,
            /// <summary>
            /// Equals 3, the number of pages before it, so it works as a page count.
            /// </summary>
            NumPages
        }

        public enum CaptureEffects
        {
            Andrea            = 4  ,
            BrinovelMicEnhancements,

            /// <summary>
            /// Set by hand to 2, the number of effect members, since their values start at 4 and 5.
            /// </summary>
            Count = 2
        }

        public enum RenderEffects
        {
            EQ  = 0,
            CBE ,
            SBE ,
            CVT ,

            /// <summary>
            /// Here the members run 0 to 3, so 4 is both the member count and one past the last
            /// value.
            /// </summary>
            Count = 4
        }

        public const int    cPollingIntervalMs   = 1,
                            cPageTransitionSwipeSensitivityPixels=100;
        
        /// <summary>
        /// These are the Win32 message ids for window sizing and for desktop composition changes.
        /// </summary>
        public const int    WM_SIZING                 = 0x214,
                            WM_DWMCOMPOSITIONCHANGED  = 0x031E;
    }
    
    #region Interop

    /// <summary>
    /// The field order matches the Win32 RECT layout, so keep it unchanged for interop.
    /// </summary>
    public struct RECT
    {
        public int Left;    // x position of upper-left corner
        public int Top;     // y position of upper-left corner
        public int Right;   // x position of lower-right corner
        public int Bottom;  // y position of lower-right corner
    }

    public enum SingleInstanceModes
    {
        NotInited,
        ForEveryUser,
    }

    #endregion

}

#endregion
