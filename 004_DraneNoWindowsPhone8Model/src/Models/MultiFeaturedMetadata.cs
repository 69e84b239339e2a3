/*
 * Metadata for featured entities. Each item records an entity id and the date it was last updated,
 * and the result holds a list of these items under the XML root MultiFeaturedMetadata. Items
 * compare by update date alone, so sorting a list of them puts the oldest first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
	[SuppressMessage("Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes")]
	[DataContract]
	public class MultiFeaturedMetadataItem : IComparable
	{
		[DataMember]
		[JsonProperty]
		public string EntityId { get; set; }

		[JsonProperty]
		[DataMember]
		public DateTime UpdateDate { get; set; }

		public int CompareTo(object obj)
		{
			var other = obj as MultiFeaturedMetadataItem;
			// Null, or an object of any other type, raises ArgumentException instead of comparing.
			if (other == null)
			{
				throw new ArgumentException(@"Object is not a MultiFeaturedMetadataItem");
			}

			return UpdateDate.CompareTo(other.UpdateDate);
		}
	}

	[DataContract]
	[XmlRoot(ElementName)]
	public class MultiFeaturedMetadata : BaseResultV3
	{
		public const string ElementName = "MultiFeaturedMetadata";

		[DataMember]
		[JsonProperty]
		public List<MultiFeaturedMetadataItem> Items { get; set; }

		public MultiFeaturedMetadata()
		{
		}
	}
}
