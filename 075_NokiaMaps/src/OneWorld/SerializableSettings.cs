/*
 * Holds typed settings in a string-keyed dictionary and turns it into bytes and back with
 * DataContractSerializer. Each typed SetValue and GetValue overload passes through
 * SetValueInternal or GetValueInternal. Colors are kept as four-byte arrays and DateTimes as tick
 * counts, so these shapes serialize. Every read, write and serialization locks the same
 * dictionary, so they can be called from different threads. A serialization failure is logged, and
 * it gives an empty byte array or an empty store instead of an exception.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Nokia.Maps.OneWorld
{
    internal class SerializableSettings
    {
        public SerializableSettings()
        {
            InternalStorage = new Dictionary<string, object>();
        }

        /// <summary>
        /// The bytes usually come from an earlier Serialize call. A payload that fails to
        /// deserialize gives an empty store.
        /// </summary>
        public SerializableSettings(byte[] bytes)
        {
            InternalStorage = Deserialize(bytes);
        }

        /// <summary>
        /// Serves both as the data and as the lock object for every member.
        /// </summary>
        private Dictionary<string, object> InternalStorage { get; set; }

        public void SetValue(string key, bool value)
        {
            SetValueInternal(key, value);
        }

        /// <summary>
        /// Writes the whole store as DataContractSerializer XML. It returns an empty array if a
        /// stored value cannot be serialized.
        /// </summary>
        public byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                try
                {
                    var serializer = GetSerializer();
                    lock (InternalStorage)
                    {
                        serializer.WriteObject(stream, InternalStorage);
                    }
                    // WriteObject leaves the position at the end. Without this rewind, ReadFully
                    // would read nothing and return an empty array.
                    stream.Position = 0;
                    var bytes = ReadFully(stream);
                    return bytes;
                }
                catch (SerializationException e)
                {
                    Debug.WriteLine(e.Message);
                    return new byte[0];
                }
            }
        }

        /// <summary>
        /// Each overload returns the stored value as its own type. A key must always be read with
        /// the type it was written with, or the cast in GetValueInternal throws.
        /// </summary>
        public bool GetValue(string key, bool defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, int value)
        {
            SetValueInternal(key, value);
        }

        public int GetValue(string key, int defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public double GetValue(string key, double defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, double value)
        {
            SetValueInternal(key, value);
        }

        public string GetValue(string key, string defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, string value)
        {
            SetValueInternal(key, value);
        }

        public void SetValue(string key, Color value)
        {
            // Stored as a byte array in A, R, G, B order. For example, opaque red (255, 255, 0, 0)
            // becomes {255, 255, 0, 0}, and the matching GetValue reads index 0 as alpha.
            SetValueInternal(key, new[] {value.A, value.R, value.G, value.B});
        }

        public Color GetValue(string key, Color defaultValue)
        {
            // The default is turned into the same array form. A missing key therefore stores an
            // array, not a Color.
            var value = GetValueInternal(key, new[] {defaultValue.A, defaultValue.R, defaultValue.G, defaultValue.B});
            return Color.FromArgb(value[0], value[1], value[2], value[3]);
        }

        public void SetValue(string key, DateTime value)
        {
            // Only Ticks is kept, so Kind is lost. The DateTime rebuilt by the matching GetValue
            // has Kind Unspecified.
            SetValueInternal(key, value.Ticks);
        }

        public DateTime GetValue(string key, DateTime defaultValue)
        {
            // A missing key stores defaultValue.Ticks, so the default is also saved as a long.
            var ticks = GetValueInternal(key, defaultValue.Ticks);
            return new DateTime(ticks);
        }

        public void SetValue(string key, byte[] value)
        {
            SetValueInternal(key, value);
        }

        public byte[] GetValue(string key, byte[] defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        #region List
        public void SetValue(string key, List<int> value)
        {
            SetValueInternal(key, value);
        }

        public List<int> GetValue(string key, List<int> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, List<double> value)
        {
            SetValueInternal(key, value);
        }

        public List<double> GetValue(string key, List<double> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, List<string> value)
        {
            SetValueInternal(key, value);
        }

        public List<string> GetValue(string key, List<string> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, List<byte[]> value)
        {
            SetValueInternal(key, value);
        }

        public List<byte[]> GetValue(string key, List<byte[]> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }
        #endregion List

        #region Dictionary
        public void SetValue(string key, Dictionary<string, int> value)
        {
            SetValueInternal(key, value);
        }

        public Dictionary<string, int> GetValue(string key, Dictionary<string, int> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, Dictionary<string, double> value)
        {
            SetValueInternal(key, value);
        }

        public Dictionary<string, double> GetValue(string key, Dictionary<string, double> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, Dictionary<string, string> value)
        {
            SetValueInternal(key, value);
        }

        public Dictionary<string, string> GetValue(string key, Dictionary<string, string> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }

        public void SetValue(string key, Dictionary<string, byte[]> value)
        {
            SetValueInternal(key, value);
        }

        public Dictionary<string, byte[]> GetValue(string key, Dictionary<string, byte[]> defaultValue)
        {
            return GetValueInternal(key, defaultValue);
        }
        #endregion Dictionary

        /// <summary>
        /// Also returns true for a key that was only read with GetValue, because a read of a
        /// missing key stores the default.
        /// </summary>
        public bool Contains(string key)
        {
            lock (InternalStorage)
            {
                return InternalStorage.ContainsKey(key);
            }
        }

        /// <summary>
        /// A SerializationException is logged and gives an empty dictionary, so a bad payload
        /// resets all settings to their defaults.
        /// </summary>
        private static Dictionary<string, object> Deserialize(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                var serializer = GetSerializer();
                try
                {
                    var settings = serializer.ReadObject(stream) as Dictionary<string, object>;
                    return settings;
                }
                catch (SerializationException e)
                {
                    Debug.WriteLine(e.Message);
                    var ret = new Dictionary<string, object>();
                    return ret;
                }
            }
        }

        private static byte[] ReadFully(Stream input)
        {
            // Copies the stream in 16 KB chunks until Read returns 0.
            var buffer = new byte[16384];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The known types list the collection types that the overloads store. The serializer needs
        /// them to handle these values when they sit behind object in the dictionary. A new
        /// serializer is made on each call.
        /// </summary>
        private static DataContractSerializer GetSerializer()
        {
            var knownTypes = new List<Type>()
            {
                typeof(List<int>),
                typeof(List<double>),
                typeof(List<string>),
                typeof(List<byte[]>),
                typeof(Dictionary<string, int>),
                typeof(Dictionary<string, double>),
                typeof(Dictionary<string, string>),
                typeof(Dictionary<string, byte[]>)
            };
            var serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
            return serializer;
        }

        /// <summary>
        /// A missing key gets defaultValue written into the store before it is returned. This makes
        /// the default persist: later Contains calls and Serialize will include it. The cast
        /// unboxes exactly, so an int stored under a key and read as double throws
        /// InvalidCastException.
        /// </summary>
        private TObject GetValueInternal<TObject>(string key, TObject defaultValue)
        {
            lock (InternalStorage)
            {
                if (!InternalStorage.ContainsKey(key))
                {
                    InternalStorage[key] = defaultValue;
                }

                return (TObject) InternalStorage[key];
            }
        }

        /// <summary>
        /// Replaces any earlier value under the key, whatever its type.
        /// </summary>
        private void SetValueInternal(string key, object value)
        {
            lock (InternalStorage)
            {
                InternalStorage[key] = value;
            }
        }
    }
}
