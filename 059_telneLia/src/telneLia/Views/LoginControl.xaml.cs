/*
 * Runs the login screen as a canvas that holds one of three child controls at a time: the
 * new-login form, the saved-logins list or the edit-login form, with currentLoginGuiState
 * recording which one is active. ShowControl builds, removes and places those children for each
 * state. When a form is opened from the saved list it slides in from the right, and GoBackAScreen
 * slides it back out. Login results arrive through responseCall, responseError and NetworkError,
 * which clear isLoggingIn and then either pass the outcome to the child that matches the current
 * state or hand errors to the main wrapper's LoginError. A failed login whose current login has
 * the GoPhone type clears its stored token and opens a browser at a GoPhone address; when the user
 * came from a new-login form, a confirmation popup is shown first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using lanmeVo.WebServices.Common_Response;
using System.ComponentModel;
using Microsoft.Phone.Tasks;
using System.Windows.Shapes;
using Coding4Fun.Toolkit.Controls;
using System.Windows.Controls.Primitives;

namespace telneLia.Views
{
    public partial class LoginControl : System.Windows.Controls.UserControl, lanmeVo.IResponseHandler
    {
        /// <summary>
        /// Every dispatch switch below reads this state and calls the matching child field without
        /// a null check. The state must therefore only name a child that is currently assigned.
        /// </summary>
        public LoginGUIStateEM currentLoginGuiState = LoginGUIStateEM.NewLogin;
        /// <summary>
        /// Each of the three child fields is created by ShowControl, given this control as its
        /// parentLoginCntrl, and set back to null when ShowControl removes that child from
        /// MainCanvas.
        /// </summary>
        public LoginNewUserControl newLoginCntrl;
        public LoginSavedLoginsControl savedLoginCntrl;
        public LoginEditUserControl editLoginCntrl;

        /// <summary>
        /// Assigned from outside this class. Only the NewLogin and SavedLogins branches of
        /// ShowControl check it for null, so the pushed states, GoBackAScreen and the GoPhone paths
        /// need it set before they run.
        /// </summary>
        public MainControl parentMainCntrl;
        /// <summary>
        /// Created closed in the constructor. showGoPhoneAlertPopup gives it freshly built content
        /// each time it opens.
        /// </summary>
        public Popup GoPhonePopup { get; set; }

        /// <summary>
        /// Cleared by every result path (responseCall, responseError and NetworkError). No code in
        /// this class sets it to true.
        /// </summary>
        public bool isLoggingIn = false;

        /// <summary>
        /// Filled in loginResponseCall before either the popup or the browser launch. It holds the
        /// current login's token as a query parameter, so it has to be built before
        /// RemoveSavedLoginToken clears that token.
        /// </summary>
        private string _goPhoneURLString;
        
        public LoginControl()
        {
            InitializeComponent();

            // The canvas takes the full host width. Its height drops the system tray and the
            // header bar; for example, 800 minus a 32 tray minus a 72 header leaves 696.
            // hdrBarHeight.Value throws if the header height has not been set before this control
            // is built.
            this.MainCanvas.Width = Application.Current.Host.Content.ActualWidth;
            this.MainCanvas.Height = Application.Current.Host.Content.ActualHeight - App.systemTrayHeight - ((App)Application.Current).hdrBarHeight.Value;

            // In the designer only the sizing runs. The method returns before reading App.LoginsVM
            // or creating the popup.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            initOrResetLoginScreen();

            GoPhonePopup = new Popup();
            GoPhonePopup.IsOpen = false;
        }


        /// <summary>
        /// Picks the starting view from the stored logins. One or more saved logins opens the saved
        /// list; an empty collection opens the new-login form.
        /// </summary>
        public void initOrResetLoginScreen()
        {
            if (App.LoginsVM.AllLogins.Count > 0)
            {
                ShowControl(LoginGUIStateEM.SavedLogins);
                return;
            }

            ShowControl(LoginGUIStateEM.NewLogin);
        }

        /// <summary>
        /// Moves to stateToMoveTo in a fixed order. It first tears down whatever children the
        /// current state leaves behind, then creates or reuses the target child and places it, then
        /// records the new state and updates the parent's title and back arrow.
        /// </summary>
        public void ShowControl(LoginGUIStateEM stateToMoveTo)
        {

            switch (stateToMoveTo)
            {
                case LoginGUIStateEM.NewLogin:
                    // Reads element 0 of AllAPIItems, so that list must not be empty. The
                    // screen-view call is made only once EulaShown is true.
                    if (App.AppInfoVM.AllAPIItems[0].EulaShown)
                    {
                        ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg");
                        lanmeVo.lanmeVoDebug.WriteLine("LoginControl -> ShowControl : Cysarex new login page shown");
                    }

                    // When coming from the saved list or a form pushed over it, the list and any
                    // new-login form are thrown away so that a new form is built below. When
                    // coming from NewLogin itself, the existing form is kept.
                    if (currentLoginGuiState == LoginGUIStateEM.SavedLogins || currentLoginGuiState == LoginGUIStateEM.NewLoginFromSavedLogin ||
                        currentLoginGuiState == LoginGUIStateEM.EditLoginFromSavedLogin)
                    {
                        if (currentLoginGuiState == LoginGUIStateEM.EditLoginFromSavedLogin)
                        {
                            // Leaving the edit form also clears the app's currentLogin, which
                            // loginResponseCall later checks to detect the GoPhone case.
                            this.MainCanvas.Children.Remove(editLoginCntrl);
                            this.editLoginCntrl = null;
                            ((App)Application.Current).currentLogin = null;
                            parentMainCntrl.HideBackArrowBtn();
                        }
                        this.MainCanvas.Children.Remove(savedLoginCntrl);
                        this.savedLoginCntrl = null;

                        if (newLoginCntrl != null)
                        {
                            this.MainCanvas.Children.Remove(newLoginCntrl);
                            this.newLoginCntrl = null;
                        }
                    }

                    // A form that survived the checks above is reused and gets DeactivateUIGuard
                    // instead of being rebuilt.
                    if (this.newLoginCntrl == null)
                    {
                        this.newLoginCntrl = new LoginNewUserControl();
                        this.newLoginCntrl.parentLoginCntrl = this;
                        this.MainCanvas.Children.Add(newLoginCntrl);
                    }
                    else
                    {
                        this.newLoginCntrl.DeactivateUIGuard();
                    }
                    // Puts the form at the canvas origin with no margin, filling the canvas as the
                    // standalone view.
                    this.newLoginCntrl.Margin = new Thickness(0);
                    Canvas.SetTop(newLoginCntrl, 0);
                    Canvas.SetLeft(newLoginCntrl, 0);

                    this.currentLoginGuiState = LoginGUIStateEM.NewLogin;
                    if (this.parentMainCntrl != null)
                    {
                        this.parentMainCntrl.setTitle();
                    }
                    break;

                case LoginGUIStateEM.SavedLogins:
                    if (App.AppInfoVM.AllAPIItems[0].EulaShown)
                    {
                        ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg");
                    }

                    // Leaving a new-login form throws away that form and any existing list, so a
                    // new LoginSavedLoginsControl is built below. The back arrow is hidden only
                    // when the form had been pushed over the list.
                    if (this.currentLoginGuiState == LoginGUIStateEM.NewLogin || currentLoginGuiState == LoginGUIStateEM.NewLoginFromSavedLogin)
                    {
                        this.MainCanvas.Children.Remove(newLoginCntrl);
                        this.newLoginCntrl = null;

                        if (savedLoginCntrl != null)
                        {
                            this.MainCanvas.Children.Remove(savedLoginCntrl);
                            this.savedLoginCntrl = null;
                        }
                        if (currentLoginGuiState == LoginGUIStateEM.NewLoginFromSavedLogin)
                        {
                            parentMainCntrl.HideBackArrowBtn();
                        }
                    }
                    else if (currentLoginGuiState == LoginGUIStateEM.EditLoginFromSavedLogin)
                    {
                        // Leaving the edit form removes it, clears currentLogin and hides the back
                        // arrow, matching the teardown in the NewLogin branch.
                        this.MainCanvas.Children.Remove(editLoginCntrl);
                        this.editLoginCntrl = null;
                        ((App)Application.Current).currentLogin = null;
                        parentMainCntrl.HideBackArrowBtn();
                    }

                    // A list that was kept, for example when already in SavedLogins, is reused and
                    // gets DeactivateUIGuard.
                    if (savedLoginCntrl == null)
                    {
                        savedLoginCntrl = new LoginSavedLoginsControl();
                        savedLoginCntrl.parentLoginCntrl = this;
                        this.MainCanvas.Children.Add(savedLoginCntrl);
                    }
                    else
                    {
                        savedLoginCntrl.DeactivateUIGuard();
                    }

                    //Set margin to very top of screen
                    this.savedLoginCntrl.Margin = new Thickness(0);

                    Canvas.SetTop(savedLoginCntrl, 0);
                    Canvas.SetLeft(savedLoginCntrl, 0);

                    this.currentLoginGuiState = LoginGUIStateEM.SavedLogins;

                    if (this.parentMainCntrl != null) //To avoid exceptions when adding LoginControl page to the UI Tree (MainPage.XAML) during Designtime -- not a problem otherwise
                    {
                        this.parentMainCntrl.setTitle();
                    }
                    break;

                // Pushes the new-login form over the saved list without removing the list. The
                // form is placed at Left 500, off to the right, and animated to 0 over
                // MainPage.MEDIUM_ANIMATION seconds.
                case LoginGUIStateEM.NewLoginFromSavedLogin:
                    ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg");
                    // A form left on the canvas by GoBackAScreen is reused as it is, without the
                    // DeactivateUIGuard call that the NewLogin branch makes.
                    if (this.newLoginCntrl == null)
                    {
                        this.newLoginCntrl = new LoginNewUserControl();
                        this.newLoginCntrl.parentLoginCntrl = this;
                        this.MainCanvas.Children.Add(newLoginCntrl);
                    }
                    this.newLoginCntrl.Margin = new Thickness(0);
                    Canvas.SetTop(newLoginCntrl, 0);
                    Canvas.SetLeft(newLoginCntrl, 500); //off the screen to the rigth

                    Duration dur = new Duration(TimeSpan.FromSeconds(MainPage.MEDIUM_ANIMATION));
                    DoubleAnimation pageSwitch = new DoubleAnimation();
                    pageSwitch.To = (double)0;
                    pageSwitch.Duration = dur;
                    Storyboard storyboard = new Storyboard();
                    Storyboard.SetTarget(pageSwitch, newLoginCntrl);
                    // The parentheses in "(Canvas.Left)" name the attached property, so the
                    // animation moves the same value that Canvas.SetLeft set above.
                    Storyboard.SetTargetProperty(pageSwitch, new PropertyPath("(Canvas.Left)"));
                    storyboard.Children.Add(pageSwitch);
                    storyboard.Begin();

                    this.currentLoginGuiState = LoginGUIStateEM.NewLoginFromSavedLogin;
                    // parentMainCntrl is not null-checked here, so this state can only be reached
                    // after the parent is assigned.
                    this.parentMainCntrl.ShowBackArrowBtn();
                    this.parentMainCntrl.setTitle();
                    //Clear the App current Login so the current IF statement that checks to see if the user input 
                    //is new or the same once authentication is reached
                    ((App)Application.Current).currentLogin = null;
                    break;

                case LoginGUIStateEM.EditLoginFromSavedLogin:
                    ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg");

                    // Always builds a new edit form and reads currentLogin for the display name
                    // and token, so the caller must set currentLogin before asking for this state.
                    editLoginCntrl = new LoginEditUserControl();
                    this.editLoginCntrl.parentLoginCntrl = this;
                    this.MainCanvas.Children.Add(editLoginCntrl);
                    this.editLoginCntrl.userTxtBlk.Text = ((App)Application.Current).currentLogin.UserNameToDisplay;
                    this.editLoginCntrl.enterPswdTxtBlk.Text = telneLia.Resources.AppResources.Enter_new_password;
                    // Only a non-empty stored token puts a five-asterisk placeholder in the
                    // password box; the token itself is not copied into the box.
                    if (((App)Application.Current).currentLogin.LoginToken.Length > 0)
                    {
                        this.editLoginCntrl.passwordPassBx.Password = "*****";
                    }
                    
                    editLoginCntrl.Margin = new Thickness(0);
                    Canvas.SetTop(editLoginCntrl, 0);
                    // Slides in from Left 500 to 0 using the same MEDIUM_ANIMATION duration as the
                    // new-login push.
                    Canvas.SetLeft(editLoginCntrl, 500); //off the screen to the rigth

                    dur = new Duration(TimeSpan.FromSeconds(MainPage.MEDIUM_ANIMATION));
                    pageSwitch = new DoubleAnimation();
                    pageSwitch.To = (double)0;
                    pageSwitch.Duration = dur;
                    storyboard = new Storyboard();
                    Storyboard.SetTarget(pageSwitch,editLoginCntrl);
                    Storyboard.SetTargetProperty(pageSwitch, new PropertyPath("(Canvas.Left)"));
                    storyboard.Children.Add(pageSwitch);
                    storyboard.Begin();

                    this.currentLoginGuiState = LoginGUIStateEM.EditLoginFromSavedLogin;
                    this.parentMainCntrl.ShowBackArrowBtn();
                    this.parentMainCntrl.setTitle();

                    break;
            }

        }

        /// <summary>
        /// Reverses a push by animating the pushed form from where it is to Left 500, off the right
        /// edge, and returning the state to SavedLogins. The form stays in MainCanvas and its field
        /// keeps the reference, so a later NewLoginFromSavedLogin slides the same form back in.
        /// From NewLogin or SavedLogins only the title is refreshed.
        /// </summary>
        public void GoBackAScreen()
        {
            switch (currentLoginGuiState)
            {
                case LoginGUIStateEM.NewLoginFromSavedLogin:
                    ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg");
                    Duration dur = new Duration(TimeSpan.FromSeconds(MainPage.MEDIUM_ANIMATION));
                    DoubleAnimation pageSwitch = new DoubleAnimation();
                    pageSwitch.To = 500;
                    pageSwitch.Duration = dur;
                    Storyboard storyboard = new Storyboard();
                    Storyboard.SetTarget(pageSwitch, newLoginCntrl);
                    Storyboard.SetTargetProperty(pageSwitch, new PropertyPath("(Canvas.Left)"));
                    storyboard.Children.Add(pageSwitch);
                    storyboard.Begin();

                    this.currentLoginGuiState = LoginGUIStateEM.SavedLogins;
                    this.parentMainCntrl.HideBackArrowBtn();
                    break;
                case LoginGUIStateEM.EditLoginFromSavedLogin:
                    ((App)Application.Current).lorvoTix.WtOnScreenView("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg");
                    dur = new Duration(TimeSpan.FromSeconds(MainPage.MEDIUM_ANIMATION));
                    pageSwitch = new DoubleAnimation();
                    pageSwitch.To = 500;
                    pageSwitch.Duration = dur;
                    storyboard = new Storyboard();
                    Storyboard.SetTarget(pageSwitch, editLoginCntrl);
                    Storyboard.SetTargetProperty(pageSwitch, new PropertyPath("(Canvas.Left)"));
                    storyboard.Children.Add(pageSwitch);
                    storyboard.Begin();

                    this.currentLoginGuiState = LoginGUIStateEM.SavedLogins;
                    this.parentMainCntrl.HideBackArrowBtn();
                    ((App)Application.Current).currentLogin = null;
                    break;
            }
            this.parentMainCntrl.setTitle();
        }

        /// <summary>
        /// Passes true to the active child's response handler, the same value loginResponseCall
        /// passes on plain success. A state not listed does nothing.
        /// </summary>
        public void ForgotPwdLoginHandler()
        {
            switch (currentLoginGuiState)
            {
                case LoginGUIStateEM.NewLogin:
                    newLoginCntrl.AdjustUILoginResponse(true);
                    break;
                case LoginGUIStateEM.SavedLogins:
                    savedLoginCntrl.AdjustUILoginResponse(true);
                    break;
                case LoginGUIStateEM.NewLoginFromSavedLogin:
                    newLoginCntrl.AdjustUILoginResponse(true);
                    break;
                case LoginGUIStateEM.EditLoginFromSavedLogin:
                    editLoginCntrl.AdjustUI(true);
                    break;
                default:
                    break;
            }
        }


        //根据返回值判断错误类型
        public void responseCall(CommonResponse passedCRObj)
        {
            // Success and error callbacks both go through one handler. It decides the outcome from
            // the response object's own flags, not from which callback fired.
            isLoggingIn = false;
            loginResponseCall(passedCRObj);
        }

        public void responseError(CommonResponse commonResponseObj)
        {
            isLoggingIn = false;
            loginResponseCall(commonResponseObj);
        }

        /// <summary>
        /// Has three outcomes. On a failure or a success alert, the active child first receives
        /// false. A failure then either takes the GoPhone path or reports LoginError code 100. A
        /// success alert reports code 110, and the child receives true only if LoginError returns
        /// true. Any other response passes true straight to the child.
        /// </summary>
        private void loginResponseCall(CommonResponse passedCRObj)
        {
            // A response that is both failed and carries a success alert takes the failure path,
            // because failed() is tested first in the else-if below.
            if (passedCRObj.failed() || passedCRObj.hasSuccessAlert()) 
            {
                switch (currentLoginGuiState)
                {
                    case LoginGUIStateEM.NewLogin:
                        newLoginCntrl.AdjustUILoginResponse(false);
                        break;
                    case LoginGUIStateEM.SavedLogins:
                        savedLoginCntrl.AdjustUILoginResponse(false);
                        break;
                    case LoginGUIStateEM.NewLoginFromSavedLogin:
                        newLoginCntrl.AdjustUILoginResponse(false);
                        break;
                    case LoginGUIStateEM.EditLoginFromSavedLogin:
                        editLoginCntrl.AdjustUI(false);
                        break;
                }

                if (passedCRObj.failed()) 
                {
                    if (((App)Application.Current).currentLogin != null) //This means it is either a New login or a previously saved Login was hit into for a GoPhone application
                    {
                        // FindLoginTypeByName's result is indexed at 0, so at least one GoPhone
                        // type must exist. The types are compared with ==.
                        if (((App)Application.Current).currentLogin.Type == App.LoginsVM.FindLoginTypeByName("GoPhone")[0])
                        {
                            // The token is appended as the EToken parameter here, before
                            // RemoveSavedLoginToken empties it and sets currentLogin to null a few
                            // lines later.
                            _goPhoneURLString = lanmeVo.webServiceURL.GOPHONE_PREFIX + "?EToken=" + ((App)Application.Current).currentLogin.LoginToken;

                            // Becomes "Y" or "N" from savePasswordSelected. It is read before
                            // RemoveSavedLoginToken resets that flag to false.
                            string savePasswordSelectedStr = "N";
                            if (((App)Application.Current).savePasswordSelected)
                            {
                                savePasswordSelectedStr = "Y";
                            }
                            ((App)Application.Current).lorvoTix.WtOnGoPhoneEvent("/virtual/login", "nativeLogin", "Mbl-lanmeVo Login Pg", "/virtual/login", "Mbl-lanmeVo_PrePaid_Login_Attempt_SUB", null, savePasswordSelectedStr, ((App)Application.Current).currentLogin.UserName);
                            lanmeVo.lanmeVoDebug.WriteLine("LoginControl -> loginResponseCall : Cysarex successful goPhone event");

                            RemoveSavedLoginToken();
                            
                            // From a new-login form the popup asks first: the form is greyed and
                            // canvas input is blocked until Continue or Cancel. From the saved
                            // list or the edit form the browser opens straight away.
                            if (currentLoginGuiState == LoginGUIStateEM.NewLogin || currentLoginGuiState == LoginGUIStateEM.NewLoginFromSavedLogin)
                            {
                                this.newLoginCntrl.LayoutRoot.Background = new SolidColorBrush(Colors.LightGray);
                                this.MainCanvas.IsHitTestVisible = false;
                                showGoPhoneAlertPopup();
                            }
                            else
                            {
                                launchGoPhoneSite();
                            }
                            
                        }
                        else
                        {
                            // Any failure for a login that is not GoPhone, and any failure with no
                            // currentLogin, reports code 100 with the response and no
                            // ResponseDetail.
                            lanmeVo.lanmeVoDebug.WriteLine("LoginControl -> loginResponseCall : error found login error 100");
                            ((App)Application.Current).theMainPage.mainWrapperControl.LoginError(100, passedCRObj, null, false); //Just bypass the error handler and remove the saved / new Login that was used for generating this conditions
                        }
                    }
                    else
                    {
                        lanmeVo.lanmeVoDebug.WriteLine("LoginControl -> loginResponseCall : LoginError 100");
                        ((App)Application.Current).theMainPage.mainWrapperControl.LoginError(100, passedCRObj, null, false); //Just bypass the error handler and remove the saved / new Login that was used for generating this conditions
                    }
                }
                else if (passedCRObj.hasSuccessAlert()) //could display prompt of successalert or have the user wait in case 2001 - means prior, and 2000 means no password in app, but may exist in cloud profile
                {
                    lanmeVo.lanmeVoDebug.WriteLine("LoginControl -> loginResponseCall : passedCRObj.hasSuccessAlert() LoginError 110");
                    // LoginError's boolean result decides whether the child gets a second call,
                    // now with true, after the false it already received above.
                    if (((App)Application.Current).theMainPage.mainWrapperControl.LoginError(110, passedCRObj, null, false) == true) //Just bypass the error handler and remove the saved / new Login that was used for generating this conditions
                    {
                        
                        switch (currentLoginGuiState)
                        {
                            case LoginGUIStateEM.NewLogin:
                                newLoginCntrl.AdjustUILoginResponse(true);
                                break;
                            case LoginGUIStateEM.SavedLogins:
                                savedLoginCntrl.AdjustUILoginResponse(true);
                                break;
                            case LoginGUIStateEM.NewLoginFromSavedLogin:
                                newLoginCntrl.AdjustUILoginResponse(true);
                                break;
                            case LoginGUIStateEM.EditLoginFromSavedLogin:
                                editLoginCntrl.AdjustUI(true);
                                break;
                        }
                        
                    }
                }
            }
            else
            {
                //If updating the authentication information for a Login -- then the response failed was intercepted by "SUCCES" message for the updated password information

                switch (currentLoginGuiState)
                {
                    case LoginGUIStateEM.NewLogin:
                        newLoginCntrl.AdjustUILoginResponse(true);
                        break;
                    case LoginGUIStateEM.SavedLogins:
                        savedLoginCntrl.AdjustUILoginResponse(true);
                        break;
                    case LoginGUIStateEM.NewLoginFromSavedLogin:
                        newLoginCntrl.AdjustUILoginResponse(true);
                        break;
                    case LoginGUIStateEM.EditLoginFromSavedLogin:
                        editLoginCntrl.AdjustUI(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new 480 by 584 white panel each time. Top to bottom it holds a message,
        /// Continue and Cancel buttons, a grey divider, legal text and a hyperlink.
        /// </summary>
        private void showGoPhoneAlertPopup()
        {
            Border tempBorder = new Border();
            tempBorder.BorderThickness = new Thickness(0);
            tempBorder.Width = 480;
            tempBorder.Height = 584;

            StackPanel tempStackPanel = new StackPanel();
            tempStackPanel.Background = new SolidColorBrush(Colors.White);
            tempStackPanel.Orientation = Orientation.Vertical;

            TextBlock tempTextBlock = new TextBlock();
            tempTextBlock.Text = telneLia.Resources.AppResources.Leaving_LanmeVo;
            tempTextBlock.TextWrapping = TextWrapping.Wrap;
            tempTextBlock.TextAlignment = TextAlignment.Center;
            tempTextBlock.Foreground = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            tempTextBlock.FontSize = 24;
            tempTextBlock.Margin = new Thickness(10, 32, 10, 10);

            Button tempOkBtn = new Button();
            tempOkBtn.Content = telneLia.Resources.AppResources.Continue;
            tempOkBtn.Width = 450;
            tempOkBtn.Height = 59;
            tempOkBtn.Margin = new Thickness(10, 20, 10, 10);
            // The button styles are looked up by key; "as Style" gives null when a key is missing,
            // which leaves the default button look.
            tempOkBtn.Style = Application.Current.Resources["IXNOTIABlueButtonStyle"] as Style;
            // Both buttons close the popup through CancelGoPhonePopup; only Continue then opens
            // the browser.
            tempOkBtn.Click += new RoutedEventHandler(btnContinue_Click);


            Button tempCancelBtn = new Button();
            tempCancelBtn.Content = telneLia.Resources.AppResources.Cancel;
            tempCancelBtn.Width = 450;
            tempCancelBtn.Height = 59;
            tempCancelBtn.Margin = new Thickness(10, 10, 10, 10);
            tempCancelBtn.Style = Application.Current.Resources["IXNOTIAWhiteButtonStyle"] as Style;
            tempCancelBtn.Click += new RoutedEventHandler(btnCancel_Click);

            Rectangle tempGreyLine = new Rectangle();
            tempGreyLine.Height = 1;
            tempGreyLine.Width = 450;
            tempGreyLine.Margin = new Thickness(10, 8, 10, 12);
            tempGreyLine.Fill = new SolidColorBrush(Colors.LightGray);

            TextBlock tempTextBlock2 = new TextBlock();
            tempTextBlock2.Text = telneLia.Resources.AppResources.GoPhone_Legal;
            tempTextBlock2.TextWrapping = TextWrapping.Wrap;
            tempTextBlock2.TextAlignment = TextAlignment.Center;
            tempTextBlock2.FontSize = 24;
            tempTextBlock2.Margin = new Thickness(10, 10, 10, 10);
            tempTextBlock2.Foreground = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));

            HyperlinkButton tempHyperlink = new HyperlinkButton();
            tempHyperlink.Margin = new Thickness(0, 8, 0, 0);
            tempHyperlink.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            tempHyperlink.Content = "www.ftc.gov/ixnotia";
            tempHyperlink.NavigateUri = new Uri("http://www.ftc.gov/ixnotia");
            tempHyperlink.TargetName = "_blank";
            tempHyperlink.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            tempHyperlink.Style = Application.Current.Resources["HyperlinkBlueMenuItem"] as Style;

            tempStackPanel.Children.Add(tempTextBlock);
            tempStackPanel.Children.Add(tempOkBtn);
            tempStackPanel.Children.Add(tempCancelBtn);
            tempStackPanel.Children.Add(tempGreyLine);
            tempStackPanel.Children.Add(tempTextBlock2);
            tempStackPanel.Children.Add(tempHyperlink);

            tempBorder.Child = tempStackPanel;

            GoPhonePopup.Child = tempBorder;
            // The popup sits just below the system tray, 10 pixels higher than the tray's bottom
            // edge; for example, a 32 tray gives an offset of 22.
            GoPhonePopup.VerticalOffset = App.systemTrayHeight - 10;
            GoPhonePopup.HorizontalOffset = 0;
            GoPhonePopup.IsOpen = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelGoPhonePopup();
        }

        /// <summary>
        /// Restoring the form has to come first. launchGoPhoneSite switches to SavedLogins, which
        /// removes newLoginCntrl and sets it to null, and CancelGoPhonePopup reads that field.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            CancelGoPhonePopup();
            launchGoPhoneSite();
        }

        /// <summary>
        /// Switches to the saved list before opening the stored address, so that view is what shows
        /// behind the browser. Uri with UriKind.Absolute throws UriFormatException if the string is
        /// not an absolute address.
        /// </summary>
        private void launchGoPhoneSite()
        {
            ShowControl(LoginGUIStateEM.SavedLogins);
            //a punch hole(like drill a hole through the wall):  You just “open” a new Url in a browser.  The browser app sits on top of your app and when the browser app exits, control goes right back to where control was when the browser was launched.
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.Uri = new Uri(_goPhoneURLString, UriKind.Absolute);
            webBrowserTask.Show();
        }

        /// <summary>
        /// Undoes the popup setup from loginResponseCall: closes the popup, sets the form
        /// background from light gray back to white and turns canvas hit testing back on. It reads
        /// newLoginCntrl, so it must run while the form is still present.
        /// </summary>
        public void CancelGoPhonePopup()
        {
            GoPhonePopup.IsOpen = false;
            this.newLoginCntrl.LayoutRoot.Background = new SolidColorBrush(Colors.White);
            this.MainCanvas.IsHitTestVisible = true;
        }

        /// <summary>
        /// Must run after the GoPhone address is built, because it empties the token that the
        /// address takes.
        /// </summary>
        private void RemoveSavedLoginToken()
        {
            //Reset flag from checkbox on login
            ((App)Application.Current).savePasswordSelected = false;

            //reset / remove saved login from saved login listbox
            ((App)Application.Current).currentLogin.LoginToken = "";
            // Saves the emptied token through LoginsVM before currentLogin is set to null, since
            // the reference is gone after the next line.
            App.LoginsVM.UpdateLogin(((App)Application.Current).currentLogin);
            ((App)Application.Current).currentLogin = null;
        }




        //错误处理
        public void NetworkError(ResponseDetail errorResponseDetail)
        {
            // There is no response object here, so the active child only gets DeactivateUIGuard.
            // LoginError receives code 3 with the ResponseDetail in place of a CommonResponse.
            isLoggingIn = false;
            switch (currentLoginGuiState)
            {
                case LoginGUIStateEM.NewLogin:
                    newLoginCntrl.DeactivateUIGuard();
                    break;
                case LoginGUIStateEM.SavedLogins:
                    savedLoginCntrl.DeactivateUIGuard();
                    break;
                case LoginGUIStateEM.NewLoginFromSavedLogin:
                    newLoginCntrl.DeactivateUIGuard();
                    break;
                case LoginGUIStateEM.EditLoginFromSavedLogin:
                    editLoginCntrl.DeactivateUIGuard();
                    break;
            }

                lanmeVo.lanmeVoDebug.WriteLine("LoginControl -> NetworkError : LoginError 3");
                ((App)Application.Current).theMainPage.mainWrapperControl.LoginError(3, null, errorResponseDetail, false); //Just bypass the error handler and remove the saved / new Login that was used for generating this conditions

        }

        /// <summary>
        /// NewLogin and SavedLogins are standalone views placed at the origin. The two
        /// FromSavedLogin states are pushed over the saved list, show the back arrow and slide in
        /// and out horizontally.
        /// </summary>
        public enum LoginGUIStateEM
        {
            NewLogin,
            SavedLogins,
            NewLoginFromSavedLogin,
            EditLoginFromSavedLogin
        }
    }

}
