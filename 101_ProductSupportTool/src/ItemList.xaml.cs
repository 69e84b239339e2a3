using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Product_Support_Tool
{
    /// <summary>
    /// The items of the group that GroupList opened, each with its value. On an editable page (its unlock
    /// code accepted) a selected item that is not read-only is edited below: an edit box's value typed, a
    /// list box's value picked from its options; Save writes it to the radio.
    /// </summary>
    public partial class ItemList : PhoneApplicationPage
    {
        uint m_uPageID;
        uint m_uGroupID;
        bool m_bEditable;
        int m_iItemIndex = -1;

        public ItemList()
        {
            InitializeComponent();
            if (ServiceSettings.imd == null)
            {
                ServiceSettings.imd = new ServiceSettings();
            }
            ItemModel.DetailItems.Clear();
            base.DataContext = new ItemModel();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(ServiceSettings.NAVIGATION_DATA))
            {
                return;
            }
            NavigationSettings navigation = IsolatedStorageSettings.ApplicationSettings[ServiceSettings.NAVIGATION_DATA] as NavigationSettings;
            m_uPageID = uint.Parse(navigation.strPageID);
            m_uGroupID = uint.Parse(navigation.strGroupID);
            m_bEditable = navigation.strEditable == "true";
            PageTitle.Text = navigation.strGroupName;

            uint uCount = 0;
            uint uResult = 0;
            ServiceSettings.imd.GetItemCount(m_uPageID, m_uGroupID, ref uCount, ref uResult);
            ServiceSettings.Struct_SERVICE_ITEM_QUERY objItem = new ServiceSettings.Struct_SERVICE_ITEM_QUERY();
            // Items are listed in their order, so an item's place in the list is its ID.
            for (uint i = 0; uResult == 0 && i < uCount; i++)
            {
                objItem.dwPageID = m_uPageID;
                objItem.dwGroupID = m_uGroupID;
                objItem.dwItemID = i;
                ServiceSettings.imd.GetItemDetail(ref objItem, ref uResult);
                if (uResult == 0)
                {
                    ItemModel.DetailItems.Add(new ItemViewModel()
                    {
                        strItemText = objItem.strItemTitle,
                        strItemValue = objItem.strItemVal,
                        uItemType = objItem.dwItemType,
                        uItemAttr = objItem.dwItemAttr,
                        uItemOptionCount = objItem.dwItemOptionCount
                    });
                }
            }
        }

        private void ItemListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ItemListBox.SelectedIndex < 0)
            {
                return;
            }
            m_iItemIndex = ItemListBox.SelectedIndex;
            ItemViewModel item = ItemModel.DetailItems[m_iItemIndex];
            bool bEdit = m_bEditable && item.uItemAttr != ServiceSettings.SERVICE_ITEM_RO;
            EditPanel.Visibility = bEdit ? Visibility.Visible : Visibility.Collapsed;
            if (bEdit)
            {
                ItemName.Text = item.strItemText;
                bool bList = item.uItemType == ServiceSettings.SERVICE_ITEM_TYPE_LISTBOX;
                ValueBox.Text = item.strItemValue;
                ValueBox.Visibility = bList ? Visibility.Collapsed : Visibility.Visible;
                OptionList.Visibility = bList ? Visibility.Visible : Visibility.Collapsed;
                List<string> options = new List<string>();
                ServiceSettings.Struct_SERVICE_ITEM_OPTION_QUERY objOption = new ServiceSettings.Struct_SERVICE_ITEM_OPTION_QUERY();
                uint uResult = 0;
                for (uint i = 0; bList && uResult == 0 && i < item.uItemOptionCount; i++)
                {
                    objOption.dwPageID = m_uPageID;
                    objOption.dwGroupID = m_uGroupID;
                    objOption.dwItemID = (uint)m_iItemIndex;
                    objOption.dwOptionIndex = i;
                    ServiceSettings.imd.GetItemOptions(ref objOption, ref uResult);
                    if (uResult == 0)
                    {
                        options.Add(objOption.strItemOption);
                    }
                }
                OptionList.ItemsSource = options;
                OptionList.SelectedIndex = options.IndexOf(item.strItemValue);
            }
            ItemListBox.SelectedIndex = -1;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            ItemViewModel item = ItemModel.DetailItems[m_iItemIndex];
            string strValue = OptionList.Visibility == Visibility.Visible ? OptionList.SelectedItem as string : ValueBox.Text;
            uint uResult = 1;
            if (strValue != null)
            {
                ServiceSettings.Struct_SERVICE_ITEM_UPDATE objUpdate = new ServiceSettings.Struct_SERVICE_ITEM_UPDATE();
                objUpdate.dwPageID = m_uPageID;
                objUpdate.dwGroupID = m_uGroupID;
                objUpdate.dwItemID = (uint)m_iItemIndex;
                objUpdate.strItemVal = strValue;
                ServiceSettings.imd.SetItemDetail(ref objUpdate, ref uResult);
            }
            if (uResult == 0)
            {
                item.strItemValue = strValue;
                // The row is put back so the list shows the new value.
                ItemModel.DetailItems[m_iItemIndex] = item;
                EditPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                MessageBox.Show("Set item value failed.", ServiceSettings.APP_NAME, MessageBoxButton.OK);
            }
        }
    }
}
