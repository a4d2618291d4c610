/*
 * Builds the scoring grid in which one charge user rates several users under an appraisal, and
 * stores scores in HR_TrainingUserAssessAnti. selectTempAssess sends one batch that creates a temp
 * table, inserts one row per user, and then reads those rows. The read left-joins System_Users
 * twice for names, plus any saved assessment with the same AppriseID, UserID and ChargeUserID, so
 * unscored users still appear. The same batch then drops the table. add and update go through
 * Parameters and submit, and delete clears a whole appraisal.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using Newtonsoft.Json;


namespace Hr.Training
{
    public class TrainingUserAssessAntiSet : BusinessBase
    {
        public TrainingUserAssessAntiSet()
            : base("HR_TrainingUserAssessAnti")
        {
        }

        /// <summary>
        /// AppriseID and ChargeUserID each parse to a single value, or 0 on failure, and are
        /// repeated on every row. Only UserID is split on commas.
        /// </summary>
        public DataTable selectTempAssess(string AppriseID, string ChargeUserID, string UserID)
        {
            string SqlStr = @"CREATE TABLE  #Hr_TrainingUserAssessAnti(
	AppriseID bigint not null,
	ChargeUserID bigint not null,	
	UserID	bigint not null	
)
";
           
            string[] UserIDS;
           
            UserIDS = UserID.Split(',');
            long appriseValue, chargeUserValue;
            long.TryParse(AppriseID, out appriseValue);
            long.TryParse(ChargeUserID, out chargeUserValue);
           
            for (int i = 0; i < UserIDS.Length; i++)
            {
                long userValue;
                // A non-numeric user piece becomes NULL, which the temp table's not null UserID
                // column rejects. A null UserID throws on Split.
                string userSql = long.TryParse(UserIDS[i], out userValue) ? userValue.ToString() : "NULL";
                SqlStr += "insert into #Hr_TrainingUserAssessAnti values(" + appriseValue + "," + chargeUserValue + "," + userSql + ") \n";
            }

            // D.AssessScore, D.Remark and D.ID are null for users without a saved row; D.ID is the
            // value update expects as id.
            SqlStr += @" Select A.*,B.UserName As ChargeUserName, C.UserName,D.AssessScore,D.Remark ,D.ID 
 from #Hr_TrainingUserAssessAnti A Left Join System_Users B on A.ChargeUserID=B.UserID 
 Left Join System_Users C on A.UserID=C.UserID 
 Left Join Hr_TrainingUserAssessAnti D on (A.AppriseID=D.AppriseID And A.UserID=D.UserID And A.ChargeUserID=D.ChargeUserID ) 
 ";

            // Dropping within the batch keeps the temp table from outlasting the call.
            SqlStr += " drop table #Hr_TrainingUserAssessAnti \n";

            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Values are passed as the received strings with no conversion.
        /// </summary>
        public int add(string AppriseID, string UserID, string ChargeUserID, string AssessScore, string AssessUserID, string AssessDate, string Remark)
        {
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@UserID", UserID);
            Parameters.addParameter("@ChargeUserID", ChargeUserID);
            Parameters.addParameter("@AssessScore", AssessScore);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
            Parameters.addParameter("@Remark", Remark);
            return submit(OperatorType.Insert, LoggerType.AddLog);
        }

        /// <summary>
        /// An unparseable id becomes 0, so the condition is ID=0.
        /// </summary>
        public int update(string AppriseID, string UserID, string ChargeUserID, string AssessScore, string AssessUserID, string AssessDate, string Remark, string id)
        {
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@UserID", UserID);
            Parameters.addParameter("@ChargeUserID", ChargeUserID);
            Parameters.addParameter("@AssessScore", AssessScore);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
            Parameters.addParameter("@Remark", Remark);
            long assessId;
            long.TryParse(id, out assessId);
            Parameters.addConditions("AND", "ID=" + assessId);
            return submit(OperatorType.Update, LoggerType.AddLog);
        }

        /// <summary>
        /// The parameter is matched against AppriseID, so every assessment of that appraisal is
        /// deleted.
        /// </summary>
        public int delete(string ID)
        {
            long appriseId;
            long.TryParse(ID, out appriseId);
            Parameters.addConditions("AND", "AppriseID=" + appriseId);
            return submit(OperatorType.Delete, LoggerType.AddLog);
        }
    }
}
