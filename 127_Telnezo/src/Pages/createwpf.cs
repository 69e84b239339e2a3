/*
 * Code-behind for three phone pages: a startup page, a login form and a list of uploaded videos.
 * Each page loads its XAML once in InitializeComponent, stores the named elements in fields by
 * FindName, and reports a view to the analytics tracker when navigated to. The login page copies
 * field text into its view model and enables its enter button from the model's IsConsistent flag.
 * It also shrinks its scroll viewer while the keyboard is up, using the frame's vertical
 * translation bound into TranslateY. The uploads page swaps application bar buttons between a main
 * mode and a selection mode and keeps Delete and a privacy target in step with the list selection.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telnezo.Api;
using Telnezo.Common.ViewModels;
using Telnezo.Resources;
using Telnezo.ViewModels;

namespace Telnezo.Pages
{
    /// <summary>
    /// Startup page whose code loads its layout, enters LoginState and reports its view to
    /// analytics.
    /// </summary>
    public class InitPage : PageBasedView
    {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.Grid grid1;
        
        internal System.Windows.Controls.StackPanel stackPanel;
        
        internal System.Windows.Controls.Image image;
        
        internal System.Windows.Controls.ProgressBar progressBar;
        
        internal System.Windows.Controls.Grid grid;
        
        internal System.Windows.Controls.Grid grid2;
        
        internal System.Windows.Controls.Image imgStep3;
        
        internal System.Windows.Controls.Image imgStep2;
        
        internal System.Windows.Controls.Image imgStep1;
        
        internal System.Windows.Media.Animation.Storyboard sbInit;
        
        internal System.Windows.VisualStateGroup VisualStateGroup;
        
        internal System.Windows.VisualState Normal;
        
        internal System.Windows.VisualState Loading;
        
        internal System.Windows.VisualStateGroup AutoLoginGroup;
        
        internal System.Windows.VisualState NoLoginState;
        
        internal System.Windows.VisualState LoginState;

        /// <summary>
        /// Guards InitializeComponent so the XAML is loaded and the fields are looked up at most
        /// once per instance.
        /// </summary>
        private bool contentLoaded;

        public InitPage()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent because the visual states come from the loaded XAML;
            // false switches state without playing transitions.
            VisualStateManager.GoToState(this, "LoginState", false);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Init page");
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Loads the page XAML into this instance, then resolves each named element into its field;
        /// a name absent from the XAML leaves its field null.
        /// </summary>
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }

            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Telnezo;component/Pages/InitPage.xaml", UriKind.Relative));
            this.sbInit = (System.Windows.Media.Animation.Storyboard)this.FindName("sbInit");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.VisualStateGroup = (VisualStateGroup)this.FindName("VisualStateGroup");
            this.Normal = (VisualState)this.FindName("Normal");
            this.Loading = (VisualState)this.FindName("Loading");
            this.AutoLoginGroup = (VisualStateGroup)this.FindName("AutoLoginGroup");
            this.NoLoginState = (VisualState)this.FindName("NoLoginState");
            this.LoginState = (VisualState)this.FindName("LoginState");
            this.grid1 = (Grid)this.FindName("grid1");
            this.stackPanel = (StackPanel)this.FindName("stackPanel");
            this.image = (Image)this.FindName("image");
            this.progressBar = (ProgressBar)this.FindName("progressBar");
            this.grid = (Grid)this.FindName("grid");
            this.grid2 = (Grid)this.FindName("grid2");
            this.imgStep3 = (Image)this.FindName("imgStep3");
            this.imgStep2 = (Image)this.FindName("imgStep2");
            this.imgStep1 = (Image)this.FindName("imgStep1");
        }
    }

	/// <summary>
	/// Login form page: field edits are pushed to the view model as they are typed, Enter moves
	/// focus or logs in, and the scroll viewer is resized while the keyboard shows.
	/// </summary>
	public class LoginPage : PageBasedView
	{
        private const double LandscapeShift = -259;
        private const double LandscapeShiftWithBar = 350;
        private const double Epsilon = 1.0E-08;
        /// <summary>
        /// Height taken from the scroll viewer while the keyboard is up; ShowKeyboard and
        /// UpdateTopMargin both subtract it.
        /// </summary>
        private const double PortraitShift = 339;
        private const double PortraitShiftWithBar = 408;

        #region InternalFields

        internal System.Windows.Controls.Grid LayoutRoot;

        internal System.Windows.VisualStateGroup VisualStateGroup;

        internal System.Windows.VisualState Normal;

        internal System.Windows.VisualState Loading;
        
        internal ScrollViewer scrollViewer;
        
        internal StackPanel ContentPanel;
        
        internal PhoneTextBox usernameTextField;
        
        internal PasswordBox passwordTextField;
        
        internal Grid grid;

        #endregion InternalFields


        /// <summary>
        /// Bound in BindToKeyboardFocus to the Y of the frame's first transform; each change calls
        /// OnRenderXPropertyChanged, which passes the new value to UpdateTopMargin. The default is
        /// 0.
        /// </summary>
        public static readonly DependencyProperty TranslateYProperty =
           DependencyProperty.Register("TranslateY",
                                       typeof(double),
                                       typeof(PageBasedView),
                                       new PropertyMetadata(0.0, OnRenderXPropertyChanged));


        public double TranslateY
        {
            get { return (double)GetValue(TranslateYProperty); }
            set { SetValue(TranslateYProperty, value); }
        }

        /// <summary>
        /// Scroll viewer height measured on Loaded, before any keyboard adjustment; HideKeyboard
        /// restores it.
        /// </summary>
        private double initScrollHeight;
        /// <summary>
        /// Latest frame translation seen by UpdateTopMargin, so ShowKeyboard gets the right height
        /// when the frame has already moved before the field took focus.
        /// </summary>
        private double prevOffset;
	    private bool isKeyboardVisible;
        private VMLoginPage viewModel;
        private ApplicationBarIconButton enterButton;
        private bool contentLoaded;

        /// <summary>
        /// Setting this resizes the scroll viewer at once; UpdateTopMargin reads the backing field
        /// to decide whether later frame moves resize it too.
        /// </summary>
        private bool IsKeyboardVisible
        {
            get { return isKeyboardVisible; }
            set
            {
                isKeyboardVisible = value;

                if (value)
                {
                    ShowKeyboard();
                }
                else
                {
                    HideKeyboard();
                }
            }
        }

        /// <summary>
        /// The XAML is expected to set DataContext to a VMLoginPage, because the subscription below
        /// dereferences viewModel without a check.
        /// </summary>
        public LoginPage()
		{
			this.InitializeComponent();
		    this.Loaded += OnLoaded;
		    viewModel = DataContext as VMLoginPage;
            // Register for property changed events in the ViewModel
		    viewModel.PropertyChanged += OnPropertyChanged;
            // Add command bar button
            GenerateAppBar();
		}
        /// <summary>
        /// Track navigation to this page so it can be included in analytics reports
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Login page");
            base.OnNavigatedTo(e);
        }
        /// <summary>
        /// The button starts disabled and OnPropertyChanged enables it once the model reports
        /// IsConsistent; ApplicationBar must already exist, since it is used here without a check.
        /// </summary>
        private void GenerateAppBar()
        {
            enterButton = new ApplicationBarIconButton
                              {
                                  IconUri = new Uri("/Assets/AppBar/check.png", UriKind.Relative),
                                  Text = AppResources.LoginPageEnterButtonText,
                                  IsEnabled = false
                              };
            enterButton.Click += enterButton_Click;    
            ApplicationBar.Buttons.Add(enterButton);
        }

        /// <summary>
        /// Focus() moves focus off the text fields first; the current field values are then copied
        /// into the model and the login runs only if CanExecute allows it.
        /// </summary>
        private void enterButton_Click(object sender, EventArgs e)
	    {
            Focus();
	        if (viewModel != null)
	        {
	            if (viewModel.LoginCommand.CanExecute(null))
	            {
                    viewModel.UserName = usernameTextField.Text;
	                viewModel.Password = passwordTextField.Password;
                    viewModel.LoginCommand.Execute(null);
	            }
	        }
	    }

        /// <summary>
        /// Example: with initScrollHeight 700 and prevOffset 0 the viewer becomes 361; a later
        /// TranslateY of -100 makes it 700 - 339 + 100 = 461 through UpdateTopMargin.
        /// </summary>
        private void ShowKeyboard()
        {
            // Fixed shift less the frame offset already recorded; UpdateTopMargin refines it when
            // TranslateY changes.
            scrollViewer.Height = this.initScrollHeight - PortraitShift - this.prevOffset;
        }
        /// <summary>
        /// Restores the height captured in OnLoaded and discards any keyboard adjustment.
        /// </summary>
        private void HideKeyboard()
        {
            scrollViewer.Height = initScrollHeight;
        }

        /// <summary>
        /// A field taking focus shrinks the viewer; OnTextLostFocus restores it when focus leaves.
        /// </summary>
        private void OnTextFocus(object sender, RoutedEventArgs e)
        {
            IsKeyboardVisible = true;
        }

        private void OnTextLostFocus(object sender, RoutedEventArgs e)
        {
            IsKeyboardVisible = false;
        }

        /// <summary>
        /// Clearing is left to the view model's command, run through the base ExecuteCommand
        /// helper.
        /// </summary>
        private void ClearUserNameAction(object sender, EventArgs e)
        {
            if (viewModel != null)
            {
                this.ExecuteCommand(viewModel.ClearUserNameFieldCommand, null);
            }
        }

        /// <summary>
        /// Enter in the username field moves to the password box and is marked handled; other keys
        /// pass through untouched.
        /// </summary>
        private void OnUserNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                passwordTextField.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter drops focus and logs in only when the model reports IsConsistent; the password is
        /// copied into the model just before the command so the command sees the current value.
        /// </summary>
        private void OnPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Focus();
                if (viewModel.IsConsistent)
                {
                    viewModel.Password = passwordTextField.Password;
                    this.ExecuteCommand(viewModel.LoginCommand, null);
                }

                e.Handled = true;
            }
        }

		/// <summary>
		/// ActualHeight is only meaningful after layout, so the height is captured here. Pinning
		/// Height to that value and aligning to Top lets later reductions shrink the viewer from
		/// the bottom. The binding is made here because it reads the live root visual's transform.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.initScrollHeight = this.scrollViewer.ActualHeight; 
            this.scrollViewer.Height = this.initScrollHeight;
            this.scrollViewer.VerticalAlignment = VerticalAlignment.Top;
            BindToKeyboardFocus();
		}

	    /// <summary>
	    /// Binds TranslateY to the Y of the first child of the frame's RenderTransform group.
	    /// Nothing is bound when the root visual is not a PhoneApplicationFrame or its transform is
	    /// not a TransformGroup.
	    /// </summary>
	    private void BindToKeyboardFocus()
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;

            if (frame != null)
            {
                TransformGroup transformGroup = frame.RenderTransform as TransformGroup;

                if (transformGroup != null)
                {
                    Transform trYes = transformGroup.Children[0] as TranslateTransform;
                    Binding binding = new Binding("Y") { Source = trYes };
                    this.SetBinding(TranslateYProperty, binding);
                }
            }
        }

	    /// <summary>
	    /// Copies the model's IsConsistent into the enter button; other property names are ignored.
	    /// </summary>
	    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
            if (e.PropertyName == "IsConsistent")
            {
                this.enterButton.IsEnabled = viewModel.IsConsistent;
            }
	    }

	    /// <summary>
	    /// Pushes each keystroke into the bound source at once instead of waiting for the default
	    /// lost-focus update, so IsConsistent follows the typing; the sender must have a Text
	    /// binding.
	    /// </summary>
	    private void OnTextChanged(object sender, TextChangedEventArgs e)
	    {
	        var textBox = sender as TextBox;
	        BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
	        bindingExpression.UpdateSource();
	    }

	    /// <summary>
	    /// Same immediate update for the password box; it needs a Password binding.
	    /// </summary>
	    private void OnPasswordChanged(object sender, RoutedEventArgs e)
	    {
	        var passwordBox = sender as PasswordBox;
	        BindingExpression bindingExpression = passwordBox.GetBindingExpression(PasswordBox.PasswordProperty);
	        bindingExpression.UpdateSource();
	    }

		/// <summary>
		/// Static change callback required by the dependency property; it casts the owner to
		/// LoginPage and passes the new Y on.
		/// </summary>
		private static void OnRenderXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			((LoginPage)d).UpdateTopMargin((double)e.NewValue);
		}

		/// <summary>
		/// Records the offset for ShowKeyboard and resizes only while the keyboard flag is set, so
		/// frame moves without a keyboard leave the height alone. A negative translateY (frame
		/// moved up) gives height back: 700 - 339 - (-120) = 481.
		/// </summary>
		private void UpdateTopMargin(double translateY)
        {
            this.prevOffset = translateY;

			if (this.isKeyboardVisible)
            {
                 this.scrollViewer.Height = this.initScrollHeight - PortraitShift - translateY;
			}
		}

        /// <summary>
        /// Same load-once pattern as InitPage; it must run before the constructor reads
        /// DataContext.
        /// </summary>
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }

            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Telnezo;component/Pages/LoginPage.xaml", UriKind.Relative));
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.VisualStateGroup = (VisualStateGroup)this.FindName("VisualStateGroup");
            this.Normal = (VisualState)this.FindName("Normal");
            this.Loading = (VisualState)this.FindName("Loading");
            this.scrollViewer = (ScrollViewer)this.FindName("scrollViewer");
            this.ContentPanel = (StackPanel)this.FindName("ContentPanel");
            this.usernameTextField = (PhoneTextBox)this.FindName("usernameTextField");
            this.passwordTextField = (PasswordBox)this.FindName("passwordTextField");
            this.grid = (Grid)this.FindName("grid");
        }
	}

    /// <summary>
    /// Video list page with two app bar modes: main mode shows only Select, and edit mode shows
    /// Delete plus a Select all or Clear all menu item that replace each other.
    /// </summary>
    public class UploadsPage : PageBasedView
    {
        private static readonly Uri URIICONPRIVACYALL =
            new Uri("/Assets/AppBar/barIcon-PrivacyAll.png", UriKind.Relative);

        private static readonly Uri URIICONPRIVACYCONTRIBUTORS =
            new Uri("/Assets/AppBar/barIcon-PrivacyContributors.png", UriKind.Relative);

        #region InternalFields

        internal PageBasedView pageBasedView;
        
        internal System.Windows.Controls.Grid LayoutRoot;

        internal System.Windows.VisualStateGroup LoadingState;

        internal System.Windows.VisualState Loading;

        internal System.Windows.VisualState Loaded;

        internal System.Windows.VisualStateGroup VideosGroupState;

        internal System.Windows.VisualState Normal;

        internal System.Windows.VisualState NoVideos;

        internal System.Windows.Controls.Grid ContentPanel;

        internal System.Windows.Controls.TextBlock title;

        internal System.Windows.Controls.Grid NoVideosContents;

        internal System.Windows.Controls.ListBox VideoListBox;

        internal System.Windows.Controls.ProgressBar progressBar;

        #endregion InternalFields

        private ApplicationBarIconButton deleteAppButton;
        private ApplicationBarIconButton selectAppButton;
        private ApplicationBarMenuItem selectAllMenuItem;
        private ApplicationBarMenuItem clearAllMenuItem;
        /// <summary>
        /// Level that OnPrivacyClicked applies to the selected videos; it is recomputed on each
        /// selection change while selection is enabled.
        /// </summary>
        private PrivacyLevel privacyTarget;
        private UploadsPageViewModel viewModel;
        private bool contentLoaded;



        /// <summary>
        /// The view model is cast directly from DataContext, so any other type throws here. The
        /// page starts in the Loading visual state with only the Select button shown.
        /// </summary>
        public UploadsPage()
        {
            this.InitializeComponent();        

            this.viewModel = (UploadsPageViewModel)this.DataContext;

            CreateAppBarButtons();
            this.ShowMainAppBarButtons();

            VisualStateManager.GoToState(this, "Loading", true);

            this.viewModel.PropertyChanged += viewModel_PropertyChanged;
        }

        /// <summary>
        /// Track navigation to this page so it can be included in analytics reports
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            GoogleAnalytics.AnalyticsEngine.Current.GetTracker(App.AppTrackingId).SendView("Uploads page");
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Keeps Select disabled while the model reports no videos.
        /// </summary>
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NoVideos")
            {
                this.selectAppButton.IsEnabled = !this.viewModel.NoVideos;
            }
        }

        private PrivacyLevel PrivacyTarget
        {
            get { return privacyTarget; }
            set
            {
                privacyTarget = value;
            }
        }

        /// <summary>
        /// Builds the buttons and menu items once; the Show methods only add and remove these same
        /// instances from the ApplicationBar.
        /// </summary>
        private void CreateAppBarButtons()
        {
            deleteAppButton = new ApplicationBarIconButton()
                                  {
                                      IconUri = new Uri("/Assets/AppBar/delete.png", UriKind.Relative),
                                      Text = AppResources.DeleteText,
                                  };
            selectAppButton = new ApplicationBarIconButton()
                                  {
                                      IconUri = new Uri("/Toolkit.Content/ApplicationBar.Select.png", UriKind.Relative),
                                      Text = AppResources.SelectText,
                                  };
            selectAllMenuItem = new ApplicationBarMenuItem(AppResources.SelectAllText);
            clearAllMenuItem = new ApplicationBarMenuItem(AppResources.ClearAllText);

            selectAppButton.Click += OnSelectClicked;
            deleteAppButton.Click += OnDeleteClicked;
            selectAllMenuItem.Click += OnSelectAllClicked;
            clearAllMenuItem.Click += OnClearAllClicked;
        }

        /// <summary>
        /// Deselects everything and puts Select all back, so only one of the two menu items is
        /// shown at a time.
        /// </summary>
        private void OnClearAllClicked(object sender, EventArgs e)
        {
            VideoListBox.SelectedItems.Clear();
            ApplicationBar.MenuItems.Clear();
            ApplicationBar.MenuItems.Add(selectAllMenuItem);
        }

        private void OnSelectAllClicked(object sender, EventArgs e)
        {
            VideoListBox.SelectAll();
            ApplicationBar.MenuItems.Clear();
            ApplicationBar.MenuItems.Add(clearAllMenuItem);
        }

        /// <summary>
        /// Enters selection mode: clears any selection, shows Delete disabled until
        /// OnVideosSelectionChanged finds a selection, and resets the privacy target to Public.
        /// </summary>
        private void ShowEditAppBarButtons()
        {
            VideoListBox.SelectedItems.Clear();
            this.ApplicationBar.Buttons.Clear();
            this.ApplicationBar.MenuItems.Clear();
            this.ApplicationBar.Buttons.Add(deleteAppButton);
            this.ApplicationBar.MenuItems.Add(selectAllMenuItem);
            this.deleteAppButton.IsEnabled = false;
            PrivacyTarget = PrivacyLevel.Public;
        }

        /// <summary>
        /// Returns to main mode with Select as the only button and an empty menu.
        /// </summary>
        private void ShowMainAppBarButtons()
        {
            this.ApplicationBar.MenuItems.Clear();
            this.ApplicationBar.Buttons.Clear();
            this.ApplicationBar.Buttons.Add(selectAppButton);
        }
        
        private void OnSettingsClicked(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.PrivacyCommand, null);
        }

        private void OnVideoClicked(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.NewVideoCommand, null);
        }

        /// <summary>
        /// Runs the view model's select command, then switches the bar to edit mode, which also
        /// clears the list selection.
        /// </summary>
        private void OnSelectClicked(object sender, EventArgs e)
        {
            this.ExecuteCommand(this.viewModel.SelectCommand, null);

            this.ShowEditAppBarButtons();
        }

        /// <summary>
        /// The Back key runs the view model's MoveToMoviesCommand instead of the base handling.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            this.ExecuteCommand(this.viewModel.MoveToMoviesCommand, null);
        }

        /// <summary>
        /// Applies PrivacyTarget to each selected video that is not busy, then leaves selection
        /// mode in both the bar and the model.
        /// </summary>
        private void OnPrivacyClicked(object sender, EventArgs e)
        {
            foreach (LocalVideoViewModel video in VideoListBox.SelectedItems)
            {
                if (!video.IsBusy)
                    video.PrivacyLevel = PrivacyTarget;
            }

            this.ShowMainAppBarButtons();
            this.viewModel.IsSelectionEnabled = false;
        }

        /// <summary>
        /// Text is chosen by selected count: one item gives the singular text, two or more the
        /// plural. On OK the SelectedItems collection itself goes to DeleteCommand and the bar
        /// returns to main mode; Cancel leaves the selection and edit mode as they were.
        /// </summary>
        private void OnDeleteClicked(object sender, EventArgs e)
        {
            string messageText = VideoListBox.SelectedItems.Count > 1 ? AppResources.DeleteTextPlural : AppResources.DeleteTextSingular;

            MessageBoxResult result = MessageBox.Show(messageText, AppResources.DeleteTitle, MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
            {
                this.ExecuteCommand(this.viewModel.DeleteCommand, VideoListBox.SelectedItems);

                this.ShowMainAppBarButtons();
            }
        }

        /// <summary>
        /// Removed items are unmarked in every case; added and selected items are marked, and
        /// Delete and the privacy target updated, only in selection mode.
        /// </summary>
        private void OnVideosSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (LocalVideoViewModel video in e.RemovedItems)
            {
                video.Selected = false;
            }

            //verifies enablement of deletion
            if (viewModel.IsSelectionEnabled)
            {
                // Only whether this ends above zero is used, to enable Delete.
                int selectedCount = VideoListBox.SelectedItems.Count;
                foreach (LocalVideoViewModel video in e.AddedItems)
                {
                    video.Selected = true;
                    selectedCount++;
                }

                // isPriv becomes true at the first Private video and stays true. For example, a
                // selection of {Public, Private} sets the target to Public, while {Public, Public}
                // sets it to Private.
                bool isPriv = false;
                foreach (LocalVideoViewModel video in VideoListBox.SelectedItems)
                {
                    video.Selected = true;
                    if (!isPriv)
                    {
                        isPriv = (video.PrivacyLevel == PrivacyLevel.Private);
                    }
                }
                bool enable = (selectedCount > 0);
                deleteAppButton.IsEnabled = enable;

                PrivacyTarget = isPriv ? PrivacyLevel.Public : PrivacyLevel.Private;
            }
        }

        /// <summary>
        /// Loads UploadsPage.xaml once and resolves the named elements; the constructor reads
        /// DataContext only after this runs.
        /// </summary>
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }

            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Telnezo;component/Pages/UploadsPage.xaml", UriKind.Relative));
            this.pageBasedView = (PageBasedView)this.FindName("pageBasedView");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.LoadingState = (VisualStateGroup)this.FindName("LoadingState");
            this.Loading = (VisualState)this.FindName("Loading");
            this.Loaded = (VisualState)this.FindName("Loaded");
            this.VideosGroupState = (VisualStateGroup)this.FindName("VideosGroupState");
            this.Normal = (VisualState)this.FindName("Normal");
            this.NoVideos = (VisualState)this.FindName("NoVideos");
            this.ContentPanel = (Grid)this.FindName("ContentPanel");
            this.title = (TextBlock)this.FindName("title");
            this.NoVideosContents = (Grid)this.FindName("NoVideosContents");
            this.VideoListBox = (ListBox)this.FindName("VideoListBox");
            this.progressBar = (ProgressBar)this.FindName("progressBar");
        }
    }
}
