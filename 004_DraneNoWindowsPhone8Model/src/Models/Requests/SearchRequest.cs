using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Searches one keyword across the chosen groups.
    /// </summary>
    public class SearchRequest : PersonalizedRequest
    {
        /// <summary>
        /// Search term to use
        /// </summary>
        [Required]
        public string Keyword { get; set; }

        /// <summary>
        /// Groups to restrain the search
        /// </summary>
        [Required]
        public List<EnumSearchGroup> Groups { get; set; }
        /// <summary>
        /// Define the size of the pages inside each group result. If not specified, will default to 4.
        /// </summary>
        [Required]
        public int? PageSize { get; set; }

        #region Ctor

        public SearchRequest()
        {
        }

        #endregion Ctor
    }
}
