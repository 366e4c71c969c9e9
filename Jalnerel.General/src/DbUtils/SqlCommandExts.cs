/*
 * Runs a SqlCommand and maps its result rows to objects, either through a caller-supplied factory
 * or through a public constructor of the result type that takes an IDataReader. The SelectMany
 * variants read every row into a list before returning. The SelectOne variants read only the first
 * row and return null when there is none. Each reader is disposed before return, but the command
 * and its connection stay with the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Jalnerel.General.DbUtils
{
    public static class SqlCommandExts
    {
        public static int InsertAndGetIdentity(this SqlCommand command)
        {
            // Returns the first column of the first row as an int; a null result becomes 0, while
            // DBNull throws InvalidCastException.
            return Convert.ToInt32(command.ExecuteScalar());
        }

        public static IEnumerable<TResult> SelectMany<TResult>(this SqlCommand command, Func<IDataReader, TResult> createResultFunc)

        {
            List<TResult> results = new List<TResult>();

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The factory receives the live reader on the current row, so it must copy
                    // values out rather than keep the reader.
                    TResult result = createResultFunc.Invoke(reader);
                    results.Add(result);
                }
                return results;
            }
        }

        public static IEnumerable<TResult> SelectMany<TResult>(this SqlCommand command)
        {
            // GetConstructor finds only public instance constructors, e.g. public Foo(IDataReader
            // r).
            var constructor = typeof(TResult).GetConstructor(new Type[] {typeof(IDataReader)});

            if (constructor == null)
            {
                throw new ArgumentException("Specified type does not have valid constructor", nameof(TResult));
            }

            var results = new List<TResult>();

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    TResult result = (TResult)constructor.Invoke(new object[] { reader });
                    results.Add(result);
                }
                return results;
            }
        }

        public static TResult SelectOne<TResult>(this SqlCommand command, Func<IDataReader, TResult> createResultFunc)
            where TResult : class

        {
            using (var reader = command.ExecuteReader())
            {
                // Rows after the first are ignored.
                if (reader.Read())
                {
                    TResult result = createResultFunc.Invoke(reader);
                    return result;
                }
            }
            return null;
        }


        public static TResult SelectOne<TResult>(this SqlCommand command)
            where TResult : class
        {
            var constructor = typeof(TResult).GetConstructor(new Type[] { typeof(IDataReader) });

            if (constructor == null)
            {
                throw new ArgumentException("Specified type does not have valid constructor", nameof(TResult));
            }

            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    TResult result = (TResult)constructor.Invoke(new object[] { reader });
                    return result;
                }
            }
            return null;
        }
    }
}
