using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// Clearing the search history, the recent destinations and the commutes.
    /// </summary>
    public interface IClearHistoryPage : Drive.FrameworkExtensions.IPage
    {
        ScrollableContainer PageScrollableContainer { get; }
        void ShowGoOnlineDialog(Action proceedAction);
        void ShowNoConnectionDialog(Func<System.Threading.Tasks.Task> retryAction);
        void ShowCleanCommuteErrorDialog(Func<System.Threading.Tasks.Task> retryAction);
    }
}
