/*
 * Holds the two codes that CreateUserToken parses from a successful reply.
 */
namespace Jalnerel.Web.Account
{
    public class UserToken
    {
        public string TokenCode { get; private set; }

        public string ValidationCode { get; private set; }

        public UserToken()
        {
            TokenCode = "";
            ValidationCode = "";
        }

        public UserToken(string tokenCode, string validationCode)
        {
            TokenCode = tokenCode;
            ValidationCode = validationCode;
        }

        public string ToParams()
        {
            // Values are inserted as they stand; 'abc' and '123' give 'tokenc=abc&tokenv=123'.
            return string.Format("tokenc={0}&tokenv={1}", TokenCode, ValidationCode); 
        }
    }
}
