using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Valraria.Model.DataContracts.Likers;


namespace Valraria.Model.DataContracts.Likers
{
    /// <summary>
    /// Reads the "user" value of a likers payload into a List&lt;UserItem&gt;, whether the JSON
    /// holds a lone object or an array. ReadJson branches on the target type and then on the
    /// reader's current token.
    /// </summary>
    public class LikersConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, 
            object existingValue, JsonSerializer serializer)
        {
            // Array processing
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<UserItem>>(reader);
            }
            // Class processing
            if (objectType.IsClass)
            {
                // A List<UserItem> target is a class, so it comes here. Example: [{..},{..}] is
                // populated into two items, and a single {..} becomes one item.
                List<UserItem> items = new List<UserItem>();

                try
                {
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        serializer.Populate(reader, items);
                    }
                    else
                    {
                        // When the token is not an array start, exactly one UserItem is read and
                        // wrapped in the list.
                        UserItem item = serializer.Deserialize<UserItem>(reader);
                        items.Add(item);
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading turns the whole property into null.
                    return null;
                }

                return items;
            }
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            if (objectType.IsArray)
            {
                return true;
            }

            if (objectType.IsClass)
            {
                return true;
            }

            return false;
        }

        public override void WriteJson(JsonWriter writer, 
            object value, JsonSerializer serializer)
        {
            throw new NotImplementedException(); 
        }
    }
}
