/*
 * Reads and writes training-experience rows in HR_TrainExperience in two ways: SQL text built here
 * and sent to DataSource, and the inherited Parameters/submit pipeline of BusinessBase (findAll,
 * add, delete, update). Reads join System_Users to attach user names. The department-aware reads
 * also join system_department and F_GetUserDeparetmentRight, which takes the current
 * SystemUsers.UserID, so their results depend on who is logged in. The submit-based methods put
 * values into the shared Parameters collection and then call submit in the same call. Save stamps
 * the current user and time itself, while add takes the register person from its caller.
 */
using System;
using System.Collections;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Data;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 员工的培训经历 对应 数据表 HR_TrainExperience
    /// </summary>
     public  class TrainExperience:BusinessBase
    { 
        /// <summary>
        /// new
        /// </summary>
        public TrainExperience()
            : base("HR_TrainExperience")
        { 
        }

        /// <summary>
        /// 根据userid查找培训与经历
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable findByUserID(string userId)
        {
            // Selects every training column plus the name of the registering user; the LEFT JOIN
            // keeps rows whose RegisterPerson has no matching user, with a null
            // RegisterPersonName.
            string strSQL = " SELECT  A.*,D.UserName AS RegisterPersonName FROM HR_TrainExperience A WITH(NOLOCK) ";
                   strSQL += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";

            ParameterList pl = null;
            // When userId is null or empty, no WHERE clause is added and pl stays null, so every
            // user's training rows are returned.
            if ((userId != null) && !(userId.Equals("")))
                {
                    strSQL = strSQL + " WHERE A.userId = @UserID";
                    pl = new ParameterList();
                    // userId is bound as a VarChar(50) parameter rather than written into the SQL
                    // text.
                    pl.addParameter("@UserID", System.Data.SqlDbType.VarChar, 50, userId);
                }
            // ORDER BY is appended after the optional WHERE so that it always ends the statement;
            // rows come newest trainBeginDate first.
            strSQL +=" Order By A.trainBeginDate Desc";

            DataTable dt = new DataTable();
            // DataSource.Query fills the table passed in, and that same table is returned.
            DataSource.Query(strSQL, pl, dt);
            return dt;
        }

        /// <summary>
        /// 查询所有的记录,该函数不作过滤,调用的时候注意
        /// </summary>
        /// <returns></returns>
        public override int findAll()
        { 
            return base.submit(OperatorType.Query);
        }

        /// <summary>
        /// Returns the TrainDate text of the first row in the latest-training result, or "" when no
        /// row matches.
        /// </summary>
        public string GetMaxTrainDate(string userId)
        {
            // NOT EXISTS keeps, per UserID, only rows that no other row of the same user beats
            // with a later TrainDate, so each user's latest training remains; equal dates keep
            // several rows.
            string strSQL = " SELECT A.* FROM dbo.HR_TrainExperience A WITH(NOLOCK) \n"
                          + " WHERE NOT EXISTS(SELECT 1 FROM HR_TrainExperience B WITH(NOLOCK) \n"
                          + " WHERE A.UserID=b.UserID AND B.TrainDate > A.TrainDate) \n";
            ParameterList pl = null;
            if ((userId != null) && !(userId.Equals("")))
            {
                // With a userId the result is narrowed to that user. Without one it holds every
                // user's latest rows, and Rows[0] is whichever row the database returns first.
                strSQL = strSQL + " AND A.userId = @UserID";
                pl = new ParameterList();
                pl.addParameter("@UserID", System.Data.SqlDbType.VarChar, 50, userId);
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, pl, dt);
            string strMaxTrainDate = "";
            if (dt.Rows.Count > 0)
            {
                // Only the first row is read; a null TrainDate arrives as DBNull, whose ToString
                // gives an empty string.
                strMaxTrainDate = dt.Rows[0]["TrainDate"].ToString();
            }
            return strMaxTrainDate;
        }

        public DataTable Query(string Condition)
        {
            string strSQL = " SELECT  A.*,D.UserName AS RegisterPersonName FROM HR_TrainExperience A WITH(NOLOCK) ";
            strSQL += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            // "Where 1=1" lets Condition be appended as is, so Condition must begin with a
            // connector such as " AND ...".
            strSQL += " Where 1=1 ";
            // An empty Condition appends nothing and returns all rows; a null Condition also
            // passes this test, and appending null adds no text.
            if (Condition != "")
            {
                strSQL += Condition;
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }

        /// <summary>
        /// Paged read: the table, column and id-field fragments are handed to DataSource.Query_Page
        /// together with WhereStr, PageSize and PageIndex, and the filled table is returned.
        /// </summary>
        public DataTable Query(string WhereStr, int PageSize, int PageIndex)
        {
            string strColumns = "A.*,D.UserName,E.DepartmentName as showDepartment,E.AncestorName as AncestorName \n";
            // Here D joins on the trainee A.UserID, not on RegisterPerson. The inner join to
            // F_GetUserDeparetmentRight keeps only rows whose department is in the set the
            // function returns for the current user, so trainees with no department drop out.
            string strTables = @" HR_TrainExperience A WITH(NOLOCK) 
 LEFT JOIN System_Users D WITH(NOLOCK) ON D.UserID = A.UserID  
left join system_department E WITH(NOLOCK) on E.departmentid = D.departmentid 
Inner join F_GetUserDeparetmentRight('10400532'," + COSystemLib.Ado.SystemUsers.UserID + ") DR on DR.departmentid=E.departmentid ";

            string strIDField = " A.UserID ";
            int isInnerJoin = 0;
            DataTable dt_source = new DataTable();
            DataSource.Query_Page(strTables, strColumns, strIDField, WhereStr, PageSize, PageIndex, isInnerJoin, out dt_source);
            return dt_source;
        }

        /// <summary>
        /// Same joins and department-rights filter as the paged Query, returned in one table;
        /// Condition is appended after "Where 1=1" and needs a leading connector.
        /// </summary>
        public DataTable QueryNoPage(string Condition)
        {
            string strSQL = " SELECT  A.*,D.UserName,E.DepartmentName as showDepartment,E.AncestorName as AncestorName FROM  HR_TrainExperience A WITH(NOLOCK) \n";
            strSQL += "  LEFT JOIN System_Users D WITH(NOLOCK) ON D.UserID = A.UserID \n";
            strSQL += " left join system_department E WITH(NOLOCK) on E.departmentid = D.departmentid \n";
          
            strSQL += "Inner join F_GetUserDeparetmentRight('10400532'," + COSystemLib.Ado.SystemUsers.UserID + ") DR on DR.departmentid=E.departmentid ";
            strSQL += " Where 1=1 \n";
            if (Condition != "")
            {
                strSQL += Condition;                
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            return dt;
        }

        public ReturnCode Delete(string ID)
        {
            
            ReturnCode rvalue = new ReturnCode();
            StringBuilder strSql = new StringBuilder();
            string ids = "";
            if (ID != null)
            {
                // Splits ID on commas and keeps only the parts that parse as long, rejoined with
                // commas; for example "3, x,12" becomes "3,12".
                foreach (string part in ID.Split(','))
                {
                    long value;
                    if (long.TryParse(part.Trim(), out value))
                        ids += (ids == "" ? "" : ",") + value.ToString();
                }
            }
            // The IN list holds only the text of parsed long values and commas.
            strSql.Append("Delete From HR_TrainExperience Where ID in(" + ids + ")");
            rvalue = DataSource.Execute(strSql.ToString(), null);
            return rvalue;
        }

        /// <summary>
        /// Only the first 'ζ'-separated segment of SaveString is used. It becomes a Hashtable and
        /// then an UPDATE when it carries an ID, otherwise an INSERT.
        /// </summary>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode rvalue = new ReturnCode();
            StringBuilder strSql = new StringBuilder();

            try
            {
                string[] SaveStrings = SaveString.Split(new char[] { 'ζ' });
                Hashtable ht = PublicFunction.Str2HashTable(SaveStrings[0]);
                // A present ID key selects the update. ID is removed so that it is not written as
                // a column; it is passed to GetUpdateSql separately as the row key.
                if (ht["ID"] != null)
                {
                    Int64 id = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    // Hashtable.Add throws if the incoming string already has this key, and the
                    // catch below turns that into code -100.
                    ht.Add("RegisterPerson", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("RegisterDatetime", System.DateTime.Now.ToString());
                    strSql.Append(PublicFunction.GetUpdateSql(ht, "HR_TrainExperience", id));
                }
                else
                {
                    ht.Add("RegisterPerson", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("RegisterDatetime", System.DateTime.Now.ToString());
                    strSql.Append(PublicFunction.GetInsertSql(ht, "HR_TrainExperience"));
                }
                // If no SQL was built, rvalue keeps its default value.
                if (strSql.Length > 0)
                    rvalue = DataSource.Execute(strSql.ToString(), null);
            }
            catch (Exception Err)
            {
                // Any exception during parsing, SQL building or execution is reported as Code -100
                // with the exception message instead of being rethrown.
                rvalue.Code = -100;
                rvalue.Summary = Err.Message;
            }
            return rvalue;
        }

        /// <summary>
        /// 增加一个新的培训经历
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="trainDate"></param>
        /// <param name="trainName"></param>
        /// <param name="trainDep"></param>
        /// <param name="certificate"></param>
        /// <param name="remark"></param>
        /// <param name="registerPerson"></param>
        /// <returns></returns>
        public int add(
            string userID, string trainDate, string trainName, string trainDep, string certificate,string certificateNo,string FileID, string remark, 
            string reimburseAmount, string yearAmount, string reimbursePeople, string reimburseDate, string reimburseRemark,
            string registerPerson)
        {
            // userID and registerPerson are always added. The other text fields are added only
            // when non-null, so null arguments leave their columns out of the insert.
            Parameters.addParameter("@userID", userID);
            if (trainDate != null) Parameters.addParameter("@trainDate", trainDate);
            if (trainName != null) Parameters.addParameter("@trainName", trainName);
            if (trainDep != null) Parameters.addParameter("@trainDep", trainDep);
            if (certificate != null) Parameters.addParameter("@certificate", certificate);
            if (certificateNo != null) Parameters.addParameter("@certificateNo", certificateNo);
            if (FileID != null) Parameters.addParameter("@FileID", FileID);
            if (remark != null) Parameters.addParameter("@remark", remark);
            decimal dcmTest;
            // The amounts are added only when they parse as decimal, and the original string is
            // sent; for example "12.5" is added and "abc" is skipped.
            if (reimburseAmount != null && decimal.TryParse(reimburseAmount, out dcmTest)) Parameters.addParameter("@reimburseAmount", reimburseAmount);
            if (yearAmount != null && decimal.TryParse(yearAmount, out dcmTest)) Parameters.addParameter("@yearAmount", yearAmount);
            if (reimbursePeople != null) Parameters.addParameter("@reimbursePeople", reimbursePeople);
            // reimburseDate is also skipped when it is empty, unlike the other text fields.
            if (reimburseDate != null && reimburseDate != "") Parameters.addParameter("@reimburseDate", reimburseDate);
            if (reimburseRemark != null) Parameters.addParameter("@reimburseRemark", reimburseRemark);
            Parameters.addParameter("@registerPerson", registerPerson);
            // The registration time is always the current time, formatted by CDateToStr.
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(DateTime.Now));
            // Submits an Insert with logging, using the Parameters gathered above.
            return base.submit(OperatorType.Insert, LoggerType.RecordLog);
        }

        /// <summary>
        /// 删除一个记录
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int delete(Int64 Id)
        {
            // The condition is built from an Int64, so only a number goes into the text.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return base.submit(OperatorType.Delete);
        }

        /// <summary>
        /// 更新一个记录
        /// </summary>
        /// <param name="trainDate"></param>
        /// <param name="trainName"></param>
        /// <param name="trainDep"></param>
        /// <param name="certificate"></param>
        /// <param name="remark"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int update(string trainDate, string trainName, string trainDep, string certificate, string remark, string Id)
        {
            if (trainDate != null) Parameters.addParameter("@trainDate", trainDate);
            if (trainName != null) Parameters.addParameter("@trainName", trainName);
            if (trainDep != null) Parameters.addParameter("@trainDep", trainDep);
            if (certificate != null) Parameters.addParameter("@certificate", certificate);
            if (remark != null) Parameters.addParameter("@remark", remark);
            long idValue;
            // An Id that does not parse leaves idValue at 0, so the condition becomes ID=0.
            long.TryParse(Id, out idValue);
            Parameters.addConditions("AND", "ID=" + Convert.ToString(idValue));
            // Only the fields added above as non-null are handed to the update, together with the
            // ID condition and logging.
            return base.submit(OperatorType.Update, LoggerType.RecordLog);
        }
     }
}
