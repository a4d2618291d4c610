/*
 * Wraps reads and writes for the work-day calendar (HR_WorkDay) and the tables linked to it: check
 * times, delay rules and posts. Most reads take a caller-built Condition string and append it
 * after "Where 1=1", so that string must begin with "And". CheckSave and SavePost each build one
 * T-SQL batch in a StringBuilder and run it with a single DataSource.Execute call, so the whole
 * batch goes to the database as one command. add, update and delete instead put values on the
 * inherited Parameters and call submit with the matching OperatorType.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections;
using System.Text;
using COSystemLib.Base;
using COSystemLib;
using COSystemLib.Ado;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

/*
 * 对象：考勤设置休息日设置表（HR_WorkDay）
 * 摘要：该对象对应考勤设置休息日设置表（HR_WorkDay）的常用操作 
 */

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
	/// 对象名:WorkDay，考勤设置休息日设置表（HR_WorkDay）
	/// <para>摘要：本对象把对表HR_WorkDay的添加，删除和查询方法封装起来</para>
	/// </summary>
    public class WorkDay : BusinessBase
        {
            /// <summary>
            /// WorkDay
            /// </summary>
            public WorkDay() : base("HR_WorkDay")
            {
            }

            /// <summary>
            /// 查询考勤时间方法
            /// </summary>
            /// <returns></returns>
            public DataTable QueryCheckTime(string Condition)
            {
                    // Condition is pasted in verbatim. For example, " And A.WorkID=5" gives "...
                    // Where 1=1 And A.WorkID=5 Order By A.ID Desc".
                    string sql = @"Select * From HR_WorkDayCheckTime A WITH(NOLOCK) 
  
 Where 1=1 ";
                    if (!string.IsNullOrEmpty(Condition))
                    {
                        sql += Condition;
                    }
                    // The order clause is appended after Condition, so Condition must not carry
                    // its own Order By. Rows come out newest ID first.
                    sql += " Order By A.ID Desc ";
                    DataTable DT = new DataTable();
                    DataSource.Query(sql, null, DT);
                    return DT;
            }

            /// <summary>
            /// 考勤时间保存
            /// </summary>
            /// <param name="ht"></param>
            /// <param name="Delayedrule"></param>
            /// <returns></returns>
            public ReturnCode CheckSave(Hashtable ht,string Delayedrule)
            {
                // With no WorkID key, ID stays 0, and the whole batch below then works on WorkID
                // 0.
                long ID=0;
                if(ht["WorkID"]!=null)
                    ID=PublicFuction.CNullToInt64(ht["WorkID"]);
                StringBuilder keys = new StringBuilder();
                ParameterList PL = new ParameterList();
                // ID is written into the text as a number and held in the T-SQL variable @WorkID.
                // The upsert and the update filter both read that variable.
                keys.Append("Declare @WorkID bigint \nSelect @WorkID=" + ID +"\n");
                // This is an upsert keyed on WorkID. If no check-time row exists, the insert built
                // from ht runs; otherwise the update built from the same ht runs.
                keys.Append("IF Not Exists(Select 1 From HR_WorkDayCheckTime WITH(NOLOCK) Where WorkID=@WorkID) \nBegin \n");
                keys.Append(PublicFunction.GetInsertSql(ht, "HR_WorkDayCheckTime"));
                keys.Append("\nEnd\nElse \nBegin \n");
                keys.Append("Update HR_WorkDayCheckTime Set \n" + PublicFunction.HashTable2UpdateSql(ht) + " Where WorkID=@WorkID \nEnd \n");

                // Every delay rule for this calendar ID is removed before the new ones are
                // inserted, so the JSON list fully replaces them. This delete runs even when
                // Delayedrule is empty, and then it simply clears all rules.
                keys.Append("DELETE FROM HR_WorkClass_OverRule WHERE CalenderId='"+ID+"' ");
                if(!string.IsNullOrEmpty(Delayedrule)){
                     // Each JSON element supplies OverMinutes, LaterMinutes and OrderID.
                     List<JObject> joList =JsonConvert.DeserializeObject<List<JObject>>(Delayedrule);
                     for(int i=0,length=joList.Count;i<length;i++)
                     {
                         // The index suffix keeps parameter names unique across rules. Two rules
                         // produce @OverMinutes0 and @OverMinutes1, both bound on the same PL. The
                         // creator column gets the current user and GETDATE().
                         keys.Append(" Insert Into HR_WorkClass_OverRule (CalenderId,OverMinutes,LaterMinutes,OrderID,CreateUserID,CreateTime) \n SELECT ISNULL(@ID,@WorkID),@OverMinutes"+i+",@LaterMinutes"+i+",@OrderID"+i+",'"+SystemUsers.UserID+"',GETDATE() \n");
                         PL.addParameter("@OverMinutes"+i, SqlDbType.VarChar, 0, Convert.ToString(joList[i]["OverMinutes"]));
                         PL.addParameter("@LaterMinutes"+i, SqlDbType.VarChar, 0, Convert.ToString(joList[i]["LaterMinutes"]));
                         PL.addParameter("@OrderID"+i, SqlDbType.VarChar, 0, Convert.ToString(joList[i]["OrderID"]));
                    }
                }
                SystemParamValue PV=new SystemParamValue();
                 // The result-refresh step is added only when the value read for parameter
                 // 10401599 equals "1".
                 if(PV.getParamValue("10401599","1").Equals("1"))
                {
                    // @CheckDate is year-month-01 of the current date with no zero padding, so
                    // month 3 gives "<year>-3-01". Every result row dated on or after it gets a
                    // new UpdateTime.
                    keys.Append(" Declare @CheckDate varchar(20) \n SELECT @CheckDate=CONVERT(VARCHAR(10),YEAR(GETDATE()))+'-'+CONVERT(VARCHAR(10),MONTH(GETDATE()))+'-01' \n Update HR_WorkCheckRecordResult set UpdateTime=GETDATE() where  CheckDate>=@CheckDate  \n");
                }
                // The upsert, the rule replacement and the optional refresh all go out as one
                // command text with the rule parameters.
                return DataSource.Execute(keys.ToString(), PL);
            }

            #region 根据查询条件查询时间
            /// <summary>
            /// 根据查询条件查询时间
            /// </summary>
            /// <returns>System.Data.DataTable,包含查询到的所有休息日设置，当查询失败时，返回0行的DataTable</returns>
            public DataTable Query(String Condition)
            {
                // The left join adds a WorkTypeName from param type 10401502. Days with no
                // matching WorkTypeID still appear, with a null name.
                string sql = @"  Select a.*,p.paramvalueName as WorkTypeName 
 From HR_WorkDay A WITH(NOLOCK) 
Left join system_paramvalue p on a.WorkTypeID=P.ParamValueID and p.paramtypeid='10401502' 
 Where 1=1 ";
                if (!string.IsNullOrEmpty(Condition))
                {
                    sql += Condition;
                }
                // Days are returned in ascending WorkDate order.
                sql += " order by A.WorkDate ";
                DataTable DT = new DataTable();
                DataSource.Query(sql, null, DT);
                return DT;
            }
            #endregion

             /// <summary>
        /// 方法:查询休息日可用岗位
        /// 参数:WorkID-休息日ID
        /// 返回:System.Data.DataTable,包含指定的属性,定义如下:
        ///      PostID-岗位ID
        ///      PostName-岗位名称
        /// </summary>
        public DataTable QueryPost(int WorkID)
        {
            // Post names come from param type '30', matched on ParamValue rather than
            // ParamValueID. Rows are ordered by that param's OrderID, and in SQL Server posts with
            // no match have a null OrderID and sort first.
            string sql = @"Select A.*,P.ParamValueName PostName 
From HR_WorkDayPost A WITH(NOLOCK) 
Left Join System_ParamValue P On P.ParamTypeID='30' And A.PostID=P.ParamValue 
Where A.WorkID=@WorkID 
Order By P.OrderID 
";
            DataTable DT = new DataTable();
            ParameterList PL = new ParameterList();
            PL.addParameter("@WorkID", SqlDbType.Int, 0, WorkID);
            DataSource.Query(sql, PL, DT);
            return DT;
        }
        /// <summary>
        /// 方法:保存休息日可用岗位
        /// 参数:SaveString-拼接成字符串
        /// 返回:COSystemLib.Base.ReturnCode
        /// 备注:<para>SaveString的格式:</para><para>For Add:WorkID=...$PostID=111,222,333</para>
        ///     WorkID:休息日ID;PostID:可用岗位ID,多个岗位间用(,)分隔
        /// </summary>
        public ReturnCode SavePost(string SaveString)
        {
            ReturnCode RC = new ReturnCode();
            Hashtable ht = PublicFunction.Str2HashTable(SaveString);
            // A missing PostID splits into a one-element array holding "", so the loop below still
            // runs once.
            string[] str_ReAdds = (ht["PostID"] == null ? string.Empty : ht["PostID"].ToString()).Split(',');

            int WorkID = PublicFuction.CNullToInt(ht["WorkID"]);
            StringBuilder Keys = new StringBuilder();
           
            // For each post, any existing row with that PostID, whatever its WorkID, is moved to
            // this WorkID. Otherwise a new row is inserted. The upserts are ordered before the
            // delete so that freshly attached posts survive it.
            for (int i = 0; i < str_ReAdds.Length; i++)
            {
                Keys.Append("IF Exists(Select 1 From HR_WorkDayPost WITH(NOLOCK) Where PostID=" + PublicFuction.CNullToInt(str_ReAdds[i]) + ")\nBegin \n");
                Keys.Append("Update HR_WorkDayPost Set WorkID=@WorkID,CreateUserID=@UserID,CreateTime=GetDate() Where PostID=" + PublicFuction.CNullToInt(str_ReAdds[i]) + " \n");
                Keys.Append("End \nElse \nBegin \n");
                Keys.Append("Insert Into HR_WorkDayPost(WorkID,PostID,CreateUserID) \nSelect @WorkID," + PublicFuction.CNullToInt(str_ReAdds[i]) + ",@UserID \nEnd \n");
            }

            string str_PostID = ht["PostID"] == null ? string.Empty : ht["PostID"].ToString().Trim();          
            // The IDs are passed through CNullToInt before they form the NOT IN list. For example,
            // "111,222,333" becomes "NOT IN(111,222,333)".
            if (!str_PostID.Equals(string.Empty))
            {
                string[] postIDs = new string[str_ReAdds.Length];
                for (int i = 0; i < str_ReAdds.Length; i++)
                {
                    postIDs[i] = PublicFuction.CNullToInt(str_ReAdds[i]).ToString();
                }
                str_PostID = string.Join(",", postIDs);
            }
            // This drops this WorkID's posts that are absent from the list. When PostID is empty,
            // there is no NOT IN clause and every post of the WorkID is deleted.
            Keys.Append("Delete HR_WorkDayPost Where WorkID=@WorkID " + ((str_PostID.Equals(string.Empty) ? string.Empty : " And PostID Not IN(" + str_PostID + ")")) + " ");

            ParameterList keyPL = new ParameterList();
            keyPL.addParameter("@WorkID", SqlDbType.Int, 0, WorkID);
            keyPL.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            // The whole batch runs as one Execute call, with @WorkID and the current user as
            // @UserID.
            RC = DataSource.Execute(Keys.ToString(), keyPL);

            return RC;
        }
            /// <summary>
        /// 按年、月进行查询，如果年和月都不指定那么就查询所有。
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public DataTable query(String year, String month)
        {
            // Year and month filters are independent. A null or "0" value skips that filter, so
            // year given with month "0" filters by year alone, and both "0" return every day.
            DataTable dt = new DataTable();
            ParameterList PL = new ParameterList();
            // The alias WorkDate holds the day of the month, not a date. workDayType is looked up
            // by matching summary text to the param value name.
            string sql = @" Select wd.*,DatePart(yy,WorkDay) AS WorkYear,DatePart(mm,WorkDay) AS WorkMonth,DatePart(dd,WorkDay) AS WorkDate,sp.paramvalue as workDayType 
 from " + base.TableName + @" wd WITH(NOLOCK) 
 left join system_paramvalue sp on wd.summary=sp.paramvaluename and sp.paramtypeid='10401502' 
 Where 1=1 
";
            if (year != null && !year.Equals("0"))
            {
                sql += @" AND DatePart(yy,WorkDay) = @Year";
                PL.addParameter("@Year", SqlDbType.VarChar, 0, year);
            }
            if (month != null && !month.Equals("0"))
            {
                sql += @" AND DatePart(mm,WorkDay) = @Month";
                PL.addParameter("@Month", SqlDbType.VarChar, 0, month);
            }
            sql += " order by workday ";
            DataSource.Query(sql, PL, dt);
            return dt;
        }

        /// <summary>
        /// 返回查询条件所返回的结果的总记录数。
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public string countTotal(String year)
        {
            // Unlike query, a null year is the only case that counts every row; "0" is used as a
            // literal year.
            ParameterList PL = new ParameterList();
            string sql = @"SELECT countTotal=ISNULL(count(*),0) FROM HR_WorkDay WITH(NOLOCK) 
 WHERE 1=1 ";
            if (year != null)
            {
                sql += @"  AND DatePart(yy,WorkDay) = @Year 
";
                PL.addParameter("@Year", SqlDbType.VarChar, 0, year);
            }
            DataTable dt = new DataTable();
            DataSource.Query(sql, PL, dt);
            // COUNT always yields one row, so Rows[0] exists. The count is returned as text.
            return dt.Rows[0]["countTotal"].ToString();
        }
            /// <summary>
            /// 保存方法
            /// </summary>
            /// <returns>COSystemLib.Base.ReturnCode</returns>
            public ReturnCode Save(System.Collections.Hashtable ht)
        {
            // Each ht key becomes a varchar parameter name, so keys must match the procedure's
            // parameters, including "@". A null value throws on ToString.
            ParameterList pl = new ParameterList();
           IDictionaryEnumerator e=ht.GetEnumerator();
            while(e.MoveNext())
            {
                pl.addParameter(e.Key.ToString(),SqlDbType.VarChar,99000,e.Value.ToString());
            }
            // The operator is appended last, after the caller's entries.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0,SystemUsers.UserID);
            return DataSource.RunProc("HR_WorkCheck_WorkDay", pl);
        }   		

            /// <summary>
            /// 查询当天是否有休息日设置
            /// </summary>
            /// <param name="UserID"></param>
            /// <param name="WorkDate"></param>
            /// <returns></returns>
            public DataTable QueryCheckTime(string UserID,string WorkDate)
            {
                // All check-time rows are returned only when the user's post has no work-day link
                // on WorkDate. If such a link exists, the batch selects nothing and DT stays
                // empty.
                string sql = @"IF NOT EXISTS(Select 1 From HR_WorkDay D WITH(NOLOCK) 
 Inner Join HR_WorkDayPost A WITH(NOLOCK) ON A.WorkID=D.WorkID 
 LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.PostID=U.Post 
 Where U.UserID=@UserID AND D.WorkDate=@WorkDate ) 
 BEGIN 
 	SELECT * FROM HR_WorkDayCheckTime 
 END 
";
                DataTable DT = new DataTable();
                ParameterList PL = new ParameterList();
                PL.addParameter("@UserID", SqlDbType.VarChar, 0, UserID);
                PL.addParameter("@WorkDate", SqlDbType.VarChar, 0, WorkDate);
                DataSource.Query(sql, PL, DT);
                return DT;
            }



            /// <summary>
            /// 添加方法
            /// </summary>
            /// <returns>实际成功添加的记录数</returns>
            public int add( String workDay, String summary)
            {
                // The values go onto the inherited Parameters, and submit with Add performs the
                // insert. When summary is null, it is simply not sent.
                this.Parameters.addParameter("@workDay", workDay);
                if (summary!=null)
                {
                    this.Parameters.addParameter("@summary", summary);
                }
              
                return this.submit(BusinessBase.OperatorType.Add);
            }


            /// <summary>
            /// 更新方法
            /// </summary>
            /// <returns>实际成功更新的记录数</returns>
            public int update(String workDay, String summary,String id)
            {
                this.Parameters.addParameter("@workDay", workDay);
                if (summary!=null)
                {
                    this.Parameters.addParameter("@summary", summary);
                }
             
                // id is turned into an Int64 before being written into the condition, so only a
                // number reaches the text.
                this.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
                return this.submit(BusinessBase.OperatorType.Update);
            }


            /// <summary>
            /// 删除方法
            /// </summary>
            /// <returns>成功删除的记录数</returns>
            public int delete(String Id)
            {
                // The row is chosen by ID the same way as in update, with the numeric conversion
                // applied first.
                this.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(Id));
                return this.submit(BusinessBase.OperatorType.Delete);
            }

         

        
			
			
		}
	}
