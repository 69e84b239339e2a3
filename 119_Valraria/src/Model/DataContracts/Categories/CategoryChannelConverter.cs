namespace Valraria.Model.DataContracts.Categories
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// CategoryChannelConverter class.
    /// </summary>
    public class CategoryChannelConverter : JsonConverter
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
            // The target property is a List, never an array, so this branch is not the one used
            // for the channel field.
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<ChannelItem>>(reader);
            }

            // Lists are classes, so every list property carrying this converter ends up here.
            if (objectType.IsClass)
            {
                List<ChannelItem> items = new List<ChannelItem>();

                try
                {
                    // The API can send one channel object instead of an array when there is a
                    // single entry; both shapes become a list.
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        // Populate fills the existing list in place, so items keeps the order the
                        // array gives.
                        serializer.Populate(reader, items);
                    }
                    else
                    {
                        // A lone object becomes a one-item list, so callers can always iterate.
                        ChannelItem item = serializer.Deserialize<ChannelItem>(reader);

                        items.Add(item);
                    }
                }
                catch (Exception)
                {
                    // Any read failure yields null rather than a partial list, so callers must
                    // check for null.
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
            // Every array or class type is accepted, so the converter has to be attached per
            // property, not registered globally.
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
            // These models are only read from the API, never written back.
            throw new NotImplementedException();
        }
        #endregion Public Methods
    }
}
