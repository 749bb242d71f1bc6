/*
 * Turns changes to one registry key into Changed events. The constructor splits the path into a
 * hive and a subkey, Start runs Poll on a background thread, and Poll compares a text snapshot of
 * the key's values against the last one every 100 ms. Stop and Dispose only clear the volatile
 * _running flag, which the loop reads after each sleep, so the thread ends within about one
 * interval.
 */
using System;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace RalreTra
{
    public delegate void RegistryChangeHandler(object sender, RegistryChangeEventArgs e);

    public class RegistryChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Watches a registry key, given by its full path with the hive's name first, and raises
    /// Changed on its own thread when one of its values changes (LAST_SET). It polls the key,
    /// which works where the host has no change notification.
    /// </summary>
    public class RegistryChangeMonitor : IDisposable
    {
        public enum REG_NOTIFY_CHANGE : uint
        {
            LAST_SET = 0x4
        }

        private const int PollIntervalMs = 100;
        private readonly RegistryKey _hive;
        private readonly string _subKey;
        private Thread _thread;
        private volatile bool _running;

        public event RegistryChangeHandler Changed;

        public RegistryChangeMonitor(string registryPath, REG_NOTIFY_CHANGE filter)
        {
            // Splits at the first backslash: HKEY_CURRENT_USER\Software\X gives the hive
            // HKEY_CURRENT_USER and the subkey Software\X; a path with no backslash names the hive
            // itself, with an empty subkey.
            int separator = registryPath.IndexOf('\\');
            string hiveName = separator < 0 ? registryPath : registryPath.Substring(0, separator);
            _subKey = separator < 0 ? "" : registryPath.Substring(separator + 1);
            switch (hiveName.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    _hive = Registry.LocalMachine;
                    break;
                case "HKEY_CURRENT_USER":
                    _hive = Registry.CurrentUser;
                    break;
                // Any other hive name throws here, before a thread can start.
                default:
                    throw new ArgumentException("Not a registry path: " + registryPath);
            }
        }

        public void Start()
        {
            // A second Start while running returns without making another thread.
            if (_running)
            {
                return;
            }
            _running = true;
            _thread = new Thread(Poll);
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll()
        {
            // The first snapshot is the baseline, so the state the key has at Start raises
            // nothing.
            string last = Snapshot();
            while (_running)
            {
                Thread.Sleep(PollIntervalMs);
                string now = Snapshot();
                // _running is read again after the sleep so no event follows a Stop made during
                // it. A missing key snapshots as null and an empty one as an empty string, so
                // creating or deleting the key also counts as a change.
                if (_running && now != last)
                {
                    last = now;
                    // Copied to a local so an unsubscribe on another thread between the null check
                    // and the call cannot leave a null to call.
                    RegistryChangeHandler handler = Changed;
                    if (handler != null)
                    {
                        handler(this, new RegistryChangeEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// The key's values, as text to compare.
        /// </summary>
        private string Snapshot()
        {
            using (RegistryKey key = _hive.OpenSubKey(_subKey))
            {
                if (key == null)
                {
                    return null;
                }
                StringBuilder snapshot = new StringBuilder();
                foreach (string name in key.GetValueNames())
                {
                    object value = key.GetValue(name);
                    byte[] bytes = value as byte[];
                    // Binary values are written as hex such as 01-0A, so byte arrays compare by
                    // content rather than by their type name.
                    snapshot.Append(name).Append('=').Append(bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(value)).Append('\n');
                }
                return snapshot.ToString();
            }
        }
    }
}
