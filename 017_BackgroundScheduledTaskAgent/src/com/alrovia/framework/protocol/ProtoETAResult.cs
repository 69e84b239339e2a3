/*
 * Defines one protobuf-net ETA result: static and dynamic ETA as 64-bit integers on fields 1 and
 * 2, and a distance double on field 3. Units are not fixed by this class.
 */
namespace com.alrovia.framework.protocol
{
    using System.ComponentModel;
    using ProtoBuf;

    [ProtoContract(Name="ProtoETAResult")]
    public class ProtoETAResult : IExtensible
    {
        private long _staticEta;
        private long _dynamicEta;
        private double _distance;
        private IExtension extensionObject;

        /// <summary>
        /// Written as a plain varint; a value equal to the 0L default is omitted, so a missing
        /// field reads back as 0.
        /// </summary>
        [ProtoMember(1, IsRequired=false, Name="staticEta", DataFormat=DataFormat.TwosComplement), DefaultValue(0L)]
        public long staticEta
        {
            get
            {
                return this._staticEta;
            }
            set
            {
                this._staticEta = value;
            }
        }

        [DefaultValue(0L), ProtoMember(2, IsRequired=false, Name="dynamicEta", DataFormat=DataFormat.TwosComplement)]
        public long dynamicEta
        {
            get
            {
                return this._dynamicEta;
            }
            set
            {
                this._dynamicEta = value;
            }
        }

        /// <summary>
        /// Optional with a 0.0 default, like the ETA fields.
        /// </summary>
        [DefaultValue((double) 0.0), ProtoMember(3, IsRequired=false, Name="distance", DataFormat=DataFormat.TwosComplement)]
        public double distance
        {
            get
            {
                return this._distance;
            }
            set
            {
                this._distance = value;
            }
        }

        /// <summary>
        /// Fields from a sender with a larger contract are kept here and written back out.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
