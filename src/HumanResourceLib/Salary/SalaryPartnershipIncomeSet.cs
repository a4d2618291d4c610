/*
 * Maintains the tree of income sets in HR_SalaryPartnershipIncomeSet. Each row links upward by
 * ParentID, carries an AncestorID path and has an IsDel flag where 1 means stopped. Query lists
 * sets with their parent name, and QueryTree returns one level of children with a HasChild flag.
 * Del and Stop remove or toggle one set, and Save inserts or updates a set from a delimited
 * string, attaches the current user's pending uploads to its FileID, and after a successful write
 * runs a procedure that regenerates the income view. SalaryPartnershipIncomeResult.Save relies on
 * Query and on the IsDel flag.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using COSystemLib;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// SalaryPartnershipIncomeSet 的摘要说明
    /// </summary>
    public class SalaryPartnershipIncomeSet : BusinessBase
	{
        public SalaryPartnershipIncomeSet()
			: base("HR_SalaryPartnershipIncomeSet")
		{
		}

        /// <summary>
        /// 查询税前收入定义表
        /// </summary>
        /// <param name="Condition">过滤语句如AND A.ID > 1</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // Isnull treats a null IsDel as enabled, and the self-join on ParentID adds the
            // parent's name as ParentName, which is null when no set has that ParentID.
            string strSql = @"Select A.*,Case When Isnull(A.IsDel,0)=1 then '停用' else '启用' end IsDelName, 
 B.IncomeSetName AS ParentName 
 From HR_SalaryPartnershipIncomeSet A WITH(NOLOCK) 
 Left Join HR_SalaryPartnershipIncomeSet B WITH(NOLOCK) ON A.ParentID=B.ID 
 Where 1=1 
";
            // Condition is appended as-is after "Where 1=1", so it must begin with AND.
            if(!string.IsNullOrEmpty(Condition)) strSql += Condition;

            strSql += " Order By A.OrderID,A.ID \n";
            
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);

            return dt;
            
        }
        public DataTable QueryTree(string ParentID,string IsDel)
        {
            // Only direct children of ParentID come back; HasChild is 1 when any set names this
            // row as its parent, stopped sets included.
            string strSql = @"Select A.*,Case When Isnull(A.IsDel,0)=1 then '停用' else '启用' end IsDelName, 
 CASE WHEN EXISTS(SELECT 1 FROM HR_SalaryPartnershipIncomeSet B WHERE A.ID = B.ParentID ) THEN 1 ELSE 0 END AS HasChild
 From HR_SalaryPartnershipIncomeSet A WITH(NOLOCK) 
 Where 1=1 AND A.ParentID=@ParentID 
";
            // Only the exact string "0" hides stopped sets; any other value, null included,
            // returns both states.
            if (IsDel == "0")
            {
                strSql += " AND Isnull(A.IsDel,0)=0 \n";
            }

            strSql += " Order By A.OrderID,A.ID \n";

            ParameterList pl = new ParameterList();
            pl.addParameter("@ParentID", System.Data.SqlDbType.VarChar, 0, ParentID);

            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);

            return dt;

        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns></returns>
        public ReturnCode Del(long ID)
        {
            ReturnCode rc = new ReturnCode();
            // A set that any income row references through IncomeSetID is refused with Code -100
            // before the delete runs.
            string strSql = @"Select 1 From HR_SalaryPartnershipIncome A WITH(NOLOCK) 
 LEFT JOIN HR_SalaryPartnershipIncomeSet B WITH(NOLOCK) ON A.IncomeSetID=B.ID 
 Where B.ID=@ID 
";

            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);

            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);

            if (dt.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = "该填报项已经被使用，不能删除！";
                return rc;
            }

            ParameterList pl1 = new ParameterList();
            pl1.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);

            strSql = " DELETE FROM HR_SalaryPartnershipIncomeSet WHERE ID =@ID \n";

            rc = DataSource.Execute(strSql, pl1);

            return rc;
        }

        /// <summary>
        /// 停用或者启用
        /// </summary>
        /// <param name="ID">ID</param>
        /// <param name="IsDel">停启标记</param>
        /// <returns></returns>
        public ReturnCode Stop(long ID, long IsDel)
        {
            // IsDel is written as given, so 1 stops the set and 0 enables it again, matching the
            // IsDelName mapping in the queries.
            ReturnCode rc = new ReturnCode();

            string strSql = @"Update HR_SalaryPartnershipIncomeSet Set IsDel=@IsDel 
 Where ID=@ID 
";

            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            pl.addParameter("@IsDel", System.Data.SqlDbType.Int, 0, IsDel);

            rc = DataSource.Execute(strSql, pl);

            return rc;
        }

        /// <summary>
        /// 储存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            try
            {
                // Only the segment before the first 'ζ' is used; Str2HashTable turns it into the
                // hashtable that drives every later step.
                string[] SaveArr = SaveString.Split('ζ');
                Hashtable ht = PublicFunction.Str2HashTable(SaveArr[0]);
                // A missing or "0" ParentID makes a root set with path |0|; otherwise the parent's
                // path is extended with the parent's ID, e.g. parent 5 with AncestorID |0| gives
                // |0||5|, and a child of set 9 whose path is |0||5| gets |0||5||9|.
                if (ht["ParentID"] == null || ht["ParentID"].ToString() == "0")
                {
                    ht["ParentID"] = "0";
                    ht.Add("AncestorID", "|0|");
                }
                else
                {
                    string ParentID = ht["ParentID"].ToString();
                    DataTable dt = new DataTable();

                    dt = this.Query(" AND A.ID='" + ParentID.Replace("'", "''") + "'");

                    if (dt.Rows.Count > 0)
                    {
                        // ht.Add throws if ht already contains AncestorID; the catch below turns
                        // that into Code -100 with the exception message.
                        ht.Add("AncestorID", dt.Rows[0]["AncestorID"].ToString()
                                + "|" + dt.Rows[0]["ID"] + "|");
                    }
                    else
                    {
                        rc.Code = -100;
                        rc.Summary = "上级项目不存在！";
                        return rc;
                    }
                }

                // A new FileID is fetched only when ht has none.
                if (ht["FileID"] == null)
                {
                    ht.Add("FileID", new COSystemLib.Ado.SystemFile().getFileId());
                }

                //处理上传文件
                ParameterList plFile = new ParameterList();
                // Every System_File row of the current user with FileID at or below zero is moved
                // to this set's FileID; this runs before the set is written, so it stays in place
                // even if the later write fails.
                plFile.addParameter("@FileID", System.Data.SqlDbType.VarChar, 0, ht["FileID"].ToString());
                plFile.addParameter("@CreateUserID", System.Data.SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                DataSource.Execute("Update System_File Set FileID=@FileID"
                                           + " Where FileID<=0 And CreateUserID=@CreateUserID \n", plFile);

                long ReceiveID;
                // An ID in ht means update: it is removed from ht and passed separately as the key
                // to GetUpdateSql.
                if (ht["ID"] != null)
                {
                    ReceiveID = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    sb.Append(PublicFunction.GetUpdateSql(ht, "HR_SalaryPartnershipIncomeSet", ReceiveID));
                }
                else
                {
                    // Creation fields are filled only on insert, and only when the caller left
                    // them out.
                    if (ht["CreateUserID"] == null)
                    {
                        ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    }

                    if (ht["CreateDate"] == null)
                    {
                        ht.Add("CreateDate", System.DateTime.Now.ToString());
                    }
                    sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryPartnershipIncomeSet"));
                }

                if (sb.Length > 0) rc = DataSource.Execute(sb.ToString(), null);
                
                //重新生成报表视图
                if (rc.Code > 0)
                {
                    // The view procedure runs only when the write returned a positive Code.
                    DataSource.RunProc("HR_SalaryPartnershipIncome_CreateView", null);
                }
            }
            catch (Exception err)
            {
                // Any exception, from Split, Hashtable.Add or the database calls, ends in Code
                // -100 with its message.
                rc.Code = -100;
                rc.Summary = err.Message;
            }

            return rc;
        }
    }

}
