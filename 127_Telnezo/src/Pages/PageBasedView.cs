using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Telnezo.Common.ViewModels.Base;
using CommonEventArgs = Telnezo.Common.Model.EventArgs;

namespace Telnezo.Pages
{
    /// <summary>
    /// The base of the app's pages: hands the page's navigation, back key and the frame's obscuring to the page's view
    /// model (a VMBasePage in its DataContext), with the query string of the page's address.
    /// </summary>
    public class PageBasedView : PhoneApplicationPage
    {
        private PhoneApplicationFrame frame;

        private VMBasePage ViewModel
        {
            get { return DataContext as VMBasePage; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            frame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (frame != null)
            {
                frame.Obscured += OnObscured;
                frame.Unobscured += OnUnobscured;
            }
            if (ViewModel != null)
            {
                ViewModel.OnNavigatedTo(new CommonEventArgs.NavigationEventArgs(e.Content, e.Uri, (CommonEventArgs.NavigationMode)e.NavigationMode, e.IsNavigationInitiator),
                                        NavigationContext.QueryString);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (frame != null)
            {
                frame.Obscured -= OnObscured;
                frame.Unobscured -= OnUnobscured;
            }
            if (ViewModel != null)
            {
                ViewModel.OnNavigatedFrom(new CommonEventArgs.NavigationEventArgs(e.Content, e.Uri, (CommonEventArgs.NavigationMode)e.NavigationMode, e.IsNavigationInitiator));
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            if (ViewModel != null)
            {
                ViewModel.OnNavigatingFrom(new CommonEventArgs.NavigatingCancelEventArgs(e.Uri, (CommonEventArgs.NavigationMode)e.NavigationMode, e.IsCancelable, e.IsNavigationInitiator));
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            if (ViewModel != null)
            {
                ViewModel.OnBackKeyPress(e);
            }
        }

        /// <summary>Runs a view model's command when it may run.</summary>
        protected void ExecuteCommand(ICommand command, object parameter = null)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        private void OnObscured(object sender, ObscuredEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.Obscured(this, new CommonEventArgs.ObscuredEventArgs(e.IsLocked));
            }
        }

        private void OnUnobscured(object sender, System.EventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.Unobscured(this, e);
            }
        }
    }
}
