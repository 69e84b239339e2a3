// Replaces the phone toolkit's Microsoft.Phone.Controls.ListPickerItem: an item of a ListPicker, holding its content.
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class ListPickerItem : ContentControl
    {
    }
}
