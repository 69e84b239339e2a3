// Stands in for the phone's System.ComponentModel.SortDescriptionCollection (Silverlight's System.Windows.dll).
using System.Collections.ObjectModel;

namespace System.ComponentModel
{
    public class SortDescriptionCollection : ObservableCollection<SortDescription>
    {
    }
}
