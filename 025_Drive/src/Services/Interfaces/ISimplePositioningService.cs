/*
 * Minimal positioning contract: the current position and status, each with a change event that
 * carries the new value, plus Start and Stop.
 */
using System;
using System.Device.Location;
using Drive.FrameworkExtensions;
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface ISimplePositioningService
    {
        event EventHandler<EventArgs<GeoCoordinate>> PositionChanged;
        event EventHandler<EventArgs<PositioningStatus>> StatusChanged;

        GeoCoordinate Position { get; }
        PositioningStatus Status { get; }
        void Start();
        void Stop();
    }
}
