/*
 * Reads and writes recruiting data in SQL Server: job applications, job seekers with their
 * invitations, job postings and the grade levels attached to each post. Three BusinessBase
 * subclasses each pass a table name to the base constructor, build T-SQL text, and run it through
 * the inherited DataSource, returning a DataTable for reads and a ReturnCode for most writes.
 * Query methods append the caller's condition text straight after a fixed "Where 1=1 ..." clause,
 * so a filter must start with AND and null means no extra filter. Writes stamp SystemUsers.UserID
 * as the acting user, and several take comma-separated ID lists that go through f_splitstr.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
namespace HumanResourceLib.Recruitting
{
    /// <summary>
    /// Works on JOB_ApplicationUser rows: listing applications under department rights, saving them
    /// while keeping JOB_PostPublish.ApplyNum in step, logging follow-ups and soft-deleting.
    /// </summary>
    public class JobApplicationUser : BusinessBase
    {
        public JobApplicationUser()
            : base("JOB_ApplicationUser")
		{
		}

        /// <summary>
        /// Lists applications the current user may see. The INNER JOIN to
        /// System_UserDepartmentRight works on B.DepartmentID, so an application whose
        /// PostPublishID matches no JOB_PostPublish row is dropped even though B is a LEFT JOIN. A
        /// null or zero Status gets the fixed pending label; any other Status takes its name from
        /// System_ParamValue. Rows with IsDel set are always excluded.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string sql = "SELECT A.*,CASE WHEN A.TypeID =0 THEN '自荐' WHEN A.TypeID =1 THEN '推荐' END AS TypeName, \n" +
                                  " B.DepartmentID,B.JobPostName,C.DepartmentName,C.AncestorName,D.UserName AS CreateUserName, \n" +
                                  " Case When Isnull(A.Status,0)=0 Then '待处理' else E.ParamValueName end AS StatusName,F.ParamValueName AS SexName,G.ParamValueName AS EduLevelName, \n" +
                                  " H.UserName AS RegisterName \n" +
                                  " FROM JOB_ApplicationUser A WITH(NOLOCK) \n" +
                                  " LEFT JOIN JOB_PostPublish B WITH(NOLOCK) ON A.PostPublishID=B.ID \n" +
                                  " LEFT JOIN System_Department C WITH(NOLOCK) ON B.DepartmentID=C.DepartmentID \n" +
                                  " LEFT JOIN System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID \n" +
                                  " LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.Status=E.ParamValue AND E.ParamTypeID='1040051258' \n" +
                                  " LEFT JOIN System_ParamValue F WITH(NOLOCK) ON A.Sex=F.ParamValue AND F.ParamTypeID='6' \n" +
                                  " LEFT JOIN System_ParamValue G WITH(NOLOCK) ON A.EduLevel=G.ParamValue AND G.ParamTypeID='5' \n" +
                                  " LEFT JOIN System_Users H WITH(NOLOCK) ON A.UserID=H.UserID \n" +
                                  " INNER JOIN dbo.System_UserDepartmentRight UR WITH(NOLOCK) ON B.DepartmentID=UR.DepartmentID AND UR.UserID=" + SystemUsers.UserID.ToString() + "\n" +
                                  " Where 1=1 AND Isnull(A.IsDel,0)=0 ";
            // Condition is placed after the IsDel test, so it must begin with a connector such as
            // " AND A.TypeID=1"; null adds nothing.
            if (Condition != null)
            {
                sql += Condition;
            }
            sql += " Order By A.ID \n";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;

        }

        /// <summary>
        /// Same columns and filters as Query, but department rights come from
        /// F_GetUserDeparetmentRight for the given menu and user, and only applications with
        /// JobUserID null or 0 are returned. QueryJobUser covers the rest.
        /// </summary>
        public DataTable QueryUser(string Condition, string menuid)
        {
            string sql = "SELECT A.*,CASE WHEN A.TypeID =0 THEN '自荐' WHEN A.TypeID =1 THEN '推荐' END AS TypeName, \n" +
                                  " B.DepartmentID,B.JobPostName,C.DepartmentName,C.AncestorName,D.UserName AS CreateUserName, \n" +
                                  " Case When Isnull(A.Status,0)=0 Then '待处理' else E.ParamValueName end AS StatusName,F.ParamValueName AS SexName,G.ParamValueName AS EduLevelName, \n" +
                                  " H.UserName AS RegisterName \n" +
                                  " FROM JOB_ApplicationUser A WITH(NOLOCK) \n" +
                                  " LEFT JOIN JOB_PostPublish B WITH(NOLOCK) ON A.PostPublishID=B.ID \n" +
                                  " LEFT JOIN System_Department C WITH(NOLOCK) ON B.DepartmentID=C.DepartmentID \n" +
                                  " LEFT JOIN System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID \n" +
                                  " LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.Status=E.ParamValue AND E.ParamTypeID='1040051258' \n" +
                                  " LEFT JOIN System_ParamValue F WITH(NOLOCK) ON A.Sex=F.ParamValue AND F.ParamTypeID='6' \n" +
                                  " LEFT JOIN System_ParamValue G WITH(NOLOCK) ON A.EduLevel=G.ParamValue AND G.ParamTypeID='5' \n" +
                                  " LEFT JOIN System_Users H WITH(NOLOCK) ON A.UserID=H.UserID \n" +
                                  " INNER JOIN ( select DepartmentID from F_GetUserDeparetmentRight(@MenuID,@UserID) ) DR ON B.DepartmentID=DR.DepartmentID \n" +
                                  " LEFT JOIN WEB_JobSeeker WJ WITH(NOLOCK) ON  WJ.ID = A.JobUserID \n" +
                                  " Where 1=1 AND Isnull(A.IsDel,0)=0 and isnull(A.JobUserID,0)=0 ";
            if (Condition != null)
            {
                sql += Condition;
            }
            sql += " Order By A.ID \n";

            ParameterList pl = new ParameterList();
            // A null menuid is sent as an empty string, not as DBNull.
            pl.addParameter("@MenuID", menuid ?? "");
            pl.addParameter("@UserID", COSystemLib.Ado.SystemUsers.UserID.ToString());

            DataTable dt = new DataTable();
            DataSource.Query(sql, pl, dt);

            return dt;

        }

        /// <summary>
        /// Counterpart of QueryUser(string, string): only applications with a non-zero JobUserID,
        /// so personal data (name, ID card, mobile, school, sex and education names) comes from the
        /// linked WEB_JobSeeker row rather than from the application. IsShare shows its first label
        /// when ShareUserID is null or 0 and its second otherwise, and ShareUserName is null in the
        /// first case.
        /// </summary>
        public DataTable QueryJobUser(string Condition)
        {
            string sql = "SELECT A.*,CASE WHEN isnull(A.ShareUserID,0) = 0 THEN '否' ELSE '是' END AS IsShare,H.UserName AS ShareUserName,WJ.ID as JobID,WJ.Name as JobUserName, \n" +
                                  " F.ParamValueName AS SexName,WJ.IDCard,WJ.Mobile,G.ParamValueName AS EduLevelName,WJ.School,WJ.speciality, \n" +
                                  " Case When Isnull(A.Status,0)=0 Then '待处理' else E.ParamValueName end AS StatusName, \n" +
                                  " B.DepartmentID,B.JobPostName,C.DepartmentName,C.AncestorName \n" +
                                  " FROM JOB_ApplicationUser A WITH(NOLOCK) \n" +
                                  " LEFT JOIN JOB_PostPublish B WITH(NOLOCK) ON A.PostPublishID=B.ID \n" +
                                  " LEFT JOIN System_Department C WITH(NOLOCK) ON B.DepartmentID=C.DepartmentID \n" +
                                  " LEFT JOIN WEB_JobSeeker WJ WITH(NOLOCK) ON  WJ.ID = A.JobUserID \n" +
                                  " LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.Status=E.ParamValue AND E.ParamTypeID='1040051258' \n" +
                                  " LEFT JOIN System_ParamValue F WITH(NOLOCK) ON WJ.Sex=F.ParamValue AND F.ParamTypeID='6' \n" +
                                  " LEFT JOIN System_ParamValue G WITH(NOLOCK) ON WJ.EduLevel=G.ParamValue AND G.ParamTypeID='5' \n" +
                                  " LEFT JOIN System_Users H WITH(NOLOCK) ON A.ShareUserID=H.UserID \n" +
                                  " INNER JOIN dbo.System_UserDepartmentRight UR WITH(NOLOCK) ON B.DepartmentID=UR.DepartmentID AND UR.UserID=" + SystemUsers.UserID.ToString() + "\n" +
                                  " Where 1=1 AND Isnull(A.IsDel,0)=0 and isnull(A.JobUserID,0)<>0 ";
            if (Condition != null)
            {
                sql += Condition;
            }
            sql += " Order By A.ID \n";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }

        public DataTable QueryUser(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            // The empty list made just above is replaced by the one Hashtable2Pl returns.
            pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
            DataSource.RunProc("JOB_ApplicationUser_Query", pl, dt);

            return dt;
		}

        /// <summary>
        /// Like Query but with no department-rights join, so it returns applications from every
        /// department, plus the posting's WorkPlace. Newest CreateDate comes first, with ID
        /// breaking ties.
        /// </summary>
        public DataTable QueryOrder(string Condition)
        {
            string sql = "SELECT A.*,CASE WHEN A.TypeID =0 THEN '自荐' WHEN A.TypeID =1 THEN '推荐' END AS TypeName, \n" +
                                  " B.DepartmentID,B.JobPostName,B.WorkPlace,C.DepartmentName,C.AncestorName,D.UserName AS CreateUserName, \n" +
                                  " Case When Isnull(A.Status,0)=0 Then '待处理' else E.ParamValueName end AS StatusName,F.ParamValueName AS SexName,G.ParamValueName AS EduLevelName, \n" +
                                  " H.UserName AS RegisterName \n" +
                                  " FROM JOB_ApplicationUser A WITH(NOLOCK) \n" +
                                  " LEFT JOIN JOB_PostPublish B WITH(NOLOCK) ON A.PostPublishID=B.ID \n" +
                                  " LEFT JOIN System_Department C WITH(NOLOCK) ON B.DepartmentID=C.DepartmentID \n" +
                                  " LEFT JOIN System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID \n" +
                                  " LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.Status=E.ParamValue AND E.ParamTypeID='1040051258' \n" +
                                  " LEFT JOIN System_ParamValue F WITH(NOLOCK) ON A.Sex=F.ParamValue AND F.ParamTypeID='6' \n" +
                                  " LEFT JOIN System_ParamValue G WITH(NOLOCK) ON A.EduLevel=G.ParamValue AND G.ParamTypeID='5' \n" +
                                  " LEFT JOIN System_Users H WITH(NOLOCK) ON A.UserID=H.UserID \n" +
                                  " Where 1=1 AND Isnull(A.IsDel,0)=0 ";
            if (Condition != null)
            {
                sql += Condition;
            }
            sql += " Order By A.CreateDate Desc,A.ID \n";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }

        /// <summary>
        /// Inserts or updates an application from column/value pairs in ht. ht must hold an "ID"
        /// key: a missing key gives null and ToString throws. ht is changed in place; ID is removed
        /// and audit keys are added, and Hashtable.Add throws ArgumentException if the caller
        /// already supplied any of them. All statements go to the server as one batch in a single
        /// Execute call.
        /// </summary>
        public ReturnCode Save(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            StringBuilder sql = new StringBuilder();
            string ID = ht["ID"].ToString();
            // ID is removed so it is not written as a column; on update it only appears in the
            // WHERE clause.
            ht.Remove("ID");
            // Both "" and "0" mean a new record. For example, ID "0" takes the insert path and ID
            // "15" updates row 15.
            if (ID != "" && ID != "0")
            {
                ht.Add("UpdateUserID", SystemUsers.UserID);
                ht.Add("UpdateDate", DateTime.Now);

                sql.Append(PublicFunction.GetUpdateSql(ht, "JOB_ApplicationUser", "AND ID='" + ID.Replace("'", "''") + "'"));
            }
            else
            {
                // New applications always start at Status "0", which Query shows with the pending
                // label. UserID and CreateUserID both record the current user.
                ht.Add("Status", "0");
                ht.Add("UserID", SystemUsers.UserID);
                ht.Add("CreateUserID", SystemUsers.UserID);
                ht.Add("CreateDate", DateTime.Now);
                ht.Add("UpdateUserID", SystemUsers.UserID);
                ht.Add("UpdateDate", DateTime.Now);

                sql.Append(PublicFunction.GetInsertSql(ht, "JOB_ApplicationUser"));
                // Keeps JOB_PostPublish.ApplyNum equal to the number of applications. A null
                // ApplyNum counts as 0, so the first application sets it to 1. ht must contain
                // PostPublishID or ToString throws.
                sql.Append("UPDATE JOB_PostPublish SET ApplyNum=ISNULL(ApplyNum,0) + 1 Where ID='" + ht["PostPublishID"].ToString().Replace("'", "''") + "' ");

                // Queues a message for the user who created the posting: the SELECT reads
                // CreateUserID from JOB_PostPublish, so no message is inserted if PostPublishID
                // matches no posting.
                sql.Append("Insert Into System_TimeMessage(ToUserID,SendUserID,[Content],Location,SendDateTime,WakeDateTime,BusinessDateTime,Remark)");
                sql.Append("SELECT A.CreateUserID,'" + SystemUsers.UserID + "','您有一封新投递简历，请及时查看','javascript:void(0);',GetDate(),GetDate(),GetDate(),'招聘管理'");
                sql.Append("FROM dbo.JOB_PostPublish A WITH(NOLOCK) Where ID='" + ht["PostPublishID"].ToString().Replace("'", "''") + "'");
            }

            rc = DataSource.Execute(sql.ToString(), null);

            return rc;
        }

        /// <summary>
        /// Lists follow-up history rows from JOB_ApplicationUserDetail with creator name and status
        /// name. There is no department or IsDel filter, so callers usually narrow it with a
        /// condition such as " AND A.ApplicationID=..." in Condition.
        /// </summary>
        public DataTable QueryUserDetail(string Condition)
        {
            string sql = "SELECT A.*,B.UserName AS CreateUserName,C.ParamValueName AS StatusName \n" +
                                  " FROM JOB_ApplicationUserDetail A WITH(NOLOCK) \n" +
                                  " LEFT JOIN System_Users B WITH(NOLOCK) ON A.CreateUserID=B.UserID \n" +
                                  " LEFT JOIN System_ParamValue C WITH(NOLOCK) ON A.Status=C.ParamValue AND C.ParamTypeID='1040051258' \n" +
                                  " Where 1=1 ";
            if (Condition != null)
            {
                sql += Condition;
            }
            sql += " Order By A.ID \n";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;

        }

        public ReturnCode FollowUpSave(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            string sql = "UPDATE JOB_ApplicationUser SET Status =@Status \n" +
                                     " WHERE ID IN (SELECT F1 FROM f_splitstr(@ApplicationID,',')) \n" +
                                     "INSERT INTO JOB_ApplicationUserDetail(ApplicationID,Status,Remark,CreateUserID,CreateDate) \n" +
                                     "SELECT F1,@Status,@Remark,@CreateUserID,GETDATE() FROM dbo.f_splitstr(@ApplicationID,',') \n";

            ParameterList pl = new ParameterList();
            // Hashtable2Pl's result replaces the empty list; @CreateUserID is appended to it
            // afterwards.
            pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@CreateUserID",SystemUsers.UserID.ToString());

            rc = DataSource.Execute(sql, pl);

            return rc;
        }

        /// <summary>
        /// Soft-deletes the applications in the comma-separated IDs by setting IsDel=1, then lowers
        /// each posting's ApplyNum by how many of those applications belong to it. For example, IDs
        /// "5,7,9" where 5 and 7 are on posting 3 and 9 is on posting 4 lower posting 3 by 2 and
        /// posting 4 by 1.
        /// </summary>
        public ReturnCode Delete(string IDs)
        {
            ReturnCode rc = new ReturnCode();

            string sql = "Update JOB_ApplicationUser Set IsDel=1,UpdateUserID=@UserID,UpdateDate=GETDATE() \n" +
                                    "WHERE ID IN (SELECT F1 FROM f_splitstr(@ApplicationID,',')) \n" +
                                    "UPDATE A set ApplyNum=ISNULL(ApplyNum,0) - B.Number \n" +
                                    "FROM JOB_PostPublish A \n" +
                                    "INNER JOIN ( \n" +
                                    "\t    SELECT PostPublishID,COUNT(1) AS Number \n" +
                                    "\t    FROM JOB_ApplicationUser \n" +
                                    "\t    WHERE ID IN(SELECT F1 FROM f_splitstr(@ApplicationID,',')) \n" +
                                    "\t    GROUP BY PostPublishID \n" +
                                    ") B ON A.ID=B.PostPublishID \n";

            ParameterList pl = new ParameterList();
            pl.addParameter("@ApplicationID", IDs);
            pl.addParameter("@UserID",SystemUsers.UserID.ToString());

            rc = DataSource.Execute(sql, pl);

            return rc;
        }
    }

    /// <summary>
    /// 求职信息管理
    /// </summary>
    public class JobList : BusinessBase
    {
        /// <summary>
        /// The table name passed to the base goes to the inherited add, update and delete; the
        /// hand-written queries below read WEB_JobSeeker instead.
        /// </summary>
        public JobList()
            : base("WEB_JobList")
        {

        }


        #region 基本信息管理

        /// <summary>
        /// Lists job seekers with invitation details, sex and age labels, and department, station
        /// and degree names. Because HR_JobInvitations is left-joined on JobID, a seeker with two
        /// invitations appears twice and one with none appears once with null invitation columns.
        /// Sex 1 gives one label and every other value, null included, gives the other. Age is
        /// DATEDIFF in years, which counts year boundaries crossed, so someone born in December and
        /// queried the next January shows 1. Newest seeker IDs come first.
        /// </summary>
        public DataTable query(string condition)
        {

            string sql = @" select a.*,
J.ID InvitationID,J.InterviewTime,J.Status,P.ParamValueName InvitationStatusName ,
J.Remark InvitationRemark,J.CreateTime InvitationTime, J.NextID, Case When A.Sex=1 Then '女' Else '男' End SexName,DateDiff(Year,A.Birthday,GetDate()) Age,C.AncestorName,C.departmentName,D.paramvalueName as StationName,
 E.paramValueName as levelName,F.AncestorName AS JobAncestorName,F.departmentName AS JobDepartmentName 
 from WEB_JobSeeker A WITH(NOLOCK) 
 left join system_department C WITH(NOLOCK) on A.department= c.departmentId 
 left join system_department F WITH(NOLOCK) on A.DepartmentID= F.departmentId 
 left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' 
 left join system_paramValue E WITH(NOLOCK) on A.degree = e.paramvalue and e.paramTypeid = '5' 
 left join HR_JobInvitations J WITH(NOLOCK) on A.ID = J.JobID 
 Left Join System_ParamValue P WITH(NOLOCK) on J.Status = P.ParamValueID and P.ParamTypeID = '10401001' 
 Where 1=1 ";
            if (condition != null)
            {
                sql += condition;
            }

            sql += " Order By A.ID Desc \n";

            DataTable dt = new DataTable();

            DataSource.Query(sql, null, dt);

            return dt;
        }
        /// <summary>
        /// Paged version of query. The select list, FROM clause, sort column and condition are
        /// handed to Query_Page separately instead of as one statement, and it also joins
        /// HR_TalentsClass. Department rights come from F_GetUserDeparetmentRight for menuid and
        /// the current user.
        /// </summary>
        public DataTable query(string condition, int PageSize, int PageIndex, string menuid)
        {
            string sel = " a.*,\n"+
"J.ID InvitationID,J.InterviewTime,J.Status,P.ParamValueName InvitationStatusName ,\n"+
"J.Remark InvitationRemark,J.CreateTime InvitationTime, J.NextID, Case When A.Sex=1 Then '女' Else '男' End SexName,DateDiff(Year,A.Birthday,GetDate()) Age,C.AncestorName,C.departmentName,D.paramvalueName as StationName,\n"+
" E.paramValueName as levelName,F.AncestorName AS JobAncestorName,F.departmentName AS JobDepartmentName "+"\n";

            string frm = " WEB_JobSeeker A WITH(NOLOCK) " + "\n" +
" left join system_department C WITH(NOLOCK) on A.department= c.departmentId "+"\n"+
" left join system_department F WITH(NOLOCK) on A.DepartmentID= F.departmentId "+"\n"+
" left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' "+"\n"+
" left join system_paramValue E WITH(NOLOCK) on A.degree = e.paramvalue and e.paramTypeid = '5' "+"\n"+
" left join HR_JobInvitations J WITH(NOLOCK) on A.ID = J.JobID "+"\n"+
" Left Join System_ParamValue P WITH(NOLOCK) on J.Status = P.ParamValueID and P.ParamTypeID = '10401001' " + "\n" +
" Left Join HR_TalentsClass b   with (nolock) on a.TalentsClassID=b.ID " + "\n" +
" INNER JOIN ( select DepartmentID from F_GetUserDeparetmentRight('" + (menuid ?? "").Replace("'", "''") + "','" + COSystemLib.Ado.SystemUsers.UserID.ToString()+"') UNION " +
" SELECT '0' ) DR ON isnull(a.DepartmentID,0)=DR.DepartmentID "+"\n";

            string ord = " A.ID ";

            int SortType = 1;

            DataTable dt = new DataTable();

            DataSource.Query_Page(frm, sel, ord, condition, PageSize, PageIndex, SortType, out dt);

            return dt;

        }

        /// <summary>
        /// Hard-deletes the seekers in the comma-separated CID, first removing their
        /// HR_JobInterviews and HR_JobInvitations rows so that no interview or invitation rows
        /// remain pointing at a removed seeker. The three deletes run as one batch.
        /// </summary>
        public ReturnCode DelUser(string CID)
        {
            string sql = @"Delete HR_JobInterviews Where JobID IN(Select F.F1 From f_splitstr(@CID,',') F )
Delete HR_JobInvitations Where JobID IN(Select F.F1 From f_splitstr(@CID,',') F ) 
Delete WEB_JobSeeker Where ID IN(Select F.F1 From f_splitstr(@CID,',') F )";
            ParameterList pl = new ParameterList();
            pl.addParameter("@CID", SqlDbType.VarChar, 888888, CID);

            return DataSource.Execute(sql, pl);

        }

        #endregion

        #region 职位相关设置

        /// <summary>
        /// Lists WEB_JobList postings with department and station names, oldest BeginDate first.
        /// Status shows the first label while BeginDate plus LimitDay days is today or later. The
        /// test compares yyyy-mm-dd strings, so time of day is ignored: BeginDate on day 1 with
        /// LimitDay 10 stays valid through day 11.
        /// </summary>
        public DataTable queryStation()
        {
            string sql = @" SELECT A.*,case when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.BeginDate),120)>=Convert(VARCHAR(10),getDate(),120) then '有效' else '无效' end as Status, 
 B.DepartmentName,C.paramValueName as StationName FROM WEB_JobList A WITH(NOLOCK) 
 Left join System_department B WITH(NOLOCK) on A.departmentId = B.departmentId 
 Left join System_paramValue C WITH(NOLOCK) on A.StationId = C.ParamValue and C.ParamTypeId=30 
 WHERE 1=1 Order By A.BeginDate";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }

        #endregion

        /// <summary>
        /// Inserts a WEB_JobSeeker from basic fields, turning null strings into "". With isSys 0
        /// the station code goes to Station and Post gets the station's name looked up in parameter
        /// type "30". With any other isSys the station text itself goes into Post and Station is
        /// left unset.
        /// </summary>
        public ReturnCode AddUser(string username, string mobile, string businessname, string station, string departmentID, int isSys)
        {
            ReturnCode rc = new ReturnCode();
            string sql = string.Empty;
            ParameterList pl = new ParameterList();
            pl.addParameter("@Name", username ?? "");
            pl.addParameter("@Mobile", mobile ?? "");
            pl.addParameter("@BusinessName", businessname ?? "");
            pl.addParameter("@Station", station ?? "");
            pl.addParameter("@DepartmentID", departmentID ?? "");
            pl.addParameter("@CreateUserID", SystemUsers.UserID.ToString());
            pl.addParameter("@CreateTime", SqlDbType.DateTime, 0, DateTime.Now);
            if (isSys == 0)
            {
                sql = "Insert Into WEB_JobSeeker(Name,Mobile,BusinessName,station,Post,DepartmentID,CreateUserID,CreateTime)  values(@Name,@Mobile,@BusinessName,@Station,@Post,@DepartmentID,@CreateUserID,@CreateTime)";
                // A failed name lookup (null) stores "" in Post.
                pl.addParameter("@Post", new COSystemLib.Ado.SystemParamValue().getParamValueName("30", station) ?? "");
            }
            else
            {
                sql = "Insert Into WEB_JobSeeker(Name,Mobile,BusinessName,Post,DepartmentID,CreateUserID,CreateTime)  values(@Name,@Mobile,@BusinessName,@Station,@DepartmentID,@CreateUserID,@CreateTime)";

            }

            rc = DataSource.Execute(sql, pl);

            return rc;
        }

        /// <summary>
        /// Looks for a seeker with exactly this name and mobile. The result has one row per match,
        /// so an empty table means no such seeker exists. Null inputs are compared as "".
        /// </summary>
        public DataTable IsExists(string username, string mobile)
        {
            string sql = "Select 1 From WEB_JobSeeker WITH(NOLOCK)  Where Name=@Name And Mobile=@Mobile";
            ParameterList pl = new ParameterList();
            pl.addParameter("@Name", username ?? "");
            pl.addParameter("@Mobile", mobile ?? "");
            DataTable dt = new DataTable();
            DataSource.Query(sql, pl, dt);

            return dt;
        }

        /// <summary>
        /// Updates business name, station/post and department for seeker id; name and mobile never
        /// change here. isSys picks the columns the same way as in AddUser: 0 writes Station and
        /// the looked-up Post name, anything else writes the station text into Post.
        /// </summary>
        public ReturnCode UpdUser(string id, string businessname, string station, string departmentID, int isSys)
        {
            ReturnCode rc = new ReturnCode();
            string sql = string.Empty;
            ParameterList pl = new ParameterList();
            pl.addParameter("@BusinessName", businessname ?? "");
            pl.addParameter("@Station", station ?? "");
            pl.addParameter("@DepartmentID", departmentID ?? "");
            pl.addParameter("@ID", id ?? "");

            if (isSys == 0)
            {
                sql = "Update WEB_JobSeeker set BusinessName=@BusinessName, Station=@Station, Post=@Post,departmentID=@DepartmentID where id=@ID";
                pl.addParameter("@Post", new COSystemLib.Ado.SystemParamValue().getParamValueName("30", station) ?? "");
            }
            else
            {
                sql = "Update WEB_JobSeeker set BusinessName=@BusinessName, Post=@Station,departmentID=@DepartmentID where id=@ID";

            }

            rc = DataSource.Execute(sql, pl);

            return rc;
        }


        /// <summary>
        /// Inserts a seeker entered from a resume. Name, mobile, business name and station become
        /// "" when null, but empty or null talent class, talent team and channel are stored as
        /// NULL. ResumeChannel is written to the RecruitChannel column.
        /// </summary>
        public ReturnCode AddUserForResume(string username, string mobile, string businessname, string station,string TalentsClassID,string TalentsTeam, string ResumeChannel)
        {            
            string sql = "Insert Into WEB_JobSeeker(Name,Mobile,BusinessName,Station,CreateUserID,CreateTime,TalentsClassID,TalentsTeam,RecruitChannel)  values(@Name,@Mobile,@BusinessName,@Station,@CreateUserID,@CreateTime,@TalentsClassID,@TalentsTeam,@RecruitChannel)";
            ParameterList pl = new ParameterList();
            pl.addParameter("@Name", username ?? "");
            pl.addParameter("@Mobile", mobile ?? "");
            pl.addParameter("@BusinessName", businessname ?? "");
            pl.addParameter("@Station", station ?? "");
            pl.addParameter("@CreateUserID", SystemUsers.UserID.ToString());
            pl.addParameter("@CreateTime", SqlDbType.DateTime, 0, DateTime.Now);
            pl.addParameter("@TalentsClassID", SqlDbType.VarChar, 50, string.IsNullOrEmpty(TalentsClassID) ? (object)DBNull.Value : TalentsClassID);
            pl.addParameter("@TalentsTeam", SqlDbType.VarChar, 50, string.IsNullOrEmpty(TalentsTeam) ? (object)DBNull.Value : TalentsTeam);
            pl.addParameter("@RecruitChannel", SqlDbType.VarChar, 50, string.IsNullOrEmpty(ResumeChannel) ? (object)DBNull.Value : ResumeChannel);

            return DataSource.Execute(sql, pl);
        }

        #region 基本的入库操作



        /// <summary>
        /// 增加发布的职位
        /// </summary>
        /// <param name="departmentId"></param>
        /// <param name="stationId"></param>
        /// <param name="amount"></param>
        /// <param name="beginDate"></param>
        /// <param name="limitDay"></param>
        /// <param name="request"></param>
        /// <param name="summary"></param>
        /// <param name="Workplace"></param>
        /// <param name="Salary"></param>
        /// <param name="Education"></param>
        /// <param name="Age"></param>
        /// <param name="WorkExperience"></param>
        /// <param name="ComputerLevel"></param>
        /// <param name="LanguageRequirement"></param>
        /// <returns></returns>
        public int add(string departmentId, string stationId, string amount, string beginDate, string limitDay, string request,
                               string summary, string Workplace, string Salary, string Education,
                               string Age, string WorkExperience, string ComputerLevel, string LanguageRequirement)
        {

            // These values go into the inherited Parameters collection, and
            // submit(OperatorType.add) turns them into the insert; nothing is sent to the database
            // before submit runs.
            Parameters.addParameter("@departmentId", departmentId);
            Parameters.addParameter("@stationId", stationId);
            Parameters.addParameter("@amount", amount);
            Parameters.addParameter("@beginDate", beginDate);
            Parameters.addParameter("@limitDay", limitDay);
            Parameters.addParameter("@request", request);

            Parameters.addParameter("@Workplace", Workplace);
            Parameters.addParameter("@Salary", Salary);
            Parameters.addParameter("@Education", Education);
            Parameters.addParameter("@Age", Age);
            Parameters.addParameter("@WorkExperience", WorkExperience);
            Parameters.addParameter("@ComputerLevel", ComputerLevel);
            Parameters.addParameter("@LanguageRequirement", LanguageRequirement);

            // A null summary is left out of the parameters altogether rather than written as NULL.
            if (summary != null)
                Parameters.addParameter("@summary", summary);

            return submit(OperatorType.add);

        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int delete(string id)
        {

            // Deletes by id through submit. The id is embedded as a quoted literal with single
            // quotes doubled, and null becomes ''.
            Parameters.addConditions("AND", "id='" + (id ?? "").Replace("'", "''") + "'");
            return submit(OperatorType.delete, LoggerType.usr);
        }

        /// <summary>
        /// 修改发布的职位
        /// </summary>
        /// <param name="departmentId"></param>
        /// <param name="stationId"></param>
        /// <param name="amount"></param>
        /// <param name="beginDate"></param>
        /// <param name="limitDay"></param>
        /// <param name="request"></param>
        /// <param name="summary"></param>
        /// <param name="Workplace"></param>
        /// <param name="Salary"></param>
        /// <param name="Education"></param>
        /// <param name="Age"></param>
        /// <param name="WorkExperience"></param>
        /// <param name="ComputerLevel"></param>
        /// <param name="LanguageRequirement"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int update(string departmentId, string stationId, string amount, string beginDate, string limitDay, string request,
                           string summary, string Workplace, string Salary, string Education,
                               string Age, string WorkExperience, string ComputerLevel, string LanguageRequirement, string id)
        {

            // Same parameter set as add; the id condition added after them makes
            // submit(OperatorType.update) change only that row. A null summary leaves the stored
            // summary untouched because it is not among the parameters.
            Parameters.addParameter("@departmentId", departmentId);
            Parameters.addParameter("@stationId", stationId);
            Parameters.addParameter("@amount", amount);
            Parameters.addParameter("@beginDate", beginDate);
            Parameters.addParameter("@limitDay", limitDay);
            Parameters.addParameter("@request", request);
            Parameters.addParameter("@Workplace", Workplace);
            Parameters.addParameter("@Salary", Salary);
            Parameters.addParameter("@Education", Education);
            Parameters.addParameter("@Age", Age);
            Parameters.addParameter("@WorkExperience", WorkExperience);
            Parameters.addParameter("@ComputerLevel", ComputerLevel);
            Parameters.addParameter("@LanguageRequirement", LanguageRequirement);

            if (summary != null)
                Parameters.addParameter("@summary", summary);

            Parameters.addConditions("AND", "id='" + (id ?? "").Replace("'", "''") + "'");
            return submit(OperatorType.update);

        }
            #endregion
    }

    /// <summary>
    /// Maintains the JOB_Post catalogue: listing posts, saving a post along with its grade-level
    /// links in JOB_PostGradeLevelDetail, changing its status, deleting it and listing its
    /// publishings.
    /// </summary>
    public class JobPost : BusinessBase
    {

        public JobPost()
            : base("JOB_Post")
        {

        }

        #region 职位基本设置

        /// <summary>
        /// Lists posts with creator name, newest ID first. Status null or 0 shows the first label
        /// and any other value shows the second, which Stop can switch.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string sql = "SELECT A.*,B.UserName AS CreatsUserName, \n" +
                            " CASE WHEN ISNULL(A.STATUS,0)=0 THEN '启用' ELSE '停用' END AS StatusName \n" +
                            " FROM JOB_Post A WITH(NOLOCK) \n" +
                            " LEFT JOIN System_Users B WITH(NOLOCK) ON A.CreateUserID=B.UserID \n" +
                            " Where 1=1 ";
            if (Condition != null)
            {
                sql += Condition;
            }
            sql += " Order By A.ID Desc \n";

            DataTable dt = new DataTable();

            DataSource.Query(sql, null, dt);

            return dt;

        }

        /// <summary>
        /// Saves a post from ht and aligns its JOB_PostGradeLevelDetail rows with
        /// ht["GradeLevelID"], a comma-separated list of grade IDs. ht needs both "ID" and
        /// "GradeLevelID" keys or ToString throws. "" and "0" for ID mean insert. Everything goes
        /// to the server as one batch.
        /// </summary>
        public ReturnCode Save(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            StringBuilder sql = new StringBuilder();
            string ID = ht["ID"].ToString();
            ht.Remove("ID");
            if (ID != "" && ID != "0")
            {
                ht.Add("UpdateUserID", SystemUsers.UserID);
                ht.Add("UpdateDate", DateTime.Now);

                sql.Append(PublicFunction.GetUpdateSql(ht, "JOB_Post", "AND ID='" + ID.Replace("'", "''") + "'"));

                //职位职级明细表
                //增加明细
                //先插入修改时增加的项目
                sql.Append(" INSERT INTO JOB_PostGradeLevelDetail(JobPostID,GradeLevelID,CreateUserID,CreateDate)");
                // Inserts only grade IDs that are not yet linked to this post; the LEFT JOIN with
                // B.ID IS NULL skips existing links. With links {1,2} and GradeLevelID "2,3", only
                // 3 is inserted here.
                sql.Append(" SELECT '" + ID.Replace("'", "''") + "',A.F1,'" + SystemUsers.UserID + "',GETDATE() FROM f_splitstr('" + ht["GradeLevelID"].ToString().Replace("'", "''") + "',',') A");
                sql.Append(" LEFT JOIN JOB_PostGradeLevelDetail B ON A.F1=B.GradeLevelID AND B.JobPostID='" + ID.Replace("'", "''") + "'");
                sql.Append(" WHERE B.ID IS NULL");

                //将没有的项目删掉
                sql.Append(" DELETE FROM JOB_PostGradeLevelDetail");
                sql.Append(" WHERE JobPostID='" + ID.Replace("'", "''") + "' AND GradeLevelID NOT IN(SELECT F1 FROM f_splitstr('" + ht["GradeLevelID"].ToString().Replace("'", "''") + "',','))");
            }
            else
            {
                ht.Add("CreateUserID", SystemUsers.UserID);
                ht.Add("CreateDate", DateTime.Now);
                ht.Add("UpdateUserID", SystemUsers.UserID);
                ht.Add("UpdateDate", DateTime.Now);

                sql.Append(PublicFunction.GetInsertSql(ht, "JOB_Post"));

                //职位职级明细表
                //增加明细
                sql.Append(" INSERT INTO JOB_PostGradeLevelDetail(JobPostID,GradeLevelID,CreateUserID,CreateDate)");
                // @ID is never supplied through a parameter list here, since Execute receives
                // null, so this batch only runs if the SQL from GetInsertSql declares and sets @ID
                // to the new post's key.
                sql.Append(" SELECT @ID,F1,'" + SystemUsers.UserID + "',GETDATE() FROM f_splitstr('" + ht["GradeLevelID"].ToString().Replace("'", "''") + "',',')");
            }

            rc = DataSource.Execute(sql.ToString(), null);

            return rc;

        }

        /// <summary>
        /// Writes the given Status to one post and stamps the updater. Status and ID are sent as
        /// VarChar(20) and the user ID as BigInt.
        /// </summary>
        public ReturnCode Stop(string ID, string Status)
        {
            ReturnCode rc = new ReturnCode();
            string sql = "Update JOB_Post SET Status=@Status,UpdateUserID=@UpdateUserID,UpdateDate=GETDATE() Where ID=@ID";
            ParameterList pl = new ParameterList();

            pl.addParameter("@Status", SqlDbType.VarChar, 20, Status);
            pl.addParameter("@ID", SqlDbType.VarChar, 20, ID);
            pl.addParameter("@UpdateUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);

            rc = DataSource.Execute(sql, pl);

            return rc;
        }

        /// <summary>
        /// Removes the post's grade-level links before the post itself so that no detail rows refer
        /// to a missing post; both deletes run as one batch.
        /// </summary>
        public ReturnCode Delete(string ID)
        {
            ReturnCode rc = new ReturnCode();
            string sql = "Delete From JOB_PostGradeLevelDetail Where JobPostID=@ID \n" +
                         "Delete From JOB_Post Where ID=@ID";
            ParameterList pl = new ParameterList();

            pl.addParameter("@ID", SqlDbType.VarChar, 20, ID);

            rc = DataSource.Execute(sql, pl);

            return rc;
        }

        /// <summary>
        /// Returns every JOB_PostPublish row made from post ID; an empty table means the post has
        /// never been published.
        /// </summary>
        public DataTable QueryPostPublish(string ID)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT * FROM JOB_PostPublish WHERE JobPostID=@JobPostID";
            ParameterList pl = new ParameterList();

            pl.addParameter("@JobPostID", SqlDbType.VarChar, 20, ID);
            DataSource.Query(sql, pl, dt);

            return dt;
        }
        #endregion
    }
}
