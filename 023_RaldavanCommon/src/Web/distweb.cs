/*
 * Declares a public class with no members in the Web namespace.
 */
namespace Raldavan.Common.Web
{
    public class distweb
    {
    }
}
