using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

using H.NotifyIcon;

using RalreTra;

namespace ClapGUI
{
    /// <summary>
    /// Interaction logic for SendVerbsProgress.xaml
    /// </summary>
    public partial class SendVerbsProgress : UserControl
    {
        /// <summary>
        /// Set once the balloon starts closing, so that hovering during the fade-out does not
        /// restart the close timer.
        /// </summary>
        private bool isClosing = false;
        private SendVerbsForL20 _sendVerbs;
        private bool _bOnceFlag;

        public SendVerbsProgress()
        {
            InitializeComponent();

            // Set this UserControl as non-closable by user.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);

            InitializeProperties();
        }

        /// <summary>
        /// FindResource throws if "allEndpoints" is missing, so the null check only covers a
        /// resource whose value is null; without it there is no power-up hookup.
        /// </summary>
        private void InitializeProperties()
        {
            AudioEndpoints endpoints = (AudioEndpoints)FindResource("allEndpoints");
            if (endpoints != null)
            {
                _sendVerbs = endpoints.SendVerbs;
                RegisterProgressIndicatorPercentEventHandler();
            }
        }

        private void SendVerbsProgressCloseButton_Click(object sender, RoutedEventArgs e)
        {
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // Suppress closing for flyout - fading will do the closing.
            e.Handled = true;

            isClosing = true;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Do not reset the timeout if it's a forced close by the user
            if (isClosing)
                return;

            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.ResetBalloonCloseTimer();
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Assumes the control is hosted directly in a Popup; any other parent makes this cast
            // throw.
            Popup popup = (Popup)this.Parent;
            popup.IsOpen = false;
        }

        /// <summary>
        /// "OnceFlag" is set to "true" at the end of the BalloonHelpTip's "Show" transition, 
        /// and turned back to "false" once the power up is completed.
        /// This way, if a "Change" transition happens *after* the power up has completed,
        /// the power up will start up again.
        /// </summary>
        private void OnFadeInCompleted(object sender, EventArgs e)
        {
            // Power-up is requested only at application start-up, and at most once until
            // PowerUpPercentComplete reaches 100.
            if (_sendVerbs != null && _sendVerbs.IsAppStartUp)
            {
                if (_bOnceFlag == false)
                {
                    _sendVerbs.bPowerUpL20 = true;
                    _bOnceFlag = true;
                }
            }
        }

        /// <summary>
        /// Registers an event handler to update progress band as power up completes.
        /// </summary>
        protected void RegisterProgressIndicatorPercentEventHandler()
        {
            if (_sendVerbs != null)
            {
                _sendVerbs.PropertyChanged += OnProgressPercentPropertyChanged;
            }
        }

        private void OnProgressPercentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PowerUpPercentComplete")
            {
                // The percent text is taken from the sender rather than _sendVerbs, so any
                // SendVerbsForL20 raising this event updates the display.
                SendVerbsForL20 SendVerbsEvent = sender as SendVerbsForL20;
                SendVerbsProgressPercent.Text = SendVerbsEvent.PowerUpPercentComplete.ToString();
                // Only an exact 100 re-arms the flag; a power-up that stops short leaves the next
                // fade-in unable to request another.
                if (SendVerbsEvent.PowerUpPercentComplete == 100)
                {
                    _bOnceFlag = false;
                }
            }
        }
    }
}
