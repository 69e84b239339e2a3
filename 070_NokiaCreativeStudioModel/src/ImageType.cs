/*
 * Image formats: JPEG, PNG, unknown or not supported, with fixed values.
 */
namespace Nokia.CreativeStudio.Model
{
   public enum ImageType{
        JPEG  = 0,
        PNG  = 1,
        UNKNOWN=2,
        NotSupported = 3
    }
}
