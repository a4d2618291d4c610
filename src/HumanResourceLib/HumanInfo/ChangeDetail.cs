/*
 * Reads and writes rows of the HR_ChangeDetail personnel-change table and checks related workflow
 * rows in WF_BusinessUserBPM and the BPM database, all as one class derived from
 * COSystemLib.BusinessBase. The read methods build a SQL string, bind the user id as a VarChar
 * parameter where they can, and run DataSource.Query into a new DataTable. They then turn the
 * first row or the row count into a flag, an id, a date or a table. Most add and update overloads
 * stage column values on the inherited Parameters collection and then call submit, so all staging
 * has to happen before submit. Many writers also compute a ChangeFlag string of "0"/"1" digits and
 * an IsRun bit from the effective date, and several first clear System_Users.RecordCode in a
 * separate batch.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib.BPMWorkFlow;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 人事变动表业务类
    /// </summary>
    public class ChangeDetail : COSystemLib.BusinessBase 
    {
        /// <summary>
        /// Passes the table name HR_ChangeDetail to BusinessBase. The methods that stage values on
        /// the inherited Parameters collection and then call submit rely on this base setup and
        /// never name the table themselves, unlike the methods that build their own SQL text.
        /// </summary>
        public ChangeDetail () : base("HR_ChangeDetail") 
        {
        }

        /// <summary>
        /// Returns the ForceDate of the user's newest row by ID that has NewDep set, so only rows
        /// recording a department move count. When the user has no such row, it returns
        /// CNullToDate("1900-01-01") as a sentinel, and callers comparing dates should treat that
        /// value as "no department change found".
        /// </summary>
        public DateTime GetLastDepartmentChange(string UserID)
        {
            // "top 1 … Order By ID Desc" ranks by insertion order, not by ForceDate. A back-dated
            // change inserted later wins over an older row that has a later ForceDate.
            string str = " Select top 1  ForceDate from HR_ChangeDetail WITH(NOLOCK) Where UserID =@UserID And NewDep Is Not Null Order By ID Desc ";
            ParameterList paramList = new ParameterList();
            // "UserID ?? """ keeps a null id out of the parameter list, so the query runs against
            // an empty string rather than NULL. The same pattern appears in most methods here.
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(str, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                return PublicFuction.CNullToDate(OpDt.Rows[0][0]);
            }
            else
            {
                return PublicFuction.CNullToDate("1900-01-01");
            }
        }

        /// <summary>
        /// Returns the ForceDate of the latest TypeID 3 row for the user whose ID is lower than the
        /// given ID, meaning the type 3 change that precedes a given record. Example: rows 4 (type
        /// 3), 8 (type 1) and 11 (type 3) with ID "11" give Max(ID) 4, so row 4's ForceDate is
        /// returned.
        /// </summary>
        public DateTime GetLastForceDateChange(string UserID, string ID)
        {
            // The inner Max(ID) aggregate always yields one row, but its value is NULL when no
            // earlier type 3 row exists. The inner join on A.ID = NULL then drops that row, so the
            // outer result is empty and the method falls through to the 1900-01-01 sentinel.
            string str = "select ForceDate from  HR_ChangeDetail A inner join (Select Max(ID) as ID from HR_ChangeDetail WITH(NOLOCK) Where UserID =@UserID And ID<@ID and TypeID=3) B on A.ID=B.ID";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");
            paramList.addParameter("@ID", System.Data.SqlDbType.VarChar, 0, ID ?? "");
            DataTable OpDt = new DataTable();
            DataSource.Query(str, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                return PublicFuction.CNullToDate(OpDt.Rows[0][0]);
            }
            else
            {
                return PublicFuction.CNullToDate("1900-01-01");
            }
        }

        /// <summary>
        /// 变动单据是否已存在bpm待办中
        /// </summary>
        public bool IsExistsBPM(string UserID, string BusinessCode)
        {
            string strSQL = "";
            // BusinessCode is pasted into the IN list as it stands, so callers must pass a ready
            // SQL list fragment such as '1007' or 1001,1002. An empty string produces "IN ()",
            // which SQL Server does not accept. The CASE chooses which column to compare. Rows
            // whose ThirdTaskCode is a non-empty string are matched on BusinessID. All other rows,
            // including a NULL ThirdTaskCode (because NULL > '' is not true), are matched on
            // UserID. Only rows with Status 0 count.
            strSQL += " select top 1 1 from WF_BusinessUserBPM a WITH(NOLOCK)  " +
                      "WHERE (CASE WHEN a.ThirdTaskCode>'' THEN  a.BusinessID ELSE  a.UserID  END)=@UserID and BusinessCode in (" + BusinessCode + ") and Status = 0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);

            // The select returns only the constant 1, so the row count alone carries the answer.
            if (OpDt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the matching WF_BusinessUserBPM row plus ProcessName, Description and SerialNum
        /// from BPMInstTasks, or an empty table when nothing matches. Unlike IsExistsBPM(UserID,
        /// BusinessCode), it compares a.UserID directly, so a row that the other method finds
        /// through BusinessID is not found here. The left join keeps the row even when no task row
        /// exists, and the three task columns are then null.
        /// </summary>
        public DataTable QueryExistsBPM(string UserID, string BusinessCode)
        {
            string strSQL = "";
            // BusinessCode is spliced into the IN list in the same way as in IsExistsBPM. The BPM
            // database name here is the literal BPMDB, whereas the one-argument overload takes it
            // from BPMDBSetting.DBName.
            strSQL += " SELECT TOP 1 A.*,B.ProcessName,B.Description,B.SerialNum " +
                      " from WF_BusinessUserBPM a WITH(NOLOCK) " +
                      " LEFT JOIN BPMDB..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID " +
                      " where a.UserID = @UserID and BusinessCode in (" + BusinessCode + ") and Status = 0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);

            return OpDt;
        }

        /// <summary>
        /// True when the user has a TypeId 4 row whose IsRun is still 0. The add and update methods
        /// store IsRun 0 only when ForceDate is later than the current time. So this detects a type
        /// 4 row that was saved with a future effective date and has not since had IsRun set to 1.
        /// </summary>
        public bool IsExistsFire(string UserID)
        {
            string strSQL = "";
            strSQL += " SELECT * FROM dbo.HR_ChangeDetail WITH(NOLOCK) WHERE UserId=@UserID AND TypeId=4 AND IsRun=0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);

            if (dt.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the TaskID of a TypeId 1 row with IsRun 0 and a ForceDate not earlier than the
        /// database's getdate(), or "0" when there is none. The select has no ORDER BY, so when
        /// several rows match, which TaskID comes back is not fixed.
        /// </summary>
        public string IsExistsJoin(string UserID)
        {
            string strSQL = "";
            strSQL += " SELECT TaskID FROM dbo.HR_ChangeDetail WITH(NOLOCK) WHERE UserId=@UserID AND TypeId=1 AND IsRun=0 AND ForceDate>=getdate()";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);

            string TaskID = "0";
            if (dt.Rows.Count > 0)
            {
                // A NULL TaskID column becomes an empty string through DBNull.ToString(), which
                // differs from the "0" returned when no row exists.
                TaskID = dt.Rows[0]["TaskID"].ToString();
            }

            return TaskID;
        }

        /// <summary>
        /// 获取变动单据在bpm待办中的任务ID
        /// </summary>
        public string GetBPMTaskID(string UserID, string BusinessCode)
        {
            // "0" is the no-task sentinel. Callers compare the returned string against it, not a
            // number.
            string TaskID = "0";

            string strSQL = "";
            // Matches only on a.UserID and, without an ORDER BY, takes an arbitrary row through
            // top 1. BusinessCode must already be a valid IN-list fragment.
            strSQL += " select top 1 TaskID from WF_BusinessUserBPM a WITH(NOLOCK)  where a.UserID = @UserID and BusinessCode in (" + BusinessCode + ") and Status = 0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                // The TaskID column is read by name, so a NULL value comes back as "" rather than
                // the "0" sentinel.
                TaskID = OpDt.Rows[0]["TaskID"].ToString();
            }

            return TaskID;
        }


        /// <summary>
        /// 获取变动单据在bpm待办中的InstanceID
        /// </summary>
        public string GetThirdBPMInstanceID(string UserID, string BusinessCode)
        {
            // Counterpart of GetBPMTaskID for rows whose ThirdTaskCode is non-empty. It matches
            // the user against BusinessID, mirroring that branch of the CASE in IsExistsBPM. It
            // returns "0" when nothing matches, and "" when the matching row's InstanceID is NULL.
            string  InstanceID = "0";

            string strSQL = "";
            strSQL += " select top 1 InstanceID from WF_BusinessUserBPM a WITH(NOLOCK)  where a.ThirdTaskCode >'' and a.BusinessID = @UserID and BusinessCode in (" + BusinessCode + ") and Status = 0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                InstanceID = OpDt.Rows[0]["InstanceID"].ToString();
            }

            return InstanceID;
        }

        /// <summary>
        /// 变动单据是否已存在bpm中(以userid作为条件)
        /// </summary>
        public bool isExistsBPMInBPMDB(string UserID, string BusinessCode)
        {
            // Chooses the BPM form table and its detail table from the business code. Only "1007"
            // is mapped, to the 人事变动 tables. Any other code leaves both names empty, so the
            // generated statement then has no table name after the database prefix.
            string tableName = ""; //单据流程表
            string tableDetailName = ""; //单据详情

            switch (BusinessCode)
            {
                case "1007":
                    tableName = "BPM_人事变动";
                    tableDetailName = "BPM_人事变动_明细";
                    break;
                
                default:
                    tableName = "";
                    tableDetailName = "";
                    break;
            }
            long userIdValue;
            // A UserID that is not a whole number leaves userIdValue at 0, so the lookup runs for
            // B.UserID=0. Parsing to long also means only digits reach the dynamic SQL text; for
            // example "1024" becomes B.UserID=1024.
            long.TryParse(UserID, out userIdValue);

            // The batch reads the BPM database name from System_ParamValue (ParamTypeID 100801,
            // ParamValueID 2) into @BPMDB, builds the query text in @SQL and runs it with exec.
            // This is done because a database name cannot be bound as a parameter. @BPMDB is
            // VARCHAR(20), so a longer configured name would be cut to 20 characters.
            string strSQL = " DECLARE @BPMDB VARCHAR(20)   \n";
            strSQL += " DECLARE @SQL  VARCHAR(4000)  \n";
            strSQL += " SELECT @BPMDB = ParamValue FROM System_ParamValue WHERE ParamTypeID = 100801 AND ParamValueID = 2  \n";

            // For code 1007 and user 1024, the concatenation produces: SELECT TOP 1 1 FROM
            // <db>..BPM_人事变动 A INNER JOIN <db>..BPM_人事变动_明细 B ON A.TaskID=B.TaskID WHERE A.IsRun=0
            // AND B.UserID=1024. A returned row means the user appears on a detail line of a form
            // whose IsRun is 0.
            strSQL += " SELECT @SQL=' SELECT TOP 1 1 FROM ' "
                    + " \t+@BPMDB+'.." + tableName + " A INNER JOIN ' "
                    + " \t+@BPMDB+'.." + tableDetailName + " B ON A.TaskID=B.TaskID ' "
                    + "    +'WHERE A.IsRun=0 AND B.UserID=" + userIdValue + "' ";
            strSQL += " exec(@SQL) ";

            DataTable OpDt = new DataTable();
            // No ParameterList is passed because the only value that comes from C#, the parsed
            // user id, is already embedded in the text as a number.
            DataSource.Query(strSQL, null, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the user's newest row by ID has TypeID 1; any later row of another type
        /// makes it false. A user with no rows gets false, because Max(ID) is NULL and "IN (NULL)"
        /// matches nothing.
        /// </summary>
        public bool IsJoin(string UserID)
        {
            string strSQL = "  \nSelect 1 From HR_ChangeDetail WITH(NOLOCK)  Where ID IN(Select Max(ID) As ID from HR_ChangeDetail Where UserID =@UserID) And TypeID=1 ";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when the user has any TypeID 1 row at all, whatever came after it. Compare IsJoin,
        /// which looks only at the newest row. "Select *" fetches whole rows although only the
        /// count is used.
        /// </summary>
        public bool IsReJoin(string UserID)
        {
            string strSQL = "  \nSelect * From HR_ChangeDetail WITH(NOLOCK)  Where TypeID=1 And UserID=@UserID\n";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                return true;
            }
            else 
            {
                return false;
            }
        }
        #region 业务逻辑
        /// <summary>
        /// Fills the inherited dataSet rather than returning a table. It loads the user's newest
        /// HR_ChangeDetail row by ID together with IsBlackList from System_Users, but only if that
        /// row has TypeID 4. If the newest row is any other type, the result is empty. Callers read
        /// the rows from dataSet and the outcome from the returned ReturnCode.
        /// </summary>
        public virtual ReturnCode findLastFire(string UserID)
        {
            // The IN over a "Select Top 1 … Order By ID Desc" subquery yields one ID at most, so
            // at most one row comes back. The TypeID test is applied after that row is chosen.
            string strSQL = "Select A.*,B.IsBlackList From HR_ChangeDetail A WITH(NOLOCK) left join System_Users B WITH(NOLOCK)  on A.UserID = B.UserID Where A.ID IN( Select Top 1 ID from HR_ChangeDetail WITH(NOLOCK)   \n" +
                          " Where UserID=@UserID  Order By ID Desc ) And A.TypeID='4' \n";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            ReturnCode rValue = DataSource.Query(strSQL, paramList, dataSet);
            return rValue;
        }

        /// <summary>
        /// Loads into dataSet the user's most recent TypeID 6 row, ranked by OperatorDate rather
        /// than by ID. FireApp writes a type 6 row titled with 离职申请 next to a type 4 row, so both
        /// that pair and any standalone type 6 row are candidates here.
        /// </summary>
        public virtual ReturnCode findLastFireApp(string UserID)
        {
            string strSQL = "Select Top 1 * from HR_ChangeDetail WITH(NOLOCK) \n" +
                          " Where TypeID='6' And UserID=@UserID Order By OperatorDate Desc \n"; 
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");
            
            ReturnCode rValue = DataSource.Query(strSQL, paramList, dataSet);
            return rValue;
        }

        /// <summary>
        /// Like findLastFireApp, but it skips any type 6 row for which the same user has a type 4
        /// row with a higher ID. Example: rows 10 (type 6) and 12 (type 4) exclude row 10, while a
        /// later type 6 row with ID 15 would still be returned. This query reads without NOLOCK,
        /// unlike the other finders.
        /// </summary>
        public virtual ReturnCode findLastFireApp1(string UserID)
        {
            string strSQL = "Select Top 1 * from HR_ChangeDetail A \n" +
                          " Where A.TypeID='6' And A.UserID=@UserID " +
                          "AND NOT EXISTS(SELECT 1 FROM HR_ChangeDetail B WHERE B.TypeId='4' And B.UserID=A.UserId AND A.ID<B.ID) " +
                          " Order By OperatorDate Desc \n"; 
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            ReturnCode rValue = DataSource.Query(strSQL, paramList, dataSet);
            return rValue;
        }

        /// <summary>
        /// Condition is appended straight after "Where 1=1", so it must be a complete SQL fragment
        /// that starts with a connector, such as " And A.UserID=5". A null or empty Condition adds
        /// nothing and returns every row. No parameters are bound, so every value has to be written
        /// inside Condition.
        /// </summary>
        public DataTable AdvQuery(string Condition)
        {

            // Each code column is turned into a display name through its own alias of
            // System_ParamValue, filtered by a ParamTypeId. Departments are resolved through
            // System_department.AncestorName. All joins are LEFT joins, so a row with an unknown
            // or null code still appears, just with a null name. ForceDateTime uses CONVERT style
            // 120 cut to VARCHAR(10), which keeps only the yyyy-mm-dd part.
            string strSQL = " SELECT A.*,B.UserName,Ac.UserName As OperatorUserName,\n" +
                            "G.paramValueName As TypeName,B.IsDifficulty,\n" +
                            "C.AncestorName as NowDepartmentName,D.AncestorName as NewDepartmentName, \n" +
                            "e.paramValueName as NowPostName,f.paramValueName as NewPostName, \n" +
                            "C1.paramValueName as NowBusinessName,D1.paramValueName as NewBusinessName, \n" +
                            "E1.paramValueName as NowSalaryLevelName,F1.paramValueName as NewSalaryLevelName, \n" +
                            "CONVERT(VARCHAR(10),A.ForceDate,120) AS ForceDateTime, \n" +
                            "H.paramValueName as NowGradeLevelName,H1.paramValueName as NewGradeLevelName, \n" +
                            "P.paramValueName as NowBusinessLevelName,P1.paramValueName as NewBusinessLevelName \n" +
                            " From HR_ChangeDetail A WITH(NOLOCK) \n" +
                            "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                            "LEFT JOIN System_users AC WITH(NOLOCK) on A.OperatorUser = AC.UserID \n" +
                            "LEFT JOIN System_department C WITH(NOLOCK) on A.NowDep = C.DepartmentID \n" +
                            "LEFT JOIN System_department D WITH(NOLOCK) on A.NewDep = D.DepartmentID \n" +
                            "Left Join System_ParamValue E WITH(NOLOCK) on A.NowPost =e.ParamValue and e.ParamTypeId=30 \n" +
                            "Left Join System_ParamValue F WITH(NOLOCK) on A.NewPost =f.ParamValue and f.ParamTypeId=30 \n" +
                            "Left Join System_ParamValue C1 on A.NowBusiness =C1.ParamValue and C1.ParamTypeId=10400501 \n" +
                            "Left Join System_ParamValue D1 on A.NewBusiness =D1.ParamValue and D1.ParamTypeId=10400501 \n" +
                            "Left Join System_ParamValue E1 on A.NowSalaryLevel =E1.ParamValue and E1.ParamTypeId=27 \n" +
                            "Left Join System_ParamValue F1 on A.NewSalaryLevel =F1.ParamValue and F1.ParamTypeId=27 \n" +
                            "Left Join System_ParamValue G on A.TypeID =G.ParamValue and G.ParamTypeId=10400507 \n" +
                            "Left Join System_ParamValue H on A.NowGradeLevel =H.ParamValue and H.ParamTypeId=1040051170 \n" +
                            "Left Join System_ParamValue H1 on A.NewGradeLevel =H1.ParamValue and H1.ParamTypeId=1040051170 \n" +
                            "Left Join System_ParamValue P on A.NowBusinessLevel =P.ParamValue and P.ParamTypeId=1040051230 \n" +
                            "Left Join System_ParamValue P1 on A.NewBusinessLevel =P1.ParamValue and P1.ParamTypeId=1040051230 \n" +
                            " Where 1=1 ";
            if (!string.IsNullOrEmpty(Condition))
            {
                strSQL += Condition;
            }
            // Rows come back in ascending ID order, which is insertion order, so a user's history
            // reads oldest first.
            strSQL += " Order by A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }

        public DataTable find(string userId)
        {
            // The union tags rows from four workflow tables with TypeID 1 to 4. The join on both
            // TypeID and TaskID therefore matches each change row only against the table for its
            // own type. For example, a type 3 row with TaskID 40 looks for ID 40 in
            // HR_BPM_UserTransfer. Rows of any other type get a null InstanceID. With an empty
            // userId, the union keeps only workflow rows whose UserID equals ''.
            string strSQL = " SELECT A.*,B.UserName,Ac.UserName As OperatorUserName,\n" +
                            "G.paramValueName As TypeName,B.IsDifficulty,\n" +
                            "C.AncestorName as NowDepartmentName,D.AncestorName as NewDepartmentName, \n" +
                            "e.paramValueName as NowPostName,f.paramValueName as NewPostName, \n" +
                            "C1.paramValueName as NowBusinessName,D1.paramValueName as NewBusinessName, \n" +
                            "E1.paramValueName as NowSalaryLevelName,F1.paramValueName as NewSalaryLevelName, \n" +
                            "CONVERT(VARCHAR(10),A.ForceDate,120) AS ForceDateTime,B.PostType, \n" +
                            "H.paramValueName as NowGradeLevelName,H1.paramValueName as NewGradeLevelName, \n" +
                            "P.paramValueName as NowBusinessLevelName,P1.paramValueName as NewBusinessLevelName, \n" +
                            "BPM.InstanceID From HR_ChangeDetail A WITH(NOLOCK) \n" +
                            "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                            "LEFT JOIN System_users AC WITH(NOLOCK) on A.OperatorUser = AC.UserID \n" +
                            "LEFT JOIN System_department C WITH(NOLOCK) on A.NowDep = C.DepartmentID \n" +
                            "LEFT JOIN System_department D WITH(NOLOCK) on A.NewDep = D.DepartmentID \n" +
                            "Left Join System_ParamValue E on A.NowPost =e.ParamValue and e.ParamTypeId=30 \n" +
                            "Left Join System_ParamValue F on A.NewPost =f.ParamValue and f.ParamTypeId=30 \n" +
                            "Left Join System_ParamValue C1 on A.NowBusiness =C1.ParamValue and C1.ParamTypeId=10400501 \n" +
                            "Left Join System_ParamValue D1 on A.NewBusiness =D1.ParamValue and D1.ParamTypeId=10400501 \n" +
                            "Left Join System_ParamValue E1 on A.NowSalaryLevel =E1.ParamValue and E1.ParamTypeId=27 \n" +
                            "Left Join System_ParamValue F1 on A.NewSalaryLevel =F1.ParamValue and F1.ParamTypeId=27 \n" +
                            "Left Join System_ParamValue G on A.TypeID =G.ParamValue and G.ParamTypeId=10400507 \n" +
                            "Left Join System_ParamValue H on A.NowGradeLevel =H.ParamValue and H.ParamTypeId=1040051170 \n" +
                            "Left Join System_ParamValue H1 on A.NewGradeLevel =H1.ParamValue and H1.ParamTypeId=1040051170 \n" +
                            "Left Join System_ParamValue P on A.NowBusinessLevel =P.ParamValue and P.ParamTypeId=1040051230 \n" +
                            "Left Join System_ParamValue P1 on A.NewBusinessLevel =P1.ParamValue and P1.ParamTypeId=1040051230 \n" +
                            "Left Join (Select 1 TypeID,ID TaskID,InstanceID From Hr_BPM_UserJoin (nolock) Where UserID = @UserID Union " +
                                        "Select 2 TypeID,ID TaskID,InstanceID From Hr_BPM_UserZhuanZheng (nolock) Where UserID = @UserID  Union " +
                                        "Select 3 TypeID,ID TaskID,InstanceID From HR_BPM_UserTransfer (nolock) Where UserID = @UserID Union " +
                                        "Select 4 TypeID,ID TaskID,InstanceID From Hr_BPM_UserResign (nolock) Where UserID = @UserID " +
                            ") As BPM ON BPM.TypeID = A.TypeID And BPM.TaskID = A.TaskID\n" +
                            " Where 1=1 ";
            // The filter clause is added only for a non-empty id, but the parameter is added
            // unconditionally below because the BPM subquery text always contains @UserID.
            if (userId != null && !userId.Equals(""))
            {
                strSQL += " And A.userId = @UserID";
            }
            strSQL += " Order by A.ID ";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userId ?? "");

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);
            return dt;
        }

        /// <summary>
        /// Variant of find that adds a department path and a change-kind name. It leaves out every
        /// TypeID 2 row, and every TypeID 3 row whose ChangeKindID is the System_ParamValue entry
        /// of ParamTypeID 10400514 named 机构改革.
        /// </summary>
        public DataTable find_332(string userId)
        {
            // NewDepartmentLevelName uses NewDep when it is set and otherwise NowDep. It joins
            // dbo.f_GetDepLevel at levels 1 and 3 with '->', and turns a null level into ''
            // through ISNULL. When both departments are null, the value is just '->'. Example:
            // NewDep null and NowDep 15 give f_GetDepLevel(15,1) + '->' + f_GetDepLevel(15,3).
            string strSQL = " SELECT A.*,B.UserName,Ac.UserName As OperatorUserName,\n" +
                            "G.paramValueName As TypeName,B.IsDifficulty,\n" +
                            "C.AncestorName as NowDepartmentName,D.AncestorName as NewDepartmentName, \n" +
                            "CASE WHEN A.NewDep IS NULL THEN CASE WHEN A.NowDep IS NULL THEN '->' Else ISNULL(dbo.f_GetDepLevel(CONVERT(INT,A.NowDep),1),'') + '->' + ISNULL(dbo.f_GetDepLevel(CONVERT(INT,A.NowDep),3),'') End ELSE ISNULL(dbo.f_GetDepLevel(CONVERT(INT,A.NewDep),1),'') + '->' + ISNULL(dbo.f_GetDepLevel(CONVERT(INT,A.NewDep),3),'') END as NewDepartmentLevelName, \n" +
                            "e.paramValueName as NowPostName,f.paramValueName as NewPostName, \n" +
                            "C1.paramValueName as NowBusinessName,D1.paramValueName as NewBusinessName, \n" +
                            "E1.paramValueName as NowSalaryLevelName,F1.paramValueName as NewSalaryLevelName, \n" +
                            "CONVERT(VARCHAR(10),A.ForceDate,120) AS ForceDateTime,B.PostType, \n" +
                            "H.paramValueName as NowGradeLevelName,H1.paramValueName as NewGradeLevelName, \n" +
                            "P.paramValueName as NowBusinessLevelName,P1.paramValueName as NewBusinessLevelName, \n" +
                            "R.paramValueName as ChangeKindName, \n" +
                            "BPM.InstanceID From HR_ChangeDetail A WITH(NOLOCK) \n" +
                            "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                            "LEFT JOIN System_users AC WITH(NOLOCK) on A.OperatorUser = AC.UserID \n" +
                            "LEFT JOIN System_department C WITH(NOLOCK) on A.NowDep = C.DepartmentID \n" +
                            "LEFT JOIN System_department D WITH(NOLOCK) on A.NewDep = D.DepartmentID \n" +
                            "Left Join System_ParamValue E on A.NowPost =e.ParamValue and e.ParamTypeId=30 \n" +
                            "Left Join System_ParamValue F on A.NewPost =f.ParamValue and f.ParamTypeId=30 \n" +
                            "Left Join System_ParamValue C1 on A.NowBusiness =C1.ParamValue and C1.ParamTypeId=10400501 \n" +
                            "Left Join System_ParamValue D1 on A.NewBusiness =D1.ParamValue and D1.ParamTypeId=10400501 \n" +
                            "Left Join System_ParamValue E1 on A.NowSalaryLevel =E1.ParamValue and E1.ParamTypeId=27 \n" +
                            "Left Join System_ParamValue F1 on A.NewSalaryLevel =F1.ParamValue and F1.ParamTypeId=27 \n" +
                            "Left Join System_ParamValue G on A.TypeID =G.ParamValue and G.ParamTypeId=10400507 \n" +
                            "Left Join System_ParamValue H on A.NowGradeLevel =H.ParamValue and H.ParamTypeId=1040051170 \n" +
                            "Left Join System_ParamValue H1 on A.NewGradeLevel =H1.ParamValue and H1.ParamTypeId=1040051170 \n" +
                            "Left Join System_ParamValue P on A.NowBusinessLevel =P.ParamValue and P.ParamTypeId=1040051230 \n" +
                            "Left Join System_ParamValue P1 on A.NewBusinessLevel =P1.ParamValue and P1.ParamTypeId=1040051230 \n" +
                            "Left Join (Select 1 TypeID,ID TaskID,InstanceID From Hr_BPM_UserJoin (nolock) Where UserID = @UserID Union " +
                                        "Select 2 TypeID,ID TaskID,InstanceID From Hr_BPM_UserZhuanZheng (nolock) Where UserID = @UserID  Union " +
                                        "Select 3 TypeID,ID TaskID,InstanceID From HR_BPM_UserTransfer (nolock) Where UserID = @UserID Union " +
                                        "Select 4 TypeID,ID TaskID,InstanceID From Hr_BPM_UserResign (nolock) Where UserID = @UserID " +
                            ") As BPM ON BPM.TypeID = A.TypeID And BPM.TaskID = A.TaskID\n" +
                            "Left Join System_ParamValue R on A.ChangeKindID =R.ParamValue and R.ParamTypeId=10400514 \n" +
                            " Where (A.TypeID <>2 And Not(A.TypeID=3 and A.ChangeKindID IN (SELECT ParamValue FROM System_ParamValue(NOLOCK) WHERE ParamTypeID='10400514' AND ParamValueName='机构改革') )) ";
            // As in find, the filter needs a non-empty id while the parameter is always bound.
            // Because the base Where here is a real filter, an empty userId still excludes the
            // types described above.
            if (userId != null && !userId.Equals(""))
            {
                strSQL += " And A.userId = @UserID";
            }
            strSQL += " Order by A.ID ";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userId ?? "");

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);
            return dt;
        }
        /// <summary>
        /// Appends Condition unchanged after "Where 1=1". A null Condition concatenates as nothing
        /// in C#, so it returns every row. Rows are ordered by ID descending, so the first row is
        /// the matching record with the highest ID.
        /// </summary>
        public DataTable QueryLastDetail(string Condition)
        {
            string strSQL = " Select A.* \n" +
                            " From HR_ChangeDetail A WITH(NOLOCK) Where 1=1 \n";
            #region 加查询条件
            strSQL += Condition;
            #endregion
            strSQL += " Order By A.ID Desc ";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }
        /// <summary>
        /// Returns at most one row for the user: the latest by ForceDate, with ID breaking ties
        /// between rows on the same date. An empty or null UserID omits the Where clause and
        /// returns the latest row of the whole table.
        /// </summary>
        public DataTable LastChargeDetail(string UserID)
        {
            string strSQL = " Select Top 1 A.* \n" +
                            " From HR_ChangeDetail A WITH(NOLOCK) \n";
            ParameterList paramList = new ParameterList();
            #region 加查询条件
            if (UserID != null && !UserID.Equals(""))
            {
                strSQL += " Where A.UserID=@UserID \n";
                paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID);
            }
            #endregion
            // Ranking by ForceDate first means a future-dated change outranks one entered later
            // with an earlier date.
            strSQL += " Order By A.ForceDate Desc ,A.ID Desc ";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);
            return dt;
        }
        /// <summary>
        /// Uses the same ranking as the one-argument overload, with an optional TypeID list spliced
        /// into IN, such as "3,4". The TypeID clause begins with And, so it forms valid SQL only
        /// when a UserID was given and the Where clause exists.
        /// </summary>
        public DataTable LastChargeDetail(string UserID, string TypeID)
        {
            string strSQL = " Select Top 1 A.* \n" +
                            " From HR_ChangeDetail A WITH(NOLOCK) \n";
            ParameterList paramList = new ParameterList();
            #region 加查询条件
            if (UserID != null && !UserID.Equals(""))
            {
                strSQL += " Where UserID =@UserID \n";
                paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID);
            }
            if (TypeID != null && !TypeID.Equals(""))
            {
                // TypeID is inserted as text, so it must be a plain list of type values.
                strSQL += " And TypeID IN (" + TypeID + ") \n";
            }
            #endregion
            strSQL += " Order By A.ForceDate Desc ,A.ID Desc ";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);
            return dt;
        }
        /// <summary>
        /// Returns all rows matching Condition, which must start with a connector such as " And ".
        /// A null Condition returns the whole table.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string strSQL = " SELECT A.* \n" +
                             "From HR_ChangeDetail A WITH(NOLOCK) \n" + 
                             " Where 1=1 \n";
            if (Condition != null)
            {
                strSQL += Condition;
            }
            // Ordering by user, then ForceDate, then ID groups each user's rows together in
            // effective-date order.
            strSQL += " order by A.UserID,A.ForceDate,A.ID \n";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }
        /// <summary>
        /// Lists type 4 rows with user name, department and a post name. Unlike Query, condition is
        /// placed right after " WHERE ", so it must not start with And. Because " and A.typeId=4"
        /// is always appended after it, the statement is only well formed when a non-null condition
        /// is given.
        /// </summary>
        public DataTable query(string condition)
        {
            // The post is resolved from NewPost with ParamTypeID 22, whereas the other queries
            // resolve posts with ParamTypeId 30. NewWorkEndDate is NowDepDate cut to its
            // yyyy-mm-dd part, and rows sort with the newest NowDepDate first.
            string strSQL = " SELECT A.*,B.UserName,C.DepartmentName,D.ParamValueName,CONVERT(VARCHAR(10),A.NowDepDate,120) AS NewWorkEndDate \n" +
                             "From HR_ChangeDetail A WITH(NOLOCK) \n" +
                             "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                             "LEFT JOIN System_department C WITH(NOLOCK) on A.NowDep = C.DepartmentID \n" +
                             "LEFT JOIN System_ParamValue D on A.NewPost = D.ParamValue AND D.ParamTypeID=22";
           if (condition != null)
             {
                 strSQL += " WHERE " + condition;
             }

            strSQL += " and A.typeId=4 order by A.NowDepDate desc \n";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }
        /// <summary>
        /// Returns type 4 rows with salary amounts, department names, post, sex and work-type
        /// names. ForceDate is exposed under the alias Children, so readers of the table must use
        /// that column name. condition is appended after "where A.TypeId = 4" and needs its own
        /// leading And.
        /// </summary>
        public DataTable queryForFirerCost(string condition)
        {
            string strSQL = " SELECT A.SalaryMoney,A.LastSalaryMoney,A.summary,B.UserName,C.DepartmentName,C.AncestorName, D.ParamValueName PostName,B.workDate,A.ForceDate Children ,E.ParamValueName SexName,F.ParamValueName WorkTypeName  \n" +
                            "From HR_ChangeDetail A WITH(NOLOCK) \n" +
                            "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                            "LEFT JOIN System_department C WITH(NOLOCK) on A.NowDep = C.DepartmentID \n" +
                            "LEFT JOIN System_ParamValue D on A.NowPost = D.ParamValue AND D.ParamTypeID=30 \n" +
                            "LEFT JOIN System_ParamValue E on B.Sex = E.ParamValue AND E.ParamTypeID=6 \n" +
                            "LEFT JOIN System_ParamValue F on B.WorkType = F.ParamValue AND F.ParamTypeID=28 \n" +
                            " where A.TypeId = 4 \n";
            if (condition != null)
            {
                strSQL += condition;
            }

            // FindUsers.OrderByType is shared static state. A value of 1 sorts by the user's
            // OrderID first; any other value sorts by the department order string first. BPMSort
            // uses the same switch.
            if (FindUsers.OrderByType == 1)
            {
                strSQL += "  ORDER BY B.OrderID,C.OrderStr,D.OrderId,B.workDate";
            }
            else
            {
                strSQL += "  ORDER BY C.OrderStr,D.OrderId,B.OrderID,B.workDate";
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }

        public ReturnCode ChangeSalaryLevel(Hashtable ht)
        {
            if (ht["@UserID"] == null)
            {
                ht.Add("@UserID", SystemUsers.UserID);
            }

            // Hashtable2Pl turns every entry into a parameter. The procedure's result table is
            // then handed to Data2Code together with rt by ref before rt is returned.
            ParameterList paramList = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            ReturnCode rt = DataSource.RunProc("HR_User_ChangeDetail_SalaryLevel",paramList, dt);
            PublicFunction.Data2Code(dt, ref rt);
            return rt;
        }
        /// <summary>
        /// Inserts one change row by staging values on Parameters and calling submit, with a
        /// four-digit ChangeFlag. Current-state values are staged whenever they are not null. A
        /// new-state value is staged only when it is neither null, "" nor "0", and each staged
        /// value sets its flag digit to "1". Example: newDep "12", newPost "0", newBusiness null
        /// and newSalaryLevel "3" give ChangeFlag "1001".
        /// </summary>
        public int @add(string typeId,
            string title,
            string userID,
            string nowDep,
            string nowPost,
            string nowBusiness,
            string nowSalaryLevel,
            string newDep,
            string newPost,
            string newBusiness,
            string newSalaryLevel,
            string summary,
            string userStatus,
            string isCancleWorkNo,
            string forceDate,
            string operatorUser)
        {
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            // "0" and "" are both treated as "no new value". Such a field is left out of the
            // insert and keeps its digit at "0".
            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            if (summary != null) Parameters.addParameter("@summary", summary);
            Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            Parameters.addParameter("@ForceDate", forceDate);
            // IsRun is 1 when ForceDate is now or earlier and 0 for a future date. Rows stored
            // with 0 are what IsExistsFire and IsExistsJoin look for; for example, a ForceDate of
            // tomorrow stores IsRun 0.
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit ,1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit ,1, 0);
            }
            // The flag digits are positional, so the concatenation order fixes what each digit
            // means: department, post, business, salary level.
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level);
            Parameters.addParameter("@operatorUser", operatorUser);
            // operatorDate is built from ToShortDateString and ToLongTimeString, so its text
            // follows the current thread culture. The workNo overload of add uses a fixed
            // yyyy-MM-dd HH:mm:ss format instead.
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            return submit(OperatorType.Add, LoggerType.Busioness);
        }
        /// <summary>
        /// Follows the same staging as add but writes a six-digit ChangeFlag: department, post,
        /// business, salary level, grade level, business level. Current grade and business levels
        /// are staged whenever non-empty, even when "0". New ones need a value other than "" and
        /// "0". Example: only NewGradeLevel "2" and NewBusinessLevel "1" set gives "000011".
        /// AppointDate is staged only when it is not null.
        /// </summary>
        public int add1(string typeId,
            string title,
            string userID,
            string nowDep,
            string nowPost,
            string nowBusiness,
            string nowSalaryLevel,
            string newDep,
            string newPost,
            string newBusiness,
            string newSalaryLevel,
            string summary,
            string userStatus,
            string isCancleWorkNo,
            string forceDate,
            string operatorUser,
            string NowGradeLevel,
            string NewGradeLevel,
            string AppointDate,
            string NowBusinessLevel,
            string NewBusinessLevel 
            )
        {
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";
            Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }

            // string.IsNullOrEmpty covers both null and "", but "0" still passes for the current
            // grade level. For the new grade level, "0" is excluded separately.
            if (!string.IsNullOrEmpty(NowGradeLevel))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }
            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            if (!string.IsNullOrEmpty(NowBusinessLevel))
            {
                Parameters.addParameter("@NowBusinessLevel", NowBusinessLevel);
            }
            if (!string.IsNullOrEmpty(NewBusinessLevel) && !NewBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NewBusinessLevel", NewBusinessLevel);
                Blevel = "1";
            }

            if (summary != null)
                Parameters.addParameter("@summary", summary);
            Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null)
                Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 0);
            }
            // The two extra digits are appended after the four used by add. The first four
            // positions therefore mean the same thing across the four-digit and six-digit writers.
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            Parameters.addParameter("@operatorUser", operatorUser);
            if (AppointDate != null)
            {
                Parameters.addParameter("@AppointDate", AppointDate);
            }
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            return submit(OperatorType.Add, LoggerType.Busioness);
        }
        public int add1(string typeId,
            string title,
            string userID,
            string nowDep,
            string nowPost,
            string nowBusiness,
            string nowSalaryLevel,
            string newDep,
            string newPost,
            string newBusiness,
            string newSalaryLevel,
            string summary,
            string userStatus,
            string isCancleWorkNo,
            string forceDate,
            string operatorUser,
            string NowGradeLevel,
            string NewGradeLevel,
            string NowBusinessLevel,
            string NewBusinessLevel
            )
        {
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";
            Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }

            if (!string.IsNullOrEmpty(NowGradeLevel))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }
            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            if (!string.IsNullOrEmpty(NowBusinessLevel))
            {
                Parameters.addParameter("@NowBusinessLevel", NowBusinessLevel);
            }
            if (!string.IsNullOrEmpty(NewBusinessLevel) && !NewBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NewBusinessLevel", NewBusinessLevel);
                Blevel = "1";
            }

            if (summary != null)
                Parameters.addParameter("@summary", summary);
            Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null)
                Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 0);
            }
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            return submit(OperatorType.Add, LoggerType.Busioness);
        }

        /// <summary>
        /// Stages the current grade and business levels whenever they are not null, including ""
        /// and "0", which add1 skips. It also stages workNo, and salaryEndDate when it is
        /// non-empty. The six new-state values follow the usual null/""/"0" rule and set the
        /// six-digit flag.
        /// </summary>
        public int @add(string typeId,
            string title,
            string userID,
            string nowDep,
            string nowPost,
            string nowBusiness,
            string nowSalaryLevel,
            string newDep,
            string newPost,
            string newBusiness,
            string newSalaryLevel,
            string summary,
            string userStatus,
            string isCancleWorkNo,
            string workNo,
            string forceDate,
            string salaryEndDate,
            string operatorUser,
            string nowGradeLevel,
            string newGradeLevel,
            string nowBusinessLevel,
            string newBusinessLevel)
        {
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";
            Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            // These current-level values are placed before the new-state checks; their position in
            // the staging has no effect on ChangeFlag, which depends only on the new-state values.
            if (nowGradeLevel != null) Parameters.addParameter("@NowGradeLevel", nowGradeLevel);
            if (nowBusinessLevel != null) Parameters.addParameter("@NowBusinessLevel", nowBusinessLevel);

            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }

            if (newGradeLevel != null && !newGradeLevel.Equals("0") && !newGradeLevel.Equals(""))
            {
                Parameters.addParameter("@NewGradeLevel", newGradeLevel);
                Grade = "1";
            }
            if (newBusinessLevel != null && !newBusinessLevel.Equals("0") && !newBusinessLevel.Equals(""))
            {
                Parameters.addParameter("@NewBusinessLevel", newBusinessLevel);
                Blevel = "1";
            }


            if (summary != null) Parameters.addParameter("@summary", summary);
            Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit ,1,1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit ,1, 0);
            }
            // An empty salaryEndDate is left out instead of being staged as an empty string.
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            Parameters.addParameter("@operatorUser", operatorUser);
            // The fixed yyyy-MM-dd HH:mm:ss format makes operatorDate independent of the thread
            // culture, unlike the other add overloads.
            Parameters.addParameter("@operatorDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            return submit(OperatorType.Add, LoggerType.Busioness);
        }
        public int @add(string typeId,
           string title,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string forceDate,
           string salaryEndDate,
           string OtherInfo,
           string operatorUser,
           string DimissionReasonID,
           string DimissionReason,
           string NowGradeLevel,
           string NewGradeLevel,
           string NowBusinessLevel,
           string NewBusinessLevel,
            string contractDate
           )
        {
            // For a type "4" change dated now or earlier, and only when System_ParamValue
            // 10400530/1 is "1", RecordCode is set to null in a separate batch with its own
            // BEGIN/COMMIT, run before submit. Because the clear is committed separately, it stays
            // even if submit fails. rc is never examined, so a failed clear does not stop the
            // insert.
            if (typeId == "4" && PublicFuction.CStrToDate(forceDate) <=PublicFuction.CStrToDate(DateTime.Now.ToString()))
           {
               SystemParamValue spv = new SystemParamValue();
               string spvValue = spv.getParamValue("10400530", "1");
               if (spvValue == "1")
               {
                   ReturnCode rc = new ReturnCode();
                   StringBuilder strSQLInto = new StringBuilder();
                   StringBuilder strSQLValue = new StringBuilder();

                   StringBuilder strSQLSend = new StringBuilder();
                   ParameterList paramList = new ParameterList();
                   paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                   strSQLSend.Append("Begin Transaction \n"
                              + "Update System_Users Set RecordCode = null \n "
                              + "where userID = @UserID \n");

                   strSQLSend.Append("Commit Transaction");

                   rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
               }
           }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";

            Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            if (!string.IsNullOrEmpty(NowGradeLevel) && !NowGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }
            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            if (!string.IsNullOrEmpty(NowBusinessLevel) && !NowBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NowBusinessLevel", NowBusinessLevel);
            }
            if (!string.IsNullOrEmpty(NewBusinessLevel) && !NewBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NewBusinessLevel", NewBusinessLevel);
                Blevel = "1";
            }

            if (summary != null) Parameters.addParameter("@summary", summary);
            Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            // An empty DimissionReasonID is left out, but DimissionReason is staged even when
            // empty, so an empty reason text is passed through while an empty id is not.
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                Parameters.addParameter("@DimissionReasonID", DimissionReasonID);
            }
            if (DimissionReason != null)
            {
                Parameters.addParameter("@DimissionReason", DimissionReason);
            }
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit ,1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit ,1, 0);
            }
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate);
            // contractDate is staged under the name @ContractEndDate.
            if (contractDate != null && contractDate != "") Parameters.addParameter("@ContractEndDate", contractDate);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            // OtherInfo is staged whenever it is not null, including an empty string.
            if (OtherInfo != null) Parameters.addParameter("@OtherInfo", OtherInfo);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));


            return submit(OperatorType.Add, LoggerType.Busioness);
        }

        /// <summary>
        /// Same as the widest add, plus an optional FileID. FileID is staged as an Int only when it
        /// is not null, "" or "0". Convert.ToInt32 throws FormatException for non-numeric text such
        /// as "abc" before submit is reached, although by then a RecordCode clear may already have
        /// run. The RecordCode rule is the same: type "4", dated now or earlier, and parameter
        /// 10400530/1 equal to "1".
        /// </summary>
        public int add2(string typeId,
          string title,
          string userID,
          string nowDep,
          string nowPost,
          string nowBusiness,
          string nowSalaryLevel,
          string newDep,
          string newPost,
          string newBusiness,
          string newSalaryLevel,
          string summary,
          string userStatus,
          string isCancleWorkNo,
          string workNo,
          string forceDate,
          string salaryEndDate,
          string OtherInfo,
          string operatorUser,
          string DimissionReasonID,
          string DimissionReason,
          string NowGradeLevel,
          string NewGradeLevel,
          string NowBusinessLevel,
          string NewBusinessLevel,
           string contractDate,
           string FileID
          )
        {
            // The "now" side is DateTime.Now passed through ToString and back through CStrToDate,
            // so both sides of the comparison go through the same string parser.
            if (typeId == "4" && PublicFuction.CStrToDate(forceDate) <= PublicFuction.CStrToDate(DateTime.Now.ToString()))
            {
                SystemParamValue spv = new SystemParamValue();
                string spvValue = spv.getParamValue("10400530", "1");
                if (spvValue == "1")
                {
                    ReturnCode rc = new ReturnCode();
                    StringBuilder strSQLInto = new StringBuilder();
                    StringBuilder strSQLValue = new StringBuilder();

                    StringBuilder strSQLSend = new StringBuilder();
                    ParameterList paramList = new ParameterList();
                    paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                    strSQLSend.Append("Begin Transaction \n"
                               + "Update System_Users Set RecordCode = null \n "
                               + "where userID = @UserID \n");

                    strSQLSend.Append("Commit Transaction");

                    rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
                }
            }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";

            Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            if (!string.IsNullOrEmpty(NowGradeLevel) && !NowGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }
            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            if (!string.IsNullOrEmpty(NowBusinessLevel) && !NowBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NowBusinessLevel", NowBusinessLevel);
            }
            if (!string.IsNullOrEmpty(NewBusinessLevel) && !NewBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NewBusinessLevel", NewBusinessLevel);
                Blevel = "1";
            }

            if (summary != null) Parameters.addParameter("@summary", summary);
            Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                Parameters.addParameter("@DimissionReasonID", DimissionReasonID);
            }
            if (DimissionReason != null)
            {
                Parameters.addParameter("@DimissionReason", DimissionReason);
            }
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit , 1,1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit , 1,0);
            }
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate);
            if (contractDate != null && contractDate != "") Parameters.addParameter("@ContractEndDate", contractDate);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            // "0" is treated as "no file", so a FileID of 0 is never stored by this method.
            if (FileID != null && !FileID.Equals("0")&&!FileID.Equals(""))
            {
                Parameters.addParameter("@FileID", System.Data.SqlDbType.Int , 1, Convert.ToInt32(FileID));
            }
            if (OtherInfo != null) Parameters.addParameter("@OtherInfo", OtherInfo);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));


            return submit(OperatorType.Add, LoggerType.Busioness);
        }
        /// <param name="UserName">员工姓名</param>
        /// <param name="FireTypeName">离职类型名称</param>
        public int FireApp(string UserName, string FireTypeName,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string forceDate,
           string salaryEndDate,
           string OtherInfo,
           string operatorUser,
           string DimissionReasonID,
           string DimissionReason,
           string NowGradeLevel,
           string NewGradeLevel,
           string NowBusinessLevel,
           string NewBusinessLevel
           )
        {
            // FireApp writes two rows in one batch: a type '6' row titled UserName + "离职申请" +
            // FireTypeName, and a type '4' row titled UserName + "离职" + FireTypeName, with
            // otherwise shared values. Its RecordCode clear checks no type at all, only that
            // ForceDate is now or earlier and that parameter 10400530/1 is "1". It runs in its own
            // transaction before the inserts.
            if (PublicFuction.CStrToDate(forceDate) <= PublicFuction.CStrToDate(DateTime.Now.ToString()))
            {
                SystemParamValue spv = new SystemParamValue();
                string spvValue = spv.getParamValue("10400530", "1");
                if (spvValue == "1")
                {
                    ReturnCode rc = new ReturnCode();
                    StringBuilder strSQLInto = new StringBuilder();
                    StringBuilder strSQLValue = new StringBuilder();

                    StringBuilder strSQLSend = new StringBuilder();
                    ParameterList paramList = new ParameterList();
                    paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                    strSQLSend.Append("Begin Transaction \n"
                               + "Update System_Users Set RecordCode = null \n "
                               + "where userID = @UserID \n");

                    strSQLSend.Append("Commit Transaction");

                    rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
                }
            }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";

            // strSQL and strSQL1 build the column list and values of the type 6 insert; strSQL2
            // and strSQL3 build those of the type 4 insert. Every optional field appends to all
            // four strings in the same branch, which keeps column and value positions aligned in
            // both statements. A field added to a column list without its values list would break
            // that insert.
            string strSQL = "insert into HR_ChangeDetail(";
            string strSQL1 = "values(";

            string strSQL2 = "insert into HR_ChangeDetail(";
            string strSQL3 = "values(";

            // One ParameterList serves both inserts. Values that differ between the two rows use
            // separate names: @AppTitle and @FireTitle for the titles, @summary and @FireSummary
            // for the summaries.
            ParameterList insertParams = new ParameterList();

            strSQL += "typeId,title,userID";
            strSQL1 += "'6',@AppTitle,@userID";
            strSQL2 += "typeId,title,userID";
            strSQL3 += "'4',@FireTitle,@userID";
            // NVarChar is used for text that can hold Chinese characters, such as titles, summary,
            // reason, workNo and OtherInfo, while codes and ids are bound as VarChar.
            insertParams.addParameter("@AppTitle", System.Data.SqlDbType.NVarChar, 0, UserName + "离职申请" + FireTypeName);
            insertParams.addParameter("@FireTitle", System.Data.SqlDbType.NVarChar, 0, UserName + "离职" + FireTypeName);
            insertParams.addParameter("@userID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

            if (nowDep != null)
            {
                strSQL += ",nowDep";

                strSQL1 += ",@nowDep";
                strSQL2 += ",nowDep";

                strSQL3 += ",@nowDep";
                insertParams.addParameter("@nowDep", System.Data.SqlDbType.VarChar, 0, nowDep);

            }
            if (nowPost != null)
            {
                strSQL += ",nowPost";

                strSQL1 += ",@nowPost";

                strSQL2 += ",nowPost";

                strSQL3 += ",@nowPost";
                insertParams.addParameter("@nowPost", System.Data.SqlDbType.VarChar, 0, nowPost);

            }
            if (nowBusiness != null)
            {
                strSQL += ",NowBusiness";

                strSQL1 += ",@NowBusiness";

                strSQL2 += ",NowBusiness";

                strSQL3 += ",@NowBusiness";
                insertParams.addParameter("@NowBusiness", System.Data.SqlDbType.VarChar, 0, nowBusiness);

            }
            if (nowSalaryLevel != null)
            {
                strSQL += ",NowSalaryLevel";

                strSQL1 += ",@NowSalaryLevel";

                strSQL2 += ",NowSalaryLevel";

                strSQL3 += ",@NowSalaryLevel";
                insertParams.addParameter("@NowSalaryLevel", System.Data.SqlDbType.VarChar, 0, nowSalaryLevel);

            }
            // The flag digits follow the same rule as in add: a new value that is non-null,
            // non-empty and not "0" sets its digit to "1". Both rows receive the same ChangeFlag.
            if (newDep != null && !newDep.Equals("0") && !newDep.Equals(""))
            {
                strSQL += ",newDep";

                strSQL1 += ",@newDep";
                Department = "1";
                strSQL2 += ",newDep";

                strSQL3 += ",@newDep";
                insertParams.addParameter("@newDep", System.Data.SqlDbType.VarChar, 0, newDep);

            }
            if (newPost != null && !newPost.Equals("0") && !newPost.Equals(""))
            {
                strSQL += ",newPost";

                strSQL1 += ",@newPost";

                Post = "1";

                strSQL2 += ",newPost";

                strSQL3 += ",@newPost";
                insertParams.addParameter("@newPost", System.Data.SqlDbType.VarChar, 0, newPost);

            }
            if (newBusiness != null && !newBusiness.Equals("0") && !newBusiness.Equals(""))
            {
                strSQL += ",NewBusiness";

                strSQL1 += ",@NewBusiness";

                Business = "1";

                strSQL2 += ",NewBusiness";

                strSQL3 += ",@NewBusiness";
                insertParams.addParameter("@NewBusiness", System.Data.SqlDbType.VarChar, 0, newBusiness);

            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("0") && !newSalaryLevel.Equals(""))
            {
                strSQL += ",NewSalaryLevel";

                strSQL1 += ",@NewSalaryLevel";

                Level = "1";

                strSQL2 += ",NewSalaryLevel";

                strSQL3 += ",@NewSalaryLevel";
                insertParams.addParameter("@NewSalaryLevel", System.Data.SqlDbType.VarChar, 0, newSalaryLevel);

            }
            if (NewGradeLevel != null && !NewGradeLevel.Equals("0") && !NewGradeLevel.Equals(""))
            {
                strSQL += ",NewGradeLevel";

                strSQL1 += ",@NewGradeLevel";

                Grade = "1";
                strSQL2 += ",NewGradeLevel";

                strSQL3 += ",@NewGradeLevel";
                insertParams.addParameter("@NewGradeLevel", System.Data.SqlDbType.VarChar, 0, NewGradeLevel);

            }
            if (NewBusinessLevel != null && !NewBusinessLevel.Equals("0") && !NewBusinessLevel.Equals(""))
            {
                strSQL += ",NewBusinessLevel";

                strSQL1 += ",@NewBusinessLevel";

                Blevel = "1";
                strSQL2 += ",NewBusinessLevel";

                strSQL3 += ",@NewBusinessLevel";
                insertParams.addParameter("@NewBusinessLevel", System.Data.SqlDbType.VarChar, 0, NewBusinessLevel);

            }
            if (summary != null)
            {
                strSQL += ",summary";

                strSQL1 += ",@summary";

                strSQL2 += ",summary";

                strSQL3 += ",@FireSummary";
                insertParams.addParameter("@summary", System.Data.SqlDbType.NVarChar, 0, summary);
                // In the type 4 row's summary, every "[申请离职]" marker is first removed and then one
                // is appended, so the text ends with exactly one marker. Example: "moving
                // away[申请离职]" and "moving away" both become "moving away[申请离职]". A null summary
                // leaves the summary column out of both inserts.
                insertParams.addParameter("@FireSummary", System.Data.SqlDbType.NVarChar, 0, summary.Replace("[申请离职]", "") + "[申请离职]");

            }
            strSQL += ",userStatus";
            strSQL1 += ",@userStatus";
            strSQL2 += ",userStatus";
            strSQL3 += ",@userStatus";
            // userStatus is always written; a null value is bound as an empty string.
            insertParams.addParameter("@userStatus", System.Data.SqlDbType.VarChar, 0, userStatus ?? "");

            if (isCancleWorkNo != null)
            {
                strSQL += ",isCancleWorkNo";

                strSQL1 += ",@isCancleWorkNo";

                strSQL2 += ",isCancleWorkNo";

                strSQL3 += ",@isCancleWorkNo";
                insertParams.addParameter("@isCancleWorkNo", System.Data.SqlDbType.VarChar, 0, isCancleWorkNo);

            }
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                strSQL += ",DimissionReasonID";

                strSQL1 += ",@DimissionReasonID";

                strSQL2 += ",DimissionReasonID";

                strSQL3 += ",@DimissionReasonID";
                insertParams.addParameter("@DimissionReasonID", System.Data.SqlDbType.VarChar, 0, DimissionReasonID);

            }
            if (DimissionReason != null)
            {
                strSQL += ",DimissionReason";

                strSQL1 += ",@DimissionReason";
                strSQL2 += ",DimissionReason";

                strSQL3 += ",@DimissionReason";
                insertParams.addParameter("@DimissionReason", System.Data.SqlDbType.NVarChar, 0, DimissionReason);

            }
            if (workNo != null)
            {
                strSQL += ",workNo";

                strSQL1 += ",@workNo";

                strSQL2 += ",workNo";

                strSQL3 += ",@workNo";
                insertParams.addParameter("@workNo", System.Data.SqlDbType.NVarChar, 0, workNo);

            }
            // ForceDate is always written to both rows, bound as VarChar, so SQL Server converts
            // the text when storing it.
            strSQL += ",ForceDate";

            strSQL1 += ",@ForceDate";
            strSQL2 += ",ForceDate";

            strSQL3 += ",@ForceDate";
            insertParams.addParameter("@ForceDate", System.Data.SqlDbType.VarChar, 0, forceDate ?? "");

            // IsRun and ChangeFlag are written as quoted literals in the SQL text. They come only
            // from the "0"/"1" strings computed in this method, using the same now-or-earlier rule
            // as add.
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                strSQL += ",IsRun";
                strSQL1 += ",'1'";
                strSQL2 += ",IsRun";
                strSQL3 += ",'1'";
            }
            else
            {
                strSQL += ",IsRun";
                strSQL1 += ",'0'";
                strSQL2 += ",IsRun";
                strSQL3 += ",'0'";
            }
            if (salaryEndDate != null && salaryEndDate != "")
            {
                strSQL += ",salaryEndDate";

                strSQL1 += ",@salaryEndDate";

                strSQL2 += ",salaryEndDate";

                strSQL3 += ",@salaryEndDate";
                insertParams.addParameter("@salaryEndDate", System.Data.SqlDbType.VarChar, 0, salaryEndDate);

            }
            strSQL += ",ChangeFlag";
            strSQL1 += ",'" + Department + Post + Business + Level + Grade + Blevel + "'";
            strSQL2 += ",ChangeFlag";
            strSQL3 += ",'" + Department + Post + Business + Level + Grade + Blevel + "'";

            if (OtherInfo != null)
            {
                strSQL += ",OtherInfo";

                strSQL1 += ",@OtherInfo";

                strSQL2 += ",OtherInfo";

                strSQL3 += ",@OtherInfo";
                insertParams.addParameter("@OtherInfo", System.Data.SqlDbType.NVarChar, 0, OtherInfo);

            }
            strSQL += ",operatorUser,operatorDate)";
            // operatorDate is embedded as a quoted string in the current culture's format instead
            // of being bound as a parameter.
            strSQL1 += ",@operatorUser,'" + PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString())  + "')";
            strSQL2 += ",operatorUser,operatorDate)";
            strSQL3 += ",@operatorUser,'" + PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString())  + "')";
            insertParams.addParameter("@operatorUser", System.Data.SqlDbType.VarChar, 0, operatorUser ?? "");


            // Both inserts run inside one BEGIN/COMMIT batch. Only the Code of Execute's
            // ReturnCode is returned, not the new row IDs.
            string strBack = "Begin Transaction \n " + strSQL + strSQL1 +
                              " \n " + strSQL2 + strSQL3 + "\n Commit Transaction";

            return COSystemLib.DataSource.Execute(strBack, insertParams).Code;
        } 
        /// <summary>
        /// Deletes one change record through stored procedure HumanResource_ChangeDetail_Del,
        /// passing the record ID and the current SystemUsers.UserID as bigints, and returns the
        /// Code of the procedure call.
        /// </summary>
        public int delete(long Id)
        {
            // 参数
            ParameterList paramlist = new ParameterList();
            paramlist.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, Id);
            paramlist.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);

            return DataSource.RunProc("HumanResource_ChangeDetail_Del", paramlist).Code;
        }
        /// <summary>
        /// Stages "userId=" plus the raw argument as an AND condition and submits with
        /// OperatorType.Delete. The condition therefore covers every row of that user, not a single
        /// record. userId is not quoted, so it must be numeric text.
        /// </summary>
        public int delete(string userId)
        {
            Parameters.addConditions("AND", "userId=" + userId);
            return submit(OperatorType.Delete);
        }

        #endregion


        /// <summary>
        /// Inserts a row from a hashtable of column names to values and returns the new identity
        /// via SCOPE_IDENTITY, or 0 when no row comes back. operatorUser defaults to the session's
        /// UserID and operatorDate to the current time as yyyy-MM-dd HH:mm:ss. Both defaults are
        /// added to the caller's hashtable, so the caller sees them afterwards.
        /// </summary>
        public Int64 Add(Hashtable ht)
        {// 插入
            // HttpContext.Current.Session exists only inside a web request with session state.
            // Outside one, this line throws NullReferenceException whenever operatorUser is
            // absent.
            if (ht["operatorUser"] == null) ht.Add("operatorUser", HttpContext.Current.Session["UserID"].ToString());
            if (ht["operatorDate"] == null) ht.Add("operatorDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            StringBuilder strSQLInto = new StringBuilder();
            StringBuilder strSQLValue = new StringBuilder();
            StringBuilder strSQL = new StringBuilder();

            strSQL.Append("Insert Into HR_ChangeDetail\n(");

            IDictionaryEnumerator hashEnum = ht.GetEnumerator();
            while (hashEnum.MoveNext())
            {
                // Columns and values are appended in the same enumeration pass. Although Hashtable
                // order is unspecified, each value therefore lines up with its column. Keys are
                // bracketed and passed through CStrToSqlStr, and every value is written as either
                // a quoted string or NULL.
                strSQLInto.Append("[" + PublicFuction.CStrToSqlStr(hashEnum.Key.ToString()) + "],");
                // Only an exactly empty string becomes NULL; a whitespace-only value stays as
                // text, whereas Update and Edit trim first. A null value in the hashtable throws
                // NullReferenceException at ToString.
                if (!hashEnum.Value.ToString().Equals(""))
                {
                    strSQLValue.Append("'" + PublicFuction.CStrToSqlStr(hashEnum.Value.ToString()) + "',");
                }
                else
                {
                    strSQLValue.Append("NULL,");
                }
            }
            if (!strSQLInto.ToString().Equals(""))
            {
                // Substring drops the trailing comma from each list. Because the two defaults are
                // always present, the lists are never empty and this branch always runs.
                strSQL.Append(strSQLInto.ToString().Substring(0, strSQLInto.ToString().Length - 1) +
                              "\n)Values(\n" +
                              strSQLValue.ToString().Substring(0, strSQLValue.ToString().Length - 1) + ")\n");
            }
            // SCOPE_IDENTITY in the same batch returns the identity generated by this insert.
            // CNullToInt64 converts it into the return value.
            strSQL.Append("Select SCOPE_IDENTITY() \n");

            DataTable dt = new DataTable();
            DataSource.Query(strSQL.ToString(), null, dt);
            if (dt.Rows.Count > 0)
            {
                return PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Updates the row with the given ID from a hashtable of column names to values and returns
        /// Execute's Code. If the hashtable is empty, it returns -100 without touching the
        /// database. Values that are empty after Trim are written as Null; others are written as
        /// quoted strings through CStrToSqlStr.
        /// </summary>
        public int Update(Hashtable ht, string ID)
        {
            StringBuilder strSQLSet = new StringBuilder();
            string strSQL = "Update HR_ChangeDetail Set ";

            IDictionaryEnumerator hashEnum = ht.GetEnumerator();
            while (hashEnum.MoveNext())
            {
                strSQLSet.Append("\n [" + PublicFuction.CStrToSqlStr(hashEnum.Key.ToString()) + "]=");
                if (!hashEnum.Value.ToString().Trim().Equals(""))
                {
                    strSQLSet.Append("'" + PublicFuction.CStrToSqlStr(hashEnum.Value.ToString()) + "',");
                }
                else
                {
                    strSQLSet.Append("Null,");
                }
            }
            if (!strSQLSet.ToString().Equals(""))
            {
                // Substring removes the final comma. Only ID is bound as a parameter; every column
                // value is embedded as text.
                strSQL += strSQLSet.ToString().Substring(0, strSQLSet.ToString().Length - 1) + " \n Where ID=@ID";
            }
            else
            {
                return -100;
            }
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@ID", System.Data.SqlDbType.VarChar, 0, ID ?? "");

            return DataSource.Execute(strSQL, paramList).Code;
        }

        public ReturnCode Edit(Hashtable ht, long ID, long UserID)
        {
            ReturnCode rValue = new ReturnCode();
            StringBuilder strSQLSet = new StringBuilder();
            StringBuilder strSQL = new StringBuilder();

            strSQL.Append("Begin Transaction \n" +
                          "Declare @ID bigint ,@UserID bigint\n" +
                          "Select @ID=" + ID + " ,@UserID=" + UserID + "\n" +
                          "IF(@ID<=0)\n" +
                          "Select Top 1 @ID=ID From HR_ChangeDetail Where UserID=@UserID Order By ID Desc \n" +
                          "Update HR_ChangeDetail Set ");

            IDictionaryEnumerator hashEnum = ht.GetEnumerator();
            while (hashEnum.MoveNext())
            {
                // Any "]" in a key is doubled so the name stays inside its brackets.
                strSQLSet.Append("\n [" + hashEnum.Key.ToString().Replace("]", "]]") + "]=");
                if (!hashEnum.Value.ToString().Trim().Equals(""))
                {
                    // A value shaped like an identifier followed by "()", such as "getdate()", is
                    // emitted unquoted so SQL Server evaluates the function; dotted names like
                    // "dbo.f()" also match. IndexOf("()") > 0 rules out a bare "()". Every other
                    // value is quoted, with single quotes doubled.
                    if (hashEnum.Value.ToString().IndexOf("()") > 0 && Regex.IsMatch(hashEnum.Value.ToString().Trim(), @"^[A-Za-z_][A-Za-z0-9_\.]*\(\)$"))
                    {
                        strSQLSet.Append(hashEnum.Value.ToString() + ",");
                    }
                    else
                    {
                        strSQLSet.Append("'" + hashEnum.Value.ToString().Replace("'", "''") + "',");
                    }
                }
                else
                {
                    strSQLSet.Append("Null,");
                }
            }
            if (!strSQLSet.ToString().Equals(""))
            {
                // When ht is empty, nothing follows "Set ", so callers must pass at least one
                // entry for the batch to be valid.
                strSQL.Append(strSQLSet.ToString().Substring(0, strSQLSet.ToString().Length - 1) + " \n Where ID=@ID \n");
            }
            strSQL.Append("Commit Transaction");

            rValue = DataSource.Execute(strSQL.ToString(), null);
            return rValue;
        }

        /// <summary>
        /// Updates the row whose ID equals Id. Each argument is staged only when it is not null,
        /// except operatorUser and operatorDate, which are always set. newDepDate fills both
        /// NewDepDate and ForceDate, which keeps the effective date equal to the new department
        /// date.
        /// </summary>
        public int update(string nowDep,
           string nowPost,
           string nowDepDate,
           string newDep,
           string newPost,
           string newDepDate,
           string summary,
           string userStatus,
           string workNo,
           string isCancleWorkNo,
           string operatorUser,
           string Id)
        {
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowDepDate != null) Parameters.addParameter("@nowDepDate", nowDepDate);
            if (newDep != null) Parameters.addParameter("@newDep", newDep);
            if (newPost != null) Parameters.addParameter("@newPost", newPost);
            if (newDepDate != null) Parameters.addParameter("@newDepDate", newDepDate);
            if (summary != null) Parameters.addParameter("@summary", summary);
            if (userStatus != null) Parameters.addParameter("@userStatus", userStatus);
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (newDepDate != null) Parameters.addParameter("@ForceDate", newDepDate);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            // Id is appended unquoted into the condition, so it must be numeric text.
            Parameters.addConditions("AND", "ID=" + Id);

            return submit(OperatorType.Update, LoggerType.Busioness);
        }
        /// <summary>
        /// An update variant in which flag digits depend on presence alone. Any non-null new value,
        /// including "" or "0", is staged and marks its digit, whereas the add methods ignore ""
        /// and "0". Example: newDep "0", newPost null, newBusiness "" and newSalaryLevel "5" give
        /// ChangeFlag "1011". userID is staged even when null, and the row is chosen by Id.
        /// </summary>
        public int update(string typeId,
           string title,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string nowDepDate,
           string forceDate,
           string operatorUser,
           string Id)
        {
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            if (title != null) Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null)
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null)
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null)
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null)
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            if (summary != null) Parameters.addParameter("@summary", summary);
            if (nowDepDate != null) Parameters.addParameter("@nowDepDate", nowDepDate);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            Parameters.addConditions("AND", "ID=" + Id);
            return submit(OperatorType.Update, LoggerType.Busioness);
        }
        /// <summary>
        /// For new-state values, this update follows the add rules ("" and "0" are skipped).
        /// DimissionReasonID, DimissionReason and salaryEndDate, however, are staged as null when
        /// absent rather than left out. IsRun is recomputed from forceDate on every call, and the
        /// RecordCode clearing for type "4" works as in add.
        /// </summary>
        public int update(string typeId,
           string title,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string forceDate,
           string salaryEndDate,
           string OtherInfo,
           string operatorUser,
           string ID,
           string DimissionReasonID,
           string DimissionReason)
        {
            if (typeId == "4" && PublicFuction.CStrToDate(forceDate) <= PublicFuction.CStrToDate(DateTime.Now.ToString()))
            {
                SystemParamValue spv = new SystemParamValue();
                string spvValue = spv.getParamValue("10400530", "1");
                if (spvValue == "1")
                {
                    ReturnCode rc = new ReturnCode();
                    StringBuilder strSQLInto = new StringBuilder();

                    StringBuilder strSQLSend = new StringBuilder();
                    ParameterList paramList = new ParameterList();
                    paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                    strSQLSend.Append("Begin Transaction \n"
                               + "Update System_Users Set RecordCode = null \n "
                               + "where userID = @UserID \n");

                    strSQLSend.Append("Commit Transaction");

                    rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
                }
            }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            if (typeId != null) Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            if (userID != null) Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("") && !newDep.Equals("0"))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            if (newPost != null && !newPost.Equals("") && !newPost.Equals("0"))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            if (newBusiness != null && !newBusiness.Equals("") && !newBusiness.Equals("0"))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("") && !newSalaryLevel.Equals("0"))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            if (summary != null) Parameters.addParameter("@summary", summary);
            if (userStatus != null) Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                Parameters.addParameter("@DimissionReasonID", DimissionReasonID);
            }
            else
            {
                // Staging an explicit null, instead of omitting the parameter, passes the field to
                // submit even when the caller has no value for it.
                Parameters.addParameter("@DimissionReasonID", null);
            }

            if (DimissionReason != null)
            {
                Parameters.addParameter("@DimissionReason", DimissionReason);
            }
            else
            {
                Parameters.addParameter("@DimissionReason", null);
            }
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 0);
            }
            // An empty salaryEndDate is also staged as null, in the same way as the dimission
            // fields.
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate); else Parameters.addParameter("@salaryEndDate", null);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level);
            if (OtherInfo != null) Parameters.addParameter("@OtherInfo", OtherInfo);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            Parameters.addConditions("AND", "ID=" + ID);

            return submit(OperatorType.Update, LoggerType.Busioness);
        }
        /// <summary>
        /// The fullest update. A new-state value passed as "" or "0" is staged as null rather than
        /// skipped, so an explicit "" blanks the column while null leaves it out. ChangeFlag has
        /// six digits. A FileID of "0" is converted and staged as 0 here, unlike add2, and a
        /// non-numeric FileID throws FormatException. The RecordCode clearing for type "4" applies
        /// as in add.
        /// </summary>
        public int update2(string typeId,
           string title,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string forceDate,
           string salaryEndDate,
           string OtherInfo,
           string operatorUser,
           string ID,
           string DimissionReasonID,
           string DimissionReason,
            string NowGradeLevel,
           string NewGradeLevel,
           string AppointDate,
           string NowBusinessLevel,
           string NewBusinessLevel ,
           string contractEndDate,
           string FileID
           )
        {
            if (typeId == "4" && PublicFuction.CStrToDate(forceDate) <= PublicFuction.CStrToDate(DateTime.Now.ToString()))
            {
                SystemParamValue spv = new SystemParamValue();
                string spvValue = spv.getParamValue("10400530", "1");
                if (spvValue == "1")
                {
                    ReturnCode rc = new ReturnCode();
                    StringBuilder strSQLInto = new StringBuilder();
                    StringBuilder strSQLValue = new StringBuilder();

                    StringBuilder strSQLSend = new StringBuilder();
                    ParameterList paramList = new ParameterList();
                    paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                    strSQLSend.Append("Begin Transaction \n"
                               + "Update System_Users Set RecordCode = null \n "
                               + "where userID = @UserID \n");

                    strSQLSend.Append("Commit Transaction");

                    rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
                }
            }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";
            if (typeId != null) Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            if (userID != null) Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            // Three cases per new field: a real value is staged and sets its digit; "" or "0" is
            // staged as null with the digit at "0"; null stages nothing.
            if (newDep != null && !newDep.Equals("") && !newDep.Equals("0"))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            else if (newDep != null)
            {
                Parameters.addParameter("@newDep", null);
            }
            if (newPost != null && !newPost.Equals("") && !newPost.Equals("0"))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            else if (newPost != null)
            {
                Parameters.addParameter("@newPost", null);
            }
            if (newBusiness != null && !newBusiness.Equals("") && !newBusiness.Equals("0"))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            else if (newBusiness != null)
            {
                Parameters.addParameter("@NewBusiness", null);
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("") && !newSalaryLevel.Equals("0"))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            else if (newSalaryLevel != null)
            {
                Parameters.addParameter("@NewSalaryLevel", null);
            }

            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            else if (NewGradeLevel != null)
            {
                Parameters.addParameter("@NewGradeLevel", null);
            }

            // The current grade and business levels are skipped when "" or "0", and unlike the
            // new-state fields they are never staged as null.
            if (!string.IsNullOrEmpty(NowGradeLevel) && !NowGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }

            if (!string.IsNullOrEmpty(NewBusinessLevel) && !NewBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NewBusinessLevel", NewBusinessLevel);
                Blevel = "1";
            }
            else if (NewBusinessLevel != null)
            {
                Parameters.addParameter("@NewBusinessLevel", null);
            }

            if (!string.IsNullOrEmpty(NowBusinessLevel) && !NowBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NowBusinessLevel", NowBusinessLevel);
            }


            if (summary != null) Parameters.addParameter("@summary", summary);
            if (userStatus != null) Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                Parameters.addParameter("@DimissionReasonID", DimissionReasonID);
            }
            else
            {
                Parameters.addParameter("@DimissionReasonID", null);
            }

            if (DimissionReason != null)
            {
                Parameters.addParameter("@DimissionReason", DimissionReason);
            }
            else
            {
                Parameters.addParameter("@DimissionReason", null);
            }
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 0);
            }
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate); else Parameters.addParameter("@salaryEndDate", null);

            // contractEndDate is staged whenever it is not null, even when empty, whereas the add
            // overloads skip an empty contract date.
            if (contractEndDate != null) Parameters.addParameter("@ContractEndDate", contractEndDate);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            if (OtherInfo != null) Parameters.addParameter("@OtherInfo", OtherInfo);
            if (FileID != null && !FileID.Equals(""))
            {
                Parameters.addParameter("@FileID", System.Data.SqlDbType.Int , 1, Convert.ToInt32(FileID));
            }
            Parameters.addParameter("@operatorUser", operatorUser);
            // AppointDate is staged only when System_ParamValue 1040051408/1 equals "1"; otherwise
            // the AppointDate argument has no effect. The setting is read again on every call.
            SystemParamValue spv1 = new SystemParamValue();
            string spvValue1 = spv1.getParamValue("1040051408", "1");
            if (spvValue1 == "1")
                Parameters.addParameter("@AppointDate", AppointDate);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            Parameters.addConditions("AND", "ID=" + ID);

            return submit(OperatorType.Update, LoggerType.Busioness);
        }
        /// <summary>
        /// Identical to update2 apart from FileID, which this overload neither accepts nor stages.
        /// The null, "" and "0" handling, the six-digit ChangeFlag, the RecordCode clearing and the
        /// AppointDate switch all work the same way.
        /// </summary>
        public int update1(string typeId,
           string title,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string forceDate,
           string salaryEndDate,
           string OtherInfo,
           string operatorUser,
           string ID,
           string DimissionReasonID,
           string DimissionReason,
            string NowGradeLevel,
           string NewGradeLevel,
           string AppointDate,
           string NowBusinessLevel,
           string NewBusinessLevel,
           string contractEndDate
           )
        {
            if (typeId == "4" && PublicFuction.CStrToDate(forceDate) <= PublicFuction.CStrToDate(DateTime.Now.ToString()))
            {
                SystemParamValue spv = new SystemParamValue();
                string spvValue = spv.getParamValue("10400530", "1");
                if (spvValue == "1")
                {
                    ReturnCode rc = new ReturnCode();
                    StringBuilder strSQLInto = new StringBuilder();
                    StringBuilder strSQLValue = new StringBuilder();

                    StringBuilder strSQLSend = new StringBuilder();
                    ParameterList paramList = new ParameterList();
                    paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                    strSQLSend.Append("Begin Transaction \n"
                               + "Update System_Users Set RecordCode = null \n "
                               + "where userID = @UserID \n");

                    strSQLSend.Append("Commit Transaction");

                    rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
                }
            }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            string Blevel = "0";
            if (typeId != null) Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            if (userID != null) Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("") && !newDep.Equals("0"))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            else if (newDep != null)
            {
                Parameters.addParameter("@newDep", null);
            }
            if (newPost != null && !newPost.Equals("") && !newPost.Equals("0"))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            else if (newPost != null)
            {
                Parameters.addParameter("@newPost", null);
            }
            if (newBusiness != null && !newBusiness.Equals("") && !newBusiness.Equals("0"))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            else if (newBusiness != null)
            {
                Parameters.addParameter("@NewBusiness", null);
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("") && !newSalaryLevel.Equals("0"))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            else if (newSalaryLevel != null)
            {
                Parameters.addParameter("@NewSalaryLevel", null);
            }

            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            else if (NewGradeLevel != null)
            {
                Parameters.addParameter("@NewGradeLevel", null);
            }

            if (!string.IsNullOrEmpty(NowGradeLevel) && !NowGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }

            if (!string.IsNullOrEmpty(NewBusinessLevel) && !NewBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NewBusinessLevel", NewBusinessLevel);
                Blevel = "1";
            }
            else if (NewBusinessLevel != null)
            {
                Parameters.addParameter("@NewBusinessLevel", null);
            }

            if (!string.IsNullOrEmpty(NowBusinessLevel) && !NowBusinessLevel.Equals("0"))
            {
                Parameters.addParameter("@NowBusinessLevel", NowBusinessLevel);
            }


            if (summary != null) Parameters.addParameter("@summary", summary);
            if (userStatus != null) Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                Parameters.addParameter("@DimissionReasonID", DimissionReasonID);
            }
            else
            {
                Parameters.addParameter("@DimissionReasonID", null);
            }

            if (DimissionReason != null)
            {
                Parameters.addParameter("@DimissionReason", DimissionReason);
            }
            else
            {
                Parameters.addParameter("@DimissionReason", null);
            }
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 0);
            }
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate); else Parameters.addParameter("@salaryEndDate", null);

            if (contractEndDate != null) Parameters.addParameter("@ContractEndDate", contractEndDate);
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade + Blevel);
            if (OtherInfo != null) Parameters.addParameter("@OtherInfo", OtherInfo);
            Parameters.addParameter("@operatorUser", operatorUser);
            SystemParamValue spv1 = new SystemParamValue();
            string spvValue1 = spv1.getParamValue("1040051408", "1");
            if (spvValue1 == "1")
                Parameters.addParameter("@AppointDate", AppointDate);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            Parameters.addConditions("AND", "ID=" + ID);

            return submit(OperatorType.Update, LoggerType.Busioness);
        }
        /// <summary>
        /// Uses the same null-versus-empty rules for department, post, business, salary level and
        /// grade level. It has no business-level fields, contract date, FileID or AppointDate, so
        /// ChangeFlag has five digits and ends with Grade.
        /// </summary>
        public int update1(string typeId,
           string title,
           string userID,
           string nowDep,
           string nowPost,
           string nowBusiness,
           string nowSalaryLevel,
           string newDep,
           string newPost,
           string newBusiness,
           string newSalaryLevel,
           string summary,
           string userStatus,
           string isCancleWorkNo,
           string workNo,
           string forceDate,
           string salaryEndDate,
           string OtherInfo,
           string operatorUser,
           string ID,
           string DimissionReasonID,
           string DimissionReason,
            string NowGradeLevel,
           string NewGradeLevel 
           )
        {
            if (typeId == "4" && PublicFuction.CStrToDate(forceDate) <= PublicFuction.CStrToDate(DateTime.Now.ToString()))
            {
                SystemParamValue spv = new SystemParamValue();
                string spvValue = spv.getParamValue("10400530", "1");
                if (spvValue == "1")
                {
                    ReturnCode rc = new ReturnCode();
                    StringBuilder strSQLInto = new StringBuilder();
                    StringBuilder strSQLValue = new StringBuilder();

                    StringBuilder strSQLSend = new StringBuilder();
                    ParameterList paramList = new ParameterList();
                    paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, userID ?? "");

                    strSQLSend.Append("Begin Transaction \n"
                               + "Update System_Users Set RecordCode = null \n "
                               + "where userID = @UserID \n");

                    strSQLSend.Append("Commit Transaction");

                    rc = COSystemLib.DataSource.Execute(strSQLSend.ToString(), paramList);
                }
            }
            string Department = "0";
            string Post = "0";
            string Business = "0";
            string Level = "0";
            string Grade = "0";
            if (typeId != null) Parameters.addParameter("@typeId", typeId);
            if (title != null) Parameters.addParameter("@title", title);
            if (userID != null) Parameters.addParameter("@userID", userID);
            if (nowDep != null) Parameters.addParameter("@nowDep", nowDep);
            if (nowPost != null) Parameters.addParameter("@nowPost", nowPost);
            if (nowBusiness != null) Parameters.addParameter("@NowBusiness", nowBusiness);
            if (nowSalaryLevel != null) Parameters.addParameter("@NowSalaryLevel", nowSalaryLevel);
            if (newDep != null && !newDep.Equals("") && !newDep.Equals("0"))
            {
                Parameters.addParameter("@newDep", newDep);
                Department = "1";
            }
            else if (newDep != null)
            {
                Parameters.addParameter("@newDep", null);
            }
            if (newPost != null && !newPost.Equals("") && !newPost.Equals("0"))
            {
                Parameters.addParameter("@newPost", newPost);
                Post = "1";
            }
            else if (newPost != null)
            {
                Parameters.addParameter("@newPost", null);
            }
            if (newBusiness != null && !newBusiness.Equals("") && !newBusiness.Equals("0"))
            {
                Parameters.addParameter("@NewBusiness", newBusiness);
                Business = "1";
            }
            else if (newBusiness != null)
            {
                Parameters.addParameter("@NewBusiness", null);
            }
            if (newSalaryLevel != null && !newSalaryLevel.Equals("") && !newSalaryLevel.Equals("0"))
            {
                Parameters.addParameter("@NewSalaryLevel", newSalaryLevel);
                Level = "1";
            }
            else if (newSalaryLevel != null)
            {
                Parameters.addParameter("@NewSalaryLevel", null);
            }

            if (!string.IsNullOrEmpty(NewGradeLevel) && !NewGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NewGradeLevel", NewGradeLevel);
                Grade = "1";
            }
            else if (NewGradeLevel != null)
            {
                Parameters.addParameter("@NewGradeLevel", null);
            }

            if (!string.IsNullOrEmpty(NowGradeLevel) && !NowGradeLevel.Equals("0"))
            {
                Parameters.addParameter("@NowGradeLevel", NowGradeLevel);
            }

            

            if (summary != null) Parameters.addParameter("@summary", summary);
            if (userStatus != null) Parameters.addParameter("@userStatus", userStatus);
            if (isCancleWorkNo != null) Parameters.addParameter("@isCancleWorkNo", isCancleWorkNo);
            if (DimissionReasonID != null && DimissionReasonID != "")
            {
                Parameters.addParameter("@DimissionReasonID", DimissionReasonID);
            }
            else
            {
                Parameters.addParameter("@DimissionReasonID", null);
            }

            if (DimissionReason != null)
            {
                Parameters.addParameter("@DimissionReason", DimissionReason);
            }
            else
            {
                Parameters.addParameter("@DimissionReason", null);
            }
            if (workNo != null) Parameters.addParameter("@workNo", workNo);
            Parameters.addParameter("@ForceDate", forceDate);
            if (PublicFuction.CStrToDate(forceDate) <= DateTime.Now)
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsRun", System.Data.SqlDbType.Bit, 1, 0);
            }
            if (salaryEndDate != null && salaryEndDate != "") Parameters.addParameter("@salaryEndDate", salaryEndDate); else Parameters.addParameter("@salaryEndDate", null);
            // Five digits here means a reader of the sixth (business-level) position finds no
            // character in rows written by this overload.
            Parameters.addParameter("@ChangeFlag", Department + Post + Business + Level + Grade);
            if (OtherInfo != null) Parameters.addParameter("@OtherInfo", OtherInfo);
            Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            Parameters.addConditions("AND", "ID=" + ID);

            return submit(OperatorType.Update, LoggerType.Busioness);
        }

        /// <summary>
        /// Updates rows selected by typeId and userId rather than by ID, so every row of that type
        /// for the user receives the new ForceDate, summary and operator. Both values are appended
        /// unquoted and must be numeric text.
        /// </summary>
        public int update(string newDep,
            string newPost,
            string ForceDate,
            string summary,
            string operatorUser,
            string typeId,
            string userId)
        {
            if (ForceDate != null) Parameters.addParameter("@ForceDate", ForceDate);
            if (summary != null) Parameters.addParameter("@summary", summary);
            if (operatorUser != null) Parameters.addParameter("@operatorUser", operatorUser);
            Parameters.addParameter("@operatorDate", PublicFuction.CNullToStr(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString()));
            Parameters.addConditions("AND", "typeId=" + typeId);
            Parameters.addConditions("AND", "userId=" + userId);
            return submit(OperatorType.Update, LoggerType.Busioness);
        }

        #region  获取跳过发起者的步骤ID
        /// <summary>
        /// For the given tasks and steps, returns TaskID, StepID and a count from the BPM 人事变动 form
        /// table joined to BPMInstProcSteps. TaskID and StepID are comma-separated lists spliced
        /// into IN, such as "101,102" and "3". The BPM database name comes from System_ParamValue
        /// 100801/2, read in C# here, whereas isExistsBPMInBPMDB reads it inside SQL.
        /// </summary>
        public DataTable BPMSort(string TaskID, string StepID)
        {
            SystemParamValue spv = new SystemParamValue();

            string BPMDBName = spv.getParamValue("100801", "2");
            string sql = "";
            sql += " select rsbd.TaskID,bips.StepID,rsbdmx.sCnt SumCount from " + BPMDBName + "..BPM_人事变动 rsbd ";
            sql += " INNER JOIN " + BPMDBName + "..BPMInstProcSteps bips WITH(NOLOCK) on rsbd.TaskID= bips.TaskID and bips.StepID in(" + StepID + ") and rsbd.TaskID in(" + TaskID + ")  ";
            // The count subquery has no grouping and is joined on 1=1, so every result row carries
            // the same SumCount. That value is the number of detail rows, across all listed tasks,
            // whose 审核状态 column equals 1. Example: tasks 101 and 102 with 2 and 3 such rows give
            // SumCount 5 on each result row.
            sql += " LEFT JOIN (select COUNT(TaskID) sCnt from " + BPMDBName + "..BPM_人事变动_明细 WITH(NOLOCK) where TaskID in(" + TaskID + ") And [审核状态]=1) rsbdmx on  1=1 ";
            // The user, department and lookup joins exist only for the ORDER BY; none of their
            // columns are selected. Rows are sorted by the attributes of the form's DraftUserID.
            sql += " LEFT JOIN System_Users a WITH(NOLOCK) on rsbd.DraftUserID= a.UserID  LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID\n" +
                       " LEFT JOIN System_ParamValue P on A.Post = P.ParamValue and P.ParamTypeId='30' \n" +
                       " LEFT JOIN system_paramvalue f on a.Business = f.paramvalue and f.paramtypeid = '10400501' \n" +
                       " LEFT JOIN system_paramvalue g on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n";
            // The sort switch on FindUsers.OrderByType matches queryForFirerCost: 1 sorts by the
            // user's OrderID first, and any other value sorts by department first.
            if (FindUsers.OrderByType == 1)
            {
                sql += "  ORDER BY A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate";
            }
            else
            {
                sql += "  ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate";
            }
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, null, dt);
            return dt;
        }

        #endregion


        /// <summary>
        /// 获取员工最近调薪调岗时间
        /// </summary>
        public string GetFixSalaryDate(string UserID)
        {
            // Returns the ForceDate, formatted as yyyy-MM-dd by CNullToDate, of the user's newest
            // row by ID that has a real NewSalaryLevel (not null, '' or '0'). Example: if rows 5
            // and 9 both set NewSalaryLevel, the NOT EXISTS keeps only row 9.
            string ForceDate = "";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            //先查询是否存在调岗调薪记录，如果存在的话，在ID 和生效日期取临近时间最近的生成;
            string strSQL = @"SELECT A.* FROM dbo.HR_ChangeDetail A WITH(NOLOCK)
                     WHERE ISNULL(A.NewSalaryLevel,'')<>'' AND ISNULL(A.NewSalaryLevel,'')<>'0'
                     AND NOT EXISTS(SELECT 1 FROM HR_ChangeDetail B WITH(NOLOCK) WHERE A.UserId=B.UserId
                     AND ISNULL(B.NewSalaryLevel,'')<>'' AND ISNULL(B.NewSalaryLevel,'')<>'0'
                     AND A.ID<B.ID)AND A.UserId=@UserID";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);
            if (dt.Rows.Count > 0)
            {
                ForceDate = dt.Rows[0]["ForceDate"].ToString();
            }
            else
            {
                //从档案表取起点时间

                strSQL = "SELECT * FROM dbo.HR_ChangeDetail_View WHERE UserId=@UserID";

                // The fallback reads HR_ChangeDetail_View with the same parameter list and the
                // same DataTable, which holds no rows at this point. Any row found therefore comes
                // from the view.
                DataSource.Query(strSQL, paramList, dt);
                if (dt.Rows.Count > 0)
                {
                    ForceDate = dt.Rows[0]["ForceDate"].ToString();
                }
            }


            // If neither query finds a row, ForceDate stays "" and that value is what CNullToDate
            // receives.
            return PublicFuction.CNullToDate(ForceDate, "yyyy-MM-dd");
        }


        /// <summary>
        /// 离职、转正、调动、岗位变动是否已存在bpm待办中
        /// </summary>
        public bool IsExistsBPM(string UserID)
        {
            // Uses the fixed code list 1001 to 1006 and a plain UserID match. It does not apply
            // the ThirdTaskCode/BusinessID rule of the two-argument overload.
            string strSQL = "";
            strSQL += " select top 1 1 from WF_BusinessUserBPM a WITH(NOLOCK) where a.UserID = @UserID and BusinessCode in ('1001','1002','1003','1004','1005','1006') and Status = 0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable OpDt = new DataTable();
            DataSource.Query(strSQL, paramList, OpDt);
            if (OpDt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 离职、转正、调动、岗位变动是否已存在bpm待办中
        /// </summary>
        public DataTable QueryExistsBPM(string UserID)
        {
            // Same lookup as the two-argument QueryExistsBPM, but for the fixed codes 1001 to 1006
            // and with the BPM database name taken from BPMDBSetting.DBName.
            string strSQL = "";
            strSQL += "SELECT TOP 1 A.*,B.ProcessName,B.Description,B.SerialNum \n" +
                      "FROM dbo.WF_BusinessUserBPM A WITH(NOLOCK) \n" +
                      "LEFT JOIN "+ BPMDBSetting.DBName +"..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID \n" +
                      "WHERE A.UserID = @UserID and A.BusinessCode in ('1001','1002','1003','1004','1005','1006') and A.Status = 0";
            ParameterList paramList = new ParameterList();
            paramList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID ?? "");

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, paramList, dt);

            return dt;
        }

        /// <summary>
        /// 获得人事变动
        /// </summary>
        public DataTable LastChargeDetailUsers(string UserID)
        {
            // Picks each user's newest row by grouping HR_ChangeDetail by userid and joining on
            // Max(id). UserID is a comma-separated list spliced into IN; "3,7" returns up to two
            // rows. An empty value returns the latest row of every user, ordered by user id.
            string strSQL = " select a.* from HR_ChangeDetail a WITH (NOLOCK) \n " +
                            "  inner join (select MAX(id) id,UserId from HR_ChangeDetail group by userid) b on b.id=a.ID  \n ";
            #region 加查询条件
            if (UserID != null && !UserID.Equals(""))
            {
                strSQL += " Where A.UserID in (" + UserID + ") \n";
            }
            #endregion
            strSQL += " Order By a.UserId ";

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }

        /// <summary>
        /// 调整工作班次
        /// </summary>
        public ReturnCode DoWorkClassChange(string Users, string CID,string Type)
        {
            // Runs stored procedure HR_ChangeUserWorkClass and returns its ReturnCode directly.
            // Users is passed as VarChar text exactly as given. CID and Type are added only when
            // they are not null, and the current SystemUsers.UserID is always sent as @opUserID.
            ParameterList paramlist = new ParameterList();
            paramlist.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, Users);
            if (CID != null)
            {
                paramlist.addParameter("@CID", System.Data.SqlDbType.BigInt, 0, CID);
            }
            if (Type != null)
            {
                paramlist.addParameter("@Type", System.Data.SqlDbType.Int, 20, Type);
            }
            paramlist.addParameter("@opUserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);

            return DataSource.RunProc("HR_ChangeUserWorkClass", paramlist);
        }
    }
}
