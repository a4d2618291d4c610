/*
 * Reads and writes system parameters stored as System_ParamValue rows, keyed by type and item
 * number. Lookups go through the private find, which matches one column within a type. value turns
 * the first hit into a string or null, and the public getters replace null with an empty string or
 * a default. Code items are found by their ParamValue instead of their item number, and
 * SetParamValue updates one item in place.
 */
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 系统参数（表 System_ParamValue：ParamTypeID 参数类型、ParamValueID 类型内的序号、
    /// ParamValue 参数值（设置项的取值，或代码项的代码）、ParamValueName 名称）
    /// </summary>
    public class SystemParamValue
    {
        /// <summary>
        /// The parameter name is built from column, so column must be a real column name; the
        /// callers here pass only ParamValueID or ParamValue. Both values go as VarChar(50), and
        /// rows come back ordered by ParamValueID.
        /// </summary>
        private DataTable find(string ParamTypeID, string column, string value)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@ParamTypeID", SqlDbType.VarChar, 50, ParamTypeID);
            pl.addParameter("@" + column, SqlDbType.VarChar, 50, value);
            DataTable dt = new DataTable();
            DataSource.Query("SELECT A.* FROM System_ParamValue A WITH(NOLOCK) WHERE A.ParamTypeID=@ParamTypeID AND A." + column + "=@" + column + " ORDER BY A.ParamValueID", pl, dt);
            return dt;
        }

        private string value(string ParamTypeID, string ParamValueID)
        {
            DataTable dt = find(ParamTypeID, "ParamValueID", ParamValueID);
            // null means no row, so callers can tell a missing item from one whose value is empty;
            // a NULL ParamValue gives an empty string.
            return dt.Rows.Count > 0 ? PublicFuction.CNullToStr(dt.Rows[0]["ParamValue"]) : null;
        }

        /// <summary>
        /// 某类型第 ParamValueID 项的参数值，不存在时为空串
        /// </summary>
        public string getParamValue(string ParamTypeID, string ParamValueID)
        {
            return value(ParamTypeID, ParamValueID) ?? string.Empty;
        }

        /// <summary>
        /// 某类型第 ParamValueID 项的参数值，不存在时为 defaultValue
        /// </summary>
        public string getParamValue(string ParamTypeID, string ParamValueID, int defaultValue)
        {
            // Example: with no matching row and defaultValue 5 the result is "5"; a row whose
            // ParamValue is NULL gives an empty string, not the default.
            return value(ParamTypeID, ParamValueID) ?? defaultValue.ToString();
        }

        public string GetParamValue(int ParamTypeID, int ParamValueID)
        {
            return getParamValue(ParamTypeID.ToString(), ParamValueID.ToString());
        }

        /// <summary>
        /// 代码项（如岗位 30）的名称，不存在时为 null
        /// </summary>
        public string getParamValueName(string ParamTypeID, string ParamValue)
        {
            // Searches by code rather than item number; when several rows share the code, the name
            // of the lowest-numbered one is used.
            DataTable dt = findIsAdd(ParamTypeID, ParamValue);
            return dt.Rows.Count > 0 ? PublicFuction.CNullToStr(dt.Rows[0]["ParamValueName"]) : null;
        }

        /// <summary>
        /// 代码项（岗位、职位等）的行，用于校验代码是否存在
        /// </summary>
        public DataTable findIsAdd(string ParamTypeID, string ParamValue)
        {
            return find(ParamTypeID, "ParamValue", ParamValue);
        }

        /// <summary>
        /// 查询参数，Condition 以 AND 开头（别名 A）
        /// </summary>
        public DataTable query(string Condition)
        {
            DataTable dt = new DataTable();
            // Sorted by OrderID, whereas find sorts by ParamValueID; an empty Condition returns
            // every parameter.
            DataSource.Query("SELECT A.* FROM System_ParamValue A WITH(NOLOCK) WHERE 1=1 " + Condition + " ORDER BY A.OrderID", null, dt);
            return dt;
        }

        /// <summary>
        /// 某类型中参数值为 ParamValue 的各项（如启用的导出列 10402016/1），按序号排列
        /// </summary>
        public DataTable queryParam(int ParamTypeID, string ParamValue)
        {
            return find(ParamTypeID.ToString(), "ParamValue", ParamValue);
        }

        /// <summary>
        /// 设置某类型中第 ParamValueID 项的参数值（ParamValue），如考勤机同步运行标记 10401551/3
        /// </summary>
        public ReturnCode SetParamValue(int ParamTypeID, int ParamValueID, string ParamValue)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@ParamTypeID", SqlDbType.VarChar, 50, ParamTypeID.ToString());
            pl.addParameter("@ParamValueID", SqlDbType.Int, 0, ParamValueID);
            pl.addParameter("@ParamValue", SqlDbType.VarChar, 50, ParamValue);
            // When no row matches, the UPDATE changes nothing and no row is inserted.
            return DataSource.Execute("UPDATE System_ParamValue SET ParamValue=@ParamValue WHERE ParamTypeID=@ParamTypeID AND ParamValueID=@ParamValueID", pl);
        }
    }
}
