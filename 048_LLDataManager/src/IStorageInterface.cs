/*
 * Declares the storage contract the app relies on for launch counts, the last located time and
 * position, located-job and asset-rename lists, account credentials, per-account preferences, the
 * API address, login and logout state, sign-up progress and cached images. Callers see only these
 * signatures, so the underlying store stays hidden behind them.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using DALVERO;
using CyvoTro;


namespace LLDataManager
{
    public interface IStorageInterface
    {
        bool IsFirstLaunch();
        bool IsFirstRunLaunch();
        void AppLaunchCountInc();
        /// <summary>
        /// Latitude and longitude are passed as Int64 rather than double, so callers must supply
        /// coordinates already in integer form.
        /// </summary>
        void SetLastLocatedTime(DateTime ld, Int64 assetId, Int64 lat, Int64 lng);
        bool IsLastLocatedTimeExist();
        /// <summary>
        /// The asset id stored with the time comes back through the out parameter.
        /// </summary>
        DateTime GetLastLocatedTime(out long assetId);
        TLongLat GetLastLocatedLatandLong();
        void SerializeLocatedResult(List<TLocatedJob> locatedJobs);
        List<TLocatedJob> deSerializeLocatedResult();
        void SerializeAssetRenameInfoResult(List<DALVERO.AssetRenameInfo> locatedJobs);
        /// <summary>
        /// Unlike deSerializeLocatedResult, this returns nothing, so the restored rename list is
        /// not handed back to the caller.
        /// </summary>
        void deSerializeAssetRenameInfoResult();
        bool IsAssetRenameListPopulated();
        void SetRenameNotifyTime(DateTime dt);
        DateTime GetRenameNotifyTime();
        void SetParentAccountNumber(string number);
        string GetParentAccountNumber();
        void SetAccountCredential(TPhoneNumberPasswordAuthCredential cred);
        TPhoneNumberPasswordAuthCredential GetAccountCredential();
        /// <summary>
        /// Password prompt type and map type are keyed by account number, so each account keeps its
        /// own setting.
        /// </summary>
        void SetPasswordPromptType(Constants.PasswordPrompt type, string accountNumber);
        Constants.PasswordPrompt GetPasswordPromptType(string accountNumber);
        void SetMapType(Constants.MapViewType type, string accountNumber);
        Constants.MapViewType GetMapType(string accountNumber);
        void SetLastLoginTime(DateTime dt);
        DateTime GetLastLoginTime();
        void SetApiUrl(string URL);
        string GetApiUrl();
        void RemoveKey(string settingsKey, string key);
        void SetIsLoggedOut(bool loggedOut);
        bool GetIsLoggedOut();
        bool ValueExistsForKey(string key);
        /// <summary>
        /// Both add methods report their outcome as a bool, which callers should check.
        /// </summary>
        bool AddKeyValueInStorage(string key, object value);
        bool AddKeyInStorage(string key);
        bool IsOncePerDaySessionValid();
        void CacheImage(string phoneNumber,byte[] tBytes);
        void ClearInstance();
        /// <summary>
        /// The sign-up dictionary is stored, checked for completeness, read back and removed by
        /// these four members together.
        /// </summary>
        void StoreSignUpDict(Dictionary<string, string> dict);
        bool IsSignUpFlowInComplete();
        Dictionary<string, string> GetSignupDict();
        void RemoveSignUpDict();
    }

}
