/*
 * A user control that shows one image out of a list, chosen by index. Image elements placed inside
 * it in XAML go into Images. Each time ImageSelect changes, or the control loads, the chosen image
 * is placed in the Viewbox that is the first child of gridRoot.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace RenviRel
{
    [ContentProperty("Images")]
    public partial class ImageSelector
    {
        private Collection<Image> _allImages = new Collection<Image>();
        public Collection<Image> Images
        {
            get { return _allImages; }
            set { _allImages = value; }
        }

        public static readonly DependencyProperty ImageSelectProperty =
        DependencyProperty.Register(
            "ImageSelect",
            typeof(int),
            typeof(ImageSelector),
            new PropertyMetadata(0, ImageSelectPropertyChanged));

        public int ImageSelect
        {
            set { SetValue(ImageSelectProperty, value); }
            get { return (int)GetValue(ImageSelectProperty); }
        }

        private static void ImageSelectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageSelector control = d as ImageSelector;
            if (control != null)
                control.UpdateImage();

        }

        public ImageSelector()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Reapplies the selection on load, covering an ImageSelect that was set before Images was
        /// filled.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateImage();
        }

        private bool UpdateImage()
        {
            // Out-of-range indexes change nothing: with three images, ImageSelect 3 or -1 returns
            // false and keeps the current picture.
            if (ImageSelect < 0 || ImageSelect >= Images.Count)
                return false;

            Viewbox gridViewbox = (Viewbox)gridRoot.Children[0];
            if (gridViewbox != null)
            {
                gridViewbox.Child = Images[ImageSelect];
            }
            return true;
        }

    }
}
