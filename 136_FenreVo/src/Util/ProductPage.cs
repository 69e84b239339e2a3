/*
 * Holds two assembly-wide, mutable product settings, both null until some code assigns them.
 */
namespace FenreVo.Util
{
    internal static class ProductPage
    {
        public static string BuyUrl = null;

        public static string PubId = null;
    }

}
