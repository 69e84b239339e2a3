// Stands in for the native MyRoute (commute) engine of Nokia.NMAA: the overview of the commutes and
// the assistance on one (which of its tracks the car is on).
using System.Collections.Generic;

namespace Nokia.NMAA
{
    public interface ICommuteOverview
    {
        IList<ICommute> Commutes { get; }
    }

    public class CommuteOverview : ICommuteOverview
    {
        public CommuteOverview(IList<ICommute> commutes)
        {
            Commutes = commutes;
        }

        public IList<ICommute> Commutes { get; private set; }
    }

    public interface IAssistanceEnteredArgs
    {
        ICommute Commute { get; }
        ITrack Track { get; }
    }

    public interface IAssistanceUpdatedArgs
    {
        ICommute Commute { get; }
        ITrack Track { get; }
        /// <summary>Metres to the commute's end.</summary>
        double DistanceToDestination { get; }
    }

    public class AssistanceArgs : IAssistanceEnteredArgs, IAssistanceUpdatedArgs
    {
        public ICommute Commute { get; set; }
        public ITrack Track { get; set; }
        public double DistanceToDestination { get; set; }
    }
}
