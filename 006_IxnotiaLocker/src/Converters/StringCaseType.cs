namespace Ixnotia.Locker.Converters
{
    /// <summary>
    /// Determines how the data is to be passed to the UOM and index generation methods.
    /// </summary>
    public enum StringCaseType
    {
        /// <summary>
        /// Forces the data to lower case.
        /// </summary>
        Lowercase,

        /// <summary>
        /// Forces the data to upper case.
        /// </summary>
        Uppercase,

        /// <summary>
        /// Performs the same sentence casing operation that the APIs perform.
        /// </summary>
        Caps
    }
}
