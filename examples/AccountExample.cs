using System;
using Jalnerel.Web.Account;

namespace Examples
{
    /// <summary>
    /// Jalnerel.Web.Account: the parameters a user token adds to a request, and the texts of the
    /// token errors. (Creating a token posts to the fixed accounts URL, so it isn't called here.)
    /// </summary>
    static class AccountExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: account <tokencode> <validationcode>");
                return 1;
            }
            Console.WriteLine(new UserToken(args[0], args[1]).ToParams());
            foreach (UserTokenError error in Enum.GetValues(typeof(UserTokenError)))
                Console.WriteLine($"{error}: {new UserTokenException(error).Message}");
            return 0;
        }
    }
}
