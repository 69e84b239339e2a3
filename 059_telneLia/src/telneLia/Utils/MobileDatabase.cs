/*
 * Answers two startup questions from view models held on App: whether the first-run flag is set
 * and whether any saved logins exist. Both methods only read that state and write debug lines.
 */
using System.Runtime.CompilerServices;

namespace telneLia.Utils
{
    class MobileDatabase
    {

        //STATIC METHODS
        
        //Check if the app has been running before
        //Check the appinfo ViewModel
        public static bool IsAlreadyBeenHere()
        {

            bool alreadyBeenHere = false;

            lanmeVo.lanmeVoDebug.WriteLine("Utils -> IsAlreadyBeenHere : Checking for the flag AlreadyBeenHere");

            // Only the first entry of AllAPIItems is consulted, so the list must hold at least one
            // item or indexing throws.
            if (App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere)
            {
                lanmeVo.lanmeVoDebug.WriteLine("Utils -> IsAlreadyBeenHere : The user all ready been here");
                alreadyBeenHere = true;
            }

            lanmeVo.lanmeVoDebug.WriteLine("Utils -> IsAlreadyBeenHere : "+App.AppInfoVM.AllAPIItems[0].AlreadyBeenHere);

            //Return
            return alreadyBeenHere;

        }
        public static bool LoginsExists()
        {
            bool loginsExists = false;

            lanmeVo.lanmeVoDebug.WriteLine("Utils -> IsAlreadyBeenHere : Checking for Logins");

            lanmeVo.lanmeVoDebug.WriteLine("Total Logins: " + App.LoginsVM.AllLogins.Count.ToString());

            // Any count above zero gives true; an empty login list gives false.
            if (App.LoginsVM.AllLogins.Count > 0)
            {
                lanmeVo.lanmeVoDebug.WriteLine("Utils -> LoginsExists : There are some logins");
                loginsExists = true;
            }


            //Return
            return loginsExists;

        }
    }
}
