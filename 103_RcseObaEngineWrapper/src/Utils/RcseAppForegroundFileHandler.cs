using System.IO;
using System.IO.IsolatedStorage;

namespace RcseObaEngineWrapper.Utils
{
    /// <summary>
    /// The file by which the messaging app marks that it has been in the foreground, in the shared isolated store.
    /// </summary>
    internal static class RcseAppForegroundFileHandler
    {
        internal const string ForegroundFileName = "RcseAppForeground.dat";

        internal static bool ForegroundFileExists()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                return store.FileExists(ForegroundFileName);
        }

        internal static void RemoveForegroundFile()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists(ForegroundFileName)) store.DeleteFile(ForegroundFileName);
        }
    }
}
