using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;
using System;
using System.Windows;
using System.Windows.Navigation;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object UnitsSettingsPagePresenter as its callers see it.
    /// </summary>
    public interface IUnitsSettingsPagePresenter
    {
    }
}
