/*
 * Wraps the subcategory entries of a category payload. The converter lets the "subcategory" key
 * hold either one object or an array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Valraria.Model.DataContracts.Categories
{
    [DataContract]
    public class SubcategoriesList
    {
        [DataMember(Name="subcategory")]
        [JsonConverter(typeof(CategoriesConverter))]
        public List<SubcategoryItem> Subcategory
        {
            get;
            set;
        }
    }
}
