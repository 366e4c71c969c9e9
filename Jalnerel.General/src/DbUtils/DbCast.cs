/*
 * Reads database values as T, turning null and DBNull into default(T).
 */
using System;
using System.Data;

namespace Jalnerel.General.DbUtils
{
    public static class DbCast
    {
        public static T Cast<T>(Object obj)
        {
            if (obj == null || obj == DBNull.Value)
            {
                return default(T);
            }
            else
            {
                // Not a conversion: a boxed int read as long throws InvalidCastException.
                return (T)obj;
            }
        }

        public static T Cast<T>(IDataRecord record, string name)
        {
            return Cast<T>(record[name]);
        }
    }
}
