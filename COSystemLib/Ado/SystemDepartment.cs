/*
 * Reads departments in two ways: Query filters System_Department with a condition the caller
 * supplies, and GetDepartmentShowLayerByID asks a stored procedure for the names of a department's
 * upper levels.
 */
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 部门（表 System_Department）
    /// </summary>
    public class SystemDepartment
    {
        /// <summary>
        /// 查询部门，Condition 以 AND 开头（别名 A）
        /// </summary>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            // WHERE 1=1 lets Condition append clauses that begin with AND; an empty Condition
            // returns every department, sorted by OrderStr.
            DataSource.Query("SELECT A.* FROM System_Department A WITH(NOLOCK) WHERE 1=1 " + Condition + " ORDER BY A.OrderStr", null, dt);
            return dt;
        }

        /// <summary>
        /// 部门的各级上级名称（DepartemntNameL1、L2 ...），存储过程 System_Department_ShowLayer
        /// </summary>
        public DataTable GetDepartmentShowLayerByID(string DepartmentID)
        {
            ParameterList pl = new ParameterList();
            // An empty or non-numeric DepartmentID becomes 0 through CNullToInt64, so the
            // procedure receives 0 rather than a conversion error.
            pl.addParameter("@DepartmentID", SqlDbType.BigInt, 0, PublicFuction.CNullToInt64(DepartmentID));
            DataTable dt = new DataTable();
            DataSource.RunProc("System_Department_ShowLayer", pl, dt);
            return dt;
        }
    }
}
