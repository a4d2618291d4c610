/*
 * Reads and maintains phone attendance data: device collection rows, paged device lists, users'
 * work-check file times and subordinate details. The string-based queries append a caller-supplied
 * SQL condition after "WHERE 1=1" and then add a fixed ORDER BY, so the condition can filter but
 * not sort. Audit logs a user's monthly switch count and then lowers it in one batch.
 */
using System;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using System.Collections;
using COSystemLib.Ado;


namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 手机考勤模块
    /// </summary>
    public class PhoneWorkCheck : BusinessBase
    {
        /// <summary>
        /// Passes the table name HR_PhoneDevice to BusinessBase.
        /// </summary>
        public PhoneWorkCheck()
            : base("HR_PhoneDevice")
        { }

        /// <summary>
        /// 查询手机设备状态
        /// </summary>
        public DataTable Query(Hashtable ht)
        {
            DataTable dt = new DataTable();

            ParameterList pl = new ParameterList();
            // The page parameters come from the Hashtable, and the current user's ID is added as
            // text.
            pl = PublicFunction.Hashtable2Pl(ht);// 把页面上的参数给分离出来
            pl.addParameter("@opUserID", SystemUsers.UserID.ToString());

            DataSource.RunProc("HR_PhoneWorkCheck_Collect_Query", pl, dt);
            return dt;
        }
        public DataTable Query(string Condition)
        {
            string strSql = @" Select A.*,B.UserName 
 From HR_PhoneDevice_Collect A WITH(NOLOCK) 
 Left join System_Users B WITH(NOLOCK) on A.UserID=B.UserID 
 where 1=1 
";
            // A null Condition is skipped, and the ORDER BY below is still added.
            if (Condition != null)
                strSql += Condition;

            strSql += " order by A.ID ";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        public DataTable QueryDetail(string condition, int PageSize, int PageIndex)
        {
            // Only the table expression, column list and sort field are fixed here; Query_Page
            // does the paging with the given size and index.
            string strTableName = @" HR_PhoneDevice A WITH(NOLOCK) 
 Left join System_Users B WITH(NOLOCK) on A.UserID=B.UserID 
";
            string strQueryWhat = "A.*,B.UserName ";
            string strSortField = " A.ID ";
            DataTable dt = new DataTable();
            DataSource.Query_Page(strTableName, strQueryWhat, strSortField, condition, PageSize, PageIndex, 0, out dt);
            return dt;
        }

        /// <summary>
        /// 查询员工最后一次更新文件的时间
        /// </summary>
        public DataTable QueryUserFile(string Condition)
        {
            // Device rows are joined only when CurrentAuditStatus is 0 or 1, so a user with
            // several such rows is listed once per row. A user with none gets AuditStatus 1.
            string strSql = @" Select C.CurrentDeviceId, C.CurrentDeviceInfo, isnull(C.CurrentAuditStatus,1) AS AuditStatus, 
 C.MonthSwitchNum,A.Approximation,A.WorkCheckFileID AS FileID,B.[DateTime] AS FileUpdateTime,A.PhotoID,A.UserName 
 From System_Users A WITH(NOLOCK) 
 Left join System_File B WITH(NOLOCK) on A.WorkCheckFileID=B.FileID 
 Left join HR_PhoneDevice_Collect C WITH(NOLOCK) ON A.UserID=C.UserID and C.CurrentAuditStatus IN (0,1) where 1=1 
";
            if (Condition != null)
                strSql += Condition;

            strSql += " order by A.UserID,C.ID ";
           
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 审核解除员工绑定手机设备
        /// </summary>
        public ReturnCode Audit(string ID)
        {
            ReturnCode rc = new ReturnCode();
            // The log row is written first so it captures MonthSwitchNum before the decrement.
            string strSql = "insert into HR_PhoneDevice_CollectLog(UserID,Summary,CreateUserID) select A.UserID,'增加员工："+
"'+B.UserName+' 的可切换次数，原切换次数：'+CONVERT(varchar(10),A.MonthSwitchNum),@UserID \n" +
" from HR_PhoneDevice_Collect A WITH(NOLOCK) \n" +
                " left join System_Users B WITH(NOLOCK) ON A.UserID=B.UserID \n" +
                " WHERE A.ID=@ID  \n";
            // The count drops by one but never below zero: 3 becomes 2, and 0 or NULL becomes 0.
            // Status is reset to 0 as well.
            strSql +=" UPDATE HR_PhoneDevice_Collect SET \n" 
                + " MonthSwitchNum= CASE WHEN ISNULL(MonthSwitchNum,0)=0 THEN 0 ELSE MonthSwitchNum-1 END,Status=0 \n" 
                + " WHERE ID=@ID \n";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", ID);
            pl.addParameter("@UserID", SystemUsers.UserID.ToString());
            rc = DataSource.Execute(strSql, pl);
            return rc;
        }

        /// <summary>
        /// 任务后台用。查询员工最后一次更新文件的时间
        /// </summary>
        public DataTable QueryChildUserFile(string Condition)
        {
            string strSql="";

            // The system parameter decides the query: "1" reports only the work-check file, while
            // any other value falls back to PhotoID when the user has no work-check file.
            if (new SystemParamValue().getParamValue("10401589", "2").Equals("1"))
            {
                // OUTER APPLY takes the highest System_File ID for the user's file, so each user
                // gets one update time instead of one row per stored file. E is not selected; a
                // user with several permission rows appears once per row.
                strSql = @" Select A.UserID,C.CurrentDeviceId, C.CurrentDeviceInfo, isnull(C.CurrentAuditStatus,1) AS AuditStatus, 
 C.MonthSwitchNum,A.Approximation,A.PhotoID,A.UserName, 
 A.WorkCheckFileID AS FileID, 
 F1.[DateTime] AS FileUpdateTime  
 FROM System_Users A WITH(NOLOCK) 
 OUTER apply( 
    SELECT MAX(F.ID) AS ID 
    FROM System_File F WITH(NOLOCK) 
    WHERE F.FileID=A.WorkCheckFileID 
 ) B 
 LEFT Join System_File F1 WITH(NOLOCK)  ON F1.ID = B.ID  
 LEFT JOIN HR_PhoneDevice_Collect C WITH(NOLOCK) ON A.UserID=C.UserID and C.CurrentAuditStatus IN (0,1) 
 LEFT JOIN System_UserPermission E WITH(NOLOCK) ON A.UserID=E.UserID 
 WHERE 1=1 
";
            }
            else
            {
                // FileID and FileUpdateTime come from the work-check file when one exists, and
                // otherwise from the latest photo file; with neither, the time is NULL.
                strSql = @" Select A.UserID,C.CurrentDeviceId, C.CurrentDeviceInfo, isnull(C.CurrentAuditStatus,1) AS AuditStatus, 
 C.MonthSwitchNum,A.Approximation,A.PhotoID,A.UserName, 
 CASE WHEN B.ID IS NOT NULL THEN A.WorkCheckFileID ELSE A.PhotoID END AS FileID, 
 CASE WHEN B.ID IS NOT NULL THEN F1.[DateTime] WHEN D.ID IS NOT NULL THEN F2.[DateTime] END AS FileUpdateTime  
 FROM System_Users A WITH(NOLOCK) 
 OUTER apply( 
    SELECT MAX(F.ID) AS ID 
    FROM System_File F WITH(NOLOCK) 
    WHERE F.FileID=A.WorkCheckFileID 
 ) B 
 LEFT Join System_File F1 WITH(NOLOCK)  ON F1.ID = B.ID  
 OUTER apply( 
    SELECT MAX(ID) AS ID 
    FROM System_File F1 WITH(NOLOCK) 
    WHERE F1.FileID=A.PhotoID  
 ) D 
 LEFT Join System_File F2 WITH(NOLOCK) ON F2.ID = D.ID 
 LEFT JOIN HR_PhoneDevice_Collect C WITH(NOLOCK) ON A.UserID=C.UserID and C.CurrentAuditStatus IN (0,1) 
 LEFT JOIN System_UserPermission E WITH(NOLOCK) ON A.UserID=E.UserID 
 WHERE 1=1 
";
            }

            if (Condition != null)
                strSql += Condition;

            strSql += " order by A.UserID,C.ID ";
            
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 手机端。查询下属的用户详情
        /// </summary>
        public DataTable QueryChildUserInfo(Hashtable ht)
        {
            DataTable dt = new DataTable();

            ParameterList pl = new ParameterList();
            pl = PublicFunction.Hashtable2Pl(ht);// 把页面上的参数给分离出来
            pl.addParameter("@opUserID", SystemUsers.UserID.ToString());

            // The stored procedure gets the page parameters and the current user's ID.
            DataSource.RunProc("HR_UserSubordinates_Query", pl, dt);
            return dt;
        }
    }
}
