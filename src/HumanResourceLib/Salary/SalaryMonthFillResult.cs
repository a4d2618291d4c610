/*
 * Reads and writes HR_SalaryMonthFill. Each row is one fill-in item for one user under a TaskID or
 * GUID, with FillSetID pointing into HR_SalaryMonthFillSet. Item-level reads return rows with the
 * item's FillSetName. User-level reads group item rows back into one row per user and batch.
 * Several reads can be limited to departments granted to the current user through
 * System_UserDepartmentRight. QueryUserForAutoFill selects users for a month by date rules. Save
 * and DeleteTemp work on HR_SalaryMonthFillTemp, SaveAll hands a batch to a stored procedure, and
 * Delete removes item rows.
 */
using System;
using System.Data;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using COSystemLib.BPMWorkFlow;

namespace HumanResourceLib.Salary
{
    /// <summary>HR_SalaryMonthFIll的摘要说明</summary>
    public class SalaryMonthFillResult : BusinessBase
    {
        public SalaryMonthFillResult()
            : base("HR_SalaryMonthFIll")
        {

        }

        #region 查询
        /// <summary>查询</summary>
        /// <returns>填报项表结构</returns>
        public DataTable Query(string TaskID,string GUID)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            // The left join keeps items whose FillSetID matches no set, with FillSetName null.
            string Sql = "select A.*,B.FillSetName from HR_SalaryMonthFIll A WITH(NOLOCK) \n Left join HR_SalaryMonthFillSet B WITH(NOLOCK) ON A.FillSetID=B.ID \n Where 1=1 \n";
            // An empty TaskID or GUID skips that filter. A null is bound as an empty string.
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            // Sorted by item ID, then by the set's OrderID.
            Sql += " Order by A.ID,B.OrderID ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;

        }

        /// <summary>查询</summary>
        /// <returns>填报项表结构</returns>
        public DataTable Query(string TaskID, string GUID,string IsRight)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            // U is joined only so the optional rights join can reach the item owner's department.
            string Sql = "select A.*,B.FillSetName from HR_SalaryMonthFIll A WITH(NOLOCK) \n Left join HR_SalaryMonthFillSet B WITH(NOLOCK) ON A.FillSetID=B.ID \n " +
                                    "LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID=U.UserID";
            // Only the exact string "1" adds the rights join, keeping items whose owner's
            // department is granted to the current SystemUsers.UserID. Any other value, including
            // null, returns all departments.
            if (IsRight == "1")
            {
                Sql += " INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON U.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "'";
            }
            // WHERE is appended after the optional join because a JOIN must come before the WHERE
            // clause.
            Sql += " Where 1=1 \n";
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            Sql += " Order by A.ID,B.OrderID ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;

        }

        public DataTable Query(string Condition)
        {
            // Always applies the department-rights filter and requires the TaskID to exist in the
            // workflow task table, with no state restriction. Condition follows Where 1=1, so it
            // should start with AND and may use the aliases A, B, D, U and DR.
            DataTable returnData = new DataTable();
            string Sql = "Select  A.*,B.FillSetName  \n "
                        + "From HR_SalaryMonthFill A WITH(NOLOCK) \n "
                        + "Left join HR_SalaryMonthFillSet B WITH(NOLOCK) ON A.FillSetID=B.ID \n "
                        + "Inner join " + BPMDBSetting.DBName + "..BPMInstTasks D WITH(NOLOCK) ON A.TaskID = D.TaskID \n "
                        + "Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n "
                        + "INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON "
                        + "U.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "' "
                        + "Where 1=1  \n";
            if (Condition != "")
            {
                Sql = Sql + Condition;
            }
            Sql += " Order by A.ID,B.OrderID \n";
            DataSource.Query(Sql, null, returnData);

            return returnData;

        }

        /// <summary>
        /// DISTINCT returns each item definition used in the batch once, ordered by the set's
        /// OrderID then ID. Items whose FillSetID matches no set collapse into a single row of
        /// nulls.
        /// </summary>
        public DataTable QueryFillSetName(string TaskID,string GUID)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            string Sql = "select DISTINCT B.ID,B.FillSetName,B.OrderID from HR_SalaryMonthFIll A WITH(NOLOCK) \n Left join HR_SalaryMonthFillSet B WITH(NOLOCK) ON A.FillSetID=B.ID \n Where 1=1 \n";
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
             Sql += " Order by B.OrderID,B.ID ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;
        }

        
        /// <summary>QueryFillSet</summary>
        /// <returns>填报项表结构</returns>
        public DataTable QueryFillSet(string Condition)
        {
            // Returns every item definition, including those with IsDel set, unless Condition
            // filters them out.
            DataTable returnData = new DataTable();
            string Sql = "select A.* from HR_SalaryMonthFillSet A WITH(NOLOCK) \n Where 1=1 \n";
            if (Condition != "")
            {
                Sql += Condition;
            }
            Sql += " Order by A.OrderID,A.ID ";
            DataSource.Query(Sql, null, returnData);

            return returnData;

        }

        /// <summary>
        /// Collapses per-item rows into one row per user and batch by grouping on every selected
        /// column, and orders users by their smallest item ID. If any grouped column differs
        /// between a user's item rows, for example two different Remark values, that user appears
        /// twice. Departmentname comes from the fill row, while AncestorName and WorkCompanyName
        /// come from the user's current department and company.
        /// </summary>
        public DataTable QueryUser(string TaskID, string GUID)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            string Sql = "Select TaskID,SalaryMonth,PayMonth,GUID,A.UserName,A.Departmentname, \n A.PostTitle,A.Remark,A.UserID,A.CertificateName, \n E.AncestorName,C.WorkCompanyName \n "
                        +"From HR_SalaryMonthFill A WITH(NOLOCK) \n "
                        +"Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n "
                        +"left join HR_WorkCompany C WITH(NOLOCK) ON C.ID=U.WorkCompany \n "
                        +"left join System_Department E WITH(NOLOCK) ON E.DepartmentID=U.DepartmentID  \n "
                        + "Where 1=1 \n";
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            Sql = Sql + "GROUP BY TaskID,SalaryMonth,PayMonth,GUID,A.UserName,A.Departmentname,E.AncestorName,C.WorkCompanyName,A.PostTitle,A.Remark,A.UserID,A.CertificateName";
            Sql += " Order by min(A.ID) ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;
        }

        /// <summary>
        /// Same output as the two-argument overload. The optional rights join sits between the user
        /// join and the company and department joins because it depends on U.
        /// </summary>
        public DataTable QueryUser(string TaskID, string GUID,string IsRight)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            string Sql = "Select TaskID,SalaryMonth,PayMonth,GUID,A.UserName,A.Departmentname, \n A.PostTitle,A.Remark,A.UserID,A.CertificateName, \n E.AncestorName,C.WorkCompanyName \n "
                        + "From HR_SalaryMonthFill A WITH(NOLOCK) \n "
                        + "Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n";
            if (IsRight == "1")
            {
                Sql = Sql + " INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON U.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "'";
            }
            Sql = Sql + " left join HR_WorkCompany C WITH(NOLOCK) ON C.ID=U.WorkCompany \n "
                        + "left join System_Department E WITH(NOLOCK) ON E.DepartmentID=U.DepartmentID  \n "
                        + "Where 1=1 \n";
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            Sql = Sql + "GROUP BY TaskID,SalaryMonth,PayMonth,GUID,A.UserName,A.Departmentname,E.AncestorName,C.WorkCompanyName,A.PostTitle,A.Remark,A.UserID,A.CertificateName";
            Sql += " Order by min(A.ID) ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;
        }

        /// <summary>
        /// Query_Page takes a single FROM and one order column, so the grouping happens in a
        /// derived table T that carries MIN(A.ID) as ID. T.ID serves both as the paging order and
        /// as the key joining back to that first item row as B. TaskID and GUID are embedded inside
        /// T with single quotes doubled, and Query_Page gets an empty filter. Unlike the non-paged
        /// overloads, T has no Departmentname column.
        /// </summary>
        public DataTable QueryUser(string TaskID, string GUID,int PageSize, int PageIndex,string IsRight)
        {
            string strField = " T.* ";
            string Condition = "";
            if (TaskID != "")
            {
                Condition += " AND A.TaskID='" + (TaskID ?? "").Replace("'", "''") + "' ";
            }
            if (GUID != "")
            {
                Condition += " AND A.GUID='" + (GUID ?? "").Replace("'", "''") + "' ";
            }

            string strFrom = " (SELECT TaskID,SalaryMonth,PayMonth,GUID,A.UserName,E.AncestorName,MIN(A.ID) AS ID,\n"
                            +"     A.PostTitle,A.Remark,A.UserID,A.CertificateName,C.WorkCompanyName \n"
                            +"     From HR_SalaryMonthFill A WITH(NOLOCK) \n"
                            + "     Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n";
        // Same rule as the other overloads: only "1" limits results to departments granted to the
        // current user.
        if(IsRight=="1"){
            strFrom += " INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON U.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "'";
        }
        strFrom += "     left join HR_WorkCompany C WITH(NOLOCK) ON C.ID=U.WorkCompany \n"
                            +"     left join System_Department E WITH(NOLOCK) ON E.DepartmentID=U.DepartmentID  \n"
                            +"     WHERE 1=1 \n" + Condition
                            + "     GROUP BY TaskID,SalaryMonth,PayMonth,GUID,A.UserName,E.AncestorName,C.WorkCompanyName,A.PostTitle,A.Remark,A.UserID,A.CertificateName \n"
                            + " ) T \n"
                            + " LEFT JOIN HR_SalaryMonthFill B  WITH(NOLOCK) ON T.ID=B.ID";

            string strOrder = " T.ID ";
            Int32 orderType = 0;
            DataTable dt = new DataTable();
            DataSource.Query_Page(strFrom, strField, strOrder, "", PageSize, PageIndex, orderType, out dt);
            return dt;
        }

        /// <summary>
        /// Selects users from System_Users in departments granted to the current user. Users with
        /// IsDifficulty 1 or 2 qualify when workdate is before the first day of month. Users with
        /// IsDifficulty 3 qualify when Children is on or after the first day of the month before.
        /// Month is expected as year-month text so that appending '-01' yields that first day.
        /// </summary>
        public DataTable QueryUserForAutoFill(string month,string DepartmentID,string GradeLevel)
        {
            string Condition = "";
            // An empty DepartmentID or GradeLevel applies no filter on that column. Non-empty
            // values are turned into IN lists by FormatIN.
            if (DepartmentID != "")
            {
                Condition = " AND A.DepartmentID IN(" + PublicFuction.FormatIN(DepartmentID) + ")";
            }
            if (GradeLevel != "")
            {
                Condition += " AND A.GradeLevel IN(" + PublicFuction.FormatIN(GradeLevel) + ")";
            }
            ParameterList pl = new ParameterList();
            pl.addParameter("@Month", SqlDbType.VarChar, 0, month ?? "");
            string Sql = " SELECT A.*,E.Departmentname \n"
                            + "     From System_Users A WITH(NOLOCK) \n"
                            + "     left join System_Department E WITH(NOLOCK) ON E.DepartmentID=A.DepartmentID  \n"
                            + "     INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON A.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "' \n"
                            + "     WHERE ((IsDifficulty  in (1,2) and workdate < @Month + '-01') or  \n"
                            + "   (IsDifficulty =3 and Children >= DateAdd(m,-1,@Month + '-01')))  \n" + Condition
                            + "     order BY A.DepartmentID,A.UserName,A.UserID,A.PostTitle  \n";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// Always applies the department-rights filter and requires a workflow task row.
        /// CertificateName comes from the user record U rather than from the fill row. Condition
        /// lands before GROUP BY, so it filters item rows, not groups.
        /// </summary>
        public DataTable QueryUser(string Condition)
        {
            DataTable returnData = new DataTable();
            string Sql = " Select A.TaskID,A.GUID,A.SalaryMonth,A.PayMonth,A.UserName,A.DepartmentName, \n A.PostTitle,A.Remark,A.UserID,U.CertificateName, \n E.AncestorName,C.WorkCompanyName \n "
                        + "From HR_SalaryMonthFill A WITH(NOLOCK) \n "
                        + "Inner join " + BPMDBSetting.DBName + "..BPMInstTasks D WITH(NOLOCK) ON A.TaskID = D.TaskID \n "
                        + "Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n "
                        + "INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON "
                        + "U.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "' \n "
                        + "left join HR_WorkCompany C WITH(NOLOCK) ON C.ID=U.WorkCompany \n "
                        + "left join System_Department E WITH(NOLOCK) ON E.DepartmentID=U.DepartmentID  \n "
                        + "Where 1=1 \n";
            if (Condition != "")
            {
                Sql = Sql + Condition;
            }

            Sql += "GROUP BY A.TaskID,A.SalaryMonth,A.PayMonth,A.GUID,A.UserName,"
                        +"A.DepartmentName,E.AncestorName,C.WorkCompanyName,A.PostTitle,A.Remark,A.UserID,U.CertificateName \n"
                        + " Order by min(A.ID) \n";

            DataSource.Query(Sql, null, returnData);
            return returnData;
        }

        //分页查询
        public DataTable QueryUser(string Condition, Int32 PageSize, Int32 PageIndex)
        {
             // Same derived-table paging as the TaskID/GUID overload, but with the rights join and
             // the workflow task join always present. Condition is placed inside T's WHERE, so it
             // must refer to the inner aliases such as A, U, D, C and E.
             string strField = " T.* ";
            string strFrom = " (SELECT A.TaskID,A.GUID,A.SalaryMonth,A.PayMonth,A.UserName,A.Departmentname,MIN(A.ID) AS ID,\n"
                            +"     A.PostTitle,A.Remark,A.UserID,U.CertificateName, \n"
                            +"     E.AncestorName,C.WorkCompanyName \n"
                            +"     From HR_SalaryMonthFill A WITH(NOLOCK) \n"
                            +"     Inner join "+ BPMDBSetting.DBName +"..BPMInstTasks D WITH(NOLOCK) ON A.TaskID = D.TaskID \n"
                            +"     Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n"
                            +"     INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON "
                            +"U.departmentId=DR.departmentId AND DR.UserID='" + SystemUsers.UserID.ToString() + "' \n"
                            +"     left join HR_WorkCompany C WITH(NOLOCK) ON C.ID=U.WorkCompany \n"
                            +"     left join System_Department E WITH(NOLOCK) ON E.DepartmentID=U.DepartmentID  \n"
                            +"     WHERE 1=1 \n" + Condition
                            + "     GROUP BY  A.TaskID,A.SalaryMonth,A.PayMonth,A.GUID,A.UserName,"
                            +"A.Departmentname,E.AncestorName,C.WorkCompanyName,A.PostTitle,A.Remark,A.UserID,U.CertificateName \n"
                            + " ) T \n"
                            + " LEFT JOIN HR_SalaryMonthFill B WITH(NOLOCK) ON T.ID=B.ID";
            string strOrder = " T.ID ";
            Int32 orderType = 0;
            DataTable dt = new DataTable();
            DataSource.Query_Page(strFrom, strField, strOrder, "", PageSize, PageIndex, orderType, out dt);
            return dt;
        }

        #endregion

        #region 保存表
        /// <summary>
        /// Stamps the current user and time, then inserts ht into HR_SalaryMonthFillTemp rather
        /// than the main table. Add throws if ht already has CreateUserID or CreateDate. No success
        /// summary is set.
        /// </summary>
        public ReturnCode Save(System.Collections.Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            ht.Add("CreateUserID", SystemUsers.UserID);
            ht.Add("CreateDate", System.DateTime.Now.ToString());
            StringBuilder strBuild = new StringBuilder();
            strBuild.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryMonthFillTemp"));
            rc = DataSource.Execute(strBuild.ToString(), null);
            return rc;
        }


        #endregion

        #region 提交数据
        /// <summary>
        /// Passes the current user, TaskID and GUID, as given, to HR_SalaryMonthFillResult_Save and
        /// returns the table it fills.
        /// </summary>
        public DataTable SaveAll(string TaskID, string GUID)
        {

            ParameterList list = new ParameterList();
            list.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            list.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID);
            list.addParameter("@GUID", SqlDbType.VarChar, 0, GUID);

            DataTable dt = new DataTable();
            DataSource.RunProc("HR_SalaryMonthFillResult_Save", list, dt);
            return dt;
        }


        #endregion

        #region 删除申请
        /// <summary>
        /// TaskID takes precedence over GUID. With both empty, AND 1=0 keeps the delete from
        /// touching any row.
        /// </summary>
        public ReturnCode Delete(string TaskID,string GUID)
        {
            ParameterList pl = new ParameterList();
            string strSql = "Delete from HR_SalaryMonthFIll Where 1=1";
            if (TaskID != "")
            {
                strSql = strSql + " AND TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            else if (GUID != "")
            {
                strSql = strSql + " AND GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            else
                strSql = strSql + " AND 1=0 ";
            ReturnCode rc = DataSource.Execute(strSql, pl);
            return rc;
        }

        /// <summary>
        /// Only GUID selects rows here. An empty GUID deletes nothing because of the 1=0 guard.
        /// </summary>
        public ReturnCode DeleteTemp(string GUID)
        {
            ParameterList pl = new ParameterList();
            string strSql = "Delete from HR_SalaryMonthFillTemp Where 1=1";
            if (GUID != "")
            {
                strSql = strSql + " AND GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            else
                strSql = strSql + " AND 1=0 ";
            ReturnCode rc = DataSource.Execute(strSql, pl);
            return rc;
        }

        #endregion

    }
}
