/*
 * Settable properties for a product's Guid, name and PassCode_b64 string.
 */
using System;

namespace LANVERIX.WebServiceMessages
{
    public class ProductInfoData
    {
        public Guid ProductId { get; set; }

        public string ProductName { get; set; }

        public string PassCode_b64 { get; set; }
    }
}
