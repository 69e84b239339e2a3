/*
 * Maps a category-list response: AllCategories holds the envelope fields (generation time, status,
 * error) and the payload, and CategoriesInfo nests the actual list one level deeper under the
 * 'category' key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Categories
{
    #region All Categories from a channel

    [DataContract]
    public class AllCategories
    {
        [DataMember(Name = "generated_in")]
        public string GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public string Status { get; set; }

        [DataMember(Name = "categories")]
        public CategoriesInfo CategoriesInfo { get; set; }

        [DataMember(Name = "err")]
        public Error CategoriesError { get; set; }
    }

    [DataContract]
    public class CategoriesInfo
    {
        /// <summary>
        /// Stays null when the response omits the key.
        /// </summary>
        [DataMember(Name = "category")]
        public List<CategoryItem> Category { get; set; }
    }

    #endregion All Categories from a channel
}
