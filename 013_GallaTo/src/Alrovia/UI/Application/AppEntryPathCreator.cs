using System;
using System.Windows.Navigation;

namespace Alrovia.UI.Application
{
    /// <summary>
    /// Reads the entry path from the launch URI's query: the People Hub launches with contact_ids, a tile or
    /// another app names the page to open with page.
    /// </summary>
    public static class AppEntryPathCreator
    {
        public const string PageKey = "page";
        public const string PeopleHubKey = "contact_ids";

        public static AppEntryPath Create(NavigationContext context, NavigationService navigationService)
        {
            string page;
            context.QueryString.TryGetValue(PageKey, out page);
            AppEntryPath.AppInvoker invoker = context.QueryString.ContainsKey(PeopleHubKey)
                ? AppEntryPath.AppInvoker.PeopleHub : AppEntryPath.AppInvoker.Start;
            return new AppEntryPath(invoker, new AppEntryPath.EntryCommand(navigationService, page == null ? null : Uri.UnescapeDataString(page)));
        }
    }
}
