/*
 * Holds SqlParameters and an optional condition string, and when built with a table name turns
 * them into INSERT, UPDATE, DELETE and SELECT text. Each parameter name, with its @ removed,
 * doubles as a column name, so callers name parameters after columns. BusinessBase fills one
 * instance, executes the generated text, then calls clare to reset both parameters and conditions.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace COSystemLib.Base
{
    /// <summary>
    /// SQL 参数集合，带表名时生成该表的 Insert/Update/Delete 语句
    /// </summary>
    public class ParameterList
    {
        private readonly string tableName;
        private readonly StringBuilder conditions = new StringBuilder();

        public ParameterList()
        {
        }

        public ParameterList(string tableName)
        {
            this.tableName = tableName;
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        public void addParameter(string name, object value)
        {
            // null becomes DBNull.Value, so the parameter is sent as SQL NULL.
            addParameter(new SqlParameter(name, value ?? System.DBNull.Value));
        }

        public void addParameter(string name, SqlDbType type, int size, object value)
        {
            addParameter(new SqlParameter(name, type, size) { Value = value ?? System.DBNull.Value });
        }

        /// <summary>
        /// 添加参数，同名参数已存在时取代之
        /// </summary>
        public void addParameter(SqlParameter parameter)
        {
            // Names are compared ignoring case, so "@id" replaces an existing "@ID".
            int index = Parameters.FindIndex(p => p.ParameterName.Equals(parameter.ParameterName, System.StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
                Parameters[index] = parameter;
            else
                Parameters.Add(parameter);
        }

        /// <summary>
        /// 添加条件，如 addConditions("AND", "ID=1")
        /// </summary>
        public void addConditions(string relation, string condition)
        {
            // For example, addConditions("AND", "ID=1") makes Where " WHERE 1=1 AND ID=1".
            conditions.Append(" ").Append(relation).Append(" ").Append(condition);
        }

        public void clareParameters()
        {
            Parameters.Clear();
        }

        public void clare()
        {
            clareParameters();
            conditions.Clear();
        }

        internal string Where
        {
            get { return " WHERE 1=1" + conditions; }
        }

        private IEnumerable<string> Columns
        {
            // "@UserName" becomes the column UserName.
            get { return Parameters.Select(p => p.ParameterName.TrimStart('@')); }
        }

        public string InsertText
        {
            get
            {
                return "INSERT INTO " + tableName + "(" + string.Join(",", Columns) + ") VALUES("
                    + string.Join(",", Parameters.Select(p => p.ParameterName)) + ")";
            }
        }

        /// <summary>
        /// 未加条件时以参数 @ID 为键（页面提交的 Hashtable 带 ID）
        /// </summary>
        public string UpdateText
        {
            get
            {
                // Example: @ID=3 and @Name with no conditions give "UPDATE T SET Name=@Name WHERE
                // 1=1 AND ID=@ID". Once any condition exists, ID is set like any other column and
                // only the conditions pick rows. With neither, every row is updated.
                bool byID = conditions.Length == 0 && Columns.Contains("ID", System.StringComparer.OrdinalIgnoreCase);
                return "UPDATE " + tableName + " SET " + string.Join(",", Columns.Where(c => !byID || !c.Equals("ID", System.StringComparison.OrdinalIgnoreCase))
                    .Select(c => c + "=@" + c)) + Where + (byID ? " AND ID=@ID" : string.Empty);
            }
        }

        public string DeleteText
        {
            // Without conditions this deletes every row of the table.
            get { return "DELETE FROM " + tableName + Where; }
        }

        public string SelectText
        {
            get { return "SELECT * FROM " + tableName + Where; }
        }

        /// <summary>
        /// 参数的集合，可整体并入另一个集合
        /// </summary>
        public class ParameterCollection : List<SqlParameter>
        {
            public void Add(IEnumerable<SqlParameter> parameters)
            {
                AddRange(parameters);
            }
        }
    }
}
