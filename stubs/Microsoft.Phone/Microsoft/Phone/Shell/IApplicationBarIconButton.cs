// Stands in for the phone's Microsoft.Phone.Shell.IApplicationBarIconButton (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }
}
