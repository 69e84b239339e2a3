namespace IXNOTIAAppResources
{
    /// <summary>
    /// The app's colours, as #AARRGGBB text (see ColorsUtils).
    /// </summary>
    public static class ColorResources
    {
        public static string TileBackgroundColor { get { return "#FF00A0DC"; } }

        public static string CheckMarkColor { get { return "#FF00A0DC"; } }
    }
}
