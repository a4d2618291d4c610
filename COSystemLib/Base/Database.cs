/*
 * Runs stored procedures, either through DataSource's default connection or on a connection the
 * caller supplies; the second form is wrapped in ReturnCode.Of, so its errors become Code -100.
 */
using System.Data;
using System.Data.Common;

namespace COSystemLib.Base
{
    /// <summary>
    /// 数据库实例：供后台任务执行存储过程，或在给定的连接（如历史库）上执行
    /// </summary>
    public class Database
    {
        public ReturnCode RunProc(string procName, ParameterList pl)
        {
            return DataSource.RunProc(procName, pl);
        }

        public ReturnCode RunProc(DbConnection connection, string procName, ParameterList pl, DataTable dt)
        {
            return ReturnCode.Of(() =>
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                // The using disposes the caller's connection when the call ends, so the connection
                // cannot be reused afterwards.
                using (connection)
                {
                    return DataSource.Fill(DataSource.CreateCommand(connection, procName, CommandType.StoredProcedure, pl), dt);
                }
            });
        }
    }
}
