/*
 * Lists the phone lines on the account that are not yet tracked, and adds the chosen one as a
 * family member. Tapping a line opens a rename popup. Pressing Done sends an add request to
 * AssetsManager with the typed name, or with the formatted phone number if the field was left
 * blank. On success the line is dropped from the list, and the page goes back once no untracked
 * lines remain. The chosen entry is held in selectedChild between the tap and the popup closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using RenraVel;
using System.Windows.Navigation;
using CoreUI.Settings;
using LLDataManager;
using LLFinderAPI;
using DALVERO;
using CyvoTro;

namespace FamilyMap.UI
{
    public partial class AddFamilyMember : PhoneApplicationPage
    {
        /// <summary>
        /// Entry tapped in the list, kept until the rename popup is dismissed. It is cleared on
        /// Cancel.
        /// </summary>
        private SettingViewModel selectedChild;

        public AddFamilyMember()
        {
            InitializeComponent();
            this.MainModel = new SettingMainModel();
            this.SetMemberListFromAssets();
        }

        /// <summary>
        /// Bound as the page's DataContext. Its MemberList holds one entry per untracked phone
        /// line.
        /// </summary>
        public SettingMainModel MainModel { get; set; }

        public void SetMemberListFromAssets()
        {
            if (AssetsManager.Instance.NonAddedPhones != null)
            {
                foreach (TPhoneAccountData phone in AssetsManager.Instance.NonAddedPhones)
                {
                    string strippedPhone = CyvoTro.Util.FormatPhoneNumber(phone.mdn, true);
                    // The formatted number is what is displayed, and the raw mdn is kept as the
                    // entry's PhoneNumber for the add request.
                    this.MainModel.MemberList.Add(new SettingViewModel(strippedPhone, phone.mdn, 0));
                }
            }
            // The list is re-sorted here and after every removal, so the display order stays the
            // same.
            AssetsManager.Instance.SortSettingModelItem(this.MainModel.MemberList);
            this.DataContext = MainModel;
        }

        private void LongListSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.long_list_selector.SelectedItem == null)
            {
                // Clearing SelectedItem below raises this event again with null, and this return
                // ignores that second call.
                return;
            }

            this.selectedChild = this.long_list_selector.SelectedItem as SettingViewModel;

            if (this.selectedChild != null)
            {
                TextBox renameChild = new TextBox();
                renameChild.Width = 460.0;
                renameChild.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                renameChild.Style = Application.Current.Resources["NormalPopupTextBoxStyle"] as Style;
                

                CustomMessageBox messageBox = new CustomMessageBox();
                messageBox.Caption = R.GetResourceString("rename_child_popup_title");
                messageBox.Content = renameChild;

                messageBox.LeftButtonContent = R.GetResourceString("setting_popup_done_text");
                messageBox.RightButtonContent = R.GetResourceString("setting_popup_cancel_text");
                messageBox.IsFullScreen = false;
                messageBox.Dismissed += this.MessageBoxRenameDismissed;
                messageBox.Show();

                // Resetting the selection lets the same line be tapped again after the popup
                // closes.
                this.long_list_selector.SelectedItem = null;
            }
        }

        private void MessageBoxRenameDismissed(object sender, DismissedEventArgs e)
        {
            CustomMessageBox messageBox = sender as CustomMessageBox;

            if (messageBox != null && e.Result == CustomMessageBoxResult.LeftButton)
            {
                TextBox tb = messageBox.Content as TextBox;
                if (tb != null)
                {
                    this.progress_user_control.ShowProgress(true);
                    string name = this.selectedChild.Name;
                    // Blank or whitespace-only input falls back to the formatted number. For
                    // example, "  " trims to empty, so the line is added under its formatted phone
                    // number. Other text is used as typed, untrimmed.
                    if (string.IsNullOrEmpty(tb.Text.Trim()))
                    {
                        name = CyvoTro.Util.FormatPhoneNumber(this.selectedChild.PhoneNumber, true);
                    }
                    else
                    {
                        name = tb.Text;
                    }
                    this.AddAsset(name, this.selectedChild.PhoneNumber);
                }
            }
            else
            {
                this.selectedChild = null;
            }
        }

        private void AddAsset(string name, string phoneNumber)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Family_Tracker.ToString(),"",ATTFM_WP8_GAEvents.Button_AddMember.ToString());
            // The handlers are attached before the request is sent, and both are removed on either
            // outcome.
            AssetsManager.Instance.assetAddSuccess += this.AssetAddSuccess;
            AssetsManager.Instance.failedCallback += this.AssetAddFail;
            AssetsManager.Instance.AddAsset(name, phoneNumber, "PERIODICALLY", "");
        }

        private void AssetAddSuccess(TAsset asset)
        {
            // Handlers are detached first so a later add from elsewhere does not call back into
            // this page.
            this.RemoveAssetAddDelegates();
            this.Dispatcher.BeginInvoke(() =>
            {
                this.progress_user_control.ShowProgress(false);
                AssetsManager.Instance.AddItemViewModel(asset);
                // Removes the entry whose raw number matches the added asset. The break stops
                // enumeration right after the collection changes, so at most one entry is removed.
                foreach (var item in this.MainModel.MemberList)
                {
                    if (item.PhoneNumber == asset.contactPhone)
                    {
                        this.MainModel.MemberList.Remove(item);
                        break;
                    }
                }
                AssetsManager.Instance.SortSettingModelItem(this.MainModel.MemberList);
                // Once every line is tracked there is nothing left to choose, so the page closes.
                if (AssetsManager.Instance.NonAddedPhones.Count == 0)
                {
                    this.NavigationService.GoBack();
                }
            });
        }

        private void AssetAddFail(Exception ee)
        {
            
            this.RemoveAssetAddDelegates();
            this.Dispatcher.BeginInvoke(() =>
            {
                this.progress_user_control.ShowProgress(false);
                // ShowMessage queues the popup on the dispatcher again, after this block has
                // hidden the progress indicator.
                this.ShowMessage(ee);
            });
        }

        private void RemoveAssetAddDelegates()
        {
            AssetsManager.Instance.assetAddSuccess -= this.AssetAddSuccess;
            AssetsManager.Instance.failedCallback -= this.AssetAddFail;
        }

        private void ShowMessage(Exception e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                IXNOTIAUtils.ShowErrorPopup(e);
            });
        }

    }
}
