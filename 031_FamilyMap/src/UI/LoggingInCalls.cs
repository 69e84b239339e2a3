/*
 * Drives the sign-in sequence against singleton managers. Each public call subscribes handlers to
 * a manager's callbacks and starts the request. On the result, the handlers unsubscribe and report
 * a ServerCallName and ServerCallStatus through serverCallStatusDelegate. AccountManager's success
 * and failure callbacks are shared by base-URL loading, sign-in and account-data requests, so
 * these must not overlap, or every subscribed handler fires. On login success, the credentials,
 * login time and password-prompt setting are written to local storage.
 */
using System;
using LLDataManager;
using DALVERO;
using RenraVel;
using LLFinderAPI;
using CyvoTro;
using LLDataManager.Store;
using LLDataManager.Parser.Utils;
using LLDataManager.Parser;
using static CyvoTro.Constants;
using Windows.System.UserProfile;
using Windows.Storage;
using Windows.ApplicationModel.Store;

namespace FamilyMap.UI
{
    public class LoggingInCalls
    {
        /// <summary>
        /// Must be set before any request starts, because every handler invokes it without a null
        /// check.
        /// </summary>
        public ServerCallStatusDelegate serverCallStatusDelegate = null;

        public LoggingInCalls()
        {

        }

        
        public void SignIn()
        {
            // With a known API URL, sign-in starts at once. Otherwise only the base URL is loaded,
            // and starting sign-in is left to whoever receives the ELoadingBaseURL result.
            if (NetworkManager.Instance.ApiUrl != null)
            {
                doSignIn();
            }
            else
                LoadingBaseURL();
        }

        
        public void LoadingBaseURL()
        {
            AccountManager.Instance.aFailedWithExceptionCallback    += LoadingURLFailed;
            AccountManager.Instance.aSuccessCallback                += LoadingURLSuccess;
            // Unlike the other requests, success and failure leave these handlers attached. They
            // are removed only when requestCompletedCallback fires.
            AccountManager.Instance.requestCompletedCallback        += LoadingURLComplete;
             
            AccountManager.Instance.LoadBaseURL(FamilyMap.UI.Constant.LOCATE_URL);
        }

        private void LoadingURLComplete()
        {
            // Completion is the only point where the base-URL handlers are detached; if the
            // manager never raises it, they stay subscribed.
            this.serverCallStatusDelegate(ServerCallName.ELoadingBaseURL, ServerCallStatus.ECompleted, null);
            RemoveBaseUrlDelegates();
        }

        private void LoadingURLSuccess()
        {
            this.serverCallStatusDelegate(ServerCallName.ELoadingBaseURL, ServerCallStatus.ESuccess, null);
        }

        private void LoadingURLFailed(System.Exception ee)
        {
            this.serverCallStatusDelegate(ServerCallName.ELoadingBaseURL, ServerCallStatus.EFailed, ee);
        }

        public void RemoveBaseUrlDelegates()
        {
            AccountManager.Instance.aFailedWithExceptionCallback -= LoadingURLFailed;
            AccountManager.Instance.aSuccessCallback -= LoadingURLSuccess;
            AccountManager.Instance.requestCompletedCallback -= LoadingURLComplete;
        }

        ///////// getLandmarks //////////////
        public void GetLandmarks() {
            // The landmark result object is never read; only success or failure is reported, as
            // EPlacesData.
            LandmarkManager.Instance.successCallbackWithObject += GetAssetListSuccess;
            LandmarkManager.Instance.failedCallback += GetAssetListFailed;
            LandmarkManager.Instance.GetLandmarks();
        }

        private void GetAssetListSuccess(object result) {
            // Handlers are detached before reporting, so a receiver can start the request again
            // without subscribing twice.
            RemoveCoordForLandmarkDelegates();
            this.serverCallStatusDelegate(ServerCallName.EPlacesData, ServerCallStatus.ESuccess, null);
        }

        private void GetAssetListFailed(Exception e) {
            RemoveCoordForLandmarkDelegates();
            this.serverCallStatusDelegate(ServerCallName.EPlacesData, ServerCallStatus.EFailed, e);
        }

        private void RemoveCoordForLandmarkDelegates() {
            LandmarkManager.Instance.successCallbackWithObject -= GetAssetListSuccess;
            LandmarkManager.Instance.failedCallback -= GetAssetListFailed;
        }

        public void GetCoordForZipcode(string zipcode){
            GeocodeManager.Instance.successCallback += CoordForZipcodeGetSuccess;
            GeocodeManager.Instance.failedCallback += CoordForZipcodeGetFail;
            GeocodeManager.Instance.GetCoordForZipcode(zipcode);
        }

        private void CoordForZipcodeGetSuccess(Object longLat)
        {
            RemoveCoordForZipcodeDelegates();
            // A result that is not a TLongLat is passed on as null.
            AccountManager.Instance.SetLongLat(longLat as TLongLat);
            this.serverCallStatusDelegate(ServerCallName.ECooridnateData, ServerCallStatus.ESuccess, null);
        }

        private void CoordForZipcodeGetFail(Exception e){
            RemoveCoordForZipcodeDelegates();
            this.serverCallStatusDelegate(ServerCallName.ECooridnateData, ServerCallStatus.EFailed, e);
        }

        private void RemoveCoordForZipcodeDelegates(){
            GeocodeManager.Instance.successCallback -= CoordForZipcodeGetSuccess;
            GeocodeManager.Instance.failedCallback -= CoordForZipcodeGetFail;
        }

        // for save userCredential and lastLoginTime both
        private void SaveUserCredential()
        {
            SaveLoginTime();
            

        	TPhoneNumberPasswordAuthCredential userCredentials = new TPhoneNumberPasswordAuthCredential();
            // The credentials are taken from AccountManager's UserName and Passwd as they stand
            // after the successful sign-in.
            userCredentials.phoneNumber = AccountManager.Instance.UserName;
            userCredentials.password = AccountManager.Instance.Passwd;

            LocalStorageManager.GetLocalStorage().SetAccountCredential(userCredentials);
        }

        private void SaveLoginTime()
        {
            LocalStorageManager.GetLocalStorage().SetLastLoginTime(DateTime.Now);
        }


        public void doSignIn()
        {
            AccountManager.Instance.aSuccessCallback += LoginSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback += LoginFailedWithException;
            AccountManager.Instance.doSignIn();
        }

        public void LoginSuccessfull()
        {
            // Must run before the credential is read back below, so the prompt setting uses the
            // phone number that just signed in.
            SaveUserCredential();
            RemoveLoginDelegate();
            
            // setting the get sarted screen as shown so tht wont appear in next logins
            LocalStorageManager.GetLocalStorage().AddKeyValueInStorage("GetStartedKey", false);
            PasswordPrompt prompt = PasswordPrompt.EPromptAlwaysOnLaunch;

            TPhoneNumberPasswordAuthCredential userCredentials = LocalStorageManager.GetLocalStorage().GetAccountCredential();
            // The initial prompt value is always replaced here by the stored setting for this
            // phone number.
            prompt = LocalStorageManager.GetLocalStorage().GetPasswordPromptType(userCredentials.phoneNumber);
            // Only the always-on-launch setting is changed, to once a day; any other stored choice
            // is kept.
            if (prompt == PasswordPrompt.EPromptAlwaysOnLaunch)
            {
                LocalStorageManager.GetLocalStorage().SetPasswordPromptType(PasswordPrompt.EPromptOnsceADay, userCredentials.phoneNumber);
            }
            LocalStorageManager.GetLocalStorage().SetIsLoggedOut(false);
   
            // Success is reported last, after all storage writes.
            this.serverCallStatusDelegate(ServerCallName.ELoginCall, ServerCallStatus.ESuccess, null);
        }

        public void LoginFailedWithException(Exception ee)
        {
            RemoveLoginDelegate();
            // Failure skips all storage writes; only the exception is passed on.
            this.serverCallStatusDelegate(ServerCallName.ELoginCall, ServerCallStatus.EFailed, ee);
        }

        public void RemoveLoginDelegate()
        {
            AccountManager.Instance.aSuccessCallback -= LoginSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback -= LoginFailedWithException;
        }

        #region To Fetch Account Data

        public void GetAccountData() //after login.
        {
            AccountManager.Instance.aSuccessCallback += AccountdataReqSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback += AccountdataReqFailed;
            AccountManager.Instance.GetAccountData();
        }

        private void AccountdataReqFailed(Exception ee)
        {
            RemoveAccountDataDelegates();
            this.serverCallStatusDelegate(ServerCallName.EAccountData, ServerCallStatus.EFailed, ee);
        }

        private void AccountdataReqSuccessfull()
        {
            RemoveAccountDataDelegates();
            // Stores the account's contactPhone as the parent account number before reporting
            // EAccountData success.
            LocalStorageManager.GetLocalStorage().SetParentAccountNumber(AccountManager.Instance.AccountData.contactPhone);
            this.serverCallStatusDelegate(ServerCallName.EAccountData, ServerCallStatus.ESuccess, null);
        }

        private void RemoveAccountDataDelegates()
        {
            AccountManager.Instance.aSuccessCallback -= AccountdataReqSuccessfull;
            AccountManager.Instance.aFailedWithExceptionCallback -= AccountdataReqFailed;
        }

        #endregion
    }
}
