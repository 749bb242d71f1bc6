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
    /// Changed on its own thread when what the filter names changes. It polls the key, which
    /// works where the host has no change notification.
    /// </summary>
    public class RegistryChangeMonitor : IDisposable
    {
        [Flags]
        public enum REG_NOTIFY_CHANGE : uint
        {
            NAME = 0x1,
            ATTRIBUTES = 0x2,
            LAST_SET = 0x4,
            SECURITY = 0x8
        }

        private const int PollIntervalMs = 100;
        private readonly RegistryKey _hive;
        private readonly string _subKey;
        private readonly REG_NOTIFY_CHANGE _filter;
        private Thread _thread;
        private volatile bool _running;

        public event RegistryChangeHandler Changed;

        public RegistryChangeMonitor(string registryPath, REG_NOTIFY_CHANGE filter)
        {
            int separator = registryPath.IndexOf('\\');
            string hiveName = separator < 0 ? registryPath : registryPath.Substring(0, separator);
            _subKey = separator < 0 ? "" : registryPath.Substring(separator + 1);
            _filter = filter;
            switch (hiveName.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    _hive = Registry.LocalMachine;
                    break;
                case "HKEY_CURRENT_USER":
                    _hive = Registry.CurrentUser;
                    break;
                default:
                    throw new ArgumentException("Not a registry path: " + registryPath);
            }
        }

        public void Start()
        {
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
            string last = Snapshot();
            while (_running)
            {
                Thread.Sleep(PollIntervalMs);
                string now = Snapshot();
                if (_running && now != last)
                {
                    last = now;
                    RegistryChangeHandler handler = Changed;
                    if (handler != null)
                    {
                        handler(this, new RegistryChangeEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// What the filter watches: subkey names for NAME, values for LAST_SET.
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
                if ((_filter & REG_NOTIFY_CHANGE.NAME) != 0)
                {
                    snapshot.Append(string.Join("|", key.GetSubKeyNames())).Append('\n');
                }
                if ((_filter & REG_NOTIFY_CHANGE.LAST_SET) != 0)
                {
                    foreach (string name in key.GetValueNames())
                    {
                        object value = key.GetValue(name);
                        byte[] bytes = value as byte[];
                        snapshot.Append(name).Append('=').Append(bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(value)).Append('\n');
                    }
                }
                return snapshot.ToString();
            }
        }
    }
}
