/*
 * Personalized spotlight request with three integer lists for section index, section page index
 * and section page size. It also carries a JSON content body holding a query token.
 */
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SpotlightRequestV4 : PersonalizedRequest
    {
        public List<int> SectionIndex { get; set; }

        public List<int> SectionPageIndex { get; set; }

        public List<int> SectionPageSize { get; set; }

        [RequestContent]
        public JsonContent<SpotlightRequestV4Body> Body
        {
            get;
            set;
        }
    }

    public class SpotlightRequestV4Body
    {
        public string QueryToken
        {
            get;
            set;
        }
    }
}
