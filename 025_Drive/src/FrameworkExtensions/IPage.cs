using System;
using System.Collections.Generic;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// A page as its presenter sees it: its navigation events, its state and the dialogs it shows.
    /// </summary>
    public interface IPage : IDialogPage
    {
        event EventHandler<NavigationEventArgs> NavigatedTo;
        event EventHandler<NavigationEventArgs> NavigatedFrom;
        event EventHandler<NavigatingCancelEventArgs> NavigatingFrom;
        event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        event EventHandler<JournalEntryRemovedEventArgs> RemovedFromJournal;
        event EventHandler ResumingFromBackground;

        /// <summary>The page's address, query string included.</summary>
        Uri Uri { get; }
        IDictionary<string, string> QueryString { get; }
        IDictionary<string, object> PageState { get; }
        bool ComingBackFromTombstoning { get; }
        PageOrientation Orientation { get; }
        NavigationService NavigationService { get; }

        void ShowGoOnlineDialog(Action proceedAction);
    }
}
