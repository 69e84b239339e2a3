/*
 * Supplies the AbstractFileOp hooks with System.IO. A file connection is a FileStream, a directory
 * connection is a FileInfo that only carries the path, and listings come from
 * Directory.GetFileSystemEntries. Every hook runs on the base class's worker thread except
 * closeFileConnection, which close calls on the caller's thread. Every hook lets exceptions
 * propagate, so the base reports them as onError; closeFileStreams is the only hook that catches
 * its own.
 */
using System;
using System.IO;
using com.prirovel.client.sys.net;

namespace com.prirovel.client.sys.net
{
    public class WinmoFileOp :AbstractFileOp
    {
        public WinmoFileOp(int opType, String filename, int mode, NetNotification callback) :
            base(opType, filename, mode, callback)
        {
        }

        // override abstract methods defined in superclass
        // these methods are run on a worker thread.
        sealed protected override Object openFileDirConnection(String filename)
        {
            // The FileInfo holds no open handle; it only passes the checked full path on to
            // enumerateFileDirEntries.
            FileInfo f = new FileInfo(filename);
            if (!Directory.Exists(f.FullName))
            {
                throw new IOException("not a directory");
            }
            return f;
        }
        sealed protected override Object openFileReadConnection(string filename)
        {
            return new FileStream(filename, FileMode.Open, FileAccess.Read);
        }
        sealed protected override Object openFileRWConnection(string filename)
        {
            // Used for WRITE, RW and APPEND alike; WRITE starts the file afresh, while RW and
            // APPEND keep its bytes.
            return new FileStream(filename, mode == CSI.WRITE ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite);
        }
        protected Stream openStreamingInputStream(Object cxn)
        {
            return null;
        }
        sealed protected override System.Collections.IEnumerator enumerateFileDirEntries(Object cxn)
        {
            FileInfo dir = (FileInfo)cxn;

            // getFiles returns null only for a non-directory, which openFileDirConnection has
            // already ruled out.
            FileInfo[] list = getFiles(dir);
            System.Collections.Generic.List<string> v = new System.Collections.Generic.List<string>(list.Length);
            for (int i = 0; i < list.Length; i++)
            {
                // Only bare names are listed; the base class tells directories from files through
                // toDirectoryName.
                v.Add(list[i].Name);
            }
            return v.GetEnumerator();
        }

        private static FileInfo[] getFiles(FileInfo path)
        {
            if ((path.Attributes & FileAttributes.Directory) > 0)
            {
                // Lists files and subdirectories together as full paths.
                string[] list = Directory.GetFileSystemEntries(path.FullName);

                FileInfo[] dir = new FileInfo[list.Length];
                for (int i = 0; i < dir.Length; i++)
                {
                    dir[i] = new FileInfo(list[i]);
                }

                return dir;
            }
            else
            {
                return null;
            }
        }

        sealed protected override string[] enumerateRoots()
        {

            // The only root reported is the root of the current directory's volume.
            String root = Directory.GetCurrentDirectory(); ;
            String parent = Directory.GetDirectoryRoot(root);
            return new string[] { parent };
        }

        sealed protected override String toDirectoryName(String dirname, String entry)
        {
            // Joins the parts with a forward slash. It returns the entry unchanged when the result
            // is an existing directory, and null otherwise so that the base reports a file.
            String absName = dirname + "/" + entry;
            FileInfo f = new FileInfo(absName);
            if (!Directory.Exists(f.FullName))
            {
                return null;
            }
            return entry;
        }

        /// <summary>
        /// Runs on the thread that calls close; the worker's finally also closes the same stream
        /// through closeFileStreams.
        /// </summary>
        protected override void closeFileConnection(object cxn)
        {
            FileStream stream = (FileStream)cxn;

            stream.Close();
        }

        /// <summary>
        /// Nothing to release, because the directory connection is only a FileInfo.
        /// </summary>
        sealed protected override void closeDirConnection(Object cxn)
        {

        }

        /// <summary>
        /// Removes a file or a directory. Directory.Delete without recursion fails on a non-empty
        /// directory, and a missing path throws, so the base sends onError instead of onRemoved.
        /// </summary>
        sealed protected override void delete(String filename)
        {
            FileInfo file = new FileInfo(filename);
            bool ok;

            if (File.Exists(file.FullName))
            {
                File.Delete(file.FullName);
                ok = true;
            }
            else if (Directory.Exists(file.FullName))
            {
                Directory.Delete(file.FullName);
                ok = true;
            }
            else
            {
                ok = false;
            }
            if (!ok)
            {
                throw new IOException("delete failed");
            }
        }

        sealed protected override long seek(Object cxn, long offset, int mode)
        {
            FileStream stream = (FileStream)cxn;

            // Turns any mode into an absolute position, clamps values below zero to 0, seeks from
            // the start and returns that position. With Length 100, SEEK_END and -10 gives 90,
            // while SEEK_CUR and -50 at position 20 gives -30, which is clamped to 0. Positions
            // past the end are passed through.
            switch (mode)
            {
                case CSI.SEEK_CUR:
                    offset += stream.Position;
                    break;

                case CSI.SEEK_END:
                    offset += stream.Length;
                    break;
            }
            if (offset < 0)
            {
                offset = 0;
            }
            // Origin 0 is SeekOrigin.Begin.
            stream.Seek(offset, 0);
            return offset;
        }


        sealed protected override int read(Object cxn, byte[] buf, int off, int len)
        {
            FileStream stream = (FileStream)cxn;
            
            int n = stream.Read(buf, off, len);
            // Stream.Read returns 0 at end of file; it becomes -1, the end-of-data signal that
            // readWriteFile looks for.
            if (n <= 0)
            {
                return -1;
            }
            return n;
        }

        sealed protected override void write(Object cxn, byte[] buf, int off, int len)
        {
            FileStream stream = (FileStream)cxn;

            stream.Write(buf, off, len);
        }

        sealed protected override long getFileSize(Object cxn)
        {
            return ((FileStream)cxn).Length;
        }

        sealed protected override void closeFileStreams(Object cxn)
        {
            // Errors while closing are printed to the console instead of reaching runWorker's
            // catch.
            try
            {
                ((FileStream)cxn).Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("file: " + e);
            }
        }
    }
}
