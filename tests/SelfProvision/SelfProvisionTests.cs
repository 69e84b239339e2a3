using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using PhoneHost;
using SelfProvision;
using Xunit;

namespace Tests.SelfProvision
{
    public class SelfProvisionTests
    {
        [Fact]
        public void CallToSubscribe_DialsTheProvisionedLine()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "[Software\\OEM\\SelfProvision]\n\"PhoneNumber\"=\"+35840111\"\n\"DisplayName\"=\"Subscriptions\"\n");
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
                Host host = new Host();
                host.Start("SelfProvision");
                string page = host.Execute("show");
                Assert.Contains("InfoText (TextBlock) text=\"This service isn't active on your phone yet. Call us to subscribe.\"", page);
                Assert.Contains("Button1 (Button) content=\"Call to subscribe\"", page);
                Assert.Contains("[launcher] PhoneCallTask PhoneNumber=+35840111 DisplayName=Subscriptions", host.Execute("tap Button1"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void ViewModel_NotifiesOnlyOnChange_AndTheConverterMapsVisibility()
        {
            MainViewModel model = new MainViewModel(null);
            int raised = 0;
            model.PropertyChanged += (s, e) => raised++;
            model.Button1Content = "Call";
            model.Button1Content = "Call";
            model.InfoTextTB = "other";
            Assert.Equal(2, raised);
            Assert.Equal("This service isn't active on your phone yet. Call us to subscribe.", model.InfoTextTB);

            MainViewModel.VisibilityConverter converter = new MainViewModel.VisibilityConverter();
            Assert.Equal(Visibility.Collapsed, converter.Convert(false, typeof(Visibility), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.ConvertBack(Visibility.Visible, typeof(bool), null, CultureInfo.InvariantCulture));
        }
    }
}
