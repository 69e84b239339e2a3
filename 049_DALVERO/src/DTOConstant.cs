/*
 * Shared string constants: a date format with milliseconds and a UTC offset, a placeholder image
 * path, and a cache folder name.
 */
namespace DALVERO
{
    static class DTOConstant
    {
        public const string date_format_prod = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";
        public const string Child_Placeholder_Image = "\\Assets\\Images\\child_placeholder_img.png";
        public const string CachedImageFolder = "CachedImageFolder";
    }

}
