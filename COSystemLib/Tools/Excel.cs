using System.Data;

namespace COSystemLib.Tools
{
    /// <summary>
    /// 导出 Excel 的辅助
    /// </summary>
    public class Excel
    {
        /// <summary>
        /// 行中某列的值，没有该列时为空串
        /// </summary>
        public object GetDataRow(DataRow row, string columnName)
        {
            return row.Table.Columns.Contains(columnName) ? row[columnName] : string.Empty;
        }
    }
}
