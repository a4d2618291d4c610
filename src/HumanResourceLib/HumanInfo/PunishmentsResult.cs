/*
 * Handles punishment results keyed by task and GUID. SaveTemp inserts one hashtable row into
 * HR_PunishmentsResultTemp. SaveAll passes the current user, TaskID and GUID to the
 * HR_PunishmentsResult_Save procedure and returns its result set, and Query reads
 * HR_PunishmentsResult by the same two keys.
 */
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Data;
using System.Collections;
namespace HumanResourceLib.HumanInfo
{
    public class PunishmentsResult : BusinessBase
    {
        public PunishmentsResult() : base("Hr_Punishments") { }
        public DataTable Query(string TaskID, string GUID)
        {
            DataTable InnerTable = new DataTable();
            ParameterList Params = new ParameterList();
            string TableSql = "select A.* FROM HR_PunishmentsResult A with(nolock) \n Where 1=1 \n";
            // Only an empty string skips this filter. Null is not equal to "", so it adds the
            // filter with an empty value and matches only rows whose TaskID is empty; GUID below
            // behaves the same way.
            if (TaskID != "")
            {
                TableSql = TableSql + " AND A.TaskID=@TaskID ";
                Params.addParameter("@TaskID", TaskID ?? "");
            }
            if (GUID != "")
            {
                TableSql = TableSql + " AND A.GUID=@GUID ";
                Params.addParameter("@GUID", GUID ?? "");
            }
            TableSql += " Order by A.ID ";
            DataSource.Query(TableSql, Params, InnerTable);
            return InnerTable;
        }
        /// <summary>
        /// 保存临时表数据
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode SaveTemp(System.Collections.Hashtable ht)
        {
            ReturnCode TempRet = new ReturnCode();
            StringBuilder strSql = new StringBuilder();
            strSql.Append(PublicFunction.GetInsertSql(ht, "HR_PunishmentsResultTemp"));
            TempRet = DataSource.Execute(strSql.ToString(), null);
            // The success message replaces Summary only when Execute reports Code 100; other codes
            // keep the summary Execute returned.
            if (TempRet.Code == 100)
            {
                TempRet.Summary = "保存成功！";
            }
            return TempRet;
        }
        /// <summary>
        /// 全部保存
        /// </summary>
        /// <param name="TaskID"></param>
        /// <param name="GUID"></param>
        /// <returns></returns>
        public DataTable SaveAll(string TaskID, string GUID)
        {
            ParameterList Params = new ParameterList();
            // UserID comes from SystemUsers, not from the caller.
            Params.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);
            Params.addParameter("@TaskID", System.Data.SqlDbType.VarChar, 0, TaskID);
            Params.addParameter("@GUID", System.Data.SqlDbType.VarChar, 0, GUID);
            DataTable RetTable = new DataTable();
            DataSource.RunProc("HR_PunishmentsResult_Save", Params, RetTable);
            return RetTable;
        }
    }
}
