/*
 * Custom Newtonsoft.Json converter for a value that may be either a single group object or an
 * array of them; it yields a List<GroupItem> or null, so callers get one shape for both.
 */
#region

using System;
using System.Collections.Generic;
using Newtonsoft.Json;

#endregion

namespace Valraria.Model.DataContracts.Groups
{
    public class GroupConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Array target types are read straight as a list, so the result is a List<GroupItem>,
            // not an array.
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<GroupItem>>(reader);
            }
            if (objectType.IsClass)
            {
                var jsonArray = new List<GroupItem>();

                try
                {
                    // Example: '[{...},{...}]' fills a two-item list, and a lone '{...}' is
                    // wrapped as a one-item list.
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        serializer.Populate(reader, jsonArray);
                    }
                    else
                    {
                        var propertyValues = serializer.Deserialize<GroupItem>(reader);
                        jsonArray.Add(propertyValues);
                    }
                }
                catch (Exception)
                {
                    // Any read error yields null instead of a partial list.
                    return null;
                }
                return jsonArray;
            }
            return null;
        }

        public override Boolean CanConvert(Type objectType)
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

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
