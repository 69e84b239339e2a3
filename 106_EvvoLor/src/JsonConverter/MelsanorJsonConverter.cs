using System;
using System.Text.Json;

namespace EvvoLor.JsonConverter
{
    /// <summary>The JSON form of data models and service messages: property names as written, nulls left out.</summary>
    internal static class MelsanorJsonConverter
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), Options);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }

        public static object Deserialize(string json, Type type)
        {
            return JsonSerializer.Deserialize(json, type, Options);
        }
    }

    /// <summary>The body of an error answer of the service.</summary>
    internal class MelsanorErrorStructure
    {
        public string errorCode { get; set; }
        public string errorMessage { get; set; }
    }
}
