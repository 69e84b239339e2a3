/*
 * Keeps the standby background images. Picture files are stored as JPEGs in one folder of the
 * application's isolated file store, and the slide-show list of image items is kept as an array
 * under one key in the application settings. A single shared instance opens the store on first use
 * and makes sure the folder exists. Saving decodes the incoming stream, renders it at a chosen
 * size and re-encodes it, and the bitmap overload first encodes to memory before taking the same
 * stream path. Deleting removes the file and any list entries with its name, and clears the
 * standby background when the list becomes empty while this app is the current provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Nokia.Analytics;

namespace Nokia.StandbySettings.Model
{
    /// <summary>
    /// Class holding methods for reading and writing to isolated storage
    /// </summary>
    public class IsoStorage
    {

        /// <summary>
        /// Shared by all members; each write to the slide-show list is followed by Save, so changes
        /// persist at once.
        /// </summary>
        private static IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        private IsolatedStorageFile isoFileStore;

        private string backgroundImageDirectory = "BackgroundImages";

        private const string backgroundImageKey = "BackgroundImage";

        private const string backgroundSlideShowKey = "BackgroundSlideShow";

        private static IsoStorage instance;
        /// <summary>
        /// The instance is created on the first read of this property, and later reads return that
        /// same object.
        /// </summary>
        public static IsoStorage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IsoStorage();

                }
                return instance;
            }

        }

        private IsoStorage()
        {

            // Any failure while opening the store or creating the folder is swallowed, which
            // leaves isoFileStore null for the file methods below.
            try
            {

                this.isoFileStore = IsolatedStorageFile.GetUserStoreForApplication();
                if (!this.isoFileStore.DirectoryExists(backgroundImageDirectory))
                {
                    this.isoFileStore.CreateDirectory(backgroundImageDirectory);
                }

            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// The stored array is never changed in place; a new array is built and assigned so that
        /// the setter writes and saves it. Contains uses the item's own equality, so an item
        /// already present by that rule is not added twice.
        /// </summary>
        public void AddBackgroundImage(StandbyBackgroundImageItem item)
        {
            var list = BackgroundImages;
            if (list != null)
            {
                if (!list.Contains(item))
                {
                    var newList = list.ToList();
                    newList.Add(item);
                    BackgroundImages = newList.ToArray();
                }
                
            }
            else
            {
                var newList = new List<StandbyBackgroundImageItem>();
                newList.Add(item);
                BackgroundImages = newList.ToArray();
            }
        }

        /// <summary>
        /// Nothing is written when the list is missing or does not hold the item.
        /// </summary>
        public void RemoveBackgroundImage(StandbyBackgroundImageItem item)
        {
            var list = BackgroundImages;
            if (list != null && list.Contains(item))
            {
                var newList = list.ToList();
                newList.Remove(item);
                BackgroundImages = newList.ToArray();
            }
        }


        /// <summary>
        /// Returns null rather than an empty array when the key has never been set, which is why
        /// callers check for null first.
        /// </summary>
        public StandbyBackgroundImageItem[] BackgroundImages
        {
            get
            {
                if (settings.Contains(backgroundSlideShowKey))
                {
                    return (StandbyBackgroundImageItem[])settings[backgroundSlideShowKey];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                settings[backgroundSlideShowKey] = value;
                settings.Save();
            }
        }

        /// <summary>
        /// PNG names come first, then JPG names, and GetFileNames returns bare names without the
        /// folder, ready to pass to GetImage or DeleteImage.
        /// </summary>
        public string[] GetImageFiles()
        {
            string pngFiles = Path.Combine(backgroundImageDirectory, "*.png");
            string[] filenamesPng = this.isoFileStore.GetFileNames(pngFiles);
            string jpgFiles = Path.Combine(backgroundImageDirectory, "*.jpg");
            string[] filenamesJpg = this.isoFileStore.GetFileNames(jpgFiles);

            List<string> filenames = new List<string>();
            filenames.AddRange(filenamesPng);
            filenames.AddRange(filenamesJpg);

            return filenames.ToArray();
        }

        /// <summary>
        /// fileName is relative to the background folder; blank names and missing files both yield
        /// null.
        /// </summary>
        public BitmapImage GetImage(string fileName)
        {
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                var path = Path.Combine(this.backgroundImageDirectory, fileName);
                if (isoFileStore.FileExists(path))
                {
                    using (var isfStream = this.isoFileStore.OpenFile(path, FileMode.Open))
                    {
                        var image = new BitmapImage();
                        // SetSource reads the stream while it is still open, before the using
                        // block disposes it.
                        image.SetSource(isfStream);
                        return image;
                    }

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same result as the overload above, delivered through an out parameter.
        /// </summary>
        public void GetImage(string fileName, out BitmapImage image)
        {
            image = this.GetImage(fileName);
        }

        public bool SaveImage(Stream imageStream, string fileName, bool autoSize)
        {

            if (!String.IsNullOrWhiteSpace(fileName) && imageStream != null)
            {
                try
                {
                    BitmapImage tmpImage;
                    UInt32 width;
                    UInt32 height;

                    // Keeps only the part after the last backslash, so "pics\a.jpg" becomes
                    // "a.jpg"; a name ending in a backslash, such as "pics\", is left unchanged.
                    if (fileName.Contains("\\") && fileName.LastIndexOf('\\') < fileName.Length - 1)
                    {
                        fileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                    }

                    tmpImage = new BitmapImage();
                    tmpImage.SetSource(imageStream);

                    if (autoSize)
                    {

                        // Asks the standby screen API for the largest background size; on any
                        // result other than Success the source image's own pixel size is used
                        // instead.
                        NokiaStandbyScreen.StandbyScreenReturnCode returnCode = App.standbyScreenApi.GetMaxBackgroundGraphicSize(out width, out height);

                        if (returnCode != NokiaStandbyScreen.StandbyScreenReturnCode.Success)
                        {
                            width = (UInt32)tmpImage.PixelWidth; 
                            height = (UInt32)tmpImage.PixelHeight;               
                        }
                    }
                    else
                    {
                        width = (UInt32)tmpImage.PixelWidth;
                        height = (UInt32)tmpImage.PixelHeight;
                    }

                    // Uniform stretch scales the picture to fit width by height while keeping its
                    // aspect ratio, and the WriteableBitmap then renders this element.
                    Image img = new Image()
                    {
                        Source = tmpImage,
                        Width = width,
                        Height = height,
                        Stretch = System.Windows.Media.Stretch.Uniform
                    };
                    var m1Bmp = new WriteableBitmap(img, null);

                    var path = Path.Combine(backgroundImageDirectory, fileName);
                    using (var isfStream = this.isoFileStore.OpenFile(path, FileMode.Create))
                    {
                        // The data is always written as JPEG at quality 80, even when fileName
                        // ends in ".png", and FileMode.Create overwrites an existing file of the
                        // same name.
                        m1Bmp.SaveJpeg(isfStream, m1Bmp.PixelWidth, m1Bmp.PixelHeight, 0, 80);
                        imageStream.Flush();
                    }

                    return true;
                }
                catch (IsolatedStorageException isoEx)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        public bool SaveImage(WriteableBitmap bitmap, string fileName, bool autoSize)
        {

            if (bitmap != null && !String.IsNullOrWhiteSpace(fileName))
            {
                using (MemoryStream imageStream = new MemoryStream())
                {
                    // Encodes to JPEG in memory and rewinds to position 0, so the stream overload
                    // decodes from the first byte.
                    bitmap.SaveJpeg(imageStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 80);
                    imageStream.Flush();
                    imageStream.Position = 0;
                    return SaveImage(imageStream, fileName, autoSize);
                }
            }
            else
            {
                return false;
            }
        }

        public bool DeleteImage(string fileName)
        {
            if (!String.IsNullOrWhiteSpace(fileName))
            {
                try
                {
                    var path = Path.Combine(backgroundImageDirectory, fileName);
                    if (isoFileStore.FileExists(path))
                    {
                        isoFileStore.DeleteFile(path);
                    }

                    // Entries are matched by ImageName against fileName as passed, with no path
                    // stripping.
                    if (settings.Contains(backgroundSlideShowKey))
                    {
                        foreach (var item in this.BackgroundImages)
                        {
                            if (item != null && item.ImageName == fileName)
                            {
                                var newList = BackgroundImages.ToList();
                                newList.Remove(item);
                                BackgroundImages = newList.ToArray();

                                // The standby background is cleared only when no images remain and
                                // this app is the current background provider.
                                if (BackgroundImages.Count() == 0 && App.standbyScreenApi.IsCurrentBackgroundGraphicProvider())
                                {
                                    App.standbyScreenApi.ClearBackgroundGraphic();
                                }
                            }

                        }

                    }

                    // Returns true even when no file with that name existed.
                    return true;
                }
                catch (IsolatedStorageException isoEx)
                {
                    return false;
                }

            }
            else
            {
                return false;
            }





        }

    }
}
