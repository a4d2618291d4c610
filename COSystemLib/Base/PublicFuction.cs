/*
 * Converts loosely typed values, such as DataRow fields or Session entries, into strings, numbers
 * and dates, mapping null, DBNull and unparsable input to an empty string, 0 or DefaultDate. The
 * integer converters go through CNullToDec, and the date formatters treat DefaultDate as no date.
 * The class also fetches codes from a stored procedure, decrypts stored parameter text and writes
 * an alert script to the current response.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace COSystemLib.Base
{
    /// <summary>
    /// 类型转换等公共函数：空值与非法输入转成缺省值
    /// </summary>
    public static class PublicFuction
    {
        /// <summary>
        /// 日期的缺省值
        /// </summary>
        public static readonly DateTime DefaultDate = new DateTime(1900, 1, 1);

        public static string CNullToStr(object value)
        {
            // Both DBNull and null give an empty string; the number and date converters build on
            // this.
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        public static decimal CNullToDec(object value)
        {
            decimal result;
            // Parses with InvariantCulture and NumberStyles.Any, so " 1,234.5 " gives 1234.5 while
            // "abc" gives 0.
            return decimal.TryParse(CNullToStr(value).Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static int CNullToInt(object value)
        {
            // Truncates toward zero: "3.9" gives 3 and "-3.9" gives -3; a value outside the int
            // range makes the cast throw.
            return (int)Math.Truncate(CNullToDec(value));
        }

        public static long CNullToInt64(object value)
        {
            return (long)Math.Truncate(CNullToDec(value));
        }

        public static DateTime CNullToDate(object value)
        {
            // A boxed DateTime is returned as is; other values are parsed with the current
            // culture.
            if (value is DateTime)
                return (DateTime)value;
            DateTime result;
            return DateTime.TryParse(CNullToStr(value), out result) ? result : DefaultDate;
        }

        /// <summary>
        /// 按格式输出日期，空值或非法日期返回空串
        /// </summary>
        public static string CNullToDate(object value, string format)
        {
            DateTime date = CNullToDate(value);
            // Only exactly 1900-01-01 00:00 is blanked, so DateTime.MinValue still prints.
            return date == DefaultDate ? string.Empty : date.ToString(format);
        }

        public static string CNullToDateString(object value)
        {
            return CNullToDate(value, "yyyy-MM-dd");
        }

        /// <summary>
        /// 缺省日期（1900-01-01、0001-01-01）与非法日期返回空串
        /// </summary>
        public static string CDateToEmpty(object value)
        {
            DateTime date = CNullToDate(value);
            // Uses <=, so dates before 1900 are blanked too; later dates return the input's own
            // text, not a reformatted one.
            return date <= DefaultDate ? string.Empty : CNullToStr(value);
        }

        public static string CDateToStr(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static DateTime CStrToDate(string value)
        {
            return CNullToDate(value);
        }

        public static decimal CStrToDec(string value)
        {
            return CNullToDec(value);
        }

        public static int CStrToInt(string value)
        {
            return CNullToInt(value);
        }

        public static long CStrToInt64(string value)
        {
            return CNullToInt64(value);
        }

        /// <summary>
        /// 转成可放入 SQL 单引号内的字符串
        /// </summary>
        public static string CStrToSqlStr(string value)
        {
            // Doubles quotes, so it's becomes it''s.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 逗号分隔的编号整理成 IN 列表或 f_splitstr 的参数：只留整数，如 "1, 2,x" 为 "1,2"
        /// </summary>
        public static string FormatIN(string value)
        {
            long number;
            // Example: "1, 2,x," gives "1,2"; entries are trimmed, blank or non-integer ones are
            // dropped, and all-invalid input gives an empty string.
            return string.Join(",", (value ?? string.Empty).Split(',').Select(s => s.Trim())
                .Where(s => long.TryParse(s, out number)));
        }

        public static string GetCodeFormat(int number, int length)
        {
            // Zero-pads: (7, 3) gives "007"; longer numbers are not cut, and -7 gives "0-7".
            return number.ToString().PadLeft(length, '0');
        }

        /// <summary>
        /// 取编码规则的下一个编码（不占用）
        /// </summary>
        public static string GetRoleCode(string roleId)
        {
            return ConfirmRoleCode(roleId, string.Empty, string.Empty, string.Empty, 0);
        }

        /// <summary>
        /// 取编码规则的下一个编码并占用
        /// </summary>
        public static string ConfirmRoleCode(string roleId, string param1, string param2, string param3)
        {
            return ConfirmRoleCode(roleId, param1, param2, param3, 1);
        }

        /// <summary>
        /// The public wrappers pass 0 to preview a code and 1 to reserve it; a negative procedure
        /// code throws, and no row gives an empty string.
        /// </summary>
        private static string ConfirmRoleCode(string roleId, string param1, string param2, string param3, int confirm)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@RoleID", SqlDbType.VarChar, 50, roleId);
            pl.addParameter("@Param1", SqlDbType.VarChar, 200, param1);
            pl.addParameter("@Param2", SqlDbType.VarChar, 200, param2);
            pl.addParameter("@Param3", SqlDbType.VarChar, 200, param3);
            pl.addParameter("@Confirm", SqlDbType.Int, 0, confirm);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("System_RoleCode_Get", pl, dt);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            return dt.Rows.Count > 0 ? CNullToStr(dt.Rows[0]["Code"]) : string.Empty;
        }

        /// <summary>
        /// 解密系统参数中保存的密文（DES，Base64）
        /// </summary>
        public static string Decrypt(string value)
        {
            // Null or empty input returns an empty string; invalid Base64 or bad padding makes the
            // call throw.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            byte[] key = Encoding.ASCII.GetBytes("COSystem");
            using (DES des = DES.Create())
            using (ICryptoTransform decryptor = des.CreateDecryptor(key, key))
            {
                byte[] data = Convert.FromBase64String(value);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 在页面上弹出提示
        /// </summary>
        public static void PopMsg(string message)
        {
            // Needs an active HTTP context; the message is JavaScript-escaped, so quotes and line
            // breaks stay inside the alert string.
            HttpContext.Current.Response.Write("<script>alert('"
                + HttpUtility.JavaScriptStringEncode(message) + "');</script>");
        }
    }
}
