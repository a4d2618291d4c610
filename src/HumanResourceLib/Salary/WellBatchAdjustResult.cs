/*
 * Reads and clears the staged rows of a batch welfare-base adjustment in HR_SalaryUserWellFill,
 * keyed by a workflow TaskID and an import GUID. Save writes one Hashtable as a row of
 * HR_SalaryUserWellFillTemp. SaveAll runs HR_SalaryUserWellAdjustResult_Save with the current
 * user, TaskID and GUID and returns its table. The queries list item rows, the distinct items
 * used, or one line per person by grouping the person columns, with paged forms built on
 * Query_Page.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Salary
{
	/// <summary>
	/// 福利基数批量调整结果
	/// </summary>
	public class WellBatchAdjustResult:BusinessBase
	{
		/// <summary>
		/// Gives BusinessBase HR_SalaryUserWellFill as the table name; the queries below name their
		/// tables directly.
		/// </summary>
		public WellBatchAdjustResult():base("HR_SalaryUserWellFill")
		{
			
		}

		private static string EscapeSql(string value)
		{
			return value==null?null:value.Replace("'","''");
		}

		#region 根据任务编号和GUID查询
		public DataTable Query(string TaskID,string GUID)
		{
			TaskID=EscapeSql(TaskID);
			GUID=EscapeSql(GUID);
			DataTable Dt=new DataTable();
			string strSql="select A.*,B.WellName from HR_SalaryUserWellFill A WITH(NOLOCK) \r\n";
			strSql+=" Left join HR_SalaryWell B WITH(NOLOCK) ON A.WellID=B.ID \r\n";
			strSql+=" Where 1=1 \r\n";
			// An empty TaskID or GUID drops that filter, and with both empty every staged row
			// returns. A null argument is not treated as empty: EscapeSql returns null, null != ""
			// holds, and the filter becomes TaskID=''.
			if(TaskID!="")
			{
				strSql+=" AND A.TaskID='"+TaskID+"' ";
			}
			if(GUID!="")
			{
				strSql+=" AND A.GUID='"+GUID+"' ";
			}
			// Ordering by A.ID keeps rows in staging order, with OrderID breaking ties.
			strSql+=" Order by A.ID,B.OrderID ";
			DataSource.Query(strSql,null,Dt);
			return Dt;

		}
		public DataTable Query(string Condition)
		{
			DataTable Dt=new DataTable();
			string strSql=@"Select  A.*,B.WellName  
 From HR_SalaryUserWellFill A WITH(NOLOCK) 
 Left join HR_SalaryWell B WITH(NOLOCK) ON A.WellID=B.ID 
 Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 Where 1=1  
";
			// Condition is appended as given and must start with AND; it can refer to A, B or U.
			if(Condition!="")
			{
				strSql+=Condition;
			}
			strSql+=" Order by A.ID,B.OrderID \n";
			DataSource.Query(strSql,null,Dt);
			return Dt;

		}
		public DataTable QueryWellName(string TaskID,string GUID)
		{
			TaskID=EscapeSql(TaskID);
			GUID=EscapeSql(GUID);
			DataTable Dt=new DataTable();
			// DISTINCT returns each item used in the batch once, ordered by OrderID and then ID.
			string strSql="select DISTINCT B.ID,B.WellName,B.OrderID from HR_SalaryUserWellFill A WITH(NOLOCK) \n";
			strSql+=" Left join HR_SalaryWell B WITH(NOLOCK) ON A.WellID=B.ID \n";
			strSql+=" Where 1=1 \n";
			if(TaskID!="")
			{
				strSql+=" AND A.TaskID='"+TaskID+"' ";
			}
			if(GUID!="")
			{
				strSql+=" AND A.GUID='"+GUID+"' ";
			}
			strSql+=" Order by B.OrderID,B.ID ";
			DataSource.Query(strSql,null,Dt);
			return Dt;
		}
		#endregion
		#region 查询导入人员
		public DataTable QueryUser(string TaskID,string GUID)
		{
			TaskID=EscapeSql(TaskID);
			GUID=EscapeSql(GUID);
			DataTable Dt=new DataTable();
			string strSql="Select TaskID,GUID,UserName,Departmentname, \n"+
								"PostTitle,Remark,UserID,CertificateName,SocialPayDepartName,FundPayDepartName, \n"+ 
								"BusinessName,PostTypeName,WorkDate,FireDate \n"+
							" From HR_SalaryUserWellFill A WITH(NOLOCK) \n"+
							" Where 1=1 \n";
			if(TaskID!="")
			{
				strSql+=" AND A.TaskID='"+TaskID+"' ";
			}
			if(GUID!="")
			{
				strSql+=" AND A.GUID='"+GUID+"' ";
			}
			// Grouping by every person column collapses a person's several item rows into one
			// line, and min(A.ID) orders people by their first staged row.
			strSql+= "GROUP BY TaskID,GUID,UserName,Departmentname,PostTitle,Remark,UserID,CertificateName, "+
				" SocialPayDepartName,FundPayDepartName,BusinessName,PostTypeName,WorkDate,FireDate";
			strSql+=" Order by min(A.ID) ";
			DataSource.Query(strSql,null,Dt);
			return Dt;

		}
		public DataTable QueryUser(string TaskID,string GUID,int PageSize,int PageIndex)
		{
			TaskID=EscapeSql(TaskID);
			GUID=EscapeSql(GUID);
			string reFieldsList=" T.* ";
			string Condition="";
			if(TaskID!="")
			{
				Condition+=" AND A.TaskID='"+TaskID+"' ";
			}
			if(GUID!="")
			{
				Condition+=" AND A.GUID='"+GUID+"' ";
			}
			// The grouped query becomes derived table T, with MIN(A.ID) exposed as ID so
			// Query_Page can order on T.ID. The filters sit inside T, so the outer condition
			// passed is empty.
			string strTableJoin=" (SELECT TaskID,GUID,UserName,Departmentname,MIN(A.ID) AS ID,\n "+
				" PostTitle,Remark,UserID,CertificateName,SocialPayDepartName,FundPayDepartName, \n "+ 
				" BusinessName,PostTypeName,WorkDate,FireDate \n "+
				" From HR_SalaryUserWellFill A WITH(NOLOCK) \n"+
				" WHERE 1=1 \n"+Condition+
				" GROUP BY TaskID,GUID,UserName,Departmentname,PostTitle,Remark,UserID,CertificateName, \n "+
				"	SocialPayDepartName,FundPayDepartName,BusinessName,PostTypeName,WorkDate,FireDate \n ) T \n";
			string orderFieldList=" T.ID ";
			int speedupDegree=0;
			System.Data.DataTable data=new System.Data.DataTable();
			DataSource.Query_Page(strTableJoin,reFieldsList,orderFieldList,"",PageSize,PageIndex,speedupDegree,out data);
			return data;

		}
		public DataTable QueryUser(string Condition)
		{
			DataTable Dt=new DataTable();
			// CertificateName is taken from System_Users rather than from the staged row.
			string strSql=" Select A.TaskID,A.GUID,A.UserName,A.Departmentname, \n"+
								 "A.PostTitle,A.Remark,A.UserID,U.CertificateName,A.SocialPayDepartName,A.FundPayDepartName, \n"+ 
								 "A.BusinessName,A.PostTypeName,A.WorkDate,A.FireDate \n"+
							" From HR_SalaryUserWellFill A WITH(NOLOCK) \n "+
							" Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n"+
							" Where 1=1 \n";
			if(Condition!="")
			{
				strSql+=Condition;
			}
			strSql+= "GROUP BY A.TaskID,A.GUID,A.UserName,A.Departmentname,A.PostTitle,A.Remark,A.UserID,U.CertificateName, \n "+
				     " A.SocialPayDepartName,A.FundPayDepartName,A.BusinessName,A.PostTypeName,A.WorkDate,A.FireDate \n "+
					 " Order by min(A.ID) \n";
			DataSource.Query(strSql,null,Dt);
			return Dt;

		}
		public DataTable QueryUser(string Condition,int PageSize,int PageIndex)
		{
			string reFieldsList=" T.* ";
			string strTableJoin=" (SELECT A.TaskID,A.GUID,A.UserName,A.Departmentname,MIN(A.ID) AS ID,\n "+
				"							  A.PostTitle,A.Remark,A.UserID,U.CertificateName,A.SocialPayDepartName,A.FundPayDepartName, \n "+ 
				" 							  A.BusinessName,A.PostTypeName,A.WorkDate,A.FireDate \n "+
				" 				FROM HR_SalaryUserWellFill A WITH(NOLOCK) \n"+
				     " Inner join "+COSystemLib.BPMWorkFlow.BPMDBSetting.DBName+"..BPMInstTasks D WITH(NOLOCK) ON A.TaskID = D.TaskID AND D.State in('Running','Approved') \n "+
					 " Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID \n"+
					 " WHERE 1=1 \n"+Condition+
					 "	GROUP BY  A.TaskID,A.GUID,A.UserName,A.Departmentname,A.PostTitle,A.Remark,A.UserID,U.CertificateName, \n "+
					 " A.SocialPayDepartName,A.FundPayDepartName,A.BusinessName,A.PostTypeName,A.WorkDate,A.FireDate \n ) T \n";
			string orderFieldList=" T.ID ";
			int speedupDegree=0;
			System.Data.DataTable data=new System.Data.DataTable();
			DataSource.Query_Page(strTableJoin,reFieldsList,orderFieldList,"",PageSize,PageIndex,speedupDegree,out data);
			return data;

		}
		#endregion
		#region 保存数据到中间表
		public ReturnCode Save(System.Collections.Hashtable ht)
		{
			ReturnCode Rc=new ReturnCode();
			// Adds CreateUserID and CreateDate to the caller's Hashtable; Hashtable.Add throws if
			// either key is already present. CreateDate uses DateTime.Now.ToString(), so its text
			// follows the current culture.
			ht.Add("CreateUserID",SystemUsers.UserID);
			ht.Add("CreateDate",DateTime.Now.ToString());
			StringBuilder sbForSql=new StringBuilder();
			sbForSql.Append(PublicFunction.GetInsertSql(ht,"HR_SalaryUserWellFillTemp"));
			Rc=DataSource.Execute(sbForSql.ToString(),null);
			return Rc;
		}
		#endregion
		#region 合并保存相似员工
		public DataTable SaveAll(string TaskID,string GUID)
		{
			ParameterList TempParameterList = new ParameterList();
			// Values go in as typed procedure parameters rather than concatenated text.
			TempParameterList.addParameter("@UserID",SqlDbType.BigInt,0, SystemUsers.UserID);
			TempParameterList.addParameter("@TaskID",SqlDbType.VarChar,0, TaskID);
			TempParameterList.addParameter("@GUID",SqlDbType.VarChar,0, GUID);
			DataTable data=new DataTable();
			DataSource.RunProc("HR_SalaryUserWellAdjustResult_Save",TempParameterList,data);
			return data;
		}
		#endregion
		#region 删除员工记录
		public ReturnCode Delete(string TaskID,string GUID)
		{
			TaskID=EscapeSql(TaskID);
			GUID=EscapeSql(GUID);
			string strSql="Delete from HR_SalaryUserWellFill Where 1=1";
			// Deletes by TaskID when it is given, otherwise by GUID. With both empty, AND 1=0
			// matches nothing instead of clearing the table. Example: TaskID "t5" with GUID "g1"
			// deletes every t5 row and ignores the GUID.
			if(TaskID!="")
			{
				strSql+=" AND TaskID='"+TaskID+"' ";
			}
			else if(GUID!="")
			{
				strSql+=" AND GUID='"+GUID+"' ";
			}
			else
			{
				strSql+=" AND 1=0 ";
			}
			ReturnCode Rc=DataSource.Execute(strSql,null);
			return Rc;
		}
		public ReturnCode DeleteTemp(string GUID)
		{
			GUID=EscapeSql(GUID);
			string strSql="Delete from HR_SalaryUserWellFillTemp Where 1=1";
			// Without a GUID, AND 1=0 makes the delete match no rows.
			if(GUID!="")
			{
				strSql+=" AND GUID='"+GUID+"' ";
			}
			else
			{
				strSql+=" AND 1=0 ";
			}
			ReturnCode Rc=DataSource.Execute(strSql,null);
			return Rc;
		}
		#endregion
	}
}
