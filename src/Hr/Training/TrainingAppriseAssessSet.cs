/*
 * Stores the assessment written for a training appraisal in HR_TrainingAppriseAssess, one set of
 * rows per AppriseID. findAppriseAssess loads the rows for one appraisal, with the charge user's
 * name, into the inherited dataSet. IsAssess only reports whether such a row exists. add, update
 * and delete fill the inherited Parameters and then call submit; update and delete pick their rows
 * by a quoted AppriseID condition.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
namespace Hr.Training
{
	/// <summary>
	/// 培训评论记录
	/// </summary>
	public class TrainingAppriseAssessSet:COSystemLib.BusinessBase
	{
		/// <summary>
		/// Binds this set to the assessment table by name; add, update and delete below name no
		/// table of their own.
		/// </summary>
		public TrainingAppriseAssessSet():base("HR_TrainingAppriseAssess"){}
		#region A进入时数据提取
		/// <summary>
		/// The rows land in the inherited dataSet, so the result is read from there; the ReturnCode
		/// only reports the outcome. The left join keeps a row even when ChargeUserID matches no
		/// user, leaving ChargeUserName null.
		/// </summary>
		public virtual  COSystemLib.Base.ReturnCode findAppriseAssess(string AppriseID)
		{
			// SqlValue.Quote doubles any single quote and wraps the value, so the ID is compared
			// as a string literal; for example 12 becomes '12'.
			string strSQL =" "+
				"Select A.*,C.UserName as ChargeUserName from Hr_TrainingAppriseAssess  A WITH(NOLOCK) \n"+
				" Left Join System_Users C WITH(NOLOCK) on A.ChargeUserID=C.UserID \n"+
				" Where A.AppriseID="+ SqlValue.Quote(AppriseID);
			ReturnCode result = DataSource.Query(strSQL, null, dataSet);
			return result;
		}

        #region 判断是否有数据
        /// <summary>
        /// Top 1 limits the probe to a single row. The query's ReturnCode is not checked; only the
        /// row count decides the answer.
        /// </summary>
        public bool IsAssess(string AppriseID)
		{
			string strSQL =" "+
				"Select Top 1 * From Hr_TrainingAppriseAssess WITH(NOLOCK) "+
				" Where AppriseID="+ SqlValue.Quote(AppriseID) +" ";
			System.Data.DataTable dt = new DataTable();
			DataSource.Query(strSQL, null, dt);
			if(dt.Rows.Count > 0)
			{
				return true;
			}
            else
			{
				return false;
			}
		}
        #endregion
		#endregion
		
		#region B 数据处理

		/// <summary>
        /// 添加对培训的评估表
		/// </summary>
		/// <returns></returns>
        public int add(string AppriseID, string BeginDate, string EndDate, string AttendUserID, string AttendUserName, string LessonID, string LessonName, string Locale, string ChargeUserID, string AssessUserID, string AssessDate, string Overview, string UpdateDate, string Remark)
		{
            // AppriseID is written as a column value, so the assessment row shares its key with
            // its appraisal; update and delete find it by that same column.
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@AttendUserID", AttendUserID);
            Parameters.addParameter("@AttendUserName", AttendUserName);
            // A null or empty date adds no parameter at all instead of sending blank text.
            if (BeginDate != null && !BeginDate.Equals(""))
                Parameters.addParameter("@BeginDate", BeginDate);
            if (EndDate != null && !EndDate.Equals(""))
                Parameters.addParameter("@EndDate", EndDate);
			Parameters.addParameter("@Overview",Overview);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
			Parameters.addParameter("@UpdateDate",UpdateDate);
			Parameters.addParameter("@Remark",Remark);
			return submit(BusinessBase.OperatorType.Insert,BusinessBase.LoggerType.Add);
		}

		/// <summary>
        /// 更新对培训的评估表
		/// </summary>
		/// <returns></returns>
        public int update(string AppriseID, string BeginDate, string EndDate, string AttendUserID, string AttendUserName, string LessonID, string LessonName, string Locale, string ChargeUserID, string AssessUserID, string AssessDate, string Overview, string UpdateDate, string Remark)
		{
            // AppriseID is not a set column here; it only selects the row through the condition
            // below, so the key itself is never changed.
            Parameters.addParameter("@AttendUserID", AttendUserID);
            Parameters.addParameter("@AttendUserName", AttendUserName);
            if (BeginDate != null && !BeginDate.Equals(""))
                Parameters.addParameter("@BeginDate", BeginDate);
            if (EndDate != null && !EndDate.Equals(""))
                Parameters.addParameter("@EndDate", EndDate);
            Parameters.addParameter("@Overview", Overview);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
			Parameters.addParameter("@UpdateDate",UpdateDate);
			Parameters.addParameter("@Remark",Remark);
			// The key goes into the condition text through Quote rather than as a parameter; for
			// example AppriseID 7 gives AppriseID='7'.
			Parameters.addConditions("AND","AppriseID="+SqlValue.Quote(AppriseID));
			return submit(BusinessBase.OperatorType.Update,BusinessBase.LoggerType.Add);
		}

		
		/// <summary>
        /// 删除对培训的评估表
		/// </summary>
		/// <returns></returns>
		public int delete(string Id)
		{
			// Id is matched against AppriseID, so every assessment row of that appraisal matches,
			// not one row by its own id.
			Parameters.addConditions("AND","AppriseID="+SqlValue.Quote(Id) );
			return submit(BusinessBase.OperatorType.Delete,BusinessBase.LoggerType.Add);
		}
		#endregion
		
	}
}
