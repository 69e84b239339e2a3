using Newtonsoft.Json;

namespace FenmeZa
{
    /// <summary>
    /// The JSON form of requests and replies: a request's data contract (members left out at their default values),
    /// a reply's properties filled by name.
    /// </summary>
    public static class KeeperUtil
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
