/*
 * Reads and writes image metadata through one static ImageMetadata instance shared by all calls.
 * Initialize or GetValidatedImageName replaces that instance, and GetMetadata hands it out. The
 * write methods use its metadata library to load new image bytes, attach ROI, version and
 * adjustment strings, and store the result to a target stream. GetImageSize walks JPEG segment
 * headers by itself to find the frame size, and some methods build their own library or instance
 * without touching the shared one. Adjustment dictionaries are split into filter, blur,
 * depth-of-field and ColorPop groups, and each group is flattened to a key:value; string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nokia.Metadata.Interface;
using Windows.Foundation;
using System.IO;
using System.Globalization;

namespace Nokia.Metadata
{
    /// <summary>
    /// Metadata related functionalities.
    /// </summary>
    public class MetadataService
    {
        /// <summary>
        /// Standard JPEG marker bytes: every marker is 0xFF followed by a code. Codes 0xC0 through
        /// 0xCF are frame headers except 0xC4, 0xC8 and 0xCC, which GetImageSize excludes.
        /// </summary>
        private const byte JPEG_MARKER_STARTCODE = 0xFF;
        private const byte JPEG_MARKER_SOF0 = 0xC0;
        private const byte JPEG_MARKER_DHT = 0xC4;
        private const byte JPEG_MARKER_JPG = 0xC8;
        private const byte JPEG_MARKER_DAC = 0xCC;
        private const byte JPEG_MARKER_SOF15 = 0xCF;

        private const byte JPEG_MARKER_SOI = 0xD8;
        private const byte JPEG_MARKER_EOI = 0xD9;

        /// <summary>
        /// Size of the two-byte marker itself. Segment lengths stored in the file exclude it, so it
        /// is added back when skipping a segment.
        /// </summary>
        private const int JPEG_MARKER_LENGTH = 2;

        private const int SOF_LENGTH_OFFSET = 2;
        /// <summary>
        /// Offsets counted from the 0xFF byte of a frame header: two marker bytes, two length
        /// bytes, one precision byte, then big-endian height at 5 and width at 7.
        /// </summary>
        private const int SOF_HEIGHT_OFFSET = 5;
        private const int SOF_WIDTH_OFFSET = 7;

        /// <summary>
        /// Written into every file stored by AddMetadataToImageDataWithAdjustments.
        /// </summary>
        private const string VERSION = "V.1.0";

        /// <summary>
        /// Shared by every static method; Initialize and GetValidatedImageName overwrite it, so
        /// whichever ran last decides what GetMetadata returns.
        /// </summary>
        private static ImageMetadata _imageMetadata;

        /// <summary>
        /// Initializes ImageMetadata instance based on give file path and image type.
        /// </summary>
        /// <param name="path">Path from where file is opened.</param>
        /// <param name="type">Type of the image (File type).</param>
        public static void Initialize(string path, ImageType type)
        {
            // An empty path is rejected the same way as a null one.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // The file is opened read-only and other readers are allowed; the stream is disposed
            // as soon as the ImageMetadata constructor returns.
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Initialize(fileStream, type);
            }
        }

        /// <summary>
        /// Initializes ImageMetadata instance based on give stream.
        /// </summary>
        /// <param name="stream">stream that contains the information about image type and will be used for initializing ImageMetaData instance.</param>
        /// <param name="type">Type of the image (File type).</param>
        public static void Initialize(Stream stream, ImageType type)
        {
            // Always read as a normal, non-master file, and the previous shared instance is
            // discarded.
            _imageMetadata = new ImageMetadata(stream, FileType.Normal, type); 
        }

        /// <summary>
        /// Fixes image name ending based on image content.
        /// </summary>
        /// <param name="stream">Stream, which content decides correct name ending.</param>
        /// <param name="imageName">Current name of the image file where wrong ending might be.</param>
        /// <returns>Correct name of the requested file.</returns>
        public static string GetValidatedImageName(Stream stream, string imageName)
        {
            string validatedFilename = imageName;

            // The shared instance is overwritten here and is used only for the PNG check.
            _imageMetadata = new ImageMetadata(stream, FileType.Normal, ImageType.UNKNOWN);
            // Content not recognised as PNG gets .jpg, even if it is neither format.
            // ChangeExtension replaces an existing extension or appends one, so "photo.jpg"
            // holding PNG data becomes "photo.png".
            if (_imageMetadata.HasValidImagePNGStream(stream))
            {
                validatedFilename = Path.ChangeExtension(validatedFilename, ".png");
            }
            else 
            {
                validatedFilename = Path.ChangeExtension(validatedFilename, ".jpg");
            }

            // After this, GetMetadata throws until Initialize is called again.
            _imageMetadata = null;

            return validatedFilename;
        }


        /// <summary>
        /// Returns IImageMetadata interface implementing ImageMetadata instance. Property initialize.
        /// </summary>
        /// <returns>IImageMetadata instance.</returns>
        public static IImageMetadata GetMetadata()
        {
            if (_imageMetadata == null)
            {
                throw new NotInitializedException("Forgot to call Initialize?");
            }

            return _imageMetadata;
        }

        /// <summary>
        /// Returns IMasterImageMetadata interface implementing ImageMetadata instance for Master file.
        /// </summary>
        /// <param name="stream">Stream of the master image.</param>
        /// <returns>IMasterImageMetadata implementing object.</returns>
        public static IMasterImageMetadata GetMetadataInstanceForMasterFile(Stream stream)
        {
            // Builds a separate instance read as a master JPEG; the shared instance used by
            // GetMetadata is left unchanged.
            return new ImageMetadata(stream, FileType.MasterFile, ImageType.JPEG);
        }

        /// <summary>
        /// Raw size of image data
        /// </summary>
        /// <param name="jpegData">Jpeg byte array</param>
        /// <returns>Pixel dimensions of the image.</returns>
        public static Size GetImageSize(byte[] jpegData)
        {
            if (jpegData == null)
            {
                throw new ArgumentNullException("jpegData");
            }

            // A non-null but empty array fails with a format error rather than an argument error.
            if (jpegData.Length == 0)
            {
                throw new UnsupportedFileException("no jpeg data detected");
            }

            if (jpegData[0] != JPEG_MARKER_SOI && jpegData[1] != JPEG_MARKER_SOI)
            {
                throw new UnsupportedFileException("no jpeg data detected");
            }

            // Scanning starts after the two-byte start-of-image marker.
            for (int index = (JPEG_MARKER_LENGTH + 0); index < jpegData.Length; index++)
            {
                // An 0xFF followed by another 0xFF is fill padding, so only the last 0xFF of a run
                // is taken as a marker start.
                if (jpegData[index] == JPEG_MARKER_STARTCODE && jpegData[index + 1] != JPEG_MARKER_STARTCODE)
                {
                    byte marker = jpegData[index + 1];
                    int current_length = JPEG_MARKER_LENGTH;

                    switch (marker)
                    {
                        // A standalone marker with no length field, so only its two bytes are
                        // skipped.
                        case JPEG_MARKER_SOI:
                            current_length = JPEG_MARKER_LENGTH;
                            break;

                        // End of image reached before any frame header, so no size is known.
                        case JPEG_MARKER_EOI:
                            return new Size(0, 0);

                        default:
                            // Big-endian 16-bit segment length, which counts its own two bytes but
                            // not the marker bytes.
                            current_length = ((jpegData[index + 2] << 8) | (jpegData[index + 3])) + JPEG_MARKER_LENGTH;
                            // Frame header found. Example: FF C0 00 11 08 01 E0 02 80 gives height
                            // 0x01E0 = 480 and width 0x0280 = 640, returned as Size(640, 480).
                            if (marker >= JPEG_MARKER_SOF0 && marker <= JPEG_MARKER_SOF15 && marker != JPEG_MARKER_DHT && marker != JPEG_MARKER_JPG && marker != JPEG_MARKER_DAC)
                            {
                                int height = (jpegData[index + SOF_HEIGHT_OFFSET] << 8) | (jpegData[index + SOF_HEIGHT_OFFSET + 1]);
                                int width = (jpegData[index + SOF_WIDTH_OFFSET] << 8) | (jpegData[index + SOF_WIDTH_OFFSET + 1]);
                                return new Size(width, height);
                            }
                            break;
                    }

                    // Minus one because the loop's own increment adds the last byte. Example: at
                    // FF E1 00 10 the length 16 plus 2 gives 18, index grows by 17, and the ++
                    // lands on the next marker 18 bytes later.
                    index += (current_length - 1);
                }
            }

            // The data ended without a frame header or an end marker.
            return new Size(0, 0);

        }

        /// <summary>
        /// Adds metadata to image data
        /// </summary>
        /// <param name="target">Target stream</param>
        /// <param name="imageData">Input image data</param>
        /// <param name="adjustments">Dictionary containing adjustment values in dictionary containing the information about old image. Notice that values needs to be in ascii/latin1 encoding!!!</param>
        /// <param name="sroi">Current ROI</param>
        /// <param name="sroiOrig">Original size ROI</param>
        /// <param name="generateMode">Tell if reframed,original or edited</param>
        public static void AddMetadataToImageDataWithAdjustments(Stream target, byte[] imageData, IReadOnlyDictionary<string, string> adjustments, StoredROI sroi, StoredROI sroiOrig, GenerateEditDetectionMode generateMode)
        {
            //generate edit detectin if wanted
            switch (generateMode)
            {
                // The edit-detection call returns new bytes that replace imageData, so the marked
                // data is what gets stored; None leaves the data untouched.
                case GenerateEditDetectionMode.Original:
                    imageData = Lumia.JpegEditDetectionLibrary.JpegEditDetection.AddEditDetectionCode(imageData, Lumia.JpegEditDetectionLibrary.ActionCodes.Created);
                    break;
                case GenerateEditDetectionMode.Reframed:
                    imageData = Lumia.JpegEditDetectionLibrary.JpegEditDetection.AddEditDetectionCode(imageData, Lumia.JpegEditDetectionLibrary.ActionCodes.Reframed);
                    break;
                case GenerateEditDetectionMode.Edited:
                    imageData = Lumia.JpegEditDetectionLibrary.JpegEditDetection.AddEditDetectionCode(imageData, Lumia.JpegEditDetectionLibrary.ActionCodes.Edited);
                    break;
            }

            // Initialize must have run, because the library of the shared instance is reused for
            // writing.
            MetaDataLibrary.MetaDataLib lib = _imageMetadata.Metadata;
            
            lib.LoadNewImageData(imageData);

            lib.AddCurrentROI(sroi);
            lib.AddOriginalROI(sroiOrig);
            lib.AddVersion(VERSION);
            // adjustments must hold all 19 keys read here and in the Form helpers; a missing key
            // throws KeyNotFoundException before anything is stored.
            lib.AddEffect(adjustments[MetadataKeys.EFFECT_KEY]);
            lib.AddAutoFix(adjustments[MetadataKeys.AUTOFIX_KEY]);
            // Each group is flattened to one string such as "Brightness:0.5;Shadows:0;...".
            lib.AddFilters(ConvertDictionaryToString(FormFiltersDictionary(adjustments)));
            lib.AddBlur(ConvertDictionaryToString(FormBlurDictionary(adjustments)));
            lib.AddDepthOfField(ConvertDictionaryToString(FormDofDictionary(adjustments)));
            lib.AddColorPop(ConvertDictionaryToString(FormColorPopDictionary(adjustments)));
           
            lib.StoreImageAndMetaData(target, true);

        }

        /// <summary>
        /// Adds metadata to image
        /// method can be used in situations where we don't want to add normal metadata but addition must be possible
        /// </summary>
        public static void AddMetadataToImageData(Stream target, byte[] imageData)
        {
            // A fresh library is used when the shared instance has none, but the shared instance
            // itself must still be set. Both paths pass false to the store call, unlike the
            // adjustments path.
            if (_imageMetadata.Metadata == null)
            {
                MetaDataLibrary.MetaDataLib lib = new MetaDataLibrary.MetaDataLib();
                lib.LoadNewImageData(imageData);
                lib.StoreImageAndMetaData(target, false);
            }
            else
            {
                _imageMetadata.Metadata.LoadNewImageData(imageData);
                _imageMetadata.Metadata.StoreImageAndMetaData(target, false);
            }
        }

        public static void UpdateHighressROI(byte[] imageData, Stream target, StoredROI sroi)
        {
            // Uses its own library and ignores the shared instance. It loads the image together
            // with its existing metadata before replacing the ROI.
            MetaDataLibrary.MetaDataLib lib = new MetaDataLibrary.MetaDataLib();
            lib.LoadImageAndMetaData(imageData);
            lib.UpdateHighressFileROI(sroi);
            lib.StoreImageAndMetaData(target, true);
        }

        /// <summary>
        /// Never returns PNG: any stream that fails the JPEG check reports UNKNOWN.
        /// </summary>
        public static ImageFileType GetImageFileTypeFromStream(Stream imageStream)
        {
            if (Nokia.Metadata.Jpeg.JpegHelper.IsValidJpegStream(imageStream))
            {
                return ImageFileType.JPEG;
            }

            return ImageFileType.UNKNOWN;
        }

        /// <summary>
        /// Writes each pair as key:value; in enumeration order, using invariant culture so numeric
        /// values keep a dot decimal separator. For example {Brightness: 0.5, Shadows: 0} becomes
        /// "Brightness:0.5;Shadows:0;", and an empty dictionary gives an empty string.
        /// </summary>
        private static string ConvertDictionaryToString<T>(IReadOnlyDictionary<string, T> dic)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, T> pair in dic)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", pair.Key, ':', pair.Value, ';');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies the five filter values into a new dictionary; the indexer throws if any of them
        /// is absent.
        /// </summary>
        private static IReadOnlyDictionary<string, string> FormFiltersDictionary(IReadOnlyDictionary<string, string> dic)
        {
            Dictionary<string, string> filtersDic = new Dictionary<string, string>();

            filtersDic.Add(MetadataKeys.BRIGHTNESS_KEY, dic[MetadataKeys.BRIGHTNESS_KEY]);
            filtersDic.Add(MetadataKeys.SHADOWS_KEY, dic[MetadataKeys.SHADOWS_KEY]);
            filtersDic.Add(MetadataKeys.COLORTONE_KEY, dic[MetadataKeys.COLORTONE_KEY]);
            filtersDic.Add(MetadataKeys.CLARITY_KEY, dic[MetadataKeys.CLARITY_KEY]);
            filtersDic.Add(MetadataKeys.VIBRANCE_AND_DESATURATION_KEY, dic[MetadataKeys.VIBRANCE_AND_DESATURATION_KEY]);
            return filtersDic;
        }

        /// <summary>
        /// Copies five depth-of-field values; the segmentation mask path and mask keys are not
        /// included.
        /// </summary>
        private static IReadOnlyDictionary<string, string> FormDofDictionary(IReadOnlyDictionary<string, string> dic)
        {
            Dictionary<string, string> dofDic = new Dictionary<string, string>();

            dofDic.Add(MetadataKeys.DOF_LEVEL_KEY, dic[MetadataKeys.DOF_LEVEL_KEY]);
            dofDic.Add(MetadataKeys.DOF_BLUR_MODE, dic[MetadataKeys.DOF_BLUR_MODE]);
            dofDic.Add(MetadataKeys.DOF_WIDTH, dic[MetadataKeys.DOF_WIDTH]);
            dofDic.Add(MetadataKeys.DOF_HEIGHT, dic[MetadataKeys.DOF_HEIGHT]);
            dofDic.Add(MetadataKeys.DOF_PITCH, dic[MetadataKeys.DOF_PITCH]);
            return dofDic;

        }

        /// <summary>
        /// Wraps the single ColorPop entry so it is serialized in the same key:value; form as the
        /// other groups.
        /// </summary>
        private static IReadOnlyDictionary<string, string> FormColorPopDictionary(IReadOnlyDictionary<string, string> dic)
        {
            Dictionary<string, string> colorPopDic = new Dictionary<string, string>();

            colorPopDic.Add(MetadataKeys.COLORPOP_KEYS, dic[MetadataKeys.COLORPOP_KEYS]);
            return colorPopDic;

        }

        /// <summary>
        /// Copies six blur values; the blur area key is not included.
        /// </summary>
        private static IReadOnlyDictionary<string, string> FormBlurDictionary(IReadOnlyDictionary<string, string> dic)
        {
            Dictionary<string, string> blurDic = new Dictionary<string, string>();

            blurDic.Add(MetadataKeys.BLUR_TYPE_KEY, dic[MetadataKeys.BLUR_TYPE_KEY]);
            blurDic.Add(MetadataKeys.BLUR_LEVEL_KEY, dic[MetadataKeys.BLUR_LEVEL_KEY]);
            blurDic.Add(MetadataKeys.BLUR_X_KEY, dic[MetadataKeys.BLUR_X_KEY]);
            blurDic.Add(MetadataKeys.BLUR_Y_KEY, dic[MetadataKeys.BLUR_Y_KEY]);
            blurDic.Add(MetadataKeys.BLUR_WIDTH_KEY, dic[MetadataKeys.BLUR_WIDTH_KEY]);
            blurDic.Add(MetadataKeys.BLUR_HEIGHT_KEY, dic[MetadataKeys.BLUR_HEIGHT_KEY]);
            return blurDic;
        }
    }
}
