/*
 * Reads the "member" value of a cast payload into a List<MemberItem>, accepting either a single
 * object or an array. The target type decides between the array path and the class path, and
 * within the class path the current token decides between populating and reading a single item.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Valraria.Model.DataContracts.Credits
{
    public class CastConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, 
            object existingValue, JsonSerializer serializer)
        {
            // Array processing
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<MemberItem>>(reader);
            }
            // Class processing
            if (objectType.IsClass)
            {
                // Members is declared as a List, which is a class, so it takes this branch.
                // Example: an array of three members is populated into three items, and a single
                // member object becomes a list of one.
                List<MemberItem> items = new List<MemberItem>();
                try
                {
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        // Populate consumes the array and appends each element to the new list.
                        serializer.Populate(reader, items);
                    }
                    else
                    {
                        MemberItem item = serializer.Deserialize<MemberItem>(reader);
                        items.Add(item);
                    }
                }
                catch (Exception)
                {
                    // A read error anywhere leaves Members null instead of raising.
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
