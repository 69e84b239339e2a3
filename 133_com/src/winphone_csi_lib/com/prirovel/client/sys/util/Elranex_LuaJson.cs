/*
 * Converts between JSON text and Lua table values with Json.NET: Decode reads through
 * LuaJsonConverter into LValue trees, with objects keyed by property name and array elements by
 * 1-based integers, and Encode writes a table back as a JSON object or array. JSON null members
 * are dropped rather than stored.
 */
using System;
using System.Collections.Generic;
using org.luaj.vm;
using Newtonsoft.Json;

namespace winphone_csi_lib.com.prirovel.client.sys.util
{
	public static class Elranex_Json
	{
		/// <summary>
		/// Returns null when the top-level JSON value is not an object or array.
		/// </summary>
		public static LTable Decode(string json)
		{
			object nobj = JsonConvert.DeserializeObject(json, typeof(LValue), new LuaJsonConverter ());
			return nobj as LTable;
		}

		/// <summary>
		/// Non-table values give null.
		/// </summary>
		public static string Encode(LValue lval)
		{
			if (lval.Table)
			{
				LTable lt = (LTable)lval;
				string val = JsonConvert.SerializeObject( lt, new LuaJsonConverter());
				return val;
			}
			return null;
		}
	}

	public class LuaJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			if (objectType == typeof(LValue)
				|| objectType == typeof(LTable)
				|| objectType == typeof(LNumber)
				|| objectType == typeof(LBoolean)
				|| objectType == typeof(LString)
				|| objectType == typeof(LDouble)
				|| objectType == typeof(LNil)
				)
				return true;
			return false;
		}

		/// <summary>
		/// Entered with the reader already past the opening bracket; reads until the matching end
		/// token and returns there, so the caller's own Read moves past it. Object members are
		/// keyed by name; array elements and bare nested tables get keys 1, 2, 3 in order.
		/// </summary>
		private LValue readJsonLTable(JsonReader reader, bool isArray)
		{
			LTable t = new LTable ();
			int intKey = 1;
			do {
				switch (reader.TokenType) {
				case JsonToken.PropertyName:
					LValue propname = LValue.fromNativeValue (reader.Value);
					reader.Read ();
					LValue propvalue = readJsonLValue (reader);
					// A null member value is skipped, so that key is absent from the table.
					if (propvalue != null)
						t.put (propname, propvalue);
					break;
				case JsonToken.StartObject:
					reader.Read ();
					LValue lv = readJsonLTable (reader, false);
					t.put (intKey++, lv);
					break;

				case JsonToken.StartArray:
					reader.Read ();
					LValue lv1 = readJsonLTable (reader, true);
					t.put (intKey++, lv1);
					break;
				case JsonToken.EndArray:
				case JsonToken.EndObject:
					return t;
				// Scalars that fromNativeValue rejects are skipped without using up an integer
				// key.
				default:
					LValue lv2 = null;
					try {
						lv2 = LValue.fromNativeValue (reader.Value);
					} catch (Exception) {
					}
					if (lv2 != null) {
						// handles ['a', 'b', 'c'] -> {1:a, 2:b, 3:c}
						t.put (intKey++, lv2);
					}
					break;
				}
			} while(reader.Read ());
			return t;
		}

		/// <summary>
		/// Returns at the first value token, passing over any other tokens before it, and throws
		/// when input ends first.
		/// </summary>
		private LValue readJsonLValue(JsonReader reader)
		{
			while (true) {
				switch (reader.TokenType) {
				case JsonToken.String:
				case JsonToken.Integer:
				case JsonToken.Float:
				case JsonToken.Boolean:
					return LValue.fromNativeValue (reader.Value);
				case JsonToken.StartObject:
					reader.Read ();
					return readJsonLTable (reader, false);
				case JsonToken.StartArray:
					reader.Read ();
					return readJsonLTable (reader, true);
				case JsonToken.Null:
					return null;
				default:
					// Other tokens are passed over and the next value is used.
					if (!reader.Read ()) {
						throw new Exception ("Unhandled JSON DATA");
					}
					break;
				}
			}
		}

		// de-serialize Json into LTable
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Only LValue is handled; other requested types yield null.
			if (objectType == typeof(LValue)) {
				LValue lv = readJsonLValue (reader);
				return lv;
			}
			return null;
		}

		private void _writeLValue(JsonWriter writer, LValue lval)
		{

			// Booleans are checked first and integers before LNumber and LDouble, so integral
			// numbers are written as JSON integers.
			if (lval is LBoolean)
				writer.WriteValue ( lval.toNativeBoolean());
			else if (lval.Integer)
				writer.WriteValue ( lval.toNativeInt());
			else if (lval is LNumber)
				writer.WriteValue ( lval.toNativeDouble());		// shouldn't be used anymore
			else if (lval is LDouble)
				writer.WriteValue ( lval.toNativeDouble());
			else if (lval.String)
				writer.WriteValue ( lval.toNativeString());
			else if (lval.Table)
				_writeLTable (writer, lval);
			else
				throw new Exception ("unknown lvalue type");
		}

		private void _writeLTable(JsonWriter writer, LValue lval)
		{
			if (lval.Table) {
				LTable t = (LTable)lval;
				// delay writing lists until after properties are written via WriteValue
				List<LValue> arrvalues = new List<LValue>();
				// isArray picks the container; in array form integer-keyed values are held back
				// and written after the other entries, in the table's enumeration order rather
				// than sorted by key.
				bool arrayOut = t.isArray ();
				if(arrayOut)	writer.WriteStartArray ();
				else 			writer.WriteStartObject ();
				foreach (KeyValuePair<LValue, LValue> kv in t) {
					// in-place writing of values only.
					if (kv.Key != null || kv.Value != null) {
						if (arrayOut && kv.Key.Integer) {
							// store and write later
							arrvalues.Add (kv.Value);
						} else {
							if (kv.Key.String) {
								writer.WritePropertyName (kv.Key.toNativeString ());
							}
							_writeLValue (writer, kv.Value);
						}
					}
				}
				// now write values deferred
				if(arrvalues.Count > 0)	for(int i = 0; i < arrvalues.Count; i++)	{
					_writeLValue(writer, arrvalues[i]);
				};
				if(arrayOut) 	writer.WriteEndArray ();
				else			writer.WriteEndObject ();
			}
		}

		// serialize LTable into Json
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			LValue lval = value as LValue;
			// Anything that is not an LValue throws.
			if (lval == null)
				throw new Exception ("cant convert value to LValue");
			_writeLValue (writer, lval);
		}
	}
}
