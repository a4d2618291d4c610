/*
 * Reads and writes employee data for the HR module by building SQL text or stored-procedure
 * parameter lists and passing them to the inherited DataSource, mostly returning the filled
 * DataTable. Most SELECTs share one pattern: a fixed head over System_Users that joins
 * System_ParamValue rows by type id to turn coded columns into display names, then caller filters,
 * then an ordering. The current login from SystemUsers.UserID is used as a filter or parameter in
 * many methods, and some also read the ManageDepartmentsID session entry to decide whether to join
 * the login's department rights. OrderByType caches a system parameter in a static field that
 * QuerySmart and Query(string) read to pick their sort order. GetRecordCode and GetcertificateName
 * derive the next free work number from the codes already stored.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using System.Threading.Tasks;

using COSystemLib;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 用途：员工查询
    /// </summary>
    public class FindUsers : COSystemLib.BusinessBase
    {
        /// <summary>
        /// 是否启用默认顺序查询0启用部门排序1不启用部门排序
        /// </summary>
        private static int _OrderByType = -1;
        /// <summary>
        /// 是否启用默认顺序查询0启用部门排序1不启用部门排序
        /// </summary>
        public static int OrderByType
        {
            // Loads the setting lazily: the field starts at -1, so the first read queries the
            // system parameter and later reads return the cached value. Because the field is
            // static, the value is shared by every instance and is kept for the life of the
            // process.
            get
            {
                //是否启用默认顺序查询0启用部门排序1不启用部门排序
                if (_OrderByType >= 0)
                {
                    // Any value of 0 or more counts as already loaded.
                    return _OrderByType;
                }
                else
                {
                    // The parameter is read with a default of "1", and CNullToInt turns the text
                    // into an int. If the stored value converts to a negative number, the check
                    // above never passes and every read queries the parameter again.
                    SystemParamValue spValue = new SystemParamValue();
                    _OrderByType = COSystemLib.Base.PublicFuction.CNullToInt(spValue.getParamValue("10400520", "1"));
                    return _OrderByType;
                }
            }
        }

        /// <summary>
        /// Hands the base class the string System_Users, the table that most queries here read.
        /// </summary>
        public FindUsers() : base("System_Users") { }

        /// <summary>
        /// 查询常用检索
        /// </summary>
        /// <returns></returns>
        public DataTable FindUserRosterSearchs(string UserID)
        {
            // WHERE 1=1 lets each optional filter be appended with a leading "and" whether or not
            // an earlier filter was added.
            string strSql = " SELECT ID,UserID,SearchName,Condition,CreateTime FROM  HR_UserRosterSearch WHERE 1=1 ";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();

            // A null or empty UserID adds no filter, so the saved searches of every user come
            // back.
            if (UserID != null && UserID != "")
            {
                strSql += " and UserID =@UserID  \n";
                // The id is bound as a VarChar parameter with size 0 rather than written into the
                // SQL text.
                pl.addParameter("@UserID", SqlDbType.VarChar, 0, UserID);
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        /// <summary>
        /// This overload renames columns to ParamValueID, ParamValueName and ParamValue, so the
        /// rows have the same column names as parameter-value lists, and it always limits rows to
        /// the current login.
        /// </summary>
        public DataTable FindUserRosterSearchs()
        {
            string strSql = " SELECT ID  AS ParamValueID ,UserID,SearchName AS ParamValueName,Condition AS ParamValue,CreateTime FROM  HR_UserRosterSearch WHERE 1=1 ";

            // The login id is written straight into the SQL text instead of being bound.
            strSql += " and UserID =" + SystemUsers.UserID + "  \n";


            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
        /// <summary>
        /// Unlike the parameterless overload, Condition keeps its own name here instead of being
        /// renamed to ParamValue. The id is a long, so only its digits reach the SQL text.
        /// </summary>
        public DataTable FindUserRosterSearchsByID(long ID)
        {
            string strSql = " SELECT ID  AS ParamValueID ,UserID,SearchName AS ParamValueName,Condition ,CreateTime FROM  HR_UserRosterSearch WHERE 1=1 ";

            strSql += " and ID =" + ID + "  \n";


            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 删除常用检索
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode DelNew(long ID)
        {
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();
            // Deletes the saved search row whose ID matches, and returns the ReturnCode from
            // Execute unchanged.
            string strSql = "DELETE FROM  HR_UserRosterSearch \n Where ID = " + ID + " \n";
            rc = DataSource.Execute(strSql, null);
            return rc;
        }

        /// <summary>
        /// 增加常用检索
        /// </summary>
        /// <returns></returns>
        public DataTable AddUserRosterSearchs(string SearchName, string Condition)
        {
            // The Hashtable keys become parameter names through Hashtable2Pl, so they must match
            // the procedure's parameter names, including the @ sign.
            Hashtable ht = new Hashtable();
            ht.Add("@UserID", SystemUsers.UserID);
            ht.Add("@SearchName", SearchName);
            ht.Add("@Condition", Condition);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataSet hsql = new DataSet();
            // The procedure runs for the current login, and only its first result set is returned.
            // If it returns no result set, indexing Tables[0] throws.
            DataSource.RunProc("HR_UserRosterSearch_Query", pl, hsql);
            return hsql.Tables[0];
        }

        /// <summary>
        /// 查询员工
        /// </summary>
        /// <param name="departmentId"></param>
        /// <param name="postId"></param>
        /// <param name="userName"></param>
        /// <param name="rules"></param>
        /// <param name="limitDepartmentIds"></param>
        /// <returns></returns>
        public DataTable find(string UserID, string departmentId, string postId, string userName, string rules, string limitDepartmentIds)
        {
            #region 增加临时工信息的查询
            // The head returns only rows whose isDifficulty is 1, 2 or 3. StatusName maps
            // UserStatus '0', '1' and '2' to text labels, and any other status gives NULL.
            // WorkCheckRulesName does the same for the rule codes 0 and 1.
            string strSql = " SELECT A.*,CASE WHEN UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS 'StatusName' , \n b.paramvalueName as postname,b.orderId,c.paramvalueName as worktypename, f.paramvalueName as BusinessName , g.paramvalueName as SalaryLevelName , \n case when a.isDifficulty in (1,2,3) then d.paramvalueName else '新进'  end as isDifficultyName,e.departmentName ,\n case when a.WorkCheckRules=0 then '按行政班次考勤' when a.WorkCheckRules=1 then '按排班班次考勤' end as WorkCheckRulesName \n FROM System_Users A WITH(NOLOCK) \n  left join system_paramvalue b WITH(NOLOCK) on a.post = b.paramvalue and b.paramtypeid = 30 \n left join system_paramvalue c on a.worktype = c.paramvalue and c.paramtypeid = 28 \n left join system_paramvalue d on a.isDifficulty = d.paramvalue and d.paramtypeid = 31 \n left join system_paramvalue f on a.Business = f.paramvalue and f.paramtypeid = '10400501' \n left join system_department e on a.departmentid = e.departmentid \n left join system_paramvalue g on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n where 1=1 and a.isDifficulty IN(1,2,3) \n";
            #endregion
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            // Both null and "0" mean any department. An empty string is not skipped, so it is
            // bound and compared with DepartmentID.
            if (departmentId != null && !departmentId.Equals("0"))
            {
                strSql += " and A.DepartmentID =@DepartmentID  \n";
                pl.addParameter("@DepartmentID", SqlDbType.VarChar, 0, departmentId);
            }
            // The id list goes through FormatIN and is written into an IN clause. Null or "0"
            // skips this filter.
            if (limitDepartmentIds != null && !limitDepartmentIds.Equals("0"))
            {
                strSql += " and A.DepartmentID in (" + COSystemLib.Base.PublicFuction.FormatIN(limitDepartmentIds) + ")  \n";
            }
            // Post uses the same convention as department, where null or "0" means any post.
            if (postId != null && !postId.Equals("0"))
            {
                strSql += " and A.post =@PostID  \n";
                pl.addParameter("@PostID", SqlDbType.VarChar, 0, postId);
            }
            // A list of attendance-rule codes is formatted into an IN clause, and null or empty
            // skips the filter.
            if (rules != null && !rules.Equals(""))
            {
                strSql += " and A.workcheckrules in (" + COSystemLib.Base.PublicFuction.FormatIN(rules) + ")  \n";
            }
            if (userName != null && !userName.Equals(""))
            {
                // Substring match: with userName "Li", every employee whose name contains "Li"
                // anywhere is returned. The value is bound as NVarChar so non-ASCII names compare
                // correctly.
                strSql += " and a.userName like '%'+@UserName+'%'  \n";
                pl.addParameter("@UserName", SqlDbType.NVarChar, 0, userName);
            }

            DataTable dt = new DataTable();
            // Filters are combined with AND in the order they were added, and the parameter list
            // holds only the values whose clauses were appended.
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 快速设置检索
        /// 
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QuerySmart(string Condition)
        {
            #region 增加临时工信息的查询
            // The inner join on System_UserDepartmentRight with the current login's id keeps only
            // employees in departments the login has a rights row for. Unlike the other list
            // queries here, no isDifficulty filter is added, so every value passes unless
            // Condition restricts it.
            string strSql = "SELECT A.*,\nD.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,  CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName,h.ParamValueName as GradeLevelName, m.ParamValueName as userTypeName \n FROM System_Users A WITH(NOLOCK) \n Inner Join System_UserDepartmentRight DR WITH(NOLOCK)  ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + " And DR.DepartmentID=A.DepartmentID \n LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID\n Left join System_ParamValue P on A.Post = P.ParamValue and P.ParamTypeId='30' \n left join system_paramvalue f on a.Business = f.paramvalue and f.paramtypeid = '10400501' \n left join system_paramvalue g on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n left join system_paramvalue s on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 \n left join system_paramvalue m on a.userType = m.paramvalue and m.paramtypeid = 10405009 \n left join system_paramvalue h on a.GradeLevel = h.paramvalue and h.paramtypeid = 1040051170 \n WHERE 1=1 ";
            #endregion
            // Condition is raw SQL appended after WHERE 1=1, so it should start with "and" (or
            // similar). It comes before the ORDER BY added below, so it must not carry its own
            // ORDER BY.
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }

            //是否启用默认顺序查询0启用部门排序1不启用部门排序
            if (OrderByType == 1)
            {
                // When the setting is 1, the employee's own OrderID sorts first and department
                // order only breaks ties.
                strSql += "  ORDER BY A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate";
            }
            else
            {
                // Any other value, including 0, sorts by department order string first, then post,
                // business and salary-level order, and the employee's OrderID near the end.
                strSql += "  ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 自定义sql调用
        /// </summary>
        public DataTable Query(Hashtable ht)
        {
            // The current login becomes @UserID only when the caller supplied none. The caller's
            // Hashtable is changed in place and keeps the added key afterwards. A key that is
            // present with a null value also reads as null, and Add then throws because the key
            // already exists.
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable hsql = new DataTable();
            // The procedure's first result set fills the table.
            DataSource.RunProc("System_Users_Query", pl, hsql);
            return hsql;
        }

        public DataTable QueryForUser(Hashtable ht)
        {
            // Same defaulting of @UserID as Query(Hashtable), including the change to the caller's
            // Hashtable, but a different procedure builds the result.
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable hsql = new DataTable();
            DataSource.RunProc("System_Users_QueryForUserInfo", pl, hsql);
            return hsql;
        }

        /// <summary>
        /// 自定义sql调用
        /// </summary>
        public DataTable QueryFire(Hashtable ht)
        {
            // Same procedure as Query(Hashtable), marked as the dismissal list by the extra flag.
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            // Add throws if the key already exists. So passing a Hashtable that already holds
            // @IsFirelist, such as one reused from an earlier call to this method, raises
            // ArgumentException.
            ht.Add("@IsFirelist", "1");
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable hsql = new DataTable();
            DataSource.RunProc("System_Users_Query", pl, hsql);
            return hsql;
        }

        /// <summary>
        /// 自定义sql条件调用
        /// </summary>
        public DataTable Query(string condition)
        {
            #region 增加临时工信息的查询
            // The head left-joins HR_ChangeDetail_View by UserID, so an employee with several rows
            // in that view appears once per row. The joins end here so that an optional rights
            // join can be appended before WHERE.
            string strSql = "SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,  CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName, D.OrderStr,P.OrderId,f.OrderID,g.OrderID, \n m.ParamValueName as userTypeName, \n cd.DimissionReasonID,cd.DimissionReason \n FROM System_Users A WITH(NOLOCK) \n LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID\n Left join System_ParamValue P on A.Post = P.ParamValue and P.ParamTypeId='30' \n left join system_paramvalue f on a.Business = f.paramvalue and f.paramtypeid = '10400501' \n left join system_paramvalue g on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n left join system_paramvalue s on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 \n left join system_paramvalue m on a.userType = m.paramvalue and m.paramtypeid = 10405009 \n left join HR_ChangeDetail_View cd on cd.UserId = A.UserID \n";
            // Needs a live web request with session state, because HttpContext.Current and Session
            // are read directly. Quotes are stripped from the session value before FormatIN.
            string managedId = System.Web.HttpContext.Current.Session["ManageDepartmentsID"] != null
                                                  ? COSystemLib.Base.PublicFuction.FormatIN(System.Web.HttpContext.Current.Session["ManageDepartmentsID"].ToString().Replace("'", ""))
                                                  : string.Empty;
            // The formatted id list is used only to decide whether to restrict results. The join
            // that follows limits rows by System_UserDepartmentRight for the current login, not by
            // the session's ids.
            if (!string.IsNullOrEmpty(managedId))
            {
                strSql += string.Format(" Inner Join System_UserDepartmentRight DR WITH(NOLOCK) On DR.UserID={0} And DR.DepartmentID=A.DepartmentID ", SystemUsers.UserID);
            }

            // WHERE is added only after the optional join, because a JOIN cannot follow the WHERE
            // clause.
            strSql += " WHERE 1=1 ";
            #endregion


            if (condition != null)
            {
                // The caller's condition is raw SQL placed between WHERE 1=1 and the isDifficulty
                // filter below.
                strSql += condition + "\n";
            }

            #region//去除临时工
            // Appended after the caller's condition, so operator precedence matters. For example,
            // " and a.Sex=1 or a.Post=2" becomes "1=1 and a.Sex=1 or a.Post=2 And isDifficulty
            // IN(...)", and rows matching a.Post=2 skip the isDifficulty filter.
            strSql = strSql + " And A.isDifficulty IN(-1,1,2,3) \n";
            #endregion

            //是否启用默认顺序查询0启用部门排序1不启用部门排序
            if (OrderByType == 1)
            {
                // Same two sort orders as QuerySmart, chosen by the cached OrderByType.
                strSql += "  ORDER BY A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate";
            }
            else
            {
                strSql += "  ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            // Returns every matching row, with no paging.
            return dt;
        }

        /// <summary>
        /// 按条件查询员工
        /// </summary>
        /// <param name="UserID">登录人ID</param>
        /// <param name="condition"></param>
        /// <param name="departmentId"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="userName"></param>
        /// <param name="postTitle"></param>
        /// <param name="isDifficulty"></param>
        /// <returns></returns>
        public int findByConditions(string UserID, string condition, string departmentId, string beginDate, string endDate, string userName, string postTitle, string isDifficulty)
        {
            #region 增加临时工信息的查询
            // The head has no WHERE keyword, so the caller's condition must supply it (for example
            // " where 1=1"), and every later filter starts with "and". System_Department is joined
            // twice, as dd for sorting and as e for the name columns.
            string strSql = @" SELECT 
                A.*,
                CASE WHEN UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS 'StatusName' , 
                b.paramvalueName as postname,b.orderId,c.paramvalueName as worktypename, f.paramvalueName as BusinessName , g.paramvalueName as SalaryLevelName ,
                case when a.isDifficulty in (1,2,3) then d.paramvalueName else '新进'  end as isDifficultyName,e.departmentName ,e.AncestorName As DepartmentNameL,
                case when a.WorkCheckRules=0 then '按行政班次考勤' when a.WorkCheckRules=1 then '按排班班次考勤' end as WorkCheckRules 
                FROM System_Users A WITH(NOLOCK)
                left join System_Department dd WITH(NOLOCK) on a.DepartmentID = dd.DepartmentID 
                 left join system_paramvalue b WITH(NOLOCK) on a.post = b.paramvalue and b.paramtypeid = 30 
                 left join system_paramvalue c WITH(NOLOCK) on a.worktype = c.paramvalue and c.paramtypeid = 28
                 left join system_paramvalue d WITH(NOLOCK) on a.isDifficulty = d.paramvalue and d.paramtypeid = 31 
                 left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
                 left join system_department e WITH(NOLOCK) on a.departmentid = e.departmentid 
                 left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' ";
            // Requires HttpContext.Current with a session, as in Query(string). A non-empty
            // ManageDepartmentsID only switches on the rights join for the current login.
            string managedId = System.Web.HttpContext.Current.Session["ManageDepartmentsID"] != null
                                      ? COSystemLib.Base.PublicFuction.FormatIN(System.Web.HttpContext.Current.Session["ManageDepartmentsID"].ToString().Replace("'", ""))
                                      : string.Empty;
            if (!string.IsNullOrEmpty(managedId))
            {
                strSql += string.Format(" Inner Join System_UserDepartmentRight DR WITH(NOLOCK) On DR.UserID={0} And DR.DepartmentID=A.DepartmentID ", SystemUsers.UserID);
            }

            #endregion
            // Must come right after the joins, because it carries the WHERE clause that the "and"
            // filters below depend on.
            if (condition != null)
            {
                strSql += condition + "\n";
            }
            // Null, empty and "0" all mean no department filter.
            if (departmentId != null && departmentId != "" && departmentId != "0")
            {
                // A comma after the first character means an id list. Only employees whose main
                // department is in the list, or who have a System_UserDepartment row for one of
                // those departments, match, and sub-departments are not included. A value starting
                // with a comma, such as ",5", has IndexOf 0 and takes the single-id branch.
                if (departmentId.IndexOf(",") > 0)
                {
                    strSql += string.Format(@" and A.UserID IN(  
Select A.UserID From System_Users A WITH(NOLOCK) Where A.DepartmentID In ({0})
                    Union 
Select UserID From System_UserDepartment WITH(NOLOCK) Where DepartmentID In ({0}) 
)  ", COSystemLib.Base.PublicFuction.FormatIN(departmentId));
                }
                else
                {
                    // With one id the filter also includes sub-departments. Department d1
                    // qualifies when AncestorID+DepartmentID+'|' of d1 begins with the same string
                    // built for the chosen department, which includes that department itself. Both
                    // main and secondary (System_UserDepartment) memberships are matched.
                    strSql += string.Format(" and A.UserID IN(  \r\nSelect UserID From  System_Users A WITH(NOLOCK) Where A.DepartmentID IN(                \r\n    Select \r\n    d1.DepartmentID \r\n    From System_department d WITH(NOLOCK)\r\n    left join System_department d1 WITH(NOLOCK) on d1.AncestorID+d1.departmentid+'|' like d.AncestorID+d.DepartmentID+'|%'\r\n    where d.DepartmentID={0} \r\n    )\r\nUnion\r\nSelect UserID From System_UserDepartment WITH(NOLOCK) Where DepartmentID IN(                    \r\n    Select \r\n    d1.DepartmentID \r\n    From System_department d WITH(NOLOCK)\r\n    left join System_department d1 WITH(NOLOCK) on d1.AncestorID+d1.departmentid+'|' like d.AncestorID+d.DepartmentID+'|%'\r\n    where d.DepartmentID={0} \r\n)\r\n) ", COSystemLib.Base.PublicFuction.FormatIN(departmentId));
                }
            }
            if (beginDate != null && beginDate != "")
            {
                // Dates are written into the SQL text as quoted literals, with single quotes
                // doubled. The lower bound is inclusive.
                strSql += " and a.workDate >='" + beginDate.Replace("'", "''") + "'   \n";
            }
            if (endDate != null && endDate != "")
            {
                // The upper bound is also inclusive. The text is left to SQL Server to convert for
                // the comparison with workDate.
                strSql += " and a.workDate <='" + endDate.Replace("'", "''") + "'   \n";
            }
            if (userName != null && userName != "")
            {
                // Substring LIKE on the name with quotes doubled. Unlike find, the value is part
                // of the SQL text rather than a bound parameter.
                strSql += " and a.userName like '%" + userName.Replace("'", "''") + "%'  \n";
            }
            if (postTitle != null && postTitle != "")
            {
                // Same substring match for postTitle.
                strSql += " and a.postTitle like '%" + postTitle.Replace("'", "''") + "%'  \n";
            }
            // isDifficulty must not be null, because calling Equals on null throws. A non-empty
            // list replaces the default set, so values such as 0 can be included only through this
            // argument.
            if (!isDifficulty.Equals(""))
            {
                strSql += " AND (a.isDifficulty in ( " + COSystemLib.Base.PublicFuction.FormatIN(isDifficulty) + " ) )\n";
            }
            else
            {
                #region//去除临时工
                // The default when no isDifficulty list is given.
                strSql += " And A.isDifficulty IN(-1,1,2,3) \n";
                #endregion
            }

            // Fixed department-first ordering. This method does not consult OrderByType.
            strSql += " ORDER BY dd.OrderStr,b.orderId,f.OrderID,g.OrderID,A.OrderID,a.workDate \n";

            // Returns submit's int result. This method hands no DataTable back itself.
            return base.submit(strSql, OperatorType.Query);
        }

        /// <summary>
        /// 按主键查询一个员工信息
        /// </summary>
        /// <param name="UserID">员工主键</param>
        /// <returns></returns>
        public DataTable Query(long UserID)
        {
            // Looks up one employee by primary key. The long id is written into the SQL text, and
            // an unknown id gives an empty table.
            string strSql = "Select A.*,\nd.DepartmentName,D.AncestorName,b.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName, e.ParamValueName EduLevelName From System_Users A WITH(NOLOCK) \n left join system_department d WITH(NOLOCK) on a.departmentid = d.departmentid \n left join system_paramvalue b WITH(NOLOCK) on a.post = b.paramvalue and b.paramtypeid = '30' \n left join system_paramvalue c WITH(NOLOCK) on a.worktype = c.paramvalue and c.paramtypeid = '28' \n left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' \n left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n left join system_paramvalue e WITH(NOLOCK) on a.eduLevel = e.paramvalue and e.paramtypeid = '5' \nWhere A.UserID=" + UserID;
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 得到上一次业务性质
        /// </summary>
        /// <returns></returns>
        public DataTable LastBusiness(long UserID)
        {
            // Picks the newest HR_ChangeDetail row (highest ID) for the employee where the
            // business value changed, with NULL treated as 0 on both sides, or whose TypeID is 6.
            // An employee with no such row gives an empty table.
            string strSql = "Select Top 1 A.* From HR_ChangeDetail A Where Exists(\nSelect 1 From (\nSelect A.ID From HR_ChangeDetail A WITH(NOLOCK) \nWhere IsNull(A.NowBusiness,0)<>IsNull(A.NewBusiness,0) And A.UserID=@UserID \nUnion \nSelect A.ID From HR_ChangeDetail A WITH(NOLOCK) Where TypeID=6 And A.UserID=@UserID \n) B Where B.ID=A.ID ) \nOrder By ID Desc ";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            // The long id is bound with SqlDbType.Int.
            pl.addParameter("@UserID", SqlDbType.Int, 0, UserID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 得到该员工业务性质是否具有权限
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public bool IsBusinessRight(long UserID)
        {
            // Format argument {0} is the employee and {1} is the current login. The result is true
            // only when the employee's Business value has a System_UserBusinessRight row for the
            // login. An unknown employee or a NULL Business value gives false.
            string strSql = string.Format("Select 1 From System_Users A WITH(NOLOCK) \nInner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={1} And UB.BusinessID=A.Business \nWhere A.UserID={0}", UserID, SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 返回工作年限较低的字段值
        /// </summary>
        /// <returns></returns>
        public string GetWorkYear(long UserID)
        {
            // The select-list expression is stored as a system parameter and run with Exec against
            // the employee's row, so the stored text must be a valid expression over System_Users
            // columns. The employee id is placed inside the Exec string as digits.
            string strSql = "Declare @Express varchar(max) \n" +
            " Select @Express=ParamValue From System_ParamValue Where ParamTypeID='10400516' And ParamValueID=1 " +
            " Exec('Select '+@Express+' From System_Users WITH(NOLOCK) Where UserID=" + UserID + "') ";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@UserID", SqlDbType.Int, 0, UserID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            // Returns the first column of the first row as text. A DBNull value becomes an empty
            // string through ToString, and no rows also gives an empty string.
            if (dt.Rows.Count > 0)
                return dt.Rows[0][0].ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// 取工作证号
        /// </summary>
        /// <returns></returns>
        public string GetRecordCode(string sdepartmentId)
        {
            SystemParamValue spv = new SystemParamValue();
            // The parameter defaults to "1". Only the stored value "0" turns numbering off.
            string isOpen = spv.getParamValue("10400530", "1");
            if (isOpen == "0")
            {
                return string.Empty;
            }
            else
            {
                // The batch looks up the department's abbreviation. If no RecordCode starts with
                // it, the batch returns one row with RecordCode 0; otherwise it returns every code
                // that starts with it, sorted. If the department is missing, the abbreviation is
                // NULL, LIKE matches nothing, and the single row (NULL, 0) comes back.
                string strSql = @"Declare @Abbreviation varchar(max) ,@newAbbreviation varchar(max),@RecoreCode varchar(500)
                 Select @Abbreviation=deptAbbreviation From System_Department WITH(NOLOCK) Where DepartmentID=@sdepartmentId 
                 Select Top 1 @RecoreCode=RecordCode From System_Users WITH(NOLOCK) Where RecordCode like '' + @Abbreviation + '%' order by RecordCode
                 if( IsNull(@RecoreCode,'-1') IN('-1') )
                 begin 
                     Select @Abbreviation as deptAbbreviation ,0 as RecordCode
                 end
                 Else                
                 begin
                     Select @Abbreviation as deptAbbreviation,ISNULL(RecordCode,'0') RecordCode  From System_Users WITH(NOLOCK) Where RecordCode like '' + @Abbreviation + '%' order by RecordCode 
                 end 
                ";

                COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
                // The id arrives as a string but is bound as Int, so it must be numeric text when
                // the query runs.
                pl.addParameter("@sdepartmentId", SqlDbType.Int, 0, sdepartmentId);
                DataTable dt = new DataTable();
                DataSource.Query(strSql, pl, dt);
                if (dt.Rows.Count > 0)
                {
                    // A single row with RecordCode "0" is the marker for no existing code, so
                    // numbering starts at the first value. With a missing department the
                    // abbreviation is DBNull, ToString gives "", and the result is just "001".
                    if (dt.Rows.Count == 1 && dt.Rows[0]["RecordCode"].ToString() == "0")
                    {
                        return dt.Rows[0]["deptAbbreviation"].ToString() + "001";
                    }
                    else
                    {
                        int i = 0;
                        int j = 0;
                        int isHave = 0;//0表示没找到，1表示找到了
                        // Tries i = 1, 2, … up to 10000 and returns the first abbreviation +
                        // GetCodeFormat(i, 3) not already in the list, so gaps are filled before
                        // higher numbers. For example, if the codes for i = 1 and i = 2 exist but
                        // not i = 3, the code for i = 3 is returned. Each i scans every row, so
                        // the worst case is 10000 × row count comparisons.
                        for (i = 1; i <= 10000; i++)
                        {
                            for (j = 1; j <= dt.Rows.Count; j++)
                            {
                                // Rows whose RecordCode is empty (including DBNull) are skipped
                                // and never count as a match.
                                if (dt.Rows[j - 1]["RecordCode"].ToString() == string.Empty)
                                {
                                    continue;
                                }
                                // The abbreviation is read from the first row. Every row carries
                                // the same value because the batch selects one variable into each
                                // row.
                                if (dt.Rows[j - 1]["RecordCode"].ToString() == dt.Rows[0]["deptAbbreviation"].ToString() + COSystemLib.Base.PublicFuction.GetCodeFormat(i, 3))
                                {
                                    isHave = 1;
                                    break;
                                }
                            }
                            if (isHave == 1)
                            {
                                // Resets the flag so the next candidate number starts unmatched.
                                isHave = 0;
                            }
                            else
                            {
                                return dt.Rows[0]["deptAbbreviation"].ToString() + COSystemLib.Base.PublicFuction.GetCodeFormat(i, 3);
                            }
                        }
                        // Reached only when all 10000 candidates are already taken.
                        return string.Empty;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 校验工作证号
        /// </summary>
        /// <returns></returns>
        public string CheckRecordCode(string RecordCode, string UserID)
        {
            // Counts other employees that already hold this RecordCode. The caller treats "0" as
            // free and any other count as a duplicate.
            string strSql = " Select count(*) CntSum From System_Users WITH(NOLOCK) Where RecordCode=@RecordCode and UserID <> @UserID \n";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@RecordCode", SqlDbType.VarChar, 200, RecordCode);
            // A null UserID is sent as an empty string, so no real employee row is excluded by the
            // inequality.
            pl.addParameter("@UserID", SqlDbType.VarChar, 200, UserID ?? string.Empty);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            // COUNT(*) always yields exactly one row, so indexing Rows[0] does not fail.
            return dt.Rows[0]["CntSum"].ToString();
        }

        /// <summary>
        /// 取部门简口
        /// </summary>
        /// <returns></returns>
        public string GetdeptAbb(string sdepartmentId)
        {
            // The id is bound as Int, so it must be numeric text. An unknown department, or a NULL
            // abbreviation, gives an empty string.
            string strSql = " Select deptAbbreviation From System_Department WITH(NOLOCK) Where DepartmentID=@sdepartmentId \n";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@sdepartmentId", SqlDbType.Int, 0, sdepartmentId);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["deptAbbreviation"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 取部门简口
        /// </summary>
        /// <returns></returns>
        public string GetdeptAbb(string sdepartmentId, out string KindID)
        {
            #region-----BugNo53528考勤计算按部门设置.-----
            // Besides the abbreviation, resolves the department's kindid to a ParamValue through a
            // left join on type 90104001. A missing parameter row gives DBNull, which becomes an
            // empty KindID.
            string strSql = @" Select a.deptAbbreviation,sp.paramvalue as KindID  From System_Department A WITH(NOLOCK) 
            left join system_paramvalue sp with(nolock) on paramtypeid='90104001' and sp.paramvalueid=A.kindid
            Where A.DepartmentID=@sdepartmentId";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@sdepartmentId", SqlDbType.Int, 0, sdepartmentId);
            // KindID is assigned before the query so the out parameter has a value on every path,
            // including the no-row path.
            KindID = string.Empty;
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            if (dt.Rows.Count > 0)
            {
                KindID = dt.Rows[0]["KindID"].ToString();
                return dt.Rows[0]["deptAbbreviation"].ToString();
            }
            else
            {
                return string.Empty;
            }
            #endregion
        }

        /// <summary>
        /// 得到工作证号new
        /// </summary>
        /// <returns></returns>
        public string GetcertificateName(string UserID, string strdeptAbb, string TempNumber)
        {
            SystemParamValue spValue = new SystemParamValue();
            // The expected abbreviation length comes from this system parameter, with a default of
            // "2". A value of 0 turns the length check off.
            string strTag = spValue.getParamValue("10400560", "2");
            // TempNumber must have at least three '&'-separated parts: prefix template, digit
            // field and suffix template, otherwise Prefix[1] or Prefix[2] throws. For
            // "X{deptAbb}&0000&" the parts are "X{deptAbb}", "0000" and "". Only the length of the
            // middle part is used.
            string[] Prefix = TempNumber.Split('&');
            // The prefix with {deptAbb} filled in is the text matched against existing certificate
            // names.
            string Temp = Prefix[0].Replace("{deptAbb}", strdeptAbb);
            // For names starting with the prefix, the query removes spaces and the prefix, then
            // strips leading zeros by turning zeros into spaces, left-trimming, and turning the
            // spaces back into zeros. With prefix "AB", "AB0012" becomes "12" and counts as 12.
            // Names whose remainder is not numeric are ignored, and MaxNum is NULL when none
            // qualify.
            string strSql = " \n declare @MaxNum varchar(20) \n declare @NowcertificateName varchar(20) \n Select @MaxNum=max(CONVERT(Decimal,replace(ltrim(replace(REPLACE(REPLACE(certificateName,' ',''),''+@Prefix+'',''),'0',' ')),' ','0'))) from System_Users a WITH(NOLOCK) \n     left join System_Department b on a.DepartmentID = b.DepartmentID \n     where a.certificateName LIKE ''+@Prefix+'%' AND ISNUMERIC(replace(ltrim(replace(REPLACE(REPLACE(certificateName,' ',''),''+@Prefix+'',''),'0',' ')),' ','0'))=1 \n";
            // "0" or "" means an employee with no id yet, so the query returns a row with an empty
            // current name.
            if (UserID == "0" || UserID == "")
            {
                strSql += " Select @MaxNum MaxName,'' certificateName  \n";
            }
            else
            {
                strSql += " Select @MaxNum MaxName,certificateName From System_Users WITH(NOLOCK) Where UserID=@UserID \n";
            }
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();

            // The same test decides whether @UserID is bound, so the parameter is added only when
            // the SQL text references it.
            if (UserID != "0" && UserID != "")
            {
                pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            }
            pl.addParameter("@Prefix", SqlDbType.VarChar, 0, Temp.ToString());
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);

            // An existing employee id that matches no row gives no rows, and the method returns an
            // empty string.
            if (dt.Rows.Count > 0)
            {
                string MaxNum = dt.Rows[0]["MaxName"].ToString();
                string NowNum = dt.Rows[0]["certificateName"].ToString();
                #region 目前工号已经存在，不需要重取工号
                // Keeps the employee's current name if it contains the abbreviation and
                // IsExistsWorkNo reports it is not held by someone else. With an empty
                // abbreviation, IndexOf returns 0 for any name, including "", so only the
                // existence check decides.
                if (!(NowNum.IndexOf(strdeptAbb) < 0))
                {
                    if (!new COSystemLib.Ado.SystemUsers().IsExistsWorkNo(NowNum, UserID))
                    {
                        return NowNum;
                    }
                }
                #endregion
                // When the configured length is non-zero, the abbreviation must have exactly that
                // length. For example, length 2 and abbreviation "ABC" returns an empty string.
                if (strdeptAbb.Length != COSystemLib.Base.PublicFuction.CNullToInt(strTag) && COSystemLib.Base.PublicFuction.CNullToInt(strTag) != 0)
                {
                    return "";
                }
                // The next number is one above the largest existing one. When MaxNum is NULL, the
                // text is empty, and if CNullToInt turns that into 0, numbering starts at 1.
                int iNum = COSystemLib.Base.PublicFuction.CNullToInt(MaxNum.Replace(strdeptAbb, "")) + 1;

                // The digit width is the length of the middle template part, so "0000" means four
                // digits.
                int Num = Prefix[1].Length;
                // Pads with eleven zeros and keeps the last Num characters. For example, 13 with
                // width 4 gives "0013". A number longer than the width loses its leading digits
                // (12345 gives "2345"), and a width greater than the padded length makes Substring
                // throw.
                NowNum = "00000000000" + COSystemLib.Base.PublicFuction.CNullToStr(iNum);
                string MaxcertificateName = "";
                // Rebuilds the name as filled prefix + digits + filled suffix, so the suffix
                // template can also contain {deptAbb}.
                MaxcertificateName = Prefix[0].Replace("{deptAbb}", strdeptAbb)
                    + NowNum.Substring(NowNum.Length - (Num))
                    + Prefix[2].Replace("{deptAbb}", strdeptAbb);

                // Advances the number until IsExistsWorkNo reports the candidate as free. Each
                // step creates a new SystemUsers and queries again.
                while (new COSystemLib.Ado.SystemUsers().IsExistsWorkNo(MaxcertificateName, UserID))
                {
                    iNum++;
                    NowNum = "00000000000" + COSystemLib.Base.PublicFuction.CNullToStr(iNum);
                    MaxcertificateName = Prefix[0].Replace("{deptAbb}", strdeptAbb)
                        + NowNum.Substring(NowNum.Length - (Num))
                        + Prefix[2].Replace("{deptAbb}", strdeptAbb);
                }
                return MaxcertificateName;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 员工资料打印
        /// </summary>
        /// <returns></returns>
        public DataTable QueryForPrint(string condition)
        {
            #region 增加临时工信息的查询
            // Builds a print row with many decoded lookups. Yearsold subtracts one from the year
            // difference when this year's birthday is still ahead. OtherPost joins secondary post
            // names with '/' using FOR XML PATH, and STUFF removes the leading slash ("/A/B"
            // becomes "A/B"). ContractDate shows an open-ended text when contractTimeType is 2
            // (NULL counts as 1). LastPostForceDate comes from the newest change row whose NewPost
            // equals the current post. Rows are limited to departments in the current login's
            // rights, and each contract-view row for an employee produces a separate row.
            string strSql = "SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,P15.ParamValueName as GradeLevelName,P16.ParamValueName as BusinessLevelName,  E.ParamValueName SexName, \n CONVERT(VARCHAR(10),A.Birthday,120) BirthdayDateTime, \n CONVERT(VARCHAR(10),A.Workdate,120) WorkdateDateTime, \n CONVERT(VARCHAR(10),A.JoinPartyDate,120) JoinPartyDateTime, \n CONVERT(VARCHAR(10),A.JoinWorkDate,120) JoinWorkDateTime, \n Ff.ParamValueName NationName, \n h.ParamValueName marriedName, \n j.ParamValueName FertilityPlanningName, \n k.ParamValueName polityName, \n l.ParamValueName bloodName, \n SUBSTRING(cl.ParamValueName,1,3) constellationName, \n m.ParamValueName teachDutyClassName, \n m2.ParamValueName teachDutyClassLevelName, \n n.ParamValueName eduLevelName, \n case when (EmployeePicPath is null or EmployeePicPath='') then '' else '../../../upload/user/'+ EmployeePicPath end as EmployeePicFullPath, \n CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName, case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName, P1.ParamValueName As InOutName,P2.ParamValueName As ChineseZodiacName,P3.ParamValueName As ResidenceTypeName,P4.ParamValueName As IntHealthName,P5.ParamValueName As isVeteranName, P6.ParamValueName As HoldingManagementLevelName,P7.ParamValueName As GMManagementLevelName,P8.ParamValueName As degreeName,P9.ParamValueName As Plate1Name,P10.ParamValueName As Plate2Name, P11.ParamValueName As postTypeName,P12.ParamValueName As RuitingChannelName,P13.ParamValueName As WorkTypeName,P14.ParamValueName As SalryTypeName,W.workCompanyName AS workCompanyName, case when dateadd(YEAR,DATEDIFF(year, BirthDay, GETDATE()),BirthDay)>GETDATE() then  DATEDIFF(year, BirthDay, GETDATE())-1 else DATEDIFF(year, BirthDay, GETDATE()) end as Yearsold, stuff(( select '/'+ convert(varchar(200),c.ParamValueName) from System_UserDepartment B with(nolock) left Join System_ParamValue C WITH(NOLOCK) on b.PostID=c.ParamValue and c.ParamTypeID=30 where A.userid=B.UserID  for xml path('')),1,1,'') as OtherPost,  contract.ContractSubjectName,contract.Number as ContractNumber,CONVERT(VARCHAR(10),change.ForceDate,120) as LastPostForceDate, case when isnull(contract.contractTimeType,1)=2 then CONVERT(VARCHAR(10),contract.beginDate,120) + '至今' else CONVERT(VARCHAR(10),contract.beginDate,120) + '至' +  CONVERT(VARCHAR(10),contract.endDate,120) end as ContractDate, D.OrderStr,P.OrderId,f.OrderID,g.OrderID, \n isnull(SA.AreaName,'') + isnull(SA2.AreaName,'') homeAreaName FROM System_Users A WITH(NOLOCK) \n LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID\n LEFT JOIN HR_WorkCompany W WITH(NOLOCK) ON A.workCompany = W.ID\n LEFT JOIN HR_Contract_View contract WITH(NOLOCK) ON A.userid = contract.userid\n Left join System_ParamValue E WITH(NOLOCK) on A.Sex = E.ParamValue and E.ParamTypeId='6' \n Left join System_ParamValue Ff WITH(NOLOCK) on A.Nation = Ff.ParamValue and Ff.ParamTypeId='10400502' \n left join system_paramvalue g WITH(NOLOCK)on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n Left join System_ParamValue h WITH(NOLOCK) on A.married = h.ParamValue and h.ParamTypeId='7' \n Left join System_ParamValue j WITH(NOLOCK) on A.FertilityPlanning = j.ParamValue and j.ParamTypeId='10405016' \n Left join System_ParamValue k WITH(NOLOCK) on A.polity = k.ParamValue and k.ParamTypeId='16' \n Left join System_ParamValue l WITH(NOLOCK) on A.blood = l.ParamValue and l.ParamTypeId='4' \n Left join System_ParamValue m WITH(NOLOCK) on A.teachDutyClass = m.ParamValue and m.ParamTypeId='17' \n Left join System_ParamValue m2 WITH(NOLOCK) on A.teachDutyClassLevel = m2.ParamValue and m2.ParamTypeId='10400538' \n Left join System_ParamValue n WITH(NOLOCK) on A.eduLevel = n.ParamValue and n.ParamTypeId='5' \n Left join System_ParamValue cl WITH(NOLOCK) on A.constellation = cl.ParamValue and cl.ParamTypeId='10400512' \n Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' \n left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' \n left join system_paramvalue s WITH(NOLOCK) on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 \n left join system_paramvalue P1 WITH(NOLOCK) on a.inout = P1.paramvalue and p1.paramtypeid = 1040051570 \n left join system_paramvalue P2 WITH(NOLOCK) on a.ChineseZodiac = P2.paramvalue and p2.paramtypeid = 1040051535 \n left join system_paramvalue P3 WITH(NOLOCK) on a.ResidenceType = P3.paramvalue and p3.paramtypeid = 10400504 \n left join system_paramvalue P4 WITH(NOLOCK) on a.IntHealth = P4.paramvalue and p4.paramtypeid = 1040051565 \n left join system_paramvalue P5 WITH(NOLOCK) on a.isVeteran = P5.paramvalue and p5.paramtypeid = 3 \n left join system_paramvalue P6 WITH(NOLOCK) on a.HoldingManagementLevel = P6.paramvalue and p6.paramtypeid = 1040051495 \n left join system_paramvalue P7 WITH(NOLOCK) on a.GMManagementLevel = P7.paramvalue and p7.paramtypeid = 1040051505 \n left join system_paramvalue P8 WITH(NOLOCK) on a.degree = P8.paramvalue and p8.paramtypeid = 10400535 \n left join system_paramvalue P9 WITH(NOLOCK) on a.Plate1 = P9.paramvalue and p9.paramtypeid = 1040051515 \n left join system_paramvalue P10 WITH(NOLOCK) on a.Plate2 = P10.paramvalue and p10.paramtypeid = 1040051525 \n left join system_paramvalue P11 WITH(NOLOCK) on a.postType = P11.paramvalue and p11.paramtypeid = 10400532 \n left join system_paramvalue P12 WITH(NOLOCK) on a.RuitingChannel = P12.paramvalue and p12.paramtypeid = 1040051204 \n left join system_paramvalue P13 WITH(NOLOCK) on a.WorkType = P13.paramvalue and p13.paramtypeid = 28 \n left join system_paramvalue P14 WITH(NOLOCK) on a.SalryType = P14.paramvalue and p14.paramtypeid = 1040051555 \n left join system_paramvalue P15 WITH(NOLOCK) on a.GradeLevel = P15.paramvalue and P15.paramtypeid = '1040051170' \n left join system_paramvalue P16 WITH(NOLOCK) on a.BusinessLevel = P16.paramvalue and P16.paramtypeid = '1040051230' \n left join System_Area SA WITH(nolock) on a.state = SA.AreaCode\n left join System_Area SA2 WITH(nolock) on a.city = SA2.AreaCode\n left join (  select b.ForceDate,b.UserID from   ( select max(a.ID) as maxid from HR_ChangeDetail A WITH(NOLOCK) inner Join  system_users B  WITH(NOLOCK) on a.UserID=b.UserID and A.NewPost=b.Post group by a.UserID) A  inner join HR_ChangeDetail B WITH(NOLOCK) on A.maxid=B.id) change on change.userid=A.userid  Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + " And DR.DepartmentID=A.DepartmentID \n WHERE 1=1 ";
            #endregion

            if (condition != null)
            {
                // Raw caller SQL, placed after WHERE 1=1 and before the isDifficulty filter, with
                // the same operator-precedence concern as in Query(string).
                strSql += condition + "\n";
            }

            #region//去除临时工
            // This query has no ORDER BY, so the row order is whatever the database returns.
            strSql = strSql + " And A.isDifficulty IN(-1,1,2,3) \n";
            #endregion

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
        /// <summary>
        /// 员工查询列表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUsers(string condition)
        {
            // Returns only names. A null condition adds nothing to the string, so every employee's
            // name comes back.
            string strSql = @"Select A.UserName 
From System_Users A WITH(NOLOCK) 
Where 1=1 "+condition;
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询转正提醒
        /// </summary>
        /// <returns></returns>
        public DataTable QueryZZRemind(Hashtable ht)
        {
            // @opUserID is always set to the current login and is added after the Hashtable
            // entries are converted.
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dsql = new DataTable();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.RunProc("HR_ZhuanzhengRemindQuery", pl, dsql);
            return dsql;
        }

        /// <summary>
        /// 查询转退休提醒
        /// </summary>
        /// <returns></returns>
        public DataSet QueryUserTuiXiuList(Hashtable ht)
        {
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataSet dsql = new DataSet();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);

            // Returns the whole DataSet, so every result set the procedure produces reaches the
            // caller.
            DataSource.RunProc("HR_QueryUserTuiXiuList", pl, dsql);
            return dsql;
        }
        
        /// <summary>
        /// 按上级部门查询员工——考勤按部门权限专用
        /// </summary>
        /// <param name="Roles">角色</param>
        /// <param name="DepartmentID">部门</param>
        /// <returns></returns>
        public DataTable QueryWorkCheckDepUsers(string Roles,string DepartmentID)
        {
            // The first attempt finds employees whose main department is DepartmentID, or who have
            // a System_UserDepartment row for it, and who hold one of the comma-separated role ids
            // in Roles and have IsDifficulty 0, 1 or 2. The second branch uses LEFT JOINs, but its
            // WHERE conditions on B and D drop unmatched rows just as inner joins would.
            string strSql = @"
                SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,
                g.ParamValueName as SalaryLevelName,
                CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                e.ParamValueName EduLevelName,D.ManageStyle,D.OutSourceStyle,
                D.OrderStr,P.OrderId,f.OrderID,g.OrderID
                FROM(
                    SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                    INNER JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                    WHERE A.DepartmentID=@DepartmentID
	                    AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                        AND A.IsDifficulty IN(0,1,2)

                    UNION

                    SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                    LEFT JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                    LEFT JOIN dbo.System_UserDepartment D WITH(NOLOCK) ON A.UserID=D.UserID
                    WHERE D.DepartmentID=@DepartmentID AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                        AND A.IsDifficulty IN(0,1,2)
                ) T
                LEFT JOIN  System_Users A WITH(NOLOCK) ON T.UserID=A.UserID
                Left join System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Left join System_ParamValue P  WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' 
                left join system_paramvalue f  WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501'
                left join system_paramvalue g  WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
                left join system_paramvalue e  WITH(NOLOCK) on a.EduLevel = e.paramvalue and e.paramtypeid = '5' 
                ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate
                ";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            DataTable dt = new DataTable();
            // Both values are bound as VarChar. f_splitstr splits Roles on commas inside SQL, so
            // "3,5" matches role 3 or role 5.
            pl.addParameter("@DepartmentID", SqlDbType.VarChar, 0, DepartmentID);
            pl.addParameter("@Roles", SqlDbType.VarChar, 0, Roles);
            DataSource.Query(strSql, pl, dt);
            // Falls back only when the direct department match found nobody.
            if (dt.Rows.Count == 0)
            {
                // Widens the match to departments in the same BelongToDepId group, using a
                // department's own id when BelongToDepId is NULL. For example, if departments 7
                // and 8 both have BelongToDepId 3, asking for 7 also returns the staff of 8 and of
                // department 3 itself.
                strSql = @"
                    SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,
                    g.ParamValueName as SalaryLevelName,
                    CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                    e.ParamValueName EduLevelName,D.ManageStyle,D.OutSourceStyle,
                    D.OrderStr,P.OrderId,f.OrderID,g.OrderID
                    FROM(
                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        INNER JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON ISNULL(D.BelongToDepId,D.DepartmentID)=ISNULL(C.BelongToDepId,C.DepartmentID)
                        WHERE C.DepartmentID=@DepartmentID
	                        AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                        UNION

                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        LEFT JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_UserDepartment D WITH(NOLOCK) ON A.UserID=D.UserID
                        LEFT JOIN dbo.System_Department E WITH(NOLOCK) ON E.DepartmentID=D.DepartmentID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON ISNULL(E.BelongToDepId,E.DepartmentID)=ISNULL(C.BelongToDepId,C.DepartmentID)
                        WHERE C.DepartmentID=@DepartmentID AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                    ) T
                    LEFT JOIN  System_Users A WITH(NOLOCK) ON T.UserID=A.UserID
                    Left join System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                    Left join System_ParamValue P  WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' 
                    left join system_paramvalue f  WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501'
                    left join system_paramvalue g  WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
                    left join system_paramvalue e  WITH(NOLOCK) on a.EduLevel = e.paramvalue and e.paramtypeid = '5' 
                    ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate
                    ";
                COSystemLib.Base.ParameterList pl1 = new COSystemLib.Base.ParameterList();
                pl1.addParameter("@DepartmentID", SqlDbType.VarChar, 0, DepartmentID);
                pl1.addParameter("@Roles", SqlDbType.VarChar, 0, Roles);
                // Fills the same table, which is empty at this point.
                DataSource.Query(strSql, pl1, dt);
            }

            // A third attempt runs only if the group match also found nobody.
            if (dt.Rows.Count == 0)
            {
                // Widens further to departments that share a SalaryDepartmentID, again falling
                // back to a department's own id when the column is NULL.
                strSql = @"
                    SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,
                    g.ParamValueName as SalaryLevelName,
                    CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                    e.ParamValueName EduLevelName,D.ManageStyle,D.OutSourceStyle,
                    D.OrderStr,P.OrderId,f.OrderID,g.OrderID
                    FROM(
                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        INNER JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON ISNULL(D.SalaryDepartmentID,D.DepartmentID)=ISNULL(C.SalaryDepartmentID,C.DepartmentID)
                        WHERE C.DepartmentID=@DepartmentID
	                        AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,',')) AND A.IsDifficulty IN(0,1,2)

                        UNION

                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        LEFT JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_UserDepartment D WITH(NOLOCK) ON A.UserID=D.UserID
                        LEFT JOIN dbo.System_Department E WITH(NOLOCK) ON D.DepartmentID=E.DepartmentID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON ISNULL(E.SalaryDepartmentID,E.DepartmentID)=ISNULL(C.SalaryDepartmentID,C.DepartmentID)
                        WHERE C.DepartmentID=@DepartmentID AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                    ) T
                    LEFT JOIN  System_Users A WITH(NOLOCK) ON T.UserID=A.UserID
                    Left join System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                    Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' 
                    left join system_paramvalue f WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501'
                    left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
                    left join system_paramvalue e WITH(NOLOCK) on a.EduLevel = e.paramvalue and e.paramtypeid = '5' 
                    ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate
                    ";
                COSystemLib.Base.ParameterList pl2 = new COSystemLib.Base.ParameterList();
                pl2.addParameter("@DepartmentID", SqlDbType.VarChar, 0, DepartmentID);
                pl2.addParameter("@Roles", SqlDbType.VarChar, 0, Roles);
                DataSource.Query(strSql, pl2, dt);
            }
            // May be empty after all three attempts.
            return dt;

        }

        /// <summary>
        /// 按发薪部门查询员工——考勤按部门权限专用
        /// </summary>
        /// <param name="Roles">角色</param>
        /// <param name="DepartmentID">部门</param>
        /// <returns></returns>
        public DataTable QueryWorkCheckCompanyUsers(string Roles, string DepartmentID)
        {
            // Starts with the salary-department grouping, the widest rule used by
            // QueryWorkCheckDepUsers, matching both main and secondary department memberships.
            string strSql = @"
                    SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,
                    g.ParamValueName as SalaryLevelName,
                    CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                    e.ParamValueName EduLevelName,D.ManageStyle,D.OutSourceStyle,
                    D.OrderStr,P.OrderId,f.OrderID,g.OrderID
                    FROM(
                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        INNER JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON ISNULL(D.SalaryDepartmentID,D.DepartmentID)=ISNULL(C.SalaryDepartmentID,C.DepartmentID)
                        WHERE C.DepartmentID=@DepartmentID
	                        AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                        UNION

                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        LEFT JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_UserDepartment D WITH(NOLOCK) ON A.UserID=D.UserID
                        LEFT JOIN dbo.System_Department E WITH(NOLOCK) ON D.DepartmentID=e.DepartmentID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON ISNULL(E.SalaryDepartmentID,E.DepartmentID)=ISNULL(C.SalaryDepartmentID,C.DepartmentID)
                        WHERE C.DepartmentID=@DepartmentID AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                    ) T
                    LEFT JOIN  System_Users A WITH(NOLOCK) ON T.UserID=A.UserID
                    Left join System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                    Left join System_ParamValue P  WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' 
                    left join system_paramvalue f  WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501'
                    left join system_paramvalue g  WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
                    left join system_paramvalue e  WITH(NOLOCK) on a.EduLevel = e.paramvalue and e.paramtypeid = '5' 
                    ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate
                    ";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            DataTable dt = new DataTable();

            pl.addParameter("@DepartmentID", SqlDbType.VarChar, 0, DepartmentID);
            pl.addParameter("@Roles", SqlDbType.VarChar, 0, Roles);
            DataSource.Query(strSql, pl, dt);

            // Falls back only when the salary grouping found nobody.
            if (dt.Rows.Count == 0)
            {
                // Two-hop widening: an employee's department goes to its BelongToDepId group, and
                // each department in that group goes to its salary group. Employees match when the
                // requested department is in that final set. Again, a NULL column means the
                // department's own id.
                strSql = @"
                    SELECT A.*,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,f.ParamValueName As BusinessName,
                    g.ParamValueName as SalaryLevelName,
                    CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,
                    e.ParamValueName EduLevelName,D.ManageStyle,D.OutSourceStyle,
                    D.OrderStr,P.OrderId,f.OrderID,g.OrderID
                    FROM(
                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        INNER JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID=C.DepartmentID
                        LEFT JOIN dbo.System_Department E WITH(NOLOCK) ON ISNULL(C.BelongToDepId,C.DepartmentID)=ISNULL(E.BelongToDepId,E.DepartmentID)
                        LEFT JOIN dbo.System_Department D WITH(NOLOCK) ON ISNULL(E.SalaryDepartmentID,E.DepartmentID)=ISNULL(D.SalaryDepartmentID,D.DepartmentID)
                        WHERE D.DepartmentID=@DepartmentID
	                        AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                        UNION

                        SELECT DISTINCT A.UserID FROM System_Users A WITH(NOLOCK)
                        LEFT JOIN dbo.System_RoleUser B WITH(NOLOCK) ON A.UserID=B.UserID
                        LEFT JOIN dbo.System_UserDepartment D WITH(NOLOCK) ON A.UserID=D.UserID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON D.DepartmentID=C.DepartmentID
                        LEFT JOIN dbo.System_Department F WITH(NOLOCK) ON ISNULL(C.BelongToDepId,C.DepartmentID)=ISNULL(F.BelongToDepId,F.DepartmentID)
                        LEFT JOIN dbo.System_Department E WITH(NOLOCK) ON ISNULL(F.SalaryDepartmentID,F.DepartmentID)=ISNULL(E.SalaryDepartmentID,E.DepartmentID)
                        WHERE E.DepartmentID=@DepartmentID AND B.RoleID IN(SELECT F1 FROM dbo.f_splitstr(@Roles,','))
                            AND A.IsDifficulty IN(0,1,2)
                    ) T
                    LEFT JOIN  System_Users A WITH(NOLOCK) ON T.UserID=A.UserID
                    Left join System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                    Left join System_ParamValue P  WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' 
                    left join system_paramvalue f  WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501'
                    left join system_paramvalue g  WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
                    left join system_paramvalue e  WITH(NOLOCK) on a.EduLevel = e.paramvalue and e.paramtypeid = '5' 
                    ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate
                    ";
                COSystemLib.Base.ParameterList pl1 = new COSystemLib.Base.ParameterList();
                pl1.addParameter("@DepartmentID", SqlDbType.VarChar, 0, DepartmentID);
                pl1.addParameter("@Roles", SqlDbType.VarChar, 0, Roles);
                DataSource.Query(strSql, pl1, dt);
            }
            // Returns the second result when the first was empty, otherwise the first.
            return dt;
        }

        /// <summary>
        /// 按条件查询员工
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryUsersRole(string Condition)
        {
            
            // Reads System_RoleUser rows, not employee rows.
            string strSql = @"SELECT A.*
            FROM dbo.System_RoleUser A WITH(NOLOCK)
            WHERE 1=1 ";
            // A null Condition also passes this test, and appending null adds nothing, so every
            // role-user row is returned.
            if (Condition != "")
            {
                strSql += Condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        public COSystemLib.Base.ReturnCode SaveFile(string FileName, string FileContent, int FileSize, string FileID)
        {
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();
            // Uses the configured photo root when there is one. The relative folder starts with
            // "upload/" only when no root is configured and the OSS flag is off, and is then
            // followed by "User/" and a yyyyMM/ month folder.
            string savePath = COSystemLib.Tools.FileUoload.GetUserPhotoPath;
            string filePath = ((string.IsNullOrEmpty(COSystemLib.Tools.FileUoload.GetUserPhotoPath)) && !COSystemLib.Tools.FileUoload.ISOSS) ? "upload/" : string.Empty;
            filePath = filePath + "User/" + System.DateTime.Now.ToString("yyyyMM/");
            // Without a configured root, files go under the web application's physical path, which
            // requires a live request.
            string serverPath = string.IsNullOrEmpty(savePath) ? System.Web.HttpContext.Current.Request.PhysicalApplicationPath : savePath;

            // Reached only when both the configured path and the application path are empty.
            if (string.IsNullOrEmpty(serverPath))
            {
                rc.Code = -100;
                rc.Summary = "员工照片身份证等信息存放路径未设置!";
                return rc;
            }

            string pre = string.Empty;
            string Suff = string.Empty;
            //获得文件的前后缀
            new COSystemLib.Tools.FileUoload().GetSuffix(FileName, ref pre, ref Suff);

            //规定虚拟路径下实体文件的名字（经过修改的）
            FileName = string.Format("{0}{1}{2}{3}", pre, System.DateTime.Now.ToString("yyyyMMddHHmmss"), "1", Suff);
            //临时文件夹的虚拟路径
            string uploadFilePath = System.IO.Path.Combine(filePath, FileName);

            //判断服务器上的文件夹是否存在，如果不存在此文件夹，创建此文件夹
            if (!System.IO.Directory.Exists(serverPath + filePath))
                System.IO.Directory.CreateDirectory(serverPath + filePath);

            //将内容转成二进制流
            byte[] b = Convert.FromBase64String(FileContent);

            //将二进制流输出到对应路径的文件中
            string url = serverPath + filePath + FileName;
            // FileMode.Append creates the file if it does not exist. If it already exists, as with
            // a same-second duplicate, the new bytes are added to the end of it.
            System.IO.Stream ss = new System.IO.FileStream(url, System.IO.FileMode.Append);
            ss.Write(b, 0, b.Length);
            ss.Close();

            //将文件的虚拟路径 date 等 放入到文件数据表中
            Hashtable ht = new Hashtable();
            // These keys are the field names given to SystemFile.Add. URL holds the relative
            // folder and file name, and SavePath holds the configured root, which may be empty.
            ht.Add("FileID", FileID);
            ht.Add("FileName", FileName);
            ht.Add("SavePath", savePath);
            ht.Add("URL", filePath + FileName);
            ht.Add("DateTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            ht.Add("FileSize", FileSize.ToString());

            SystemFile file = new SystemFile();
            COSystemLib.Base.ReturnCode ignoreRet = file.Add(ht);

            // The caller receives SystemFile.Add's result, so a failure to record the file shows
            // up here even though the bytes were already written.
            rc = ignoreRet;
            return rc;
        }

        /// <summary>
        /// 更新员工信息登记表信息
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode UpdateHR_UserInfoRegister()
        {
            COSystemLib.Base.ReturnCode rc;
            rc = new COSystemLib.Base.ReturnCode();
            // Code 100 is set before the procedure runs and is returned as it is.
            rc.Code = 100;
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // The procedure runs on a separate Task with its own Database instance. The task is
            // never awaited, so the returned code says nothing about whether the update succeeded,
            // and errors inside the task are not reported to the caller.
            Task<COSystemLib.Base.ReturnCode> za = Task.Factory.StartNew<COSystemLib.Base.ReturnCode>(() =>
            {
                COSystemLib.Base.Database db = new COSystemLib.Base.Database();
                return db.RunProc("HR_UserInfoRegister_Update", pl);
            });
            return rc;
        }

        /// <summary>
        /// 更输日期终工种班次
        /// </summary>
        /// <returns></returns>
        public void DelUserWorkClas(Hashtable ht)
        {
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dsql = new DataTable();
            // The current login is added as @UserID after the caller's entries are converted.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // The procedure is started on a separate Task with its own Database instance and is
            // not awaited, so this method returns before the procedure finishes and reports no
            // result.
            Task<COSystemLib.Base.ReturnCode> za = Task.Factory.StartNew<COSystemLib.Base.ReturnCode>(() =>
            {
                COSystemLib.Base.Database db = new COSystemLib.Base.Database();
                return db.RunProc("HR_ChangeWorkdate_DelWorkClass", pl);
            });
        }

    }
}
