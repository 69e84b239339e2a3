/*
 * Generic result wrapper that returns a list of entities alongside the common result fields of
 * BaseResultV3. The constraint requires each entity type to implement IBinarySerializable and to
 * have a parameterless constructor.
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
	public class ListResultV3<TEntity> : BaseResultV3 where TEntity : IBinarySerializable, new()
	{
		/// <summary>
		/// Items starts empty so callers can add to a newly built result at once.
		/// DataContractSerializer runs no constructor, so Items deserialized that way stays null
		/// when the data lacks it.
		/// </summary>
		public ListResultV3()
		{
			Items = new List<TEntity>();
		}

		/// <summary>
		/// List of all returned Items
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[JsonProperty]
		[XmlArray]
		[DataMember]
		public List<TEntity> Items { get; set; }

		#region IBinarySerializable Members

		public override void Write(BinaryWriter writer, int schemaVersion)
		{
			base.Write(writer, schemaVersion);

			throw new NotImplementedException();
		}

		public override void Read(BinaryReader reader, ref int schemaVersion)
		{
			base.Read(reader, ref schemaVersion);
			// After the base read, the caller's schemaVersion is overwritten with this object's
			// SchemaVersion, so both the check below and the caller see that value.
			schemaVersion = SchemaVersion;

			if (schemaVersion >= 1)
			{
				throw new NotImplementedException();
			}
		}

		#endregion
	}
}
