/*
 * Gives callers connections and commands through interfaces over generic DbConnection types or
 * SqlClient types, backed by SQL Server. The generic members cast their arguments to Sql types and
 * delegate to the Sql members. Connections come from DbConnect.NewConnection, so they arrive
 * already open and use the static settings configured there.
 */
using System.Data.Common;
using System.Data.SqlClient;


namespace Jalnerel.General.DbUtils
{
    public interface IDbConnectionProvider
    {
        DbConnection GetConnection();
        DbCommand GetCommand(string cmdText, DbConnection connection);
        DbCommand GetCommand(string cmdText, DbConnection connection, DbTransaction transaction);
    }

    public interface ISqlDbConnectionProvider : IDbConnectionProvider
    {
        SqlConnection GetConnectionSql();
        SqlCommand GetCommandSql(string cmdText, SqlConnection connection);
        SqlCommand GetCommandSql(string cmdText, SqlConnection connection, SqlTransaction transaction);
    }

    public class DbConnectProvider : IDbConnectionProvider, ISqlDbConnectionProvider
    {
        public DbCommand GetCommand(string cmdText, DbConnection connection)
        {
            // Passing a connection that is not a SqlConnection throws InvalidCastException.
            return this.GetCommandSql(cmdText, (SqlConnection)connection);
        }

        public DbCommand GetCommand(string cmdText, DbConnection connection, DbTransaction transaction)
        {            
            // A null transaction casts to null, and the command then runs without a transaction.
            return this.GetCommandSql(cmdText, (SqlConnection)connection, (SqlTransaction)transaction);
        }

        public DbConnection GetConnection()
        {   
            return GetConnectionSql(); 
        }

        public SqlCommand GetCommandSql(string cmdText, SqlConnection connection)
        {
            return new SqlCommand(cmdText, connection);
        }

        public SqlCommand GetCommandSql(string cmdText, SqlConnection connection, SqlTransaction transaction)
        {
            return new SqlCommand(cmdText, connection, transaction);
        }

        public SqlConnection GetConnectionSql()
        {
            // Each call opens a new connection, and the caller must dispose it.
            return DbConnect.NewConnection;
        }
    }
}
