// Stands in for the native GlancePinBoardRunTime.GlanceRuntimeComponent: reads and writes the phone's registry and
// observes its keys. The registry is the file that the NrsRuntime stand-in reads (PHONE_REGISTRY, else phone.reg),
// shared by every component of the process; writes go back into the file (see CNrsRuntime), and are printed by the host. An observer raises RegistryChanged when a
// value of its key changes, by a write here or by a change of the registry file while the program runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NrsRuntime;
using PhoneHostRuntime;

namespace GlancePinBoardRunTime
{
    public sealed class GlanceRuntimeComponent : IDisposable
    {
        private static readonly object sync = new object();
        private static CNrsRuntime registry = new CNrsRuntime();
        // Held from a change to its notice, so a write's own change of the file, read back, is not told again.
        private static readonly object notifying = new object();
        private static readonly List<GlanceRuntimeComponent> observers = new List<GlanceRuntimeComponent>();
        private static FileSystemWatcher watcher;

        private string observedKey;
        private string observedValues;

        public event RegistryChangedEventHandler RegistryChanged;

        public bool CreateKey(string key)
        {
            return !string.IsNullOrEmpty(key);
        }

        /// <summary>The DWORD value; -1 when there is none.</summary>
        public int GetRegistryValue(string key, string name)
        {
            lock (sync)
                return registry.FindRegDwordValue(Key(key), name) ? (int)registry.GetRegDwordValue(Key(key), name) : -1;
        }

        /// <summary>The string value; "" when there is none.</summary>
        public string GetRegistryString(string key, string name)
        {
            lock (sync)
                return registry.FindRegStringValue(Key(key), name) ? registry.GetRegStringValue(Key(key), name) : "";
        }

        public bool SetRegistryValue(string key, string name, int value)
        {
            HostRecords.Add("registry", Key(key) + "\\" + name + " = " + value);
            return Write(r => r.SetRegDwordValue(Key(key), name, unchecked((uint)value)));
        }

        public bool SetRegistryString(string key, string name, string value)
        {
            HostRecords.Add("registry", Key(key) + "\\" + name + " = \"" + value + "\"");
            return Write(r => r.SetRegStringValue(Key(key), name, value ?? ""));
        }

        public void StartRegistryObserver(string key)
        {
            lock (sync)
            {
                observedKey = Key(key);
                observedValues = Values(observedKey);
                if (!observers.Contains(this)) observers.Add(this);
                Watch();
            }
        }

        public void StopAndDestroyRegistryObserver()
        {
            lock (sync) observers.Remove(this);
        }

        public void Dispose()
        {
            StopAndDestroyRegistryObserver();
        }

        private static string Key(string key)
        {
            return (key ?? "").TrimEnd('\\');
        }

        private static bool Write(Action<CNrsRuntime> write)
        {
            lock (notifying)
            {
                lock (sync) write(registry);
                Notify();
            }
            return true;
        }

        private static string Values(string key)
        {
            return string.Join("\n", registry.GetValueNames(key).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).Select(n =>
                n + "=" + (registry.FindRegDwordValue(key, n) ? registry.GetRegDwordValue(key, n).ToString() : registry.GetRegStringValue(key, n))));
        }

        /// <summary>Raises RegistryChanged on each observer whose key's values differ from what it saw last.</summary>
        private static void Notify()
        {
            List<GlanceRuntimeComponent> changed = new List<GlanceRuntimeComponent>();
            lock (sync)
            {
                foreach (GlanceRuntimeComponent observer in observers)
                {
                    string now = Values(observer.observedKey);
                    if (now != observer.observedValues) changed.Add(observer);
                    observer.observedValues = now;
                }
            }
            foreach (GlanceRuntimeComponent observer in changed)
            {
                RegistryChangedEventHandler handler = observer.RegistryChanged;
                if (handler != null) handler(observer, null);
            }
        }

        private static void Watch()
        {
            string path = Environment.GetEnvironmentVariable("PHONE_REGISTRY");
            if (string.IsNullOrEmpty(path)) path = "phone.reg";
            if (watcher != null || !File.Exists(path)) return;
            watcher = new FileSystemWatcher(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path));
            FileSystemEventHandler reload = (sender, e) =>
            {
                lock (notifying)
                {
                    lock (sync)
                    {
                        try
                        {
                            registry = new CNrsRuntime();
                        }
                        catch (IOException)
                        {
                            return;
                        }
                    }
                    Notify();
                }
            };
            watcher.Changed += reload;
            watcher.Created += reload;
            watcher.Renamed += (sender, e) => reload(sender, e);
            watcher.EnableRaisingEvents = true;
        }
    }
}
