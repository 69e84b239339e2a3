/*
 * Personalized request that writes one setting as a required string key and string value; the
 * constructor leaves both null.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SetSettingsRequest : PersonalizedRequest
    {
        [Required]
        public string Key { get; set; }

        [Required]
        public string Value { get; set; }

        #region Ctor

        public SetSettingsRequest()
        {
        }

        #endregion Ctor
    }
}
