/*
 * Reads, saves and deletes rows of hr_FLInfo through the shared DataSource helper, keeping no
 * state between calls. Both readers use the same select, which formats FLDate as a date and joins
 * System_Users for the registering user's name. findByUserID filters by one user, while Query
 * appends a caller-supplied SQL fragment. Save turns a delimited string into a Hashtable and emits
 * an update or an insert, stamping the current user and time. Delete builds an IN list after
 * ToIdList parses every entry as a number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using COSystemLib.Ado;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;

namespace HumanResourceLib.HumanInfo
{
    public class FLInfo
    {
        public FLInfo()
        {
        }

        /// <summary>
        /// 根据UserID查找
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable findByUserID(String userId)
        {
            // CONVERT with style 120, cut to varchar(10), keeps only the date part, e.g.
            // 2020-03-05. The LEFT JOIN keeps rows whose RegisterPerson has no matching user;
            // those rows get a null name.
            string selectString = @"select A.ID,A.FLKind,CONVERT(varchar(10),A.FLDate,120) as FLDate,A.FLDescription,A.RegisterDateTime,D.UserName as RegisterPersonName from hr_FLInfo A WITH(NOLOCK) ";
            selectString += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";

            // A null or empty userId adds no WHERE, so every row in the table is returned. Single
            // quotes are doubled before the id is placed inside the quoted literal.
            if (userId != null && !userId.Equals(""))
            {
                selectString += " WHERE A.userId = '" + userId.Replace("'", "''") + "'";
            }

            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, (ParameterList)null, dataTable);
            return dataTable;
        }

        /// <summary>
        /// 根据条件查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string SelectString = @"select A.ID,A.FLKind,CONVERT(varchar(10),A.FLDate,120) as FLDate,A.FLDescription,A.RegisterDateTime,D.UserName as RegisterPersonName from hr_FLInfo A WITH(NOLOCK) ";
            SelectString += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            // The constant true clause lets Condition begin with AND, for example " AND
            // A.FLKind='1'". An empty Condition returns all rows, and a null Condition passes the
            // check and appends nothing.
            SelectString += " Where 1=1 \n";
            if (Condition != "")
            {
                SelectString += Condition;
            }
            DataTable dataTable = new DataTable();
            DataSource.Query(SelectString, (ParameterList)null, dataTable);
            return dataTable;
        }

        /// <summary>
        /// 提交保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode Result = new ReturnCode();

            System.Text.StringBuilder SqlText = new System.Text.StringBuilder();

            try
            {
                // Only the first ζ-separated segment is read; any later segments are ignored.
                string[] TabStr = SaveString.Split('ζ');

                //更新资料
                System.Collections.Hashtable TabHash = COSystemLib.Base.PublicFunction.Str2HashTable(TabStr[0]);
                // An ID key means update that row, and removing the key keeps ID out of the SET
                // list. Without ID, a new row is inserted.
                if (TabHash["ID"] != null)
                {
                    //修改
                    long id = PublicFuction.CNullToInt64(TabHash["ID"]);
                    TabHash.Remove("ID");
                    // Both branches add RegisterPerson and RegisterDateTime. If either key is
                    // already in the string, Hashtable.Add throws ArgumentException, which the
                    // catch reports as code -100.
                    TabHash.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    TabHash.Add("RegisterDateTime", DateTime.Now.ToString());
                    SqlText.Append(PublicFunction.GetUpdateSql(TabHash, "hr_FLInfo", id));
                }
                else
                {
                    //新增
                    TabHash.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    TabHash.Add("RegisterDateTime", DateTime.Now.ToString());
                    SqlText.Append(PublicFunction.GetInsertSql(TabHash, "hr_FLInfo"));
                }

                if (SqlText.Length > 0)
                    Result = DataSource.Execute(SqlText.ToString(), (ParameterList)null);
            }
            catch (Exception exc)
            {
                // Any exception, from splitting through the database call, comes back as Code -100
                // with the exception message rather than being thrown.
                Result.Code = -100;
                Result.Summary = exc.Message;
            }

            return Result;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(String ID)
        {
            ReturnCode Result = new ReturnCode();
            System.Text.StringBuilder SqlText = new System.Text.StringBuilder();
            // ID may hold several ids, so "3, 7" becomes IN(3,7).
            SqlText.Append("Delete From hr_FLInfo Where ID in(" + ToIdList(ID) + ")");
            Result = DataSource.Execute(SqlText.ToString(), (ParameterList)null);

            return Result;
        }

        /// <summary>
        /// Parses each comma-separated entry as a long and joins them again, so " 5,12 " gives
        /// "5,12". An empty or non-numeric entry makes long.Parse throw FormatException, which
        /// Delete does not catch.
        /// </summary>
        private static string ToIdList(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = long.Parse(parts[i].Trim()).ToString();
            return string.Join(",", parts);
        }
    }
}
