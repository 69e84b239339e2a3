namespace Telnezo.Api.Cache
{
    /// <summary>A text's hash (MD5, hex) for use as a cache key or a file name.</summary>
    public static class ExtensionMethods
    {
        public static string HashString(this string value)
        {
            return MD5.GetHashString(value);
        }
    }
}
