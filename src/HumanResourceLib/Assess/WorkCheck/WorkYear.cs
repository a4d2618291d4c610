/*
 * Wraps annual-leave data in HR_WorkCheckYear. Most methods turn a Hashtable into a ParameterList,
 * add the operator's ID as @UserID and call a stored procedure. A few build inline SQL instead.
 * The session-based methods read Session["UserID"] through HttpContext.Current, so they need an
 * active web request with that entry set. ResetMore drives Reset once per year over a range.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Collections;
using System.Web;
using Newtonsoft.Json;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// Both the free-SQL Query and the parameterised queries read HR_WorkCheckYear; the base
    /// receives that same table name.
    /// </summary>
    public class WorkYear : BusinessBase
    {
        public WorkYear()
            : base("HR_WorkCheckYear")
        {
        }
        #region 查询本年度各用户休假情况
        /// <summary>
        /// 方法:查询本年度各用户休假情况
        /// 参数:ht-传入查询参数
        /// <para>UserIDsCondition-用户IDs条件</para>
        /// <para>DepartmentCondition-部门条件</para>
        /// <para>RemarkCondition-备注条件</para>
        /// <para>UseDays-使用天数条件,格式:UseDays1,UseDays2</para>
        /// <para>LeftDays-剩余天数条件,格式:LeftDays1,LeftDays2</para>
        /// <para>DeductDays-扣款天数条件,格式:DeductDays1,DeductDays2</para>
        /// <para>EntryDays-入职天数条件,格式:EntryDays1,EntryDays2</para>
        /// 返回:System.Data.DataTable
        /// <para>UserID-用户ID</para>
        /// <para>UserName-用户名</para>
        /// <para>DepartmentName-部门名称</para>
        /// <para>EntryDate-入职日期</para>
        /// <para>UseDays-使用天数</para>
        /// <para>LeftDays-剩余天数</para>
        /// <para>DeductDays-扣款天数</para>
        /// <para>Remark-备注</para>
        /// <para>CheckYear-考核年份</para>
        /// </summary>
        public DataTable QueryYear(System.Collections.Hashtable ht)
        {
            // Caller keys become parameters first, and the operator @UserID is appended after
            // them.
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            // The procedure fills DT; the method adds no filtering or shaping of its own.
            DataSource.RunProc("HR_WorkCheck_QueryYear", PL, DT);
            return DT;
        }
        /// <summary>
        /// 方法:查询本年度各用户休假情况汇总
        /// 参数:ht-传入查询参数
        /// <para>UserIDsCondition-用户IDs条件</para>
        /// <para>DepartmentCondition-部门条件</para>
        /// <para>RemarkCondition-备注条件</para>
        /// <para>UseDays-使用天数条件,格式:UseDays1,UseDays2</para>
        /// <para>LeftDays-剩余天数条件,格式:LeftDays1,LeftDays2</para>
        /// <para>DeductDays-扣款天数条件,格式:DeductDays1,DeductDays2</para>
        /// <para>EntryDays-入职天数条件,格式:EntryDays1,EntryDays2</para>
        /// 返回:System.Data.DataTable
        /// <para>UserID-用户ID</para>
        /// <para>UserName-用户名</para>
        /// <para>DepartmentName-部门名称</para>
        /// <para>EntryDate-入职日期</para>
        /// <para>UseDays-使用天数</para>
        /// <para>LeftDays-剩余天数</para>
        /// <para>DeductDays-扣款天数</para>
        /// <para>Remark-备注</para>
        /// <para>CheckYear-考核年份</para>
        /// </summary>
        public DataTable QueryYearSummary(Hashtable ht)
        {
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            // The parameters are built exactly as in QueryYear; only the procedure differs, and it
            // returns the summary rows.
            DataSource.RunProc("HR_WorkCheck_QueryYearSummary", PL, DT);
            return DT;
        }
        /// <summary>
        /// 方法:查询本年度各用户休假情况汇总(明细)
        /// 参数:ht-传入查询参数
        /// <para>UserIDsCondition-用户IDs条件</para>
        /// <para>DepartmentCondition-部门条件</para>
        /// <para>RemarkCondition-备注条件</para>
        /// <para>UseDays-使用天数条件,格式:UseDays1,UseDays2</para>
        /// <para>LeftDays-剩余天数条件,格式:LeftDays1,LeftDays2</para>
        /// <para>DeductDays-扣款天数条件,格式:DeductDays1,DeductDays2</para>
        /// <para>EntryDays-入职天数条件,格式:EntryDays1,EntryDays2</para>
        /// 返回:System.Data.DataTable
        /// <para>UserID-用户ID</para>
        /// <para>UserName-用户名</para>
        /// <para>DepartmentName-部门名称</para>
        /// <para>EntryDate-入职日期</para>
        /// <para>UseDays-使用天数</para>
        /// <para>LeftDays-剩余天数</para>
        /// <para>DeductDays-扣款天数</para>
        /// <para>Remark-备注</para>
        /// <para>CheckYear-考核年份</para>
        /// </summary>
        public DataTable QueryYearSummaryDetail(Hashtable ht)
        {
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            // The parameters are the same as in QueryYear; this procedure returns the per-user
            // detail behind the summary.
            DataSource.RunProc("HR_WorkCheck_QueryYearSummaryDetail", PL, DT);
            return DT;
        }
        /// <summary>
        /// 方法:查询当年各用户请假情况汇总
        /// 参数:ht-传入查询参数
        /// <para>UserIDsCondition-用户IDs条件</para>
        /// <para>DepartmentCondition-部门条件</para>
        /// <para>RemarkCondition-备注条件</para>
        /// <para>UseDays-使用天数条件,格式:UseDays1,UseDays2</para>
        /// <para>LeftDays-剩余天数条件,格式:LeftDays1,LeftDays2</para>
        /// <para>DeductDays-扣款天数条件,格式:DeductDays1,DeductDays2</para>
        /// <para>EntryDays-入职天数条件,格式:EntryDays1,EntryDays2</para>
        /// 返回:System.Data.DataTable
        /// <para>UserID-用户ID</para>
        /// <para>UserName-用户名</para>
        /// <para>DepartmentName-部门名称</para>
        /// <para>TotalDays-总计天数</para>
        /// <para>SickLeaveDays-病假天数</para>
        /// <para>CompassionateLeaveDays-丧假天数</para>
        /// <para>PrenatalCheckDays-边休产假边退休假天数</para>
        /// <para>PersonalLeaveDays-事假天数</para>
        /// <para>BusinessDays-公出天数</para>
        /// <para>CasualLeaveDays-其他假天数</para>
        /// <para>AbsentDays-旷工天数</para>
        /// <para>EntryDate-入职日期</para>
        /// <para>UseDays-已用天数</para>
        /// <para>LeftDays-剩余年假天数</para>
        /// </summary>
        public DataTable QueryYearSummaryQingjia(Hashtable ht)
        {
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            // The parameters are the same again; this procedure returns leave totals split by
            // leave type.
            DataSource.RunProc("HR_WorkCheck_QueryYearSummaryQingjia", PL, DT);
            return DT;
        }
        #endregion
        #region 根据查询条件查询年假
        /// <summary>
        /// 根据查询条件查询年假
        /// </summary>
        /// <returns>System.Data.DataTable</returns>
        public DataTable Query(String Condition)
        {
            DataTable dt=new DataTable();
            string sql = @"Select A.*,U.UserName From HR_WorkCheckYear A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Where 1=1 
";
            // Condition is appended with no check. A null Condition concatenates as an empty
            // string and so applies no filter.
            sql += Condition;
            // No space comes before "Order", so a non-empty Condition must end in whitespace.
            sql += "Order By A.CheckYear Desc ";
            DataSource.Query(sql, null, dt);
            return dt;
        }
        #endregion

        public DataTable UserAnnualLeave(long UserID, int Year)
        {
            // UserID 7 and year Y give " And A.CheckYear=Y And A.UserID=7 ". The trailing space is
            // what keeps the Order By that Query appends separate.
            string Condition = " And A.CheckYear=" + Year + " And A.UserID=" + UserID + " ";
            return this.Query(Condition);
        }

        #region 添加年假方法
        /// <summary>
        /// 添加年假方法
        /// </summary>
        /// <param name="ht">存储过程参数</param>
        /// <returns>COSystemLib.Base.ReturnCode</returns>
        public ReturnCode Add(System.Collections.Hashtable ht)
        {
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator e = ht.GetEnumerator();
            while (e.MoveNext())
            {
                // Each entry becomes a varchar parameter named by its key, and a null value throws
                // on ToString.
                PL.addParameter(e.Key.ToString(), SqlDbType.VarChar, 99000, e.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            return DataSource.RunProc("HR_WorkCheck_Year_Add", PL);
        }
        #endregion
        #region 设置年假数据方法
        /// <summary>
        /// 设置年假数据方法
        /// </summary>
        public ReturnCode Set(System.Collections.Hashtable ht)
        {
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator e = ht.GetEnumerator();
            while (e.MoveNext())
            {
                PL.addParameter(e.Key.ToString(), SqlDbType.VarChar, 99000, e.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            // The procedure's return code is taken first. Then, if it also selects a row, that
            // row's Code and Summary replace the code and message.
            ReturnCode RC = DataSource.RunProc("HR_WorkCheck_Year_Set", PL, DT);
            
            if (DT.Rows.Count > 0)
            {
                RC.Code =PublicFuction.CNullToInt(DT.Rows[0]["Code"]);
                RC.Summary = DT.Rows[0]["Summary"].ToString();
                return RC;
            }
            return RC;
        }   		
                #endregion 
        #region 年假重算方法
        /// <summary>
        /// 年假重算方法
        /// </summary>
        public ReturnCode Reset(System.Collections.Hashtable ht)
        {
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator e = ht.GetEnumerator();
            while (e.MoveNext())
            {
                PL.addParameter(e.Key.ToString(), SqlDbType.VarChar, 99000, e.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            // The parameters are built the same way as in Add, against the reset procedure.
            return DataSource.RunProc("HR_WorkCheck_Year_Reset", PL);
        }

        /// <summary>
        /// 年假重算方法(从指定月份所在年份起逐年重算，直到系统重算年份参数指定的年份)
        /// </summary>
        public ReturnCode ResetMore(String Month, String Users)
        {
            // The value of parameter 10401505 is the last year to recompute. A value of 0 narrows
            // the range to the starting year only.
            int toYear = PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10401505", "3"));    //系统重算年份参数
            // Month must look like "yyyy-MM", because "-01" is appended to parse it into a date
            // and only its year is used.
            int Year = PublicFuction.CNullToDate(Month + "-01").Year;
            if (toYear == 0)
            {
                toYear = Year;
            }
            ReturnCode returnCode = new ReturnCode();
            // Starting at year Y with toYear Y+2, Reset runs for Y, Y+1 and Y+2. If toYear is
            // below Y, it never runs and a new ReturnCode is returned. The loop does not stop on
            // an earlier result, and only the last year's code comes back.
            while (Year <= toYear)
            {
                Hashtable htCheck = new Hashtable();
                htCheck.Add("@Year", Year);
                htCheck.Add("@Users", Users);
                returnCode = Reset(htCheck);
                Year++;
            }
            return returnCode;
        }
        #endregion
        #region 查询方法
        /// <summary>
        /// 查询方法
        /// </summary>
        /// <returns></returns>
        public DataTable Query(System.Collections.Hashtable ht)
        {
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            // This returns a single table from the total procedure.
            DataSource.RunProc("HR_WorkCheck_Year_Query_Total", PL, DT);
            return DT;
        }
        /// <summary>
        /// 查询方法new
        /// </summary>
        /// <returns></returns>
        public DataSet QueryNew(System.Collections.Hashtable ht)
        {
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataSet DS = new DataSet();
            // A DataSet is filled, so every result set the procedure selects is kept.
            DataSource.RunProc("HR_WorkCheck_Year_Query", PL, DS);
            return DS;
        }
        /// <summary>
        /// 方法:根据用户ID查询年假明细
        /// 参数:UserID-用户ID
        /// 返回:System.Data.DataTable
        /// </summary>
        public DataTable QueryDetail(System.Collections.Hashtable ht)
        {
            //------查询参数------
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();

            // ht must yield an @UserID parameter, because no operator ID is added here and it
            // filters the rows. Years come back latest first.
            string Condition = @"Select A.*,U.UserName From HR_WorkCheckYear A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Where A.UserID=@UserID 
Order By A.CheckYear Desc ";
            DataSource.Query(Condition, PL, DT);
            return DT;
        }

        /// <summary>
        /// 方法:根据用户ID查询年假使用明细
        /// 参数:UserID-用户ID,Year-年份
        /// 返回:System.Data.DataTable
        /// </summary>
        public DataTable QueryUseDetail(System.Collections.Hashtable ht)
        {
            string type = "";
            // @type is taken out of ht before the conversion so that it is not passed as a SQL
            // parameter. This also changes the caller's Hashtable.
            if (ht.Contains("@type"))
            {
                type = ht["@type"].ToString();
                ht.Remove("@type");
            }
            string Condition = "";
            // Types 2 to 8 each select one flag on the check type. Any other value, including a
            // missing @type, falls back to IsYear=1.
            if (type == "2")
            {
                Condition = " And W.ExchangingHolidayType=1 \n";
            }
            else if (type == "3")
            {
                Condition = " And W.ExchangingHolidayType=2 \n";
            }
            else if (type == "4")
            {
                Condition = " And W.IsRecord=2 \n";
            }
            else if (type == "5")
            {
                Condition = " And W.SickLeave=1 \n";
            }
            else if (type == "6")
            {
                Condition = " And W.CasualLeave=1 \n";
            }
            else if (type == "7")
            {
                Condition = " And W.IsParentalLeave=1 \n";
            }
            else if (type == "8")
            {
                Condition = " And W.IsPaternityLeave=1 \n";
            }
            else
            {
                Condition = " And W.IsYear=1 \n";
            }
            //------查询参数------
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();

            // For year Y, close months run from Y*100 to Y*100+12, matching yyyyMM codes. Each
            // record counts HourNumber, else Number, else 0, and the sums are grouped per close
            // month.
            string sql = @"Select U.UserName,A.UserID,W.WorkCheckName,M.CloseMonth,Sum(Isnull(IsNull(A.HourNumber,A.Number),0.0)) UseSum From HR_WorkCheck A WITH(NOLOCK) 
Left Join HR_WorkCheckType W WITH(NOLOCK) On A.WorkCheckType=W.ID 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join HR_MonthClosing M WITH(NOLOCK) On A.CheckDate>=M.BeginDate And A.CheckDate<=M.EndDate 
Where M.CloseMonth>=@Year*100 And M.CloseMonth<=(@Year*100+12) 
And A.UserID=@UserID 
" + Condition + @"Group By A.UserID,U.UserName,W.WorkCheckName,M.CloseMonth 
Order By M.CloseMonth Desc 
";           
            DataSource.Query(sql, PL, DT);
            return DT;
        }
        /// <summary>
        /// 方法:获取清除年假的用户
        /// 参数:UserIDs-用户IDs,UserNames-用户姓名,Year-年份,UseDays-使用天数,DepartmentIDs-部门IDs,EntryDays-入职年限
        /// 返回:
        /// </summary>        
        public DataTable QueryClearUser(System.Collections.Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // The operator ID here comes from SystemUsers.UserID, not from the session.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable DT = new DataTable();
            DataSource.RunProc("HR_WorkCheck_Year_QueryClearUser", pl, DT);
            return DT;
        }
        #endregion
    }
}
