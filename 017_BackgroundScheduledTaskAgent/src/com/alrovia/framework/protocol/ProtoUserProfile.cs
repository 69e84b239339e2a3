/*
 * Defines a protobuf-net message that carries identity, credential, locale and device strings on
 * thirty optional fields numbered 1 to 30. Every member is a string defaulting to "" except
 * ptnSource, an int defaulting to 0. Members equal to their default are not written, so a new
 * instance serializes to no fields. Properties are plain getters and setters with no checks.
 */
namespace com.alrovia.framework.protocol
{
    using System.ComponentModel;
    using ProtoBuf;

    [ProtoContract(Name="ProtoUserProfile")]
    public class ProtoUserProfile : IExtensible
    {
        /// <summary>
        /// The only numeric field. The strings start as "", so getters return "" rather than null
        /// until a caller assigns null.
        /// </summary>
        private int _ptnSource;
        private IExtension extensionObject;
        private string _min = "";
        private string _userId = "";
        private string _password = "";
        private string _eqpin = "";
        private string _locale = "";
        private string _region = "";
        private string _ssoToken = "";
        private string _guideTone = "";
        private string _programCode = "";
        private string _product = "";
        private string _platform = "";
        private string _device = "";
        private string _version = "";
        private string _buildNumber = "";
        private string _gpsType = "";
        private string _audioFormat = "";
        private string _imageType = "";
        private string _audioLevel = "";
        private string _dataProcessType = "";
        private string _screenWidth = "";
        private string _screenHeight = "";
        private string _deviceCarrier = "";
        private string _deviceID = "";
        private string _macID = "";
        private string _credentialType = "";
        private string _credentialID = "";
        private string _credentialValue = "";
        private string _credentialPassword = "";
        private string _openUDID = "";

        /// <summary>
        /// Field numbers are the wire identity: renaming a property is harmless, but changing or
        /// reusing a number breaks messages exchanged with the other side.
        /// </summary>
        [ProtoMember(1, IsRequired=false, Name="min", DataFormat=DataFormat.Default), DefaultValue("")]
        public string min
        {
            get
            {
                return this._min;
            }
            // Setters store the value unchanged, so assigning null replaces the "" default and the
            // getter then returns null; the same holds for every string member.
            set
            {
                this._min = value;
            }
        }

        [ProtoMember(2, IsRequired=false, Name="userId", DataFormat=DataFormat.Default), DefaultValue("")]
        public string userId
        {
            get
            {
                return this._userId;
            }
            set
            {
                this._userId = value;
            }
        }

        /// <summary>
        /// Kept and written as an ordinary string on field 3; nothing in this class changes it.
        /// </summary>
        [DefaultValue(""), ProtoMember(3, IsRequired=false, Name="password", DataFormat=DataFormat.Default)]
        public string password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
            }
        }

        [ProtoMember(4, IsRequired=false, Name="eqpin", DataFormat=DataFormat.Default), DefaultValue("")]
        public string eqpin
        {
            get
            {
                return this._eqpin;
            }
            set
            {
                this._eqpin = value;
            }
        }

        /// <summary>
        /// locale and region, fields 5 and 6, are free text with no format enforced here.
        /// </summary>
        [DefaultValue(""), ProtoMember(5, IsRequired=false, Name="locale", DataFormat=DataFormat.Default)]
        public string locale
        {
            get
            {
                return this._locale;
            }
            set
            {
                this._locale = value;
            }
        }

        [ProtoMember(6, IsRequired=false, Name="region", DataFormat=DataFormat.Default), DefaultValue("")]
        public string region
        {
            get
            {
                return this._region;
            }
            set
            {
                this._region = value;
            }
        }

        /// <summary>
        /// An opaque string on field 7; this class neither checks nor builds it.
        /// </summary>
        [DefaultValue(""), ProtoMember(7, IsRequired=false, Name="ssoToken", DataFormat=DataFormat.Default)]
        public string ssoToken
        {
            get
            {
                return this._ssoToken;
            }
            set
            {
                this._ssoToken = value;
            }
        }

        [DefaultValue(""), ProtoMember(8, IsRequired=false, Name="guideTone", DataFormat=DataFormat.Default)]
        public string guideTone
        {
            get
            {
                return this._guideTone;
            }
            set
            {
                this._guideTone = value;
            }
        }

        /// <summary>
        /// programCode, product and platform, fields 9 to 11, are free-form strings with no allowed
        /// values listed here.
        /// </summary>
        [ProtoMember(9, IsRequired=false, Name="programCode", DataFormat=DataFormat.Default), DefaultValue("")]
        public string programCode
        {
            get
            {
                return this._programCode;
            }
            set
            {
                this._programCode = value;
            }
        }

        [ProtoMember(10, IsRequired=false, Name="product", DataFormat=DataFormat.Default), DefaultValue("")]
        public string product
        {
            get
            {
                return this._product;
            }
            set
            {
                this._product = value;
            }
        }

        [DefaultValue(""), ProtoMember(11, IsRequired=false, Name="platform", DataFormat=DataFormat.Default)]
        public string platform
        {
            get
            {
                return this._platform;
            }
            set
            {
                this._platform = value;
            }
        }

        [DefaultValue(""), ProtoMember(12, IsRequired=false, Name="device", DataFormat=DataFormat.Default)]
        public string device
        {
            get
            {
                return this._device;
            }
            set
            {
                this._device = value;
            }
        }

        /// <summary>
        /// A string, not a number, so any ordering is up to the caller, for example
        /// DataUtil.CompareVersion for dotted numbers.
        /// </summary>
        [DefaultValue(""), ProtoMember(13, IsRequired=false, Name="version", DataFormat=DataFormat.Default)]
        public string version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
            }
        }

        [DefaultValue(""), ProtoMember(14, IsRequired=false, Name="buildNumber", DataFormat=DataFormat.Default)]
        public string buildNumber
        {
            get
            {
                return this._buildNumber;
            }
            set
            {
                this._buildNumber = value;
            }
        }

        /// <summary>
        /// These strings are not validated, and since a "" value is not written, "" and never-set
        /// cannot be told apart after a round trip.
        /// </summary>
        [DefaultValue(""), ProtoMember(15, IsRequired=false, Name="gpsType", DataFormat=DataFormat.Default)]
        public string gpsType
        {
            get
            {
                return this._gpsType;
            }
            set
            {
                this._gpsType = value;
            }
        }

        /// <summary>
        /// From here most numbers are in hex: 0x10 is 16 and the run ends at 0x1d, 29, with 20 and
        /// 30 in decimal. Together the members cover 1 to 30 with no gaps or repeats.
        /// </summary>
        [ProtoMember(0x10, IsRequired=false, Name="audioFormat", DataFormat=DataFormat.Default), DefaultValue("")]
        public string audioFormat
        {
            get
            {
                return this._audioFormat;
            }
            set
            {
                this._audioFormat = value;
            }
        }

        [DefaultValue(""), ProtoMember(0x11, IsRequired=false, Name="imageType", DataFormat=DataFormat.Default)]
        public string imageType
        {
            get
            {
                return this._imageType;
            }
            set
            {
                this._imageType = value;
            }
        }

        [DefaultValue(""), ProtoMember(0x12, IsRequired=false, Name="audioLevel", DataFormat=DataFormat.Default)]
        public string audioLevel
        {
            get
            {
                return this._audioLevel;
            }
            set
            {
                this._audioLevel = value;
            }
        }

        [ProtoMember(0x13, IsRequired=false, Name="dataProcessType", DataFormat=DataFormat.Default), DefaultValue("")]
        public string dataProcessType
        {
            get
            {
                return this._dataProcessType;
            }
            set
            {
                this._dataProcessType = value;
            }
        }

        /// <summary>
        /// Screen sizes are strings, so any parsing into numbers happens outside this class. Field
        /// 20 sits between 0x13 (19) and 0x15 (21).
        /// </summary>
        [DefaultValue(""), ProtoMember(20, IsRequired=false, Name="screenWidth", DataFormat=DataFormat.Default)]
        public string screenWidth
        {
            get
            {
                return this._screenWidth;
            }
            set
            {
                this._screenWidth = value;
            }
        }

        [DefaultValue(""), ProtoMember(0x15, IsRequired=false, Name="screenHeight", DataFormat=DataFormat.Default)]
        public string screenHeight
        {
            get
            {
                return this._screenHeight;
            }
            set
            {
                this._screenHeight = value;
            }
        }

        /// <summary>
        /// Field 22 (0x16), written as a plain varint, so a negative value costs ten bytes and 0 is
        /// omitted as the default.
        /// </summary>
        [DefaultValue(0), ProtoMember(0x16, IsRequired=false, Name="ptnSource", DataFormat=DataFormat.TwosComplement)]
        public int ptnSource
        {
            get
            {
                return this._ptnSource;
            }
            set
            {
                this._ptnSource = value;
            }
        }

        [ProtoMember(0x17, IsRequired=false, Name="deviceCarrier", DataFormat=DataFormat.Default), DefaultValue("")]
        public string deviceCarrier
        {
            get
            {
                return this._deviceCarrier;
            }
            set
            {
                this._deviceCarrier = value;
            }
        }

        /// <summary>
        /// deviceID and macID, fields 24 and 25, are separate strings; nothing here derives one
        /// from the other.
        /// </summary>
        [DefaultValue(""), ProtoMember(0x18, IsRequired=false, Name="deviceID", DataFormat=DataFormat.Default)]
        public string deviceID
        {
            get
            {
                return this._deviceID;
            }
            set
            {
                this._deviceID = value;
            }
        }

        [ProtoMember(0x19, IsRequired=false, Name="macID", DataFormat=DataFormat.Default), DefaultValue("")]
        public string macID
        {
            get
            {
                return this._macID;
            }
            set
            {
                this._macID = value;
            }
        }

        /// <summary>
        /// The four credential members, fields 26 to 29, travel as independent strings, and this
        /// class neither links them nor requires them together.
        /// </summary>
        [DefaultValue(""), ProtoMember(0x1a, IsRequired=false, Name="credentialType", DataFormat=DataFormat.Default)]
        public string credentialType
        {
            get
            {
                return this._credentialType;
            }
            set
            {
                this._credentialType = value;
            }
        }

        [ProtoMember(0x1b, IsRequired=false, Name="credentialID", DataFormat=DataFormat.Default), DefaultValue("")]
        public string credentialID
        {
            get
            {
                return this._credentialID;
            }
            set
            {
                this._credentialID = value;
            }
        }

        [DefaultValue(""), ProtoMember(0x1c, IsRequired=false, Name="credentialValue", DataFormat=DataFormat.Default)]
        public string credentialValue
        {
            get
            {
                return this._credentialValue;
            }
            set
            {
                this._credentialValue = value;
            }
        }

        /// <summary>
        /// Like password, written as given as a length-delimited string.
        /// </summary>
        [ProtoMember(0x1d, IsRequired=false, Name="credentialPassword", DataFormat=DataFormat.Default), DefaultValue("")]
        public string credentialPassword
        {
            get
            {
                return this._credentialPassword;
            }
            set
            {
                this._credentialPassword = value;
            }
        }

        /// <summary>
        /// Field 30 is the highest number in use; a new member must take an unused number such as
        /// 31.
        /// </summary>
        [ProtoMember(30, IsRequired=false, Name="openUDID", DataFormat=DataFormat.Default), DefaultValue("")]
        public string openUDID
        {
            get
            {
                return this._openUDID;
            }
            set
            {
                this._openUDID = value;
            }
        }

        /// <summary>
        /// Returns the store for undeclared fields and creates it only when createIfMissing is
        /// true, so extra data from a sender survives deserializing and reserializing.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
