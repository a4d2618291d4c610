/*
 * Provides read-only lookups of attendance-related workflow records: leave, field work, card
 * swipes, travel and transfer changes, overtime, shift adjustments and leave detail. Most methods
 * turn a Hashtable into a ParameterList with Hashtable2Pl, add @opUserID for the logged-in user,
 * and run a named stored procedure into a new DataTable. The ForInterface methods do the same but
 * call their own procedures. QueryExistsChange and the paged Query build their SQL here instead,
 * and both join BPMInstTasks in a separately named workflow database.
 */
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
namespace HumanResourceLib.Assess.WorkCheck
{
    public class WorkCheckQingjia : BusinessBase
    {
        /// <summary>
        /// Passes the table name HR_BPM_WorkCheckQingjia to BusinessBase.
        /// </summary>
        public WorkCheckQingjia() : base("HR_BPM_WorkCheckQingjia") { }
        /// <summary>
        /// 查询考勤数据
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Query(Hashtable ht)
        {
            // Each Hashtable entry becomes a procedure parameter. @opUserID is added afterwards to
            // pass the current user to the procedure.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckQingjiaQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 考勤外勤
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryGoOut(Hashtable ht)
        {
            // Same pattern as Query, with HR_BPM_WorkCheckGoOutQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckGoOutQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 查询刷卡记录
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUnualCheck(Hashtable ht)
        {
            // Same pattern, with HR_BPM_WorkCheckUnualQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckUnualQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 查询出差调动记录
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryChange(Hashtable ht)
        {
            // Same pattern, with HR_BPM_WorkCheckChangeQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckChangeQuery", dr, dt);
            return dt;
        }
        public DataTable QueryExistsChange(string UserID, string CheckDate, string WorkCheckType)
        {
            // The workflow database name is read from System_ParamValue (ParamTypeID '100801',
            // ParamValueID 2). It is spliced into dynamic SQL because a database name cannot be a
            // parameter. The three values still travel as sp_executesql parameters. A row comes
            // back only if the user's change with ChangeID equal to WorkCheckType covers CheckDate
            // and its task is in State 'Running', so an empty table means no such change is in
            // progress.
            string Sql = @"DECLARE @BPMDB VARCHAR(MAX) 
 DECLARE @Sql NVARCHAR(MAX) 
 Select @BPMDB=ParamValue From System_ParamValue WITH(NOLOCK) where ParamTypeID='100801' and ParamValueID=2 
 SELECT @Sql='SELECT A.*  
 FROM dbo.HR_BPM_WorkCheckChange A WITH(NOLOCK) 
 INNER JOIN '+@BPMDB+'..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State=''Running'' 
 WHERE A.UserID=@UserID AND A.BeginDate<=@CheckDate AND A.EndDate>=@CheckDate AND A.ChangeID=@WorkCheckType' 
 EXEC sp_executesql @Sql,N'@UserID NVARCHAR(MAX),@CheckDate NVARCHAR(MAX),@WorkCheckType NVARCHAR(MAX)',@UserID,@CheckDate,@WorkCheckType 
";
            ParameterList pl = new ParameterList();
            // Null inputs are sent as empty strings.
            pl.addParameter("@UserID", SqlDbType.NVarChar, 0, UserID ?? "");
            pl.addParameter("@CheckDate", SqlDbType.NVarChar, 0, CheckDate ?? "");
            pl.addParameter("@WorkCheckType", SqlDbType.NVarChar, 0, WorkCheckType ?? "");
            DataTable dt = new DataTable();
            DataSource.Query(Sql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询加班
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryOverTime(Hashtable ht)
        {
            // Same pattern, with HR_BPM_WorkCheckOverTimeQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckOverTimeQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 查询调班
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryWorkClassAdjust(Hashtable ht)
        {
            // Same pattern, with HR_WorkClassAdjustQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_WorkClassAdjustQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 查询考勤数据
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <returns></returns>
        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            string Columns = " hbw.ID,su.UserName,hbw.BeginDate,hbw.EndDate,hw.WorkCheckName,hbw.TaskID,hbw.DepartmentID,hbw.WorkCheckID,hbw.Number,hbw.Remark,hbw.UserID,b.State \n";
            // The workflow database name comes from BPMDBSetting.DBName here, not from
            // System_ParamValue. The LEFT JOINs keep leave rows that have no task, user or type
            // match, with nulls in State, UserName or WorkCheckName.
            string TableName = $@" HR_BPM_WorkCheckQingjia hbw with(nolock) 
 LEFT JOIN {COSystemLib.BPMWorkFlow.BPMDBSetting.DBName}..BPMInstTasks b with(nolock) ON hbw.TaskID = b.TaskID 
 LEFT JOIN System_Users su with(nolock) on hbw.UserID=su.UserID 
 LEFT JOIN HR_WorkCheckType hw with(nolock) on hbw.WorkCheckID=hw.ID 
 ";
            string Column = $@" hbw.CreateDate ";

            int Sort = 1;
            DataTable t;
            // Query_Page receives the table expression, the column list, CreateDate as the sort
            // column, the caller's Condition, the paging values and Sort 1, and returns the page
            // through t.
            DataSource.Query_Page(TableName, Columns, Column, Condition ,PageSize ,PageIndex , Sort, out t);
            return t;
        }
        /// <summary>
        /// 查询请假时间
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryClassNum(Hashtable ht)
        {
            // Same pattern, with HR_WorkClassQingjiaDetail_Query.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_WorkClassQingjiaDetail_Query", dr, dt);
            return dt;
        }
        /// <summary>
        /// 查询考勤数据数据接口
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryForInterface(Hashtable ht)
        {
            // Same pattern, with HR_BPM_InterfaceWorkCheckQingjiaQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_InterfaceWorkCheckQingjiaQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 考勤外勤数据接口
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryGoOutForInterface(Hashtable ht)
        {
            // Same pattern, with HR_BPM_InterfaceWorkCheckGoOutQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_InterfaceWorkCheckGoOutQuery", dr, dt);
            return dt;
        }
        /// <summary>
        /// 查询加班数据接口
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryOverTimeForInterface(Hashtable ht)
        {
            // Same pattern, with HR_BPM_InterfaceWorkCheckOverTimeQuery.
            ParameterList dr = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            dr.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_InterfaceWorkCheckOverTimeQuery", dr, dt);
            return dt;
        }
    }

}
