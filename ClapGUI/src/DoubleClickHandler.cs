using System;
using System.Windows.Input;
using TelneRia;

namespace ClapGUI
{
    public static class ClapRegKeys
    {
        /// <summary>
        /// Registry subkey name under which the GUI's settings live.
        /// </summary>
        public const string cGuiName = "Clutch";

        // Used for configuring multiple page PageTransitions such as "Slide".
        // If the speed of the swipe exceeds this pixel distance, we add additional PageTransitions.
        public static RegKey pageTransitionSwipeSensitivityPixels =
            new RegKey(Microsoft.Win32.Registry.LocalMachine, cGuiName, Microsoft.Win32.RegistryValueKind.DWord, "SwipeSensitivityPixels");
    }

    /// <summary>
    /// Routes a tray command to the same handler as a double-click, passing null sender and
    /// arguments.
    /// </summary>
    class DoubleClickHandler : ICommand
    {
        private MainWindow _guiWindow;
        public DoubleClickHandler(MainWindow guiWindow)
        {
            _guiWindow = guiWindow;
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            _guiWindow.TrayIcon_MouseDoubleClick(null, null);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Empty accessors are enough, because CanExecute never changes and no listener needs
        /// notifying.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { ; }
            remove { ; }
        }

        #endregion
    }
}
