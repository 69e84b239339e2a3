/*
 * Moves remembered logins from an older XML app-info file in isolated storage into the current
 * login view model, once. MigratePassword checks that the file exists, reads the RememberPassword
 * flag, then parses the file again to walk each loginId element. Each element becomes a Login that
 * goes through formatUserName, then setUserImage, then AddLogin. The file is deleted afterwards
 * whether or not any logins were migrated.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using telneLia.Model;
using telneLia;
using lanmeVo.Common_Classes;

namespace telneLia.PwdMigration
{
    class AppInfoMigration
    {
        private static bool IsfileExist()
        {
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                //Check if the app info file exists
                if (isf.FileExists("ApplicationInfo/AppInfo.xml"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// Reads the whole file into a string before parsing, so the storage and stream are closed
        /// before XElement.Parse runs; a missing file makes OpenFile throw.
        /// </summary>
        private static XElement GetApplicationInfoXML () {
            string xmlStr = "";
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (var stream = new StreamReader(isf.OpenFile("ApplicationInfo/AppInfo.xml", FileMode.Open, FileAccess.Read)))
                {
                    //Read the Xml and parse it

                    xmlStr = stream.ReadToEnd();
                }
            }
            XElement appinfoXML = XElement.Parse(xmlStr);
            return appinfoXML;

        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so a value of "True" or " true" counts as
        /// not remembered.
        /// </summary>
        private static bool IsPasswordRemember()
        {
            XElement appinfoXML = GetApplicationInfoXML();
            bool PasswordRemember = (appinfoXML.Element("RememberPassword").Value.Equals("true") ) ? true : false;
            return PasswordRemember;

        }
        /// <summary>
        /// A login ID counts as wireless only if the whole string parses as a long; for example
        /// "12345" is wireless while "12345a" or "" is not.
        /// </summary>
        private static bool IsWireless(string loginID)
        {
            long i;
            return long.TryParse(loginID, out i);
        }
        public static void MigratePassword() {

         
        
            if (IsfileExist())
            {
                // When passwords were not remembered, no Login is created, but the file is still
                // deleted below, so those IDs are dropped for good.
                if (IsPasswordRemember())
                {
                    XElement appinfoXML = GetApplicationInfoXML();

            
                    System.Collections.Generic.IEnumerable<XElement> loginIDs =

                    from el in appinfoXML.Element("loginIDInfo").Elements("loginId")
                    select el;
                    string Password = null;
                    foreach (XElement currentLoginId in loginIDs)
                    {
            
                        // Passwords saved under the three listed AppVersion values are used as
                        // stored; any other version string sends the attribute through
                        // ApplicationInfo.Decrypt first.
                        if (!(string.Equals(appinfoXML.Element("AppVersion").Value,"2.6.1.0")
                            || (string.Equals(appinfoXML.Element("AppVersion").Value, "2.6.2.0"))
                            || (string.Equals(appinfoXML.Element("AppVersion").Value, "2.6.0.0"))))
                        {
                            Password = ApplicationInfo.Decrypt(currentLoginId.Attribute("Password").Value);
                        }
                        else
                        {
                            Password = currentLoginId.Attribute("Password").Value;
                        }

                        // ServerId and the token fields start empty; only the password, user name
                        // and login type come from the old file.
                        Login newLogin = new Login
                        {
                            LoginToken = Password,
                            UserName = currentLoginId.Value,
                            ServerId = "",
                            AuthToken = "",
                            NativeAuthToken = "",
                            //Determine LoginType and set it
                            Type = IsWireless(currentLoginId.Value) ? App.LoginsVM.FindLoginType(1)[0] : App.LoginsVM.FindLoginType(4)[0]
                        };

                        // Each call returns the Login to use next, so the reassignments keep the
                        // formatted name before the image is set and before the login is added.
                        newLogin = App.LoginsVM.formatUserName(newLogin);
                        newLogin = App.LoginsVM.setUserImage(newLogin);
                        App.LoginsVM.AddLogin(newLogin);
                    }
                }


                //This will make sure that this won't get migrated again        
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    isf.DeleteFile("ApplicationInfo/AppInfo.xml");
                }
            }
        }

    }
}
