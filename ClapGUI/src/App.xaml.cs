using System.Windows;

namespace ClapGUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The single-instance check runs before base.OnStartup, ahead of the Startup event.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // If we already have an instance of this app running we just want to bring
            // the previous instance of the UI to the front and not allow another copy of it to
            // run.
            WpfSingleInstance.Make(SingleInstanceModes.ForEveryUser);

            base.OnStartup(e);            
        }
    }
}
