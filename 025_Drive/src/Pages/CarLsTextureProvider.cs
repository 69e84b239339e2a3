/*
 * Supplies LiveSight detail textures, drawing a distance-and-title card for bubble markers and
 * passing every other marker to the base provider. When a bubble marker's card is requested, the
 * provider remembers that marker, subscribes to position changes and redraws the card as the user
 * moves. The subscription is dropped when the detail texture is removed.
 */
using System;
using System.Windows;
using Drive.Controls;
using DistanceConverter = Drive.Converters.DistanceConverter;
using Microsoft.Phone;
using System.Device.Location;
using Nokia.Maps.OneWorld;
using Drive.Services.Interfaces;
using Drive.FrameworkExtensions;

namespace Drive.Pages
{
    public class CarLsTextureProvider: LiveSightTextureProvider
    {
        private const float DetailTextureOpacity = 0.85f;

        readonly ISimplePositioningService _positioning;
        private ArItemDetail _carMarkerControl;
        private IMarker _carMarker ;
        private GeoCoordinate _lastLocation;

        public CarLsTextureProvider()
        {
            _positioning = ApplicationContext.Services.SensorsPositionService;
            _carMarkerControl = new ArItemDetail();
        }

        protected override Texture GetDetailTexture(IMarker marker)
        {
            if (marker is BubbleMarker)
            {
                // Stored before subscribing because OnPositionChanged measures the distance to
                // this marker's location.
                _carMarker = marker;
                _lastLocation = _positioning.Position;
                _positioning.PositionChanged += OnPositionChanged;
                // With no known position yet, the distance is left unchanged; OnPositionChanged
                // fills it in once a fix arrives.
                if (_lastLocation != null && !_lastLocation.IsUnknown)
                {
                    double distanceToCar = _lastLocation.GetDistanceTo(_carMarker.Location);
                    _carMarkerControl.Distance = DistanceConverter.ConvertDistance(distanceToCar);
                }
                _carMarkerControl.Title = marker.Title;
                return CreateFrameworkElementTexture(_carMarkerControl, DetailTextureOpacity);
            }

            return base.GetDetailTexture(marker);
        }

        private void OnPositionChanged(object sender, Drive.FrameworkExtensions.EventArgs<GeoCoordinate> e)
        {
            // Redraws only for a known fix that is either the first known one or more than 10
            // metres from the last drawn fix, which limits texture updates while the user stands
            // still.
            if (e.Value != null && !e.Value.IsUnknown && (_lastLocation == null || _lastLocation.IsUnknown || _lastLocation.GetDistanceTo(e.Value) > 10))
            {
                double distanceToCar = e.Value.GetDistanceTo(_carMarker.Location);
                _carMarkerControl.Distance = DistanceConverter.ConvertDistance(distanceToCar);
                _lastLocation = e.Value;
                UpdateDetailsTexture(_carMarker);
            }
        }

        protected override void OnDetailTextureRemoved(IMarker marker)
        {
            _positioning.PositionChanged -= OnPositionChanged;
        }
    }

}
