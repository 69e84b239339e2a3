/*
 * A result envelope for a user's feed. It adds a list of activities to the result code and schema
 * fields of BaseResultV3. The constructor creates FeedItems empty, so it is non-null after
 * construction.
 */
using System;
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.Models;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot("UserFeed")]
    [DataContract]
    public class UserFeedV3 : BaseResultV3
    {
        #region .. Constructors ..

        public UserFeedV3()
            : base()
        {
            FeedItems = new List<ActivityV3>();
        }

        #endregion
       
        #region .. Properties ..

        [JsonProperty]
        [DataMember]
        [XmlArray]
        public List<ActivityV3> FeedItems { get; set; }
        
        #endregion

        #region .. IBinarySerializable ..

        public override void Write(BinaryWriter writer, int schemaVersion)
        {
            // The base call writes the schema version and then, from schema 1 on, the result code,
            // which is the order base.Read consumes them.
            base.Write(writer, schemaVersion);
            
            throw new NotImplementedException();
        }

        public override void Read(BinaryReader reader, ref int schemaVersion)
        {
            // This fills SchemaVersion, the caller's schemaVersion and, from schema 1 on,
            // ResultCode from the stream before anything else.
            base.Read(reader, ref schemaVersion);
            throw new NotImplementedException();
        }

        #endregion
    }
}
