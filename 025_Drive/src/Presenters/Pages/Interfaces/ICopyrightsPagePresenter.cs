using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System;
using System.Net.NetworkInformation;
using System.Windows;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object CopyrightsPagePresenter as its callers see it.
    /// </summary>
    public interface ICopyrightsPagePresenter
    {
        void NavigateToSRTMSite();
        void NavigateToOnPlanetarySite();
        void NavigateToNavInfoSite();
        void NavigateToNavTeqSite();
        void NavigateToOpenSourcePage();
    }
}
