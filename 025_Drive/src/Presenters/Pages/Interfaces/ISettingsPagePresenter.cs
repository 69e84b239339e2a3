using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Nokia.NMAA;
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object SettingsPagePresenter as its callers see it.
    /// </summary>
    public interface ISettingsPagePresenter
    {
    }
}
