// Stands in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings (Silverlight): the application's
// key/value settings, kept in a file of the application's isolated store. The file holds the value types' names on
// its first line, then the dictionary written by DataContractSerializer. Save writes it; it is also saved when the
// process exits, as the phone saves them when the application closes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings : IDictionary<string, object>, IDictionary
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly object sync = new object();
        private static IsolatedStorageSettings applicationSettings;

        private readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        private readonly IsolatedStorageFile store;

        private IsolatedStorageSettings(IsolatedStorageFile store)
        {
            this.store = store;
            Load();
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (sync)
                {
                    if (applicationSettings == null)
                    {
                        applicationSettings = new IsolatedStorageSettings(IsolatedStorageFile.GetUserStoreForApplication());
                        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { applicationSettings.Save(); } catch (IOException) { } };
                    }
                    return applicationSettings;
                }
            }
        }

        /// <summary>Forgets the loaded settings so the next ApplicationSettings reads the file again (the host's restart of the app).</summary>
        public static void Reload()
        {
            lock (sync) applicationSettings = null;
        }

        private void Load()
        {
            if (!store.FileExists(FileName)) return;
            using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string typeLine = reader.ReadLine();
                List<Type> known = new List<Type>();
                if (!string.IsNullOrEmpty(typeLine))
                {
                    foreach (string name in typeLine.Split('\t'))
                    {
                        Type t = Type.GetType(name, false);
                        if (t != null) known.Add(t);
                    }
                }
                string xml = reader.ReadToEnd();
                if (xml.Length == 0) return;
                DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), known);
                using (XmlReader xr = XmlReader.Create(new StringReader(xml)))
                {
                    Dictionary<string, object> loaded = (Dictionary<string, object>)serializer.ReadObject(xr);
                    foreach (KeyValuePair<string, object> pair in loaded) settings[pair.Key] = pair.Value;
                }
            }
        }

        public void Save()
        {
            lock (settings)
            {
                List<Type> known = new List<Type>();
                foreach (object value in settings.Values)
                {
                    if (value != null && !known.Contains(value.GetType())) known.Add(value.GetType());
                }
                StringBuilder xml = new StringBuilder();
                DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), known);
                using (XmlWriter xw = XmlWriter.Create(xml, new XmlWriterSettings { Encoding = Encoding.UTF8 }))
                {
                    serializer.WriteObject(xw, settings);
                }
                List<string> names = known.ConvertAll(t => t.AssemblyQualifiedName);
                using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                {
                    writer.WriteLine(string.Join("\t", names));
                    writer.Write(xml.ToString());
                }
            }
        }

        public object this[string key]
        {
            get
            {
                lock (settings) return settings[key];
            }
            set
            {
                if (key == null) throw new ArgumentNullException("key");
                lock (settings) settings[key] = value;
            }
        }

        public void Add(string key, object value)
        {
            lock (settings) settings.Add(key, value);
        }

        public bool Contains(string key)
        {
            lock (settings) return settings.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            lock (settings) return settings.Remove(key);
        }

        public void Clear()
        {
            lock (settings) settings.Clear();
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object raw;
            lock (settings)
            {
                if (!settings.TryGetValue(key, out raw)) { value = default(T); return false; }
            }
            value = (T)raw;
            return true;
        }

        public int Count { get { lock (settings) return settings.Count; } }
        public ICollection Keys { get { lock (settings) return new List<string>(settings.Keys); } }
        public ICollection Values { get { lock (settings) return new List<object>(settings.Values); } }

        bool IDictionary<string, object>.ContainsKey(string key) { return Contains(key); }
        bool IDictionary<string, object>.TryGetValue(string key, out object value) { return TryGetValue(key, out value); }
        ICollection<string> IDictionary<string, object>.Keys { get { lock (settings) return new List<string>(settings.Keys); } }
        ICollection<object> IDictionary<string, object>.Values { get { lock (settings) return new List<object>(settings.Values); } }
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly { get { return false; } }
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) { Add(item.Key, item.Value); }
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) { lock (settings) return ((ICollection<KeyValuePair<string, object>>)settings).Contains(item); }
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) { lock (settings) ((ICollection<KeyValuePair<string, object>>)settings).CopyTo(array, arrayIndex); }
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) { lock (settings) return ((ICollection<KeyValuePair<string, object>>)settings).Remove(item); }
        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator() { lock (settings) return new List<KeyValuePair<string, object>>(settings).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { lock (settings) return new List<KeyValuePair<string, object>>(settings).GetEnumerator(); }

        object IDictionary.this[object key] { get { return this[(string)key]; } set { this[(string)key] = value; } }
        bool IDictionary.IsFixedSize { get { return false; } }
        bool IDictionary.IsReadOnly { get { return false; } }
        void IDictionary.Add(object key, object value) { Add((string)key, value); }
        bool IDictionary.Contains(object key) { return key is string && Contains((string)key); }
        void IDictionary.Remove(object key) { if (key is string) Remove((string)key); }
        IDictionaryEnumerator IDictionary.GetEnumerator() { lock (settings) return new Dictionary<string, object>(settings).GetEnumerator(); }
        void ICollection.CopyTo(Array array, int index) { lock (settings) ((ICollection)settings).CopyTo(array, index); }
        bool ICollection.IsSynchronized { get { return true; } }
        object ICollection.SyncRoot { get { return settings; } }
    }
}
