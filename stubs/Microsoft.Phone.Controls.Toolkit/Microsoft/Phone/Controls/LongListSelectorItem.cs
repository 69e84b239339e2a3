// Replaces the phone toolkit's Microsoft.Phone.Controls.LongListSelectorItem: the wrapper a toolkit long list
// selector set as an item container's DataContext, holding the data item it shows.
namespace Microsoft.Phone.Controls
{
    public class LongListSelectorItem
    {
        public object Item { get; set; }
    }
}
