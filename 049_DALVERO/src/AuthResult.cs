/*
 * Holds what a sign-in returns: a token carrying raw session id bytes, plus login details.
 */
namespace DALVERO
{
    public class AuthResult
    {
        public TAuthToken token { get; set; }
        public TLoginInfo  loginInfo { get; set; } 
    }
    public class TAuthToken : DTO {

        public byte[] sessionId { get; set; }  

    }
}
