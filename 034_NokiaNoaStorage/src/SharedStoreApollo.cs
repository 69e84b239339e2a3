/*
 * Stores text in a shared folder reached through the COEMSharedFolder component and implements
 * IStorage for the store that StorageFactory.SharedStore hands out. Each operation takes a
 * system-wide named mutex, calls the shared folder, and releases the mutex in a finally block, so
 * threads or processes using the same mutex name take turns. Encryption keys come from
 * GenerateEncryptionKey, which asks the shared folder to derive a key from the device serial
 * number and caches it in a static field for all later calls. If the shared folder can't be
 * created, every operation does nothing and reads report empty or false.
 */
using System;
using System.Linq;
using System.Text;
using OEMSharedFolderAccessLib;


namespace Nokia.Noa.Storage
{
    class SharedStoreApollo : IStorage
    {
        private const string _appName = "NoA";
        private const string _mutexName = "noa_shared_store";

        private COEMSharedFolder m_sharedfolder = null;
        private static byte[] uniqueId = null;
        /// <summary>
        /// Static, so all instances share the last mutex handle opened or created; each operation
        /// reassigns it before use.
        /// </summary>
        static System.Threading.Mutex _m;

        void PrintLog(String message)
        {

        }

        /// <summary>
        /// A failed COEMSharedFolder creation is swallowed and leaves m_sharedfolder null, which
        /// every IStorage member checks first.
        /// </summary>
        internal SharedStoreApollo()
        {
            // Create the instance of shared folder
            try
            {
                m_sharedfolder = new COEMSharedFolder(_appName);

            }
            catch (Exception)
            {
                PrintLog("Ignore this error as a failure to create the shared folder instance doesn't \n                            prevent the user from performing a successful signin.");
            }
        }
        #region IStorage

        // Locking Mechanisms
        void IStorage.Write(string filename, string text, bool encrypt)
        {
            if (m_sharedfolder != null)
            {
                // An existing mutex is waited on; otherwise a new one is requested with
                // initiallyOwned set, and the finally block releases it after the shared-folder
                // call either way.
                if (System.Threading.Mutex.TryOpenExisting(_mutexName, out _m))
                {
                    _m.WaitOne();
                }
                else
                {
                    _m = new System.Threading.Mutex(true, _mutexName);
                }

                var myData = string.Empty;
                var writtenBytes = 0;
                var returnCode = 0;
                try
                {
                    if (encrypt)
                    {
                        byte[] encryptionKey = null;

                        // Key generation runs inside the lock. When no key is available,
                        // NoaCryptor.Encrypt returns the text unchanged and plain text is written.
                        GenerateEncryptionKey(out encryptionKey);

                        myData = NoaCryptor.Encrypt(text, encryptionKey);
                    }
                    else
                        myData = text;

                    // The length passed is myData.Length, a count of characters. A nonzero return
                    // code is only logged after the mutex is released, and the caller is not told
                    // of the failure.
                    returnCode = m_sharedfolder.WriteData(filename, myData, myData.Length, out writtenBytes);
                }
                finally
                {
                    _m.ReleaseMutex();
                }

                //Error handling for a scenario where the write API in the shared folder fails
                if (returnCode != 0)
                {
                    PrintLog("Ignore this error as a failure to write to the shared folder doesn't \n                            prevent the user from performing a successful signin.");
                }
            }
        }

        string IStorage.Read(String filename, bool decrypt, bool largeFile)
        {
            if (m_sharedfolder != null)
            {
                if (System.Threading.Mutex.TryOpenExisting(_mutexName, out _m))
                {
                    _m.WaitOne();
                }
                else
                {
                    _m = new System.Threading.Mutex(true, _mutexName);
                }


                var myData = string.Empty;
                var plainText = string.Empty;
                var dataLength = -1;
                var readLen = 0;
                var returnCode = 0;


                try
                {
                    // A decryption failure inside NoaCryptor yields an empty string, so a damaged
                    // file or one made with another key reads back as empty and does not throw.
                    plainText = m_sharedfolder.ReadData(filename, dataLength, out readLen, out returnCode);

                    if (decrypt)
                    {
                        byte[] encryptionKey = null;

                        GenerateEncryptionKey(out encryptionKey);

                        myData = NoaCryptor.Decrypt(plainText, encryptionKey);
                    }
                    else
                        myData = plainText;
                }
                finally
                {
                    _m.ReleaseMutex();
                }

                //Error handling for a scenario where the read API in the shared folder fails
                if (returnCode != 0)
                {
                    PrintLog("Ignore this error as a failure to read from the shared folder doesn't \n                            prevent the user from performing a successful signin.");
                }

                // myData is returned even when the read reported a nonzero code.
                return myData;
            }

            return string.Empty;

        }

        void IStorage.Delete(String filename)
        {
            if (m_sharedfolder != null)
            {
                if (System.Threading.Mutex.TryOpenExisting(_mutexName, out _m))
                {
                    _m.WaitOne();
                }
                else
                {
                    _m = new System.Threading.Mutex(true, _mutexName);
                }

                bool isDeleted = false;

                try
                {
                    // A false result is only logged, and the caller gets no sign that the file
                    // remains.
                    isDeleted = m_sharedfolder.DeleteFileFromSharedFolder(filename);
                }
                finally
                {
                    _m.ReleaseMutex();
                }

                //Error handling here
                if (!isDeleted)
                {
                    //Major error as SignOut fails
                    PrintLog("Major error as SignOut fails");
                }
            }
        }

        bool IStorage.StoreExists(String filename)
        {
            if (m_sharedfolder != null)
            {
                if (System.Threading.Mutex.TryOpenExisting(_mutexName, out _m))
                {
                    _m.WaitOne();
                }
                else
                {
                    _m = new System.Threading.Mutex(true, _mutexName);
                }

               var  isExists = false;

                try
                {
                    isExists = m_sharedfolder.FileExistsInSharedFolder(filename);
                }
                finally
                {
                    _m.ReleaseMutex();
                }

                return isExists;
            }

            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns the device's unique serial number, the only input used to derive the encryption
        /// key.
        /// </summary>
        private string GetIMEI()
        {
            var devMngr = new Nokia.Device.Utilities.Core.DeviceManager();
            var dd = devMngr.GetDeviceDetails();

            // The Imei number key for isolated app

            return dd.UniqueDeviceSerialNumber;
        }

        /// <summary>
        /// Derives the key once per process. The device serial number goes to
        /// m_sharedfolder.GetKey, and a nonempty result is UTF-8 encoded into uniqueId, which later
        /// calls reuse without touching the shared folder. An empty serial number returns a null
        /// key at once. An empty key string or any exception leaves uniqueId null, so this call
        /// returns null, NoaCryptor leaves the data as plain text, and the next call tries again.
        /// NoaCryptor needs at least 16 bytes from this key.
        /// </summary>
        private void GenerateEncryptionKey(out byte[] key)
        {
            if (m_sharedfolder != null && uniqueId == null)
            {
                // Generate encryption Key using a fixed data input

                try
                {
                    int writtenByte;
                    int returnCode;
                    string imeiKeyString = GetIMEI();

                    if (string.IsNullOrEmpty(imeiKeyString))
                    {
                        key = null;
                        return;
                    }

                    string myPublicKey = m_sharedfolder.GetKey(imeiKeyString, imeiKeyString.Length, out writtenByte, out returnCode);
                    if (!string.IsNullOrEmpty(myPublicKey))
                        uniqueId = System.Text.Encoding.UTF8.GetBytes(myPublicKey);
                }
                catch (Exception)
                {
                    PrintLog("EncryptionKey generation failed. \n                                    This means data will be written in plain text format to both sharedstore / isolatedstore");
                }


            }

            key = uniqueId;
        }

        #endregion

        #region IDisposable

        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
