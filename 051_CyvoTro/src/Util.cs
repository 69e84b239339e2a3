using System.IO;


namespace CyvoTro
{
    /// <summary>
    /// Shared helpers (written from the callers: JSONService.fromJSON, LLDataManager's AccountManager).
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The text written as UTF-8 into a stream rewound to its start, ready for a JSON reader;
        /// null for a null or empty text.
        /// </summary>
        public static MemoryStream GetMemoryStreamFromString(string s)
        {
            if (s == null || s.Length == 0)
                return null;
            var ms = new MemoryStream();
            var sw = new StreamWriter(ms);
            sw.Write(s);
            sw.Flush();
            ms.Position = 0;
            return ms;
        }
    }
}
