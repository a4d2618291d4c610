/*
 * Writes an exception record as a row in System_ExceptionLog through DataSource.Execute, stamping
 * the current user's ID and the database server's time.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace COSystemLib.Log
{
    /// <summary>
    /// 把异常写入表 System_ExceptionLog
    /// </summary>
    public class DBLogger : ILogger
    {
        public void LogException(string message, Exception ex)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            pl.addParameter("@Message", SqlDbType.NVarChar, 4000, message);
            // A null exception is stored as an empty string.
            pl.addParameter("@Exception", SqlDbType.NVarChar, -1, ex == null ? string.Empty : ex.ToString());
            DataSource.Execute("INSERT INTO System_ExceptionLog(UserID,Message,Exception,CreateTime) VALUES(@UserID,@Message,@Exception,GETDATE())", pl);
        }
    }
}
