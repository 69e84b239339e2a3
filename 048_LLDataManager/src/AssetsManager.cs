using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyvoTro;
using DALVERO;
using LLFinderAPI;

namespace LLDataManager
{
    /// <summary>
    /// Singleton that keeps the account's family members (assets): the list from the service, its
    /// view model for the pages, the account's phones not yet added, and the add, rename and delete
    /// requests. Callers set the callback fields before each request.
    /// </summary>
    public sealed class AssetsManager
    {
        private static volatile AssetsManager instance;
        private static object syncRoot = new Object();

        public AssetsReqSuccessNotifier successCallback;
        public AssetsReqFailWithException failedCallback;
        public AssetsReqSuccessNotifier successAssetListDel;
        public AssetsReqFailWithException failedAssetListDel;
        public AssetsReqSuccessNotifier successNonAddedAssetList;
        public AssetsReqFailWithException failedNonAddedAssetList;
        public AssetAddSucessNotifier assetAddSuccess;
        public AssetsReqforImage assetImageNotifier;
        public AssetImageUpdatedNotifier assetImageUpdatedDelegate;
        public NewAssetAdded newAssetAddedDelegate;
        public AssetRemoved assetRemovedDelegate;

        public List<TAsset> AssetList { get; set; }
        public MainViewModel AssetListModel { get; set; }
        public List<TPhoneAccountData> NonAddedPhones { get; set; }

        private AssetsManager()
        {
            AssetListModel = new MainViewModel();
        }

        public static AssetsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new AssetsManager();
                    }
                }
                return instance;
            }
        }

        /// <summary>Sends a request with the session token first; its complete callback removes it.</summary>
        private void Send(string method, string args, Type resultType, NetWorkRequestSuccessWithObject success, NetWorkRequestFailed failed)
        {
            NetworkRequest request = new NetworkRequest("asset", method, "[ " + AccountManager.Instance.getSessionToken() + args + " ]", resultType);
            request.networkReqSuccessWithObjectCallback = success;
            request.networkReqSuccessWithStringCallback = (req, result) => success(req, result);
            request.networkReqFailedCallback = failed;
            request.networkReqCompleteCallback = req => NetworkManager.Instance.RemoveNetworkRequest(req);
            NetworkManager.Instance.AddNetworkRequest(request, true);
        }

        private void Failed(NetworkRequest request, Exception ee)
        {
            if (failedCallback != null)
                failedCallback(ee);
        }

        private void Succeeded(NetworkRequest request, object result)
        {
            if (successCallback != null)
                successCallback();
        }

        public void getAssets()
        {
            Send("getAssets", "", typeof(List<TAsset>), (req, result) =>
            {
                AssetList = (List<TAsset>)result;
                if (successAssetListDel != null)
                    successAssetListDel();
            }, (req, ee) =>
            {
                if (failedAssetListDel != null)
                    failedAssetListDel(ee);
            });
        }

        /// <summary>Adds one of the account's phones as a member; it leaves the phones not yet added.</summary>
        public void AddAsset(string name, string phoneNumber, string locateNotification, string imageUrl)
        {
            TAssetInfo info = new TAssetInfo { displayName = name, mdn = phoneNumber, notification = locateNotification };
            Send("addAsset", ", " + JSONService.toJSON(info) + ", " + JSONService.toJSON(imageUrl), typeof(TAsset), (req, result) =>
            {
                TAsset asset = (TAsset)result;
                if (AssetList != null)
                    AssetList.Add(asset);
                if (NonAddedPhones != null)
                    NonAddedPhones.RemoveAll(phone => phone.mdn == asset.contactPhone);
                if (assetAddSuccess != null)
                    assetAddSuccess(asset);
            }, Failed);
        }

        public void UpdateAsset(TAsset asset)
        {
            Send("updateAsset", ", " + JSONService.toJSON(asset), null, Succeeded, Failed);
        }

        public void DeleteAsset(long assetId)
        {
            Send("deleteAsset", ", " + assetId, null, Succeeded, Failed);
        }

        public void GetNonAddedAsset()
        {
            Send("getNonAddedPhones", "", typeof(List<TPhoneAccountData>), (req, result) =>
            {
                NonAddedPhones = (List<TPhoneAccountData>)result;
                if (successNonAddedAssetList != null)
                    successNonAddedAssetList();
            }, (req, ee) =>
            {
                if (failedNonAddedAssetList != null)
                    failedNonAddedAssetList(ee);
            });
        }

        /// <summary>The member's picture; the service sends its bytes signed, the notifier takes them as ints.</summary>
        public void GetAssetImageData(long assetId)
        {
            Send("getAssetImage", ", " + assetId, typeof(TImageData), (req, result) =>
            {
                sbyte[] data = ((TImageData)result).imageData;
                if (assetImageNotifier != null)
                    assetImageNotifier(assetId, Array.ConvertAll(data, b => (int)b));
            }, Failed);
        }

        public TAsset GetAssetById(long assetId)
        {
            return AssetList == null ? null : AssetList.Find(asset => asset.id == assetId);
        }

        public long GetAssetIdByContactPhone(string phone)
        {
            TAsset asset = AssetList == null ? null : AssetList.Find(a => a.contactPhone == phone);
            return asset == null ? -1 : asset.id;
        }

        public long GetAssetIdByName(string name)
        {
            TAsset asset = AssetList == null ? null : AssetList.Find(a => a.name == name);
            return asset == null ? -1 : asset.id;
        }

        public string GetAssetPhonebyId(long assetId)
        {
            TAsset asset = GetAssetById(assetId);
            return asset == null ? null : asset.contactPhone;
        }

        public string GetPhoneByName(string name)
        {
            TAsset asset = AssetList == null ? null : AssetList.Find(a => a.name == name);
            return asset == null ? null : asset.contactPhone;
        }

        /// <summary>The member's place in the shown (sorted) list; -1 when it is not there.</summary>
        public int GetIndexByAssetId(long assetId)
        {
            for (int i = 0; i < AssetListModel.Items.Count; i++)
            {
                if (AssetListModel.Items[i].Id == assetId)
                    return i;
            }
            return -1;
        }

        public ItemViewModel GetItemViewModelByID(long assetId)
        {
            int index = GetIndexByAssetId(assetId);
            return index < 0 ? null : AssetListModel.Items[index];
        }

        /// <summary>The pin colour of the member's place in the list, as ColorSelector.ColorForIndex gives it.</summary>
        public Constants.ColorType GetColorTypeForAssetID(long assetId)
        {
            Constants.ColorType[] byIndex = { Constants.ColorType.PURPLE, Constants.ColorType.DARK_ORANGE, Constants.ColorType.DARK_RED, Constants.ColorType.GREEN, Constants.ColorType.DARK_MEGENTA };
            int index = GetIndexByAssetId(assetId);
            return index >= 0 && index < byIndex.Length ? byIndex[index] : Constants.ColorType.DEFAULT;
        }

        /// <summary>The member's name as the pages show it; a name that is only the phone number shows the number formatted.</summary>
        public string FormatName(string name, long assetId)
        {
            string phone = GetAssetPhonebyId(assetId);
            if (string.IsNullOrEmpty(name) || (phone != null && (name == phone || name == Util.FormatPhoneNumber(phone, true))))
                return Util.FormatPhoneNumber(phone, false);
            return name;
        }

        public void SortItemModel()
        {
            AssetListModel.SortItemModel();
        }

        /// <summary>Sorts the rows by name in place, as SortItemModel does the members.</summary>
        public void SortSettingModelItem(ObservableCollection<SettingViewModel> list)
        {
            List<SettingViewModel> sorted = new List<SettingViewModel>(list);
            sorted.Sort((a, b) => Util.ComapareItemModel(a, b));
            for (int i = 0; i < sorted.Count; i++)
            {
                if (!ReferenceEquals(list[i], sorted[i]))
                    list[i] = sorted[i];
            }
        }

        /// <summary>Shows a newly added member: its row goes into the sorted list, the colours follow the order.</summary>
        public void AddItemViewModel(TAsset asset)
        {
            ItemViewModel item = new ItemViewModel { Id = asset.id, Name = asset.name, LocateNotification = "locate now", LineThree = asset.name };
            item.Member_name_Color = new LLColorBrush(ColorSelector.GetDefaultStateColor());
            AssetListModel.Items.Add(item);
            SortItemModel();
            for (int i = 0; i < AssetListModel.Items.Count; i++)
                AssetListModel.Items[i].LLColor = new LLColorBrush(ColorSelector.ColorForIndex(i));
            if (newAssetAddedDelegate != null)
                newAssetAddedDelegate(asset.id);
        }

        public void RemoveItemViewModel(long assetId)
        {
            ItemViewModel item = GetItemViewModelByID(assetId);
            if (item != null)
                AssetListModel.Items.Remove(item);
            if (assetRemovedDelegate != null)
                assetRemovedDelegate(assetId);
        }

        public void RenameItemViewModel(long assetId, string name)
        {
            ItemViewModel item = GetItemViewModelByID(assetId);
            if (item != null)
                item.Name = name;
        }

        /// <summary>Drops the singleton (at sign-out); the next Instance starts with no members.</summary>
        public void ClearInstance()
        {
            successCallback = null;
            failedCallback = null;
            instance = null;
        }
    }
}
