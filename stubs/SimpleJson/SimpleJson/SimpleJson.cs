// Stands in for the SimpleJson library's SimpleJson class: parses JSON text into JsonObject, JsonArray,
// string, long or double, bool and null; the parsing is handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJson
{
    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToValue(document.RootElement);
            }
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj[property.Name] = ToValue(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    foreach (JsonElement item in element.EnumerateArray())
                        array.Add(ToValue(item));
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long number;
                    return element.TryGetInt64(out number) ? (object)number : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
