/*
 * Keeps values in the phone application's transient State dictionary, storing each one as XML text
 * written by DataContractSerializer and reading it back into the caller's type in Load. Load
 * builds its serializer for the T it is given, so a value should be loaded with the same type it
 * was saved with. ContainsKey, Keys, Remove and both ClearPhoneState overloads work directly on
 * the raw State entries.
 */
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System;

namespace Telnezo.Services.Storage
{
    public class TransientPhoneStateService : ITransientStateService
    {
        public bool ContainsKey(string key)
        {
            return Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ContainsKey(key);
        }

        public ICollection<string> Keys
        {
            get
            {
                return Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Keys;
            }
        }

        public void Save<T>(string key, T value)
        {
            // Any existing entry is removed first, so the Add below never meets a key that is
            // already present, and a second Save under one key replaces the first value.
            if (Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ContainsKey(key))
            {
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Remove(key);
            }

            // The entry stored is the XML string rather than the object, so reading State directly
            // yields text, and values come back as objects only through Load.
            var test = Serialize(value);
            Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Add(key, test);
        }

        /// <summary>
        /// Serialize an Object to XML.
        /// </summary>
        /// <param name="data">The Data to Serialize</param>
        /// <returns>The Serialized Data</returns>
        private string Serialize<T>(T data)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                var s = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
                s.WriteObject(ms, data);
                // WriteObject leaves the position at the end of the XML. Rewinding to the start
                // lets ReadToEnd return the whole text instead of an empty string.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                var sr = new StreamReader(ms);
                string text = sr.ReadToEnd();
                return text;
            }
        }

        /// <summary>
        /// Deserialize XML Data to an Object
        /// </summary>
        /// <typeparam name="T">The Object Type</typeparam>
        /// <param name="xml">XML Data</param>
        /// <returns>The Deserialized Object</returns>
        private T Deserialize<T>(string xml)
        {
            // The text is encoded back as UTF-8, the serializer's own encoding, which its reader takes
            // without an XML declaration.
            using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
            {
                var s = new System.Runtime.Serialization.DataContractSerializer(typeof(T));

                return (T)s.ReadObject(ms);
            }
        }

        public T Load<T>(string key)
        {
            object value;
            // A missing key yields default(T), such as null for a class or 0 for an int. The
            // Remove on that path has nothing to remove.
            if (!Microsoft.Phone.Shell.PhoneApplicationService.Current.State.TryGetValue(key, out value))
            {
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Remove(key);
                return default(T);
            }
            // The cast to string holds for entries written by Save; an entry placed in State by
            // other code as a non-string object makes this cast throw.
            return this.Deserialize<T>((string)value);
        }

        public void Remove(string key)
        {
            if (Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ContainsKey(key))
            {
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Remove(key);
            }
        }

        /// <summary>
        /// Clears all the data from the transient application state.
        /// </summary>
        public void ClearPhoneState()
        {
            if (Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Count > 0)
            {
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Clear();
            }
        }

        public void ClearPhoneState(string keyStartsWith)
        {
            // The filter is Contains, not a prefix test, so with "user" both "user_1" and
            // "olduser" are removed. Matching keys are copied into a list before any removal, so
            // State is not changed while it is being enumerated.
            var dictionary = Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ToDictionary(item => item.Key, item => item.Value);
            var keyList = dictionary.Where(kvp => kvp.Key.Contains(keyStartsWith)).Select(kvp => kvp.Key).ToList();

            foreach (var key in keyList)
            {
                Remove(key);
            }
        }
    }
}
