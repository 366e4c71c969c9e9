namespace Jalnerel.Web
{
    using System.Net.Mail;

    /// <summary>
    /// Accepts whatever the System.Net.Mail parser accepts. Null, empty or malformed input yields
    /// false instead of throwing.
    /// </summary>
    public static class Validation
    {
        /// <summary>
        /// Returns true or false depending on if an email is valid
        /// </summary>
        /// <param name="emailAddress">The email address to check</param>
        /// <returns></returns>
        public static bool ValidateEmailAddress(string emailAddress)
        {
            try
            {
                // The constructor is used only for its parsing; a bad address makes it throw, and
                // the message itself is discarded.
                var address = new MailMessage(emailAddress, emailAddress);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
