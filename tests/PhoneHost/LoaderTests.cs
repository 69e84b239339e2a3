using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using PhoneHost;
using Xunit;

namespace Tests.PhoneHost
{
    [Collection("PhoneHost")]
    public class LoaderTests
    {
        private sealed class Item : INotifyPropertyChanged
        {
            private string title;
            public event PropertyChangedEventHandler PropertyChanged;
            public string Title
            {
                get { return title; }
                set { title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title")); }
            }
        }

        private sealed class Mapper : UriMapperBase
        {
            public override Uri MapUri(Uri uri)
            {
                return uri.OriginalString == "/Lang" ? new Uri("/ChangeLanguage.xaml", UriKind.Relative) : uri;
            }
        }

        [Fact]
        public void Xaml_BuildsNamedElements_ResourcesAttachedPropertiesAndBindings()
        {
            Grid grid = (Grid)XamlReader.Load(
                "<Grid xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
                "<Grid.Resources><SolidColorBrush x:Key='Accent' Color='#FF112233'/></Grid.Resources>" +
                "<Grid.RowDefinitions><RowDefinition Height='Auto'/><RowDefinition Height='2*'/></Grid.RowDefinitions>" +
                "<TextBlock x:Name='title' Grid.Row='1' Margin='1,2,3,4' Foreground='{StaticResource Accent}' Text='{Binding Title}'/>" +
                "<Button x:Name='ok'>OK</Button></Grid>");
            TextBlock title = (TextBlock)grid.FindName("title");

            Assert.Equal(1, Grid.GetRow(title));
            Assert.Equal(2, grid.RowDefinitions.Count);
            Assert.Equal(new Thickness(1, 2, 3, 4), title.Margin);
            Assert.Equal(Color.FromArgb(0xFF, 0x11, 0x22, 0x33), ((SolidColorBrush)title.Foreground).Color);
            Assert.Equal("OK", ((Button)grid.FindName("ok")).Content);

            Item item = new Item { Title = "first" };
            grid.DataContext = item;
            Assert.Equal("first", title.Text);
            item.Title = "second";
            Assert.Equal("second", title.Text);
        }

        [Fact]
        public void Navigation_AppliesTheUriMapper_AndGoingBackShowsTheSamePage()
        {
            Host host = new Host();
            host.Start("DalreZa");
            object main = host.Page;
            host.Frame.UriMapper = new Mapper();
            host.Execute("go /Lang");
            Assert.Equal("DalreZa.ChangeLanguagePage", host.Page.GetType().FullName);
            Assert.True(host.Frame.CanGoBack);

            host.Execute("back");
            Assert.Same(main, host.Page);
            Assert.False(host.Frame.CanGoBack);
        }
    }
}
