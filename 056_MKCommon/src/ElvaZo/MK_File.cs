#pragma warning disable 1591

using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace ElvaZo
{
    /// <summary>
    /// Wraps one isolated-storage stream with an optional line reader or writer. One open file per
    /// instance.
    /// </summary>
    public class MK_File 
    {
        IsolatedStorageFileStream mFile;
        StreamWriter mStreamWriter;
        StreamReader mStreamReader;

        public int MK_File_Open(string aPath, FileMode aMode, FileAccess aAccess) {
            MKType.MK_ASSERT (null != aPath);

            IsolatedStorageFile matStoreLocal = null;

            try
            {
                if (null == (matStoreLocal = IsolatedStorageFile.GetUserStoreForApplication()))
                {
                    Log.MK_LOGERR("GetUserStoreForApplication failed");
                    return MKResult.MK_E_FILE_FAIL;
                }

                // Write access always starts from an empty file: any existing file is deleted and
                // recreated, whatever aMode asks for.
                if (FileAccess.Write == aAccess)
                {
                    if (matStoreLocal.FileExists(aPath))
                        matStoreLocal.DeleteFile(aPath); // Delete file if it already exists.

                    // Create file because it doesn't exist and we are going to write to it
                    if (null == (mFile = matStoreLocal.CreateFile(aPath)))
                    {
                        Log.MK_LOGERR("{0}: {1} failed", "MK_File_Open()", "CreateFile()");
                        return MKResult.MK_E_FILE_FAIL;
                    }

                    // CreateFile returns an open stream; closing it lets OpenFile below reopen the
                    // same path with the caller's mode, CreateNew becoming Create as the file now exists.
                    mFile.Close(); // Get rid of our previous fd, we're about to open again
                }

                mFile = matStoreLocal.OpenFile(aPath, (FileAccess.Write == aAccess && FileMode.CreateNew == aMode) ? FileMode.Create : aMode, aAccess);

                // ReadWrite access gets neither a reader nor a writer, so the line methods would
                // fail on a null field.
                if (FileAccess.Write == aAccess)
                {
                    // setup output stream
                    mStreamWriter = new StreamWriter(mFile);
                    // Every line reaches the stream at once; the writer itself is never closed or
                    // flushed by MK_File_Close.
                    mStreamWriter.AutoFlush = true;
                }
                else if (FileAccess.Read == aAccess)
                {
                    // setup input stream
                    mStreamReader = new StreamReader(mFile);
                }
            }
            catch (Exception)
            {
                // Any storage or open exception is reported only as a result code; nothing is
                // logged here.
                return MKResult.MK_E_FILE_FAIL;
            }

            return MKResult.MK_S_OK;
        }


        // Returns nothing, handles closing for read and write
        public void MK_File_Close ()
        {
            // Only the stream is closed. The reader and writer fields stay set, and calling this
            // again on a closed stream is harmless.
            if (null != mFile) {
                mFile.Close ();
            }
        }


        // Returns number of bytes actually written or < 0 for error
        public int MK_File_Write (byte[] aBuf, uint aBufSz) {
            int _MK_File_Write_rv = MKResult.MK_S_OK;

            MKType.MK_ASSERT (null != aBuf || 0 == aBufSz);

            try
            {
                // The whole request is written or an exception is thrown, so success reports
                // aBufSz in full.
                mFile.Write(aBuf, 0, (int)aBufSz);
                _MK_File_Write_rv = (int)aBufSz;
            }
            catch (Exception ex)
            {
                Log.MK_LOGERR("Exception caught in MK_File_Write. Msg: {0}", ex.Message);
                _MK_File_Write_rv = MKResult.MK_E_FILE_FAIL;
            }

            return _MK_File_Write_rv;
        }


        public int MK_File_WriteLine (string aMsg) {
            int _MK_File_WriteLine_rv = MKResult.MK_S_OK;

            MKType.MK_ASSERT (null != aMsg);

            try
            {
                mStreamWriter.WriteLine(aMsg);
            }
            catch (Exception ex)
            {
                Log.MK_LOGERR("Exception caught in MK_File_WriteLine. Msg: {0}", ex.Message);
                _MK_File_WriteLine_rv = MKResult.MK_E_FILE_FAIL;
            }

            return _MK_File_WriteLine_rv;
        }

        //This function read from a local storage file. 
        // Returns number of bytes actually read or < 0 for error/no more data
        public int MK_File_Read (byte[] aBuf, uint aBufSz) {
            int _MK_File_Read_rv = MKResult.MK_S_OK;

            MKType.MK_ASSERT (null != aBuf || 0 == aBufSz);

            try{
                // May return fewer bytes than asked; 0 means end of file.
                return mFile.Read(aBuf, 0, (int)aBufSz);
            }
            catch (Exception ex){
                Log.MK_LOGERR("Exception caught in MK_File_Read. Msg: {0}", ex.Message);
                _MK_File_Read_rv = MKResult.MK_E_FILE_FAIL;
            }

            return _MK_File_Read_rv;
        }


        public string MK_File_ReadLine () {
            string _MK_File_ReadLine_rv = null;

            try
            {
                // Returns null at end of file and also after a logged exception.
                _MK_File_ReadLine_rv = mStreamReader.ReadLine();
            }
            catch (Exception ex)
            {
                Log.MK_LOGERR("Exception caught in MK_File_ReadLine. Msg: {0}", ex.Message);
            }

            return _MK_File_ReadLine_rv;
        }


        // Moves the read/write head to a requested position in the file
        public long MK_File_Seek (long aTo, SeekOrigin aFrom) {
            return mFile.Seek(aTo, aFrom);
        }


        // Returns total size of the opened file in bytes
        public long MK_File_Size () {
            return mFile.Length;
        }


        // Returns the current position of the read/write head
        public long MK_File_Pos () {
            return mFile.Position;
        }
    }
}
