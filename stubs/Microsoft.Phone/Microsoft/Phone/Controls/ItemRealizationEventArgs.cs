// Stands in for the phone's Microsoft.Phone.Controls.ItemRealizationEventArgs (Microsoft.Phone.dll).
using System;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class ItemRealizationEventArgs : EventArgs
    {
        public ItemRealizationEventArgs(ContentPresenter container, LongListSelectorItemKind itemKind)
        {
            Container = container;
            ItemKind = itemKind;
        }

        public ContentPresenter Container { get; private set; }

        public LongListSelectorItemKind ItemKind { get; private set; }
    }
}
