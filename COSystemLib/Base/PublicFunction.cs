/*
 * Converts page submissions and Hashtables into SQL text, ADO parameter lists and JSON, and holds
 * a few string helpers for pages. Str2HashTable turns "field=value&..." into a Hashtable. That
 * table then goes either to Hashtable2Pl for parameters or to the statement builders. All of these
 * read keys through SortedKeys, so the column list and the value list come out in the same order.
 * The statement builders write each value into the SQL text through SqlValue and bracket each name
 * through QuoteName. GetInsertSql declares @ID and captures the new identity, so a later
 * GetInsertSql1 in the same batch can pass "@ID" as a value.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace COSystemLib.Base
{
    /// <summary>
    /// 页面提交串、Hashtable 与 SQL、JSON 之间的转换
    /// 提交串：行以 ζ 分隔；行内 "字段=值" 以 &amp; 分隔
    /// </summary>
    public static class PublicFunction
    {
        /// <summary>
        /// 提交串的行分隔符
        /// </summary>
        public static readonly char[] ars = { 'ζ' };

        /// <summary>
        /// Each pair is split at its first '=', so "A=1&amp;B=x=y&amp;=z&amp;C" gives A:"1" and
        /// B:"x=y". "=z" (empty key) and "C" (no '=') are dropped. Keys are trimmed but values are
        /// not, a repeated key keeps its last value, and null input gives an empty table.
        /// </summary>
        public static Hashtable Str2HashTable(string value)
        {
            Hashtable ht = new Hashtable();
            foreach (string pair in (value ?? string.Empty).Split('&'))
            {
                int index = pair.IndexOf('=');
                if (index > 0)
                    ht[pair.Substring(0, index).Trim()] = pair.Substring(index + 1);
            }
            return ht;
        }

        /// <summary>
        /// Hashtable 转参数：键补 @，空串转 NULL
        /// </summary>
        public static ParameterList Hashtable2Pl(Hashtable ht)
        {
            return Hashtable2Pl(ht, true);
        }

        /// <summary>
        /// Hashtable 转参数：键补 @，值原样
        /// </summary>
        public static ParameterList Hashtable2PlNoTrans(Hashtable ht)
        {
            return Hashtable2Pl(ht, false);
        }

        /// <summary>
        /// Only string values are tested, so an empty string becomes null when emptyToNull is set,
        /// while DBNull or 0 pass through. A key that already starts with "@" is not given a second
        /// one.
        /// </summary>
        private static ParameterList Hashtable2Pl(Hashtable ht, bool emptyToNull)
        {
            ParameterList pl = new ParameterList();
            foreach (string key in SortedKeys(ht))
            {
                object value = ht[key];
                if (emptyToNull && value is string && ((string)value).Length == 0)
                    value = null;
                pl.addParameter(key.StartsWith("@") ? key : "@" + key, value);
            }
            return pl;
        }

        /// <summary>
        /// Keys are sorted ordinally, so "B" comes before "a"; the insert builder relies on this
        /// single array for both columns and values.
        /// </summary>
        private static string[] SortedKeys(Hashtable ht)
        {
            return ht.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// 值转成 SQL 字面量：空为 NULL，GETDATE() 与 @变量 原样，数字不加引号
        /// </summary>
        private static string SqlValue(object value)
        {
            // The order of the checks matters: empty values are caught first. DateTime drops
            // milliseconds. The listed numeric types use the invariant culture, so 8650.5m gives
            // 8650.5 with no quotes, while float and bool fall through to quoted text.
            if (value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0))
                return "NULL";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            if (value is int || value is long || value is decimal || value is double || value is short || value is byte)
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            string text = value.ToString();
            // GETDATE() and a lone @name such as "@ID" are written bare. Any other text gets
            // doubled quotes and an N prefix, so "O'Neil" becomes N'O''Neil'.
            if (text.Trim().Equals("GETDATE()", StringComparison.OrdinalIgnoreCase) || Regex.IsMatch(text.Trim(), @"^@\w+$"))
                return text.Trim();
            return "N'" + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 插入语句，并把新记录的标识放入 @ID
        /// </summary>
        public static string GetInsertSql(Hashtable ht, string tableName)
        {
            // SCOPE_IDENTITY is read right after this one insert, so @ID holds that row's identity
            // for the statements appended after it.
            return "Declare @ID bigint \n" + GetInsertSql1(ht, tableName) + "Select @ID=SCOPE_IDENTITY() \n";
        }

        /// <summary>
        /// 插入语句（不声明 @ID，可跟在 GetInsertSql 之后）
        /// </summary>
        public static string GetInsertSql1(Hashtable ht, string tableName)
        {
            string[] keys = SortedKeys(ht);
            return "Insert Into " + tableName + "(" + string.Join(",", keys.Select(QuoteName)) + ") Values("
                + string.Join(",", keys.Select(k => SqlValue(ht[k]))) + ") \n";
        }

        /// <summary>
        /// 更新的字段列表：A='1',B=NULL
        /// </summary>
        public static string HashTable2UpdateSql(Hashtable ht)
        {
            return string.Join(",", SortedKeys(ht).Select(k => QuoteName(k) + "=" + SqlValue(ht[k])));
        }

        /// <summary>
        /// A closing bracket inside a name is doubled, so "a]b" becomes [a]]b].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        public static string GetUpdateSql(Hashtable ht, string tableName, long id)
        {
            return GetUpdateSql(ht, tableName, "AND ID=" + id);
        }

        /// <summary>
        /// 更新语句，condition 以 AND 开头
        /// </summary>
        public static string GetUpdateSql(Hashtable ht, string tableName, string condition)
        {
            // "1=1" lets condition be empty, which updates every row, or start with AND; the id
            // overload gives "Where 1=1 AND ID=5".
            return "Update " + tableName + " Set " + HashTable2UpdateSql(ht) + " Where 1=1 " + condition + " \n";
        }

        /// <summary>
        /// 把结果表首行的 Code、Summary（或 NS_Code、NS_Summary）放入 rc
        /// </summary>
        public static ReturnCode Data2Code(DataTable dt, ref ReturnCode rc)
        {
            // rc is created when null and handed back through ref as well as the return value.
            // Only the first row is read, and when both Code and NS_Code exist, NS_Code is read
            // last and wins. An empty or null table leaves rc as it was.
            if (rc == null)
                rc = new ReturnCode();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (string name in new[] { "Code", "NS_Code" })
                    if (dt.Columns.Contains(name))
                        rc.Code = PublicFuction.CNullToInt(dt.Rows[0][name]);
                foreach (string name in new[] { "Summary", "NS_Summary" })
                    if (dt.Columns.Contains(name))
                        rc.Summary = PublicFuction.CNullToStr(dt.Rows[0][name]);
            }
            return rc;
        }

        /// <summary>
        /// Dates are written as "2026-11-05 08:30:00" rather than the ISO form with a T.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Converters = { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss" } }
        };

        public static string Entity2Json<T>(T entity)
        {
            return JsonConvert.SerializeObject(entity, JsonSettings);
        }

        public static string Data2Json(DataTable dt)
        {
            return JsonConvert.SerializeObject(dt, JsonSettings);
        }

        /// <summary>
        /// 同 JavaScript 的 escape()
        /// </summary>
        public static string escape(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                // ASCII letters, digits and @*_+-./ are kept. Other chars below 256 become %XX and
                // the rest become %uXXXX, so a space gives %20 and U+4E2D gives %u4E2D. Null gives
                // an empty string.
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || "@*_+-./".IndexOf(c) >= 0)
                    sb.Append(c);
                else if (c < 256)
                    sb.Append('%').Append(((int)c).ToString("X2"));
                else
                    sb.Append("%u").Append(((int)c).ToString("X4"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 列值以逗号连接
        /// </summary>
        public static string Table2Str(DataTable dt, string columnName)
        {
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(r => PublicFuction.CNullToStr(r[columnName])));
        }

        public static string Str2Html(string value)
        {
            // Newlines are replaced after encoding so the <br/> tags are not encoded, and "\r\n"
            // is replaced before "\n" so a CRLF yields one tag; a lone "\r" stays.
            return HttpUtility.HtmlEncode(value ?? string.Empty).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
        }

        /// <summary>
        /// 拼入 SQL 的值：空为 NULL，否则加单引号（调用方已转义单引号）
        /// </summary>
        public static string IsNull(object value)
        {
            string text = PublicFuction.CNullToStr(value);
            return text.Length == 0 ? "NULL" : "'" + text + "'";
        }

        /// <summary>
        /// 去掉富文本字段中的脚本
        /// </summary>
        public static Hashtable XssHashTable(Hashtable ht, string key)
        {
            if (ht[key] != null)
            {
                string text = ht[key].ToString(), previous;
                // The pattern is applied until nothing changes, so "javajavascript:script:" is cut
                // to "javascript:" on the first pass and to empty on the second. The table is
                // changed in place and also returned.
                do
                {
                    previous = text;
                    text = Regex.Replace(text, @"<script[\s\S]*?</script>|[\s/]on\w+\s*=|javascript:", string.Empty, RegexOptions.IgnoreCase);
                } while (text != previous);
                ht[key] = text;
            }
            return ht;
        }
    }
}
