using System;
using System.Device.Location;
using Microsoft.Phone.Maps.Controls;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.UIComponents;
using Nokia.Maps.UIComponents.InfoBubble.Data;
using Nokia.Maps.UIComponents.LiveSight;

namespace Nokia.Maps.Navigation
{
    /// <summary>The kinds of messages that pages hand each other; a page is paired with one kind.</summary>
    public enum NavigationMessageType
    {
        ViewMap,
        ViewFTU,
        EnterDirectionsMode,
        ViewCollections,
        ViewPlaces,
        Venue
    }

    /// <summary>
    /// What a navigation carries to the page it opens. The message for the next page is Current; the page takes
    /// it on arrival.
    /// </summary>
    public class NavigationMessage
    {
        public NavigationMessage(NavigationMessageType messageType)
        {
            MessageType = messageType;
            Tracking = true;
        }

        public static NavigationMessage Current { get; set; }

        public NavigationMessageType MessageType { get; private set; }

        public object MessageData { get; set; }

        /// <summary>Whether the map follows the user's position.</summary>
        public bool Tracking { get; set; }
    }

    /// <summary>The first-time usage screen, and the page to go to once it is accepted (MessageData).</summary>
    public class FTUNavigationMessage : NavigationMessage
    {
        public FTUNavigationMessage(Uri redirectPath)
            : base(NavigationMessageType.ViewFTU)
        {
            MessageData = redirectPath;
        }
    }

    /// <summary>A map view: its centre or bounding box, the places to pin and the bubble to open.</summary>
    public class MapNavigationMessage : NavigationMessage
    {
        public MapNavigationMessage(NavigationMessageType messageType)
            : base(messageType)
        {
            ShowPin = true;
        }

        public GeoCoordinate Center { get; set; }
        public double? ZoomLevel { get; set; }
        public LocationRectangle BoundingBox { get; set; }
        public bool ShowPin { get; set; }
        public string PlaceTitle { get; set; }
        public SearchResult[] Markers { get; set; }
        public InfoBubbleData InfoBubbleData { get; set; }
        public bool OpenInfoBubble { get; set; }
    }

    /// <summary>The main map as left, or at its default position.</summary>
    public class DefaultMapNavigationMessage : MapNavigationMessage
    {
        public DefaultMapNavigationMessage(bool isDefaultPosition)
            : base(NavigationMessageType.ViewMap)
        {
            IsDefaultPosition = isDefaultPosition;
        }

        public bool IsDefaultPosition { get; private set; }
    }

    public class DirectionsNavigationMessage : MapNavigationMessage
    {
        public DirectionsNavigationMessage(NavigationMessageType messageType, SearchResult from, SearchResult to, ExpandableComponentData expandableComponentData)
            : base(messageType)
        {
            From = from;
            To = to;
            ExpandableComponentData = expandableComponentData;
        }

        public SearchResult From { get; private set; }
        public SearchResult To { get; private set; }
        public ExpandableComponentData ExpandableComponentData { get; private set; }
    }

    public class CollectionsNavigationMessage : NavigationMessage
    {
        public CollectionsNavigationMessage()
            : base(NavigationMessageType.ViewCollections)
        {
        }
    }

    public class PlacesNavigationMessage : MapNavigationMessage
    {
        public PlacesNavigationMessage(ExploreResult exploreCategory, Place origin)
            : base(NavigationMessageType.ViewPlaces)
        {
            ExploreCategory = exploreCategory;
            Origin = origin;
        }

        public ExploreResult ExploreCategory { get; set; }
        public Place Origin { get; set; }
        public ArData ArData { get; set; }
    }
}
