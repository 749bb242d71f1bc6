/*
 * Builds a per-channel balance window for one audio endpoint. It makes one row for each channel
 * the endpoint reports: a name label, a slider and a text value. The slider and the text are both
 * bound two-way to that channel's entry in the endpoint's EndpointChannelLevels. After the rows
 * are built, the panel is measured and the window is sized to fit it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using RalreTra;

namespace ClapGUI
{
    /// <summary>
    /// Interaction logic for BalanceWindow.xaml
    /// </summary>
    public partial class BalanceWindow : Window
    {
        /// <summary>
        /// Indexed by channel number, so an endpoint with more than eight channels would run past
        /// this array in the constructor.
        /// </summary>
        private string[] _channelNames = new string[] { "L", "R", "C", "Sub", "RL", "RR", "SL", "SR" };

        public BalanceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the default constructor so the XAML is loaded before Content is replaced with
        /// the generated panel.
        /// </summary>
        public BalanceWindow(AudioEndpoint theEndpoint) : this()
        {
            StackPanel theStackPanel = new StackPanel();
            theStackPanel.Orientation = Orientation.Vertical;
            theStackPanel.VerticalAlignment = VerticalAlignment.Center;
            theStackPanel.HorizontalAlignment = HorizontalAlignment.Center;

            for (int i = 0; i < theEndpoint.MMDevice.AudioEndpointVolume.Channels.Count; i++)
            {
                StackPanel theSubPanel = new StackPanel();
                theSubPanel.Orientation = Orientation.Horizontal;

                TextBlock theChannelNameTextBlock = new TextBlock();
                theChannelNameTextBlock.Width = 25;
                theChannelNameTextBlock.Text = _channelNames[i];

                // Add a slider.
                Slider theSlider = new Slider();
                // Each slider gets a distinct name from its channel index, for example Channel0
                // and Channel1.
                theSlider.Name = "Channel" + Convert.ToString(i);
                theSlider.Width = 100;
                theSlider.Margin = new Thickness(15, 0, 0, 0);
                theSlider.Minimum = 0;
                theSlider.Maximum = 100;
                theSlider.LargeChange = 20;
                theSlider.SmallChange = 1;
                // With a range of 0 to 100, this places ticks at 0, 50 and 100.
                theSlider.TickFrequency = 50;
                theSlider.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight;

                // Add a text mimic to the slider.
                TextBlock theTextBlock = new TextBlock();
                // The text is first filled with the current level scaled to a whole percent; the
                // binding set below then replaces this local value.
                double dChannelLevel = theEndpoint.MMDevice.AudioEndpointVolume.Channels[i].VolumeLevelScalar;
                theTextBlock.Text = ConvertVolumeToString(dChannelLevel);

                // Create two-way databindings.
                // Binding path is: EndpointChannelLevels[0].VolumeLevelScalar
                //                  EndpointChannelLevels[1].VolumeLevelScalar
                // etc...

                string sync = "EndpointChannelLevels[" + i + "].VolumeLevelScalar";
                // The same Binding object is given to both the slider and the text block, so they
                // follow one source path for channel i.
                Binding theBinding = new Binding(sync);
                theBinding.Mode = BindingMode.TwoWay;
                theBinding.Source = theEndpoint;

                // Bind TextBlock
                theTextBlock.SetBinding(TextBlock.TextProperty, theBinding);

                // Bind Slider
                theSlider.SetBinding(Slider.ValueProperty, theBinding);

                theSubPanel.Children.Add(theChannelNameTextBlock);
                theSubPanel.Children.Add(theSlider);
                theSubPanel.Children.Add(theTextBlock);

                theStackPanel.Children.Add(theSubPanel);
            }

            // Measuring with unbounded space gives the panel's natural size, which the window
            // needs before it can be sized.
            theStackPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The window is made 30 units wider and 60 units taller than the content's desired
            // size.
            this.Width = theStackPanel.DesiredSize.Width + 30;
            this.Height = theStackPanel.DesiredSize.Height + 60;
            this.Content = theStackPanel;
        }

        /// <summary>
        /// Scales a 0 to 1 level to a whole percent by flooring, for example 0.756 becomes 75.6 and
        /// then 75.
        /// </summary>
        protected int ConvertVolumeToInt(double dLevel)
        {
            dLevel *= 100;
            dLevel = Math.Floor(dLevel);
            return (int)dLevel;
        }

        protected int ConvertVolumeToInt(float fLevel)
        {
            // The product is computed in float and then widened to double before flooring.
            double dLevel = fLevel * 100;
            dLevel = Math.Floor(dLevel);
            return (int)dLevel;
        }

        protected string ConvertVolumeToString(float fLevel)
        {
            double dLevel = fLevel * 100;
            dLevel = Math.Floor(dLevel);
            return Convert.ToString((int)dLevel);
        }

        /// <summary>
        /// Uses the same floor-to-percent rule as the integer overloads, then formats the result,
        /// so 0.5 gives "50".
        /// </summary>
        protected string ConvertVolumeToString(double dLevel)
        {
            dLevel *= 100;
            dLevel = Math.Floor(dLevel);
            return Convert.ToString((int)dLevel);
        }
    }
}
