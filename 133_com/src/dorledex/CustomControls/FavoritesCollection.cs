/*
 * Holds a fixed set of eight sample favorites. The constructor adds them, so anything bound to a
 * new instance sees the entries at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Phone.Controls;

namespace dorledex.CustomControls
{
    /// <summary>
    /// Because this is an ObservableCollection, later Add or Remove calls raise CollectionChanged,
    /// and bound lists update without a manual refresh.
    /// </summary>
    public class FavoritesCollection : ObservableCollection<Favorite>
    {
        /// <summary>
        /// This runs on every construction, so each new instance gets its own copy of the eight
        /// entries rather than sharing one list.
        /// </summary>
        public FavoritesCollection()
        {
            // Every entry passes the same DateTime and a one-hour TimeSpan. The description string
            // is the same placeholder for all of them, so entries differ only in title and image
            // URL.
            Add(new Favorite("My Favorite Episode of CSI: Miami", "CBS", "http://photos.example/battlestar_galactica.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            Add(new Favorite("My Favorite Episode of CSI: NY", "CBS", "http://tvforbreakfast.com/wp-content/uploads/2010/03/3754904375_d03c527985.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            Add(new Favorite("My Favorite Episode of CSI: Las Vegas", "CBS", "http://cdn.sheknows.com/articles/heroes.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            Add(new Favorite("My Favorite Episode of NCIS", "CBS", "http://ncis.otavo.tv/wp-content/uploads/021111_1343_WatchNCISOn1.png", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            // The next three entries reuse this title, so code must not treat the title as a
            // unique key. The image URL differs in each.
            Add(new Favorite("My Favorite Episode of NCIS: Los Angeles", "CBS", "http://www.pspordie.com/wp-content/uploads/2011/07/d98bb5f89b92faff282898c920b401d5.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            Add(new Favorite("My Favorite Episode of NCIS: Los Angeles", "CBS", "http://blog.example/wp-content/uploads/2011/09/NewGirl_Wallpaper2_ZOOEY_1680x1050.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            Add(new Favorite("My Favorite Episode of NCIS: Los Angeles", "CBS", "http://www.hollywoodchicago.com/sites/default/files/124577_D_1258_pre.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
            Add(new Favorite("My Favorite Episode of NCIS: Los Angeles", "CBS", "http://tvforbreakfast.com/wp-content/uploads/2010/01/matt_smith_doctor__1215943c.jpg", "Expanded Description of this favorite program", new DateTime(2011, 9, 15, 17, 00, 00), new TimeSpan(1, 00, 00)));
        }
    }
}
