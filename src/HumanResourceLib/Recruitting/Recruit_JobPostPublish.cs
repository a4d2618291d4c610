/*
 * Manages job posting rows in JOB_PostPublish: it lists them with publisher, department and a
 * derived status label, switches their publish status, extends a posting by a month, and saves new
 * or edited postings. Each operation builds SQL text, binds values through ParameterList and runs
 * it with DataSource. Save can append a reminder insert into System_TimeMessage to the same batch,
 * so the posting and its messages go through one Execute call. Publisher and updater IDs always
 * come from SystemUsers.UserID.
 */
#region Using 引用
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using HumanResourceLib;
#endregion

namespace HumanResourceLib.Recruitting
{
    /// <summary>
    /// 在招职位
    /// </summary>
    public class JobPostPublish : BusinessBase
    {
        #region 构造函数
        public JobPostPublish()
            : base("JOB_PostPublish") 
        {
        }
        #endregion

        #region Query 查询满足条件的记录集（返回DataTable）
        /// <summary>
        /// 查询满足条件的记录集
        /// </summary>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // StatusName is derived per row. A null or 0 Status gives the unpublished label.
            // Status 1 with CloseDate on or before today (style 23 gives yyyy-mm-dd) gives the
            // ended label. Anything else gives the published label, including Status 1 with a
            // later CloseDate and any other status value.
            string Sql = @"SELECT A.*,B.UserName AS PublishUserName, 
 CASE WHEN ISNULL(A.Status,0)=0 THEN '未发布'  
 When ISNULL(A.Status,0)=1 AND A.CloseDate<=CONVERT(VARCHAR(20),GETDATE(),23) THEN '已结束' 
 ELSE '已发布' END AS StatusName,C.DepartmentName,C.AncestorName 
 FROM JOB_PostPublish A WITH(NOLOCK) 
 LEFT JOIN dbo.System_Users B WITH(NOLOCK) ON A.PublishUserID=B.UserID 
 LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID=C.DepartmentID 
 Where 1=1 ";

            // Condition is appended as raw text after "Where 1=1", so it must begin with a
            // connector such as " AND ...". A null Condition returns every row.
            if (Condition!=null)
                Sql += Condition;
            // Pinned postings come first, then the newest publish date, with ID breaking ties.
            Sql += " Order By a.IsTop Desc,A.PublishDate Desc,A.ID \n";

            DataTable Table = new DataTable();
            DataSource.Query(Sql, null, Table);
            return Table;
        }
        #endregion

        #region Publish 发布在招职位
        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public ReturnCode Publish(string ID, string Status)
        {
            ReturnCode rtn = new ReturnCode();

            // Only Status 1 stamps the publisher and publish date. Any other value clears both.
            // Either way the hot and top flags are reset to 0.
            string Sql = @"Update JOB_PostPublish SET Status=@Status,PublishUserID=Case When @Status=1 Then @UpdateUserID Else null End,
                    PublishDate=Case When @Status=1 Then GetDate() Else null End,
                    UpdateUserID=@UpdateUserID,UpdateDate=GETDATE(),IsHot=0,IsTop=0 Where ID=@ID";
            ParameterList ParamList = new ParameterList();
            ParamList.addParameter("@Status", SqlDbType.VarChar, 20, Status);
            ParamList.addParameter("@ID", SqlDbType.VarChar, 20, ID);
            ParamList.addParameter("@UpdateUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            rtn = DataSource.Execute(Sql, ParamList);

            return rtn;
        }
        #endregion

        #region AgainPublish 在招职位的再发布
        /// <summary>
        /// 再发布
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode AgainPublish(string ID)
        {
            ReturnCode rtn = new ReturnCode();

            // The month is added to the existing CloseDate, not to today. A posting that closed
            // long ago can therefore still end in the past. Status is left unchanged, and the hot
            // and top flags are reset.
            string Sql = @"Update JOB_PostPublish SET CloseDate=dateadd(month,1,CloseDate),PublishUserID=@UpdateUserID,
                    PublishDate=GetDate(),UpdateUserID=@UpdateUserID,UpdateDate=GETDATE(),IsHot=0,IsTop=0 Where ID=@ID";
            ParameterList ParamList = new ParameterList();
            ParamList.addParameter("@ID", SqlDbType.VarChar, 20, ID);
            ParamList.addParameter("@UpdateUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            rtn = DataSource.Execute(Sql, ParamList);

            return rtn;
        }
        #endregion

        #region Save 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Save(Hashtable ht)
        {
            ReturnCode rtn = new ReturnCode();
            StringBuilder sbSql = new StringBuilder();
            ParameterList ParamList = null;
            // ht must contain "ID", or ToString throws on null. The ID is removed so it is not
            // written as a column.
            string ID = ht["ID"].ToString();

            ht.Remove("ID");
            //取得参数
            string JobPostName = ""; if (ht["JobPostName"] != null) { JobPostName = ht["JobPostName"].ToString(); ht.Remove("JobPostName"); }
            // Number defaults to "0" and CloseDate to empty; both feed only the reminder text
            // below.
            string Number = "0"; if (ht["Number"] != null) { Number = ht["Number"].ToString(); }
            string CloseDate = ""; if (ht["CloseDate"] != null) { CloseDate = ht["CloseDate"].ToString(); }


            // An empty or "0" ID means insert. Any other ID may be a comma list: "5,7" becomes IN
            // (N'5',N'7'), so one call can update several rows.
            if (ID != "" && ID != "0")
            {
                ht.Add("UpdateUserID", SystemUsers.UserID);
                ht.Add("UpdateDate", DateTime.Now);
                sbSql.Append(PublicFunction.GetUpdateSql(ht, "JOB_PostPublish", "AND ID in (" + ToSqlInList(ID) + ")"));
            }
            else
            {
                ht.Add("CreateUserID", SystemUsers.UserID);
                ht.Add("CreateDate", DateTime.Now);
                ht.Add("UpdateUserID", SystemUsers.UserID);
                ht.Add("UpdateDate", DateTime.Now);
                sbSql.Append(PublicFunction.GetInsertSql(ht, "JOB_PostPublish"));
            }

            #region -根据参数判断是否增加全公司员工参与内部招聘到期前一天的提醒-
            // Reminders are added only when the system parameter returns "1", with "1" passed as
            // its default, and only for KindID "1".
            if (new SystemParamValue().getParamValue("1040100406", "1").Equals("1"))
            {
                //职位类型为内招的时候发提醒
                if (ht["KindID"] != null && ht["KindID"].ToString() == "1")
                {
                    string WhereSql = "";
                    //调协单位员工
                    if (ht["RemindDepartmentID"] != null && ht["RemindDepartmentID"].ToString() != "")
                    {
                        // Department and business filters are optional and combine with AND. Each
                        // one narrows the recipients to the listed values.
                        WhereSql = WhereSql + " AND U.DepartmentID IN (" + ToSqlInList(ht["RemindDepartmentID"].ToString()) + ")";
                    }
                    //调协岗位员工
                    if (ht["RemindBusinessID"] != null && ht["RemindBusinessID"].ToString() != "")
                    {
                        WhereSql = WhereSql + " AND U.Business IN (" + ToSqlInList(ht["RemindBusinessID"].ToString()) + ")";
                    }
                    // One message is inserted per active user (UserStatus '1') whose IsDifficulty
                    // is 1 or 2. All three timestamps are set to now.
                    sbSql.Append(@" Insert Into System_TimeMessage(ToUserID,SendUserID,[Content], 
 Location,SendDateTime,WakeDateTime,BusinessDateTime,Remark) ");
                    sbSql.Append(@"SELECT U.UserID,'" + SystemUsers.UserID + @"', 
'[' + @RemindJobPostName + N']岗位需要招聘' + @RemindNumber + N'人，需要报名的在招聘管理-招聘广场进行报名，截止时间' + @RemindCloseDate 
 ,'javascript:void(0);',GETDATE(),GETDATE(),GETDATE(),'' FROM System_Users U WITH(NOLOCK) 
 WHERE U.IsDifficulty IN(1,2) AND U.UserStatus='1' "+WhereSql);
                    // ParamList exists only on this branch; otherwise null is passed to Execute.
                    // Math.Max keeps each declared size at least 1 when a value is empty.
                    ParamList = new ParameterList();
                    ParamList.addParameter("@RemindJobPostName", SqlDbType.NVarChar, Math.Max(JobPostName.Length, 1), JobPostName);
                    ParamList.addParameter("@RemindNumber", SqlDbType.NVarChar, Math.Max(Number.Length, 1), Number);
                    ParamList.addParameter("@RemindCloseDate", SqlDbType.NVarChar, Math.Max(CloseDate.Length, 1), CloseDate);
                }
            }
            #endregion -根据参数判断是否增加全公司员工参与内部招聘到期前一天的提醒-

            // The save statement and any reminder insert run as one batch.
            rtn = DataSource.Execute(sbSql.ToString(), ParamList);
            return rtn;
        }

        private static string ToSqlInList(string value)
        {
            // Splits on commas, trims each item, doubles single quotes and wraps it as an N''
            // literal: "3, O'Neil" gives N'3',N'O''Neil'. An empty input yields the single item
            // N''.
            return string.Join(",", value.Split(',').Select(s => "N'" + s.Trim().Replace("'", "''") + "'").ToArray());
        }
        #endregion
    }
}
