using LANVERIX.Models;
using System;

namespace LANVERIX.Server.LicenseManager
{
    /// <summary>
    /// Thrown on attempt to register already registered product
    /// </summary>
    public class DuplicateProductException : Exception
    {
        /// <summary>
        /// Kept only for the constructor; product must not be null because its Name is read while
        /// the message is built.
        /// </summary>
        private Product product;

        /// <summary>
        /// Creates new exception
        /// </summary>
        /// <param name="product">The product</param>
        public DuplicateProductException(Product product) : 
            base(string.Format("A product \"{0}\" has already been registered", product.Name))
        {
            this.product = product;
        }
    }
}
