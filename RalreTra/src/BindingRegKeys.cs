/*
 * Collects the registry locations for the audio-processing settings as shared, preconstructed
 * RegKey descriptors. Each one pairs the HKLM hive with a subkey path, an expected value kind and
 * a value name. The class holds no logic: code that reads or writes these settings picks a field
 * here, so every caller addresses the same location. All entries sit under HKEY_LOCAL_MACHINE, so
 * writing through them normally requires administrative rights.
 */
using TelneRia;
using Microsoft.Win32;

namespace RalreTra
{
    public static class BindingRegKeys
    {
        /// <summary>
        /// Both chain entries pass null where the others give a value name, and they use the String
        /// kind rather than DWord.
        /// </summary>
        public static readonly RegKey chainApoGfx = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\ChainAPO\GFX", RegistryValueKind.String, null);
        public static readonly RegKey chainApoLfx = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\ChainAPO\LFX", RegistryValueKind.String, null);
        /// <summary>
        /// cvtConfigKey, cvtApoSurroundProfileIndexKey and cvtApoConfigKey all name the same path,
        /// kind and value Config, so a write through any one of them is seen through the other two.
        /// </summary>
        public static readonly RegKey cvtConfigKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "Config");
        public static readonly RegKey cvtEnableKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "Enable");
        /// <summary>
        /// The three Visible entries are String values, whereas every index entry below is a DWord.
        /// </summary>
        public static readonly RegKey cvtVisibleSurroundProfileKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.String, "VisibleSurroundProfiles");
        public static readonly RegKey cvtVisibleRealSpeakerAnglesKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.String, "VisibleRealSpeakerAngles");
        public static readonly RegKey cvtVisibleVirtualSpeakerAnglesKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.String, "VisibleVirtualSpeakerAngles");
        /// <summary>
        /// Each angle and profile index comes as an Apo/Gui pair stored under separate value names,
        /// such as RealSpeakerAngleIndex and GUIRealSpeakerAngleIndex, so the two values can
        /// differ.
        /// </summary>
        public static readonly RegKey cvtApoRealSpeakerAnglesIndexKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "RealSpeakerAngleIndex");
        public static readonly RegKey cvtApoVirtualSpeakerAnglesIndexKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "VirtualSpeakerAngleIndex");
        public static readonly RegKey cvtGuiRealSpeakerAnglesIndexKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "GUIRealSpeakerAngleIndex");
        public static readonly RegKey cvtGuiVirtualSpeakerAnglesIndexKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "GUIVirtualSpeakerAngleIndex");
        public static readonly RegKey cvtApoSurroundProfileIndexKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "Config");
        public static readonly RegKey cvtGuiSurroundProfileIndexKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "GUIConfigIndex");
        public static readonly RegKey cvtApoConfigKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\CVTAPO", RegistryValueKind.DWord, "Config");
        /// <summary>
        /// These flags share the value name Enable with cvtEnableKey but live under different
        /// subkeys, so each is a separate setting.
        /// </summary>
        public static readonly RegKey cleqEnableKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\EQAPO", RegistryValueKind.DWord, "Enable");
        public static readonly RegKey aecEnableKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\AECAPO", RegistryValueKind.DWord, "Enable");
        public static readonly RegKey casaEnableKey = new RegKey(Registry.LocalMachine, @"Software\Brinovel\APO\OneMicCASA16k", RegistryValueKind.DWord, "Enable");

        //Retask keys
        public static readonly RegKey cmJackRetaskEnable = new RegKey(Registry.LocalMachine, @"Software\Brinovel\Common", RegistryValueKind.DWord, "JackRetaskEnable");
        /// <summary>
        /// The retask and demo entries sit under the Common subkey rather than an APO subkey, and
        /// all of them are DWord values.
        /// </summary>
        public static readonly RegKey cmJackRetaskPopupVisible = new RegKey(Registry.LocalMachine, @"Software\Brinovel\Common", RegistryValueKind.DWord, "JackRetaskPopupVisible");
        public static readonly RegKey rkSendVerbsForDemo = new RegKey(Registry.LocalMachine, @"Software\Brinovel\Common", RegistryValueKind.DWord, "SendVerbsForDemo");

    }
}
