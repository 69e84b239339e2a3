using System;
using System.Device.Location;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// While the app is used for driving (a session), keeps the last position; when the session stops
    /// (the user leaves the app, or opens the car location page) that position is saved as where the
    /// car is.
    /// </summary>
    public class CarLocationAutoSaverService : ICarLocationAutoSaverService
    {
        private readonly IPositioningService positioning;
        private readonly IMyCarLocationStore store;
        private bool inSession;
        private GeoCoordinate lastPosition;

        public CarLocationAutoSaverService(IPositioningService positioning, IMyCarLocationStore store)
        {
            this.positioning = positioning;
            this.store = store;
            var saved = store.GetCarLocationModel();
            CarLocation = saved.CarLocation;
            LastSaved = saved.LastUpdate;
        }

        public GeoCoordinate CarLocation { get; private set; }
        public DateTime? LastSaved { get; private set; }

        public void StartSession()
        {
            if (inSession) return;
            inSession = true;
            positioning.PositionChanged += OnPositionChanged;
            lastPosition = positioning.Position;
        }

        public void StopSession()
        {
            if (!inSession) return;
            inSession = false;
            positioning.PositionChanged -= OnPositionChanged;
            if (lastPosition == null || lastPosition.IsUnknown) return;
            var model = store.GetCarLocationModel();
            // A new place: its address is found again when the car's location is shown.
            if (!lastPosition.Equals(model.CarLocation))
                model.Address = null;
            model.CarLocation = lastPosition;
            model.LastUpdate = DateTime.Now;
            store.SaveCarDetails(model);
            CarLocation = lastPosition;
            LastSaved = model.LastUpdate;
        }

        private void OnPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            if (e.Value != null && !e.Value.IsUnknown)
                lastPosition = e.Value;
        }
    }
}
