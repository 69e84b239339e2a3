/*
 * Serializable navigation message that opens the guide view of a place, carrying the place, the
 * index of the item to select and optional editorial content to show first.
 */
using System.Runtime.Serialization;
using Nokia.Maps.Services.Entities.Place;

namespace Nokia.Maps.Navigation
{
    [DataContract(Name = "GuideNavigationMessage")]
    public class GuideNavigationMessage : NavigationMessage
    {
        /// <summary>
        /// The index defaults to zero and the prime content to null.
        /// </summary>
        public GuideNavigationMessage(Place place, int selectedIndex = 0, EditorialContent primeContent = default(EditorialContent))
            : base(NavigationMessageType.PlaceGuide)
        {
            Place = place;
            PrimeContent = primeContent;
            SelectedIndex = selectedIndex;
        }

        [DataMember(Name = "place")]
        public Place Place { get; set; }

        [DataMember(Name = "primecontent")]
        public EditorialContent PrimeContent { get; set; }

        [DataMember(Name = "selectedindex")]
        public int SelectedIndex { get; set; }
    }
}
