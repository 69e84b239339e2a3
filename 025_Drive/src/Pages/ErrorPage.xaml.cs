/*
 * Shows a dialog listing every query-string key and value the page was opened with; closing the
 * dialog navigates to the default page and then removes all back entries.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Drive.FrameworkExtensions;
using Drive.Common.Assets.i18n;

namespace Drive.Pages
{
    /// <summary>
    /// Page that handles displaying an error message to the user.
    /// </summary>
    public partial class ErrorPage : ApplicationPage
    {
        public ErrorPage()
        {
            this.InitializeComponent();
            this.NavigatedTo += OnNavigatedTo;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            string message = "Parameters are incorrect:";
            string keyValue = "\n{0}\n {1}\n";
            // Example: a query of a=1 appends a newline, "a", a newline, " 1" and a newline to the
            // heading; an empty query leaves the heading alone.
            foreach (var query in NavigationContext.QueryString)
            {
                message += String.Format(keyValue, query.Key, query.Value);
            }
            var dialog = new Dialog
            {
                Description = message,
                FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                CloseCallback = (result) =>
                {
                    NavigationHelper.Navigate("_default");
                    NavigationHelper.RemoveAllBackEntries();
                }
            };

            Deferred.Execute(() => dialog.Show(this));
        }
    }
}
