/*
 * Builds lesson-by-department score sheets for one appraisal and stores the scores in
 * Hr_TrainingDepartmentAssess. selectTempAssess crosses a comma-separated lesson list with a
 * department list in a temporary table. It then left-joins lesson limits, department names and any
 * stored score, so pairs not yet scored come back with null score columns. add and update write
 * one score row each, with update keyed by ID, while delete removes every row of an appraisal.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
namespace Hr.Training
{
	/// <summary>
	/// 培训评论部门记录
	/// </summary>
	public class TrainingDepartmentAssessSet:COSystemLib.BusinessBase
	{
		public TrainingDepartmentAssessSet():base("Hr_TrainingDepartmentAssess"){}
		#region A进入时数据提取
		public System.Data.DataTable selectTempAssess(string AppriseID,string LessonID,string DepartmentID)
		{
			
			string strSQL =" "+
				"CREATE TABLE  #Hr_TrainingDepartmentAssess( \n"+
				"	AppriseID bigint not null, \n"+
				"	LessonID varchar(50) not null,	\n"+
				"	DepartmentID	varchar (50) not null	\n"+
				")\n";

			// Lesson IDs are split as given and quoted through SqlValue.Quote. Department IDs have
			// their single quotes removed first and are quoted by hand.
			string[] LessonIDArray= LessonID.Split(',');

			string[] DepartmentIDArray= DepartmentID.Replace("'","").Split(',');
			
			// Cross product: every lesson is paired with every department, so lessons 1,2 and
			// departments 3,8 give four rows.
			for(int i=0;i<LessonIDArray.Length;i++)
			{
				for(int j=0;j<DepartmentIDArray.Length;j++)
				{
					strSQL+="insert into #Hr_TrainingDepartmentAssess values("+SqlValue.Quote(AppriseID)+","+SqlValue.Quote(LessonIDArray[i])+",'"+DepartmentIDArray[j]+"') \n";
				}
			}

			// MaxAttendScore and MaxAssessScore are the lesson's AttendScore and ExamScore, shown
			// next to the stored AssessScore. The three-key join finds an existing score, and D.ID
			// is null when there is none.
			strSQL+=" Select A.*,B.LessonName,B.AttendScore as MaxAttendScore,B.ExamScore as MaxAssessScore,B.Period , C.DepartmentName ,D.AssessScore,D.AttendCase,D.Remark ,D.ID \n"+
					" from #Hr_TrainingDepartmentAssess A Left Join HR_TrainingLesson B on A.LessonID=B.LessonID \n"+ 
					" Left Join System_Department C on A.DepartmentID=C.DepartmentID \n"+
					" Left Join Hr_TrainingDepartmentAssess D on (A.AppriseID=D.AppriseID And A.DepartmentID=D.DepartmentID And A.LessonID=D.LessonID ) \n "+
				" ";
			strSQL+=" drop table #Hr_TrainingDepartmentAssess \n";
			
			DataTable dt = new DataTable();
			DataSource.Query(strSQL, null, dt);
			return dt;
		}
		#endregion
		
		#region B 观察内容部门 数据处理
		/// <summary>
		/// 添加评论部门清单
		/// </summary>
		/// <returns></returns>
        public int add(string AppriseID, string DepartmentID, string LessonID, string AttendCase, string AssessScore, string AssessUserID, string AssessDate, string Remark)
		{
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@DepartmentID", DepartmentID);
            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@AttendCase", AttendCase);
            Parameters.addParameter("@AssessScore", AssessScore);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
			Parameters.addParameter("@Remark",Remark);
			return submit(BusinessBase.OperatorType.Insert,BusinessBase.LoggerType.Add);
		}

		/// <summary>
		/// 更新评论部门清单
		/// </summary>
		/// <returns></returns>
        public int update(string AppriseID, string DepartmentID, string LessonID, string AttendCase, string AssessScore, string AssessUserID, string AssessDate, string Remark, string id)
		{
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@DepartmentID", DepartmentID);
            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@AttendCase", AttendCase);
            Parameters.addParameter("@AssessScore", AssessScore);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
			Parameters.addParameter("@Remark",Remark);
			// update targets one row by its ID; delete below targets AppriseID instead.
			Parameters.addConditions("AND","ID="+SqlValue.Quote(id));
			return submit(BusinessBase.OperatorType.Update,BusinessBase.LoggerType.Add);
		}

		
		/// <summary>
		/// 删除评论部门清单
		/// </summary>
		/// <returns></returns>
		public int delete(string ID)
		{
			// Every lesson-department score of the appraisal matches this condition.
			Parameters.addConditions("AND","AppriseID="+SqlValue.Quote(ID) );
			return submit(BusinessBase.OperatorType.Delete,BusinessBase.LoggerType.Add);
		}
		#endregion

	}
}
