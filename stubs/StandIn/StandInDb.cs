// Stand-in for the product's SQL Server database, which cannot be had here (its schema and stored
// procedures are T-SQL). It holds the tables its caller loads, records every command, and answers a
// query or procedure with the rows of the loaded name that appears first in the command text, keeping
// the rows whose columns equal the command's parameters of the same name (@UserID -> column UserID).
// It parses no SQL beyond finding names. A non-query answers 1 (one statement run).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIn
{
    public static class StandInDb
    {
        private static readonly object Sync = new object();
        private static readonly List<DataTable> Tables = new List<DataTable>();
        private static readonly List<string> Failing = new List<string>();
        private static readonly List<RecordedCommand> Recorded = new List<RecordedCommand>();

        /// <summary>Forgets the loaded tables, the failing names and the recorded commands.</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                Tables.Clear();
                Failing.Clear();
                Recorded.Clear();
            }
        }

        /// <summary>Loads rows under a table or procedure name; columns are comma-separated, typed by their first non-null value.</summary>
        public static DataTable Load(string name, string columns, params object[][] rows)
        {
            return Add(name, columns, rows, true);
        }

        /// <summary>Loads a further result set under a name already loaded: a batch or procedure that selects more than once is answered with each load in turn.</summary>
        public static DataTable LoadNext(string name, string columns, params object[][] rows)
        {
            return Add(name, columns, rows, false);
        }

        private static DataTable Add(string name, string columns, object[][] rows, bool replace)
        {
            DataTable table = new DataTable(name);
            string[] names = columns.Split(',').Select(c => c.Trim()).ToArray();
            for (int i = 0; i < names.Length; i++)
            {
                object sample = rows.Select(r => r[i]).FirstOrDefault(v => v != null && v != DBNull.Value);
                table.Columns.Add(names[i], sample == null ? typeof(string) : sample.GetType());
            }
            foreach (object[] row in rows)
                table.Rows.Add(row.Select(v => v ?? DBNull.Value).ToArray());
            lock (Sync)
            {
                if (replace)
                    Tables.RemoveAll(t => t.TableName.Equals(name, StringComparison.OrdinalIgnoreCase));
                Tables.Add(table);
            }
            return table;
        }

        /// <summary>Every command that names this table or procedure throws from now on.</summary>
        public static void Fail(string name)
        {
            lock (Sync)
                Failing.Add(name);
        }

        /// <summary>The commands received so far, in order.</summary>
        public static List<RecordedCommand> Commands
        {
            get
            {
                lock (Sync)
                    return Recorded.ToList();
            }
        }

        private static int Position(string text, string name)
        {
            Match match = Regex.Match(text, @"(?<![\w#@])" + Regex.Escape(name) + @"(?!\w)", RegexOptions.IgnoreCase);
            return match.Success ? match.Index : -1;
        }

        internal static DataTable Answer(DbCommand command)
        {
            return Answers(command)[0];
        }

        /// <summary>Every result set loaded under the name that the command names first.</summary>
        internal static DataTable[] Answers(DbCommand command)
        {
            RecordedCommand recorded = new RecordedCommand(command);
            lock (Sync)
            {
                Recorded.Add(recorded);
                string failing = Failing.FirstOrDefault(n => Position(command.CommandText, n) >= 0);
                if (failing != null)
                    throw new StandInException("stand-in told to fail " + failing);
                DataTable table = Tables.Select(t => new { t, at = Position(command.CommandText, t.TableName) })
                    .Where(x => x.at >= 0).OrderBy(x => x.at).Select(x => x.t).FirstOrDefault();
                if (table == null)
                    return new[] { new DataTable() };
                return Tables.Where(t => t.TableName.Equals(table.TableName, StringComparison.OrdinalIgnoreCase)).Select((t, i) => Filter(t, recorded, i)).ToArray();
            }
        }

        private static DataTable Filter(DataTable table, RecordedCommand recorded, int resultSet)
        {
            DataTable answer = table.Clone();
            if (resultSet > 0)
                answer.TableName += resultSet;
            foreach (DataRow row in table.Rows)
                if (recorded.Parameters.All(p => !table.Columns.Contains(p.Key) || Same(row[p.Key], p.Value)))
                    answer.ImportRow(row);
            return answer;
        }

        private static bool Same(object cell, object value)
        {
            if (cell == DBNull.Value || value == null || value == DBNull.Value)
                return (cell == DBNull.Value) == (value == null || value == DBNull.Value);
            return string.Equals(Convert.ToString(cell, System.Globalization.CultureInfo.InvariantCulture),
                Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class RecordedCommand
    {
        internal RecordedCommand(DbCommand command)
        {
            Type = command.CommandType;
            Text = command.CommandText;
            Parameters = command.Parameters.Cast<DbParameter>()
                .Select(p => new KeyValuePair<string, object>(p.ParameterName.TrimStart('@'), p.Value)).ToList();
        }

        public CommandType Type { get; }

        public string Text { get; }

        /// <summary>Parameter names without '@', with their values, in order.</summary>
        public List<KeyValuePair<string, object>> Parameters { get; }

        /// <summary>The value of a parameter (name with or without '@'); null when absent.</summary>
        public object this[string name]
        {
            get { return Parameters.Where(p => p.Key.Equals(name.TrimStart('@'), StringComparison.OrdinalIgnoreCase)).Select(p => p.Value).FirstOrDefault(); }
        }

        public override string ToString()
        {
            return Type + ": " + Text.Trim() + (Parameters.Count == 0 ? string.Empty
                : "  [" + string.Join(", ", Parameters.Select(p => "@" + p.Key + "=" + p.Value)) + "]");
        }
    }

    public class StandInException : DbException
    {
        public StandInException(string message) : base(message)
        {
        }
    }
}
