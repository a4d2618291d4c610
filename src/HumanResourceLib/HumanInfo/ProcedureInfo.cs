/*
 * Reads, saves and deletes HR_ProcedureInfo rows. Query adds the type name, the registrar's name
 * and a text label for InOrOut. Save chooses update or insert by the ID key of the first ζ segment
 * and stamps the current user as registrar. Delete removes a checked, comma-separated list of IDs.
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
    public class ProcedureInfo : BusinessBase
    {
        public ProcedureInfo() : base("HR_ProcedureInfo") { }

        public DataTable Query(string Condition)
        {
            // InOrOut values 1 to 4 map to fixed labels; any other value, including null, yields
            // an empty string.
            string SqlStr = " SELECT A.*,B.ParamValueName AS TypeName,C.UserName AS RegisterPersonName, \n";
            SqlStr += " CASE WHEN A.InOrOut=1 THEN '转入' WHEN A.InOrOut=2 THEN '转出'  \n";
            SqlStr += " WHEN A.InOrOut=3 THEN '终结' WHEN A.InOrOut=4 THEN '其他' ELSE '' END AS InOrOutName  \n";
            SqlStr += " FROM HR_ProcedureInfo A WITH(NOLOCK) \n";
            SqlStr += " LEFT JOIN dbo.System_ParamValue B WITH(NOLOCK) ON A.TypeId=B.ParamValue AND B.ParamTypeID='10400506' \n";
            SqlStr += " LEFT JOIN dbo.System_Users C WITH(NOLOCK) ON A.RegisterPerson=C.UserID \n";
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
                string[] Rows = SaveString.Split('ζ');
                Hashtable ht = PublicFunction.Str2HashTable(Rows[0].ToString());
                // RegisterPerson and RegisterTime are set to the current user and the current time
                // on update as well as insert, so an edit replaces the stored registrar. A
                // SaveString that already carries either key makes Hashtable.Add throw, which is
                // reported as -100.
                if (ht["ID"] != null)
                {
                    Int64 Id = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");                    
                    ht.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    ht.Add("RegisterTime", System.DateTime.Now.ToString());
                    strSql.Append(PublicFunction.GetUpdateSql(ht, "HR_ProcedureInfo", Id));
                }
                else
                {
                    ht.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    ht.Add("RegisterTime", System.DateTime.Now.ToString());
                    strSql.Append(PublicFunction.GetInsertSql(ht, "HR_ProcedureInfo"));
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
            ReturnCode TempRet = new ReturnCode();
            // Only digits, commas and whitespace are accepted before ID is pasted into IN(...); a
            // null ID becomes "" and fails, because the pattern needs at least one character.
            if (!Regex.IsMatch(ID ?? "", @"^[\d,\s]+$"))
            {
                TempRet.Code = -100;
                TempRet.Summary = "ID无效";
                return TempRet;
            }
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Delete From HR_ProcedureInfo Where ID in(" + ID + ")");
            // Unlike JobRotation.Delete, no rows are read first and no operation log is written.
            TempRet = DataSource.Execute(strSql.ToString(), null);
            return TempRet;
        }
    }
}
