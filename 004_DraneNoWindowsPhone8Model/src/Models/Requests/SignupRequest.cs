/*
 * Personalized request with no fields of its own beyond what PersonalizedRequest supplies; its
 * constructor sets nothing.
 */
using DraneNo.WindowsPhone8.Model;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SignupRequest : PersonalizedRequest
    {
        #region Ctor

        public SignupRequest()
        {
        }

        #endregion Ctor
    }
}
