namespace Product_Support_Tool.Resources
{
    /// <summary>
    /// The app's string resources; the pages name this namespace but take no string from it.
    /// </summary>
    public class AppResources
    {
    }
}
