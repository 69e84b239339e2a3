/*
 * Login contexts; None is 0, so it is the starting value of ScreenState.LoginState.
 */
namespace FenreVo.Util
{
    internal enum LoginViewMode : int
    {
       None,
       LibraryLogin,
       ShopLogin,
       ProductLogin
    }
}
