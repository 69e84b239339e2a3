using System;
using System.IO;
using velneNex.Umbrella;
using velneNex.Umbrella.Patterns.Serialization;
using velneNex.Umbrella.Extensions;
using Valraria.Support.Serialization;

namespace Valraria.Support.Serialization
{
	/// <summary>
	/// This class is the serializer to be used for optimal performance when serializing/deserializing Valraria API Requests/Responses.
	/// </summary>
	/// <remarks>It provides static methods to serialize and deserialize {Valraria} Entities</remarks>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
	public class StaticSerializer : ISerializer
	{
		private readonly ISerializer _innerSerializer;

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticSerializer" /> class.
		/// </summary>
		public StaticSerializer()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticSerializer" /> class.
		/// </summary>
		/// <param name="innerSerializer">The inner serializer.</param>
		public StaticSerializer(ISerializer innerSerializer)
		{
			_innerSerializer = innerSerializer;
		}

		public T Deserialize<T>(Stream stream)
		{
			string typeName = typeof(T).FullName;
			switch (typeName)
			{
				case "Valraria.Entities.Video[]":
					return (T) DeserializeArrayOfVideo(stream);
				case "Valraria.Entities.Channel":
					return (T) DeserializeChannel(stream);
				case "Valraria.Entities.ChannelResponse":
					return (T) DeserializeChannelResponse(stream);
				case "Valraria.Entities.VideoResponse":
					return (T) DeserializeVideoResponse(stream);
				default:
					if (_innerSerializer == null)
					{
						throw new NotSupportedException("No deserializer found for type [{0}] (Add missing type to static serializer generation config file)".InvariantCultureFormat(typeName));
					}
					return _innerSerializer.Deserialize<T>(stream);
			}
		}

		public Stream Serialize<T>(T instance)
		{
			string typeName = typeof(T).FullName;
			if (_innerSerializer == null)
			{
				throw new NotSupportedException("No serializer found for type [{0}] (Add missing type to static serializer generation config file)".InvariantCultureFormat(typeName));
			}
			return _innerSerializer.Serialize(instance);
		}

		private object DeserializeArrayOfVideo(Stream stream)
		{
			return global::Valraria.Support.Serialization.VideoStaticJsonCollectionDeserializer.Deserialize(stream);
		}

		private object DeserializeChannel(Stream stream)
		{
			return global::Valraria.Support.Serialization.ChannelStaticJsonDeserializer.Deserialize(stream);
		}

		private object DeserializeChannelResponse(Stream stream)
		{
			return global::Valraria.Support.Serialization.ChannelResponseStaticJsonDeserializer.Deserialize(stream);
		}

		private object DeserializeVideoResponse(Stream stream)
		{
			return global::Valraria.Support.Serialization.VideoResponseStaticJsonDeserializer.Deserialize(stream);
		}
	}
}
