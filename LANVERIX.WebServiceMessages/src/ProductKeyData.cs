/*
 * Holds a key string with its Guids, ValidTo time, MaxCount and nested product details; setters
 * check no ranges.
 */
using System;

namespace LANVERIX.WebServiceMessages
{
    public class ProductKeyData
    {
        public Guid ProductKeyId { get; set; }

        public Guid RegistrationId { get; set; }

        public string KeyString { get; set; }

        public DateTime ValidTo { get; set; }

        public int MaxCount { get; set; }

        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        public ProductInfoData ProductInfo { get; set; }
    }
}
