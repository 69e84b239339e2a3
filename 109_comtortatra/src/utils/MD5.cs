namespace com.tortatra.utils
{
    /// <summary>
    /// The MD5 digest of a text's UTF-8 bytes (the SyncML MD5 credentials).
    /// </summary>
    public class MD5
    {
        private readonly string mText;

        public MD5(string a_Text)
        {
            mText = a_Text;
        }

        public byte[] Final()
        {
            return System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(mText));
        }
    }
}
