/*
 * Personalized login request that carries a Twitter access token and its matching token secret,
 * both marked required so the pair always travels together.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class LoginWithTwitterRequest : PersonalizedRequest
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
