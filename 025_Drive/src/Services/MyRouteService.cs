using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// The commute engine for the app: traffic updates of a commute, and the assistance that follows
    /// the car along a commute's track and tells when it arrives.
    /// </summary>
    public class MyRouteService : IMyRouteService
    {
        private const double ArrivedMetres = 50;
        private readonly IMyRoute myRoute;
        private readonly IPositioningService positioning;
        private readonly DispatcherTimer poll = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private readonly Dictionary<uint, Action<ITrafficUpdatedArgs>> pending = new Dictionary<uint, Action<ITrafficUpdatedArgs>>();
        private readonly List<ITrack> shownTracks = new List<ITrack>();
        private ITrack assistanceTrack;

        public event EventHandler<IAssistanceEnteredArgs> AssistanceEntered;
        public event EmptyEventHandler AssistanceLost;
        public event EventHandler<IAssistanceUpdatedArgs> AssistanceUpdated;
        public event EmptyEventHandler DestinationReached;

        public MyRouteService(IMyRoute myRoute, IPositioningService positioning)
        {
            this.myRoute = myRoute;
            this.positioning = positioning;
            myRoute.TrafficUpdated += OnTrafficUpdated;
            poll.Tick += (s, e) => myRoute.Poll();
        }

        public ICommute AssistanceCommute { get; private set; }
        public uint AssistanceTrackId { get; set; }

        public ICommuteOverview CreateCommuteOverview()
        {
            return new CommuteOverview(myRoute.Commutes);
        }

        public void UpdateTraffic(ICommute commute, Action<DateTime> successCallback, Action<MyRouteError> errorCallback = null, bool forceUpdate = false)
        {
            if (!forceUpdate && myRoute.HasValidTraffic(commute))
            {
                successCallback(commute.LastTrafficUpdate);
                return;
            }
            uint request = myRoute.UpdateTraffic(commute);
            pending[request] = args =>
            {
                if (args.Error == MyRouteError.None) successCallback(DateTime.Now);
                else if (errorCallback != null) errorCallback(args.Error);
            };
            poll.Start();
        }

        public void CancelTrafficUpdate(ICommute commute)
        {
            foreach (var request in pending.Keys.ToList())
                myRoute.CancelTraffic(request);
            pending.Clear();
            poll.Stop();
        }

        public void StartAssistance(ICommute commute, ITrack track)
        {
            AssistanceCommute = commute;
            assistanceTrack = track ?? commute.Tracks.FirstOrDefault();
            AssistanceTrackId = assistanceTrack != null ? assistanceTrack.Id : 0;
            positioning.PositionChanged += OnPositionChanged;
            if (AssistanceEntered != null)
                AssistanceEntered(this, new AssistanceArgs { Commute = commute, Track = assistanceTrack });
        }

        public void StopAssistance()
        {
            positioning.PositionChanged -= OnPositionChanged;
            bool wasAssisting = AssistanceCommute != null;
            AssistanceCommute = null;
            assistanceTrack = null;
            shownTracks.Clear();
            if (wasAssisting && AssistanceLost != null) AssistanceLost();
        }

        public bool ShowTrackInAssistance(ITrack track, TrackOrder order)
        {
            if (shownTracks.Contains(track)) return false;
            shownTracks.Insert(Math.Min((int)order, shownTracks.Count), track);
            return true;
        }

        public bool HideTrackInAssistance(ITrack track)
        {
            return shownTracks.Remove(track);
        }

        public void SetUserPreferredTrackInAssistance(ITrack track)
        {
            assistanceTrack = track;
            AssistanceTrackId = track.Id;
        }

        public IList<ICommute> SuggestCommutes(IGeoCoordinates position, long startTime)
        {
            return myRoute.SuggestCommutes(position, startTime);
        }

        public bool HasValidTraffic(ICommute commute)
        {
            return myRoute.HasValidTraffic(commute);
        }

        private void OnTrafficUpdated(object sender, ITrafficUpdatedArgs e)
        {
            Action<ITrafficUpdatedArgs> done;
            if (pending.TryGetValue(e.RequestId, out done))
            {
                pending.Remove(e.RequestId);
                done(e);
            }
            if (pending.Count == 0) poll.Stop();
        }

        private void OnPositionChanged(object sender, EventArgs<System.Device.Location.GeoCoordinate> e)
        {
            if (AssistanceCommute == null || e.Value == null) return;
            double toEnd = GeoHelper.GetPreciseDistanceBetween(GeoHelper.ToNMAACoordinates(e.Value), AssistanceCommute.End.Coordinates);
            if (AssistanceUpdated != null)
                AssistanceUpdated(this, new AssistanceArgs { Commute = AssistanceCommute, Track = assistanceTrack, DistanceToDestination = toEnd });
            if (toEnd <= ArrivedMetres)
            {
                if (DestinationReached != null) DestinationReached();
                StopAssistance();
            }
        }
    }
}
