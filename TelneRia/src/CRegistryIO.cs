/*
 * Reads and writes registry values, mostly under HKEY_LOCAL_MACHINE, in two styles. The instance
 * methods work on a current key held in sRealAudioSubKey, which starts as Windows' MMDevices\Audio
 * key and is switched by the Set methods, so a caller sets the key first, then calls Read,
 * ReadDWORD, Write or the rest, and calls ResetAudioSubKey to go back; other instance methods take
 * the key path as an argument. Instance reads upper-case the value name and report failure as
 * null, 0 or uint.MaxValue, logging exceptions to the debug output. The static methods take a
 * RegKey or a hive and path, use the name as given, and report success as a bool.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace TelneRia
{
    public class CRegistryIO
    {
        private bool bRealShowError;
        /// <summary>
        /// The current key for the instance methods that take no path; the Set methods replace it
        /// and every such call opens it afresh.
        /// </summary>
        private string sRealAudioSubKey;
        private string sRealDriverControlClassBaseKey;
        /// <summary>
        /// Kept apart so SetManualConfigToAudioSubKey and SetCVTAPOKeyToAudioSubKey can copy them
        /// into the current key; changing them through their properties changes what those methods
        /// copy.
        /// </summary>
        private string sRealManualConfigurationKey;
        private string sRealCVTAPOKey;

        public CRegistryIO()
        {
            sRealAudioSubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio";
            sRealDriverControlClassBaseKey = "SYSTEM\\ControlSet001\\Control\\Class\\{4D36E96C-E325-11CE-BFC1-08002BE10318}";
            sRealManualConfigurationKey = "SOFTWARE\\Brinovel\\CAP";
            sRealCVTAPOKey = "SOFTWARE\\Brinovel\\APO\\CVTAPO";
        }

        public string AudioSubKey
        {
            get { return sRealAudioSubKey; }
            set { sRealAudioSubKey = value; }
        }

        public string DriverControlClassBaseKey
        {
            get { return sRealDriverControlClassBaseKey; }
            set { sRealDriverControlClassBaseKey = value; }
        }

        public string ManualConfigurationKey
        {
            get { return sRealManualConfigurationKey; }
            set { sRealManualConfigurationKey = value; }
        }

        public string CVTAPOKey
        {
            get { return sRealCVTAPOKey; }
            set { sRealCVTAPOKey = value; }
        }

        public bool ShowError
        {
            get { return bRealShowError; }
            set { bRealShowError = value; }
        }

        /// <summary>
        /// After any of the Set methods, this puts the current key back to the MMDevices\Audio path
        /// the constructor starts from.
        /// </summary>
        public void ResetAudioSubKey()
        {
            if (sRealAudioSubKey != "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio")
            {
                sRealAudioSubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\MMDevices\\Audio";
            }
        }

        /// <summary>
        /// Restores the driver class key to its starting path after a caller has changed it through
        /// the property.
        /// </summary>
        public void SetDriverControlClassBaseKey()
        {
            if (sRealDriverControlClassBaseKey != "SYSTEM\\ControlSet001\\Control\\Class\\{4D36E96C-E325-11CE-BFC1-08002BE10318}")
            {
                sRealDriverControlClassBaseKey = "SYSTEM\\ControlSet001\\Control\\Class\\{4D36E96C-E325-11CE-BFC1-08002BE10318}";
            }
        }

        /// <summary>
        /// Points the current key at the GFX chain key until another Set call or ResetAudioSubKey.
        /// </summary>
        public void SetBrinovel_ChainAPO_GFX_Reg_ToAudioSubKey()
        {
            sRealAudioSubKey = "SOFTWARE\\Brinovel\\APO\\ChainAPO\\GFX\\";
        }

        public void SetBrinovel_ChainAPO_LFX_Reg_ToAudioSubKey()
        {
            sRealAudioSubKey = "SOFTWARE\\Brinovel\\APO\\ChainAPO\\LFX\\";
        }

        public void SetManualConfigToAudioSubKey()
        {
            sRealAudioSubKey = sRealManualConfigurationKey;
        }

        public void SetCVTAPOKeyToAudioSubKey()
        {
            sRealAudioSubKey = sRealCVTAPOKey;
        }

        /// <summary>
        /// Looks in the current user's Run key, not HKEY_LOCAL_MACHINE; the value only has to
        /// exist, and its path is not compared.
        /// </summary>
        public bool IsRunKeyForAutoStartupSet(string sAppName)
        {
            bool isSet = false;
            RegistryKey baseKey = Registry.CurrentUser;
            RegistryKey key = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            try
            {
                isSet = key.GetValue(sAppName) != null;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Error reading run key for the application named: " + sAppName);
                isSet = false;
            }
            finally
            {
                baseKey.Close();
                key.Close();
            }
            return isSet;
        }

        private void ShowErrorMessage(Exception e, string msg)
        {
            Debug.WriteLine("CRegistryIO::ShowErrorMessage: ERROR - Exception^ Thrown: " + e);
            Debug.WriteLine("CRegistryIO::ShowErrorMessage: " + msg);
        }

        /// <summary>
        /// Reads a value of the current key as text: a string comes back as it is, and when the
        /// cast to string throws the value is tried as a REG_DWORD and its decimal form returned,
        /// so a DWORD of 16 gives "16". A missing value gives null, since casting null to string
        /// does not throw.
        /// </summary>
        public string Read(string KeyName)
        {
            string value = null;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sRealAudioSubKey);
            if (key == null)
            {
                return null;
            }
            try
            {
                // Registry value names are case-insensitive, so the upper-cased name finds the
                // value however it was written.
                value = (string)key.GetValue(KeyName.ToUpper());
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Reading registry " + KeyName.ToUpper());
                try
                {
                    // Reached only when the string cast threw; GetValue is called again and the
                    // boxed int unboxed.
                    int number = (int)key.GetValue(KeyName.ToUpper());
                    value = number.ToString();
                }
                catch (Exception ex)
                {
                    ShowErrorMessage(ex, "Reading registry " + KeyName.ToUpper());
                    value = null;
                }
            }
            baseKey.Close();
            key.Close();
            return value;
        }

        /// <summary>
        /// The same string-or-DWORD read as Read, on a key path given by the caller.
        /// </summary>
        public string ReadKeyValue(string sBaseKey, string sKeyName)
        {
            string value = null;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sBaseKey);
            if (key == null)
            {
                value = null;
            }
            else
            {
                try
                {
                    value = (string)key.GetValue(sKeyName.ToUpper());
                }
                catch (Exception e)
                {
                    ShowErrorMessage(e, "Reading registry " + sKeyName.ToUpper());
                    try
                    {
                        int number = (int)key.GetValue(sKeyName.ToUpper());
                        value = number.ToString();
                    }
                    catch (Exception ex)
                    {
                        ShowErrorMessage(ex, "Reading registry " + sKeyName.ToUpper());
                        value = null;
                    }
                }
            }
            baseKey.Close();
            if (key != null)
            {
                key.Close();
            }
            return value;
        }

        /// <summary>
        /// Returns a REG_DWORD of the current key; a missing key, a missing value or another type
        /// gives uint.MaxValue, and so does a stored 0xFFFFFFFF.
        /// </summary>
        public uint ReadDWORD(string KeyName)
        {
            uint value = uint.MaxValue;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sRealAudioSubKey);
            if (key == null)
            {
                value = uint.MaxValue;
            }
            else
            {
                try
                {
                    // A REG_DWORD comes back as a boxed int, so it is unboxed to int first, since
                    // unboxing straight to uint would throw; the int-to-uint cast then keeps the
                    // bit pattern, so -2 becomes 4294967294.
                    value = (uint)(int)key.GetValue(KeyName.ToUpper());
                }
                catch (Exception e)
                {
                    ShowErrorMessage(e, "Reading registry " + KeyName.ToUpper());
                    value = uint.MaxValue;
                }
            }
            baseKey.Close();
            if (key != null)
            {
                key.Close();
            }
            return value;
        }

        /// <summary>
        /// ReadDWORD's rules, on a key path given by the caller.
        /// </summary>
        public uint ReadDWORDValue(string sBaseKey, string sKeyName)
        {
            uint value = uint.MaxValue;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sBaseKey);
            if (key == null)
            {
                value = uint.MaxValue;
            }
            else
            {
                try
                {
                    value = (uint)(int)key.GetValue(sKeyName.ToUpper());
                }
                catch (Exception e)
                {
                    ShowErrorMessage(e, "Reading registry " + sKeyName.ToUpper());
                    value = uint.MaxValue;
                }
            }
            baseKey.Close();
            if (key != null)
            {
                key.Close();
            }
            return value;
        }

        /// <summary>
        /// Returns only the first byte of a REG_BINARY value, in decimal: bytes 0x0A 0x01 give
        /// "10". An empty array or a value of another type throws inside the try and gives null; a
        /// missing value leaves null too.
        /// </summary>
        public string ReadBinaryValue(string sBaseKey, string sKeyName)
        {
            string value = null;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sBaseKey);
            if (key == null)
            {
                value = null;
            }
            else
            {
                try
                {
                    byte[] data = (byte[])key.GetValue(sKeyName.ToUpper());
                    if (data != null)
                    {
                        value = Convert.ToString(data[0]);
                    }
                }
                catch (Exception e)
                {
                    ShowErrorMessage(e, "Reading registry " + sKeyName.ToUpper());
                    value = null;
                }
            }
            baseKey.Close();
            if (key != null)
            {
                key.Close();
            }
            return value;
        }

        /// <summary>
        /// A missing key counts as 0, so 0 does not tell a missing key from one with no subkeys.
        /// </summary>
        public int SubKeyCount()
        {
            int count = 0;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sRealAudioSubKey);
            try
            {
                if (key != null)
                {
                    count = key.SubKeyCount;
                }
                else
                {
                    count = 0;
                }
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retrieving subkeys of " + sRealAudioSubKey);
                count = 0;
            }
            finally
            {
                baseKey.Close();
                if (key != null)
                {
                    key.Close();
                }
            }
            return count;
        }

        /// <summary>
        /// SubKeyCount's rules, on a key path given by the caller.
        /// </summary>
        public int GetSubKeyCount(string sAnyBaseKey)
        {
            int count = 0;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sAnyBaseKey);
            try
            {
                if (key != null)
                {
                    count = key.SubKeyCount;
                }
                else
                {
                    count = 0;
                }
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retrieving subkeys of " + sAnyBaseKey);
                count = 0;
            }
            finally
            {
                baseKey.Close();
                if (key != null)
                {
                    key.Close();
                }
            }
            return count;
        }

        /// <summary>
        /// Counts the values of the current key, 0 when the key is missing.
        /// </summary>
        public int ValueCount()
        {
            int count = 0;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.OpenSubKey(sRealAudioSubKey);
            try
            {
                if (key != null)
                {
                    count = key.ValueCount;
                }
                else
                {
                    count = 0;
                }
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Retrieving keys of " + sRealAudioSubKey);
                count = 0;
            }
            finally
            {
                baseKey.Close();
                if (key != null)
                {
                    key.Close();
                }
            }
            return count;
        }

        /// <summary>
        /// Creates the current key when missing and lets SetValue pick the kind from the object's
        /// type: an int becomes a REG_DWORD and a string a REG_SZ.
        /// </summary>
        public bool Write(string KeyName, object Value)
        {
            bool written = false;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.CreateSubKey(sRealAudioSubKey);
            try
            {
                key.SetValue(KeyName, Value);
                written = true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName);
                written = false;
            }
            finally
            {
                baseKey.Close();
                key.Close();
            }
            return written;
        }

        /// <summary>
        /// Value must be a byte array for a REG_BINARY; any other type throws inside the try and
        /// returns false.
        /// </summary>
        public bool WriteBinary(string KeyName, object Value)
        {
            bool written = false;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.CreateSubKey(sRealAudioSubKey);
            try
            {
                key.SetValue(KeyName, Value, RegistryValueKind.Binary);
                written = true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName);
                written = false;
            }
            finally
            {
                baseKey.Close();
                key.Close();
            }
            return written;
        }

        /// <summary>
        /// SetValue converts Value to a 32-bit int for a REG_DWORD and throws, giving false, when
        /// it cannot: a uint above int.MaxValue fails here, while the static WriteKey stores its
        /// bit pattern.
        /// </summary>
        public bool WriteDWORD(string KeyName, object Value)
        {
            bool written = false;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.CreateSubKey(sRealAudioSubKey);
            try
            {
                key.SetValue(KeyName, Value, RegistryValueKind.DWord);
                written = true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName);
                written = false;
            }
            finally
            {
                baseKey.Close();
                key.Close();
            }
            return written;
        }

        /// <summary>
        /// WriteDWORD's rules, on a key path given by the caller and created when missing.
        /// </summary>
        public bool WriteDWORDValue(string KeyLoc, string KeyName, object Value)
        {
            bool written = false;
            RegistryKey baseKey = Registry.LocalMachine;
            RegistryKey key = baseKey.CreateSubKey(KeyLoc);
            try
            {
                key.SetValue(KeyName, Value, RegistryValueKind.DWord);
                written = true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing registry " + KeyName);
                written = false;
            }
            finally
            {
                baseKey.Close();
                key.Close();
            }
            return written;
        }

        /// <summary>
        /// Writes the app's path as a value of the current user's Run key, opened writable.
        /// </summary>
        public bool WriteRunKeyForAutoStartup(string sAppName, string sAppPath)
        {
            bool written = false;
            RegistryKey baseKey = Registry.CurrentUser;
            RegistryKey key = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            try
            {
                key.SetValue(sAppName, sAppPath);
                written = true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Writing run key to registry for the application named: " + sAppName);
                written = false;
            }
            finally
            {
                baseKey.Close();
                key.Close();
            }
            return written;
        }

        public bool DeleteRunKeyForAutoStartup(string sAppName)
        {
            bool deleted = false;
            RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            try
            {
                // With false, DeleteValue does not throw when the value is already gone, so a
                // second call still returns true.
                key.DeleteValue(sAppName, false);
                deleted = true;
            }
            catch (Exception e)
            {
                ShowErrorMessage(e, "Deleting run key for the application named: " + sAppName);
                deleted = false;
            }
            return deleted;
        }

        /// <summary>
        /// The hive's name that prefixes a full key path, as RegistryChangeMonitor takes it.
        /// </summary>
        public string BaseRegistryKey
        {
            get { return Registry.LocalMachine.Name; }
        }

        /// <summary>
        /// The statics below take the value name as it is. Reads return false when the key or the
        /// value is missing; a REG_DWORD comes back as a boxed int.
        /// </summary>
        public static bool ReadKey(RegKey regKey, out object valueData)
        {
            valueData = null;
            using (RegistryKey key = regKey.BaseKey.OpenSubKey(regKey.SubPath))
            {
                if (key != null)
                {
                    valueData = key.GetValue(regKey.ValueName);
                }
            }
            return valueData != null;
        }

        public static bool ReadKey(RegKey regKey, out byte[] valueDataArray)
        {
            object valueData;
            bool status = ReadKey(regKey, out valueData);
            // A value that exists but is not REG_BINARY gives null here and false, though the
            // object read succeeded.
            valueDataArray = valueData as byte[];
            return status && valueDataArray != null;
        }

        /// <summary>
        /// Creates missing keys and writes the RegKey's value kind. A DWORD takes bool, int or
        /// uint; a uint above int.MaxValue is stored as its 32-bit pattern.
        /// </summary>
        public static bool WriteKey(RegKey regKey, object valueData)
        {
            bool written = false;
            try
            {
                if (regKey.ValueType == RegistryValueKind.DWord)
                {
                    // Convert.ToInt64 accepts bool, int and uint alike; the unchecked cast then
                    // keeps the low 32 bits, so uint.MaxValue is stored as -1 and true as 1.
                    valueData = unchecked((int)Convert.ToInt64(valueData));
                }
                using (RegistryKey key = regKey.BaseKey.CreateSubKey(regKey.SubPath))
                {
                    key.SetValue(regKey.ValueName, valueData, regKey.ValueType);
                    written = true;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and reported only through the false return.
                Debug.WriteLine("CRegistryIO::WriteKey: " + regKey.SubPath + "\\" + regKey.ValueName + ": " + e.Message);
            }
            return written;
        }

        public static bool WriteKey(RegKey regKey, byte[] valueDataArray)
        {
            // Cast to object so the call goes to the general overload instead of back to this one.
            return WriteKey(regKey, (object)valueDataArray);
        }

        public static bool ValueCount(RegKey regKey, out int valueCount)
        {
            return ValueCount(regKey.BaseKey, regKey.SubPath, out valueCount);
        }

        /// <summary>
        /// False only when the key is missing; an existing key with no values gives true and 0.
        /// </summary>
        public static bool ValueCount(RegistryKey baseKey, string subPath, out int valueCount)
        {
            valueCount = 0;
            using (RegistryKey key = baseKey.OpenSubKey(subPath))
            {
                if (key == null)
                {
                    return false;
                }
                valueCount = key.ValueCount;
            }
            return true;
        }

        public static bool ReadDWORD(RegistryKey baseKey, string subPath, string valueName, out int value)
        {
            object valueData = ReadValue(baseKey, subPath, valueName);
            // A value of another type, such as a REG_SZ "5", gives false and 0.
            value = valueData is int ? (int)valueData : 0;
            return valueData is int;
        }

        public static bool ReadString(RegistryKey baseKey, string subPath, string valueName, out string value)
        {
            // Any non-string value, such as a REG_DWORD, gives null and false; a REG_EXPAND_SZ
            // comes back as a string and counts.
            value = ReadValue(baseKey, subPath, valueName) as string;
            return value != null;
        }

        private static object ReadValue(RegistryKey baseKey, string subPath, string valueName)
        {
            // The key is opened read-only and closed before the value is returned.
            using (RegistryKey key = baseKey.OpenSubKey(subPath))
            {
                return key == null ? null : key.GetValue(valueName);
            }
        }
    }
}
