using Drive.Controls.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// The object RouteOptionsPreviewPresenter as its callers see it.
    /// </summary>
    public interface IRouteOptionsPreviewPresenter
    {
        void UpdateSettings();
        void SaveStateTo(IDictionary<string, object> state);
        void LoadStateFrom(IDictionary<string, object> state);
    }
}
