// Stand-in ADO.NET provider (registered in App.config under the invariant name StandIn.Data) that hands
// every command to StandInDb: the SQL Server the product runs on cannot be had here.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace StandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection() { return new StandInConnection(); }

        public override DbCommand CreateCommand() { return new StandInCommand(); }

        public override DbParameter CreateParameter() { return new StandInParameter(); }
    }

    public class StandInConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public override string ConnectionString { get; set; }
        public override string Database { get { return "StandIn"; } }
        public override string DataSource { get { return "StandIn"; } }
        public override string ServerVersion { get { return "1.0"; } }
        public override ConnectionState State { get { return state; } }
        public override void Open() { state = ConnectionState.Open; }
        public override void Close() { state = ConnectionState.Closed; }
        public override void ChangeDatabase(string databaseName) { }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new System.NotSupportedException(); }
        protected override DbCommand CreateDbCommand() { return new StandInCommand { Connection = this }; }
    }

    public class StandInCommand : DbCommand
    {
        private readonly StandInParameterCollection parameters = new StandInParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new StandInParameter(); }

        public override int ExecuteNonQuery()
        {
            StandInDb.Answer(this);
            return 1;
        }

        public override object ExecuteScalar()
        {
            DataTable answer = StandInDb.Answer(this);
            return answer.Rows.Count > 0 && answer.Columns.Count > 0 ? answer.Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new DataTableReader(StandInDb.Answers(this));
        }
    }

    public class StandInParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
    }

    public class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return items; } }
        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public override void AddRange(System.Array values) { foreach (object value in values) Add(value); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(System.Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName) { return items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { items.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
    }
}
