/*
 * Builds the scoring grid for teacher-lesson pairs within one appraisal and saves scores in
 * HR_TrainingTeacherAssess. selectTempAssess sends one batch that creates a temp table, inserts
 * one row per pair, and then reads those rows. The read left-joins lesson, teacher and any stored
 * assessment with the same AppriseID, TeacherID and LessonID, so unscored pairs still appear with
 * null scores. The same batch then drops the table. add and update fill the inherited Parameters
 * and call submit, and delete clears a whole appraisal.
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
    public class TrainingTeacherAssessSet : BusinessBase
    {
        public TrainingTeacherAssessSet()
            : base("HR_TrainingTeacherAssess")
        {
        }

        /// <summary>
        /// LessonID and TeacherID are parallel comma lists paired by index. A TeacherID list
        /// shorter than LessonID throws IndexOutOfRangeException, and extra teacher entries are
        /// ignored. An unparseable AppriseID becomes 0.
        /// </summary>
        public DataTable selectTempAssess(string AppriseID, string LessonID, string TeacherID)
        {
            string SqlStr = @"CREATE TABLE  #Hr_TrainingTeacherAssess(
	AppriseID bigint not null,
	LessonID varchar (50) not null,	
	TeacherID bigint not null	
)
";
            string[] LesIDS, TeacherIDS;
            LesIDS = LessonID.Split(',');
            TeacherIDS = TeacherID.Split(',');
            long appriseValue;
            long.TryParse(AppriseID, out appriseValue);
            for(int i=0;i<LesIDS.Length ; i++)
            {
                long lessonValue, teacherValue;
                // Lesson IDs stay text, quoted with doubled apostrophes, because the temp column
                // is varchar and is joined to HR_TrainingLesson.LessonID rather than ID. A
                // non-numeric teacher piece becomes NULL, which the not null TeacherID column
                // rejects.
                string lessonSql = "'" + LesIDS[i].Replace("'", "''") + "'";
                string teacherSql = long.TryParse(TeacherIDS[i], out teacherValue) ? teacherValue.ToString() : "NULL";
                SqlStr += "insert into #Hr_TrainingTeacherAssess values(" + appriseValue + "," + lessonSql + "," + teacherSql + ") \n";
            }

            // MaxLessonScore is the lesson's configured score, while D.LessonScore and D.ID come
            // from any saved assessment; D.ID is the value update expects as id.
            SqlStr += @" Select A.*,B.LessonName,B.LessonScore as MaxLessonScore, C.TeacherName ,D.LessonScore,D.Remark ,D.ID 
 from #Hr_TrainingTeacherAssess A Left Join HR_TrainingLesson B on A.LessonID=B.LessonID 
 Left Join Hr_TrainingTeacher C on A.TeacherID=C.TeacherID 
 Left Join Hr_TrainingTeacherAssess D on (A.AppriseID=D.AppriseID And A.TeacherID=D.TeacherID And A.LessonID=D.LessonID ) 
 ";

            // The drop is part of the same batch, so the temp table does not outlast this call.
            SqlStr += " drop table #Hr_TrainingTeacherAssess \n";

            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// All values are passed as received strings with no conversion.
        /// </summary>
        public int add(string AppriseID, string TeacherID, string LessonID, string LessonScore, string AssessScore, string AssessUserID, string AssessDate, string Remark)
        {
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@TeacherID", TeacherID);
            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@LessonScore", LessonScore);
            Parameters.addParameter("@AssessScore", AssessScore);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
            Parameters.addParameter("@Remark", Remark);
            return submit(OperatorType.Insert, LoggerType.AddLog);
        }

        /// <summary>
        /// Filters by the assessment row ID; an unparseable id becomes 0, giving ID=0.
        /// </summary>
        public int update(string AppriseID, string TeacherID, string LessonID, string LessonScore, string AssessScore, string AssessUserID, string AssessDate, string Remark, string id)
        {
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@TeacherID", TeacherID);
            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@LessonScore", LessonScore);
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
        /// Despite the parameter name, this matches AppriseID, so it removes every assessment of
        /// that appraisal, not one row.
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
