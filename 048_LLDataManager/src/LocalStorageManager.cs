/*
 * Keeps one lazily created, process-wide LocalStorageManager whose storageInstance is a
 * WPStorageProvider, reached through Instance or the static GetLocalStorage shortcut.
 * ClearInstance tears both down, so the next access builds a fresh manager and a fresh provider.
 */
using System;


namespace LLDataManager
{
    public class LocalStorageManager
    {
        private static object syncRoot = new Object();
        private static volatile LocalStorageManager instance;

        public static LocalStorageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new LocalStorageManager();
                    }
                }

                return instance;
            }
        }

        public IStorageInterface storageInstance;

        private LocalStorageManager()
        {
            storageInstance = new WPStorageProvider();
        }

        public static IStorageInterface GetLocalStorage() {
            return Instance.storageInstance;
        }

        /// <summary>
        /// The static reference is dropped first, so code still holding this manager afterwards
        /// sees a null storageInstance.
        /// </summary>
        public void ClearInstance()
        {
            instance = null;
            storageInstance.ClearInstance();
            storageInstance = null;
        }
    }
}
