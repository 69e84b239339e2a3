namespace com.tortatra.util
{
    /// <summary>
    /// The platform helpers that the service parameters read values with.
    /// </summary>
    public static class PlatformLib
    {
        public static class Boolean
        {
            /// <summary>True when the text is "true" in any case; any other text, or null, is false.</summary>
            public static bool parseBoolean(string a_Value)
            {
                return "true".Equals(a_Value, System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
