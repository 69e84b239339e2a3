/*
 * Saves the state of registered persistable objects into the phone's application state dictionary
 * on deactivation, and restores it when a non-preserved instance is activated again. On
 * deactivation, each object's saved value is serialized with a DataContractSerializer and stored
 * under a key that encodes the value's type and the object's id. On activation, each encoded entry
 * is deserialized back under its bare id, and then every registered object loads from it. Register
 * also loads immediately, and the disposable it returns unregisters the object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

using Microsoft.Phone.Shell;

using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Services.Contract.Persistence;

namespace velneNex.Umbrella.Presentation
{
    public class PersistentStoreProvider : IPersistentStoreProvider
    {
        /// <summary>
        /// Encoded keys have the form prefix + assembly-qualified type name + suffix + id.
        /// </summary>
        private const string DataContractKeyPrefix = "##dc";
        private const string DataContractKeyTypeSuffix = "##";
        private IEnumerable<Type> knownTypes;
        /// <summary>
        /// Only the keys are used, as the set of registered objects, and every value added is null.
        /// </summary>
        private SynchronizedDictionary<object, object> knownPersistableState = new SynchronizedDictionary<object, object>();

        public PersistentStoreProvider(IEnumerable<Type> knownTypes)
        {
            // PhoneApplicationService.Current must already exist when this constructor runs.
            PhoneApplicationService.Current.Activated += Current_Activated;
            PhoneApplicationService.Current.Deactivated += Current_Deactivated;

            // Copying to an array fixes the known types at construction, and the same array is
            // passed to every serializer.
            this.knownTypes = knownTypes.ToArray();
        }

        private void Current_Activated(object sender, ActivatedEventArgs e)
        {
            // A preserved instance still holds its objects in memory, so nothing is rebuilt in
            // that case.
            if (!e.IsApplicationInstancePreserved)
            {
                // ToList takes a snapshot, because Buildup adds and removes entries in the same
                // dictionary while the loop runs.
                foreach (var item in PhoneApplicationService.Current.State.ToList())
                {
                    // Need to instantiate the actual typed object first
                    Buildup(PhoneApplicationService.Current.State, item.Key);
                }

                knownPersistableState.Lock.Read(states =>
                                                {
                                                    foreach (var key in states.Keys)
                                                    {
                                                        var persistable = key as IPersistableState;
                                                        if (persistable != null)
                                                            LoadState(persistable);
                                                    }
                                                });
            }
        }

        private void Current_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Clearing first drops stale entries, including values deserialized by an earlier
            // restore. Afterwards the dictionary holds only byte arrays under encoded keys, which
            // is the form Buildup expects.
            PhoneApplicationService.Current.State.Clear();

            knownPersistableState.Lock.Read(states =>
            {
                foreach (var key in states.Keys)
                {
                    var persistable = key as IPersistableState;
                    if (persistable != null)
                    {
                        var serializable = persistable.SaveState();
                        // The runtime type of the saved value goes into both the serializer and
                        // the key, so a restore rebuilds that same type.
                        var type = serializable.GetType();
                        var array = SerializeValue(serializable, type);
                        var currentKey = GenerateSerializationKey(persistable.Id, type);
                        PhoneApplicationService.Current.State[currentKey] = array;
                    }
                }
            });
        }

        private byte[] SerializeValue<T>(T value, Type valueType)
        {
            var serializer = new DataContractSerializer(valueType, this.knownTypes);
            byte[] data;
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                data = stream.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Reads the byte array stored under an encoded key, deserializes it as the type named in
        /// the key, stores the object under the bare id, and then removes the encoded entry.
        /// </summary>
        private void Buildup(IDictionary<string, object> dictionary, string key)
        {
            Type type;
            string originalKeyName;

            ParseSerializationType(key, out type, out originalKeyName);
            var serializer = new DataContractSerializer(type, this.knownTypes);
            var array = (byte[])dictionary[key];
            using (var stream = new MemoryStream(array))
            {
                object value = serializer.ReadObject(stream);
                dictionary[originalKeyName] = value;
            }
            dictionary.Remove(key);
        }

        private string GenerateSerializationKey(string current, Type valueType)
        {
            // Creates a specific key based on both type and id.
            return DataContractKeyPrefix + valueType.AssemblyQualifiedName + DataContractKeyTypeSuffix + current;
        }

        private void ParseSerializationType(string key, out Type type, out string originalKeyName)
        {
            // The search begins after the prefix, and the first suffix found ends the type name.
            // Everything after that suffix is the id, even if the id itself contains the suffix.
            // Passing true to GetType makes it throw when the type cannot be loaded.
            var keyTypeSeparator = key.IndexOf(DataContractKeyTypeSuffix, DataContractKeyPrefix.Length);
            var strippedKey = key.Substring(DataContractKeyPrefix.Length, keyTypeSeparator - DataContractKeyPrefix.Length);
            originalKeyName = key.Substring(keyTypeSeparator + DataContractKeyTypeSuffix.Length);

            type = Type.GetType(strippedKey, true);
        }

        public IDisposable Register(IPersistableState persistableState)
        {
            // The object is added before it loads, so a later restore after tombstoning also
            // reaches it.
            knownPersistableState.Add(persistableState, null);
            LoadState(persistableState);
            return Actions.ToDisposable(() => { knownPersistableState.Remove(persistableState); });
        }

        private void LoadState(IPersistableState persistableState)
        {
            var store = this.GetStore(persistableState.Id);
            // The object receives whatever GetValueOrDefault returns for its id, including the
            // result when nothing was saved.
            persistableState.LoadState(store);
        }

        private object GetStore(string id)
        {
            var key = id;
            object store = PhoneApplicationService.Current.State.GetValueOrDefault(key);
            return store;
        }
    }
}
