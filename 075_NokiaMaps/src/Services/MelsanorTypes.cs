using System;
using System.Threading.Tasks;

namespace Nokia.Maps.Services
{
    /// <summary>The requests to the app's services, as their results and events name them.</summary>
    public enum CommunicationRequestType
    {
        Unknown,
        GetPlacesNearby,
        GetRecommendedPlaces,
        GetSearchPlaces,
        GetPlaceSuggestions,
        GetAroundMePlaces,
        NotSignedIn,
        SyncCompleted,
        FavoritesUpdated,
        FavoritesSynchronized,
        CollectionsUpdated,
        CollectionsSynchronized,
        CollectionsRetrieved,
        CollectionRenamed
    }

    public enum MelsanorError
    {
        UnknownError,
        /// <summary>Nothing came back, which is no failure.</summary>
        NotResultted,
        InvalidParameter,
        InternalError,
        AccountConflict,
        SyncAborted,
        SyncTimeout,
        SyncFailed,
        UserNotActivated,
        UserNotFound,
        UserTokenInvalid,
        UserCollectionNotFound,
        NotInList
    }

    /// <summary>The outcome of a request to the sync service: what it was, whether it failed, and its data.</summary>
    public class MelsanorResultArgs : EventArgs
    {
        public MelsanorResultArgs(CommunicationRequestType requestType, bool failed, object data, MelsanorError errorType)
        {
            RequestType = requestType;
            Failed = failed;
            Data = data;
            ErrorType = errorType;
        }

        /// <summary>A result whose error is NotResultted (nothing came back) has not failed.</summary>
        public MelsanorResultArgs(CommunicationRequestType requestType, object data, MelsanorError errorType)
            : this(requestType, errorType != MelsanorError.NotResultted, data, errorType)
        {
        }

        public MelsanorResultArgs(CommunicationRequestType requestType, MelsanorError errorType)
            : this(requestType, true, null, errorType)
        {
        }

        public CommunicationRequestType RequestType { get; private set; }
        public bool Failed { get; set; }
        public object Data { get; private set; }
        public MelsanorError ErrorType { get; private set; }

        public object Result
        {
            get { return Data; }
        }

        public bool IsSuccess
        {
            get { return !Failed; }
            set { Failed = !value; }
        }
    }

    /// <summary>Syncing the user's collections and favourites with the service.</summary>
    public interface IMelsanorManager
    {
        Task<bool> WaitSync(bool forceListUpdate);

        void WaitUpdateCollectionsAndFavoritesDictsAsync();
    }
}
