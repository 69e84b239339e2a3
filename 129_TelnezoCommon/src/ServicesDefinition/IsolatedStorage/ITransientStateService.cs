/*
 * Contract for typed key-value transient state. Entries can be cleared all at once or only where
 * the key starts with a given prefix.
 */
using System.Collections.Generic;

namespace Telnezo.Common.ServicesDefinition.IsolatedStorage
{
    public interface ITransientStateService
    {
        void ClearPhoneState();

        void ClearPhoneState(string keyStartsWith);

        bool ContainsKey(string key);

        ICollection<string> Keys { get; }

        T Load<T>(string key);

        void Remove(string key);

        void Save<T>(string key, T value);
    }
}
