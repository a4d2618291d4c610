/*
 * Reads and writes welfare base items (HR_SalaryWell), each user's amount per item
 * (HR_SalaryUserWell), the change log of those amounts, and a wide per-user table
 * HR_SalaryTotalWelfare that holds one Money column per item, named after the item. Query methods
 * build SQL text by appending the caller's condition after "Where 1=1". Most of them limit users
 * to the departments the current operator has rights for, and also to the operator's businesses
 * when system parameter 10402004 converts to 1. Write methods collect a whole T-SQL batch in a
 * StringBuilder and send it in one call. An amount change therefore writes a log row, updates the
 * per-user row and then copies the amount into the item's named column through dynamic SQL. Save
 * keeps the wide tables' columns in step with item names, and Del drops the column along with the
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;



namespace HumanResourceLib.Salary
{
    /// <summary>
    /// Business object built on BusinessBase with table name "HR_Welfare". The findBySid, add,
    /// update and delete members work through the base class's TableName, Parameters and submit.
    /// The other members name their HR_Salary* tables directly in SQL and run it through
    /// DataSource.
    /// </summary>
    public class Welfare : COSystemLib.BusinessBase
    {
        public Welfare()
            : base("HR_Welfare")
        {

        }

        /// <summary>
        /// Returns every HR_SalaryWell item, newest ID first. Condition is pasted right after
        /// "Where 1=1", so it must start with a connector such as " And A.Status=1". A null or
        /// empty condition returns all rows.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string sql = @"Select A.* From HR_SalaryWell A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            // The Order By is added after the condition, so the condition itself must not contain
            // an Order By clause.
            sql += " Order By A.ID Desc \n";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Unpaged user list for welfare editing. Users are inner-joined to
        /// System_UserDepartmentRight for the operator, so users in departments the operator has no
        /// right to are dropped. Which columns are returned depends on whether the operator holds
        /// menu right 1040052010.
        /// </summary>
        public DataTable QueryUser(string condition)
        {
            // {0} becomes the operator's UserID. {1} becomes either an inner join to
            // System_UserBusinessRight or nothing, chosen by parameter 10402004 (default "1")
            // converting to 1. W (HR_SalaryTotalWelfare) is joined but none of its columns are
            // selected, so only the caller's condition can use it.
            string fromStr = string.Format(@" System_Users A WITH(NOLOCK)
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID={0} And DR.DepartmentID=D.DepartmentID 
                {1} 
                Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30'
                left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
                left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27'
                left join system_paramvalue s WITH(NOLOCK) on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 
                left join system_paramvalue m WITH(NOLOCK) on a.userType = m.paramvalue and m.paramtypeid = '10405009'
                left join system_paramvalue n WITH(NOLOCK) on a.workType = n.paramvalue and n.paramtypeid = '28'
                Left Join HR_SalaryTotalWelfare W WITH(NOLOCK) On A.UserID=W.UserID 
                 ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "");
            string selectStr = "";
            // Any role of the operator that holds menu right 1040052010 produces a row. One row is
            // enough to unlock the full, unmasked columns.
            string isTrue = @"select * from System_RoleRight sr with(nolock) 
                              inner join System_RoleUser su with(nolock) on sr.RoleID=su.RoleID  
                              where sr.MenuID='1040052010' and su.UserID=" + COSystemLib.Ado.SystemUsers.UserID;

            DataTable dtTrue = new DataTable();
            DataSource.Query(isTrue, null, dtTrue);
            if (dtTrue.Rows.Count > 0)
            {
                // Unmasked columns. Name and Idcard repeat UserName and PostTitle, so both
                // branches return the same column names to the caller. StatusName maps UserStatus
                // '0', '1' and '2' to labels; any other code gives NULL. isDifficultyName uses the
                // lookup text only for codes 1 to 3.
                selectStr = @"A.UserName AS Name, A.PostTitle AS Idcard,A.UserID,A.UserName,A.Workdate,A.Post,A.Business,A.SalaryLevel,
                A.GradeLevel,A.DepartmentID,A.BeginWorkDate,A.Children,A.CertificateName,A.IsDifficulty,A.PostTitle,
                D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,
                 CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName,                
                 m.ParamValueName as userTypeName,n.ParamValueName AS WorkTypeName,d.OrderStr,P.OrderId,f.OrderID,g.OrderID ";
            }
            else
            {
                // Masked columns. A two-character name keeps its first character plus '*' ("AB"
                // becomes "A*"); any other length keeps two characters plus '*' ("ABCD" becomes
                // "AB*"). PostTitle keeps its first and last four characters around six asterisks,
                // so an 18-character value becomes 14 characters. A value shorter than four, such
                // as "AB", becomes "AB******AB". Here UserName itself is masked too.
                selectStr = @"CASE WHEN LEN(A.UserName)=2 THEN LEFT(A.UserName,1) + '*' ELSE LEFT(A.UserName,2) +'*' END AS Name, LEFT(A.PostTitle,4) + '******' + RIGHT(A.PostTitle,4) AS Idcard,
                A.UserID,CASE WHEN LEN(A.UserName)=2 THEN LEFT(A.UserName,1) + '*' ELSE LEFT(A.UserName,2) +'*' END AS UserName,A.Workdate,A.Post,A.Business,A.SalaryLevel,
                A.GradeLevel,A.DepartmentID,A.BeginWorkDate,A.Children,A.CertificateName,A.IsDifficulty,LEFT(A.PostTitle,4) + '******' + RIGHT(A.PostTitle,4) AS PostTitle,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,
                 CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName,                
                 m.ParamValueName as userTypeName,n.ParamValueName AS WorkTypeName,d.OrderStr,P.OrderId,f.OrderID,g.OrderID ";
            }
            // FindUsers.OrderByType is static state shared with other code. A value of 1 sorts by
            // the user's own OrderID first; any other value sorts by department order first. Both
            // orders end with the work date.
            string orderBy = HumanResourceLib.HumanInfo.FindUsers.OrderByType == 1 ? "A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate" : "d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";
            DataTable dt = new DataTable();
            // The condition lands after "Where 1=1", so it must begin with "And" and may use any
            // alias declared in fromStr (A, D, DR, UB, P, f, g, s, m, n, W).
            string sql = string.Format("Select {0} From {1} Where 1=1 {2} Order by {3} Asc", selectStr, fromStr, condition, orderBy);
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Menu-scoped variant. Department rights come from the table function
        /// F_GetUserDeparetmentRight, called with the menu ID and the operator's ID, instead of
        /// System_UserDepartmentRight. It adds the grade-level (o) and salary-type (q) lookups and
        /// SalaryWellRemark. The unmasking right checked here is 1040200301.
        /// </summary>
        public DataTable QueryUser(string condition, string MenuID)//根据菜单ID查询
        {
            // The menu ID passes through SqlString, which doubles single quotes, before it is
            // placed between the quotes of the function call.
            string fromStr = string.Format(@" System_Users A WITH(NOLOCK)
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join F_GetUserDeparetmentRight('" + SqlString(MenuID) + "',{0}) DR ON DR.DepartmentID=D.DepartmentID \r\n"
                + @"
                {1}
                Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30'
                left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
                left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27'
                left join system_paramvalue s WITH(NOLOCK) on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 
                left join system_paramvalue m WITH(NOLOCK) on a.userType = m.paramvalue and m.paramtypeid = '10405009'
                left join system_paramvalue n WITH(NOLOCK) on a.workType = n.paramvalue and n.paramtypeid = '28'
                left join system_paramvalue o WITH(NOLOCK) on a.GradeLevel = o.paramvalue and o.paramtypeid = '1040051170' 
                left join system_paramvalue q WITH(NOLOCK) on a.SalryType = q.paramvalue and q.paramtypeid = '1040051555' 
                Left Join HR_SalaryTotalWelfare W WITH(NOLOCK) On A.UserID=W.UserID 
                 ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "");
            string selectStr = "";
            string isTrue = @"select * from System_RoleRight sr with(nolock) 
                              inner join System_RoleUser su with(nolock) on sr.RoleID=su.RoleID  
                              where sr.MenuID='1040200301' and su.UserID=" + COSystemLib.Ado.SystemUsers.UserID;

            DataTable dtTrue = new DataTable();
            DataSource.Query(isTrue, null, dtTrue);
            if (dtTrue.Rows.Count > 0)
            {
                // Unmasked branch: this is the only branch of this overload that returns
                // GradeLevelName.
                selectStr = @"A.UserName AS Name, A.PostTitle AS Idcard,A.UserID,A.UserName,A.Workdate,A.Post,A.Business,A.SalaryLevel,
                A.GradeLevel,A.DepartmentID,A.BeginWorkDate,A.Children,A.CertificateName,A.IsDifficulty,A.PostTitle,A.SalaryWellRemark,
                D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,
                 CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName, o.ParamValueName As GradeLevelName,
                q.ParamValueName As SalryTypeName,
                 m.ParamValueName as userTypeName,n.ParamValueName AS WorkTypeName,d.OrderStr,P.OrderId,f.OrderID,g.OrderID ";
            }
            else
            {
                // Masked branch: only PostTitle and Idcard are masked here, while Name and
                // UserName stay in full. GradeLevelName is not selected in this branch, so callers
                // must not read it unconditionally.
                selectStr = @" A.UserName  AS Name, LEFT(A.PostTitle,4) + '******' + RIGHT(A.PostTitle,4) AS Idcard,
                A.UserID,A.UserName,A.Workdate,A.Post,A.Business,A.SalaryLevel,
                A.GradeLevel,A.DepartmentID,A.BeginWorkDate,A.Children,A.CertificateName,A.IsDifficulty,LEFT(A.PostTitle,4) + '******' + RIGHT(A.PostTitle,4) AS PostTitle,A.SalaryWellRemark,
                D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,
                 CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName,q.ParamValueName As SalryTypeName,            
                 m.ParamValueName as userTypeName,n.ParamValueName AS WorkTypeName,d.OrderStr,P.OrderId,f.OrderID,g.OrderID ";
            }
            string orderBy = HumanResourceLib.HumanInfo.FindUsers.OrderByType == 1 ? "A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate" : "d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";

            DataTable dt = new DataTable();
            string sql = string.Format("Select {0} From {1} Where 1=1 {2} Order by {3} Asc", selectStr, fromStr, condition, orderBy);
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询(分页)
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable QueryUser(string condition, int PageSize, int PageIndex)
        {
            // Paged list with the same department and business scope as the unpaged overload but
            // no role check, so names and PostTitle are always returned unmasked. Query_Page
            // receives the FROM body without the word From and the column list without Select,
            // which is why fromStr starts straight with a table name.
            string fromStr = string.Format(@" System_Users A WITH(NOLOCK)
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID={0} And DR.DepartmentID=D.DepartmentID 
                {1}    
                Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30'
                left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
                left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27'
                left join system_paramvalue s WITH(NOLOCK) on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 
                left join system_paramvalue m  WITH(NOLOCK) on a.userType = m.paramvalue and m.paramtypeid = '10405009'
                left join system_paramvalue n WITH(NOLOCK) on a.workType = n.paramvalue and n.paramtypeid = '28'
                Left Join HR_SalaryTotalWelfare W WITH(NOLOCK) On A.UserID=W.UserID 
                ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "");
            // The paged select omits the sort-key columns (d.OrderStr and the others) that the
            // unpaged versions add, but orderBy can still name them because they come from joined
            // tables.
            string selectStr = @"A.UserName AS Name, A.PostTitle AS Idcard,A.UserID,A.UserName,A.Workdate,A.Post,A.Business,A.SalaryLevel,
                A.GradeLevel,A.DepartmentID,A.BeginWorkDate,A.Children,A.CertificateName,A.IsDifficulty,A.PostTitle,
                D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,
                CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName,m.ParamValueName as userTypeName,
                n.ParamValueName AS WorkTypeName";
            string orderBy = HumanResourceLib.HumanInfo.FindUsers.OrderByType == 1 ? "A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate" : "d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";
            DataTable dt = new DataTable();
            // Paging is done by DataSource.Query_Page from the page size and the page index. The
            // result comes back through the out parameter, and the ReturnCode it produces is not
            // kept.
            DataSource.Query_Page(fromStr, selectStr, orderBy, condition, PageSize, PageIndex,1, out dt);
            return dt;
        }

        public DataTable QueryUser(string condition, int PageSize, int PageIndex, string MenuID)
        {
            // Paged, menu-scoped variant. It selects A.* plus lookup names, so every System_Users
            // column, including PostTitle, comes back unmasked.
            string fromStr = string.Format(@" System_Users A WITH(NOLOCK)
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join  F_GetUserDeparetmentRight('" + SqlString(MenuID) + "',{0}) DR ON DR.DepartmentID=D.DepartmentID \r\n" + @"
                {1} 
                Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30'
                left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
                left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27'
                left join system_paramvalue s WITH(NOLOCK) on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 
                left join system_paramvalue m WITH(NOLOCK) on a.userType = m.paramvalue and m.paramtypeid = '10405009'
                left join system_paramvalue n WITH(NOLOCK) on a.workType = n.paramvalue and n.paramtypeid = '28'
                left join system_paramvalue o WITH(NOLOCK) on a.GradeLevel = o.paramvalue and o.paramtypeid = '1040051170' 
                left join system_paramvalue q WITH(NOLOCK) on a.SalryType = q.paramvalue and q.paramtypeid = '1040051555' 
                Left Join HR_SalaryTotalWelfare W WITH(NOLOCK) On A.UserID=W.UserID 
                 ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "");
            string selectStr = @"A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,
                 CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                 case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName,m.ParamValueName as userTypeName,o.ParamValueName as GradeLevelName,
                 n.ParamValueName AS WorkTypeName,q.ParamValueName As SalryTypeName ";
            string orderBy = HumanResourceLib.HumanInfo.FindUsers.OrderByType == 1 ? "A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate" : "d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";
            DataTable dt = new DataTable();
            DataSource.Query_Page(fromStr, selectStr, orderBy, condition, PageSize, PageIndex, 1, out dt);
            return dt;
        }

        /// <summary>
        /// 调整操作日志
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryUserWellLog(string Condition)
        {
            // Adjustment log with user, department, item, creator and updater names. IsLast is 1
            // only when no log row with a higher ID exists for the same user and item. For
            // example, rows 5, 9 and 12 for one user and item give IsLast 0, 0 and 1. Inside the
            // EXISTS, M names the inner log table, not the updater join. Users outside the
            // operator's departments are left out by the inner join on U.DepartmentID.
            string sql = @"Select A.*,
U.UserName,C.UserName CreateUserName,D.DepartmentName,D.AncestorName,D.DepartmentID,W.WellName,M.UserName UpdateUserName, CASE WHEN EXISTS(SELECT 1 FROM HR_SalaryUserWellLog M WITH(NOLOCK) 
            WHERE m.UserID=A.UserID AND M.WellID=A.WellID AND A.ID <M.ID) THEN 0 
        ELSE 1 END AS IsLast 
 From HR_SalaryUserWellLog A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + @" And DR.DepartmentID=U.DepartmentID 
" + (PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? "Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=" + COSystemLib.Ado.SystemUsers.UserID + " And UB.BusinessID=U.Business \n" : "") + @"
 Left Join System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID 
Left Join HR_SalaryWell W WITH(NOLOCK) ON A.WellID=W.ID 
Left Join System_Users C WITH(NOLOCK) ON A.CreateUserID=C.UserID 
Left Join System_Users M WITH(NOLOCK) ON A.UpdateUserID=M.UserID 
 Where 1=1 
";
            // Condition follows "Where 1=1" and must start with "And". It may use the aliases A,
            // U, D, W, C and M.
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += " Order By A.ID Desc \n";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Paged form of the adjustment log with the same joins and IsLast flag. The FROM body,
        /// column list and sort key are passed to Query_Page separately.
        /// </summary>
        public DataTable QueryUserWellLog(string Condition, int PageSize, int PageIndex)
        {
            string sql = @" HR_SalaryUserWellLog A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + @" And DR.DepartmentID=U.DepartmentID 
" + (PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? "Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=" + COSystemLib.Ado.SystemUsers.UserID + " And UB.BusinessID=U.Business \n" : "") + @"
 Left Join System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID 
Left Join HR_SalaryWell W WITH(NOLOCK) ON A.WellID=W.ID 
Left Join System_Users C WITH(NOLOCK) ON A.CreateUserID=C.UserID 
Left Join System_Users M WITH(NOLOCK) ON A.UpdateUserID=M.UserID 
";
            string strSelect = @"A.*,
U.UserName,C.UserName CreateUserName,D.DepartmentName,D.AncestorName,D.DepartmentID,W.WellName,M.UserName UpdateUserName, CASE WHEN EXISTS(SELECT 1 FROM HR_SalaryUserWellLog M WITH(NOLOCK) 
            WHERE m.UserID=A.UserID AND M.WellID=A.WellID AND A.ID <M.ID) THEN 0 
        ELSE 1 END AS IsLast 
";
            // Sort key passed to Query_Page. The direction applied is left to Query_Page, unlike
            // the explicit Desc in the unpaged version.
            string strOrderBy = @" A.ID 
";
            DataTable dt = new DataTable();
            DataSource.Query_Page(sql, strSelect, strOrderBy, Condition, PageSize, PageIndex, 1, out dt); 
            return dt;
        }

        /// <summary>
        /// 项目顺序
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryOrderBy(string Condition)
        {
            // Items with Status=1, in display order. ID breaks ties between equal OrderID values,
            // so the order stays stable.
            string sql = @"Select A.* From HR_SalaryWell A WITH(NOLOCK) 
 Where A.Status=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 项目顺序All
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryOrderByAll(string Condition)
        {
            // Same ordering as QueryOrderBy, but items of every status are included.
            string sql = @"Select A.* From HR_SalaryWell A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 用户有权限的项目
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryUserRightOrderBy(string Condition)
        {
            // Active items the operator has been granted in HR_SalaryUserWellRight. The operator
            // ID is sent as a BigInt parameter, while Condition is still pasted as text after the
            // Status filter.
            string sql = @"Select A.* From HR_SalaryWell A WITH(NOLOCK) 
Inner Join HR_SalaryUserWellRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.WellID=A.ID 
 Where A.Status=1  
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID",SqlDbType.BigInt,0,SystemUsers.UserID);
            DataSource.Query(sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 用户所有有权限的项目(所有项目)
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryUserRightOrderByAll(string Condition)
        {
            // Every granted item, whatever its status, in the same order.
            string sql = @"Select A.* From HR_SalaryWell A WITH(NOLOCK) 
Inner Join HR_SalaryUserWellRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.WellID=A.ID 
 Where 1=1  
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.Query(sql, pl , dt);
            return dt;
        }

        /// <summary>
        /// 用户福利信息
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserWell(string Condition)
        {
            // Per-user amount rows. B (HR_SalaryWell) is joined only so Condition can filter on
            // item fields; just A's columns are returned. There is no Order By, so row order is
            // not defined.
            string sql = @"Select A.* From HR_SalaryUserWell A WITH(NOLOCK) 
               Left join HR_SalaryWell B WITH(NOLOCK) ON B.ID=A.WellID 
               Where 1=1 ";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 用户福利信息--历史
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserWellWithMonth(string Condition)
        {
            // Same query against the monthly snapshot table HR_SalaryUserWellForMonth.
            string sql = @"Select A.* From HR_SalaryUserWellForMonth A WITH(NOLOCK) 
               Left join HR_SalaryWell B WITH(NOLOCK) ON B.ID=A.WellID 
               Where 1=1 ";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 基数历史数据
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode CreateUserWellWithMonth(Hashtable ht)
        {
            // Adds the operator's ID as @UserID to the caller's hashtable, which is changed in
            // place, then runs procedure HR_SalaryUserWellForMonthUpdate. Hashtable.Add throws if
            // "@UserID" is already a key, so callers must not supply it.
            ReturnCode rc = new ReturnCode();
            ht.Add("@UserID",  COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();
            rc = DataSource.RunProc("HR_SalaryUserWellForMonthUpdate", pl, DT);
            return rc;
        }

        /// <summary>
        /// 用户福利信息
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserWellWithWellName(string Condition)
        {
            // Same rows as UserWell plus the item's WellName.
            string sql = @"Select A.*,B.WellName From HR_SalaryUserWell A WITH(NOLOCK) 
               Left join HR_SalaryWell B WITH(NOLOCK) ON B.ID=A.WellID 
               Where 1=1 ";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 获取用户基数金额
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserWellQuery(string Condition,string MenuID)
        {
            // Two-step query. sql1 picks the UserIDs visible to the operator under the menu's
            // department rights, and the outer query returns their HR_SalaryUserWell rows through
            // IN(...). Condition is placed inside sql1's Where, so its aliases refer to
            // System_Users A, D, W and UB, not to the outer query's A.
            string sql1 = string.Format(@"Select A.UserID FROM System_Users A WITH(NOLOCK)
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join F_GetUserDeparetmentRight('" + SqlString(MenuID) + "',{0}) DR ON DR.DepartmentID=D.DepartmentID \r\n" + @"
                {1}
                Left Join HR_SalaryTotalWelfare W WITH(NOLOCK) On A.UserID=W.UserID 
                Where 1=1 {2}
                 ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "",
                Condition);
            string sql = @"Select A.* From HR_SalaryUserWell A WITH(NOLOCK) 
               Left join HR_SalaryWell B WITH(NOLOCK) ON B.ID=A.WellID 
               Where 1=1 AND A.UserID IN("+sql1+")";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 获取用户基数金额New
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserWellQueryNew(string Condition, string MenuID)
        {
            // Returns wide rows from HR_SalaryTotalWelfare: one row per user, one column per item.
            // A is left-joined, but the inner join on D.DepartmentID still drops totals whose user
            // or department is missing, because DR cannot match a NULL department.
            string sql = string.Format(@"Select W.* FROM HR_SalaryTotalWelfare W WITH(NOLOCK)
                Left Join System_Users A WITH(NOLOCK) On A.UserID=W.UserID 
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join F_GetUserDeparetmentRight('" + SqlString(MenuID) + "',{0}) DR ON DR.DepartmentID=D.DepartmentID \r\n" + @"
                {1}
                Where 1=1 {2}
                 ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "",
                Condition);
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 获取用户基数金额--历史
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserWellQueryNewForMonth(string Condition, string MenuID)
        {
            // Same scope and shape against HR_SalaryTotalWelfareHistory. That table also has a
            // CloseMonth column (UserSave writes it), so Condition can pick a month.
            string sql = string.Format(@"Select W.* FROM HR_SalaryTotalWelfareHistory W WITH(NOLOCK)
                Left Join System_Users A WITH(NOLOCK) On A.UserID=W.UserID 
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join F_GetUserDeparetmentRight('" + SqlString(MenuID) + "',{0}) DR ON DR.DepartmentID=D.DepartmentID \r\n" + @"
                {1}
                Where 1=1 {2}
                 ", COSystemLib.Ado.SystemUsers.UserID,
                PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? string.Format("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ", COSystemLib.Ado.SystemUsers.UserID) : "",
                Condition);
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 福利金额
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserTotal(string Condition)
        {
            // Reads current wide totals with no department or business scoping; Condition alone
            // limits the rows.
            string sql = @"Select A.* From HR_SalaryTotalWelfare A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 用户基数表--历史
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable UserTotalForMonth(string Condition)
        {
            // Reads historical wide totals with no scoping; Condition alone limits the rows.
            string sql = @"Select A.* From HR_SalaryTotalWelfareHistory A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 更新/新增基数设置
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            // Inserts or updates an item and keeps the item's Money column in both wide tables in
            // step with its name. On success rc.Code is the item ID, returned by the batch's last
            // SELECT. On any exception it is -100 with the message.
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // @OldWellName and @OldHistoryWellName stay NULL for a new item, which sends the
            // column step below to its add-column branch.
            sb.Append("Declare @WellID bigint,@OldWellName varchar(2000) ,@OldHistoryWellName varchar(2000) \n"); //原字段名
            try
            {
                // Only the first 'ζ'-separated segment is used. A string without the separator
                // yields a single segment.
                string[] s = SaveString.Split('ζ');
                Hashtable ht = new Hashtable();
                ht = PublicFunction.Str2HashTable(s[0]);
                // Hashtable returns null for a missing key, so a missing ID means insert.
                if (ht["ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(ht["ID"]);
                    // ID is removed before GetUpdateSql builds the statement so that it is not
                    // among the columns written. It is used only as the row key.
                    ht.Remove("ID");
                    sb.Append("Select @WellID=" + ID + " \n");
                    // The old names are read before the update statement in the batch runs. Moving
                    // these lines after GetUpdateSql would capture the new name, and no rename
                    // would happen. The value takes sp_rename's 'table.[column]' form.
                    sb.Append("Select @OldWellName='HR_SalaryTotalWelfare.['+WellName+']' From HR_SalaryWell Where ID=@WellID \n");
                    sb.Append("Select @OldHistoryWellName='HR_SalaryTotalWelfareHistory.['+WellName+']' From HR_SalaryWell Where ID=@WellID \n");
                    sb.Append(PublicFunction.GetUpdateSql(ht, "HR_SalaryWell", ID));
                }
                else
                {
                    sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryWell"));
                    // SCOPE_IDENTITY returns the identity created by the insert just above in the
                    // same batch.
                    sb.Append("Select @WellID=SCOPE_IDENTITY() \n");
                }

                // If the old column exists in HR_SalaryTotalWelfare, it is renamed to the new
                // WellName, so stored amounts survive a rename from X to Y. Otherwise a Money
                // column named WellName is added unless one already exists. WITH VALUES fills
                // existing rows with 0 instead of NULL. QUOTENAME brackets the name inside the
                // dynamic ALTER.
                sb.Append(@"Declare @WellName varchar(200)
Select @WellName=WellName From HR_SalaryWell Where ID=@WellID
if(@OldWellName Is Not Null) AND exists(
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalWelfare' and 'HR_SalaryTotalWelfare.['+b.name+']'=@OldWellName  
) 
Begin 
  EXEC  sp_rename   @OldWellName,   @WellName,   'COLUMN '  End 
Else 
Begin 
if Not exists(
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalWelfare' and b.name=@WellName  
) 
 begin 
	exec ('alter table HR_SalaryTotalWelfare  
	add '+QUOTENAME(@WellName)+' Money default(0) with values ') 
end 
end 
");
                // The same rename-or-add logic runs separately for HR_SalaryTotalWelfareHistory,
                // so each table's column is checked on its own.
                sb.Append(@" if(@OldHistoryWellName Is Not Null) AND exists(
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalWelfareHistory' and 'HR_SalaryTotalWelfareHistory.['+b.name+']'=@OldHistoryWellName  
) 
Begin 
  EXEC  sp_rename   @OldHistoryWellName,   @WellName,   'COLUMN '  End 
Else 
Begin 
if Not exists(
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalWelfareHistory' and b.name=@WellName  
) 
 begin 
	exec ('alter table HR_SalaryTotalWelfareHistory  
	add '+QUOTENAME(@WellName)+' Money default(0) with values ') 
end 
end 
");

                // The batch's final result is the item ID. Text after "--" is a SQL comment and
                // does not run.
                sb.Append(@"
 SELECT @WellID --exec HR_Salary_CreateSalaryTemp");

                if (sb.Length > 0)
                {
                    DataTable DT = new DataTable();
                    rc = DataSource.Query(sb.ToString(), null, DT);
                    // The first cell is parsed as int. An ID beyond int range throws
                    // FormatException or OverflowException, and a failed batch with no row throws
                    // on Rows[0]. Both end in the catch with code -100.
                    rc.Code = int.Parse(DT.Rows[0][0].ToString());
                }
            }
            catch (Exception e)
            {
                // -100 is this class's failure code; Summary carries the exception text.
                rc.Code = -100;
                rc.Summary = e.Message;
            }

            return rc;
        }

        /// <summary>
        /// 批量设置
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode UserBatchSave(string Condition, string SaveString)
        {
            //查找的用户只包括（试用期、见习期、正式员工、返聘人员）
            Condition += " And A.isDifficulty IN(1,2,3) And A.IsSalary=1 \n";

            // Sets one item's amount for a group of users in one batch. #User is filled with users
            // that match Condition, lie within the operator's department (and optionally business)
            // rights, and have isDifficulty 1 to 3 and IsSalary=1. The batch then logs and updates
            // existing rows, logs and inserts missing rows, makes sure each user has a total row,
            // and rewrites the item's column. The number of users in #User comes back as rc.Code.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(@"CREATE TABLE #User (UserID bigint) 
DECLARE @WellName VARCHAR(200) 
DECLARE @Sql	VARCHAR(MAX) 
Insert Into #User(UserID) 
Select A.UserID FROM System_Users A WITH(NOLOCK) 
 LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + @" And DR.DepartmentID=A.DepartmentID 
" + (PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004", "1")) == 1 ? "Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=" + COSystemLib.Ado.SystemUsers.UserID + " And UB.BusinessID=A.Business \n" : "") + @"
 Where 1=1 
");
            // Condition follows "Where 1=1" and may use A (System_Users), D, DR and UB. The
            // IsSalary and isDifficulty filter was already appended to it above.
            sb.Append(Condition);

            ParameterList pl = new ParameterList();
            Hashtable ht = PublicFunction.Str2HashTable(SaveString);
            // @WellID and @Money are added only when present, but the batch uses both, so
            // SaveString must contain WellID and Money for it to run.
            if (ht["WellID"] != null)
                pl.addParameter("@WellID", SqlDbType.BigInt, 0, ht["WellID"].ToString());
            if (ht["Money"] != null)
                pl.addParameter("@Money", SqlDbType.Money, 0, ht["Money"].ToString());

            if (new SystemParamValue().getParamValue("1040060525", "1").Equals("1"))
            {
                pl.addParameter("@CloseMonth", SqlDbType.VarChar, 0, (DateTime.Now.Year * 100) + DateTime.Now.Month);
            }

            // The creator ID comes from the web session, so this needs a current HTTP request that
            // has a UserID in session.
            pl.addParameter("@CreateUserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());

            // Logs old and new amounts for users who already have the item. This must run before
            // the UPDATE below, or OldMoney would already hold the new amount. StartDate is copied
            // from the user's latest log row for the item (highest ID), or 1900-01-01 if there is
            // none.
            sb.Append(@"Insert Into HR_SalaryUserWellLog(UserID,WellID,OldMoney,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime)
 Select A.UserID,A.WellID,A.Money,@Money,@CreateUserID,IsNull(C.StartDate,'1900-01-01'),@CreateUserID,GETDATE() 
 From HR_SalaryUserWell A 
 INNER JOIN #User D ON D.UserID=A.UserID 
 LEFT JOIN ( SELECT H.* FROM #User U 
             Inner Join dbo.HR_SalaryUserWellLog H WITH(NOLOCK) ON H.UserID=U.UserID 
              WHERE H.WellID=@WellID AND 
              NOT EXISTS(SELECT 1 FROM HR_SalaryUserWellLog H1 WITH(NOLOCK) WHERE H.UserID=H1.UserID AND H1.WellID=@WellID AND H.ID<H1.ID) 
 ) C ON A.WellID=C.WellID AND A.UserID=C.UserID 
 Where  A.WellID=@WellID 
");
            // The WHERE on B.WellID turns the LEFT JOIN into an inner match, so only users who
            // already have an item row are updated.
            sb.Append("UPDATE B SET Money=@Money FROM #User A LEFT JOIN HR_SalaryUserWell B ON A.UserID=B.UserID WHERE B.WellID=@WellID \n");

            // Logs users who do not have the item yet, with no OldMoney. It must run before the
            // insert below, because both use the same NOT EXISTS test; in the other order no new
            // user would be logged.
            sb.Append(@"Insert Into HR_SalaryUserWellLog(UserID,WellID,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime)
Select A.UserID,@WellID,@Money,@CreateUserID,IsNull(C.StartDate,'1900-01-01'),@CreateUserID,GETDATE() 
 From #User A 
 LEFT JOIN ( SELECT H.* FROM dbo.HR_SalaryUserWellLog H WITH(NOLOCK) 
             Inner Join #User U ON H.UserID=U.UserID 
              WHERE H.WellID=@WellID AND 
              NOT EXISTS(SELECT 1 FROM HR_SalaryUserWellLog H1 WITH(NOLOCK) WHERE H.UserID=H1.UserID AND H1.WellID=@WellID AND H.ID<H1.ID) 
 ) C ON A.UserID=C.UserID 
 Where Not Exists(Select 1 From HR_SalaryUserWell D Where D.UserID=A.UserID And D.WellID=@WellID) 
");

            // Creates the missing per-user rows with the batch amount.
            sb.Append("Insert Into HR_SalaryUserWell(UserID,WellID,[Money]) \n"
                    + "Select A.UserID,@WellID,@Money From #User A Where Not Exists(Select 1 From HR_SalaryUserWell D Where D.UserID=A.UserID And D.WellID=@WellID) \n");
            // Gives each selected user a wide total row, so the dynamic UPDATE below has a row to
            // write.
            sb.Append(@"Insert Into dbo.HR_SalaryTotalWelfare (UserID) 
Select Distinct A.UserID From #User A 
LEFT JOIN HR_SalaryTotalWelfare B ON A.UserID=B.UserID 
WHERE B.UserID IS NULL 
");
            sb.Append("Select @WellName=WellName From HR_SalaryWell Where ID=@WellID \n");
            // Dynamic UPDATE of the column named after the item. The CASE writes 0 where the
            // amount is NULL, and the WHERE on C.WellID limits it to users holding the item row,
            // which after the inserts above is every user in #User.
            sb.Append("SELECT @Sql = 'Update B Set ['+@WellName+']=Case When C.[Money] Is Null Then 0 Else C.[Money] End \nFROM #User A \nINNER JOIN HR_SalaryTotalWelfare B ON A.UserID=B.UserID \nLeft Join HR_SalaryUserWell C On A.UserID=C.UserID \nWhere C.WellID='+CONVERT(VARCHAR(20), @WellID) \n");
            sb.Append("exec(@Sql) \n");
            // Returns the number of selected users as the batch's result, before the temp table is
            // dropped.
            sb.Append("Select Count(1) C From #User A \n");
            sb.Append("DROP TABLE #User \n");
            DataTable DT = new DataTable();
            ReturnCode rc = DataSource.Query(sb.ToString(), pl, DT);
            // rc.Code becomes that count, or 0 when no row came back, which also covers a failed
            // batch.
            if (DT.Rows.Count > 0)
            {
                rc.Code = PublicFuction.CNullToInt(DT.Rows[0][0]);
            }
            else
            {
                rc.Code = 0;
            }

            return rc;
        }

        /// <summary>
        /// 调整用户福利金额
        /// </summary>
        /// <param name="ht">用户基数Hashtable  key=WellID,value=Money</param>
        /// <returns></returns>
        public ReturnCode updateUserWell(Hashtable ht, string UserID)
        {
            // Sets several items for one user without writing log rows. Each hashtable entry maps
            // a WellID key to a Money value, and getUserWellUpdateSql adds the fragment for it.
            // All fragments run in one Execute.
            string OpUserID = HttpContext.Current.Session["UserID"].ToString();
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // @WellName is declared once for the whole batch because every appended fragment
            // assigns and reuses it. Declaring it inside each fragment would repeat the
            // declaration and fail the batch.
            sb.Append("Declare @WellName varchar(200) \n");
            sb.Append("Declare @StartDate varchar(20) \n");//变更时效
            try
            {
                foreach (System.Collections.DictionaryEntry de in ht)
                {
                    long WellID = PublicFuction.CNullToInt64(de.Key);
                    decimal Money = PublicFuction.CNullToDec(de.Value);
                    // Keys and values are converted with CNullToInt64 and CNullToDec before they
                    // are written into the SQL text.
                    sb.Append(getUserWellUpdateSql(PublicFuction.CStrToInt64(UserID), WellID, Money));
                }

                // With an empty hashtable, only the declarations run.
                if (sb.Length > 0)
                    rc = DataSource.Execute(sb.ToString(), null);
            }
            catch (Exception e)
            {
                rc.Code = -100;
                rc.Summary = e.Message;
            }

            return rc;
        }
        /// <summary>
        /// 保存基数
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode UserSave(string SaveString)
        {
            // Saves amounts from 'ζ'-separated segments, each parsed into a hashtable. A segment
            // with CloseMonth writes the monthly snapshot and history tables; one without it
            // writes the current tables. Segments with UserID or WellID missing or not above 0 add
            // nothing.
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string OpUserID = HttpContext.Current.Session["UserID"].ToString();
            sb.Append("Declare @WellName varchar(200) \n");
            // @StartDate is varchar in this overload. It is set from the latest log row in the
            // current-table branch.
            sb.Append("Declare @StartDate varchar(20) \n");//变更时效
            try
            {
                string[] s = SaveString.Split('ζ');
                for (int i = 0; i < s.Length; i++)
                {
                    string ss = s[i];
                    if (ss.Trim().Length > 0)
                    {
                        Hashtable ht = PublicFunction.Str2HashTable(ss);
                        long UserID = ht["UserID"] != null ? PublicFuction.CNullToInt64(ht["UserID"]) : 0;
                        long WellID = ht["WellID"] != null ? PublicFuction.CNullToInt64(ht["WellID"]) : 0;
                        decimal Money = ht["Money"] != null ? PublicFuction.CNullToDec(ht["Money"]) : 0;
                        string CloseMonth = ht["CloseMonth"] != null ? PublicFuction.CNullToStr(ht["CloseMonth"]) : "";

                        if (!string.IsNullOrEmpty(CloseMonth))
                        {
                            // Strips every character except digits and '-'. A value shaped
                            // "YYYY-MM" gives StartDate "YYYY-MM-01" and CloseMonth "YYYYMM".
                            CloseMonth = System.Text.RegularExpressions.Regex.Replace(CloseMonth, "[^0-9-]", "");
                            string StartDate = CloseMonth + "-01";
                            CloseMonth = CloseMonth.Replace("-", "");
                            if (UserID > 0 && WellID > 0)
                            {
                                // Monthly snapshot upsert. For an existing row, a log row is
                                // written only when the amount differs, and then the row is
                                // updated. Otherwise both a log row and a new snapshot row are
                                // inserted. In both cases the log's StartDate is the first day of
                                // that month.
                                sb.Append("IF Exists(Select 1 From HR_SalaryUserWellForMonth WITH(NOLOCK) Where UserID=" + UserID + " And WellID=" + WellID + " and CloseMonth='" + CloseMonth + "') \nBegin \n"
                                    + "     Insert Into HR_SalaryUserWellLog(UserID,WellID,OldMoney,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime)\n"
                                    + "         Select UserID,WellID,Money," + Money.ToString() + "," + OpUserID + ",'" + StartDate + "'," + OpUserID + ",GetDate() From HR_SalaryUserWellForMonth with(nolock)                 Where  UserID=" + UserID + " And WellID=" + WellID + " and  [Money] <> " + Money.ToString() + " and CloseMonth='" + CloseMonth + "'  \n"
                                    + "     Update HR_SalaryUserWellForMonth Set [Money]=" + Money.ToString() + "  Where UserID=" + UserID + " And WellID=" + WellID + " and CloseMonth='" + CloseMonth + "'  \nEnd \nElse \nBegin \n"
                                    + "    Insert Into HR_SalaryUserWellLog(UserID,WellID,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime)\n"
                                    + "        Select " + UserID + "," + WellID + "," + Money + "," + OpUserID + ",'" + StartDate + "'," + OpUserID + ",GetDate() \n"
                                    + "    Insert Into HR_SalaryUserWellForMonth(UserID,WellID,[Money],CloseMonth) \n"
                                    + "         Select " + UserID + "," + WellID + "," + Money + "," + CloseMonth + " \nEnd \n");
                                // Writes the amount into the item's column of the history row for
                                // that user and month, or inserts such a row with ForceDate set to
                                // the month's first day. The doubled quotes inside the exec string
                                // become single quotes around StartDate.
                                sb.Append(" Select @WellName=WellName From HR_SalaryWell Where ID=" + WellID + " \n"
                                    + "IF Exists(Select 1 From dbo.HR_SalaryTotalWelfareHistory WITH(NOLOCK) Where UserID=" + UserID + " and CloseMonth=" + CloseMonth + " ) \nBegin \n"
                                    + "    exec('Update dbo.HR_SalaryTotalWelfareHistory Set ['+@WellName+']=" + Money + ",UpdateTime=GetDate(),UpdateUserID=" + COSystemLib.Ado.SystemUsers.UserID + "  Where UserID=" + UserID + " and CloseMonth=" + CloseMonth + "') \nEnd \nElse \nBegin \n"
                                    + "    exec('Insert Into dbo.HR_SalaryTotalWelfareHistory(UserID,['+@WellName+'],CloseMonth,CreateTime,CreateUserID,ForceDate) \n"
                                    + "         Select " + UserID + "," + Money + "," + CloseMonth + ",GetDate()," + COSystemLib.Ado.SystemUsers.UserID + " ,''" + StartDate + "''') \nEnd \n");
                            }
                        }
                        else if (UserID > 0 && WellID > 0)
                        {
                            // Reset for each segment, because a SELECT that assigns from zero rows
                            // leaves the variable unchanged. Without it, the previous segment's
                            // date would carry over.
                            sb.Append("SELECT @StartDate='' \n");
                            // Takes StartDate from the user's log row for this item that has no
                            // later ID (H1 matches on user and item). It stays '' when the user
                            // has no log for the item.
                            sb.Append("SELECT @StartDate=isnull(StartDate,'1900-01-01') FROM HR_SalaryUserWellLog H WITH(NOLOCK) \n"
                                + "WHERE NOT EXISTS(SELECT 1 FROM HR_SalaryUserWellLog H1 WITH(NOLOCK) \n"
                                + "                 WHERE H1.UserID=" + UserID + " AND H.ID<H1.ID AND H.WellID=H1.WellID) \n"
                                + " AND H.UserID=" + UserID + " AND H.WellID=" + WellID + " \n");
                            // Current-table upsert: logs old and new amounts only when they
                            // differ, then updates. A missing row gets a log row without OldMoney
                            // and is then inserted.
                            sb.Append("IF Exists(Select 1 From HR_SalaryUserWell WITH(NOLOCK) Where UserID=" + UserID + " And WellID=" + WellID + ") \nBegin \n     Insert Into HR_SalaryUserWellLog(UserID,WellID,OldMoney,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime)\n         Select UserID,WellID,Money," + Money.ToString() + "," + OpUserID + ",@StartDate," + OpUserID + ",GetDate() From HR_SalaryUserWell Where  UserID=" + UserID + " And WellID=" + WellID + " and  [Money] <> " + Money.ToString() + " \n     Update HR_SalaryUserWell Set [Money]=" + Money.ToString() + "  Where UserID=" + UserID + " And WellID=" + WellID + " \nEnd \nElse \nBegin \n    Insert Into HR_SalaryUserWellLog(UserID,WellID,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime)\n        Select " + UserID + "," + WellID + "," + Money + "," + OpUserID + ",@StartDate," + OpUserID + ",GetDate() \n    Insert Into HR_SalaryUserWell(UserID,WellID,[Money]) \n         Select " + UserID + "," + WellID + "," + Money + " \nEnd \n");
                            // Copies the amount into the item's column of HR_SalaryTotalWelfare,
                            // creating the user's total row if needed.
                            sb.Append(" Select @WellName=WellName From HR_SalaryWell Where ID=" + WellID + " \nIF Exists(Select 1 From dbo.HR_SalaryTotalWelfare WITH(NOLOCK) Where UserID=" + UserID + ") \nBegin \n    exec('Update dbo.HR_SalaryTotalWelfare Set ['+@WellName+']=" + Money + "  Where UserID=" + UserID + "') \nEnd \nElse \nBegin \n    exec('Insert Into dbo.HR_SalaryTotalWelfare(UserID,['+@WellName+']) \n         Select " + UserID + "," + Money + " ') \nEnd \n");
                        }
                    }
                }
                // The whole batch runs in one call; a SQL error surfaces through rc.
                if (sb.Length > 0)
                    rc = DataSource.Execute(sb.ToString(), null);
            }
            catch (Exception e)
            {
                rc.Code = -100;
                rc.Summary = e.Message;
            }
            return rc;
        }

        private string getUserWellUpdateSql(long UserID, long WellID, decimal Money)
        {
            string OpUserID = HttpContext.Current.Session["UserID"].ToString();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("IF Exists(Select 1 From HR_SalaryUserWell WITH(NOLOCK) Where UserID=" + UserID + " And WellID=" + WellID + ") \nBegin \n     Update HR_SalaryUserWell Set [Money]=" + Money.ToString() + "  Where UserID=" + UserID + " And WellID=" + WellID + " \nEnd \nElse \nBegin \n    Insert Into HR_SalaryUserWell(UserID,WellID,[Money]) \n         Select " + UserID + "," + WellID + "," + Money + " \nEnd \n");
            sb.Append(" Select @WellName=WellName From HR_SalaryWell Where ID=" + WellID + " \nIF Exists(Select 1 From dbo.HR_SalaryTotalWelfare WITH(NOLOCK) Where UserID=" + UserID + ") \nBegin \n    exec('Update dbo.HR_SalaryTotalWelfare Set ['+@WellName+']=" + Money + "  Where UserID=" + UserID + "') \nEnd \nElse \nBegin \n    exec('Insert Into dbo.HR_SalaryTotalWelfare(UserID,['+@WellName+']) \n         Select " + UserID + "," + Money + "') \nEnd \n");

            return sb.ToString();
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a single-quoted SQL literal without
        /// ending it; "a'b" becomes "a''b". Null becomes an empty string.
        /// </summary>
        private static string SqlString(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode UserSave(string SaveString, string Remark)
        {
            //记录调整原因
            if (string.IsNullOrEmpty(Remark))
            {
                Remark = "";
            }
            else
            {
                // Remark goes through CStrToSqlStr before being embedded between quotes in every
                // log insert below.
                Remark = PublicFuction.CStrToSqlStr(Remark);
            }
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Saves amounts with a reason, and may record a change only as pending instead of
            // applying it. The operator ID here comes from SystemUsers.UserID, not from the
            // session as in the other overload.
            string OpUserID = SystemUsers.UserID.ToString();
            sb.Append("Declare @WellName varchar(200) \n");
            // @StartDate is a datetime here, so the comparisons with @CompareDay and the supplied
            // date below are date comparisons.
            sb.Append("Declare @StartDate datetime \n");//变更时效
            try
            {
                string[] s = SaveString.Split('ζ');
                sb.Append(" Declare @IsNew varchar(20) \r\n");
                sb.Append(" Declare @SalaryDay varchar(20) \r\n");
                sb.Append(" Declare @CompareDay varchar(20) \r\n");
                // @IsNew and @SalaryDay are read once per batch from parameter type 1040060525,
                // values 1 and 2, and are shared by every segment.
                sb.Append(" select @IsNew = ParamValue from System_ParamValue where ParamTypeID='1040060525' and ParamValueID=1  \r\n");
                sb.Append(" select @SalaryDay= ParamValue from System_ParamValue where ParamTypeID='1040060525' and ParamValueID=2  \r\n");
                // When @IsNew is '1', @CompareDay is today. If @SalaryDay is greater than today's
                // day of month, it becomes the last day of the previous month (first of this month
                // minus one day). With SalaryDay 10, day 5 gives that previous-month end, while
                // day 15 keeps today. When @IsNew is not '1', @CompareDay stays NULL.
                sb.Append(" IF (isnull(@IsNew,'')='1') \r\n");
                sb.Append(" Begin \r\n");
                sb.Append(" set @CompareDay=Convert(varchar(20),GETDATE(),23)  \r\n");
                sb.Append("     if (@SalaryDay>Day(GETDATE())) \r\n");
                sb.Append("         Begin \r\n");
                sb.Append("             Set @CompareDay=convert(varchar(7),Getdate(),120)+ '-01' \r\n");
                sb.Append("             Set @CompareDay=Convert(varchar(20),DATEADD(day,-1,@CompareDay),23) \r\n");
                sb.Append("         End \r\n");
                sb.Append(" End \r\n");
                for (int i = 0; i < s.Length; i++)
                {
                    string ss = s[i];
                    if (ss.Trim().Length > 0)
                    {
                        Hashtable ht = PublicFunction.Str2HashTable(ss);
                        long UserID = ht["UserID"] != null ? PublicFuction.CNullToInt64(ht["UserID"]) : 0;
                        long WellID = ht["WellID"] != null ? PublicFuction.CNullToInt64(ht["WellID"]) : 0;
                        decimal Money = ht["Money"] != null ? PublicFuction.CNullToDec(ht["Money"]) : 0;

                        // @StartDate starts from the latest StartDate (Max) among all of the
                        // user's log rows for the item, or 1900-01-01.
                        sb.Append("SELECT @StartDate='1900-01-01' \n");
                        sb.AppendLine(string.Format("SELECT @StartDate=IsNull(Max(StartDate),'1900-01-01') FROM HR_SalaryUserWellLog H WITH(NOLOCK) WHERE H.UserID={0} AND H.WellID={1}", UserID, WellID));
                        // A supplied StartDate has its quotes removed; the literal "Null" counts
                        // as 1900-01-01. The later of the supplied date and the logged maximum is
                        // kept, so the effective date never moves back.
                        if (ht["StartDate"] != null)
                        {
                            DateTime dateTime = DateTime.Parse("1900-01-01");
                            if (ht["StartDate"].ToString().Replace("'", "") != "Null")
                            {
                                dateTime = PublicFuction.CStrToDate(ht["StartDate"].ToString().Replace("'", ""));
                            }
                            // {0} is the DateTime's default ToString, so the format of the literal
                            // follows the current culture.
                            sb.AppendLine(string.Format("Select @StartDate=Case When @StartDate>'{0}' Then @StartDate Else '{0}' End", dateTime));
                        }
                        if (UserID > 0 && WellID > 0)
                        {
                            // Pending path: when @IsNew is '1' and @StartDate is on or after
                            // @CompareDay, only a log row with isrun=0 is written, and the amount
                            // is not applied. OldMoney comes from the current row, or is NULL when
                            // there is none. When @CompareDay is NULL the comparison is unknown,
                            // so the Else (apply now) path runs.
                            sb.Append(" IF (isnull(@IsNew,'')='1') And (ISNULL(@StartDate,'1900-01-01')>=@CompareDay) \r\n");
                            sb.Append(" Begin \r\n");
                            sb.Append("     IF Exists(select 1 From HR_SalaryUserWell Where  UserID=" + UserID + " And WellID=" + WellID + " ) \r\n");
                            sb.Append("     Begin \r\n");

                            sb.Append("         Insert Into HR_SalaryUserWellLog(UserID,WellID,OldMoney,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime,Remark,isrun) \r\n");
                            // Unlike the apply-now path, the pending log row is written even when
                            // the amount is unchanged.
                            sb.Append("         Select " + UserID + "," + WellID + ",Money," + Money.ToString() + "," + OpUserID + ",@StartDate," + OpUserID + ",GetDate(),'" + Remark + "',0 From HR_SalaryUserWell Where  UserID=" + UserID + " And WellID=" + WellID + " \r\n");
                            sb.Append("     End \r\n");
                            sb.Append("     Else \r\n");
                            sb.Append("     Begin \r\n");
                            sb.Append("         Insert Into HR_SalaryUserWellLog(UserID,WellID,OldMoney,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime,Remark,isrun) \r\n");
                            sb.Append("         Select " + UserID + "," + WellID + ",NULL," + Money.ToString() + "," + OpUserID + ",@StartDate," + OpUserID + ",GetDate(),'" + Remark + "',0 \r\n");
                            sb.Append("     End \r\n");
                            sb.Append(" End \r\n");
                            sb.Append(" Else \r\n");
                            sb.Append(" Begin \r\n");
                            //记录调整日志-update
                            sb.Append("IF Exists(Select 1 From HR_SalaryUserWell WITH(NOLOCK) Where UserID=" + UserID + " And WellID=" + WellID + ") \nBegin \n     Insert Into HR_SalaryUserWellLog(UserID,WellID,OldMoney,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime,Remark,isrun)\n         Select UserID,WellID,Money," + Money.ToString() + "," + OpUserID + ",@StartDate," + OpUserID + ",GetDate(),'" + Remark + "',1 From HR_SalaryUserWell Where  UserID=" + UserID + " And WellID=" + WellID + " and  [Money] <> " + Money.ToString() + " \n     Update HR_SalaryUserWell Set [Money]=" + Money.ToString() + "  Where UserID=" + UserID + " And WellID=" + WellID + " \nEnd \nElse \nBegin \n    Insert Into HR_SalaryUserWellLog(UserID,WellID,NewMoney,CreateUserID,StartDate,UpdateUserID,UpdateTime,Remark,isrun)\n        Select " + UserID + "," + WellID + "," + Money + "," + OpUserID + ",@StartDate," + OpUserID + ",GetDate(),'" + Remark + "',1 \n    Insert Into HR_SalaryUserWell(UserID,WellID,[Money]) \n         Select " + UserID + "," + WellID + "," + Money + " \nEnd \n");
                            // Copies the applied amount into the wide total table, inside the same
                            // Else block so pending changes leave it untouched.
                            sb.Append(" Select @WellName=WellName From HR_SalaryWell Where ID=" + WellID + " \nIF Exists(Select 1 From dbo.HR_SalaryTotalWelfare WITH(NOLOCK) Where UserID=" + UserID + ") \nBegin \n    exec('Update dbo.HR_SalaryTotalWelfare Set ['+@WellName+']=" + Money.ToString() + "  Where UserID=" + UserID + "') \nEnd \nElse \nBegin \n    exec('Insert Into dbo.HR_SalaryTotalWelfare(UserID,['+@WellName+']) \n         Select " + UserID + "," + Money.ToString() + " ') \nEnd \n");
                            sb.Append(" End \r\n");
                        }
                    }
                }
                if (sb.Length > 0)
                    rc = DataSource.Execute(sb.ToString(), null);
            }
            catch (Exception e)
            {
                rc.Code = -100;
                rc.Summary = e.Message;
            }

            return rc;
        }

        /// <summary>
        /// 删除基数项目
        /// </summary>
        /// <param name="WellID"></param>
        /// <returns></returns>
        public ReturnCode Del(long WellID)
        {
            // Deletes an item. If HR_SalaryTotalWelfare has a column named after the item, the
            // column's default constraint is found through syscolumns.cdefault and dropped first,
            // because SQL Server refuses to drop a column that a default is bound to. Then the
            // column is dropped, followed by the per-user rows and the item row. When there is no
            // default, @name is NULL, the comparison is unknown, and the constraint drop is
            // skipped. HR_SalaryTotalWelfareHistory and the log rows are left as they are.
            string SQL = @"Declare @WellName varchar(200),@name varchar(300) 
 Select @WellName=WellName From HR_SalaryWell Where ID=@WellID 
if exists(
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalWelfare' and b.name=@WellName  
) 
 begin 
 select @name=object_name(cdefault) from sysobjects a 
  left join sysColumns b on a.id=b.id 
	    where a.name='HR_SalaryTotalWelfare' and b.name=@WellName
 if(@name!='')
   begin 
	    exec ('alter table HR_SalaryTotalWelfare drop CONSTRAINT ['+ @name +']') 
   end  
	exec ('alter table HR_SalaryTotalWelfare  
	drop column ['+@WellName+']  ') 
end 
Delete From HR_SalaryUserWell Where WellID=@WellID 
Delete From HR_SalaryWell Where ID=@WellID 
";
            ParameterList pl = new ParameterList();
            // The item ID is the only value and is sent as a BigInt parameter.
            pl.addParameter("@WellID", SqlDbType.BigInt, 0, WellID);
            return DataSource.Execute(SQL, pl);
        }

        /// <summary>
        /// Selects from the base class's TableName, filtered on salaryId when it is non-empty, and
        /// runs it through submit in view mode. The int returned is whatever submit reports.
        /// </summary>
        public int findBySid(string salaryId)
        {
            string sql = " SELECT * FROM " + TableName;
            if (salaryId != null && !salaryId.Equals(""))
            {
                sql += " WHERE salaryId = '" + SqlString(salaryId) + "'";
            }
            return this.submit(sql, OperatorType.view);
        }

        /// <summary>
        /// Same filter, but the rows are returned as a DataTable through DataSource.Query.
        /// </summary>
        public DataTable findBysid(string salaryId)
        {
            string sql = " SELECT * FROM " + TableName;
            if (salaryId != null && !salaryId.Equals(""))
            {
                sql += " WHERE salaryId = '" + SqlString(salaryId) + "'";
            }
            DataTable dtUserAll = new DataTable();
            DataSource.Query(sql, null, dtUserAll);
            return dtUserAll;
        }

        /// <summary>
        /// 添加福利
        /// </summary>
        /// <returns></returns>
        public int add(string salaryID, string personScale, string companyScale, string fastnessMoney, string userGroup, string userGroupName, string levelMoney, string fromLevel, string toLevel)
        {
            // Fills the base class's Parameters and submits an insert with logging. The three
            // scale and money values are skipped when null and become "0" when empty; the other
            // fields are added as given.
            Parameters.addParameter("@salaryID", salaryID);
            if (personScale != null)
            {
                personScale = (personScale.Equals("")) ? "0" : personScale;
                Parameters.addParameter("@personScale", personScale);
            }
            if (companyScale != null)
            {
                companyScale = (companyScale.Equals("")) ? "0" : companyScale;
                Parameters.addParameter("@companyScale", companyScale);
            }
            if (fastnessMoney != null)
            {
                fastnessMoney = (fastnessMoney.Equals("")) ? "0" : fastnessMoney;
                Parameters.addParameter("@fastnessMoney", fastnessMoney);
            }
            Parameters.addParameter("@userGroup", userGroup);
            Parameters.addParameter("@userGroupName", userGroupName);
            Parameters.addParameter("@levelMoney", levelMoney);
            Parameters.addParameter("@fromLevel", fromLevel);
            Parameters.addParameter("@toLevel", toLevel);
            return this.submit(OperatorType.add,LoggerType.add);
        }

        /// <summary>
        /// Same field handling as add. The row is selected by ID, which is converted to a 64-bit
        /// integer so that only a number enters the condition.
        /// </summary>
        public int update(string personScale, string companyScale, string fastnessMoney, string userGroup, string userGroupName, string levelMoney, string fromLevel, string toLevel, string id)
        {
            if (personScale != null)
            {
                personScale = (personScale.Equals("")) ? "0" : personScale;
                Parameters.addParameter("@personScale", personScale);
            }
            if (companyScale != null)
            {
                companyScale = (companyScale.Equals("")) ? "0" : companyScale;
                Parameters.addParameter("@companyScale", companyScale);
            }
            if (fastnessMoney != null)
            {
                fastnessMoney = (fastnessMoney.Equals("")) ? "0" : fastnessMoney;
                Parameters.addParameter("@fastnessMoney", fastnessMoney);
            }
            Parameters.addParameter("@userGroup", userGroup);
            Parameters.addParameter("@userGroupName", userGroupName);
            Parameters.addParameter("@levelMoney", levelMoney);
            Parameters.addParameter("@fromLevel", fromLevel);
            Parameters.addParameter("@toLevel", toLevel);
            Parameters.addConditions("AND","ID=" + PublicFuction.CNullToInt64(id));
            return this.submit(OperatorType.update,LoggerType.add);
        }

        public int delete(string Id)
        {
            // ID is converted to a number before it enters the delete condition.
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(Id));
            return this.submit(OperatorType.delete);
        }

        public int deleteBySId(string salaryID)
        {
            // salaryID is quoted through SqlString inside the delete condition.
            Parameters.addConditions("AND", "salaryID= '" + SqlString(salaryID) + "'");
            return this.submit(OperatorType.delete);
        }

        /// <summary>
        /// 保存基数操作日志
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode SaveLog(string SaveString)
        {
            // Runs HR_SalaryWellLogSave with the parsed fields and the operator as @UserID. Any
            // row the procedure returns is taken as an error: rc.Code becomes -100 and Summary
            // comes from its Summary column.
            ReturnCode rc = new ReturnCode();
            Hashtable ht = PublicFunction.Str2HashTable(SaveString);
            ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();
            rc = DataSource.RunProc("HR_SalaryWellLogSave", pl, DT);
            if (DT.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = DT.Rows[0]["Summary"].ToString();
            }
            return rc;
        }

        /// <summary>
        /// 删除基数操作日志
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode DeleteLog(string ID)
        {
            // Undoes one adjustment, but only the latest for its user and item. The check query
            // returns a row when a log row with a higher ID exists for the same pair, and then the
            // method stops with -100.
            ReturnCode rc = new ReturnCode();
            // Converting to a 64-bit integer and back leaves only digits to paste into the SQL
            // below.
            ID = PublicFuction.CNullToInt64(ID).ToString();
            string sql = @"SELECT 1 FROM HR_SalaryUserWellLog A WITH(NOLOCK)
                        WHERE A.ID=" + ID + @" AND 
                        EXISTS (SELECT 1 FROM HR_SalaryUserWellLog B WITH(NOLOCK)
                            WHERE A.UserID=B.UserID AND A.WellID=B.WellID AND A.ID <B.ID)";
            DataTable dtLast = new DataTable();
            DataSource.Query(sql, null, dtLast);
            if (dtLast.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = "不是最后一条调整，不能撤销！";
                return rc;
            }

            // Restores OldMoney into HR_SalaryUserWell only when isrun=1. A pending row (isrun=0)
            // never changed the amount, so it has nothing to restore.
            sql = @"Declare @UserID bigint,@IsRun int
                    SELECT  @UserID=UserID,@IsRun=isrun FROM HR_SalaryUserWellLog B WITH(NOLOCK) WHERE B.ID=" + ID + @" if (@IsRun=1) begin 
                UPDATE A SET Money=B.OldMoney
                    FROM HR_SalaryUserWell A 
                    INNER JOIN dbo.HR_SalaryUserWellLog B WITH(NOLOCK) ON A.UserID=B.UserID AND A.WellID=B.WellID
                    WHERE B.ID=" + ID + "  end \n";
            // Writes an operation-log entry describing the undone row. It reads the log row, so it
            // must come before the delete at the end of the batch.
            sql += @"INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP,TypeIDName,BusinessID)
                    SELECT '" + COSystemLib.Ado.SystemUsers.UserID.ToString() + @"','撤销基数调整，ID:" + ID + @",OldMoney:'+CONVERT(VARCHAR(20),ISNULL(OldMoney,0))+',NewMoney:'+CONVERT(VARCHAR(20),ISNULL(NewMoney,0))+',WellID:'+CONVERT(VARCHAR(20),ISNULL(A.WellID,0))+',WellName:'+B.WellName+',TaskID:'+CONVERT(VARCHAR(20),ISNULL(TaskID,0)),GETDATE(),'" + COSystemLib.Ado.SystemUsers.UserHostAddress + @"','UserID',UserID FROM HR_SalaryUserWellLog A WITH(NOLOCK)
                    LEFT JOIN dbo.HR_SalaryWell B WITH(NOLOCK) ON A.WellID=B.ID
                    WHERE A.ID=" + ID + " \n";
            // The procedure receives the @UserID read from the log row at the top of this batch.
            sql += " EXEC HR_Salary_WelfareSetting @UserID=@UserID  \n";
            // The log row is deleted last, so every earlier statement can still read it.
            sql += " Delete From HR_SalaryUserWellLog WHERE ID=" + ID + " \n";
            rc = DataSource.Execute(sql, null);
            return rc;
        }

        /// <summary>
        /// 基础项目状态设置
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public ReturnCode SetStatus(string ID,string Status)
        {
            // Forces ID and Status to integers, then updates the item and writes an operation-log
            // entry in the same batch.
            ReturnCode rc = new ReturnCode();
            ID = PublicFuction.CNullToInt64(ID).ToString();
            Status = PublicFuction.CNullToInt(Status).ToString();
            string sql = " Update HR_SalaryWell Set Status=" + Status + " where ID=" + ID + " \n";
            sql += @"INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP)
                    SELECT '" + COSystemLib.Ado.SystemUsers.UserID.ToString() + @"','基数项目ID:" + ID + @",状态改为:" + Status + @"',GETDATE(),'" + COSystemLib.Ado.SystemUsers.UserHostAddress + @"' 
";
            rc = DataSource.Execute(sql, null);
            return rc;
        }

        /// <summary>
        /// 查询异动基础项目
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUnUsualSalaryWell(Hashtable ht)
        {
            // Adds the operator as @OpUserID to the caller's hashtable and runs the report
            // procedure. The ReturnCode is dropped, so callers see only the table. Add throws if
            // the key is already present.
            ReturnCode rc = new ReturnCode();
            ht.Add("@OpUserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();
            rc = DataSource.RunProc("HumanResource_Report_SalaryWellUnUsual", pl, DT);
            return DT;
        }

        /// <summary>
        /// 查询异动基础项目
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUnUsualUserDetail(Hashtable ht)
        {
            // Same pattern for the per-user detail report procedure.
            ReturnCode rc = new ReturnCode();
            ht.Add("@OpUserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();
            rc = DataSource.RunProc("HumanResource_Report_USerUnUsualDetail", pl, DT);
            return DT;
        }

        /// <summary>
        /// 获取基数调整日志
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public DataTable SalaryUserWellLog(string UserId)
        {
            // One user's adjustment history, grouped by item, newest StartDate first and then
            // newest ID. ORDER BY StartDate resolves to the ISNULL alias, so rows without a date
            // sort as 1900-01-01, last within their item.
            UserId = PublicFuction.CNullToInt64(UserId).ToString();
            string sqlstr = string.Format(@"SELECT  ID,UserID,WellID,OldMoney,NewMoney,CreateUserID,CreateTime,isnull(StartDate, '1900-01-01 00:00:00.000') as StartDate,UpdateUserID,UpdateTime FROM HR_SalaryUserWellLog WITH(NOLOCK)  Where UserID = {0} order by WellID,StartDate Desc ,ID Desc ", UserId);
            DataTable dtAll = new DataTable();
            DataSource.Query(sqlstr,null,dtAll);
            return dtAll;
        }
         /// <summary>
        /// 获取基数调整和基础项目变化次数统计
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryLogCount(Hashtable ht)
        {
            // Same hashtable pattern as the report methods, for the log-count procedure.
            ReturnCode rc = new ReturnCode();
            ht.Add("@OpUserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable DT = new DataTable();
            rc = DataSource.RunProc("HR_UserWellLogQuery", pl, DT);
            return DT;
        }

         /// <summary>
        /// 福利金额拆分处理
        /// </summary>
        public ReturnCode  UserWellSplit(string userid, string newForceDate)
        {
            // Passes the operator, the target user and the new force date to HR_UserWellSplit and
            // returns its ReturnCode.
            ReturnCode rc = new ReturnCode();          
            Hashtable ht = new Hashtable();
            ht.Add("@OpUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("@UserID", userid);
            ht.Add("@ForceDate", newForceDate);

            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            rc = DataSource.RunProc("HR_UserWellSplit", pl);
            return rc;
        }


        #region 基础项目额度设置
        /// <summary>
        /// 获取基础项目额度设置
        /// </summary>
        /// <param name="WellID">基础项目ID</param>
        /// <param name="InputType">额度录入类型</param>
        public DataTable GetInputSetting(string WellID, string InputType)
        {
            // Both arguments are forced to numbers. Type-1 rows are sorted by InputValue, other
            // types by MinValue, after business and grade-level order.
            WellID = PublicFuction.CNullToInt64(WellID).ToString();
            InputType = PublicFuction.CNullToInt(InputType).ToString();
            string str = string.Format(@"SELECT ST.*,SP.paramvaluename BusinessName,SP2.paramvaluename GradeLevelName
                                        FROM HR_SalaryWell_InputSetting   ST WITH(NOLOCK)
                                        LEFT JOIN dbo.System_ParamValue   SP WITH(NOLOCK) ON ST.BusinessID = SP.paramvalue AND SP.ParamTypeID='10400501'
                                        LEFT JOIN dbo.System_ParamValue   SP2 WITH(NOLOCK) ON ST.GradeLevelID = SP2.paramvalue AND SP2.ParamTypeID='1040051170'
                                        WHERE ST.WellID = {0} And ST.InputType = {1} order BY SP.orderid ,SP2.orderid ,(case when InputType=1 then InputValue else minValue END) asc", WellID, InputType);
        
            
            DataTable dtAll = new DataTable();
            DataSource.Query(str, null, dtAll);
            return dtAll;
        }

        /// <summary>
        /// 保存基础项目额度设置
        /// </summary>
        /// <param name="WellID">基础项目ID</param>
        /// <param name="InputType">额度录入类型</param>
        /// <param name="InputSetting">额度录入内容</param>
        public ReturnCode SaveSetting(long WellID, int InputType, string InputSetting)
        {
            ReturnCode rc = new ReturnCode();
            // Removes every setting of the item, whatever its type, before inserting the new ones
            // in the same batch. An InputType other than 1 or 2 therefore only deletes.
            string str = "Delete From HR_SalaryWell_InputSetting Where WellID = " + WellID + ";";
            if (InputType == 1)
            {
                // Type 1 takes a comma list of allowed values, each trimmed and quoted. An empty
                // InputSetting still splits into one empty element, so one empty value row is
                // written.
                foreach (string rule in InputSetting.Split(','))
                {
                    str += string.Format("Insert into HR_SalaryWell_InputSetting(WellID,InputType,InputValue,CreateUserID) values('{0}',1,'{1}',{2});", WellID, SqlString(rule.Trim()), COSystemLib.Ado.SystemUsers.UserID);
                }
            }
            if(InputType == 2)
            {
                foreach(string rule in InputSetting.Split(','))
                {
                    // Type 2 takes comma-separated "business|grade|min|max" rules, such as
                    // "3|5|100|200". A rule with fewer than four parts throws
                    // IndexOutOfRangeException to the caller, and nothing is executed.
                    string[] strArr = rule.Split('|');
                    str += string.Format("Insert into HR_SalaryWell_InputSetting(WellID,InputType,BusinessID,GradeLevelID,MinValue,MaxValue,CreateUserID) values('{0}',2,'{1}','{2}','{3}','{4}',{5});", WellID, SqlString(strArr[0].Trim()), SqlString(strArr[1].Trim()), SqlString(strArr[2].Trim()), SqlString(strArr[3].Trim()), COSystemLib.Ado.SystemUsers.UserID);
                }
            }


            str = str ?? "";
            rc = DataSource.Execute(str, null);
            return rc;
        }

        /// <summary>
        /// 导出到excel
        /// </summary>
        /// <param name="WellID"></param>
        public DataTable ToExcel(string WellID)
        {
            // Lists an item's type-2 ranges numbered by row_number() in the same order as the
            // Order By. The column aliases serve as the sheet headers.
            WellID = PublicFuction.CNullToInt64(WellID).ToString();
            string str = string.Format(@"SELECT row_number() over(Order By SP.orderid ,SP2.orderid ,minValue) 序号,SW.WellName 基数名称,SP.paramvaluename 职位,SP2.paramvaluename 职级,ST.MinValue 极小值,ST.MaxValue 极大值
                                        FROM HR_SalaryWell_InputSetting   ST WITH(NOLOCK)
                                        LEFT JOIN HR_SalaryWell SW  WITH(NOLOCK) ON ST.WellID = SW.ID
                                        LEFT JOIN dbo.System_ParamValue   SP WITH(NOLOCK) ON ST.BusinessID = SP.paramvalue AND SP.ParamTypeID='10400501'
                                        LEFT JOIN dbo.System_ParamValue   SP2 WITH(NOLOCK) ON ST.GradeLevelID = SP2.paramvalue AND SP2.ParamTypeID='1040051170'
                                        WHERE ST.WellID = {0} And ST.InputType = 2 order BY SP.orderid ,SP2.orderid ,minValue", WellID);
            DataTable dtAll = new DataTable();
            DataSource.Query(str, null, dtAll);
            return dtAll;
        }

        
        public DataTable GetWellInputSetting2(string WellID,string UserID)
        {
            // Returns at most one min/max range for a user. The first branch (OrderID 1) matches
            // both business and grade level, the second (OrderID 2) matches either one, and Top 1
            // by OrderID prefers the exact match. An exact match also appears in the second
            // branch, but UNION keeps both because OrderID differs. When nothing matches, the
            // table is empty.
            WellID = PublicFuction.CNullToInt64(WellID).ToString();
            UserID = PublicFuction.CNullToInt64(UserID).ToString();
            string str = string.Format(@"
                Select Top 1 MinValue,MaxValue 
                From
                    (SELECT 1 OrderID, ST.MinValue,ST.MaxValue                      
                    FROM HR_SalaryWell_InputSetting   ST 
                    INNER JOIN dbo.System_Users SU ON Su.Business = ST.businessid AND SU.GradeLevel = ST.GradeLevelID
                    WHERE ST.WellID = {0} AND SU.UserID = {1} And InputType = 2
                    Union
                    SELECT 2 OrderID, ST.MinValue,ST.MaxValue                      
                    FROM HR_SalaryWell_InputSetting   ST 
                    INNER JOIN dbo.System_Users SU ON Su.Business = ST.businessid OR SU.GradeLevel = ST.GradeLevelID
                    WHERE ST.WellID = {0} AND SU.UserID = {1} And InputType = 2
                    ) T
                Order By OrderID
                    ", WellID, UserID);
            DataTable dt = new DataTable();
            DataSource.Query(str, null, dt);
            return dt;
        }
        #endregion
    }
}
