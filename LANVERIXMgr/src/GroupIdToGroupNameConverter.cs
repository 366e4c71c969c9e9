using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LANVERIX.Models;

namespace LANVERIX.Mgr {
    public class GroupIdToGroupNameConverter : IValueConverter {

        public IEnumerable<Group> Groups { get; set; }

        /// <summary>
        /// The value must be a boxed Guid; an id with no group gives "Unknown group".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Groups must be set before any binding using this converter is evaluated.
            if(Groups == null) { throw new InvalidOperationException("Groups property not set"); }

            var groupId = (Guid)value;
            var group = Groups.FirstOrDefault(x => x.Id == groupId);
            if(group == null) {
                return "Unknown group";
            }
            return group.Name;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

    }
}
