namespace Product_Support_Tool
{
    /// <summary>
    /// One service page as read from the radio, and whether its SPC code has been accepted.
    /// </summary>
    public class PageSettings
    {
        public string strPageText { get; set; }
        public uint uPageID { get; set; }
        public uint uPageType { get; set; }
        public bool bPassSPC { get; set; }
    }
}
