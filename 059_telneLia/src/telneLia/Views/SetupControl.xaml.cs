/*
 * Lets the user pick one of five server tiers, edit four URL fields and pick a version, then saves
 * these and starts a data call. The constructor builds one fixed settings dictionary per tier and
 * the lists behind three pickers. Picking a tier makes tier_to_save refer to that tier's
 * dictionary and copies its URLs into the text boxes, while the version picker writes into
 * whatever dictionary tier_to_save holds at that moment. On load the pickers and boxes are set
 * from the current webServiceURL values. Save copies the text boxes and tier_to_save into a
 * SettingsURL, then builds a fresh view model and calls startJSONCall.
 */
using lanmeVo;
using telneLia.Common_Classes;
using telneLia.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using telneLia.Model;

namespace telneLia.Views
{
    public partial class SetupControl : UserControl
    {
        /// <summary>
        /// Replaced by a new instance on every save; null until the first save.
        /// </summary>
        public MobileNavigationViewModel mobileNavVM;

        /// <summary>
        /// Created once in the constructor and written again on every save.
        /// </summary>
        SettingsURL settings;

        /// <summary>
        /// Each tier dictionary holds the same twelve keys, and SaveBtn_Click and
        /// TierSelectorPicker_SelectionChanged read them by name.
        /// </summary>
        public Dictionary<string, string> tier_prod = new Dictionary<string, string>();
        public Dictionary<string, string> tier_pvt = new Dictionary<string, string>();
        public Dictionary<string, string> tier_uat = new Dictionary<string, string>();
        public Dictionary<string, string> tier_qa = new Dictionary<string, string>();
        public Dictionary<string, string> tier_dev = new Dictionary<string, string>();

        /// <summary>
        /// Starts empty. Once a tier is picked it refers to that tier's dictionary, not a copy, so
        /// a version written through it changes the tier dictionary itself and is still there if
        /// that tier is picked again. If VersionCodeSetting is missing, SaveBtn_Click treats it as
        /// no tier picked.
        /// </summary>
        public Dictionary<string, string> tier_to_save = new Dictionary<string, string>();

        /// <summary>
        /// Each list is its picker's ItemsSource, so a picker's SelectedIndex is also a position in
        /// the list; the selection handlers index the lists with it.
        /// </summary>
        List<string> dataSourceWebService = new List<string>();
        List<string> dataSourceMobile = new List<string>();
        List<string> dataSourceVersions = new List<string>();

        public SetupControl()
        {
            // Must come before the sizing lines, since scrollViewer and the pickers exist only
            // after InitializeComponent.
            InitializeComponent();

            //To deal with the landscape page
            scrollViewer.Width = Application.Current.Host.Content.ActualWidth;
            // Portrait sizing from the host content; SetupControl_OrientationChanged changes it
            // after rotation.
            scrollViewer.Height = Application.Current.Host.Content.ActualHeight;

            settings = new SettingsURL();
            //PROD
            {
                tier_prod.Add("WebServiceUrlSetting", "https://m.provider.example");
                tier_prod.Add("MobNavPrefixSetting", "https://m.provider.example");
                tier_prod.Add("EcomPrefixSetting", "https://m.provider.example");
                tier_prod.Add("SupportPrefixSetting", "https://m.provider.example");
                tier_prod.Add("ShopPrefixSetting", "https://m.provider.example");
                tier_prod.Add("GophonePrefixSetting", "https://prepaid.provider.example/websc/login.html");
                tier_prod.Add("ContactUrlSetting", "https://www.provider.example/contactus/mobile.html");
                tier_prod.Add("FeedbackEmailAddrSetting", "customercare@provider.example");
                tier_prod.Add("CysarexDCSSIPSetting", "app_pvt.mobilemyaccount");
                tier_prod.Add("AppVersionSetting", "4.1");
                tier_prod.Add("AppVersionViewableSetting", "4.1");
                tier_prod.Add("VersionCodeSetting", "YOUR_VERSION_CODE");

                // PVT, and UAT below, differ from PROD only in WebServiceUrlSetting. That is the
                // one key TierSelectorPicker_Loaded compares, so it alone tells these tiers apart.
                tier_pvt.Add("WebServiceUrlSetting", "https://dss-p3wap1w1.provider.example:8443");
                tier_pvt.Add("MobNavPrefixSetting", "https://m.provider.example");
                tier_pvt.Add("EcomPrefixSetting", "https://m.provider.example");
                tier_pvt.Add("SupportPrefixSetting", "https://m.provider.example");
                tier_pvt.Add("ShopPrefixSetting", "https://m.provider.example");
                tier_pvt.Add("GophonePrefixSetting", "https://prepaid.provider.example/websc/login.html");
                tier_pvt.Add("ContactUrlSetting", "https://www.provider.example/contactus/mobile.html");
                tier_pvt.Add("FeedbackEmailAddrSetting", "customercare@provider.example");
                tier_pvt.Add("CysarexDCSSIPSetting", "app_pvt.mobilemyaccount");
                tier_pvt.Add("AppVersionSetting", "4.1");
                tier_pvt.Add("AppVersionViewableSetting", "4.1");
                tier_pvt.Add("VersionCodeSetting", "YOUR_VERSION_CODE");

                tier_uat.Add("WebServiceUrlSetting", "https://dssbpe2-m.provider.example");
                tier_uat.Add("MobNavPrefixSetting", "https://m.provider.example");
                tier_uat.Add("EcomPrefixSetting", "https://m.provider.example");
                tier_uat.Add("SupportPrefixSetting", "https://m.provider.example");
                tier_uat.Add("ShopPrefixSetting", "https://m.provider.example");
                tier_uat.Add("GophonePrefixSetting", "https://prepaid.provider.example/websc/login.html");
                tier_uat.Add("ContactUrlSetting", "https://www.provider.example/contactus/mobile.html");
                tier_uat.Add("FeedbackEmailAddrSetting", "customercare@provider.example");
                tier_uat.Add("CysarexDCSSIPSetting", "app_pvt.mobilemyaccount");
                tier_uat.Add("AppVersionSetting", "4.1");
                tier_uat.Add("AppVersionViewableSetting", "4.1");
                tier_uat.Add("VersionCodeSetting", "YOUR_VERSION_CODE");

                tier_qa.Add("WebServiceUrlSetting", "https://dssqa1-m.stage.provider.example");
                tier_qa.Add("MobNavPrefixSetting", "http://m.provider.example");
                tier_qa.Add("EcomPrefixSetting", "https://tst15.stage.provider.example");
                tier_qa.Add("SupportPrefixSetting", "http://m.provider.example");
                tier_qa.Add("ShopPrefixSetting", "http://m.provider.example");
                tier_qa.Add("GophonePrefixSetting", "https://prepaid.provider.example/websc/login.html");
                tier_qa.Add("ContactUrlSetting", "https://www.provider.example/contactus/mobile.html");
                tier_qa.Add("FeedbackEmailAddrSetting", "customercare@provider.example");
                tier_qa.Add("CysarexDCSSIPSetting", "app_pvt.mobilemyaccount");
                tier_qa.Add("AppVersionSetting", "4.1");
                tier_qa.Add("AppVersionViewableSetting", "4.1");
                tier_qa.Add("VersionCodeSetting", "YOUR_VERSION_CODE");

                tier_dev.Add("WebServiceUrlSetting", "https://dssdev1-m.stage.provider.example");
                tier_dev.Add("MobNavPrefixSetting", "https://tst02.stage.provider.example");
                tier_dev.Add("EcomPrefixSetting", "https://tst02.stage.provider.example");
                tier_dev.Add("SupportPrefixSetting", "https://tst20.stage.provider.example");
                tier_dev.Add("ShopPrefixSetting", "https://tst20.stage.provider.example");
                tier_dev.Add("GophonePrefixSetting", "https://prepaid.provider.example/websc/login.html");
                tier_dev.Add("ContactUrlSetting", "https://www.provider.example/contactus/mobile.html");
                tier_dev.Add("FeedbackEmailAddrSetting", "customercare@provider.example");
                tier_dev.Add("CysarexDCSSIPSetting", "app_pvt.mobilemyaccount");
                tier_dev.Add("AppVersionSetting", "4.1");
                tier_dev.Add("AppVersionViewableSetting", "4.1");
                tier_dev.Add("VersionCodeSetting", "YOUR_VERSION_CODE");
            }


            // Positions 0–4 line up with the five tiers set in
            // TierSelectorPicker_SelectionChanged. An entry here need not equal that tier's
            // WebServiceUrlSetting, because the tier handler writes the tier's value into the text
            // box afterwards.
            dataSourceWebService.Add("https://m.provider.example");
            dataSourceWebService.Add("http://dss-p3wap1w1.provider.example");
            dataSourceWebService.Add("https://dssbpe2-m.provider.example");
            dataSourceWebService.Add("https://dssqa3-m.stage.provider.example");
            dataSourceWebService.Add("https://dssdev2-m.stage.provider.example");
            WebServerSelectorPicker.ItemsSource = dataSourceWebService;

            // Only four entries; the tier handler selects positions 0, 1 and 2.
            dataSourceMobile.Add("https://m.provider.example");
            dataSourceMobile.Add("https://tst20.stage.provider.example");
            dataSourceMobile.Add("https://tst33.stage.provider.example");
            dataSourceMobile.Add("https://tst04.stage.provider.example");
            MobileSelectorPicker.ItemsSource = dataSourceMobile;

            // The order must match the index-to-version mapping in
            // BESTSelectorPicker_SelectionChanged and BESTSelectorPicker_Loaded: index 0 is "4.3"
            // and index 4 is "2.6".
            dataSourceVersions.Add("4.3");
            dataSourceVersions.Add("4.2");
            dataSourceVersions.Add("3.1");
            dataSourceVersions.Add("3.0");
            dataSourceVersions.Add("2.6");
            BESTSelectorPicker.ItemsSource = dataSourceVersions;
        }
        /// <summary>
        /// In either landscape orientation the height takes the host's ActualWidth and the width
        /// takes its ActualHeight less 72. Every other orientation restores the portrait sizing set
        /// in the constructor.
        /// </summary>
        public void SetupControl_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (e.Orientation)
            {

                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    scrollViewer.Height = Application.Current.Host.Content.ActualWidth;
                    scrollViewer.Width = Application.Current.Host.Content.ActualHeight - 72;
                    break;
                default:
                    scrollViewer.Width = Application.Current.Host.Content.ActualWidth;
                    scrollViewer.Height = Application.Current.Host.Content.ActualHeight;
                    break;
            }
        }

        /// <summary>
        /// Closes the panel without writing to SettingsURL, so text edits are dropped. Version
        /// choices already written into tier dictionaries stay there for the life of this control.
        /// </summary>
        private void DissmissBtn_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).theMainPage.mainWrapperControl.HideSetup();
        }

        /// <summary>
        /// Only the four URL fields come from the text boxes; the remaining settings are read from
        /// tier_to_save. If no tier has ever been selected, the PROD tier values are used, keeping
        /// any version already picked.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Every tier dictionary contains VersionCodeSetting, so its absence means no tier was
            // ever picked. tier_to_save is then still the initial dictionary, holding at most the
            // two version keys written by BESTSelectorPicker_SelectionChanged.
            if (!tier_to_save.ContainsKey("VersionCodeSetting"))
            {
                Dictionary<string, string> chosen = tier_to_save;
                // Switches to the PROD dictionary itself and copies the earlier entries over it.
                // For example, picking version index 1 with no tier leaves AppVersionSetting and
                // AppVersionViewableSetting as "4.2", so PROD is saved with "4.2" instead of its
                // "4.1".
                tier_to_save = tier_prod;
                foreach (KeyValuePair<string, string> pair in chosen)
                    tier_to_save[pair.Key] = pair.Value;
            }
            settings.WebServiceUrlSetting = WebServiceUrlTxt.Text;
            settings.MobNavPrefixSetting = MobNavPrefixTxt.Text;
            settings.EcomPrefixSetting = EcomPrefixTxt.Text;
            settings.SupportPrefixSetting = tier_to_save["SupportPrefixSetting"];
            settings.ShopPrefixSetting = ShopPrefixTxt.Text;
            settings.GophonePrefixSetting = tier_to_save["GophonePrefixSetting"];
            settings.ContactUrlSetting = tier_to_save["ContactUrlSetting"];
            settings.FeedbackEmailAddrSetting = tier_to_save["FeedbackEmailAddrSetting"];
            settings.CysarexDCSSIPSetting = tier_to_save["CysarexDCSSIPSetting"];
            settings.AppVersionSetting = tier_to_save["AppVersionSetting"];
            settings.AppVersionViewableSetting = tier_to_save["AppVersionViewableSetting"];
            settings.VersionCodeSetting = tier_to_save["VersionCodeSetting"];

            String ConnectionString = "Data Source=isostore:/MobNav.sdf";
            // A new view model over the isolated-storage database MobNav.sdf is built on each
            // save. It is created only after every setting above is assigned, and startJSONCall
            // runs before the panel is hidden.
            mobileNavVM = new MobileNavigationViewModel(ConnectionString);

            mobileNavVM.startJSONCall();
            ((App)Application.Current).theMainPage.mainWrapperControl.HideSetup();
        }

        #region PICKERS
        /// <summary>
        /// Indexes 0–4 map to PROD, PVT, UAT, QA and DEV. Any other index matches no branch, so
        /// tier_to_save keeps the dictionary it had and the lookups below read that one.
        /// </summary>
        private void TierSelectorPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TierSelectorPicker.SelectedIndex == 0)//PROD
            {
                // Setting the other pickers' indexes can raise their SelectionChanged handlers,
                // which put their own list entries into WebServiceUrlTxt and MobNavPrefixTxt. The
                // assignments after the branches run later and replace those with the tier's
                // values.
                WebServerSelectorPicker.SelectedIndex = 0;
                MobileSelectorPicker.SelectedIndex = 0;
                tier_to_save = tier_prod;
            }
            else if (TierSelectorPicker.SelectedIndex == 1)//PVT
            {
                WebServerSelectorPicker.SelectedIndex = 1;
                MobileSelectorPicker.SelectedIndex = 0;
                tier_to_save = tier_pvt;
            }
            else if (TierSelectorPicker.SelectedIndex == 2)//UAT
            {
                WebServerSelectorPicker.SelectedIndex = 2;
                MobileSelectorPicker.SelectedIndex = 0;
                tier_to_save = tier_uat;
            }
            else if (TierSelectorPicker.SelectedIndex == 3)//QA
            {
                WebServerSelectorPicker.SelectedIndex = 3;
                MobileSelectorPicker.SelectedIndex = 1;
                tier_to_save = tier_qa;
            }
            else if (TierSelectorPicker.SelectedIndex == 4)//DEV
            {
                WebServerSelectorPicker.SelectedIndex = 4;
                MobileSelectorPicker.SelectedIndex = 2;
                tier_to_save = tier_dev;
            }

            WebServiceUrlTxt.Text = tier_to_save["WebServiceUrlSetting"];
            MobNavPrefixTxt.Text = tier_to_save["MobNavPrefixSetting"];
            EcomPrefixTxt.Text = tier_to_save["EcomPrefixSetting"];
            ShopPrefixTxt.Text = tier_to_save["ShopPrefixSetting"];

            // Switching tiers swaps the dictionary that BESTSelectorPicker_SelectionChanged wrote
            // into, so the selected version is applied again to the new tier. An index of -1 means
            // no version is selected, and the tier keeps its stored version.
            if (BESTSelectorPicker.SelectedIndex != -1)
            {
                tier_to_save["AppVersionSetting"] = BESTSelectorPicker.Items[BESTSelectorPicker.SelectedIndex].ToString();
                tier_to_save["AppVersionViewableSetting"] = BESTSelectorPicker.Items[BESTSelectorPicker.SelectedIndex].ToString();
            }
        }

        private void WebServerSelectorPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A value typed into WebServiceUrlTxt by hand is overwritten whenever this selection
            // changes.
            string selectedItem = dataSourceWebService[WebServerSelectorPicker.SelectedIndex];
            WebServiceUrlTxt.Text = selectedItem;
        }
        private void MobileSelectorPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern as the web service picker, filling MobNavPrefixTxt from
            // dataSourceMobile.
            string selectedItem = dataSourceMobile[MobileSelectorPicker.SelectedIndex];
            MobNavPrefixTxt.Text = selectedItem;
        }

        /// <summary>
        /// Writes into the dictionary tier_to_save refers to at the time. That is a tier's own
        /// dictionary once a tier is picked, otherwise the initial one, which SaveBtn_Click then
        /// merges over PROD. The strings repeat dataSourceVersions by position, and any other index
        /// changes nothing.
        /// </summary>
        private void BESTSelectorPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (BESTSelectorPicker.SelectedIndex == 0)
            {
                tier_to_save["AppVersionSetting"] = "4.3";
                tier_to_save["AppVersionViewableSetting"] = "4.3";
            }
            else if (BESTSelectorPicker.SelectedIndex == 1)
            {
                tier_to_save["AppVersionSetting"] = "4.2";
                tier_to_save["AppVersionViewableSetting"] = "4.2";
            }
            else if (BESTSelectorPicker.SelectedIndex == 2)
            {
                tier_to_save["AppVersionSetting"] = "3.1";
                tier_to_save["AppVersionViewableSetting"] = "3.1";
            }
            else if (BESTSelectorPicker.SelectedIndex == 3)
            {
                tier_to_save["AppVersionSetting"] = "3.0";
                tier_to_save["AppVersionViewableSetting"] = "3.0";
            }
            else if (BESTSelectorPicker.SelectedIndex == 4)
            {
                tier_to_save["AppVersionSetting"] = "2.6";
                tier_to_save["AppVersionViewableSetting"] = "2.6";
            }

        }

        #endregion

        private void TierSelectorPicker_Loaded(object sender, RoutedEventArgs e)
        {
            lanmeVoDebug.WriteLine("TierSelector --- Loaded");

            // Tiers are checked in order PROD, PVT, UAT, QA, DEV against WebServiceUrlSetting. For
            // example, a DSS_PREFIX equal to the QA entry gives index 3. With no match the picker
            // keeps its current index.
            if (webServiceURL.DSS_PREFIX == tier_prod["WebServiceUrlSetting"])
                TierSelectorPicker.SelectedIndex = 0;
            else if (webServiceURL.DSS_PREFIX == tier_pvt["WebServiceUrlSetting"])
                TierSelectorPicker.SelectedIndex = 1;
            else if (webServiceURL.DSS_PREFIX == tier_uat["WebServiceUrlSetting"])
                TierSelectorPicker.SelectedIndex = 2;
            else if (webServiceURL.DSS_PREFIX == tier_qa["WebServiceUrlSetting"])
                TierSelectorPicker.SelectedIndex = 3;
            else if (webServiceURL.DSS_PREFIX == tier_dev["WebServiceUrlSetting"])
                TierSelectorPicker.SelectedIndex = 4;

            // Setting the index above can run TierSelectorPicker_SelectionChanged, which fills the
            // boxes with tier defaults. These lines run afterwards, so the boxes show the values
            // currently in webServiceURL.
            WebServiceUrlTxt.Text = webServiceURL.DSS_PREFIX;
            MobNavPrefixTxt.Text = webServiceURL.MOBNAV_PREFIX;
            EcomPrefixTxt.Text = webServiceURL.ECOM_PREFIX;
            ShopPrefixTxt.Text = webServiceURL.SHOP_PREFIX;
        }

        /// <summary>
        /// The reverse of BESTSelectorPicker_SelectionChanged: an APP_VERSION of "3.1" gives index
        /// 2. A version not in the list, such as the tiers' default "4.1", leaves the selection
        /// unchanged.
        /// </summary>
        private void BESTSelectorPicker_Loaded(object sender, RoutedEventArgs e)
        {
            if (webServiceURL.APP_VERSION == "4.3")
                BESTSelectorPicker.SelectedIndex = 0;
            else if (webServiceURL.APP_VERSION == "4.2")
                BESTSelectorPicker.SelectedIndex = 1;
            else if (webServiceURL.APP_VERSION == "3.1")
                BESTSelectorPicker.SelectedIndex = 2;
            else if (webServiceURL.APP_VERSION == "3.0")
                BESTSelectorPicker.SelectedIndex = 3;
            else if (webServiceURL.APP_VERSION == "2.6")
                BESTSelectorPicker.SelectedIndex = 4;

        }
    }
}
