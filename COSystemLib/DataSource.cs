/*
 * Runs SQL text and stored procedures against the database named by the ConnectionString entry.
 * Each public call goes through Run, which opens a fresh connection with Open inside a delegate
 * given to ReturnCode.Of and disposes it when the action returns. CreateCommand builds the command
 * and copies the ParameterList's parameters onto provider parameters, and the Fill overloads read
 * the results into a DataSet or DataTable. No connection or command is kept between calls.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using COSystemLib.Base;

namespace COSystemLib
{
    /// <summary>
    /// 数据访问：连接取自配置文件的连接串 ConnectionString 及其 providerName
    /// </summary>
    public static class DataSource
    {
        /// <summary>
        /// Name of the connectionStrings entry that every public method here passes to Run.
        /// </summary>
        public const string ConnectionName = "ConnectionString";

        private static DbConnection Open(string connectionName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionName];
            // A missing entry fails here with ConfigurationErrorsException, before any connection
            // is created.
            if (settings == null)
                throw new ConfigurationErrorsException("未配置数据库连接串 " + connectionName);
            // An entry without providerName falls back to the SQL Server client factory.
            string provider = string.IsNullOrEmpty(settings.ProviderName) ? "System.Data.SqlClient" : settings.ProviderName;
            DbConnection connection = DbProviderFactories.GetFactory(provider).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            // The connection is returned open, and the caller must dispose it, as Run does.
            connection.Open();
            return connection;
        }

        internal static DbCommand CreateCommand(DbConnection connection, string commandText, CommandType commandType, ParameterList pl)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = commandText;
            command.CommandType = commandType;
            // The timeout is in seconds, so a statement may run for up to ten minutes.
            command.CommandTimeout = 600;
            if (pl != null)
            {
                // Each entry is cast to SqlParameter, so the list must hold only that type; its
                // settings are copied onto a parameter made by the command's own provider.
                foreach (System.Data.SqlClient.SqlParameter p in pl.Parameters)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = p.ParameterName;
                    parameter.DbType = p.DbType;
                    // A size of 0 or -1 is not copied, which leaves the provider's default size.
                    if (p.Size > 0) parameter.Size = p.Size;
                    parameter.Direction = p.Direction;
                    // A null value is sent as DBNull, so the parameter is still passed.
                    parameter.Value = p.Value ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        internal static ReturnCode Run(string connectionName, Func<DbConnection, object> action)
        {
            return ReturnCode.Of(() =>
            {
                // The connection is disposed when action returns or throws, so action must fully
                // consume any reader inside it.
                using (DbConnection connection = Open(connectionName))
                {
                    return action(connection);
                }
            });
        }

        internal static int Fill(DbCommand command, DataSet ds)
        {
            int rows = 0;
            using (DbDataReader reader = command.ExecuteReader())
            {
                do
                {
                    DataTable table = new DataTable();
                    // DataTable.Load reads one result set, moves the reader to the next one and
                    // closes it after the last, so the loop adds one table per result set; result
                    // sets of 3 and 5 rows add two tables and return 8.
                    table.Load(reader);
                    ds.Tables.Add(table);
                    rows += table.Rows.Count;
                } while (!reader.IsClosed);
            }
            return rows;
        }

        internal static int Fill(DbCommand command, DataTable dt)
        {
            using (DbDataReader reader = command.ExecuteReader())
            {
                dt.Load(reader);
            }
            return dt.Rows.Count;
        }

        public static ReturnCode Execute(string strSql)
        {
            return Execute(strSql, null);
        }

        public static ReturnCode Execute(string strSql, ParameterList pl)
        {
            // The affected-row count from ExecuteNonQuery becomes the action's result handed to
            // ReturnCode.Of.
            return Run(ConnectionName, c => CreateCommand(c, strSql, CommandType.Text, pl).ExecuteNonQuery());
        }

        public static ReturnCode Query(string strSql, DataSet ds)
        {
            return Query(strSql, null, ds);
        }

        public static ReturnCode Query(string strSql, ParameterList pl, DataSet ds)
        {
            return Run(ConnectionName, c => Fill(CreateCommand(c, strSql, CommandType.Text, pl), ds));
        }

        public static ReturnCode Query(string strSql, ParameterList pl, DataTable dt)
        {
            return Run(ConnectionName, c => Fill(CreateCommand(c, strSql, CommandType.Text, pl), dt));
        }

        /// <summary>
        /// 分页查询：Condition 以 AND 开头，PageIndex 从 1 开始
        /// </summary>
        public static void Query_Page(string Tables, string Fields, string OrderBy, string Condition,
            int PageSize, int PageIndex, int RecordCount, out DataTable dt)
        {
            // A PageIndex below 1 is treated as 1; PageIndex 3 with PageSize 20 gives first = 41
            // and selects row numbers 41 to 60.
            int first = (Math.Max(PageIndex, 1) - 1) * PageSize + 1;
            string strSql = "SELECT * FROM (SELECT ROW_NUMBER() OVER(ORDER BY " + OrderBy + ") AS RowNumber," + Fields
                + " FROM " + Tables + " WHERE 1=1 " + Condition + ") T WHERE T.RowNumber BETWEEN "
                + first + " AND " + (first + PageSize - 1) + " ORDER BY T.RowNumber";
            dt = new DataTable();
            Query(strSql, null, dt);
        }

        public static ReturnCode RunProc(string procName)
        {
            return RunProc(procName, null);
        }

        public static ReturnCode RunProc(string procName, ParameterList pl)
        {
            return Run(ConnectionName, c => CreateCommand(c, procName, CommandType.StoredProcedure, pl).ExecuteNonQuery());
        }

        public static ReturnCode RunProc(string procName, ParameterList pl, DataSet ds)
        {
            return Run(ConnectionName, c => Fill(CreateCommand(c, procName, CommandType.StoredProcedure, pl), ds));
        }

        public static ReturnCode RunProc(string procName, ParameterList pl, DataTable dt)
        {
            return Run(ConnectionName, c => Fill(CreateCommand(c, procName, CommandType.StoredProcedure, pl), dt));
        }

        /// <summary>
        /// 异步执行存储过程，不等待结果
        /// </summary>
        public static void RunProcAsync(string procName, ParameterList pl)
        {
            // Starts RunProc on a separate task and returns at once, and the ReturnCode it
            // produces is discarded.
            Task.Factory.StartNew(() => RunProc(procName, pl));
        }
    }
}
