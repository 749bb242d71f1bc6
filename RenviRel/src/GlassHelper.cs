/*
 * Extends the DWM glass frame into a WPF window's client area through dwmapi.dll. ExtendGlassFrame
 * first checks that desktop composition is on, then makes the window and its render target
 * transparent and passes the margins as a native MARGINS struct. It returns true on success and
 * false when composition is off or the library is absent.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
namespace RenviRel
{
    /// <summary>
    /// The field order Left, Right, Top, Bottom matches the native MARGINS layout that the DWM call
    /// reads.
    /// </summary>
    public struct MARGINS
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public MARGINS(Thickness t)
        {
            // The casts truncate toward zero, so a Thickness of 2.7 gives 2.
            Left = (int)t.Left;
            Right = (int)t.Right;
            Bottom = (int)t.Bottom;
            Top = (int)t.Top;
        }
    };

    public class GlassHelper
    {
        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into a thrown exception, and for
        /// DwmIsCompositionEnabled the native out parameter becomes the bool return value.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);
        [DllImport("dwmapi.dll", PreserveSig = false)]
        static extern bool DwmIsCompositionEnabled();

        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            try
            {
                if (!DwmIsCompositionEnabled())
                    return false;

                IntPtr mainWindowPtr = new WindowInteropHelper(window).Handle;
                // A zero handle means the window has no HWND yet. This exception is not caught
                // below and reaches the caller.
                if (mainWindowPtr == IntPtr.Zero)
                    throw new InvalidOperationException("The Window must be shown before extending glass.");

                // Be sure to set the background to transparent
                window.Background = Brushes.Transparent;

                var mainWindowSrc = HwndSource.FromHwnd(mainWindowPtr);
                mainWindowSrc.CompositionTarget.BackgroundColor = Colors.Transparent;

                // If all is transparent, you can't see resize border! 
                // Get the client area to be able to resize borderless 
                MARGINS masging = new MARGINS(margin);
                DwmExtendFrameIntoClientArea(mainWindowPtr, ref masging);
                return true;
            }
            catch (DllNotFoundException)
            {
                // Not on Vista, no glass stuff for you. 
            }
            return false;
        }
    }
}
