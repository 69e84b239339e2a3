/*
 * Splash page that waits two seconds after being built, then asks the navigation service from
 * VMLocator to open the initial page and then to remove the history.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.ViewModels.Base;
using System.Threading.Tasks;

namespace Telnezo.Pages
{
    public partial class ExtendedSplashScreen : PageBasedView
    {
        public ExtendedSplashScreen()
        {
            this.InitializeComponent();
            this.SplashTask();
        }

        private async void SplashTask()
        {
            // Because the method is async void, the constructor starts the delay and returns at
            // once, so the page shows while the wait runs.
            await Task.Delay(TimeSpan.FromSeconds(2));
            VMLocator.Instance.Resolve<INavigationService>().NavigateToInitPage(false);
            VMLocator.Instance.Resolve<INavigationService>().RemoveHistory();
        }

    }
}
