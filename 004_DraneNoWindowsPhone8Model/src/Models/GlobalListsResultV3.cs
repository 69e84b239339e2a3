/*
 * Result carrying a list of app lists, exposed to data-contract, Json.NET and XML serializers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class GlobalListsResultV3 : BaseResultV3
    {
        [DataMember, JsonProperty, XmlArray]
        public List<AppListV3> AppLists { get; set; }

        /// <summary>
        /// Starts with an empty list so callers can add entries without a null check.
        /// </summary>
        public GlobalListsResultV3()
        {
            AppLists = new List<AppListV3>();
        }
    }
}
