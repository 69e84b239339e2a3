using telneLia.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Windows.UI.Xaml.Markup;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Phone.Data.Linq;
using System.Text.RegularExpressions;
using telneLia.Controller;
using lanmeVo;


namespace telneLia.ViewModel
{
    /// <summary>
    /// Holds the saved logins and login types from the logins database. Every change is submitted
    /// immediately, then AllLogins is reloaded.
    /// </summary>
    public class LoginsViewModel : INotifyPropertyChanged
    {
        private LoginsDataContext loginsDB;

        private ObservableCollection<Login> _allLogins;
        public ObservableCollection<Login> AllLogins
        {
            get { return _allLogins; }

            set
            {
                _allLogins = value;
                NotifyPropertyChanged("AllLogins");
            }
        }

        private List<LoginType> _loginTypesList;
        public List<LoginType> LoginTypesList
        {
            get { return _loginTypesList; }

            set
            {
                _loginTypesList = value;
                NotifyPropertyChanged("LoginTypesList");
            }
        }

        public LoginsViewModel(string loginsDBConnectionString)
        {
            // Connect to the database and instantiate loginsDB
            loginsDB = new LoginsDataContext(loginsDBConnectionString);
        }

        public void SaveChangesToDB()
        {
            loginsDB.SubmitChanges();
        }


        // INotifyPropertyChanged interface, which informs the UI of changes that may have occured in the data
        public event PropertyChangedEventHandler PropertyChanged;

        // Fire the PropertyChanged event to tell the UI that a collection has been altered
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public void LoadCollectionsFromDatabase()
        {
            LoadAllLogins();
            LoadAllLoginTypes();
        }


        // 1. Login ViewModel methods

        // Query database and load the AllLogins collections ObservableCollection
        // Called in function LoadCollectionsFromDatabase()
        public void LoadAllLogins()
        {
            // Ordering by LoginId keeps the list in insertion order as seen by the database.
            var loginsInDB = from login in loginsDB.Logins
                             orderby login.LoginId
                             select login;

            // Convert the query results to an ObservableCollection
            AllLogins = new ObservableCollection<Login>(loginsInDB);
        }


        // Query cached database and load the login types list
        // Called in function LoadCollectionsFromDatabase()
        public void LoadAllLoginTypes()
        {
            var loginTypesInDB = from loginType in loginsDB.LoginTypes
                                 orderby loginType.Id
                                 select loginType;

            // ToList takes a snapshot, so later changes to the table appear only after this runs
            // again.
            LoginTypesList = loginsDB.LoginTypes.ToList();
        }

        // Query cached database for a login type given the login type name
        public ObservableCollection<LoginType> FindLoginTypeByName(String lgnTypeNm)
        {
            var loginTypeInDB = from loginType in loginsDB.LoginTypes
                                where loginType.Name == lgnTypeNm
                                select loginType;
            return new ObservableCollection<LoginType>(loginTypeInDB);
        }


        // Query cached database for a login using userID
        public ObservableCollection<Login> FindLoginByID(String userID)
        {
            // Matches on UserName exactly. Duplicate user names come back as several entries, and
            // no match gives an empty collection.
            var loginInDB = from login in loginsDB.Logins
                            where login.UserName == userID
                            select login;
            return new ObservableCollection<Login>(loginInDB);
        }

        // Query cached database for a login type using the login type ID number
        public ObservableCollection<LoginType> FindLoginType(int loginTypeID)
        {
            var loginTypeInDB = from loginType in loginsDB.LoginTypes
                                where loginType.Id == loginTypeID
                                select loginType;
            return new ObservableCollection<LoginType>(loginTypeInDB);
        }




        // Perform update operations on the cached database

        // Add a login to the cached database
        public void AddLogin(Login newLogin)
        {
            // Add the new login to cached DB
            loginsDB.Logins.InsertOnSubmit(newLogin);
            // The insert must be submitted before the reload, because the reload queries the
            // database and would not see an unsubmitted row.
            loginsDB.SubmitChanges();

            // Reload all the logins stored in LoginsViewModel
            LoadAllLogins();

            // User name and display fields are logged as is. Token values pass through MaskToken.
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : add login " + newLogin.UserName + " with: ");
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : UserNameToDisplay = " + newLogin.UserNameToDisplay);
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : UserImageToDisplay = " + newLogin.UserImageToDisplay);
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : AuthToken = " + MaskToken(newLogin.AuthToken));
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : LoginToken = " + MaskToken(newLogin.LoginToken));
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : NativeAuthToken = " + MaskToken(newLogin.NativeAuthToken));
            lanmeVoDebug.WriteLine("LoginsViewModel -> AddLogin : ServerId = " + newLogin.ServerId);
        }

        public void DeleteLogin(Login loginForDelete, bool clearCurrent)
        {
            // Removing from the bound collection first updates the UI at once. LoadAllLogins then
            // replaces the whole collection anyway.
            AllLogins.Remove(loginForDelete);

            // Remove the deleted login record from cached DB
            loginsDB.Logins.DeleteOnSubmit(loginForDelete);
            loginsDB.SubmitChanges();

            // Reload all the logins stored in LoginsViewModel
            LoadAllLogins();

            //  Clear current user name on ProceedToLogin Page's panel
            // currentLogin was used to display user name in ProceedToLogin page, 
            // so in case of delete the last account, you need to clear the text box
            if (clearCurrent)
            {
                ((App)App.Current).currentLogin = null;
            }

            lanmeVoDebug.WriteLine("LoginsViewModel -> DeleteLogin : delete login " + loginForDelete.UserName);
        }

        public void UpdateLogin(Login loginToUpdate)
        {
            // Map new login to login in cached DB
            var loginInDB = from login in loginsDB.Logins
                            where login.UserName == loginToUpdate.UserName
                            select login;

            // Every stored row with this UserName gets the new tokens. Only the three token fields
            // are copied from loginToUpdate.
            foreach (Login login in loginInDB)
            {
                login.AuthToken = loginToUpdate.AuthToken;
                login.LoginToken = loginToUpdate.LoginToken;

                login.NativeAuthToken = loginToUpdate.NativeAuthToken;

                lanmeVoDebug.WriteLine("LoginsViewModel -> UpdateLogin : update login " + login.UserImageToDisplay + " with: ");
                lanmeVoDebug.WriteLine("LoginsViewModel -> UpdateLogin : AuthToken = " + MaskToken(login.AuthToken));
                lanmeVoDebug.WriteLine("LoginsViewModel -> UpdateLogin : LoginToken = " + MaskToken(login.LoginToken));
                lanmeVoDebug.WriteLine("LoginsViewModel -> UpdateLogin : NativeAuthToken = " + MaskToken(login.NativeAuthToken));
                lanmeVoDebug.WriteLine("LoginsViewModel -> UpdateLogin : ServerId = " + login.ServerId);
            }

            // Update the login record in cached DB
            try
            {
                // A failed submit is written out and swallowed, so the caller cannot tell. The
                // reload below still runs.
                loginsDB.SubmitChanges();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // Reload all the logins stored in LoginsViewModel
            LoadAllLogins();
        }

        // Keep token values out of the debug output
        private static string MaskToken(String token)
        {
            // Reveals only whether a token is present.
            return String.IsNullOrEmpty(token) ? "<none>" : "<hidden>";
        }

        /// <summary>
        /// An all-digit user name is shown as a phone number unless the type is U-verse. For
        /// example, "5551234567" becomes "(555) 123-4567". With fewer digits the leading groups
        /// stay empty: "1234567" gives "() 123-4567". Extra digits go into the first group, and
        /// leading zeros are lost in the double parse.
        /// </summary>
        public Login formatUserName(Login logintoFormat)
        {
            // Starting again from UserName keeps repeated calls from reformatting text that is
            // already formatted.
            logintoFormat.UserNameToDisplay = logintoFormat.UserName;

            // A null Type throws here. A null Type.Name compares unequal, so it gets formatted.
            if ((String.Compare(logintoFormat.Type.Name, "U-verse")) != 0)
            {
                if (Regex.IsMatch(logintoFormat.UserNameToDisplay, @"^\d+$"))
                {
                    double d = double.Parse(logintoFormat.UserNameToDisplay);

                    logintoFormat.UserNameToDisplay = String.Format("{0:(###) ###-####}", d);
                }
            }
            return logintoFormat;
        }

        public Login setUserImage(Login loginToSet)
        {
            /*
             * SLID              : /Assets/Images/Login/saved-user-id-slid-icon.png
             * U-verse           : /Assets/Images/Login/saved-user-id-uverse-icon.png
             * Wireless          : /Assets/Images/Login/saved-user-id-wireless-icon.png
             * Wireline          : /Assets/Images/Login/saved-user-id-wireline-icon.png
             */

            switch (loginToSet.Type.Name)
            {
                case "SLID":
                    loginToSet.UserImageToDisplay = "/Assets/Images/Login/saved-user-id-slid-icon.png";
                    break;
                case "U-verse":
                    loginToSet.UserImageToDisplay = "/Assets/Images/Login/saved-user-id-uverse-icon.png";
                    break;
                case "Wireless":
                    loginToSet.UserImageToDisplay = "/Assets/Images/Login/saved-user-id-wireless-icon.png";
                    break;
                case "Wireline":
                    loginToSet.UserImageToDisplay = "/Assets/Images/Login/saved-user-id-wireline-icon.png";
                    break;
                // Any other type name, including null, gets the wireless icon.
                default:
                    loginToSet.UserImageToDisplay = "/Assets/Images/Login/saved-user-id-wireless-icon.png";
                    break;
            }
            return loginToSet;
        }
    }
}
