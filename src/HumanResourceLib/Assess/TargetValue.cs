/*
 * Reads and writes assessment target values in HR_AssessTargetValue. The type column, with null
 * counted as 0, separates personal records (0) from department records (1). Each query adds a
 * caller-supplied condition fragment, either to a fixed SELECT or through DataSource.Query_Page.
 * SaveValue builds a single SQL batch. That batch updates or inserts the header row. Then, for
 * each library target whose TargetName appears as a key in the input, it updates or inserts the
 * detail row and logs any change. CalTargetValue passes calculation to a stored procedure.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Web;
using COSystemLib;

namespace HumanResourceLib.Assess
{
    /// <summary>
    /// Binds BusinessBase to HR_AssessTargetValue through the constructor, but each method below
    /// still names its tables directly in its own SQL.
    /// </summary>
    public class TargetValue : COSystemLib.BusinessBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TargetValue()
            : base("HR_AssessTargetValue")
        {

        }

        /// <summary>
        /// 查询个人指标管理
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        public System.Data.DataTable Query(string Condition)
        {
            // KindName and YearName are labels built from Kind. Kind 1 is annual and shows Year as
            // is. Kind 2 is quarterly and adds a quarter label for Quarter 1–4. Kind 3 is monthly
            // and treats Year as yyyymm, so 202403 gives 2024 from Year/100 and 3 from Year%100,
            // with no zero-padding. TargetAncestorName comes from the department on the value row,
            // while DepartmentName and AncestorName come from the user's department.
            string strSql = @"SELECT A.*,U.UserName,U.Workdate,D.DepartmentName,D.AncestorName,P.ParamValueName AS BusinessName,E.AncestorName as TargetAncestorName, 
 CASE WHEN A.Kind=1 THEN '年度' WHEN A.Kind=2 THEN '季度' WHEN A.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName 
 FROM HR_AssessTargetValue A WITH(NOLOCK) 
 LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID 
 LEFT JOIN System_Department E WITH(NOLOCK) ON A.DepartmentID=E.DepartmentID 
 LEFT JOIN System_ParamValue P WITH(NOLOCK) ON U.Business=P.ParamValue AND P.ParamTypeID='10400501' 
 WHERE 1=1 and isnull(a.type,0)=0  ";
            // An empty Condition leaves only the type filter. A non-empty one is pasted in as-is
            // after that filter, so it must begin with AND, e.g. " and A.Year=2024".
            if (Condition != "")
            {
                strSql += Condition;
            }
            // Newest rows come first, and A.ID breaks ties between rows with the same CreateTime.
            strSql += " Order By A.CreateTime Desc,A.ID";

            DataTable dt = new DataTable();
            // DataSource.Query fills dt in place, and that same table is returned.
            COSystemLib.DataSource.Query(strSql, null, dt);

            return dt;
        }

        /// <summary>
        /// 查询部门指标管理
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        public System.Data.DataTable QueryForDep(string Condition)
        {
            // Same columns, joins and ordering as Query, but limited to type 1, the department
            // records.
            string strSql = @"SELECT A.*,U.UserName,U.Workdate,D.DepartmentName,D.AncestorName,P.ParamValueName AS BusinessName,E.AncestorName as TargetAncestorName, 
 CASE WHEN A.Kind=1 THEN '年度' WHEN A.Kind=2 THEN '季度' WHEN A.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName 
 FROM HR_AssessTargetValue A WITH(NOLOCK) 
 LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID 
 LEFT JOIN System_Department E WITH(NOLOCK) ON A.DepartmentID=E.DepartmentID 
 LEFT JOIN System_ParamValue P WITH(NOLOCK) ON U.Business=P.ParamValue AND P.ParamTypeID='10400501' 
 WHERE 1=1 and isnull(a.type,0)=1 ";
            if (Condition != "")
            {
                strSql += Condition;
            }
            strSql += " Order By A.CreateTime Desc,A.ID";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);

            return dt;
        }

        /// <summary>
        /// 查询个人指标管理
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <param name="PageSize">每页大小</param>
        /// <param name="PageIndex">当前页数</param>
        /// <returns></returns>
        public System.Data.DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            // Paged variant that passes the column list, FROM clause, ORDER BY and WHERE
            // separately to Query_Page to assemble. Unlike the unpaged Query, it has no
            // TargetAncestorName and no join on A.DepartmentID.
            string field = @" A.*,U.UserName,U.Workdate,D.DepartmentName,D.AncestorName,P.ParamValueName AS BusinessName, 
 CASE WHEN A.Kind=1 THEN '年度' WHEN A.Kind=2 THEN '季度' WHEN A.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName 
";

            string table = @" HR_AssessTargetValue A WITH(NOLOCK)
                    LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID=U.UserID
                    LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID
                    LEFT JOIN System_ParamValue P WITH(NOLOCK) ON U.Business=P.ParamValue AND P.ParamTypeID='10400501'";

            // The type filter is appended to the caller's condition, so a non-empty Condition must
            // begin with AND to join it correctly.
            Condition += " and isnull(a.type,0)=0 ";
            string order = " A.CreateTime Desc,A.ID";
            // reCount is passed by value, so any row count Query_Page works out does not come back
            // through it.
            int reCount = 0;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(table, field, order, Condition, PageSize, PageIndex, reCount, out dt);
            return dt;
        }

        /// <summary>
        /// 查询部门指标管理
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <param name="PageSize">每页大小</param>
        /// <param name="PageIndex">当前页数</param>
        /// <returns></returns>
        public System.Data.DataTable QueryForDep(string Condition, int PageSize, int PageIndex)
        {
            // Department records take their department straight from A.DepartmentID and carry no
            // user columns.
            string field = @" A.*,D.DepartmentName,D.AncestorName, 
 CASE WHEN A.Kind=1 THEN '年度' WHEN A.Kind=2 THEN '季度' WHEN A.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName 
";

            string table = @" HR_AssessTargetValue A WITH(NOLOCK)
                    LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID ";

            Condition += " and isnull(a.type,0)=1 ";
            string order = " A.CreateTime Desc,A.ID";
            int reCount = 0;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(table, field, order, Condition, PageSize, PageIndex, reCount, out dt);
            return dt;
        }

        #region 个人指标明细表
        /// <summary>
        /// 查询员工考核指标值
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        public DataTable QueryTargetValue(string Condition)
        {
            // Reads detail rows with no type filter, so the caller picks personal or department
            // details through Condition, typically by ValueID.
            string strSql = @"SELECT A.* 
 FROM HR_AssessTargetValue_Detail A WITH(NOLOCK) 
 WHERE 1=1 ";
            if (Condition != "")
            {
                strSql += Condition;
            }

            strSql += " Order By A.CreateTime Desc,A.ID";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);

            return dt;
        }

        /// <summary>
        /// 查询员工指标管理（变更记录查询）
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable QueryTargetValueLog(string Condition, int PageSize, int PageIndex)
        {
            // Change-log query where each log row A joins its header B for period labels and user,
            // the library C for TargetName, and E for the user who made the change.
            string field = @" A.*,U.UserName,U.Workdate,D.DepartmentName,D.AncestorName,P.ParamValueName AS BusinessName,B.UserID, 
 CASE WHEN B.Kind=1 THEN '年度' WHEN B.Kind=2 THEN '季度' WHEN B.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN B.Kind=1 THEN CONVERT(VARCHAR(20),B.Year)+'年' 
 WHEN B.Kind=2 THEN CONVERT(VARCHAR(20),B.Year)+'年'+(CASE WHEN B.Quarter=1 THEN '第一季度' 
 WHEN B.Quarter=2 THEN '第二季度'  
 WHEN B.Quarter=3 THEN '第三季度'  
 WHEN B.Quarter=4 THEN '第四季度' END) 
 WHEN B.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,B.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),B.Year%100) + '月' END) AS YearName,C.TargetName,E.UserName As CreateUserName 
";

            string table = @" HR_AssessTargetValue_Detaillog A WITH(NOLOCK) 
 LEFT JOIN HR_AssessTargetValue B WITH(NOLOCK) ON A.ValueID=B.ID 
 LEFT JOIN System_Users U WITH(NOLOCK) ON B.UserID=U.UserID 
 LEFT JOIN HR_AssessTarget_Library C WITH(NOLOCK) ON A.TargetID=c.ID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID 
 LEFT JOIN System_ParamValue P WITH(NOLOCK) ON U.Business=P.ParamValue AND P.ParamTypeID='10400501' 
 LEFT JOIN System_Users E WITH(NOLOCK) ON A.CreateUserID=E.UserID 
";

            // The type filter runs through the header alias B. A log row with no matching header
            // has a null type, which isnull counts as 0, so it appears in the personal list.
            Condition += " and isnull(b.type,0)=0 ";
            string order = " A.CreateTime Desc,A.ID";
            int reCount = 0;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(table, field, order, Condition, PageSize, PageIndex, reCount, out dt);
            return dt;
        }

        /// <summary>
        /// 查询部门指标管理（变更记录查询）
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable QueryTargetValueLogForDep(string Condition, int PageSize, int PageIndex)
        {
            // The department log takes its department from B.DepartmentID rather than from a user.
            string field = @" A.*,D.DepartmentName,D.AncestorName, 
 CASE WHEN B.Kind=1 THEN '年度' WHEN B.Kind=2 THEN '季度' WHEN B.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN B.Kind=1 THEN CONVERT(VARCHAR(20),B.Year)+'年' 
 WHEN B.Kind=2 THEN CONVERT(VARCHAR(20),B.Year)+'年'+(CASE WHEN B.Quarter=1 THEN '第一季度' 
 WHEN B.Quarter=2 THEN '第二季度'  
 WHEN B.Quarter=3 THEN '第三季度'  
 WHEN B.Quarter=4 THEN '第四季度' END) 
 WHEN B.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,B.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),B.Year%100) + '月' END) AS YearName,C.TargetName,E.UserName As CreateUserName 
";

            string table = @" HR_AssessTargetValue_Detaillog A WITH(NOLOCK) 
 LEFT JOIN HR_AssessTargetValue B WITH(NOLOCK) ON A.ValueID=B.ID 
 LEFT JOIN HR_AssessTarget_Library C WITH(NOLOCK) ON A.TargetID=c.ID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON B.DepartmentID=D.DepartmentID 
 LEFT JOIN System_Users E WITH(NOLOCK) ON A.CreateUserID=E.UserID 
";

            Condition += " and isnull(b.type,0)=1";
            string order = " A.CreateTime Desc,A.ID";
            int reCount = 0;

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(table, field, order, Condition, PageSize, PageIndex, reCount, out dt);
            return dt;
        }

        /// <summary>
        /// 保存员工考核指标值
        /// </summary>
        /// <param name="ht">保存数据</param>
        /// <returns></returns>
        public ReturnCode SaveValue(Hashtable ht)
        {
            // Only Kind, Year and Quarter are written to the header row, and ht must hold all
            // three keys. A missing key throws on ToString, and the catch reports it. Any other
            // key in ht is read below as a target value by name.
            Hashtable htTarget = new Hashtable();
            htTarget.Add("Kind", ht["Kind"].ToString());
            htTarget.Add("Year", ht["Year"].ToString());
            htTarget.Add("Quarter", ht["Quarter"].ToString());
            ReturnCode rc = new ReturnCode();
            StringBuilder sql = new StringBuilder();
            try
            {
                long id;
                // A missing ID or an ID of "0" means a new header row. Otherwise @ID is declared
                // in the batch so the detail statements that follow can refer to it.
                if (ht["ID"] != null && PublicFuction.CNullToStr(ht["ID"]) != "0")
                {
                    id = PublicFuction.CNullToInt64(ht["ID"]);
                    sql.Append("Declare @ID bigint ");
                    sql.Append("SELECT @ID=" + id);

                    htTarget.Add("UpdateTime", System.DateTime.Now.ToString());
                    htTarget.Add("UpdateUserId", SystemUsers.UserID.ToString());

                    // GetUpdateSql builds the UPDATE for this ID from htTarget, including the
                    // update audit fields just added.
                    sql.Append(PublicFunction.GetUpdateSql(htTarget, "HR_AssessTargetValue", id));
                }
                else
                {
                    htTarget.Add("UpdateTime", System.DateTime.Now.ToString());
                    htTarget.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    htTarget.Add("CreateTime", System.DateTime.Now.ToString());
                    htTarget.Add("CreateUserID", SystemUsers.UserID.ToString());

                    // A new header row gets the creation audit fields as well as the update ones.
                    sql.Append(PublicFunction.GetInsertSql(htTarget, "HR_AssessTargetValue"));
                }

                // Every target in the library is checked, and an input key equal to a target's
                // TargetName carries that target's FillInfo.
                DataTable dtTarget = new TargetLibrary().Query("");
                if (dtTarget.Rows.Count > 0)
                {
                    for (int i = 0; i < dtTarget.Rows.Count; i++)
                    {
                        string field = dtTarget.Rows[i]["TargetName"].ToString();
                        if (ht[field] != null)
                        {
                            // Single quotes are doubled so the value can sit inside a SQL string
                            // literal, e.g. it's becomes it''s.
                            string fillInfo = ht[field].ToString().Replace("'", "''");

                            // When a detail row already exists for this value and target, the log
                            // insert and the update both sit inside the inner IF. They therefore
                            // run only when FillInfo differs, and saving an unchanged value leaves
                            // the row and its UpdateTime untouched.
                            sql.Append(" IF EXISTS(SELECT 1 FROM HR_AssessTargetValue_Detail WITH(NOLOCK) WHERE ValueID=@ID AND TargetID=" + dtTarget.Rows[i]["ID"].ToString() + ") \n");
                            sql.Append("BEGIN \n");
                            sql.Append("IF EXISTS(SELECT 1 FROM HR_AssessTargetValue_Detail WITH(NOLOCK) WHERE ValueID=@ID AND TargetID=" + dtTarget.Rows[i]["ID"].ToString() + " AND FillInfo <>'" + fillInfo + "') \n");
                            sql.Append("BEGIN \n");
                            sql.Append("INSERT INTO HR_AssessTargetValue_Detaillog(ValueID,TargetID,OldFillInfo,NewFillInfo,CreateTime,CreateUserID) \n");
                            sql.Append("SELECT @ID,'" + dtTarget.Rows[i]["ID"].ToString() + "',FillInfo,'" + fillInfo + "',GETDATE()," + SystemUsers.UserID + " \n");
                            sql.Append("FROM HR_AssessTargetValue_Detail WITH(NOLOCK)  \n");
                            sql.Append("WHERE ValueID=@ID AND TargetID='" + dtTarget.Rows[i]["ID"].ToString() + "' AND FillInfo <>'" + fillInfo + "' \n");

                            sql.Append("UPDATE HR_AssessTargetValue_Detail SET FillInfo='" + fillInfo + "',UpdateTime=GETDATE(),UpdateUserID=" + SystemUsers.UserID + " \n");
                            sql.Append("WHERE ValueID=@ID AND TargetID='" + dtTarget.Rows[i]["ID"].ToString() + "' \n");
                            sql.Append("END \n");
                            sql.Append("END \n");

                            // The ELSE belongs to the outer IF EXISTS, so a new detail row is
                            // created only for a value that is neither empty nor "0". Empty or "0"
                            // input for a target with no existing row writes nothing. A first
                            // entry is logged with 0 as its old value.
                            if (ht[field].ToString() != "" && ht[field].ToString() != "0")
                            {
                                sql.Append("ELSE \n");
                                sql.Append("BEGIN \n");
                                sql.Append("INSERT INTO HR_AssessTargetValue_Detaillog(ValueID,TargetID,OldFillInfo,NewFillInfo,CreateTime,CreateUserID) \n");
                                sql.Append("SELECT @ID,'" + dtTarget.Rows[i]["ID"].ToString() + "',0,'" + fillInfo + "',GETDATE()," + SystemUsers.UserID + " \n");

                                sql.Append("INSERT INTO HR_AssessTargetValue_Detail(ValueID,TargetID,FillInfo,CreateTime,CreateUserID,UpdateTime,UpdateUserID)");
                                sql.Append("SELECT @ID,'" + dtTarget.Rows[i]["ID"].ToString() + "','" + fillInfo + "',GETDATE()," + SystemUsers.UserID + ",GETDATE()," + SystemUsers.UserID + " \n");
                                sql.Append("END \n");
                            }
                        }
                    }
                }

                // The whole batch runs in one Execute call. Any exception raised while building or
                // running it is returned as code -100 with its message rather than thrown.
                if (sql.Length > 0) rc = DataSource.Execute(sql.ToString(), null);
            }
            catch (System.Exception ex)
            {
                rc.Code = -100;
                rc.Summary = ex.Message;
            }
            return rc;
        }
        #endregion

        /// <summary>
        /// 获取月度收费统计历史数据(月收费率与应收欠费率)
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        public DataTable GetChargePayCollectionRateValue(string Condition)
        {
            // Condition is appended after WHERE 1=1 as in the other queries. There is no ORDER BY,
            // so row order is left to the database.
            string strSql = @"SELECT *  
 FROM Wygl_Charge_ChargePayCollectionRate_MonthStatic A WITH(NOLOCK) 
 WHERE 1=1 ";
            if (Condition != "")
            {
                strSql += Condition;
            }

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);

            return dt;
        }

        /// <summary>
        /// 计算指标值
        /// </summary>
        /// <param name="TargetID">指标值ID</param>
        public ReturnCode CalTargetValue(string TargetID)
        {
            ParameterList htpara = new ParameterList();
            // The HR_TargetValueCalc procedure receives the target ID along with the current
            // user's ID, and its ReturnCode is returned unchanged.
            htpara.addParameter("@TargetID", SqlDbType.VarChar, 0, TargetID);
            htpara.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);

            ReturnCode rc = DataSource.RunProc("HR_TargetValueCalc", htpara);
            return rc;
        }
    }
}
