/*
 * Builds department score sheets for one appraisal and stores each department's score in
 * HR_TrainingDepartmentAssessAnti. selectTempAssess makes one temporary row for each department in
 * a comma-separated list, all sharing the appraisal and charge department. It then left-joins the
 * stored scores, so departments not yet scored come back with empty score columns. add and update
 * write single rows through submit; update targets one row by ID, while delete targets every row
 * of an appraisal.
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
	public class TrainingDepartmentAssessAntiSet:COSystemLib.BusinessBase
	{
		public TrainingDepartmentAssessAntiSet():base("HR_TrainingDepartmentAssessAnti"){}
		#region A进入时数据提取
		public System.Data.DataTable selectTempAssess(string AppriseID,string ChargeDepartmentID,string DepartmentID)
		{
			string strSQL =" "+
				"CREATE TABLE  #Hr_TrainingDepartmentAssessAnti( \n"+
				"	AppriseID bigint not null, \n"+
				"	ChargeDepartmentID varchar (50) not null,	\n"+
				"	DepartmentID	varchar (50) not null	\n"+
				")\n";
			
			// Single quotes are removed before splitting, so a list like '3','8' becomes 3 and 8;
			// each piece is then put in quotes by hand below.
			string[] DepartmentIDArray= DepartmentID.Replace("'","").Split(',');
			
			for(int i=0;i<DepartmentIDArray.Length;i++)
			{
				// Writes one insert per department; AppriseID 12, charge department 4 and list 3,8
				// give the rows (12,4,3) and (12,4,8).
				strSQL+="insert into #Hr_TrainingDepartmentAssessAnti values("+SqlValue.Quote(AppriseID)+",'"+ChargeDepartmentID.Replace("'","")+"','"+DepartmentIDArray[i]+"') \n";
			}

			// The join on appraisal, department and charge department pairs each sheet row with a
			// stored score. D.ID and the score columns are null for departments not yet scored.
			strSQL+=" Select A.*,B.DepartmentName As ChargeDepartmentName, C.DepartmentName,D.AssessScore,D.Remark ,D.ID \n"+
					" from #Hr_TrainingDepartmentAssessAnti A Left Join System_Department B on A.ChargeDepartmentID=B.DepartmentID \n"+
					" Left Join System_Department C on A.DepartmentID=C.DepartmentID \n"+
					" Left Join Hr_TrainingDepartmentAssessAnti D on (A.AppriseID=D.AppriseID And A.DepartmentID=D.DepartmentID And A.ChargeDepartmentID=D.ChargeDepartmentID ) \n "+
				" ";
			strSQL+=" drop table #Hr_TrainingDepartmentAssessAnti \n";
		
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
        public int add(string AppriseID, string DepartmentID, string ChargeDepartmentID, string AssessScore, string AssessUserID, string AssessDate, string Remark)
		{
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@DepartmentID", DepartmentID);
            Parameters.addParameter("@ChargeDepartmentID", ChargeDepartmentID);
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
        public int update(string AppriseID, string DepartmentID, string ChargeDepartmentID, string AssessScore, string AssessUserID, string AssessDate, string Remark, string id)
		{
            Parameters.addParameter("@AppriseID", AppriseID);
            Parameters.addParameter("@DepartmentID", DepartmentID);
            Parameters.addParameter("@ChargeDepartmentID", ChargeDepartmentID);
            Parameters.addParameter("@AssessScore", AssessScore);
            Parameters.addParameter("@AssessUserID", AssessUserID);
            Parameters.addParameter("@AssessDate", AssessDate);
			Parameters.addParameter("@Remark",Remark);
			// update selects one row by its own ID, while delete below selects by AppriseID.
			Parameters.addConditions("AND","ID="+SqlValue.Quote(id));
			return submit(BusinessBase.OperatorType.Update,BusinessBase.LoggerType.Add);
		}

		
		/// <summary>
		/// 删除评论部门清单
		/// </summary>
		/// <returns></returns>
		public int delete(string ID)
		{
			// The argument is compared with AppriseID, so every department score of that appraisal
			// matches.
			Parameters.addConditions("AND","AppriseID="+SqlValue.Quote(ID) );
			return submit(BusinessBase.OperatorType.Delete,BusinessBase.LoggerType.Add);
		}
		#endregion

	}
}
