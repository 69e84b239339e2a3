using System.Collections.Generic;

namespace Product_Support_Tool
{
    /// <summary>
    /// The page list is static, so every GlobalPageSettings instance returns the same list.
    /// </summary>
    public class GlobalPageSettings
    {
        public List<PageSettings> Get_PageSettings()
        {
            return pagesettings;
        }

        public static List<PageSettings> pagesettings = new List<PageSettings>();
    }
}
