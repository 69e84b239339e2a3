using SimpleJson;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Contains the information about the application version.
    /// </summary>
    public class ApplicationVersionInfo
    {
        /// <summary>
        /// Version id of current app
        /// </summary>
        public string CurrentVid { get; private set; }

        /// <summary>
        /// status of current app
        /// </summary>
        public Status CurrentStatus { get; private set; }

        /// <summary>
        /// Creates an instance of <see cref="ApplicationVersionInfo"/> from the JSON data sent by the server.
        /// The version id and current status defined in Json will be extracted and applied to the instance 
        /// creatied just now.
        /// </summary>
        /// <param name="json">The JSON raw data.</param>
        public ApplicationVersionInfo(string json)
        {
            // The payload must be a JSON object holding both "version id" and "version status"
            // keys; any other shape makes the cast or lookup throw.
            var _json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(json);
            CurrentVid = (string)_json["version id"];

            string status = (string)_json["version status"];
            // Matching is exact and case-sensitive, and any status other than "update" or
            // "expired" counts as OK. A missing status is null and throws here.
            if (status.Equals("update"))
            {
                CurrentStatus = Status.UPDATE;
            }
            else if (status.Equals("expired"))
            {
                CurrentStatus = Status.EXPIRED;
            }
            else
            {
                CurrentStatus = Status.OK;
            }
        }
    }
}
