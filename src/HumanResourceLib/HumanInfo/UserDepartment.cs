/*
 * Stores employee department assignments and related HR insurance and fund settings in SQL Server
 * through COSystemLib's DataSource. System_UserDepartment holds each current assignment, and
 * System_UserDepartmentList keeps history rows keyed by user, department, business, post and grade
 * level. Add opens a history row, Update closes it and possibly opens another, and Del stamps
 * DeleteDate on it. Query methods start from "Where 1=1" so filters can be appended as " and ..."
 * text, then fill a new DataTable. The remaining methods either pass a Hashtable to stored
 * procedures with the current user as @opUserID, or build insert/update SQL from 'ζ'-separated
 * save strings.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using DataSource = COSystemLib.DataSource;
namespace HumanResourceLib.HumanInfo
{
    public class UserDepartment : BusinessBase
    {
        /// <summary>
        /// Passes the table name System_UserDepartment to the BusinessBase constructor.
        /// </summary>
        public UserDepartment()
            : base("System_UserDepartment")
        {
        }

        /// <summary>
        /// Condition is appended verbatim after "Where 1=1", so it must start with a connective
        /// such as " and ". A null or empty value returns every assignment. Left joins keep
        /// assignment rows whose user, department or parameter lookups are missing, with those name
        /// columns null.
        /// </summary>
        public DataTable Query(string Condition)
        {
            // The same system_paramvalue table is joined three times under different aliases, each
            // limited by its own paramtypeid. This turns BusinessID, PostID and GradeLevelID into
            // display names.
            string strSql = @" Select A.*,D.DepartmentName ,D.AncestorName,U.UserName ,f.ParamValueName As BusinessName,g.ParamValueName AS PostName,h.ParamValueName AS GradeLevelName
 From System_UserDepartment A WITH(NOLOCK)
 Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID
 Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID
 Left Join system_paramvalue f WITH(NOLOCK) on a.BusinessID = f.paramvalue and f.paramtypeid = '10400501'
 Left Join system_paramvalue g WITH(NOLOCK) on a.PostID = g.paramvalue and g.paramtypeid = '30'
 Left Join system_paramvalue h WITH(NOLOCK) on a.GradeLevelID = h.paramvalue and h.paramtypeid = '1040051170'
 Where 1=1
";
            if (!string.IsNullOrEmpty(Condition))
                strSql += Condition;

            // Rows are ordered by the department's OrderStr first, then by the business
            // parameter's OrderId.
            strSql += " Order By D.OrderStr,f.OrderId ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
        /// <summary>
        /// 查询员工其它部门
        /// </summary>
        public DataTable findOther(string UserID)
        {
            // Reads the history table rather than current assignments, and does not filter on
            // DeleteDate, so closed entries are returned too.
            string strSql = @" Select A.*,D.DepartmentName ,D.AncestorName,U.UserName ,f.ParamValueName As BusinessName,G.ParamValueName PostName,H.ParamValueName As GradeLevelName 
                             From System_UserDepartmentList A WITH(NOLOCK) 
                             Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID
                             Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID
                             Left Join system_paramvalue f on a.BusinessID = f.paramvalue and f.paramtypeid = '10400501'
                             Left Join System_ParamValue G on A.PostID =G.ParamValue and G.ParamTypeId=30
                             Left Join System_ParamValue H on A.GradeLevelID =H.ParamValue and H.ParamTypeId=1040051170
                             Where 1=1
";
            // The text is trimmed and parsed as a long before it is added to the SQL. For example,
            // " 42 " adds "and A.UserID = 42", while "abc" adds "and 1=0", which yields an empty
            // table. Null or empty returns history for all users.
            if (!string.IsNullOrEmpty(UserID))
            {
                long userId;
                if (long.TryParse(UserID.Trim(), out userId))
                    strSql = strSql + " and A.UserID = " + userId;
                else
                    strSql = strSql + " and 1=0";
            }

            strSql += " Order By A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        public DataTable findOther_332(string UserID)
        {
            // NewDepartmentLevelName is "->" when NewDep is null. Otherwise it joins the results
            // of dbo.f_GetDepLevel for DepartmentID with arguments 1 and 3, using "->" and
            // treating a null result as blank. Post and grade names are not joined here.
            string strSql = @" Select A.*,D.DepartmentName ,D.AncestorName,U.UserName ,f.ParamValueName As BusinessName, CASE WHEN A.NewDep IS NULL THEN '->' ELSE ISNULL(dbo.f_GetDepLevel(CONVERT(INT,A.DepartmentID),1),'') + '->' + ISNULL(dbo.f_GetDepLevel(CONVERT(INT,A.DepartmentID),3),'') END as NewDepartmentLevelName 
 From System_UserDepartmentList A WITH(NOLOCK) 
 Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID
 Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID
 Left Join system_paramvalue f on a.BusinessID = f.paramvalue and f.paramtypeid = '10400501'
 Where 1=1
";
            // Same UserID handling as findOther: a numeric value filters to that user, a
            // non-numeric value gives no rows, and null or empty gives all users.
            if (!string.IsNullOrEmpty(UserID))
            {
                long userId;
                if (long.TryParse(UserID.Trim(), out userId))
                    strSql = strSql + " and A.UserID = " + userId;
                else
                    strSql = strSql + " and 1=0";
            }

            strSql += " Order By A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Hashtable.Add puts the audit keys into the caller's table and throws if either key is
        /// already there. Everything runs as one batch: it reads the old key values, closes
        /// matching open history rows, applies the update, then reads the new key values.
        /// </summary>
        public ReturnCode Update(Hashtable ht, long ID)
        {
            if (ht != null && ht.Count < 0)
                return new ReturnCode();

            ht.Add("UpdateUserID", SystemUsers.UserID);
            ht.Add("UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            //取出原始在职履历
            StringBuilder strSql = new StringBuilder();
            // These variables hold the row's values before the update. They must be selected
            // before the UPDATE runs, or the comparison below would see the same values on both
            // sides.
            strSql.Append(" Declare @T int,@UserID bigint,@DepartmentID bigint,@BusinessID bigint,@BeginDate DATETIME,@EngageNo varchar(100),@PostID bigint,@GradeLevelID VARCHAR(100) \n");
            strSql.Append("select @UserID=UserID, @DepartmentID=DepartmentID,@BusinessID=BusinessID,@BeginDate=BeginDate,@EngageNo=EngageNo,@PostID=PostID,@GradeLevelID=GradeLevelID from System_UserDepartment WITH(NOLOCK) Where ID=" + ID.ToString() + " \n");
            // Stamps DeleteDate on the open history entry for the pre-update combination.
            strSql.Append("update System_UserDepartmentList set DeleteDate = getdate() where UserID=@UserID and DepartmentID=@DepartmentID and BusinessID=@BusinessID And PostID=@PostID AND GradeLevelID=@GradeLevelID and DeleteDate is null \n");
            strSql.Append(" Update System_UserDepartment set \n");
            // Each entry becomes Key='value', escaped by CStrToSqlStr. Keys are written without
            // brackets and must be plain column names. ToString is called on each value, so values
            // must be non-null. Hashtable enumeration order is not defined.
            IDictionaryEnumerator CurEnum = ht.GetEnumerator();
            while (CurEnum.MoveNext())
            {
                strSql.Append(CurEnum.Key + "='" + PublicFuction.CStrToSqlStr(CurEnum.Value.ToString()) + "',");
            }
            // "@T=1" absorbs the comma left by the last pair, so no trimming is needed. For
            // example, {PostID:5} with ID 7 gives "PostID='5', @T=1 Where ID=7".
            strSql.Append(" @T=1 Where ID=" + ID.ToString() + " \n");

            // A second set of variables captures the same columns after the update.
            strSql.Append(" Declare @T1 int,@UserID1 bigint,@DepartmentID1 bigint,@BusinessID1 bigint,@BeginDate1 DATETIME,@EngageNo1 varchar(100),@PostID1 bigint,@GradeLevelID1 VARCHAR(100) \n");
            strSql.Append("select @UserID1=UserID, @DepartmentID1=DepartmentID,@BusinessID1=BusinessID,@BeginDate1=BeginDate,@EngageNo1=EngageNo,@PostID1=PostID,@GradeLevelID1=GradeLevelID from System_UserDepartment WITH(NOLOCK) Where ID=" + ID.ToString() + " \n");
            // This uses SQL "<>", so if either side is NULL the test is not true and the else
            // branch runs.
            strSql.Append("if (@DepartmentID <> @DepartmentID1 or @BusinessID <> @BusinessID1 or @PostID <>@PostID1 OR @GradeLevelID<>@GradeLevelID1) \n");
            strSql.Append("begin \n");
            // Opens a new history row for the changed combination, with CreateDate set to now and
            // no DeleteDate.
            strSql.Append("     insert into System_UserDepartmentList(UserID,DepartmentID,BusinessID,CreateDate,BeginDate,EngageNo,PostID,GradeLevelID) \n");
            strSql.Append("     values (@UserID1,@DepartmentID1,@BusinessID1,getdate(),@BeginDate1,@EngageNo1,@PostID1,@GradeLevelID1) \n");
            strSql.Append("end \n");
            strSql.Append("else \n");
            strSql.Append("begin \n");
            // The else branch matches on the old @UserID and the new key values, which equal the
            // old ones here, and rewrites BeginDate and EngageNo.
            strSql.Append("     update System_UserDepartmentList set BeginDate=@BeginDate1,EngageNo=@EngageNo1 where UserID=@UserID and DepartmentID=@DepartmentID1 and BusinessID=@BusinessID1 and PostID=@PostID1 AND GradeLevelID=@GradeLevelID1 \n");
            strSql.Append("end \n");

            return DataSource.Execute(strSql.ToString(), null);
        }

        /// <summary>
        /// Four audit keys are added to the caller's Hashtable, and duplicates throw. One batch
        /// inserts the row, copies it into history, and selects the new identity into dt. ID is set
        /// from that identity, or to 0 when no row comes back.
        /// </summary>
        public ReturnCode Add(Hashtable ht, out long ID)
        {
            ht.Add("CreateUserID", SystemUsers.UserID);
            ht.Add("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            ht.Add("UpdateUserID", SystemUsers.UserID);
            ht.Add("UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            ReturnCode Rc = new ReturnCode();
            StringBuilder StrFirstk = new StringBuilder();
            StringBuilder StrSecondk = new StringBuilder();

            StringBuilder strSql = new StringBuilder();
            strSql.Append(@" Declare @scoID bigint ");
            strSql.Append("Insert Into System_UserDepartment\n(");
            IDictionaryEnumerator CurEnum = ht.GetEnumerator();
            while (CurEnum.MoveNext())
            {
                // Column names are bracketed and escaped. Every key and value is followed by a
                // comma that is trimmed below.
                StrFirstk.Append("[" + PublicFuction.CStrToSqlStr(CurEnum.Key.ToString()) + "],");
                // An empty string becomes NULL. For example, {EngageNo:"", DepartmentID:12} gives
                // [EngageNo],[DepartmentID] with values NULL,'12', in enumeration order.
                if (!CurEnum.Value.ToString().Equals(""))
                {
                    StrSecondk.Append("'" + PublicFuction.CStrToSqlStr(CurEnum.Value.ToString()) + "',");
                }
                else
                {
                    StrSecondk.Append("NULL,");
                }
            }
            // The four audit keys added above mean this list is never empty here. The check only
            // keeps Substring from getting length -1.
            if (!StrFirstk.ToString().Equals(""))
            {
                strSql.Append(StrFirstk.ToString().Substring(0, StrFirstk.ToString().Length - 1) + "\n)Values(\n" + StrSecondk.ToString().Substring(0, StrSecondk.ToString().Length - 1) + ")\n");
            }
            // SCOPE_IDENTITY returns the identity created by the insert in this batch, so the
            // history copy reads exactly the new row.
            strSql.Append("Select @scoID=SCOPE_IDENTITY() \n");
            strSql.Append("insert into System_UserDepartmentList(UserID,DepartmentID,BusinessID,CreateDate,BeginDate,EngageNo,PostID,GradeLevelID) \n");
            strSql.Append("    select UserID,DepartmentID,BusinessID,getdate(),BeginDate,EngageNo,PostID,GradeLevelID from System_UserDepartment WITH(NOLOCK) where id = @scoID \n");
            // The final SELECT is the result set that Query loads into dt.
            strSql.Append("Select @scoID \n");

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(strSql.ToString(), null, dt);
            if (dt.Rows.Count > 0)
            {
                ID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            else
            {
                ID = 0;
            }
            return rc;
        }

        /// <summary>
        /// Closes the open history entry and then deletes the current row; history rows themselves
        /// are kept. For an unknown ID the variables stay NULL, the history update matches nothing,
        /// and the delete affects no rows.
        /// </summary>
        public ReturnCode Del(long ID)
        {
            string strSql = @" Declare @UserID bigint,@DepartmentID bigint,@BusinessID bigint,@Post BIGINT,@GradeLevelID VARCHAR(100) 
select @UserID=UserID, @DepartmentID=DepartmentID,@BusinessID=BusinessID,@Post=PostID,@GradeLevelID=GradeLevelID from System_UserDepartment WITH(NOLOCK) Where ID=" + ID.ToString() + @" 
update System_UserDepartmentList set DeleteDate = getdate() where UserID=@UserID and DepartmentID=@DepartmentID and BusinessID=@BusinessID AND PostID=@Post AND GradeLevelID=@GradeLevelID and DeleteDate is null 
 Delete System_UserDepartment 
 Where ID=" + ID.ToString() + @" 
";
            return DataSource.Execute(strSql, null);
        }

        public DataSet GetPayRelationManageList(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_CompanyAreaTypeList", pl, ds);
            return ds;
        }

        /// <summary>
        /// 五险一金基数设置 -  五险明细
        /// </summary>
        public DataTable GetInsuranceDetail(string Condition)
        {
            // Null proportions become 0 and are cast to FLOAT before being returned. There is no
            // ORDER BY, so row order is not defined.
            string strSql = @" SELECT ID,PlaceID,InsuranceID, CAST(ISNULL(CompanyProportion,0) AS FLOAT)  AS CompanyProportion,CAST(ISNULL(PersonalProportion,0) AS FLOAT) AS PersonalProportion,
 CreateUserID,CreateDate,UpdateUserID,UpdateDate FROM HR_InsuranceDetail WITH(NOLOCK) Where 1 = 1 
";
            if (!string.IsNullOrEmpty(Condition))
                strSql += Condition;

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 五险一金名称
        /// </summary>
        public DataTable GetInsuranceSetName(string Condition)
        {
            // StateName maps State 1 to the enabled label and any other value, including NULL, to
            // the disabled label. UserName is the last updater's name.
            string strSql = @"SELECT A.ID,A.InsuranceName,A.OrderID,A.Remark,A.State,A.CreateUserID,A.CreateDate,
 CASE A.State WHEN 1 THEN '启用' ELSE '停用' END AS StateName,A.UpdateUserID,A.UpdateDate,B.UserName  
FROM HR_InsuranceSet AS A WITH(NOLOCK) 
LEFT JOIN System_Users AS B WITH(NOLOCK) ON A.UpdateUserID = B.UserID 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }

            // Rows are sorted by OrderID, with the most recently updated row first within each
            // OrderID.
            strSql += "  order by A.OrderID ASC,A.UpdateDate DESC";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Same parameter pattern as GetPayRelationManageList, running HR_GetSocialPlaceList.
        /// </summary>
        public DataSet GetsocialPlaceList(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_GetSocialPlaceList", pl, ds);
            return ds;
        }

        /// <summary>
        /// Same parameter pattern, running HR_GetFundPlaceList.
        /// </summary>
        public DataSet GetFundPlaceList(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_GetFundPlaceList", pl, ds);
            return ds;
        }

        /// <summary>
        /// Same parameter pattern, running HR_SaveFundPlace; the procedure's result sets are
        /// returned as a DataSet.
        /// </summary>
        public DataSet SaveFundPlace(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_SaveFundPlace", pl, ds);
            return ds;
        }

        /// <summary>
        /// ID is a comma-separated list. Spaces and single quotes are trimmed from each part and
        /// unparseable parts are dropped. For example, "'3', 5,x" gives "in(3,5)". If nothing is
        /// valid, "in(NULL)" matches no rows.
        /// </summary>
        public ReturnCode Delete(string ID)
        {
            ReturnCode rec = new ReturnCode();
            StringBuilder sb = new StringBuilder();
            List<string> idList = new List<string>();
            foreach (string part in (ID ?? "").Split(','))
            {
                long value;
                if (long.TryParse(part.Trim().Trim('\''), out value))
                    idList.Add(value.ToString());
            }
            sb.Append("Delete From HR_CompanyAreaType Where ID in(" + (idList.Count > 0 ? string.Join(",", idList.ToArray()) : "NULL") + ")");
            rec = DataSource.Execute(sb.ToString(), null);
            return rec;
        }

        /// <summary>
        /// An ID above 0 selects that row; 0 or less returns all rows. The joins add the legal unit
        /// name, the insurance place (AreaType to PlaceCode), the fund place (fundPlace to
        /// PlaceCode) and the creator's name.
        /// </summary>
        public DataTable findCompanyAreaType(long ID)
        {
            string strSql = @" SELECT A.ID,A.CompanyID,B.Name AS CompanyName, A.AreaType AS InsurancePlaceCode,C.PlaceName AS InsurancePlaceName,
  D.PlaceCode AS FundPlaceCode,D.PlaceName AS FundPlaceName, A.CreateUserID,E.UserName, A.CreateTime,A.UpdateTime FROM HR_CompanyAreaType AS A WITH(NOLOCK)
  LEFT JOIN BCRM_Legal_Unit AS B  WITH(NOLOCK) ON A.CompanyID = B.ID
 LEFT JOIN HR_InsurancePlace AS C  WITH(NOLOCK) ON A.AreaType = C.PlaceCode
 LEFT JOIN HR_FundPlace AS D  WITH(NOLOCK) ON D.PlaceCode = A.fundPlace
 LEFT JOIN System_Users AS E  WITH(NOLOCK) ON E.UserID = A.CreateUserID
 Where 1=1
";
            if (ID > 0)
                strSql += " and  A.ID = " + ID;

            strSql += " Order By A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Lists legal units with their limit row. UpperLowerId is 0 when no limit row exists, and
        /// SaveLegalUnitAndDetail sends an ID of 0 down its insert path. A unit with several limit
        /// rows appears once per row.
        /// </summary>
        public DataTable SearchLegalUnitSocial(long ID)
        {
            string strSql = @"SELECT A.ID,A.Name, D.LowerLimit,D.UpperLimit,ISNULL(D.ID,0) AS  UpperLowerId
  FROM BCRM_Legal_Unit AS A WITH(NOLOCK)
 LEFT JOIN HR_LegalUnit_UpperLowerLimit  AS D WITH(NOLOCK) ON D.CompanyID = A.ID
 Where 1=1
";
            if (ID > 0)
                strSql += " and  A.ID = " + ID;

            strSql += " Order By A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Fund places are matched by HR_FundPlace.PlaceCode equal to the legal unit ID.
        /// </summary>
        public DataTable SearchLegalUnitFundPlace(long ID)
        {
            string strSql = @" SELECT A.ID,A.Name,B.UpperLimit,
B.LowerLimit,B.CompanyProportion,B.PersonalProportion,
B.State,B.OrderID,B.UpdateDate,C.UserName,B.UpdateUserID FROM BCRM_Legal_Unit AS A WITH(NOLOCK)
LEFT JOIN HR_FundPlace AS B WITH(NOLOCK) ON A.ID = B.PlaceCode
LEFT JOIN System_Users  AS C WITH(NOLOCK) ON C.UserID = B.UpdateUserID
 Where 1=1
";
            if (ID > 0)
                strSql += " and  A.ID = " + ID;

            strSql += " Order By A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Only the text before the first 'ζ' is parsed. Any non-null ID, whatever its value, leads
        /// to an UPDATE of HR_CompanyAreaType; otherwise an INSERT with creation fields is built.
        /// Timestamps use DateTime.Now.ToString() in the current culture.
        /// </summary>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode RtnCode = new ReturnCode();
            System.Text.StringBuilder S = new System.Text.StringBuilder();
            try
            {
                Hashtable deptHash = PublicFunction.Str2HashTable(SaveString.Split('ζ')[0]);
                if (deptHash["ID"] != null)
                {
                    long deptID = PublicFuction.CNullToInt64(deptHash["ID"]);
                    deptHash.Remove("ID");
                    deptHash.Add("UpdateTime", System.DateTime.Now.ToString());
                    deptHash.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    S.Append(PublicFunction.GetUpdateSql(deptHash, "HR_CompanyAreaType", deptID));
                }
                else
                {
                    deptHash.Add("UpdateTime", System.DateTime.Now.ToString());
                    deptHash.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    deptHash.Add("CreateTime", System.DateTime.Now.ToString());
                    deptHash.Add("CreateUserID", SystemUsers.UserID.ToString());
                    S.Append(PublicFunction.GetInsertSql(deptHash, "HR_CompanyAreaType"));
                }
                if (S.Length > 0)
                    RtnCode = DataSource.Execute(S.ToString(), null);
            }
            catch (Exception ex)
            {
                // Any exception, including one from parsing or the database call, is reported as
                // Code -100 with its message instead of being thrown.
                RtnCode.Code = -100;
                RtnCode.Summary = ex.Message;
            }
            return RtnCode;
        }

        /// <summary>
        /// Segment 0 of the 'ζ'-split string is the HR_LegalUnit_UpperLowerLimit row, and each
        /// later segment is an HR_InsuranceDetail row. All statements are sent in one Execute call.
        /// </summary>
        public ReturnCode SaveLegalUnitAndDetail(string SaveString)
        {
            ReturnCode RtnCode = new ReturnCode();
            System.Text.StringBuilder S = new System.Text.StringBuilder();
            try
            {
                string[] list = SaveString.Split('ζ');
                Hashtable postHash = PublicFunction.Str2HashTable(list[0]);//取出一个区域主键
                long PalceID = 0;
                // The ID must parse as an int, or int.Parse throws into the catch below. A missing
                // ID or one of 0 or less takes the insert path. ID is removed on both paths so it
                // is never written as a column.
                if (postHash["ID"] != null && int.Parse(postHash["ID"].ToString()) > 0)
                {
                    PalceID = PublicFuction.CNullToInt64(postHash["ID"]);
                    postHash.Remove("ID");
                    postHash.Add("UpdateUserId", SystemUsers.UserID);
                    postHash.Add("UpdateTime", "GetDate()");
                    S.Append(PublicFunction.GetUpdateSql(postHash, "HR_LegalUnit_UpperLowerLimit", PalceID));
                }
                else
                {
                    postHash.Remove("ID");
                    postHash.Add("CreateUserId", SystemUsers.UserID);
                    postHash.Add("CreateTime", "GetDate()");
                    postHash.Add("UpdateUserId", SystemUsers.UserID);
                    postHash.Add("UpdateTime", "GetDate()");
                    S.Append(PublicFunction.GetInsertSql1(postHash, "HR_LegalUnit_UpperLowerLimit"));
                }

                // Detail segments start at index 1. Blank segments are skipped, so a trailing 'ζ'
                // adds nothing.
                for (int i = 1; i < list.Length; i++)
                {
                    if (list[i].Trim().Length > 0)
                    {
                        Hashtable deptHash = PublicFunction.Str2HashTable(list[i]);
                        if (deptHash["ID"] != null && int.Parse(deptHash["ID"].ToString()) > 0)
                        {
                            long deptID = PublicFuction.CNullToInt64(deptHash["ID"]);
                            deptHash.Remove("ID");
                            deptHash.Add("UpdateUserID", SystemUsers.UserID);
                            deptHash.Add("UpdateDate", "GetDate()");
                            S.Append(PublicFunction.GetUpdateSql(deptHash, "HR_InsuranceDetail", deptID));
                        }
                        else
                        {
                            deptHash.Remove("ID");
                            deptHash.Add("CreateUserID", SystemUsers.UserID);
                            deptHash.Add("CreateDate", DateTime.Now);
                            deptHash.Add("UpdateUserID", SystemUsers.UserID);
                            deptHash.Add("UpdateDate", DateTime.Now);
                            S.Append(PublicFunction.GetInsertSql1(deptHash, "HR_InsuranceDetail"));
                        }
                    }
                }
                if (S.Length > 0)
                    RtnCode = DataSource.Execute(S.ToString(), null);
            }
            catch (Exception ex)
            {
                RtnCode.Code = -100;
                RtnCode.Summary = ex.Message;
            }
            return RtnCode;
        }

        /// <summary>
        /// 五险一金名称
        /// </summary>
        public DataSet SaveInsuranceSet(Hashtable ht)
        {
            // Same parameter pattern, running HR_SaveInsuranceSet.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_SaveInsuranceSet", pl, ds);
            return ds;
        }
    }
}
