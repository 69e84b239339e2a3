/*
 * Serializable navigation message that gives the walk guidance page its destination, a search
 * result that the mapper fills with only a location and an optional title.
 */
using System.Runtime.Serialization;
using Nokia.Maps.Services.Entities.Place;

namespace Nokia.Maps.Navigation
{
    [DataContract(Name = "WalkGuidanceNavigationMessage")]
    public class WalkGuidanceNavigationMessage : NavigationMessage
    {
        public WalkGuidanceNavigationMessage(SearchResult destination) : base(NavigationMessageType.WalkGuidance)
        {
            this.Destination = destination;
        }

        [DataMember(Name = "destination")]
        public SearchResult Destination { get; set; }
    }
}
