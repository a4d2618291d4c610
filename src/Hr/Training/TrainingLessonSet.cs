/*
 * Manages training lessons in HR_TrainingLesson and the links between lessons and teachers in
 * HR_Training_TeacherLesson. Single-lesson writes (add, update, delete) go through the inherited
 * Parameters collection and submit. Link inserts and deletes build SQL text in which every
 * comma-separated ID piece is first passed through long.TryParse, so each piece becomes either a
 * number or NULL. Query and QueryLesson append a caller's condition after Where 1=1 and sort by
 * creation time. PostChoiceAll lists System_ParamValue rows of type 30, and IsExistFinish reports
 * whether any listed teacher appears in HR_TrainingInfo_Lesson.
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
    public class TrainingLessonSet : BusinessBase
    {
        public TrainingLessonSet()
            : base("HR_TrainingLesson")
        {
        }


        /// <summary>
        /// IsMustStr shows '是' only when IsMust is 1; 0 and NULL both show '否'. Rows come back
        /// newest ID first.
        /// </summary>
        public DataTable findA()//查找所有
        {
            string SqlStr = @" Select A.* ,B.ClassName,
CASE IsMust 
WHEN 1 THEN '是' ELSE '否' 
END AS IsMustStr 
 From HR_TrainingLesson A Left Join HR_TrainingClass B On A.ClassID=B.ClassID Order by ID Desc ";

            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Renames ParamValueID and ParamValueName to PostID and PostName, so callers can bind them
        /// as a post choice list.
        /// </summary>
        public DataTable PostChoiceAll()
        {
            string SqlStr = @" Select ParamValueID as  PostID, ParamValueName as PostName 
 From System_ParamValue  Where ParamTypeID=30";

            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }


        /// <summary>
        /// ISNULL makes an empty table yield one row with 0, so the getMaxBusinessId branch runs
        /// only if the query itself returns no rows.
        /// </summary>
        public Int64 getMaxId()
        {
            string SqlStr = " SELECT ISNULL(MAX(ID),0) AS MaxID FROM " + this.TableName;
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt64(dt.Rows[0].ItemArray[0]);
            }
            else
                return getMaxBusinessId();
        }

        public int add(string LessonID, string LessonName, string ClassID, string IsMust, string LessonScore, string AttendScore, string ExamScore, string LectureScore, string TeacherID, string TeacherName, string Period, string TrainingType, string PostID, string PostName, string DepartmentID, string Remark)
        {
            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@LessonName", LessonName);
            Parameters.addParameter("@ClassID", ClassID);
            // Only the exact string "1" stores a 1 bit; "true", "", or any other text stores 0. A
            // null IsMust throws on Equals.
            if (IsMust.Equals("1"))
            {
                Parameters.addParameter("@IsMust", SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsMust", SqlDbType.Bit, 1, 0);
            }
            Parameters.addParameter("@LessonScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(LessonScore));
            Parameters.addParameter("@AttendScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(AttendScore));
            Parameters.addParameter("@ExamScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(ExamScore));
            Parameters.addParameter("@LectureScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(LectureScore));
            Parameters.addParameter("@TeacherID", TeacherID);
            Parameters.addParameter("@TeacherName", TeacherName);
            Parameters.addParameter("@Period", SqlDbType.Int, 1, PublicFuction.CStrToInt(Period));
            Parameters.addParameter("@TrainingType", TrainingType);
            Parameters.addParameter("@PostID", PostID);
            Parameters.addParameter("@PostName", PostName);
            // DepartmentID is sent as an Int, whereas the layout class stores an empty department
            // as the string "0".
            Parameters.addParameter("@DepartmentID", SqlDbType.Int, 1, PublicFuction.CStrToInt(DepartmentID));
            Parameters.addParameter("@Remark", Remark);
            return submit(OperatorType.Insert, LoggerType.AddLog);
        }

        /// <summary>
        /// Sets the same columns as add, filtered by ID. An unparseable id leaves lessonId at 0, so
        /// the condition becomes ID=0.
        /// </summary>
        public int update(string LessonID, string LessonName, string ClassID, string IsMust, string LessonScore, string AttendScore, string ExamScore, string LectureScore, string TeacherID, string TeacherName, string Period, string TrainingType, string PostID, string PostName, string DepartmentID, string Remark, string id)
        {
            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@LessonName", LessonName);
            Parameters.addParameter("@ClassID", ClassID);
            if (IsMust.Equals("1"))
            {
                Parameters.addParameter("@IsMust", SqlDbType.Bit, 1, 1);
            }
            else
            {
                Parameters.addParameter("@IsMust", SqlDbType.Bit, 1, 0);
            }
            Parameters.addParameter("@LessonScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(LessonScore));
            Parameters.addParameter("@AttendScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(AttendScore));
            Parameters.addParameter("@ExamScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(ExamScore));
            Parameters.addParameter("@LectureScore", SqlDbType.Int, 1, PublicFuction.CStrToInt(LectureScore));
            Parameters.addParameter("@TeacherID", TeacherID);
            Parameters.addParameter("@TeacherName", TeacherName);
            Parameters.addParameter("@Period", SqlDbType.Int, 1, PublicFuction.CStrToInt(Period));
            Parameters.addParameter("@TrainingType", TrainingType);
            Parameters.addParameter("@PostID", PostID);
            Parameters.addParameter("@PostName", PostName);
            Parameters.addParameter("@DepartmentID", SqlDbType.Int, 1, PublicFuction.CStrToInt(DepartmentID));
            Parameters.addParameter("@Remark", Remark);
            long lessonId;
            long.TryParse(id, out lessonId);
            Parameters.addConditions("AND", "ID=" + lessonId);
            return submit(OperatorType.Update, LoggerType.AddLog);
        }

        /// <summary>
        /// Deletes by ID using the same parse-to-0 rule, and passes no LoggerType, unlike add and
        /// update.
        /// </summary>
        public int delete(string Id)
        {
            long lessonId;
            long.TryParse(Id, out lessonId);
            Parameters.addConditions("AND", "ID=" + lessonId);
            return submit(OperatorType.Delete);
        }

        /// <summary>
        /// Lists lesson usage rows from HR_TrainingInfo_Lesson with lesson title, training period,
        /// type name and teacher user name. The type name is matched through C.TrainingType, so it
        /// stays null when no info row joins.
        /// </summary>
        public DataTable Query(string Conditon)
        {
            string SqlStr = @" Select A.* ,B.LessonName,sp.ParamValueName as TrainingTypeName,C.Title,C.TrainingPeriod,su.UserName 
 From HR_TrainingInfo_Lesson A with(nolock)  Left Join HR_TrainingLesson B with(nolock) on B.id=A.LessonID 
 Left Join HR_TrainingInfo C with(nolock) on C.id=A.InfoID 
 Left Join System_Paramvalue sp with(nolock) On sp.ParamTypeID='10405045' and C.TrainingType=sp.ParamValue 
 Left Join System_Users su with(nolock) On su.UserID=A.TeacherID 
 Where 1=1 
";
            if (Conditon != null)
                SqlStr += Conditon;
            SqlStr += @"  Order by A.CreateTime ";
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Builds one insert per comma piece and sends them as a single batch. A non-numeric piece
        /// becomes NULL, so "3,4," yields inserts for 3, 4 and NULL. Every row gets the same
        /// TeacherID and the current SystemUsers.UserID as creator. A null LessonID throws on
        /// Split.
        /// </summary>
        public ReturnCode InsertLseeon(string LessonID,long TeacherID)
        {
            ParameterList plist = new ParameterList();
            ReturnCode rsEx = new ReturnCode();
            string[] lessonid = LessonID.Split(',');
            string recStrSql = "";
            for(int i=0;i<lessonid.Length;i++)
            {
                long lessonValue;
                string lessonSql = long.TryParse(lessonid[i], out lessonValue) ? lessonValue.ToString() : "NULL";
                recStrSql+= @"insert into HR_Training_TeacherLesson(LessonID,TeacherID,CreateUserID,CreateTime) values ("+lessonSql+","+TeacherID+","+SystemUsers.UserID+@",getdate()) 
";

            }
            DataTable dt = new DataTable();
            ReturnCode returnMes = DataSource.Query(recStrSql, null, dt);
            return returnMes;
            
        }

        /// <summary>
        /// Each piece is normalized to a number or NULL, so "5,x" becomes "in (5,NULL)" and removes
        /// only link 5. A null ID gives "in (NULL)", which matches nothing. The TeacherID clause
        /// limits deletion to that teacher's links.
        /// </summary>
        public ReturnCode DelLseeon(string ID, long TeacherID)
        {
            ParameterList plist = new ParameterList();
            ReturnCode rsEx = new ReturnCode();
            string[] ids = (ID ?? "").Split(',');
            for (int i = 0; i < ids.Length; i++)
            {
                long idValue;
                ids[i] = long.TryParse(ids[i], out idValue) ? idValue.ToString() : "NULL";
            }
            string recStrSql = "Delete from HR_Training_TeacherLesson where ID in ("+string.Join(",", ids)+") and TeacherID="+TeacherID+" \n";
            DataTable dt = new DataTable();
            ReturnCode returnMes = DataSource.Query(recStrSql, null, dt);
           
            return returnMes;

        }

        /// <summary>
        /// Normalizes the comma list as DelLseeon does and returns true if at least one
        /// HR_TrainingInfo_Lesson row uses any listed teacher. A null or wholly non-numeric list
        /// yields "in (NULL)" and returns false.
        /// </summary>
        public Boolean IsExistFinish(string TeacherID)
        {
            ParameterList plist = new ParameterList();
            ReturnCode rsEx = new ReturnCode();
            string[] teacherIds = (TeacherID ?? "").Split(',');
            for (int i = 0; i < teacherIds.Length; i++)
            {
                long idValue;
                teacherIds[i] = long.TryParse(teacherIds[i], out idValue) ? idValue.ToString() : "NULL";
            }
            string recStrSql = "select 1 from HR_TrainingInfo_Lesson where TeacherID in (" + string.Join(",", teacherIds) + ") \n";
            DataTable dt = new DataTable();
            ReturnCode returnMes = DataSource.Query(recStrSql, null, dt);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Lists teacher-lesson link rows with the linked lesson's columns, class name and creator
        /// name. A.Id is the link key that DelLseeon deletes by, not the lesson ID.
        /// </summary>
        public DataTable QueryLesson(string Conditon)
        {
            string SqlStr = @" select A.Id,B.*,TC.ClassName,A.CreateTime,s.UserName CreateUserName From HR_Training_TeacherLesson A with(nolock) 
 Left Join HR_TrainingLesson B with(nolock) on A.LessonID=B.ID
 Left Join HR_TrainingClass TC with(nolock) on TC.ClassID=B.ClassID
 Left Join System_Users s with(nolock) on s.UserID=A.CreateUserID
 Where 1=1 
";
            if (Conditon != null)
                SqlStr += Conditon;
            SqlStr += @"  Order by A.CreateTime ";
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }


    }
}
