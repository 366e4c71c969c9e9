/*
 * Adds every element of a sequence to a collection one at a time, in enumeration order.
 */
using System.Collections.Generic;

namespace Jalnerel.General.Collections
{
    public static class CollectionExts
    {
        public static void AddRange<T>(this ICollection<T> collection,
                                       IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
