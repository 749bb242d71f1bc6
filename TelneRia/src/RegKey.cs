/*
 * Describes one registry value by its base key, subkey path, value name and value kind, and hands
 * itself to CRegistryIO for reads, writes and value counts. The path can be extended piece by
 * piece, or retargeted to an audio endpoint's Properties or FxProperties key under
 * HKEY_LOCAL_MACHINE, worked out from an MMDevice's ID and data flow. SubKeyCount is the one query
 * that opens the key itself rather than going through CRegistryIO.
 */
using System;
using Microsoft.Win32;
using CoreAudioApi;

namespace TelneRia
{
    public class RegKey
    {
        public RegistryKey _baseKey;
        public string _subPath;
        public RegistryValueKind _valueType;
        public string _valueName;

        public RegistryKey BaseKey
        {
            get { return _baseKey; }
            set { _baseKey = value; }
        }

        public string SubPath
        {
            get { return _subPath; }
            set { _subPath = value; }
        }

        public RegistryValueKind ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        public string ValueName
        {
            get { return _valueName; }
            set { _valueName = value; }
        }

        public RegKey(RegistryKey baseKey, string subPath, RegistryValueKind valueType, String valueName)
        {
            _baseKey = baseKey;
            _valueType = valueType;
            _subPath = subPath;
            _valueName = valueName;
        }

        /// <summary>
        /// The copy shares the source's RegistryKey reference rather than opening a new key.
        /// </summary>
        public RegKey(RegKey originalKey)
        {
            Copy(originalKey);
        }

        public RegKey()
        {
        }

        public void Copy(RegKey theKey)
        {
            _baseKey = theKey._baseKey;
            _valueType = theKey._valueType;
            _subPath = theKey._subPath;
            _valueName = theKey._valueName;
        }

        /// <summary>
        /// Appends one level with a backslash separator, e.g. "Audio" plus "Render" gives
        /// "Audio\Render". Nothing changes when the current path is null or the argument is null or
        /// empty.
        /// </summary>
        public void AppendSubpath(string subPath)
        {
            if (_subPath != null && subPath != null && subPath != "")
            {
                _subPath += @"\" + subPath;
            }
        }

        /// <summary>
        /// Sets only the base key and path; ValueName and ValueType keep their values. A null
        /// device leaves the key unchanged.
        /// </summary>
        public void MoveKeyToFxProperties(MMDevice mmDevice)
        {
            if (mmDevice == null)
            {
                return;
            }
            _baseKey = Registry.LocalMachine;
            // The endpoint folder name is the part of the ID after its last '.', so "x.y" gives
            // "y"; with no '.', LastIndexOf returns -1 and the whole ID is used.
            int idx = mmDevice.ID.LastIndexOf('.');
            string uid = mmDevice.ID.Substring(idx + 1);
            _subPath = @"Software\Microsoft\Windows\CurrentVersion\MMDevices\Audio";
            // Any data flow other than capture is placed under Render.
            if (mmDevice.DataFlow == EDataFlow.eCapture)
            {
                _subPath += @"\Capture";
            }
            else
            {            
                _subPath += @"\Render";
            }
            _subPath += @"\" + uid;
            _subPath += @"\FxProperties";
        }

        /// <summary>
        /// Same path as MoveKeyToFxProperties, but ending in Properties instead of FxProperties.
        /// </summary>
        public void MoveKeyToProperties(MMDevice mmDevice)
        {
            if (mmDevice == null)
            {
                return;
            }
            _baseKey = Registry.LocalMachine;
            int idx = mmDevice.ID.LastIndexOf('.');
            string uid = mmDevice.ID.Substring(idx + 1);
            _subPath = @"Software\Microsoft\Windows\CurrentVersion\MMDevices\Audio";
            if (mmDevice.DataFlow == EDataFlow.eCapture)
            {
                _subPath += @"\Capture";
            }
            else
            {
                _subPath += @"\Render";
            }
            _subPath += @"\" + uid;
            _subPath += @"\Properties";
        }

        public bool ReadKey(out object valueData)
        {
            return CRegistryIO.ReadKey(this, out valueData);
        }

        public bool ReadKey(out byte[] valueDataArray)
        {
            return CRegistryIO.ReadKey(this, out valueDataArray);
        }

        public bool WriteKey(object theData)
        {
            return CRegistryIO.WriteKey(this, theData);
        }

        public bool WriteKey(byte[] theData)
        {
            return CRegistryIO.WriteKey(this, theData);
        }

        public bool SubKeyCount(out int subKeyCount)
        {
            bool sts = false;
            subKeyCount = 0;
            // Opened read-only and outside the try, so an exception thrown while opening is not
            // caught here.
            RegistryKey tempKey = BaseKey.OpenSubKey(SubPath);
            try
            {
                // A missing key returns false with the count left at 0.
                if (tempKey != null)
                {
                    subKeyCount = tempKey.SubKeyCount;
                    sts = true;
                }
            }
            catch (Exception)
            {}
            finally
            {
                if (tempKey != null)
                {
                    tempKey.Close();
                }
            }
            return sts;
        }

        public bool ValueCount(out int valueCount)
        {
            return CRegistryIO.ValueCount(this, out valueCount);
        }
    }
}
