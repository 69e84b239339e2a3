/*
 * Runs the last signup step. On a new navigation it reads email, phone and password from the query
 * string and fetches the candidate child phones through SignupManager, preselecting up to
 * Constant.MaxChildLimit of them. Register gets a geoposition, reverse-geocodes it to a zip
 * through GeocodeManager (or uses a fixed fallback zip), then signs up with the selected phones.
 * Both managers are shared singletons that report through successCallback and failedCallback
 * events, so each step subscribes its handlers before its call and unsubscribes them on both
 * outcomes. UI changes are queued with Dispatcher.BeginInvoke.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Resources;
using Windows.Storage;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using LLDataManager;
using DALVERO;
using CyvoTro;
using RenraVel;
using System.Collections.Generic;
using System.Collections.ObjectModel; 

namespace FamilyMap.UI
{
    public partial class FinalSignupScreen : PhoneApplicationPage
    {
        /// <summary>
        /// Of these keys, this page reads only EMAIL, PHONE and PASSWORD from the query string.
        /// </summary>
        public const string KEY_ZIP = "ZIP";
        public const string KEY_PHONE = "PHONE";
        public const string KEY_EMAIL = "EMAIL";
        public const string KEY_PASSWORD = "PASSWORD";
        public const string KEY_FROM_VERFIY = "FROM_VERIFY";
        public const string KEY_FROM_SPLASH = "FROM_SPLASH";
        /// <summary>
        /// Kept in a field so LoginHandler can call GetAccountData on the same instance that signed
        /// in.
        /// </summary>
        private LoggingInCalls loggingInCall;


        /// <summary>
        /// Filled on first navigation; SignUp and SignUpSuccessWithString index it directly, so it
        /// must exist before Register is pressed.
        /// </summary>
        private Dictionary<string, string> paramDict;
        /// <summary>
        /// Bound list source; it becomes reachable to bindings once DataContext is set to the page
        /// after the phones arrive.
        /// </summary>
        public ObservableCollection<DALVERO.SignupViewModel> Children { get; set; }

        public FinalSignupScreen()
        {
            InitializeComponent();
            progress_bar.IsIndeterminate = false;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // When a logout was requested the page does no setup at all.
            if (Constant.logOutRequest)
                return;

            // Only New navigation rebuilds state, so returning to the page neither refetches the
            // list nor duplicates entries in Children.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                string email;
                // TryGetValue yields null for a missing key, and that null is stored in paramDict
                // unchanged.
                NavigationContext.QueryString.TryGetValue(KEY_EMAIL, out email);

                string phone;
                NavigationContext.QueryString.TryGetValue(KEY_PHONE, out phone);

                string password;
                NavigationContext.QueryString.TryGetValue(KEY_PASSWORD, out password);

                paramDict = new Dictionary<string, string>();
                paramDict.Add(KEY_EMAIL, email);
                paramDict.Add(KEY_PHONE, phone);
                paramDict.Add(KEY_PASSWORD, password);

                // A fresh collection is needed because the fetch handler only appends to it.
                Children = new ObservableCollection<DALVERO.SignupViewModel>();

                GetSignupChildPhoneList();
            }
        }

        private void SignUp(string zip)
        {
            LLDataManager.EventManager.EventMan().CheckingLocatedTime();
            // Runs on the UI thread because it reads lv_children.SelectedItems.
            Dispatcher.BeginInvoke(() =>
            {
                // Subscribed before SignUp is called; RemoveSignUpDelegates removes both handlers
                // on either outcome.
                SignupManager.Instance.successCallback += SignUpSuccessWithString;
                SignupManager.Instance.failedCallback += SignUpFail;
                List<TAssetInfo> assetInfolist = new List<TAssetInfo>();
                foreach (Object obj in lv_children.SelectedItems)
                {
                    // Each selected row contributes the TAssetInfo built for it when the phone
                    // list arrived.
                    assetInfolist.Add((obj as DALVERO.SignupViewModel).AssetInfo);
                }
                // Both phone arguments receive the phone number from the query string.
                string firstChildPhNum = paramDict[KEY_PHONE];
                string forgetPhNum = paramDict[KEY_PHONE];
                SignupManager.Instance.SignUp(firstChildPhNum, forgetPhNum, paramDict[KEY_EMAIL], zip, paramDict[KEY_PASSWORD], assetInfolist);
            });
        }

        private void SignUpSuccessWithString(object netResult)
        {
            Dispatcher.BeginInvoke(() =>
            {

                // The signup credentials are stored in AccountManager before any follow-up
                // sign-in.
                AccountManager.Instance.UserName = paramDict[KEY_PHONE];
                AccountManager.Instance.Passwd = paramDict[KEY_PASSWORD];
                RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Signup360.ToString(), R.GetResourceString(Constant.KEY_RES_EMPTY_STRING), ATTFM_WP8_GAEvents.SignupFinish.ToString());
                var status = netResult as string;
                // This status string diverts to a separate sign-in, which navigates on success,
                // instead of navigating directly.
                if (status == "AuthorizationException$InvalidToken")
                {
                    StartSignInFlow();
                    return;
                }
                // With no phone selected the page stays where it is, with only the progress ring
                // cleared.
                if (lv_children.SelectedItems.Count > 0)
                {
                    NavigationService.Navigate(new Uri("/CoreUI/MainPage/MainPage.xaml", UriKind.Relative));
                }
            });
            // Runs right away, not in the queued action, and also queues the progress ring off.
            RemoveSignUpDelegates();
        }

        private void StartSignInFlow()
        {
            loggingInCall = new LoggingInCalls();
            // Subscribed before doSignIn, so the login result reaches ServerCallStatus.
            loggingInCall.serverCallStatusDelegate += new ServerCallStatusDelegate(ServerCallStatus);
            loggingInCall.doSignIn();
        }

        public void ServerCallStatus(ServerCallName callType, Constants.ServerCallStatus callStatus, Object extraPara)
        {
            // Only login results are acted on; any other call type is ignored.
            switch (callType)
            {
                case ServerCallName.ELoginCall:
                    {
                        LoginHandler(callStatus, extraPara);
                    }
                    break;
            }
        }

        private void LoginHandler(Constants.ServerCallStatus callStatus, Object extraPara)
        {
            switch (callStatus)
            {
                case Constants.ServerCallStatus.SUCCESS:
                    {
                        Dispatcher.BeginInvoke(() =>
                        {


                            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.SignIn.ToString(), "login successfully", ATTFM_WP8_GAEvents.SignInSuccess.ToString());
                        });

                        // The account data fetch starts before navigation to the main page is
                        // queued.
                        loggingInCall.GetAccountData();
                        Dispatcher.BeginInvoke(NavigateToMainPage);
                    }
                    break;
                case Constants.ServerCallStatus.FAILED:
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            // The popup is queued a second time from inside the queued action;
                            // extraPara becomes null if it is not an Exception.
                            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle),
                                extraPara as Exception);
                        });
                    }
                    break;


            }
        }

        private void NavigateToMainPage()
        {
            EventManager.EventMan().CheckingLocatedTime();
            NavigationService.Navigate(new Uri("/CoreUI/MainPage/MainPage.xaml", UriKind.Relative));
        }

        private void SignUpFail(Exception e)
        {
            // Unsubscribing first stops a later SignupManager result from reaching this page's
            // handlers.
            RemoveSignUpDelegates();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), e);
        }

        void RemoveSignUpDelegates()
        {
            ShowProgressRing(false);
            SignupManager.Instance.successCallback -= this.SignUpSuccessWithString;
            SignupManager.Instance.failedCallback -= this.SignUpFail;
        }

        /*
         *Methods for child phone list fetch
         */

        private void GetSignupChildPhoneList()
        {
            // Register is disabled and the progress bar spins while the list loads.
            Dispatcher.BeginInvoke(() =>
            {
                btn_locate.IsEnabled = false;
                progress_bar.IsIndeterminate = true;
            });
            // These events are shared with SignUp; both handlers are removed on either outcome, so
            // they are gone before Register subscribes its own.
            SignupManager.Instance.successCallback += SignupChildPhoneListSuccessWithObject;
            SignupManager.Instance.failedCallback += SignupChildPhoneListFail;
            SignupManager.Instance.GetSignupChildPhoneList();
        }
        private void SignupChildPhoneListSuccessWithObject(object childPhList)
        {
            // This queues the Register and progress reset first, while nothing is selected yet, so
            // Register stays off until the later queued action re-enables it after preselection.
            RemoveSignupChildPhoneListDelegates();
            Dispatcher.BeginInvoke(() =>
            {
                List<TSignUpPhoneDetails> phoneDetailsList = childPhList as List<TSignUpPhoneDetails>;
                TAssetInfo info;
                foreach (TSignUpPhoneDetails details in phoneDetailsList)
                {
                    info = new TAssetInfo();
                    info.mdn = details.mdn;
                    info.displayName = Util.FormatPhoneNumber(details.mdn,true);
                    // Every phone starts with periodic notification and the unselected color;
                    // ListView_SelectionChanged recolors it once selected.
                    info.notification = "PERIODICALLY";
                    Children.Add(new DALVERO.SignupViewModel(info,SignupViewModel.UnselectedColor));
                }
                // Set after Children is filled so the list binding picks up the loaded phones.
                DataContext = this;
                // Preselects the first phones up to the limit. For example, with a limit of 3 and
                // 2 phones the loop adds Children[0] and Children[1], then stops because 2 >= 2.
                // Each add raises ListView_SelectionChanged, which recolors the row.
                for (int count = 0; count < Constant.MaxChildLimit; count++)
                {
                    if (lv_children.SelectedItems.Count >= Children.Count)
                        break;
                    lv_children.SelectedItems.Add(Children[count]);
                }
                // Register needs a selected phone, so it stays off when the list brought none.
                btn_locate.IsEnabled = lv_children.SelectedItems.Count > 0;
                // Two or fewer phones show the plain pricing text; more phones show the pricing
                // stack instead.
                if (Children.Count <= 2)
                {
                    txt_pricing.Visibility = Visibility.Visible;
                    stack_pricing.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txt_pricing.Visibility = Visibility.Collapsed;
                    stack_pricing.Visibility = Visibility.Visible;
                }
            });
        }
        private void SignupChildPhoneListFail(Exception e)
        {
            RemoveSignupChildPhoneListDelegates();
            Dispatcher.BeginInvoke(new ShowErrorPopup(IXNOTIAUtils.ShowErrorPopupWithTitle), e);
        }
        private void RemoveSignupChildPhoneListDelegates()
        {
            // Queued so the selection is read and the controls are changed on the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                btn_locate.IsEnabled = lv_children.SelectedItems.Count > 0;
                progress_bar.IsIndeterminate = false;
            });
            SignupManager.Instance.successCallback -= this.SignupChildPhoneListSuccessWithObject;
            SignupManager.Instance.failedCallback -= this.SignupChildPhoneListFail;
        }

        async private void Button_Register_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set on GeocodeManager before the position lookup starts.
            GeocodeManager.Instance.IsFromSignUp = true;
            // Disables Register and the list for the whole signup; RemoveSignUpDelegates turns the
            // ring off again.
            ShowProgressRing(true);
            Windows.Devices.Geolocation.Geoposition pos = null;
            // Any geolocation exception leaves pos null, which falls through to the fixed fallback
            // zip.
            try
            {
                Windows.Devices.Geolocation.Geolocator loc = new Windows.Devices.Geolocation.Geolocator();
                pos = await loc.GetGeopositionAsync();
            }
            catch (Exception)
            {
            }
            if (pos != null)
            {
                GeocodeManager.Instance.CurrentPosition = pos;
                GetZipCode(pos);
            }
            else
            {
                SignUp("94608");
            }
        }
        void GetZipCode(Windows.Devices.Geolocation.Geoposition pos)
        {
            TLongLat loclat = new TLongLat();
            // Coordinates are converted with MapUtils.GetLongFromDouble before the reverse geocode
            // request.
            loclat.longitude = MapUtils.GetLongFromDouble(pos.Coordinate.Longitude);
            loclat.latitude = MapUtils.GetLongFromDouble(pos.Coordinate.Latitude);
            // Subscribed before the request; GotAddress or AddressFailed removes both handlers.
            LLDataManager.GeocodeManager.Instance.successCallback += GotAddress;
            LLDataManager.GeocodeManager.Instance.failedCallback += AddressFailed;
            LLDataManager.GeocodeManager.Instance.ReverseGeocode(loclat);
        }
        private void AddressFailed(Exception e)
        {
            RemoveReverGeocodingDelegates();
            SignUp("94608");
        }
        private void GotAddress(object result)
        {
            RemoveReverGeocodingDelegates();
            // A result that is not a TAddress is treated like a failure and uses the fallback zip.
            TAddress address = result as TAddress;
            if (address != null)
            {
                SignUp(address.zipcode);
            }
            else
            {
                SignUp("94608");
            }                        
        }
        void RemoveReverGeocodingDelegates()
        {
            LLDataManager.GeocodeManager.Instance.successCallback -= this.GotAddress;
            LLDataManager.GeocodeManager.Instance.failedCallback -= this.AddressFailed;
        }

        public void ShowProgressRing(bool showRing)
        {
            // One switch sets Register, the progress bar and the list together, so they cannot
            // disagree.
            Dispatcher.BeginInvoke(() =>
            {
                btn_locate.IsEnabled = !showRing;
                progress_bar.IsIndeterminate = showRing;
                lv_children.IsEnabled = !showRing;
            });
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When a new selection goes past MaxChildLimit, the last added item is removed. That
            // removal raises this handler again, which recolors the item as unselected and updates
            // Register.
            while (lv_children.SelectedItems.Count > Constant.MaxChildLimit)
            {
                if (e.AddedItems.Count > 0)
                {
                    Object objRemove = e.AddedItems[e.AddedItems.Count - 1];
                    lv_children.SelectedItems.Remove(objRemove);
                    return;
                }
            }
            SignupViewModel svm;
            // When an event carries both added and removed items, only the added ones are
            // recolored.
            if (e.AddedItems.Count > 0)
            {
                foreach (Object obj in e.AddedItems)
                {
                    svm = obj as SignupViewModel;
                    if (svm != null)
                        svm.TextColor = SignupViewModel.SelectedColor;
                }
            }
            else if (e.RemovedItems.Count > 0)
            {
                foreach (Object obj in e.RemovedItems)
                {
                    svm = obj as SignupViewModel;
                    if (svm != null)
                        svm.TextColor = SignupViewModel.UnselectedColor;
                }
            }
            // Register stays enabled only while at least one phone is selected.
            if (lv_children.SelectedItems.Count == 0)
            {
                btn_locate.IsEnabled = false;
            }
            else
            {
                btn_locate.IsEnabled = true;
            }
        }
    }
}
