/*
 * Keeps employees' training records in HR_UserTraining. add and update collect values into the
 * inherited Parameters collection and call submit; update and delete narrow the target with an ID
 * condition. The three readers build SQL text and fill a new DataTable through DataSource.Query.
 * findByUserID and Query turn coded columns into display names through System_ParamValue lookups.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using COSystemLib.Base;
using COSystemLib;
using COSystemLib.Ado;

namespace HumanResourceLib.Training
{
    /// <summary>
    ///  培训信息
    /// </summary>
    public class UserTraining : BusinessBase
    {
        public UserTraining()
            : base("HR_UserTraining")
        {

        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="departmentID"></param>
        /// <param name="departmentName"></param>
        /// <param name="postID"></param>
        /// <param name="trainingDate"></param>
        /// <param name="trainingCompany"></param>
        /// <param name="trainingType"></param>
        /// <param name="trainingContent"></param>
        /// <param name="trainintResult"></param>
        /// <param name="isCertificate"></param>
        /// <param name="updateDate"></param>
        /// <param name="updateUserID"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public int add(string userID, string departmentID, string departmentName, string postID, string trainingDate, string trainingCompany, string trainingType, string trainingContent, string trainintResult, string isCertificate, string updateDate, string updateUserID, string remark, string BeginDate, string EndDate, string Kind)
        {
            // departmentID, postID and trainingDate are added only when non-null, which leaves
            // those columns out of the insert. Every other argument is added even when null.
            this.Parameters.addParameter("@userID", userID);
            if(departmentID!=null)
            this.Parameters.addParameter("@departmentID", departmentID);
            this.Parameters.addParameter("@departmentName", departmentName);
            if(postID!=null)
            this.Parameters.addParameter("@postID", postID);
            if(trainingDate!=null)
            this.Parameters.addParameter("@trainingDate", trainingDate);
            this.Parameters.addParameter("@trainingCompany", trainingCompany);
            this.Parameters.addParameter("@trainingType", trainingType);
            this.Parameters.addParameter("@trainingContent", trainingContent);
            this.Parameters.addParameter("@trainintResult", trainintResult);
            this.Parameters.addParameter("@isCertificate", isCertificate);
            this.Parameters.addParameter("@remark", remark);

            // The updateDate and updateUserID arguments are not used here. The stamp is always the
            // current time and the logged-in user's ID, both converted to text.
            this.Parameters.addParameter("@updateDate", PublicFuction.CNullToStr(DateTime.Now));
            this.Parameters.addParameter("@updateUserID", PublicFuction.CNullToStr(SystemUsers.UserID));
            this.Parameters.addParameter("@BeginDate", BeginDate);
            this.Parameters.addParameter("@EndDate", EndDate);
            this.Parameters.addParameter("@kind", Kind);

            return this.submit(OperatorType.Insert, LoggerType.none);
        }


        /// <summary>
        /// There is no userID argument, so the record's owner is not changed, and the update stamp
        /// columns are not set either.
        /// </summary>
        public int update(string departmentID, string departmentName, string postID, string trainingDate, string trainingCompany, string trainingType, string trainingContent, string trainintResult, string isCertificate, string updateDate, string updateUserID, string remark, string BeginDate, string EndDate, string Kind, string id)
        {
            if (departmentID != null)
                this.Parameters.addParameter("@departmentID", departmentID);
            this.Parameters.addParameter("@departmentName", departmentName);
            if (postID != null)
                this.Parameters.addParameter("@postID", postID);
            if (trainingDate != null)
                this.Parameters.addParameter("@trainingDate", trainingDate);
            this.Parameters.addParameter("@trainingCompany", trainingCompany);
            this.Parameters.addParameter("@trainingType", trainingType);
            this.Parameters.addParameter("@trainingContent", trainingContent);
            this.Parameters.addParameter("@trainintResult", trainintResult);
            this.Parameters.addParameter("@isCertificate", isCertificate);
            this.Parameters.addParameter("@remark", remark);
            this.Parameters.addParameter("@BeginDate", BeginDate);
            this.Parameters.addParameter("@EndDate", EndDate);
            this.Parameters.addParameter("@kind", Kind);

            // The id is matched as a quoted text literal with apostrophes doubled, rather than
            // being parsed to a number.
            this.Parameters.addConditions("AND", "ID='" + id.Replace("'", "''") + "'");

            return this.submit(OperatorType.Update, LoggerType.none);
        }

        public int delete(string id)
        {
            this.Parameters.addConditions("AND", "ID='" + id.Replace("'", "''") + "'");
            // This is the only write in the class that passes LoggerType.delete instead of
            // LoggerType.none.
            return this.submit(OperatorType.Delete, LoggerType.delete);
        }




        /// <summary>
        /// 查询所有培训
        /// </summary>
        /// <returns></returns>
        public DataTable findA()
        {
            // Returns every training row, with no filter and no ordering.
            string strSql = " select * From HR_UserTraining \n";
            DataTable sourceDt = new DataTable();
            DataSource.Query(strSql, null, sourceDt);
            return sourceDt;
        }


        public DataTable findByUserID(string userid)
        {
            // The left join keeps training rows whose Kind has no matching parameter value;
            // KindName is then null.
            string strSql = " select A.* ,G.ParamValueName AS KindName From HR_UserTraining A \n LEFT JOIN System_ParamValue G ON A.Kind = G.ParamValue AND G.ParamTypeID = '1040051199' \n where UserID= '" + userid.Replace("'", "''") + "'";
            DataTable sourceDt = new DataTable();
            DataSource.Query(strSql, null, sourceDt);
            return sourceDt;
        }

        /// <summary>
        /// Condition is appended after "Where 1=1", so it must be a complete fragment that starts
        /// with its own connector, such as " AND A.Kind='2'". A null or empty Condition returns
        /// every record whose user exists.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string strSql = " SELECT  A.*,B.ParamValueName AS EvaluationName,D.UserName, C.UserName as UpdateUserName,   \n";
            // Workdate is returned as an empty string for users whose IsDifficulty is '-1'.
            strSql += " Case When D.IsDifficulty='-1' Then '' else D.Workdate End Workdate,E.ParamValueName AS  PostName,F.ParamValueName AS  BusinessName, \n";
            strSql += " H.ParamValueName AS IsDifficultyName,D.IsDifficulty, \n";
            strSql += " I.AncestorName,I.DepartmentName,G.ParamValueName AS KindName  \n";
            strSql += " FROM  HR_UserTraining A \n";
            // The inner join drops training records whose UserID has no System_Users row. Every
            // other join is a left join, so a missing lookup only produces a null name.
            strSql += " INNER JOIN System_Users D ON A.UserID = D.UserID \n";
            strSql += " LEFT JOIN System_Users c ON A.UpdateUserID = c.UserID \n";
            strSql += " LEFT JOIN System_ParamValue B ON D.GradeLevel = B.ParamValue AND B.ParamTypeID = '1040051170' \n";
            strSql += " LEFT JOIN System_ParamValue E ON D.Post = E.ParamValue AND E.ParamTypeID = '30' \n";
            strSql += " LEFT JOIN System_ParamValue F ON D.Business = F.ParamValue AND F.ParamTypeID = '10400501' \n";
            strSql += " LEFT JOIN System_ParamValue G ON A.Kind = G.ParamValue AND G.ParamTypeID = '1040051199' \n";
            strSql += " left join system_paramvalue H on D.isDifficulty = H.paramvalue and H.paramtypeid = '31' \n";
            strSql += " LEFT JOIN dbo.System_Department I ON D.DepartmentID=I.DepartmentID \n";
            strSql += " Where 1=1 \n";
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }

            DataTable sourceDt = new DataTable();
            DataSource.Query(strSql, null, sourceDt);
            return sourceDt;

        }


    }
}
