/*
 * Reads and writes training assessment rows for an appraisal. selectTempAssess pairs every
 * requested lesson with every requested user in a temp table. It then left-joins lesson limits,
 * user names and any stored assessment, so pairs not yet assessed still come back, with empty
 * score columns and a null ID. add, update and delete load values or conditions into the inherited
 * Parameters collection and then call submit with the matching operation.
 */
using System.Data;
using System.Data.SqlTypes;
using COSystemLib.Base;
using COSystemLib;

namespace Hr.Training
{
    public class TrainingUserAssessSet : BusinessBase
    {
        public TrainingUserAssessSet()
            : base("Hr_TrainingUserAssess")
        {

        }



        /// <summary>
        /// 查询培训人员考核信息
        /// </summary>
        /// <param name="AppriseID"></param>
        /// <param name="LessonID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public DataTable selectTempAssess(string AppriseID,string LessonID, string UserID)
        {
            // The temp table is created, filled, queried and dropped inside this one SQL string,
            // so all four parts must stay in the same batch.
            string strSql = @"CREATE TABLE  #Hr_TrainingUserAssess( 
	AppriseID bigint not null, 
	LessonID varchar(50) not null,	
	UserID	bigint not null	
)
";
            string[] aryLessonID = LessonID.Split(',');
            string[] aryUserID = UserID.Split(',');

            // Every lesson is paired with every user. For example, LessonID "L1,L2" and UserID
            // "5,6" give four insert statements, all under the same AppriseID.
            for (int i = 0; i < aryLessonID.Length; i++)
            {               
                for (int j = 0; j < aryUserID.Length; j++)
                {
                    // AppriseID and each user ID go through long.Parse, so a non-numeric entry
                    // throws FormatException before any SQL runs. An empty UserID splits to one
                    // empty item and also throws. Lesson IDs are text, so their apostrophes are
                    // doubled inside the quoted literal.
                    strSql += "insert into #Hr_TrainingUserAssess values(" + long.Parse(AppriseID) + ",'" + aryLessonID[i].Replace("'", "''") + "'," + long.Parse(aryUserID[j]) + ") \n";

                }
            }

            // MaxAttendScore and MaxAssessScore are the lesson's own limits, while D's columns are
            // the stored results. D.ID is null when no assessment exists yet for that appraisal,
            // user and lesson.
            strSql += @" Select A.*,B.LessonName,B.AttendScore as MaxAttendScore,B.ExamScore as MaxAssessScore,B.Period , C.UserName ,D.AttendCase,D.AttendScore,D.AssessScore,D.Remark ,D.ID 
 from #Hr_TrainingUserAssess A WITH(NOLOCK) Left Join HR_TrainingLesson B WITH(NOLOCK) on A.LessonID=B.LessonID 
 Left Join System_Users C WITH(NOLOCK) on A.UserID=C.UserID 
 Left Join Hr_TrainingUserAssess D on (A.AppriseID=D.AppriseID And A.UserID=D.UserID And A.LessonID=D.LessonID ) 
 ";
            strSql += " drop table #Hr_TrainingUserAssess \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="AppriseID"></param>
        /// <param name="UserID"></param>
        /// <param name="LessonID"></param>
        /// <param name="AttendCase"></param>
        /// <param name="LessonScore"></param>
        /// <param name="AttendScore"></param>
        /// <param name="AssessScore"></param>
        /// <param name="AssessUserID"></param>
        /// <param name="AssessDate"></param>
        /// <param name="Remark"></param>
        /// <returns></returns>
        public int add(string AppriseID, string UserID, string LessonID, string AttendCase, string LessonScore, string AttendScore, string AssessScore, string AssessUserID, string AssessDate, string Remark)
        {
            this.Parameters.addParameter("@AppriseID", AppriseID);
            this.Parameters.addParameter("@UserID", UserID);
            this.Parameters.addParameter("@LessonID", LessonID);
            this.Parameters.addParameter("@AttendCase", AttendCase);
            this.Parameters.addParameter("@LessonScore", LessonScore);
            this.Parameters.addParameter("@AttendScore", AttendScore);
            this.Parameters.addParameter("@AssessScore", AssessScore);
            this.Parameters.addParameter("@AssessUserID", AssessUserID);
            this.Parameters.addParameter("@AssessDate", AssessDate);
            this.Parameters.addParameter("@Remark", Remark);

            // Every argument is added as a parameter, including nulls, before the insert is
            // submitted without logging.
            return this.submit(OperatorType.Insert, LoggerType.none);
        }

        public int update(string AppriseID, string UserID, string LessonID, string AttendCase, string LessonScore, string AttendScore, string AssessScore, string AssessUserID, string AssessDate, string Remark,string id)
        {
            this.Parameters.addParameter("@AppriseID", AppriseID);
            this.Parameters.addParameter("@UserID", UserID);
            this.Parameters.addParameter("@LessonID", LessonID);
            this.Parameters.addParameter("@AttendCase", AttendCase);
            this.Parameters.addParameter("@LessonScore", LessonScore);
            this.Parameters.addParameter("@AttendScore", AttendScore);
            this.Parameters.addParameter("@AssessScore", AssessScore);
            this.Parameters.addParameter("@AssessUserID", AssessUserID);
            this.Parameters.addParameter("@AssessDate", AssessDate);
            this.Parameters.addParameter("@Remark", Remark);
            // The row ID is parsed to long before it is written into the condition text, so a
            // non-numeric id throws instead of reaching SQL.
            this.Parameters.addConditions("AND", "ID=" + long.Parse(id));
            return this.submit(OperatorType.Update, LoggerType.none);
        }

        public int delete(string ID)
        {
            // Despite the argument name, the condition filters on AppriseID, so the delete targets
            // every assessment row under that appraisal rather than one row.
            this.Parameters.addConditions("AND", "AppriseID=" + long.Parse(ID));

            return this.submit(OperatorType.Delete, LoggerType.none);
        }
        
        
        
    }
}
