/*
 * A result envelope that adds a list of activities and a Trace string to the result code and
 * schema fields of BaseResultV3. The constructor creates Activities as an empty list, so it is
 * non-null after construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot(ElementName = "Result")]
    [DataContract]
    public class ActivityResultV3 : BaseResultV3
    {
        #region .. Constructors ..

        public ActivityResultV3() : base()
        {
            this.Activities = new List<ActivityV3>();
        }

        #endregion
       
        #region .. Properties ..

        [JsonProperty]
        [DataMember]
        [XmlArray]
        public List<ActivityV3> Activities { get; set; }

        /// <summary>
        /// This hides the Trace property inherited from BaseResultV3, so code typed as the base
        /// class reads and writes that other property.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public string Trace { get; set; }
        
        #endregion

        #region .. IBinarySerializable ..

        public override void Write(BinaryWriter writer, int schemaVersion)
        {
            base.Write(writer, schemaVersion);
            throw new NotImplementedException();
        }

        public override void Read(BinaryReader reader, ref int schemaVersion)
        {
            // base.Read takes the schema version from the stream, checks it against
            // CurrentSchemaVersion and stores it in both the ref parameter and SchemaVersion. The
            // next line therefore leaves schemaVersion at that stream value.
            base.Read(reader, ref schemaVersion);
            schemaVersion = base.SchemaVersion;

            if (schemaVersion >= 1)
                throw new NotImplementedException();
        }

        #endregion
    }
}
