/*
 * Lists the navigation kinds: new, back, forward, refresh and reset.
 */
using System;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.Common.Model.EventArgs
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
        Reset
    }
}
