/*
 * Holds search results as per-platform application groups, paged users and app lists, and
 * developer names, each marked for XML, data contract and JSON serialization. The iPhoneApps,
 * iPadApps and WP8Apps accessors are views over the Applications list, excluded from every
 * serializer, that each look up the group for one platform. Their getters create and store an
 * empty group when none exists, so reading one can change Applications. Their setters replace any
 * existing group for that platform. The constructor's empty list lets these accessors run without
 * a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Newtonsoft.Json;
using System.IO;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot("SearchResult")]
    [DataContract]
    public class SearchResultV3 : BaseResultV3
    {
        /// <summary>
        /// Matches the name given in the XmlRoot attribute above.
        /// </summary>
        public const string ElementName = "SearchResult";

        [XmlArray]
        [XmlArrayItem("ApplicationGroup")]
        [DataMember]
        [JsonProperty]
        public List<ApplicationGroupV3> Applications { get; set; }

        [XmlArray]
        [XmlArrayItem("User")]
        [DataMember]
        [JsonProperty]
        public PagedList<UserV3> Users { get; set; }

        [XmlArray]
        [XmlArrayItem("AppList")]
        [DataMember]
        [JsonProperty]
        public PagedList<AppListV3> AppLists { get; set; }

        [XmlArray]
        [XmlArrayItem("Developer")]
        [JsonProperty]
        [DataMember]
        public List<String> Developers { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        [JsonIgnore]
        public ApplicationGroupV3 iPhoneApps
        {
            get
            {
                // SingleOrDefault throws InvalidOperationException if Applications ever holds two
                // iPhone groups, so anything that adds to the list must keep one group per
                // platform.
                var ret = Applications.SingleOrDefault(g => g.Platform == EnumPlatform.iPhone);
                if (ret == null)
                {
                    ret = new ApplicationGroupV3(EnumPlatform.iPhone);
                    Applications.Add(ret);
                }
                return ret;
            }

            set
            {
                var ret = Applications.SingleOrDefault(g => g.Platform == EnumPlatform.iPhone);
                if (ret != null)
                    Applications.Remove(ret);
                // The replacement is appended to the end of the list, so the order of groups in
                // Applications can change after a set.
                Applications.Add(value);
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        [JsonIgnore]
        public ApplicationGroupV3 iPadApps
        {
            get
            {
                var ret = Applications.SingleOrDefault(g => g.Platform == EnumPlatform.iPad);
                if (ret == null)
                {
                    ret = new ApplicationGroupV3(EnumPlatform.iPad);
                    Applications.Add(ret);
                }
                return ret;
            }

            set
            {
                var ret = Applications.SingleOrDefault(g => g.Platform == EnumPlatform.iPad);
                if (ret != null)
                    Applications.Remove(ret);
                Applications.Add(value);
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        [IgnoreDataMember]
        public ApplicationGroupV3 WP8Apps
        {
            get
            {
                // Uses FirstOrDefault, so unlike the iPhone and iPad getters it takes the earliest
                // WP80 group when there are several. The setter below still uses SingleOrDefault.
                var ret = Applications.FirstOrDefault(g => g.Platform == EnumPlatform.WP80);
                if (ret == null)
                {
                    ret = new ApplicationGroupV3(EnumPlatform.WP80);
                    Applications.Add(ret);
                }
                return ret;
            }

            set
            {
                var ret = Applications.SingleOrDefault(g => g.Platform == EnumPlatform.WP80);
                if (ret != null)
                    Applications.Remove(ret);
                Applications.Add(value);
            }
        }

        #region Ctor

        public SearchResultV3()
        {
            Applications = new List<ApplicationGroupV3>();
        }

        #endregion
        public override void Read(BinaryReader reader, ref int schemaVersion)
        {
            base.Read(reader, ref schemaVersion);
            throw new NotImplementedException();
        }

        public override void Write(BinaryWriter writer, int schemaVersion)
        {
            base.Write(writer, schemaVersion);
            throw new NotImplementedException();
        }
    }
}
