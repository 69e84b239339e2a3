/*
 * Response shapes for a new-apps feed, in two forms. NewAppsFeedV3 holds a flat list of app-list
 * items with a total count, a popular-feed flag and paging tokens. NewAppsFeedV4 instead holds
 * groups. Each group is a NewAppsFeedItemV4 that ties a user, an app list, a date and a feed event
 * type to its own list of items. All three classes extend BaseResultV3 and start their lists empty
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Int")]
	[DataContract]
	[XmlRoot(ElementName)]
	public class NewAppsFeedV3 : BaseResultV3
	{
		/// <summary>
		/// NewAppsFeedV4 uses the same "NewApps" root, so the XML root element alone does not tell
		/// the two feed versions apart.
		/// </summary>
		public const string ElementName = "NewApps";

		/// <summary>
		/// List of AppListItems returned for NewApps
		/// </summary>
		[JsonProperty]
		[DataMember]
		public List<AppListItemV3> Items { get; set; }

		[DataMember]
		[JsonProperty]
		public int TotalCount { get; set; }

		#region IBinarySerializable Members

		public NewAppsFeedV3()
		{
			Items = new List<AppListItemV3>();
		}

		/// <summary>
		/// For schema versions up to 1, including zero and negative values, the method returns at
		/// once without consuming anything from the reader.
		/// </summary>
		public void Read(BinaryReader reader, ref int schemaVersion)
		{
			if (schemaVersion > 1)
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Likewise writes nothing for schema versions up to 1.
		/// </summary>
		public void Write(BinaryWriter writer, int schemaVersion)
		{
			if (schemaVersion > 1)
			{
				throw new NotImplementedException();
			}
		}

		#endregion

		[JsonProperty]
		[DataMember]
		public bool IsPopularFeed { get; set; }

		[DataMember]
		[JsonProperty]
		public string QueryToken { get; set; }

		[JsonProperty]
		[DataMember]
		public string ContinuationToken { get; set; }
	}

	[DataContract]
	[XmlRoot(ElementName)]
	public class NewAppsFeedItemV4 : BaseResultV3
	{
		public const string ElementName = "NewAppsFeedItem";

		[JsonProperty]
		[DataMember]
		public UserV3 User { get; set; }

		[JsonProperty]
		[DataMember]
		public AppListV3 AppList { get; set; }

		[DataMember]
		[JsonProperty]
		public DateTime Date { get; set; }

		/// <summary>
		/// Reuses the feed event enumeration from MyFeedGroup to mark which kind of event this
		/// group records.
		/// </summary>
		[DataMember]
		[JsonProperty]
		public EnumMyFeedEventType FeedItemType { get; set; }
		/// <summary>
		/// List of AppListItems returned for NewApps
		/// </summary>
		[JsonProperty]
		[DataMember]
		public List<AppListItemV3> Items { get; set; }

		#region IBinarySerializable Members

		/// <summary>
		/// Items starts empty, as in NewAppsFeedV3, so each group can be filled at once.
		/// </summary>
		public NewAppsFeedItemV4()
		{
			Items = new List<AppListItemV3>();
		}

		public void Read(BinaryReader reader, ref int schemaVersion)
		{
			if (schemaVersion > 1)
			{
				throw new NotImplementedException();
			}
		}

		public void Write(BinaryWriter writer, int schemaVersion)
		{
			if (schemaVersion > 1)
			{
				throw new NotImplementedException();
			}
		}

		#endregion

		[JsonProperty]
		[DataMember]
		public int TotalCount { get; set; }
	}

	[DataContract]
	[XmlRoot(ElementName)]
	public class NewAppsFeedV4 : BaseResultV3
	{
		public const string ElementName = "NewApps";

		/// <summary>
		/// Each group is itself a BaseResultV3, so every entry in this list also carries the base
		/// result fields.
		/// </summary>
		[DataMember]
		[JsonProperty]
		public List<NewAppsFeedItemV4> Groups { get; set; }

		[DataMember]
		[JsonProperty]
		public bool IsPopularFeed { get; set; }

		[DataMember]
		[JsonProperty]
		public string QueryToken { get; set; }


		[DataMember]
		[JsonProperty]
		public string ContinuationToken { get; set; }

		#region IBinarySerializable Members

		[DataMember]
		[JsonProperty]
		public int TotalCount { get; set; }

		public NewAppsFeedV4()
		{
			Groups = new List<NewAppsFeedItemV4>();
		}

		public void Read(BinaryReader reader, ref int schemaVersion)
		{
			if (schemaVersion > 1)
			{
				throw new NotImplementedException();
			}
		}
		public void Write(BinaryWriter writer, int schemaVersion)
		{
			if (schemaVersion > 1)
			{
				throw new NotImplementedException();
			}
		}
		#endregion
	}
}
