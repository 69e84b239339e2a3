using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Product_Support_Tool;
using System.Windows.Threading;
using System.IO.IsolatedStorage;

namespace Product_Support_Tool
{
    public partial class MainPage : PhoneApplicationPage
    {        
        List<Button> m_ButtonList = new List<Button>();

        bool _trustedCall;


        // Constructor
        public MainPage()
        {
            InitializeComponent();
            Loaded += PageLoad;

            //init IMD module
            ServiceSettings.imd = new ServiceSettings();
            // Debug Log
            ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Initialization.";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
        }


        // Event handler which is executed when the page is loaded.
        protected void PageLoad(object sender, EventArgs e)
        {
            String strValue = String.Empty;
            try
            {
                NavigationContext navContext = base.NavigationContext;
                IDictionary<String, String> objDict = navContext.QueryString;

                objDict.TryGetValue("caller", out strValue);

                _trustedCall = true;

                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] PageLoad(), caller=[ - " + strValue + "], " + "_trustedCall=[ - " + _trustedCall + "].";
                 ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);      
            }
            catch (System.NullReferenceException objExcption)
            {
                _trustedCall = false;
                // Debug Log
                if (ServiceSettings.imd != null)
                {
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] TryGetValue on NavigationContext.QueryString Null Reference Exception:  - " + objExcption.ToString();
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
                }              
            }
            // Init Wait UI
            textBlock_Desc.Text = "Loading ...";

            if (true == _trustedCall)
            {               
                scrollViewer1.Visibility = System.Windows.Visibility.Visible;
                ItemListBox.Visibility = System.Windows.Visibility.Collapsed;

                if (0 == ServiceSettings.m_PageSettings.Get_PageSettings().Count)
                {
                    // Load Page Data
                    LoadPageData();
                }
                textBlock_Desc.Text = "Select function set:";
                // Init Page Button UI Components
                InitPageButtonUI();

                // Restore Settings Data
                RestoreSettings();
            }
            else
            {
                scrollViewer1.Visibility = System.Windows.Visibility.Collapsed;
                ItemListBox.Visibility = System.Windows.Visibility.Visible;

                DataContext = new Product_Support_Tool.ItemModel();

                // Init Group Items UI Components
                InitGroupItemsUI();

                // Init Page Content
                textBlock_Desc.Text = "";
                return;
            }
        }

        // Init Group Items UI Components
        private void InitGroupItemsUI()
        {
            UInt32 uRet = 0;
            UInt32 uCount = 0;
            try
            {
                ServiceSettings.Struct_SERVICE_ITEM_QUERY objItem = new ServiceSettings.Struct_SERVICE_ITEM_QUERY();
                //Get Group Item Count
                ServiceSettings.imd.GetItemCount(0, 904, ref uCount, ref uRet);

                if (0 == uRet)
                {
                    for (uint i = 0; i < uCount; i++)
                    {
                        objItem.dwPageID = 0;
                        objItem.dwGroupID = 904;
                        objItem.dwItemID = i;

                        ServiceSettings.imd.GetItemDetail(ref objItem, ref uRet);

                        // Debug Log
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Get Item Detail, ItemID=[ - " + i + "], ItemTitle=[ - " + objItem.strItemTitle + "], ItemValue=[ - "
                            + objItem.strItemVal + "].";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                        if (0 == uRet)
                        {
                            ItemModel.DetailItems.Add(new ItemViewModel()
                                {
                                    strItemText = objItem.strItemTitle,
                                    strItemValue = objItem.strItemVal
                                    , uItemType = objItem.dwItemType
                                    , uItemAttr = objItem.dwItemAttr
                                    , uItemOptionCount = objItem.dwItemOptionCount
                                });
                        }
                    }
                }
                else
                {
                    // Debug Log
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Get RIL Command(FUNC_APP_LAUNCH) Function Failed.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                }
            }
            catch (Exception objEx)
            {
                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Get Group Item Count Exception:  - " + objEx.ToString(); ;
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);                
            }
        }

        public static void RestoreSettings()
        { 
            try
            {
                //Restore itemdata
                if (IsolatedStorageSettings.ApplicationSettings.Contains("CollectionItemData"))
                {
                    List<ItemSettings> colldata = IsolatedStorageSettings.ApplicationSettings["CollectionItemData"] as List<ItemSettings>;

                    GlobalItemSettings.collectiondata = colldata;

                    IsolatedStorageSettings.ApplicationSettings.Remove("CollectionItemData");
                }


                //Restore pagedata
                if (IsolatedStorageSettings.ApplicationSettings.Contains("CollectionPageData"))
                {
                    List<PageSettings> colldata = IsolatedStorageSettings.ApplicationSettings["CollectionPageData"] as List<PageSettings>;

                    GlobalPageSettings.pagesettings = colldata;

                    IsolatedStorageSettings.ApplicationSettings.Remove("CollectionPageData");
                }
            }             
            catch (Exception objEx)
            {
                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Restore Settings Exception:  - " + objEx.ToString(); ;
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
            }
      }

        //Load Page Data
        public static void LoadPageData()
        {
            UInt32 uRet = 0;
            UInt32 uCount = 0;
            try
            {
                // Get Page Count
                ServiceSettings.imd.GetPageCount(ref uCount, ref uRet);

                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Get Page Count, Result=[ - " + uRet + "], Count=[ - " + uCount + "].";
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 

                if (0 == uRet)
                {
                    // Get Page Detial
                    ServiceSettings.Struct_SERVICE_PAGE_QUERY objQuery = new ServiceSettings.Struct_SERVICE_PAGE_QUERY();
                    for (uint i = 0; i < uCount; i++)
                    {
                        objQuery.dwPageID = i;

                        ServiceSettings.imd.GetPageDetail(ref objQuery, ref uRet);

                        // Debug Log
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Get Page Detail, Result=[ - " + uRet + "], Index=[ - " + i + "].";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 

                        if (0 == uRet)
                        {
                            // Debug Log
                            ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Page Detail, PageTitle=[ - " + objQuery.strPageTitle + "], PageType=[ - " + objQuery.dwPageType + "], PageID=[ - " + i + "]";
                            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 

                            ServiceSettings.m_PageSettings.Get_PageSettings().Add(

                                new PageSettings
                                {
                                    strPageText = objQuery.strPageTitle,
                                    uPageID = i,
                                    uPageType = objQuery.dwPageType,
                                    bPassSPC = false
                                }
                                );
                        }
                        else
                        {
                            // Debug Log
                            ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Get Page Detail Failed.";
                            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
                        }
                    }
                }
                else
                {
                    // Debug Log
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Get Page Count Failed.";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
                }
            }
            catch (Exception objEx)
            {
                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Load Page Data Exception:  - " + objEx.ToString(); ;
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
            }
        }

        // Init Page Buttons UI Components
        private void InitPageButtonUI()
        {
            // Debug Log
            ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Page Count=[ - " + ServiceSettings.m_PageSettings.Get_PageSettings().Count + "].";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
            try
            {
                stackPanel_Button.Children.Clear();
                m_ButtonList.Clear();
                stackPanel_Button.Children.Add(textBlock_Desc);
                for (int i = 0; i < ServiceSettings.m_PageSettings.Get_PageSettings().Count;i++ )
                {
                    // Debug Log
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Init Page Buttons, Index=[ - " + i + "], PageText=[ - " + ServiceSettings.m_PageSettings.Get_PageSettings()[i].strPageText + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 

                     m_ButtonList.Add(new Button());
                     m_ButtonList[m_ButtonList.Count - 1].Content = ServiceSettings.m_PageSettings.Get_PageSettings()[i].strPageText;
                     m_ButtonList[m_ButtonList.Count - 1].FontSize = 32;
                     m_ButtonList[m_ButtonList.Count - 1].Height = 85;
                     m_ButtonList[m_ButtonList.Count - 1].Width = 460;
                     m_ButtonList[m_ButtonList.Count - 1].Margin = new Thickness(0, 0, 0, 25);
                     m_ButtonList[m_ButtonList.Count - 1].Click += PageBtn_Click;
                     stackPanel_Button.Children.Add(m_ButtonList[m_ButtonList.Count - 1]);
                }
            }
            catch (Exception objEx)
            {
                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Init Page Buttons Exception:  - " + objEx.ToString(); ;
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
            }
        }

        // Click Page Button Handler
        private void PageBtn_Click(object sender, RoutedEventArgs e)
        {
            string strSendContent = (sender as Button).Content.ToString();
            try
            {
                for (int i = 0; i < ServiceSettings.m_PageSettings.Get_PageSettings().Count; i++)
                {
                    if (ServiceSettings.m_PageSettings.Get_PageSettings()[i].strPageText == strSendContent)
                    {
                        String strPageText = ServiceSettings.m_PageSettings.Get_PageSettings()[i].strPageText;
                        UInt32 uPageID = ServiceSettings.m_PageSettings.Get_PageSettings()[i].uPageID;
                        UInt32 uPageType = ServiceSettings.m_PageSettings.Get_PageSettings()[i].uPageType;
                        // Debug Log
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Click Page Button, PageName=[ - " + strPageText + "], PageID=[ - " + uPageID + "], PageType=[ - " + uPageType + "].";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
                        String strDest = String.Empty;
                        switch (uPageType)
                        {
                            case 1:
                                // Debug Log
                                ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Navigate to PageChoice.";
                                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
                                // for service chioces navigation
                                ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = strPageText;
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = uPageID.ToString();
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = uPageType.ToString();
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "false";

                                // persist navigationdata to IsolatedStorage
                                IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                                IsolatedStorageSettings.ApplicationSettings.Save();

                                strDest = @"/ProductSupportTool;component/PageChoice.xaml";
                                NavigationService.Navigate(new Uri(strDest, UriKind.Relative));
                                break;
                            case 2:
                                if (ServiceSettings.m_PageSettings.Get_PageSettings()[i].bPassSPC)
                                {
                                    // Debug Log
                                    ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Pass SPC Code, Navigate to ItemList, GroupName=[ - " + ServiceSettings.m_PageSettings.Get_PageSettings()[i].strPageText + "].";
                                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                                    // navigate to itemlist page with Editable == true
                                    ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = strPageText;
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = uPageID.ToString();
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = uPageType.ToString();
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "true";

                                    // persist navigationdata to IsolatedStorage
                                    IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                                    IsolatedStorageSettings.ApplicationSettings.Save();

                                    strDest = @"/ProductSupportTool;component/GroupList.xaml";
                                    NavigationService.Navigate(new Uri(strDest, UriKind.Relative));
                                }
                                else
                                {
                                    // Debug Log
                                    ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Not Pass SPC Code, Navigate to CheckSPC.";
                                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);                            
                                    // for service SPC code
                                    ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = strPageText;
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = uPageID.ToString();
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = uPageType.ToString();
                                    ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "false";

                                    // persist navigationdata to IsolatedStorage
                                    IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                                    IsolatedStorageSettings.ApplicationSettings.Save();

                                    strDest = @"/ProductSupportTool;component/CheckSPC.xaml";
                                    NavigationService.Navigate(new Uri(strDest, UriKind.Relative));
                                }
                                break;
                            case 3:
                                // Debug Log
                                ServiceSettings.strDebugMsg = "[ServiceTools]: [MainPage] Navigate to GroupList.";
                                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
                                // navigate to itemlist page with Editable == false
                                ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = strPageText;
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = uPageID.ToString();
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = uPageType.ToString();
                                ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = "false";
                                // persist navigationdata to IsolatedStorage
                                IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                                IsolatedStorageSettings.ApplicationSettings.Save();

                                strDest = @"/ProductSupportTool;component/GroupList.xaml";
                                NavigationService.Navigate(new Uri(strDest, UriKind.Relative));
                                break;
                        }
                        break;
                    }
                }
            }
            catch (Exception objEx)
            {
                // Debug Log
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][MainPage] Click Buttons Exception:  - " + objEx.ToString(); ;
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg); 
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            if (NavigationService.CanGoBack)

                NavigationService.RemoveBackEntry();
        }
     }
}
