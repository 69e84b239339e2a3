/*
 * Stores four integer padding sides, declared in top, right, bottom, left order.
 */
namespace FenreVo.Model.Library
{
    public struct ContentPadding
    {
       public int top;
       public int right;
       public int bottom;
       public int left;
    }
}
