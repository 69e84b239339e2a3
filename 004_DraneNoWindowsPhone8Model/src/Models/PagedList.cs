using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
	/// <summary>
	/// One page of items; TotalCount is the full count across pages, not Items.Count.
	/// </summary>
	[DataContract]
    public class PagedList<T>
    {
        #region · Constructors ·

        /// <summary>
        /// Items starts empty, so a page with no items still serializes as an empty list.
        /// </summary>
        public PagedList()
        {
            this.Items = new List<T>();
        }

        #endregion

        #region · Properties ·

        [JsonProperty]
        [DataMember]
        [XmlElement]
        public int TotalCount { get; set; }
        
        [XmlArray]
        [DataMember]
        [JsonProperty]
        // explicitely specifying this, because xmlserializer, json and datacontract don't behave the same way
        public List<T> Items { get; set; }

        #endregion
    }

	/// <summary>
	/// Application group tied to one platform; it implements IBinarySerializable directly because
	/// it does not derive from BaseResultV3.
	/// </summary>
	[XmlRoot(ElementName = "ApplicationGroup")]
    [DataContract]
    public class ApplicationGroupV3 : PagedList<ApplicationV3>, IBinarySerializable
    {
        /// <summary>
        /// Parameterless constructor required by XmlSerializer; Platform is then set from the data.
        /// </summary>
        public ApplicationGroupV3()
        {
        }

        /// <summary>
        /// Creates a group for the given platform.
        /// </summary>
        public ApplicationGroupV3(Requests.EnumPlatform platform)
        {
            this.Platform = platform;
        }

        public const string ElementName = "ApplicationGroup";

        #region · Properties ·

        [JsonProperty]
        [DataMember]
        public Requests.EnumPlatform Platform { get; set; }
        
        #endregion

        #region .. IBinarySerializable ..

        public void Write(BinaryWriter writer, int schemaVersion)
        {
            throw new NotImplementedException();
        }

        public void Read(BinaryReader reader, ref int schemaVersion)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
