/*
 * Defines one protobuf-net ETA request entry: origin and destination latitude and longitude plus a
 * route style, all 32-bit ints on fields 1 to 5. Units and scaling are left to the code that fills
 * them in.
 */
namespace com.alrovia.framework.protocol
{
    using System.ComponentModel;
    using ProtoBuf;

    [ProtoContract(Name="ProtoETAReqItem")]
    public class ProtoETAReqItem : IExtensible
    {
        private int _originLat;
        private int _originLon;
        private int _destLat;
        private int _destLon;
        private int _routeStyle;
        private IExtension extensionObject;

        /// <summary>
        /// TwosComplement writes a plain varint, so a negative value takes ten bytes on the wire.
        /// With DefaultValue(0), a zero is not written at all and reads back as 0.
        /// </summary>
        [DefaultValue(0), ProtoMember(1, IsRequired=false, Name="originLat", DataFormat=DataFormat.TwosComplement)]
        public int originLat
        {
            get
            {
                return this._originLat;
            }
            set
            {
                this._originLat = value;
            }
        }

        [DefaultValue(0), ProtoMember(2, IsRequired=false, Name="originLon", DataFormat=DataFormat.TwosComplement)]
        public int originLon
        {
            get
            {
                return this._originLon;
            }
            set
            {
                this._originLon = value;
            }
        }

        [DefaultValue(0), ProtoMember(3, IsRequired=false, Name="destLat", DataFormat=DataFormat.TwosComplement)]
        public int destLat
        {
            get
            {
                return this._destLat;
            }
            set
            {
                this._destLat = value;
            }
        }

        [DefaultValue(0), ProtoMember(4, IsRequired=false, Name="destLon", DataFormat=DataFormat.TwosComplement)]
        public int destLon
        {
            get
            {
                return this._destLon;
            }
            set
            {
                this._destLon = value;
            }
        }

        /// <summary>
        /// routeStyle is an opaque int; this class defines no values for it.
        /// </summary>
        [DefaultValue(0), ProtoMember(5, IsRequired=false, Name="routeStyle", DataFormat=DataFormat.TwosComplement)]
        public int routeStyle
        {
            get
            {
                return this._routeStyle;
            }
            set
            {
                this._routeStyle = value;
            }
        }

        /// <summary>
        /// Stores unknown fields so a round trip keeps them.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
