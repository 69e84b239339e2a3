using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Removes one item from the app list given by AppListId.
    /// </summary>
    public class RemoveAppRequest : PersonalizedRequest
    {
        /// <summary>
        /// the applistitemID of the item to remove. Must support the <code>AppListId</code> argument
        /// </summary>
        public Guid AppListItemId { get; set; }

        /// <summary>
        /// Cane be "myquickrate" for quick rate
        /// </summary>
        public string AppListId { get; set; }

        #region Ctor

        /// <summary>
        /// Neither field is set here, so AppListItemId stays Guid.Empty and AppListId stays null
        /// until assigned.
        /// </summary>
        public RemoveAppRequest()
        {
        }

        #endregion Ctor
    }
}
