namespace LorsaRex.Resources
{
    /// <summary>
    /// The app's string table, as LocalizedStrings hands it to bindings; the pages show their own
    /// texts and read none of it.
    /// </summary>
    public class AppResources
    {
    }
}
