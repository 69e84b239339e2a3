// Stand-in for the phone's Windows.ApplicationModel.Resources.Core.ResourceContext (Windows Runtime).
using System.Collections.Generic;

namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceContext
    {
        public IReadOnlyList<string> Languages { get; set; }
    }
}
