/*
 * Base for table-bound business objects: callers add parameters and conditions to Parameters, then
 * call submit with an operation type. submit uses the INSERT, UPDATE or DELETE text that
 * ParameterList builds, or a SELECT whose rows land in dataSet. It runs the statement through
 * DataSource, clears Parameters and may log a write. It returns a row count, or -1 on failure.
 */
using System;
using System.Data;
using System.Linq;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace COSystemLib
{
    /// <summary>
    /// 业务对象基类：按表名 TableName 与 Parameters 中的参数、条件提交增删改查
    /// </summary>
    public class BusinessBase
    {
        /// <summary>
        /// 操作类型：各模块沿用的名称都在此列出
        /// </summary>
        public enum OperatorType
        {
            None,
            Insert, Add, add, INSERT, save,
            Update, Modify, Edit, update, UPDATE, modify,
            Delete, delete, DELETE, deleteOne,
            /// <summary>
            /// Select, Query and the other names on this line fall to submit's default branch and
            /// run SelectText.
            /// </summary>
            Select, Query, QueryAll, findAll, QUERY, view
        }

        /// <summary>
        /// 日志类型：None、none、NoLogger、OFF、Ignore 不记日志，其余记操作日志
        /// </summary>
        public enum LoggerType
        {
            None, none, NoLogger, OFF, Ignore,
            /// <summary>
            /// submit compares by position and logs when the value comes after Ignore, so every
            /// member listed after it turns logging on, and a new member must not be placed before
            /// it.
            /// </summary>
            Add, AddLog, Busioness, OnlyLogger, Activity, Log, OperatorAccess, add, IUD, Submit, ADD,
            RecordLog, CL201060101, 日志, Update, usr, delete
        }

        protected DataSet dataSet = new DataSet();

        public BusinessBase()
            : this(string.Empty)
        {
        }

        public BusinessBase(string tableName)
        {
            TableName = tableName;
            Parameters = new ParameterList(tableName);
        }

        public string TableName { get; }

        public ParameterList Parameters { get; }

        /// <summary>
        /// 最近一次查询的结果
        /// </summary>
        public DataTable Datatable
        {
            // null until a query fills dataSet; a write leaves the previous result in place.
            get { return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null; }
        }

        public virtual int findAll()
        {
            return submit(OperatorType.QueryAll);
        }

        public virtual ReturnCode find(string condition)
        {
            dataSet.Tables.Clear();
            // Unlike submit, this ignores Parameters and leaves them for the next call.
            return DataSource.Query("SELECT * FROM " + TableName + " WHERE 1=1 " + condition, null, dataSet);
        }

        public virtual long getMaxBusinessId()
        {
            DataTable dt = new DataTable();
            // Expects an ID column; an empty table gives 0 through ISNULL.
            DataSource.Query("SELECT ISNULL(MAX(ID),0) AS MaxID FROM " + TableName, null, dt);
            return dt.Rows.Count > 0 ? PublicFuction.CNullToInt64(dt.Rows[0][0]) : 0;
        }

        /// <summary>
        /// 执行查询语句，结果放入 Datatable，返回记录数
        /// </summary>
        public int submit(string strSql)
        {
            return submit(strSql, OperatorType.Query);
        }

        public int submit(string strSql, OperatorType operatorType)
        {
            dataSet.Tables.Clear();
            ReturnCode rc = DataSource.Query(strSql, Parameters, dataSet);
            // Cleared after every run, whether it succeeds or fails, so each submit starts with
            // fresh parameters.
            Parameters.clare();
            // On success, ReturnData is cast to int as the record count; a failure gives -1.
            return rc.Code > 0 ? (int)rc.ReturnData : -1;
        }

        public int submit(OperatorType operatorType)
        {
            return submit(operatorType, LoggerType.None);
        }

        /// <summary>
        /// 提交增删改查，返回影响（查询时为返回）的行数，-1 表示异常
        /// </summary>
        public int submit(OperatorType operatorType, LoggerType loggerType)
        {
            string strSql;
            switch (operatorType)
            {
                case OperatorType.Insert: case OperatorType.Add: case OperatorType.add:
                case OperatorType.INSERT: case OperatorType.save:
                    strSql = Parameters.InsertText;
                    break;
                case OperatorType.Update: case OperatorType.Modify: case OperatorType.Edit:
                case OperatorType.update: case OperatorType.UPDATE: case OperatorType.modify:
                    strSql = Parameters.UpdateText;
                    break;
                case OperatorType.Delete: case OperatorType.delete: case OperatorType.DELETE:
                case OperatorType.deleteOne:
                    strSql = Parameters.DeleteText;
                    break;
                // None discards pending parameters and conditions without touching the database.
                case OperatorType.None:
                    Parameters.clare();
                    return 0;
                default:
                    return submit(Parameters.SelectText, operatorType);
            }
            // Built before execution because clare empties Parameters right after, for example
            // "Update Users: @Name=a,@ID=3 WHERE 1=1".
            string log = operatorType + " " + TableName + ": "
                + string.Join(",", Parameters.Parameters.Select(p => p.ParameterName + "=" + p.Value)) + Parameters.Where;
            ReturnCode rc = DataSource.Execute(strSql, Parameters);
            Parameters.clare();
            if (rc.Code < 0)
                return -1;
            // Reached only after a successful write, because a failure has already returned -1.
            if (loggerType > LoggerType.Ignore)
                new SystemOperationLog().add(log);
            return (int)rc.ReturnData;
        }
    }
}
