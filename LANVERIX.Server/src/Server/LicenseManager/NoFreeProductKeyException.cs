using LANVERIX.Models;
using System;

namespace LANVERIX.Server.LicenseManager
{
    /// <summary>
    /// Thrown when a session does not find a free product key
    /// </summary>
    public class NoFreeProductKeyException : Exception
    {
        /// <summary>
        /// Has no payload; the message alone says no product key was available.
        /// </summary>
        public NoFreeProductKeyException() : base("No free product keys were found")
        {
        }

    }
}
