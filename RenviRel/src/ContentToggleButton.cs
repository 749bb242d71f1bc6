/*
 * A ToggleButton that shows different content when checked and when unchecked, with an optional
 * localization tag for each. Changing either the content or its tag runs the same lookup, which
 * replaces the content with the LocalizeLanguage text for the tag. The lookup waits until the
 * content is a string and the tag is set, so the pair may be assigned in either order. Non-string
 * content such as an image is never replaced.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace RenviRel
{
    public class ContentToggleButton : ToggleButton
    {
        public static readonly DependencyProperty CheckedContentProperty;
        public static readonly DependencyProperty UncheckedContentProperty;
        // Localization
        public static readonly DependencyProperty LocTag_CheckedContentProperty;
        public static readonly DependencyProperty LocTag_UncheckedContentProperty;

        static ContentToggleButton()
        {
            // Typed object, so a template can show any element; only string values are candidates
            // for localization.
            CheckedContentProperty = DependencyProperty.Register(
                                     "CheckedContent", typeof(object), typeof(ContentToggleButton),
                                     new PropertyMetadata(new PropertyChangedCallback(CheckedContentPropertyChanged)));

            UncheckedContentProperty = DependencyProperty.Register(
                "UncheckedContent", typeof(object), typeof(ContentToggleButton),
                new PropertyMetadata(new PropertyChangedCallback(UncheckedContentChanged)));


            LocTag_CheckedContentProperty = DependencyProperty.Register(
                "LocTag_CheckedContent", typeof(string), typeof(ContentToggleButton),
                new PropertyMetadata(new PropertyChangedCallback(LocTag_CheckedContentPropertyChanged)));

            LocTag_UncheckedContentProperty = DependencyProperty.Register(
                "LocTag_UncheckedContent", typeof(string), typeof(ContentToggleButton),
                new PropertyMetadata(new PropertyChangedCallback(LocTag_UncheckedContentPropertyChanged)));

            // This looks odd and useless but it is needed to apply the Theme properly.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentToggleButton),
                                                        new FrameworkPropertyMetadata(typeof(ContentToggleButton)));
        }

        public object CheckedContent
        {
            set { SetValue(CheckedContentProperty, value); }
            get { return GetValue(CheckedContentProperty); }
        }
        private static void CheckedContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Content changes rerun the tag lookup, so a placeholder string set after the tag
            // still gets localized.
            LocTag_CheckedContentPropertyChanged(d, e);
        }

        public object UncheckedContent
        {
            set { SetValue(UncheckedContentProperty, value); }
            get { return GetValue(UncheckedContentProperty); }
        }
        private static void UncheckedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same rule as CheckedContent, for the unchecked state.
            LocTag_UncheckedContentPropertyChanged(d, e);
        }

        public string LocTag_CheckedContent
        {
            set { SetValue(LocTag_CheckedContentProperty, value); }
            get { return (string)GetValue(LocTag_CheckedContentProperty); }
        }
        private static void LocTag_CheckedContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            ContentToggleButton control = d as ContentToggleButton;
            string sContent = control.CheckedContent as String;

            // Both conditions are needed: a tag alone does not create content, and non-string
            // content is kept as assigned.
            if (sContent != null && control.LocTag_CheckedContent != null)
            {
                string sLocalized = LocalizeLanguage.LocalizeLanguage.LocalizeString(control.LocTag_CheckedContent);
                // This write fires CheckedContentPropertyChanged again, which reruns the lookup
                // against the string just stored.
                control.CheckedContent = sLocalized;
            }
        }

        public string LocTag_UncheckedContent
        {
            set { SetValue(LocTag_UncheckedContentProperty, value); }
            get { return (string)GetValue(LocTag_UncheckedContentProperty); }
        }
        private static void LocTag_UncheckedContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentToggleButton control = d as ContentToggleButton;
            string sContent = control.UncheckedContent as String;

            // Mirrors the checked case: localization waits until UncheckedContent is a string and
            // the tag is set.
            if (sContent != null && control.LocTag_UncheckedContent != null)
            {
                string sLocalized = LocalizeLanguage.LocalizeLanguage.LocalizeString(control.LocTag_UncheckedContent);
                // Re-enters this method through UncheckedContentChanged, as with the checked
                // content.
                control.UncheckedContent = sLocalized;
            }
        }
    }
}
