/*
 * Reads and maintains manual annual-leave deduction records in HR_WorkCheck_YearDeduct and clear
 * records in HR_WorkCheckAutoDeduct. Lookups either bind hashtable entries as parameters or append
 * a caller-supplied condition to a fixed join on user names. Saves go through stored procedures
 * with the session user as @UserID, while Delete runs inline SQL that restores the yearly balance
 * before removing the record.
 */
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Data;
using System.Collections;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 年休假扣除
    /// </summary>
    public class WorkYearYearDeduct : BusinessBase
    {
        public WorkYearYearDeduct()
            : base("HR_WorkCheck_YearDeduct")
        { }

        /// <summary>
        /// 根据年份和员工ID获取年休假扣除记录
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUseDeductByUserID(Hashtable ht)
        {
            // The hashtable is converted to parameters and must supply @Year and @UserID for the
            // WHERE clause.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable tab = new DataTable();
            string strSql = @"Select A.*,U.UserName,U1.UserName AS CreateUserName,U2.UserName AS UpdateUserName,D.DepartmentName,D.AncestorName 
FROM HR_WorkCheck_YearDeduct A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Department D WITH(NOLOCK) On U.DepartmentID=D.DepartmentID 
Left Join System_Users U1 WITH(NOLOCK) On A.CreateUserID=U1.UserID 
Left Join System_Users U2 WITH(NOLOCK) On A.UpdateUserID=U2.UserID 
Where A.CheckYear=@Year 
And A.UserID=@UserID 
Order By A.ID 
";
            DataSource.Query(strSql, pl, tab);
            return tab;
        }

        /// <summary>
        /// 根据条件获取年休假扣除记录
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryUseDeduct(string Condition)
        {
            DataTable tab = new DataTable();
            string strSql = @"Select A.*,U.UserName,U1.UserName AS CreateUserName,U2.UserName AS UpdateUserName 
FROM HR_WorkCheck_YearDeduct A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Users U1 WITH(NOLOCK) On A.CreateUserID=U1.UserID 
Left Join System_Users U2 WITH(NOLOCK) On A.UpdateUserID=U2.UserID 
Where 1=1 
";
            // Condition follows "Where 1=1" and must begin with AND. A null condition passes this
            // check, but concatenating null adds nothing.
            if (Condition != "")
            {
                strSql += Condition;
            }
            // "Order By" is appended directly after the condition, so the condition must end with
            // whitespace.
            strSql += "Order By A.CheckYear \n";
            DataSource.Query(strSql, null, tab);
            return tab;
        }

        /// <summary>
        /// 保存年休假扣除记录
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Add(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // @UserID is taken from the web session, so this only works inside a request with a
            // UserID session value; otherwise ToString throws.
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            ReturnCode ret = DataSource.RunProc("HR_WorkCheckYearDeduct_Save", pl);
            return ret;
        }

        /// <summary>
        /// 删除年休假扣除记录
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(string ID)
        {
            ParameterList pl = new ParameterList();
            // The update runs before the delete because it reads YearDeductDays through the join,
            // and missing values count as 0. Example: LastSum 2, TotalYearDeduct 3 and a 1-day
            // deduction give LastSum 3 and TotalYearDeduct 2.
            string strSql = @"UPDATE A SET LastSum=ISNULL(A.LastSum,0.0) + ISNULL(B.YearDeductDays,0.0), 
  TotalYearDeduct=ISNULL(A.TotalYearDeduct,0.0) - ISNULL(B.YearDeductDays,0.0) 
  FROM HR_WorkCheckYear A 
  LEFT JOIN HR_WorkCheck_YearDeduct B ON A.UserID=B.UserID AND A.CheckYear=B.CheckYear 
  WHERE B.ID=@ID";
            strSql += " Delete from HR_WorkCheck_YearDeduct Where ID=@ID ";
            pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            ReturnCode ret = DataSource.Execute(strSql, pl);
            return ret;
        }

        /// <summary>
        /// 根据年份和用户ID获取年休假清零记录
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUseAutoDeductByUserID(Hashtable ht)
        {
            // ht must also supply @IsYear. Rows with a NULL IsYear match when @IsYear is 0.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable tab = new DataTable();
            string strSql = @"Select A.*,U.UserName,U1.UserName AS CreateUserName,U2.UserName AS UpdateUserName,D.DepartmentName,D.AncestorName 
FROM HR_WorkCheckAutoDeduct A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Department D WITH(NOLOCK) On U.DepartmentID=D.DepartmentID 
Left Join System_Users U1 WITH(NOLOCK) On A.CreateUserID=U1.UserID 
Left Join System_Users U2 WITH(NOLOCK) On A.UpdateUserID=U2.UserID 
Where A.CheckYear=@Year 
And A.UserID=@UserID 
And isnull(A.IsYear,0)=@IsYear 
Order By A.ID 
";
            DataSource.Query(strSql, pl, tab);
            return tab;
        }

        /// <summary>
        /// 根据条件获取年休假清零记录
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryUseAutoDeduct(string Condition)
        {
            DataTable tab = new DataTable();
            string strSql = @"Select A.*,U.UserName,U1.UserName AS CreateUserName,U2.UserName AS UpdateUserName 
FROM HR_WorkCheckAutoDeduct A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Users U1 WITH(NOLOCK) On A.CreateUserID=U1.UserID 
Left Join System_Users U2 WITH(NOLOCK) On A.UpdateUserID=U2.UserID 
Where 1=1 
";
            if (Condition != "")
            {
                strSql += Condition;
            }
            strSql += "Order By A.CheckYear \n";
            DataSource.Query(strSql, null, tab);
            return tab;
        }

        /// <summary>
        /// 删除年休年休清零记录
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode DeleteForAuto(string ID)
        {
            ParameterList pl = new ParameterList();
            // Deleting uses the same procedure as AddForAuto; @IsDel = 1 selects the delete
            // behaviour.
            pl.addParameter("@ID", ID);
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            pl.addParameter("@IsDel", System.Data.SqlDbType.Int, 0, 1);
            ReturnCode ret = DataSource.RunProc("HR_WorkCheckYearAutoClear_Save", pl);
            return ret;
        }

        /// <summary>
        /// 保存年休假清零记录
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode AddForAuto(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // The hashtable fields plus the session user go to the save procedure, with no @IsDel
            // parameter.
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            ReturnCode ret = DataSource.RunProc("HR_WorkCheckYearAutoClear_Save", pl);
            return ret;
        }
    }
}
