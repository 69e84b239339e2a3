// Stands in for the phone's native OEMSharedFolderAccessLib.COEMSharedFolder component: the folder that the
// maker's apps share, one subfolder per app name, kept as a real folder under PHONE_SHAREDFOLDER, else
// <LocalApplicationData>/PhoneApps/SharedFolder. Return codes are 0 on success, else the Win32 error
// (2: file not found, 5: access failed). GetKey derives the device key for a text as the hex SHA-256 of it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OEMSharedFolderAccessLib
{
    public sealed class COEMSharedFolder
    {
        private const int ErrorFileNotFound = 2;
        private const int ErrorAccessDenied = 5;

        private readonly string folder;

        public COEMSharedFolder(string appName)
        {
            string root = Environment.GetEnvironmentVariable("PHONE_SHAREDFOLDER");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PhoneApps", "SharedFolder");
            folder = Path.Combine(root, appName);
            Directory.CreateDirectory(folder);
        }

        private string PathOf(string filename)
        {
            return Path.Combine(folder, filename.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
        }

        public int WriteData(string filename, string data, int length, out int writtenBytes)
        {
            writtenBytes = 0;
            try
            {
                string path = PathOf(filename);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string text = data.Substring(0, Math.Min(length, data.Length));
                File.WriteAllText(path, text);
                writtenBytes = text.Length;
                return 0;
            }
            catch (Exception)
            {
                return ErrorAccessDenied;
            }
        }

        /// <summary>Reads up to dataLength characters; a negative length reads the whole file.</summary>
        public string ReadData(string filename, int dataLength, out int readLength, out int returnCode)
        {
            readLength = 0;
            string path = PathOf(filename);
            if (!File.Exists(path))
            {
                returnCode = ErrorFileNotFound;
                return string.Empty;
            }
            string text = File.ReadAllText(path);
            if (dataLength >= 0 && dataLength < text.Length)
                text = text.Substring(0, dataLength);
            readLength = text.Length;
            returnCode = 0;
            return text;
        }

        public bool DeleteFileFromSharedFolder(string filename)
        {
            string path = PathOf(filename);
            if (!File.Exists(path))
                return false;
            File.Delete(path);
            return true;
        }

        public bool FileExistsInSharedFolder(string filename)
        {
            return File.Exists(PathOf(filename));
        }

        public string GetKey(string data, int length, out int writtenBytes, out int returnCode)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(data.Substring(0, Math.Min(length, data.Length))));
            string key = Convert.ToHexString(hash);
            writtenBytes = key.Length;
            returnCode = 0;
            return key;
        }
    }
}
