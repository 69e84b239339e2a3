/*
 * Converts between objects and JSON text with Json.NET, going through a JObject in each direction;
 * the string overload parses first and then hands off to the JObject overload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Telnezo.Api
{
    public static class ObjectFactory
    {
        public static T DeserializeJObject<T>(JObject value)
        {
            var result = default(T);

            // A null JObject yields default(T), such as null for a class or 0 for int, instead of
            // throwing.
            if (value != null)
            {
                result = value.ToObject<T>();
            }

            return result;
        }

        public static T DeserializeJObject<T>(string value)
        {
            // Parse throws if the text is not a JSON object, for example an array.
            JObject jObject = JObject.Parse(value);
            return DeserializeJObject<T>(jObject);
        }

        public static string SerializeObject(object value)
        {
            JObject jObject = JObject.FromObject(value);
            // Formatting.None writes compact JSON without indentation or line breaks.
            return jObject.ToString(Formatting.None);
        }
    }
}
