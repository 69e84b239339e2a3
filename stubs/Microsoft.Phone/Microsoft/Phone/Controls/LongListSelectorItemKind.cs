// Stands in for the phone's Microsoft.Phone.Controls.LongListSelectorItemKind (Microsoft.Phone.dll).
namespace Microsoft.Phone.Controls
{
    public enum LongListSelectorItemKind
    {
        Item = 0,
        GroupHeader = 1,
        GroupFooter = 2,
        ListHeader = 3,
        ListFooter = 4
    }
}
