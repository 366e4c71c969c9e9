/*
 * Binding converter that turns a product id into that product's name, looked up in Products.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LANVERIX.Models;

namespace LANVERIX.Mgr {
    public class ProductIdToProductNameConverter : IValueConverter {

        public IEnumerable<Product> Products { get; set; }

        /// <summary>
        /// Products must be set first, and value must be a boxed Guid or the cast throws. An id
        /// with no match shows "Unknown product".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if(Products == null) { throw new InvalidOperationException("Products property not set"); }

            var productId = (Guid)value;
            var product = Products.FirstOrDefault(x => x.Id == productId);
            if(product == null) {
                return "Unknown product";
            }
            return product.Name;

        }

        /// <summary>
        /// One-way only: turning a name back into an id is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

    }
}
