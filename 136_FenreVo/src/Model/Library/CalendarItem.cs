/*
 * A calendar entry with display text, a type, a year, a month and an enabled flag.
 */
namespace FenreVo.Model.Library
{
    public class CalendarItem
    {
        public string Display { get; set; }

        /// <summary>
        /// Packs year and month into one number, so Year 10 and Month 4 give 1004. Values order by
        /// year and then month while Month stays within 0..99.
        /// </summary>
        public int Date
        {
            get
            {
                return Year * 100 + Month;
            }
        }

        public CalendarItemType Type { get; set; }

        public int Year { get; set; }

        public int Month { get; set; }

        public bool IsEnabled { get; set; }
     }
}
