namespace TALLERIA.Sources.ErrorPages
{
    using System.Windows;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using IXNOTIAAppResources;

    /// <summary>
    /// Shows why the subscription failed (the query's message, else the general error text);
    /// the app ends when the user leaves it.
    /// </summary>
    public partial class OtherError : PhoneApplicationPage
    {
        public OtherError()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string message;
            NavigationContext.QueryString.TryGetValue("message", out message);
            ErrorText.Text = string.IsNullOrEmpty(message) ? TextResources.Popup_general_errors_text : message;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Terminate();
        }

        private void OtherErrorButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Terminate();
        }
    }
}
