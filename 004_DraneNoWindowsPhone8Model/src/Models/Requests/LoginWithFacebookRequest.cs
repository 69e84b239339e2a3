/*
 * Personalized login request that carries a single required Facebook access token.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class LoginWithFacebookRequest : PersonalizedRequest
    {
        /// <summary>
        /// Facebook Access token
        /// </summary>
        [Required]
        public string FacebookToken
        {
            get;
            set;
        }
    }
}
