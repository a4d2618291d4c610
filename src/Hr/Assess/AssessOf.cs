/*
 * Reads, inserts, updates and deletes assessment records in Hr_AssessOf, joining assessment
 * settings, users and departments for display. Read methods build SQL text and fill a DataTable,
 * or the inherited dataSet, through DataSource. Caller values are formatted with SqlId, SqlIdList
 * or SqlText before they are spliced into that text. Writes stage values in the inherited
 * Parameters collection and then call submit. Staging must therefore come before submit on the
 * same instance. The department filter for managers comes either from the ManageDepartmentsID
 * session entry or, in findA, from System_UserPermission.
 */
using COSystemLib;
using COSystemLib.Base;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
namespace Hr.Assess
{
    public class AssessOf : BusinessBase
    {
        /// <summary>
        /// Set by add to the largest AssessOfID recorded for the ActionUserID passed in, read after
        /// the insert has run.
        /// </summary>
        public long MaxID = 0;
        /// <summary>
        /// Hands the table name Hr_AssessOf to BusinessBase, which the submit calls below work
        /// against.
        /// </summary>
        public AssessOf()
            : base("Hr_AssessOf")
        {
        }
        /// <summary>
        /// Turns input into a plain integer literal, or the word NULL when it does not parse. For
        /// example, " 42 " gives 42 and "4a" gives NULL, so a comparison such as userId=NULL
        /// matches no rows under standard NULL comparison.
        /// </summary>
        private static string SqlId(string value)
        {
            long number;
            return value != null && long.TryParse(value.Trim(), out number) ? number.ToString() : "NULL";
        }
        /// <summary>
        /// Normalises a comma-separated id list part by part, for example "3, 5" becomes "3,5". If
        /// any part fails to parse, the whole result is NULL, so IN(NULL) selects nothing. An empty
        /// string also gives NULL, because Split yields one empty part.
        /// </summary>
        private static string SqlIdList(string value)
        {
            if (value == null) return "NULL";
            string[] parts = value.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                long number;
                if (!long.TryParse(parts[i].Trim(), out number)) return "NULL";
                parts[i] = number.ToString();
            }
            return string.Join(",", parts);
        }
        /// <summary>
        /// Doubles each single quote for use inside a quoted SQL literal, so O'Neil becomes
        /// O''Neil; null passes through as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        public DataTable findByUserId(string userId)
        {
            string sql = string.Format(@"Select A.* ,C.UserName as AssessUserName  from Hr_AssessOf A WITH(NOLOCK) 
                Left join Hr_AssessSet B WITH(NOLOCK)  on (A.AssessID = B.AssessID) 
                Left Join System_Users C WITH(NOLOCK) on A.AssessUserID= C.UserID Left Join System_Users D on A.UserID=D.UserID  
				Where 1=1 and A.userId={0} ", SqlId(userId));
            DataTable dbTable = new DataTable();
            DataSource.Query(sql, null, dbTable);
            return dbTable;
        }
        //管理权限查询
        public DataTable findA(string UserID)
        {
            // The T-SQL reads the user's ManageDepartmentsID list and turns an empty string into
            // NULL. Len of NULL is NULL, so a missing list also stays NULL. The department filter
            // is added only when the list is non-null; otherwise every record is returned. The
            // text is assembled in @ExecSql and run with Exec, because the list is spliced in as
            // text.
            string sql = @" 
Declare @UserID int 
Set @UserID=" + SqlId(UserID) + @" 
Declare @ManageDepartmentsID varchar(8000) 
Select @ManageDepartmentsID=ManageDepartmentsID FROM System_UserPermission Where UserID=@UserID
 IF( Len(@ManageDepartmentsID)<1) 
 BEGIN 
	Set @ManageDepartmentsID=NULL 
 END 
Declare @ExecSql varchar(8000) 
Set @ExecSql='Select A.* ,C.UserName as AssessUserName  from Hr_AssessOf A Left join Hr_AssessSet B on (A.AssessID = B.AssessID) 
 Left Join System_Users C on A.AssessUserID= C.UserID 
 Where 1=1 ' 
 IF (@ManageDepartmentsID Is Not Null )
		Begin 
		Set @ExecSql=@ExecSql+'And C.DepartmentID in ('+@ManageDepartmentsID+')' 
		End 
Set @ExecSql=@ExecSql+' Order by A.AssessDate Desc ,A.AssessOfID Desc  ' 
Exec (@ExecSql) ";
            DataTable dbtable = new DataTable();
            DataSource.Query(sql, null, dbtable);
            return dbtable;
        }
        public DataTable query(string Condition)
        {
            string sql = @"Select A.* ,C.UserName as AssessUserName ,D.UserName As UserName ,DT.DepartmentName As AssessDepartmentName
From Hr_AssessOf A WITH(NOLOCK) 
Left join Hr_AssessSet B WITH(NOLOCK) on (A.AssessID = B.AssessID) 
 Left Join System_Users C WITH(NOLOCK)  on A.AssessUserID= C.UserID 
  Left Join System_Users D WITH(NOLOCK) on A.UserID=D.UserID  
 Left Join System_Department DT WITH(NOLOCK) on A.AssessDepartmentID= DT.DepartmentID 
 Where 1=1
";
            // When the session holds a department list, only records whose ActionUserID belongs to
            // one of those departments are kept.
            if (HttpContext.Current.Session["ManageDepartmentsID"] != null && !HttpContext.Current.Session["ManageDepartmentsID"].ToString().Equals(""))
            {
                sql += @" And A.ActionUserID IN(Select UserID From System_Users Where
DepartmentID  IN(" + SqlIdList(HttpContext.Current.Session["ManageDepartmentsID"].ToString()) + @")
)
";
            }
            // Condition is appended after Where 1=1 and before Order by, so it must be a clause
            // fragment that starts with And or Or.
            if (Condition != null) sql += Condition;
            sql += " Order by A.AssessDate Desc ,A.AssessOfID Desc  \n";
            DataTable dbTable = new DataTable();
            DataSource.Query(sql, null, dbTable);
            return dbTable;
        }
        public DataTable queryAssess(string userId,string AssessName, string AssessOfName, string BeginDate, string EndDate,
            string UserName, string otherName)
        {
            string sql = @" Select A.* ,C.UserName as AssessUserName ,D.UserName As UserName ,DT.DepartmentName As AssessDepartmentName
From Hr_AssessOf A WITH(NOLOCK) 
Left join Hr_AssessSet B WITH(NOLOCK)  on (A.AssessID = B.AssessID) 
 Left Join System_Users C WITH(NOLOCK)  on A.AssessUserID= C.UserID 
  Left Join System_Users D WITH(NOLOCK)  on A.UserID=D.UserID  
 Left Join System_Department DT on A.AssessDepartmentID= DT.DepartmentID 
 Where 1=1 
";

            // Only AssessName is checked for null; the other filter strings are read through
            // Length, so they must be non-null, with empty meaning "no filter".
            if (AssessName != null && !AssessName.Equals(""))
            {
                sql += " And B.AssessName like('%" + SqlText(AssessName) + "%') \n";
            }
            if (AssessOfName.Length > 0)
            {
                sql += " And A.AssessOfName like('%" + SqlText(AssessOfName) + "%') \n";
            }
            // DATEDIFF counts day boundaries from AssessDate to the given date. A result of <=0
            // keeps rows on or after BeginDate, and >=0 further down keeps rows on or before
            // EndDate. Both bounds are inclusive by calendar day, whatever the time of day.
            if (BeginDate.Length > 0)
            {
                sql += " And DATEDIFF(day,A.AssessDate,'" + SqlText(BeginDate) + "')<=0 \n";
            }
            if (EndDate.Length > 0)
            {
                sql += " And DATEDIFF(day,A.AssessDate,'" + SqlText(EndDate) + "')>=0 \n";
            }
            if (UserName.Length > 0)
            {
                sql += " And D.UserName like('%" + SqlText(UserName) + "%') \n";
            }
            // The free-text term matches when it appears in any one of the assessment name, the
            // record name or the remark.
            if(otherName.Length > 0)
            {
                string other = SqlText(otherName);
                sql += " And (B.AssessName like('%" + other + "%') OR A.AssessOfName like('%" + other + "%') OR A.Remark like('%" + other + "%') ) \n";
            }
            if (HttpContext.Current.Session["ManageDepartmentsID"] != null && !HttpContext.Current.Session["ManageDepartmentsID"].ToString().Equals(""))
            {
                sql += @" And A.ActionUserID IN(Select UserID From System_Users WITH(NOLOCK)  Where
DepartmentID  IN(" + SqlIdList(HttpContext.Current.Session["ManageDepartmentsID"].ToString()) + @")
)
";
            }
            sql += " Order by A.AssessDate Desc ,A.AssessOfID Desc  \n";
            DataTable dbTable = new DataTable();
            DataSource.Query(sql, null, dbTable);
            return dbTable;
        }
        /// <summary>
        /// strSql is run exactly as given, with no clause added.
        /// </summary>
        public DataTable queryOwnAssess(string strSql)
        {
            string sql = strSql;
            DataTable dbTable = new DataTable();
            DataSource.Query(sql, null, dbTable);
            return dbTable;
        }
        /// <summary>
        /// The rows land in the inherited dataSet rather than being returned, so callers read
        /// dataSet after checking the ReturnCode.
        /// </summary>
        public virtual ReturnCode findAssess(string AssessID)
        {
            string sql = "Select * From  Hr_AssessSet Where AssessID=" + SqlId(AssessID);
            ReturnCode returnCode = DataSource.Query(sql, null, dataSet);
            return returnCode;
        }
        public virtual ReturnCode findAssessOf(string AssessOfID)
        {
            string sql = @"Select A.*, B.UserName,C.UserName as AssessUserName ,D.DepartmentName,E.DepartmentName As AssessDepartmentName
From  Hr_AssessOf A 
Left Join System_Users B On (A.UserID=B.UserID) 
Left Join System_Users C on A.AssessUserID=C.UserID 
Left Join System_Department D on A.DepartmentID=D.DepartmentID 
Left Join System_Department E on A.AssessDepartmentID=E.DepartmentID 
Where A.AssessOfID=" + SqlId(AssessOfID);
            ReturnCode returnCode = DataSource.Query(sql, null, dataSet);
            return returnCode;
        }
        /// <summary>
        /// MAX without GROUP BY yields one row, and ISNULL makes it 0 for a user with no records.
        /// The getMaxBusinessId fallback is reached only when the table comes back empty.
        /// </summary>
        public long getMaxId(string UserID)
        {
            string sql = @" SELECT ISNULL(MAX(AssessOfID),0) AS MaxID FROM Hr_AssessOf Where ActionUserID=" + SqlId(UserID);
            DataTable dtTemp = new DataTable();
            DataSource.Query(sql, null, dtTemp);
            if (dtTemp != null && dtTemp.Rows.Count > 0)
            {
                return Convert.ToInt64(dtTemp.Rows[0].ItemArray[0]);
            }
            else
                return getMaxBusinessId();
        }

        /// <summary>
        /// Optional columns are staged only when they hold a value. DepartmentID, PostID and UserID
        /// are skipped only on null, while AssessUserID, AssessDepartmentID and SumAssessScore are
        /// skipped on null or empty.
        /// </summary>
        public int add(string AssessID, string AssessOfName, string BeginDate, string EndDate, string DepartmentID, string PostID, string UserID, string AssessUserID,
            string AssessDepartmentID, string AssessDate, string SumAssessScore, string Remark, string ActionUserID, string ActionDate)
        {

            Parameters.addParameter("@AssessID", AssessID);
            Parameters.addParameter("@AssessOfName", AssessOfName);
            Parameters.addParameter("@BeginDate", BeginDate);
            Parameters.addParameter("@EndDate", EndDate);
            if (DepartmentID != null) Parameters.addParameter("@DepartmentID", DepartmentID);
            if (PostID != null) Parameters.addParameter("@PostID", PostID);
            if (UserID != null) Parameters.addParameter("@UserID", UserID);
            if (AssessUserID != null && AssessUserID != "") Parameters.addParameter("@AssessUserID", AssessUserID);
            if (AssessDepartmentID != null && AssessDepartmentID != "") Parameters.addParameter("@AssessDepartmentID", AssessDepartmentID);
            Parameters.addParameter("@AssessDate", AssessDate);
            if (SumAssessScore != null && !SumAssessScore.Equals("")) Parameters.addParameter("@SumAssessScore", SumAssessScore);
            Parameters.addParameter("@Remark", Remark);
            Parameters.addParameter("@ActionUserID", ActionUserID);
            Parameters.addParameter("@ActionDate", ActionDate);
            int result = submit(OperatorType.Add, LoggerType.ADD);
            // Runs after submit, so the maximum includes the row just inserted.
            MaxID = getMaxId(ActionUserID);
            return result;
        }
        public int update(string AssessID, string AssessOfName, string BeginDate, string EndDate, string DepartmentID, string PostID, string UserID, string AssessUserID,
            string AssessDepartmentID, string AssessDate, string SumAssessScore, string Remark, string ActionUserID, string ActionDate, string ID)
        {
            Parameters.addParameter("@AssessID", AssessID);
            Parameters.addParameter("@AssessOfName", AssessOfName);
            Parameters.addParameter("@BeginDate", BeginDate);
            Parameters.addParameter("@EndDate", EndDate);
            if (DepartmentID != null) Parameters.addParameter("@DepartmentID", DepartmentID);
            if (PostID != null) Parameters.addParameter("@PostID", PostID);
            if (UserID != null) Parameters.addParameter("@UserID", UserID);
            // Unlike add, an empty assessor or assessor department is written as "0" rather than
            // left out.
            if (AssessUserID != null && !AssessUserID.Equals("")) Parameters.addParameter("@AssessUserID", AssessUserID); else Parameters.addParameter("@AssessUserID", "0");
            if (AssessDepartmentID != null && !AssessDepartmentID.Equals("")) Parameters.addParameter("@AssessDepartmentID", AssessDepartmentID); else Parameters.addParameter("@AssessDepartmentID", "0");
            Parameters.addParameter("@AssessDate", AssessDate);
            if (SumAssessScore != null && !SumAssessScore.Equals("")) Parameters.addParameter("@SumAssessScore", SumAssessScore);
            Parameters.addParameter("@Remark", Remark);
            Parameters.addParameter("@ActionUserID", ActionUserID);
            Parameters.addParameter("@ActionDate", ActionDate);
            // A non-numeric ID becomes AssessOfID=NULL, so the update touches no row.
            Parameters.addConditions("AND", "AssessOfID=" + SqlId(ID));
            return submit(OperatorType.Update, LoggerType.ADD);
        }
        /// <summary>
        /// ID may be a comma-separated list. Detail rows in Hr_AssessOfList are deleted first, in
        /// the same batch, so no detail rows stay pointing at a removed record.
        /// </summary>
        public ReturnCode Del(string ID)
        {
            string idList = SqlIdList(ID);
            string sqlDel = @"Delete From Hr_AssessOfList Where AssessOfID IN(" + idList + @")
 Delete From Hr_AssessOf Where AssessOfID IN(" + idList + @")
";
            ReturnCode returnCode_Del = DataSource.Execute(sqlDel, null);
            return returnCode_Del;
        }
        public int delete(string ID)
        {
            // Single-record form: the detail rows go through DataSource.Execute, whose ReturnCode
            // is discarded. Only then is the record itself removed through submit.
            string sqlDel = " Delete From Hr_AssessOfList Where AssessOfID=" + SqlId(ID);
            DataSource.Execute(sqlDel, null);
            Parameters.addConditions("AND", "AssessOfID=" + SqlId(ID));
            return submit(OperatorType.Delete);
        }


    }
}
