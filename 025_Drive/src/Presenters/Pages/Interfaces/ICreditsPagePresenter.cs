using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Navigation;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object CreditsPagePresenter as its callers see it.
    /// </summary>
    public interface ICreditsPagePresenter
    {
    }
}
