using System.IO;
using velneNex.Umbrella;
using velneNex.Umbrella.Extensions;
using Umbrella.Web.Serialization.Json;
using Valraria.Entities;

namespace Valraria.Support.Serialization
{
	/// <summary>
	/// ValrariaError static deserializer
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Umbrella Msbuild Tasks", "1.0.0.10652")]
	public class ValrariaErrorStaticJsonDeserializer : 
		StaticJsonDeserializerBase<ValrariaError>
	{
		private static readonly ValrariaErrorStaticJsonDeserializer _instance = new ValrariaErrorStaticJsonDeserializer();

		/// <summary>
		/// Deserializes a stream into T.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>An instance of T.</returns>
		public static ValrariaError Deserialize(Stream stream)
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
		public static ValrariaError Deserialize(JsonReader reader, out char? overChar)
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
		public static ValrariaError Deserialize(JsonReader reader, char firstChar, out char? overChar)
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
		protected override void ReadProperty(ValrariaError entity, string propertyName, JsonReader reader, out char? overChar)
		{
			switch (propertyName)
			{
				case "CODE":
					ReadCodeValue(entity, reader, out overChar);
					break;
				case "EXPL":
					ReadExplicationValue(entity, reader, out overChar);
					break;
				case "MSG":
					ReadMessageValue(entity, reader, out overChar);
					break;
				default:
					reader.SkipItem(out overChar);
					break;
			}
		}

		private void ReadCodeValue(ValrariaError entity, JsonReader reader, out char? overChar)
		{
			entity.Code = reader.ReadInteger(out overChar);
		}

		private void ReadExplicationValue(ValrariaError entity, JsonReader reader, out char? overChar)
		{
			entity.Explication = reader.ReadString(out overChar);
		}

		private void ReadMessageValue(ValrariaError entity, JsonReader reader, out char? overChar)
		{
			entity.Message = reader.ReadString(out overChar);
		}
	}


	/// <summary>
	/// ValrariaError static collection deserializer
	/// </summary>
	public class ValrariaErrorStaticJsonCollectionDeserializer : 
		StaticJsonCollectionDeserializerBase<ValrariaError>
	{
		private static readonly ValrariaErrorStaticJsonCollectionDeserializer _instance = new ValrariaErrorStaticJsonCollectionDeserializer();

		/// <summary>
		/// Deserializes a stream into T[].
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns>An array of T.</returns>
		public static ValrariaError[] Deserialize(Stream stream)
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
		public static ValrariaError[] Deserialize(JsonReader reader, out char? overChar)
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
		protected override ValrariaError Read(JsonReader reader, char firstChar, out char? overChar)
		{
			return ValrariaErrorStaticJsonDeserializer.Deserialize(reader, firstChar, out overChar);
		}
	}
}
