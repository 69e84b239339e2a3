/*
 * String constants shared across the model. They include storage and settings keys for the image
 * path and name, editing history, adjustments, region of interest, mask and color pop data, and
 * recently edited pictures. They also include query-string fragments used to recognize how the app
 * was launched. Constants ending in '=' hold a parameter name plus its separator, so a value
 * follows them directly in a query string.
 */
using System;

namespace Nokia.CreativeStudio.Model
{
   public static class Keys
    {
        /// <summary>
        /// The header constant ends with a null character, which is part of the string and so of
        /// any comparison made with it.
        /// </summary>
        public const string DOF_HEADER = "MCS.v1\0";
        public const string ISOLATEDSTORAGE_IMAGE_FILE = "imageData";
        public const string EDITING_HISTORY_KEY = "editingHistory";
        public const string IMAGE_PATH_KEY = "imagePath";
        public const string IMAGE_ADJUST_KEY = "ImageAdjust";
        public const string IMAGE_NAME_KEY = "imageName";
        public const string IMAGE_CURRENT_ROI = "ImageCurrentRoi";
        public const string LAUNCH_TYPE_KEY = "Type";
        public const string EDIT_MODE_KEY = "EditMode";
        public const string PHOTOLIB_KEY="PhotoLib";
        public const string DOF_MASK = "dofMask";
        public const string COLORPOP_DATA = "colorpopData";
        public const string LatestEditedPictures = "LatestEditedPictures";
        // Uri parameter keys
        public const string FILE_ID_KEY = "FileId";
        public const string FILE_PATH_KEY = "FilePath";
        public const string FILE_ID_QUERY_STRING_KEY = "FileId=";
        // Deep linking uri parameter keys
        public const string LUMIA_APP_EDIT_QUERY_STRING_KEY = "token=";
        public const string LUMIA_APP_RICH_MEDIA_EDIT_QUERY_STRING_KEY = "Action=RichMediaEdit";
        // For Photo Hub or Panorama app environment
        public const string PHOTOS_OR_PANORAMA_APP_EDIT_QUERY_STRING_KEY = "Action=EditPhotoContent";
        public const string FILE_NAME_QUERY_STRING_KEY = "FileName=";
    }
}
