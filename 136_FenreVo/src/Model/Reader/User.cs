/*
 * Holds an integer profile id together with a user name and password.
 */
namespace FenreVo.Model.Reader
{
    public class User
    {
        public int ProfileId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
