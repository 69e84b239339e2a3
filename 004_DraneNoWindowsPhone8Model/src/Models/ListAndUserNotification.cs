/*
 * Pairs an app list with a user and a date as one notification record, marked for both
 * data-contract and Json serialization. It declares the binary Read and Write members of
 * IBinarySerializable, so it can be passed wherever that interface is required.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using Newtonsoft.Json;

namespace DraneNo.WindowsPhone8.Model.Models
{
	/// <summary>
	/// Object that represents a list and user paired together, with a Date
	/// </summary>
	[DataContract]
	public class ListAndUserNotification : IBinarySerializable
	{
		[DataMember]
		[JsonProperty]
		public DateTime Date { get; set; }

		[DataMember]
		[JsonProperty]
		public AppListV3 AppList { get; set; }

		[DataMember]
		[JsonProperty]
		public UserV3 User { get; set; }

		#region IBinarySerializable Members

		public void Read(BinaryReader reader, ref int schemaVersion)
		{
			throw new NotImplementedException();
		}

		public void Write(BinaryWriter writer, int schemaVersion)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
