// Stands in for the photo editor's native component: its file calls, done on this machine's files (a file the
// phone would hide is an ordinary file here). CopyFile and WriteFile give 0 on success, else an error code; DeleteImage
// gives 1 when the file was deleted.
using System;
using System.IO;

namespace Nokia_CreativeStudio_Utils_Native
{
    public static class FileHelper
    {
        public static int CopyFile(string sourcePath, string destinationPath)
        {
            try
            {
                File.Copy(sourcePath, destinationPath, true);
                return 0;
            }
            catch (Exception e)
            {
                return e.HResult;
            }
        }

        public static int WriteFile(byte[] data, int offset, int count, string path)
        {
            try
            {
                using (FileStream file = File.Create(path))
                {
                    file.Write(data, offset, count);
                }
                return 0;
            }
            catch (Exception e)
            {
                return e.HResult;
            }
        }

        public static int DeleteImage(string path)
        {
            if (!File.Exists(path)) return 0;
            File.Delete(path);
            return 1;
        }
    }
}
