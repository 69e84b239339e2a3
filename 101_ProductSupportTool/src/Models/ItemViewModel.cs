namespace Product_Support_Tool
{
    /// <summary>
    /// One item of a group, with its type, access attribute and option count as the radio gives them.
    /// </summary>
    public class ItemViewModel
    {
        public string strItemText { get; set; }
        public string strItemValue { get; set; }
        public uint uItemType { get; set; }
        public uint uItemAttr { get; set; }
        public uint uItemOptionCount { get; set; }
    }
}
