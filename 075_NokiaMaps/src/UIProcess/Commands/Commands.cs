using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Nokia.Maps.Navigation;
using Nokia.Maps.Services.Analytics;

namespace Nokia.Maps.UIProcess.Commands
{
    /// <summary>Opens another page of the map context with the message it is to show.</summary>
    public class ContextChangeCommand : BaseCommand
    {
        private readonly string pageUri;
        private readonly NavigationMessage message;

        public ContextChangeCommand(string pageUri, NavigationMessage message, bool keepMapState, AnalyticsService.EntryPoint entryPoint)
        {
            this.pageUri = pageUri;
            this.message = message;
            KeepMapState = keepMapState;
            EntryPoint = entryPoint;
        }

        public bool KeepMapState { get; private set; }

        public AnalyticsService.EntryPoint EntryPoint { get; private set; }

        public override void Execute(object parameter)
        {
            NavigationMessage.Current = message;
            Application.Current.GetRootFrame().Navigate(new Uri(pageUri, UriKind.Relative));
        }
    }

    /// <summary>Runs its action; the offline assets that the app would install first are not part of this fragment.</summary>
    public class OfflineAssetsInstallerCommand : BaseCommand
    {
        private readonly Action action;

        public OfflineAssetsInstallerCommand(Action action)
        {
            this.action = action;
        }

        public override void Execute(object parameter)
        {
            action();
        }
    }

    /// <summary>Opens a web site in the browser: the parameter's address, else the command's own.</summary>
    public class NavigateWebsiteCommand : BaseCommand
    {
        private readonly string url;

        public NavigateWebsiteCommand(string url)
        {
            this.url = url;
        }

        public override void Execute(object parameter)
        {
            string address = parameter as string ?? url;
            if (!string.IsNullOrEmpty(address))
            {
                new WebBrowserTask { Uri = new Uri(address, UriKind.Absolute) }.Show();
            }
        }
    }
}
