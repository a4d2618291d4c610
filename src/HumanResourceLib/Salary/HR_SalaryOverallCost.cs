/*
 * Manages salary cost items in HR_SalaryOverallCost and per-department cost records in
 * HR_SalaryTotalOverallCost, where each cost item also exists as a Money column of the department
 * table. Save and Del keep that column set in step with the items: saving adds or renames a
 * column, and deleting drops it. Department records carry an IsMax flag that marks the latest row
 * per department and bonus kind. SaveDep clears the flag on older rows when it inserts, and Delete
 * hands it to the newest remaining row. Most queries append caller-supplied SQL text after "Where
 * 1=1". The paged queries return one page plus a total count read from a second result set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using COSystemLib.BPMWorkFlow;
using COSystemLib.Log;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 总费用业务层
    /// </summary>
    public class SalaryOverallCost : BusinessBase
    {
        public SalaryOverallCost()
            : base("HR_SalaryOverallCost")
        {
        }

        /// <summary>
        /// 查询的总的薪酬费用数据
        /// </summary>
        /// <returns></returns>
        public DataTable QueryOverallCost(string Condition)
        {
            // Condition is raw SQL appended after "Where 1=1", so it has to start with a
            // connective such as " and ". The left join keeps records whose department row is
            // absent, leaving their name columns null.
            string sql = @"Select A.*,B.DepartmentName,B.AncestorName 
 From HR_SalaryTotalOverallCost A WITH(NOLOCK) 
 left join System_Department B WITH(NOLOCK) on a.DepartmentID=B.DepartmentID 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += @" Order By A.ID 
";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 生成调薪日志
        /// </summary>
        /// <param name="ht">变更的薪资</param>
        public ReturnCode addlog(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The caller's Hashtable is modified in place. Hashtable.Add throws if the caller
            // already put a UserID or OperatorDate key in it.
            ht.Add("UserID", SystemUsers.UserID);
            // The timestamp is sent as text in the current culture's format, not as a typed date
            // parameter.
            ht.Add("OperatorDate", DateTime.Now.ToString());
            sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryOverallCostLog"));
            sb.Append("\n");

            if (sb.Length > 0)
                rc = DataSource.Execute(sb.ToString());
            return rc;
        }

        /// <summary>
        /// 删除记录并重置该部门的最新标记
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(Int64 ID)
        {
            ReturnCode rc = new ReturnCode();

            ParameterList p = new ParameterList();
            p.addParameter("@ID", SqlDbType.BigInt, 0, ID);

            // The delete runs as a single batch. It reads the row's department and bonus kind,
            // then finds the latest StartDate among the other rows of that department and kind,
            // excluding this ID. Every row of the department with that StartDate gets ismax=1, and
            // only then is the row deleted. Example: rows dated January and March, with March
            // flagged. Deleting March gives MAX = January, so the January row is flagged. If no
            // other row exists, MAX is NULL, the equality matches nothing, and no flag is set.
            string sql = @" 
                    Declare @DepID varchar(20)
                    Declare @IsAnnualBonus int
                    select @DepID=DepartmentID,@IsAnnualBonus=ISNULL(IsAnnualBonus,0) FROM HR_SalaryTotalOverallCost WITH(NOLOCK) where id=@ID
                    update A set ismax=1 from HR_SalaryTotalOverallCost a 
                    where A.DepartmentID=@DepID AND StartDate=( select MAX(StartDate) from HR_SalaryTotalOverallCost where id<>@ID and DepartmentID=@DepID AND ISNULL(IsAnnualBonus,0)=@IsAnnualBonus)
                    DELETE FROM HR_SalaryTotalOverallCost WHERE ID =@ID ";
            rc = DataSource.Execute(sql, p);
            return rc;
        }

        /// <summary>
        /// 停用启用的设置
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public ReturnCode Stop(Int64 ID, Int64 Status)
        {
            ReturnCode rc = new ReturnCode();
            // Unlike SetStatus, this writes the status without adding an operation-log entry.
            string sql = @"Update HR_SalaryOverallCost Set Status=@Status 
 Where ID=@ID 
";
            ParameterList p = new ParameterList();
            p.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            p.addParameter("@Status", SqlDbType.Int, 0, Status);

            rc = DataSource.Execute(sql, p);
            return rc;
        }

        /// <summary>
        /// 查询的使用中的总的费用项目
        /// </summary>
        /// <returns></returns>
        public DataTable QueryOrderByAll(string Condition)
        {
            // StatusName gives the enabled label for 1 and the disabled label for 0 or NULL; any
            // other status yields NULL. Only items with Status=1 are returned, which is what
            // IsExists relies on.
            string sql = @"Select A.*,case when a.Status=1 then '启用' when isnull(a.Status,0)=0 then '停用' end as StatusName 
 From HR_SalaryOverallCost A WITH(NOLOCK) 
 Where a.Status=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += @" Order By A.OrderID,A.ID 
";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询的全部的总的费用项目
        /// </summary>
        /// <returns></returns>
        public DataTable QueryAllOverallCost(string Condition)
        {
            // Same projection and ordering as QueryOrderByAll, but items of every status are
            // included.
            string sql = @"Select A.*,case when a.Status=1 then '启用' when isnull(a.Status,0)=0 then '停用' end as StatusName 
 From HR_SalaryOverallCost A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += @" Order By A.OrderID,A.ID 
";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public ReturnCode SetStatus(string ID, string Status)
        {
            ReturnCode rc = new ReturnCode();
            // The update and the log insert run in one batch. The summary is built by SQL string
            // concatenation, which works because ID and Status are bound as varchar. A NULL in
            // either makes the summary NULL.
            string sql = @" Update HR_SalaryOverallCost Set Status=@Status where ID=@ID 
";
            sql += @"INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP)
                    SELECT @UserID,'费用项目ID:'+@ID+',状态改为:'+@Status,GETDATE(),@IP 
";
            ParameterList p = new ParameterList();
            p.addParameter("@ID", SqlDbType.VarChar, 50, ID);
            p.addParameter("@Status", SqlDbType.VarChar, 50, Status);
            p.addParameter("@UserID", SqlDbType.VarChar, 50, SystemUsers.UserID.ToString());
            p.addParameter("@IP", SqlDbType.VarChar, 50, SystemUsers.UserHostAddress);
            rc = DataSource.Execute(sql, p);
            return rc;
        }

        /// <summary>
        /// 删除费用项目
        /// </summary>
        /// <param name="OverallCostID"></param>
        /// <returns></returns>
        public ReturnCode Del(Int64 OverallCostID)
        {
            // The item's name is also a column of HR_SalaryTotalOverallCost. If that column
            // exists, its bound default constraint is found through cdefault and dropped first,
            // because SQL Server will not drop a column that still has a default. When the column
            // has no default, object_name returns NULL and the NULL != '' test is not true, so
            // only the column is dropped. The user rows and the item row are deleted afterwards.
            // An unknown ID leaves the name NULL, so nothing is altered or deleted.
            string sql = @"Declare @OverallCostName varchar(200),@name varchar(300) 
 Select @OverallCostName=OverallCostName From HR_SalaryOverallCost Where ID=@OverallCostID 
if exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalOverallCost' and b.name=@OverallCostName  
) 
 begin 
select @name=object_name(cdefault) from sysobjects a 
  left join sysColumns b on a.id=b.id 
	    where a.name='HR_SalaryTotalOverallCost' and b.name=@OverallCostName
 if(@name!='')
   begin 
	    exec ('alter table HR_SalaryTotalOverallCost drop CONSTRAINT ['+ @name +']') 
   end  
	exec ('alter table HR_SalaryTotalOverallCost  
	drop column ['+@OverallCostName+']  ') 
end 
Delete From HR_SalaryUserOverallCost Where OverallCostID=@OverallCostID 
Delete From HR_SalaryOverallCost Where ID=@OverallCostID 
";
            ParameterList p = new ParameterList();
            p.addParameter("@OverallCostID", SqlDbType.BigInt, 0, OverallCostID);

            return DataSource.Execute(sql, p);
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Both variables are declared once at the top because both branches and the
            // column-sync block below use them.
            sb.Append(@"Declare @OverallCostID bigint,@OldOverallCostName varchar(2000) 
");
            try
            {
                // Only the first 'ζ'-separated segment is read; an empty SaveString still yields
                // one empty segment.
                string[] SaveArray = SaveString.Split(new char[] { 'ζ' });

                Hashtable ht = PublicFunction.Str2HashTable(SaveArray[0]);
                // For an update, the old name is captured before the update runs so the sync block
                // can detect a rename. ID is removed so it is not written as a column.
                if (ht["ID"] != null)
                {
                    Int64 ID = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    sb.Append(@"Select @OverallCostID=" + ID + @" 
");
                    sb.Append(@"Select @OldOverallCostName=OverallCostName From HR_SalaryOverallCost Where ID=@OverallCostID 
");
                    sb.Append(PublicFunction.GetUpdateSql(ht, "HR_SalaryOverallCost", ID));
                }
                else
                {
                    // For an insert, SCOPE_IDENTITY supplies the new item's ID.
                    // @OldOverallCostName stays NULL, so the sync block always takes the
                    // add-column path.
                    sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryOverallCost"));
                    sb.Append(@"Select @OverallCostID=SCOPE_IDENTITY() 
");
                }

                // Column sync: renaming an item from Bonus to Award, with a Bonus column present,
                // runs sp_rename on HR_SalaryTotalOverallCost.[Bonus], so stored amounts are kept.
                // In every other case a Money column with default 0 is added, unless one with the
                // new name already exists. A rename whose old column is missing therefore adds a
                // fresh empty column. Any ']' in the name is doubled for bracket quoting.
                sb.Append(@"Declare @OverallCostName varchar(200)
Select @OverallCostName=OverallCostName From HR_SalaryOverallCost Where ID=@OverallCostID 
if(@OldOverallCostName Is Not Null) AND @OldOverallCostName<>@OverallCostName AND exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalOverallCost' and b.name=@OldOverallCostName  
) 
Begin 
  Set @OldOverallCostName='HR_SalaryTotalOverallCost.['+REPLACE(@OldOverallCostName,']',']]')+']' 
  EXEC  sp_rename   @OldOverallCostName,   @OverallCostName,   'COLUMN '  End 
Else 
Begin 
if Not exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryTotalOverallCost' and b.name=@OverallCostName  
) 
 begin 
	exec ('alter table HR_SalaryTotalOverallCost  
	add ['+REPLACE(@OverallCostName,']',']]')+'] Money default(0)  ') 
end 
end 
");
                sb.Append("\n");

                if (sb.Length > 0)
                    rc = DataSource.Execute(sb.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions raised while the batch is built or run are returned as Code -100 with
                // the exception message instead of being thrown.
                rc.Code = -100;
                rc.Summary = ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// Pages the distinct (userid, SalaryMonth, PayMonth) rows of HR_SalaryMonthAdditional
        /// together with user, department and parameter names. currentPage is zero-based: pageSize
        /// 20 and currentPage 2 select rowIndex 41 to 60. A custom orderby must use the aliases d,
        /// p1, p2 and c that the default and the joins use.
        /// </summary>
        public DataTable Query(string condition, string condition1, string SalaryMonth, int pageSize, int currentPage, string orderby, out int totalCount)
        {
            orderby = string.IsNullOrEmpty(orderby) ? " d.orderstr,p1.orderid,p2.orderid " : orderby;
            System.Text.StringBuilder SQLText = new System.Text.StringBuilder();
            SQLText.AppendLine("select * from ");
            SQLText.AppendLine("(");
            SQLText.AppendLine("	    select row_number()over (order by " + orderby + ") rowIndex,");
            SQLText.AppendLine("         A.*,C.UserName,D.DepartmentName,D.AncestorName,D.DepartmentID, ");
            SQLText.AppendLine("         c.workdate,c.PostTitle,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName ");
            SQLText.AppendLine("     from( select distinct a.userid,a.SalaryMonth,a.PayMonth from HR_SalaryMonthAdditional A WITH(NOLOCK)) a ");
            SQLText.AppendLine("     left JOIN System_Users C  WITH(NOLOCK) ON A.UserID=C.UserID ");
            SQLText.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
            SQLText.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
            SQLText.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
            SQLText.AppendLine("     where 1=1 " + condition);
            SQLText.AppendLine(") mail");
            SQLText.AppendLine("where mail.rowIndex between " + (pageSize * currentPage + 1) + " and  " + (pageSize * (currentPage + 1)));
            SQLText.AppendLine(" ");
            // The total counts distinct users that match condition, while each page row is a
            // user-month combination.
            SQLText.AppendLine("select COUNT(distinct A.userid ) ");
            SQLText.AppendLine("     from HR_SalaryMonthAdditional A WITH(NOLOCK) ");
            SQLText.AppendLine("     left JOIN System_Users C  WITH(NOLOCK) ON A.UserID=C.UserID ");
            SQLText.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
            SQLText.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
            SQLText.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
            SQLText.AppendLine("     where 1=1 " + condition);
            DataSet ds = new DataSet();
            DataSource.Query(SQLText.ToString(), ds);

            DataTable dt = ds.Tables[0];

            // When the page is empty, the method lists users from System_Users filtered by
            // condition1 instead. Every row is stamped with SalaryMonth, and totalCount is taken
            // from that fallback count. A page number past the end also lands here.
            if (dt.Rows.Count <= 0 || dt == null)
            {
                DataSet ds1 = new DataSet();
                System.Text.StringBuilder SQLText1 = new System.Text.StringBuilder();
                SQLText1.AppendLine("select * from ");
                SQLText1.AppendLine("(");
                SQLText1.AppendLine("	    select row_number()over (order by " + orderby + ") rowIndex,");
                // SalaryMonth is formatted as yyyy-MM and embedded as a quoted literal, so every
                // fallback row carries the same month.
                SQLText1.AppendLine("         c.UserID,'" + PublicFuction.CNullToDate(SalaryMonth, "yyyy-MM") + "' as SalaryMonth,C.UserName,D.DepartmentName,D.AncestorName,D.DepartmentID,");
                SQLText1.AppendLine("         c.workdate,c.PostTitle,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName ");
                SQLText1.AppendLine("     from System_Users C  WITH(NOLOCK) ");
                SQLText1.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
                SQLText1.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
                SQLText1.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
                SQLText1.AppendLine("     where 1=1 " + condition1);
                SQLText1.AppendLine(") mail");
                SQLText1.AppendLine("where mail.rowIndex between " + (pageSize * currentPage + 1) + " and  " + (pageSize * (currentPage + 1)));
                SQLText1.AppendLine(" ");
                SQLText1.AppendLine("select COUNT(C.userid ) ");
                SQLText1.AppendLine("     from System_Users C  WITH(NOLOCK) ");
                SQLText1.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
                SQLText1.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
                SQLText1.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
                SQLText1.AppendLine("     where 1=1 " + condition1);
                DataSource.Query(SQLText1.ToString(), ds1);
                dt = ds1.Tables[0];
                totalCount = PublicFuction.CNullToInt(ds1.Tables[1].Rows[0][0]);
            }
            else
            {
                totalCount = PublicFuction.CNullToInt(ds.Tables[1].Rows[0][0]);
            }

            return dt;
        }

        /// <summary>
        /// 部门总费用查询
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="pageSize"></param>
        /// <param name="currentPage"></param>
        /// <param name="orderby"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable Query(string condition, int pageSize, int currentPage, string orderby, out int totalCount)
        {
            // The default order lists departments by their OrderID and shows the newest StartDate
            // first within each. The inner join to System_UserDepartmentRight limits rows to
            // departments granted to the current user. The count query repeats the same joins and
            // condition, so totalCount covers the same row set.
            orderby = string.IsNullOrEmpty(orderby) ? " B.OrderID,A.StartDate desc" : orderby;
            System.Text.StringBuilder SQLText = new System.Text.StringBuilder();
            SQLText.AppendLine("select * from ");
            SQLText.AppendLine("(");
            SQLText.AppendLine("	 select row_number()over (order by " + orderby + ") rowIndex,");
            SQLText.AppendLine("  a.*,B.DepartmentName,B.AncestorName,B.OrderID ");
            SQLText.AppendLine("  From HR_SalaryTotalOverallCost A WITH(NOLOCK)  ");
            SQLText.AppendLine("  LEFT JOIN System_Department B WITH(NOLOCK) on a.DepartmentID=B.DepartmentID ");
            SQLText.AppendLine("  Inner Join System_UserDepartmentRight DR ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = A.DepartmentID  ");
            SQLText.AppendLine("  where 1=1 " + (!string.IsNullOrEmpty(condition) ? condition : ""));
            SQLText.AppendLine(" ) mail");
            SQLText.AppendLine(" where mail.rowIndex between " + (pageSize * currentPage + 1).ToString() + " and  " + (pageSize * (currentPage + 1)).ToString());
            SQLText.AppendLine(" ");
            // COUNT(a.DepartmentID) counts the matching rows, since the inner join requires a
            // department ID.
            SQLText.AppendLine("  select COUNT(a.DepartmentID) as totalCount ");
            SQLText.AppendLine("  From HR_SalaryTotalOverallCost A WITH(NOLOCK)  ");
            SQLText.AppendLine("  LEFT JOIN System_Department B WITH(NOLOCK) on a.DepartmentID=B.DepartmentID ");
            SQLText.AppendLine("  Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = A.DepartmentID  ");
            SQLText.AppendLine("  where 1=1 " + (!string.IsNullOrEmpty(condition) ? condition : ""));
            DataSet ds = new DataSet();
            DataSource.Query(SQLText.ToString(), ds);
            DataTable dt = ds.Tables[0];
            totalCount = PublicFuction.CNullToInt(ds.Tables[1].Rows[0][0]);

            return dt;
        }

        /// <summary>
        /// 保存部门总费用
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode SaveDep(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                // An ID of null or "0" means a new record. A key the caller already supplied, such
                // as UpdateTime, makes Hashtable.Add throw, which ends in Code -100.
                if (ht["ID"] != null && PublicFuction.CNullToStr(ht["ID"]) != "0")
                {
                    Int64 ID = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    ht.Add("UpdateTime", DateTime.Now.ToString());
                    ht.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    sb.Append(PublicFunction.GetUpdateSql(ht, "HR_SalaryTotalOverallCost", ID));
                }
                else
                {
                    ht.Remove("ID");
                    ht.Add("UpdateTime", DateTime.Now.ToString());
                    ht.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    ht.Add("CreateTime", DateTime.Now.ToString());
                    ht.Add("CreateUserID", SystemUsers.UserID.ToString());
                    // The new row starts as the latest (IsMax 1), and the following update clears
                    // IsMax on the department's other rows of the same kind. Rows with
                    // IsAnnualBonus '1' form one group, and NULL or any other value form the
                    // other. This method never declares @ID, so the batch only runs if the text
                    // from GetInsertSql declares and sets it.
                    ht.Add("IsMax", 1);
                    sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryTotalOverallCost"));

                    if (ht["IsAnnualBonus"] != null && PublicFuction.CNullToStr(ht["IsAnnualBonus"]) == "1")
                    {
                        // The DepartmentID value is passed through FormatIN to build the IN list.
                        sb.Append(" update HR_SalaryTotalOverallCost set ismax=0 where id<>@ID AND departmentid IN (" + PublicFuction.FormatIN(PublicFuction.CNullToStr(ht["DepartmentID"])) + ") AND IsAnnualBonus='1'");
                    }
                    else
                    {
                        sb.Append(" update HR_SalaryTotalOverallCost set ismax=0 where id<>@ID AND departmentid IN (" + PublicFuction.FormatIN(PublicFuction.CNullToStr(ht["DepartmentID"])) + ") AND ISNULL(IsAnnualBonus,0)<>'1'");
                    }
                }

                if (sb.Length > 0)
                    rc = DataSource.Execute(sb.ToString());
            }
            catch (Exception ex)
            {
                rc.Code = -100;
                rc.Summary = ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// 查询最新一条记录
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable LastOverall(string Condition)
        {
            // Returns at most one row: the matching record with the latest StartDate. The result
            // is an empty table when nothing matches.
            string sql = @" Select top 1 A.* 
 From HR_SalaryTotalOverallCost A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                sql += Condition;
            sql += @" Order By A.StartDate desc 
";
            System.Data.DataTable dt = new System.Data.DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Returns true only for a non-empty Condition that matches at least one active (Status=1)
        /// cost item. An empty Condition returns false without querying, and inactive items are
        /// never considered.
        /// </summary>
        public bool IsExists(string Condition)
        {
            DataTable dt = new DataTable();
            //判断是否存在
            if (!string.IsNullOrEmpty(Condition))
            {
                dt = QueryOrderByAll(Condition);
                if (dt.Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }



        /// <summary>
        /// 部门总费用--操作记录
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <returns></returns>
        public DataTable QueryLog(string Condition, int PageSize, int PageIndex)
        {
            // Reads the HR_SalaryOverallCostLog rows that addlog writes, joining department by
            // BusinessID and user by UserID. The rows are limited to departments granted to the
            // current user. Paging and filtering are delegated to Query_Page, ordered on
            // OperatorDate.
            string columnStr = @" A.*,B.DepartmentName,B.AncestorName,su.UserName 
";
            string tableStr = @" HR_SalaryOverallCostLog A WITH(NOLOCK) 
 left join System_Department B WITH(NOLOCK) on a.BusinessID=B.DepartmentID 
 left join System_Users SU WITH(NOLOCK) on a.UserID=su.UserID 
 Inner Join System_UserDepartmentRight DR ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = A.BusinessID  " + @"
";
            string orderbyStr = @" A.OperatorDate ";
            int Direction = 1;
            DataTable dt = new DataTable();
            DataSource.Query_Page(tableStr, columnStr, orderbyStr, Condition, PageSize, PageIndex, Direction, out dt);
            return dt;
        }
    }
}
