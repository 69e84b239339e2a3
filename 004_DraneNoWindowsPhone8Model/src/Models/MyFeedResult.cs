/*
 * Result of a feed call: a list of feed groups with a total count, a popular-feed flag and two
 * paging tokens. Each group carries an event type and a date, plus three separate item properties,
 * one per kind of feed item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
	[DataContract]
	public class MyFeedResult : BaseResultV3
	{
		/// <summary>
		/// Groups starts empty so a new result can be filled or enumerated without a null check.
		/// </summary>
		public MyFeedResult()
		{
			Groups = new List<MyFeedGroup>();
		}

		[DataMember]
		[JsonProperty]
		public List<MyFeedGroup> Groups { get; set; }


		[DataMember]
		[JsonProperty]
		public int TotalCount { get; set; }

		[JsonProperty]
		[DataMember]
		public bool IsPopularFeed { get; set; }

		/// <summary>
		/// QueryToken and ContinuationToken are carried as opaque strings; nothing in these types
		/// reads or builds them.
		/// </summary>
		[JsonProperty]
		[DataMember]
		public string QueryToken { get; set; }


		[DataMember]
		[JsonProperty]
		public string ContinuationToken { get; set; }
	}

	[DataContract]
	public class MyFeedGroup
	{
		[DataMember]
		[JsonProperty]
		public EnumMyFeedEventType EventType { get; set; }

		[JsonProperty]
		[DataMember]
		public DateTime Date { get; set; }

		[JsonProperty]
		[DataMember]
		public AppendAppMyFeedItem AppendAppMyFeedItem { get; set; }

		[JsonProperty]
		[DataMember]
		public ThankListMyFeedItem ThankListMyFeedItem { get; set; }

		[JsonProperty]
		[DataMember]
		public FollowMyFeedItem FollowMyFeedItem { get; set; }
	}
}
