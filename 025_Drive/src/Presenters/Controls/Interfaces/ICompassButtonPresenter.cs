using Drive.Controls.Interfaces;
using Drive.Services.Interfaces;
using System;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// The object CompassButtonPresenter as its callers see it.
    /// </summary>
    public interface ICompassButtonPresenter
    {
    }
}
