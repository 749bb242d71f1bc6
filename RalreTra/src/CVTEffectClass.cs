/*
 * Exposes the virtualizer effect settings of one render device to a WPF panel: whether the effect
 * is present, its enable flag, its config number and three sub-wrappers for the surround profile
 * and speaker angles. Construction first checks the device's FX properties under HKLM for the
 * virtualizer CLSID, either inside an LFX chain or as the system pre-mix effect. Only when the
 * CLSID is found are the per-device enable and config values loaded and the wrappers created, and
 * missing values are written back as false and 0. A multi-value converter shows the custom speaker
 * settings only when the effect is enabled and the selected profile is custom.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using TelneRia;
using CoreAudioApi;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using System.Collections.ObjectModel;

/* A note about the control panel settings and the associated classes:

Since this is a panel that is specific to Control Panel, the design pattern may have been relaxed for settings that are completely
independent of the APO.  Since the controls in this dll all correspond to FX-APO settings, the designpattern has been used.
See the BasAudio control panel design pattern for further details.
*/

namespace RalreTra
{
    public class CVTEffectClass : INotifyPropertyChanged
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
        private bool _exists;
        private bool _enable;
        /// <summary>
        /// Read from cvtConfigKey, not the cvtApoConfigKey that the angle wrappers patch.
        /// </summary>
        private UInt32 _config;

        /// <summary>
        /// These stay null unless DetermineCVTExistance found the effect, so bindings to them must
        /// tolerate null.
        /// </summary>
        private SurroundProfilesWrapper _SurroundProfilesWrapper;
        private RealSpeakerAnglesWrapper _RealSpeakerAnglesWrapper;
        private VirtualSpeakerAnglesWrapper _VirtualSpeakerAnglesWrapper;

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

        public Boolean Exists
        {
            get
            {
                return _exists;
            }
            set
            {
                _exists = value;
                OnPropertyChanged("Exists");
            }
        }

        public Boolean Enable
        {
            get
            {
                return _enable;
            }
            // Writes the registry first, then the field, then notifies; the getter never rereads
            // the registry.
            set
            {
                RegKey regKey = new RegKey();
                regKey.Copy(BindingRegKeys.cvtEnableKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, value);
                _enable = value;
                OnPropertyChanged("Enable");
            }

        }

        public UInt32 Config
        {
            get
            {
                return _config;
            }
            set
            {
                RegKey regKey = new RegKey();
                regKey.Copy(BindingRegKeys.cvtConfigKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                CRegistryIO.WriteKey(regKey, value);
                _config = value;
                OnPropertyChanged("Config");
            }
        }

        #region Sub Wrapers


        public SurroundProfilesWrapper TheSurroundProfilesWrapper
        {
            get
            {
                return _SurroundProfilesWrapper;
            }
            set
            {
                _SurroundProfilesWrapper = value;
            }
        }

        public RealSpeakerAnglesWrapper TheRealSpeakerAnglesWrapper
        {
            get
            {
                return _RealSpeakerAnglesWrapper;
            }
            set
            {
                _RealSpeakerAnglesWrapper = value;
            }
        }

        public VirtualSpeakerAnglesWrapper TheVirtualSpeakerAnglesWrapper
        {
            get
            {
                return _VirtualSpeakerAnglesWrapper;
            }
            set
            {
                _VirtualSpeakerAnglesWrapper = value;
            }
        }

        #endregion

        #endregion

        #region Methods

        public CVTEffectClass(MMDevice mmDevice)
        {
            InitializeCVTEffectClass(mmDevice);
        }

        /// <summary>
        /// Can be called again with another render device. Values are reloaded and wrappers
        /// recreated only if the effect is found there; otherwise the earlier ones remain.
        /// </summary>
        public void InitializeCVTEffectClass(MMDevice mmDevice)
        {
            // Debug.Assert checks only in debug builds; DetermineCVTExistance separately rejects
            // capture devices.
            System.Diagnostics.Debug.Assert(mmDevice.DataFlow == EDataFlow.eRender, "Expected an MMDevice for render in " + System.Reflection.MethodBase.GetCurrentMethod().ToString());
            _mmDevice = mmDevice;
            if (DetermineCVTExistance(mmDevice))
            {
                object readValue = null;

                RegKey regKey = new RegKey();
                regKey.Copy(BindingRegKeys.cvtEnableKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                bool status = CRegistryIO.ReadKey(regKey, out readValue);
                if (status)
                {
                    // Assigning the field directly means loading neither writes back nor notifies;
                    // only the missing-value branch goes through the setter, which stores false.
                    _enable = Convert.ToBoolean(readValue);
                }
                else
                {
                    Enable = false; //Default to disabled for backward compatibility
                }

                // Reset before the second read; regKey is then reloaded from the config template
                // and the device ID is appended again.
                readValue = null;

                regKey.Copy(BindingRegKeys.cvtConfigKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                status = CRegistryIO.ReadKey(regKey, out readValue);
                if (status)
                {
                    _config = Convert.ToUInt32(readValue);
                }
                else
                {
                    Config = 0;
                }

                // Init Wrappers
                _SurroundProfilesWrapper = new SurroundProfilesWrapper(mmDevice);
                // Each wrapper reads only its own registry keys in its constructor, so the order
                // of these three constructions does not matter.
                _RealSpeakerAnglesWrapper = new RealSpeakerAnglesWrapper(mmDevice);
                _VirtualSpeakerAnglesWrapper = new VirtualSpeakerAnglesWrapper(mmDevice);
            }
        }

        /// <summary>
        /// Returns true only for a non-capture device whose ID starts with the render prefix and
        /// whose FX properties point at the virtualizer CLSID. It tries the LFX chain first, where
        /// the chain ID names a key whose values "0", "1" and so on up to the value count are CLSID
        /// strings. It then falls back to the pre-mix CLSID value. Matching is exact,
        /// case-sensitive string equality. Exists is set to true on a match but is left unchanged
        /// when nothing matches.
        /// </summary>
        private bool DetermineCVTExistance(MMDevice mmDevice)
        {
            if (mmDevice.DataFlow == EDataFlow.eCapture)
            {
                // Should never be passed an MMDevice for capture.  Need to have gone over this code once to think of a better
                // way of handling the error.
                Exists = false;
                return false;
            }

            bool status = false;
            // MMDevice.Id returns "{0.0.0.00000000}.aaa-bbb-ccc-ddd", and we use GUIDs that are missing the "{0.0.0.00000000}" prefix.
            // the MMDevice.ID is hacked here to remove the prefix so that it can be compared against GUIDs in the registry.        
            string MMID_Prefix = "{0.0.0.00000000}.";
            bool hasPrefix = mmDevice.ID.StartsWith(MMID_Prefix);
            if (hasPrefix == true)
            {
                string tempReadValue;
                // Replace removes the prefix, leaving the endpoint GUID that names the device's
                // key under MMDevices Render.
                string GUID = mmDevice.ID.Replace(MMID_Prefix, null);
                string renderPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio\\Render\\" + GUID + "\\FxProperties";
                int chainId = 0;
                status = CRegistryIO.ReadDWORD(Registry.LocalMachine, renderPath, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, out chainId);
                if (status == true)
                {
                    int count = 0;
                    string brinovelChainPath = @"Software\Brinovel\APO\ChainAPO\LFX\" + chainId;
                    status = CRegistryIO.ValueCount(Registry.LocalMachine, brinovelChainPath, out count);
                    for (int index = 0; index < count; index++)
                    {
                        status = CRegistryIO.ReadString(Registry.LocalMachine, brinovelChainPath, index.ToString(), out tempReadValue);
                        if ((status == true) && (tempReadValue == BindingDefines.csVirtualizer_SYSFX_PREMIX_CLSID))
                        {
                            Exists = true;
                            return true;
                        }
                    }
                }

                status = CRegistryIO.ReadString(Registry.LocalMachine, renderPath, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, out tempReadValue);
                if ((status == true) && (tempReadValue == BindingDefines.csVirtualizer_SYSFX_PREMIX_CLSID))
                {
                    Exists = true;
                    return true;
                }
            }
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Expects its values in this order: the enable flag (bool), the selected profile position
    /// (int) and IsCustomCollection. Any unset value, or a position outside the list, yields
    /// Hidden, which keeps the control's layout space. Only one-way bindings work, because
    /// ConvertBack throws.
    /// </summary>
    public class CVTSpeakerConfigVisibleConverter : IMultiValueConverter
    {
        public object Convert(
          object[] values, Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {

            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
            {
                return System.Windows.Visibility.Hidden;
            }

            bool isEnabled = (bool)values[0];
            int profileIndex = (int)values[1];
            ObservableCollection<bool> isCustomCollection = (ObservableCollection<bool>)values[2];

            // With no visible profiles the collection's Count is 0, so every position is out of
            // range and the custom settings stay hidden.
            if (profileIndex < 0 || profileIndex >= isCustomCollection.Count)
            {
                return System.Windows.Visibility.Hidden;
            }

            if (isEnabled && isCustomCollection[profileIndex])
            {
                return System.Windows.Visibility.Visible;
            }

            return System.Windows.Visibility.Hidden;
        }

        public object[] ConvertBack(
          object value, Type[] targetTypes,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
