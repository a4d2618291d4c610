/*
 * Reads, saves, deletes and imports evaluation records in HR_UserEvaluation. The queries attach
 * display names from System_ParamValue, user names from System_Users, and department data. Save
 * and Delete build SQL text and run it with DataSource.Execute. InsertImport puts one record in a
 * holding table, runs a stored procedure on it, and reports success or the first error text found
 * in Wygl_Charge_CalcError. Two private helpers double quotes in text values and reduce a comma
 * list to numeric ids.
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
    public class Evaluation : BusinessBase
    {

        public Evaluation()
            : base("HR_UserEvaluation")
        {

        }

        /// <summary>
        /// C is the registering user and D is the evaluated user. A null or empty userId leaves out
        /// the WHERE clause and returns all rows, with no ordering applied.
        /// </summary>
        public DataTable findByUserID(String userId)
        {
            #region SQL语句
            String SqlStr = " SELECT  A.*,B.ParamValueName AS EvaluationName,C.UserName As RegisterPersonName,D.UserName,G.ParamValueName AS KindName,H.ParamValueName AS KindDateName \n";
            SqlStr += " FROM  HR_UserEvaluation A WITH(NOLOCK) \n";
            SqlStr += " LEFT JOIN System_ParamValue B ON A.EvaluationID = B.ParamValue AND B.ParamTypeID = 1040051180 \n";
            SqlStr += " LEFT JOIN System_ParamValue G ON A.Kind = G.ParamValue AND G.ParamTypeID = '1040051192' \n";
            SqlStr += " LEFT JOIN System_ParamValue H ON A.KindDate = H.ParamValue AND H.ParamTypeID = '1040051196' \n";
            SqlStr += " LEFT JOIN System_Users C WITH(NOLOCK) ON A.RegisterPerson = C.UserID \n";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID \n";
            if (userId != null && !userId.Equals(""))
            {
                // The id is quoted after its single quotes are doubled, so a'b is sent as 'a''b'.
                SqlStr = SqlStr + " WHERE A.userId = '" + userId.Replace("'", "''") + "'";
            }
            #endregion
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }


        /// <summary>
        /// The INNER JOIN to System_Users D drops evaluations whose UserID matches no user.
        /// IsInterview '1' maps to one literal label and every other value to the other. Workdate
        /// is blanked when D.IsDifficulty is '-1'.
        /// </summary>
        public DataTable Query(String Condition)
        {
            #region SQL语句
            String SqlStr = @" SELECT  A.UserID, A.Years, A.EvaluationID, A.Remark, A.RegisterPerson,
 A.RegisterDateTime, A.UpdatePerson, A.UpdateDateTime, A.Kind, 
A.KindDate, Case When A.IsInterview='1' Then '是' else '否' End  AS IsInterview, 
B.ParamValueName AS EvaluationName,C.UserName As RegisterPersonName,D.UserName,   
 Case When D.IsDifficulty='-1' Then '' else D.Workdate End Workdate,E.ParamValueName AS  PostName,F.ParamValueName AS  BusinessName, 
 H.ParamValueName AS IsDifficultyName,D.IsDifficulty,J.ParamValueName AS GradeLevelName, 
 I.AncestorName,I.DepartmentName,G.ParamValueName AS KindName  
 FROM  HR_UserEvaluation A WITH(NOLOCK) 
 LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.EvaluationID = B.ParamValue AND B.ParamTypeID = '1040051180' 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.RegisterPerson = C.UserID 
 INNER JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID 
 LEFT JOIN System_ParamValue E WITH(NOLOCK) ON D.Post = E.ParamValue AND E.ParamTypeID = '30' 
 LEFT JOIN System_ParamValue F WITH(NOLOCK) ON D.Business = F.ParamValue AND F.ParamTypeID = '10400501' 
 LEFT JOIN System_ParamValue G WITH(NOLOCK) ON A.Kind = G.ParamValue AND G.ParamTypeID = '1040051192' 
 left join system_paramvalue H WITH(NOLOCK) on D.isDifficulty = H.paramvalue and H.paramtypeid = '31' 
 left join System_ParamValue J WITH(NOLOCK) on J.ParamTypeID='1040051170' and J.ParamValue=D.GradeLevel 
  LEFT JOIN dbo.System_Department I WITH(NOLOCK) ON D.DepartmentID=I.DepartmentID 
 Where 1=1 
";

            // string.IsNullOrEmpty skips both null and empty Condition; otherwise the text follows
            // "Where 1=1" and must begin with AND.
            if (!string.IsNullOrEmpty(Condition))
            {
                SqlStr += Condition;
            }
            #endregion
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            #region SQL语句
            // Besides the list columns, the paged query adds the evaluator's name from
            // A.EvaluatorUserID, three department layer names, and the KindDate display name as
            // EvaluationDate.
            string SQLField = @"  A.*,B.ParamValueName AS EvaluationName,C.UserName As RegisterPersonName,D.UserName,   
 Case When D.IsDifficulty='-1' Then '' else D.Workdate End Workdate,E.ParamValueName AS  PostName,F.ParamValueName AS  BusinessName, 
 H.ParamValueName AS IsDifficultyName,D.IsDifficulty,J.ParamValueName AS GradeLevelName, 
 I.AncestorName,I.DepartmentName,G.ParamValueName AS KindName, 
 K.UserName EvaluatorUserName,L.DepartemntNameL1,L.DepartemntNameL2,L.DepartemntNameL3,M.ParamValueName EvaluationDate 
";
            string SQLFrom = @" HR_UserEvaluation A WITH(NOLOCK) 
 LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.EvaluationID = B.ParamValue AND B.ParamTypeID = '1040051180' 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.RegisterPerson = C.UserID 
 INNER JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID 
 LEFT JOIN System_ParamValue E WITH(NOLOCK) ON D.Post = E.ParamValue AND E.ParamTypeID = '30' 
 LEFT JOIN System_ParamValue F WITH(NOLOCK) ON D.Business = F.ParamValue AND F.ParamTypeID = '10400501' 
 LEFT JOIN System_ParamValue G WITH(NOLOCK) ON A.Kind = G.ParamValue AND G.ParamTypeID = '1040051192' 
 left join system_paramvalue H WITH(NOLOCK) on D.isDifficulty = H.paramvalue and H.paramtypeid = '31' 
 left join System_ParamValue J WITH(NOLOCK) on J.ParamTypeID='1040051170' and J.ParamValue=D.GradeLevel 
  LEFT JOIN dbo.System_Department I WITH(NOLOCK) ON D.DepartmentID=I.DepartmentID 
 LEFT JOIN dbo.System_Users K WITH(NOLOCK) ON K.UserID=A.EvaluatorUserID 
 LEFT JOIN dbo.System_DepartmentShowLayer L WITH(NOLOCK) ON D.DepartmentID=L.DepartmentID 
 LEFT JOIN dbo.System_ParamValue M WITH(NOLOCK) ON A.KindDate = M.ParamValue AND M.ParamTypeID = '1040051196'  ";
            string SqlKey = " A.ID ";

            #endregion
            int TotalRecord = 0;
            DataTable dt = new DataTable();
            // Unlike the unpaged Query, Condition is handed to Query_Page as the filter rather
            // than appended here, and A.ID is the key column.
            DataSource.Query_Page(SQLFrom, SQLField, SqlKey, Condition, PageSize, PageIndex, TotalRecord, out dt);
            return dt;
        }


        public override int findAll()
        {
            return this.submit(OperatorType.findAll);
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            // An update stamps only UpdatePerson and UpdateDateTime, so the register fields keep
            // their original values. An insert stamps all four fields with the same user and the
            // current time.
            ReturnCode result = new ReturnCode();

            StringBuilder sql = new StringBuilder();
            try
            {
                // Only the text before the first 'ζ' is used.
                string[] rows = SaveString.Split('ζ');
                Hashtable hashtable = PublicFunction.Str2HashTable(rows[0]);
                #region
                if (hashtable["ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(hashtable["ID"]);
                    hashtable.Remove("ID");
                    //更新操作
                    hashtable.Add("UpdatePerson", SystemUsers.UserID.ToString());
                    hashtable.Add("UpdateDateTime", DateTime.Now.ToString());
                    sql.Append(PublicFunction.GetUpdateSql(hashtable, "HR_UserEvaluation", ID));
                }
                else
                {
                    hashtable.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    hashtable.Add("RegisterDateTime", DateTime.Now.ToString());
                    hashtable.Add("UpdatePerson", SystemUsers.UserID.ToString());
                    hashtable.Add("UpdateDateTime", DateTime.Now.ToString());
                    //插入操作
                    sql.Append(PublicFunction.GetInsertSql(hashtable, "HR_UserEvaluation"));
                }
                if (sql.Length > 0)
                    result = DataSource.Execute(sql.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception comes back as Code -100 with the exception message in Summary.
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
            // IdList reduces the input to validated numbers before it is placed inside IN (...).
            sql.Append("Delete From HR_UserEvaluation Where ID in(" + IdList(ID) + ")");
            result = DataSource.Execute(sql.ToString());
            return result;
        }
        /// <summary>
        ///  人事管理。人员考评记录，导入。
        /// </summary>
        /// <param name="hashtable"></param>
        /// <returns></returns>
        /// <param name="Code">-1001:插入人员考评记录表出错，-1002:存储过程计算执行结果为“Content”中的内容，1000，成功</param>
        public string InsertImport(Hashtable hashtable, out int Code)
        {
            // Imports one evaluation through a holding table, and the steps run in a fixed order.
            // The table is emptied, this record is inserted,
            // Wygl_System_TransDataForUserEvaluation runs, and the table is emptied again. Then
            // Wygl_Charge_CalcError is checked for an error row.
            string Sql = string.Empty;
            // The table is emptied first so that it holds only this record when the procedure
            // runs.
            DataSource.Execute(@"Truncate Table 员工考评记录样表");
            Sql += "insert into 员工考评记录样表(姓名,工号,身份证,年份,考评类型,考评时间,考评等级,是否面谈,考评分数,考评人姓名,考评人工号,备注,UserID)";
            // Every value goes through SqlText, so a missing key is inserted as an empty string
            // and quotes are doubled.
            Sql += "values('" + SqlText(hashtable["UserName"]) + "','" + SqlText(hashtable["CertificateName"]) + "','" + SqlText(hashtable["PostTitle"]) + "','" + SqlText(hashtable["Year"]) + "','" + SqlText(hashtable["Kind"]) + "','" + SqlText(hashtable["KindDate"]) + "','" + SqlText(hashtable["Evaluation"]) + "','" + SqlText(hashtable["IsInterview"]) + "','" + SqlText(hashtable["EvaluatorScore"]) + "','" + SqlText(hashtable["EvaluatorUserName"]) + "','" + SqlText(hashtable["EvaluatorCertificateName"]) + "','" + SqlText(hashtable["Remark"]) + "','" + SqlText(hashtable["UserID"]) + "')";
            ReturnCode result = DataSource.Execute(Sql.ToString());
            //插入到考评记录咋表出错
            if (result.Code < 0)
            {
                // On an insert failure the table is emptied again, and -1001 is returned with
                // Summary and Message joined.
                DataSource.Execute(@"Truncate Table 员工考评记录样表");
                Code = -1001;
                return result.Summary + result.Message;
            }
            else
            {
                result = new ReturnCode();
                ParameterList parameterList = new ParameterList();
                // The procedure gets @ID "1" and the record's UserID. If UserID is missing,
                // ToString throws before the procedure is called.
                parameterList.addParameter("@ID", "1");
                ////员工编号
                parameterList.addParameter("@UserID", hashtable["UserID"].ToString());
                result = DataSource.RunProc("Wygl_System_TransDataForUserEvaluation", parameterList);
                //调用计算执行结果
                DataSource.Execute(@"Truncate Table 员工考评记录样表");
                System.Data.DataTable dt = new System.Data.DataTable();
                // Error text from the procedure is looked for under chargeItemTypeID '10400565'.
                // Only the first row's Content is returned.
                Sql = @"Select top 1 Content from wygl_charge_calcerror Where chargeItemTypeID = '10400565'";
                DataSource.Query(Sql.ToString(), null, dt);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // All rows of that type are deleted after being read, so a later import does
                    // not report the same error again.
                    Sql = "delete from Wygl_Charge_CalcError where ChargeItemtypeID = '10400565'";
                    DataSource.Execute(Sql);
                    Code = -1002;
                    return dt.Rows[0][0].ToString();
                }
                // 1000 means the insert succeeded and no error row was found.
                Code = 1000;
                return "添加成功！";
            }
        }

        /// <summary>
        /// Returns "" for null; otherwise it returns the value's text with each single quote
        /// doubled, so it's becomes it''s.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims spaces and surrounding single quotes, and keeps only the parts
        /// that parse as long. For example, "'3', 7,x" becomes "3,7". Null or fully invalid input
        /// gives "NULL", and IN(NULL) deletes no row.
        /// </summary>
        private static string IdList(string ids)
        {
            StringBuilder list = new StringBuilder();
            foreach (string part in (ids ?? "").Split(','))
            {
                long value;
                if (long.TryParse(part.Trim().Trim('\''), out value))
                    list.Append(list.Length > 0 ? "," : "").Append(value);
            }
            return list.Length > 0 ? list.ToString() : "NULL";
        }
    }
}
