/*
 * Manages attendance devices stored in HR_WorkCheckInstallation, along with their user lists and
 * assignment methods. It also moves pending changes between the tables reached through
 * COSystemLib.DataSource and those reached through a separate SqlConnection built from
 * ConnectionString. Instance methods build SQL text, add caller-supplied filter fragments after
 * "Where 1=1", and return DataTables or ReturnCodes; several only wrap stored procedures. The
 * static sync steps read rows whose Flag (or fwFlag/TmFlag) is 0, write each row across, and set
 * its flag to 1 only when the write reports a positive code, so a failed row is picked up again on
 * a later run. AutoRun chains these steps in a fixed order behind a lock row in System_ParamValue,
 * and lazily cached static settings decide whether syncing, auto-processing, manager flags and
 * user codes are used.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Collections;
using COSystemLib.Base;
using HumanResourceLib;
using HumanResourceLib.WorkClass;
namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// Instance members serve the device screens, while static members share the cached settings
    /// and the ExecuteDataSet/DataQuery helpers. A setting cached by one caller is therefore seen
    /// by every caller in the same process.
    /// </summary>
    public class App : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Passes the fixed key "HR_WorkCheckApp" to BusinessBase; SyncMethod creates short-lived
        /// instances through this constructor.
        /// </summary>
        public App()
            : base("HR_WorkCheckApp")
        {
        }

        public DataTable QueryInstallation(string Condition)
        {
            // Condition is appended verbatim after "Where 1=1" and a newline, so it must begin
            // with a connective such as " And ...". Null or empty returns every device row with
            // raw columns only, which is the shape SyncMethod reads ID, AppCode and AppName from.
            string sql = @"Select A.* 
                From HR_WorkCheckInstallation A WITH(NOLOCK)
                Where 1=1 " + Environment.NewLine;
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, null, dt);
            }
            return dt;
        }

        public DataTable Query(string Condition)
        {
            // The CASE maps Status 1 and 3 to two fixed labels and every other value, null
            // included, to a third. The four left joins only add display names, so a device with
            // no matching brand, data type, manager or department still appears, with nulls in
            // those columns.
            string sql = @"Select A.*,
                CASE WHEN A.Status=1 THEN '启用' WHEN A.Status=3 THEN '作废' ELSE '禁用' END AS StatusName, 
                P.ParamValueName BrandsName,
                Q.ParamValueName DataTypeName, 
                U.UserName ManageUserName,
                D.AncestorName As DepartmentName 
                From HR_WorkCheckInstallation A WITH(NOLOCK)
                Left Join System_ParamValue P On P.ParamTypeID='10401512' And A.Brands=P.ParamValue 
                Left Join System_ParamValue Q On Q.ParamTypeID='10401513' And A.DataType=Q.ParamValue 
                Left Join System_Users U WITH(NOLOCK) On A.ManageUserID=U.UserID 
                Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID ";
            // User 1 sees every device. Any other user gets an inner join to
            // System_UserDepartmentRight, which drops devices whose department is not granted to
            // them. The join must come before "Where" so the caller's Condition still lands in the
            // filter.
            if (COSystemLib.Ado.SystemUsers.UserID != 1)
            {
                sql += " INNER JOIN dbo.System_UserDepartmentRight DR WITH(NOLOCK) ON A.DepartmentID=DR.DepartmentID AND DR.UserID=@UserID ";
            }
            sql += @" Where 1=1 " + Environment.NewLine;
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            // Newest devices come first because the order is by ID descending.
            sql += " Order By A.ID  Desc " + Environment.NewLine;
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            // @UserID is always added; when the rights join is absent the SQL text simply never
            // references it.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, pl, dt);
            }
            return dt;
        }

        public DataTable GetAppList(Int64 UserID)
        {
            // Lists only devices whose ManageUserID equals the given user, oldest ID first, with
            // the brand label joined in; no department-right check applies here.
            string sql = @"Select A.*,
P.ParamValueName BrandsName 
 From HR_WorkCheckInstallation A WITH(NOLOCK) 
Left Join System_ParamValue P WITH(NOLOCK) On P.ParamTypeID='10401512' And A.Brands=P.ParamValue 
 Where 1=1 And A.ManageUserID=@UserID 
 Order By A.ID " + Environment.NewLine;
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, pl, dt);
            }
            return dt;
        }

        public ReturnCode SyncUser(Int64 ID, string AppName)
        {
            // Only SyncTime is touched; the device row's other columns stay as they are.
            string sql = @"Update HR_WorkCheckInstallation Set SyncTime=GetDate() Where ID=@ID";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            ReturnCode rc = new ReturnCode();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            if (!String.IsNullOrEmpty(sql))
            {
                rc = COSystemLib.DataSource.Execute(sql, pl);
            }
            // The operation log entry, naming the device and its ID, is written only when the
            // update returns a non-negative code.
            if (rc.Code >= 0)
                new COSystemLib.Ado.SystemOperationLog().add(AppName + "[" + ID + "]同步员工");
            return rc;
        }

        public ReturnCode Add(Hashtable ht, out Int64 ID, out string AppCode)
        {
            // ID stays 0 unless the trailing Select returns at least one row.
            ID = 0;
            Hashtable param = new Hashtable();
            
            ReturnCode rc = new ReturnCode();

            param.Add("{UserID}", (ht["CreateUserID"] == null ? String.Empty : ht["CreateUserID"].ToString()));
            param.Add("{AppName}", (ht["AppName"] == null ? String.Empty : ht["AppName"].ToString()));
            // AppCode comes from ConfirmRoleCode with every "&" removed. It is added to ht before
            // the insert text is generated, so the new row stores it. Hashtable.Add throws
            // ArgumentException if the caller already put an "AppCode" key in ht.
            AppCode = PublicFuction.ConfirmRoleCode("10401501", String.Empty, String.Empty, String.Empty).Replace("&", "");
            ht.Add("AppCode", AppCode);

            string sql = PublicFunction.GetInsertSql(ht, "HR_WorkCheckInstallation");
            // "Select @ID ID" follows the generated insert in the same batch, so the new key comes
            // back with the insert; the first cell of the first row becomes ID.
            sql += Environment.NewLine + @"Select @ID ID";
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                rc = COSystemLib.DataSource.Query(sql, null, dt);
            }
            if (dt.Rows.Count > 0)
                ID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            return rc;
        }

        public ReturnCode AddApp(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            // A missing AppCode becomes an empty string, which is still checked for duplicates
            // like any other code.
            string appCode = (ht["AppCode"] == null ? String.Empty : ht["AppCode"].ToString());

            string sql=" Declare @AppCode varchar(100) ";
            // Single quotes are doubled before inlining, so a code of O'B reaches the batch as
            // 'O''B'.
            sql +=" set @AppCode='"+ appCode.Replace("'", "''") + "' ";
            // The whole batch is one if/else. When the code already exists it returns a single row
            // with ID -1 and the insert never runs; otherwise it inserts and selects @ID.
            sql += " if exists(select 1 from HR_WorkCheckInstallation WITH(NOLOCK) where AppCode=@AppCode) " +
                Environment.NewLine +
                " begin " +
                Environment.NewLine +
                "     select -1 ID " +
                Environment.NewLine +
                " end else begin ";
             
            sql+= COSystemLib.Base.PublicFunction.GetInsertSql(ht, "HR_WorkCheckInstallation");
            sql += " \nSelect @ID ID end";
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                rc = COSystemLib.DataSource.Query(sql, null, dt);
            }
            if (dt.Rows.Count > 0)
            {
                string id = dt.Rows[0]["ID"].ToString();
                // A negative ID marks the duplicate branch and is turned into Code -100 with a
                // fixed message; any other row leaves rc as the query returned it.
                if (PublicFuction.CNullToInt(id) < 0)
                {
                    rc.Code = -100;
                    rc.Summary = "已存在该序列号的考勤机，不能再新增！";
                }
            }
            return rc;
        }

        public ReturnCode Edit(Hashtable ht, Int64 ID)
        {
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The update is wrapped in Begin/Commit Transaction text inside the same single batch.
            string sql = "Begin Transaction " + Environment.NewLine + "Update HR_WorkCheckInstallation Set ";
            IDictionaryEnumerator em = ht.GetEnumerator();
            while (em.MoveNext())
            {
                // Each key becomes a bracketed column name. Hashtable enumeration order is
                // unspecified, which only changes the order of the assignments.
                sb.Append(Environment.NewLine + " [" + em.Key.ToString() + "]=");
                // Values that are empty after trimming are written as Null; all others are written
                // as N'...' with quotes doubled. Example: {Status:"1", Remark:"  "} yields
                // [Status]=N'1', [Remark]=Null.
                if (!em.Value.ToString().Trim().Equals(""))
                {
                    sb.Append("N'" + em.Value.ToString().Replace("'", "''") + "',");
                }
                else
                {
                    sb.Append("Null,");
                }
            }
            if (!sb.ToString().Equals(""))
            {
                // The builder's last character is the comma after the final assignment, which
                // Substring cuts off. The numeric ID is appended directly as the key filter.
                sql += sb.ToString().Substring(0, sb.ToString().Length - 1) + " " + Environment.NewLine + " Where ID=" + ID + " " + Environment.NewLine;
            }
            sql += "Commit Transaction";
            if (!String.IsNullOrEmpty(sql))
            {
                rc = COSystemLib.DataSource.Execute(sql, null);
            }
            return rc;
        }

        public bool CanDelete(string ID)
        {
            // ID goes through CNullToInt64 before inlining. "top 1 1" only tests whether any
            // attendance record references this device.
            string sql = @"select top 1 1 from HR_WorkCheckRecord WITH(NOLOCK) where AppID=" + PublicFuction.CNullToInt64(ID);
            DataTable dt = new DataTable();
            //向数据库提交
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, null, dt);
            }
            // Returns true only when no record references the device, which is the condition Del
            // requires.
            if (dt.Rows.Count > 0)
                return false;
            else
                return true;
        }

        public ReturnCode Del(string ID)
        {
            ReturnCode rc = new ReturnCode();
            // A device with uploaded records is never deleted: Code -100 comes back before any
            // delete statement is built.
            if (!CanDelete(ID))
            {
                rc.Code = -100;
                rc.Summary = "上传过考勤记录，不能删除考勤机信息！";
                return rc;
            }
            Int64 appID = PublicFuction.CNullToInt64(ID);
            // The device row, its user list and its method rows are removed in one batch, all
            // keyed by the same converted ID.
            string sql = " delete from HR_WorkCheckInstallation Where ID =" + appID + " " + Environment.NewLine
                + " delete from HR_WorkCheckInstallationUser where AppID =" + appID + " " + Environment.NewLine
                + " delete from HR_WorkCheckInstallationMethod where AppID =" + appID + " " + Environment.NewLine;
            if (!String.IsNullOrEmpty(sql))
            {
                rc = COSystemLib.DataSource.Execute(sql, null);
            }
            return rc;
        }

        public DataTable QueryMethod(string Condition)
        {
            // CID points at a user when TypeID is 1 and at a department when TypeID is 2, so both
            // joins are made and the CASE picks the matching name. TypeID 0 puts the everyone
            // label in both columns, and any other value shows an unknown label.
            string sql = @"Select A.*,HW.AppName,
                CASE A.TypeID WHEN 0 THEN '所有人' WHEN 1 THEN '指定员工' WHEN 2 THEN '指定部门' ELSE '未知' END AS TypeName,
                CASE A.TypeID WHEN 0 THEN '所有人' WHEN 1 THEN U.UserName WHEN 2 THEN D.AncestorName ELSE '未知' END AS CName
                From HR_WorkCheckInstallationMethod A WITH(NOLOCK)
                Left Join System_Users U WITH(NOLOCK) On A.CID=U.UserID
                Left Join System_Department D WITH(NOLOCK) On A.CID=D.DepartmentID
                Left Join HR_WorkCheckInstallation HW WITH(NOLOCK) On A.AppID=HW.ID
                Where 1=1 ";
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            // Methods come back in ascending ID order after the caller's Condition.
            sql += " Order By A.ID " + Environment.NewLine;
            DataTable dt = new DataTable();

            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, null, dt);
            }
            return dt;
        }

        /// <summary>
        /// 设置方案
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode SetMethod(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                COSystemLib.Base.ParameterList v_List = new COSystemLib.Base.ParameterList();
                foreach (DictionaryEntry de in ht)
                {
                    // Every hashtable entry becomes a VarChar parameter named by its key, so keys
                    // must carry the procedure's parameter names, such as "@AppID". A null value
                    // throws on ToString and ends in the catch below.
                    v_List.addParameter(de.Key.ToString(), System.Data.SqlDbType.VarChar, 900000, de.Value.ToString());
                }
                // The procedure's ReturnCode is passed back as is. Any exception, including a
                // database failure, becomes Code -100 with a generic message.
                rc = COSystemLib.DataSource.RunProc("HR_WorkCheckApp_SetMethod", v_List);
                v_List.clareParameters();
                return rc;
            }
            catch
            {
                rc.Code = -100;
                rc.Summary = "异常出错！";
                return rc;
            }
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode DelMethod(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                COSystemLib.Base.ParameterList v_List = new COSystemLib.Base.ParameterList();
                foreach (DictionaryEntry de in ht)
                {
                    // Builds parameters the same way as SetMethod, one VarChar per entry, but for
                    // the method-removal procedure.
                    v_List.addParameter(de.Key.ToString(), System.Data.SqlDbType.VarChar, 900000, de.Value.ToString());
                }
                rc = COSystemLib.DataSource.RunProc("HR_WorkCheckApp_DelMethod", v_List);
                v_List.clareParameters();
                return rc;
            }
            catch
            {
                rc.Code = -100;
                rc.Summary = "异常出错！";
                return rc;
            }
        }

        /// <summary>
        /// 重置考勤机方案
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode ResetMethod(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                // Hashtable2Pl builds the parameter list here. SyncMethod calls this with only
                // "@AppID" for each active device.
                COSystemLib.Base.ParameterList v_List = PublicFunction.Hashtable2Pl(ht);
                rc = COSystemLib.DataSource.RunProc("HR_WorkCheckApp_ResetMethod", v_List);
                v_List.clareParameters();
                return rc;
            }
            catch
            {
                rc.Code = -100;
                rc.Summary = "异常出错！";
                return rc;
            }
        }

        /// <summary>
        /// 查询同步时的用户数量
        /// </summary>
        /// <param name="AppID">考勤机ID</param>
        /// <returns></returns>
        public Int64 GetAppUserCount(Int64 AppID)
        {
            // The Where filters on U make the left join count only matched users: a row whose user
            // is missing, whose IsDifficulty is outside 1 and 2, or whose CertificateName is empty
            // is not counted. Unlike the SyncUser query below, rows already synced are counted
            // too.
            string sql = @"Select Count(1) Count 
 From HR_WorkCheckInstallationUser A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
 Where A.AppID=@AppID 
 And U.IsDifficulty IN(1,2)  And U.CertificateName<>''" + Environment.NewLine;
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AppID", SqlDbType.BigInt, 0, AppID);
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, pl, dt);
            }
            // Count returns one row whenever the query runs; an empty table, as after a failed
            // query, yields 0.
            if (dt.Rows.Count > 0)
                return PublicFuction.CNullToInt64(dt.Rows[0][0]);
            else
                return 0;
        }

        /// <summary>
        /// 同步设备用户
        /// </summary>
        /// <param name="AppID"></param>
        /// <returns></returns>
        public DataTable SyncUser(Int64 AppID, int Top)
        {
            // Top > 0 inserts a row limit, so Top 50 gives "Select  Top 50 A.*...", while zero or
            // a negative value returns every match. The filters equal GetAppUserCount's plus
            // IsSync=0, so this returns the not-yet-synced part of that count.
            string sql = "Select " + (Top > 0 ? " Top " + Top : String.Empty) + @" A.*,U.CertificateName UserCode,U.UserName,D.DepartmentName,D.AncestorName 
 From HR_WorkCheckInstallationUser A WITH(NOLOCK) 
 Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
 Left Join System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID 
 Where A.AppID=@AppID And A.IsSync=0 
 And U.IsDifficulty IN(1,2)  And U.CertificateName<>''" + Environment.NewLine;
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AppID", SqlDbType.BigInt, 0, AppID);
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, pl, dt);
            }
            return dt;
        }

        public DataTable QueryMethodUser(string Condition)
        {
            // IsSync 1 gets the synced label and anything else the unsynced one. The g join is
            // used only for ordering.
            string sql = @"Select A.*,U.CertificateName UserCode,U.UserName,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName, 
f.ParamValueName As BusinessName,A.SyncTime As SyncDate,B.AppName, CASE WHEN A.IsSync =1 THEN '已同步' ELSE '未同步' END SyncName,U.FingerCounts,U.FaceCounts,U.LastGetDate 
 From HR_WorkCheckInstallationUser A WITH(NOLOCK) 
 Left Join HR_WorkCheckInstallation B WITH(NOLOCK) On A.AppID=B.ID 
 Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID 
 Left join System_ParamValue P WITH(NOLOCK) on U.Post = P.ParamValue and P.ParamTypeId='30' 
 left join system_paramvalue f WITH(NOLOCK) on u.Business = f.paramvalue and f.paramtypeid = '10400501' 
 left join system_paramvalue g WITH(NOLOCK) on u.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
 Where 1=1 " + Environment.NewLine;
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            // With OrderByType 1 the user's own order comes first; any other value sorts by
            // department order first, then post, business, salary level, user order and work date.
            if (HumanInfo.FindUsers.OrderByType == 1)
            {
                sql += "  ORDER BY U.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,U.WorkDate";
            }
            else
            {
                sql += "  ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,U.OrderID,U.WorkDate";
            }
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, null, dt);
            }
            return dt;
        }

        /// <summary>
        /// 查询设备用户，根据数据权限查询，分页查询
        /// </summary>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <returns></returns>
        public DataTable QueryMethodUser(string Condition, int PageSize, int PageIndex)
        {
            // The paged version adds the device's IsFictitious flag and a manager label from
            // IsManger. Unlike Query, it always limits rows to departments granted to the current
            // user, user 1 included.
            string fieldSql = @"A.*,U.CertificateName UserCode,U.UserName,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName, 
f.ParamValueName As BusinessName,A.SyncTime As SyncDate,B.AppName,B.IsFictitious, CASE WHEN A.IsManger =1 THEN '是' ELSE '否' END MangerName, CASE WHEN A.IsSync =1 THEN '已同步' ELSE '未同步' END SyncName,U.FingerCounts,U.FaceCounts,U.LastGetDate ";
            string tableSql = @"HR_WorkCheckInstallationUser A WITH(NOLOCK) 
 Left Join HR_WorkCheckInstallation B WITH(NOLOCK) On A.AppID=B.ID 
 Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID 
 INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID='" + COSystemLib.Ado.SystemUsers.UserID + "' AND DR.DepartmentID=D.DepartmentID " +
 @" Left join System_ParamValue P WITH(NOLOCK) on U.Post = P.ParamValue and P.ParamTypeId='30' 
 left join system_paramvalue f WITH(NOLOCK) on u.Business = f.paramvalue and f.paramtypeid = '10400501' 
 left join system_paramvalue g WITH(NOLOCK) on u.SalaryLevel = g.paramvalue and g.paramtypeid = '27' ";
            // Ordering by department OrderStr and then UserID gives each row a fixed position, so
            // pages do not overlap.
            string orderby = "d.OrderStr,A.UserID ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(tableSql, fieldSql, orderby, Condition,
                PageSize, PageIndex, 0, out dt);
            return dt;
        }

        #region 考勤同步
        /// <summary>
        /// 调用存储过程生成同步数据
        /// </summary>
        /// <param name="AppIDs"></param>
        /// <returns></returns>
        public static ReturnCode Sync_CreateData(string AppIDs)
        {
            Hashtable ht = new Hashtable();
            // AppIDs is sent as @CID, with the current user as @UserID; AutoRun and DoSync pass an
            // empty string here.
            ht.Add("@CID",AppIDs);
            ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ParameterList v_List = PublicFunction.Hashtable2Pl(ht);
            ReturnCode rc = COSystemLib.DataSource.RunProc("HR_Workcheck_DoSync", v_List);
            // Empties the parameter list after the call; the procedure's ReturnCode is returned as
            // is.
            v_List.clareParameters();
            return rc;
        }

        /// <summary>
        /// 考勤区域同步
        /// </summary>
        /// <returns></returns>
        public static ReturnCode SyncAreaAll()
        {
            DataTable dt = new DataTable();
            // Selects staging rows still pending or touched in the last hour. The cutoff is cut to
            // minutes, so at 10:30 it reads 09:30. Rows picked only by time are written again, but
            // keep Flag=1 because the flag update below also requires Flag=0.
            string sql = @"SELECT * FROM HR_WorkCheckAreaToZK WITH(NOLOCK) Where Flag=0 OR OperationTime>='";
            //Step1 从临时表获取数据
            ReturnCode rc = COSystemLib.DataSource.Query(sql + DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm") + @"' ", null, dt);

            // When nothing qualifies, the method returns Code 100 with a message; this positive
            // code is what callers see for an idle run.
            if (dt == null || dt.Rows.Count == 0)
            {
                rc.Code = 100;
                rc.Summary = "没有需要同步的区域";
                return rc;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                string areaToZk_id = dt.Rows[i]["ID"].ToString();
                // Every text value has its single quotes doubled before it is inlined into the
                // batch.
                string _AreaID = dt.Rows[i]["AreaID"].ToString().Replace("'", "''");
                string _AreaName = dt.Rows[i]["AreaName"].ToString().Replace("'", "''");
                string _FatherAreaID = dt.Rows[i]["FatherAreaID"].ToString().Replace("'", "''");
                string _Status = dt.Rows[i]["Status"].ToString().Replace("'", "''");

                //根据ID查找，如果存在则更新，不存在则插入
                sb.Append("if not exists(select 1 from HR_WorkCheckArea WITH(NOLOCK) where AreaID='" + _AreaID + "') ");
                // A new AreaID is inserted; an existing one is updated in place, and its Flag is
                // reset to 0.
                sb.Append("insert into HR_WorkCheckArea(AreaID,AreaName,FatherAreaID,[Status],OperationTime,Flag) ");
                sb.Append("values('" + _AreaID + "','" + _AreaName + "','" + _FatherAreaID + "','" + _Status + "',GETDATE(),0) ");
                sb.Append("else ");
                sb.Append("BEGIN ");
                sb.Append("update HR_WorkCheckArea set AreaName='" + _AreaName + "',FatherAreaID='" + _FatherAreaID + "',Status='" + _Status + "', ");
                sb.Append(" OperationTime=GETDATE(), Flag=0 ");
                sb.Append("where AreaID='" + _AreaID + "' " + Environment.NewLine);
                // Status "0" also disables every descendant. The recursive CTE starts at this
                // AreaID and follows FatherAreaID links downward, then sets Status 0, Flag 0 and
                // the time on each area found. This cascade sits only in the update branch, inside
                // BEGIN...END.
                if (_Status == "0")
                {
                    // The leading semicolon ends the preceding update statement, which a WITH
                    // clause requires.
                    sb.Append(";WITH Dep AS(SELECT A.AreaID FROM HR_WorkCheckArea A WITH(NOLOCK) WHERE A.AreaID='" + _AreaID + "' ");
                    sb.Append("UNION ALL ");
                    sb.Append("SELECT A.AreaID FROM HR_WorkCheckArea A WITH(NOLOCK) INNER JOIN Dep B ON A.FatherAreaID=B.AreaID ) " + Environment.NewLine);
                    sb.Append("UPDATE B SET Status=0,Flag=0,OperationTime=GETDATE() ");
                    sb.Append("FROM Dep A ");
                    sb.Append("INNER JOIN HR_WorkCheckArea B ON A.AreaID=B.AreaID " + Environment.NewLine);
                }
                sb.Append("END ");
                // The same row is mirrored into System_Department, with AreaID as DepartmentID.
                // The same downward cascade runs there when Status is "0".
                sb.Append("if not exists(select 1 from System_Department WITH(NOLOCK) where DepartmentID='" + _AreaID + "') ");
                sb.Append("insert into System_Department(DepartmentID,DepartmentName,FatherDepartmentID,[Status],OperationTime,Flag) ");
                sb.Append("values('" + _AreaID + "','" + _AreaName + "','" + _FatherAreaID + "','" + _Status + "',GETDATE(),0) ");
                sb.Append("else ");
                sb.Append("BEGIN ");
                sb.Append("update System_Department set DepartmentName='" + _AreaName + "',FatherDepartmentID='" + _FatherAreaID + "',Status='" + _Status + "', ");
                sb.Append(" OperationTime=GETDATE(), Flag=0 ");
                sb.Append("where DepartmentID='" + _AreaID + "' " + Environment.NewLine);
                if (_Status == "0")
                {
                    sb.Append(";WITH Dep1 AS(SELECT A.DepartmentID FROM System_Department A WITH(NOLOCK) WHERE A.DepartmentID='" + _AreaID + "' ");
                    sb.Append("UNION ALL ");
                    sb.Append("SELECT A.DepartmentID FROM System_Department A WITH(NOLOCK) INNER JOIN Dep1 B ON A.FatherDepartmentID=B.DepartmentID ) " + Environment.NewLine);
                    sb.Append("UPDATE B SET Status=0,Flag=0,OperationTime=GETDATE() ");
                    sb.Append("FROM Dep1 A ");
                    sb.Append("INNER JOIN System_Department B ON A.DepartmentID=B.DepartmentID " + Environment.NewLine);
                }
                sb.Append("END ");
                
                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    // Each staging row runs as its own batch through ExecuteDataSet, so one
                    // failing area does not stop the others.
                    rc = ExecuteDataSet(sb.ToString());
                }

                // Only a positive code marks the staging row done and stamps LastSyncTime;
                // otherwise it stays Flag=0 and is picked again on the next run.
                if (rc.Code > 0)
                {
                    //任务执行成功，设置任务Success Flag=1
                    sql = String.Format("UPDATE HR_WorkCheckAreaToZK SET Flag=1,LastSyncTime=GetDate() WHERE Flag=0 and ID = {0}", areaToZk_id);
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = COSystemLib.DataSource.Execute(sql, null);
                    }
                }

                // Clearing the builder keeps the next row's batch from repeating this row's
                // statements.
                sb.Length = 0;
            }
            dt.Clear();
            // The returned code belongs to the last row processed, not to the run as a whole.
            return rc;
        }

        /// <summary>
        /// 考勤机表
        /// </summary>
        /// <returns></returns>
        public static ReturnCode Sync_1_Installation()
        {
            string sql = String.Empty;

            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(@"SELECT * FROM HR_WorkCheckInstallationToZK WITH(NOLOCK) WHERE Flag = 0", null, dt);
            if (dt == null || dt.Rows.Count <= 0) return rc;

            string last_AppCode = "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                string ZKTime_ID = dt.Rows[i]["ID"].ToString();
                string _AppCode = dt.Rows[i]["SN"].ToString().Replace("'", "''");
                string _AppName = dt.Rows[i]["AppName"].ToString().Replace("'", "''");
                string _AreaID = dt.Rows[i]["AreaID"].ToString().Replace("'", "''");
                string _Status = dt.Rows[i]["Status"].ToString().Replace("'", "''");

                // Device staging rows are matched on SN: it is written into the SN column on
                // insert and used as the update key.
                sb.Append("IF NOT Exists(Select 1 From HR_WorkCheckInstallation WITH(NOLOCK) where SN='" + _AppCode + "') ");
                sb.Append("insert into HR_WorkCheckInstallation(SN,AppName,AreaID,[Status],OperationTime,Flag) ");
                sb.Append("values('" + _AppCode + "','" + _AppName + "','" + _AreaID + "','" + _Status + "',GETDATE(),0) ");
                sb.Append("else ");
                sb.Append("Update HR_WorkCheckInstallation Set AppName='" + _AppName + "',AreaID='" + _AreaID + "',Status='" + _Status + "', ");
                sb.Append(" OperationTime=GETDATE(), Flag=0 ");
                sb.Append("where SN='" + _AppCode + "' " + Environment.NewLine);

                // last_AppCode skips repeating the SyncTime stamp when consecutive staging rows
                // carry the same SN. That stamp goes through DataSource and matches the SN value
                // against AppCode.
                if (last_AppCode != _AppCode)
                {
                    sql = String.Format("Update HR_WorkCheckInstallation set SyncTime=GetDate() Where AppCode= '{0}' ", _AppCode);
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = COSystemLib.DataSource.Execute(sql, null);
                        last_AppCode = _AppCode;
                    }
                }
                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    // This overwrites the stamp's code, so only the upsert result decides whether
                    // the staging row is flagged.
                    rc = ExecuteDataSet(sb.ToString());
                }

                // A failed upsert leaves Flag=0, so the device is retried on the next run.
                if (rc.Code > 0)
                {
                    //任务执行成功，设置任务Success Flag=1
                    sql = String.Format("UPDATE HR_WorkCheckInstallationToZK SET Flag=1 WHERE Flag=0 And ID ={0}", ZKTime_ID.ToString());
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = COSystemLib.DataSource.Execute(sql, null);
                    }
                }
                sb.Length = 0;
            }
            return rc;
        }

        public static ReturnCode Sync_2_Users()
        {
            string sql = String.Empty;

            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(@"SELECT * FROM System_UsersToZK WITH(NOLOCK) WHERE Flag = 0", null, dt);
            if (dt == null || dt.Rows.Count <= 0) return rc;
            
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string _useCode = string.Empty;
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                string UserToZk_Id = dt.Rows[i]["ID"].ToString();
                string _userID = dt.Rows[i]["UserID"].ToString().Replace("'", "''");
                // When IsSyncUserCode is off, _useCode stays empty, so UserCode is written as an
                // empty string on both insert and update.
                if (IsSyncUserCode)
                {
                    _useCode = dt.Rows[i]["UserCode"].ToString().Replace("'", "''");
                }
                string _userName = dt.Rows[i]["UserName"].ToString().Replace("'", "''");
                string _DepartmentID = dt.Rows[i]["DepartmentID"].ToString().Replace("'", "''");
                string _UserStatus = dt.Rows[i]["UserStatus"].ToString().Replace("'", "''");

                // IsManger decides whether the IsManger column is written at all. The two branches
                // otherwise build the same upsert keyed on UserID.
                if (IsManger)
                {
                    // A blank IsManger staging value is written as "0".
                    string _IsManger = dt.Rows[i]["IsManger"].ToString() == "" ? "0" : dt.Rows[i]["IsManger"].ToString().Replace("'", "''");
                    sb.Append("IF not exists(select 1 from System_Users WITH(NOLOCK) where UserID='" + _userID + "') ");
                    sb.Append("insert into System_Users(UserID,UserCode,UserName,DepartmentID,[UserStatus],IsManger,OperationTime,Flag) ");
                    sb.Append("values('" + _userID + "','" + _useCode + "','" + _userName + "','" + _DepartmentID + "','" + _UserStatus + "','" + _IsManger + "',GETDATE(),0) ");
                    sb.Append("else ");
                    sb.Append("update System_Users set UserCode='" + _useCode + "',UserName='" + _userName + "',DepartmentID='" + _DepartmentID + "',UserStatus='" + _UserStatus + "',IsManger='" + _IsManger + "', ");
                    sb.Append(" OperationTime=GETDATE(), Flag=0 ");
                    sb.Append("where UserID='" + _userID + "' " + Environment.NewLine);
                }
                else
                {
                    sb.Append("IF not exists(select 1 from System_Users WITH(NOLOCK) where UserID='" + _userID + "') ");
                    sb.Append("insert into System_Users(UserID,UserCode,UserName,DepartmentID,[UserStatus],OperationTime,Flag) ");
                    sb.Append("values('" + _userID + "','" + _useCode + "','" + _userName + "','" + _DepartmentID + "','" + _UserStatus + "',GETDATE(),0) ");
                    sb.Append("else ");
                    sb.Append("update System_Users set UserCode='" + _useCode + "',UserName='" + _userName + "',DepartmentID='" + _DepartmentID + "',UserStatus='" + _UserStatus + "', ");
                    sb.Append(" OperationTime=GETDATE(), Flag=0 ");
                    sb.Append("where UserID='" + _userID + "' " + Environment.NewLine);

                }

                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    rc = ExecuteDataSet(sb.ToString());
                }

                if (rc.Code > 0)
                {
                    //任务执行成功，设置任务Success Flag=1
                    sql = String.Format("UPDATE System_UsersToZK SET Flag=1,OperationTime=GetDate() WHERE Flag=0 And ID = {0}", UserToZk_Id);
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = COSystemLib.DataSource.Execute(sql, null);
                    }
                }
                sb.Length = 0;
            }

            //删除多余数据
            DataTable dt2 = new DataTable();
            // After the upserts, staging rows whose UserID has no System_Users row through
            // DataSource are treated as removed users. The user is deleted through ExecuteDataSet,
            // and on success the staging row itself is deleted instead of being flagged.
            rc = COSystemLib.DataSource.Query(@"SELECT A.* FROM System_UsersToZK A WITH(NOLOCK) 
                            LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID
                            WHERE B.ID IS NULL", null, dt2);
            sb = new System.Text.StringBuilder();
            if (dt2.Rows.Count > 0)
            {
                for (int i = 0, j = dt2.Rows.Count; i < j; i++)
                {
                    string UserToZk_Id = dt2.Rows[i]["ID"].ToString();
                    string _userID = dt2.Rows[i]["UserID"].ToString().Replace("'", "''");
                    sb.Append("IF exists(select 1 from System_Users WITH(NOLOCK) where UserID='" + _userID + "') " + Environment.NewLine);
                    sb.Append("BEGIN " + Environment.NewLine);
                    sb.Append(" DELETE FROM System_Users WHERE UserID='" + _userID + "' " + Environment.NewLine);
                    sb.Append("END " + Environment.NewLine);
                    if (!String.IsNullOrEmpty(sb.ToString()))
                    {
                        rc = ExecuteDataSet(sb.ToString());
                    }
                    sb.Length = 0;

                    if (rc.Code > 0)
                    {
                        sql = String.Format("DELETE System_UsersToZK WHERE ID = {0}", UserToZk_Id);
                        if (!String.IsNullOrEmpty(sql))
                        {
                            rc = COSystemLib.DataSource.Execute(sql, null);
                        }
                    }
                }
            }
            // rc comes from the last statement run, which after the cleanup pass is a delete or
            // the cleanup query.
            return rc;
        }

        /// <summary>
        /// 考勤员工多部门同步
        /// </summary>
        /// <returns></returns>
        public static ReturnCode Sync_3_UserArea()
        {
            string sql = String.Empty;
            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(@"SELECT * FROM HR_WorkCheckUserAreaToZK A WITH(NOLOCK) 
                                                WHERE A.Flag = 0", null, dt);
            if (dt == null || dt.Rows.Count <= 0) return rc;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                string toZK_ID = dt.Rows[i]["ID"].ToString();
                string _userID = dt.Rows[i]["UserID"].ToString();
                string _areaID = dt.Rows[i]["AreaID"].ToString();
                string _Status = dt.Rows[i]["Status"].ToString();

                // The area link is inserted or updated only when the user exists on the
                // ExecuteDataSet side, matching on UserID, AreaID and Flag=0. Placeholders are
                // filled with String.Replace; only AreaID has its quotes doubled. Each update
                // appends a comma and the current time in style 121 to Remark, and once Remark
                // reaches 200 characters it restarts with just the time.
                sb.Append(@"IF EXISTS(SELECT 1 FROM System_Users WITH(NOLOCK) WHERE UserID={0} )
                   Begin
                       if not exists(select 1 from HR_WorkCheckUserArea where UserID={0} and AreaID='{1}' And Flag=0)
                       Begin
                        insert into HR_WorkCheckUserArea(UserID,AreaID,[Status],OperationTime,Flag)values({0},'{1}',{2},GETDATE(),0)
                       End
                       Else
                       Begin
                           update HR_WorkCheckUserArea 
                           Set Status={2},OperationTime=GetDate(),Remark=CASE WHEN LEN(IsNull(Remark,'')) >= 200 THEN Convert(varchar(20),GETDATE(),121) ELSE IsNull(Remark,'')+','+Convert(varchar(20),GETDATE(),121) END 
                           Where UserID={0} and AreaID='{1}' And Flag=0 
                       End
                   End ".Replace("{0}", _userID).Replace("{1}", _areaID.Replace("'", "''"))
                    .Replace("{2}", _Status)
                    );

                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    rc = ExecuteDataSet(sb.ToString());
                }
                if (rc.Code > 0)
                {
                    //任务执行成功，设置任务Success Flag=1
                    sql = String.Empty;
                    // On success, one batch marks IsSync=1 on device users whose device
                    // DepartmentID equals the area, and flags the staging row.
                    sql = String.Format(
                        @" UPDATE A SET A.IsSync=1,A.SyncTime = GETDATE() 
                         From HR_WorkCheckInstallationUser a 
                         Inner JOIN HR_WorkCheckInstallation b on a.AppID=b.ID 
                         Inner JOIN HR_WorkCheckUserAreaToZK c on a.UserID= c.UserID and b.DepartmentID=c.AreaID
                         WHERE C.ID ={0} 
                         UPDATE HR_WorkCheckUserAreaToZK SET Flag=1 WHERE Flag=0 and ID={0}", toZK_ID);
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = COSystemLib.DataSource.Execute(sql, null);
                    }
                }

                sb.Length = 0;

                DataTable dtDelete = new DataTable();
                // Whatever happened above, a staging row whose user has no System_UsersToZK row is
                // deleted. Such links are therefore dropped after a single attempt.
                rc = COSystemLib.DataSource.Query(String.Format(@"SELECT 1 FROM HR_WorkCheckUserAreaToZK A WITH(NOLOCK) 
                                                    Left join System_UsersToZK B WITH(NOLOCK)  on A.UserID=B.UserID
                                                WHERE A.ID={0} and B.UserID is null", toZK_ID), null, dtDelete);
                if (dtDelete.Rows.Count > 0)
                {
                    sql = String.Empty;
                    sql = String.Format(
                        @" Delete from  HR_WorkCheckUserAreaToZK where ID={0}", toZK_ID);
                    rc = COSystemLib.DataSource.Execute(sql, null);
                }
            }
            // rc here comes from the last existence query or delete, not from the area write.
            return rc;
        }

        /// <summary>
        /// 同步考勤机版本
        /// </summary>
        /// <returns></returns>
        public static ReturnCode Sync_4_InstallationFwVersion()
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            //Step1 从临时表获取数据
            dt = DataQuery(@"SELECT * FROM HR_WorkCheckInstallation WITH(NOLOCK) WHERE fwFlag = 0");
            // Direction is reversed from the steps above: pending devices are read through
            // DataQuery, written through DataSource, then flagged through ExecuteDataSet. No
            // pending device gives Code 100.
            if (dt == null || dt.Rows.Count <= 0) { rc.Code = 100; return rc; }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                string Installation_ID = dt.Rows[i]["ID"].ToString();
                string _AppCode = dt.Rows[i]["SN"].ToString().Replace("'", "''");
                string _fw_version = dt.Rows[i]["fw_version"].ToString().Replace("'", "''");

                // The version and LastGetDate are written to the device whose AppCode equals the
                // SN read from the other side.
                sb.Append("Update HR_WorkCheckInstallation Set fw_version='" + _fw_version + "',");
                sb.Append(" LastGetDate=GETDATE()");
                sb.Append("where AppCode='" + _AppCode + "' " + Environment.NewLine);
                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    rc = COSystemLib.DataSource.Execute(sb.ToString(), null);
                }

                // fwFlag is set only after a positive code from the version write, so failed
                // devices are retried.
                if (rc.Code > 0)
                {
                    //任务执行成功，设置任务Success Flag=1
                    string sql = String.Format("UPDATE HR_WorkCheckInstallation SET fwFlag=1 WHERE fwFlag=0 And ID ={0}", Installation_ID.ToString());
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = ExecuteDataSet(sql);
                    }
                }
                sb.Length = 0;
            }
            return rc;
        }


        /// <summary>
        /// 同步指纹面容数
        /// </summary>
        /// <returns></returns>
        public static ReturnCode Sync_5_UsersFinger()
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            //Step1 从临时表获取数据
            dt = DataQuery(@"SELECT * FROM System_Users WITH(NOLOCK) WHERE TmFlag = 0");
            // Same pattern as the firmware step: users with TmFlag=0 are read through DataQuery.
            // No pending user gives Code 100.
            if (dt == null || dt.Rows.Count <= 0) { rc.Code = 100; return rc; }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                string User_ID = dt.Rows[i]["ID"].ToString();
                string _userID = dt.Rows[i]["UserID"].ToString().Replace("'", "''");
                string _fCount = dt.Rows[i]["FingerCounts"].ToString().Replace("'", "''");
                string _FaceCount = dt.Rows[i]["FaceCounts"].ToString().Replace("'", "''");

                // Finger and face counts are written as quoted text to the user matched by UserID,
                // then TmFlag is set on success.
                sb.Append("update System_Users WITH(ROWLOCK) set FingerCounts='" + _fCount + "',FaceCounts='" + _FaceCount + "', ");
                sb.Append(" LastGetDate=GETDATE()");
                sb.Append("where UserID='" + _userID + "' " + Environment.NewLine);
                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    rc = COSystemLib.DataSource.Execute(sb.ToString(), null);
                }

                if (rc.Code > 0)
                {
                    //任务执行成功，设置任务Success Flag=1
                    string sql = String.Format("UPDATE System_Users SET TmFlag=1,LastGetDate=GetDate() WHERE TmFlag=0 And ID = {0}", User_ID);
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = ExecuteDataSet(sql);
                    }
                }
                sb.Length = 0;
            }
            return rc;
        }


        public static ReturnCode SyncMethod()
        {
            ReturnCode rc = new ReturnCode();
            // Selects active devices whose LastMethodTime is null (treated as 2000-01-01) or at
            // least an hour old; at 10:30 the condition reads "<= '... 09:30'".
            string sql = " And A.[Status]=1 And IsNull(A.LastMethodTime,'2000-01-01')<='{0}'";
            string condition = String.Format(sql, DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm"));
            DataTable dtWorkCheck = new App().QueryInstallation(condition);
            // With no qualifying device, a default ReturnCode is returned.
            if (!(dtWorkCheck.Rows.Count > 0))
                return rc;
            for (int i = 0, j = dtWorkCheck.Rows.Count; i < j; i++)
            {
                DataRow dr=dtWorkCheck.Rows[i];
                Hashtable ht = new Hashtable();
                ht.Add("@AppID", dr["ID"].ToString());
                // Each device is reset through ResetMethod, with "@AppID" as the only parameter.
                rc = new App().ResetMethod(ht);
                ht.Clear();
                // The first negative code logs the device's AppCode and AppName and stops, leaving
                // later devices for another run.
                if (rc.Code < 0)
                {
                    new COSystemLib.Ado.SystemOperationLog().add(string.Format("考勤机员工策略同步失败，{0},{1}", dr["AppCode"].ToString(), dr["AppName"].ToString()));
                    return rc;
                }
            }
            return rc;
        }

        /// <summary>
        /// 判断考勤区域是否已全部同步
        /// </summary>
        public static bool IsSyncAreaOK
        {
            get
            {
                // DataQuery returns an empty table rather than null when the query fails, so a
                // failed read also yields true.
                DataTable dt = DataQuery("Select top 1 1 from HR_WorkCheckArea WITH(NOLOCK) where Flag=0 ");
                return dt != null && dt.Rows.Count == 0;
            }
        }

        /// <summary>
        /// 重新同步某个考勤机，0时同步所有
        /// </summary>
        /// <param name="CID"></param>
        /// <returns></returns>
        public ReturnCode DoSync(string CID, string TypeID)
        {
            ReturnCode rc = new ReturnCode();
            // With syncing off, the default code is returned and nothing is touched.
            if (!IsSync)
                return rc;
            try
            {
                // TypeID "1" runs only the area step and returns the untouched default code, not
                // that step's result.
                if (TypeID.Equals("1"))//由触发器触发运行
                {
                    SyncAreaAll();
                    return rc;
                }

                // Any area still at Flag=0 on the ExecuteDataSet side blocks a full sync, with
                // Code -100 and the pending count in the message.
                DataTable dt = DataQuery(@"Select * from HR_WorkCheckArea WITH(NOLOCK) where Flag=0 ");
                if (dt != null && dt.Rows.Count > 0)
                {
                    rc.Code = -100;
                    rc.Summary = String.Format("还有{0}个部门还未同步，同步工作由考勤服务器完成，同步需要一定的时间！\n请确认是否是刚刚新增过部门？若无请确认考勤同步服务是否正常！", dt.Rows.Count);
                    return rc;
                }

                // Steps run in a fixed order: staging data, devices, users, then user-area links.
                // The links' code is returned; the firmware and finger steps run, but their codes
                // are dropped.
                rc = Sync_CreateData(String.Empty);
                rc = Sync_1_Installation();
                rc = Sync_2_Users();
                rc = Sync_3_UserArea();
                Sync_4_InstallationFwVersion();
                Sync_5_UsersFinger();
                return rc;
            }
            catch (Exception err)
            {
                rc.Code = -100;
                // The summary carries both the exception message and its full text.
                rc.Summary = "异常出错！" + err.Message + err.ToString();
                return rc;
            }
        }

        public ReturnCode ResetFlag(string ID)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                //select 
                COSystemLib.DataSource.Query("SELECT A.AppCode FROM HR_WorkCheckInstallation A WITH(NOLOCK) WHERE A.ID = " + PublicFuction.CNullToInt(ID), null, dt);
                // ID is converted with CNullToInt before the lookup. Without a matching device,
                // Code -100 is returned and no staging row changes.
                if (dt.Rows.Count > 0)
                {
                    //update
                    rc = COSystemLib.DataSource.Execute("UPDATE HR_WorkCheckInstallationToZK SET Flag=0 WHERE SN = '" + dt.Rows[0]["AppCode"].ToString().Replace("'", "''") + "' ", null);
                    // The update resets staging rows whose SN equals the device's AppCode, so
                    // Sync_1_Installation processes them again. AutoRun follows only when that
                    // update returns a positive code.
                    if (rc.Code > 0)
                    {
                        AutoRun();
                    }
                }
                else
                {
                    rc.Code = -100;
                    rc.Summary = "临时表不存在该记录！";
                }

                return rc;
            }
            catch (Exception err)
            {
                rc.Code = -100;
                rc.Summary = "异常出错！" + err.Message + err.ToString();
                return rc;
            }
        }

        /// <summary>
        /// 重置员工数据
        /// </summary>
        /// <param name="AppID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public ReturnCode ResetUserFlag(string AppID, string UserID)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
                pl.addParameter("@AppID", SqlDbType.BigInt, 0, AppID);
                pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
                pl.addParameter("@OPUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                // The procedure's result rows are turned into rc by Data2Code, and that converted
                // code decides whether AutoRun starts.
                rc = COSystemLib.DataSource.RunProc("HR_WorkCheckApp_ResetUserSync", pl, dt);
                rc = PublicFunction.Data2Code(dt, ref rc);

                if (rc.Code > 0)
                {
                    AutoRun();
                }
                return rc;
            }
            catch (Exception err)
            {
                rc.Code = -100;
                rc.Summary = "异常出错！" + err.Message + err.ToString();
                return rc;
            }
        }

        /// <summary>
        /// 删除指纹
        /// </summary>
        /// <returns></returns>
        public ReturnCode DeleteFinger(string UserID)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                // A null UserID becomes an empty string, and quotes are doubled before inlining.
                string userID = (UserID ?? String.Empty).Replace("'", "''");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // A pending delete request (Flag=0) for the same user is not queued twice; the
                // batch then does nothing but still reports success.
                sb.Append("IF NOT EXISTS(SELECT * FROM DEL_USERFP WHERE UserID='" + userID + "' AND Flag=0) " + Environment.NewLine);
                sb.Append("Begin " + Environment.NewLine);
                sb.Append("INSERT INTO DEL_USERFP(UserID,FPStatus,OperationTime,Flag) " + Environment.NewLine);
                sb.Append("VALUES('" + userID + "',1,GETDATE(),0) " + Environment.NewLine);
                sb.Append("End");

                if (!String.IsNullOrEmpty(sb.ToString()))
                {
                    rc = ExecuteDataSet(sb.ToString());
                }

                // A positive code from ExecuteDataSet starts AutoRun so the request is processed
                // at once.
                if (rc.Code > 0)
                {
                    AutoRun();
                }
                return rc;
            }
            catch (Exception err)
            {
                rc.Code = -100;
                rc.Summary = "异常出错！" + err.Message + err.ToString();
                return rc;
            }
        }

        /// <summary>
        /// 设置管理员
        /// </summary>
        /// <param name="IDs"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public ReturnCode SetManage(string IDs, string Status)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
                pl.addParameter("@IDs", SqlDbType.VarChar, 0, IDs);
                pl.addParameter("@Status", SqlDbType.Int, 0, Status);
                pl.addParameter("@OpUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                // IDs go in as VarChar and Status as Int; the result rows are converted by
                // Data2Code. This method does not start AutoRun.
                rc = COSystemLib.DataSource.RunProc("HR_WorkCheckApp_SetManger", pl, dt);
                rc = PublicFunction.Data2Code(dt, ref rc);
                return rc;
            }
            catch (Exception err)
            {
                rc.Code = -100;
                rc.Summary = "异常出错！" + err.Message + err.ToString();
                return rc;
            }
        }
        #endregion

        #region 自动同步

        public static bool IsRunSync
        {
            get
            {
                
                // The getter doubles as a lock. It looks for param row 10401551/3 that is free
                // ('0') or whose claim is older than three minutes, marks it '1' with a fresh
                // CreateTime, and returns its ID. A returned row means this caller now holds the
                // lock, so the property answers false; no row means another run holds it, so it
                // answers true. Every read can claim the lock.
                string sql = @"
Declare @ID  bigint 
Select @ID=ID From System_ParamValue WITH(NOLOCK) Where ParamTypeID='10401551' And ParamValueID=3 And (ParamValue='0' OR CreateTime<DateAdd(MINUTE,-3,GetDate()))
IF(@ID>0)
Begin
    Update System_ParamValue WITH(ROWLOCK) Set ParamValue='1',CreateTime=GetDate() Where ID=@ID
    Select @ID As ID
End
";
                DataTable dt = new DataTable();
                if (!String.IsNullOrEmpty(sql))
                {
                    COSystemLib.DataSource.Query(sql, null, dt);
                }
                if (dt.Rows.Count > 0)
                {
                    return false;
                }
                return true;
            }
            set
            {
                // The setter writes "1" or "0" to the same param row; AutoRun writes false to
                // release the lock.
                COSystemLib.Ado.SystemParamValue sv = new COSystemLib.Ado.SystemParamValue();
                sv.SetParamValue(10401551, 3, value ? "1" : "0");
            }
        }

        public static void AutoRun()
        {
            // True means another run holds the lock, so nothing is done; a false answer has
            // already claimed the lock for this run.
            if (IsRunSync)
                return;
            // With syncing turned off, the lock just claimed is released before returning.
            if (!IsSync)
            {
                IsRunSync = false;
                return;
            }
            // Uploaded records are processed first, then method resets, staging-data generation
            // and areas, all ahead of devices and users.
            GetWorkCheckInfo(); //获取到考勤机上传记录

            SyncMethod();

            Sync_CreateData(String.Empty);
            SyncAreaAll();

            // Unsynced areas are only logged; the remaining steps still run.
            if(!IsSyncAreaOK)
                new COSystemLib.Ado.SystemOperationLog().add("考勤机同步异常，中控考勤系统中存在未同步的考勤区域!");

            Sync_1_Installation();
            Sync_2_Users();
            Sync_3_UserArea();
            Sync_4_InstallationFwVersion();
            Sync_5_UsersFinger();
            SyncWorkCheckClassInfo();
            new COSystemLib.Ado.SystemOperationLog().add("考勤机同步成功!");
            // Releases the lock after the success log. An exception in any step skips this line,
            // leaving the row at '1' until the three-minute window in IsRunSync lets another run
            // take it.
            IsRunSync = false;
        }

        /// <summary>
        /// 将考勤记录同步到服务器上
        /// </summary>
        /// <param name="dt"></param>
        private static void WorkCheckRecordProcess(DataTable dt)
        {
            string sql = string.Empty;
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            COSystemLib.Base.ReturnCode rc = new ReturnCode();
            string sn = "";
            string conn = "";
            long id = 0;
            long _UserID = 0;
            long _AppID = 0;
            string _UserCode = string.Empty;
            string _checktime = string.Empty;
            string _IP = string.Empty;
            string _SN = string.Empty;
            // Sorting a copy by SN groups the records by device, so the device lookup below runs
            // again only when SN changes. Because ToTable builds a new table, the caller's table
            // keeps its ID order.
            DataView dv=dt.DefaultView;
            dv.Sort = "SN";
            dt = dv.ToTable();
            dv.Dispose();
            // i <= 100 allows up to 101 rows; both callers fetch at most 100 per call.
            for (int i = 0, j = dt.Rows.Count; i < j && i <= 100; i++)
            {
                DataRow r = dt.Rows[i];
                id = PublicFuction.CNullToInt64(r["ID"]);
                _UserCode = r["UserCode"].ToString().Replace("'", "''");
                _UserID = PublicFuction.CNullToInt64(r["UserID"]);
                _checktime = PublicFuction.CNullToDate(r["CheckTime"], "yyyy-MM-dd HH:mm:ss");
                _IP = r["IP"].ToString().Replace("'", "''");
                _SN = r["SN"].ToString().Replace("'", "''");
                //如果设备不同，则重新获取考勤机ID
                if (!conn.Equals(_SN))
                {
                    // conn holds the SN last looked up, and the lookup also stamps LastConnTime.
                    // The batch always ends with a Select, so an unknown SN still returns one row
                    // whose AppID is null; that value goes through CNullToInt64.
                    sn = String.Format(@"Declare @AppID  bigint 
Select  @AppID=ID From HR_WorkCheckInstallation WITH(NOLOCK) Where AppCode='{0}'
Update HR_WorkCheckInstallation WITH(ROWLOCK) Set LastConnTime=getdate() where ID=@AppID 
Select @AppID As AppID ", _SN);
                    DataTable dtApp = new DataTable();
                    if (!String.IsNullOrEmpty(sn))
                    {
                        COSystemLib.DataSource.Query(sn, null, dtApp);
                    }
                    if (dtApp != null && dtApp.Rows.Count > 0)
                    {
                        _AppID = PublicFuction.CNullToInt64(dtApp.Rows[0]["AppID"]);
                        conn = _SN;
                    }
                }
                // LogID stores the source record's ID, so a record already copied is not inserted
                // twice when it is reprocessed.
                string sql1 = @"IF Not Exists(Select 1 From HR_WorkCheckRecord WITH(NOLOCK) Where LogID={5})
Begin
Insert Into HR_WorkCheckRecord(UserCode,UserID,CheckTime,IP,CreateTime,CreateUserID,AppID,LogID)Values('{0}',{1},'{2}','{3}',GETDATE(),1,{4},{5})
End
";
                sql = String.Format(sql1, _UserCode, _UserID, _checktime, _IP, _AppID, id);
                //插入数据
                if (!String.IsNullOrEmpty(sql))
                {
                    rc = COSystemLib.DataSource.Execute(sql, null);
                }

                // After a non-negative insert code, the source record is flagged through
                // ExecuteDataSet, together with ProcessingTime.
                if (rc.Code >= 0)
                {
                    sql = String.Format("UPDATE HR_WorkCheckRecord SET Flag=1,ProcessingTime=getdate() WHERE ID ={0}", id);
                    if (!String.IsNullOrEmpty(sql))
                    {
                        rc = ExecuteDataSet(sql);
                    }
                    // With IsAutoExpress on and a positive flag result, HR_WorkCheck_Express
                    // recomputes the user's attendance from the day before the punch through the
                    // punch day, within the punch's month; its result is not checked.
                    if (IsAutoExpress && rc.Code > 0)
                    {
                        string expressSql = @"EXEC HR_WorkCheck_Express 
                                @UserID={0},@Month='{3}',@LoadBegin='{2}',@LoadEnd='{1}',@CreateUserID=1 ";

                        // The arguments fill {1}=LoadEnd with the punch date, {2}=LoadBegin with
                        // that date minus one day, and {3}=Month with yyyy-MM.
                        sql = String.Format(expressSql, _UserID, PublicFuction.CNullToDate(_checktime, "yyyy-MM-dd"), PublicFuction.CNullToDate(_checktime).AddDays(-1).ToString("yyyy-MM-dd"),
                            PublicFuction.CNullToDate(_checktime, "yyyy-MM"));
                        if (!String.IsNullOrEmpty(sql))
                        {
                            COSystemLib.DataSource.Execute(sql, null);
                        }
                    }
                }
            }
        }
        #endregion

        #region 考勤机wifi和地点表相关
        /// <summary>
        /// 考勤工作地点
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryWorkCheckWifi(string Condition)
        {
            // Condition is appended after "Where 1=1" and a newline, so it must start with a
            // connective; empty returns every wifi row.
            string sql = @"Select A.* 
 From HR_WorkCheckWifi A WITH(NOLOCK) 
 Where 1=1 " + Environment.NewLine;
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, null, dt);
            }
            return dt;
        }

        /// <summary>
        /// 考勤pad地点
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryWorkCheckLocation(string Condition)
        {
            // Same filter handling as QueryWorkCheckWifi, applied to the location table.
            string sql = @"Select A.* 
 From HR_WorkCheckLocation A WITH(NOLOCK) 
 Where 1=1 " + Environment.NewLine;
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            DataTable dt = new DataTable();
            if (!String.IsNullOrEmpty(sql))
            {
                COSystemLib.DataSource.Query(sql, null, dt);
            }
            return dt;
        }
        #endregion

        #region 自动同步
        /// <summary>
        /// 获取考勤记录
        /// </summary>
        public static void GetWorkCheckInfo()
        {
            DataTable dtWcr = new DataTable();
            long lastID = 0;
            // Pages through pending records 100 at a time by ID, each pass starting after the last
            // ID of the previous batch. Records still at Flag=0 after a failure are therefore
            // passed over rather than fetched forever, and the loop ends on an empty batch.
            do
            {
                string strSql = "SELECT Top 100 A.ID,A.UserCode,A.UserID,A.CheckTime,A.IP,A.SN FROM HR_WorkCheckRecord A WITH(NOLOCK) Where A.Flag=0 And A.ID>" + lastID + " Order By A.ID ";
                if (!String.IsNullOrEmpty(strSql))
                {
                    dtWcr = DataQuery(strSql);
                }
                if (dtWcr != null && dtWcr.Rows.Count > 0)
                {
                    WorkCheckRecordProcess(dtWcr);
                    // dtWcr is still in ID order here, so its last row holds the highest ID
                    // fetched.
                    lastID = PublicFuction.CNullToInt64(dtWcr.Rows[dtWcr.Rows.Count - 1]["ID"]);
                }
            } while (dtWcr != null && dtWcr.Rows.Count > 0);
        }

        /// <summary>
        /// 班次上传db
        /// </summary>
        /// <returns></returns>
        public static void SyncWorkCheckClassInfo()
        {
            string syncSet = new COSystemLib.Ado.SystemParamValue().getParamValue("1040051374", "4");
            // Runs only when setting 1040051374/4 is "1". It pushes the first row's ID, then calls
            // itself again, and keeps going while GetWorkInfo returns rows.
            if (syncSet == "1")
            {
                DataTable dt = new WorkCheckAudit().GetWorkInfo();
                if (dt != null && dt.Rows.Count > 0)
                {
                    string flatid = PublicFuction.CNullToStr(dt.Rows[0]["ID"]);
                    new SyncWorkClassInfo().PushWorkCheckInfo(flatid);
                    SyncWorkCheckClassInfo();
                }
            }
        }

        /// <summary>
        /// 获取考勤记录
        /// </summary>
        /// <param name="ID"></param>
        public static void GetWorkCheckInfo(long ID)
        {
            // Does nothing when syncing is off, just as AutoRun and DoSync do.
            if (!IsSync)
                return;
            DataTable dtWcr = new DataTable();
            // Fetches up to 100 pending records with ID >= start, with no ordering. The next call
            // moves the start by exactly 100 (500 becomes 600), whatever IDs came back, and
            // recursion stops at the first empty result.
            string strSql = String.Format(@"SELECT Top 100 A.ID,A.UserCode,A.UserID,A.CheckTime,A.IP,A.SN 
FROM HR_WorkCheckRecord A WITH(NOLOCK) Where A.Flag=0 And ID>={0}", ID);
            if (!String.IsNullOrEmpty(strSql))
            {
                dtWcr = DataQuery(strSql);
            }
            if (dtWcr != null && dtWcr.Rows.Count > 0)
            {
                WorkCheckRecordProcess(dtWcr);
                GetWorkCheckInfo(ID + 100);
            }
        }
        #endregion

        #region 中间表
        //链接数据库字符串
        private static string _ConnectionString = String.Empty;
        public static string ConnectionString
        {
            get
            {
                if (String.IsNullOrEmpty(_ConnectionString))
                {
                    // Decrypted once from param 10401551/2 and cached in the static field. An
                    // empty result is read again on the next access, and the setter overrides the
                    // cache.
                    _ConnectionString = COSystemLib.Base.PublicFuction.Decrypt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401551", "2"));
                }
                return _ConnectionString;
            }
            set { _ConnectionString = value; }
        }

        /// <summary>
        /// -1 means the setting has not been read yet; any other value is the cached parameter
        /// value.
        /// </summary>
        private static int _IsSync = -1;
        public static bool IsSync
        {
            get
            {
                if (_IsSync < 0)
                {
                    _IsSync = PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401551", "1"));
                }
                return _IsSync == 1;
            }
            // Setting true clears the cache so the next read reloads it; setting false keeps the
            // cached value. The setter therefore never switches syncing on or off by itself.
            set { _IsSync = value ? -1 : _IsSync; }
        }

        private static int _IsAutoExpress = -1;
        public static bool IsAutoExpress
        {
            get
            {
                if (_IsAutoExpress < 0)
                {
                    // Any positive value turns auto-processing on, while IsSync and the flags
                    // below require exactly 1.
                    _IsAutoExpress = PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401552", "1"));
                }
                return _IsAutoExpress > 0;
            }
            set { _IsAutoExpress = value ? -1 : _IsAutoExpress; }
        }


        private static int _IsManger = -1;
        /// <summary>
        /// 是否考勤管理员
        /// </summary>
        public static bool IsManger
        {
            get
            {
                if (_IsManger < 0)
                {
                    // Cached like IsSync, from param 10401551/6; when it equals 1, Sync_2_Users
                    // writes the IsManger column.
                    _IsManger = PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401551", "6"));
                }
                return _IsManger == 1;
            }
            set { _IsManger = value ? -1 : _IsManger; }
        }

        private static int _IsSyncUserCode = -1;
        /// <summary>
        /// 是否工卡码在同步考勤机
        /// </summary>
        public static bool IsSyncUserCode
        {
            get
            {
                if (_IsSyncUserCode < 0)
                {
                    // Cached from param 10401551/8; when it equals 1, Sync_2_Users copies UserCode
                    // instead of writing an empty string.
                    _IsSyncUserCode = PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401551", "8"));
                }
                return _IsSyncUserCode == 1;
            }
            set { _IsSyncUserCode = value ? -1 : _IsSyncUserCode; }
        }

        /// <summary>
        /// 返回一个Datatable和ReturnCode
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private static COSystemLib.Base.ReturnCode ExecuteDataSet(string sql, ref DataTable dt)
        {
            SqlConnection sqlConn = null;
            DataSet ds = new DataSet();
            COSystemLib.Base.ReturnCode rc = new ReturnCode();
            try
            {
                // Each call opens its own connection from ConnectionString. Only the first result
                // set is kept in dt.
                sqlConn = new SqlConnection(ConnectionString);
                if (sqlConn.State == System.Data.ConnectionState.Closed) sqlConn.Open();
                SqlCommand sqlComm = new SqlCommand(sql, sqlConn);
                sqlComm.CommandType = System.Data.CommandType.Text;
                SqlDataAdapter sdaRepeat = new SqlDataAdapter(sqlComm);
                sdaRepeat.Fill(ds);
                if (ds.Tables.Count > 0)
                    dt = ds.Tables[0];
                rc.Code = 100;
                rc.Summary = "执行成功";
            }
            catch (Exception err)
            {
                // A failure logs the SQL text with the exception and sets Code -100 with the
                // message; dt keeps whatever it held before.
                COSystemLib.Log.ILogger l = new COSystemLib.Log.DBLogger();
                l.LogException(String.Format("中控考勤同步出错,{0}", sql), err);
                rc.Code = -100;
                rc.Summary = err.Message;
            }
            finally
            {
                // The connection is closed and disposed only when it reached the open state.
                if (sqlConn != null && sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
            return rc;
        }

        /// <summary>
        /// 返回一个操作码
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static COSystemLib.Base.ReturnCode ExecuteDataSet(string sql)
        {
            DataTable dtOut = new DataTable();
            // Runs the SQL for its code alone and discards any returned table.
            COSystemLib.Base.ReturnCode rc = ExecuteDataSet(sql, ref dtOut);
            dtOut.Clear();
            dtOut = null;
            return rc;
        }

        /// <summary>
        /// 返回一个Datatable和ReturnCode
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataTable DataQuery(string sql, out COSystemLib.Base.ReturnCode code)
        {
            DataTable dtOut = new DataTable();
            code = ExecuteDataSet(sql, ref dtOut);
            return dtOut;
        }

        /// <summary>
        /// 返回一个Datatable
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataTable DataQuery(string sql)
        {
            DataTable dtOut = new DataTable();
            // On failure the returned table is empty, never null, which is why callers' null
            // checks never trigger.
            COSystemLib.Base.ReturnCode rc = ExecuteDataSet(sql, ref dtOut);
            return dtOut;
        }

        /// <summary>
        /// 中控状态
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryStatus(string Condition)
        {
            DataTable dt = new DataTable();
            COSystemLib.Base.ReturnCode rc = new ReturnCode();
            // A device counts as online when its last activity falls within 200 seconds; null or
            // older activity shows the offline label. Condition is appended after a space and run
            // through ExecuteDataSet.
            string sql = @"SELECT SN,lastactivity,CASE WHEN lastactivity IS NULL THEN '否'
                    WHEN DATEDIFF(SECOND,lastactivity,GETDATE())>200 THEN '否'
                    ELSE '是' END AS ZKStatusName  
                    FROM iclock WITH(NOLOCK) WHERE 1=1";
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += " " + Condition;
            }
            if (!String.IsNullOrEmpty(sql))
            {
                rc = ExecuteDataSet(sql, ref dt);
            }
            return dt;
        }
        #endregion
    }
}
