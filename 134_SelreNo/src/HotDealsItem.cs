/*
 * A deal row for the hot-deals list, holding listing and coupon IDs, a distance and raw impression
 * JSON, or a footer row that carries only a title.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SelreNo
{
    public class HotDealsItem
    {
        public string ListingID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public double Distance { get; set; }
        public string CouponID { get; set; }
        public JObject Impression_Data;
        public bool IsFooter { get; set; }
        public HotDealsItem()
        {
        }
        /// <summary>
        /// Footer rows take a Distance of -1 in place of a real distance.
        /// </summary>
        public HotDealsItem(string strTitle, bool bIsFooter)
        {
            Title = strTitle;
            IsFooter = bIsFooter;
            Distance = -1;
        }
        /// <summary>
        /// Impression_Data must be set before this is called.
        /// </summary>
        public string getImpressionJsonString()
        {
            string strJSON;
            strJSON = Impression_Data.ToString();
            return strJSON;
        }
    }
}
