/*
 * Info page exposing its OK button click as an event and its don't-show-again checkbox as a
 * boolean, where an indeterminate (null) checkbox state reads as false.
 */
using Microsoft.Phone.Shell;
using System.Windows;
using Drive.Entities;
using Microsoft.Phone.Controls;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;


namespace Drive.Pages
{
    public partial class MyCarLocationInfoPage : ApplicationPage, IMyCarLocationInfoPage
    {
        public event RoutedEventHandler OkButtonClick
        {
            add { OkButton.Click += value; }
            remove { OkButton.Click -= value; }
        }

        public bool IsDontShowAgainChecked
        {
            get { return DontShowAgainCheckBox.IsChecked ?? false; }
            set { DontShowAgainCheckBox.IsChecked = value; }
        }

        public MyCarLocationInfoPage()
        {
            InitializeComponent();
        }
    }
}
