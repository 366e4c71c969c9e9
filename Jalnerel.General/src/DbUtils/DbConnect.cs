/*
 * Opens SQL Server connections using a connection string from either a named web configuration
 * entry or a string held in static state. Callers set ConnectionStringSource, plus
 * ConnectionString when it is Provided, before use. Each read of NewConnection then builds and
 * opens a new connection that the caller must dispose.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace Jalnerel.General.DbUtils
{
    public enum ConnectionStringSource
    {
        WebConfiguration, AppConfiguration, Provided
    }

    public static class DbConnect
    {
        public static ConnectionStringSource ConnectionStringSource     { get; set; }
        public static string                 ConnectionString           { get; set; }

        public static SqlConnection NewConnection
        { get { return MakeConnection(ConnectionStringSource); } }

        public static SqlConnection MakeConnection(ConnectionStringSource connectionStringSource)
        {
            return MakeConnection(connectionStringSource, "database");
        }

        public static SqlConnection MakeConnection(ConnectionStringSource connectionStringSource, string connectingStringName)
        {
            string connStr;
            switch (connectionStringSource)
            {
                case ConnectionStringSource.WebConfiguration:
                    // The indexer yields null for an unknown name, so a missing entry throws
                    // NullReferenceException here.
                    connStr = (System.Web.Configuration.WebConfigurationManager.ConnectionStrings[connectingStringName].ConnectionString);
                    break;
                case ConnectionStringSource.Provided:
                    connStr = ConnectionString;
                    break;
                // AppConfiguration and any other value land here.
                default:
                    throw new Exception("Unsupported ConnectionStringSource");
            }
            var connection = new SqlConnection(connStr);
            connection.Open();
            return connection;
        }
    }
}
