/*
 * Result carrying the list of app categories. The list is not initialized and stays null until it
 * is set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    public class GetAppCategoriesResultV3 : BaseResultV3
    {
        [DataMember, JsonProperty]
        public List<AppCategory> Items { get; set; }
    }
}
