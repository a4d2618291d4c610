/*
 * Keeps the list of users designated as attendance clerks in HR_WorkCheckUsers. Query shows only
 * clerks in departments the current user has rights to, and Add inserts new clerks from an ID
 * list. Del looks up the removed names through Query for the operation log before deleting the
 * rows.
 */
using System.Data;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 设置考勤员
    /// </summary>
    public class WorkCheckUsers : BusinessBase
    {
        public WorkCheckUsers()
            : base("HR_WorkCheckUsers")
        {
        }

        public DataTable Query(string Condition)
        {
            // The inner join on System_UserDepartmentRight limits rows to departments granted to
            // the current user. Rows sort by department order, then by post, business and
            // salary-level parameter order, then by user order and work date.
            string sql = @" SELECT A.*,B.UserName,C.DepartmentID,C.DepartmentName, 
 C.AncestorName,U.UserName AS CreateUserName 
 FROM HR_WorkCheckUsers A WITH(NOLOCK) 
 LEFT JOIN dbo.System_Users B WITH(NOLOCK) ON A.UserID=B.UserID 
 LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON B.DepartmentID=C.DepartmentID 
 LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.CreateUserID=U.UserID 
 Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30' 
 left join system_paramvalue f WITH(NOLOCK) on B.Business = f.paramvalue and f.paramtypeid = '10400501'
 left join system_paramvalue g WITH(NOLOCK) on B.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + @" And B.DepartmentID=DR.DepartmentID 
 where 1=1 
";
            // Condition follows where 1=1 and should begin with AND; null adds nothing.
            if (Condition != null)
                sql += Condition;
            sql += " Order By C.OrderStr,P.OrderId,f.OrderID,g.OrderID,B.OrderID,B.workDate ";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public ReturnCode Add(string UserID)
        {
            // IDs not in System_Users, or already clerks, are skipped. The table variable holds
            // just the users inserted, so the count returned is the number newly added, or 0 when
            // all were already present.
            string sql = @"Declare @Table Table(UserID bigint) 
Insert Into @Table(UserID)
Select D.UserID From System_Users D WITH(NOLOCK) Where D.UserID IN(" + PublicFuction.FormatIN(UserID) + @") 
And Not Exists(Select 1 From HR_WorkCheckUsers W WITH(NOLOCK) Where W.UserID=D.UserID ) 
Insert Into HR_WorkCheckUsers(UserID,CreateUserID,CreateDate,UpdateUserID,UpdateDate) 
Select UserID," + SystemUsers.UserID + ",GetDate()," + SystemUsers.UserID + @",GetDate() From @Table 
Select Count(*) C From @Table ";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            ReturnCode rc = new ReturnCode();
            // Count(*) yields one row, so a completed query gives Code 100 with the count in the
            // summary.
            if (dt.Rows.Count > 0)
            {
                rc.Code = 100;
                rc.Summary = "成功设置" + dt.Rows[0][0].ToString() + "个考勤员";
            }
            else
            {
                rc.Code = -100;
            }
            return rc;
        }

        /// <summary>
        /// 删除考勤员,并保存日志
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Del(string ID)
        {
            string username = "";
            // Names are looked up through Query, so only clerks visible under the current user's
            // department rights appear in the log, while the delete below uses every ID given.
            DataTable dt = Query(" AND A.ID in(" + PublicFuction.FormatIN(ID) + ")");
            string sql = "";
            ParameterList PL = new ParameterList();
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        username += dt.Rows[i]["UserName"].ToString();
                    }
                    else
                    {
                        username = username + "," + dt.Rows[i]["UserName"].ToString();
                    }
                }
                // The log insert is added only when some rows were found, and it runs in the same
                // batch before the delete.
                sql = @" INSERT INTO dbo.System_OperationLog(UserID,Summary,OperatorDate,IP,TypeID)Select " + SystemUsers.UserID.ToString() + @",@Summary,GETDATE(),@IP,'10401512'"; 
                PL.addParameter("@Summary", SqlDbType.NVarChar, 4000, "删除考勤员,姓名:" + username);
                PL.addParameter("@IP", SqlDbType.VarChar, 50, SystemUsers.UserHostAddress.ToString());
            }
            sql = sql + @"Delete HR_WorkCheckUsers Where ID IN(" + PublicFuction.FormatIN(ID) + ") ";
            return DataSource.Execute(sql, PL);

        }
    }
}
