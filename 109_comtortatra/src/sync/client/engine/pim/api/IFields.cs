using System;

namespace com.tortatra.sync.client.engine.pim.api
{
    /// <summary>
    /// Field identifiers and attribute sets handed to these methods are the constants in
    /// Contact_Fields, or any other set the implementation defines.
    /// </summary>
    public interface IFields
    {
        /**
         * This method takes care of checking whether the set of attributes is correct<br>
         * for the field. Use this method whenever you need to check if the provided<br>
         * attributes set is correct.
         * @param a_FieldId Field identifier
         * @param a_AttributesId Attributes identifier bit field
         * @return True if the set of attributes is correct, false elsewhere.
         *
         */
        Boolean isSupported(int a_FieldId, int a_AttributesId);

        /**
         * This method get the active components for a field and fill the component<br>
         * value elements.
         * @param a_FieldId Field identifier
         * @return the components active
         *
         */
        Boolean[] getSupportedComponents(int a_FieldId);
        /// <summary>
        /// Returns the name used for the given field identifier.
        /// </summary>
        String getFieldName(int a_FieldId);
        /// <summary>
        /// Tells whether the field carries an attribute bit field at all, so callers can skip
        /// attribute checks for fields without one.
        /// </summary>
        Boolean hasAttributes(int a_FieldId);
    }

    /// Constants for Contact Fields.
    public struct Contact_Fields
    {
        /// <summary>
        /// Field ids start at 100, while component and attribute values start near 0, so a field id
        /// never shares a value with an index or a flag.
        /// </summary>
        public const Int32 ADDR = 100;
        /// <summary>
        /// ADDR components are indexes into the address string array, from POBOX at 0 to COUNTRY at
        /// 6, giving seven slots.
        /// </summary>
        public const Int32 ADDR_COUNTRY = 6;
        public const Int32 ADDR_EXTRA = 1;
        public const Int32 ADDR_LOCALITY = 3;
        public const Int32 ADDR_POBOX = 0;
        public const Int32 ADDR_POSTALCODE = 5;
        public const Int32 ADDR_REGION = 4;
        public const Int32 ADDR_STREET = 2;
        /// <summary>
        /// Telephone and email attributes are single bits and combine with OR, for example
        /// ATTR_HOME | ATTR_FAX = 12.
        /// </summary>
        public const Int32 ATTR_NONE = 0;
        public const Int32 ATTR_ASST = 1;
        public const Int32 ATTR_AUTO = 2;
        public const Int32 ATTR_FAX = 4;
        public const Int32 ATTR_HOME = 8;
        public const Int32 ATTR_MOBILE = 16;
        public const Int32 ATTR_OTHER = 32;
        public const Int32 ATTR_PAGER = 64;
        public const Int32 ATTR_PREFERRED = 128;
        public const Int32 ATTR_SMS = 256;
        public const Int32 ATTR_WORK = 512;
        public const Int32 ATTR_ISDN = 1024;
        public const Int32 ATTR_CALLBACK = 2048;
        public const Int32 ATTR_MAIN = 4096;
        public const Int32 ATTR_RADIO = 8192;
        public const Int32 ATTR_TELEX = 16384;
        public const Int32 ATTR_TTYTDD = 32768;
        public const Int32 ATTR_MMS = 65536;
        public const Int32 ATTR_CUSTOM = 131072;
        /// <summary>
        /// The URL, photo, organization and name attribute groups reuse low bit values, so a value
        /// means something only together with its field.
        /// </summary>
        public const Int32 ATTR_HOMEPAGE = 1;
        public const Int32 ATTR_BLOG = 2;
        public const Int32 ATTR_PROFILE = 4;
        public const Int32 ATTR_FTP = 16;
        public const Int32 ATTR_JPEG = 1;
        public const Int32 ATTR_PNG = 2;
        public const Int32 ATTR_PERSON = 1;
        public const Int32 ATTR_BUSINESS = 2;
        public const Int32 ATTR_DEFAULT = 1;
        public const Int32 ATTR_OTHERNAME = 2;
        public const Int32 ATTR_MAIDENNAME = 4;
        public const Int32 ATTR_SHORTNAME = 8;
        public const Int32 ATTR_INITIALS = 16;
        /* <p>Represent the birthday of the person.</p> */
        public const Int32 BIRTHDAY = 101;
        /* <p>Extra field Name for serialization <code>BIRTHDAY</code> </p> */
        public const String BIRTHDAY_NAME = "BIRTHDAY";
        public const Int32 CLASS = 102;
        /// <summary>
        /// CLASS values start at 200, apart from both the field ids and the component indexes.
        /// </summary>
        public const Int32 CLASS_CONFIDENTIAL = 200;
        public const Int32 CLASS_PRIVATE = 201;
        public const Int32 CLASS_PUBLIC = 202;
        public const Int32 EMAIL = 103;
        public const Int32 FORMATTED_ADDR = 104;
        public const Int32 FORMATTED_NAME = 105;
        public const Int32 NAME = 106;
        /// <summary>
        /// NAME components are indexes into the name string array, from FAMILY at 0 to SUFFIX at 4.
        /// </summary>
        public const Int32 NAME_FAMILY = 0;
        public const Int32 NAME_GIVEN = 1;
        public const Int32 NAME_OTHER = 2;
        public const Int32 NAME_PREFIX = 3;
        public const Int32 NAME_SUFFIX = 4;
        public const Int32 NICKNAME = 107;
        public const Int32 NOTE = 108;
        public const Int32 ORG = 109;
        public const Int32 PHOTO = 110;
        public const Int32 PHOTO_URL = 111;
        public const Int32 PUBLIC_KEY = 112;
        public const Int32 PUBLIC_KEY_STRING = 113;
        public const Int32 REVISION = 114;
        public const Int32 TEL = 115;
        public const Int32 UID = 117;
        public const Int32 TITLE = 116;
        public const Int32 URL = 118;
        /* <p>Extra field Name for serialization <code>URL</code> </p> */
        public const String URL_NAME = "URL";
        public const Int32 ANNIVERSARY = 119;
        public const Int32 KIDS = 120;
        /// <summary>
        /// EXTRA_ALL equals PROFILE | MOOD | URLS, that is 1 + 2 + 4 = 7, and must grow if a new
        /// extra flag is added.
        /// </summary>
        public const Int32 EXTRA_PROFILE = 1;
        public const Int32 EXTRA_MOOD = 2;
        public const Int32 EXTRA_URLS = 4;
        public const Int32 EXTRA_ALL = 7;
        public const Int32 EXTRA_NAME_COLUMN = 1;
        public const Int32 EXTRA_VALUE_COLUMN = 2;
        public const String CRLF = "\r\n";
        public const String CR = "\r";
        public const String LF = "\n";
        /// <summary>
        /// These values are single bits for choosing data groups, and ALL sets the ten bits from
        /// PEOPLE to EXTENSIONS, 1023.
        /// </summary>
        public const Int32 PEOPLE = 1;
        public const Int32 PHONES = 2;
        public const Int32 METHODS = 4;
        public const Int32 PHOTO_DATA = 8;
        public const Int32 ORGANIZATION = 16;
        public const Int32 CALL_LOGS = 32;
        public const Int32 CONTACT_EXTRA = 64;
        public const Int32 TAGS_DB = 128;
        public const Int32 CONTACT_POINT_DB = 256;
        public const Int32 EXTENSIONS = 512;
        public const Int32 ALL = 1023;
    }
}
