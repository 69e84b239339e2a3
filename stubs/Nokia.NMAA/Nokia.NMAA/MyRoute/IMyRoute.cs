// Stands in for the native MyRoute (commute) engine of Nokia.NMAA: what the app and its agent call.
using System;
using System.Collections.Generic;

namespace Nokia.NMAA
{
    public interface IMyRoute
    {
        event EventHandler<MyRouteError> Synchronized;
        event EventHandler<ICommuteCreatedArgs> CommuteCreated;
        event EventHandler<ICommuteCreatedArgs> CommuteCreatedEvent;
        event EventHandler<ITrafficUpdatedArgs> TrafficUpdated;

        void Initialize(string settingsPath);
        void SetMelsanorOptions(string userId, string authorization, string serviceUrl);

        IList<ICommute> Commutes { get; }
        ICommute GetCommuteById(uint id);
        IList<ICommute> GetCommutesStartingNear(IGeoCoordinates position);
        IList<ICommute> SuggestCommutes(IGeoCoordinates position, long time);
        void CreateCommute(IMyPlace start, IMyPlace end, long startTime);
        void CancelCommuteCreation();
        bool DeleteCommute(ICommute commute);

        IList<IMyPlace> GetPlaces();
        MyRouteError CreatePlace(IGeoCoordinates coordinates, string name, string favouriteId, out IMyPlace place);
        void RenamePlace(IMyPlace place, string name);
        void SetPlaceFavourite(IMyPlace place, string favouriteId);
        void DeletePlace(IMyPlace place);

        uint UpdateTraffic(ICommute commute);
        void CancelTraffic(uint requestId);
        bool HasValidTraffic(ICommute commute);
        void Poll();

        void Pull();
        void Push();
        void CancelSync();
        void DeleteRemoteData();
        void DeleteLocalData();
    }
}
