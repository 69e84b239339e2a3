/*
 * Hosts the app's main phone page, whose button handler opens the store's detail page for an
 * application.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ElroZa
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        private void GetAppBtn_Click(object sender, EventArgs e)
        {
            // A new task is built on each click, and its ContentIdentifier and ContentType are set
            // before Show, which hands control from this page to the store.
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
            marketplaceDetailTask.Show();
        } 
    }
}
