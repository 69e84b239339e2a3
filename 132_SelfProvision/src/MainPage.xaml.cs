using System;
using System.Windows;
using Microsoft.Phone.Controls;

namespace SelfProvision
{
    /// <summary>
    /// The app's one page: shows the view model's texts and calls the subscription line on the
    /// button.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        private MainViewModel viewModel;

        public MainPage()
        {
            Resources.Add("VisibilityConverter", new MainViewModel.VisibilityConverter());
            InitializeComponent();
            viewModel = new MainViewModel(this);
            viewModel.Init();
            DataContext = viewModel;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            viewModel.CallToSubscribe();
        }
    }
}
