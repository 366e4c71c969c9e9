/*
 * Sends a user's email and password in a POST request and turns the text reply into a UserToken or
 * a UserTokenException. Create makes the request synchronously and keeps the parsed result in
 * UserToken, and CreateAsync runs Create on a task.
 */
using System;
using System.Threading.Tasks;
using Jalnerel.Net.Http;

namespace Jalnerel.Web.Account
{
    public class CreateUserToken
    {
        public UserDetails UserDetails { get; set; }

        public UserToken UserToken { get; private set; }

        public CreateUserToken()
        {

        }

        public CreateUserToken(UserDetails userDetails)
        {
            UserDetails = userDetails;
        }

        /// <summary>
        /// UserDetails must be set first, through the constructor or the property; if it is null,
        /// reading its Email throws NullReferenceException.
        /// </summary>
        public UserToken Create()
        {
            HttpRequest request = new HttpRequest();
            request.Url = "https://accounts.example/create-token/";
            request.Method = HttpRequestMethod.Post; 

            request.Params.Add("email", UserDetails.Email);
            request.Params.Add("password", UserDetails.Password);
            request.Send();

            ParseResponse(request.ResponseData);
            return UserToken;
        }
            
        /// <summary>
        /// Create a UserToken from the UserDetails on a background task
        /// </summary>
        public async Task<UserToken> CreateAsync()
        {
            // Exceptions from Create, including UserTokenException, surface when the returned task
            // is awaited.
            return await Task.Factory.StartNew(() => Create());
        }

        private void ParseResponse(string response)
        {
            if (response == "input_error")
            {
                throw new UserTokenException(UserTokenError.InputError);
            }

            if (response == "user_error")
            {
                throw new UserTokenException(UserTokenError.UserError);
            }

            if (response == "token_error")
            {
                throw new UserTokenException(UserTokenError.TokenError);
            }

            bool success = false;
            // A reply such as 'token_created abc 123' splits on spaces into three parts, giving
            // TokenCode 'abc' and ValidationCode '123'; any other count, or any other reply, ends
            // in UnknownError.
            if (response.StartsWith("token_created"))
            {
                string[] split = response.Split(' ');
                if (split.Length == 3)
                {
                    UserToken = new UserToken(split[1], split[2]);
                    success = true;
                }
            }

            if (!success)
            {
                throw new UserTokenException(UserTokenError.UnknownError);
            }
        }
    }
}
