/*
 * Registry path constants shared across the program: common and APO settings keys, the Windows
 * MMDevices audio keys, a driver class key with a driver subkey, and value names for headphone
 * jack detection. The paths carry no hive prefix, so the code that opens them picks the root key.
 */
using System.Security.Principal;
using CoreAudioApi;

namespace TelneRia
{
    static public class RegKeys
    {
        public const string BrinovelCommonKey = @"Software\Brinovel\Common";

        public const string CVTAPO = @"Software\Brinovel\APO\CVTAPO";
        public const string EQAPO = @"Software\Brinovel\APO\EQAPO";
        public const string CASAAPO = @"Software\Brinovel\APO\OneMicCASA16k";
        public const string AECAPO = @"Software\Brinovel\APO\AECAPO";

        public const string ChainAPO_GFX = @"Software\Brinovel\APO\ChainAPO\GFX";
        public const string ChainAPO_LFX = @"Software\Brinovel\APO\ChainAPO\LFX";

        public const string mmDeviceBaseKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio";
        public const string mmDeviceCaptureKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture";
        public const string mmDeviceRenderKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Render";

        // For Driver Install
        public const string DriverControlClassKey = @"SYSTEM\ControlSet001\Control\Class\{4D36E96C-E325-11CE-BFC1-08002BE10318}";
        /// <summary>
        /// Begins with a backslash, unlike the other paths, so it is shaped for concatenation onto
        /// a parent key path.
        /// </summary>
        public const string DriverKey = @"\cs420x";

        // For headphone jack detection
        public const string CurtisHpLiJackInsertedKey = "n05HpLiJackInserted"; // Used on Curtis, and all platforms after Curtis
        public const string MayfieldHpLiJackInsertedKey = "n04HpLiJackInserted"; //Used on Mayfield
    }
}
