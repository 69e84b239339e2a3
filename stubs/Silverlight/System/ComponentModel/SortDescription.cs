// Stands in for the phone's System.ComponentModel.SortDescription (Silverlight's System.Windows.dll).
namespace System.ComponentModel
{
    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction) : this()
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; set; }
        public ListSortDirection Direction { get; set; }
    }
}
