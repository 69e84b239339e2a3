/*
 * Holds a request for one more page of search results within a single search group. Alongside it
 * are extension methods on EnumSearchGroup that tell application groups apart from the others and
 * map them to a platform. GetApplicationPlatform uses IsApplicationGroup as a guard, so both
 * switches must list the same five groups.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SearchMoreRequest : PersonalizedRequest
    {
        /// <summary>
        /// Search term to use
        /// </summary>
        [Required]
        public string Keyword { get; set; }

        /// <summary>
        /// Group to load
        /// Not saved
        /// </summary>
        [Required]
        public EnumSearchGroup Group { get; set; }

        /// <summary>
        /// Define the size of the page. If not specified, will default to 4.
        /// </summary>
        [Required]
        public int PageSize { get; set; }

        /// <summary>
        /// Define which page to return.
        /// Page count starts at 0.
        /// </summary>
        [Required]
        public int PageIndex { get; set; }

        #region Ctor

        public SearchMoreRequest()
        {
        }

        #endregion Ctor
    }

    public static class SearchGroupHelper
    {
        /// <summary>
        /// Returns true only for the five app-store groups listed; any other value falls through to
        /// the default case and returns false.
        /// </summary>
        public static bool IsApplicationGroup(this EnumSearchGroup group)
        {
            switch (group)
            {
                case EnumSearchGroup.iPhoneApps:
                case EnumSearchGroup.iPadApps:
                case EnumSearchGroup.WP7Apps:
                case EnumSearchGroup.Windows8Apps:
                case EnumSearchGroup.WP8Apps:
                    return true;
                default:
                    return false;
            }
        }

        public static EnumPlatform GetApplicationPlatform(this EnumSearchGroup group)
        {
            // Non-application groups are rejected here with ArgumentException. The
            // InvalidOperationException in the switch default can therefore be reached only if a
            // group is added to IsApplicationGroup without a matching case below.
            if(!group.IsApplicationGroup())
            {
                throw new ArgumentException("Group is not an application group.");
            }

            switch (group)
            {
                case EnumSearchGroup.iPhoneApps: return EnumPlatform.iPhone;
                case EnumSearchGroup.iPadApps: return EnumPlatform.iPad;
                case EnumSearchGroup.WP7Apps: return EnumPlatform.WP7;
                case EnumSearchGroup.Windows8Apps: return EnumPlatform.Windows8;
                // For example, WP8Apps maps to EnumPlatform.WP80.
                case EnumSearchGroup.WP8Apps: return EnumPlatform.WP80;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
