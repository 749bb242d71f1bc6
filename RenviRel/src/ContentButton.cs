/*
 * Adds a ContentMargin dependency property to Button and keys the default style to ContentButton,
 * so its template comes from a theme style for this type.
 */
using System.Windows;
using System.Windows.Controls;


namespace RenviRel
{
    /// <summary>
    /// A button whose look comes from its theme style, like the other content controls.
    /// </summary>
    public class ContentButton : Button
    {
        public static readonly DependencyProperty ContentMarginProperty;

        static ContentButton()
        {
            ContentMarginProperty = DependencyProperty.Register(
                                    "ContentMargin", typeof(Thickness), typeof(ContentButton));

            // Without this override the control would keep Button's default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentButton),
                                        new FrameworkPropertyMetadata(typeof(ContentButton)));
        }

        public Thickness ContentMargin
        {
            // Bindings and styles set the value directly, not through this wrapper.
            set { SetValue(ContentMarginProperty, value); }
            get { return (Thickness)GetValue(ContentMarginProperty); }
        }
    }
}
