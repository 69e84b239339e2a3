using Drive.FrameworkExtensions;
using System;
using System.Linq;
using ContentType = Nokia.Maps.OneWorld.Flows.ContentType;
using TrafficFlow = Nokia.Maps.OneWorld.Flows.TrafficFlow;

namespace Drive.Pages.MapOptions.Interfaces
{
    /// <summary>
    /// The page TrafficFlowsSettingsPage as its callers see it.
    /// </summary>
    public interface ITrafficFlowsSettingsPage : Drive.FrameworkExtensions.IPage
    {
    }
}
