using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LANVERIX.Models;

namespace LANVERIX.Mgr {
    public class ProductKeyIdToProductKeyStringConverter : IValueConverter {

        public IEnumerable<ProductKey> ProductKeys { get; set; }

        /// <summary>
        /// The value must be a boxed Guid; an id with no key gives "Unknown product key".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // ProductKeys must be set before any binding using this converter is evaluated.
            if(ProductKeys == null) { throw new InvalidOperationException("ProductKeys property not set"); }

            var productKeyId = (Guid)value;
            var productKey = ProductKeys.FirstOrDefault(x => x.Id == productKeyId);
            if(productKey == null) {
                return "Unknown product key";
            }
            return productKey.KeyString;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

    }
}
