using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;

namespace Platform
{
    public class PropertiesManager
    {
        /// <summary>
        /// The instance.
        /// </summary>
        public static PropertiesManager Instance;

        // Constructor with the resources and the settings to load the Properties from
        public PropertiesManager(ResourceDictionary rd, IsolatedStorageSettings prop)
        {
            // The first instance made becomes the shared Instance; later ones are not used by the
            // static helpers.
            m_Properties = prop;
            m_ResourceDictionary = rd;

            if (Instance == null)
                Instance = this;
        }

        /// <summary>
        /// Gets or sets the property with the given key.
        /// </summary>
        public object this[string key]
        {
            set { m_Properties[key] = value; }
            get
            {
                // Return the application setting if it exists.
                if (m_Properties.Contains(key))
                    return m_Properties[key];

                bool bcontains = false;
                object result = null;

                // Resource lookups go through the UI thread; wait until the lookup has run there,
                // but at most a second, so a busy UI thread cannot hold the caller.
                ManualResetEvent done = new ManualResetEvent(false);
                UIThread.Invoke(() =>
                {
                    try
                    {
                        bcontains = m_ResourceDictionary.Contains(key);
                        if (bcontains)
                            result = m_ResourceDictionary[key];
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.WaitOne(1000);

                // Else return empty string.
                return result != null ? result : string.Empty;
            }
        }

        // GETS THE VALUE CORRESPONDING TO THE GIVEN KEY
        public static object GetProperty(string key)
        {
            return Instance != null ? Instance[key] : null;
        }

        // SETS THE VALUE CORRESPONDING TO THE GIVEN KEY
        public static bool SetProperty(string key, object value)
        {
            if (Instance == null) 
                return false;

            Instance[key] = value;
            return true;
        }

        // CHECKS TO SEE IF THE GIVEN KEY CURRENTLY EXISTS
        public static bool ContainsProperty(string key)
        {
            return Instance != null && key != null && Instance.Contains(key);
        }

        // REMOVES THE GIVEN KEY FROM THE PROPERTIES
        public static bool RemoveProperty(string key)
        {
            return Instance != null && key != null && Instance.Remove(key);
        }

        // Clears properties from persisted data.
        public void Clear()
        {
            // Clear and Save act on the settings alone; resource defaults stay.
            m_Properties.Clear();
        }

        // Saves properties to persisted data.
        public void Save()
        {
            m_Properties.Save();
        }

        // Does our dictionary contain the key.
        public bool Contains(string key)
        {
            return m_Properties.Contains(key) || m_ResourceDictionary.Contains(key);
        }

        // Removes the property with the specified key
        public bool Remove(string key)
        {
            // Only settings can be removed; a key also present in resources stays readable
            // afterwards.
            return m_Properties.Contains(key) && m_Properties.Remove(key);
        }

        IsolatedStorageSettings m_Properties;
        ResourceDictionary m_ResourceDictionary;
    }
}
