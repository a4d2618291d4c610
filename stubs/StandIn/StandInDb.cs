// Stand-in for the product's SQL Server database, which cannot be had here (its schema and stored
// procedures are T-SQL). It holds the tables its caller loads, records every command, and answers a
// query or procedure with the rows of the loaded name that appears first in the command text (one result
// set per table loaded under that name), keeping the rows whose columns equal the command's parameters
// of the same name (@UserID -> column UserID).
// Rows loaded with LoadOnce answer only the next command naming them.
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
            DataTable table = Build(name, columns, rows);
            lock (Sync)
            {
                Tables.RemoveAll(t => t.TableName.Equals(name, StringComparison.OrdinalIgnoreCase));
                Tables.Add(table);
            }
            return table;
        }

        /// <summary>Loads one more result set under a name already loaded: the command naming it answers every set, in load order.</summary>
        public static DataTable LoadNext(string name, string columns, params object[][] rows)
        {
            DataTable table = Build(name, columns, rows);
            lock (Sync)
                Tables.Add(table);
            return table;
        }

        /// <summary>Loads rows that answer only the next command naming them; the rows loaded before answer the commands after it.</summary>
        public static DataTable LoadOnce(string name, string columns, params object[][] rows)
        {
            DataTable table = Build(name, columns, rows);
            table.ExtendedProperties["Once"] = true;
            lock (Sync)
                Tables.Insert(0, table);
            return table;
        }

        private static DataTable Build(string name, string columns, object[][] rows)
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

        /// <summary>
        /// No SQL runs here: an INSERT, UPDATE or DELETE changes no loaded row, and a query gets
        /// loaded rows whatever its WHERE or JOIN says, unlike SQL Server.
        /// </summary>
        internal static DataTable[] Answer(DbCommand command)
        {
            RecordedCommand recorded = new RecordedCommand(command);
            lock (Sync)
            {
                Recorded.Add(recorded);
                string failing = Failing.FirstOrDefault(n => Position(command.CommandText, n) >= 0);
                if (failing != null)
                    throw new StandInException("stand-in told to fail " + failing);
                DataTable first = Tables.Select(t => new { t, at = Position(command.CommandText, t.TableName) })
                    .Where(x => x.at >= 0).OrderBy(x => x.at).Select(x => x.t).FirstOrDefault();
                // A command naming no loaded table gets one empty set with no columns, where SQL
                // Server would throw for an unknown object.
                if (first == null)
                    return new[] { new DataTable() };
                bool once = first.ExtendedProperties.ContainsKey("Once");
                if (once)
                    Tables.Remove(first);
                IEnumerable<DataTable> sets = once ? new[] { first }
                    : Tables.Where(t => t.TableName.Equals(first.TableName, StringComparison.OrdinalIgnoreCase));
                return sets.Select(table =>
                    {
                        DataTable answer = table.Clone();
                        answer.TableName = string.Empty;
                        foreach (DataRow row in table.Rows)
                            if (recorded.Parameters.All(p => !table.Columns.Contains(p.Key) || Same(row[p.Key], p.Value)))
                                answer.ImportRow(row);
                        return answer;
                    }).ToArray();
            }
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
