/*
 * Turns the "subcategory" JSON value into a List<SubcategoryItem>, whether it arrives as one
 * object or as an array, so SubcategoriesList can expose a single shape. ReadJson chooses its path
 * first from the target type and then from the token under the reader. CanConvert accepts any
 * array or class type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Valraria.Model.DataContracts.Categories
{
    public class CategoriesConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, 
            object existingValue, JsonSerializer serializer)
        {
            // Array processing
            if (objectType.IsArray)
            {
                return serializer.Deserialize<List<SubcategoryItem>>(reader);
            }
            // Class processing
            if (objectType.IsClass)
            {
                // The List<SubcategoryItem> property is a class, not an array, so reads through
                // the property attribute land here. Example: [{..},{..}] is populated into a
                // two-item list, and a lone {..} becomes a one-item list.
                List<SubcategoryItem> items = new List<SubcategoryItem>();

                try
                {
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        serializer.Populate(reader, items);
                    }
                    else
                    {
                        SubcategoryItem item = serializer.Deserialize<SubcategoryItem>(reader);
                        items.Add(item);
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading makes the whole property null instead of throwing
                    // to the caller.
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
