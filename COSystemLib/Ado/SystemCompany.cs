/*
 * Looks up the company that uses the system, querying System_Company again on every read of
 * Company.
 */
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 本系统的使用单位（表 System_Company）
    /// </summary>
    public class SystemCompany
    {
        public int CompanyID { get; set; }

        public static SystemCompany Company
        {
            get
            {
                DataTable dt = new DataTable();
                DataSource.Query("SELECT TOP 1 A.CompanyID FROM System_Company A WITH(NOLOCK) ORDER BY A.CompanyID", null, dt);
                // With no rows CompanyID is 0; otherwise it is the smallest ID, because the query
                // sorts ascending and takes the top row.
                return new SystemCompany { CompanyID = dt.Rows.Count > 0 ? PublicFuction.CNullToInt(dt.Rows[0]["CompanyID"]) : 0 };
            }
        }
    }
}
