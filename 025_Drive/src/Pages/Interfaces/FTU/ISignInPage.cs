using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page SignInPage as its callers see it.
    /// </summary>
    public interface ISignInPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<EventArgs> NextButtonClick;
        event EventHandler<EventArgs> SignInButtonClick;
        string PageTitleText { set; }
        void SetSignedOutState();
        void SetSignedInState(string userEmail);
        void ShowDialog(Dialog dialog);
    }
}
