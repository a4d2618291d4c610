/*
 * Keeps the set of departments configured for attendance checking in HR_WorkCheckDepartment. Each
 * add, delete and logged edit also writes a summary row to HR_WorkCheckDepartment_Log. Read
 * queries join System_Department and limit results to departments the current user has rights to,
 * either through the System_UserDepartmentRight table or through F_GetUserDeparetmentRight. A
 * static cache shared by every instance holds a CanEdited flag per department. IsCanEdited fills
 * that cache from the department's ancestor chain, and Add, Del and Edit refresh the affected
 * entries after their writes so later reads see the new values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Assess.WorkCheck
{
    public class WorkCheckDepartment : BusinessBase
    {
        /// <summary>
        /// Passes the table name HR_WorkCheckDepartment to BusinessBase.
        /// </summary>
        public WorkCheckDepartment() : base("HR_WorkCheckDepartment") { }
        /// <summary>
        /// 未审核的单位
        /// </summary>
        /// <param name="Month"></param>
        /// <param name="DepartmentID"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <returns></returns>
        public DataTable NoAduit(string Month, string DepartmentID, int PageSize, int PageIndex)
        {
            // One batch does two things: it stores the unpaged total in @SumCount, then returns
            // one page with that total on every row. The filter keeps active departments
            // (D.Status=1) that are configured and within the user's rights. It then drops,
            // through the left join and the IS NULL test, any department with an audit list entry
            // for the month whose audit has AuditStatus 5 or 6. Month is normalised to yyyy-MM-dd
            // by CNullToDate.
            string Sql = string.Format("  declare @SumCount bigint " +
                  $@"Select @SumCount=count(1) From System_Department D WITH(NOLOCK) 
Inner Join HR_WorkCheckDepartment A WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID 
Inner Join F_GetUserDeparetmentRight('10401515',@UserID) DR ON A.DepartmentID=DR.DepartmentID 
Left Join (
	Select L.DepartmentID 
	From HR_WorkCheckAuditList L WITH(NOLOCK) 
	Left Join HR_WorkCheckAudit C WITH(NOLOCK) ON L.AuditID=C.ID  
	Where L.AuditMonth = '{PublicFuction.CNullToDate(Month, "yyyy-MM-dd")}' And C.AuditStatus IN(5,6)
) L ON  L.DepartmentID=A.DepartmentID
Where L.DepartmentID Is Null and D.Status=1 ");
            // The same DepartmentID filter must be added to both the count and the page query so
            // that SumCount matches the rows being paged.
            if (!string.IsNullOrEmpty(DepartmentID)) {
                Sql += " and A.DepartmentID in (" + PublicFuction.FormatIN(DepartmentID) + ") ";
            }
            Sql += $@" select * from ( Select row_number() over( Order By D.OrderStr ) RowIndex,@SumCount as SumCount,A.*,
D.DepartmentName,D.AncestorName,D.Layer,D.AncestorID 
From System_Department D WITH(NOLOCK) 
Inner Join HR_WorkCheckDepartment A WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID 
Inner Join F_GetUserDeparetmentRight('10401515',@UserID) DR ON A.DepartmentID=DR.DepartmentID 
Left Join (
	Select L.DepartmentID 
	From HR_WorkCheckAuditList L WITH(NOLOCK) 
	Left Join HR_WorkCheckAudit C WITH(NOLOCK) ON L.AuditID=C.ID  
	Where L.AuditMonth = '{PublicFuction.CNullToDate(Month, "yyyy-MM-dd")}' And C.AuditStatus IN(5,6)
) L ON  L.DepartmentID=A.DepartmentID
Where L.DepartmentID Is Null and D.Status=1 ";
            if (!string.IsNullOrEmpty(DepartmentID)) {
                Sql += " and A.DepartmentID in (" + PublicFuction.FormatIN(DepartmentID) + ") ";
            }
            // PageIndex is 1-based. For example, PageIndex 3 with PageSize 20 selects RowIndex 41
            // to 60 in D.OrderStr order. PageIndex 0 gives the range -19 to 0, which returns no
            // rows.
            Sql += @") t  where( RowIndex between ((" + PageIndex + "-1)*" + PageSize + "+1) and (" + PageIndex + "*" + PageSize + ")) ";
            ParameterList pl = new ParameterList();
            // A single @UserID parameter serves both F_GetUserDeparetmentRight calls in the batch.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.Query(Sql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询相关的考勤单位设置
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // Condition is appended raw after "where 1=1", so it must begin with a connective such
            // as " and ...". It must not contain ORDER BY, because the ordering is appended after
            // it. A null Condition returns every configured department in the user's rights.
            // Rights come from System_UserDepartmentRight, with the user id written into the SQL
            // text.
            string Sql = $@" Select A.*,U.UserName,
 D.DepartmentName,D.AncestorName,D.Layer,D.AncestorID 
 From HR_WorkCheckDepartment A WITH(NOLOCK) 
 Inner Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID={COSystemLib.Ado.SystemUsers.UserID} And A.DepartmentID=DR.DepartmentID 
 Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 where 1=1 
";
            if (Condition != null)
                Sql += Condition;
            Sql += " Order By D.OrderStr ";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 根据权限查询相关的考勤单位设置
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryByRight(string Condition)
        {
            // Same as Query, except rights come from F_GetUserDeparetmentRight with the same fixed
            // first argument used in NoAduit.
            string Sql = $@" Select A.*,U.UserName,
 D.DepartmentName,D.AncestorName,D.Layer,D.AncestorID 
 From HR_WorkCheckDepartment A WITH(NOLOCK) 
 Inner Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID 
 Inner Join F_GetUserDeparetmentRight('10401515',{COSystemLib.Ado.SystemUsers.UserID}) DR ON A.DepartmentID=DR.DepartmentID 
 Left Join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 where 1=1 
";
            if (Condition != null)
                Sql += Condition;
            Sql += " Order By D.OrderStr ";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 添加 设置为考勤部门
        /// </summary>
        /// <param name="DepartmentID"></param>
        public ReturnCode Add(string DepartmentID)
        {
            // The table variable keeps only requested IDs that exist in System_Department and are
            // not already configured, so unknown and duplicate IDs are dropped. Both the insert
            // and the log use this set. Each inserted row records the current user as UserID. The
            // final Count(*) reports how many rows were added.
            string Sql = $@"Declare @Table Table(DepartmentID bigint) 
Insert Into @Table(DepartmentID)
Select D.DepartmentID From System_Department D WITH(NOLOCK) Where D.DepartmentID IN({PublicFuction.FormatIN(DepartmentID)}) 
And Not Exists(Select 1 From HR_WorkCheckDepartment W WITH(NOLOCK) Where W.DepartmentID=D.DepartmentID ) 
Insert Into HR_WorkCheckDepartment(DepartmentID,UserID) 
Select DepartmentID,{COSystemLib.Ado.SystemUsers.UserID} From @Table 
Insert Into HR_WorkCheckDepartment_Log(DepartmentID,Summary,CreateUserID,CreateTime) 
Select DepartmentID,'新增为考勤部门',{COSystemLib.Ado.SystemUsers.UserID},GETDATE() From @Table 
Select Count(*) C From @Table ";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            ReturnCode rc = new ReturnCode();
            // Count(*) always produces one row, so a completed batch takes this branch even when
            // nothing was inserted. For example, if every ID is already configured, the result is
            // Code 100 with a count of 0.
            if (dt.Rows.Count > 0) {
                // Spaces and single quotes are stripped so the cache keys match plain IDs; for
                // example, "'12', 15" becomes "12" and "15". Every requested ID is refreshed,
                // including ones the insert skipped.
                string[] IDs = (DepartmentID ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < IDs.Length; i++)
                    IsCanEdited(IDs[i].Trim().Trim('\''), true);
                rc.Code = 100;
                rc.Summary = "成功设置" + dt.Rows[0][0].ToString() + "个部门";
            } else {
                rc.Code = -100;
            }
            return rc;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Del(string ID)
        {
            DataTable dt = new DataTable();
            // The DepartmentIDs are read before the delete, because afterwards the rows are gone
            // and the cache could not be refreshed for them.
            DataSource.Query("Select DepartmentID From HR_WorkCheckDepartment(nolock) Where ID IN(" + PublicFuction.FormatIN(ID) + ") ", null, dt);
            // The log insert runs before the delete in the same batch, because it reads
            // DepartmentID from the rows about to be removed.
            string Sql = $@" Insert Into HR_WorkCheckDepartment_Log(DepartmentID,Summary,CreateUserID,CreateTime) 
 Select DepartmentID,'删除考勤部门',{COSystemLib.Ado.SystemUsers.UserID},GETDATE() 
 FROM HR_WorkCheckDepartment WITH(NOLOCK) 
 WHERE ID IN({PublicFuction.FormatIN(ID)}) 
 Delete HR_WorkCheckDepartment Where ID IN({PublicFuction.FormatIN(ID)}) ";
            ReturnCode rc = DataSource.Execute(Sql, null);
            foreach(DataRow dr in dt.Rows) {
                IsCanEdited(dr["DepartmentID"].ToString(), true);
            }
            return rc;
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="ID"></param>
        /// <param name="Summary"></param>
        /// <returns></returns>
        public ReturnCode Edit(Hashtable ht, long ID, string Summary,string DepartmentID)
        {
            // Starts from the update SQL that PublicFunction.GetUpdateSql returns for ht and row
            // ID. A log row is appended only when Summary is not "". A null Summary also passes
            // that test and is logged as an empty string.
            string Sql = PublicFunction.GetUpdateSql(ht, "HR_WorkCheckDepartment", ID);
            ParameterList pl = null;
            if (Summary != "") {
                Sql += $@" Insert Into HR_WorkCheckDepartment_Log(DepartmentID,Summary,CreateUserID,CreateTime) 
Select @DepartmentID,@Summary,{COSystemLib.Ado.SystemUsers.UserID},GETDATE() 
";
                pl = new ParameterList();
                pl.addParameter("@DepartmentID", SqlDbType.NVarChar, 0, DepartmentID ?? "");
                pl.addParameter("@Summary", SqlDbType.NVarChar, 0, Summary ?? "");
            }
            ReturnCode rc=DataSource.Execute(Sql, pl);
            // The whole cache is cleared, not just this department's entry. A descendant's cached
            // value can come from this department's CanEdited flag through the ancestor walk, so
            // those entries could be out of date. DepartmentID is then recomputed straight away.
            lock (CanEditHashTable)
                CanEditHashTable.Clear();
            IsCanEdited(DepartmentID, true);
            return rc;
        }

        /// <summary>
        /// 查询可编辑状态的上级
        /// </summary>
        /// <param name="DepartmentID"></param>
        /// <returns></returns>
        public DataTable QueryCanEdited(string DepartmentID)
        {
            // A recursive CTE climbs from the department through FatherDepartmentID to its
            // ancestors. Only the configured members of that chain are kept, sorted by Layer
            // descending. This is the same chain and order that IsCanEdited reads, but every row
            // is returned and nothing is cached.
            string Sql = @"
;with cte as(  
select A.DepartmentID,A.FatherDepartmentID,A.Layer,A.AncestorID,A.DepartmentName from System_Department A  WITH(NOLOCK) where A.DepartmentID=@DepartmentID 
union all  
select A.DepartmentID,A.FatherDepartmentID,A.Layer,A.AncestorID,A.DepartmentName from System_Department a  WITH(NOLOCK)
join cte b on a.DepartmentID=b.FatherDepartmentID ) 
select a.Layer,a.AncestorID,a.DepartmentID,a.DepartmentName,b.CanEdited from cte a 
inner join HR_WorkCheckDepartment b  WITH(NOLOCK) on a.DepartmentID=b.DepartmentID 
order by Layer desc ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@DepartmentID", SqlDbType.BigInt, 0, DepartmentID);
            DataTable dt = new DataTable();
            DataSource.Query(Sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// This cache is static and shared across instances and threads. It maps a department id
        /// string to a bool. Writes take the lock, but the read in IsCanEdited does not.
        /// </summary>
        static Hashtable CanEditHashTable = new Hashtable();
        /// <summary>
        /// 判断是否可编辑状态
        /// </summary>
        /// <param name="DepartmentID"></param>
        /// <returns></returns>
        public bool IsCanEdited(string DepartmentID, bool IsRefresh = false)
        {
            // Unless IsRefresh is set, a cached value is returned without querying. Keys are
            // compared as given, so "12" and " 12" are separate entries.
            if (CanEditHashTable.ContainsKey(DepartmentID) && !IsRefresh)
                return bool.Parse(CanEditHashTable[DepartmentID].ToString());
            if (IsRefresh)
                lock (CanEditHashTable)
                    CanEditHashTable.Remove(DepartmentID);
            string Sql = @"
                                        ;with cte as(  
                                        select A.DepartmentID,A.FatherDepartmentID,A.Layer from System_Department A WITH(NOLOCK) where A.DepartmentID=@DepartmentID 
                                        union all  
                                        select A.DepartmentID,A.FatherDepartmentID,A.Layer from System_Department A WITH(NOLOCK) 
                                        join cte b on A.DepartmentID=b.FatherDepartmentID ) 
                                        select top 1 b.CanEdited from cte a 
                                        inner join HR_WorkCheckDepartment b WITH(NOLOCK) on a.DepartmentID=b.DepartmentID 
                                        order by A.Layer desc ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@DepartmentID", SqlDbType.BigInt, 0, DepartmentID);
            DataTable dt = new DataTable();
            DataSource.Query(Sql, pl, dt);
            // If no department in the chain is configured, the result is true. Otherwise the
            // result is CanEdited of the first row by Layer descending, equal to 1. For example, a
            // chain with Layer 3 (CanEdited 0) and Layer 1 (CanEdited 1) gives false.
            bool IsTrue= dt.Rows.Count<=0 || COSystemLib.Base.PublicFuction.CNullToInt(dt.Rows[0]["CanEdited"]) == 1;
            lock (CanEditHashTable)
                CanEditHashTable[DepartmentID] = IsTrue;
            return IsTrue;
        }
        /// <summary>
        /// 查询日志
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryLog(string Condition)
        {
            // Returns log rows for departments in the user's rights, with the creator's name.
            // Condition follows the same rules as in Query: it is appended after "where 1=1", and
            // ORDER BY is added after it.
            string Sql = $@" Select A.*,U.UserName AS CreateUserName,
 D.DepartmentName,D.AncestorName,D.Layer,D.AncestorID 
 From HR_WorkCheckDepartment_Log A WITH(NOLOCK) 
 Inner Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID={COSystemLib.Ado.SystemUsers.UserID} And A.DepartmentID=DR.DepartmentID 
 Left Join System_Users U WITH(NOLOCK) ON A.CreateUserID=U.UserID 
 where 1=1 
";
            if (Condition != null)
                Sql += Condition;
            Sql += " Order By D.OrderStr ";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }

    }

}
