using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading;
using Drive.Common.Utils;
using Drive.Entities;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The destinations the user drove to, newest first, at most 20, kept in Recents.json in
    /// isolated storage; a destination driven to again moves to the top.
    /// </summary>
    public class RecentDestinationsDB : IRecentDestinationsDB
    {
        private const string FileName = "Recents.json";
        private const int MaxCount = 20;
        private static readonly Mutex mutex = new Mutex(false, MutexNames.RECENTS);

        public void Add(Destination destination)
        {
            var recents = Read();
            recents.RemoveAll(d => d.Equals(destination));
            recents.Insert(0, destination);
            Write(recents.Take(MaxCount).ToList());
        }

        public IEnumerable<Destination> GetRecents()
        {
            return Read();
        }

        public bool IsEmpty()
        {
            return Read().Count == 0;
        }

        public void Remove(Destination destination)
        {
            var recents = Read();
            recents.RemoveAll(d => d.Equals(destination));
            Write(recents);
        }

        public void RemoveAll()
        {
            Write(new List<Destination>());
        }

        private static List<Destination> Read()
        {
            mutex.WaitOne();
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(FileName))
                        return new List<Destination>();
                    using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                        return (List<Destination>)new DataContractJsonSerializer(typeof(List<Destination>)).ReadObject(stream);
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        private static void Write(List<Destination> recents)
        {
            mutex.WaitOne();
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                    new DataContractJsonSerializer(typeof(List<Destination>)).WriteObject(stream, recents);
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
