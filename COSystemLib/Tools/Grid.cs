using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Tools
{
    /// <summary>
    /// 表格的列设置（表 System_Grid：GridID、ColumnCN 中文列名、ColumnEN 字段名）
    /// </summary>
    public class Grid
    {
        /// <summary>
        /// 某表格的列设置，Condition 以 AND 开头（别名 A）
        /// </summary>
        public DataTable Query(int GridID, string Condition)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@GridID", SqlDbType.Int, 0, GridID);
            DataTable dt = new DataTable();
            DataSource.Query("SELECT A.* FROM System_Grid A WITH(NOLOCK) WHERE A.GridID=@GridID " + Condition + " ORDER BY A.OrderID", pl, dt);
            return dt;
        }
    }
}
