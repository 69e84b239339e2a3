/*
 * Implements IStorage without keeping anything: Write and Delete do nothing, Read always returns
 * an empty string and StoreExists always returns false. StorageFactory hands out
 * SharedStoreApollo, not this class.
 */
using System;
using System.Security.Cryptography;


namespace Nokia.Noa.Storage
{
    class SharedStoreMTango : IStorage
    {
        #region Constructor
        public SharedStoreMTango()
        {
        }
        #endregion

        #region IStorage methods

        void IStorage.Write(string filename, string text, bool encrypt)
        {
        }

        string IStorage.Read(string filename, bool decrypt, bool largeFile)
        {
            var result = "";

            return result;
        }

        void IStorage.Delete(string filename)
        {
        }

        bool IStorage.StoreExists(string filename)
        {
            bool retVal = false;

            return retVal;
        }

        private void GenerateEncryptionKey(out byte[] key)
        {
            key = new byte[16];
        }



        #endregion

        #region IDisposable

        void IDisposable.Dispose()
        {
        }

        #endregion

    }
}
