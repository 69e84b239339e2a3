/*
 * Lists the user's family members from AssetsManager.AssetList and lets the user rename or remove
 * them through CustomMessageBox dialogs, or open the add page. The constructor builds the bound
 * list, subscribes to assetAddSuccess, and requests the non-added phones if they are not loaded
 * yet. The add button is enabled only while phones remain to add and the member limit is not
 * reached. Rename and delete keep the tapped member in selectedChild, and the new name in newName,
 * between the dialog and the AssetsManager result. Each request subscribes its success and failure
 * handlers first, and whichever handler runs removes both. UI changes from results are queued on
 * the dispatcher.
 */
using Microsoft.Phone.Controls;
using FamilyMap.Resources;
using Microsoft.Phone.Shell;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;
using FamilyMap.CoreUI.Settings;
using LLDataManager;
using DALVERO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using RenraVel;
using CyvoTro;
using FamilyMap.UI;
using System.Windows.Resources;
using System.Windows.Input;

namespace FamilyMap.UI
{
    public partial class MyFamily : PhoneApplicationPage
    {
        /// <summary>
        /// Member whose rename or delete is pending. It is set on tap and cleared when the dialog
        /// is cancelled or the request ends.
        /// </summary>
        private SettingViewModel selectedChild;
        /// <summary>
        /// Trimmed name sent in the pending rename. It is applied to the list only after success.
        /// </summary>
        private string newName;

        /// <summary>
        /// DataContext of the page; its MemberList is what the view shows.
        /// </summary>
        private SettingMainModel MainModel { get; set; }

        public MyFamily()
        {
            InitializeComponent();
            MainModel = new SettingMainModel();
            SetMemberListFromAssets();
            AssetsManager.Instance.assetAddSuccess += AssetAdded;
            //load non-added phones.
            SetNonAddedMember();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Only back navigation unsubscribes. Navigating forward to AddFamilyMember keeps the
            // subscription, so a member added there reaches AssetAdded and this list.
            base.OnNavigatedFrom(e);
            if (e.NavigationMode == NavigationMode.Back)
            {
                AssetsManager.Instance.assetAddSuccess -= AssetAdded;
            }
        }

        /// <summary>
        /// Builds one view model per asset, with the phone formatted by Util.FormatPhoneNumber.
        /// With a null AssetList the list stays empty and the button is not touched, but the list
        /// is still sorted and bound.
        /// </summary>
        public void SetMemberListFromAssets()
        {
            if(AssetsManager.Instance.AssetList != null)
            {
                foreach (TAsset asset in AssetsManager.Instance.AssetList)
                {
                    string phoneString = Util.FormatPhoneNumber(asset.contactPhone,true);
                    MainModel.MemberList.Add(new SettingViewModel(asset.name, phoneString, asset.id));
                }
                //that at least there is one item in the asset list to show the button
                ShowAddFamilyMemberButton(true);
            }
            AssetsManager.Instance.SortSettingModelItem(MainModel.MemberList);
            DataContext = MainModel;
        }

        public void SetNonAddedMember()
        {
            // A null NonAddedPhones means the list is not loaded yet. The request starts and the
            // button stays disabled until NonAddedPhoneGetSuccess re-evaluates it.
            if(AssetsManager.Instance.NonAddedPhones == null)
            {
                GetNonAddedPhones();
                ShowAddFamilyMemberButton(false);
            }
            else
            {
                ShowAddFamilyMemberButton(true);
            }
        }

        private void ShowAddFamilyMemberButton(bool show)
        {
            // Enabled only if the caller asks for it, at least one phone is left to add, and
            // AssetList holds fewer than Constant.MaxChildLimit members. For example, with phones
            // left but AssetList already at the limit, the button stays disabled whatever show is.
            var button = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            if (show && AssetsManager.Instance.NonAddedPhones != null && AssetsManager.Instance.NonAddedPhones.Count > 0
                && AssetsManager.Instance.AssetList != null && AssetsManager.Instance.AssetList.Count < Constant.MaxChildLimit)
            {
                button.IsEnabled = true;
            }
            else
            {
                button.IsEnabled = false;
            }
        }

        private void ShowMessage(Exception e)
        {
            // Queued on the dispatcher so the failure handlers can call it from AssetsManager
            // callbacks.
            Dispatcher.BeginInvoke(()=>IXNOTIAUtils.ShowErrorPopup(e));
        }

        private void Button_AddFamilyMember_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/CoreUI/Settings/AddFamilyMember.xaml", UriKind.Relative));
        }


        //called when image is tapped
        private void Rename_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The tapped image carries its member's SettingViewModel in Tag. A tag of another type
            // ends the handler with no dialog.
            Image img = sender as Image;
            selectedChild = (img.Tag  as SettingViewModel);
            if (selectedChild != null)
            {
                TextBox txtRename = new TextBox();
                txtRename.Width = 460;
                txtRename.Text = selectedChild.Name;
                txtRename.HorizontalAlignment = HorizontalAlignment.Center;
                // The name box starts with the current name and accepts at most 14 characters.
                txtRename.MaxLength = 14;

                txtRename.Style = Application.Current.Resources["NormalPopupTextBoxStyle"] as Style;
                txtRename.TextChanged += RenameTextBoxTextChanged;
                CustomMessageBox messageBox = new CustomMessageBox() {
                        Caption = R.GetResourceString("rename_child_popup_title"),
                        Content = txtRename,
                        LeftButtonContent = R.GetResourceString("setting_popup_done_text"),
                        RightButtonContent = R.GetResourceString("setting_popup_cancel_text"),
                        IsFullScreen = false
                    };

                // The text box keeps its dialog in Tag so RenameTextBoxTextChanged can reach the
                // Done button.
                txtRename.Tag = messageBox;
                messageBox.Dismissed += MessageBoxRenameDismissed;
                messageBox.Show();
            }
        }

        void RenameTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null)
            {
                CustomMessageBox messageBox = txtBox.Tag as CustomMessageBox;
                if (messageBox != null)
                {
                    // Done is disabled while the text is empty or only whitespace, such as "   ".
                    if (string.IsNullOrEmpty(txtBox.Text.Trim()))
                    {
                        messageBox.IsLeftButtonEnabled = false;
                    }
                    else
                    {
                        messageBox.IsLeftButtonEnabled = true;
                    }
                }
            }
        }
        
        private void MessageBoxRenameDismissed(object sender, DismissedEventArgs e)
        {
            CustomMessageBox customMessageBox = sender as CustomMessageBox;
            if (customMessageBox != null && e.Result == CustomMessageBoxResult.LeftButton)
            {
                TextBox txtBox = customMessageBox.Content as TextBox;
                // A whitespace-only name is ignored here too. The trimmed name goes into a new
                // TAsset built from the stored one and into newName, and the stored asset and the
                // list are renamed only in AssetUpdateSuccess.
                if (txtBox != null && !string.IsNullOrEmpty(txtBox.Text.Trim()))
                {
                    progress_user_control.ShowProgress(true);
                    TAsset asset = new TAsset(AssetsManager.Instance.GetAssetById(selectedChild.Id));
                    newName = txtBox.Text.Trim();
                    asset.name = newName;
                    UpdateAsset(asset);
                }
            }
            else
            {
                // Cancel, or any other dismissal, drops the selection without sending a request.
                selectedChild = null;
            }
        }

        private void Delete_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Image img = sender as Image;
            selectedChild = (img.Tag as SettingViewModel);
            if (selectedChild != null)
            {
                // The member name is passed through Util.SplitName and placed once in the title
                // and twice in the message.
                CustomMessageBox messageBox = new CustomMessageBox() { 
                    Caption = string.Format(R.GetResourceString("remove_child_popup_title"),Util.SplitName(selectedChild.Name)),
                    Message = string.Format(R.GetResourceString("remove_child_popup_content"),Util.SplitName(selectedChild.Name), Util.SplitName(selectedChild.Name)),
                    LeftButtonContent = R.GetResourceString("setting_popup_delete_text"),
                    RightButtonContent = R.GetResourceString("setting_popup_cancel_text"),
                    IsFullScreen = false
                };

                messageBox.Dismissed += MessageBoxDeleteDismissed;
                messageBox.Show();
            }
        }

        private void MessageBoxDeleteDismissed(object sender, DismissedEventArgs e)
        {
            // Only the Delete button sends the request. selectedChild stays set until a delete
            // handler clears it.
            if (e.Result == CustomMessageBoxResult.LeftButton)
            {
                progress_user_control.ShowProgress(true);
                DeleteAsset(selectedChild.Id);
            }else
                selectedChild = null;
        }

        private void AssetAdded(TAsset asset)
        {
            // Appends the added asset and re-sorts. It disables the button once NonAddedPhones is
            // empty; otherwise the usual checks in ShowAddFamilyMemberButton decide.
            Dispatcher.BeginInvoke(()=>{
            string phoneNumber = Util.FormatPhoneNumber(asset.contactPhone,true);
            MainModel.MemberList.Add(new SettingViewModel(asset.name, phoneNumber, asset.id));
            AssetsManager.Instance.SortSettingModelItem(MainModel.MemberList);
            if (AssetsManager.Instance.NonAddedPhones.Count == 0)
            {
                ShowAddFamilyMemberButton(false);
            }else
            {
                ShowAddFamilyMemberButton(true);
            }
            });
        }

        private void AssetRemovedWithId(long assetId)
        {
            Dispatcher.BeginInvoke(()=>{
            // Removes the first view model with the id and re-sorts. The loop stops right after
            // Remove, so it does not keep enumerating the changed list.
            foreach (SettingViewModel viewModel in MainModel.MemberList)
            {
                if (assetId == viewModel.Id)
                {
                    MainModel.MemberList.Remove(viewModel);
                    AssetsManager.Instance.SortSettingModelItem(MainModel.MemberList);
                    break;
                }
            }});
        }

        private void DeleteAsset(long id)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Setting.ToString(),"",ATTFM_WP8_GAEvents.DeleteFamilyMember.ToString());
            // successCallback and failedCallback are the same events UpdateAsset subscribes to, so
            // the delete handlers remove themselves before doing anything else.
            AssetsManager.Instance.successCallback += AssetDeleteSuccess;
            AssetsManager.Instance.failedCallback += AssetDeleteFail;
            AssetsManager.Instance.DeleteAsset(id);
        }

        private void AssetDeleteSuccess()
        {
            RemoveAssetDeleteDelegates();
            // The stored asset is found through selectedChild before it is cleared and is removed
            // from AssetList. Its phone is added back to NonAddedPhones with fixed field values so
            // it can be offered again on the add page.
            TAsset asset = AssetsManager.Instance.GetAssetById(selectedChild.Id);
            AssetsManager.Instance.AssetList.Remove(asset);

            //Add to non-added list available now
            TPhoneAccountData phoneAccountData = new TPhoneAccountData(asset.contactPhone, "COULD_NOT_DETERMINE", "", "UNKNOWN", "ACTIVE", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", "UNKNOWN", true, true, true, true, new Dictionary<string, string>());
            if (AssetsManager.Instance.NonAddedPhones != null)
                AssetsManager.Instance.NonAddedPhones.Add(phoneAccountData);
            Dispatcher.BeginInvoke(()=>{
            // The id is copied before selectedChild is cleared, because it is still needed to drop
            // the member's entry from LocatingList, which is then saved locally.
            long deleteId = selectedChild.Id;
            AssetsManager.Instance.RemoveItemViewModel(deleteId);
            MainModel.MemberList.Remove(selectedChild);
            selectedChild = null; 
            ShowAddFamilyMemberButton(true);

            // Only the first located entry for the asset is removed; break ends the loop after the
            // removal.
            foreach (TLocatedJob obj in AssetsLocatingManager.Instance.LocatingList)
            {
                if (obj.assetId == deleteId)
                {
                    AssetsLocatingManager.Instance.LocatingList.Remove(obj);
                    break;
                }
            }
            //Save to local
            LocalStorageManager.GetLocalStorage().SerializeLocatedResult(AssetsLocatingManager.Instance.LocatingList);
            });
        }

        private void AssetDeleteFail(Exception ee)
        {
            RemoveAssetDeleteDelegates();
            ShowMessage(ee);
            selectedChild = null; 
        }

        private void RemoveAssetDeleteDelegates()
        {
            AssetsManager.Instance.failedCallback -= AssetDeleteFail;
            AssetsManager.Instance.successCallback -= AssetDeleteSuccess;
            Dispatcher.BeginInvoke(() =>
            {
                progress_user_control.ShowProgress(false);
            });
        }

    

        private void UpdateAsset(TAsset asset)
        {
            RenraVelEngine.Instance.Track(ATTFM_WP8_GAEvents.Setting.ToString(),"",ATTFM_WP8_GAEvents.EditFamilyMember.ToString());
            AssetsManager.Instance.successCallback += AssetUpdateSuccess;
            AssetsManager.Instance.failedCallback += AssetUpdateFail;
            AssetsManager.Instance.UpdateAsset(asset);
        }

        private void AssetUpdateSuccess()
        {
            RemoveAssetUpdateDelegates();
            Dispatcher.BeginInvoke(()=>{
            string name = null;
                // The stored asset, the tapped view model and the item view model held by
                // AssetsManager all take the new name, then both pending fields are cleared.
                name = newName.Trim();
                TAsset asset = AssetsManager.Instance.GetAssetById(selectedChild.Id);
                asset.name = name;
                selectedChild.Name = name;
                AssetsManager.Instance.RenameItemViewModel(selectedChild.Id,name);
                selectedChild = null;
                newName = null;
        });
        }

        private void AssetUpdateFail(Exception ee)
        {
            RemoveAssetUpdateDelegates();
            ShowMessage(ee);
            // On failure the pending rename is dropped, and the list keeps the old name.
            selectedChild = null;
            newName = null;
        }

        private void RemoveAssetUpdateDelegates()
        {
            AssetsManager.Instance.successCallback -= AssetUpdateSuccess;
            AssetsManager.Instance.failedCallback -= AssetUpdateFail;
            Dispatcher.BeginInvoke(() =>
            {
                progress_user_control.ShowProgress(false);
            });
        }

        private void GetNonAddedPhones()
        {
            // Both handlers are added before the request, and each handler removes both, so each
            // request is answered once.
            AssetsManager.Instance.successNonAddedAssetList += NonAddedPhoneGetSuccess;
            AssetsManager.Instance.failedNonAddedAssetList += NonAddedPhoneGetFail;
            AssetsManager.Instance.GetNonAddedAsset();
        }

        private void NonAddedPhoneGetSuccess()
        {
            AssetsManager.Instance.successNonAddedAssetList -= NonAddedPhoneGetSuccess;
            AssetsManager.Instance.failedNonAddedAssetList -= NonAddedPhoneGetFail;
            Dispatcher.BeginInvoke(() =>
            {
                // Success only re-evaluates the button; it still needs NonAddedPhones to be
                // non-empty and room below the member limit.
                ShowAddFamilyMemberButton(true);
            });
        }

        private void NonAddedPhoneGetFail(Exception ee)
        {
            AssetsManager.Instance.successNonAddedAssetList -= NonAddedPhoneGetSuccess;
            AssetsManager.Instance.failedNonAddedAssetList -= NonAddedPhoneGetFail;
            Dispatcher.BeginInvoke(() =>
            {
                ShowAddFamilyMemberButton(false);
            });
        }
    }
}
