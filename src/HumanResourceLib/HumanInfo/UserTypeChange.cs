/*
 * Records and reverses changes of a staff member's type. HR_UserTypeChangeDetail rows hold the old
 * and new type; the constructor gives that table name to BusinessBase. Back undoes only the user's
 * newest change: it restores System_Users.UserType from OldUserType, deletes the detail row and
 * then writes an operation log. add fills the base class's Parameters and calls submit.
 */
using System.Data;
using COSystemLib;
using System.Web;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 职工类型变动
    /// </summary>
    public class UserTypeChange : BusinessBase
    {
        public UserTypeChange():base("HR_UserTypeChangeDetail")
        {
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns>查询结果集</returns>
        public DataTable Query(string Condition)
        {
            // Both type names come from the same ParamTypeID, once joined on OldUserType and once
            // on NewUserType.
            string sql = @"Select A.*,P1.ParamValueName NewUserTypeName,P.ParamValueName OldUserTypeName,
U.UserName ,U1.UserName ActionUserName 
From HR_UserTypeChangeDetail A WITH(NOLOCK) 
Left Join System_ParamValue P On P.ParamTypeID='10405009' And A.OldUserType=P.ParamValue Left Join System_ParamValue P1 On P1.ParamTypeID='10405009' And A.NewUserType=P1.ParamValue Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Users U1 WITH(NOLOCK) On A.ActionUserID=U1.UserID 
 Where 1=1 ";
            // Condition is appended after "Where 1=1" and must start with " AND ...".
            if (!string.IsNullOrEmpty(Condition))
                sql = sql + Condition;			//条件
            sql = sql + " Order By A.ID";			//排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="ID">职工类型变动ID</param>
        /// <returns>执行结果</returns>
        public ReturnCode Back(long ID)
        {
            // The record is read before the revert, with '<空>' for a missing type name, so the log
            // message can still describe it after the row is deleted.
            string sql = @" select a.*,isnull(b.ParamValueName,'<空>') as OldUserTypeName,isnull(c.ParamValueName,'<空>') as NewUserTypeName,d.userName as UserName,e.username as ActionUserName from HR_UserTypeChangeDetail a WITH(NOLOCK)  left join System_ParamValue b on a.OldUserType = b.ParamValue and b.ParamTypeID=10405009 left join System_ParamValue c on a.NewUserType = c.ParamValue and c.ParamTypeID=10405009 left join System_Users d WITH(NOLOCK) on a.UserID = d.UserID left join System_Users e WITH(NOLOCK) on a.ActionUserID = e.UserID where a.ID=@ID ";
            ParameterList p = new ParameterList();
            p.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable oldData = new DataTable();
            ReturnCode result = DataSource.Query(sql, p, oldData);
            // The batch finds the highest ID among the same user's rows and refuses unless it
            // equals @ID; e.g. with IDs 10 and 15, Back(10) is refused and Back(15) restores the
            // type from row 15 and deletes it. A non-zero ID that does not exist gives NULL, which
            // becomes 0, and is also refused.
            sql = @"Declare @MaxID bigint 
Select  @MaxID=Max(ID) From HR_UserTypeChangeDetail WITH(NOLOCK) Where UserID IN( Select UserID From HR_UserTypeChangeDetail WITH(NOLOCK) Where ID=@ID) 
IF(IsNull(@MaxID,0)!=@ID)
Begin 
Select -1 Code,'您要撤消的变动记录不是最新的变动记录！' Summary 
End 
Else 
Begin 
 Update System_Users Set UserType=B.OldUserType 
 From System_Users A 
 Left Join HR_UserTypeChangeDetail B On A.UserID=B.UserID  
 Where B.ID=@MaxID 
Delete HR_UserTypeChangeDetail Where ID=@MaxID 
End 
";
            ParameterList p1 = new ParameterList();
            p1.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, p1, dt);
            // Only the refusal branch selects a row, so any row means nothing changed and its
            // Summary becomes the message; an empty result means the revert ran.
            if (dt.Rows.Count > 0)
            {
                rc.Code = -1;
                rc.Summary = dt.Rows[0]["Summary"].ToString();
            }
            else
            {
                string msg = "";
                // If the record was not found beforehand, msg stays empty, but the log entry is
                // still written.
                if (oldData.Rows.Count > 0)
                {
                    msg = "撤消员工【" + oldData.Rows[0]["UserName"] + "】,UserID：" + oldData.Rows[0]["UserID"] + "  的职员类型变动记录："
                        + "原职员类型：" + oldData.Rows[0]["OldUserTypeName"] + ";新职员类型：" + oldData.Rows[0]["NewUserTypeName"] + ";操作时间："
                        + PublicFuction.CNullToDate(oldData.Rows[0]["ActionTime"].ToString(), "yyyy-MM-dd HH:mm:ss") + ",操作员：" + oldData.Rows[0]["ActionUserName"].ToString()
                        + ";";
                }
                new SystemOperationLog().add(msg);
            }
            return rc;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="userID">职工ID</param>
        /// <param name="OldUserType">旧职员类型</param>
        /// <param name="NewUserType">新职员类型</param>
        /// <param name="ActionUserID">操作人</param>
        /// <returns>执行结果</returns>
        public int add(string userID, string OldUserType, string NewUserType, string ActionUserID)
        {
            // Parameters is state held by the base class; null optional arguments are left out,
            // and the int returned is submit's result.
            Parameters.addParameter("@userID", userID);
            if (OldUserType != null)
                Parameters.addParameter("@OldUserType", OldUserType);
            if (NewUserType != null)
                Parameters.addParameter("@NewUserType", NewUserType);
            if (ActionUserID != null)
                Parameters.addParameter("@ActionUserID", ActionUserID);
            return submit(OperatorType.add, LoggerType.add);
        }

    }
}
