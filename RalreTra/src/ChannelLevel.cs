/*
 * Exposes one channel of an audio device's endpoint volume as bindable properties. Each volume
 * setter stores the value, writes it to that channel on the device, then raises PropertyChanged.
 * The two Set methods turn on a shared flag around the setter so that a value coming from the
 * device updates the property without being written back.
 */
using CoreAudioApi;
using System.ComponentModel;

namespace RalreTra
{
    public class ChannelLevel : INotifyPropertyChanged
    {
        private MMDevice _mmDevice;
        /// <summary>
        /// True only while SetVolumeLevel or SetVolumeLevelScalar runs; the setters check it to
        /// skip the device write.
        /// </summary>
        private bool _insideCallback;
        
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

	    /// <summary>
	    /// With no subscribers this does nothing.
	    /// </summary>
	    public void OnPropertyChanged(string name) 
	    {
		    if (PropertyChanged != null) 
		    {
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		    }
	    }
        #endregion
        
        public ChannelLevel(MMDevice mmDevice, uint channelNum)
        {
            _mmDevice = mmDevice;
            Channel = channelNum;
        }

        private uint _channelNum;
        /// <summary>
        /// Index into the device's channel list, cast to int when used; setting it raises no
        /// notification.
        /// </summary>
        public uint Channel
        {
            get { return _channelNum; }
            set
            {
                    _channelNum = value;
            }
        }

        private float _volumeLevel;
        public float VolumeLevel
        {
            get { return _volumeLevel; }
            set
            {
                _volumeLevel = value;
                // The level is in decibels on the screen and on the device alike, so it is
                // written unchanged.
                if (!_insideCallback)
                    _mmDevice.AudioEndpointVolume.Channels[(int)Channel].VolumeLevel = (float)value;
                OnPropertyChanged("VolumeLevel");
            }
        }

        private float _volumeLevelScalar;
        public float VolumeLevelScalar
        {
            get { return _volumeLevelScalar; }
            set
            {
                _volumeLevelScalar = value;
                // The screen value is divided by 100 before it reaches the device: 75 becomes 0.75.
                if (!_insideCallback)
                    _mmDevice.AudioEndpointVolume.Channels[(int)Channel].VolumeLevelScalar = (float)value / 100.0f;
                OnPropertyChanged("VolumeLevelScalar");
            }
        }
        /// <summary>
        /// SetVolumeLevelScalar(75, x) stores 75 and notifies listeners but leaves the device
        /// untouched, so the value must already be on the 0–100 screen scale.
        /// </summary>
        public void SetVolumeLevelScalar(float fVolumeLevel, bool bCallback)
        {
            _insideCallback = true;

            // updates volume level
            VolumeLevelScalar = fVolumeLevel;

            _insideCallback = false;
        }
      
        public void SetVolumeLevel(float fVolumeLevel, bool bCallback)
        {
            _insideCallback = true;

            // updates volume level
            VolumeLevel = fVolumeLevel;

            _insideCallback = false;
        }
    }
}
