/*
 * Contract for automatic login, login with a user name and password or with a Facebook token, user
 * creation and logout. Each Boolean result tells whether that call succeeded.
 */
using System;
using System.Threading.Tasks;

namespace Telnezo.Common.ServicesDefinition.Login
{
    public interface ILoginService
    {
        Task<bool> AutoLogin();

        Task<bool> Login(string user, string password);

        Task<bool> LoginFacebook(string facebookUserId, string facebookToken, DateTime expiryDate);

        Task<bool> CreateUser(string userName, string password, string email);

        Task Logout();
    }
}
