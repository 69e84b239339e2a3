/*
 * Supplies sample marketing tiles for the XAML designer only. At run time the constructor adds
 * nothing, so the collection starts empty and the caller must add real tiles.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace dorledex.CustomControls
{
    public class MarketingTileCollection : ObservableCollection<MarketingTile>
    {
        public MarketingTileCollection()
        {
            // IsInDesignTool is true only when a design tool hosts the control. This lets the
            // designer preview a filled layout without these entries appearing in a running app.
            if (DesignerProperties.IsInDesignTool)
            {
                // Each tile takes three strings, and the third is an image URL. Six tiles are
                // added in this order, which is the order any bound list shows them.
                Add(new MarketingTile("The Daily Show", "Current Events & Pop Culture News, Comedy & Fake News", "http://i2.fc-img.com/fc03img/Comcast_CIM_Prod_Fancast_Image/94/148/1316182503239_ThedailyShow_2048x1024_640_320.jpg"));
                Add(new MarketingTile("Say Yes to the Dress", "In Say Yes to the Dress, staff members of premier bridal salon Kleinfeld in NYC help brides-to-be find the perfect wedding dress.", "http://www-static.weddingbee.com/wp-content/uploads/2010/10/25/2010-051.jpg"));
                Add(new MarketingTile("Free in T-Mobile Stores", "Two day only: All smartphones are FREE in T-Mobile stores! Hurry - supplies are limited.", "http://androidspin.com/wp-content/uploads/2011/02/container1-background-650x338.jpg"));
                Add(new MarketingTile("Keeping Up With the Kardashians", "Keeping Up with The Kardashians: Keeping Up with the Kardashians takes viewers inside the hectic lives of Hollywood's modern-day Brady Bunch.", "http://cdn.techpp.com/wp-content/uploads/2010/08/kuwtk5-returns-august-2010.jpg"));
                Add(new MarketingTile("Arthur Christmas", "2 Billion presents delivered in 1 night, Arthur Christmas, It takes a family.", "http://media.zenfs.com/en-GB/blogs/ukiemovies/arthurblog.jpg"));
                Add(new MarketingTile("Hawaii FIVE-O", "Pahele - McGarrett and the Five-0 search for a busload of kidnapped school children as well as the people responsible.", "http://www.onlinetvcast.com/upload/shows/show_166_thumbForVideoPanel.jpg"));
            }
        }
    }
}
