/*
 * A RadioButton with three text slots, each of which can be filled from a localization tag: its
 * Content, a checked bullet content and an unchecked bullet content. Setting a LocTag_* property
 * looks the tag up through LocalizeLanguage and writes the result into the matching slot. Changing
 * BulletCheckedContent also reruns its tag lookup, so while that tag is set it wins over any value
 * written directly. BulletUncheckedContent changes only trigger a new layout pass, and
 * ContentMargin is a plain Thickness for the template.
 */
using System.Windows;
using System.Windows.Controls;


namespace RenviRel
{
    public class ContentRadioButton : RadioButton
    {
        public static readonly DependencyProperty ContentMarginProperty;
        public static readonly DependencyProperty BulletCheckedContentProperty;
        public static readonly DependencyProperty BulletUncheckedContentProperty;
        // Localization
        public static readonly DependencyProperty LocTag_ContentProperty;
        public static readonly DependencyProperty LocTag_BulletCheckedContentProperty;
        public static readonly DependencyProperty LocTag_BulletUncheckedContentProperty;

        static ContentRadioButton()
        {
            ContentMarginProperty = DependencyProperty.Register(
                "ContentMargin", typeof(Thickness), typeof(ContentRadioButton));

            BulletCheckedContentProperty = DependencyProperty.Register(
                "BulletCheckedContent", typeof(object), typeof(ContentRadioButton),
                new PropertyMetadata(new PropertyChangedCallback(BulletCheckedContentChanged)));

            BulletUncheckedContentProperty = DependencyProperty.Register(
                "BulletUncheckedContent", typeof(object), typeof(ContentRadioButton),
                new PropertyMetadata(new PropertyChangedCallback(BulletUncheckedContentChanged)));

            LocTag_ContentProperty = DependencyProperty.Register(
                "LocTag_Content", typeof(string), typeof(ContentRadioButton),
                    new PropertyMetadata(new PropertyChangedCallback(LocTag_ContentPropertyChanged)));

            LocTag_BulletCheckedContentProperty = DependencyProperty.Register(
                "LocTag_BulletCheckedContent", typeof(string), typeof(ContentRadioButton),
                    new PropertyMetadata(new PropertyChangedCallback(LocTag_BulletCheckedContentPropertyChanged)));

            LocTag_BulletUncheckedContentProperty = DependencyProperty.Register(
                "LocTag_BulletUncheckedContent", typeof(string), typeof(ContentRadioButton),
                    new PropertyMetadata(new PropertyChangedCallback(LocTag_BulletUncheckedContentPropertyChanged)));

            // Makes WPF apply the default style keyed by ContentRadioButton instead of the
            // RadioButton one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentRadioButton),
                                                     new FrameworkPropertyMetadata(typeof(ContentRadioButton)));
        }

        /// <summary>
        /// Reapplies the LocTag_Content lookup. Passing an empty event args works because that
        /// callback never reads e.
        /// </summary>
        private void ContentRadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            LocTag_ContentPropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        public Thickness ContentMargin
        {
            set { SetValue(ContentMarginProperty, value); }
            get { return (Thickness)GetValue(ContentMarginProperty); }
        }

        public object BulletCheckedContent
        {
            set { SetValue(BulletCheckedContentProperty, value); }
            get { return GetValue(BulletCheckedContentProperty); }
        }
        private static void BulletCheckedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Routes through the tag lookup. With LocTag_BulletCheckedContent set, the newly
            // assigned value is replaced by the localized tag text, and that write re-enters this
            // callback once more.
            LocTag_BulletCheckedContentPropertyChanged(d, e);
        }

        public object BulletUncheckedContent
        {
            set { SetValue(BulletUncheckedContentProperty, value); }
            get { return GetValue(BulletUncheckedContentProperty); }
        }
        private static void BulletUncheckedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentRadioButton control = d as ContentRadioButton;
            // This compares the boxed values by reference, so two equal but distinct strings still
            // count as a change.
            if (e.NewValue == e.OldValue) return;

            // Forces a new measure and arrange so the control resizes for the new bullet content,
            // then has the property's effective value re-evaluated.
            control.InvalidateArrange();
            control.InvalidateMeasure();
            control.InvalidateProperty(BulletUncheckedContentProperty);
        }




        public string LocTag_Content
        {
            set { SetValue(LocTag_ContentProperty, value); }
            get { return (string)GetValue(LocTag_ContentProperty); }
        }
        private static void LocTag_ContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentRadioButton control = d as ContentRadioButton;
            string sTag = control.LocTag_Content;
            // A null tag leaves Content alone. Otherwise Content is overwritten whatever it held,
            // unlike ContentCheckBox, which localizes only string content.
            if (sTag != null)
            {
                string sLocalized = LocalizeLanguage.LocalizeLanguage.LocalizeString(sTag);
                control.Content = sLocalized;
            }
        }

        public string LocTag_BulletCheckedContent
        {
            set
            {
                SetValue(LocTag_BulletCheckedContentProperty, value);
                // SetValue already fires the callback when the value changes; the direct call
                // makes it run even for an unchanged tag. Bindings and XAML set the property
                // without this setter, and then only the callback runs.
                LocTag_BulletCheckedContentPropertyChanged(this, default(DependencyPropertyChangedEventArgs));
            }
            get { return (string)GetValue(LocTag_BulletCheckedContentProperty); }
        }
        private static void LocTag_BulletCheckedContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentRadioButton control = d as ContentRadioButton;
            string sTag = control.LocTag_BulletCheckedContent;
            if (sTag != null)
            {
                string sLocalized = LocalizeLanguage.LocalizeLanguage.LocalizeString(sTag);
                control.BulletCheckedContent = sLocalized;
            }
        }

        public string LocTag_BulletUncheckedContent
        {
            set
            {
                SetValue(LocTag_BulletUncheckedContentProperty, value);
                // As in the checked setter, the callback runs here even when SetValue saw no
                // change in the tag.
                LocTag_BulletUncheckedContentPropertyChanged(this, default(DependencyPropertyChangedEventArgs));
            }
            get { return (string)GetValue(LocTag_BulletUncheckedContentProperty); }
        }
        private static void LocTag_BulletUncheckedContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentRadioButton control = d as ContentRadioButton;
            string sTag = control.LocTag_BulletUncheckedContent;
            if (sTag != null)
            {
                string sLocalized = LocalizeLanguage.LocalizeLanguage.LocalizeString(sTag);
                // Unlike BulletCheckedContent, this write does not loop back into a lookup,
                // because BulletUncheckedContentChanged only invalidates layout.
                control.BulletUncheckedContent = sLocalized;
            }
        }
    }
}
