namespace Valraria.Model.DataContracts.Credits
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    /// <summary>
    /// FileConverter class.
    /// </summary>
    public class FileConverter : JsonConverter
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
            // List properties are not arrays, so decoding through this converter goes through the
            // class branch below.
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<File>>(reader);
            }

            if (objectType.IsClass)
            {
                List<File> items = new List<File>();

                try
                {
                    // A single file may arrive as a bare object rather than an array; both shapes
                    // end as a list.
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        serializer.Populate(reader, items);
                    }
                    else
                    {
                        // One object is wrapped in a one-item list, so consumers can always treat
                        // it as a collection.
                        File item = serializer.Deserialize<File>(reader);

                        items.Add(item);
                    }
                }
                catch (Exception)
                {
                    // A parse error returns null instead of a partial list; readers of the
                    // property need to handle null.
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
            // This accepts any array or class type, so it is safe only when attached to a specific
            // property.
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
            // Only deserialization is supported; serializing a property that uses this converter
            // throws.
            throw new NotImplementedException();
        }
        #endregion Public Methods
    }
}
