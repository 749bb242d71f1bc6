/*
 * Holds three per-device view models that a WPF panel binds to for the virtualizer effect on a
 * render device: a surround profile list, a real speaker angle list and a virtual speaker angle
 * list. Each wrapper fills its list once at construction from a visible-items registry value that
 * gets no device suffix. It then restores the selected position from a per-device GUI key without
 * writing anything or raising events. Setting a selected index writes the list position and a
 * translated APO value under keys suffixed with the device ID, then raises PropertyChanged. The
 * two angle wrappers also read, patch and rewrite the same APO config DWORD, each replacing its
 * own four-bit field and carrying the other's over.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using TelneRia;
using CoreAudioApi;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;

namespace RalreTra
{
    // SurroundProfiles
    public class SurroundProfilesWrapper : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Raised only by the property setters; the constructor's restore steps assign fields
        /// directly, so they never fire it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The device whose ID is appended as a subpath to every per-device key this wrapper reads
        /// or writes.
        /// </summary>
        private MMDevice _mmDevice;
        /// <summary>
        /// SurroundProfiles, IsCustomCollection and ConfigApoIndices are parallel lists filled in
        /// the same loop, so position i in each describes the same profile; any code that adds or
        /// removes entries must keep all three in step.
        /// </summary>
        private ObservableCollection<string> _SurroundProfiles = new ObservableCollection<string>();
        private ObservableCollection<bool> _IsCustomCollection = new ObservableCollection<bool>();
        private ObservableCollection<UInt32> _ConfigApoIndices = new ObservableCollection<UInt32>();

        /// <summary>
        /// A position in the three parallel lists, not the value the APO receives; that translated
        /// value lives in ConfigApoIndices.
        /// </summary>
        private int _SelectedConfigIndex;

        #endregion


        #region Properties

        public MMDevice TheMMDevice
        {
            get
            {
                return _mmDevice;
            }
            set
            {
                _mmDevice = value;
            }
        }

        /// <summary>
        /// Getter-only, so bindings always see this one instance; the list is filled in place
        /// during construction.
        /// </summary>
        public ObservableCollection<string> SurroundProfiles
        {
            get
            {
                return _SurroundProfiles;
            }
        }

        public ObservableCollection<bool> IsCustomCollection
        {
            get
            {
                return _IsCustomCollection;
            }
            // Replacing the collection raises no PropertyChanged, so anything already bound keeps
            // the old instance.
            set
            {
                _IsCustomCollection = value;
            }
        }

        public ObservableCollection<UInt32> ConfigApoIndices
        {
            get
            {
                return _ConfigApoIndices;
            }
            set
            {
                _ConfigApoIndices = value;
            }
        }

        /// <summary>
        /// The value must be a valid position in ConfigApoIndices; the lookup below throws
        /// ArgumentOutOfRangeException otherwise.
        /// </summary>
        public int SelectedConfigIndex
        {
            get
            {
                return _SelectedConfigIndex;
            }
            set
            {
                _SelectedConfigIndex = value;

                // Translates the list position into the number the APO expects; for example, if
                // position 1 holds the custom profile string, ApoIndex is 255.
                UInt32 ApoIndex = ConfigApoIndices[value];

                RegKey regKey = new RegKey();
                regKey.Copy(BindingRegKeys.cvtGuiSurroundProfileIndexKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                // The GUI key keeps the raw list position so InitializeSurroundProfileIndex can
                // reselect it when the panel is opened again.
                CRegistryIO.WriteKey(regKey, _SelectedConfigIndex);

                // regKey is reused for the second write: Copy loads the APO template, and the
                // device ID is appended again afterwards.
                regKey.Copy(BindingRegKeys.cvtApoSurroundProfileIndexKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, ApoIndex);

                OnPropertyChanged("SelectedConfigIndex");
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters: _mmDevice must be set before the index is restored, because the restore
        /// reads a key under the device ID.
        /// </summary>
        public SurroundProfilesWrapper(MMDevice mmDevice)
        {
            _mmDevice = mmDevice;
            PopulateSurroundProfiles();
            InitializeSurroundProfileIndex();
        }

        protected void PopulateSurroundProfiles()
        {
            // Read the list of configs from the registry and populate the collection
            object readValue;
            string valueString;
            bool result;
            // If this read fails, the three lists stay empty and the surround selection has
            // nothing to index.
            result = CRegistryIO.ReadKey(BindingRegKeys.cvtVisibleSurroundProfileKey, out readValue);
            if (result == true)
            {
                valueString = (string)readValue;
                // Entries are comma separated and trimmed, so "A, B ,C" yields A, B and C; an
                // empty piece becomes an empty entry with APO index 0.
                string[] sArray = valueString.Split(',');
                if (sArray != null)
                {
                    foreach (string s in sArray)
                    {
                        string trimmedString = s.Trim();
                        _SurroundProfiles.Add(trimmedString);
                        // Only an exact, case-sensitive match with the custom string marks an
                        // entry as custom, and CVTSpeakerConfigVisibleConverter reads that flag.
                        if (trimmedString == BindingDefines.CVTCustomString)
                        {
                            _IsCustomCollection.Add(true);
                        }
                        else
                        {
                            _IsCustomCollection.Add(false);
                        }
                        UInt32 configIndex = FindApoConfigIndex(trimmedString);
                        _ConfigApoIndices.Add(configIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the position saved by the SelectedConfigIndex setter, or 0 when the key is
        /// absent. The stored number is not checked against the list length.
        /// </summary>
        private void InitializeSurroundProfileIndex()
        {
            object readValue = null;

            RegKey regKey = new RegKey();
            regKey.Copy(BindingRegKeys.cvtGuiSurroundProfileIndexKey);
            regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
            bool status = CRegistryIO.ReadKey(regKey, out readValue);
            if (status == true)
            {
                _SelectedConfigIndex = Convert.ToInt32(readValue);
            }
            else
            {
                _SelectedConfigIndex = 0;
            }
        }

        /// <summary>
        /// Maps a profile name to its APO value by exact string match: stereo speakers 0, stereo
        /// headphones 2, pass-through 4, custom 255. Any other name falls through and also gets 0,
        /// the same as stereo speakers.
        /// </summary>
        private uint FindApoConfigIndex(string currentProfile)
        {
            UInt32 configApoIndex = 0;

            if (currentProfile == BindingDefines.CVTStereoSpeakersString)
            {
                configApoIndex = 0;
            }
            else if (currentProfile == BindingDefines.CVTStereoHeadphonesString)
            {
                configApoIndex = 2;
            }
            else if (currentProfile == BindingDefines.CVTStereoPassThrough)
            {
                configApoIndex = 4;
            }
            else if (currentProfile == BindingDefines.CVTCustomString)
            {
                configApoIndex = 255;
            }

            return configApoIndex;
        }

        #endregion
    }

    /// <summary>
    /// Manages the real speaker angle choice; picking an angle updates a GUI index, an APO angle
    /// index and bits 4-7 of the shared APO config DWORD.
    /// </summary>
    public class RealSpeakerAnglesWrapper : INotifyPropertyChanged
    {
        #region Fields

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private MMDevice _mmDevice;
        /// <summary>
        /// Nibble pattern from the last ConvertSpeakerAngleToIndex call, and 0 until the first
        /// call. UpdateBitMask ORs it into the config, so that call must come first.
        /// </summary>
        private UInt32 _uiRealSpkrAngle;

        private ObservableCollection<string> _RealSpeakerAngles = new ObservableCollection<string>();

        private int _SelectedRealSpeakerAngleIndex;

        #endregion


        #region Properties

        public MMDevice TheMMDevice
        {
            get
            {
                return _mmDevice;
            }
            set
            {
                _mmDevice = value;
            }
        }


        public ObservableCollection<string> RealSpeakerAngles
        {
            get
            {
                return _RealSpeakerAngles;
            }
        }

        /// <summary>
        /// The value indexes RealSpeakerAngles, and the entry it picks must parse as an integer
        /// because Convert.ToInt32 runs on it.
        /// </summary>
        public int SelectedRealSpeakerAngleIndex
        {
            get
            {
                return _SelectedRealSpeakerAngleIndex;
            }
            set
            {
                _SelectedRealSpeakerAngleIndex = value;

                string currentSpeakerAngleString = RealSpeakerAngles[value];
                int currentSpeakerAngleInt = Convert.ToInt32(currentSpeakerAngleString);
                // Besides returning the APO index, this call sets _uiRealSpkrAngle, which
                // UpdateBitMask reads below; if it ran after UpdateBitMask, the previous angle's
                // bits would be written.
                int currentSpeakerAngleIndex = ConvertSpeakerAngleToIndex(currentSpeakerAngleInt);

                RegKey regKey = new RegKey();
                regKey.Copy(BindingRegKeys.cvtGuiRealSpeakerAnglesIndexKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, _SelectedRealSpeakerAngleIndex);

                regKey.Copy(BindingRegKeys.cvtApoRealSpeakerAnglesIndexKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, currentSpeakerAngleIndex);

                // This is a read-modify-write of a key that VirtualSpeakerAnglesWrapper also
                // rewrites; UpdateBitMask keeps that wrapper's bits 8-11 from this read.
                UInt32 DWORDCurrentConfig = GetCurrentConfig();
                UInt32 newConfig = UpdateBitMask(DWORDCurrentConfig);

                regKey.Copy(BindingRegKeys.cvtApoConfigKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, newConfig);

                OnPropertyChanged("SelectedRealSpeakerAngleIndex");
            }

        }

        #endregion

        #region Methods

        public RealSpeakerAnglesWrapper(MMDevice mmDevice)
        {
            _mmDevice = mmDevice;
            PopulateRealSpeakerAngles();
            InitializeSelectedRealSpeakerAngleIndex();
        }

        protected void PopulateRealSpeakerAngles()
        {
            // Read the list of configs from the registry and populate the collection
            object readValue;
            string valueString;
            bool result;
            result = CRegistryIO.ReadKey(BindingRegKeys.cvtVisibleRealSpeakerAnglesKey, out readValue);
            if (result == true)
            {
                valueString = (string)readValue;
                // Angles are space separated, so a stored value of "0 10 20 30" gives four
                // entries.
                string[] sArray = valueString.Split(' ');
                if (sArray != null)
                {
                    foreach (string s in sArray)
                    {
                        string trimmedString = s.Trim();
                        _RealSpeakerAngles.Add(trimmedString);
                    }
                }
            }
        }

        /// <summary>
        /// Same restore pattern as the surround wrapper: the saved list position or 0, assigned to
        /// the field with no write back and no event.
        /// </summary>
        private void InitializeSelectedRealSpeakerAngleIndex()
        {
            object readValue = null;

            RegKey regKey = new RegKey();
            regKey.Copy(BindingRegKeys.cvtGuiRealSpeakerAnglesIndexKey);
            regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
            bool status = CRegistryIO.ReadKey(regKey, out readValue);
            if (status == true)
            {
                _SelectedRealSpeakerAngleIndex = Convert.ToInt32(readValue);
            }
            else
            {
                _SelectedRealSpeakerAngleIndex = 0;
            }

        }

        /// <summary>
        /// Returns the APO index for an angle and, as a side effect, stores the matching nibble
        /// pattern in _uiRealSpkrAngle. Angles 0 and 10 both return index 0 but set different
        /// patterns (0xFF and 0x0F); 20 gives 1 with 0x1F, 30 gives 2 with 0x2F, and any other
        /// angle gives 15 with 0xFF.
        /// </summary>
        public int ConvertSpeakerAngleToIndex(int angle)
        {
            Int32 index;

            switch (angle)
            {
                case 0:
                    _uiRealSpkrAngle = 0xFF;
                    index = 0;
                    break;

                case 10:
                    _uiRealSpkrAngle = 0x0F;
                    index = 0;
                    break;

                case 20:
                    _uiRealSpkrAngle = 0x1F;
                    index = 1;
                    break;

                case 30:
                    _uiRealSpkrAngle = 0x2F;
                    index = 2;
                    break;

                default:
                    _uiRealSpkrAngle = 0xFF;
                    index = 15;
                    break;
            }

            return index;
        }

        /// <summary>
        /// Returns the stored APO config, or UInt32.MaxValue when the key cannot be read, which
        /// UpdateBitMask then treats as a config with every bit set.
        /// </summary>
        private UInt32 GetCurrentConfig()
        {
            UInt32 DWORDCurrentConfig = UInt32.MaxValue;

            // obtain the config that is stored in the apo
            object readValue = null;

            RegKey regKey = new RegKey();
            regKey.Copy(BindingRegKeys.cvtApoConfigKey);
            regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
            bool status = CRegistryIO.ReadKey(regKey, out readValue);
            if (status == true)
            {
                DWORDCurrentConfig = Convert.ToUInt32(readValue);
            }
            else
            {
                return DWORDCurrentConfig;
            }

            return DWORDCurrentConfig;
        }

        /// <summary>
        /// Bits 4-7 come from _uiRealSpkrAngle and bits 8-15 and 20-31 from the config; bits 0-3
        /// and 16-19 always end up set. Config 0xF231F with angle 30 (0x2F) gives 0xF232F. A config
        /// below 15 is first replaced by 0xF0FFF, giving 0xF0F2F, and a failed read (0xFFFFFFFF)
        /// gives 0xFFFFFF2F.
        /// </summary>
        private UInt32 UpdateBitMask(UInt32 DWORDCurrentConfig)
        {
            UInt32 TempConfig = 0xF0FFF;
            UInt32 SpeakerAngleBitMask = 0xFFFFFF0F;
            UInt32 ClearSpeakerAngleBitMask = 0xFFFFF0FF;

            // if the current apo config is not within the range for any custom config, set the config to the default.
            if (DWORDCurrentConfig < 15)
            {
                DWORDCurrentConfig = TempConfig;
            }

            // Clear out the speaker angle bits
            UInt32 temp = TempConfig & ClearSpeakerAngleBitMask;
            // Then we set the bits from the current config
            UInt32 temp1 = temp | DWORDCurrentConfig;
            // clear the bits so that they are all set to zero
            temp = SpeakerAngleBitMask & temp1;
            // set the new bits.
            TempConfig = temp | _uiRealSpkrAngle;

            // at this point, TempConfig contains the bits which indicate the new real speaker angle combined with
            // 28 other bits from the DWORD.

            return TempConfig;

        }


        #endregion
    }

    /// <summary>
    /// Virtual speaker angle counterpart of RealSpeakerAnglesWrapper, with the same list, restore
    /// and write flow. Its angles go to bits 8-11 of the shared APO config and to separate GUI and
    /// APO index keys.
    /// </summary>
    public class VirtualSpeakerAnglesWrapper : INotifyPropertyChanged
    {


        #region Fields

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private MMDevice _mmDevice;
        /// <summary>
        /// Pattern from the last ConvertSpeakerAngleToIndex call; only its bits 8-11 reach the
        /// config, because UpdateBitMask masks off the rest.
        /// </summary>
        private UInt32 _uiRealVirtualAngle;


        private ObservableCollection<string> _VirtualSpeakerAngles = new ObservableCollection<string>();

        private int _SelectedVirtualSpeakerAngleIndex;

        #endregion


        #region Properties

        public MMDevice TheMMDevice
        {
            get
            {
                return _mmDevice;
            }
            set
            {
                _mmDevice = value;
            }
        }


        public ObservableCollection<string> VirtualSpeakerAngles
        {
            get
            {
                return _VirtualSpeakerAngles;
            }
        }

        public int SelectedVirtualSpeakerAngleIndex
        {
            get
            {
                return _SelectedVirtualSpeakerAngleIndex;
            }
            set
            {
                _SelectedVirtualSpeakerAngleIndex = value;

                // The value must be a valid position in VirtualSpeakerAngles, and the entry there
                // must parse as an integer.
                string currentSpeakerAngleString = VirtualSpeakerAngles[value];
                int currentSpeakerAngleInt = Convert.ToInt32(currentSpeakerAngleString);
                // This call also sets _uiRealVirtualAngle, which UpdateBitMask reads below, so it
                // must run before that.
                int currentSpeakerAngleIndex = ConvertSpeakerAngleToIndex(currentSpeakerAngleInt);

                RegKey regKey = new RegKey();
                regKey.Copy(BindingRegKeys.cvtGuiVirtualSpeakerAnglesIndexKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, _SelectedVirtualSpeakerAngleIndex);

                regKey.Copy(BindingRegKeys.cvtApoVirtualSpeakerAnglesIndexKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, currentSpeakerAngleIndex);

                // RealSpeakerAnglesWrapper rewrites the same key; UpdateBitMask carries its bits
                // 4-7 over from this read.
                UInt32 DWORDCurrentConfig = GetCurrentConfig();
                UInt32 newConfig = UpdateBitMask(DWORDCurrentConfig);

                regKey.Copy(BindingRegKeys.cvtApoConfigKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, newConfig);

                OnPropertyChanged("SelectedVirtualSpeakerAngleIndex");
            }

        }

        #endregion

        #region Methods

        public VirtualSpeakerAnglesWrapper(MMDevice mmDevice)
        {
            _mmDevice = mmDevice;
            PopulateVirtualSpeakerAngles();
            InitializeSelectedVirtualSpeakerAngleIndex();
        }

        /// <summary>
        /// Fills the angle list from a space-separated value; if the read fails the list stays
        /// empty.
        /// </summary>
        protected void PopulateVirtualSpeakerAngles()
        {
            // Read the list of configs from the registry and populate the collection
            object readValue;
            string valueString;
            bool result;
            result = CRegistryIO.ReadKey(BindingRegKeys.cvtVisibleVirtualSpeakerAnglesKey, out readValue);
            if (result == true)
            {
                valueString = (string)readValue;
                string[] sArray = valueString.Split(' ');
                if (sArray != null)
                {
                    foreach (string s in sArray)
                    {
                        string trimmedString = s.Trim();
                        _VirtualSpeakerAngles.Add(trimmedString);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the saved list position or falls back to 0, assigned to the field with no
        /// registry write and no event.
        /// </summary>
        private void InitializeSelectedVirtualSpeakerAngleIndex()
        {
            object readValue = null;

            RegKey regKey = new RegKey();
            regKey.Copy(BindingRegKeys.cvtGuiVirtualSpeakerAnglesIndexKey);
            regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
            bool status = CRegistryIO.ReadKey(regKey, out readValue);
            if (status == true)
            {
                _SelectedVirtualSpeakerAngleIndex = Convert.ToInt32(readValue);
            }
            else
            {
                _SelectedVirtualSpeakerAngleIndex = 0;
            }

        }

        /// <summary>
        /// Angle 0 maps to index 0 with pattern 0xFFF, and angles 30, 45, 60, 90 and 120 map to
        /// indices 1 to 5, with bits 8-11 set to 1 to 5. Any other angle gives index 15 and 0xFFF,
        /// which puts F into bits 8-11, the same as angle 0.
        /// </summary>
        public int ConvertSpeakerAngleToIndex(int angle)
        {
            Int32 index;

            switch (angle)
            {
                case 0:
                    _uiRealVirtualAngle = 0xFFF;
                    index = 0;
                    break;

                case 30:
                    _uiRealVirtualAngle = 0x1FF;
                    index = 1;
                    break;

                case 45:
                    _uiRealVirtualAngle = 0x2FF;
                    index = 2;
                    break;

                case 60:
                    _uiRealVirtualAngle = 0x3FF;
                    index = 3;
                    break;

                case 90:
                    _uiRealVirtualAngle = 0x4FF;
                    index = 4;
                    break;

                case 120:
                    _uiRealVirtualAngle = 0x5FF;
                    index = 5;
                    break;

                default:
                    _uiRealVirtualAngle = 0xFFF;
                    index = 15;
                    break;
            }

            return index;
        }

        /// <summary>
        /// Same fallback as the real angle wrapper: UInt32.MaxValue when the key is missing, which
        /// UpdateBitMask turns into 0xFFFFF1FF for angle 30.
        /// </summary>
        private UInt32 GetCurrentConfig()
        {
            UInt32 DWORDCurrentConfig = UInt32.MaxValue;

            // obtain the config that is stored in the apo
            object readValue = null;

            RegKey regKey = new RegKey();
            regKey.Copy(BindingRegKeys.cvtApoConfigKey);
            regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
            bool status = CRegistryIO.ReadKey(regKey, out readValue);
            if (status == true)
            {
                DWORDCurrentConfig = Convert.ToUInt32(readValue);
            }
            else
            {
                return DWORDCurrentConfig;
            }

            return DWORDCurrentConfig;
        }

        /// <summary>
        /// Bits 8-11 come from the angle and bits 4-7 (the real speaker angle), 12-15 and 20-31
        /// from the config. Bits 0-3 and 16-19 always end up set. Example: config 0xF231F with
        /// angle 30 gives 0xF211F. A config of 0 to 14 becomes 0xF0FFF first, which gives 0xF01FF.
        /// </summary>
        private UInt32 UpdateBitMask(UInt32 DWORDCurrentConfig)
        {
            UInt32 TempConfig = 0xF0FFF;
            // The mask names are the reverse of the real angle wrapper's: this one clears bits
            // 8-11 for the new angle, and the next clears bits 4-7 of the default so the config's
            // real angle bits show through.
            UInt32 VirtualSpeakerAngleBitMask = 0xFFFFF0FF;
            UInt32 ClearVirtualSpeakerAngleBitMask = 0xFFFFFF0F;

            // if the current apo config is not within the range for any custom config, set the config to the default.
            if (DWORDCurrentConfig < 15)
            {
                DWORDCurrentConfig = TempConfig;
            }

            // Clear out the speaker angle bits
            UInt32 temp = TempConfig & ClearVirtualSpeakerAngleBitMask;
            // Then we set the bits from the current config
            UInt32 temp1 = temp | DWORDCurrentConfig;
            // clear the bits so that they are all set to zero
            temp = VirtualSpeakerAngleBitMask & temp1;
            // set the new bits.
            TempConfig = temp | (_uiRealVirtualAngle & ~VirtualSpeakerAngleBitMask);

            // at this point, TempConfig contains the bits which indicate the new virtual speaker angle combined with
            // 28 other bits from the DWORD.

            return TempConfig;

        }


        #endregion
    }




}
