/*
 * Data-contract link with href, type, title, id and icon URL, plus a runtime icon object. That
 * ManagedIconInfo is excluded from serialization and is rebuilt on first read from the
 * SerializedIcon string through the places API.
 */
namespace Nokia.Maps.Services.Entities.Place
{
    using System.Runtime.Serialization;
    using Nokia.Maps.Extensions;

    /// <summary>
    /// Represents a link
    /// </summary>
    [DataContract(Name = "Link")]
    public class Link
    {
        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "title")]
        public virtual string Title { get; set; }

        [DataMember(Name= "id")]
        public string Id { get; set; }

        [DataMember(Name= "icon")]
        public string IconUrl { get; set; }

        [IgnoreDataMember]
        public ManagedIconInfo Icon
        { 
            get
            {
                // Try to restore the icon through present serialized state.
                // Note: property restore could happen after the deserialization.
                if (icon == null && !string.IsNullOrEmpty(SerializedIcon) && PlaceService.Current.PlacesApi != null)
                {
                    icon = PlaceService.Current.PlacesApi.Icons.RestoreIconInfo(SerializedIcon);
                }
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        private ManagedIconInfo icon;

        /// <summary>
        /// Returns the cached field without attempting restoration, so it can be null where Icon
        /// would not be.
        /// </summary>
        [IgnoreDataMember]
        public ManagedIconInfo ManagedIcon
        {
            get { return icon; }
        }

        [DataMember(Name="serializedRequest")]
        public string SerializedRequest { get; set; }

        [DataMember(Name = "serializedIcon")]
        public string SerializedIcon { get; set; }
    }
}
