/*
 * Reads and writes users' work-experience records in HR_WorkExperience. The two queries join
 * System_Users to show the registering user's name. Save and Delete build SQL text for
 * DataSource.Execute and return a ReturnCode. The add, update and delete methods fill the
 * inherited Parameters collection and pass it to submit, returning its int.
 */
using System;
using COSystemLib;
using System.Data;
using System.Web;
using System.Collections;
using System.Text;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    public class Experience : BusinessBase
    {

        public Experience()
            : base("HR_WorkExperience")
        {

        }

        /// <summary>
        /// Returns one user's rows, or every row when userId is null or empty. Single quotes in
        /// userId are doubled before it is quoted.
        /// </summary>
        public DataTable findByUserID(String userId)
        {
            #region SQL语句
            String SqlStr = @" SELECT  A.*,D.UserName AS RegisterPersonName  FROM  HR_WorkExperience A WITH(NOLOCK) ";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            if (userId != null && !userId.Equals(""))
            {
                SqlStr = SqlStr + " WHERE A.userId = '" + userId.Replace("'", "''") + "'";
            }
            // Sorts by BeginDate when it is set, and by WorkDate when BeginDate is null or empty.
            // A 6-character BeginDate gets a '0' inserted before its last character, because SQL
            // Server's SUBSTRING(x,0,6) returns the first five characters. So "2019-3" sorts as
            // "2019-03". The comparison is on text.
            SqlStr += " Order By CASE WHEN ISnull(A.BeginDate,'')!='' THEN  CASE WHEN LEN(A.BeginDate)=6 THEN SUBSTRING(A.BeginDate,0,6)+'0'+SUBSTRING(A.BeginDate,6,1) ELSE A.BeginDate end  ELSE A.WorkDate end";
            #endregion
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }


        public override int findAll()
        {
            return this.submit(OperatorType.findAll);
        }

        /// <summary>
        /// Condition follows "Where 1=1" and must begin with AND. A null or empty Condition adds
        /// nothing, so all rows are returned.
        /// </summary>
        public DataTable Query(String Condition)
        {
            #region SQL语句
            String SqlStr = @" SELECT  A.*,D.UserName AS RegisterPersonName  FROM  HR_WorkExperience A WITH(NOLOCK) ";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            SqlStr += " Where 1=1 \n";
            if (Condition != "")
            {
                SqlStr += Condition;
            }
            #endregion
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            // Only the text before the first 'ζ' is parsed. An ID key produces an update of that
            // row, and its absence produces an insert. Both branches overwrite RegisterPerson and
            // RegisterDateTime with the current user and time.
            ReturnCode result = new ReturnCode();

            StringBuilder sql = new StringBuilder();
            try
            {
                string[] rows = SaveString.Split('ζ');
                Hashtable hashtable = PublicFunction.Str2HashTable(rows[0]);
                #region
                if (hashtable["ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(hashtable["ID"]);
                    // ID is removed so it is not written as a column; it is passed to GetUpdateSql
                    // to choose the row.
                    hashtable.Remove("ID");
                    //更新操作
                    hashtable.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    hashtable.Add("RegisterDateTime", DateTime.Now.ToString());
                    sql.Append(PublicFunction.GetUpdateSql(hashtable, "HR_WorkExperience", ID));
                }
                else
                {
                    hashtable.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    hashtable.Add("RegisterDateTime", DateTime.Now.ToString());
                    //插入操作
                    sql.Append(PublicFunction.GetInsertSql(hashtable, "HR_WorkExperience"));
                }
                if (sql.Length > 0)
                    result = DataSource.Execute(sql.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception comes back as Code -100 with its message in Summary.
                result.Code = -100;
                result.Summary = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(string ID)
        {
            ReturnCode result = new ReturnCode();
            StringBuilder sql = new StringBuilder();
            sql.Append("Delete From HR_WorkExperience Where ID in(" + ToIdList(ID) + ")");
            result = DataSource.Execute(sql.ToString());
            return result;
        }
        /// <summary>
        /// Splits on commas, drops empty entries and converts each trimmed part to a long, so " 4,
        /// 9," becomes "4,9". A non-numeric part throws FormatException, and null input throws
        /// before any SQL is run.
        /// </summary>
        private static string ToIdList(string ids)
        {
            string[] parts = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
                parts[i] = Convert.ToInt64(parts[i].Trim()).ToString();
            return String.Join(",", parts);
        }
        /// <summary>
        /// Optional fields, including existWorkExperience, are added only when they are not null.
        /// userID, registerPerson and the current time are always added before the logged save.
        /// </summary>
        public int add(String userID, String workDate, String dept, String workDept,
            String job, String remark, String fireReason, String registerPerson, string existWorkExperience)
        {

            Parameters.addParameter("@userID", userID);
            if (workDate != null)
                Parameters.addParameter("@workDate", workDate);
            if (dept != null)
                Parameters.addParameter("@dept", dept);
            if (workDept != null)
                Parameters.addParameter("@workDept", workDept);
            if (job != null)
                Parameters.addParameter("@job", job);
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            if (fireReason != null)
                Parameters.addParameter("@fireReason", fireReason);
            if (existWorkExperience != null)
                Parameters.addParameter("@existWorkExperience", existWorkExperience);
            Parameters.addParameter("@registerPerson", registerPerson);
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(DateTime.Now));

            return submit(OperatorType.save, LoggerType.Log);




        }

        public int delete(Int64 Id)
        {
            // Id is a long, so the condition is built straight from its digits, for example ID=15.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return submit(OperatorType.deleteOne);
        }


        public int update(String workDate, String dept, String workDept, String job, String remark, String fireReason, String Id)
        {
            if (workDate != null)
                Parameters.addParameter("@workDate", workDate);
            if (dept != null)
                Parameters.addParameter("@dept", dept);
            if (workDept != null)
                Parameters.addParameter("@workDept", workDept);
            if (job != null)
                Parameters.addParameter("@job", job);
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            if (fireReason != null)
                Parameters.addParameter("@fireReason", fireReason);

            // Id passes through Convert.ToInt64 first, so a non-numeric value throws before submit
            // runs. userID and the register fields are not changed here.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return submit(OperatorType.update, LoggerType.Log);
        }
    }
}
