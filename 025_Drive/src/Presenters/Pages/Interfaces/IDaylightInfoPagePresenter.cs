using Drive.Pages.Debug.Interfaces;
using Drive.Services.Interfaces;
using System;
using System.Security.Cryptography;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object DaylightInfoPagePresenter as its callers see it.
    /// </summary>
    public interface IDaylightInfoPagePresenter
    {
        string Latitude { get; }
        string Longitude { get; }
    }
}
