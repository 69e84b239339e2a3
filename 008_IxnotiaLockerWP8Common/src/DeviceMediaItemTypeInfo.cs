/*
 * Chooses which of a media item's files to show as a thumbnail and which to upload, using one
 * fixed strategy per capture source, each exposed as a shared instance. Each nested subclass hands
 * the file types it recognises to the private constructor and overrides the four selectors. Every
 * selector searches item.Files with FirstOrDefault, so it returns null rather than throwing when
 * no file matches. Only the pro camera strategy does asynchronous work, awaiting a check on its
 * high-resolution file.
 */
using Ixnotia.Locker.WP8.Common.EasyUpload;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract class DeviceMediaItemTypeInfo
    {
        /// <summary>
        /// The shared instances hold no per-item state, so one object serves every item of its
        /// kind.
        /// </summary>
        public static readonly DeviceMediaItemTypeInfo Default = new DefaultDeviceMediaItemTypeInfo();
        public static readonly DeviceMediaItemTypeInfo NokiaSmartCamera = new NokiaSmartCameraDeviceMediaItemTypeInfo();
        public static readonly DeviceMediaItemTypeInfo NokiaProCamera = new NokiaProCameraDeviceMediaItemTypeInfo();

        private sealed class DefaultDeviceMediaItemTypeInfo : DeviceMediaItemTypeInfo
        {
            public DefaultDeviceMediaItemTypeInfo()
                : base(new DeviceMediaItemFileTypes[1])
            { }

            public override IDeviceMediaItemFile SelectThumbnailFile(IDeviceMediaItem item)
            {
                // Takes whichever file is listed first, and returns null for an item with no
                // files.
                return item.Files.FirstOrDefault();
            }

            public override Task<IDeviceMediaItemFile> SelectUploadFileAsync(IDeviceMediaItem item)
            {
                return Task.FromResult(item.Files.FirstOrDefault());
            }

            public override IDeviceMediaItemFile SelectDefaultUploadFile(IDeviceMediaItem item)
            {
                return item.Files.FirstOrDefault();
            }

            public override IDeviceMediaItemFile SelectEditedUploadFile(IDeviceMediaItem item)
            {
                return item.Files.FirstOrDefault();
            }
        }

        private sealed class NokiaSmartCameraDeviceMediaItemTypeInfo : DeviceMediaItemTypeInfo
        {
            public NokiaSmartCameraDeviceMediaItemTypeInfo()
                : base(new DeviceMediaItemFileTypes[] { DeviceMediaItemFileTypes.NokiaSmartCameraJpg, DeviceMediaItemFileTypes.NokiaSmartCameraPackage })
            { }

            public override IDeviceMediaItemFile SelectThumbnailFile(IDeviceMediaItem item)
            {
                // The package file type is recognised but never selected, because every selector
                // here looks only for the jpg.
                return item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaSmartCameraJpg);
            }

            public override Task<IDeviceMediaItemFile> SelectUploadFileAsync(IDeviceMediaItem item)
            {
                return Task.FromResult(item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaSmartCameraJpg));
            }

            public override IDeviceMediaItemFile SelectDefaultUploadFile(IDeviceMediaItem item)
            {
                return item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaSmartCameraJpg);
            }

            public override IDeviceMediaItemFile SelectEditedUploadFile(IDeviceMediaItem item)
            {
                return item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaSmartCameraJpg);
            }
        }

        private sealed class NokiaProCameraDeviceMediaItemTypeInfo : DeviceMediaItemTypeInfo
        {
            public NokiaProCameraDeviceMediaItemTypeInfo()
                : base(new DeviceMediaItemFileTypes[] { DeviceMediaItemFileTypes.NokiaProCameraJpgOriginal, DeviceMediaItemFileTypes.NokiaProCameraJpg, DeviceMediaItemFileTypes.NokiaProCameraHighres })
            { }

            public override IDeviceMediaItemFile SelectThumbnailFile(IDeviceMediaItem item)
            {
                return item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaProCameraJpg);
            }

            /// <summary>
            /// Picks between the high-resolution file and the jpg. When only one of them exists,
            /// that one is returned, and when neither exists the result is null. With both present,
            /// a jpg the user edited after the high-resolution file wins at once. Otherwise the
            /// high-resolution file is inspected: for example, an unedited jpg and a check
            /// returning false yield the high-resolution file.
            /// </summary>
            public override async Task<IDeviceMediaItemFile> SelectUploadFileAsync(IDeviceMediaItem item)
            {
                IDeviceMediaItemFile selectedFile = null;

                var highresFile = item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaProCameraHighres);
                var jpgFile = item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaProCameraJpg);

                if (highresFile == null)
                {
                    selectedFile = jpgFile;
                }
                else if (jpgFile == null)
                {
                    selectedFile = highresFile;
                }
                else
                {
                    // Cleared once the user-edit comparison has decided the result, so the
                    // asynchronous check is skipped.
                    bool checkModifiedDates = true;

                    // if the user has edited the jpg after the high resolution file, favor the jpg
                    if (jpgFile.IsUserEditedComparedTo(highresFile))
                    {
                        selectedFile = jpgFile;
                        checkModifiedDates = false;
                    }

                    bool useJpgFile = false;

                    if (checkModifiedDates)
                    {
                        // Resumes without the captured context, so the code after this await may
                        // run off the caller's thread.
                        useJpgFile = await highresFile.IsEditedNokiaProCameraHighresPhotoAsync().ConfigureAwait(continueOnCapturedContext: false);
                    }

                    if (useJpgFile)
                    {
                        selectedFile = jpgFile;
                    }
                    else if (checkModifiedDates)
                    {
                        // Reached only when neither check favoured the jpg. When the user-edit
                        // check already chose the jpg, checkModifiedDates is false and that
                        // earlier selection stands.
                        selectedFile = highresFile;
                    }
                }

                return selectedFile;
            }

            public override IDeviceMediaItemFile SelectDefaultUploadFile(IDeviceMediaItem item)
            {
                // Falls back to the first file of any type, so null results only for an item with
                // no files.
                return item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaProCameraHighres) ?? item.Files.FirstOrDefault();
            }

            public override IDeviceMediaItemFile SelectEditedUploadFile(IDeviceMediaItem item)
            {
                // Uses the same fallback as above but prefers the jpg instead.
                return item.Files.FirstOrDefault(x => x.FileType == DeviceMediaItemFileTypes.NokiaProCameraJpg) ?? item.Files.FirstOrDefault();
            }
        }

        /// <summary>
        /// Because the constructor is private, only the nested strategies can derive from this
        /// class, so the set of strategies is fixed to those declared here.
        /// </summary>
        private DeviceMediaItemTypeInfo(IEnumerable<DeviceMediaItemFileTypes> fileItemTypes)
        {
            FileItemTypes = fileItemTypes;
        }

        /// <summary>
        /// Holds the file types this strategy recognises, and it is assigned only in the
        /// constructor.
        /// </summary>
        public IEnumerable<DeviceMediaItemFileTypes> FileItemTypes { get; private set; }

        public abstract IDeviceMediaItemFile SelectThumbnailFile(IDeviceMediaItem item);

        public abstract Task<IDeviceMediaItemFile> SelectUploadFileAsync(IDeviceMediaItem item);

        public abstract IDeviceMediaItemFile SelectDefaultUploadFile(IDeviceMediaItem item);

        public abstract IDeviceMediaItemFile SelectEditedUploadFile(IDeviceMediaItem item);
    }
}
