/*
 * Reads and writes assessment plans in HR_Assess and its per-department tables, sending every
 * query and write through the DataSource inherited from BusinessBase. Read methods build SQL text,
 * append any caller filter after WHERE 1=1, and return a filled DataTable. Several of them keep
 * only departments that the current user has a System_UserDepartmentRight row for. Write methods
 * pass named parameters to stored procedures or to one UPDATE, always including
 * SystemUsers.UserID, and return the ReturnCode as they receive it. CanOperate reports whether a
 * plan still has Status 0, the state in which it may be changed.
 */
using System;
using System.Data;
using System.Web;

using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace Hr.Assess
{
    /// <summary>
    /// 考核
    /// </summary>
    public class HR_Assess : BusinessBase
    {
        public HR_Assess()
            : base("HR_Assess")
        {

        }

        /// <summary>
        /// 查询统计数据
        /// </summary>
        public DataTable Query(string condition)
        {
            // Builds display columns in SQL. StatusName comes from Status 0–2 and KindName from
            // Kind 1–3. YearName comes from Kind with Year and Quarter. TypeName treats a NULL or
            // 0 TypeID as department and anything else as employee. A value outside these ranges
            // gives a NULL name. For a monthly plan, Year holds year and month together: Year
            // 123406 divided by 100 gives 1234, and the remainder gives 6. The INNER JOIN keeps
            // only plans whose department the current user has a rights row for.
            string strSql = @" SELECT A.*,B.UserName,CASE WHEN A.[Status]=0 THEN '未发起' WHEN A.[Status]=1 THEN '处理中'  
 WHEN A.[Status]=2 THEN '已完成' END AS StatusName,C.DepartmentName, 
 CASE WHEN A.Kind=1 THEN '年度' WHEN A.Kind=2 THEN '季度' WHEN A.Kind=3 THEN '月度' END AS KindName, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName, 
 Case When Isnull(A.TypeID,0)=0 Then '部门' else '员工' END AS TypeName 
 From HR_Assess A WITH(NOLOCK) 
 Left Join System_Users B WITH(NOLOCK) ON A.CreateUserID = B.UserID 
 Left Join dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID = C.DepartmentID 
 INNER JOIN dbo.System_UserDepartmentRight D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID AND D.UserID=" + SystemUsers.UserID.ToString() + @" 
 WHERE 1=1 ";

            // The filter is added as raw SQL after WHERE 1=1, so it must begin with AND. An empty
            // string adds nothing, and so does null, because joining null onto a string appends no
            // text.
            if (condition != "")
            {
                strSql += condition;
            }
            // Newest plans come first.
            strSql += " order by A.CreateTime desc \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }


        public DataTable QueryFillDepartment(string condition)
        {
            // Lists the departments attached to plans in HR_AssessFillDepartment, with each plan's
            // task and status, the charge and manage user names, and the department names.
            string strSql = @" SELECT A.*,C.TaskID,C.Status,U1.UserName ChargeName,U2.UserName ManageName,D.AncestorName,D.DepartmentName 
FROM HR_AssessFillDepartment A WITH(NOLOCK) 
LEFT JOIN HR_Assess C WITH(NOLOCK) ON A.AssessID=C.ID 
LEFT JOIN System_Users U1 WITH(NOLOCK) ON A.ChargeUserID=U1.UserID 
LEFT JOIN System_Users U2 WITH(NOLOCK) ON A.ManageUserID=U2.UserID 
LEFT JOIN System_Department D WITH(NOLOCK) ON  D.DepartmentID=A.DepartmentID 
WHERE 1=1 
";
            // With an empty filter, A.ID=0 is added so the call returns only a row with ID 0
            // rather than the whole table. A null condition takes this branch instead, appends
            // nothing, and so applies no filter.
            if (condition != "")
            {
                strSql += condition;
            }
            else
            {
                strSql += " AND A.ID=0 ";
            }
            // Rows follow the department order string, then row ID.
            strSql += " order by D.OrderStr,A.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        public DataTable QueryDepartment(string condition)
        {
            // Has the same shape as QueryFillDepartment but reads HR_AssessDepartment, and adds a
            // template name looked up in System_ParamValue under one fixed ParamTypeID. A
            // TemplateID with no matching value leaves TemplateName NULL.
            string strSql = @" SELECT A.*,C.Status,C.TaskID,U1.UserName ChargeName,U2.UserName ManageName,P1.ParamValueName TemplateName,D.AncestorName 
FROM HR_AssessDepartment A WITH(NOLOCK) 
LEFT JOIN HR_Assess C WITH(NOLOCK) ON A.AssessID=C.ID 
LEFT JOIN System_Users U1 WITH(NOLOCK) ON A.ChargeUserID=U1.UserID 
LEFT JOIN System_Users U2 WITH(NOLOCK) ON A.ManageUserID=U2.UserID 
LEFT JOIN System_ParamValue P1 WITH(NOLOCK) ON A.TemplateID = P1.ParamValue AND P1.ParamTypeID='104002' 
LEFT JOIN System_Department D WITH(NOLOCK) ON  D.DepartmentID=A.DepartmentID 
WHERE 1=1 
";
            // An empty filter narrows to A.ID=0, as in QueryFillDepartment, and null adds no
            // filter.
            if (condition != "")
            {
                strSql += condition;
            }
            else
            {
                strSql += " AND A.ID=0";
            }
            // Rows are grouped by template, then ordered by department.
            strSql += " order by A.TemplateID,D.OrderStr \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }






        /// <summary>
        /// 创建计划-填报考核计划
        /// </summary>
        public ReturnCode Add(string title, string startMonth, string sQuarter, string remark, string itemXml1, string itemXml2
            , string Kind, string DepartmentID, string TypeID, string GradeLevelID, string GradeLevelName, string SalaryLevelID, string SalaryLevelName
            , string AssessUserID, string AssessUserName, string AssessModuleID, string AssessModuleName)
        {
            // All creation logic runs in Hr_Assess_Add. Each argument is bound by name, and the
            // string arguments sQuarter, Kind and TypeID are sent as Int parameters.
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@title", SqlDbType.NVarChar, 0, title);
            pl.addParameter("@startMonth", SqlDbType.VarChar, 20, startMonth);
            pl.addParameter("@sQuarter", SqlDbType.Int, 0, sQuarter);
            pl.addParameter("@remark", SqlDbType.NVarChar, 0, remark);
            pl.addParameter("@itemXml1", SqlDbType.NVarChar, 0, itemXml1);
            pl.addParameter("@itemXml2", SqlDbType.NVarChar, 0, itemXml2);
            pl.addParameter("@Kind", SqlDbType.Int, 0, Kind);
            pl.addParameter("@DepartmentID", SqlDbType.NVarChar, 0, DepartmentID);
            pl.addParameter("@TypeID", SqlDbType.Int, 0, TypeID);
            pl.addParameter("@GradeLevelID", SqlDbType.NVarChar, 0, GradeLevelID);
            pl.addParameter("@GradeLevelName", SqlDbType.NVarChar, 0, GradeLevelName);
            pl.addParameter("@SalaryLevelID", SqlDbType.NVarChar, 0, SalaryLevelID);
            pl.addParameter("@SalaryLevelName", SqlDbType.NVarChar, 0, SalaryLevelName);

            // The creating user comes from SystemUsers.UserID, not from an argument.
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            pl.addParameter("@AssessUserID", SqlDbType.NVarChar, 0, AssessUserID);
            pl.addParameter("@AssessUserName", SqlDbType.NVarChar, 0, AssessUserName);
            pl.addParameter("@AssessModuleID", SqlDbType.NVarChar, 0,AssessModuleID);
            pl.addParameter("@AssessModuleName", SqlDbType.NVarChar, 0, AssessModuleName);
            // The DataTable receives whatever the procedure returns but is not passed back; only
            // the ReturnCode reaches the caller.
            ReturnCode rc = DataSource.RunProc("Hr_Assess_Add", pl, dt);
            return rc;
        }

        public ReturnCode Update(long ID, string title, string startMonth, string sQuarter, string remark, string itemXml1, string itemXml2
            , string Kind, string DepartmentID, string TypeID, string GradeLevelID, string GradeLevelName, string SalaryLevelID, string SalaryLevelName
            , string AssessUserID, string AssessUserName, string AssessModuleID, string AssessModuleName)
            
        {
            // Takes the same arguments as Add plus the plan ID, and Hr_Assess_Update does the
            // work.
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.Int, 0, ID);
            pl.addParameter("@title", SqlDbType.NVarChar, 0, title);
            pl.addParameter("@startMonth", SqlDbType.VarChar, 20, startMonth);
            pl.addParameter("@sQuarter", SqlDbType.Int, 0, sQuarter);
            pl.addParameter("@remark", SqlDbType.NVarChar, 0, remark);
            pl.addParameter("@itemXml1", SqlDbType.NVarChar, 0, itemXml1);
            pl.addParameter("@itemXml2", SqlDbType.NVarChar, 0, itemXml2);
            pl.addParameter("@Kind", SqlDbType.Int, 0, Kind);
            pl.addParameter("@DepartmentID", SqlDbType.NVarChar, 0, DepartmentID);
            pl.addParameter("@TypeID", SqlDbType.Int, 0, TypeID);
            pl.addParameter("@GradeLevelID", SqlDbType.NVarChar, 0, GradeLevelID);
            pl.addParameter("@GradeLevelName", SqlDbType.NVarChar, 0, GradeLevelName);
            pl.addParameter("@SalaryLevelID", SqlDbType.NVarChar, 0, SalaryLevelID);
            pl.addParameter("@SalaryLevelName", SqlDbType.NVarChar, 0, SalaryLevelName);

            pl.addParameter("@AssessUserID", SqlDbType.NVarChar, 0,AssessUserID);
            pl.addParameter("@AssessUserName", SqlDbType.NVarChar, 0,AssessUserName);
            pl.addParameter("@AssessModuleID", SqlDbType.NVarChar, 0,AssessModuleID);
            pl.addParameter("@AssessModuleName", SqlDbType.NVarChar, 0,AssessModuleName);
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.RunProc("Hr_Assess_Update", pl, dt);
            return rc;
        }
        /// <summary>
        /// Copies the plan with the given ID through Hr_Assess_Copy, stamped with the current user.
        /// </summary>
        public ReturnCode Copy(string ID)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.Int, 0, ID);
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.RunProc("Hr_Assess_Copy", pl, dt);
            return rc;
        }

        public ReturnCode Delete(string ID)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.Int, 0, ID);
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.RunProc("Hr_Assess_Delete", pl, dt);
            return rc;
        }

        public ReturnCode DelData(string ID)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.Int, 0, ID);
            // The @Type of 1 is what separates this call from Delete, which runs the same
            // procedure without it.
            pl.addParameter("@Type", SqlDbType.Int, 0, 1);
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.RunProc("Hr_Assess_Delete", pl, dt);
            return rc;
        }

        /// <summary>
        /// 判断考核任务是否未开始，未开始的可以进行修改操作
        /// </summary>
        public bool CanOperate(long ID)
        {
            string strSql = " SELECT * FROM HR_Assess WITH(NOLOCK) WHERE ID  =  '" + ID + "'";
            DataTable dtTemp = new DataTable();
            DataSource.Query(strSql, null, dtTemp);
            // Returns true only when the row exists and its Status reads as "0". A missing plan
            // gives false, as does a NULL Status, which prints as an empty string. Any other
            // status also gives false.
            if (dtTemp.Rows.Count > 0 && dtTemp.Rows[0]["Status"].ToString() == "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region 考核任务详情
        /// <summary>
        /// 检查其他部门指标投射情况
        /// </summary>
        public DataTable CheckTarget(string AssessID)
        {
            // The LEFT JOIN gives one row per target that a fill department entered for this plan.
            // A department with no targets still appears once, with NULL target columns.
            string strSql = @" SELECT B.*,A.DepartmentID FROM HR_AssessFillDepartment A 
 LEFT JOIN HR_AssessTarget B ON A.DepartmentID = B.FillDepartment AND A.AssessID=B.AssessID 
 WHERE A.AssessID=@AssessID 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessID", SqlDbType.Int, 0, AssessID);
            DataTable dtTemp = new DataTable();
            DataSource.Query(strSql, pl, dtTemp);
            return dtTemp;
        }

        /// <summary>
        /// 检查项目成员的指标情况
        /// </summary>
        public DataTable CheckUserTarget(string AssessID)
        {
            // The INNER JOIN returns only targets recorded against the plan, each with the plan's
            // DepartmentID. A plan with no targets gives an empty table.
            string strSql = @" SELECT B.*,A.DepartmentID FROM HR_Assess A 
 Inner JOIN HR_AssessTarget B ON A.ID=B.AssessID 
 WHERE A.ID=@AssessID 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessID", SqlDbType.Int, 0, AssessID);
            DataTable dtTemp = new DataTable();
            DataSource.Query(strSql, pl, dtTemp);
            return dtTemp;
        }

        /// <summary>
        /// 个人任务-查询考核统计数据
        /// </summary>
        public DataTable QueryUserAssessDep(string condition)
        {
            // Returns one row per department of each plan. YearName is built as in Query, and
            // StatusName comes from the department's ChargeStatus, with NULL counted as 0.
            // System_Department is reached only through HR_AssessDepartment and is then INNER
            // JOINed to the rights table. So plans with no department row drop out, and so do
            // departments the current user has no rights to. AssessDepartmentID exposes the
            // department row's own ID.
            string strSql = @"SELECT A.*,D.DepartmentName,D.AncestorName,B.ChargeTime,B.ChargeStatus,B.ID AS AssessDepartmentID, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName, 
CASE WHEN ISNULL(B.ChargeStatus,0)=0 THEN '未开始' 
WHEN ISNULL(B.ChargeStatus,0)=1 THEN '填报中' 
WHEN ISNULL(B.ChargeStatus,0)=2 THEN '确认中' 
WHEN ISNULL(B.ChargeStatus,0)=3 THEN '已确认' 
WHEN ISNULL(B.ChargeStatus,0)=4 THEN '已退回' 
WHEN ISNULL(B.ChargeStatus,0)=5 THEN '已结束' END AS StatusName, 
B.ManageTime,U1.UserName AS ChargeUserName,U2.UserName AS ManageUserName 
FROM HR_Assess A WITH(NOLOCK) 
LEFT JOIN HR_AssessDepartment B WITH(NOLOCK) ON B.AssessID=A.ID 
LEFT JOIN System_Users U1 WITH(NOLOCK) ON B.ChargeUserID=U1.UserID 
LEFT JOIN System_Users U2 WITH(NOLOCK) ON B.ManageUserID=U2.UserID 
LEFT JOIN System_Department D WITH(NOLOCK) ON D.DepartmentID=B.DepartmentID 
INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON D.DepartmentID=DR.DepartmentID AND DR.UserID=" + SystemUsers.UserID + @" 
WHERE 1=1 
";
            // The filter is raw SQL added after WHERE 1=1, as in Query.
            if (condition != "")
            {
                strSql += condition;
            }
            // The newest plan comes first, with its departments in row-ID order.
            strSql += " order by A.ID Desc,B.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 个人任务-查询考核统计数据
        /// </summary>
        public DataTable QueryUser(string condition)
        {
            // Builds the same columns as QueryUserAssessDep but without the rights join, so
            // departments of every user are returned. ChargeStatus 2 gets a different label here.
            // Plans with no department rows still appear, with NULL department columns.
            string strSql = @"SELECT A.*,D.DepartmentName,D.AncestorName,B.ChargeTime,B.ChargeStatus, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度'  
 WHEN A.Quarter=3 THEN '第三季度'  
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName, 
CASE WHEN ISNULL(B.ChargeStatus,0)=0 THEN '未开始' 
WHEN ISNULL(B.ChargeStatus,0)=1 THEN '填报中' 
WHEN ISNULL(B.ChargeStatus,0)=2 THEN '已提交' 
WHEN ISNULL(B.ChargeStatus,0)=3 THEN '已确认' 
WHEN ISNULL(B.ChargeStatus,0)=4 THEN '已退回' 
WHEN ISNULL(B.ChargeStatus,0)=5 THEN '已结束' END AS StatusName 
FROM HR_Assess A WITH(NOLOCK) 
LEFT JOIN HR_AssessDepartment B WITH(NOLOCK) ON B.AssessID=A.ID 
LEFT JOIN System_Users U1 WITH(NOLOCK) ON B.ChargeUserID=U1.UserID 
LEFT JOIN System_Department D WITH(NOLOCK) ON D.DepartmentID=B.DepartmentID 
WHERE 1=1 
";
            if (condition != "")
            {
                strSql += condition;
            }
            strSql += " order by A.ID Desc,B.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 个人任务-发起个人考核
        /// </summary>
        public ReturnCode GoUserAssess(string AssessID)
        {
            // Moves the plan to Status 1 and stamps StartTime and the update fields with the
            // database clock. The WHERE tests only the ID, so calling this again on a started plan
            // resets StartTime. Afterwards CanOperate returns false for the plan.
            string sql = @"Update HR_Assess set Status=1 ,StartTime=GETDATE(),
                    UpdateUserID=@UserID,UpdateTime=GETDATE()
                    Where ID=@AssessID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.Execute(sql, pl);
            return rc;
        }


        /// <summary>
        /// 个人考核，我的考核统计数据
        /// </summary>
        public DataTable QueryMyAssess()
        {
            // Returns plans that list the current user in HR_AssessUsers under a department row
            // with ChargeStatus 3 or 5. The plan must also have TypeID 1, which Query labels as
            // employee, and a Status other than 0. Because C.UserID is tested in the WHERE, rows
            // where the LEFT JOINs found no department or user are dropped. A user listed twice
            // under one department row appears twice.
            string strSql = @"SELECT A.*,D.DepartmentName,D.AncestorName,B.ID AS AssessDepartmentID, 
 (CASE WHEN A.Kind=1 THEN CONVERT(VARCHAR(20),A.Year)+'年' 
 WHEN A.Kind=2 THEN CONVERT(VARCHAR(20),A.Year)+'年'+(CASE WHEN A.Quarter=1 THEN '第一季度' 
 WHEN A.Quarter=2 THEN '第二季度' 
 WHEN A.Quarter=3 THEN '第三季度' 
 WHEN A.Quarter=4 THEN '第四季度' END) 
 WHEN A.Kind=3 THEN CONVERT(VARCHAR(20),CONVERT(INT,A.Year/100)) + '年' 
 +CONVERT(VARCHAR(10),A.Year%100) + '月' END) AS YearName 
 FROM HR_Assess A WITH(NOLOCK) 
 LEFT JOIN HR_AssessDepartment B WITH(NOLOCK) ON B.AssessID=A.ID 
 LEFT JOIN dbo.HR_AssessUsers C WITH(NOLOCK) ON B.ID=C.AssessDepartmentID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON D.DepartmentID=B.DepartmentID 
 WHERE ISNULL(B.ChargeStatus,0) IN(3,5) AND Isnull(A.TypeID,0)=1 AND IsNull(A.Status,0)<>0 AND C.UserID=@UserID 
 order by A.ID Desc,B.ID 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        #endregion
    }
}
