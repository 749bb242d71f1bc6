using System;
using Microsoft.Win32;
using TelneRia;
using CoreAudioApi;
using System.ComponentModel;

namespace RalreTra
{
    /* A note about the control panel settings and the associated classes:

    Since this is a panel that is specific to Control Panel, the design pattern may have been relaxed for settings that are completely
    independent of the APO.  Since the controls in this dll all correspond to FX-APO settings, the designpattern has been used.
    See the BasAudio control panel design pattern for further details.
    */

    public class AECEffectClass : INotifyPropertyChanged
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

        /// <summary>
        /// The capture-side counterpart of CVTEffectClass. Enable is loaded only when
        /// DetermineAECExistance finds csFennoTo_SYSFX_PREMIX_CLSID for the device.
        /// </summary>
        private MMDevice _mmDevice;
        private bool _exists;
        private bool _enable;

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
            set
            {
                // Copy over the reg key template and modify it to write to appropriate key
                RegKey regKey = new RegKey(BindingRegKeys.aecEnableKey);
                // Stored per device under the template path plus the device ID. The write happens
                // before the field changes and the event is raised, so TheMMDevice must already be
                // set.
                regKey.AppendSubpath(TheMMDevice.ID);
                regKey.WriteKey((Object)value);

                _enable = value;
                OnPropertyChanged("Enable");
            }

        }

        #endregion

        #region Methods

        public AECEffectClass(MMDevice mmDevice)
        {
            InitializeAECEffectClass(mmDevice);
        }

        public void InitializeAECEffectClass(MMDevice mmDevice)
        {
            // Checked only in debug builds. In release a render device is turned away by
            // DetermineAECExistance instead.
            System.Diagnostics.Debug.Assert(mmDevice.DataFlow == EDataFlow.eCapture, "Expected an MMDevice for capture in " + System.Reflection.MethodBase.GetCurrentMethod().ToString());
            _mmDevice = mmDevice;
            if (DetermineAECExistance(mmDevice))
            {
                object readValue = null;

                RegKey regKey = new RegKey(BindingRegKeys.aecEnableKey);
                regKey._subPath = regKey._subPath + "\\" + TheMMDevice.ID;
                // A stored value goes into the field only. A missing one is written back as false
                // through the setter.
                bool status = CRegistryIO.ReadKey(regKey, out readValue);
                if (status == true)
                {
                    _enable = Convert.ToBoolean(readValue);
                }
                else
                {
                    Enable = false; //Default to disabled for backward compatibility
                }
            }
        }

        /// <summary>
        /// Uses the same two-step lookup as DetermineCVTExistance, under the Capture key and with
        /// the capture prefix. Exists becomes false only when the device is not capture; other
        /// failures leave it as it was.
        /// </summary>
        private bool DetermineAECExistance(MMDevice mmDevice)
        {
            if (mmDevice.DataFlow != EDataFlow.eCapture)
            {
                // Should never be passed an MMDevice which is not eCapture.  Need to have gone over this code once to think of a better
                // way of handling the error.
                Exists = false;
                return false;
            }

            bool status = false;
            // MMDevice.Id returns "{0.0.1.00000000}.aaa-bbb-ccc-ddd", and we use GUIDs that are missing the "{0.0.1.00000000}" prefix.
            // the MMDevice.ID is hacked here to remove the prefix so that it can be compared against GUIDs in the registry.        
            string MMID_Prefix = "{0.0.1.00000000}.";
            bool hasPrefix = mmDevice.ID.StartsWith(MMID_Prefix);
            if (hasPrefix == true)
            {
                string tempReadValue;
                // Example: "{0.0.1.00000000}.aaa-bbb-ccc-ddd" becomes "aaa-bbb-ccc-ddd".
                string GUID = mmDevice.ID.Replace(MMID_Prefix, null);
                string renderPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio\\Capture\\" + GUID + "\\FxProperties";
                int chainId = 0;
                status = CRegistryIO.ReadDWORD(Registry.LocalMachine, renderPath, BindingDefines.csPropertyKey_ChainFX_LFX_ChainID, out chainId);
                if (status == true)
                {
                    int count = 0;
                    string brinovelChainPath = @"Software\Brinovel\APO\ChainAPO\LFX\" + chainId;
                    // Chain entries are read only by the names "0" to count-1.
                    status = CRegistryIO.ValueCount(Registry.LocalMachine, brinovelChainPath, out count);
                    for (int index = 0; index < count; index++)
                    {
                        status = CRegistryIO.ReadString(Registry.LocalMachine, brinovelChainPath, index.ToString(), out tempReadValue);
                        if ((status == true) && (tempReadValue == BindingDefines.csFennoTo_SYSFX_PREMIX_CLSID))
                        {
                            Exists = true;
                            return true;
                        }
                    }
                }

                status = CRegistryIO.ReadString(Registry.LocalMachine, renderPath, BindingDefines.csPropertyKey_SYSFX_PREMIX_CLSID, out tempReadValue);
                if ((status == true) && (tempReadValue == BindingDefines.csFennoTo_SYSFX_PREMIX_CLSID))
                {
                    Exists = true;
                    return true;
                }
            }
            return false;
        }
    #endregion
    }
}
