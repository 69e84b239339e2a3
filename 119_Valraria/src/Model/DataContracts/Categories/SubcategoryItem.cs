/*
 * Holds one subcategory entry, mapping the JSON keys name, url and word onto the Sub-prefixed
 * string properties. CategoriesConverter builds its lists from this type.
 */
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Categories
{
    [DataContract]
    public class SubcategoryItem
    {
        [DataMember(Name = "name")]
        public string SubName
        {
            get;
            set;
        }

        [DataMember(Name = "url")]
        public string SubUrl
        {
            get;
            set;
        }

        [DataMember(Name = "word")]
        public string SubWord
        {
            get;
            set;
        }
    }
}
