/*
 * Reads a JPEG or PNG stream once, at construction, and exposes what it finds as read-only
 * properties: image size, stored regions of interest, rotation, edit-detection state and parsed
 * adjustment settings. JPEG input is loaded into MetaDataLib, size-checked by Validate, and then
 * takes one of two paths. A master file yields only fallback ROIs. A normal file keeps the loaded
 * library, reads ROIs and orientation, parses the adjustment strings, and rewinds the stream for
 * edit detection. PNG input yields only the size, and adjustment parse failures end up in
 * HasParsingError instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using MetaDataLibrary;
using Nokia.Metadata.Interface;
using Nokia.PngParser;
using Windows.Foundation;

namespace Nokia.Metadata
{
    internal class ImageMetadata : IImageMetadata, IMasterImageMetadata
    {
        /// <summary>
        /// Upper bound on width times height in pixels. For example, 8000 by 6000 gives 48,000,000
        /// and is rejected, while 7000 by 5000 gives 35,000,000 and passes.
        /// </summary>
        private const int MaxImageSize = 41000000;

        /// <summary>
        /// Upper bound on either side in pixels, checked separately from the area limit.
        /// </summary>
        private const int MaxImageDimension = 16000;

        #region IMetadata properties

        /// <summary>
        /// This and the three dictionaries below are null when their custom property is missing or
        /// empty, or when parsing failed. Otherwise they hold the pairs built by
        /// ParseStringToDictionary, with decimal commas turned into points.
        /// </summary>
        public Dictionary<string, string> Filters { get; private set; }
        public Dictionary<string, string> BlurValues { get; private set; }
        public Dictionary<string, string> DepthOfFieldValues { get; private set; }
        public Dictionary<string, string> ColorPop { get; private set; }

        public string Effect { get; private set; }
        public Size ImageSize { get; private set; }

        public StoredROI CurrentROI { get; private set; }
        public StoredROI OriginalROI { get; private set; }
        public bool AutoFix { get; private set; }
        public ushort ExifFlag { get; private set; }
        public bool IsRotated { get; private set; }

        public bool HasParsingError { get; private set; }
        public bool ContainsEditDetection { get; private set; }

        #endregion

        /// <summary>
        /// Set only for normal JPEG files; it stays null for master files, PNG and unknown types.
        /// </summary>
        internal MetaDataLib Metadata { get; private set; }

        internal ImageMetadata(Stream stream, FileType type, ImageType imageType)
        {
            // An unknown type builds an object with every property at its default instead of
            // throwing.
            if (imageType == ImageType.UNKNOWN)
            {
                return;
            }
            switch (imageType)
            {
                case ImageType.JPEG:
                    MetaDataLib lib = new MetaDataLib();
                    lib.LoadMetaData(stream);
                    // Throws UnsupportedFileException before any property is set, so an oversized
                    // file never produces a partly filled object.
                    Validate(lib);
                    // Width and height are swapped for EXIF orientations above 4, so this is the
                    // displayed size.
                    ImageSize = MetaDataExtensions.GetImageSize(lib);
                    switch (type)
                    {
                        case FileType.MasterFile:
                            {
                                // Master files use the fallback lookups, which return some ROI
                                // whenever the list has any entry. No adjustments, rotation flag
                                // or edit detection are read for them.
                                CurrentROI = lib.GetHighressROI();
                                OriginalROI = lib.GetHigressOriginalROI();
                                break;
                            }
                        case FileType.Normal:
                            {
                                Metadata = lib;
                                CurrentROI = lib.GetCurrentROI();
                                OriginalROI = lib.GetOriginalROI();
                                // EXIF orientations 5 to 8 involve a quarter turn, which matches
                                // the swap in GetImageSize.
                                IsRotated = lib.GetExifOrientation() > 4;
                                ParseAdjustments(lib);
                                // LoadMetaData has already read through the stream, so it must be
                                // rewound or edit detection would start partway into the file.
                                stream.Seek(0, SeekOrigin.Begin);
                                // True for any detection result other than marker not found.
                                ContainsEditDetection = Lumia.JpegEditDetectionLibrary.JpegEditDetection.Detect(stream) != Lumia.JpegEditDetectionLibrary.JpegEditDetection.EditDetectionResult.EditDetectionMarkerNotFound;
                                break;
                            }
                        default:
                            {
                                throw new NotImplementedException();
                            }
                    }
                    break;
                    
                case ImageType.PNG:
                    // PNG contributes only its dimensions; ROIs, flags and adjustments stay at
                    // their defaults.
                    if (type == FileType.Normal)
                    {
                        PNGParser parser = new PNGParser();
                        var pngData = parser.Parse(stream, ParsingMode.BasicInfo);
                        ImageSize = new Size(pngData.ImageWidth, pngData.ImageHeight);
                        
                    }
                    else
                    {
                        throw new NotSupportedException("PNG as masterfile is not supported");
                    }
                    break;
                default:
                    throw new NotImplementedException("imageType");
            }
        }

        /// <summary>
        /// Uses none of the object's state; the result is PNGParser.Validate's verdict on the
        /// stream.
        /// </summary>
        public bool HasValidImagePNGStream(System.IO.Stream stream)
        {
            PNGParser parser = new PNGParser();
            return parser.Validate(stream);
        }

        #region private methods

        /// <summary>
        /// All or nothing: if any getter or dictionary parse throws, for example on an item without
        /// a colon or a repeated key, every adjustment property is reset and HasParsingError is
        /// set. The size and ROIs already read are kept.
        /// </summary>
        private void ParseAdjustments(MetaDataLib lib)
        {
            try
            {
                var effect = lib.GetEffect();
                // Drops one trailing separator, so "Sepia;" becomes "Sepia"; null passes through
                // unchanged.
                if (effect != null && effect.EndsWith(";"))
                {
                    effect = effect.Substring(0, effect.Length - 1);
                }
                Effect = effect;
                AutoFix = lib.GetAutoFix();
                Filters = ParseStringToDictionary(lib.GetFilters());
                BlurValues = ParseStringToDictionary(lib.GetBlur());
                DepthOfFieldValues = ParseStringToDictionary(lib.GetDepthOfField());
                ColorPop = ParseStringToDictionary(lib.GetColorPop());
            }
            catch
            {
                Effect = null;
                AutoFix = false;
                Filters = null;
                BlurValues = null;
                DepthOfFieldValues = null;
                ColorPop = null;
                HasParsingError = true;
            }
        }

        private void Validate(MetaDataLib lib)
        {
            Size s = MetaDataExtensions.GetImageSize(lib);
            // Limits apply to the displayed size: a file passes only if each side is at most 16000
            // and the area is at most 41,000,000.
            if (s.Height <= 0 && s.Width <= 0 || s.Height > MaxImageDimension || s.Width > MaxImageDimension || s.Height * s.Width > MaxImageSize)
            {
                throw new UnsupportedFileException("Unsupported file size");
            }
        }

        /// <summary>
        /// Turns "a:1,5;b:2;" into {a: "1.5", b: "2"}. Items are split on ';' and empty items
        /// skipped; each item is split on ':' and its first two parts become key and value. Null or
        /// empty text returns null, not an empty dictionary. An item without ':', or a repeated
        /// key, throws.
        /// </summary>
        private static Dictionary<string, string> ParseStringToDictionary(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                var dict = new Dictionary<string, string>();
                var itemList = text.Split(';');
                foreach (var item in itemList)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        var keyAndValue = item.Split(':');
                        var key = keyAndValue[0];
                        var value = keyAndValue[1];
                        if (value.Contains(','))
                        {
                            value = value.Replace(',', '.');
                        }
                        dict.Add(key, value);
                    }
                }
                return dict;
            }
            return null;
        }
        #endregion
    }
}
