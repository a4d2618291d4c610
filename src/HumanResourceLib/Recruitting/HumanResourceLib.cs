/*
 * Reads and writes resource records in the WEB_Resource table by building T-SQL text and running
 * it through DataSource or the BusinessBase submit path. The write path takes a Hashtable that
 * maps columns to values and inserts or updates one row. In the same batch it assigns a
 * ResourceID, attaches the current user's pending System_File rows to the row's FileID, and
 * rebuilds the Office_RelateUser rows that decide who may see the resource. Most read methods
 * repeat one visibility filter: a resource shows when a relate row matches the user by TypeID 0
 * (CID 0 or the user's department), 1 (user), 2 (department), 3 (role) or 8 (grade level), or when
 * it has no relate rows at all. Those reads take the user from SystemUsers or the HTTP session and
 * join that user's counts from Office_ReadLog. A few helpers at the end read and merge
 * role-specific values from System_RoleSpecialValue.
 */
using System;
using System.Collections.Generic;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using COSystemLib.Ado;
using System.Web;
using System.Text;
using System.Collections;
namespace HumanResourceLib.Recruitting
{
    /// <summary>
    /// Data access for resource rows. Many query methods take a Condition string and append it
    /// verbatim after their own WHERE clause (after "Where 1=1" or after the visibility IN (...)
    /// block), so the fragment must begin with a connector such as AND. It may refer only to
    /// aliases that the method's SQL defines, such as A for WEB_Resource, B for the kind and R for
    /// read counts.
    /// </summary>
    public class Resource : BusinessBase
    {
        /// <summary>
        /// Passes the WEB_Resource table name to the base constructor. The members below that read
        /// TableName, Parameters, dataSet or call submit depend on that base state.
        /// </summary>
        public Resource()
            : base("WEB_Resource")
        {
        }
        /// <summary>
        /// Inserts one resource and its visibility rows in a single transaction and returns the new
        /// ResourceID through the out parameter. The ReturnCode comes from DataSource.Query, and
        /// its Code is forced to -100 when the batch returns no row.
        /// </summary>
        public ReturnCode Add(Hashtable ht, Hashtable Power, out Int64 ResourceID)
        {
            // Every later step uses the Hashtable that XssHashTable returns for the Content key,
            // not the caller's original instance.
            ht = COSystemLib.Base.PublicFunction.XssHashTable(ht, "Content");
            // The out value stays 0 unless the batch's final SELECT returns a row.
            ResourceID = 0;
            // Adds a placeholder ResourceID of 0 so the column is part of the INSERT; the batch
            // overwrites it with a computed value. Hashtable.Add throws ArgumentException if the
            // caller already supplied a ResourceID key.
            ht.Add("ResourceID", 0);
            ReturnCode m = new ReturnCode();
            StringBuilder sc1 = new StringBuilder();
            StringBuilder sc2 = new StringBuilder();
            StringBuilder strSQL = new StringBuilder();

            // Opens the transaction; the Commit Transaction appended at the end closes it, so the
            // insert, file rebinding and relate-user rows are sent as one batch.
            strSQL.Append("Begin Transaction " + "\n");
            strSQL.Append("Insert Into WEB_Resource" + "\n");
            strSQL.Append("(" + "");
            // Keys and values come from the same enumeration, so column n in sc1 always pairs with
            // value n in sc2, even though Hashtable order is unspecified.
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                sc1.Append("[" + PublicFuction.CStrToSqlStr(myEnumerator.Key.ToString()) + "],");
                // An empty string becomes NULL, and every other value becomes a quoted literal.
                // For example, {Title:"A", Memo:""} produces columns [Title],[Memo] with values
                // 'A',NULL. Each value must be non-null, because ToString is called on it.
                if (!myEnumerator.Value.ToString().Equals(""))
                {
                    sc2.Append("'" + PublicFuction.CStrToSqlStr(myEnumerator.Value.ToString()) + "',");
                }
                else
                {
                    sc2.Append("NULL" + ",");
                }
            }
            // sc1 is never empty here, because ResourceID was added above. Substring drops the
            // trailing comma from each list before they are wrapped as "(cols) Values (vals)".
            if (!(sc1.ToString().Equals("")))
            {
                strSQL.Append(sc1.ToString().Substring(0, sc1.ToString().Length - 1) + "\n" + ")Values("
                   + "\n" + sc2.ToString().Substring(0, sc2.ToString().Length - 1) + ")" + "\n");
            }
            // SCOPE_IDENTITY returns the identity of the row just inserted. The new ResourceID is
            // the table maximum plus one; the placeholder 0 does not affect this, so an existing
            // maximum of 41 gives 42. The current user's System_File rows with FileID<=0 are then
            // moved to the new row's FileID. Any read-log or relate rows left under that
            // ResourceID are cleared. The session must hold UserID, or ToString throws. @RID is
            // computed once, so every relate row inserted below shares the same RID.
            strSQL.Append("Declare @ResourceID bigint,@RID bigint,@FileID bigint,@ID bigint ,@UserID bigint "
                        + "\n" + "Select @ID=SCOPE_IDENTITY(),@UserID=" + HttpContext.Current.Session["UserID"].ToString()
                        + "\n" + "Select @FileID=FileID From WEB_Resource Where ID=@ID "
                        + "\n" + "Select @ResourceID=IsNull(Max(ResourceID),0)+1 From WEB_Resource "
                        + "\n" + "Update System_File Set FileID=@FileID Where CreateUserID=@UserID And FileID<=0"
                        + "\n" + "Update WEB_Resource Set ResourceID=@ResourceID Where ID= @ID "
                        + "\n" + "Select @RID=IsNull(Max(RID),0)+1 From Office_RelateUser "
                        + "\n" + "Delete Office_ReadLog Where DataTable='WEB_Resource' And CID=@ResourceID "
                        + "\n" + "Delete Office_RelateUser Where TableName='WEB_Resource' And RelateID=@ResourceID "
                        + "\n");
            // PowerType defaults to "0" when absent and has its quotes doubled. It becomes the
            // TypeID of each relate row. Power must not be null.
            string pType = (Power["PowerType"] != null ? Power["PowerType"].ToString() : "0").Replace("'", "''");
            string PowerUser = (Power["PowerUser"] != null ? Power["PowerUser"].ToString() : "");
            // Empty entries are skipped and quotes are removed from each id. For example, "5,,7,"
            // yields two relate rows, with CID '5' and '7'. An empty or missing PowerUser adds no
            // rows, which leaves the resource in the "no relate rows" branch of the read filters.
            string[] PUser = PowerUser.Split(',');
            for (int i = 0; i < PUser.Length; i++)
            {
                if (!PUser[i].Equals(""))
                {
                    strSQL.Append("Insert Into Office_RelateUser(RID,TableName,RelateID,TypeID,CID)values(@RID,'WEB_Resource',@ResourceID,'" + pType + "','" + PUser[i].Replace("'", "") + "')" + "\n");
                }
            }
            // This SELECT returns the new ResourceID as the single row read back into d after the
            // batch runs.
            strSQL.Append(" Select @ResourceID" + "\nCommit Transaction");

            DataTable d = new DataTable();
            // The ReturnCode from Query replaces the one created above. d receives the result of
            // the batch's final SELECT.
            m = DataSource.Query(strSQL.ToString(), null, d);
            // Without a row, the ResourceID cannot be read, so the method marks the result with
            // code -100 and leaves the out value at 0.
            if (d.Rows.Count > 0)
            {
                ResourceID = PublicFuction.CNullToInt64(d.Rows[0][0]);
            }
            else
            {
                m.Code = -100;
            }
            return m;
        }
        /// <summary>
        /// Updates the row with the given identity ID from the Hashtable and then replaces its
        /// relate-user rows. The ResourceID and read logs are left as they are. The ReturnCode from
        /// Query is returned without checking for rows.
        /// </summary>
        public ReturnCode Edit(Hashtable ht, Hashtable Power, long ID)
        {
            // Later steps use the Hashtable returned for the Content key, the same as in Add.
            ht = COSystemLib.Base.PublicFunction.XssHashTable(ht, "Content");
            ReturnCode m = new ReturnCode();
            StringBuilder sc = new StringBuilder();
            StringBuilder strSQL = new StringBuilder();
            // The numeric ID is written straight into the batch as @ID, and the SET list follows.
            strSQL.Append("Begin Transaction " + "\n" + "Declare @ID bigint " + "\n"
                + "Set @ID=" + ID + " "
                + "\n" + "Update WEB_Resource Set ");
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                // Each entry becomes "[Key]='value'," with quotes doubled. A value that is empty
                // after Trim becomes Null. For example, {Title:"O'Neil", Memo:" "} gives
                // [Title]='O''Neil', [Memo]=Null. Unlike Add, keys are not passed through
                // CStrToSqlStr.
                sc.Append("\n [" + myEnumerator.Key.ToString() + "]=");
                if (!myEnumerator.Value.ToString().Trim().Equals(""))
                {
                    sc.Append("'" + myEnumerator.Value.ToString().Replace("'", "''") + "',");
                }
                else
                {
                    sc.Append("Null" + ",");
                }
            }
            // Drops the trailing comma and limits the UPDATE to the row whose identity is @ID.
            if (!(sc.ToString().Equals("")))
            {
                strSQL.Append(sc.ToString().Substring(0, sc.ToString().Length - 1) + " \n Where ID=@ID \n");
            }
            // Reads the ResourceID and FileID of the edited row, and attaches the session user's
            // pending files (FileID<=0) to that FileID. It then takes a fresh @RID and deletes the
            // existing relate rows so that the loop below can recreate them. If no row has that
            // ID, both variables stay NULL, and the statements that use them match nothing.
            strSQL.Append("Declare @ResourceID bigint,@RID bigint,@FileID bigint,@UserID bigint "
                     + "\n" + "Select @ResourceID=ResourceID,@FileID=FileID,@UserID=" + HttpContext.Current.Session["UserID"].ToString() + " From WEB_Resource Where ID=@ID "
                     + "\n" + "Update System_File Set FileID=@FileID Where CreateUserID=@UserID And FileID<=0"
                     + "\n" + "Select @RID=IsNull(Max(RID),0)+1 From Office_RelateUser "
                     + "\n" + "Delete Office_RelateUser Where TableName='WEB_Resource' And RelateID=@ResourceID "
                     + "\n");

            // Builds the relate rows the same way as Add: one row per non-empty comma-separated
            // user entry, with TypeID defaulting to 0.
            string pType = (Power["PowerType"] != null ? Power["PowerType"].ToString() : "0").Replace("'", "''");
            string PowerUser = (Power["PowerUser"] != null ? Power["PowerUser"].ToString() : "");
            string[] PUser = PowerUser.Split(',');
            for (int i = 0; i < PUser.Length; i++)
            {
                if (!PUser[i].Equals(""))
                {
                    strSQL.Append("Insert Into Office_RelateUser(RID,TableName,RelateID,TypeID,CID)values(@RID,'WEB_Resource',@ResourceID,'" + pType + "','" + PUser[i].Replace("'", "") + "')" + "\n");
                }
            }

            // Closes the transaction opened at the start of the batch.
            strSQL.Append("Commit Transaction");

            DataTable d = new DataTable();
            m = DataSource.Query(strSQL.ToString(), null, d);

            return m;
        }

        /// <summary>
        /// Returns the largest ResourceId, or 0 for an empty table because of ISNULL. The add
        /// methods use this value plus one as the next id. The base implementation is used only
        /// when the query fills no row.
        /// </summary>
        public override long getMaxBusinessId()
        {

            string strSQL = " SELECT ISNULL(MAX(ResourceId),0) AS MaxID FROM " + TableName;
            DataTable  dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt64(dt.Rows[0].ItemArray[0]);
            }

            return base.getMaxBusinessId();
        }

        /// <summary>
        /// Fetches a single row by identity ID, with the creator's UserName from a left join, so a
        /// missing user gives a null name. The ID is bound as NVarChar, and null becomes "".
        /// </summary>
        public DataTable geResource(string ID)
        {
            string strSQL = " SELECT A.*,B.UserName As CreateUserName FROM WEB_Resource A  WITH(NOLOCK) \n"
            + " Left Join System_Users B  WITH(NOLOCK) On A.CreateBy=B.UserID \n"
            + "  Where A.ID=@ID\n";
            ParameterList p = new ParameterList();
            p.addParameter("@ID", SqlDbType.NVarChar, 0, ID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// Returns the row with this identity ID only if the current user passes the visibility
        /// filter. It adds the user's read count, the house name matched by comparing PrecinctID
        /// with H.ID as text, and dates formatted with style 120 (yyyy-mm-dd). TypeName labels
        /// state 1, 2 and 3. Status is one label when LimitDay is 0 or StartDate plus LimitDay is
        /// today or later, and the other otherwise. For example, LimitDay 10 with a start 12 days
        /// ago gives the second label.
        /// </summary>
        public DataTable getResource(long ID)
        {
            string strSQL =
           @"
            Select TOP 8 
            A.* ,
            B.UserName As CreateUserName,
            H.HouseName,
            IsNull(R.ReadCount,0) As ReadCount,
            CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,
            CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
            case when A.state=2 then '内网'
            when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName, 
            case When A.LimitDay=0 Then '正常' when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
            From WEB_Resource A WITH(NOLOCK)
            Left Join System_Users B WITH(NOLOCK) On A.CreateBy=B.UserID 
            Left Join CRM_HouseInfo H WITH(NOLOCK) On  A.PrecinctID=convert(varchar, H.ID)
            Left Join (
            Select CID,Count(1) As ReadCount From Office_ReadLog WITH(NOLOCK)
            Where DataTable='WEB_Resource' And ReadUserID=@UserID  
            Group By CID 
            ) R ON A.ResourceID=R.CID
            Where 
            A.ResourceID IN(
                Select RelateID 
                From Office_RelateUser A WITH(NOLOCK)
                Where  A.TableName='WEB_Resource' And 
                    (
                        (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
                        Or (A.TypeID=1 And A.CID=@UserID)
                        Or (A.TypeID=2 And A.CID IN(Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID))
                        Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID))
                       	Or (A.TypeID=8 And A.CID IN(Select GradeLevel From System_Users WITH(NOLOCK) Where UserID=@UserID))
                    )
                    Union  
                    Select ResourceID As RelateID From  WEB_Resource A  WITH(NOLOCK)
                    Where Not Exists(Select 1 From Office_RelateUser B WITH(NOLOCK) Where  B.TableName='WEB_Resource' And A.ResourceID=B.RelateID )
            )
            And  A.ID =@ID
            Order By A.StartDate Desc,A.ID Desc ";

            DataTable dt = new DataTable();
            ParameterList p = new ParameterList();
            // Both the read-count subquery and the visibility block use @UserID, which is bound to
            // the current SystemUsers user.
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            COSystemLib.DataSource.Query(strSQL, p, dt);
            return dt;
        }


        /// <summary>
        /// Returns the largest linkurl value as text, or "0" when every value is null. The add and
        /// update methods use it as the link when the caller passes an empty string. An aggregate
        /// without GROUP BY always yields one row, so null is returned only when the query fills no
        /// row.
        /// </summary>
        public string getMaxShedule() {
            string strSQL = " SELECT ISNULL(MAX(linkurl),0) AS MaxShedule FROM " + TableName;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0].ItemArray[0].ToString();
            }

            return null;
        }

        /// <summary>
        /// Builds an optional AND filter for each non-null argument. "WHERE 1=1" lets each filter
        /// start with AND. When both arguments are null, every row in the table is returned.
        /// </summary>
        public DataTable juge(String typeId, String fromBy) {
            string strSQL = "SELECT * FROM " + TableName + "  WITH(NOLOCK)  WHERE 1=1";
            ParameterList p = new ParameterList();
            if (typeId != null) {
                strSQL = strSQL + " AND typeId = @typeId ";
                p.addParameter("@typeId", SqlDbType.NVarChar, 0, typeId);
            }
            if (fromBy != null)
            {
                strSQL = strSQL + " AND fromBy = @fromBy ";
                p.addParameter("@fromBy", SqlDbType.NVarChar, 0, fromBy);
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// Joins the titles of the resources listed in IDs whose kind has a non-empty PowerUsersID
        /// that does not contain the current user. Both sides are wrapped in commas for CHARINDEX,
        /// so user 5 against "3,9" looks for ",5," in ",3,9,", misses, and includes the title. The
        /// output looks like 《A》,《B》. It is "" when nothing matches.
        /// </summary>
        public string QuerysKindNames(string IDs)
        {
            string strSQL = @"DECLARE @KindName NVARCHAR(MAX)='' 
 SELECT @KindName= CASE WHEN @KindName = '' THEN '《' + A.Title + '》' 
           ELSE @KindName + ',《' + A.Title + '》' END FROM WEB_Resource A  WITH(NOLOCK) 
 LEFT JOIN WEB_ResourceKind B  WITH(NOLOCK) ON A.KindId=B.KindId 
   WHERE CHARINDEX(',"+ SystemUsers.UserID.ToString() +@",',','+B.PowerUsersID+',') = 0 AND ISNULL(B.PowerUsersID,'')<>'' 
  AND A.ResourceID IN(" + PublicFuction.FormatIN(IDs) + @") 
  SELECT @KindName AS KindName 
";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            string rst = "";
            if (dt.Rows.Count > 0)
            {
                rst = dt.Rows[0]["KindName"].ToString();
            }
            return rst;
            
        }

        /// <summary>
        /// Loads every row with the formatted dates, TypeName and Status labels, newest start
        /// first, through the base submit path. The method returns the int that submit returns, not
        /// the rows.
        /// </summary>
        public override int findAll() {
            string strSQL = @" SELECT *,CONVERT(VARCHAR(10),CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),StartDate,120) AS FStartData, 
 case when state=2 then '内网' when state=1 then '外网' when state=3 then '内、外网' end AS TypeName, 
 case When LimitDay=0 Then '正常' when  Convert(VARCHAR(10),DATEADD(day,LimitDay,StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
 FROM " + TableName + " Order By StartDate  Desc ";
            return submit(strSQL,OperatorType.Select);          
        }
        /// <summary>
        /// Like findAll, but keeps only rows in state 2 or 3 that have not lapsed. A row has not
        /// lapsed when LimitDay is 0 or StartDate plus LimitDay is on or after today, both compared
        /// as yyyy-mm-dd text.
        /// </summary>
        public int findAvail()
        {
            string strSQL = @" SELECT *,CONVERT(VARCHAR(10),CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),StartDate,120) AS FStartData, 
 case when state=2 then '内网' when state=1 then '外网' when state=3 then '内、外网' end AS TypeName 
 FROM " + TableName + @" 
 where (LimitDay=0  or Convert(VARCHAR(10),DATEADD(day,LimitDay,StartDate),120)>=Convert(VARCHAR(10),getDate(),120) ) 
 and state in (2,3) 
 Order By StartDate  Desc ";
            return submit(strSQL, OperatorType.Select);   
        }
        /// <summary>
        /// Top-level kinds (Layer 1, Flag 2, Status 1). They are ordered by orderid, then by the
        /// string AncestorID + KindID, so kinds sort along their ancestor path.
        /// </summary>
        public DataTable queryKind()
        {
            string strSQL = @" Select * From WEB_ResourceKind  WITH(NOLOCK) Where Layer IN(1) And Flag IN (2) And Status=1 Order By orderid asc, AncestorID + KindID ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            return dt;
        }

        public DataTable Query(Hashtable ht)
        {
            if(ht["@UserID"]==null)
                ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.RunProc("Office_Resource_HomePage", pl, dt);
            return dt;
        }

        /// <summary>
        /// Selects a column subset plus KindName. The optional Conditon text follows "Where 1=1".
        /// Pinned rows (TopPoint) come first, then the newest by PublicDate and ID.
        /// </summary>
        public DataTable QueryList(string Conditon)
        {
            string strSQL = @"Select A.ID,A.TypeId,A.Title,A.TopPoint,A.KindID,A.FileID,A.ImgFileID,A.PublicDate,A.Hits,A.FromBy,A.Keywords,K.KindName
 From WEB_Resource A  WITH(NOLOCK) 
 Left Join WEB_ResourceKind K  WITH(NOLOCK) On A.KindID=K.KindID 
 Where 1=1
";
            if (Conditon != null)
                strSQL += Conditon;
            strSQL += " Order By A.TopPoint desc, A.PublicDate Desc,A.ID Desc ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            return dt;
        }

        /// <summary>
        /// The same as QueryList, but it returns every WEB_Resource column.
        /// </summary>
        public DataTable Query(string Conditon)
        {
            string strSQL = @"Select A.*,K.KindName
 From WEB_Resource A  WITH(NOLOCK) 
 Left Join WEB_ResourceKind K  WITH(NOLOCK) On A.KindID=K.KindID 
 Where 1=1
";
            if (Conditon != null)
                strSQL += Conditon;
            strSQL += " Order By A.TopPoint desc, A.PublicDate Desc,A.ID Desc ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            return dt;
        }

        /// <summary>
        /// Counts the current user's reads per resource CID. Condition is inserted through
        /// string.Format just before Group By, so it must start with AND; a null Condition adds
        /// nothing. Braces inside the argument are not parsed, because only the format string is.
        /// </summary>
        public DataTable ReadCount(string Condition)
        {
            DataTable dt = new DataTable();
            string strSQL = string.Format(
            @"Select CID,Count(1) As ReadCount From Office_ReadLog WITH(NOLOCK) 
            Where DataTable='WEB_Resource' And ReadUserID=@UserID {0}
            Group By CID ", Condition);
            ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            COSystemLib.DataSource.Query(strSQL, p, dt);

            return dt;

        }


        /// <summary>
        /// Counts the visible ResourceIDs that have no Office_ReadLog row for the current user.
        /// Here the department and grade-level branches compare with the SystemUsers values passed
        /// in, rather than looking them up. UNION removes duplicate ids, so a resource matched by
        /// several relate rows counts once. This count applies no state, start-date or LimitDay
        /// filter.
        /// </summary>
        public int GetNoReadCount()
        {
            string strSQL = @"
Select 
	count(1) C
From (
	Select 
		RelateID 
	From Office_RelateUser A WITH(NOLOCK) 
	Where A.TableName='WEB_Resource' And 
	( 
		(A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
		Or (A.TypeID=1 And A.CID=@UserID) 
		Or (A.TypeID=2 And A.CID =@DepartmentID) 
		Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
		Or (A.TypeID=8 And A.CID=@GradeLevel) 
	) 
	Union 
	Select 
        ResourceID As RelateID 
    From WEB_Resource A WITH(NOLOCK) 
	Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
	where b.ID is null
) A
left join Office_ReadLog R WITH(NOLOCK) on R.DataTable='WEB_Resource' And R.ReadUserID=@UserID and R.CID=A.RelateID
where R.ID is null ";
            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);


            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            if (dt.Rows.Count > 0)
            {
                // count(1) always returns one row, so the final return of 0 is reached only when
                // the query fills nothing.
                return PublicFuction.CNullToInt(dt.Rows[0][0]);;

            }
            return 0;
        }
        /// <summary>
        /// First collects the visible ResourceIDs and the user's per-resource read counts into temp
        /// tables. Then, for each kind with Flag 2, CROSS APPLY takes up to 10 current resources of
        /// that kind. With three such kinds the result is at most 30 rows, pinned first and then by
        /// ID. Both temp tables are dropped at the end of the same batch.
        /// </summary>
        public DataTable queryIndex()
        {
            // A resource is current here when it has started, is within its LimitDay or has
            // LimitDay 0, is in state 2 or 3, and its kind has Status 1. For example, LimitDay 7
            // admits a row started 7 days ago but not one started 8 days ago. ShowNewImage is 1
            // while isNew=1 and the start plus NewLastDays (null treated as 0) has not passed.
            string strSQL = @"

Select 
    RelateID Into #RID
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID =@DepartmentID) 
    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID=@GradeLevel) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null

Select 
    CID,Count(1) As ReadCount
    Into #ReadCount
From Office_ReadLog WITH(NOLOCK) 
Where DataTable='WEB_Resource' And ReadUserID=@UserID 
Group By CID 

SELECT 
A.ID,A.ResourceID,A.TypeID,A.KindID,A.Title,A.Keywords,A.LinkUrl, 
A.Summary,A.[Content],A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.TopPoint, 
A.ShowNewImage,
A.ReadCount,
A.KID,
A.KindName,
A.AncestorKindID
FROM WEB_ResourceKind TT WITH(NOLOCK) 
CROSS APPLY (
	Select TOP 10 
	A.ID,A.ResourceID,A.TypeID,A.KindID,A.Title,A.Keywords,A.LinkUrl, 
	A.Summary,A.[Content],A.CreateBy,A.TasterBy, 
	A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
	A.FromBy,A.Hits,A.FileID,A.TopPoint, 
	case when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1 else 0 end as ShowNewImage,
	IsNull(R.ReadCount,0) As ReadCount, 
	K.ID KID,K.KindName,K.AncestorID + K.KindID+'|' AncestorKindID 
	From #RID T
	Left join WEB_Resource A WITH(NOLOCK)  ON T.RelateID=a.ResourceId
	Left Join #ReadCount R ON A.ResourceID=R.CID 
	Left Join WEB_ResourceKind K On A.KindID=K.KindID and K.Flag=2 
	Where 
		A.KindID = TT.KindID 
		And A.StartDate<=getDate() And ( DateDiff(day,A.StartDate,getDate())<=A.LimitDay or A.LimitDay=0) 
		And A.state In (2,3) And K.Status = 1 
		Order By A.StartDate Desc,A.ID Desc 
) A
WHERE TT.Flag IN (2) 
ORDER BY A.TopPoint Desc, A.ID Desc 


Drop Table #RID
Drop Table #ReadCount

";
            ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// The default call: unread rows only, for the current user, with isCommon 3. That takes
        /// the non-common branch, so the group rule depends on the system parameter.
        /// </summary>
        public DataTable GetScroll()
        {
            return GetScroll(false, COSystemLib.Ado.SystemUsers.UserID, 3);
        }
        public DataTable GetScroll(bool includeReaded, long userID,int isCommon)
        {
            SystemParamValue sp = new SystemParamValue();
            bool isJJGL = sp.getParamValue("10000000", "203",1).Equals("1");
            int showType = 3;
            if (isCommon == 1)
            {
                showType = 4;
            }
            else
            {
                if (isJJGL)
                {
                    showType = 1;
                }
            }
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine(@"Declare @UserID bigint");
            // The user id is written into the batch as a number, and the query runs with no
            // parameter list, so @UserID is declared here.
            strSQL.AppendLine(@"Set @UserID=" + userID);
            string strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID)";

            strSQL.AppendLine(@"DECLARE @GroupID VARCHAR(100)");
            // With showType 1, @GroupID is the user's OwnerGroupID or '-1', and only kinds with
            // that exact GroupID pass. With 3, it is the OwnerGroupID or '', and kinds without a
            // group also pass. With 4, it is the literal read from the system parameter, and again
            // kinds without a group pass. If the user row is missing, @GroupID stays NULL, and IN
            // cannot match NULL.
            switch (showType)
            {
                case 0:
                    strSQL.AppendLine(@"SELECT @GroupID = '' ");
                    break;
                case 1:
                    strSQL.AppendLine(@"SELECT @GroupID=isnull(OwnerGroupID,'-1') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID ");
                    break;
                case 2:
                    break;
                case 3:
                    strSQL.AppendLine(@"SELECT @GroupID=ISNULL(OwnerGroupID,'') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID");
                    strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID,'')";
                    break;
                case 4:
                    string ids = sp.getParamValue("10050503", "1");
                    strSQL.AppendLine(@"SELECT @GroupID='" + ids + "'");
                    strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID,'')";
                    break;
            }
            
            // Keeps items that are flagged IsScroll, have started, are within LimitDay (0 means no
            // limit) and within ScrollDays (0 or null means no limit), and are in state 2 or 3.
            // For example, ScrollDays 5 drops an item started 6 days ago.
            strSQL.AppendLine(@"SELECT top 10 a.id,a.title,a.publicDate,");
            strSQL.AppendLine(@"     case  when isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1");
            strSQL.AppendLine(@"           else 0 end as ShowNewImage");
            strSQL.AppendLine(@"FROM WEB_Resource A  With(NOLOCK) ");
            strSQL.AppendLine(@"left join  WEB_ResourceKind B  With(NOLOCK)  On B.KindID=A.KindID ");
            strSQL.AppendLine(@"Where 1=1 ");
            strSQL.AppendLine(@"     and IsScroll=1 --滚动的");
            strSQL.AppendLine(@"     and DateDiff(dd,A.StartDate,getDate())>=0 ----今天以前生效时间的");
            strSQL.AppendLine(@"     and (A.LimitDay=0 or DateDiff(day,A.StartDate,getDate())<=A.LimitDay) ---有效天数内");
            strSQL.AppendLine(@"     and (A.ScrollDays=0 or A.ScrollDays is null or DateDiff(day,A.StartDate,getDate())<=ISNULL(A.ScrollDays,0)) ---滚动天数内");
            strSQL.AppendLine(@"     And A.state In (2,3)--内网，内外网");
            // Unless read items are requested, any ResourceID that already has a read-log row for
            // this user is excluded.
            if (!includeReaded)
            {
                strSQL.AppendLine(@"     and ResourceID Not in(select CID From Office_ReadLog  With(NOLOCK) where datatable='WEB_Resource' and   ReadUserID=@UserID)  ---未读过的");
            }
            strSQL.AppendLine(@"     and A.ResourceID IN "); 
            strSQL.AppendLine(@"         ("); 
            strSQL.AppendLine(@"             Select RelateID From Office_RelateUser A  With(NOLOCK)  ");
            strSQL.AppendLine(@"             Where  A.TableName='WEB_Resource' And "); 
            strSQL.AppendLine(@"               ("); 
            strSQL.AppendLine(@"                 (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )");
            strSQL.AppendLine(@"                 Or (A.TypeID=1 And A.CID=@UserID)");     
            strSQL.AppendLine(@"                 Or (A.TypeID=2 And A.CID IN(Select DepartmentID From System_Users  With(NOLOCK) Where UserID=@UserID))");
            strSQL.AppendLine(@"                 Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser  With(NOLOCK) Where UserID=@UserID))");
            strSQL.AppendLine(@"                 Or (A.TypeID=8 And A.CID IN(Select GradeLevel From System_Users WITH(NOLOCK) Where UserID=@UserID))");
            strSQL.AppendLine(@"               )"); 
            strSQL.AppendLine(@"             Union "); 
            strSQL.AppendLine(@"            Select ResourceID As RelateID From  WEB_Resource A  With(NOLOCK) " +
	"\n\tWhere Not Exists(Select 1 From Office_RelateUser B  With(NOLOCK) Where  B.TableName='WEB_Resource' And A.ResourceID=B.RelateID )");
            strSQL.AppendLine(@"         )"); 
            // The group rule chosen in the switch is appended last, after the visibility block.
            strSQL.AppendLine(strCondition);
            strSQL.AppendLine(@"Order By StartDate Desc ,a.ID Desc");
            
            DataTable dt=new DataTable();
            COSystemLib.DataSource.Query(strSQL.ToString(),null, dt);
            
            return dt;
        }

        /// <summary>
        /// Returns up to 8 visible items with the session user's read counts, pinned first. Unlike
        /// the other readers, a LimitDay of 0 here admits only items whose StartDate is today,
        /// because DateDiff must be both &gt;= 0 and &lt;= 0. The session must hold UserID, or
        /// ToString throws.
        /// </summary>
        public DataTable findByDay()
        {
            string strSQL = "Declare @UserID bigint "
+ "\n" + "Set @UserID=" + HttpContext.Current.Session["UserID"].ToString() + " "
+ "\n" + "Select TOP 8 A.* ,IsNull(R.ReadCount,0) As ReadCount  From WEB_Resource A WITH(NOLOCK)"
+ "\n" + "Left Join ("
+ "\n" + "	Select CID,Count(*) As ReadCount From Office_ReadLog WITH(NOLOCK) "
+ "\n" + "	Where DataTable='WEB_Resource' And ReadUserID=@UserID  "
+ "\n" + "	Group By CID "
+ "\n" + ") R ON A.ResourceID=R.CID"
+ "\n" + "Where "
+ "\n" + "A.ResourceID IN("
+ "\n" + "	Select RelateID From Office_RelateUser A WITH(NOLOCK) "
+ "\n" + "	Where  A.TableName='WEB_Resource' And "
+ "\n" + "	("
+ "\n" + "		(A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )"
+ "\n" + "		Or (A.TypeID=1 And A.CID=@UserID)"
+ "\n" + "		Or (A.TypeID=2 And Exists(Select 1 From System_Users U  WITH(NOLOCK) Where U.UserID=@UserID And U.DepartmentID=A.CID))"
+ "\n" + "		Or (A.TypeID=3 And  Exists(Select 1 From System_RoleUser RU  WITH(NOLOCK) Where RU.UserID=@UserID And RU.RoleID=A.CID))"
+ "\n" + "		Or (A.TypeID=8 And  Exists(Select 1 From System_Users ub  With(NOLOCK)  Where ub.UserID=@UserID And ub.GradeLevel=A.CID))"
+ "\n" + "	)"
+ "\n" + "Union  "
+ "\n" + "Select ResourceID As RelateID From  WEB_Resource A  WITH(NOLOCK) "
+ "\n" + "	Where Not Exists(Select 1 From Office_RelateUser B  WITH(NOLOCK) Where  B.TableName='WEB_Resource' And A.ResourceID=B.RelateID )"
+ "\n" + ")"
+ "\n" + " And DateDiff(day,A.StartDate,getDate())>=0 And DateDiff(day,A.StartDate,getDate())<=A.LimitDay "
+ "\n" + "And A.state In (2,3)"
+ "\n" + "Order By A.TopPoint desc,A.StartDate Desc,A.ID Desc "
+ "\n" + " "
+ "\n" + " ";

            
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);

            return dt;
        }
        /// <summary>
        /// Lists visible resources through the CTE tmp, adding at most Top rows when Top &gt; 0
        /// (Top 5 gives "Select top 5"). It blanks Content, and sets HasImg from ImgFileID &gt; 0.
        /// It counts Office_Comment rows whose CID equals the row's identity id, not its
        /// ResourceID. Expired rows are not filtered out, only labelled through Status.
        /// </summary>
        public DataTable query(int Top, string Condition, string OrderBy) {
            string strSQL =
                @"
with tmp as (
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID =@DepartmentID) 
    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID=@GradeLevel) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null
)

Select " + (Top > 0 ? " top " + Top : "") + 
    @"  
A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl,
A.Summary,'' [Content],A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,
IsNull(R.ReadCount,0) As ReadCount,
case when A.ImgFileID >0 then 1 else 0 end AS HasImg,
ISNULL((SELECT COUNT(1) FROM Office_Comment WITH(NOLOCK)  where TableName='WEB_Resource' AND CID=A.id),0) AS CommentCount,
case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1
else 0 end as ShowNewImage,
CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
case when A.state=2 then '内网'
when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName,b.AncestorName, 
case When A.LimitDay=0 Then '正常'  when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
From tmp t 
left join WEB_Resource A WITH(NOLOCK) on  A.ResourceId=t.RelateID
Left Join (
    Select 
        CID,Count(1) As ReadCount,Max(ReadDate) as ReadDate 
    From Office_ReadLog WITH(NOLOCK) 
    Where DataTable='WEB_Resource' And ReadUserID=@UserID 
    Group By CID 
) R ON A.ResourceID=R.CID 
Left Join WEB_ResourceKind B  With(NOLOCK) On B.KindID=A.KindID 
Where 1=1  

";


            // Condition lands after "Where 1=1" and before the fixed filters, so it can refer to
            // A, R and B. The fixed filters require kind Status 1, a start date not in the future,
            // and state 2 or 3.
            if (Condition != null)
            {
                strSQL += Condition;
            }

            strSQL += @" And B.Status=1
            And DateDiff(day,A.StartDate,getDate())>=0 
        -- And DateDiff(day,A.StartDate,getDate())<=A.LimitDay 
            And A.state In (2,3) ";
            // The default order sorts by the Status label text, then pinned, then newest. A
            // non-empty OrderBy replaces this completely and is appended verbatim after "Order
            // By".
            if (string.IsNullOrEmpty(OrderBy))
            {
                strSQL += "Order By  Status desc,  A.TopPoint desc, A.StartDate Desc,A.ID Desc \n";
            }
            else
            {
                strSQL = strSQL + @"Order By " + OrderBy;
            }


            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// A lighter form of query(Top, Condition, OrderBy). Summary and Content are blank and
        /// CommentCount is fixed at 0. ReadCount is only a 0/1 flag from EXISTS against the read
        /// log, which avoids the grouped read-count join.
        /// </summary>
        public DataTable queryForList(int Top, string Condition, string OrderBy)
        {
            string strSQL =
               @"
                        with tmp as (
                        Select 
                            RelateID 
                        From Office_RelateUser A WITH(NOLOCK) 
                        Where A.TableName='WEB_Resource' And 
                        ( 
                            (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
                            Or (A.TypeID=1 And A.CID=@UserID) 
                            Or (A.TypeID=2 And A.CID =@DepartmentID) 
                            Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
                            Or (A.TypeID=8 And A.CID=@GradeLevel) 
                        ) 
                        Union 
                        Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
                        Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
                        where b.ID is null
                        )

                        Select " + (Top > 0 ? " top " + Top : "") +
                    @"  
                        A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl,
                         '' Summary,'' [Content],A.CreateBy,A.TasterBy, 
                        A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
                        A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,
                        case when exists(Select 1 From Office_ReadLog WITH(NOLOCK) Where DataTable='WEB_Resource' And ReadUserID=@UserID And CID= A.ResourceId ) then 1 else 0 end ReadCount,
                        case when A.ImgFileID >0 then 1 else 0 end AS HasImg,
                        0 CommentCount,
                        case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1
                        else 0 end as ShowNewImage,
                        CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
                        case when A.state=2 then '内网'
                        when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName,b.AncestorName, 
                        case When A.LimitDay=0 Then '正常'  when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
                        From tmp t 
                        left join WEB_Resource A WITH(NOLOCK) on  A.ResourceId=t.RelateID
                        Left Join WEB_ResourceKind B  With(NOLOCK) On B.KindID=A.KindID 
                        Where 1=1";


            if (Condition != null)
            {
                strSQL += Condition;
            }

            strSQL += @" And B.Status=1
            And DateDiff(day,A.StartDate,getDate())>=0 
        -- And DateDiff(day,A.StartDate,getDate())<=A.LimitDay 
            And A.state In (2,3) ";
            if (string.IsNullOrEmpty(OrderBy))
            {
                strSQL += "Order By  Status desc,  A.TopPoint desc, A.StartDate Desc,A.ID Desc \n";
            }
            else
            {
                strSQL = strSQL + @"Order By " + OrderBy;
            }


            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// Returns the number of visible rows that pass Condition, kind Status 1, a started date
        /// and state 2 or 3. R exposes this user's read count and last ReadDate per resource, so a
        /// Condition can filter on them. No read filter is applied unless the Condition adds one.
        /// </summary>
        public int GetUnReadNews(string Condition)
        {
            string strSQL = "";
            strSQL += 
@" Select  count(1)
From WEB_Resource A WITH(NOLOCK)  
Left Join (
    Select 
        CID,Count(1) As ReadCount,Max(ReadDate) as ReadDate 
    From Office_ReadLog WITH(NOLOCK) 
    Where DataTable='WEB_Resource' And ReadUserID=@UserID 
    Group By CID 
) R ON A.ResourceID=R.CID 
Left Join WEB_ResourceKind B  With(NOLOCK) On B.KindID=A.KindID 
Where 1=1 
And a.ResourceId IN(
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID =@DepartmentID) 
    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID=@GradeLevel) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null
)


";


            if (Condition != null)
            {
                strSQL += Condition;
            }

            strSQL += @" And B.Status=1
            And DateDiff(day,A.StartDate,getDate())>=0 
        -- And DateDiff(day,A.StartDate,getDate())<=A.LimitDay 
            And A.state In (2,3) ";
            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return PublicFuction.CNullToInt(dt.Rows[0][0]); ;

            }
            return 0;
        }

        /// <summary>
        /// The same as query(Top, Condition, OrderBy) with no TOP and the default ordering.
        /// </summary>
        public DataTable query(string Condition)
        {
            return query(-1, Condition, "");
        }

        public DataTable query(string Condition,string kindID,int IsCommon) {
            StringBuilder strSQL = new StringBuilder();
            string IDs = string.Empty;
            strSQL.AppendLine(
@"
    DECLARE @GroupID VARCHAR(100)");
            if (IsCommon == 1)
            {
                IDs = PublicFuction.CNullToStr(new SystemParamValue().getParamValue("10050503", "1"));
                strSQL.AppendLine("SELECT @GroupID = '" + IDs + "'");
            }else{
                strSQL.AppendLine(@"SELECT @GroupID=OwnerGroupID FROM dbo.System_Users WHERE UserID=@UserID");
                strSQL.AppendLine(@"SELECT @GroupID = ISNULL(@GroupID,'')");
            }
            // The recursive CTE collects kindID and every kind below it through Parent. For
            // example, kind 10 with children 11 and 12, and a grandchild 13 under 11, yields all
            // four ids. The leading semicolon ends the previous statement, which T-SQL needs
            // before WITH. SQL Server stops recursion at 100 levels by default.
            if (!string.IsNullOrEmpty(kindID))
            {
                strSQL.AppendLine(";WITH kind AS(");
                strSQL.AppendLine(" SELECT KindId FROM WEB_ResourceKind  WITH(NOLOCK) WHERE KindId=@KindID");
                strSQL.AppendLine(" UNION ALL");
                strSQL.AppendLine(" SELECT a.KindId FROM WEB_ResourceKind a WITH(NOLOCK) ");
                strSQL.AppendLine(" INNER JOIN kind b ON a.Parent=b.KindId");
                strSQL.AppendLine(")");
            }
            string strSQL1 = strSQL.ToString() + @" Select A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl, 
A.Summary,A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,IsNull(R.ReadCount,0) As ReadCount,
case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1
else 0 end as ShowNewImage,
CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
case when A.state=2 then '内网'
when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName,b.AncestorName, 
case When A.LimitDay=0 Then '正常' when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
From WEB_Resource A WITH(NOLOCK) 
Left Join (
    Select 
        CID,Count(1) As ReadCount,Max(ReadDate) as ReadDate 
    From Office_ReadLog WITH(NOLOCK) 
    Where DataTable='WEB_Resource' And ReadUserID=@UserID 
    Group By CID 
) R ON A.ResourceID=R.CID         
Left Join WEB_ResourceKind B  WITH(NOLOCK) On B.KindID=A.KindID ";
        // The INNER JOIN to the CTE keeps only rows whose KindId is in the collected subtree.
        if (!string.IsNullOrEmpty(kindID))
        {
            strSQL1 += " INNER JOIN kind cc ON cc.KindId=a.KindId \n";
        }
        strSQL1+="Where  1=1 And a.ResourceId IN(\r\nSelect \r\n    RelateID \r\nFrom Office_RelateUser A WITH(NOLOCK) \r\nWhere A.TableName='WEB_Resource' And \r\n( \r\n    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )\r\n    Or (A.TypeID=1 And A.CID=@UserID) \r\n    Or (A.TypeID=2 And A.CID =@DepartmentID) \r\n    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) \r\n    Or (A.TypeID=8 And A.CID=@GradeLevel) \r\n) \r\nUnion \r\nSelect ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) \r\nLeft Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID \r\nwhere b.ID is null\r\n)\r\n";

            if (Condition != null)
            {
                strSQL1 += Condition;
            }

            strSQL1 += @" And B.Status=1 
 And DateDiff(day,A.StartDate,getDate())>=0 And A.state In (2,3)
";
            strSQL1 += " AND ISNULL(B.GroupID,'') IN(@GroupID,'') \r\n";
            strSQL1 = strSQL1 + @" Order By  Status desc, A.TopPoint desc, A.StartDate Desc,A.ID Desc 
";

            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            if (!string.IsNullOrEmpty(kindID))
            {
                p.addParameter("@KindID", SqlDbType.NVarChar, 0, kindID);
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSQL1, p, dt);
            return dt;
        }
        
        public DataTable query(int Top, string Condition, long UserID, string OrderBy)
        {
            string strSQL =
                @"
Select " + (Top > 0 ? " top " + Top : "") +
                    @"  
A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl,A.Url,
A.Summary,'' [Content],A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,
IsNull(R.ReadCount,0) As ReadCount,
ISNULL((SELECT top 1 1 FROM System_File WITH(NOLOCK) WHERE FileID = A.ImgFileID),0) AS HasImg,
ISNULL((SELECT COUNT(1) FROM Office_Comment WITH(NOLOCK)  where TableName='WEB_Resource' AND CID=A.id),0) AS CommentCount,
case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1
else 0 end as ShowNewImage,
CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
case when A.state=2 then '内网'
when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName,b.AncestorName, 
case When A.LimitDay=0 Then '正常'  when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
From WEB_Resource A WITH(NOLOCK)  
Left Join (
    Select 
        CID,Count(1) As ReadCount,Max(ReadDate) as ReadDate 
    From Office_ReadLog WITH(NOLOCK) 
    Where DataTable='WEB_Resource' And ReadUserID=@UserID 
    Group By CID 
) R ON A.ResourceID=R.CID 
Left Join WEB_ResourceKind B  With(NOLOCK) On B.KindID=A.KindID 
Where 1=1 
And a.ResourceId IN(
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID IN (Select DepartmentID From System_users WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=3 And A.CID IN (Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID IN (Select GradeLevel From System_users WITH(NOLOCK) Where UserID=@UserID)) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null
)";

            if (Condition != null)
            {
                strSQL += Condition;
            }

            strSQL += @" And B.Status=1
            And DateDiff(day,A.StartDate,getDate())>=0 
        -- And DateDiff(day,A.StartDate,getDate())<=A.LimitDay 
            And A.state In (2,3) ";
            if (string.IsNullOrEmpty(OrderBy))
            {
                strSQL += "Order By  Status desc,  A.TopPoint desc, A.StartDate Desc,A.ID Desc \n";
            }
            else
            {
                strSQL = strSQL + @"Order By " + OrderBy;
            }

            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// Runs the full find with no kind filter and no group rule.
        /// </summary>
        public override ReturnCode find(string condition)
        {
            return find(condition, "", 0);
        }
        /// <summary>
        /// Fills the base dataSet with visible rows whose kind has Status 1. The current user id is
        /// written into the SQL as a number. ReadNum counts reads by all users per ResourceID. A
        /// positive type adds the group rule based on the user's OwnerGroupID, and a kindID limits
        /// the rows to that kind's subtree.
        /// </summary>
        public ReturnCode find(string condition, string kindID, int type, int NewData = 0)
        {
            StringBuilder scriptSQL = new StringBuilder();
            // The group variable is declared only when type > 0, matching the only place it is
            // used further down.
            if (type > 0)
            {
                scriptSQL.AppendLine(@"DECLARE @GroupID VARCHAR(100)");
                scriptSQL.AppendLine(@"SELECT @GroupID=OwnerGroupID FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=" + SystemUsers.UserID);
                scriptSQL.AppendLine(@"SELECT @GroupID = ISNULL(@GroupID,'')");
            }
            if (!string.IsNullOrEmpty(kindID))
            {
                scriptSQL.AppendLine(";WITH kind AS(");
                scriptSQL.AppendLine(" SELECT KindId FROM WEB_ResourceKind  WITH(NOLOCK) WHERE KindId=@KindID");
                scriptSQL.AppendLine(" UNION ALL");
                scriptSQL.AppendLine(" SELECT a.KindId FROM WEB_ResourceKind a WITH(NOLOCK) ");
                scriptSQL.AppendLine(" INNER JOIN kind b ON a.Parent=b.KindId");
                scriptSQL.AppendLine(")");
            }
            string strSQL = scriptSQL.ToString();

            strSQL = strSQL + @" SELECT A.*,
CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,
CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
U.UserName As CreateUserName,
 case when A.state=2 then '内网' when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName, 
 B.KindName,B.KindId,
 B.AncestorName,B.AncestorID, 
 case When A.LimitDay=0 Then '正常' when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status, 
 IsNull(O.ReadNum,0) ReadNum 
 FROM " + TableName + @" A  WITH(NOLOCK) 
Left Join System_Users U  WITH(NOLOCK) On A.CreateBy=U.UserID 
Left Join WEB_ResourceKind B  WITH(NOLOCK) On B.KindID=A.KindID 
Left Join (Select ORL.CID,IsNull(Count(*), 0) AS ReadNum From Office_ReadLog ORL Where ORL.DataTable = '" + TableName + "' Group by ORL.CID ) as O On A.ResourceID = O.CID \n";

            if (!string.IsNullOrEmpty(kindID))
            {
                strSQL += " INNER JOIN kind cc ON cc.KindId=a.KindId \n";
            }
            strSQL+=@"Where 1=1 And B.Status=1 
 AND A.ResourceID IN( 
 Select RelateID 
  From Office_RelateUser A WITH(NOLOCK)
 Where  A.TableName='WEB_Resource' And 
     (
         (A.TypeID= 0  AND (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID="+SystemUsers.UserID+@") ))
         Or (A.TypeID=1 And A.CID=" + SystemUsers.UserID + @")
          Or (A.TypeID=2 And A.CID IN(Select DepartmentID From System_Users WITH(NOLOCK) Where UserID="+SystemUsers.UserID+@"))
          Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID="+SystemUsers.UserID+@"))
             Or (A.TypeID=8 And A.CID IN(Select GradeLevel From System_Users WITH(NOLOCK) Where UserID="+SystemUsers.UserID+@"))
       )
";
            // With NewData 1, every resource created by the current user joins the visible set.
            // The LEFT JOIN does not filter, so this holds whether or not the resource has relate
            // rows.
            if (NewData == 1)
            {
                strSQL += @"Union  
                        Select ResourceID As RelateID From  WEB_Resource A  WITH(NOLOCK)
                        LEFT JOIN Office_RelateUser  B WITH(NOLOCK) ON a.ResourceId = b.RelateID AND B.TableName='WEB_Resource' WHERE a.CreateBy=" + SystemUsers.UserID + " \n";
            }
            strSQL+=@"    Union  
Select ResourceID As RelateID From  WEB_Resource A  WITH(NOLOCK)
Where Not Exists(Select 1 From Office_RelateUser B WITH(NOLOCK) Where  B.TableName='WEB_Resource' And A.ResourceID=B.RelateID )
) 
";

            // A null or empty condition adds nothing. Otherwise it follows the closing parenthesis
            // of the visibility IN block.
            if (condition != null && !condition.Equals(""))
            {
                strSQL += condition;
            }

            if (type > 0)
            {
                strSQL += " AND ISNULL(b.GroupID,'') IN(@GroupID,'')";
            }

            strSQL += @" Order By A.TopPoint desc,A.StartDate Desc ,A.ID Desc ";

            ParameterList p = new ParameterList();
            if (!string.IsNullOrEmpty(kindID))
            {
                p.addParameter("@KindID", SqlDbType.NVarChar, 0, kindID);
            }

            return COSystemLib.DataSource.Query(strSQL, p, dataSet);
        }

        /// <summary>
        /// Fills dataSet with rows in no visibility filter, newest first. When cateId is given,
        /// rows are limited to those whose identity ID appears as a ResourceID of a training class
        /// with a term in that category. DISTINCT keeps a class with several terms from repeating a
        /// row.
        /// </summary>
        public ReturnCode find(string condition, string cateId)
        {
            string strSQL = @" SELECT A.*,CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
U.UserName As CreateUserName,
 case when A.state=2 then '内网' when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName, 
 case When A.LimitDay=0 Then '正常' when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
 FROM " + TableName + @" A  WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK)  On A.CreateBy=U.UserID 
" + (!string.IsNullOrEmpty(cateId) ? "inner join (select distinct R.ResourceID from Register_TrainingClass R inner join Register_TrainingTerm RT on R.ID = RT.TrainingClassID where RT.TrainingCategoryID=@CateID) T on T.ResourceID=A.ID" : "") + @" Where 1=1 
";

            if (condition != null && !condition.Equals(""))
            {
                strSQL += condition;
            }

            strSQL += @" Order By A.StartDate Desc ,A.ID Desc ";

            ParameterList p = new ParameterList();
            if (!string.IsNullOrEmpty(cateId))
            {
                p.addParameter("@CateID", SqlDbType.NVarChar, 0, cateId);
            }

            return COSystemLib.DataSource.Query(strSQL, p, dataSet);
        }
        /// <summary>
        /// Up to 5 rows flagged IsHomePic, with an image URL built from ImgFileID. Matching only
        /// the smallest System_File ID per FileID yields one row per resource. A resource whose
        /// image has no file row drops out. There is no visibility filter or ORDER BY, so which 5
        /// rows come back is not defined.
        /// </summary>
        public DataTable GetHomePicNews()
        {
            string strSQL = @"select top 5 a.*,'OfficeManagement/SystemManager/system/imgShow.aspx?fileID='+cast(a.ImgFileID as varchar(100))  as ImgUrl
 from WEB_Resource a  
 left join System_File b  WITH(NOLOCK) on a.ImgFileID=b.FileID  
 where a.IsHomePic=1 and b.ID in (select MIN(ID) from System_File t  WITH(NOLOCK) where t.FileID=a.ImgFileID)";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            return dt;
        }
        /// <summary>
        /// Up to 5 visible rows flagged IsMobileHomePic, with a URL built from MobileImgFileID.
        /// They must have started, be within LimitDay (0 means none) and be within NewLastDays (0
        /// means none). A null NewLastDays makes both tests unknown, so such rows are left out.
        /// </summary>
        public DataTable GetMobileHomePicNews()
        {
            string strSQL = @" select top 5 
            A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl, 
A.Summary,A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,        
            'OfficeManagement/SystemManager/system/imgShow.aspx?fileID='+cast(a.MobileImgFileID as varchar(100))  as ImgUrl

From WEB_Resource A WITH(NOLOCK) 
left join System_File b  WITH(NOLOCK) on a.MobileImgFileID=b.FileID 
where a.IsMobileHomePic=1 
And a.ResourceId IN(
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID =@DepartmentID) 
    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID=@GradeLevel) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null
)
and b.ID in (select MIN(ID) from System_File t WITH(NOLOCK) where t.FileID=a.MobileImgFileID)
and DateDiff(dd,A.StartDate,getDate())>=0 
and (A.LimitDay=0 or DateDiff(day,A.StartDate,getDate())<=A.LimitDay)  
and (a.NewLastDays=0 or DateDiff(day,A.StartDate,getDate())<=A.NewLastDays) 
             
Order By StartDate Desc ,ID Desc ";


            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }
        public DataTable GetHomePicNews(int Top, string Condition, string OrderBy,long userID,int isCommon)
        {
            SystemParamValue sp = new SystemParamValue();
            bool isJJGL = sp.getParamValue("10000000", "203", 1).Equals("1");
            int showType = 3;
            if (isCommon == 1)
            {
                showType = 4;
            }
            else
            {
                if (isJJGL)
                {
                    showType = 1;
                }
            }
            StringBuilder scriptSQL = new StringBuilder();
            string strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID)";
            scriptSQL.AppendLine(@"DECLARE @GroupID VARCHAR(100)");
            switch (showType)
            {
                case 0:
                    scriptSQL.AppendLine(@"SELECT @GroupID = '' ");
                    break;
                case 1:
                    scriptSQL.AppendLine(@"SELECT @GroupID=isnull(OwnerGroupID,'-1') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID ");
                    break;
                case 2:
                    break;
                case 3:
                    scriptSQL.AppendLine(@"SELECT @GroupID=ISNULL(OwnerGroupID,'') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID");
                    strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID,'')";
                    break;
                case 4:
                    string ids = sp.getParamValue("10050503", "1");
                    scriptSQL.AppendLine(@"SELECT @GroupID='" + ids + "'");
                    strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID,'')";
                    break;
            }
            
            string strSQL = scriptSQL.ToString() + @"
 Select " + (Top > 0 ? " top " + Top : "") + 
    @" A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl, 
A.Summary,A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1  else 0 end as ShowNewImage,CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
 case when A.state=2 then '内网'
when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName, 
 case When A.LimitDay=0 Then '正常'  when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
From WEB_Resource A WITH(NOLOCK) Left Join WEB_ResourceKind B WITH(NOLOCK)  On B.KindID=A.KindID 
Where 1=1 And a.ResourceId IN( 
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID =@DepartmentID) 
    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID=@GradeLevel) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null 
) ";

            if (Condition != null)
            {
                strSQL += Condition;
            }
            strSQL += strCondition;

            strSQL += @" And B.Status=1 
 And DateDiff(day,A.StartDate,getDate())>=0 -- And DateDiff(day,A.StartDate,getDate())<=A.LimitDay 
And A.state In (2,3)
";
            strSQL += " and a.IsHomePic=1  ";

            if (string.IsNullOrEmpty(OrderBy))
            {
                strSQL += "Order By A.TopPoint desc, A.StartDate Desc,A.ID Desc \n";
            }
            else
            {
                strSQL = strSQL + @"Order By " + OrderBy;
            }

            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }

        public DataTable GetHomePicNews(int Top, string Condition, string OrderBy,long UserID)
        {

            SystemParamValue sp = new SystemParamValue();
            bool isJJGL = sp.getParamValue("10000000", "203", 1).Equals("1");
            
            StringBuilder scriptSQL = new StringBuilder();
            scriptSQL.AppendLine(@"DECLARE @GroupID VARCHAR(100)");
            scriptSQL.AppendLine(@"SELECT @GroupID=ISNULL(OwnerGroupID,'') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID");
            string strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID)";
            string strSQL = scriptSQL.ToString() + @"
 Select " + (Top > 0 ? " top " + Top : "") + 
    @" A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl,A.Url,A.Content,
A.Summary,A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1  else 0 end as ShowNewImage,CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
 case when A.state=2 then '内网'
when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName, 
 case When A.LimitDay=0 Then '正常'  when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
From WEB_Resource A WITH(NOLOCK) Left Join WEB_ResourceKind B WITH(NOLOCK)  On B.KindID=A.KindID 
Where 1=1 And a.ResourceId IN( 
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID IN (Select DepartmentID From System_users WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=3 And A.CID IN (Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID IN (Select GradeLevel From System_users WITH(NOLOCK) Where UserID=@UserID)) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null 
) ";

            if (Condition != null)
            {
                strSQL += Condition;
            }
            strSQL += strCondition;

            strSQL += @" And B.Status=1 
 And DateDiff(day,A.StartDate,getDate())>=0
And A.state In (2,3)
";

            if (string.IsNullOrEmpty(OrderBy))
            {
                strSQL += "Order By A.TopPoint desc, A.StartDate Desc,A.ID Desc \n";
            }
            else
            {
                strSQL = strSQL + @"Order By " + OrderBy;
            }

            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }

        /// <summary>
        /// The same selection and group rules as the five-argument GetHomePicNews, but limited to
        /// rows flagged IsBar instead of IsHomePic.
        /// </summary>
        public DataTable GetBarNews(int Top, string Condition, string OrderBy, long userID,int isCommon)
        {
            SystemParamValue sp = new SystemParamValue();
            bool isJJGL = sp.getParamValue("10000000", "203", 1).Equals("1");
            int showType = 3;
            if (isCommon == 1)
            {
                showType = 4;
            }
            else
            {
                if (isJJGL)
                {
                    showType = 1;
                }
            }
            StringBuilder scriptSQL = new StringBuilder();
            string strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID)";
            scriptSQL.AppendLine(@"DECLARE @GroupID VARCHAR(100)");
            switch (showType)
            {
                case 0:
                    scriptSQL.AppendLine(@"SELECT @GroupID = '' ");
                    break;
                case 1:
                    scriptSQL.AppendLine(@"SELECT @GroupID=isnull(OwnerGroupID,'-1') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID ");
                    break;
                case 2:
                    break;
                case 3:
                    scriptSQL.AppendLine(@"SELECT @GroupID=ISNULL(OwnerGroupID,'') FROM dbo.System_Users  WITH(NOLOCK) WHERE UserID=@UserID");
                    strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID,'')";
                    break;
                case 4:
                    string ids = sp.getParamValue("10050503", "1");
                    scriptSQL.AppendLine(@"SELECT @GroupID='" + ids + "'");
                    strCondition = @"AND ISNULL(B.GroupID,'') IN(@GroupID,'')";
                    break;
            }
            string strSQL = scriptSQL.ToString()+@"
Select " + (Top > 0 ? " top " + Top : "") + 
    @" A.id,A.ResourceID,A.TypeId,A.KindID,A.Title,A.Keywords,A.LinkUrl, 
A.Summary,A.CreateBy,A.TasterBy, 
A.PublicDate,A.CreateDate,A.TasterDate,A.StartDate,A.LimitDay,A.State, 
A.FromBy,A.Hits,A.FileID,A.ImgFileID,A.TopPoint,case  when A.isNew=1 and Convert(VARCHAR(10),DATEADD(day,isnull(NewLastDays,0),StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then 1  else 0 end as ShowNewImage,CONVERT(VARCHAR(10),A.CreateDate,120) AS CDateTime,CONVERT(VARCHAR(10),A.StartDate,120) AS FStartData, 
 case when A.state=2 then '内网'
when A.state=1 then '外网' when A.state=3 then '内、外网' end AS TypeName, 
 case When A.LimitDay=0 Then '正常'  when Convert(VARCHAR(10),DATEADD(day,A.LimitDay,A.StartDate),120)>=Convert(VARCHAR(10),getDate(),120) then '正常' else '过期' end as Status 
From WEB_Resource A WITH(NOLOCK) Left Join WEB_ResourceKind B  WITH(NOLOCK) On B.KindID=A.KindID 
Where 1=1  
And a.ResourceId IN( 
Select 
    RelateID 
From Office_RelateUser A WITH(NOLOCK) 
Where A.TableName='WEB_Resource' And 
( 
    (A.TypeID=0 And (A.CID=0 OR A.CID IN (Select DepartmentID From System_Users WITH(NOLOCK) Where UserID=@UserID) ) )
    Or (A.TypeID=1 And A.CID=@UserID) 
    Or (A.TypeID=2 And A.CID =@DepartmentID) 
    Or (A.TypeID=3 And A.CID IN(Select RoleID From System_RoleUser WITH(NOLOCK) Where UserID=@UserID)) 
    Or (A.TypeID=8 And A.CID=@GradeLevel) 
) 
Union 
Select ResourceID As RelateID From WEB_Resource A WITH(NOLOCK) 
Left Join Office_RelateUser B WITH(NOLOCK) ON B.TableName='WEB_Resource' And A.ResourceID=B.RelateID 
where b.ID is null 
) 

";

            if (Condition != null)
            {
                strSQL += Condition;
            }
            strSQL += strCondition;

            strSQL += @" And B.Status=1 
 And DateDiff(day,A.StartDate,getDate())>=0 -- And DateDiff(day,A.StartDate,getDate())<=A.LimitDay 
And A.state In (2,3)
";
            strSQL += " and a.IsBar=1  ";

            if (string.IsNullOrEmpty(OrderBy))
            {
                strSQL += "Order By A.TopPoint desc, A.StartDate Desc,A.ID Desc \n";
            }
            else
            {
                strSQL = strSQL + @"Order By " + OrderBy;
            }

            COSystemLib.Base.ParameterList p = new ParameterList();
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@DepartmentID", SqlDbType.BigInt, 0, SystemUsers.DepartmentID);
            p.addParameter("@GradeLevel", SqlDbType.BigInt, 0, SystemUsers.GradeLevel);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, p, dt);
            return dt;
        }
        /// <summary>
        /// Inserts a full resource through the base parameter list and returns its new ResourceID.
        /// On a negative submit code it returns that code. The ResourceID is the current maximum
        /// plus one, so 41 gives 42. The FileID comes from SystemFile.getFileId and is returned
        /// through outFileId only on success, and it is -1 otherwise.
        /// </summary>
        public long add(
            string typeId, string kindId, string keywords, string title, string linkURL, string summary, string content, string createBy, string startDate, string limitDay, string state, string fromBy, string hits,
            out long outFileId)
        {
            long businessId = getMaxBusinessId() + 1;
            string linkURLValue = getMaxShedule();
            SystemFile sf = new SystemFile();
            long fileId = sf.getFileId();
            outFileId = -1;
            base.Parameters.addParameter("@resourceId", PublicFuction.CNullToStr(businessId));
            base.Parameters.addParameter("@typeId", typeId);
            base.Parameters.addParameter("@kindId", kindId);
            // Null optional fields are left out of the parameter list, so those columns receive no
            // value from this call. An empty linkURL is replaced by the value from getMaxShedule.
            if (keywords!=null)
            {
                base.Parameters.addParameter("@keywords", keywords);
            }
            base.Parameters.addParameter("@title", title);
            if (linkURL!=null)
            {
                linkURL = (linkURL.Equals("") ? linkURLValue : linkURL);
                base.Parameters.addParameter("@linkURL", linkURL);
            }
            if (summary!=null)
            {
                base.Parameters.addParameter("@summary", summary);
            }
            if (content!=null)
            {
                base.Parameters.addParameter("@content", content);
            }
            base.Parameters.addParameter("@createBy", createBy);
            base.Parameters.addParameter("@createDate", PublicFuction.CDateToStr(DateTime.Now));
            base.Parameters.addParameter("@startDate", startDate);
            base.Parameters.addParameter("@limitDay", limitDay);
            base.Parameters.addParameter("@state", state);
            if (fromBy!=null)
            {
                base.Parameters.addParameter("@fromBy", fromBy);
            }
            base.Parameters.addParameter("@hits", hits);
            base.Parameters.addParameter("@fileId", PublicFuction.CNullToStr(fileId));
            long insertCode = 0;
            // A result of zero or more counts as success and is replaced by the ResourceID.
            insertCode = base.submit(OperatorType.Insert);
            if (insertCode >= 0)
            {
                outFileId = fileId;
                insertCode = businessId;
            }
            return insertCode;
        }

        /// <summary>
        /// A shorter insert without link, summary, content or file, following the same id and
        /// return rules as the full add.
        /// </summary>
        public long add(
            string typeId, string kindId, string keywords, string title, string createBy, string startDate, string limitDay, string state, string fromBy, string hits)
        {
            long businessId = getMaxBusinessId() + 1;
           
            base.Parameters.addParameter("@resourceId", PublicFuction.CNullToStr(businessId));
            base.Parameters.addParameter("@typeId", typeId);
            base.Parameters.addParameter("@kindId", kindId);
            if (keywords != null)
            {
                base.Parameters.addParameter("@keywords", keywords);
            }

            base.Parameters.addParameter("@title", title);
            
            base.Parameters.addParameter("@createBy", createBy);
            base.Parameters.addParameter("@createDate", PublicFuction.CDateToStr(DateTime.Now));
            base.Parameters.addParameter("@startDate", startDate);
            base.Parameters.addParameter("@limitDay", limitDay);
            base.Parameters.addParameter("@state", state);
            if (fromBy != null)
            {
                base.Parameters.addParameter("@fromBy", fromBy);
            }
            base.Parameters.addParameter("@hits", hits);
            long insertCode = 0;
            insertCode = base.submit(OperatorType.Insert);
            if (insertCode >= 0)
            {
                insertCode = businessId;
            }
            return insertCode;
        }
        /// <summary>
        /// Deletes by identity id. long.Parse throws FormatException for non-numeric input, so only
        /// digits reach the condition.
        /// </summary>
        public int delete(string id)
        {
            base.Parameters.addConditions("AND", "id=" + long.Parse(id));
            return base.submit(OperatorType.Delete);
        }
        /// <summary>
        /// Removes the resources whose ResourceIDs appear in ID, together with their read-log and
        /// relate rows. Each step acts only where the kind's PowerUsersID is empty or contains the
        /// current user. For example, user 5 against "3,5,9" finds ",5," in ",3,5,9,". The rows are
        /// counted before the final delete, and that count is what the method returns.
        /// </summary>
        public int del(string  ID)
        {
            ID = PublicFuction.FormatIN(ID);
            StringBuilder scriptSQL = new StringBuilder();
            scriptSQL.Append("Delete Office_ReadLog Where DataTable='WEB_Resource' And CID IN(" + ID + ") \n");
            scriptSQL.Append("AND EXISTS(SELECT * FROM WEB_Resource A LEFT JOIN WEB_ResourceKind B ON A.KindId=B.KindId \n");
            scriptSQL.Append("WHERE (CHARINDEX('," + SystemUsers.UserID.ToString() + ",',','+B.PowerUsersID+',') > 0 \n");
            scriptSQL.Append("OR ISNULL(B.PowerUsersID,'')='')  AND A.ResourceID=CID) \n");
            scriptSQL.Append("Delete Office_RelateUser Where TableName='WEB_Resource' And RelateID IN(" + ID + ") \n");
            scriptSQL.Append("AND EXISTS(SELECT * FROM WEB_Resource A LEFT JOIN WEB_ResourceKind B ON A.KindId=B.KindId \n");
            scriptSQL.Append("WHERE (CHARINDEX('," + SystemUsers.UserID.ToString() + ",',','+B.PowerUsersID+',') > 0 \n");
            scriptSQL.Append("OR ISNULL(B.PowerUsersID,'')='')  AND A.ResourceID=RelateID) \n");
            scriptSQL.Append("SELECT COUNT(*) AS DelRows FROM WEB_Resource Where ResourceID IN(" + ID + ") \n");
            scriptSQL.Append("AND EXISTS(SELECT 1 FROM WEB_ResourceKind A WHERE (CHARINDEX('," + SystemUsers.UserID.ToString());
            scriptSQL.Append(",',','+A.PowerUsersID+',') > 0 OR ISNULL(A.PowerUsersID,'')='') AND A.KindId = WEB_Resource.KindId) \n");
            scriptSQL.Append("Delete WEB_Resource Where ResourceID IN(" + ID + ") \n");
            scriptSQL.Append("AND EXISTS(SELECT 1 FROM WEB_ResourceKind A WHERE (CHARINDEX('," + SystemUsers.UserID.ToString());
            scriptSQL.Append(",',','+A.PowerUsersID+',') > 0 OR ISNULL(A.PowerUsersID,'')='') AND A.KindId = WEB_Resource.KindId) \n");
            // The whole script runs as one Query, and dt receives the DelRows count.
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(scriptSQL.ToString(),null,dt);
            int rst = 0;
            if (dt.Rows.Count > 0)
            {
                rst = PublicFuction.CNullToInt(dt.Rows[0]["DelRows"]);
            }
            return rst;
        }
        /// <summary>
        /// Updates the row with this identity id through the base path. Null optional fields are
        /// not sent, so those columns keep their values. An empty linkURL is replaced by the value
        /// from getMaxShedule. long.Parse throws on a non-numeric id.
        /// </summary>
        public int update(string kindId, string keywords, string title, string linkURL,string summary, string content, string startDate, string limitDay, string state, string fromBy, string id)
        {
            string linkURLValue = getMaxShedule();

            base.Parameters.addParameter("@kindId", kindId);
            if (keywords!=null)
            {
           
                base.Parameters.addParameter("@keywords", keywords);
            }
            base.Parameters.addParameter("@title", title);
            if (linkURL!=null)
            {
                linkURL = (linkURL.Equals("") ? linkURLValue : linkURL);
                base.Parameters.addParameter("@linkURL", linkURL);
            }
            if (summary!=null)
            {
           
                base.Parameters.addParameter("@summary", summary);
            }
            if (content!=null)
            {
                base.Parameters.addParameter("@content", content);
            }
            base.Parameters.addParameter("@startDate", startDate);
            base.Parameters.addParameter("@limitDay", limitDay);
            base.Parameters.addParameter("@state", state);
            if (fromBy!=null)
            {
                base.Parameters.addParameter("@fromBy", fromBy);
            }
            base.Parameters.addConditions("AND", "id=" + long.Parse(id));
            return base.submit(OperatorType.Update);
        }

        /// <summary>
        /// Inserts or replaces the TypeID 70 value for a role. A new row is inserted when none
        /// exists; otherwise TypeValue is overwritten. values and roleId are bound as parameters,
        /// and the ReturnCode from Execute is returned.
        /// </summary>
        public ReturnCode AddInfoReleasePermission(string values, long roleId)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append(@"if not exists(select 1 from System_RoleSpecialValue where RoleID = @RoleID and TypeID = 70)
");
            strSQL.Append(@"begin
");
            strSQL.Append(@"insert into System_RoleSpecialValue(RoleID,TypeID,TypeValue)
");
            strSQL.Append(@" values(@RoleID,70,@Values)
");
            strSQL.Append(@"end
");
            strSQL.Append(@"else
");
            strSQL.Append(@"begin
");
            strSQL.Append(@"update System_RoleSpecialValue set TypeValue = @Values
");
            strSQL.Append(@"where RoleID = @RoleID and TypeID = 70
");
            strSQL.Append(@"end");

            ParameterList pl = new ParameterList();
            pl.addParameter("@RoleID", System.Data.SqlDbType.BigInt, 1, roleId);
            pl.addParameter("@Values", System.Data.SqlDbType.VarChar, 20, values);

            ReturnCode v = DataSource.Execute(strSQL.ToString(), pl);

            return v;
        }
        /// <summary>
        /// Returns the TypeID 70 rows for one role; the numeric roleId is formatted into the SQL.
        /// </summary>
        public DataTable GetInfoReleasePermission(long roleId)
        {
            string strSQL =string.Format( @"select * from System_RoleSpecialValue where TypeID = 70 and RoleID = {0}",roleId);

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            return dt;
        }
        /// <summary>
        /// Merges the TypeID 70 values from all of the user's roles into one comma list. Duplicates
        /// and empty parts are removed, and first-seen order is kept. For example, "3,5" and "5,8"
        /// give "3,5,5,8,", which becomes "3,5,8". The result is "" when no row has a value.
        /// </summary>
        public string GetInfoReleasePermissionByUserId(long userId)
        {
            string ids = string.Empty;
            string rtn = string.Empty;
            string strSQL = string.Format(@"select * from System_RoleSpecialValue where TypeID = 70 and RoleID in (select RoleID from System_RoleUser where UserID = {0})", userId);

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string roleIDs = dt.Rows[i]["TypeValue"].ToString();
                    if (!string.IsNullOrEmpty(roleIDs))
                    {
                        ids = ids + roleIDs + ",";
                    }
                }
                if (!string.IsNullOrEmpty(ids))
                {
                    string[] v1 = ids.Split(',');
                    List<string> list = new List<string>();
                    foreach (string s in v1)
                    {
                        if (!list.Contains(s) && !string.IsNullOrEmpty(s))
                        {
                            list.Add(s);
                        }
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        rtn += list[i] + ",";
                    }
                    // Removes the trailing comma left by the join loop.
                    rtn = rtn.Substring(0, rtn.Length - 1);
                }
            }
           
            return rtn;
        }

        /// <summary>
        /// The same merge as GetInfoReleasePermissionByUserId, but for TypeID '74'.
        /// </summary>
        public string GetDzBillInfoUpdateRoleByUserId(long userId)
        {
            string ids = string.Empty;
            string rtn = string.Empty;
            string strSQL = string.Format(@"select * from System_RoleSpecialValue where TypeID = '74' and RoleID in (select RoleID from System_RoleUser where UserID = {0})", userId);

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string roleIDs = dt.Rows[i]["TypeValue"].ToString();
                    if (!string.IsNullOrEmpty(roleIDs))
                    {
                        ids = ids + roleIDs + ",";
                    }
                }
                if (!string.IsNullOrEmpty(ids))
                {
                    string[] v1 = ids.Split(',');
                    List<string> list = new List<string>();
                    foreach (string s in v1)
                    {
                        if (!list.Contains(s) && !string.IsNullOrEmpty(s))
                        {
                            list.Add(s);
                        }
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        rtn += list[i] + ",";
                    }
                    rtn = rtn.Substring(0, rtn.Length - 1);
                }
            }

            return rtn;
        }
        /// <summary>
        /// The same merge, with the TypeID supplied by the caller and bound as a parameter, where
        /// null becomes "". The numeric userId is formatted into the SQL.
        /// </summary>
        public string GetRoleByTypeIDUserId(string TypeID, long userId)
        {
            string ids = string.Empty;
            string rtn = string.Empty;
            string strSQL = string.Format(@"select * from System_RoleSpecialValue where TypeID = @TypeID and RoleID in (select RoleID from System_RoleUser where UserID = {0})", userId);
            ParameterList p = new ParameterList();
            p.addParameter("@TypeID", SqlDbType.NVarChar, 0, TypeID ?? "");

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSQL, p, dt);
            if (dt != null && dt.Rows.Count > 0)
            {

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string roleIDs = dt.Rows[i]["TypeValue"].ToString();
                    if (!string.IsNullOrEmpty(roleIDs))
                    {
                        ids = ids + roleIDs + ",";
                    }
                }
                if (!string.IsNullOrEmpty(ids))
                {
                    string[] v1 = ids.Split(',');
                    List<string> list = new List<string>();
                    foreach (string s in v1)
                    {
                        if (!list.Contains(s) && !string.IsNullOrEmpty(s))
                        {
                            list.Add(s);
                        }
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        rtn += list[i] + ",";
                    }
                    rtn = rtn.Substring(0, rtn.Length - 1);
                }
            }

            return rtn;
        }

    }
}
