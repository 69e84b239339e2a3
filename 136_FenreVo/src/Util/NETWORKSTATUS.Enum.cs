/*
 * Connection states with explicit values, declared out of numeric order; NOT_CONNECTED is 0.
 */
namespace FenreVo.Util
{
    public enum NETWORKSTATUS : int
    {
        INTERNET_STANDARD = 3,
        INTERNET_CONSERVE_NEAROROVERLIMIT = 1,
        INTERNET_CONSERVE = 2,
        NOT_CONNECTED = 0
    }
}
