/*
 * Maintains the seniority pay bands in HR_WorkLength through BusinessBase. add and update queue
 * named parameters on this.Parameters, update and delete add an ID condition, and submit carries
 * out the requested operation and returns its int result.
 */
using System.Data;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Salary
{
	/// <summary>
	/// 工龄工资设置
	/// </summary>
	public class WorkLength:BusinessBase
	{
		public WorkLength():base("HR_WorkLength")
		{
			
		}
		#region 查询所有数据
		public DataTable findAll()
		{
			// Reads every row of the table bound in the constructor.
			string strSql=" SELECT * FROM "+this.TableName;
			DataTable Dt=new DataTable();
			DataSource.Query(strSql,null,Dt);
			return Dt;
		}
		#endregion

		#region 增加
		public int add(string beginWorkLength,string endWorkLength,string workMoney,string summary)
		{
			this.Parameters.addParameter("@beginWorkLength",beginWorkLength);
			this.Parameters.addParameter("@endWorkLength",endWorkLength);
			this.Parameters.addParameter("@workMoney",workMoney);
			this.Parameters.addParameter("@summary",summary);
			return this.submit(BusinessBase.OperatorType.Add,BusinessBase.LoggerType.OFF);
		}
		#endregion

		#region 修改
		public int update(string beginWorkLength,string endWorkLength,string workMoney,string summary,string id)
		{
			// Converted to Int64 first, so only digits enter the ID= condition text.
			id=PublicFuction.CNullToInt64(id).ToString();
			this.Parameters.addParameter("@beginWorkLength",beginWorkLength);
			this.Parameters.addParameter("@endWorkLength",endWorkLength);
			this.Parameters.addParameter("@workMoney",workMoney);
			this.Parameters.addParameter("@summary",summary);
			this.Parameters.addConditions("AND","ID="+id);
			return this.submit(BusinessBase.OperatorType.Modify,BusinessBase.LoggerType.OFF);
		}
		#endregion

		#region 删除
		public int delete(string Id)
		{
			Id=PublicFuction.CNullToInt64(Id).ToString();
			this.Parameters.addConditions("AND","ID="+Id);
			// Unlike add and update, this submit call passes no LoggerType argument.
			return this.submit(BusinessBase.OperatorType.Delete);
		}
		#endregion

	
	}
}
