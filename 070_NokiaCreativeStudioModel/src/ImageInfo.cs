/*
 * Holds one image's paths, raw bytes, dimensions, regions of interest and stored adjustment
 * parameters for editing. Either constructor sets the image name, initializes the metadata service
 * from a path or a stream, and reads the size, aspect ratio, regions and parameters from that
 * metadata. InitializeMasterImageData then looks for a higher-quality master file beside a local
 * JPEG and loads its bytes and regions. When there is no master file, it copies the image's own
 * bytes instead, converting PNG data to JPEG first. That fallback needs ImageData filled
 * beforehand, through LoadImageDataAsync or the setter.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.Metadata;
using Nokia.Metadata.Interface;
using Nokia.Metadata.Jpeg;
using Windows.Foundation;
using Windows.Storage.Streams;


namespace Nokia.CreativeStudio.Model
{
    public sealed class ImageInfo
    {
        #region Constants

        private const ushort SOI = 0xFFD8;
        private const ushort EOI = 0xFFD9;

        #endregion Constants
        #region Fields

        private byte[] _imageData;
        private byte[] _masterImageData;
        public MasterFileType MasterfileType;

        #endregion Fields
        #region Properties

        public ImageType ImageType { get; set; }

        public string ImagePath { get; set; }
        public string MasterPath { get; set; }

        public string ImageName { get; private set; }

        public bool IsMasterImageDataLoaded { get; set; }
        public bool IsImageDataLoaded { get; set; }

        public bool IsLocalImage
        {
            get
            {
                // Paths that do not start with "C:" count as local. "C:" paths count only under
                // the public pictures folder, and that folder test ignores case through ToLower.
                return ImagePath != null && (!ImagePath.StartsWith("C:") || ImagePath.ToLower().StartsWith("c:\\data\\users\\public\\pictures\\"));
            }
        }

        public byte[] ImageData
        {
            get
            {
                return _imageData;
            }
            set
            {
                // Assigning null only clears IsImageDataLoaded and leaves the earlier array
                // readable, so test the flag rather than the property for null.
                if (value != null)
                {
                    _imageData = value;
                    IsImageDataLoaded = true;
                }
                else IsImageDataLoaded = false;
            }
        }
        public byte[] MasterImageData
        {
            get
            {
                return _masterImageData;
            }
            private set
            {
                if (value != null)
                {
                    _masterImageData = value;
                    IsMasterImageDataLoaded = true;
                }
                else IsMasterImageDataLoaded = false;
            }
        }

        public IBuffer MasterImageBuffer
        {
            get
            {
                // Wraps MasterImageData as a WinRT buffer, so it needs the master bytes loaded by
                // InitializeMasterImageData.
                return MasterImageData.AsBuffer();
            }
        }
        public string BestQualityImagePath
        {
            // Only InitializeMasterImageData sets MasterPath. For a local JPEG with no master file
            // it is set to ImagePath itself, so before that call this property yields ImagePath.
            get { return MasterPath ?? ImagePath; }
        }

        public Size BestQualityImageSize
        {
            get { return MasterPath != null ? MasterImageSize : ImageSize; }
        }

        public ImageOrientation MasterOrientation
        {
            get
            {
                // The comparison is strict, so a square image such as 1000x1000 counts as
                // Portrait.
                return MasterImageSize.Width > MasterImageSize.Height ? ImageOrientation.Landscape : ImageOrientation.Portrait;
            }
        }

        public ImageOrientation Orientation
        {
            get
            {
                return ImageSize.Width > ImageSize.Height ? ImageOrientation.Landscape : ImageOrientation.Portrait;
            }
        }

        public SinglePhotoViewerUserControl.RegionOfInterest OriginalRegionOfInterest { get; private set; }

        public SinglePhotoViewerUserControl.RegionOfInterest ROI { get; set; }

        public Size ImageSize { get; set; }
        public Size MasterImageSize { get; private set; }

        public double AspectRatio { get; private set; }

        public ImageAdjustParams StoredParams { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructor from local file System diretory 
        /// </summary>
        /// <param name="imagePath">full file path</param>
        public ImageInfo(string imagePath)
        {
            this.ImagePath = imagePath;
            this.ImageName = Path.GetFileName(imagePath);
            // Convert2MetadataImageType also sets ImageType as a side effect. It throws
            // NotSupportedException for extensions other than .jpg, .png and .dat, so construction
            // fails for them.
            MetadataService.Initialize(imagePath, Convert2MetadataImageType(GetImageTypeFromNameOrPath(imagePath)));
            LoadDataFromMetadata();
        }

        /// <summary>
        /// Contructor from image stream
        /// </summary>
        /// <param name="imageName">imageName without extension and the image without masterfile</param>
        /// <param name="imageStream"></param>
        public ImageInfo(string imageName, Stream imageStream)
        {
            // ImagePath stays null here, so InitializeMasterImageData never searches the disk for
            // a master file, and LoadImageDataAsync must use the stream overload.
            ImageName = MetadataService.GetValidatedImageName(imageStream, imageName);
            MetadataService.Initialize(imageStream, Convert2MetadataImageType(GetImageTypeFromNameOrPath(ImageName)));
            LoadDataFromMetadata();
        }

        #endregion Constructors
        #region Public methods
        /// <summary>
        /// Initializes Masterimage Data and Image metadata if master file(dotOrig or highress) file exists 
        /// </summary>
        public async Task InitializeMasterImageData()
        {
            // Tring to retieve masterFile data if it is a local image or a stored file.
            if (ImagePath != null && ImageType == ImageType.JPEG)
            {
                // When no master file exists, the result pairs None with the image's own path, so
                // MasterPath still ends up non-null.
                var masterResult = FindMasterFileFromDisk(ImagePath);
                this.MasterfileType = masterResult.Item1;
                this.MasterPath = masterResult.Item2;
            }
            else
            {
                this.MasterfileType = MasterFileType.None;
            }

            // if master file exisits, initialize MasterImage data
            if (MasterfileType != MasterFileType.None)
            {
                IMasterImageMetadata MFMetadata;
                using (var stream = File.Open(MasterPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {

                    MFMetadata = MetadataService.GetMetadataInstanceForMasterFile(stream);
                    // The full-file read must start at byte zero whatever position metadata
                    // parsing left on the stream.
                    stream.Seek(0, SeekOrigin.Begin);
                    byte[] mfdata = new byte[stream.Length];
                    await stream.ReadAsync(mfdata, 0, mfdata.Length);
                    this.MasterImageData = mfdata;
                }
                this.MasterImageSize = MFMetadata.ImageSize;
                // A region already read from the image's own metadata is kept. The master's
                // original region, or a default centred at (0.5, 0.5) with size 1 by 1, is used
                // only when none exists.
                if (OriginalRegionOfInterest == null)
                {
                    if (MFMetadata.OriginalROI != null)
                    {
                        this.OriginalRegionOfInterest = MFMetadata.OriginalROI.StoredROIToROI(); 
                    }
                    else 
                        this.OriginalRegionOfInterest = new SinglePhotoViewerUserControl.RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0);
                }

                if (MFMetadata.CurrentROI != null)
                {
                    // The image's own current region takes precedence over the one stored in the
                    // master file.
                    if (this.ROI == null)
                    {
                        this.ROI = MFMetadata.CurrentROI.StoredROIToROI();
                    }
                }
            }
            else
            {
                // else load from the image data directly
                this.MasterImageSize = ImageSize;
                if (ImageType == ImageType.PNG)
                {
                    // In case of PNG convert the body of image to JPEG.
                    this.ImageData = await ImageProcessing.ConvertDataToJPEG(this.ImageData, this.MasterImageSize);
                }
                // Save the MasterImage
                byte[] masterbytes = new byte[ImageData.Length];
                // The copy goes into a separate array, so later changes to ImageData do not reach
                // MasterImageData. ImageData must already be loaded, or reading its Length throws.
                ImageData.CopyTo(masterbytes, 0);
                this.MasterImageData = masterbytes;

                // Unlike the master-file branch, this replaces any original region read from the
                // image's metadata.
                this.OriginalRegionOfInterest = new SinglePhotoViewerUserControl.RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0);
            }

            // Fallback in case ROI does not exist or is corrupt. 
            if (this.ROI == null)
            {
                // Both branches leave OriginalRegionOfInterest non-null, so ROI is non-null after
                // this method.
                this.ROI = OriginalRegionOfInterest;
            }
        }

        /// <summary>
        /// Loads ImageData of preexisting image since it
        /// is possible that we may not want to load into memory upfront.
        /// </summary>
        /// <returns></returns>
        public async Task LoadImageDataAsync()
        {

            // Skips the read when data is already present, for example after the setter. The read
            // needs ImagePath.
            if (!IsImageDataLoaded)
            {
                using (var stream = File.Open(ImagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    byte[] data = new byte[stream.Length];
                    await stream.ReadAsync(data, 0, data.Length);
                    this.ImageData = data;
                }
            }
        }

        public async Task LoadImageDataAsync(Stream stream)
        {
            // The buffer is sized to the stream's whole Length while the read starts at the
            // current position, so the stream should be positioned at its start.
            byte[] data = new byte[stream.Length];
            await stream.ReadAsync(data, 0, data.Length);
            this.ImageData = data;
        }

        public void LoadDofMask()
        {
            // StoredParams is dereferenced without a null check. The mask is looked up only when
            // the stored depth-of-field effect has positive mask dimensions.
            if (StoredParams.DofEffect != null && StoredParams.DofEffect.MaskHeight > 0 && StoredParams.DofEffect.MaskWidth > 0)
            {
                byte[] dofMask = JpegExtender.GetCustomMarkerData("MCS.v1\0", ImageData);
                if (dofMask != null)
                {
                    // The marker payload is compressed, so it is decompressed before being
                    // attached to the effect.
                    dofMask = CompressionHelper.Uncompress(dofMask);
                    StoredParams.DofEffect.AddMaskData(dofMask);
                }
            }
        }

        public void LoadColorPopMask()
        {
            // No effect check precedes this lookup, so StoredParams.ColorPopEffect must exist
            // whenever the marker is present.
            byte[] colorPopMask = JpegExtender.GetCustomMarkerData("colorpopData", ImageData);
            if (colorPopMask != null)
            {
                StoredParams.ColorPopEffect.PixelMask = CompressionHelper.Uncompress(colorPopMask);
            }
        }
        #endregion Public methods
        #region Private methods

        /// <summary>
        /// Maps the model image type to the metadata library's type and records it in ImageType.
        /// NotSupported and any other value throw instead.
        /// </summary>
        private Nokia.Metadata.ImageType Convert2MetadataImageType(ImageType imgType)
        {
            switch (imgType)
            {
                case Nokia.CreativeStudio.Model.ImageType.JPEG:
                    this.ImageType = Nokia.CreativeStudio.Model.ImageType.JPEG;
                    return Nokia.Metadata.ImageType.JPEG;
                    
                case Nokia.CreativeStudio.Model.ImageType.PNG:
                    this.ImageType = Nokia.CreativeStudio.Model.ImageType.PNG;
                    return Nokia.Metadata.ImageType.PNG;
                   
                case Nokia.CreativeStudio.Model.ImageType.UNKNOWN:
                    this.ImageType = Nokia.CreativeStudio.Model.ImageType.UNKNOWN;
                    return Nokia.Metadata.ImageType.UNKNOWN;
                    
                case Nokia.CreativeStudio.Model.ImageType.NotSupported:
                default:
                    throw new NotSupportedException("Not supported fileType");
            }
        }

        private Tuple<MasterFileType, string> FindMasterFileFromDisk(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            string highPath = FileManager.FormHighressPath(path);
            string dotOrigPath = FileManager.FormDotOrigPath(path);
            // Both candidate paths are built up front, and a high-res file wins when both exist.
            if (File.Exists(highPath))
            {
                return new Tuple<MasterFileType, string>(MasterFileType.Highress, highPath);
            }

            if (File.Exists(dotOrigPath))
            {
                return new Tuple<MasterFileType, string>(MasterFileType.DotOrig, dotOrigPath);
            }

            return new Tuple<MasterFileType, string>(MasterFileType.None, path);
        }

        private double CalculateAspectRatio(Size image)
        {
            // Divides the longer side by the shorter, so the ratio is at least 1 for positive
            // sizes. For example, 3000x4000 gives 4000 / 3000 ≈ 1.333, the same as 4000x3000.
            if (image.Width >= image.Height)
                return image.Width / image.Height;
            else
                return image.Height / image.Width;
        }

        private void ValidateImageStream(Stream stream)
        {
            // The first two and last two bytes go into one buffer, and each pair is combined
            // big-endian, so bytes 0x12 0x34 give 0x1234.
            byte[] markerBuffer = new byte[4];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(markerBuffer, 0, 2);
            stream.Seek(-2, SeekOrigin.End);
            stream.Read(markerBuffer, 2, 2);


            UInt16 soiMarkerValue = (UInt16)((markerBuffer[0] << 8) | markerBuffer[1]);
            UInt16 eoiMarkerValue = (UInt16)((markerBuffer[2] << 8) | markerBuffer[3]);

            // Throws only when both the start pair and the end pair differ from their expected
            // markers; a stream matching either one passes.
            if (SOI != soiMarkerValue && EOI != eoiMarkerValue)
            {
                throw new UnsupportedFileException("Not supported file");
            }
        }

        private void LoadDataFromMetadata()
        {
            // Reads whatever MetadataService.Initialize last prepared, so this must follow that
            // call, as both constructors do.
            IImageMetadata metadata = MetadataService.GetMetadata();
            this.ImageSize = metadata.ImageSize;
            this.AspectRatio = CalculateAspectRatio(this.ImageSize);

            // Regions missing from the metadata stay null here, and InitializeMasterImageData
            // fills them later.
            if (metadata.CurrentROI != null)
            {
                this.ROI = metadata.CurrentROI.StoredROIToROI();
            }

            if (metadata.OriginalROI != null)
            {
                this.OriginalRegionOfInterest = metadata.OriginalROI.StoredROIToROI();
            }

            this.StoredParams = ImageParamsSerializer.Load(metadata);
        }

        private ImageType GetImageTypeFromNameOrPath(string path)
        {
            // Lower-casing lets ".JPG" and ".Png" match. Any other extension, including ".jpeg",
            // maps to NotSupported.
            string ext = Path.GetExtension(path).ToLower();
            if (ext == ".jpg")
                return ImageType.JPEG;
            if (ext == ".png")
                return ImageType.PNG;
            if (ext == ".dat")
                return ImageType.UNKNOWN;
            return ImageType.NotSupported;
        }

        public string GetPathWithJpgExtension(string imagePath)
        {
            string fileToSavePath = imagePath;
            // Only PNG images get a .jpg path, which matches the conversion of PNG data to JPEG in
            // InitializeMasterImageData. Every other type keeps the given path unchanged.
            if (this.ImageType == ImageType.PNG)
            {
                fileToSavePath = Path.ChangeExtension(fileToSavePath, ".jpg");
            }
            return fileToSavePath;
        }

        #endregion Private methods
    }
}
