/*
 * Maintains the fill-in item definitions in HR_SalaryMonthFillSet. It lists them with an enabled
 * or disabled label and deletes one only when no HR_SalaryMonthFill row refers to it. It also sets
 * IsDel on an item, and inserts or updates an item from an encoded string. After a successful
 * save, it runs HR_SalaryMonthFill_CreateView.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Salary
{
    public class SalaryMonthFillSet : BusinessBase
    {
        public SalaryMonthFillSet()
            : base("HR_SalaryMonthFillSet")
        {
        }
        public DataTable Query(string Condition)
        {
            // IsDel equal to 1 shows as 停用. Null or any other value shows as 启用.
            string Sql = "Select A.*,Case When Isnull(IsDel,0)=1 then '停用' else '启用' end IsDelName \n"
                        + "From HR_SalaryMonthFillSet A WITH(NOLOCK) \n"
                        + "Where 1=1 \n";
            if (!string.IsNullOrEmpty(Condition))
                Sql += Condition;
            Sql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        public ReturnCode Del(Int64 ID)
        {
            ReturnCode rc = new ReturnCode();
            // Filtering on B.ID makes this left join behave as an inner join. Any fill row
            // pointing at this item blocks deletion with Code -100.
            string Sql = "Select 1 From HR_SalaryMonthFill A WITH(NOLOCK) \n"
                        + "LEFT JOIN HR_SalaryMonthFillSet B WITH(NOLOCK) ON A.FillSetID=B.ID \n"
                        + "Where B.ID=@ID \n";
            ParameterList pl1 = new ParameterList();
            pl1.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            DataSource.Query(Sql, pl1, dt);
            if (dt.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = "该填报项已经被使用，不能删除！";
                return rc;
            }

            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            Sql = " DELETE FROM HR_SalaryMonthFillSet WHERE ID =@ID \n";
            rc = DataSource.Execute(Sql, pl);
            return rc;
        }

        /// <summary>
        /// IsDel is written exactly as given, so this both disables an item and re-enables it. The
        /// listing shows 停用 only when the value is 1.
        /// </summary>
        public ReturnCode Stop(Int64 ID, Int64 IsDel)
        {
            ReturnCode rc = new ReturnCode();
            string Sql = "Update HR_SalaryMonthFillSet Set IsDel=@IsDel \n"
                        + "Where ID=@ID \n";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            pl.addParameter("@IsDel", System.Data.SqlDbType.Int, 0, IsDel);
            rc = DataSource.Execute(Sql, pl);
            return rc;
        }

        //薪酬月度填报项集合保存
        public ReturnCode Save(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder strSql = new StringBuilder();
            try
            {
                // Only the first segment before ζ is used, parsed into a Hashtable by
                // Str2HashTable. A present ID key means updating that row: ID is taken out of the
                // hashtable and passed separately.
                string[] aSaveString = SaveString.Split('ζ');
                Hashtable HashTable = PublicFunction.Str2HashTable(aSaveString[0]);
                if (HashTable["ID"] != null)
                {
                    Int64 ID = PublicFuction.CNullToInt64(HashTable["ID"]);
                    HashTable.Remove("ID");
                    strSql.Append(PublicFunction.GetUpdateSql(HashTable, "HR_SalaryMonthFillSet", ID));
                }
                else
                {
                    // On insert, CreateUserID and CreateDate are filled only when the caller did
                    // not already supply them.
                    if (HashTable["CreateUserID"] == null)
                    {
                        HashTable.Add("CreateUserID", SystemUsers.UserID.ToString());
                    }
                    if (HashTable["CreateDate"] == null)
                    {
                        HashTable.Add("CreateDate", DateTime.Now.ToString());
                    }
                    strSql.Append(PublicFunction.GetInsertSql(HashTable, "HR_SalaryMonthFillSet"));
                }

                if (strSql.Length > 0)
                    rc = DataSource.Execute(strSql.ToString(), null);
                // rc begins as a fresh ReturnCode, so the view procedure runs only when Execute
                // reports a positive Code.
                if (rc.Code > 0)
                {
                    DataSource.RunProc("HR_SalaryMonthFill_CreateView", null);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from Split on a null SaveString, is returned as
                // Code -100 with the exception message.
                rc.Code = -100;
                rc.Summary = ex.Message;
            }
            return rc;
        }
    }
}
