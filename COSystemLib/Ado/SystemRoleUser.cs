/*
 * Lists the RoleID of each role assigned to a user, read from System_RoleUser.
 */
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 用户角色（表 System_RoleUser）
    /// </summary>
    public class SystemRoleUser
    {
        /// <summary>
        /// 用户所属的角色（RoleID）
        /// </summary>
        public DataTable queryRole(string UserID)
        {
            ParameterList pl = new ParameterList();
            // A non-numeric UserID becomes 0 before the query, so it finds only roles stored for
            // user 0.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, PublicFuction.CNullToInt64(UserID));
            DataTable dt = new DataTable();
            DataSource.Query("SELECT A.RoleID FROM System_RoleUser A WITH(NOLOCK) WHERE A.UserID=@UserID", pl, dt);
            return dt;
        }
    }
}
