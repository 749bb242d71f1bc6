namespace RenviRel
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using DraneVia;

    public class SoundRecorder : Control
    {
        #region Public Members

        public int m_testVal = 0;

        #endregion

        #region Private Members

        private DraneVia.SoundRecorder m_recorder;

        #endregion

        /// <summary>
        /// Makes the control look up its default style by the SoundRecorder type, which supplies
        /// the template.
        /// </summary>
        static SoundRecorder()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SoundRecorder), new FrameworkPropertyMetadata(typeof(SoundRecorder)));
        }

        public SoundRecorder()
        {
            m_recorder = new DraneVia.SoundRecorder();


            this.Loaded += new RoutedEventHandler(SoundRecorder_Loaded);
        }

        private void SoundRecorder_Loaded(object sender, RoutedEventArgs e)
        {
            // Template parts are found by name, so the template must name its buttons playButton
            // and stopButton. A missing part is skipped and its button does nothing. Loaded runs
            // again each time the control comes back, so each handler is removed before it is
            // added.
            Button playButton = this.GetTemplateChild("playButton") as Button;

            if (playButton != null)
            {
                playButton.Click -= new RoutedEventHandler(playButton_Click);
                playButton.Click += new RoutedEventHandler(playButton_Click);
            }


            Button stopButton = this.GetTemplateChild("stopButton") as Button;

            if (stopButton != null)
            {
                stopButton.Click -= new RoutedEventHandler(stopButton_Click);
                stopButton.Click += new RoutedEventHandler(stopButton_Click);
            }
        }

        private void playButton_Click(object sender, RoutedEventArgs e)
        {
            m_recorder.StartRecording(false, false);
        }

        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            m_recorder.StopRecording();
        }
    }
}
