/*
 * Stores training appraisal records in Hr_TrainingApprise and reads them back for list and detail
 * pages. getMaxBusinessId reports the highest AppriseID. findA returns the records, limited to the
 * departments listed in the session's ManageDepartmentsID when that list is set, and findApprise
 * loads one record with its layout, charge user and department names into the inherited dataSet.
 * add and update collect column parameters, choosing department or user columns by
 * IsDepartmentTraining, and then call submit. update and delete target one AppriseID through a
 * quoted condition.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using System.Web;

namespace Hr.Training
{
	/// <summary>
	/// 培训评论记录
	/// </summary>
	public class TrainingAppriseSet:COSystemLib.BusinessBase
	{
		public TrainingAppriseSet():base("Hr_TrainingApprise"){}

        /// <summary>
        /// ISNULL(MAX(AppriseID),0) makes an empty table yield 0 instead of NULL, so
        /// Convert.ToInt64 always gets a number; rows with IDs 3 and 9 give 9. The base version is
        /// reached only when the query returns no row.
        /// </summary>
        public override long getMaxBusinessId()
		{
			string strSql = " SELECT ISNULL(MAX(AppriseID),0) AS MaxID FROM "+this.TableName;
			DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
			if(dt!=null && dt.Rows.Count>0)
				return Convert.ToInt64(dt.Rows[0].ItemArray[0]);
				
			else 
				return base.getMaxBusinessId();
			
		}

		#region A进入时数据提取
		/// <summary>
		/// Where 1=1 lets the optional filter below start with And. AttendName holds the department
		/// name for department trainings and the user name otherwise.
		/// </summary>
		public System.Data.DataTable findA(string UserID)
		{
			string strSQL =" "+
				"Select A.*,case when A.IsDepartmentTraining=1 then A.AttendDepartmentName else A.AttendUserName End As AttendName,B.UserName as ChargeUserName From "+this.TableName+" A WITH(NOLOCK) \n"+
				" Left Join System_Users B WITH(NOLOCK) on A.ChargeUserID=B.UserID \n"+ 
				" Where 1=1  \n";

            // The session value is read as a ready comma-separated list and placed unquoted inside
            // IN (...). A record is kept when the charge user's department or its own charge
            // department is in that list. An empty value adds no filter, and a null session entry
            // throws NullReferenceException.
            if (HttpContext.Current.Session["ManageDepartmentsID"].ToString().Length > 0)
			{
				// 查出该用户的权限有那些？
				strSQL+=" And (B.DepartmentID in ("+HttpContext.Current.Session["ManageDepartmentsID"].ToString()+") OR A.ChargeDepartmentID IN("+HttpContext.Current.Session["ManageDepartmentsID"].ToString()+") )\n";
			}

			
			// Most recently updated records come first.
			strSQL+=" Order by A.UpdateDate Desc \n";

			DataTable dt = new DataTable();
			DataSource.Query(strSQL, null, dt);
			return dt;
		}



		/// <summary>
		/// 查询检索出培训信息
		/// </summary>
		/// <param name="AppriseID"></param>
		/// <returns></returns>
		public virtual  COSystemLib.Base.ReturnCode findApprise(string AppriseID)
		{
			// Every join is a left join, so the record is returned even when the layout, charge
			// user or charge department has no match; those name columns are then null.
			string strSQL =" "+
				"Select A.*,B.LayoutName,C.UserName as ChargeUserName,D.DepartmentName As ChargeDepartmentName"+
				" from "+this.TableName+" A WITH(NOLOCK) \n"+
				" Left join Hr_TrainingLayout B WITH(NOLOCK) on A.LayoutID=B.LayoutID \n"+
				" Left Join System_Users C WITH(NOLOCK) on A.ChargeUserID=C.UserID \n"+
				" Left Join System_Department D WITH(NOLOCK) ON A.ChargeDepartmentID=D.DepartmentID "+ 
			    " Where A.AppriseID="+ SqlValue.Quote(AppriseID);
			// The rows go into the inherited dataSet; the caller reads them there, not from the
			// ReturnCode.
			ReturnCode result = DataSource.Query(strSQL, null, dataSet);
			return result;
		}
		#endregion
		
		#region B 数据处理

		/// <summary>
		/// 添加培训评估信息
		/// </summary>
        /// <returns></returns>
        public int add(string AppriseTitle, string LayoutID, string Aim, string Content, string IsDepartmentTraining, string AttendUserID, string AttendUserName, string AttendDepartmentID, string AttendDepartmentName, string LessonID, string LessonName, string TeacherID, string TeacherName, string TrainingType, string BeginDate, string EndDate, string Locale, string ChargeUserID, string ChargeDepartmentID, string UpdateUserID, string UpdateDate, string Remark)
		{
			Parameters.addParameter("@AppriseTitle",AppriseTitle);
			Parameters.addParameter("@LayoutID",LayoutID);
			Parameters.addParameter("@Aim",Aim);
			Parameters.addParameter("@Content",Content);
			// The bit column takes the CStrToInt value, while the branch below tests the raw text,
			// so only the exact string "1" selects the department columns.
			Parameters.addParameter("@IsDepartmentTraining",SqlDbType.Bit,1,PublicFuction.CStrToInt(IsDepartmentTraining));
			// Department trainings record the attending and charge department; otherwise the
			// attending user and charge user are recorded. The other group gets no parameter at
			// all.
			if(IsDepartmentTraining=="1")
			{
				Parameters.addParameter("@AttendDepartmentID",AttendDepartmentID);
				Parameters.addParameter("@AttendDepartmentName",AttendDepartmentName);
                Parameters.addParameter("@ChargeDepartmentID", ChargeDepartmentID);
			}
			else
			{
				Parameters.addParameter("@AttendUserID",AttendUserID);
				Parameters.addParameter("@AttendUserName",AttendUserName);
                Parameters.addParameter("@ChargeUserID", ChargeUserID);
			}
			Parameters.addParameter("@LessonID",LessonID);
			Parameters.addParameter("@LessonName",LessonName);
			Parameters.addParameter("@TeacherID",TeacherID);
			Parameters.addParameter("@TeacherName",TeacherName);
			Parameters.addParameter("@TrainingType",TrainingType);
			// A null or empty date adds no parameter instead of sending blank text.
			if(BeginDate!=null && ! BeginDate.Equals(""))
				Parameters.addParameter("@BeginDate",BeginDate);
			if(EndDate!=null && ! EndDate.Equals(""))
				Parameters.addParameter("@EndDate",EndDate);			
			Parameters.addParameter("@Locale",Locale);			
			Parameters.addParameter("@UpdateUserID",UpdateUserID);
			Parameters.addParameter("@UpdateDate",UpdateDate);
			Parameters.addParameter("@Remark",Remark);
			return submit(BusinessBase.OperatorType.Insert,BusinessBase.LoggerType.Add);
		}

		

		/// <summary>
		/// 更新培训评估信息
		/// </summary>
        /// <returns></returns>
        public int update(string AppriseTitle, string LayoutID, string Aim, string Content, string IsDepartmentTraining, string AttendUserID, string AttendUserName, string AttendDepartmentID, string AttendDepartmentName, string LessonID, string LessonName, string TeacherID, string TeacherName, string TrainingType, string BeginDate, string EndDate, string Locale, string ChargeUserID, string ChargeDepartmentID, string UpdateUserID, string UpdateDate, string Remark, string id)
		{
			// Sets the same columns as add, with the department or user group chosen the same way;
			// the record key is used only as a condition and is never set.
			Parameters.addParameter("@AppriseTitle",AppriseTitle);
			Parameters.addParameter("@LayoutID",LayoutID);
			Parameters.addParameter("@Aim",Aim);
			Parameters.addParameter("@Content",Content);
			Parameters.addParameter("@IsDepartmentTraining",SqlDbType.Bit,1,PublicFuction.CStrToInt(IsDepartmentTraining));
			if(IsDepartmentTraining=="1")
			{
				Parameters.addParameter("@AttendDepartmentID",AttendDepartmentID);
				Parameters.addParameter("@AttendDepartmentName",AttendDepartmentName);
                Parameters.addParameter("@ChargeDepartmentID", ChargeDepartmentID);
			}
			else
			{
				Parameters.addParameter("@AttendUserID",AttendUserID);
				Parameters.addParameter("@AttendUserName",AttendUserName);
                Parameters.addParameter("@ChargeUserID", ChargeUserID);
			}
			Parameters.addParameter("@LessonID",LessonID);
			Parameters.addParameter("@LessonName",LessonName);
			Parameters.addParameter("@TeacherID",TeacherID);
			Parameters.addParameter("@TeacherName",TeacherName);
			Parameters.addParameter("@TrainingType",TrainingType);
			if(BeginDate!=null && ! BeginDate.Equals(""))
				Parameters.addParameter("@BeginDate",BeginDate);
			if(EndDate!=null && ! EndDate.Equals(""))
				Parameters.addParameter("@EndDate",EndDate);			
			Parameters.addParameter("@Locale",Locale);			
			Parameters.addParameter("@UpdateUserID",UpdateUserID);			
			Parameters.addParameter("@UpdateDate",UpdateDate);
			Parameters.addParameter("@Remark",Remark);
			// The id goes into the condition text through Quote; for example 15 becomes
			// AppriseID='15'.
			Parameters.addConditions("AND","AppriseID="+SqlValue.Quote(id));

			return submit(BusinessBase.OperatorType.Update,BusinessBase.LoggerType.Add);
		}

		
		/// <summary>
		/// 删除培训信息
		/// </summary>
		/// <returns></returns>
		public int delete(string Id)
		{
			// Matches by AppriseID through the same quoted condition that update uses.
			Parameters.addConditions("AND","AppriseID="+SqlValue.Quote(Id));
			return submit(BusinessBase.OperatorType.Delete,BusinessBase.LoggerType.Add);
		}
		#endregion
		
	}
}
