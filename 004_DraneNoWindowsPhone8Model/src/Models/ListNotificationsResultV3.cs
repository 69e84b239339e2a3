/*
 * Holds the result of a notifications call as six paged event groups, one property per kind:
 * appended apps, thanked lists, followed lists, followed users, recommendations and relists. It
 * extends BaseResultV3. It serializes through data-contract and Json attributes, and to XML under
 * the root element named by ElementName.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
	/// <summary>
	/// Structure to hold retrieve NewNotifications call results
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
	[DataContract]
	[XmlRoot(ElementName)]
	public class ListNotificationsResultV3 : BaseResultV3
	{
		/// <summary>
		/// Fed to the XmlRoot attribute on the class, so changing this value renames the root
		/// element of the serialized XML.
		/// </summary>
		public const string ElementName = "ListNotificationsResult";

		[DataMember]
		[JsonProperty]
		public PagedList<EventGroup> AppendAppGroups { get; set; }

		[DataMember]
		[JsonProperty]
		public PagedList<EventGroup> ThankApplistGroups { get; set; }


		[DataMember]
		[JsonProperty]
		public PagedList<EventGroup> FollowAppListGroups { get; set; }

		[DataMember]
		[JsonProperty]
		public PagedList<EventGroup> FollowUserGroups { get; set; }

		[DataMember]
		[JsonProperty]
		public PagedList<EventGroup> RecommendationGroups { get; set; }

		[DataMember]
		[JsonProperty]
		public PagedList<EventGroup> RelistGroups { get; set; }

		public override void Read(BinaryReader reader, ref int schemaVersion)
		{
			base.Read(reader, ref schemaVersion);

			throw new NotImplementedException();
		}

		public override void Write(BinaryWriter writer, int schemaVersion)
		{
			base.Write(writer, schemaVersion);

			throw new NotImplementedException();
		}
	}
}
