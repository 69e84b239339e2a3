/*
 * Describes one file to upload: its form field name, file name, content type and a read-only
 * stream opened from the application's isolated storage. The constructor opens the stream, and
 * Cleanup disposes it when the caller is done with the upload. The one-argument constructor passes
 * a null field name and "application/octet-stream".
 */
using System;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.IO;

namespace Valraria.InfraStructure.Utilities
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The Cleanup process seesms to do the job")]
    public class UploadFileInfo
    {
        private Stream data;
        public Stream Data
        {
            get { return data; }
            set { data = value; }
        }

        private String fieldName;
        public String FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        private String fileName;
        public String FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        private String contentType;
        public String ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        
        /// <summary>
        /// fileName serves both as the name reported with the upload and as the path opened inside
        /// the isolated store.
        /// </summary>
        public UploadFileInfo(String fileName, String fieldName, String contentType)
        {
            this.fieldName = fieldName;
            this.fileName = fileName;
            this.contentType = contentType;

            IsolatedStorageFile store = null;
            try
            {
                store = IsolatedStorageFile.GetUserStoreForApplication();
                data = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, store);
                store.Dispose();
            }
            catch (System.Exception ex)
            {
                // When opening fails, for example because the file does not exist, the exception
                // is only logged and Data stays null, so callers must check it.
                Logging.Instance.PrintToDebugLog(String.Format(CultureInfo.InvariantCulture, "UploadFileInfo::Constructor Exception: {0} fileName: {1}", ex.Message, fileName));
            }
            finally
            {
                if (store != null)
                {
                    store.Dispose();
                }
            }          
        }

        public void Cleanup()
        {
            // Does nothing when the constructor failed to open the stream; the field keeps its
            // reference after disposal.
            if (data != null)
            {
                this.data.Dispose();
                this.data.Close();
            }
        }

        public UploadFileInfo(String fileName)
            : this(fileName, null, "application/octet-stream")
        {
        }
    }
}
