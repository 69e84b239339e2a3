using System.IO.IsolatedStorage;

namespace Alrovia.Service.User
{
    /// <summary>
    /// The signed-in user: a login is fresh until the landing page has stored that it was seen.
    /// </summary>
    public class User
    {
        public const string FreshLoginKey = "IsFreshLogin";

        private static readonly User current = new User();

        public static User Current { get { return current; } }

        public bool IsFreshLogin
        {
            get
            {
                bool fresh;
                return !IsolatedStorageSettings.ApplicationSettings.TryGetValue(FreshLoginKey, out fresh) || fresh;
            }
            set
            {
                IsolatedStorageSettings.ApplicationSettings[FreshLoginKey] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }
    }
}
