/*
 * Maintains salary item definitions in HR_SalarySet, their formula rows in HR_SalaryLevel and
 * HR_SalaryLevelList, and two matching columns per item in HR_SalaryReportDetail. One is a Money
 * column named after the item, and the other is a varchar(max) column with the '备注' (remark)
 * suffix. Save turns a 'ζ'-separated string into one T-SQL batch. Inside that batch, GetInsertSql
 * and GetSalaryLevelList emit statements that share the batch variables @SalaryID and
 * @SalaryLevelID, so they only work there. delete removes the report columns and the dependent
 * rows. The other methods read items through appended condition text, manage per-department
 * comparison data, and check or clear the per-user temp table HR_SalaryTotalTemp.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using COSystemLib;
using COSystemLib.Base;
using Newtonsoft.Json;
using System.Collections;
using System.Text;
using System.Data.SqlClient;

namespace HumanResourceLib.Salary
{
    public class SalarySet : COSystemLib.BusinessBase
    {
        public SalarySet() : base("HR_SalarySet") { }


        /// <summary>
        /// 检查工资项是否存在
        /// </summary>
        public DataTable CheckDel(string SalaryID)
        {
            // Created before the try so the catch can return it. Any failure, including a missing
            // UserID session entry (ToString on null throws), yields this empty table instead of
            // an exception.
            DataTable dtCheckDel = new DataTable();
            try
            {
                ParameterList myProcParms = new ParameterList();
                myProcParms.addParameter("@SalaryID", System.Data.SqlDbType.VarChar, 2000, SalaryID);
                // The user ID comes from the HTTP session here, whereas DelUserSalaryCountog and
                // Save read COSystemLib.Ado.SystemUsers.UserID.
                myProcParms.addParameter("@UserID", System.Data.SqlDbType.VarChar, 2000, System.Web.HttpContext.Current.Session["UserID"].ToString());
                COSystemLib.DataSource.RunProc("HR_Salary_CheckDel", myProcParms, dtCheckDel);
                myProcParms.clareParameters();
                return dtCheckDel;
            }
            catch
            {
                return dtCheckDel;
            }
        }
        /// <summary>
        /// 检查职位工资是否存在
        /// </summary>
        public DataTable CheckWellDel(string WellID)
        {
            DataTable dtCheckWellDel = new DataTable();
            try
            {
                ParameterList myProcParms = new ParameterList();
                myProcParms.addParameter("@WellID", System.Data.SqlDbType.VarChar, 2000, WellID);
                myProcParms.addParameter("@UserID", System.Data.SqlDbType.VarChar, 2000, System.Web.HttpContext.Current.Session["UserID"].ToString());
                // Uses the same stored procedure as CheckDel; the only difference is that @WellID
                // is sent in place of @SalaryID.
                COSystemLib.DataSource.RunProc("HR_Salary_CheckDel", myProcParms, dtCheckWellDel);
                myProcParms.clareParameters();
                return dtCheckWellDel;
            }
            catch
            {
                return dtCheckWellDel;
            }
        }
        /// <summary>
        /// 清除当前用户的工资临时数据
        /// </summary>
        /// <returns></returns>
        public ReturnCode DelUserSalaryCountog()
        {
            ParameterList myProcParms = new ParameterList();
            myProcParms.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // Removes only the current user's temp salary rows, then sets that user's operate-log
            // rows from Status 1 to 0 with a save time. The log update runs even when no temp rows
            // existed. After this runs, IsSalaryEdit no longer lists the current user.
            string strSql = @" IF Exists(Select Top 1 1 From HR_SalaryTotalTemp WITH(NOLOCK) Where CreateUserID =@UserID ) 
Begin
    Delete From HR_SalaryTotalTemp Where CreateUserID =@UserID 
End 
Update HR_SalaryOperateLog Set [Status]=0,SaveTime=GETDATE() Where [Status]=1 And UserID=@UserID 
";
            ReturnCode rc = COSystemLib.DataSource.Execute(strSql, myProcParms);
            myProcParms.clareParameters();
            return rc;
        }
        /// <summary>
        /// 查找所有
        /// </summary>
        public override int findAll()
        {
            // Parameter type 26 supplies the display name of SalaryType. The LEFT JOIN keeps items
            // with no matching parameter value and leaves their SalaryTypeName NULL.
            string strsql = @"SELECT A.* ,B.ParamValueName AS SalaryTypeName FROM HR_SalarySet A WITH(NOLOCK) 
 LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.SalaryType = B.ParamValue AND B.ParamTypeID = 26
 ORDER BY  A.OrderId";
            return this.submit(strsql);
        }
        /// <summary>
        /// 查询工资项
        /// </summary>
        public DataTable Query(string Condition)
        {
            // IsExp is 1 for items with at least one HR_SalaryLevel formula row and NULL
            // otherwise. The DISTINCT subquery stops an item with several formula rows from
            // appearing more than once.
            string strsql = @"SELECT A.* ,B.ParamValueName AS SalaryTypeName,C.IsExp FROM HR_SalarySet A WITH(NOLOCK) 
 LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.SalaryType = B.ParamValue AND B.ParamTypeID = '26'
 Left Join (Select Distinct SalaryID,1 IsExp From HR_SalaryLevel WITH(NOLOCK)) C On A.SalaryID=C.SalaryID  Where 1=1 
";
            // Condition is appended verbatim after "Where 1=1", so it must begin with AND or OR.
            // Null or empty returns every item.
            if (!String.IsNullOrEmpty(Condition))
                strsql += Condition;
            strsql += " ORDER BY  A.OrderId ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strsql, null, dt);
            return dt;
        }
        /// <summary>
        /// 按条件查找工资项
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable findSalary(string condition)
        {
            string strSQL = "SELECT * from HR_SalarySet WITH(NOLOCK) WHERE 1=1 And [Status]=1 \n";
            // Only null skips the condition; an empty string just adds a newline after the Status
            // 1 filter.
            if (condition != null)
            {
                strSQL = strSQL + condition + "\n";
            }
            strSQL += " ORDER BY OrderID ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            return dt;
        }
        /// <summary>
        /// 保存工资
        /// </summary>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode myReturn = new ReturnCode();
            DataTable myTable = new DataTable();
            StringBuilder sbSql = new StringBuilder();
            try
            {
                // Segment 0 holds the item's own fields, and each later segment is one formula
                // row, e.g. "itemζrowAζrowB" gives one item and two formula rows.
                string[] strArayy = SaveString.Split('ζ');
                Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(strArayy[0]);
                //用于修改工资二级表中工资项名称
                sbSql.Append("Declare @OldSalaryName varchar(2000),@OldSalaryRemarkName varchar(2000) \n");

                if (ht["ID"] != null)
                {
                    // ID is removed so it is not written as a column. It goes into the batch
                    // variable @ID instead, which the later SQL uses to find the row.
                    Int64 ID = COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    sbSql.Append("Declare @ID bigint \n");
                    sbSql.Append("Select @ID=" + ID + " \n");
                    // The old names are read before the UPDATE text that follows, so the
                    // report-column block below can rename existing columns instead of adding new
                    // ones.
                    sbSql.Append("Select @OldSalaryName=SalaryName From HR_SalarySet WITH(NOLOCK) Where ID=@ID \n");
                    sbSql.Append("Select @OldSalaryRemarkName=SalaryName+'备注' From HR_SalarySet WITH(NOLOCK) Where ID=@ID \n");
                    ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
                    ht.Add("UpdateTime", "GetDate()");
                    sbSql.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "HR_SalarySet", ID));

                }
                else
                {
                    // On insert, @OldSalaryName and @OldSalaryRemarkName are never assigned and
                    // stay NULL, so the report-column block adds columns rather than renaming
                    // them.
                    ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
                    ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
                    sbSql.Append(COSystemLib.Base.PublicFunction.GetInsertSql(ht, "HR_SalarySet"));
                }
                // Keeps HR_SalaryReportDetail in step with the item name. If a column with the old
                // name exists, sp_rename renames it; otherwise a Money column defaulting to 0 is
                // added when no column with the current name exists. The remark column follows the
                // same rule as varchar(max). Example: renaming Bonus to Bonus2 turns [Bonus] into
                // [Bonus2] and [Bonus备注] into [Bonus2备注]. The ']' character is doubled before the
                // dynamic ALTER so such names stay inside the brackets.
                sbSql.Append(@"Declare @SalaryName varchar(200),@SalaryColumn varchar(500)
Select @SalaryName=SalaryName From HR_SalarySet WITH(NOLOCK) Where ID=@ID 
if(@OldSalaryName Is Not Null) AND exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryReportDetail' and b.name=@OldSalaryName  
) 
Begin 
  select @OldSalaryName='HR_SalaryReportDetail.['+@OldSalaryName+']' 
  EXEC  sp_rename   @OldSalaryName,   @SalaryName,   'COLUMN '  End 
Else 
Begin 
if Not exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryReportDetail' and b.name=@SalaryName  
) 
 begin 
	select @SalaryColumn=replace(@SalaryName,']',']]') 
	exec ('alter table HR_SalaryReportDetail  
	add ['+@SalaryColumn+'] Money default(0) ') 
 end 
end 
if(@OldSalaryRemarkName Is Not Null) AND exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryReportDetail' and b.name= @OldSalaryRemarkName  
) 
Begin 
  select @OldSalaryRemarkName='HR_SalaryReportDetail.['+@OldSalaryRemarkName+']' 
  select @SalaryName=@SalaryName +'备注' 
  EXEC  sp_rename   @OldSalaryRemarkName,   @SalaryName ,   'COLUMN '  End 
Else 
Begin 
if Not exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryReportDetail' and b.name=@SalaryName+'备注'  
) 
 begin 
	select @SalaryColumn=replace(@SalaryName+'备注',']',']]') 
	exec ('alter table HR_SalaryReportDetail  
	add ['+@SalaryColumn+'] varchar(max) ') 
 end 
end 
");
                //修改统计公式
                sbSql.Append(@"
Declare @SalaryID varchar(200),@SalaryLevelID bigint 
Select @SalaryID=SalaryID From HR_SalarySet WITH(NOLOCK) Where ID=@ID 
Delete A From HR_SalaryLevelList A WITH(NOLOCK) Left Join HR_SalaryLevel B WITH(NOLOCK) On A.SalaryLevelID=B.ID Where B.SalaryID=@SalaryID 
Delete HR_SalaryLevel Where SalaryID=@SalaryID 
");
                // The batch text just above deletes every HR_SalaryLevelList and HR_SalaryLevel
                // row for @SalaryID, so the segments inserted here replace all formulas. Blank
                // segments, such as the middle one in "itemζAζζB", are skipped.
                for (int i = 1; i < strArayy.Length; i++)
                {
                    if (strArayy[i].Trim().Length > 0)
                    {
                        Hashtable htUnion = COSystemLib.Base.PublicFunction.Str2HashTable(strArayy[i]);
                        // "@SalaryID" matches GetInsertSql's ^@\w+$ rule, so it is emitted
                        // unquoted and refers to the batch variable.
                        htUnion.Add("SalaryID", "@SalaryID");
                        sbSql.Append(GetInsertSql(htUnion, "HR_SalaryLevel"));
                        // Must follow the insert, because these rows use @SalaryLevelID, which
                        // GetInsertSql has just set from SCOPE_IDENTITY().
                        sbSql.Append(GetSalaryLevelList(htUnion));
                    }
                }
                // SELECT @ID makes the item's ID the first result. The temp salary data for this
                // item and user is then rebuilt.
                sbSql.Append(@"
  SELECT @ID exec HR_Salary_CreateSalaryTemp @SalaryID=@SalaryID,@UserID=" + COSystemLib.Ado.SystemUsers.UserID);


                // This runs after every save. sbSql is never empty at this point, so the length
                // check that follows always passes.
                sbSql.Append("\n exec HR_ReduceAssess_CreateView ");
                if (sbSql.Length > 0)
                {
                    COSystemLib.DataSource.Query(sbSql.ToString(), null, myTable);

                }
                // Code is the first cell of the result, i.e. the selected @ID. A value that does
                // not parse as int throws and is reported through the catch.
                myReturn.Code = int.Parse(myTable.Rows[0][0].ToString());
                myReturn.Summary = "操作成功!";
                new COSystemLib.Ado.SystemOperationLog().add(string.Format("工资项{0},保存结果为：{1}", ht["SalaryName"] != null ? ht["SalaryName"].ToString() : "", SaveString));
            }
            catch (Exception e)
            {
                // Any exception, from parsing SaveString through to the database batch, gives Code
                // -100 with the message and writes a failure log entry that includes the raw
                // SaveString.
                myReturn.Code = -100;
                myReturn.Summary = e.Message;
                new COSystemLib.Ado.SystemOperationLog().add(string.Format("工资项保存失败,失败原因：{0},保存参数：{1}", e.Message, SaveString));
            }
            return myReturn;
        }

        /// <summary>
        /// Returns Code -100 with the joined user names while any user, including the caller, has
        /// rows in HR_SalaryTotalTemp; otherwise it returns 100.
        /// </summary>
        public ReturnCode IsSalaryEdit()
        {
            ReturnCode myReturn = new ReturnCode();
            string strSQL = "Select A.UserName From System_Users A WITH(NOLOCK) Where A.UserID IN(Select T.CreateUserID From HR_SalaryTotalTemp T) ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            if (dt.Rows.Count > 0)
            {
                myReturn.Code = -100;
                myReturn.Summary = COSystemLib.Base.PublicFunction.Table2Str(dt, "UserName") + "正在修改工资数据";
                return myReturn;
            }
            else
            {
                myReturn.Code = 100;
            }
            return myReturn;
        }

        public string GetInsertSql(Hashtable ht, string TableName)
        {
            System.Text.StringBuilder sbcolumn = new System.Text.StringBuilder();
            System.Text.StringBuilder strValues = new System.Text.StringBuilder();
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            System.Collections.IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            strSql.Append("Insert Into " + TableName + "\n(");
            while (myEnumerator.MoveNext())
            {
                sbcolumn.Append("[" + COSystemLib.Base.PublicFuction.CStrToSqlStr(myEnumerator.Key.ToString()) + "],");
                if (!myEnumerator.Value.ToString().Equals(""))
                {
                    switch (myEnumerator.Value.ToString().ToLower())
                    {
                        case "getdate()":
                            strValues.Append("GetDate(),");
                            break;
                        default:
                            if (System.Text.RegularExpressions.Regex.IsMatch(myEnumerator.Value.ToString(), @"^@\w+$"))
                                strValues.Append(COSystemLib.Base.PublicFuction.CStrToSqlStr(myEnumerator.Value.ToString()) + ",");
                            else
                                strValues.Append("'" + COSystemLib.Base.PublicFuction.CStrToSqlStr(myEnumerator.Value.ToString()) + "',");
                            break;
                    }
                }
                else
                {
                    strValues.Append("NULL,");
                }
            }
            if (!sbcolumn.ToString().Equals(""))
            {
                // Substring drops the trailing comma from both lists. With an empty hashtable no
                // INSERT is written, but the SCOPE_IDENTITY assignment below is still appended.
                strSql.Append(sbcolumn.ToString().Substring(0, sbcolumn.ToString().Length - 1) + "\n)Values(\n" + strValues.ToString().Substring(0, strValues.ToString().Length - 1) + ")\n");
            }
            strSql.Append("Select @SalaryLevelID=SCOPE_IDENTITY() \n");
            return strSql.ToString();
        }
        public StringBuilder GetSalaryLevelList(Hashtable ht)
        {
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            System.Collections.IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                if (!myEnumerator.Key.ToString().Equals("Express") && !myEnumerator.Key.ToString().Equals("SalaryID"))
                {
                    string strIDS = COSystemLib.Base.PublicFuction.FormatIN(myEnumerator.Value.ToString());
                    if (!String.IsNullOrEmpty(strIDS))
                    {
                        strSql.Append(@"Insert Into HR_SalaryLevelList(SalaryLevelID,TypeID,[SID])
Select @SalaryLevelID,'" + COSystemLib.Base.PublicFuction.CStrToSqlStr(myEnumerator.Key.ToString()) + "',F1 From dbo.f_splitstr('" + COSystemLib.Base.PublicFuction.CStrToSqlStr(strIDS) + @"',',')  
");
                    }
                }
            }
            return strSql;
        }

        /// <summary>
        /// When the requested orderID is already taken, every item at or above it is shifted up by
        /// one before the insert. Example: items at 1, 2, 3 plus a new item at 2 end as 1, 3, 4 and
        /// the new 2. The shift is a separate submit from the insert.
        /// </summary>
        public int add(string salaryID, string salaryName, string isPrint, string orderID, string salaryType, string baseSalaryID, string expressions, string disType, string IsEdit)
        {
            string safeOrderID = COSystemLib.Base.PublicFuction.CStrToSqlStr(orderID ?? "");
            string strsql = @" IF EXISTS (SELECT * FROM HR_SalarySet WITH(NOLOCK) WHERE orderID = '" + safeOrderID + @"') 
 UPDATE HR_SalarySet SET orderID = orderID + 1 WHERE orderID >= '" + safeOrderID + "'";
            this.submit(strsql);
            // Values are queued on the inherited Parameters list and consumed by the final submit.
            // Optional arguments passed as null are left out, so those columns are not set.
            this.Parameters.addParameter("@salaryID", salaryID);
            this.Parameters.addParameter("@salaryName", salaryName);
            this.Parameters.addParameter("@isPrint", isPrint);
            this.Parameters.addParameter("@orderID", orderID);
            this.Parameters.addParameter("@salaryType", salaryType);
            if (baseSalaryID != null)
            {
                this.Parameters.addParameter("@baseSalaryID", baseSalaryID);
            }
            if (expressions != null)
            {
                this.Parameters.addParameter("@expressions", expressions);
            }
            if (IsEdit != null)
            {
                this.Parameters.addParameter("@IsEdit", IsEdit);
            }

            if (disType != null)
            {
                this.Parameters.addParameter("@disType", disType);
            }

            return this.submit(BusinessBase.OperatorType.Add, BusinessBase.LoggerType.Add);
        }

        public int update(string salaryName, string isPrint, string orderID, string salaryType, string baseSalaryID,
            string expressions, string disType, string IsEdit, string id)
        {
            string safeOrderID = COSystemLib.Base.PublicFuction.CStrToSqlStr(orderID ?? "");
            string strsql = @" IF EXISTS (SELECT * FROM HR_SalarySet WITH(NOLOCK) WHERE orderID = '" + safeOrderID + @"') 
 UPDATE HR_SalarySet SET orderID = orderID + 1 WHERE orderID >= '" + safeOrderID + "'";
            this.submit(strsql);
            this.Parameters.addParameter("@salaryName", salaryName);
            this.Parameters.addParameter("@isPrint", isPrint);
            this.Parameters.addParameter("@orderID", orderID);
            this.Parameters.addParameter("@salaryType", salaryType);
            if (baseSalaryID != null)
            {
                this.Parameters.addParameter("@baseSalaryID", baseSalaryID);
            }
            if (expressions != null)
            {
                this.Parameters.addParameter("@expressions", expressions);
            }
            // Unlike add, an empty IsEdit is also skipped here, so update never writes an empty
            // IsEdit.
            if (IsEdit != null && !IsEdit.Equals(""))
            {
                this.Parameters.addParameter("@IsEdit", IsEdit);
            }

            if (disType != null)
            {
                this.Parameters.addParameter("@disType", disType);
            }
            // Restricts the update to one row; null id becomes an empty string in the quoted
            // literal.
            this.Parameters.addConditions("AND", "ID='" + COSystemLib.Base.PublicFuction.CStrToSqlStr(id ?? "") + "'");

            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.Update);
        }

        /// <summary>
        /// Removes an item in one batch: its two report columns are dropped, then dependent rows in
        /// HR_EscapeMoney, HR_Welfare, HR_SalaryLevelList and HR_SalaryLevel, then the item, and
        /// finally the temp data is rebuilt. The name is read first because the columns are found
        /// by name. Each column's default constraint, located through syscolumns.cdefault, is
        /// dropped first, since SQL Server refuses to drop a column that has a default bound to it.
        /// </summary>
        public ReturnCode delete(string salaryId)
        {
            string strDelsql = @" 
 DECLARE @salaryId  varchar(10) 
 SELECT @salaryId= '" + COSystemLib.Base.PublicFuction.CStrToSqlStr(salaryId ?? "") + @"'
Declare @SalaryName varchar(200),@name varchar(300) , @SalaryRemarkName varchar(200) 
 Select @SalaryName=SalaryName From HR_SalarySet WITH(NOLOCK) Where salaryId=@salaryId 
 Select @SalaryRemarkName=@SalaryName+ '备注' 
if exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryReportDetail' and b.name=@SalaryName  
) 
 begin 
 select @name=object_name(cdefault) from sysobjects a 
  left join sysColumns b on a.id=b.id 
	    where a.name='HR_SalaryReportDetail' and b.name=@SalaryName 
 if(@name!='')
   begin 
	    exec ('alter table HR_SalaryReportDetail drop CONSTRAINT ['+ @name +']') 
   end  
	exec ('alter table HR_SalaryReportDetail  
	drop column ['+@SalaryName+']  ') 
end 
if exists( 
	select 1 from sysobjects a left join sysColumns b on a.id=b.id 
	where a.name='HR_SalaryReportDetail' and b.name=@SalaryRemarkName  
) 
 begin 
 select @name=object_name(cdefault) from sysobjects a 
  left join sysColumns b on a.id=b.id 
	    where a.name='HR_SalaryReportDetail' and b.name=@SalaryRemarkName 
 if(@name!='')
   begin 
	    exec ('alter table HR_SalaryReportDetail drop CONSTRAINT ['+ @name +']') 
   end  
	exec ('alter table HR_SalaryReportDetail  
	drop column ['+@SalaryRemarkName+']  ') 
end 
 DELETE From HR_EscapeMoney WHERE salaryId =  @salaryId  DELETE From HR_Welfare WHERE salaryId =  @salaryId  Delete A From HR_SalaryLevelList A Left Join HR_SalaryLevel B On A.SalaryLevelID=B.ID Where B.SalaryID=@salaryId DELETE From HR_SalaryLevel WHERE salaryId = @salaryId  DELETE From HR_SalarySet WHERE salaryId = @salaryId  
  exec HR_Salary_CreateSalaryTemp 
";
            return COSystemLib.DataSource.Execute(strDelsql);
        }
        /// <summary>
        /// 查询对比
        /// </summary>
        public DataTable QueryCompareSalarySet(string DepartmentID)
        {
            // Lists only items without formula rows (C.IsExp IS NULL), each with this department's
            // HR_SalarySetCompare row when one exists; otherwise the B columns are NULL.
            string strsql = @"SELECT A.SalaryID,A.SalaryName,A.OrderID,C.IsExp,B.* FROM HR_SalarySet A WITH(NOLOCK)
                                LEFT JOIN (SELECT * FROM HR_SalarySetCompare WITH(NOLOCK) WHERE DepartmentID=@DepartmentID )B ON A.SalaryID = B.SalaryID
                                Left Join (Select Distinct SalaryID,1 IsExp From HR_SalaryLevel WITH(NOLOCK)) C On A.SalaryID=C.SalaryID
                                WHERE C.IsExp IS NULL 
                                 ";
            strsql += " ORDER BY A.OrderID";
            ParameterList myProcParms = new ParameterList();
            myProcParms.addParameter("@DepartmentID", System.Data.SqlDbType.VarChar, 2000, DepartmentID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strsql, myProcParms, dt);
            return dt;
        }
        /// <summary>
        /// 查询统计名称对比
        /// </summary>
        public DataTable QueryCompareSalaryName(string DepartmentID)
        {
            string strsql = @"SELECT A.* FROM HR_SalarySetCompareTemp A WITH(NOLOCK)
                                WHERE A.DepartmentID=@DepartmentID ";
            ParameterList myProcParms = new ParameterList();
            myProcParms.addParameter("@DepartmentID", System.Data.SqlDbType.VarChar, 2000, DepartmentID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strsql, myProcParms, dt);
            return dt;
        }
        /// <summary>
        /// 保存统计项名称变更(临时表)
        /// </summary>
        public ReturnCode SaveCompareSalarySetTemp(string SaveString, string DepartmentID)
        {
            // The department's temp rows are always deleted first, so each call replaces the whole
            // set. With an empty SaveString, only this delete runs.
            string strsql = "Delete from HR_SalarySetCompareTemp where DepartmentID='" + COSystemLib.Base.PublicFuction.CStrToSqlStr(DepartmentID ?? "") + "' \n";

            if (SaveString != "")
            {
                string[] strArrays = SaveString.Split('§');

                if (strArrays.Length > 0)
                {
                    // The loop stops before the last segment, so records must end with '§':
                    // "1&Base&BaseSY&D1§2&Bonus&BonusSY&D1§" gives two rows. Each record needs at
                    // least four '&' fields, or an uncaught IndexOutOfRangeException is thrown.
                    // The stored DepartmentID is the fourth field, not the argument.
                    for (int i = 0; i < strArrays.Length - 1; i++)
                    {
                        string str = strArrays[i];
                        string[] strTemp = str.Split('&');

                        strsql += "INSERT INTO HR_SalarySetCompareTemp(SalaryID,SalaryName,SalaryNameSY,DepartmentID) \n";
                        strsql += " values('" + COSystemLib.Base.PublicFuction.CStrToSqlStr(strTemp[0]) + "','" + COSystemLib.Base.PublicFuction.CStrToSqlStr(strTemp[1]) + "','" + COSystemLib.Base.PublicFuction.CStrToSqlStr(strTemp[2]) + "','" + COSystemLib.Base.PublicFuction.CStrToSqlStr(strTemp[3]) + "')";

                    }
                }
            }
            ReturnCode rc = new ReturnCode();
            rc = COSystemLib.DataSource.Execute(strsql);
            return rc;
        }
        /// <summary>
        /// 查询工资项表达式范例
        /// </summary>
        public DataTable QueryExpressExample(string Condition)
        {
            // Condition is appended as raw SQL after "Where 1=1", and the results are ordered by
            // ID.
            string strsql = @"SELECT A.*  FROM HR_SalaryExpress_Example A WITH(NOLOCK) 
 Where 1=1 
";
            if (!String.IsNullOrEmpty(Condition))
                strsql += Condition;
            strsql += " ORDER BY  A.ID ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strsql, null, dt);
            return dt;
        }
    }
}
