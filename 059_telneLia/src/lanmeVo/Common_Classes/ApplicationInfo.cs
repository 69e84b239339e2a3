using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using telneLia.Model;

namespace lanmeVo.Common_Classes
{
    /// <summary>
    /// What the app keeps of a login that went through: a new login is saved when the user chose to
    /// save its password, a saved one gets the server's new token.
    /// </summary>
    public static class ApplicationInfo
    {
        public static void WriteLoginID(webServiceClient client)
        {
            telneLia.App app = (telneLia.App)Application.Current;
            if (app.currentLogin == null)
            {
                if (!client.IsSavePassword)
                    return;
                Login newLogin = new Login
                {
                    UserName = client.loginID,
                    LoginToken = client.loginToken ?? "",
                    AuthToken = client.authToken ?? "",
                    NativeAuthToken = client.nativeAuthToken ?? "",
                    ServerId = client.serverID ?? "",
                    Type = client.loginType
                };
                newLogin = telneLia.App.LoginsVM.formatUserName(newLogin);
                newLogin = telneLia.App.LoginsVM.setUserImage(newLogin);
                telneLia.App.LoginsVM.AddLogin(newLogin);
                app.currentLogin = newLogin;
            }
            else if (client.IsSavePassword || app.currentLogin.LoginToken.Length > 0)
            {
                app.currentLogin.LoginToken = client.loginToken ?? "";
                app.currentLogin.AuthToken = client.authToken ?? "";
                app.currentLogin.ServerId = client.serverID ?? "";
                telneLia.App.LoginsVM.UpdateLogin(app.currentLogin);
            }
        }

        /// <summary>
        /// A legacy saved password: Base64 of the bytes that the phone's data protection
        /// (ProtectedData, no extra entropy) made of its UTF-8 text.
        /// </summary>
        public static string Decrypt(string protectedText)
        {
            byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(protectedText), null);
            return Encoding.UTF8.GetString(plain, 0, plain.Length);
        }
    }
}
