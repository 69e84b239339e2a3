using Microsoft.Phone.Tasks;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;

namespace ZalneRex
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);

            string name = Microsoft.Phone.Info.DeviceStatus.DeviceName;
            // Models are matched by substring and the first match wins, so a model code that
            // contains another must be tested first.
            if (name.Contains("RM-940"))
            {
                _Url = "http://guides.example/?pa=62656173746965";
            }
            else if (name.Contains("RM-975"))
            {
                _Url = "http://guides.example/4d6f746f7268656164";
            }
            else if (name.Contains("RM-877"))
            {
                _Url = "http://helpguides.example/mobile/?pa=656c766973";
            }
            else if (name.Contains("RM-893"))
            {
                _Url = "http://helpguides.example/mobile/?pa=43696e646572656c6c61";
            }
            else if (name.Contains("RM-820"))
            {
                _Url = "http://helpguides.example/mobile/?pa=70726f64696779";
            }
            else if (name.Contains("RM-824"))
            {
                _Url = "http://helpguides.example/mobile/?pa=61636463";
            }
            else if (name.Contains("RM-915"))
            {
                _Url = "http://helpguides.example/mobile/?pa=666f6f2066696768746572";
            }
            else
            {
                // Any model not listed above, including an empty name, falls through to this
                // default guide.
                _Url = "http://helpguides.example/mobile/?pa=666f6f2066696768746572";
            }
        }

        private string _Url = "";

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            WebBrowserTask web = new WebBrowserTask();
            // Absolute parsing throws on a relative string; every constructor branch assigns a
            // full http URL first.
            web.Uri = new Uri(_Url, UriKind.Absolute);
            web.Show();
            
            // The browser is launched before the app terminates, so the guide opens and the app
            // closes itself.
            Application.Current.Terminate(); 
        }
    }
}
