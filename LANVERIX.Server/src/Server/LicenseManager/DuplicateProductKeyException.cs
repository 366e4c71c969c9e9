using System;

namespace LANVERIX.Server.LicenseManager
{
    /// <summary>
    /// Thrown on attempt to register duplicate product key
    /// </summary>
    public class DuplicateProductKeyException : Exception
    {
        /// <summary>
        /// Key string that was already registered, kept apart from the message text.
        /// </summary>
        public string KeyString
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates a new exception
        /// </summary>
        /// <param name="key"></param>
        public DuplicateProductKeyException(string key) : 
            base(string.Format("A product key {0} has already been registered with the system", key))
        {
            KeyString = key;
        }
    }
}
