/*
 * Personalized request that attaches a Twitter account through its access token and token secret.
 * Both are marked required, the same pair that LoginWithTwitterRequest carries.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class TwitterAttachRequest : PersonalizedRequest
    {
        /// <summary>
        /// Twitter access token
        /// </summary>
        [Required]
        public string TwitterAccessToken
        {
            get;
            set;
        }

        /// <summary>
        /// Twitter access key
        /// </summary>
        [Required]
        public string TwitterAccessTokenSecret
        {
            get;
            set;
        }
    }
}
