using System;
using System.Threading;
using System.Windows;

namespace ClapGUI
{
    /// <summary>
    /// Keeps one copy of the program running. The first copy owns a named mutex and listens on
    /// a named event; a later copy signals the event, which brings the first copy's window to the
    /// front, and exits before it makes any window.
    /// </summary>
    public static class WpfSingleInstance
    {
        private static Mutex _instanceMutex;
        private static EventWaitHandle _showEvent;

        public static void Make(SingleInstanceModes mode)
        {
            // ForEveryUser: every user gets a copy of their own.
            string name = "ClapGUI";
            if (mode == SingleInstanceModes.ForEveryUser)
            {
                name += "-" + Environment.UserDomainName + "-" + Environment.UserName;
            }

            bool createdNew;
            _instanceMutex = new Mutex(true, name + "-Instance", out createdNew);
            _showEvent = new EventWaitHandle(false, EventResetMode.AutoReset, name + "-Show");
            if (!createdNew)
            {
                _showEvent.Set();
                Environment.Exit(0);
            }

            Thread listener = new Thread(ListenForShow);
            listener.IsBackground = true;
            listener.Start();
        }

        private static void ListenForShow()
        {
            while (_showEvent.WaitOne())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                    if (mainWindow != null)
                    {
                        mainWindow.ShowWindow = true;
                    }
                }));
            }
        }
    }
}
