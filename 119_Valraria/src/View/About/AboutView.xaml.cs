/*
 * Code-behind for the About page. The constructor fills the version and product text from this
 * assembly's metadata. Tapping the feedback link opens the phone's email composer with a fixed
 * recipient and subject.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using velneNex.Umbrella.Extensions;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure;
using Valraria.ViewModel;

namespace Valraria.View.About
{
    public partial class AboutView : PhoneApplicationPage
    {
        public AboutView()
        {
            InitializeComponent();

			// Both values are read from the assembly that contains AboutView, so they reflect this
			// app's own build metadata.
			versionTxt.Text = typeof(AboutView).Assembly.GetVersionNumber().ToString();
			this.productTxt.Text = typeof(AboutView).Assembly.GetProductName();
        }

        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                var t = new EmailComposeTask
                {
                    To = "feedback@videoapp.example",
                    Subject = "Windows Phone App feedback",
                };
                t.Show();
            }
            catch(Exception ex) 
            {
                // If the composer cannot be shown, the error message is logged and then swallowed,
                // so the tap never takes the page down.
                Logging.Instance.PrintToAppErrorLog(
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "AboutView.xaml.cs::HyperlinkButton_Tap Msg: {0}",
                        ex.Message));
            }
        }
    }
}
