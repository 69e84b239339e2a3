// Replaces the phone toolkit's Microsoft.Phone.Controls.Primitives.ILoopingSelectorDataSource: the endless list a LoopingSelector shows.
using System;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Primitives
{
    public interface ILoopingSelectorDataSource
    {
        object GetNext(object relativeTo);
        object GetPrevious(object relativeTo);
        object SelectedItem { get; set; }
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}
