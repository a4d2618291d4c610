/*
 * Reads and writes users' education records in HR_Education. The queries join System_ParamValue
 * for the display names of the level, degree and flag columns, and System_Users for user names.
 * The paged and unpaged listings also join the department, and they inner join
 * F_GetUserDeparetmentRight with the current user's id, so only departments returned by that
 * function appear. Save and Delete build SQL text, run it with DataSource.Execute and return a
 * ReturnCode. The add, update and delete methods fill the inherited Parameters collection and then
 * call submit in the same call, returning its int.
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
    public class Education : BusinessBase
    {

        public Education()
            : base("HR_Education")
        {

        }

        /// <summary>
        /// Returns one user's education rows, newest BeginDate first, with the registering user's
        /// name taken from RegisterPerson. A null or empty userId leaves out the WHERE clause, so
        /// every user's rows come back, still in that order.
        /// </summary>
        public DataTable findByUserID(String userId)
        {
            #region SQL语句
            String SqlStr = @" SELECT  A.*,B.ParamValueName AS LevelName,C.ParamValueName AS degreeName,D.UserName AS RegisterPersonName,P.ParamValueName as FullTimeName,P1.ParamValueName as OverseasEducationName,P2.ParamValueName as FirstDegreeName ";

            SqlStr += " FROM  HR_Education A WITH(NOLOCK) \n";
            SqlStr += " LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.ChangeLevel = B.ParamValue AND B.ParamTypeID = 5 \n";
            SqlStr += " LEFT JOIN System_ParamValue C WITH(NOLOCK) ON A.degree = C.ParamValue AND C.ParamTypeID = 10400535 \n";
            SqlStr += " LEFT JOIN System_ParamValue P WITH(NOLOCK) ON A.FullTime = P.ParamValue AND P.ParamTypeID = 3 \n";
            SqlStr += " LEFT JOIN System_ParamValue P1 WITH(NOLOCK) ON A.OverseasEducation = P1.ParamValue AND P1.ParamTypeID = 3 \n";
            SqlStr += " LEFT JOIN System_ParamValue P2 WITH(NOLOCK) ON A.IsFirstDegree = P2.ParamValue AND P2.ParamTypeID = 3 \n";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            if (userId != null && !userId.Equals(""))
            {
                // Each single quote in the id is doubled before the id is quoted, so a'b is sent
                // as 'a''b'.
                SqlStr = SqlStr + " WHERE A.userId = '" + userId.Replace("'", "''") + "'";
            }
            // ORDER BY is appended after the optional WHERE so that it stays the last clause of
            // the statement.
            SqlStr += " Order By A.BeginDate Desc";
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
        /// 批量查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(String Condition)
        {
            #region SQL语句
            // Compared with findByUserID, this list has no FullTime, OverseasEducation or
            // IsFirstDegree names and no ordering. Condition goes after "Where 1=1" and must begin
            // with AND when it is not empty.
            string SqlStr = @" SELECT  A.*,B.ParamValueName AS LevelName,C.ParamValueName AS degreeName,D.UserName AS RegisterPersonName FROM  HR_Education A WITH(NOLOCK) 
";
            SqlStr += " LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.ChangeLevel = B.ParamValue AND B.ParamTypeID = 5 \n";
            SqlStr += " LEFT JOIN System_ParamValue C WITH(NOLOCK) ON A.degree = C.ParamValue AND C.ParamTypeID = 10400535 \n";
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
        /// Fills one page through DataSource.Query_Page, using D.UserID as the key column and
        /// WhereStr as the filter. Here D is joined on A.UserID, the record's owner, so UserName,
        /// PostTitle, RecordCode and certificateName describe that person rather than the
        /// registering user.
        /// </summary>
        public DataTable Query(string WhereStr, int PageSize, int PageIndex)
        {
            #region SQL语句
            string SQLField = @"A.*,B.ParamValueName AS LevelName,C.ParamValueName AS degreeName,D.UserName AS UserName,d.PostTitle,d.RecordCode,d.certificateName,E.AncestorName as AncestorName";
            // When the setting read here equals "1", showDepartment carries E.AncestorName; any
            // other value gives E.DepartmentName. AncestorName is selected on its own either way,
            // so that column is always present.
            string configAncestor = new SystemParamValue().getParamValue("10400590", "1");//配置的是否要显示系祖级组织
            if (configAncestor == "1")
                SQLField += ",E.AncestorName as showDepartment \n ";
            else
                SQLField += ",E.DepartmentName as showDepartment \n ";
            // The inner join on F_GetUserDeparetmentRight, called with the current
            // SystemUsers.UserID, drops every row whose owner's department that function does not
            // return for this user.
            string SQLFrom = @" HR_Education A WITH(NOLOCK) 
 LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.ChangeLevel = B.ParamValue AND B.ParamTypeID = 5 
 LEFT JOIN System_ParamValue C WITH(NOLOCK) ON A.degree = C.ParamValue AND C.ParamTypeID = 10400535 
 LEFT JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID 
left join system_department E WITH(NOLOCK) on E.departmentid = D.departmentid 
Inner join F_GetUserDeparetmentRight('10400532'," + SystemUsers.UserID + ") DR on DR.departmentid=D.departmentid ";
            string SqlKey = " D.UserID ";

            #endregion
            int TotalRecord = 0;
            DataTable dt = new DataTable();
            DataSource.Query_Page(SQLFrom, SQLField, SqlKey, WhereStr, PageSize, PageIndex, TotalRecord, out dt);
            return dt;
        }


        /// <summary>
        /// Uses the same columns, department setting and department-right filter as the paged
        /// Query, but returns every match in one table. Condition goes after "Where 1=1" and must
        /// begin with AND.
        /// </summary>
        public DataTable QueryNoPage(String Condition)
        {
            #region SQL语句
            string configAncestor = new SystemParamValue().getParamValue("10400590", "1");//配置的是否要显示系祖级组织
            string department = "";
            if (configAncestor == "1")
                department = ",E.AncestorName as showDepartment";
            else
                department = ",E.DepartmentName as showDepartment ";
            // The department fragment sits between RecordCode and certificateName, so the columns
            // come out in a different order from the paged query.
            String SqlStr = @" SELECT  A.*,B.ParamValueName AS LevelName,C.ParamValueName AS degreeName,D.UserName AS UserName,d.PostTitle,d.RecordCode" + department + ",d.certificateName,E.AncestorName as AncestorName FROM  HR_Education A WITH(NOLOCK) \n";
            SqlStr += " LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.ChangeLevel = B.ParamValue AND B.ParamTypeID = 5 \n";
            SqlStr += " LEFT JOIN System_ParamValue C WITH(NOLOCK) ON A.degree = C.ParamValue AND C.ParamTypeID = 10400535 \n";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID \n";
            SqlStr += " left join system_department E WITH(NOLOCK) on E.departmentid = D.departmentid \n";
            SqlStr += "Inner join F_GetUserDeparetmentRight('10400532'," + SystemUsers.UserID + ") DR on DR.departmentid=D.departmentid ";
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
            // Str2HashTable turns the input into column/value pairs. An ID key selects an update
            // of that row; without it an insert is built. Both branches stamp RegisterPerson and
            // RegisterDateTime with the current user and time.
            ReturnCode result = new ReturnCode();
            StringBuilder sql = new StringBuilder();
            try
            {
                // Only the text before the first 'ζ' is used; input without a 'ζ' yields one
                // element, the whole string.
                string[] rows = SaveString.Split('ζ');
                Hashtable hashtable = PublicFunction.Str2HashTable(rows[0]);
                #region
                //是否有设置为最高学历。
                if (hashtable["IsFirstDegree"].ToString() == "1" && hashtable["UserID"] != null)
                {
                    // For IsFirstDegree "1", the flag is first cleared on all of this user's
                    // HR_Education rows. The insert or update for the current row follows in the
                    // same SQL string. If the IsFirstDegree key is missing, ToString throws and
                    // the catch below returns Code -100.
                    sql.Append("Update HR_Education Set IsFirstDegree=0 Where UserID=" + PublicFuction.CNullToInt64(hashtable["UserID"]).ToString());
                }

                if (hashtable["ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(hashtable["ID"]);
                    // ID is removed so it is not written as a column value; it is passed
                    // separately to GetUpdateSql to pick the row.
                    hashtable.Remove("ID");
                    //更新操作
                    hashtable.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    hashtable.Add("RegisterDateTime", DateTime.Now.ToString());
                    sql.Append(PublicFunction.GetUpdateSql(hashtable, "HR_Education", ID));
                }
                else
                {
                    hashtable.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    hashtable.Add("RegisterDateTime", DateTime.Now.ToString());
                    //插入操作
                    sql.Append(PublicFunction.GetInsertSql(hashtable, "HR_Education"));
                }


                if (sql.Length > 0)
                    result = DataSource.Execute(sql.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing key or a non-numeric value, comes back as Code
                // -100 with the exception message in Summary. It is not rethrown to the caller.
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
            // The ID text goes through PublicFuction.FormatIN and inside IN (...), so one
            // statement deletes every listed row.
            sql.Append("Delete From HR_Education Where ID in(" + PublicFuction.FormatIN(ID) + ")");
            result = DataSource.Execute(sql.ToString());
            return result;
        }


        /// <summary>
        /// Optional fields are added only when they are not null, while an empty string is still
        /// added. userID, registerPerson and a timestamp from CDateToStr(DateTime.Now) are always
        /// added before the logged save.
        /// </summary>
        public int add(String userID, String graduateSchool,
            String graduateMajor, String graduateDate, String changeLevel, String foreignLang, String registerPerson)
        {

            Parameters.addParameter("@userID", userID);
            if (graduateSchool != null)
                Parameters.addParameter("@graduateSchool", graduateSchool);
            if (graduateMajor != null)
                Parameters.addParameter("@graduateMajor", graduateMajor);
            if (graduateDate != null)
                Parameters.addParameter("@graduateDate", graduateDate);
            if (changeLevel != null)
                Parameters.addParameter("@changeLevel", changeLevel);
            if (foreignLang != null)
                Parameters.addParameter("@foreignLang", foreignLang);
            Parameters.addParameter("@registerPerson", registerPerson);
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(DateTime.Now));

            return submit(OperatorType.save, LoggerType.Log);




        }
        /// <summary>
        /// This overload also takes degree and attachment fields. FileID and FileName are skipped
        /// when they are null or empty, while the other optional fields skip only null.
        /// </summary>
        public int add(String userID, String graduateSchool,
            String graduateMajor, String graduateDate, String changeLevel,
            String degree, String foreignLang, String registerPerson, String FileID, String FileName)
        {

            Parameters.addParameter("@userID", userID);
            if (graduateSchool != null)
                Parameters.addParameter("@graduateSchool", graduateSchool);
            if (graduateMajor != null)
                Parameters.addParameter("@graduateMajor", graduateMajor);
            if (graduateDate != null)
                Parameters.addParameter("@graduateDate", graduateDate);
            if (changeLevel != null)
                Parameters.addParameter("@changeLevel", changeLevel);
            if (degree != null)
                Parameters.addParameter("@degree", degree);
            if (foreignLang != null)
                Parameters.addParameter("@foreignLang", foreignLang);
            if (FileID != null && !FileID.Equals(String.Empty))
                Parameters.addParameter("@FileID", FileID);
            if (FileName != null && !FileName.Equals(String.Empty))
                Parameters.addParameter("@FileName", FileName);
            Parameters.addParameter("@registerPerson", registerPerson);
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(DateTime.Now));

            return submit(OperatorType.save, LoggerType.Log);




        }

        public int delete(Int64 Id)
        {
            // Id is a long, so the condition text comes straight from its digits, for example
            // ID=42.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return submit(OperatorType.deleteOne);
        }


        public int update(String graduateSchool, String graduateMajor, String graduateDate, String changeLevel, String foreignLang, String Id)
        {
            if (graduateSchool != null)
                Parameters.addParameter("@graduateSchool", graduateSchool);
            if (graduateMajor != null)
                Parameters.addParameter("@graduateMajor", graduateMajor);
            if (graduateDate != null)
                Parameters.addParameter("@graduateDate", graduateDate);
            if (changeLevel != null)
                Parameters.addParameter("@changeLevel", changeLevel);
            if (foreignLang != null)
                Parameters.addParameter("@foreignLang", foreignLang);

            // Id goes through Convert.ToInt64 before it enters the condition, so "42" gives ID=42
            // and a non-numeric Id throws before submit runs. userID and the register fields are
            // never changed here.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return submit(OperatorType.update, LoggerType.Log);
        }
    }
}
