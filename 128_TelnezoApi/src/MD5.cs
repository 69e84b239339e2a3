using System.Text;

namespace Telnezo.Api
{
    /// <summary>
    /// The hash that the client sends in place of a password: MD5 of its UTF-8 bytes (056's MD5Core), in lowercase hex.
    /// </summary>
    public static class MD5
    {
        public static string GetHashString(string value)
        {
            var text = new StringBuilder();
            foreach (byte b in MD5Core.GetHash(Encoding.UTF8.GetBytes(value ?? string.Empty)))
            {
                text.Append(b.ToString("x2"));
            }
            return text.ToString();
        }
    }
}
