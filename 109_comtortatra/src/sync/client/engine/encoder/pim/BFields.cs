/*
 * Keeps a table of PIM fields, with their attributes and components, and flags for which of them
 * the device supports. The tables are built first: addField or addExtendedField, then
 * addAttributes, setComponents and setPreferred, each checked against the PIMList and requiring
 * the field to exist already. To refresh the support flags, resetSupported clears them. They are
 * then marked again from names the device reports (setSupportedAttributes, setSupportedComponents,
 * SupportedField) or from a stream written by writeInfosToOutputStream. Query methods translate
 * between ids and names and filter by these flags. Both lookup tables share the same TField
 * records, so a change made through one is seen through the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using com.tortatra.sync.client.engine.pim;
using com.tortatra.sync.client.engine.pim.api;

namespace com.tortatra.sync.client.engine.encoder.pim
{
    using System;
    using BPersistentObject = com.tortatra.sync.client.engine.engineclient.BPersistentObject;
    using PIMList = com.tortatra.sync.client.engine.pim.api.PIMList;
    using IFields = com.tortatra.sync.client.engine.pim.api.IFields;
    using BUtils = com.tortatra.utils.BUtils;

    /// <summary>
    /// Derives from BPersistentObject: the stream read and write overrides below serialize the
    /// support flags, and resetSupported sets the inherited HasChanged flag.
    /// </summary>
    public class BFields : BPersistentObject, IFields
    {
        /// <summary>
        /// Name given to an attribute entry that stands for "no attribute". getAttributesId looks
        /// it up when the caller passes a null attribute name. getAttributesName and
        /// getAttributesList hide it, and resetSupported leaves its support flag as it is.
        /// </summary>
        public const String EMPTY_ATTRIBUTE_NAME = "EMPTY-ATTR-NAME";
        /// <summary>
        /// Attribute id written to the stream for PREF, which has no entry of its own in the
        /// attribute tables. On reading, an id equal to this value that is not a known attribute
        /// sets PreferredSupported.
        /// </summary>
        public const int ATTR_PREFERRED = 0x0080;

        /// <summary>
        /// An id, a name and a support flag; the same shape is used for a field, for each attribute
        /// and for each component.
        /// </summary>
        public class TNamedId
        {
            public int Id;
            public String Name;
            public bool Supported = false;
            internal TNamedId(int a_Id, String a_Name, bool a_Supported)
            {
                Id = a_Id;
                Name = a_Name;
                Supported = a_Supported;
            }
        }

        /// <summary>
        /// Everything known about one field. One instance is referenced from both _fieldsById and
        /// _fieldsByName, so a flag set through either lookup is seen through the other.
        /// </summary>
        internal class TField
        {
            public TNamedId Field = null;
            /// <summary>
            /// Holds every attribute, export-only ones included, keyed by id. It stays null until
            /// the first attribute is added, and hasAttributes reports whether it exists.
            /// </summary>
            public Dictionary<int, TNamedId> AttributesById = null;
            /// <summary>
            /// Regular attributes only, keyed by name; a later addAttributes with the same name
            /// replaces the earlier entry here.
            /// </summary>
            public Dictionary<String, TNamedId> AttributesByName = null;
            /// <summary>
            /// Export-only attributes grouped by name, since several ids may share one name. They
            /// are never found by getAttributesId and are only marked by setSupportedAttributes.
            /// </summary>
            public Dictionary<String, List<TNamedId>> AttributesForExportOnly = null;
            /// <summary>
            /// Filled by setComponents, where each component's Id is its index in this array; the
            /// stream format refers to components by that index.
            /// </summary>
            public TNamedId[] Components = null;
            /// <summary>
            /// HasPreferred comes from configuration (setPreferred), while PreferredSupported is
            /// what the device reported. hasPreferred and the stream writer both need the two flags
            /// set.
            /// </summary>
            public bool HasPreferred = false;
            public bool PreferredSupported = false;
            /// <summary>
            /// True for fields added by addExtendedField; these skip the PIM list support check,
            /// both when added and in FieldsList.
            /// </summary>
            public bool Extended = false;
        }

        // The PIM list properties
        private PIMList _pimList = null;
        /// <summary>
        /// Returned by getObjectId and changed only through setObjectId.
        /// </summary>
        private String _objectId = null;
        private Dictionary<int, TField> _fieldsById = null;
        private Dictionary<String, TField> _fieldsByName = null;
        /// <summary>
        /// Selects the old encoding: resetSupported then keeps component flags, and
        /// setSupportedAttributes skips the TEL HOME/WORK rewrite.
        /// </summary>
        private bool _oldEncoding = false;

        //Supported fields
        public virtual int[] SupportedFields
        {
            // Returns the supported fields

            get
            {
                // The fields hashtable is initialized ?
                if (_fieldsById == null)
                {
                    return null;
                }

                // Initializations
                IEnumerator<TField> enumer = _fieldsById.Values.GetEnumerator();
                if (enumer == null)
                {
                    return null;
                }

                // For all fields
                var v = new List<TNamedId>();
                // Collects the ids of fields whose Supported flag is set. The order follows
                // dictionary enumeration, which is unspecified, so callers must not rely on it.
                while (enumer.MoveNext())
                {
                    // Search and count
                    TField field = enumer.Current;
                    if ((field != null) && (field.Field != null) && (field.Field.Supported))
                    {
                        v.Add(field.Field);
                    }
                }
                // No supported field gives null, not an empty array. Since addField creates fields
                // already marked supported, every added field appears here until resetSupported or
                // a stream load clears the flags.
                if (v.Count < 1)
                {
                    return null;
                }

                // Reput all in an array
                int i = 0;
                int[] fields = new int[v.Count];
                var enumerSpairs = v.GetEnumerator();
                while (enumerSpairs.MoveNext())
                {
                    fields[i++] = enumerSpairs.Current.Id;
                }
                return fields;
            }
        }

        //Supported fields (list of names)
        public virtual String[] FieldsList
        {
            // Returns the supported fields

            get
            {
                // Ignores the Supported flags. It lists the name of every extended field and of
                // every other field the PIM list reports as supported, or returns null if there
                // are none.
                Dictionary<String,TField> _base = _fieldsByName;
                // The fields hashtable is initialized ?
                if (_base == null)
                {
                    return null;
                }

                // Initializations
                IEnumerator<TField> _enum = _base.Values.GetEnumerator();
                if (_enum == null)
                {
                    return null;
                }

                // For all fields
                var v = new List<String>();
                while (_enum.MoveNext())
                {
                    // Search and count
                    TField field = _enum.Current;
                    if ((field != null) && (field.Field != null) && (field.Field.Name != null))
                    {
                        // Extended fields are listed without asking the PIM list; other fields
                        // must pass isSupportedField at this moment, even though addField already
                        // checked them.
                        if ((field.Extended) || (_pimList.isSupportedField(field.Field.Id)))
                        {
                            v.Add(field.Field.Name);
                        }
                    }
                }
                if (v.Count < 1)
                {
                    return null;
                }

                // Reput all in an array
                String[] names = new String[v.Count];
                v.CopyTo(names);

                return names;
            }
        }

        /// <summary>
        /// Setting a name marks that field supported, and an unknown name is ignored. Nothing here
        /// clears a flag, so resetSupported has to run first when the whole set is being replaced.
        /// </summary>
        public virtual String SupportedField
        {
            // Sets a field has supported

            set
            {
                // Fields name hashtable initialized ?
                if (_fieldsByName != null)
                {
                    // Got it ?
                    TField field = null;
                    _fieldsByName.TryGetValue(value, out field);
                    if ((field != null) && (field.Field != null))
                    {
                        // Yes. Mark it
                        field.Field.Supported = true;
                    }
                }
            }
        }


        /// <summary>
        /// a_PimList must not be null, since its Parameters are read for the base constructor; both
        /// lookup tables start empty.
        /// </summary>
        public BFields(PIMList a_PimList,
            bool a_OldEncoding)
            : base(a_PimList.Parameters)
        {
            _pimList = a_PimList;
            _oldEncoding = a_OldEncoding;
            _fieldsById = new Dictionary<int, TField>();
            _fieldsByName = new Dictionary<String, TField>();
        }


        public virtual void setObjectId(String a_ObjetctId)
        {
            _objectId = a_ObjetctId;
        }


        /// <summary>
        /// Adds a regular field, which is rejected (false) unless the PIM list supports its id.
        /// </summary>
        public virtual bool addField(int a_Id, String a_Name)
        {
            return this.addField(a_Id, a_Name, false);
        }


        public virtual bool addExtendedField(int a_Id, String a_Name)
        {
            return this.addField(a_Id, a_Name, true);
        }

        /// <summary>
        /// Returns false for a null or empty name or a negative id. The new field has no
        /// attributes, components or preference yet.
        /// </summary>
        private bool addField(int a_Id, String a_Name, bool a_Extended)
        {
            // Checks
            if ((a_Name == null) || (a_Name.Length < 1) || (a_Id < 0))
            {
                return false;
            }
            if ((!a_Extended) && (!_pimList.isSupportedField(a_Id)))
            {
                return false;
            }

            // Initializations
            TField field = new TField();
            // Supported starts true, so the field counts as supported until resetSupported or a
            // stream load changes that.
            field.Field = new TNamedId(a_Id, a_Name, true);
            field.HasPreferred = false;
            field.PreferredSupported = false;
            // The stores below use indexer assignment, so re-adding an id or a name overwrites
            // that table's entry. The other table can keep pointing at the old record: adding
            // (1,"TEL") and then (1,"PHONE") leaves "TEL" mapped to the first record.
            field.Extended = a_Extended;

            // Store the field - By id
            _fieldsById[a_Id] = field;

            // Store the field - By name
            _fieldsByName[a_Name] = field;

            return true;
        }


        public virtual bool addAttributes(int a_FieldId, int a_AttributesId,
            String a_AttributesName)
        {
            return this.addAttributes(a_FieldId, a_AttributesId, a_AttributesName, false);
        }


        /// <summary>
        /// Attaches an attribute to an already added field. It fails for a negative id, an empty
        /// name, an unknown field, or an id the PIM list does not list for that field.
        /// </summary>
        public virtual bool addAttributes(int a_FieldId, int a_AttributesId,
            String a_AttributesName, bool a_ExportOnly)
        {
            // Checks
            if ((a_FieldId < 0) || (a_AttributesId < 0) ||
                (a_AttributesName == null) || (a_AttributesName.Length < 1))
            {
                return false;
            }

            // Search for the field
            TField field = null;
            // The field must have been added before with addField or addExtendedField.
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return false;
            }

            // Check if the attr is supported by phone
            //let's search in the supported fields
            var attrsList = _pimList.getSupportedAttributes(a_FieldId);
            // searchedAttribute starts at 0, so an attribute id of 0 passes the check below even
            // when the list is null or lacks 0. Any other id must match a list entry exactly.
            int searchedAttribute = 0;
            if (attrsList != null)
            {
                for (int i = 0; i < attrsList.Length; i++)
                {
                    if (a_AttributesId == attrsList[i])
                    {
                        searchedAttribute = attrsList[i];
                        break;
                    }
                }
            }

            if (searchedAttribute != a_AttributesId)
            {
                return false;
            }


            // Initializations
            TNamedId attrs = new TNamedId(a_AttributesId, a_AttributesName, true);

            // Store the attribute - By id
            if (field.AttributesById == null)
            {
                field.AttributesById = new Dictionary<int, TNamedId>();
            }
            field.AttributesById[a_AttributesId] = attrs;

            // Every attribute goes into the id table. Export-only ones then go only into
            // AttributesForExportOnly, and the rest into AttributesByName.
            if (a_ExportOnly)
            {
                // Store the attribute - By name
                if (field.AttributesForExportOnly == null)
                {
                    field.AttributesForExportOnly = new Dictionary<string, List<TNamedId>>();
                }

                // Several ids can be registered under one export-only name, and each is appended
                // to that name's list: ids 1 and 2 added under "X" give a list holding both.
                List<TNamedId> attrs2 = null;
                field.AttributesForExportOnly.TryGetValue(a_AttributesName, out attrs2);
                if (attrs2 == null)
                {
                    attrs2 = new List<TNamedId>();
                    field.AttributesForExportOnly[a_AttributesName] = attrs2;
                }
                attrs2.Add(attrs);
            }
            else
            {
                // Store the attribute - By name
                if (field.AttributesByName == null)
                {
                    field.AttributesByName = new Dictionary<String, TNamedId>();
                }
                field.AttributesByName[a_AttributesName] = attrs;
            }
            return true;
        }


        /// <summary>
        /// Replaces any earlier components with new entries whose Id is their index (0, 1, 2, ...)
        /// and which start supported. A null entry becomes a component with a null name, which the
        /// name-based queries skip.
        /// </summary>
        public virtual bool setComponents(int a_FieldId, String[] a_Components)
        {
            // Checks
            if ((a_FieldId < 0) || (a_Components == null))
            {
                return false;
            }

            // Search for the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return false;
            }

            // Store it
            field.Components = new TNamedId[a_Components.Length];
            for (int i = 0; i < a_Components.Length; i++)
            {
                field.Components[i] = new TNamedId(i, a_Components[i], true);
            }

            return true;
        }


        /// <summary>
        /// Records only the configuration side of the preference; the device side is
        /// PreferredSupported.
        /// </summary>
        public virtual bool setPreferred(int a_FieldId,
            bool a_Preferred)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return false;
            }

            // Search for the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return false;
            }

            // Store it
            field.HasPreferred = a_Preferred;
            return true;
        }


        /// <summary>
        /// True only when the field is configured with a preference and the device has reported
        /// PREF, through setSupportedAttributes or a stream load.
        /// </summary>
        public virtual bool hasPreferred(int a_FieldId, int a_AttributesId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return false;
            }

            // Search for the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return false;
            }

            // Return it
            return field.HasPreferred && field.PreferredSupported;
        }


        /// <summary>
        /// An attribute id of 0 asks about the field alone. Otherwise the field must be supported,
        /// and the attribute must be present in AttributesById with its own Supported flag set.
        /// </summary>
        public virtual bool isSupported(int a_FieldId, int a_AttributesId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return false;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if ((field == null) || (field.Field == null) || (!field.Field.Supported))
            {
                // Not supported by the phone
                return false;
            }

            // No attribute to check ?
            if (a_AttributesId == 0)
            {
                return true;
            }

            // Search for the attributes
            if (field.AttributesById == null)
            {
                return false;
            }
            TNamedId attrs = null;
            field.AttributesById.TryGetValue(a_AttributesId, out attrs);
            if (attrs == null)
            {
                return false;
            }

            // Return it
            return attrs.Supported;
        }


        /// <summary>
        /// True when the field is supported and at least one attribute, export-only or not, has
        /// been added to it; attributes are never removed.
        /// </summary>
        public virtual bool hasAttributes(int a_FieldId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return false;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if ((field == null) || (field.Field == null) || (!field.Field.Supported))
            {
                // Not supported by the phone
                return false;
            }

            // Return it
            return (!(field.AttributesById == null));
        }


        /// <summary>
        /// Unknown ids and negative ids give false.
        /// </summary>
        public virtual bool isExtended(int a_FieldId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return false;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return false;
            }

            // Return it
            return field.Extended;
        }


        /// <summary>
        /// Returns null for a negative or unknown id.
        /// </summary>
        public virtual String getFieldName(int a_FieldId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return null;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return null;
            }

            // Return it
            return field.Field.Name;
        }


        /// <summary>
        /// Returns -1 when no field has that exact, case-sensitive name.
        /// </summary>
        public virtual int getFieldId(String a_FieldName)
        {
            // Checks
            if ((a_FieldName == null) || (a_FieldName.Length < 1))
            {
                return -1;
            }

            // Search the field
            TField field = null;
            _fieldsByName.TryGetValue(a_FieldName, out field);
            if (field == null)
            {
                return -1;
            }

            // Return it
            return field.Field.Id;
        }


        /// <summary>
        /// The placeholder EMPTY_ATTRIBUTE_NAME is reported as null, the same as a missing
        /// attribute.
        /// </summary>
        public virtual String getAttributesName(int a_FieldId, int a_AttributesId)
        {
            // Checks
            if ((a_FieldId < 0) || (a_AttributesId < 0))
            {
                return null;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if (field == null)
            {
                return null;
            }

            // Search for the attributes
            if (field.AttributesById == null)
            {
                return null;
            }
            TNamedId attrs = null;
            field.AttributesById.TryGetValue(a_AttributesId, out attrs);
            if (attrs == null)
            {
                return null;
            }
            if (attrs.Name.Equals(EMPTY_ATTRIBUTE_NAME))
            {
                return null;
            }

            // Return it
            return attrs.Name;
        }


        /// <summary>
        /// There are two failure values: -1 when a named attribute cannot be resolved, and 0 when
        /// a_AttributesName is null (the "no attribute" case). With a null name and an attribute
        /// table present, the id of the EMPTY_ATTRIBUTE_NAME entry is returned, or 0 if there is
        /// none. For example, ("TEL", null) with no placeholder gives 0, while ("TEL", "FAX") with
        /// no "FAX" entry gives -1.
        /// </summary>
        public virtual int getAttributesId(String a_FieldName, String a_AttributesName)
        {
            // Initialization
            int id = -1;
            if (a_AttributesName == null)
            {
                id = 0;
            }

            // Checks
            if ((a_FieldName == null) || (a_FieldName.Length < 1))
            {
                return id;
            }

            // Search the field
            TField field = null;
            _fieldsByName.TryGetValue(a_FieldName, out field);
            if (field == null)
            {
                return id;
            }

            // Search for the attributes
            if (field.AttributesByName == null)
            {
                return id;
            }
            // Export-only attributes are not in AttributesByName, so they never resolve here.
            if (a_AttributesName == null)
            {
                a_AttributesName = EMPTY_ATTRIBUTE_NAME;
            }
            TNamedId attrs = getAttributesByName(field, a_AttributesName);
            if (attrs == null)
            {
                return id;
            }

            // Return the attribute
            return attrs.Id;
        }

        /// <summary>
        /// Looks the name up exactly. If that fails and the name contains a comma, it retries with
        /// the first two tokens from BUtils.split swapped, so "VOICE,HOME" finds an entry stored as
        /// "HOME,VOICE". Callers check that AttributesByName is not null before calling.
        /// </summary>
        private TNamedId getAttributesByName(TField a_Field, String a_AttributesName)
        {
            TNamedId attrs = null;
            a_Field.AttributesByName.TryGetValue(a_AttributesName, out attrs);
            if ((attrs == null) && (a_AttributesName.IndexOf(',') != -1))
            {
                var tokens = BUtils.split(a_AttributesName, ',', false);
                var reversed = new System.Text.StringBuilder(a_AttributesName.Length);
                reversed.Append(tokens[1])
                        .Append(',')
                        .Append(tokens[0]);
                a_Field.AttributesByName.TryGetValue(reversed.ToString(), out attrs);
            }
            return attrs;
        }

        /// <summary>
        /// Returns one flag per component slot, by index, with a null slot left false. Returns null
        /// when the field is unknown or has no components.
        /// </summary>
        public virtual bool[] getSupportedComponents(int a_FieldId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return null;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if ((field == null) || (field.Components == null) || (field.Components.Length < 1))
            {
                return null;
            }

            // Fill the components
            bool[] components = new bool[field.Components.Length];
            for (int i = 0; i < field.Components.Length; i++)
            {
                if (field.Components[i] != null)
                {
                    components[i] = field.Components[i].Supported;
                }
            }

            // Return it
            return components;
        }


        /// <summary>
        /// Counts first so the array has exactly one slot per supported component. For example,
        /// three components flagged true, false, true give two names, in component order.
        /// </summary>
        public virtual String[] getSupportedComponentsName(int a_FieldId)
        {
            // Checks
            if (a_FieldId < 0)
            {
                return null;
            }

            // Search the field
            TField field = null;
            _fieldsById.TryGetValue(a_FieldId, out field);
            if ((field == null) || (field.Components == null) || (field.Components.Length < 1))
            {
                return null;
            }

            // Count components
            int j = 0;
            for (int i = 0; i < field.Components.Length; i++)
            {
                if ((field.Components[i] != null) && (field.Components[i].Supported))
                {
                    j++;
                }
            }
            if (j == 0)
            {
                return null;
            }

            // Fill the components
            String[] components = new String[j];
            j = 0;
            for (int i = 0; i < field.Components.Length; i++)
            {
                if ((field.Components[i] != null) && (field.Components[i].Supported))
                {
                    components[j++] = field.Components[i].Name;
                }
            }

            // Return it
            return components;
        }


        /// <summary>
        /// Lists regular attribute names filtered by the PIM list's current support rather than by
        /// the stored Supported flags. "PREF" is added when the field is configured with a
        /// preference. An unknown field name gives null.
        /// </summary>
        public virtual String[] getAttributesList(String a_FieldName)
        {
            // Search the field
            TField field = null;
            _fieldsByName.TryGetValue(a_FieldName, out field);
            // A name that is not in the table leaves field null.
            if ((field == null) || (field.AttributesByName == null))
            {
                return null;
            }

            IEnumerator<TNamedId> _enum = field.AttributesByName.Values.GetEnumerator();
            if (_enum == null)
            {
                return null;
            }

            // Build the supported bit list
            int[] attrs = _pimList.getSupportedAttributes(field.Field.Id);
            // If the PIM list reports no attributes for the field, the result is null even when a
            // preference is configured.
            if ((attrs == null) || (attrs.Length < 1))
            {
                return null;
            }
            // Supported attribute ids are OR-ed into a bit mask, and an attribute is listed when
            // all of its bits are in the mask. For example, supported ids 1 and 4 give mask 5, so
            // ids 1, 4 and 5 pass while 2 (2 & 5 = 0) does not.
            int attrsMask = 0;
            for (int i = 0; i < attrs.Length; i++)
            {
                attrsMask |= attrs[i];
            }

            // Build the array
            var v = new List<String>();
            while (_enum.MoveNext())
            {
                TNamedId namedId = _enum.Current;
                if ((namedId != null) && (namedId.Name != null) &&
                    (!namedId.Name.Equals(EMPTY_ATTRIBUTE_NAME)) &&
                    ((namedId.Id & attrsMask) == namedId.Id))
                {
                    v.Add(namedId.Name);
                }
            }
            // Add PREF if necessary
            if (field.HasPreferred)
            {
                v.Add("PREF");
            }
            if (v.Count < 1)
            {
                return null;
            }
            String[] components = new String[v.Count];
            v.CopyTo(components);

            return components;
        }


        /// <summary>
        /// Lists "PREF" first when a preference is configured. It then lists the names of
        /// components the PIM list reports as supported array elements, using the component index
        /// as the element id; the stored Supported flags are not consulted. Returns null when
        /// nothing is listed.
        /// </summary>
        public virtual String[] getComponentsList(String a_FieldName)
        {
            // Search the field
            TField field = null;
            _fieldsByName.TryGetValue(a_FieldName, out field);
            // As in getAttributesList, a name that is not in the table makes field null.
            if ((field == null) || ((field.Components == null) && (!field.HasPreferred)))
            {
                return null;
            }

            // Build the array
            // ---------------
            // Add PREF if necessary
            var v = new List<String>();
            if (field.HasPreferred)
            {
                v.Add("PREF");
            }

            if (field.Components != null)
            {
                for (int i = 0; i < field.Components.Length; i++)
                {
                    if ((field.Components[i] != null) &&
                        (field.Components[i].Name != null) &&
                        (_pimList.isSupportedArrayElement(field.Field.Id,
                            field.Components[i].Id)))
                    {
                        v.Add(field.Components[i].Name);
                    }
                }
            }

            if (v.Count < 1)
            {
                return null;
            }
            String[] components = new String[v.Count];
            v.CopyTo(components);

            return components;
        }


        /// <summary>
        /// Clears every field, PREF, attribute and component support flag so that a fresh set can
        /// be marked. Entries named EMPTY_ATTRIBUTE_NAME keep their flag, and component flags are
        /// kept under the old encoding. HasChanged is set only when there was at least one field to
        /// clear.
        /// </summary>
        public virtual void resetSupported()
        {
            // Checks
            if ((_fieldsById == null) || (_fieldsById.Count < 1))
            {
                return;
            }

            // Search the field
            var enumFieldById = _fieldsById.Values.GetEnumerator();
            // For all fields
            while (enumFieldById.MoveNext())
            {

                TField field = enumFieldById.Current;
                if (field != null)
                {
                    // Field mark
                    if (field.Field != null)
                    {
                        field.Field.Supported = false;
                        field.PreferredSupported = false;
                    }

                    // Attributes marks
                    if ((field.AttributesById != null) && (field.AttributesById.Count > 0))
                    {
                        var enumsAttrs = field.AttributesById.Values.GetEnumerator();
                        while (enumsAttrs.MoveNext())
                        {
                            TNamedId attrs = enumsAttrs.Current;
                            // Placeholder entries are created supported and are never cleared
                            // here, so a field's "no attribute" entry stays supported across
                            // resets.
                            if ((attrs != null) && (!attrs.Name.Equals(EMPTY_ATTRIBUTE_NAME)))
                            {
                                attrs.Supported = false;
                            }
                        }
                    }

                    // Components marks
                    if (field.Components != null)
                    {
                        for (int i = 0; i < field.Components.Length; i++)
                        {
                            // Refresh only if it's not the old encoder
                            if ((field.Components[i] != null) && (!_oldEncoding))
                            {
                                field.Components[i].Supported = false;
                            }
                        }
                    }
                }
            }

            // Flag the changes
            HasChanged = true;
        }


        /// <summary>
        /// Marks device-reported attribute names on one field. Matching is exact, apart from the
        /// comma swap in getAttributesByName and, under the new encoding, the TEL rewrite below. A
        /// name that matches no attribute but equals PREF in any case sets PreferredSupported.
        /// Unknown fields are ignored.
        /// </summary>
        public virtual void setSupportedAttributes(String a_FieldName, String[] a_AttributesNames)
        {
            // Fields name hashtable initialized ?
            if ((_fieldsByName != null))
            {
                // Got the field ?
                TField field = null;
                _fieldsByName.TryGetValue(a_FieldName, out field);
                if (field != null)
                {
                    // Handle all attribute names
                    for (int j = 0; j < a_AttributesNames.Length; j++)
                    {
                        // Yes. Search the attribute
                        TNamedId atr = null;
                        string attributeToSearch;

                        //Old encoding TEL;HOME;PREF turns to TEL;HOME;VOICE;PREF in B7 encoding
                        //who is defined as HOME,VOICE in the TELEPHONE_TYPES field
                        if (!this._oldEncoding && a_FieldName.ToUpper().Equals("TEL".ToUpper()))
                        {
                            if (a_AttributesNames[j].ToUpper().Equals("HOME".ToUpper()))
                                attributeToSearch = "HOME,VOICE";
                            else if (a_AttributesNames[j].ToUpper().Equals("WORK".ToUpper()))
                                attributeToSearch = "WORK,VOICE";
                            else
                                attributeToSearch = a_AttributesNames[j];
                        }
                        else
                        {
                            attributeToSearch = a_AttributesNames[j];
                        }

                        // Fields without regular attributes skip this lookup, so only the PREF and
                        // export-only cases can apply to them.
                        atr = (field.AttributesByName != null) ? getAttributesByName(field, attributeToSearch) : null;

                        if (atr != null)
                        {
                            // Mark the attribute
                            atr.Supported = true;
                        }
                        //Preferred special case
                        else if (attributeToSearch.ToUpper().Equals("PREF".ToUpper()))
                        {
                            field.PreferredSupported = true;
                        }
                        // Export-only attributes are looked up by the same, possibly rewritten,
                        // name, and every id under it is marked, whether or not a regular
                        // attribute matched.
                        if (field.AttributesForExportOnly != null)
                        {
                            //Also set the EXPORT_ONLY Fields supported (because no readback)
                            List<TNamedId> exportOnlyAttrs = null;
                            field.AttributesForExportOnly.TryGetValue(attributeToSearch, out exportOnlyAttrs);
                            if (exportOnlyAttrs != null)
                            {
                                foreach (var _export in exportOnlyAttrs)
                                {
                                    atr = _export;
                                    atr.Supported = true;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Marks components whose name equals one of the given names, case-sensitively; the others
        /// keep their flag, so resetSupported must run first to replace the whole set.
        /// </summary>
        public virtual void setSupportedComponents(String a_FieldName, String[] a_Components)
        {
            // Fields name hashtable initialized ?
            if ((_fieldsByName != null))
            {
                TField field = null;
                _fieldsByName.TryGetValue(a_FieldName, out field);
                if ((field != null) && (field.Components != null))
                {
                    // For all components of the field
                    for (int j = 0; j < field.Components.Length; j++)
                    {
                        // Search in the given names
                        for (int i = 0; i < a_Components.Length; i++)
                        {
                            if ((field.Components[j] != null) && (field.Components[j].Name != null) &&
                                field.Components[j].Name.Equals(a_Components[i])
                               )
                            {
                                field.Components[j].Supported = true;
                                break;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sets one component's flag by index; an unknown field or an index at or past the end is
        /// ignored.
        /// </summary>
        public virtual void setComponentAsSupported(int a_FieldId, int a_Index, bool a_Supported)
        {
            // Fields id hashtable initialized ?
            if (_fieldsById != null)
            {
                // Got the field ?
                TField field = null;
                _fieldsById.TryGetValue(a_FieldId, out field);
                if ((field != null) && (field.Components != null) &&
                                        (field.Components.Length > a_Index))
                {
                    // Yes. Mark it
                    field.Components[a_Index].Supported = a_Supported;
                }
            }
        }


        public override String getObjectId()
        {
            return _objectId;
        }


        /// <summary>
        /// Nothing to set, because the tables are filled by the add methods.
        /// </summary>
        public override void setDefaultValues()
        {
            // Nothing to do
        }


        /// <summary>
        /// Reads the layout produced by writeInfosToOutputStream: for each field an Int32 id, then
        /// attribute ids up to a -1, then component ids up to a -1. Flags are cleared first, so the
        /// stream replaces any earlier marks. LoadedSuccesfully is set false when no id in the
        /// stream names a known field, which includes an empty stream.
        /// </summary>
        public override void readInfosFromInputStream(System.IO.BinaryReader a_DataInputStream)
        {
            // Fields - Could be encoded as an empty stream (no field supported)
            int ID, i = 0;
            bool fieldSupported = false;
            bool keepOn = false;
            if (_fieldsById == null)
            {
                // Field names not defined, notify we could not load the list
                LoadedSuccesfully = false;
                return;
            }

            // Initializations
            resetSupported();

            // Load the data
            TField field;
            TNamedId namedId;
            // Each loop needs at least four bytes left, one Int32; a trailing remainder shorter
            // than that is not read.
            while ((a_DataInputStream.BaseStream.Length - a_DataInputStream.BaseStream.Position) > 3)
            {
                // Load the field
                ID = a_DataInputStream.ReadInt32();
                // An unknown field id still has its attribute and component lists read, which
                // keeps the reader in step with the next field.
                _fieldsById.TryGetValue(ID, out field);
                // Handle it
                fieldSupported = ((field != null) && (field.Field != null));
                if (fieldSupported)
                {
                    // keepOn records that at least one known field appeared, and it decides
                    // LoadedSuccesfully after the loop.
                    keepOn = true;
                    field.Field.Supported = true;
                }

                // Attributes?
                while ((a_DataInputStream.BaseStream.Length - a_DataInputStream.BaseStream.Position) > 3)
                {
                    // Load the attribute
                    ID = a_DataInputStream.ReadInt32();
                    // -1 closes this field's attribute list, and the component list follows it.
                    if (ID == -1)
                    {
                        break;
                    }

                    // Handle it
                    if (fieldSupported && field.AttributesById != null)
                    {
                        // Mark it
                        field.AttributesById.TryGetValue(ID, out namedId);
                        // Unknown attribute ids are ignored, except ATTR_PREFERRED, which sets
                        // PreferredSupported; this happens only when the field has an attribute
                        // table.
                        if (namedId != null)
                        {
                            namedId.Supported = true;
                        }
                        else
                        {
                            // Is it the PREF?
                            if (ID == ATTR_PREFERRED)
                            {
                                field.PreferredSupported = true;
                            }
                        }
                    }
                } // Supported attributes

                // Components?
                while ((a_DataInputStream.BaseStream.Length - a_DataInputStream.BaseStream.Position) > 3)
                {
                    // Load the component
                    ID = a_DataInputStream.ReadInt32();
                    if (ID == -1)
                    {
                        break;
                    }

                    // Handle it
                    if (fieldSupported && (field.Components != null))
                    {
                        // Components are matched by Id, which setComponents made equal to the
                        // index: id 2 marks the third component.
                        for (i = 0; i < field.Components.Length; i++)
                        {
                            if ((field.Components[i] != null) &&
                                (field.Components[i].Id == ID))
                            {
                                field.Components[i].Supported = true;
                            }
                        }
                    }
                } // Components
            } // While stream not done - Fields/Attributes/Components

            // No field supported ?
            if (!keepOn)
            {
                // Notify we could not load the list
                LoadedSuccesfully = false;
            }
        }


        /// <summary>
        /// For each field flagged supported, writes its id, its supported attribute ids,
        /// ATTR_PREFERRED when both preference flags are set, -1, its supported component ids, and
        /// -1. Unsupported fields are left out, and the reader resets flags before loading, so they
        /// come back unsupported. For example, field 5 with attribute 2 and component 0 supported
        /// writes 5, 2, -1, 0, -1 as Int32 values.
        /// </summary>
        public override void writeInfosToOutputStream(System.IO.BinaryWriter a_DataOutputStream)
        {
            // Supported fields hashtable initialized?
            if (_fieldsById == null)
            {
                return;
            }

            // For all fields
            var enumFieldsById = _fieldsById.Values.GetEnumerator();
            while (enumFieldsById.MoveNext())
            {
                TField field = enumFieldsById.Current;
                if ((field != null) && (field.Field != null) && (field.Field.Supported))
                {
                    // Store the field
                    a_DataOutputStream.Write(field.Field.Id);

                    // Store the supported attributes
                    if (field.AttributesById != null)
                    {
                        var enmusAttrsById = field.AttributesById.Values.GetEnumerator();
                        while (enmusAttrsById.MoveNext())
                        {
                            var attrs = enmusAttrsById.Current;
                            if ((attrs != null) && attrs.Supported)
                            {
                                a_DataOutputStream.Write(attrs.Id);
                            }
                        }
                    }

                    // Store the PREF if supported
                    if (field.HasPreferred && field.PreferredSupported)
                    {
                        // PREF has no entry in AttributesById, so it is written separately with
                        // its fixed id.
                        a_DataOutputStream.Write(ATTR_PREFERRED);
                    }

                    // End of attributes
                    a_DataOutputStream.Write(-1);

                    // Store the supported components
                    if (field.Components != null)
                    {
                        for (int i = 0; i < field.Components.Length; i++)
                        {
                            if ((field.Components[i] != null) && field.Components[i].Supported)
                            {
                                a_DataOutputStream.Write(field.Components[i].Id);
                            }
                        }
                    }

                    // End of components
                    a_DataOutputStream.Write(-1);
                }
            }
        }
    }
}
