/*
 * Common base for result envelopes. It holds a result code, description, debug and trace text, and
 * a versioned binary form. A new instance starts as Success at the current schema version. Write
 * and Read handle the schema version first and, from schema 1 on, the result code. Overrides call
 * the base method before their own fields. For data contracts, the code travels as a string
 * through FakeResultCode.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    [XmlRoot("Result")]
    public class BaseResultV3 : IBinarySerializable
    {
        public BaseResultV3()
        {
            this.ResultCode = EnumResultCode.Success;
            this.SchemaVersion = CurrentSchemaVersion;
        }

        #region .. Properties ..

        /// <summary>
        /// This is the highest schema version a stream may carry. Read rejects anything above it,
        /// and the constructor stamps it on new results.
        /// </summary>
        public const int CurrentSchemaVersion = 8;

        [DataMember(Name="ResultCode")]
        [JsonIgnore]
        public string FakeResultCode
        {
            get { return ResultCode.ToString(); }
            // A null or unparsable string is ignored, so ResultCode keeps its current value.
            set
            {
                if (value == null)
                    return;

                EnumResultCode result;
                if (Enum.TryParse(value, out result))
                    this.ResultCode = result;
            }
        }

        [JsonProperty]
        [XmlAttribute]
        [IgnoreDataMember]
        public EnumResultCode ResultCode { get; set; }

        [DataMember]
        [JsonProperty]
        public Guid? AppIdToUpdateIfNotSupported { get; set; }

        [JsonProperty]
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        [XmlElement]
        [JsonProperty]
        public string DebugInfo { get; set; }
        
        [JsonProperty]
        [XmlElement]
        [DataMember]
        public string Trace { get; set; }

        /// <summary>
        /// Set by the constructor and by Read to the version found on the stream. It is excluded
        /// from XML, JSON and data contracts.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [JsonIgnore]
        public int SchemaVersion { get; private set; }

        #endregion

        /// <summary>
        /// Writes the schema version and, from schema 1 on, the result code; derived types append
        /// their own fields after them.
        /// </summary>
        public virtual void Write(BinaryWriter writer, int schemaVersion)
        {
            writer.Write(schemaVersion);

            if (schemaVersion >= 1)
                writer.WriteEnum(this.ResultCode);
        }

        /// <summary>
        /// Depending on the timing, we might not even know the schema version on the stream,
        /// therefore we must pass a reference here
        /// </summary>
        public virtual void Read(BinaryReader reader, ref int schemaVersion)
        {
            // Example: a stream starting with 9 sets both values to 9 and then fails the check
            // below. A stream starting with 0 stops after the version and leaves ResultCode
            // unchanged.
            this.SchemaVersion = schemaVersion = reader.ReadInt32();

            if (schemaVersion > CurrentSchemaVersion)
                throw new ArgumentException("The binary stream schema version is higher tham the current schema version.");

            if (schemaVersion >= 1)
                this.ResultCode = reader.ReadEnum<EnumResultCode>();
        }

        public override string ToString()
        {
            // A successful result prints only its type name. Any other code adds the code and
            // DebugInfo on two lines.
            if (this.ResultCode == EnumResultCode.Success)
                return this.GetType().ToString();

            return string.Format("[ ResultCode: {0} ]\nDebugInfo: {1}", this.ResultCode, this.DebugInfo);
        }
    }
}
