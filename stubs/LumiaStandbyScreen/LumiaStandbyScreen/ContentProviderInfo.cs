// Stands in for the phone's native LumiaStandbyScreen.ContentProviderInfo: an app that draws on the glance screen.
using System;

namespace LumiaStandbyScreen
{
    public sealed class ContentProviderInfo
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
    }
}
