using System;
using System.Collections.Generic;
using System.IO;
using com.tortatra.util;
using com.tortatra.sync.client.engine.engineclient;
using com.tortatra.sync.client.engine.pim.api;

namespace com.tortatra.sync.client.engine.pim.api
{
    /// <summary>
    /// Defines notion of a list for a variety of PIMItems, for example a PIMList of type "event" would be the list contains items of type "Event" such as meeting, birthdays etc.
    /// </summary>
    public interface PIMList
    {
        String[] Categories { get; }
        String Name { get; }
        Int32[] SupportedFields { get; }
        Object Parameters { get; }
        Boolean DontReverseFormattedName { get; set; }

        /// <summary>
        /// Returns the Java database ID.
        /// </summary>
        Int32 DbId { get; }

        /// <summary>
        /// This method is called once when the Device Service has begun searching for a native synchronization framework.<br>
        /// This can be used to initialize whatever is needed to access the pim.
        /// </summary>
        void init(BinaryReader a_DataInput);

        /// <summary>
        /// This method is called once the synchro is complete. It can be used to cleanup whatever is needed to access the pim
        /// </summary>
        void close(BinaryWriter a_DataOutput);
        /// <summary>
        /// Sets the group id; the property has no getter.
        /// </summary>
        String GroupId { set; }
        /// <summary>
        /// These callbacks tell the list what became of an item during sync: the status reports a
        /// server id and an error code for a sync id.
        /// </summary>
        void itemStatus(TSyncId a_Id, String a_ServerId, Int32 a_nError);
        void itemAdded(String a_Id);
        void itemReplaced(String a_Id);
        void itemDeleted(String a_Id);

        /// <summary>
        /// Adds a category.
        /// </summary>
        /// <param name="category">The category wanted</param>
        void addCategory(String category);

        /// <summary>
        /// Delete a category.
        /// </summary>
        /// <param name="category">The category wanted</param>
        /// <param name="deleteUnassignedItems">true if the items must be deleted, false if not.</param>
        void deleteCategory(String category, Boolean deleteUnassignedItems);

        /// <summary>
        /// Labels, data types and supported attributes are looked up per field id, and array
        /// elements per string array field.
        /// </summary>
        String getArrayElementLabel(Int32 stringArrayField, Int32 arrayElement);
        String getAttributeLabel(Int32 attribute);
        Int32 getFieldDataType(Int32 field);
        String getFieldLabel(Int32 field);
        Int32[] getSupportedArrayElements(Int32 stringArrayField);
        Int32[] getSupportedAttributes(Int32 field);
        Boolean isCategory(String category);
        Boolean isSupportedArrayElement(Int32 stringArrayField, Int32 arrayElement);
        Boolean isSupportedAttribute(Int32 field, Int32 attribute);
        Boolean isSupportedField(Int32 field);
        Boolean isGroupingField(Int32 field);
        /// <summary>
        /// With no argument every item is enumerated; the overloads match against an item, a string
        /// value or a category.
        /// </summary>
        IEnumerator<PIMItem> items();
        IEnumerator<PIMItem> items(PIMItem matchingItem);
        IEnumerator<PIMItem> items(String matchingValue);
        IEnumerator<PIMItem> itemsByCategory(String category);
        int maxCategories();
        int maxValues(int field);
        void renameCategory(String currentCategory, String newCategory);
        int stringArraySize(int stringArrayField);
        /// <summary>
        /// The fill mode, field table and filter choose which sync ids come back; items the filter
        /// marks as excluded are left out.
        /// </summary>
        SyncIdEnumerator ids(int a_FillMode, IFields a_Fields, IPIMFilterRecord a_filter);
        /// <summary>
        /// Both grouping methods resolve a field through the given field table.
        /// </summary>
        int groupingArrayPos(int mainField, int groupingField, IFields a_Fields);
        int getGroupingField(int mainField, IFields a_Fields);

        /// <summary>
        /// Removes the item with the given id.
        /// </summary>
        void delete(String a_Id);

        /// <summary>
        /// Returns the number of items in the list.
        /// </summary>
        int count();

        /// <summary>
        /// a_Load chooses whether the item is loaded while it is fetched.
        /// </summary>
        PIMItem getItem(String a_Id, bool a_Load, IFields a_Fields);

        /// <summary>
        /// This method is used to know if the platform supports detection of modifications for the given PIM. This does not apply to shadows.
        /// </summary>
        /// <returns></returns>
        Boolean supportDetectionModifications();

        /// <summary>
        /// This method is used to know if the platform must use  the underlying's API  SyncAdapter or not.
        /// </summary>
        /// <returns></returns>
        Boolean usePersonalSyncAdapter();

        /// <summary>
        /// The two batch calls are meant to be made as a pair around a set of list changes.
        /// </summary>
        void startBatchMode();
        void endBatchMode();
    }
}
