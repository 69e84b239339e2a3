namespace com.tortatra.utils
{
    /// <summary>
    /// Base64 encoding to ASCII bytes, as the HTTP authentication headers carry it.
    /// </summary>
    public static class Base64
    {
        public static byte[] encodeBase64(byte[] a_Data)
        {
            return System.Text.Encoding.ASCII.GetBytes(System.Convert.ToBase64String(a_Data));
        }
    }
}
