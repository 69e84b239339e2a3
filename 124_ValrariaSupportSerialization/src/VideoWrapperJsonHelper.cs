using System.IO;
using velneNex.Umbrella;
using velneNex.Umbrella.Extensions;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
	/// <summary>
	/// VideoWrapper static deserializer
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
	public class VideoWrapperStaticJsonDeserializer : 
		StaticJsonDeserializerBase<VideoWrapper>
	{
		private static readonly VideoWrapperStaticJsonDeserializer _instance = new VideoWrapperStaticJsonDeserializer();

		/// <summary>
		/// Deserializes a stream into T.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>An instance of T.</returns>
		public static VideoWrapper Deserialize(Stream stream)
		{
			var reader = new JsonReader(stream);
			char? overChar;
			return _instance.BaseDeserialize(reader, out overChar);
		}

		/// <summary>
		/// Deserializes from the specified reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="overChar">The over char.</param>
		/// <returns>T.</returns>
		public static VideoWrapper Deserialize(JsonReader reader, out char? overChar)
		{
			return _instance.BaseDeserialize(reader, out overChar);
		}

		/// <summary>
		/// Deserializes from the specified reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="firstChar">The first character.</param>
		/// <param name="overChar">The over char.</param>
		/// <returns>T.</returns>
		public static VideoWrapper Deserialize(JsonReader reader, char firstChar, out char? overChar)
		{
			return _instance.BaseDeserialize(reader, firstChar, out overChar);
		}

		/// <summary>
		/// Reads the property.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="reader">The reader.</param>
		/// <param name="overChar">The over char.</param>
		protected override void ReadProperty(VideoWrapper entity, string propertyName, JsonReader reader, out char? overChar)
		{
			switch (propertyName)
			{
				case "ON_THIS_PAGE":
					ReadOnThisPageValue(entity, reader, out overChar);
					break;
				case "PAGE":
					ReadPageValue(entity, reader, out overChar);
					break;
				case "PERPAGE":
					ReadPerPageValue(entity, reader, out overChar);
					break;
				case "TOTAL":
					ReadTotalValue(entity, reader, out overChar);
					break;
				case "VIDEO":
					ReadVideosValue(entity, reader, out overChar);
					break;
				default:
					reader.SkipItem(out overChar);
					break;
			}
		}

		private void ReadOnThisPageValue(VideoWrapper entity, JsonReader reader, out char? overChar)
		{
			entity.OnThisPage = reader.ReadInteger(out overChar);
		}

		private void ReadPageValue(VideoWrapper entity, JsonReader reader, out char? overChar)
		{
			entity.Page = reader.ReadInteger(out overChar);
		}

		private void ReadPerPageValue(VideoWrapper entity, JsonReader reader, out char? overChar)
		{
			entity.PerPage = reader.ReadInteger(out overChar);
		}

		private void ReadTotalValue(VideoWrapper entity, JsonReader reader, out char? overChar)
		{
			entity.Total = reader.ReadInteger(out overChar);
		}

		private void ReadVideosValue(VideoWrapper entity, JsonReader reader, out char? overChar)
		{
			entity.Videos = VideoStaticJsonCollectionDeserializer.Deserialize(reader, out overChar);
		}
	}


	/// <summary>
	/// VideoWrapper static collection deserializer
	/// </summary>
	public class VideoWrapperStaticJsonCollectionDeserializer : 
		StaticJsonCollectionDeserializerBase<VideoWrapper>
	{
		private static readonly VideoWrapperStaticJsonCollectionDeserializer _instance = new VideoWrapperStaticJsonCollectionDeserializer();

		/// <summary>
		/// Deserializes a stream into T[].
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>An array of T.</returns>
		public static VideoWrapper[] Deserialize(Stream stream)
		{
			var reader = new JsonReader(stream);
			char? overChar;
			return _instance.BaseDeserialize(reader, out overChar);
		}

		/// <summary>
		/// Deserializes from the specified reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="overChar">The over char.</param>
		/// <returns>T.</returns>
		public static VideoWrapper[] Deserialize(JsonReader reader, out char? overChar)
		{
			return _instance.BaseDeserialize(reader, out overChar);
		}

		/// <summary>
		/// Reads from the specified reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="firstChar">The first character.</param>
		/// <param name="overChar">The over char.</param>
		/// <returns>A T.</returns>
		protected override VideoWrapper Read(JsonReader reader, char firstChar, out char? overChar)
		{
			return VideoWrapperStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
		}
	}
}
