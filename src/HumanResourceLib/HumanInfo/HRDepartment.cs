/*
 * For a set of department ids, returns each department with the sum of Amount from
 * HR_BusinessDepartmentList as HeadCount.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;
namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 部门管理的公用方法
    /// </summary>
    public class HRDepartment
    {
        /// <summary>
        /// 传入部门ID数组，取得部门编制数
        /// </summary>
        /// <param name="DepartmentIDList">部门ID数组</param>
        /// <returns>返回编制数表</returns>
        public DataTable GetDepartmentHeadCountList(string[] DepartmentIDList)
        {
            string strDepartmentID = string.Join(",", DepartmentIDList);

            // For example, ["12","15"] becomes '12','15'. Quotes are doubled before each comma
            // becomes quote-comma-quote, so an id that contains a comma ends up as two values.
            strDepartmentID = "'" + strDepartmentID.Replace("'", "''").Replace(",", "','") + "'";

            DataTable dt = new DataTable();
            // The left join keeps departments that have no list rows; their HeadCount is null
            // rather than 0. Ids that are not in System_Department produce no row.
            string Sqlstr = "select sd.departmentid,hc.HeadCount HeadCount From System_Department(nolock) SD Left Join" +
                            "(Select departmentid, Sum(Amount) HeadCount From HR_BusinessDepartmentList(nolock) Where departmentid IN (" + strDepartmentID + ") Group by departmentid) AS HC ON sd.DepartmentID = HC.DepartmentID " +
                            " Where sd.departmentid IN(" + strDepartmentID + ")";
            DataSource.Query(Sqlstr, null, dt);
            return dt;
        }

    }
}
