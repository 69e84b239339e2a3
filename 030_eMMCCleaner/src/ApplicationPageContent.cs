namespace eMMCCleaner
{
    /// <summary>
    /// The applications page's content, of which MemorySummary reads whether the list of installed apps is ready;
    /// that page is not in this part, so the list is never ready and only the maps summary is refreshed.
    /// </summary>
    internal static class ApplicationPageContent
    {
        internal static bool IsApplicationItemsReady { get; set; }
    }
}
