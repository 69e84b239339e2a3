namespace ExifLibrary
{
    /// <summary>
    /// Exif field types; each value is the type id written into an IFD field.
    /// Unknown lets SetTagValue choose the type from the value given.
    /// </summary>
    enum ExifType
    {
        Unknown = 0,
        Ascii = 2,
        Short = 3,
        Long = 4,
        Rational = 5,
        Undefined = 7,
        SLong = 9
    }
}
