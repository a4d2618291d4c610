/*
 * Reads, saves and deletes rows of HR_JobRotation. Query joins the employee, department and
 * last-updater names and appends a caller-supplied condition after Where 1=1. Save turns a
 * ζ-delimited string into an insert or an update, depending on whether an ID key is present, and
 * stamps the current user and time. Delete checks the ID list and calls Query first so the
 * employee can still be named, then deletes and writes one operation-log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;

namespace HumanResourceLib.HumanInfo
{
    public class JobRotation : BusinessBase
    {
        public JobRotation() : base("HR_JobRotation") { }
        /// <summary>
        /// Where 1=1 lets Condition be appended as it stands, so it must begin with AND, for
        /// example " AND A.UserID=5"; a null or empty Condition returns every row.
        /// </summary>
        public DataTable Query(string Condition)
        {   string SqlStr = " SELECT A.*,B.UserName,C.DepartmentName,D.UserName AS UpdateUserName \n";
            SqlStr += "FROM HR_JobRotation A WITH(NOLOCK) \n";
            SqlStr += " LEFT JOIN dbo.System_Users B WITH(NOLOCK) ON A.UserID=B.UserID \n";
            SqlStr += " LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID=C.DepartmentID  \n";
            SqlStr += " LEFT JOIN dbo.System_Users D WITH(NOLOCK) ON A.UpdateUserID=D.UserID \n";
            SqlStr += " Where 1=1 \n";
            if (!string.IsNullOrEmpty(Condition))
            {
                SqlStr += Condition;
            }
            DataTable RetTable = new DataTable();
            DataSource.Query(SqlStr, null, RetTable);
            return RetTable;            
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode TempRet = new ReturnCode();
            StringBuilder strSql = new StringBuilder();
            try
            {
                // Only the segment before the first ζ is used. Split always yields at least one
                // element, so Rows[0] exists, and a null SaveString throws, which the catch
                // reports as Code -100.
                string[] Rows = SaveString.Split('ζ');
                Hashtable ht = PublicFunction.Str2HashTable(Rows[0].ToString());
                // Hashtable returns null for a missing key, so a present ID selects the update
                // path. ID is removed from the table before it reaches GetUpdateSql, which
                // receives the id as its own argument.
                if (ht["ID"] != null)
                {
                    Int64 Id = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");                    
                    // Hashtable.Add throws if the incoming string already holds this key, and the
                    // catch turns that into Code -100.
                    ht.Add("UpdateUserID", SystemUsers.UserID.ToString());
                    ht.Add("UpdateDate", System.DateTime.Now.ToString());
                    strSql.Append(PublicFunction.GetUpdateSql(ht, "HR_JobRotation", Id));
                }
                else
                {
                    ht.Add("CreateUserID", SystemUsers.UserID.ToString());
                    ht.Add("CreateDate", System.DateTime.Now.ToString());
                    ht.Add("UpdateUserID", SystemUsers.UserID.ToString());
                    ht.Add("UpdateDate", System.DateTime.Now.ToString());
                    strSql.Append(PublicFunction.GetInsertSql(ht, "HR_JobRotation"));
                }
                if (strSql.Length > 0)
                    TempRet = DataSource.Execute(strSql.ToString(), null);
            }
            catch (Exception ex)
            {
                TempRet.Code = -100;
                TempRet.Summary = ex.Message;
            }
            return TempRet;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(string ID)
        {
            // Only digits, commas and whitespace pass because ID is pasted into IN(...). For
            // example, "12, 15" is accepted, while "12;1" or null (checked as "") is rejected.
            if (!Regex.IsMatch(ID ?? "", @"^[\d,\s]+$"))
            {
                ReturnCode ErrRet = new ReturnCode();
                ErrRet.Code = -100;
                ErrRet.Summary = "ID无效";
                return ErrRet;
            }
            DataTable InnerTable = new DataTable();
            // The rows are read before the delete because afterwards their UserID and UserName are
            // gone.
            InnerTable = this.Query(" AND A.ID in(" + ID + ")");            
            ReturnCode TempRet = new ReturnCode();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Delete From HR_JobRotation Where ID in(" + ID  + ")");
            TempRet = DataSource.Execute(strSql.ToString(), null);
            if (TempRet.Code > 0)
            {
                // The log entry is written only when the delete reports Code above zero and at
                // least one row was found; with several IDs, only the first row's user is named.
                if (InnerTable.Rows.Count > 0)
                {
                    string _addString = "删除轮岗信息，ID：" + ID + ",UserID:" + InnerTable.Rows[0]["UserID"].ToString() + ",UserName:" + InnerTable.Rows[0]["UserName"].ToString();
                    new SystemOperationLog().add( _addString, "104005783015", "UserID", PublicFuction.CNullToInt64(InnerTable.Rows[0]["UserID"].ToString()));
                }
            }
            return TempRet;
        }
    }

}
