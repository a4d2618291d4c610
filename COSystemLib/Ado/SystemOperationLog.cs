/*
 * Writes operation log rows: the two shorter add overloads pass nulls and 0 to the full one, which
 * stamps each entry with the session user, the request IP and the database server's time.
 */
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 操作日志（表 System_OperationLog），记录当前用户与其 IP
    /// </summary>
    public class SystemOperationLog
    {
        public ReturnCode add(string Summary)
        {
            // The null type fields reach the database as NULL, because addParameter turns null
            // into DBNull.
            return add(Summary, null, null, 0);
        }

        public ReturnCode add(string Summary, string TypeID)
        {
            return add(Summary, TypeID, null, 0);
        }

        /// <summary>
        /// 记日志：TypeID 操作类型，TypeIDName 对象类型（如 UserID），BusinessID 对象编号
        /// </summary>
        public ReturnCode add(string Summary, string TypeID, string TypeIDName, long BusinessID)
        {
            ParameterList pl = new ParameterList();
            // UserID and IP come from the current HTTP context, so outside a request they are 0
            // and an empty string.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            pl.addParameter("@Summary", SqlDbType.NVarChar, 4000, Summary);
            pl.addParameter("@IP", SqlDbType.VarChar, 50, SystemUsers.UserHostAddress);
            pl.addParameter("@TypeID", SqlDbType.VarChar, 50, TypeID);
            pl.addParameter("@TypeIDName", SqlDbType.VarChar, 50, TypeIDName);
            pl.addParameter("@BusinessID", SqlDbType.BigInt, 0, BusinessID);
            // OperatorDate uses GETDATE(), the database clock rather than the web server's.
            return DataSource.Execute("INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP,TypeID,TypeIDName,BusinessID) "
                + "VALUES(@UserID,@Summary,GETDATE(),@IP,@TypeID,@TypeIDName,@BusinessID)", pl);
        }
    }
}
