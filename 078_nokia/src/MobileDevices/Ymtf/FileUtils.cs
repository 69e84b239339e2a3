/*
 * Static helpers over the application's isolated storage: joining backslash paths, creating
 * folders, reading and writing text (UTF-8 unless told otherwise), raw bytes and JPEG bitmaps,
 * deleting, listing files and detecting changes. Each method opens its own user store and disposes
 * it before returning, so calls share no state. Writers first call EnsureFolderForFileExists,
 * which drops the last path segment via GetFolderForFilePath and creates that folder. Change
 * detection checks GetLastWriteTime first and only then hashes the text read by ReadTextFromFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.BackgroundAudio;

namespace Nokia.MobileDevices.Ymtf
{
    public class FileUtils
    {
        /// <summary>
        /// Trims trailing backslashes from the folder and leading ones from the file name, so
        /// exactly one separator joins them. For example, "Tests\\" and "\\a.xml" give
        /// "Tests\a.xml". An empty folder gives a leading backslash ("\a.xml"), and a null argument
        /// throws on the Trim call.
        /// </summary>
        public static string CombineFileNameWithFolder(string folder, string fileName)
        {
            return string.Format("{0}\\{1}", folder.TrimEnd('\\'), fileName.TrimStart('\\'));
        }

        public static string CombineFolders(string rootFolder, string subFolder)
        {
            return CombineFileNameWithFolder(rootFolder, subFolder);
        }

        /// <summary>
        /// Joins the subfolders with backslashes without trimming them, then trims only at the root
        /// boundary. For example, ("Root", "A", "B") gives "Root\A\B". The inner call resolves to
        /// the two-string overload, not back to this one.
        /// </summary>
        public static string CombineFolders(string rootFolder, params string[] subFolders)
        {
            string path = String.Join("\\", subFolders);
            return CombineFolders(rootFolder, path);
        }

        public static void EnsureFolderExists(string folder)
        {
            // A whitespace-only folder trims to empty and returns here, so file names with no
            // folder part create nothing. A null folder throws on Trim.
            if (string.IsNullOrEmpty(folder.Trim()))
            {
                return;
            }
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The existence check makes repeated calls harmless.
                if (!iso.DirectoryExists(folder))
                {
                    iso.CreateDirectory(folder);
                }
            }
        }

        public static void EnsureFolderForFileExists(string fileNamePath)
        {
            string directory = GetFolderForFilePath(fileNamePath);
            EnsureFolderExists(directory);

        }

        /// <summary>
        /// Splits on backslashes and rejoins every segment except the last. For example,
        /// "Tests\sub\a.xml" gives "Tests\sub", and a bare "a.xml" gives an empty string.
        /// </summary>
        public static string GetFolderForFilePath(string fileNamePath)
        {
            string[] directories = fileNamePath.Split('\\');
            string directory = String.Join("\\", directories.Take(directories.Count() - 1));
            return directory;
        }


        /// <summary>
        /// Read text from a file in isolated storage
        /// </summary>
        /// <param name="encoding">encoding of the file</param>
        /// <returns>text stored in file</returns>
        public static string ReadTextFromFile(string fileNamePath, Encoding encoding)
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Open fails on a missing file instead of creating an empty one, so
                // callers must check FileExists when the file may be absent.
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileNamePath, FileMode.Open, iso))
                {
                    using (StreamReader sr = new StreamReader(isostream, encoding))
                    {
                        return sr.ReadToEnd();
                    }
                }


            }
        }

        /// <summary>
        /// Read UTF-8 text from a file in isolated storage
        /// </summary>
        /// <returns>text stored in file</returns>
        public static string ReadTextFromFile(string fileNamePath)
        {
            return ReadTextFromFile(fileNamePath, Encoding.UTF8);
        }

        /// <summary>
        /// Returns the number of decoded characters, not bytes. For example, "é" is two UTF-8 bytes
        /// but counts as 1.
        /// </summary>
        public static int GetFileContentLength(string fileNamePath)
        {
            return ReadTextFromFile(fileNamePath).Length;
        }


        /// <summary>
        /// Write text to a file in isolated storage
        /// </summary>
        /// <param name="encoding">encoding of the file</param>
        public static void WriteTextToFile(string fileNamePath, string text, Encoding encoding, FileMode mode = FileMode.Create)
        {
            // The folder must exist before the stream is opened, or opening a file in a missing
            // directory fails.
            EnsureFolderForFileExists(fileNamePath);
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // With the default FileMode.Create, an existing file is replaced; other modes such
                // as Append are passed through unchanged.
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileNamePath, mode, iso))
                {
                    // Disposing the writer flushes its buffered text into the stream before the
                    // stream itself is closed.
                    using (StreamWriter sr = new StreamWriter(isostream, encoding))
                    {
                        sr.Write(text);
                    }
                }
            }
        }

        /// <summary>
        /// Write UTF-8 text to a file in isolated storage
        /// </summary>
        public static void WriteTextToFile(string fileNamePath, string text, FileMode mode = FileMode.Create)
        {
            WriteTextToFile(fileNamePath, text, Encoding.UTF8, mode);
        }

        /// <summary>
        /// Write binary data to a file in isolated storage
        /// </summary>
        public static void WriteBinaryDataToFile(string fileNamePath, byte[] data, FileMode mode = FileMode.Create)
        {
            EnsureFolderForFileExists(fileNamePath);
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileNamePath, mode, iso))
                {
                    // Null data still creates the file, so with FileMode.Create an existing file
                    // is truncated to zero bytes.
                    if (data != null)
                    {
                        isostream.Write(data, 0, data.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Read a bitmap from a file in isolated storage
        /// </summary>
        /// <returns>bitmap stored in file</returns>
        public static WriteableBitmap ReadBitmapToFile(string fileNamePath)
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileNamePath, FileMode.Open, iso))
                {
                    // The bitmap is decoded and copied into the WriteableBitmap while the stream
                    // is still open, inside the using blocks.
                    BitmapImage image = new BitmapImage();
                    image.SetSource(isostream);
                    return new WriteableBitmap(image);
                }
            }
        }

        /// <summary>
        /// Save a bitmap as JPEG to a file in isolated storage
        /// </summary>
        /// <param name="quality">JPEG quality between 0 and 100</param>
        public static void WriteBitmapToFile(WriteableBitmap image, string fileNamePath, int imageWidth, int imageHeight, int quality)
        {
            // Quality is checked before any folder or file is touched, so invalid input leaves
            // storage unchanged. Both 0 and 100 are accepted.
            if (quality < 0 || quality > 100)
            {
                throw new ArgumentOutOfRangeException("quality", "Parameter quality have to be between 0 and 100");
            }

            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                EnsureFolderForFileExists(fileNamePath);
                using (IsolatedStorageFileStream isostream = new IsolatedStorageFileStream(fileNamePath, FileMode.Create, iso))
                {
                    // Arguments are the target width and height, orientation 0 and the JPEG
                    // quality. FileMode.Create means any earlier image at this path is
                    // overwritten.
                    image.SaveJpeg(isostream, imageWidth, imageHeight, 0, quality);
                }
            }
        }

        /// <summary>
        /// Delete a file from isolated storage, if it exists
        /// </summary>
        public static void DeleteFile(string fileNamePath)
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The check makes deleting a missing file a silent no-op.
                if (iso.FileExists(fileNamePath))
                {
                    iso.DeleteFile(fileNamePath);
                }
            }
        }
        /// <summary>
        /// Is isolated storage containing file
        /// </summary>
        public static bool FileExists(string fileNamePath)
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return iso.FileExists(fileNamePath);
            }
        }

        public static IEnumerable<String> GetFilesInDirectory(string directory)
        {
            // Leading and trailing backslashes are stripped before one leading backslash is added.
            // For example, "\\Tests\" becomes "\Tests", and the search pattern becomes
            // "\Tests\*.*". A null directory throws here.
            directory = @"\" + directory.TrimStart('\\').TrimEnd('\\'); // directory needs to start with single backslash sign
            IList<String> result = new List<String>();
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!iso.DirectoryExists(directory))
                {
                    // A missing directory yields an empty sequence rather than null, so callers
                    // can enumerate without checking.
                    return new String[0];
                }                
                foreach (string fileName in iso.GetFileNames(directory + "\\*.*"))
                {
                    result.Add(fileName);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true, if uitest case was changed since last read
        /// </summary>
        /// <param name="fileNamePath">path to uitst file in isolated storage</param>
        /// <param name="lastHashOfFile">hash of the file last read</param>
        /// <param name="lastFileModificationDate">last write time of the file last read</param>
        public static bool WasFileChanged(string fileNamePath, int lastHashOfFile, DateTimeOffset lastFileModificationDate)
        {
            if (!FileExists(fileNamePath))
            {
                return false;
            }
            if (GetLastWriteTime(fileNamePath) != lastFileModificationDate)
            {
                return true;
            }

            if (GetFileContentHash(fileNamePath)!=lastHashOfFile)
            {
                return true;
            }
            return false;
        }


        public static DateTimeOffset GetLastWriteTime(string fileNamePath)
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return iso.GetLastWriteTime(fileNamePath);
            }
        }


        /// <summary>
        /// Hashes the UTF-8 text with string.GetHashCode. Different contents can still give the
        /// same hash, and WasFileChanged then reports no change.
        /// </summary>
        public static int GetFileContentHash(string fileNamePath)
        {
            string xmlString = ReadTextFromFile(fileNamePath);
            return xmlString.GetHashCode();
        }
    }
}
