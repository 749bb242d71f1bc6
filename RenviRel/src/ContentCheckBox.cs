/*
 * A CheckBox whose text can be swapped for a localized string. Whenever its own Content or its
 * LocTag changes, one shared callback looks LocTag up through LocalizeLanguage and writes the
 * result back into Content. The swap needs both a string Content and a set LocTag, so the two may
 * be assigned in either order.
 */
using System.Windows;
using System.Windows.Controls;


namespace RenviRel
{
    public class ContentCheckBox : CheckBox
    {
        public static readonly DependencyProperty ContentProperty;
        public static readonly DependencyProperty ContentMarginProperty;
        public static readonly DependencyProperty LocTagProperty;

        static ContentCheckBox()
        {
            // Registered on ContentCheckBox itself, so the Content property below hides the
            // inherited ContentControl.Content, and code here reads and writes this separate
            // value.
            ContentProperty = DependencyProperty.Register(
                                    "Content", typeof(object), typeof(ContentCheckBox),
                                    new PropertyMetadata(new PropertyChangedCallback(ContentChanged)));

            ContentMarginProperty = DependencyProperty.Register(
                                    "ContentMargin", typeof(Thickness), typeof(ContentCheckBox));

            LocTagProperty = DependencyProperty.Register(
                                    "LocTag", typeof(string), typeof(ContentCheckBox),
                                    new PropertyMetadata(new PropertyChangedCallback(LocTagPropertyChanged)));

            // Makes WPF look up the default style keyed by this type rather than the CheckBox
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentCheckBox),
                                        new FrameworkPropertyMetadata(typeof(ContentCheckBox)));
        }

        public object Content
        {
            set { SetValue(ContentProperty, value); }
            get { return GetValue(ContentProperty); }
        }
        private static void ContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LocTagPropertyChanged(d, e);
        }

        public Thickness ContentMargin
        {
            set { SetValue(ContentMarginProperty, value); }
            get { return (Thickness)GetValue(ContentMarginProperty); }
        }

        public string LocTag
        {
            set { SetValue(LocTagProperty, value); }
            get { return (string)GetValue(LocTagProperty); }
        }
        private static void LocTagPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentCheckBox control = d as ContentCheckBox;
            string sContent = control.Content as string;

            // Content that is not a string, such as a nested element, is left untouched. Writing
            // Content below re-enters this method through ContentChanged.
            if (sContent != null && control.LocTag != null)
            {
                string sLocalized = LocalizeLanguage.LocalizeLanguage.LocalizeString(control.LocTag);
                control.Content = sLocalized;
            }
        }
        
    }
}
