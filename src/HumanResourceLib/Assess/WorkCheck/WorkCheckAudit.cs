/*
 * Builds and runs SQL queries and stored-procedure calls over the work-check audit tables,
 * returning DataTables, DataSets or ReturnCode results to callers. Most list queries join
 * HR_WorkCheckAudit (alias wca) to user and department tables and limit rows to departments the
 * current user may see, through either System_UserDepartmentRight or F_GetUserDeparetmentRight.
 * Several methods append a caller-supplied condition string after "where 1=1", so that text must
 * begin with "And" or be empty. The current user comes from SystemUsers.UserID or the ASP.NET
 * session, so these methods need an active request context. IsFinish and CheckDel read task state
 * from the BPM database named by BPMDBSetting.DBName.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Assess.WorkCheck
{
    //创建好表，
    //然后再调用 BusinessBase 的构造方法，创建对应的表的数据访问层
    //这里的参数，只能是 表名数据库，不然无法获取对应的数据库 表的列属性
    public class WorkCheckAudit : COSystemLib.BusinessBase
	{
		public WorkCheckAudit():base("WorkCheckAudit")  {}
        /// <summary>
        /// 检查是否可以提交审核
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Audit(Hashtable ht)
        {
            ParameterList pl = new ParameterList();
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
        	    // Every Hashtable entry becomes a VarChar parameter of size 99000, so keys must
        	    // already carry the "@" prefix the procedure expects, and every value is sent as
        	    // text; a null value makes ToString throw before the call.
        	    pl.addParameter(myEnumerator.Key.ToString(), SqlDbType.VarChar, 99000, myEnumerator.Value.ToString());
            }
            // Session["UserID"] must be set; if it is absent the indexer yields null and ToString
            // throws, so no procedure call is made.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            return DataSource.RunProc("HR_WorkCheck_Audit",pl);
        }
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="Month"></param>
        /// <returns></returns>
        public DataTable Audit(string Month)
        {
        	// Returns at most 200 audit-list rows for one month whose audit is awaiting review
        	// (status 5) or passed (status 6), newest audit first. Month is normalized through
        	// CNullToDate with the yyyy-MM-dd pattern, so it must match how AuditMonth is stored.
        	// The WHERE filters on wca columns, so list rows that have no audit record are dropped
        	// even though wca is left joined.
        	string strSQL=string.Format(@"
     Select top 200 
D.DepartmentID,
D.DepartmentName,
D.AncestorName,
A.AuditID,
wca.CreateDate,
wca.AuditDate,
wca.TaskID,
wca.AuditMonth,
wca.AuditStatus,
CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
when ISNULL(wca.AuditStatus,0)=1 then '未通过'
when ISNULL(wca.AuditStatus,0)=5 then '待审核'
when ISNULL(wca.AuditStatus,0)=6 then '已通过'
END as AuditStatusName,
ISNULL(createUser.userName,'') as CreateByName,
ISNULL(auditUser.userName,'') as AuditByName,
U1.UserName CheckUserName,U2.UserName AuditUserName
From HR_WorkCheckAuditList A WITH(NOLOCK)
Inner Join HR_WorkCheckDepartment WD WITH(NOLOCK) on A.DepartmentID=WD.DepartmentID
Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID={0} And A.DepartmentID=DR.DepartmentID
Left Join HR_WorkCheckAudit wca WITH(NOLOCK) ON A.AuditID=wca.ID
left join system_users createUser WITH(NOLOCK) on wca.createBy=createUser.userid 
left join system_users auditUser WITH(NOLOCK) on wca.auditBy=auditUser.userid
left join system_users u1 WITH(NOLOCK) on wca.CheckUserID=U1.UserID 
left join system_users u2 WITH(NOLOCK) on wca.AuditUserID=U2.UserID
left join System_Department D WITH(NOLOCK) on A.DepartmentID=D.DepartmentID                
where 1=1
And wca.AuditMonth='{1}' And wca.AuditStatus IN(5,6)
order by wca.id desc
",SystemUsers.UserID,PublicFuction.CNullToDate(Month,"yyyy-MM-dd"));
        	
        	DataTable dt=new DataTable();
            DataSource.Query(strSQL,null,dt);
            return dt;
        }
        public DataTable AuditByRight(string Month)
        {
        	// Same result shape as Audit(string), but visibility comes from
        	// F_GetUserDeparetmentRight called with a fixed code and the current user ID instead
        	// of the System_UserDepartmentRight table.
        	string strSQL=string.Format(@"
     Select top 200 
D.DepartmentID,
D.DepartmentName,
D.AncestorName,
A.AuditID,
wca.CreateDate,
wca.AuditDate,
wca.TaskID,
wca.AuditMonth,
wca.AuditStatus,
CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
when ISNULL(wca.AuditStatus,0)=1 then '未通过'
when ISNULL(wca.AuditStatus,0)=5 then '待审核'
when ISNULL(wca.AuditStatus,0)=6 then '已通过'
END as AuditStatusName,
ISNULL(createUser.userName,'') as CreateByName,
ISNULL(auditUser.userName,'') as AuditByName,
U1.UserName CheckUserName,U2.UserName AuditUserName
From HR_WorkCheckAuditList A WITH(NOLOCK)
Inner Join HR_WorkCheckDepartment WD WITH(NOLOCK) on A.DepartmentID=WD.DepartmentID
Inner Join F_GetUserDeparetmentRight('10401515',{0}) DR ON A.DepartmentID=DR.DepartmentID
Left Join HR_WorkCheckAudit wca WITH(NOLOCK) ON A.AuditID=wca.ID
left join system_users createUser WITH(NOLOCK) on wca.createBy=createUser.userid 
left join system_users auditUser WITH(NOLOCK) on wca.auditBy=auditUser.userid
left join system_users u1 WITH(NOLOCK) on wca.CheckUserID=U1.UserID 
left join system_users u2 WITH(NOLOCK) on wca.AuditUserID=U2.UserID
left join System_Department D WITH(NOLOCK) on A.DepartmentID=D.DepartmentID                
where 1=1
And wca.AuditMonth='{1}' And wca.AuditStatus IN(5,6)
order by wca.id desc
",SystemUsers.UserID,PublicFuction.CNullToDate(Month,"yyyy-MM-dd"));
        	
        	DataTable dt=new DataTable();
            DataSource.Query(strSQL,null,dt);
            return dt;
        }
        public DataTable QueryAudit(string Condition)
        { 
          // Same columns and visibility joins as Audit(string), but with no row limit and no month
          // or status filter; all filtering comes from Condition.
          string SQL=string.Format(@"
    Select D.DepartmentID,D.DepartmentName,D.AncestorName,
             A.AuditID,wca.CreateDate,wca.AuditDate,wca.TaskID,wca.AuditMonth,wca.AuditStatus,
                 CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
                  when ISNULL(wca.AuditStatus,0)=1 then '未通过'
                  when ISNULL(wca.AuditStatus,0)=5 then '待审核'
                  when ISNULL(wca.AuditStatus,0)=6 then '已通过'
                 END as AuditStatusName,
                 ISNULL(createUser.userName,'') as CreateByName,
                 ISNULL(auditUser.userName,'') as AuditByName,
                 U1.UserName CheckUserName,U2.UserName AuditUserName
                 From HR_WorkCheckAuditList A WITH(NOLOCK)
                Inner Join HR_WorkCheckDepartment WD WITH(NOLOCK) ON A.DepartmentID=WD.DepartmentID
                Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID={0} And A.DepartmentID=DR.DepartmentID
                Left Join HR_WorkCheckAudit wca WITH(NOLOCK) ON A.AuditID=wca.ID
                left join system_users createUser WITH(NOLOCK) on wca.createBy=createUser.userid 
                left join system_users auditUser WITH(NOLOCK) on wca.auditBy=auditUser.userid
                left join system_users u1 WITH(NOLOCK) on wca.CheckUserID=U1.UserID 
                left join system_users u2 WITH(NOLOCK) on wca.AuditUserID=U2.UserID
                left join System_Department D WITH(NOLOCK) on A.DepartmentID=D.DepartmentID                
                where 1=1 ",SystemUsers.UserID);
            // Condition is appended verbatim after "where 1=1 ", so it must begin with "And" and
            // may use the aliases A, WD, DR, wca, D, createUser, auditUser, u1 and u2; null leaves
            // the query unfiltered.
            if (Condition != null)  SQL += Condition;
            SQL += " order by wca.id desc ";
            DataTable dt = new DataTable();
            DataSource.Query(SQL, null, dt);
            return dt;
        }
        public DataTable QueryLastCheck(DateTime Month,string DepartmentID)
        { 
          // Picks the newest HR_WorkCheck row by ID within Month's calendar month. For a Month in
          // March, the range becomes CheckDate on or after the first of March and before the first
          // of April, whatever the day part. DepartmentID goes inside IN(...), so it must be one
          // ID or a comma-separated list of IDs.
          string SQL= "" +
          "Select Top 1 A.*,U1.UserName From HR_WorkCheck A  WITH(NOLOCK) \n"+
          "Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n" +
          "Left Join System_Users U1 WITH(NOLOCK) ON A.CheckBy=U1.UserID \n" +
          "Where U.DepartmentID IN(" + DepartmentID + ") \n" +
          " And A.CheckDate>='" + Month.ToString("yyyy-MM-01") + "' And A.CheckDate<'"+Month.AddMonths(1).ToString("yyyy-MM-01")+"' \n"+
           " Order By A.ID Desc \n";
            DataTable dt = new DataTable();
           DataSource.Query(SQL, null, dt);
            return dt;
        }
        public DataTable GetAudit(long ID)
        {
            // Loads one audit by ID with its status label and user names. CheckUserName falls back
            // in order: the check user's name when CheckUserID is above 0, else the auditor's name
            // when auditBy is above 0, else null.
            string SQL = " select wca.*, \n" +
                    " CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审' " +
                    " when ISNULL(wca.AuditStatus,0)=1 then '未通过' " +
                    " when ISNULL(wca.AuditStatus,0)=5 then '待审核' " +
                    " when ISNULL(wca.AuditStatus,0)=6 then '已通过' " +
                    "END as AuditStatusName,\n" +
                " ISNULL(createUser.userName,'') as CreateByName,\n" +
                " ISNULL(auditUser.userName,'') as AuditByName,\n" +
                " case when isnull(wca.CheckUserID,0)>0 then U1.UserName when isnull(wca.auditBy,0)>0 then auditUser.UserName end as CheckUserName,U2.UserName AuditUserName \n" +
                " From hr_WorkCheckAudit wca  WITH(NOLOCK) \n" +
                " left join system_users createUser WITH(NOLOCK) on wca.createBy=createUser.userid \n" +
                " left join system_users auditUser WITH(NOLOCK) on wca.auditBy=auditUser.userid \n" +
                " left join system_users u1  WITH(NOLOCK) on wca.CheckUserID=U1.UserID \n" +
                " left join system_users u2  WITH(NOLOCK) on wca.AuditUserID=U2.UserID \n" +
                " where 1=1 And wca.ID=" + ID + " \n";
           DataTable dt = new DataTable();
            DataSource.Query(SQL, null, dt);
            return dt;
        }
        public DataTable query(string Condition)
        {
        // Department names come from TrialDepartmentID, while visibility is tested on
        // wca.DepartmentID through F_GetUserDeparetmentRight with its own fixed code. IsSync
        // values 1 and -100 both map to the same label, and 0 or null to the first label.
        string SQL = " select wca.*, \n" +
                    "D.AncestorName  , CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审' " +
                    " when ISNULL(wca.AuditStatus,0)=1 then '未通过' " +
                    " when ISNULL(wca.AuditStatus,0)=5 then '待审核' " +
                    " when ISNULL(wca.AuditStatus,0)=6 then '已通过' " +
                    "END as AuditStatusName,\n" +
                " CASE when ISNULL(wca.IsSync,0)=0 then '未同步' " +
                " when ISNULL(wca.IsSync,0)=2 then '同步中' " +
                " when ISNULL(wca.IsSync,0)=1 then '已同步' " +
                    " when ISNULL(wca.IsSync,0)=-100 then '已同步' " +
                "END as IsSyncName,\n" +
                " ISNULL(createUser.userName,'') as CreateByName,\n" +
                " ISNULL(auditUser.userName,'') as AuditByName,\n" +
                " U1.UserName CheckUserName,U2.UserName AuditUserName \n" +
                " From hr_WorkCheckAudit wca WITH(NOLOCK) \n" +
				" left join System_Department D WITH(NOLOCK) on wca.TrialDepartmentID=D.DepartmentID \n" +
                " left join system_users createUser WITH(NOLOCK) on wca.createBy=createUser.userid \n" +
                " left join system_users auditUser WITH(NOLOCK) on wca.auditBy=auditUser.userid \n" +
                " left join system_users u1 WITH(NOLOCK) on wca.CheckUserID=U1.UserID \n" +
                " left join system_users u2 WITH(NOLOCK) on wca.AuditUserID=U2.UserID \n" +
                " Inner Join F_GetUserDeparetmentRight('10401525','"+SystemUsers.UserID+"') DR ON wca.DepartmentID=DR.DepartmentID \n" +
                " where 1=1 \n";
            // Condition must begin with "And"; results sort by CurrAuditMonth and then id, both
            // descending.
            if (Condition != null) SQL += Condition;
            SQL += " order by wca.CurrAuditMonth desc,wca.id desc ";
            DataTable dt = new DataTable();
          DataSource.Query(SQL, null, dt);
            return dt;
        }
        public DataTable query(string Condition,int PageSize, int PageIndex)
        {
            // Same columns and joins as query(string), split into column list and table source so
            // Query_Page can build the paged query.
            string columns = " wca.*, \n" +
                    "D.AncestorName  , CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审' " +
                    " when ISNULL(wca.AuditStatus,0)=1 then '未通过' " +
                    " when ISNULL(wca.AuditStatus,0)=5 then '待审核' " +
                    " when ISNULL(wca.AuditStatus,0)=6 then '已通过' " +
                    "END as AuditStatusName,\n" +
                " CASE when ISNULL(wca.IsSync,0)=0 then '未同步' " +
                " when ISNULL(wca.IsSync,0)=2 then '同步中' " +
                " when ISNULL(wca.IsSync,0)=1 then '已同步' " +
                    " when ISNULL(wca.IsSync,0)=-100 then '已同步' " +
                "END as IsSyncName,\n" +
                " ISNULL(createUser.userName,'') as CreateByName,\n" +
                " ISNULL(auditUser.userName,'') as AuditByName,\n" +
                " U1.UserName CheckUserName,U2.UserName AuditUserName \n";
            string tableSource = " hr_WorkCheckAudit wca WITH(NOLOCK) \n" +
				" left join System_Department D WITH(NOLOCK) on wca.TrialDepartmentID=D.DepartmentID \n" +
                " left join system_users createUser WITH(NOLOCK) on wca.createBy=createUser.userid \n" +
                " left join system_users auditUser WITH(NOLOCK) on wca.auditBy=auditUser.userid \n" +
                " left join system_users u1 WITH(NOLOCK) on wca.CheckUserID=U1.UserID \n" +
                " left join system_users u2 WITH(NOLOCK) on wca.AuditUserID=U2.UserID \n" +
                " Inner Join F_GetUserDeparetmentRight('10401525','"+SystemUsers.UserID+"') DR ON wca.DepartmentID=DR.DepartmentID \n";
            // The sort text, the isAscOrder flag, Condition and the page settings are all handed
            // to Query_Page, which assembles the paged SQL; Condition is not appended here.
            string Order = " wca.CurrAuditMonth desc,wca.id ";
            int isAscOrder = 1;
            DataTable dt = new DataTable();
            DataSource.Query_Page(tableSource, columns, Order, Condition, PageSize, PageIndex, isAscOrder, out dt);
            return dt;
        }
        public DataTable query(Hashtable ht)
        {
            // Hashtable2Pl turns the caller's filters into parameters; the current user ID is
            // added as @opUserID for the procedure.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_WorkCheckAudit_Query", pl, dt);
            return dt;
        }

        /// 查询考核细明
        public DataTable QueryList(string Condition)
        {
            // Returns audit-list detail rows with department names, ordered by the department's
            // OrderStr.
            string SQL= " select A.*,D.DepartmentName ,D.AncestorName From HR_WorkCheckAuditList A WITH(NOLOCK) \n" +
                "Left Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \n"+
                " Where 1=1 \n" ;
            SQL += Condition;
            // "Order By" is appended with no leading space, so Condition must end in whitespace or
            // a newline; a null Condition concatenates as empty.
            SQL += "Order By D.OrderStr ";
           DataTable dt = new DataTable();
DataSource.Query(SQL, null, dt);
            return dt;
        }
        //查询该部门是否已经审核，这边都不能再生成了。
        public DataTable QueryDepartmentAudit(string Condition)
        {
        	// Returns distinct department, status and audit-month combinations so callers can tell
        	// whether a department already has an audit; Condition is placed after "Where 1=1" and
        	// must begin with "And".
        	string SQL=string.Format(@"Select Distinct 
A.DepartmentID,B.AuditStatus,B.CurrAuditMonth From HR_WorkCheckAuditList A WITH(NOLOCK)
Left Join HR_WorkCheckAudit B WITH(NOLOCK) ON A.AuditID=B.ID 
Where 1=1 
{0}",Condition);
            DataTable dt = new DataTable();
            DataSource.Query(SQL, null, dt);
            return dt;
        }
        //检查审核任务是否完成
        public string IsFinish(string ID)
        {
            // Reads the BPM task state for the audit's TaskID from the BPM database. Returns
            // "-100" only when that state is exactly "Running" after trimming, and "100" in every
            // other case, including no audit row, no linked task or any other state.
            string SQL = String.Format(@" SELECT B.State FROM HR_WorkCheckAudit A WITH(NOLOCK)
                            LEFT JOIN {0}..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID
                            WHERE A.ID=@ID ", COSystemLib.BPMWorkFlow.BPMDBSetting.DBName);
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.VarChar, 50, ID);
            DataTable dt = new DataTable();
            DataSource.Query(SQL, pl, dt);
            string IsSync = "100";
            string State = "";
            if (dt.Rows.Count > 0)
            {
                State = dt.Rows[0]["State"].ToString();
            }
            if (State.Trim() == "Running")
            {
                IsSync = "-100";
            }
            return IsSync;
        }
        public ReturnCode CheckDel(string AuditID)
        {
            ReturnCode RC=new ReturnCode();
            // Deletion is blocked only while the workflow business with code 1010 has Status 1; if
            // that row is absent, the method goes straight to Code 100.
            string SQL = "Select A.* From WF_Business A WITH(NOLOCK) \n" +
            " Where A.BusinessCode='1010' And A.Status=1 \n";
           DataTable dt = new DataTable();
            DataSource.Query(SQL, null, dt);
            if (dt.Rows.Count > 0)
            {
            	// The state filter sits in the ON clause, so "B.TaskID IS NOT NULL" keeps the row
            	// only when the audit's task is Running or Approved.
            	SQL=string.Format(@"SELECT Top 1 1 
                    FROM HR_WorkCheckAudit A WITH(NOLOCK) 
                    Left JOIN {0}..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN('Running','Approved') 
                    WHERE B.TaskID IS NOT NULL AND A.ID= @AuditID", COSystemLib.BPMWorkFlow.BPMDBSetting.DBName);
                ParameterList pl = new ParameterList();
                pl.addParameter("@AuditID", SqlDbType.VarChar, 50, AuditID);
                DataTable ddt = new DataTable();
                DataSource.Query(SQL, pl, ddt);
                if (ddt.Rows.Count > 0)
                {
                    // -100 tells the caller the audit is already submitted or approved and must
                    // not be removed; 100 below means removal may proceed.
                    RC.Code = -100;
                    RC.Summary = "该部门已经报审或者审核已通过，不能撤销！";
                    return RC;
                }
            }
            RC.Code = 100;
             return RC;
            
        }

        public ReturnCode InsertLog(string Summary,string AuditID,int codeval)
        {
            ReturnCode RC = new ReturnCode();
            Hashtable lht = new Hashtable();
            // codeval 1 stamps SyncEndTime and codeval 2 stamps SyncTime; any other value sets
            // neither, and SyncResult and IsSync are written for every value.
            if(codeval==1)lht.Add("SyncEndTime", DateTime.Now);
            if(codeval==2)lht.Add("SyncTime", DateTime.Now);
            
            lht.Add("SyncResult", Summary);
            lht.Add("IsSync", codeval);
            ParameterList pl = new ParameterList();
            // AuditID may be a comma-separated list; f_splitstr splits it so one call updates
            // several audit rows. For "7,9", rows 7 and 9 both receive the same values.
            pl.addParameter("@AuditID", SqlDbType.VarChar, 8000, AuditID);
            DataSource.Execute(PublicFunction.GetUpdateSql(lht, "hr_WorkCheckAudit", " And ID in (select f1 from f_splitstr(@AuditID,','))"), pl);
            // The returned ReturnCode is new and none of its fields are set here.
            return RC;
        }
        public DataSet WorkCheckQuery(string AuditID)
        {
            ParameterList pl=new ParameterList();
            pl.addParameter("@AuditID",SqlDbType.VarChar,100,AuditID);
            DataSet ds = new DataSet();
            // A DataSet is filled because the procedure's results are read as a set of tables
            // rather than a single table.
            DataSource.RunProc("HR_WorkCheckWorkClass_Query",pl,ds);
            return ds;
        }

        public DataTable GetWorkInfo()
        {
            ReturnCode RC = new ReturnCode();
            // Selects the single passed audit (status 6) with IsSync 0 or null and the earliest
            // AuditDate, i.e. the next one waiting to sync.
            string SQL =
                "Select top 1 hw.ID From hr_WorkCheckAudit hw WITH(NOLOCK) Where ISNULL(hw.IsSync,0)=0 and hw.AuditStatus=6 order by AuditDate " ;
            DataTable dt = new DataTable();
            DataSource.Query(SQL, null, dt);
           return dt;
        }
        public DataTable QueryUser(string condition)
        {
            // U is joined but not selected, so it matters only when the condition text refers to
            // alias U; the condition must begin with "And".
            string SQL =
            "Select A.* From HR_WorkCheck_AuditUser A  WITH(NOLOCK) \n" +
            "Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n" +
            " where 1=1 \n";
            SQL +=condition ;
            DataTable dt = new DataTable();
            DataSource.Query(SQL, null, dt);
            return dt;
        }
        public DataTable WorkCheckAuditCheck(string BeginDate,string EndDate, long UserID)
        {
            ParameterList pl = new ParameterList();
            // Dates are passed as text, so their format is read by the procedure.
            pl.addParameter("@BeginDate", SqlDbType.VarChar, 50, BeginDate);
            pl.addParameter("@EndDate", SqlDbType.VarChar, 50, EndDate);
            pl.addParameter("@UserID", SqlDbType.BigInt, 8, UserID);
           DataTable dt = new DataTable();
            DataSource.RunProc("HR_WorkCheck_AuditCheck",pl,dt);
            return dt;
        }
	}
}
