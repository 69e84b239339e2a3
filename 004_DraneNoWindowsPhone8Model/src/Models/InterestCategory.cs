/*
 * Data-contract shapes for an interest category. Each entry pairs an image, a selection flag and a
 * user with a nested category record. That record carries a numeric id, a title and the app lists
 * filed under it. Both types carry DataContract and Json attributes, so the same objects can go
 * through either serializer.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models
{
	[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
	[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
	[DataContract]
	public class InterestCategoryEntry
	{
		[JsonProperty]
		[DataMember]
		public string Image { get; set; }

		[JsonProperty]
		[DataMember]
		public bool IsSelected { get; set; }

		[DataMember]
		[JsonProperty]
		public UserV3 User { get; set; }

		[DataMember]
		[JsonProperty]
		public InterestCategoryEntry2 Category { get; set; }
	}

	[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
	[DataContract]
	public class InterestCategoryEntry2
	{
		[DataMember]
		[JsonProperty]
		public int CategoryId { get; set; }

		[JsonProperty]
		[DataMember]
		public string Title { get; set; }

		[JsonProperty]
		[DataMember]
		public List<AppListV3> AppLists { get; set; }
	}
}
