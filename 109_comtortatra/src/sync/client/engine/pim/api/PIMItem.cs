using System;
using System.Linq;
using com.tortatra.sync.client.engine.pim.api;

namespace com.tortatra.sync.client.engine.pim.api
{
    /// <summary>
    /// Represents a item of the pim, (one person, or one event, one todo, etc.)
    /// An event consists of a set of properties and a schema to those properties, one such schema is,
    /// Field(Short id) : ValueType, etc for example, for an event belonging to an Event list, the corresponding PIM Item would be created by :-
    /// EventList.createPIMItem ( Event.DATE , PIMItem.DATE , System.currentTimeMillis ( ) );
    /// where "Event" is a name space in the interface javax.microedition.pim.Event.DATE is a essentially a uniq id, PIMItem.DATE is a uniq id, the third param, an Object is the actual value.<br>
    /// A PIMItem also contains additional mandatory informations like itemId, modified status etc.
    /// </summary>
    public interface PIMItem
    {
        ////////////////
        /// Properties.
        ////////////////

        String[] Categories { get; }

        /// <summary>
        /// Should contain valid values for all standard fields in the case of various implementations
        /// </summary>
        Int32[] Fields { get; }

        /// <summary>
        /// Contains a reference to the PIMList in which this PIMItem lies
        /// </summary>
        PIMList PIMList { get; }

        /// <summary>
        /// As of version 1.1melon, we enforce implementations to implement the notion of "modified on the platform" - so, platform should provide the correct values here.
        /// The signification of modification is that this is a supplementary state on the item apart from Supported and Reachable, orthogonal to other states.
        /// </summary>
        Boolean Modified { get; }

        /// <summary>
        /// Id is the platform identifier that PIMList.getItem and delete accept, and Uid is a
        /// separate value.
        /// </summary>
        String Id { get; }
        String Uid { get; }

        /// <summary>
        /// For each value type, add appends a value to the field, and get, set and remove take a
        /// zero based index below countValues for that field.
        /// </summary>
        void addBinary(Int32 field, Int32 attributes, byte[] value, Int32 offset, Int32 length);
        void addBoolean(Int32 field, Int32 attributes, Boolean value);
        void addDate(Int32 field, Int32 attributes, long value);
        void addInt(Int32 field, Int32 attributes, Int32 value);
        void addString(Int32 field, Int32 attributes, String value);
        void addStringArray(Int32 field, Int32 attributes, String[] value);

        /// <summary>
        /// The list gives the category limit in maxCategories.
        /// </summary>
        void addToCategory(String category);
        /// <summary>
        /// Writes the changes held in the item, using the given field table to check fields and
        /// attributes.
        /// </summary>
        void commit(IFields a_Fields);

        Int32 countValues(Int32 field);
        Int32 getAttributes(Int32 field, Int32 index);
        byte[] getBinary(Int32 field, Int32 index);
        Boolean getBoolean(Int32 field, Int32 index);
        Int64 getDate(Int32 field, Int32 index);
        Int32 getInt(Int32 field, Int32 index);
        String getString(Int32 field, Int32 index);
        String[] getStringArray(Int32 field, Int32 index);
        Int32 maxCategories();
        void removeFromCategory(String category);
        void removeValue(Int32 field, Int32 index);
        void setBinary(Int32 field, Int32 index, Int32 attributes, byte[] value, Int32 offset, Int32 length);
        void setBoolean(Int32 field, Int32 index, Int32 attributes, Boolean value);
        void setDate(Int32 field, Int32 index, Int32 attributes, Int64 value);
        void setInt(Int32 field, Int32 index, Int32 attributes, Int32 value);
        void setString(Int32 field, Int32 index, Int32 attributes, String value);
        void setStringArray(Int32 field, Int32 index, Int32 attributes, String[] value);
    }

    /// <summary>
    /// The first six constants name value types, the same kind of value that
    /// PIMList.getFieldDataType returns.
    /// </summary>
    public struct PIMItem_Fields
    {
        public const Int32 BINARY = 0;
        public const Int32 BOOLEAN = 1;
        public const Int32 DATE = 2;
        public const Int32 INT = 3;
        public const Int32 STRING = 4;
        public const Int32 STRING_ARRAY = 5;
        public const Int32 ATTR_NONE = 0;

        /// <summary>
        /// Extended attribute IDs must be larger than or equal to 0x0100_0000 (16777216)
        /// </summary>
        public const Int32 EXTENDED_ATTRIBUTE_MIN_VALUE = 0x01000000;

        /// <summary>
        /// Extended field IDs must be larger than or equal to 0x0100_0000 (16777216)
        /// </summary>
        public const Int32 EXTENDED_FIELD_MIN_VALUE = 0x01000000;
    }
}
