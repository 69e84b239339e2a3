/*
 * Converts between JSON text and .NET objects with DataContractJsonSerializer, encoding and
 * decoding the text as UTF-8. Two methods map a JSON object to and from a string-keyed dictionary,
 * and the two generic methods bind JSON to a data-contract type. Each call builds its own stream
 * and serializer, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

public static class data
{
	public static Dictionary<string,object>deserializeToDictionary(string json)
	{
		var mStream = new MemoryStream(Encoding.UTF8.GetBytes(json));

		var settings = new DataContractJsonSerializerSettings();
		// Simple dictionary format reads a JSON object as {"key": value} pairs, not as an array of
		// Key/Value entries.
		settings.UseSimpleDictionaryFormat = true;
		settings.SerializeReadOnlyTypes = true;

		var ser = new DataContractJsonSerializer(typeof(Dictionary<string, object>), settings);

		var jsonReturn = (Dictionary<string, object>) ser.ReadObject(mStream);
		mStream.Close();
		return jsonReturn;
	}

	public static String serializeFromDictionary(Dictionary<string,object>dict)
	{
		var ms = new MemoryStream();

		var settings = new DataContractJsonSerializerSettings();
		settings.UseSimpleDictionaryFormat = true;
		settings.SerializeReadOnlyTypes = true;

		var ser = new DataContractJsonSerializer(typeof(Dictionary<string, object>), settings);

		ser.WriteObject(ms, dict);
		byte[] json = ms.ToArray();
		return System.Text.Encoding.UTF8.GetString(json, 0, json.Length);
	}

	public static dataContract ReadToObject<dataContract> (string json) where dataContract : class, new()
	{
		// This instance only supplies the runtime type to the serializer and is then replaced; the
		// "as" cast gives null if the result is not of that type.
		var deserializedObject = new dataContract();
	
		var mStream = new MemoryStream(Encoding.UTF8.GetBytes(json));
	
		var ser = new DataContractJsonSerializer(deserializedObject.GetType());
		deserializedObject = ser.ReadObject(mStream) as dataContract;
		mStream.Close();
		return deserializedObject;
	}

	public static String WriteFromObject<dataContract> (dataContract args)
	{
        var mStream = new MemoryStream();
        var ser = new DataContractJsonSerializer(typeof(dataContract));
        ser.WriteObject(mStream, args);
		byte[] json = mStream.ToArray();
		mStream.Close();
		return System.Text.Encoding.UTF8.GetString(json, 0, json.Length);
	}
}
