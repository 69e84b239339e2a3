namespace Product_Support_Tool
{
    /// <summary>
    /// One group of a service page, as listed by GroupList.
    /// </summary>
    public class GroupViewModel
    {
        public string strGroupText { get; set; }
        public string strGroupID { get; set; }
    }
}
