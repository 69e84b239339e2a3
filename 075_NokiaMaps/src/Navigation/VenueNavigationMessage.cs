/*
 * Serializable navigation message for the venue page. On top of the map list message state, it
 * holds the building identifier and the selected space, its center, category and pivot index.
 */
using System.Device.Location;
using System.Runtime.Serialization;
using Nokia.Maps.OneWorld.Venue.Dto;
using Nokia.Maps.OneWorld.Venue.ViewModels;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.UIComponents;

namespace Nokia.Maps.Navigation
{
    /// <summary>
    /// Registers these concrete types with the data contract serializer, so members declared by
    /// interface or base type, such as SelectedSpace, can be written and read back.
    /// </summary>
    [KnownType(typeof(FloorFacility))]
    [KnownType(typeof(Facility))]
    [KnownType(typeof(Space))]
    [DataContract(Name = "VenueNavigationMessage")]
    public class VenueNavigationMessage : MapListNavigationMessage
    {
        /// <summary>
        /// Leaves all venue fields unset. The venue URI mapper fills in only BuildingId after using
        /// this constructor.
        /// </summary>
        public VenueNavigationMessage(ExpandableComponentData expandableComponentData = null)
            : base(NavigationMessageType.Venue, null, expandableComponentData)
        { }

        public VenueNavigationMessage(string buildingId, ISpace selectedSpace, 
            GeoCoordinate selectedCenter, Category selectedCategory, int selectedPivotIndex,
            ExpandableComponentData expandableComponentData)
            : base(NavigationMessageType.Venue, null, expandableComponentData)
        {
            this.BuildingId = buildingId;
            this.SelectedSpace = selectedSpace;
            this.SelectedCenter = selectedCenter;
            this.SelectedCategory = selectedCategory;
            this.SelectedPivotIndex = selectedPivotIndex;
        }

        [DataMember(Name = "building")]
        public string BuildingId { get; set; }

        [DataMember(Name = "space")]
        public ISpace SelectedSpace { get; set; }

        [DataMember(Name = "spaceCenter")]
        public GeoCoordinate SelectedCenter { get; set; }

        [DataMember(Name = "category")]
        public Category SelectedCategory { get; set; }

        [DataMember(Name = "selectedpivot")]
        public int SelectedPivotIndex { get; set; }
    }
}
