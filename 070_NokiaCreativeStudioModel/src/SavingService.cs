using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Resources;
using Windows.Storage;

using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    public class SavingService : ISavingService
    {
        private readonly IFileManager _fileManager;

        public SavingService(IFileManager filemanager)
        {
            _fileManager = filemanager;
        }

        public async Task SaveImageAsync(IEditingContext context)
        {
            // A local image is saved as a new file next to its own path. Otherwise the copy goes
            // into SavedPictures under the image name, with a .jpg extension in both cases.
            if (context.Photo.IsLocalImage)
            {
                await _fileManager.SaveNewFileAsync(context.Photo.GetPathWithJpgExtension(context.Photo.ImagePath), stream => context.UpdateMetadata(stream, SavingMode.SaveAsCopy));
            }
            else
            {
                await _fileManager.SaveNewFileAsync(context.Photo.GetPathWithJpgExtension(context.Photo.ImageName), KnownFolders.SavedPictures, stream => context.UpdateMetadata(stream, SavingMode.SaveAsCopy));
            }
        }

        public async Task ReplaceImageAsync(IEditingContext context)
        {
            if (!context.Photo.IsLocalImage)
            {
                // Only images with a local path can be replaced in place. Library-only photos must
                // go through SaveImageAsync instead.
                throw new ApplicationException("Replacing none local picture content is not supported");
            }

            // no original picture to be saved. Therefore skip to go for some tasks.
            if (context.IsOriginal)
            {
                // The edit ended back at the original picture, so how the file is restored depends
                // on which kind of master exists. With .orig, the backup is copied back. With
                // None, nothing was changed. With Highress, the edited data is written and the
                // master's metadata is refreshed.
                switch (context.Photo.MasterfileType)
                {
                    case MasterFileType.DotOrig:
                        {
                            await ReplaceImageWithOriginalAsync(context);
                            break;
                        }
                    case MasterFileType.None:
                        {
                            break;
                        }
                    case MasterFileType.Highress:
                        {
                            await ReplaceImageWithEditedDataAsync(context);
                            _fileManager.ReplaceFileContent(context.Photo.MasterPath, context.UpdateHighressMetadata);
                            break;
                        }
                    default:
                        // Master file types not listed above are rejected rather than silently
                        // ignored.
                        throw new NotImplementedException();
                }
            }
            else
            {
                // Caution: create masterfile with the original picture first. Order is important if we need the exif.
                if (context.Photo.MasterfileType == MasterFileType.None)
                {
                    // The backup copy is made from the image file while it still holds the
                    // unedited picture, so this call must stay ahead of
                    // ReplaceImageWithEditedDataAsync. From here on the photo counts as having a
                    // .orig master, even if that file already existed.
                    CreateDotOrigFileIfNotExist(context);
                }

                await ReplaceImageWithEditedDataAsync(context);

                // Update high-ress master or the .orig
                if (context.IsMasterFileUpdateRequired)
                {
                    _fileManager.ReplaceFileContent(context.Photo.MasterPath, stream => context.UpdateHighressMetadata(stream));
                }

                // Companion files are removed only after the edited image is in place, and only
                // when the result is not the original.
                await DeleteExtraFilesAsync(context);
            }
        }

        private async Task CreateDotOrigFileIfNotExistsAsync(IEditingContext context)
        {
            // The backup sits beside the image with ".orig" appended, so "IMG.jpg" maps to
            // "IMG.jpg.orig".
            string filePath = context.Photo.ImagePath + ".orig";
            if (!File.Exists(filePath))
            {
                string name = await _fileManager.CopyFileAsHiddenAsync(context.Photo.ImagePath);
                // An empty or null name from the copy counts as failure, and no master path is
                // recorded.
                if (string.IsNullOrEmpty(name))
                {
                    throw new ApplicationException("Creating masterFile failed");
                }
            }
            context.Photo.MasterPath = filePath;
            context.Photo.MasterfileType = MasterFileType.DotOrig;
        }

        private void CreateDotOrigFileIfNotExist(IEditingContext context)
        {
            string filePath = context.Photo.ImagePath + ".orig";
            if (!File.Exists(filePath))
            {
                _fileManager.CopyFileAsHidden(context.Photo.ImagePath);
            }
            context.Photo.MasterPath = filePath;
            context.Photo.MasterfileType = MasterFileType.DotOrig;
        }

        private async Task UpdateMasterFileAsync(string masterPath, Action<Stream> func)
        {
            StorageFile file = await StorageFile.GetFileFromPathAsync(masterPath);
            await _fileManager.ReplaceFileContentAsync(file, func);
        }

        private async Task ReplaceImageWithEditedDataAsync(IEditingContext context)
        {
            // Get destination information
            MakeSurePhotoPickerReleasedFile();
            string name = Path.GetFileName(context.Photo.ImagePath);
            StorageFolder folder = await _fileManager.GetFolderAsync(context.Photo.ImagePath);

            // Since we cannot save directly to the original file (library provided image), create a temp first, delete original then move the temp
            StorageFile temp = await _fileManager.CreateTempFileAsync(folder);
            _fileManager.ReplaceFileContent(temp.Path, stream => context.UpdateMetadata(stream, SavingMode.Replace));

            // The image is deleted before the temp file is moved onto its name. The temp file is
            // written in the same folder, so the move only renames it within that folder.
            _fileManager.DeleteFile(context.Photo.ImagePath);

            await _fileManager.MoveAndReplaceAsync(temp, folder, name, NameCollisionOption.ReplaceExisting);

            // This runs after the move, so that a missing or empty image or master left behind by
            // the replace gets recreated.
            await RewriteFilesIfNeeded(context);
        }

        private async Task RewriteFilesIfNeeded(IEditingContext context)
        {
            await RewritePhotoIfNeeded(context);

            RewriteMasterIfNeeded(context);
        }

        private async Task RewritePhotoIfNeeded(IEditingContext context)
        {
            // Exception Scenario: Loading back after saving FSG file to locked gallery will terminate our app. So saved FSG file has been deleted.
            // Though setting now points to the master file when app is launched, the image path still points to the deleted FSG file.
            // Create a FNG file back so that can load back. The FNG file will be overwritten by next save.
            bool rewriteRequired = false;
            if (File.Exists(context.Photo.ImagePath))
            {
                FileInfo fileInfo = new FileInfo(context.Photo.ImagePath);
                // A zero-length image is treated the same as a missing one, and both get rewritten
                // from the edited data.
                rewriteRequired = fileInfo.Length == 0;
            }
            else
            {
                rewriteRequired = true;
            }
            if (rewriteRequired)
            {
                await RewritePhoto(context);
            }
        }

        private void RewriteMasterIfNeeded(IEditingContext context)
        {
            // The master is rebuilt only when the file is absent. It is then written from the
            // in-memory MasterImageData, and its size is not checked.
            if (!File.Exists(context.Photo.MasterPath))
            {
                RewriteMasterFile(context);
            }
        }

        private async Task RewritePhoto(IEditingContext context)
        {
            // Get destination information
            string path = context.Photo.ImagePath;
            string name = Path.GetFileName(path);
            //Below both StorageFolder.GetFolderFromPathAsync(path) and StorageFolder.GetFolderFromPathAsync(imagePath) APIs
            //are creating error while Opening files through DATA Association / or with USB cable connection.
            //Error messages: "The graphics image is broken or cannot be opened."
            //While opening the files using the StorageFile.GetFileFromPathAsync(imagePath.ToString()),
            //the entitlement will be available as Photo context to access the files.
            StorageFolder folder = await _fileManager.GetFolderAsync(path);

            // Overwrite file if exists
            StorageFile file = await folder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);

            using (Stream stream = await file.OpenStreamForWriteAsync())
            {
                context.UpdateMetadata(stream, SavingMode.Replace);
                stream.Flush();
            }
        }

        private void RewriteMasterFile(IEditingContext context)
        {
            // File.Create truncates any existing file at the master path before the bytes are
            // written.
            using (FileStream fs = File.Create(context.Photo.MasterPath))
            {
                fs.Write(context.Photo.MasterImageData, 0, context.Photo.MasterImageData.Length);
                fs.Flush();
            }
        }

        private async Task ReplaceImageWithOriginalAsync(IEditingContext context)
        {
            MakeSurePhotoPickerReleasedFile();
            string filename = Path.GetFileName(context.Photo.ImagePath);

            // Copy master file back to replace what user has just changed
            //Below both StorageFolder.GetFolderFromPathAsync(context.Photo.MasterPath) and StorageFolder.GetFolderFromPathAsync(context.Photo.ImagePath) APIs
            //are creating error while Opening files through DATA Association / or with USB cable connection.
            //Error messages: "The graphics image is broken or cannot be opened."
            //While opening the files using the StorageFile.GetFileFromPathAsync(imagePath.ToString()),
            //the entitlement will be available as Photo context to access the files.
            StorageFile source = await StorageFile.GetFileFromPathAsync(context.Photo.MasterPath);
            StorageFolder folder = await _fileManager.GetFolderAsync(context.Photo.ImagePath);
            _fileManager.DeleteFile(context.Photo.ImagePath);
            // The image was deleted just above, so the copy lands under the same file name.
            // ReplaceExisting covers the case where a file reappears at that name.
            await source.CopyAsync(folder, filename, NameCollisionOption.ReplaceExisting);

            await RewriteFilesIfNeeded(context);
        }

        private static void MakeSurePhotoPickerReleasedFile()
        {
            // This forces a collection just before the image file is deleted or overwritten, so
            // the file is not still held open when it is replaced.
            GC.Collect();
        }

        private async Task SaveOriginalAsync(string filePath, StorageFolder destination = null)
        {
            StorageFile source = await StorageFile.GetFileFromPathAsync(filePath);
            string name = Path.GetFileName(filePath);

            if (destination == null)
            {
                destination = await _fileManager.GetFolderAsync(filePath);
            }

            // GenerateUniqueName keeps any existing file and writes the copy under a new name
            // instead.
            await source.CopyAsync(destination, name, NameCollisionOption.GenerateUniqueName);
        }

        private async Task DeleteExtraFilesAsync(IEditingContext context)
        {
            // This strips only the last extension. For example, "C:\Pics\IMG_Smart.jpg" becomes
            // "C:\Pics\IMG_Smart", which leads to deleting "C:\Pics\IMG_Smart.nar". A path with no
            // extension is kept whole.
            string filePath = context.Photo.ImagePath.Substring(0, context.Photo.ImagePath.Length - Path.GetExtension(context.Photo.ImagePath).Length);
            if (filePath.EndsWith("_Smart"))
            {
                await _fileManager.DeleteFileAsync(filePath + ".nar");
            }
            else if (!filePath.Contains("Cinemagraph"))
            {
                await _fileManager.DeleteFileAsync(filePath + ".mp4.thm");
                await _fileManager.DeleteFileAsync(filePath + ".mp4.tnl");
            }
        }
    }
}
