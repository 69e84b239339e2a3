// Stands in for the Facebook SDK's FacebookOAuthResult: what the login page's redirect carried.
using System;

namespace Facebook
{
    public class FacebookOAuthResult
    {
        public bool IsSuccess { get { return !string.IsNullOrEmpty(AccessToken); } }
        public string AccessToken { get; internal set; }
        public DateTime Expires { get; internal set; }
        public string ErrorDescription { get; internal set; }
    }
}
