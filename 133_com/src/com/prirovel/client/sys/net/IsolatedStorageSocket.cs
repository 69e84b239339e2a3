/*
 * Serves one file or directory request against the application's isolated store. All work happens
 * synchronously on the calling thread, and results are reported through notifications before each
 * method returns. The caller sets type, mode and path, which derives syspath. It then calls open,
 * enumerate, create or delete, then read, write, seek or size on the opened stream, and finally
 * close. Most failures become onError calls; availfs, shutdown, create for a non-directory and
 * close for other types throw instead.
 */
using System;
using System.IO;
using com.prirovel.client.sys.net;
using System.IO.IsolatedStorage;

namespace com.prirovel.client.sys.net
{
    /// <summary>
    /// Make isolated storage to look like a file on the device - WP7 ONLY
    /// </summary>
    public class IsolatedStorageSocket : CSISocket
    {
        private const int ERROR_GENERAL = Net_Fields.GENERAL;
        private const int ERROR_FNF = Net_Fields.NOT_FOUND;
        /// <summary>
        /// Starts true and is cleared by close, so onClosed is sent at most once.
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// Strips a leading C:/ so that an outside-style path becomes relative to the store root;
        /// for example, C:/data/log.txt becomes data/log.txt. Any other path is kept as it is.
        /// </summary>
        private static string adjustPath(string path)
        {
            //Change "C:/test/test1/test2.txt" to "test/test1/test2.txt"
            if (path.StartsWith("C:/")) return path.Substring(3);
            return path;
        }

        //File path provided by opening code - this is the path used in Open/Opendir functions
        public string path
        {
            get
            {
                return userpath;
            }
            set
            {
                // Setting path is what keeps syspath derived from userpath; assigning the public
                // fields directly does not.
                userpath = value;
                syspath = adjustPath(userpath);
            }

        }
        /// <summary>
        /// A CSI mode, which open reads to choose the FileMode.
        /// </summary>
        public int mode;
        public string userpath;//Path passed in from outside - in the form 'C:/somepath/somefile.txt'
        public string syspath;//System path - in the form 'somepath/somefile.txt'
        public CSISocketType type;
        public NetNotification notifications;
        /// <summary>
        /// Null until open succeeds, and null again after close or delete. read, write, seek and
        /// size return silently while it is null.
        /// </summary>
        IsolatedStorageFileStream stream;

        public IsolatedStorageSocket(CSISocketType t)
        {
            type = t;
            isOpen = true;
        }

        public void delete()
        {
            // Closes any stream this socket holds before deleting.
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
            try
            {
                IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
                // Deletes the file, or failing that the directory, at syspath. onRemoved is sent
                // even when neither exists.
                if (iso.FileExists(syspath))
                {
                    iso.DeleteFile(syspath);
                }
                else if (iso.DirectoryExists(syspath))
                {
                    iso.DeleteDirectory(syspath);
                }
                notifications.onRemoved(this);
            }
            catch (Exception e)
            {
                notifications.onError(this, ERROR_GENERAL, String.Format("File delete error : {0} : {1}", syspath, e.Message));
            }
        }

        public long[] availfs()
        {
            try
            {
                IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
                long[] fs = new long[4];
                // Only slot 0 is filled, with free space in kilobytes by integer division: 5000000
                // bytes gives 4882. Slots 1 to 3 stay 0.
                fs[0] = iso.AvailableFreeSpace / 1024;//Isolated storage returns bytes - the rest of this function expects kilobytes
                fs[2] = 0;
                fs[3] = 0;
                fs[1] = 0;
                return fs;
            }
            catch (System.Security.SecurityException e)
            {
                // Errors are rethrown as IOException, with permission failures told apart from the
                // rest.
                throw new IOException("permission denied", e);
            }
            catch (Exception e)
            {
                throw new IOException("not implemented", e);
            }

        }

        public void create()
        {
            // Only directories can be created. An existing directory still counts as success and
            // gets onCreated.
            if (type == CSISocketType.DIR)
            {
                IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
                try
                {
                    if (!iso.DirectoryExists(syspath)) iso.CreateDirectory(syspath);
                    notifications.onCreated(this);
                }
                catch (Exception e)
                {
                    string msg = String.Format("failed to create directory : {0} : {1}", syspath, e.Message);
                    notifications.onError(this, ERROR_GENERAL, msg);
                }
            }
            else
            {
                throw new NotImplementedException("not implemented");
            }
        }

        public void open()
        {
            IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();

            //Setup mode and access
            FileMode m = FileMode.Create;
            FileAccess a = FileAccess.ReadWrite;
            // READ opens an existing file, WRITE replaces it, and APPEND opens or creates it. Any
            // other mode, RW included, keeps the default Create, so the file starts empty. Access
            // is ReadWrite in every case, and FileShare.None keeps others out while the file is
            // open.
            if (mode == CSI.READ)
            {
                m = FileMode.Open;
            }
            else if (mode == CSI.WRITE)
            {
                m = FileMode.Create;
            }
            else if (mode == CSI.APPEND)
            {
                m = FileMode.OpenOrCreate;
            }

            try
            {
                stream = new IsolatedStorageFileStream(syspath, m, a, FileShare.None, iso);
                // APPEND moves to the end before onOpened, so the first write adds to the file.
                if (mode == CSI.APPEND) stream.Seek(stream.Length, SeekOrigin.Begin);
                notifications.onOpened(this);
            }
            catch (FileNotFoundException fnfE)
            {
                notifications.onError(this, ERROR_FNF, String.Format("File not found : {0} : {1}", syspath, fnfE.Message));
            }
            catch (Exception e)
            {
                // Other failures are also reported with the not-found code, with the exception
                // message in the text.
                notifications.onError(this, ERROR_FNF, String.Format("File error : {0} : {1}", syspath, e.Message));
            }
        }

        public void enumerate()
        {
            // Only directory sockets list; other types return with no callback.
            if (type != CSISocketType.DIR) return;
            IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // Directories are reported before files, each by bare name, and no onEndOfData
                // follows the listing.
                string[] dirNames = iso.GetDirectoryNames(syspath + "\\*");
                for (int i = 0; i < dirNames.Length; i++) notifications.onDirectory(this, dirNames[i]);
                string[] fileNames = iso.GetFileNames(syspath + "\\*");
                for (int i = 0; i < fileNames.Length; i++) notifications.onFile(this, fileNames[i]);
            }
            catch (DirectoryNotFoundException fnfE)
            {
                notifications.onError(this, ERROR_FNF, String.Format("File / Directory not found : {0} : {1}", syspath, fnfE.Message));
            }
            catch (Exception e)
            {
                notifications.onError(this, ERROR_GENERAL, String.Format("File / Directory error : {0} : {1}", syspath, e.Message));
            }
        }

        public void write(ByteSegment bytes, int timeout)
        {
            // Writes synchronously on the caller's thread; timeout is not used.
            if (stream == null) return;//File not opened
            try
            {
                stream.Write(bytes.m_bytes, bytes.m_offset, bytes.m_length);
                notifications.onWritten(this);
            }
            catch (Exception e)
            {
                notifications.onError(this, ERROR_GENERAL, String.Format("File write error : {0} : {1}", syspath, e.Message));
            }
        }

        public void shutdown(int how)
        {
            throw new NotImplementedException();
        }

        public void read(int n)
        {
            if (stream == null) return;//File not opened
            // A count of 0 or Int32.MaxValue means the rest of the file: with Length 100 and
            // Position 30, n becomes 70.
            if (n == 0 || n == Int32.MaxValue) n = (int)(stream.Length - stream.Position); //Read all the remaining data if we get it as '0' or as the maximum integer value
            try
            {
                //Read the available data in synchronous read rather than chopping it down into little pieces - this is the AbstractFileOp behavior
                byte[] tmpbuf = new byte[n];
                int thisread = 0;
                int total = 0;

                //Read until we've got the requested length or until no more data is available
                do
                {
                    // Each pass asks for a whole buffer and fills it from index 0, so the next
                    // pass reuses a packet's array. If the file ends before n bytes, the pass that
                    // finds no data still sends onPacket with length 0.
                    thisread = stream.Read(tmpbuf, 0, tmpbuf.Length);
                    notifications.onPacket(this, tmpbuf, 0, thisread);
                    total += thisread;
                }
                while (total < n && thisread > 0);
                // onEndOfData follows whether or not n bytes were found.
                notifications.onEndOfData(this);
            }
            catch (Exception e)
            {
                // A negative n fails when the buffer is allocated and is reported here as onError.
                notifications.onError(this, ERROR_GENERAL, String.Format("File read error : {0} : {1}", syspath, e.Message));
            }
            return;

        }

        public void size()
        {
            if (stream == null) return;//File not opened
            notifications.onSize(this, stream.Length);
        }

        public void seek(long offset, int mode)
        {
            if (stream == null) return;//File not opened
            try
            {
                SeekOrigin o = SeekOrigin.Current;
                // SEEK_SET maps to Begin and SEEK_END to End; any other mode is taken as relative
                // to the current position.
                switch (mode)
                {
                    case CSI.SEEK_SET: o = SeekOrigin.Begin; break;
                    case CSI.SEEK_END: o = SeekOrigin.End; break;
                }
                stream.Seek(offset, o);
                // Reports the requested offset, not the resulting position: seeking -10 from the
                // end of a 100-byte file moves to 90 but reports -10.
                notifications.onSeeked(this, offset);
            }
            catch (Exception e)
            {
                notifications.onError(this, ERROR_GENERAL, String.Format("File seek error : {0} : {1}", syspath, e.Message));
            }
        }

        public void close()
        {
            // onClosed is sent only on the first close; a type other than DIR or FILE throws
            // before isOpen is cleared.
            if (type == CSISocketType.DIR)
            {
                if (isOpen) notifications.onClosed(this);
            }
            else if (type == CSISocketType.FILE)
            {
                if (isOpen)
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                    notifications.onClosed(this);
                }
            }
            else throw new NotImplementedException();
            isOpen = false;
        }
    }
}
