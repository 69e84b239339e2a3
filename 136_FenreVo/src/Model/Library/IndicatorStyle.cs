/*
 * Internal choice of indicator style: Default is 0, then Black and White.
 */
namespace FenreVo.Model.Library
{
     internal enum IndicatorStyle : int
     {
        Default,
        Black,
        White
     }
}
