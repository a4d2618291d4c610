/*
 * Manages salary account sets: each row has a name, a SalaryItems column holding salary item IDs
 * joined by '|' (such as "|3|7|"), and an AccountFlag that marks the default set. Reads go either
 * through find, which appends a caller-supplied AND clause, or through direct SQL.
 * GetSalaryItemsTable and GetUserSalarySet expand the pipe list into the matching salary item
 * rows. add and update keep a default set in place by clearing or forcing AccountFlag, and they
 * pad SalaryItems with '|' before writing through the inherited Parameters and submit. Del refuses
 * to delete a set that a user still references.
 */
using System;
using System.Data;
using System.Web.UI.HtmlControls;
using COSystemLib;
using COSystemLib.Base;
using System.Web.UI.WebControls;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 保存计算项或实际发放设置（工资账套设置）
    /// </summary>
    public class SalaryAccountSet : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Hands the base class the table name HR_SalaryAccountSet, the same table the SQL in this
        /// class reads.
        /// </summary>
        public SalaryAccountSet()
            : base("HR_SalaryAccountSet")
        {

        }
        /// <summary>
        /// 账套明细
        /// </summary>
        /// <returns></returns>
        public DataTable GetUserSalarySet(long UserID)
        {
            // First takes the user's account set from System_Users.SalaryAccountSet. When that
            // value is NULL or below 1, it falls back to the set with AccountFlag=1. It then
            // returns the active (Status=1), person-visible salary items listed in that set's
            // SalaryItems, ordered by OrderID. Example: a user with SalaryAccountSet 0, where the
            // default set holds "|3|7|", gets the rows for items 3 and 7 that pass both flags.
            string Sql = @"Declare @AccountID  int, 
@SalaryItems varchar(max)
Select @AccountID=SalaryAccountSet From System_Users WITH(NOLOCK) where UserID=@UserID 
IF(IsNull(@AccountID,0)<1)
Begin
Select @AccountID=ID From HR_SalaryAccountSet WITH(NOLOCK) Where AccountFlag=1 
End
Select @SalaryItems=SalaryItems From HR_SalaryAccountSet WITH(NOLOCK) Where ID=@AccountID 
Select A.* From HR_SalarySet A WITH(NOLOCK) 
Where A.IsPersonShow =1 And A.SalaryID IN(Select F1 From dbo.f_splitstr(@SalaryItems,'|'))  
And A.[Status]=1	Order By OrderID 
";
            ParameterList p = new ParameterList();
            // UserID is sent as a BigInt parameter rather than placed in the SQL text.
            p.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, UserID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(Sql, p, dt);
            return dt;
        }
        #region 查询
        /// <summary>
        /// 查询工资账套
        /// </summary>
        /// <returns></returns>
        public override int findAll()
        {

            // IsDefault shows AccountFlag 0 as '否' (no) and 1 as '是' (yes); any other value yields
            // NULL.
            string sql = "SELECT * ,case when AccountFlag=0 then '否' when AccountFlag=1 then '是' end as IsDefault "
                        + "FROM HR_SalaryAccountSet WITH(NOLOCK) \n"
                        + " ORDER BY id";
            return this.submit(sql, BusinessBase.OperatorType.None);
        }


        /// <summary>
        /// 绑定工资账套
        /// </summary>
        /// <param name="ddlTmp"></param>
        /// <param name="SelectID"></param>
        public void BindItem(HtmlSelect ddlTmp, string SelectID)
        {
            // An empty condition makes find return every account set.
            DataTable dt = this.find(string.Empty);
            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                ddlTmp.DataSource = dt;
                ddlTmp.DataValueField = "ID";         //id, 提交表单的时候，会取这个值作为提交值。
                ddlTmp.DataTextField = "accountName";
                ddlTmp.DataBind();
            }
            // The "---请选择---" (please select) placeholder with value "0" is added after DataBind.
            // It therefore sits at the end of the list, and it is the only option when no account
            // sets exist.
            ListItem li = new ListItem("---请选择---", "0");
            ddlTmp.Items.Add(li);

            // A SelectID that converts to zero or less selects the placeholder.
            if (PublicFuction.CNullToInt(SelectID) <= 0)
            {
                li.Selected = true;
            }
            else
            {
                // FindByValue returns null when no option has that value. The resulting
                // NullReferenceException is swallowed, so the list keeps its default selection.
                try
                {
                    ddlTmp.Items.FindByValue(SelectID).Selected = true;
                }
                catch
                {
                }
            }
        }

        #endregion
        /// <summary>
        /// 多条件查询
        /// </summary>
        /// <param name="condition">除了select from 之外的条件部分(where)</param>
        /// <returns></returns>
        public DataTable find(string condition)
        {

            // The condition is appended after "WHERE 1=1", so it must begin with AND; for example,
            // " And ID=5" yields ...WHERE 1=1 And ID=5. A null condition is skipped, and an empty
            // one returns every row.
            string sql = "SELECT * from HR_SalaryAccountSet WITH(NOLOCK) WHERE 1=1 "
            + "\n";
            if (condition != null)
            {
                sql += condition + "\n";
            }

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 取账套工资项
        /// </summary>
        /// <param name="AccountID"></param>
        /// <returns></returns>
        public DataTable GetSalaryItemsTable(int AccountID)
        {
            // Starts from the full salary item table; an AccountID of zero or less returns it
            // unfiltered.
            DataTable dt = (new SalarySet()).findSalary(string.Empty);//所有工资项
            DataTable dtAccount = new DataTable();                      //账套工资项
            if (AccountID > 0)
            {
                dtAccount = (new SalaryAccountSet()).find(" And ID=" + AccountID.ToString() + " \n");
            }
            else
            {
                return dt;
            }
            string[] SalaryItems;
            DataTable dt2 = new DataTable();
            // Copying and then clearing the rows gives an empty table with the same columns, so
            // values can later be copied by column index.
            dt2 = dt.Copy();
            dt2.Rows.Clear();
            if (dtAccount.Rows.Count > 0)
            {
                // Splitting "|7|3|" yields "", "7", "3", "". The blank entries are skipped by the
                // Trim check below, and rows are added in the order the IDs appear in the string,
                // not in the salary table's order.
                SalaryItems = dtAccount.Rows[0]["SalaryItems"].ToString().Split('|');
                for (int i = 0; i < SalaryItems.Length; i++)
                {
                    if (SalaryItems[i].Trim().Length > 0)
                    {
                        // Only the first matching row is copied. An ID with no match in the salary
                        // table is dropped, and an ID listed twice produces two rows.
                        DataRow[] drs = dt.Select(" SalaryID='" + SalaryItems[i] + "' ");
                        if (drs.Length > 0)
                        {
                            DataRow dr = dt2.NewRow();
                            for (int j = 0; j < dt2.Columns.Count; j++)
                            {
                                dr[j] = drs[0][j];
                            }
                            dt2.Rows.Add(dr);
                        }
                    }
                }
            }
            // If no account set has that ID, the result is an empty table with the full column
            // layout.
            return dt2;
        }
        /// <summary>
        /// 取账套工资项
        /// </summary>
        /// <param name="AccountID"></param>
        /// <returns></returns>
        public string GetSalaryItems(int AccountID)
        {
            // Returns the raw pipe-delimited SalaryItems, or an empty string when no set has that
            // ID.
            DataTable dt = find(" And ID=" + AccountID);
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["SalaryItems"].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 取所有账套的合同类型
        /// </summary>
        /// <returns></returns>
        public string GetContractType()
        {
            string retContractType = string.Empty;
            DataTable dt = find(""); 
            foreach (DataRow dr in dt.Rows)
            { 
                // A DBNull ContractType adds an empty string, so such rows still add a comma.
                retContractType += dr["ContractType"]+","; 
            }
            // Strips the trailing comma: rows "A" and "B" give "A,B," and then "A,B". With no
            // rows, the result is empty.
            return retContractType.Length > 0 ? retContractType.Substring(0, retContractType.Length - 1) : retContractType;
        }

        #region 添加，修改，删除 
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="salaryItems"></param>
        /// <param name="accountFlag"></param>
        /// <param name="WorkCompanyID"></param>
        /// <param name="contractType"></param>
        /// <returns></returns>
        public int add(string accountName, string salaryItems,string accountFlag,string WorkCompanyID, string contractType)
        {
            // accountFlag must not be null. Choosing "1" first clears the flag on every existing
            // set, so the new set becomes the only default.
            if (accountFlag.Equals("1"))
            {
                COSystemLib.DataSource.Execute("update hr_salaryAccountSet set accountFlag=0 ", null);
            }
            else
            {
                // When no set is currently the default, the new one is promoted to default
                // whatever flag was passed in.
                DataTable dt = new DataTable();
                COSystemLib.DataSource.Query("select * from hr_salaryAccountSet where accountFlag=1 ", null, dt);
                if (dt.Rows == null || dt.Rows.Count <= 0)
                {
                    accountFlag = "1";
                }
            }
            // Padding both ends with '|' turns "3|7" into "|3|7|", the format the SalaryItems
            // readers split. salaryItems must not be null.
            if (!salaryItems.StartsWith("|"))
            {
                salaryItems = "|" + salaryItems;
            }
            if (!salaryItems.EndsWith("|"))
            {
                salaryItems = salaryItems + "|";
            }
            this.Parameters.addParameter("@accountName", accountName);
            this.Parameters.addParameter("@salaryItems", salaryItems);
            this.Parameters.addParameter("@WorkCompanyID", WorkCompanyID);
            this.Parameters.addParameter("@accountFlag", accountFlag); 
            this.Parameters.addParameter("@contractType", contractType); 
            return this.submit(BusinessBase.OperatorType.Insert, BusinessBase.LoggerType.OperatorAccess);
        }
        /// <summary>
        /// 修改 
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="salaryItems"></param> 
        /// <param name="accountFlag"></param>
        /// <param name="WorkCompanyID"></param>
        /// <param name="contractType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int update(string accountName, string salaryItems,string accountFlag,string WorkCompanyID,string contractType, string id)
        {
            // Same default handling as add: "1" clears every flag, including this set's own,
            // before the update sets it again.
            if (accountFlag.Equals("1"))
            {
                COSystemLib.DataSource.Execute("update hr_salaryAccountSet set accountFlag=0 ", null);
            }
            else
            {
                DataTable dt = new DataTable();
                // The check leaves out the set being updated, so clearing the flag on the only
                // default is undone. Example: set 4 is the sole default and is saved with flag
                // "0"; no other default is found, so flag "1" is kept.
                COSystemLib.DataSource.Query("select * from hr_salaryAccountSet where accountFlag=1 and ID<>" + PublicFuction.CNullToInt64(id) + " ", null, dt);
                if (dt.Rows == null || dt.Rows.Count <= 0)
                {
                    accountFlag = "1";
                }
            }
            if (!salaryItems.StartsWith("|"))
            {
                salaryItems = "|" + salaryItems;
            }
            if (!salaryItems.EndsWith("|"))
            {
                salaryItems = salaryItems + "|";
            }
            this.Parameters.addParameter("@accountName", accountName);
            this.Parameters.addParameter("@salaryItems", salaryItems);
            this.Parameters.addParameter("@accountFlag", accountFlag);
            this.Parameters.addParameter("@WorkCompanyID", WorkCompanyID);
            this.Parameters.addParameter("@contractType", contractType);
            // The id is converted to a number before it is placed in the ID condition.
            this.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.OperatorAccess);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int delete(string id)
        {
            // Unlike Del, this makes no check for users that still reference the set.
            this.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return this.submit(BusinessBase.OperatorType.Delete);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable Del(string id)
        {
            // Returns a one-row table. If any user's SalaryAccountSet points at this ID, the row
            // is Code -1 with '当前账套已经被使用' (set already in use). Otherwise the set is deleted and
            // the row is Code 100 with '删除成功' (deleted successfully).
            string Sql = @"IF Exists(Select Top 1 1 From System_Users Where SalaryAccountSet=@ID) 
Begin 
Select -1 As Code,'当前账套已经被使用' As Summary 
End 
Else 
Begin 
Delete From hr_salaryAccountSet Where ID=@ID 
Select 100 As Code,'删除成功' As Summary
End";
            // @ID is added to this instance's Parameters list, which is then passed to the query.
            Parameters.addParameter("@ID", id);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(Sql, this.Parameters, dt);

            return dt;
        }
         
        #endregion
    }
}
