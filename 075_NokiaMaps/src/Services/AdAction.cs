/*
 * Turns an ad's call-to-action response into an action object that, when executed, pings the
 * response's tracking URL and reports an analytics event. Create picks the subclass from the
 * response's Event string and passes the business name only to the directions action. Execute
 * starts a request to the track URL. Then, only if an analytics service exists, it maps the UI
 * placement and action type onto the analytics enums and sends one event. An unmapped placement or
 * type skips the report but not the tracking request.
 */
namespace Nokia.Maps.Services
{
    using System;
    using System.Net;
    using Nokia.Maps.Services.Analytics;
    using Nokia.Maps.Services.Dto.Ads;
    using Nokia.Maps.Services.Events;

    #region Using Directives

    using AdActionType = UIComponents.Ads.AdActionType;
    using AdActionPlacement = UIComponents.Ads.AdActionPlacement;

    #endregion

    public abstract class AdAction
    {
        /// <summary>
        /// Captured once at construction; every Execute call requests this same URL.
        /// </summary>
        private readonly string trackUrl;

        protected AdAction(TeaserCallToActionResponse actionResponse)
        {
            this.trackUrl = actionResponse.TrackUrl;
        }

        public abstract AdActionType ActionType { get; }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Drive" or a null Event reaches the exception
        /// below.
        /// </summary>
        public static AdAction Create(TeaserCallToActionResponse action, string businessName)
        {
            switch (action.Event)
            {
                case "weburl":
                {
                    return new GoToWebAddressAdAction(action);
                }

                case "drive":
                {
                    return new GetDirectionsAdAction(action, businessName);
                }

                case "call":
                {
                    return new CallPhoneAdAction(action);
                }
            }

            throw new ArgumentOutOfRangeException("action", "Unable to convert action.Event to specific action object");
        }

        public virtual void Execute(AdActionPlacement placement)
        {
            // No completion handler is attached and the result is never read, so the request only
            // hits the tracking endpoint; a malformed track URL makes the Uri constructor throw
            // before any analytics step.
            WebClient client = new WebClient();
            client.DownloadStringAsync(new Uri(this.trackUrl));
            if (AnalyticsService.Current != null)
            {
                AnalyticsService.AdActionPlacement placementCode;
                AnalyticsService.AdActionType actionCode;

                switch (placement)
                {
                    case AdActionPlacement.InfoBubbleSecondaryAction:
                        placementCode = AnalyticsService.AdActionPlacement.InfoBubbleSecondaryAction;
                        break;
                    case AdActionPlacement.MapTeaser:
                        placementCode = AnalyticsService.AdActionPlacement.MapTeaser;
                        break;
                    case AdActionPlacement.ListTeaser:
                        placementCode = AnalyticsService.AdActionPlacement.ListTeaser;
                        break;
                    case AdActionPlacement.PageTeaser:
                        placementCode = AnalyticsService.AdActionPlacement.PageTeaser;
                        break;
                    default:
                        // Returning here only skips the analytics event; the tracking request has
                        // already started.
                        return;
                }

                switch (this.ActionType)
                {
                    case AdActionType.Call:
                        actionCode = AnalyticsService.AdActionType.Call;
                        break;
                    case AdActionType.Web:
                        actionCode = AnalyticsService.AdActionType.Web;
                        break;
                    case AdActionType.Directions:
                        actionCode = AnalyticsService.AdActionType.Directions;
                        break;

                    default:
                        return;
                }

                // One event records the activity kind, which action fired and where it was placed.
                var recordedEvent = new System.Collections.Generic.Dictionary<object, object>()
                {
                    { AnalyticsService.NACObjectKeys.Activity, AnalyticsService.NACActivity.AdCallToActionFired },
                    { AnalyticsService.NACLogParameters.AdActionType, actionCode },
                    { AnalyticsService.NACLogParameters.AdActionPlacement,  placementCode }
                };

                AnalyticsService.Current.FireAnalyticsEvent(this, new AnalyticsEventArgs(recordedEvent));
            }
        }
    }
}
