using System;

namespace LANVERIX.Server.LicenseManager
{
    /// <summary>
    /// Thrown when operation results in a duplicate group
    /// </summary>
    public class DuplicateGroupException : Exception
    {
        /// <summary>
        /// Name that clashed, so callers can report it without parsing the message.
        /// </summary>
        public string GroupName
        {
            get;
            private set;
        }

        public DuplicateGroupException(string groupName) : 
            base(string.Format("A group with the name \"{0}\" already exists", groupName))
        {
            GroupName = groupName;
        }
    }
}
