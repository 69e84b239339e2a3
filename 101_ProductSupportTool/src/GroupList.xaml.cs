/*
 * Lists the groups of one service page and opens ItemList for the chosen group. On navigation it
 * reads page ID, type, name and edit flag from the NavigationData entry in isolated storage. It
 * then asks ServiceSettings.imd for the group count and each group's title, adding one
 * GroupViewModel per group to the static GroupModel.GroupItems collection. Picking a group writes
 * the page and group details back to NavigationData and navigates on, passing the edit flag
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Product_Support_Tool.Resources;

namespace Product_Support_Tool
{
    public partial class GroupList : PhoneApplicationPage
    {
        string m_strPageName = "";
        string m_strPageID = "";
        string m_strPageType = "";
        /// <summary>
        /// Stays "false" unless the stored navigation data supplies a value; CheckSPC stores "true"
        /// after a correct code.
        /// </summary>
        string m_strEditable = "false";

        public GroupList()
        {
            InitializeComponent();
            if (ServiceSettings.imd == null)
            {
                ServiceSettings.imd = new ServiceSettings();
            }
            ServiceSettings.strDebugMsg = "[ServiceTools]: [GroupList] Initialization.";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

            // The page binds to a fresh GroupModel, while the group entries themselves live in the
            // static GroupModel.GroupItems.
            base.DataContext = new GroupModel();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // GroupItems is reached through the type, so its contents outlive this page;
                // loading only while it is empty keeps a return from ItemList from adding every
                // group a second time.
                if (GroupModel.GroupItems.Count == 0)
                {
                    if (IsolatedStorageSettings.ApplicationSettings.Contains("NavigationData"))
                    {
                        NavigationSettings temp = IsolatedStorageSettings.ApplicationSettings["NavigationData"] as NavigationSettings;
                        NavigationData.navigationdata = temp;
                        m_strPageID = NavigationData.navigationdata.strPageID;
                        m_strPageType = NavigationData.navigationdata.strPageType;
                        m_strPageName = NavigationData.navigationdata.strPageName;
                        m_strEditable = NavigationData.navigationdata.strEditable;
                    }
                    else
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][GroupList] No NAVIGATION_DATA.";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    }

                    ServiceSettings.strDebugMsg = "[ServiceTools]: [GroupList] Navigated Information, " +
                                                  "PageName=[" + m_strPageName + "], " +
                                                  "PageID=[" + m_strPageID + "], " +
                                                  "Editable=[" + m_strEditable + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);

                    // Without a page ID nothing can be loaded, so the list stays empty and the
                    // title is left unchanged.
                    if (string.IsNullOrEmpty(m_strPageID))
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][GroupList] Nagivated Data NULL, PageID=[" + m_strPageID + "].";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                        return;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(m_strPageName))
                        {
                            PageTitle.Text = "";
                        }
                        else
                        {
                            PageTitle.Text = m_strPageName;
                        }
                    }

                    ShowGroupsForPage();
                }
            }
            catch (Exception ex)
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][GroupList] OnNavigatedTo() Exception: " + ex.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                // Any failure while reading storage or loading groups, e.g. a non-numeric page ID
                // in uint.Parse, sends the user back when possible.
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
        }

        /// <summary>
        /// Group IDs run from 0 to count minus 1, and a count of 0 or a failed count call adds
        /// nothing. A group whose name lookup fails is skipped, so list positions and group IDs can
        /// drift apart: with 3 groups and group 1 failing, the list holds IDs "0" and "2".
        /// </summary>
        void ShowGroupsForPage()
        {
            uint uResult = 0;
            uint dwGroupNumber = 0;
            // One struct is reused for every group; page and group ID are set again before each
            // GetGroupName call, and its strGroupTitle is read after the call.
            ServiceSettings.Struct_SERVICE_GROUP_NAME m_Struct_Service_Group = new ServiceSettings.Struct_SERVICE_GROUP_NAME();
            ServiceSettings.imd.GetGroupCount(uint.Parse(m_strPageID), ref dwGroupNumber, ref uResult);
            ServiceSettings.strDebugMsg = "[ServiceTools]: [GroupList] Get Group Count, " +
                                          "Result=[" + uResult + "], " +
                                          "PageID=[" + m_strPageID + "], " + 
                                          "Count=[" + dwGroupNumber + "].";
            ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            if (uResult == 0)
            {
                uint dwGroupID;
                for (dwGroupID = 0; dwGroupID < dwGroupNumber; dwGroupID++)
                {
                    m_Struct_Service_Group.dwPageID = uint.Parse(m_strPageID);
                    m_Struct_Service_Group.dwGroupID = dwGroupID;
                    ServiceSettings.imd.GetGroupName(ref m_Struct_Service_Group, ref uResult);
                    ServiceSettings.strDebugMsg = "[ServiceTools]: [GroupList] Add Group into List, " +
                                                  "Result=[" + uResult + "], " +
                                                  "GroupName=[" + m_Struct_Service_Group.strGroupTitle + "], " +
                                                  "GroupID=[" + dwGroupID + "].";
                    ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    if (uResult == 0)
                    {
                        // The real group ID is stored with the title, because positions can differ
                        // from IDs after a skipped group.
                        GroupModel.GroupItems.Add(new GroupViewModel()
                        {
                            strGroupText = m_Struct_Service_Group.strGroupTitle,
                            strGroupID = dwGroupID.ToString()
                        });
                    }
                    else
                    {
                        ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][GroupList] Add Group into List Failed.";
                        ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                    }
                }
            }
            else
            {
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][GroupList] Get Group Count Failed.";
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            }
        }

        private void GroupListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex at the end fires this handler again with -1; returning here
            // keeps that second call from navigating.
            if (GroupListBox.SelectedIndex == -1)
                return;

            try
            {
                // Assumes the list box shows GroupItems in order, so the selected position indexes
                // the same entry; e.g. position 1 in the example above yields group ID "2".
                string strGroupID = GroupModel.GroupItems[GroupListBox.SelectedIndex].strGroupID;
                string strGroupName = GroupModel.GroupItems[GroupListBox.SelectedIndex].strGroupText;

                ServiceSettings.strDebugMsg = "[ServiceTools]: [GroupList] Navigate to ItemList, " +
                                              "PageID=[" + m_strPageID + "], " +
                                              "GroupID=[" + strGroupID + "], " +
                                              "GroupName=[" + strGroupName + "], " +
                                              "Editable=[" + m_strEditable + "].";
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
                ServiceSettings.m_NavigateData.Reset_NavigationSettings();
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageName = m_strPageName;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageID = m_strPageID;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strPageType = m_strPageType;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strGroupID = strGroupID;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strGroupName = strGroupName;
                ServiceSettings.m_NavigateData.Get_NavigationSettings().strEditable = m_strEditable;
                // Written and saved before navigating, so the choice is already in storage when
                // ItemList opens.
                IsolatedStorageSettings.ApplicationSettings.Add("NavigationData", NavigationData.navigationdata);
                IsolatedStorageSettings.ApplicationSettings.Save();
                NavigationService.Navigate(new Uri("/ProductSupportTool;component/ItemList.xaml", UriKind.RelativeOrAbsolute));
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // An index outside GroupItems is only logged, and the selection is still cleared
                // without navigating.
                ServiceSettings.strDebugMsg = "[ServiceTools]: [ERR][GroupList] ArgumentOutOfRangeException: " + ex.ToString();
                ServiceSettings.imd.DebugLog(ServiceSettings.strDebugMsg);
            }
            // Clearing the selection lets the same group be picked again after coming back from
            // ItemList.
            GroupListBox.SelectedIndex = -1;
        }
    }
}
