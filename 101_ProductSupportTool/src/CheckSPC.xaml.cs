/*
 * Guards a page behind an unlock code (SPC) with a limited number of tries. The constructor makes
 * sure the shared ServiceSettings.imd object exists and asks it for the maximum retry count.
 * OnNavigatedTo reads the target page's ID, type and name from the NavigationData entry in
 * isolated storage, and goes straight back if that page is already flagged bPassSPC. The OK button
 * sends the code to imd.CheckSPC. On success it sets bPassSPC and either opens GroupList with
 * editing enabled or, for page type 3, sends an item update. Every empty, wrong or failing entry
 * costs one try, and running out opens SPCFailure.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Product_Support_Tool.Resources;

namespace Product_Support_Tool
{
    public partial class CheckSPC : PhoneApplicationPage
    {
        /// <summary>
        /// Empty on a fresh page, which is what makes OnNavigatedTo read the name from storage.
        /// </summary>
        string m_strPageName = "";
        string m_strPageID = "";
        string m_strPageType = "";
        /// <summary>
        /// Remaining tries for this page instance; 15 holds only until GetMaxSPCRetryCount passes
        /// it by ref and it takes whatever that call leaves in it. Each new CheckSPC starts over
        /// from the constructor, so the count is not carried between instances.
        /// </summary>
        uint m_uSPCRetryCount = 15;

        public CheckSPC()
        {
            InitializeComponent();
            // imd is a static shared by all pages; whichever page is built first creates it, and
            // every later DebugLog and service call goes through it.
            if (ServiceSettings.imd == null)
            {
                ServiceSettings.imd = new ServiceSettings();
            }
            ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Initialization.";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            // Must run after imd exists, since it calls into imd.
            GetMaxSPCRetryCount();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // The target page arrives through the NavigationData key in isolated storage, not
                // through the query string; when the key is missing the fields stay empty and the
                // type check below ends the method.
                if (IsolatedStorageSettings.ApplicationSettings.Contains("NavigationData"))
                {
                    NavigationSettings temp = IsolatedStorageSettings.ApplicationSettings["NavigationData"] as NavigationSettings;
                    NavigationData.navigationdata = temp;
                    m_strPageID = NavigationData.navigationdata.strPageID;
                    m_strPageType = NavigationData.navigationdata.strPageType;
                }
                else
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] No NAVIGATION_DATA.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }

                // Only the type is checked here; an empty or non-numeric page ID makes int.Parse
                // throw further down, which lands in the catch and is only logged.
                if (string.IsNullOrEmpty(m_strPageType))
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Missing PageType.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    return;
                }

                // On a first visit the name is still empty, so this is skipped and the block below
                // loads and shows it; on a later visit to the same instance, such as after Back,
                // the kept name is shown directly.
                if (!string.IsNullOrEmpty(m_strPageName))
                {
                    PageTitle.Text = m_strPageName;
                }

                if (string.IsNullOrEmpty(m_strPageName))
                {
                    // Reads the same storage entry a second time only to pick up strPageName.
                    if (IsolatedStorageSettings.ApplicationSettings.Contains("NavigationData"))
                    {
                        NavigationSettings temp = IsolatedStorageSettings.ApplicationSettings["NavigationData"] as NavigationSettings;
                        NavigationData.navigationdata = temp;
                        m_strPageName = NavigationData.navigationdata.strPageName;
                    }
                    else
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] No NAVIGATION_DATA.";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    }

                    if (!string.IsNullOrEmpty(m_strPageName))
                    {
                        PageTitle.Text = m_strPageName;
                    }

                    ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Navigated Information, " +
                                                  "PageName=[" + m_strPageName + "], " +
                                                  "PageID=[" + m_strPageID + "], " +
                                                  "PageType=[" + m_strPageType + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }

                // The page ID indexes the page-settings collection directly, e.g. "4" reads entry
                // 4. If the code was already accepted for this page, the user is sent back at once
                // when possible, so pressing Back from GroupList lands here and goes back one more
                // step.
                if (ServiceSettings.m_PageSettings.Get_PageSettings()[int.Parse(m_strPageID)].bPassSPC == true)
                {
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }

            }
            catch (Exception ex)
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Navigate to CheckSPC Exception: " + ex.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            }
        }

        /// <summary>
        /// Asks the service for the allowed number of tries; a nonzero uResult or an exception is
        /// only logged, and the count stays as it is after the call.
        /// </summary>
        void GetMaxSPCRetryCount()
        {
            try
            {
                uint uResult = 0;
                ServiceSettings.imd.GetMaxSPCRetry(ref m_uSPCRetryCount, ref uResult);
                ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Get Max SPC Retry Count, " +
                                              "Result=[" + uResult + "], " +
                                              "SPCRetryCount=[" + m_uSPCRetryCount + "].";
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                if (uResult != 0)
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Get Max SPC Retry Count Failed.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }
            }
            catch (Exception ex)
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Get MaxSPC RetryCount Exception: " + ex.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            }
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            string strURL;
            // With zero tries left, every click goes straight to SPCFailure without checking the
            // entry.
            if (m_uSPCRetryCount == 0)
            {
                strURL = "/ProductSupportTool;component/SPCFailure.xaml";
                NavigationService.Navigate(new Uri(strURL, UriKind.RelativeOrAbsolute));
            }
            else if (PWDBox.Password.Length == 0)
            {
                // The guard keeps the unsigned counter from wrapping from 0 to 4294967295.
                if (m_uSPCRetryCount > 0)
                {
                    m_uSPCRetryCount--;
                }
                ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] PWDBox.Password.Length = 0, SPC Code Retry Count=[" + m_uSPCRetryCount + "].";
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                // An empty entry counts as a failed try; e.g. with 1 try left it drops to 0 and
                // SPCFailure opens, otherwise a message box asks again.
                if (m_uSPCRetryCount == 0)
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Navigate to SPCFailure.xaml.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    strURL = "/ProductSupportTool;component/SPCFailure.xaml";
                    NavigationService.Navigate(new Uri(strURL, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    MessageBox.Show("Check unlock code failed. Please input again.",
                                    "Service tools",
                                    MessageBoxButton.OK);
                }
            }
            else
            {
                uint uResult = 0;
                try
                {
                    // A uResult of 0 means the code was accepted; any other value is treated as a
                    // wrong code.
                    ServiceSettings.imd.CheckSPC(PWDBox.Password, ref uResult);
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Check SPC Code, " +
                                                  "Result=[" + uResult + "], " +
                                                  "PassWD=[***].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                    if (uResult == 0)
                    {
                        // Recording the pass on the shared page settings is what lets
                        // OnNavigatedTo skip the prompt next time for this page ID.
                        ServiceSettings.m_PageSettings.Get_PageSettings()[int.Parse(m_strPageID)].bPassSPC = true;
                        
                        // Page type decides what follows a correct code: 2 and any type other than
                        // 3 both open GroupList with Editable "true", while 3 only sends an update
                        // and stays on this page.
                        if (int.Parse(m_strPageType) == 2)
                        {
                            ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Navigate to GroupList, " +
                                                          "PageName=[" + m_strPageName + "], " +
                                                          "PageID=[" + m_strPageID + "], " +
                                                          "GroupName=[" + m_strPageName + "], " +
                                                          "PageType=[" + m_strPageType + "], " +
                                                          "Editable=[true].";
                            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                            // Resets the shared navigation settings, then sets page name, ID, type
                            // and Editable "true" before NavigationData is stored for the next
                            // page.
                            ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "true";
                            // Written and saved before navigating, because GroupList's
                            // OnNavigatedTo reads this entry back from storage.
                            IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                            IsolatedStorageSettings.ApplicationSettings.Save();
                            strURL = "/ProductSupportTool;component/GroupList.xaml";
                            NavigationService.Navigate(new Uri(strURL, UriKind.RelativeOrAbsolute));
                        }
                        else if (int.Parse(m_strPageType) == 3)
                        {
                            // For type 3 a service-item update with dwGroupID 902 is sent; a
                            // nonzero uResult is only logged, and no navigation follows.
                            ServiceSettings.Struct_SERVICE_ITEM_UPDATE m_Struct_Service_Update = new ServiceSettings.Struct_SERVICE_ITEM_UPDATE();
                            m_Struct_Service_Update.dwGroupID = 902;
                            ServiceSettings.imd.SetItemDetail(ref m_Struct_Service_Update, ref uResult);
                            if (uResult != 0)
                            {
                                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Set RIL Command(FUNC_COLDBOOT) Function Failed.";
                                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                            }
                        }
                        else
                        {
                            ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Navigate to GroupList, " +
                                                          "PageName=[" + m_strPageName + "], " +
                                                          "PageID=[" + m_strPageID + "], " +
                                                          "PageType=[" + m_strPageType + "], " +
                                                          "Editable=[true].";
                            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                            ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
                            ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "true";
                            IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                            IsolatedStorageSettings.ApplicationSettings.Save();
                            strURL = "/ProductSupportTool;component/GroupList.xaml";
                            NavigationService.Navigate(new Uri(strURL, UriKind.RelativeOrAbsolute));
                        }
                    }
                    else
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Check SPC Code Failed, " +
                                                      "Result=[" + uResult + "], " +
                                                      "PassWD=[***].";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                        // A wrong code clears the box, withdraws any earlier pass for this page
                        // and costs one try; e.g. with 3 tries left the count becomes 2 and a
                        // message box asks again, while with 1 left it becomes 0 and SPCFailure
                        // opens.
                        PWDBox.Password = "";
                        ServiceSettings.m_PageSettings.Get_PageSettings()[int.Parse(m_strPageID)].bPassSPC = false;
                        if (m_uSPCRetryCount > 0)
                        {
                            m_uSPCRetryCount--;
                        }
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] SPC Code Retry Count=[" + m_uSPCRetryCount + "].";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                        if (m_uSPCRetryCount == 0)
                        {
                            ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Navigate to SPCFailure.xaml.";
                            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                            strURL = "/ProductSupportTool;component/SPCFailure.xaml";
                            NavigationService.Navigate(new Uri(strURL, UriKind.RelativeOrAbsolute));
                        }
                        else
                        {
                            MessageBox.Show("Check unlock code failed. Please input again.",
                                            "Service tools",
                                            MessageBoxButton.OK);
                        }
                    }

                }
                catch (Exception ex)
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][CheckSPC] Click OK Button Exception: " + ex.ToString();
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                    // An exception during the check, including an unparsable page ID or type, is
                    // handled like a wrong code, so it also uses up a try.
                    PWDBox.Password = "";
                    int iPageID;
                    // TryParse instead of Parse, because a non-numeric page ID may be the very
                    // thing that threw.
                    if (int.TryParse(m_strPageID, out iPageID))
                    {
                        ServiceSettings.m_PageSettings.Get_PageSettings()[iPageID].bPassSPC = false;
                    }
                    if (m_uSPCRetryCount > 0)
                    {
                        m_uSPCRetryCount--;
                    }
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] SPC Code Retry Count=[" + m_uSPCRetryCount + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    if (m_uSPCRetryCount == 0)
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [CheckSPC] Navigate to SPCFailure.xaml.";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                        strURL = "/ProductSupportTool;component/SPCFailure.xaml";
                        NavigationService.Navigate(new Uri(strURL, UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        MessageBox.Show("Check unlock code failed. Please input again.",
                                        "Service tools",
                                        MessageBoxButton.OK);
                    }
                }
            }
        }
    }
}
