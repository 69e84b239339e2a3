using System;
using System.Collections.Generic;
using Nokia.Maps.Services.Analytics;

namespace Nokia.Maps
{
    /// <summary>Marks a type whose member names are kept as written (the analytics log them by name).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DontObfuscateAttribute : Attribute
    {
    }
}

namespace Nokia.Maps.Services.Events
{
    /// <summary>An analytics event: its parameters (keys of the analytics' enums), kind and activity.</summary>
    public class AnalyticsEventArgs : EventArgs
    {
        public AnalyticsEventArgs(Dictionary<object, object> customParameters)
        {
            CustomParameters = customParameters;
        }

        public Dictionary<object, object> CustomParameters { get; private set; }
        public AnalyticsService.NACActivity EventType { get; set; }
        public string Activity { get; set; }
    }
}

namespace Nokia.Maps.Services.Analytics
{
    /// <summary>The ids that a tracked request carries: the user's, the request's and its context.</summary>
    public class AnalyticsContent
    {
        public AnalyticsContent(string userId, string requestId, string context)
        {
            UserId = userId;
            RequestId = requestId;
            Context = context;
        }

        public string UserId { get; private set; }
        public string RequestId { get; private set; }
        public string Context { get; private set; }
    }

    /// <summary>A tracked request: its query, the results it got, and the rank of the suggestion it came from.</summary>
    public class AnalyticsRequestInfo
    {
        public AnalyticsRequestInfo()
        {
            SuggestionRank = -1;
        }

        public string RequestQuery { get; set; }
        public object Results { get; set; }
        public int SuggestionRank { get; set; }
        public int RequestsThisSession { get; set; }
    }

    /// <summary>What the analytics keep over a tombstone: the page, the startup time and the tracked requests.</summary>
    public class AnalyticsPersistentData
    {
        public string CurrentPageName { get; set; }
        public long StartupTime { get; set; }
        public AnalyticsRequestInfo[] PlaceRequests { get; set; }
        public AnalyticsRequestInfo[] RecommendationRequests { get; set; }
        public AnalyticsRequestInfo AroundMeRequest { get; set; }
        public AnalyticsRequestInfo SearchRequest { get; set; }
        public AnalyticsRequestInfo NearbyRequest { get; set; }
        public AnalyticsRequestInfo SuggestionRequest { get; set; }
        public AnalyticsRequestInfo RouteRequest { get; set; }
        public AnalyticsRequestInfo PlaceRequest { get; set; }
        public AnalyticsRequestInfo UploadPhotoRequest { get; set; }
        public AnalyticsRequestInfo UploadReviewRequest { get; set; }
        public AnalyticsRequestInfo ExploreRequest { get; set; }
        public AnalyticsRequestInfo RevGeoRequest { get; set; }
        public AnalyticsRequestInfo ARActivityInfo { get; set; }
        public double ArPlaybackDuration { get; set; }
    }
}

namespace Nokia.Maps.UIProcess.Commands
{
    /// <summary>A command whose runs the analytics log.</summary>
    public abstract class AnalyticsCommand : BaseCommand
    {
        public event EventHandler<Nokia.Maps.Services.Events.AnalyticsEventArgs> Executed;

        protected void OnExecuted(Nokia.Maps.Services.Events.AnalyticsEventArgs e)
        {
            var handler = Executed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
