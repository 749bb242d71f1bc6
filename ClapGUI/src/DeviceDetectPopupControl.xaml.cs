/*
 * Runs a tray balloon that reports and edits jack-detection state. Its two radio buttons and its
 * allow-popup toggle are bound to the JackRetask taken from the shared "allEndpoints" resource. A
 * close request from the tray library is intercepted and only flagged, so a fade-out animation
 * does the visible closing. When that fade finishes, the parent Popup is shut and JackRetask is
 * told the popup is no longer open. Mouse entry keeps the balloon alive by resetting its timer,
 * but not once closing has begun.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using H.NotifyIcon;

using TelneRia;

using RalreTra;
using RenviRel;

namespace ClapGUI
{
    /// <summary>
    /// Interaction logic for DeviceDetectPopupControl.xaml
    /// </summary>
    public partial class DeviceDetectPopupControl : UserControl
    {
        /// <summary>
        /// Set once a close has been requested; nothing here clears it again.
        /// </summary>
        private bool isClosing = false;
        private JackRetask _jackRetask;

        public DeviceDetectPopupControl()
        {
            InitializeComponent();

            // Set this UserControl as non-closable by user.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);

            InitializeProperties();
        }

        private void InitializeProperties()
        {
            // If the resource value is null, _jackRetask stays null and no bindings are made.
            AudioEndpoints endpoints = (AudioEndpoints)FindResource("allEndpoints");
            if (endpoints != null)
            {
                _jackRetask = endpoints.JackRetask;

                SetBindings();
            }
        }

        private void SetBindings()
        {
            BindHPRadioButtonIsCheckedToDeviceIsHP();

            BindLineInRadioButtonIsCheckedToDeviceIsLineIn();

            BindAllowPopupButtonIsCheckedToAllowPopupVisible();
        }

        private void BindHPRadioButtonIsCheckedToDeviceIsHP()
        {
            Binding binding = new Binding("DeviceIsHP");
            binding.Source = _jackRetask;

            PopupHeadphoneContentRadioButton.SetBinding(ContentRadioButton.IsCheckedProperty, binding);
        }

        private void BindLineInRadioButtonIsCheckedToDeviceIsLineIn()
        {
            Binding binding = new Binding("DeviceIsLineIn");
            binding.Source = _jackRetask;

            PopupLineInContentRadioButton.SetBinding(ContentRadioButton.IsCheckedProperty, binding);
        }

        private void BindAllowPopupButtonIsCheckedToAllowPopupVisible()
        {
            Binding binding = new Binding("AllowPopupVisible");
            binding.Source = _jackRetask;

            AllowPopupVisibleButton.SetBinding(ContentToggleButton.IsCheckedProperty, binding);
        }

        private void DeviceDetectPopupCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // CloseBalloon raises the closing event, which OnBalloonClosing intercepts.
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }

        /// <summary>
        /// Marking the event handled stops the tray library from closing the balloon at once,
        /// leaving the fade-out to finish the job.
        /// </summary>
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
            // Assumes this control is hosted directly in a Popup; the cast throws if it is not.
            Popup popup = (Popup)this.Parent;
            popup.IsOpen = false;

            // The balloon is gone, so JackRetask waits for the next plug.
            _jackRetask.PopupIsOpen = false;
        }

        private void MouseLeftButtonUp_NeverShow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool, so negating null leaves it null; otherwise the value
            // flips.
            AllowPopupVisibleButton.IsChecked = !AllowPopupVisibleButton.IsChecked;
        }
    }
}
