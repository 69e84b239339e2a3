/*
 * Search outcome codes; NoError is 0, so the default value means success.
 */
namespace Drive.Services.Interfaces
{
    public enum SearchDoneError
    {
        NoError = 0,
        ConnectionError,
        UserCancelled
    }
}
