// Stand-in for the WpfPageTransitions control library (outside code that no registry serves):
// a control that shows one page at a time, sliding it in.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfPageTransitions
{
    public enum PageTransitionType
    {
        None,
        Slide,
        Push
    }

    /// <summary>
    /// ShowPage puts the page into the visual tree and takes the old one out, so the pages' Loaded
    /// and Unloaded run. Slide brings the new page in from the left (the previous page), Push from
    /// the right (the next page).
    /// </summary>
    public class PageTransitionControl : UserControl
    {
        private const double SlideMs = 250;
        private readonly Grid _host = new Grid();

        public PageTransitionControl()
        {
            _host.ClipToBounds = true;
            Content = _host;
        }

        public PageTransitionType TransitionType { get; set; }

        public void ShowPage(UserControl page)
        {
            if (_host.Children.Contains(page))
            {
                return;
            }
            _host.Children.Clear();
            page.RenderTransform = Transform.Identity;
            _host.Children.Add(page);

            if (TransitionType != PageTransitionType.None)
            {
                double width = ActualWidth;
                TranslateTransform slide = new TranslateTransform(TransitionType == PageTransitionType.Slide ? -width : width, 0);
                page.RenderTransform = slide;
                DoubleAnimation slideIn = new DoubleAnimation(0, TimeSpan.FromMilliseconds(SlideMs));
                slideIn.DecelerationRatio = 0.6;
                slide.BeginAnimation(TranslateTransform.XProperty, slideIn);
            }
        }
    }
}
