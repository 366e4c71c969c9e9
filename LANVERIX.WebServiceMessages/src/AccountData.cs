/*
 * Pairs an account number with a Guid token and its TokenValidTo time.
 */
using System;

namespace LANVERIX.WebServiceMessages
{
    public class AccountData
    {
        public int AccountId { get; set; }

        public Guid Token { get; set; }

        public DateTime TokenValidTo { get; set; }
    }
}
