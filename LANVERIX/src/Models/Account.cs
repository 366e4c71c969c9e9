using System;
using System.Runtime.Serialization;

namespace LANVERIX.Models
{
    /// <summary>
    /// The signed-in licensing account; the token applies only until TokenValidTo.
    /// </summary>
    [DataContract]
    public class Account
    {
        [DataMember]
        public int AccountId { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public Guid Token { get; set; }

        [DataMember]
        public DateTime TokenValidTo { get; set; }
    }
}
