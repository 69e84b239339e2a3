/*
 * Result of a recommendations call, holding two separate lists, received and sent, on top of the
 * fields inherited from BaseResultV3.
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
	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
	[DataContract]
	[XmlRoot(ElementName)]
	public class ListRecommendationsResultV3 : BaseResultV3
	{
		/// <summary>
		/// Fed to the XmlRoot attribute above, so the XML root element is RecommendationsResult
		/// rather than the class name.
		/// </summary>
		public const string ElementName = "RecommendationsResult";

		[DataMember]
		[JsonProperty]
		public List<Recommendation> ReceivedRecommendations { get; set; }

		[DataMember]
		[JsonProperty]
		public List<Recommendation> SentRecommendations { get; set; }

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
