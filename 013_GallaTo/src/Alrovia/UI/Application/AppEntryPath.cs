using System;
using System.Windows.Navigation;

namespace Alrovia.UI.Application
{
    /// <summary>
    /// How the application was entered (who invoked it) and the command that takes the user where the entry asks.
    /// </summary>
    public class AppEntryPath
    {
        public enum AppInvoker
        {
            Start,
            PeopleHub
        }

        public AppEntryPath(AppInvoker invoker, EntryCommand command)
        {
            Invoker = invoker;
            Command = command;
        }

        public AppInvoker Invoker { get; private set; }

        public EntryCommand Command { get; private set; }

        /// <summary>Navigates to the page the entry names; with none the user stays where he is.</summary>
        public class EntryCommand
        {
            private readonly NavigationService navigationService;

            public EntryCommand(NavigationService navigationService, string page)
            {
                this.navigationService = navigationService;
                Page = page;
            }

            public string Page { get; private set; }

            public void Execute()
            {
                if (!string.IsNullOrEmpty(Page))
                {
                    navigationService.Navigate(new Uri(Page, UriKind.Relative));
                }
            }
        }
    }
}
