/*
 * Carries which step of token creation failed, with a fixed message that ErrorToString chooses and
 * passes to the base Exception.
 */
using System;

namespace Jalnerel.Web.Account
{
    public enum UserTokenError
	{
		InputError,	// Failed to get user information
		UserError,	// Failed to find the user account
		TokenError,	// Failed to create user token
		UnknownError// Unknown Error
	}

    public class UserTokenException : Exception
    {
        public UserTokenError UserTokenError { get; private set; }

        /// <summary>
        /// With no argument the error defaults to UnknownError and its generic message.
        /// </summary>
        public UserTokenException() : this(UserTokenError.UnknownError)
        {

        }

        public UserTokenException(UserTokenError error) : base(ErrorToString(error))
        {
            UserTokenError = error;
        }

        public static string ErrorToString(UserTokenError error)
		{
			switch (error)
			{
				case UserTokenError.InputError:
					return ("The required set of information was not sent to the GarriRo server.");
				case UserTokenError.TokenError:
					return ("The server was unable to create a user login token.");
				case UserTokenError.UserError:
					return ("A user account with this e-mail address and password could not be found.");
			}

			// UnknownError, and any value outside the listed cases, gets this generic message.
			return ("An unexpected error occurred.");
		}
    }
}
