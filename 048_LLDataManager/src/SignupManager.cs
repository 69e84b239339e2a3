using System;
using System.Collections.Generic;
using CyvoTro;
using DALVERO;
using LLFinderAPI;

namespace LLDataManager
{
    /// <summary>
    /// Singleton for signing up: the verification code sent to the phone, the sign-in with that
    /// code, the account's phones that may be added, and the sign-up itself. Every request answers
    /// through the same two callback fields, so one request runs at a time.
    /// </summary>
    public sealed class SignupManager
    {
        private static volatile SignupManager instance;
        private static object syncRoot = new Object();

        public SignupManagerReqSuccessNotifier successCallback;
        public SignupManagerReqFailWithException failedCallback;

        private SignupManager() { }

        public static SignupManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new SignupManager();
                    }
                }
                return instance;
            }
        }

        private void Send(string service, string method, string json, Type resultType, Func<object, object> result)
        {
            NetworkRequest request = new NetworkRequest(service, method, json, resultType);
            NetWorkRequestSuccessWithObject done = (req, value) =>
            {
                if (successCallback != null)
                    successCallback(result(value));
            };
            request.networkReqSuccessWithObjectCallback = done;
            request.networkReqSuccessWithStringCallback = (req, value) => done(req, value);
            request.networkReqFailedCallback = (req, ee) =>
            {
                if (failedCallback != null)
                    failedCallback(ee);
            };
            request.networkReqCompleteCallback = req => NetworkManager.Instance.RemoveNetworkRequest(req);
            NetworkManager.Instance.AddNetworkRequest(request, true);
        }

        /// <summary>Asks for a verification code by text message to the phone (the answer is a DeliveryResult).</summary>
        public void RequestCredential(TDescriptor descriptor)
        {
            string json = "[ " + JSONService.toJSON(descriptor) + ", \"" + AccountManager.Instance.Locale + "\", \"SIGN_UP\", \"" + Constants.SignUpType + "\", \"SMS\", \"TEMP_PASSWORD\" ]";
            Send("auth", "requestCredential", json, typeof(DeliveryResult), value => value);
        }

        /// <summary>Signs in with the phone number and the code (the answer is an AuthResult).</summary>
        public void DoAuth(TPhoneNumberPasswordAuthCredential credential)
        {
            Send("auth", "auth", "[ " + JSONService.toJSON(credential) + " ]", typeof(AuthResult), value => value);
        }

        /// <summary>The phones of the signed-in phone's carrier account, each with whether it may have the service.</summary>
        public void GetSignupPhoneDetails()
        {
            Send("signup", "getSignUpPhoneInfo", "[ " + AccountManager.Instance.getSessionToken() + " ]", typeof(TSignUpPhoneInfo), value => value);
        }

        /// <summary>The same phones as a list, from which the family members are picked.</summary>
        public void GetSignupChildPhoneList()
        {
            Send("signup", "getSignUpPhoneInfo", "[ " + AccountManager.Instance.getSessionToken() + " ]", typeof(TSignUpPhoneInfo), value => ((TSignUpPhoneInfo)value).phones);
        }

        /// <summary>
        /// Creates the account: the parent's phone is its contact phone (firstChildPhNum) and the
        /// phone that signs in and recovers the password (forgetPhNum); the members are the picked phones.
        /// </summary>
        public void SignUp(string firstChildPhNum, string forgetPhNum, string email, string zip, string password, List<TAssetInfo> assets)
        {
            TTempPasswordSignUpCredential credential = new TTempPasswordSignUpCredential { phoneNumber = forgetPhNum, password = password };
            string json = "[ " + AccountManager.Instance.getSessionToken() + ", " + JSONService.toJSON(credential) + ", " + JSONService.toJSON(firstChildPhNum)
                + ", " + JSONService.toJSON(email) + ", " + JSONService.toJSON(zip) + ", " + JSONService.toJSON(assets) + ", \"" + Constants.SignUpType + "\" ]";
            Send("signup", "signUp", json, null, value => value);
        }
    }
}
