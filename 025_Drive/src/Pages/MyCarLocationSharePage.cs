/*
 * Share page code-behind whose ViaEmailClick and ViaSmsClick events attach straight to the email
 * and SMS items' Click events, so subscribers are held by those controls and the page keeps no
 * handler state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.Pages.Interfaces;
using Drive.Presenters;
using Drive.Services;

namespace Drive.Pages
{
    public partial class MyCarLocationSharePage : IMyCarLocationSharePage
    {
        public event RoutedEventHandler ViaEmailClick
        {
            add { this.ViaEmailItem.Click += value; }
            remove { this.ViaEmailItem.Click -= value; }
        }

        public event RoutedEventHandler ViaSmsClick
        {
            add { this.ViaSmsItem.Click += value; }
            remove { this.ViaSmsItem.Click -= value; }
        }

        public MyCarLocationSharePage()
        {
            this.InitializeComponent();
        }
    }
}
