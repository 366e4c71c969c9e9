/*
 * Computes the median of numeric sequences by converting each value to double and sharing one
 * implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnerel.General.Collections
{
    public static class ListExtensions
    {
        public static double Median(this IEnumerable<int> list)
        {
            return Median(list.Select(item => (double)item));
        }

        public static double Median(this IEnumerable<long> list)
        {
            return Median(list.Select(item => (double)item));
        }

        public static double Median(this IEnumerable<float> list)
        {
            return Median(list.Select(item => (double)item));
        }

        /// <summary>
        /// Copies the sequence into an array, so the caller's data is never reordered, and throws
        /// EmptyListException when it is empty.
        /// </summary>
        public static double Median(this IEnumerable<double> list)
        {
            double[] valueList = list.ToArray();

            if (valueList.Length == 0)
            {
                throw new EmptyListException();
            }

            if (valueList.Length == 1)
            {
                return valueList[0];
            }

            // Averaging two values gives their median directly, so sorting is skipped.
            if (valueList.Length == 2)
            {
                return valueList.Average();
            }

            Array.Sort(valueList);

            int mid = valueList.Length / 2;

            // Even lengths average the two middle values, e.g. sorted [1,2,3,4] gives mid 2 and
            // (2+3)/2 = 2.5. Odd lengths take the middle element, e.g. length 5 gives index 2.
            return (valueList.Length % 2 == 0) ?
                (valueList[mid-1] + valueList[mid]) / 2.0 :
                valueList[mid];
        }
    }
}
