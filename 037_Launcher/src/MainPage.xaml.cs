/*
 * Reads the DialString query parameter on navigation, trims it and asks Mapper.MatchDialCode for a
 * relative page path, then navigates to that path or terminates the application. A missing or
 * blank code, or a result that is null, blank or not a well-formed relative URI, ends the app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace Launcher
{
    public partial class MainPage : PhoneApplicationPage
    {
       
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string dialString;
            if (NavigationContext.QueryString.TryGetValue("DialString", out dialString) && !string.IsNullOrWhiteSpace(dialString))
            {
                string xamlPath = Mapper.MatchDialCode(dialString.Trim());

                if (!string.IsNullOrWhiteSpace(xamlPath) && Uri.IsWellFormedUriString(xamlPath, UriKind.Relative))
                {
                    // This marker path means MatchDialCode already started another app, so the
                    // page stays put and the app is not terminated.
                    if (!xamlPath.Equals("/LaunchedExternalApplication"))
                    {
                        this.NavigationService.Navigate(new Uri(xamlPath, UriKind.Relative));
                    }
                }
                else
                {
                    Application.Current.Terminate();
                    return;
                }
            }
            else
            {
                Application.Current.Terminate();
            }
        }
    }
}
