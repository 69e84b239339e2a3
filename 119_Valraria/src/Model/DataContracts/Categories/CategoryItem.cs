using System.Runtime.Serialization;

namespace Valraria.Model.DataContracts.Categories
{
    /// <summary>
    /// One category of the category list: its display name and the word that identifies it in
    /// requests.
    /// </summary>
    [DataContract]
    public class CategoryItem
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "word")]
        public string Word { get; set; }
    }
}
