using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using CoreAudioApi;
using Microsoft.Win32;
using TelneRia;

namespace RalreTra
{
    /// <summary>
    /// The user equalizer APO's settings for one render endpoint, kept in the registry under the
    /// EQAPO key: the stock presets under Presets, one value of band gains (dB) each, and under the
    /// endpoint's ID its Enable value, the name of its current preset, the gains the APO applies
    /// and its saved Custom preset.
    /// </summary>
    public class CLEQAPO
    {
        private const int NumBands = 10;
        private const string CustomPresetName = "Custom";
        private const string CurrentPresetValue = "CurrentPreset";
        private const string GainsValue = "Gains";

        private readonly RegKey _enableKey;
        private readonly string _deviceKey;
        private readonly string _presetsKey;
        private string _currentPresetName;

        public class EQPresetBand
        {
            public double Gain { get; set; }
        }

        public class EQPreset
        {
            public EQPresetBand[] Bands { get; private set; }

            internal EQPreset(double[] gains)
            {
                Bands = gains.Select(gain => new EQPresetBand { Gain = gain }).ToArray();
            }

            public override string ToString()
            {
                return string.Join(",", Bands.Select(band => band.Gain.ToString(CultureInfo.InvariantCulture)));
            }
        }

        public CLEQAPO(MMDevice mmDevice)
        {
            _enableKey = new RegKey(BindingRegKeys.cleqEnableKey);
            _enableKey.AppendSubpath(mmDevice.ID);
            _deviceKey = _enableKey.SubPath;
            _presetsKey = BindingRegKeys.cleqEnableKey.SubPath + @"\Presets";
            string name;
            _currentPresetName = CRegistryIO.ReadString(Registry.LocalMachine, _deviceKey, CurrentPresetValue, out name) ? name : CustomPresetName;
            CurrentPreset = new EQPreset(ReadGains(_deviceKey, GainsValue));
        }

        /// <summary>
        /// The gains being applied. Band edits change them in place; UpdatePreset applies them.
        /// </summary>
        public EQPreset CurrentPreset { get; private set; }

        public string CurrentPresetName
        {
            get { return _currentPresetName; }
            set
            {
                _currentPresetName = value;
                WriteString(_deviceKey, CurrentPresetValue, value);
            }
        }

        public bool Enabled
        {
            get
            {
                object value;
                return _enableKey.ReadKey(out value) && Convert.ToBoolean(value);
            }
            set { _enableKey.WriteKey(value); }
        }

        public ArrayList GetPresetNames()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_presetsKey))
            {
                return key == null ? new ArrayList() : new ArrayList(key.GetValueNames());
            }
        }

        /// <summary>
        /// Makes a stock preset, or the endpoint's saved "Custom" one, current and applies it.
        /// </summary>
        public void LoadPreset(string presetName)
        {
            CurrentPreset = new EQPreset(presetName == CustomPresetName ? ReadGains(_deviceKey, CustomPresetName) : ReadGains(_presetsKey, presetName));
            CurrentPresetName = presetName;
            UpdatePreset();
        }

        public void UpdatePreset()
        {
            WriteString(_deviceKey, GainsValue, CurrentPreset.ToString());
        }

        /// <summary>
        /// Saves the current gains as the endpoint's Custom preset, and makes it current when asked.
        /// </summary>
        public void StoreCustomPreset(bool makeCurrent)
        {
            WriteString(_deviceKey, CustomPresetName, CurrentPreset.ToString());
            if (makeCurrent)
            {
                CurrentPresetName = CustomPresetName;
            }
        }

        /// <summary>
        /// A missing value gives a flat preset.
        /// </summary>
        private static double[] ReadGains(string subPath, string valueName)
        {
            string text;
            double[] gains = new double[NumBands];
            if (CRegistryIO.ReadString(Registry.LocalMachine, subPath, valueName, out text))
            {
                string[] parts = text.Split(',');
                for (int i = 0; i < NumBands && i < parts.Length; i++)
                {
                    gains[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
                }
            }
            return gains;
        }

        private static void WriteString(string subPath, string valueName, string value)
        {
            CRegistryIO.WriteKey(new RegKey(Registry.LocalMachine, subPath, RegistryValueKind.String, valueName), value);
        }
    }
}
