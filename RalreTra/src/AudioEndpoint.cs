/*
 * Wraps one MMDevice for data binding: most properties read or write the device live, and change
 * notices come from two sources. The endpoint volume callback refreshes the channel levels and
 * raises VolumeLevel and IsMuted, and the enumerator's state notification raises ActiveState for
 * this ID. The constructor decides once, from the state at that moment, whether channel levels and
 * the volume callback are set up, and from the data flow which effect models exist.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CoreAudioApi;

namespace RalreTra
{
    /// <summary>
    /// One of the sound card's endpoints as the pages show it: its name and state, master volume
    /// (0-100) and mute, channel levels, mic boost, and the models of its effects. An endpoint that
    /// is active when made follows the device's volume notifications.
    /// </summary>
    public class AudioEndpoint : INotifyPropertyChanged
    {
        private readonly MMDevice _mmDevice;
        /// <summary>
        /// A separate enumerator whose device-state notification covers every device; the handler
        /// filters by ID.
        /// </summary>
        private readonly MMDeviceEnumerator _enumerator = new MMDeviceEnumerator();
        private float _boostLevelDb;
        private float _minBoostDb;
        private float _maxBoostDb;
        private float _incBoostDb;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public AudioEndpoint(MMDevice mmDevice)
        {
            _mmDevice = mmDevice;
            EndpointChannelLevels = new ObservableCollection<ChannelLevel>();
            // Checked only here: an endpoint that was not active when made has no channel levels
            // and no volume callback, even if it becomes active later.
            if (ActiveState)
            {
                AudioEndpointVolume volume = mmDevice.AudioEndpointVolume;
                for (int i = 0; i < volume.Channels.Count; i++)
                {
                    ChannelLevel channelLevel = new ChannelLevel(mmDevice, (uint)i);
                    // The device gives each channel as a 0-1 scalar and the channel levels use
                    // 0-100, so 0.42 becomes 42.
                    channelLevel.SetVolumeLevelScalar(volume.Channels[i].VolumeLevelScalar * 100.0f, true);
                    EndpointChannelLevels.Add(channelLevel);
                }
                volume.OnVolumeNotification += new AudioEndpointVolumeNotificationDelegate(VolumeNotificationHandler);
                // IsInCollection reports this flag, so callers can tell entries that follow the
                // device's volume from those that do not.
                IsRegisteredForVolumeCallbacks = true;
            }
            _enumerator.OnDeviceStateChangedNotification += new AudioDeviceStateChangedDelegate(DeviceStateChangedHandler);

            // The effect models find their effects in the registry; the Effects page binds to them.
            if (IsRender())
            {
                // Render endpoints get the four playback effect models and all others the two
                // capture ones; the models for the other flow stay null, which is why AnyEffects
                // checks IsRender before touching them.
                EQEffect = new EQEffectClass(mmDevice);
                BassEnhancerEffect = new BassEnhancerEffectClass(mmDevice);
                BandExpanderEffect = new BandExpanderEffectClass(mmDevice);
                CVTEffect = new CVTEffectClass(mmDevice);
            }
            else
            {
                AndreaEffects = new AndreaEffectsClass(mmDevice);
                AECEffect = new AECEffectClass(mmDevice);
            }
        }

        public MMDevice MMDevice
        {
            get { return _mmDevice; }
        }

        public string ID
        {
            get { return _mmDevice.ID; }
        }

        public string Name
        {
            get { return _mmDevice.FriendlyName; }
        }

        public bool ActiveState
        {
            get { return _mmDevice.State == EDeviceState.DEVICE_STATE_ACTIVE; }
        }

        public bool IsMuted
        {
            get { return _mmDevice.AudioEndpointVolume.Mute; }
            set { _mmDevice.AudioEndpointVolume.Mute = value; }
        }

        public float VolumeLevel
        {
            // The device's master level is a 0-1 scalar and the property shows 0-100, so setting
            // 75 writes 0.75.
            get { return _mmDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100.0f; }
            set { _mmDevice.AudioEndpointVolume.MasterVolumeLevelScalar = value / 100.0f; }
        }

        public ObservableCollection<ChannelLevel> EndpointChannelLevels { get; private set; }

        public bool IsRegisteredForVolumeCallbacks { get; private set; }

        public float BoostLevelDb
        {
            get { return _boostLevelDb; }
            set { _boostLevelDb = value; OnPropertyChanged("BoostLevelDb"); }
        }

        public float MinBoostDb
        {
            get { return _minBoostDb; }
            set { _minBoostDb = value; OnPropertyChanged("MinBoostDb"); }
        }

        public float MaxBoostDb
        {
            get { return _maxBoostDb; }
            set { _maxBoostDb = value; OnPropertyChanged("MaxBoostDb"); }
        }

        public float IncBoostDb
        {
            get { return _incBoostDb; }
            set { _incBoostDb = value; OnPropertyChanged("IncBoostDb"); }
        }

        public EQEffectClass EQEffect { get; private set; }
        public BassEnhancerEffectClass BassEnhancerEffect { get; private set; }
        public BandExpanderEffectClass BandExpanderEffect { get; private set; }
        public CVTEffectClass CVTEffect { get; private set; }
        public AndreaEffectsClass AndreaEffects { get; private set; }
        public AECEffectClass AECEffect { get; private set; }

        public bool AnyEffects
        {
            get
            {
                if (IsRender())
                {
                    return EQEffect.Exists || BassEnhancerEffect.Exists || BandExpanderEffect.Exists || CVTEffect.Exists;
                }
                return AndreaEffects.Exists || AECEffect.Exists;
            }
        }

        public bool IsRender()
        {
            // Anything that is not eRender took the capture branch in the constructor, so
            // IsRender, not IsCapture, is the test that matches it.
            return _mmDevice.DataFlow == EDataFlow.eRender;
        }

        public bool IsCapture()
        {
            return _mmDevice.DataFlow == EDataFlow.eCapture;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The device reports every change, this program's own included; the channel levels take
        /// it without writing it back.
        /// </summary>
        private void VolumeNotificationHandler(AudioVolumeNotificationData data)
        {
            // Bounded by both lengths, so only the channels both sides have are updated: 2
            // reported against 6 held updates the first 2.
            for (int i = 0; i < EndpointChannelLevels.Count && i < data.ChannelVolume.Length; i++)
            {
                EndpointChannelLevels[i].SetVolumeLevelScalar(data.ChannelVolume[i] * 100.0f, true);
            }
            // No values are passed: the getters read the device, so bound views fetch the new
            // master level and mute state themselves.
            OnPropertyChanged("VolumeLevel");
            OnPropertyChanged("IsMuted");
        }

        private void DeviceStateChangedHandler(AudioDeviceStateChangedData data)
        {
            // The notification comes for any device; only this endpoint's ID raises a change, and
            // the ActiveState getter then reads the new state live.
            if (data.DeviceId == ID)
            {
                OnPropertyChanged("ActiveState");
            }
        }
    }
}
