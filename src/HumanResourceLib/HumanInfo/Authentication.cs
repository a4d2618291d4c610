/*
 * Keeps employees' qualification certification records in HR_Authentication. The two find methods
 * build SQL directly and return a DataTable. findByUserID reads HR_Authentication itself, while
 * findByUserIDView reads training-student rows and adds the training period and dates. add, update
 * and delete instead load the inherited Parameters list, with conditions where needed, and finish
 * with submit, so parameters must be added before submit is called. Optional arguments left null
 * are simply not added.
 */
using System;
using COSystemLib.Ado;
using COSystemLib.Log;
using COSystemLib.Base;
using System.Data;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 员工资质认证
    /// </summary>
    public class Authentication : COSystemLib.BusinessBase
    {
        public Authentication() : base("HR_Authentication") { }

        /// <summary>
        /// 通过员工id查询员工的资质认证
        /// </summary>
        /// <param name="userId">员工id</param>
        public DataTable findByUserID(string userId)
        {
            // C and E turn the stored project and result codes into display names. Both are LEFT
            // JOINs, so a code without a name still returns the row, with a null name.
            string sql = " SELECT  A.*,C.ParamValueName AS AuthenticationProject,D.UserName AS RegisterPersonName, \n";
            sql += " E.ParamValueName AS AuthenticationResultsName  \n";
            sql += " FROM  HR_Authentication A WITH(NOLOCK) \n";
            sql += " LEFT JOIN System_ParamValue C ON A.AuthenticationProjectID = C.ParamValue AND C.ParamTypeID = 10405045 \n";
            sql += " LEFT JOIN System_ParamValue E ON A.AuthenticationResults = E.ParamValue AND E.ParamTypeID = 260000 \n";
            // RegisterPersonName is the name of the user the record belongs to, because D joins on
            // A.UserID.
            sql += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID \n";
            ParameterList pl = new ParameterList();
            // A null or empty userId adds no WHERE clause and returns every record.
            if (!string.IsNullOrEmpty(userId))
            {
                sql += " WHERE D.UserID = @userId ";
                pl.addParameter("userId", userId);
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 通过员工id查询员工的资质认证---显示

        /// </summary>
        /// <param name="userId">员工id</param>
        public DataTable findByUserIDView(string userId)
        {
            // Produces the same label columns as findByUserID but reads from HR_Training_Student,
            // so only results recorded through a training appear.
            string sql = " SELECT  A.*,C.ParamValueName AS AuthenticationProject,D.UserName AS RegisterPersonName, \n";
            sql += " E.ParamValueName AS AuthenticationResultsName,B.TrainingPeriod, \n";
            // CONVERT style 23 renders the training dates as yyyy-mm-dd text.
            sql += " CONVERT(VARCHAR(20),B.TrainingStartTime,23) TrainingStartTime,CONVERT(VARCHAR(20),B.TrainingEndTime,23) TrainingEndTime  \n";
            sql += " FROM  HR_Training_Student A WITH(NOLOCK) \n";
            sql += " LEFT JOIN HR_TrainingInfo B WITH(NOLOCK) ON A.TrainingID=B.ID \n";
            // The project name comes from the training's TrainingType, looked up under the same
            // parameter type that findByUserID uses for AuthenticationProjectID.
            sql += " LEFT JOIN System_ParamValue C WITH(NOLOCK) ON B.TrainingType = C.ParamValue AND C.ParamTypeID = 10405045 \n";
            sql += " LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.AuthenticationResults = E.ParamValue AND E.ParamTypeID = 260000 \n";
            sql += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.UserID = D.UserID \n";
            ParameterList pl = new ParameterList();
            if (!string.IsNullOrEmpty(userId))
            {
                sql += " WHERE D.UserID = @userId ";
                pl.addParameter("userId", userId);
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 查询所有
        /// </summary>
        public override int findAll()
        {
            return submit(OperatorType.QueryAll);
        }

        /// <summary>
        /// 添加员工的资质认证
        /// </summary>
        public int add(string userID, string AuthenticationDate, string AuthenticationProjectID, string AuthenticationPeriod, string AuthenticationResults,
            string EvaluationResults, string registerPerson)
        {
            // userID and registerPerson are always added, even when null. The other fields are
            // added only when non-null, so a null there leaves that column out of the parameters.
            Parameters.addParameter("@userID", userID);
            if (AuthenticationDate != null) Parameters.addParameter("@AuthenticationDate", AuthenticationDate);
            if (AuthenticationProjectID != null) Parameters.addParameter("@AuthenticationProjectID", AuthenticationProjectID);
            if (AuthenticationPeriod != null) Parameters.addParameter("@AuthenticationPeriod", AuthenticationPeriod);
            if (AuthenticationResults != null) Parameters.addParameter("@AuthenticationResults", AuthenticationResults);
            if (EvaluationResults != null) Parameters.addParameter("@EvaluationResults", EvaluationResults);
            Parameters.addParameter("@registerPerson", registerPerson);
            // The registration time comes from the local clock here and is not supplied by the
            // caller.
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(DateTime.Now));
            return submit(OperatorType.add, LoggerType.add);
        }

        /// <summary>
        /// 删除员工的资质认证
        /// </summary>
        /// <param name="Id">主键id</param>
        public int delete(long Id)
        {
            // Id is a long, so the concatenated condition is always numeric, e.g. ID=42.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return submit(OperatorType.delete);
        }

        /// <summary>
        /// 修改员工的资质认证
        /// </summary>
        /// <param name="Id">主键id</param>
        public int update(string AuthenticationDate, string AuthenticationProjectID, string AuthenticationPeriod, string AuthenticationResults,
            string EvaluationResults, string Id)
        {
            if (AuthenticationDate != null) Parameters.addParameter("@AuthenticationDate", AuthenticationDate);
            if (AuthenticationProjectID != null) Parameters.addParameter("@AuthenticationProjectID", AuthenticationProjectID);
            if (AuthenticationPeriod != null) Parameters.addParameter("@AuthenticationPeriod", AuthenticationPeriod);
            if (AuthenticationResults != null) Parameters.addParameter("@AuthenticationResults", AuthenticationResults);
            if (EvaluationResults != null) Parameters.addParameter("@EvaluationResults", EvaluationResults);
            // Id is parsed first. "42" gives ID=42, a non-numeric string makes Convert.ToInt64
            // throw FormatException, and null converts to 0, giving ID=0.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));

            // The modify operation is submitted with LoggerType.add as its log type, the same as
            // add.
            return submit(OperatorType.modify, LoggerType.add);
        }
    }
}
