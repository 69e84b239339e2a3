namespace AlbumUserControlInterface
{
    /// <summary>
    /// An item's dominant colour.
    /// </summary>
    public struct DominantColorData
    {
        public RGBColor RGB;
    }
}
