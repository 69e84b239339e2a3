/*
 * Distinguishes calendar grouping levels: All is 0, Year is 1 and Month is 2.
 */
namespace FenreVo.Model.Library
{
    public enum CalendarItemType : int
    {
        All,
        Year,
        Month
    }

}
