/*
 * Describes each recognised file type: a file-name regex whose first group is the base name, the
 * media item type the file belongs to, a format that rebuilds the file name from a base name, and
 * whether a match must sit directly in the camera roll folder. Detection tries the non-default
 * types in order and returns the first that matches; when none match, FirstOrDefault yields the
 * enum's zero value. GetBaseName and GetName reverse each other: "WP_123_Pro__highres.jpg" gives
 * "WP_123_Pro", and "{0}__highres.jpg" turns it back into the same name.
 */
namespace Ixnotia.Locker.WP8.Common
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Windows.Storage;

    public sealed class DeviceMediaItemFileTypeInfo
		{

        /// <summary>
        /// Matches any name, has no name format so GetName returns the bare base name, and is not
        /// tied to the camera roll.
        /// </summary>
        public static readonly DeviceMediaItemFileTypeInfo Default = new DeviceMediaItemFileTypeInfo(DeviceMediaItemTypes.Default, new Regex(@"(.*)"), null, false);	

        public static readonly DeviceMediaItemFileTypeInfo NokiaProCameraJpg =
            new DeviceMediaItemFileTypeInfo(DeviceMediaItemTypes.NokiaProCamera, new Regex(@"^(WP_.*_Pro).jpg$", RegexOptions.IgnoreCase), NokiaProCameraLowResFormat, true);

        public static readonly DeviceMediaItemFileTypeInfo NokiaProCameraJpgOriginal =
            new DeviceMediaItemFileTypeInfo(DeviceMediaItemTypes.NokiaProCamera, new Regex(@"^(WP_.*_Pro).jpg.orig$", RegexOptions.IgnoreCase), NokiaProCameraLowResOriginalFormat, true);

        public static readonly DeviceMediaItemFileTypeInfo NokiaProCameraHighres =
            new DeviceMediaItemFileTypeInfo(DeviceMediaItemTypes.NokiaProCamera, new Regex(@"^(WP_.*_Pro)__highres.jpg$", RegexOptions.IgnoreCase), NokiaProCameraFullResFormat, true);

        public static readonly DeviceMediaItemFileTypeInfo NokiaSmartCameraJpg =
            new DeviceMediaItemFileTypeInfo(DeviceMediaItemTypes.NokiaSmartCamera, new Regex(@"^(WP_.*_Smart).jpg$", RegexOptions.IgnoreCase), NokiaSmartCameraJpgFormat, true);

        public static readonly DeviceMediaItemFileTypeInfo NokiaSmartCameraPackage =
            new DeviceMediaItemFileTypeInfo(DeviceMediaItemTypes.NokiaSmartCamera, new Regex(@"^(WP_.*_Smart).nar$", RegexOptions.IgnoreCase), NokiaSmartCameraPackageFormat, true);

        private const string NokiaProCameraLowResFormat = "{0}.jpg";
        private const string NokiaProCameraLowResOriginalFormat = "{0}.jpg.orig";
        private const string NokiaProCameraFullResFormat = "{0}__highres.jpg";
        private const string NokiaSmartCameraJpgFormat = "{0}.jpg";
        private const string NokiaSmartCameraPackageFormat = "{0}.nar";

        private readonly Regex _regex;
        private readonly bool _cameraRollOnly;
        private readonly string _nameFormat;

        private char[] _directorySplitter = new[] { Path.DirectorySeparatorChar };

        private DeviceMediaItemFileTypeInfo(
            DeviceMediaItemTypes mediaItemType,
            Regex regex,
            string nameForamat,
            bool cameraRollOnly)
        {
            // The regex is needed by every match and by base-name extraction, while the name
            // format may be null.
            if (regex == null)
            {
                throw new ArgumentNullException("regex");
            }
            MediaItemType = mediaItemType;
            _regex = regex;
            _cameraRollOnly = cameraRollOnly;
            _nameFormat = nameForamat;
        }

        public static DeviceMediaItemFileTypes GetDeviceMediaItemFileType(IStorageItem file)
        {
            return GetDeviceMediaItemFileType(file.Path);
        }

        public static DeviceMediaItemFileTypes GetDeviceMediaItemFileType(string filePath)
        {
            return DeviceMediaItemFileTypeExensions.NonDefault().FirstOrDefault(fileType => fileType.GetInfo().IsMatch(filePath));
        }

        public bool IsMatch(StorageFile file)
        {
            return IsMatch(file.Path);
        }

        public bool IsMatch(string filePath)
        {
            // Camera-roll-only types also require the file's immediate parent folder to have the
            // name of KnownFolders.CameraRoll.
            if (_cameraRollOnly)
            {
                var directoryPath = Path.GetDirectoryName(filePath);
                var lastIndex = directoryPath.LastIndexOf(Path.DirectorySeparatorChar);
                // Takes the last segment of the directory path, so "...\Pictures\Camera Roll"
                // gives "Camera Roll"; with no separator, lastIndex is -1 and the whole string is
                // used.
                var directoryName = directoryPath.Substring(lastIndex + 1, directoryPath.Length - lastIndex - 1);
                if (directoryName != KnownFolders.CameraRoll.Name)
                {
                    return false;
                }
            }

            // Only the file name is tested against the pattern, not the directory part.
            var fileName = Path.GetFileName(filePath);
            return IsFileNameOnlyMatch(fileName);
        }

        public bool IsFileNameOnlyMatch(string fileName)
        {
            return _regex.IsMatch(fileName);
        }

        public DeviceMediaItemTypes MediaItemType { get; private set; }

        public string GetName(DeviceMediaItem mediaItem)
        {
            // Null or empty format, as in Default, means the stored name is the base name itself.
            if (String.IsNullOrEmpty(_nameFormat))
            {
                return mediaItem.BaseName;
            }
            return String.Format(_nameFormat, mediaItem.BaseName);
        }

        public string GetBaseName(string fullName)
        {
            // Group 1 is the base-name capture; a non-matching name yields an empty string.
            return _regex.Match(fullName).Groups[1].Value;
        }
    }
}
