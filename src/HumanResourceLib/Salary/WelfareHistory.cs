/*
 * Reads and writes a user's welfare amounts across several tables. HR_SalaryUserWell holds one
 * current row per item. HR_SalaryTotalWelfare is a wide table whose columns are named after
 * HR_SalaryWell.WellName. HR_SalaryUserWellHistory and HR_SalaryTotalWelfareHistory hold the
 * archives. Most methods build one T-SQL batch as a string and pass it to DataSource; ID arguments
 * go through CNullToInt64 and text values through EscapeSql. Condition arguments are appended
 * unchanged after "Where 1=1", so they must start with AND. Item columns are only known at run
 * time, so writes to the wide tables first load WellName into @WellName and then run dynamic SQL
 * through exec.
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
	/// 福利设置存档记录
	/// </summary>
	public class WelfareHistory:BusinessBase
	{
		/// <summary>
		/// Gives BusinessBase HR_SalaryUserWellHistory as the table name; the hand-written queries
		/// below name their own tables.
		/// </summary>
		public WelfareHistory():base("HR_SalaryUserWellHistory")
		{
			
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a T-SQL '...' literal, for example
		/// O'Neil becomes O''Neil; null stays null. Callers apply it twice when the literal is
		/// itself inside a literal passed to exec.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value==null?null:value.Replace("'","''");
		}

		#region 某个员工的福利分项存档记录
		/// <summary>
		/// 某个员工的福利分项存档记录
		/// </summary>
		/// <param name="Condition"></param>
		/// <returns></returns>
		public DataTable UserWellHistory(string Condition)
		{
			// The join to HR_SalaryWell adds no selected columns but lets Condition filter on B
			// columns. A null or empty Condition returns every archived item row.
			string slq = @"Select A.* From HR_SalaryUserWellHistory A WITH(NOLOCK) 
               Left join HR_SalaryWell B WITH(NOLOCK) ON B.ID=A.WellID 
               Where 1=1 ";
			if(!string.IsNullOrEmpty(Condition))
				slq+=Condition;
			DataTable Dt=new DataTable();
			DataSource.Query(slq,null,Dt);
			return Dt;
		}
		#endregion

		#region 删除某个员工的福利合计存档
		/// <summary>
		/// 删除某个员工的福利合计存档
		/// </summary>
		/// <param name="Condition"></param>
		/// <returns></returns>
		public ReturnCode DelUserTotalWellHistory(string Condition)
		{
			// With a null or empty Condition this deletes every row of
			// HR_SalaryTotalWelfareHistory, so callers must supply a filter.
			string slq = @"Delete From HR_SalaryTotalWelfareHistory 
               Where 1=1 ";
			if(!string.IsNullOrEmpty(Condition))
				slq+=Condition;
			ReturnCode Rc=DataSource.Execute(slq,null);
			return Rc;
		}
		#endregion

		#region 按次招聘的员工的分项存档记录
		/// <summary>
		/// 按次招聘的员工的分项存档记录
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public DataTable GetUserWellHistoryByID(string ID)
		{
			// Converting through CNullToInt64 and back means only an integer's text is
			// concatenated into the WHERE clause.
			ID=PublicFuction.CNullToInt64(ID).ToString();
			string slq = @"Select A.* From HR_SalaryTotalWelfareHistory A WITH(NOLOCK) ";
			slq+=" where A.ID= "+ID;
			DataTable Dt=new DataTable();
			DataSource.Query(slq,null,Dt);
			return Dt;
		}
		#endregion

		#region 某个员工的最后一个存档记录
		/// <summary>
		/// 某个员工的最后一个存档记录
		/// </summary>
		/// <param name="Condition"></param>
		/// <returns></returns>
		public DataTable GetMaxUserWellHistory(string Condition)
		{
			// TOP 1 with ORDER BY UserID, ForceDate DESC returns the latest-dated row. Example:
			// user 5 has rows dated January and March, so the March row comes back. If Condition
			// matches several users, the lowest UserID wins, so it should select one user.
			string slq = @"Select top 1 A.* From HR_SalaryTotalWelfareHistory A WITH(NOLOCK) 
               Where 1=1 ";
			if(!string.IsNullOrEmpty(Condition))
				slq+=Condition;
			slq+=" Order By A.UserID,A.ForceDate Desc";
			DataTable Dt=new DataTable();
			DataSource.Query(slq,null,Dt);
			return Dt;
		}
		#endregion

		#region 某个员工的第一个存档记录
		/// <summary>
		/// 某个员工的第一个存档记录
		/// </summary>
		/// <param name="Condition"></param>
		/// <returns></returns>
		public DataTable GetMinUserWellHistory(string Condition)
		{
			// Same as GetMaxUserWellHistory but with ascending ForceDate, so it returns the
			// earliest archive row.
			string slq = @"Select top 1 A.* From HR_SalaryTotalWelfareHistory A WITH(NOLOCK) 
               Where 1=1 ";
			if(!string.IsNullOrEmpty(Condition))
				slq+=Condition;
			slq+=" Order By A.UserID,A.ForceDate";
			DataTable Dt=new DataTable();
			DataSource.Query(slq,null,Dt);
			return Dt;
		}
		#endregion

		#region 取得员工的存档记录的id
		/// <summary>
		/// 取得员工的存档记录的id
		/// </summary>
		/// <param name="users"></param>
		/// <returns></returns>
		public DataTable GetMaxUserWellHistoryByUsers(string users)
		{
			// Splits the comma list, then trims and converts each entry to Int64 before rejoining
			// it, so " 12, 7" becomes "12,7".
			users=string.Join(",",Array.ConvertAll(users.Split(','),delegate(string s){return PublicFuction.CNullToInt64(s.Trim()).ToString();}));
			// The derived table finds each user's latest ForceDate. Joining back on both UserID
			// and ForceDate returns the full rows at that date, so two rows that share a user's
			// latest date both come back.
			string slq = @"Select A.* From HR_SalaryTotalWelfareHistory A WITH(NOLOCK)  inner join (select max(ForceDate) ForceDate,UserID from HR_SalaryTotalWelfareHistory where UserID in ("+users+") Group by UserID ) B on B.ForceDate=A.ForceDate and B.UserID=A.UserID ";
			DataTable Dt=new DataTable();
			DataSource.Query(slq,null,Dt);
			return Dt;
		}
		#endregion

		#region 下次调整生效时间，把旧的数据插入存档
		/// <summary>
		/// 下次调整生效时间，把旧的数据插入存档
		/// </summary>
		/// <param name="userID"></param>
		/// <returns></returns>
		public ReturnCode InsertHistory(string userID,DateTime ForceDate)
		{
			// Reading Session["UserID"] needs a live request with that key set; it is concatenated
			// as a bare number into the INSERT.
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			userID=PublicFuction.CNullToInt64(userID).ToString();
			ReturnCode Rc=new ReturnCode();
			StringBuilder sbForSql=new StringBuilder();			
			// Copies the user's current item rows into the archive with the current time and the
			// operator. This copy, the delete and the total-table archive all run as one batch in
			// a single Execute call.
			sbForSql.Append(" Insert into HR_SalaryUserWellHistory(UserID,WellID,Money,ForceDate,CreateTime,CreateUserID)");
			sbForSql.Append(" Select UserID,WellID,Money,ForceDate,GetDate(),"+CreateUserID+" from HR_SalaryUserWell Where UserID="+userID);
			// The delete has to follow the copy in the batch; otherwise nothing would be archived.
			sbForSql.Append(" Delete from HR_SalaryUserWell Where UserID="+userID);

			#region 福利合计表的历史记录
			// Builds @columnshow as "[Name1],[Name2]," from every HR_SalaryWell row in OrderID
			// order, with each name right-trimmed. Example: items Base and Meal give
			// "[Base],[Meal],". The trailing comma lets it sit directly before EndDate in the
			// column list.
			sbForSql.Append(" Declare @columnshow varchar(max),@sql varchar(max)  select @columnshow='',@sql=''   select @columnshow=@columnshow+'['+RTRIM(WellName)+'],'     From HR_SalaryWell WITH(NOLOCK)      Order By OrderID  ");
			// The dynamic INSERT copies UserID, ForceDate as BeginDate and every item column from
			// HR_SalaryTotalWelfare, with the ForceDate argument as EndDate. The triple quotes
			// leave one quote around that value inside @sql. ForceDate is concatenated through
			// DateTime.ToString(), so its text follows the current culture and has to be parseable
			// by SQL Server.
			sbForSql.Append("select @sql='Insert into HR_SalaryTotalWelfareHistory(UserID,BeginDate,'+ @columnshow +'EndDate)   select UserID,ForceDate,'+ @columnshow + '''"+ForceDate+"''   from HR_SalaryTotalWelfare where UserID="+userID+"'    exec(@sql)");
			#endregion

			if(sbForSql.Length>0)
				Rc=DataSource.Execute(sbForSql.ToString(),null);
			return Rc;
		}
		#endregion

		#region 仅操作明细表
		/// <summary>
		/// 仅操作明细表
		/// </summary>
		/// <returns></returns>
		public ReturnCode updateUserWell(System.Collections.Hashtable ht,string UserID,string CID,string forceDate)
		{
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			ReturnCode Rc=new ReturnCode();
			StringBuilder sbForSql=new StringBuilder();
			// @WellName is declared once for the whole batch because every per-item fragment
			// assigns it again.
			sbForSql.Append("Declare @WellName varchar(200) \n");
			sbForSql.Append("Declare @StartDate varchar(20) \n");
			try
			{
				// ht maps item ID (key) to amount (value), and each entry appends one fragment. An
				// empty Hashtable still executes a batch that holds only the declarations.
				foreach(DictionaryEntry de in ht)
				{
					long WellID=PublicFuction.CNullToInt64(de.Key);
					decimal Money=PublicFuction.CNullToDec(de.Value);

					//修改员工的工资表
					if(CID!=""){						
						sbForSql.Append(getUserWellUpdateSql(PublicFuction.CStrToInt64(UserID),WellID,Money,CID,forceDate));					
					}
					else
					{
						sbForSql.Append(getUserWellInsertSql(PublicFuction.CStrToInt64(UserID),WellID,Money,forceDate));							
					}					
				}
				if(sbForSql.Length>0)
					Rc=DataSource.Execute(sbForSql.ToString(),null);
			}
			catch(Exception ex)
			{
				Rc.Code=-100;
				Rc.Summary=ex.Message;
			}
			return Rc;
		}
        /// <summary>
        /// 后期调整生成明细
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="WellID"></param>
        /// <param name="Money"></param>
        /// <param name="CID"></param>
        /// <returns></returns>
		private string getUserWellUpdateSql(long UserID,long WellID,decimal Money,string CID,string forceDate)
		{
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			CID=PublicFuction.CNullToInt64(CID).ToString();
			// Escaped twice because forceDate ends up in a literal nested inside the exec string.
			// A single quote becomes four quotes here, two after the outer literal is parsed, and
			// one in the final statement.
			forceDate=EscapeSql(EscapeSql(forceDate));
			StringBuilder sbForSql=new StringBuilder();
            // Looks up the item's column name, then sets that column and ForceDate on archive row
            // CID through exec, because a column can't be named by a variable in static SQL.
            sbForSql.Append(" Select @WellName=WellName From HR_SalaryWell with(nolock) Where ID=" + WellID + @" 
    exec('Update dbo.HR_SalaryTotalWelfareHistory Set ['+@WellName+']=" + Money + ",ForceDate=''" + forceDate + "''  Where ID=" + CID + @" ') 
");

			return sbForSql.ToString();
		}
        /// <summary>
        /// 后期调整新增明细
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="WellID"></param>
        /// <param name="Money"></param>
        /// <param name="forceDate"></param>
        /// <returns></returns>
		private string getUserWellInsertSql(long UserID,long WellID,decimal Money,string forceDate)
		{
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			StringBuilder sbForSql=new StringBuilder();			
			string forceDateLit=EscapeSql(forceDate);
			// The archive row for this user and date is created only when missing. Several items
			// for the same user and date therefore share one row, and each fragment sets only its
			// own column.
			sbForSql.Append(" if not exists (select 1 from HR_SalaryTotalWelfareHistory  with(nolock) where userid=" + UserID + " and ForceDate='"+forceDateLit+"')");
			sbForSql.Append(" begin ");
			sbForSql.Append(@" Insert into HR_SalaryTotalWelfareHistory(UserID,ForceDate,CreateTime,CreateUserID)");
            sbForSql.Append(@" Select " + UserID + ",'" + forceDateLit + "',GetDate()," + CreateUserID);
			sbForSql.Append(" End  ");
              // Inside exec the date literal needs a second round of escaping, so EscapeSql is
              // applied again to the already escaped forceDateLit.
              sbForSql.Append(" Select @WellName=WellName From HR_SalaryWell with(nolock) Where ID=" + WellID + @" 
    exec('Update dbo.HR_SalaryTotalWelfareHistory Set ['+@WellName+']=" + Money + "  Where userid=" + UserID + " and ForceDate=''" + EscapeSql(forceDateLit) + "''' ) \n");			
			return sbForSql.ToString();
		}


		#endregion

		#region 撤销基数调整
		/// <summary>
		/// 撤销基数调整
		/// </summary>
		/// <returns></returns>
		public ReturnCode DeleteLog(string ID)
		{
			ID=PublicFuction.CNullToInt64(ID).ToString();
			ReturnCode Rc=new ReturnCode();
			// Checks whether a later log row (higher ID) exists for the same user and item,
			// because only the newest adjustment can be undone. Example: with log rows 10 and 14
			// for user 3, item 2, undoing 10 is refused and undoing 14 proceeds.
			string slq="SELECT 1 FROM HR_SalaryUserWellLog A WITH(NOLOCK) " +
                        "WHERE A.ID=" + ID + " AND " +
                        "EXISTS (SELECT 1 FROM HR_SalaryUserWellLog B WITH(NOLOCK) " +
                            "WHERE A.UserID=B.UserID AND A.WellID=B.WellID AND A.ID <B.ID)";
			DataTable Dt=new DataTable();
			DataSource.Query(slq,null,Dt);
			// Any returned row means a later adjustment exists, so the method returns Code -100
			// before changing data.
			if (Dt.Rows.Count>0)
			{
				Rc.Code=-100;
				Rc.Summary="不是最后一条调整，不能撤销！";
				return Rc;
			}
			else
			{
				// Resets the item's current amount to the log row's OldMoney. @UserID is captured
				// first for the procedure call further down.
				slq="Declare @UserID bigint\r\n"+
                    "SELECT  @UserID=UserID "+
                    "FROM HR_SalaryUserWellLog B WITH(NOLOCK) WHERE B.ID=" + ID + " " +
                    "UPDATE A SET Money=B.OldMoney "+
                    "FROM HR_SalaryUserWell A " +
                    "INNER JOIN dbo.HR_SalaryUserWellLog B WITH(NOLOCK) ON A.UserID=B.UserID AND A.WellID=B.WellID " +
                    "WHERE B.ID=" + ID + " " +
                    "\n";
				// Writes an operation-log entry built from the log row's old and new amounts, item
				// and task. It has to run before the log row is deleted, because it reads from
				// that row.
				slq+=@"INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP,TypeIDName,BusinessID)
                    SELECT '" + SystemUsers.UserID + "','撤销基数调整，ID:" + ID + @",OldMoney:'+CONVERT(VARCHAR(20),ISNULL(OldMoney,0))+',NewMoney:'+CONVERT(VARCHAR(20),ISNULL(NewMoney,0))+',WellID:'+CONVERT(VARCHAR(20),ISNULL(A.WellID,0))+',WellName:'+B.WellName+',TaskID:'+CONVERT(VARCHAR(20),ISNULL(TaskID,0)),GETDATE(),'" + SystemUsers.UserHostAddress + @"','UserID',UserID FROM HR_SalaryUserWellLog A WITH(NOLOCK)
                    LEFT JOIN dbo.HR_SalaryWell B WITH(NOLOCK) ON A.WellID=B.ID
                    WHERE A.ID=" + ID + @" 
";
				// HR_Salary_WelfareSetting runs for the user in the same batch, after the amount
				// has been reset.
				slq+=" EXEC HR_Salary_WelfareSetting @UserID=@UserID  \n"; 
				// The log row is deleted last, since both statements above read it.
				slq+=" Delete From HR_SalaryUserWellLog WHERE ID=" + ID + " \n";
				Rc=DataSource.Execute(slq,null);
				return Rc;
			}
		}
		#endregion

		#region 设置是否启用
		/// <summary>
		/// 设置是否启用
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="Status"></param>
		/// <returns></returns>
		public ReturnCode SetStatus(string ID,string Status)
		{
			// Both values pass through CNullToInt64, so only integers reach the UPDATE and the log
			// summary.
			ID=PublicFuction.CNullToInt64(ID).ToString();
			Status=PublicFuction.CNullToInt64(Status).ToString();
			ReturnCode Rc=new ReturnCode();
			string slq=" Update HR_SalaryWell Set Status="+Status+" where ID="+ID+" \n";
			// Records the status change, with the operator and host address, in
			// System_OperationLog in the same batch.
			slq+=@"INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP)
                    SELECT '" + SystemUsers.UserID + "','基数项目ID:" + ID + @",状态改为:" + Status + @"',GETDATE(),'" + SystemUsers.UserHostAddress + @"' 
";
			Rc=DataSource.Execute(slq,null);
			return Rc;
		}
		#endregion

		#region 查询
		/// <summary>
		/// 查询
		/// </summary>
		/// <param name="ht"></param>
		/// <returns></returns>
		public System.Data.DataTable QueryLogCount(System.Collections.Hashtable ht)
		{
			ReturnCode Rc=new ReturnCode();			
			// Adds the current user as @OpUserID to the caller's Hashtable. Hashtable.Add throws
			// ArgumentException if that key is already present.
			ht.Add("@OpUserID",SystemUsers.UserID);
			ParameterList pl=PublicFunction.Hashtable2Pl(ht);
			System.Data.DataTable data=new System.Data.DataTable();
			// The procedure fills data, and only that table reaches the caller.
			Rc=DataSource.RunProc("HR_UserWellLogQuery",pl,data);
			return data;
		}
		#endregion


		#region 人事导入数据通过福利设置生成相应的基数明细
		/// <summary>
		/// 人事导入数据通过福利设置生成相应的基数明细
		/// </summary>
		/// <returns></returns>
		public ReturnCode updateUserWell(System.Collections.Hashtable ht,string UserID,DateTime ForceDate)
		{
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			ReturnCode Rc=new ReturnCode();
			StringBuilder sbForSql=new StringBuilder();			
			sbForSql.Append("Declare @WellName varchar(200) \n");
			sbForSql.Append("Declare @StartDate varchar(20) \n");			

			try
			{
				// Each item ID/amount pair becomes an upsert into both the per-item table and the
				// wide total table, all sent as one batch.
				foreach(DictionaryEntry de in ht)
				{
					long WellID=PublicFuction.CNullToInt64(de.Key);
					decimal Money=PublicFuction.CNullToDec(de.Value);

					// Passing a DateTime selects the four-argument getUserWellUpdateSql overload,
					// not the CID-based one.
					sbForSql.Append(getUserWellUpdateSql(PublicFuction.CStrToInt64(UserID),WellID,Money,ForceDate));
					
				}
				if(sbForSql.Length>0)
					Rc=DataSource.Execute(sbForSql.ToString(),null);
			}
			catch(Exception ex)
			{
				Rc.Code=-100;
				Rc.Summary=ex.Message;
			}
			return Rc;
		}

		private string getUserWellUpdateSql(long UserID,long WellID,decimal Money,DateTime ForceDate)
		{
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			StringBuilder sbForSql=new StringBuilder();			
			// Upserts the per-item row: it updates Money and ForceDate when the user already has
			// the item, and inserts the row otherwise.
			sbForSql.Append(@"IF Exists(Select 1 From HR_SalaryUserWell WITH(NOLOCK) Where UserID=" + UserID + " And WellID=" + WellID + @") 
Begin 
     Update HR_SalaryUserWell Set [Money]=" + Money.ToString() + ",ForceDate='" + ForceDate + @"'  Where UserID=" + UserID + " And WellID=" + WellID + @" 
End 
Else 
Begin 
    Insert Into HR_SalaryUserWell(UserID,WellID,[Money],ForceDate) 
         Select " + UserID + "," + WellID + "," + Money + ",'" + ForceDate + @"' 
End 
");
			// Then sets the same item's column in HR_SalaryTotalWelfare through exec. When the
			// user has no row yet, it inserts one that holds only this column, and later items in
			// the batch take the update branch.
			sbForSql.Append(@" Select @WellName=WellName From HR_SalaryWell Where ID=" + WellID + @" 
IF Exists(Select 1 From dbo.HR_SalaryTotalWelfare WITH(NOLOCK) Where UserID=" + UserID + @") 
Begin 
    exec('Update dbo.HR_SalaryTotalWelfare Set ['+@WellName+']=" + Money + ",ForceDate=''" +  ForceDate+ @"''  Where UserID=" + UserID + @"') 
End 
Else 
Begin 
    exec('Insert Into dbo.HR_SalaryTotalWelfare(UserID,['+@WellName+'],ForceDate) 
         Select " + UserID + "," + Money + ",''" + ForceDate + @"''') 
End 
");
			return sbForSql.ToString();
		}
		#endregion

		#region 基数查询
		/// <summary>
		/// 基数查询
		/// </summary>
		/// <param name="Condition"></param>
		/// <param name="MenuID"></param>
		/// <returns></returns>
		public DataTable UserWellQueryNew(string Condition,string MenuID)
		{
			// Escaped once, because MenuID lands in a single literal passed to
			// F_GetUserDeparetmentRight.
			MenuID=EscapeSql(MenuID);
			string sqlAdd=string.Empty;
			// When system parameter 10402004 (default "1") equals 1, a join on
			// System_UserBusinessRight limits rows to businesses the current user holds rights
			// for.
			bool businessRight=PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004","1"))==1?true:false;
			if(businessRight)
			{
				sqlAdd=string.Format(@"Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID={0} And UB.BusinessID=A.Business ",SystemUsers.UserID);
			}
			// max(ID) per user picks each user's newest archive row by insertion order, not by
			// ForceDate. Department rows come only from F_GetUserDeparetmentRight for this menu
			// and user.
			string strSql=string.Format(@"Select W.* FROM HR_SalaryTotalWelfareHistory  W WITH(NOLOCK)
                Inner join (select max(ID) ID,UserID from  HR_SalaryTotalWelfareHistory group by UserID) B  on W.ID=B.ID
                Left Join System_Users A WITH(NOLOCK) On A.UserID=W.UserID 
                LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
                Inner Join F_GetUserDeparetmentRight('" + MenuID + @"',{0}) DR ON DR.DepartmentID=D.DepartmentID 
                {1}
                Where 1=1 {2}
                 ",SystemUsers.UserID,sqlAdd,Condition
				);
			DataTable Dt=new DataTable();
			DataSource.Query(strSql,null,Dt);
			return Dt;			
		}
		#endregion

		#region 查询在职人员
		/// <summary>
		/// 合计
		/// </summary>
		/// <param name="Condition"></param>
		/// <returns></returns>
		public DataTable UserTotal(string Condition)
		{
			// Same newest-by-max(ID) selection as UserWellQueryNew, but without user, department
			// or business restrictions.
			string strSql=@"Select A.* From HR_SalaryTotalWelfareHistory A WITH(NOLOCK) 
  Inner join (select max(ID) ID,UserID from  HR_SalaryTotalWelfareHistory WITH(NOLOCK) group by UserID ) B  on A.ID=B.ID
  Where 1=1 
";
			if(!string.IsNullOrEmpty(Condition))
				strSql+=Condition;
			DataTable Dt=new DataTable();
			DataSource.Query(strSql,null,Dt);
			return Dt;
		}
		#endregion

		#region 生成日志
		/// <summary>
		/// 生成日志
		/// </summary>
		/// <returns></returns>
		public ReturnCode AddLog(string UserID,string summary,string CID)
		{
			string CreateUserID = System.Web.HttpContext.Current.Session["UserID"].ToString();			
			// UserID becomes numeric, while summary and CID are quote-escaped because they sit
			// inside single-quoted literals.
			UserID=PublicFuction.CNullToInt64(UserID).ToString();
			summary=EscapeSql(summary);
			CID=EscapeSql(CID);
			ReturnCode Rc=new ReturnCode();
			string strSql="Insert into HR_SalaryUserWellSplitLog(UserID,CreateUserID,CreateTime,Summary,CID) \r\n"+
				" select "+UserID+","+CreateUserID+",GetDate(),'"+summary+"','"+CID+"'";

			Rc=DataSource.Execute(strSql,null);
			return Rc;
		}
		#endregion

		#region 查询
		/// <summary>
		/// 查询
		/// </summary>
		/// <param name="Condition"></param>
		/// <param name="PageSize"></param>
		/// <param name="PageIndex"></param>
		/// <returns></returns>
		public System.Data.DataTable QueryUserWellLog(string Condition,int PageSize,int PageIndex)
		{
			System.Data.DataTable data=new System.Data.DataTable();
			// FROM text for Query_Page. It keeps only log rows for users in departments the
			// current user has rights to, plus businesses they have rights to when parameter
			// 10402004 is 1.
			string strTableJoin=@" HR_SalaryUserWellSplitLog A WITH(NOLOCK)
Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID="+SystemUsers.UserID+@" And DR.DepartmentID=U.DepartmentID
"+(PublicFuction.CNullToInt(new SystemParamValue().getParamValue("10402004","1"))==1?
 "Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID="+SystemUsers.UserID+@" And UB.BusinessID=U.Business
":"")+@"
Left Join System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID
Left Join System_Users C WITH(NOLOCK) ON A.CreateUserID=C.UserID
";
			string reFieldsList="A.*,\nU.UserName,C.UserName CreateUserName,D.DepartmentName,D.AncestorName,D.DepartmentID\n";
			string orderFieldList="A.ID\n";
			// Pages in A.ID order with Condition as the filter, and the page is returned through
			// the out table.
			DataSource.Query_Page(strTableJoin,reFieldsList,orderFieldList,Condition,PageSize,PageIndex,1,out data);
			return data;
		}
		#endregion
	}
}
