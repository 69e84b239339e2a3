namespace Valraria.Model.DataContracts.Channels
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    /// <summary>
    /// ChannelsConverter class.
    /// </summary>
    public class ChannelsConverter : JsonConverter
    {
        #region Public Methods
        /// <summary>
        /// This method is to read json content.
        /// </summary>
        /// <param name="reader">Json Reader object.</param>
        /// <param name="objectType">Data typeobject.</param>
        /// <param name="existingValue">existing value.</param>
        /// <param name="serializer">Json serializer object.</param>
        /// <returns>Returns list of items.</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<Channel>>(reader);
            }

            // The List<Channel> property arrives here since a list is a class, not an array.
            if (objectType.IsClass)
            {
                List<Channel> items = new List<Channel>();

                try
                {
                    // The channel field is an array when several channels come back, but it may be
                    // one object; both become a list.
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        serializer.Populate(reader, items);
                    }
                    else
                    {
                        // A single channel object is wrapped so AllChannels is always a list when
                        // parsing succeeds.
                        Channel item = serializer.Deserialize<Channel>(reader);

                        items.Add(item);
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading discards the value and leaves AllChannels null.
                    return null;
                }

                return items;
            }

            return null;
        }

        /// <summary>
        /// Method to provide info to check JSON type.
        /// </summary>
        /// <param name="objectType">object type.</param>
        /// <returns>returns JSON fields are array otherwise class.</returns>
        public override bool CanConvert(Type objectType)
        {
            // Returning true for all classes means this must stay scoped through the property
            // attribute.
            if (objectType.IsArray)
            {
                return true;
            }
            else if (objectType.IsClass)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes method.
        /// </summary>
        /// <param name="writer">object writer.</param>
        /// <param name="value">object value.</param>
        /// <param name="serializer">serializer value.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Channel data is never written back as JSON, so writing is unsupported.
            throw new NotImplementedException();
        }
        #endregion Public Methods
    }

    /// <summary>
    /// ChannelsData data class...
    /// </summary>
    [DataContract]
    public class ChannelsData
    {
        /// <summary>
        /// Gets or sets generated time.
        /// </summary>
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        /// <summary>
        /// Gets or sets status.
        /// </summary>
        [DataMember(Name = "stat")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets channels info.
        /// </summary>
        [DataMember(Name = "channels")]
        public ChannelsInfo ChannelsInfo { get; set; }

        /// <summary>
        /// Gets or sets error.
        /// </summary>
        [DataMember(Name = "err")]
        public Error ChannelsError { get; set; }
    }

    /// <summary>
    /// ChannelsInfo data class.
    /// </summary>
    [DataContract]
    public class ChannelsInfo
    {
        /// <summary>
        /// Gets or sets all channels.
        /// </summary>
        [JsonConverter(typeof(ChannelsConverter))]
        [DataMember(Name = "channel")]
        public List<Channel> AllChannels { get; set; }
    }
}
