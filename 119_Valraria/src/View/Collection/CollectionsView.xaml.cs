/*
 * Reorders the collections pivot so the panel named by the "panItem" query value comes first;
 * other panels keep a fixed order after it, and any other value leaves the XAML order.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.Collections.ObjectModel;

namespace Valraria.View.Collection
{
    public partial class CollectionsView : PhoneApplicationPage
    {
        public CollectionsView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                // The indexer throws when "panItem" is missing; the empty catch swallows that, so
                // the page opens with the default pivot order.
                var panelItem = NavigationContext.QueryString["panItem"];
                var items = MyCollectionsPivot.Items;

                if (panelItem == "MyChannels")
                {
                    // The same three items are cleared and re-added so the requested one is shown
                    // first, e.g. "MyGroups" gives Groups, Channels, Albums.
                    items.Clear();
                    items.Add(MyChannelsPanItem);
                    items.Add(MyAlbumsPanItem);
                    items.Add(MyGroupsPanItem);
                }
                else if (panelItem == "MyGroups")
                {
                    items.Clear();
                    items.Add(MyGroupsPanItem);
                    items.Add(MyChannelsPanItem);
                    items.Add(MyAlbumsPanItem);
                }
            }
            catch
            { 
            }
            
            // Runs after the reorder, including when the query lookup failed.
            base.OnNavigatedTo(e);
        }
    }
}
