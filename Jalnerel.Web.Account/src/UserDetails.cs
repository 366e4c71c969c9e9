/*
 * Holds the email and password that CreateUserToken sends when asking for a token.
 */
namespace Jalnerel.Web.Account
{
    public class UserDetails
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public UserDetails()
        {

        }

        public UserDetails(string email, string password)
        {
            Email = email;
            Password = password;
        }
    }
}
