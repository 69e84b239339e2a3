/*
 * Holds a short video key string and, in a second block of the same namespace, three fixed web
 * link constants for an offer page, the plus service and the terms of use.
 */
namespace Valraria.Constants
{
    public sealed class VideoConstants
    {
        public const string Video = "vid";
    }
}

namespace Valraria.Constants
{
    public class UrlConstant
    {
        public const string NokiaOfferUrl = "http://video.example/cart/nokia";
        public const string ValrariaPlusUrl = "http://video.example/plus";
        public const string TermOfUseUrl = "http://video.example/terms"; 
    }
}
