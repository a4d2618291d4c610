/*
 * Reads performance records from HR_UserAchievements with creator and updater names attached
 * through LEFT JOINs, filtered by an appended condition and ordered newest check year and month
 * first.
 */
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 员工的绩效记录 对应 数据表 HR_UserAchievements
    /// </summary>
    public class UserAchievements : BusinessBase
    {
        /// <summary>
        /// new
        /// </summary>
        public UserAchievements()
            : base("HR_UserAchievements")
        {
        }

        public DataTable Query(string Condition)
        {
            string strSQL = " SELECT  A.*,B.UserName AS CreateName,C.UserName AS UpdateName \n"
                          + " FROM HR_UserAchievements A WITH(NOLOCK) \n"
                          + " LEFT JOIN System_Users B WITH(NOLOCK) ON A.CreateUserID = B.UserID \n"
            		      + " LEFT JOIN System_Users C WITH(NOLOCK) ON A.UpdateUserID = C.UserID \n"
                          + " Where 1=1 \n";

            // Condition follows "Where 1=1" and must begin with a connector; an empty one adds
            // nothing.
            if (Condition != "")
            {                
                strSQL += Condition;
            }
            // Within the same CheckYear, CheckMonth breaks ties.
            strSQL += " ORDER BY A.CheckYear DESC,A.CheckMonth DESC";
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            
            return dt;
        }
    }
}
