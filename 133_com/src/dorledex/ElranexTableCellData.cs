namespace dorledex
{
    /// <summary>
    /// The base of a table row's cell data: the row's index and template, and whether the cell's
    /// element handlers are already attached. A template's cell type adds one property per column.
    /// </summary>
    public class ElranexTableCellData
    {
        public int index;
        public string template;
        public bool handlersSet;
    }
}
