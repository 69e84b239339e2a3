/*
 * Request based on RequestBaseV3 rather than PersonalizedRequest that carries numeric Twitter ids
 * as an XML array. The list starts null because the constructor sets nothing.
 */
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class TwitterUserSearchRequest : RequestBaseV3
    {
        [XmlArray]
        public List<long> TwitterIds
        {
            get;
            set;
        }

        #region Ctor

        public TwitterUserSearchRequest()
        {
        }

        #endregion Ctor
    }
}
