/*
 * Reads a JSON value into an array of T. A null yields a null array, a single value becomes a
 * one-element array, and a collection is read element by element. For collections, the nested
 * Reader calls back into this instance's abstract Read for each item, so the subclass parses each
 * element in one place.
 */
using System;
using System.Linq;


namespace Umbrella.Web.Serialization.Json
{
	public abstract class StaticJsonCollectionDeserializerBase<T>
	{
		private class Reader : CollectionReader<T>
		{
			private readonly StaticJsonCollectionDeserializerBase<T> _deserializer;

			public Reader(JsonReader reader, StaticJsonCollectionDeserializerBase<T> deserializer) : base(reader)
			{
				_deserializer = deserializer;
			}

			public override T Read(JsonReader reader, char firstChar, out char? overChar)
			{
				return _deserializer.Read(reader, firstChar, out overChar);
			}
		}

		protected T[] BaseDeserialize(JsonReader reader, out char? overChar)
		{
			char? newFirstChar;
			
			var type = reader.OpenObjectCollection(out newFirstChar);
			switch (type)
			{
				case JsonReaderExtension.CollectionType.Null:
					// No array is built, and the char read after the null is handed back to the
					// caller.
					overChar = newFirstChar;
					return null;

				case JsonReaderExtension.CollectionType.SingleValue:
					return new T[] { Read(reader, newFirstChar.Value, out overChar) };

				case JsonReaderExtension.CollectionType.Collection:
					overChar = null;
					// ToArray enumerates the nested reader, which forwards every element to this
					// instance's Read.
					return new Reader(reader, this).ToArray();

				default:
					throw new NotSupportedException("Unknown collection type");
			}
		}

		protected abstract T Read(JsonReader reader, char firstChar, out char? overChar);
	}
}
