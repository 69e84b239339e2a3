/*
 * Page that browses folders through a FileSystemBrowserController, showing the current directory's
 * entries as a list with the current path above it. The controller's UpdateEvent and arrival on
 * the page both run UpdateView, which pulls the entry names and rebuilds the list. Choosing an
 * entry passes its index to the controller. The back key first steps back through the controller's
 * history and leaves the page only when there is none. An application bar adds Home and Settings
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using BaseRadioControllers.Controller;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.ComponentModel;

namespace Mirovia.Radio.Pages
{
    /// <summary>
    /// Wraps one entry name so the list can bind to Title. The setter is protected, so only the
    /// constructor or a subclass changes it.
    /// </summary>
    public class FileItem
    {

        public string Title
        {
            get;
            protected set;

        }

        public FileItem(string newTitle)
        {
            Title = newTitle;
        }


    }

    public partial class FileBrowserPage : PhoneApplicationPage
    {
        /// <summary>
        /// Backing list for MenuItemsList, cleared and refilled in place on each refresh.
        /// </summary>
        private List<FileItem> menuItemList;

        private BaseRadioControllers.Controller.FileSystemBrowserController mFileBrowserController;

        /// <summary>
        /// ctor - default constructor
        /// </summary>
        public FileBrowserPage()
        {
            InitializeComponent();

            // Add application bar
            SupportedOrientations = SupportedPageOrientation.Portrait;


            menuItemList = new List<FileItem>();

            this.ApplicationBar = new ApplicationBar();
            this.ApplicationBar.Opacity = 1.0;
            this.ApplicationBar.IsVisible = true;
            this.ApplicationBar.IsMenuEnabled = true;

            ApplicationBarIconButton homeButton = new ApplicationBarIconButton(new Uri("/images/appbar.home.png", UriKind.Relative));
            homeButton.Text = "Home";
            ApplicationBar.Buttons.Add(homeButton);
            homeButton.Click += HomeClicked;

            ApplicationBarIconButton settingsButton = new ApplicationBarIconButton(new Uri("/images/touch_settings.png", UriKind.Relative));
            settingsButton.Text = "Settings";
            ApplicationBar.Buttons.Add(settingsButton);
            settingsButton.Click += SettingsClicked;


            // Each page instance creates its own controller. Its UpdateEvent drives the list
            // redraw.
            mFileBrowserController = new FileSystemBrowserController();
            mFileBrowserController.UpdateEvent += new EventHandler(mFileBrowserController_UpdateEvent);

        }

        private void mFileBrowserController_UpdateEvent(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void DisplayMenu(string[] Content)
        {
            // A List<T> raises no change notifications, so the source is detached before the same
            // list is refilled. Reassigning it afterwards makes the control read the new entries.
            MenuItemsList.ItemsSource = null;

            menuItemList.Clear();

            foreach (string s in Content)
            {
                menuItemList.Add(new FileItem(s));
            }

            // Starts the new listing with no entry selected.
            MenuItemsList.SelectedIndex = -1;
            MenuItemsList.ItemsSource = menuItemList;
        }

        private void MenuItemsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This event also fires when DisplayMenu clears or resets the list, so the index
            // passed on can be -1.
            mFileBrowserController.HandleItem(MenuItemsList.SelectedIndex);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            
            if( BaseRadioApplication.NavigateHome() )
                return;
            UpdateView();           
        }

        private void UpdateView()
        {
            if (mFileBrowserController != null)
            {
                // A null result leaves the old list and path on screen and is only logged.
                string[] content = mFileBrowserController.GetContentsInDirectory();
                if (content != null)
                {
                    DisplayMenu(content);
                    this.PathTextBox.Text = mFileBrowserController.CurrentPath;
                }
                else
                {
                    Logger.Log.Logger.Log("Contents of Directory is null!");
                }
            }
     
        }

 
        void HomeClicked(object sender, EventArgs e)
        {
            GoHome();
        }


        void GoHome()
        {
   
        }

        void SettingsClicked(object sender, EventArgs e)
        {
            // The ";component/" form points at a page compiled into the BaseRadioControllers
            // assembly.
            NavigationService.Navigate(new Uri("/BaseRadioControllers;component/Pages/SettingsPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// When Back returns false, e.Cancel is left alone and the page's normal back navigation
        /// proceeds.
        /// </summary>
        void BackKeyPressed(object sender, CancelEventArgs e)
        {
            // if we have history in the controller, cancel navigation and navigate back in the controller                  
            if (mFileBrowserController.Back())
            {
                e.Cancel = true;
            }
            


        }

        private void PageTransitionList_Completed(object sender, System.EventArgs e)
        {
            // Checks the selected index against the list's range, since it is -1 after a reset.
            if ((MenuItemsList.SelectedIndex >= 0) && (MenuItemsList.SelectedIndex < menuItemList.Count))
            {
                FileItem f = menuItemList[MenuItemsList.SelectedIndex];
                
                
            }
        }


    }
}
