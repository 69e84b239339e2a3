/*
 * Defines a password record as a data contract whose members map to lowercase keys such as
 * "folder" and "record_key", together with ordering logic for sorting lists of records, plus a
 * small log-event holder. Records compare by folder first. When both records have named folders,
 * they are ordered by folder name. When both folders are empty strings, they are ordered by title,
 * and any other mix falls back to a rank that puts named folders first. SortList and
 * SortListforTitle copy their input and sort the copy, either by that folder ordering or by title
 * alone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace FenmeZa
{
    #pragma warning disable 1591

    /// <summary>
    /// With EmitDefaultValue false on every member, a data contract serializer omits any member at
    /// its type default, so a Version of 0, a false Editable or a null Title is left out of the
    /// output rather than written.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
	public class PasswordRecord : IComparable
	{
		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "folder")]
		public string Folder { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "version")]
		public int Version { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "title")]
		public string Title { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "secret1")]
		public string Secret1 { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "secret2")]
		public string Secret2 { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "link")]
		public string Link { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "notes")]
		public string Notes { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "id")]
		public int id { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "latitude")]
		public int Latitude { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "longitude")]
		public int Longitude { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "editable")]
		public bool Editable { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "shared")]
		public bool Shared { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "encryption_params")]
		public string Encryption_Params { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "data")]
		public string Data { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "username")]
		public string Username { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "deleted")]
		public int deleted { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "last_used")]
        public double last_used { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "owner")]
		public bool owner { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "record_key")]
		public string record_key { get; set; }

		[System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "record_key_type")]
		public int record_key_type { get; set; }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "custom")]
        public CustomFields []Custom { get; set; }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "udata")]
        public Udata udata { get; set; }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "extra")]
        public string EncExtra { get; set; }

		private String encExtra = String.Empty;
	
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "replaceme_extra")]
        public JObject Extra { get; set; }

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false, Name = "private")]
        public int Private { get; set; }

        public JArray FilesList;
        JObject jobExtra;
        /// <summary>
        /// Starts Custom as an empty array so records created with new can be enumerated without a
        /// null check; data contract deserialization does not run this constructor.
        /// </summary>
        public PasswordRecord()
        {
            Custom = new CustomFields[0];
        }

        public int CompareTo(object obj)
        {
            PasswordRecord mm = obj as PasswordRecord;
            // Any object that is not a PasswordRecord, null included, makes this record sort
            // first.
            if(mm == null)
            {
                return -1;
            }
            // Both folders must be non-null and non-empty for a plain culture-sensitive comparison
            // of folder names, so "Home" sorts before "Work".
            if (this.Folder != null && mm.Folder != null && this.Folder.Length > 0 && mm.Folder.Length > 0)
            {
                return this.Folder.CompareTo(mm.Folder);
            }
            else if (this.Folder != null && mm.Folder != null && this.Folder.Length == 0 && mm.Folder.Length == 0)
            {
                // Two records whose folders are both empty strings are ordered by title instead,
                // where a null title sorts before any non-null one.
                return string.Compare(this.Title, mm.Title);
            }
            else
            {
                // Every remaining mix goes through FolderRank: "Work" against null gives 0 versus
                // 1, so -1; null against an empty folder gives 1 versus 2, so -1; two null folders
                // give 0, equal.
                return FolderRank(this.Folder).CompareTo(FolderRank(mm.Folder));
            }
           
        }

        /// <summary>
        /// Ranks a named folder 0, null 1 and an empty string 2, placing records with a named
        /// folder first and records with an empty folder last.
        /// </summary>
        private static int FolderRank(string folder)
        {
            return folder == null ? 1 : (folder.Length > 0 ? 0 : 2);
        }

        public List<PasswordRecord> SortList(List<PasswordRecord> unsorted)
        {
            // Sorts a copy, so the caller's list keeps its order and the same list can be passed
            // again.
            List<PasswordRecord> sortedList = new List<PasswordRecord>(unsorted);
            // List.Sort uses CompareTo above; entries with equal keys, such as two null folders,
            // have no guaranteed relative order.
            sortedList.Sort();
            return sortedList;

        }

        /// <summary>
        /// A shared static comparer that orders by Title alone with culture-sensitive
        /// string.Compare, so folders play no part in the result of SortListforTitle.
        /// </summary>
        static Comparison<PasswordRecord> t = new Comparison<PasswordRecord>((x, y) => string.Compare(x.Title, y.Title));
        public List<PasswordRecord> SortListforTitle(List<PasswordRecord> unsorted)
        {
            List<PasswordRecord> sortedList = new List<PasswordRecord>(unsorted);
            sortedList.Sort(t);

            return sortedList;

        }

    }

    /// <summary>
    /// Holds an event type name and error log text.
    /// </summary>
    public class LogEvents
    {
        public string event_type {get; set;}

        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string error_log { get; set; }

    }

    #pragma warning restore 1591

}
