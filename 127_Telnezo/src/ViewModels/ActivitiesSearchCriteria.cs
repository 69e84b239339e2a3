/*
 * Chooses whose activities to show; each value carries a localized description key.
 */
using Telnezo.DataSources;

namespace Telnezo.ViewModels
{
    public enum ActivitiesSearchCriteria
    {
        [LocalizedDescription("SelfText")]
        Self = 0,
        [LocalizedDescription("FolloweesText")]
        Followees = 1
    }
}
