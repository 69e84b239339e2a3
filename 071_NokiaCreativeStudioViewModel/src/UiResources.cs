namespace Nokia.CreativeStudio.ViewModel
{
    /// <summary>
    /// The keys of the theme colours the app uses: the application bar in the phone's chrome colours, and the depth of
    /// field's strokes in the foreground (white) and background (black) colours that its segmentation starts from.
    /// </summary>
    public static class UiResources
    {
        public const string ApplicationBarForegroundKey = "PhoneForegroundColor";

        public const string ApplicationBarBackgroundKey = "PhoneChromeColor";

        public const string DepthOfFieldForegroundScribbleColor = "PhoneForegroundColor";

        public const string DepthOfFieldBackgroundScribbleColor = "PhoneBackgroundColor";
    }
}
