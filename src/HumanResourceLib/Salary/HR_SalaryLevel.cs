/*
 * Maintains the level rows of salary items in HR_SalaryLevel. Each row ties a salary item to a
 * post, work type, fromLevel and toLevel, an amount, and a formula in Express. Single rows are
 * written through the inherited Parameters and submit. Save takes many rows at once as a
 * 'ζ'-separated string and runs one batch of generated insert and update statements.
 * QueryLinkSalary finds salary items whose level formulas mention another item by its bracketed
 * name.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
namespace HumanResourceLib.Salary
{
    public class SalaryLevel : COSystemLib.BusinessBase
    {
        public SalaryLevel()
            : base("HR_SalaryLevel")
        {

        }
        /// <summary>
        /// 查询工资项：根据薪资项id
        /// </summary>
        /// <param name="salaryId"></param> 
        /// <returns></returns>
        public DataTable findBysid(string salaryId)
        {
            // Reads from the base class's TableName; a null or empty salaryId returns every row.
            string sql = " SELECT * FROM " + base.TableName;
            if (salaryId != null && !salaryId.Equals(""))
            {
                // Single quotes are doubled so the ID stays inside its string literal.
                sql += " WHERE salaryId = '" + salaryId.Replace("'", "''") + "'";
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 查询使用某个工资项的工资定义
        /// </summary>
        /// <param name="SalaryName"></param>
        /// <returns></returns>
        public DataTable QueryLinkSalary(string SalaryName)
        {
            // In the LIKE pattern '%[[]name]%', the [[] stands for a literal '[', so the pattern
            // matches the name wrapped in square brackets anywhere in Express. Example: SalaryName
            // Bonus matches an Express containing "[Bonus]". A null name searches for "[]".
            string sql = "Select S.* From HR_SalarySet S WITH(NOLOCK) Where Exists( SELECT A.SalaryID FROM HR_SalaryLevel A Where 1=1  \n" +
                        " And A.Express Like '%[[]" + (SalaryName ?? string.Empty).Replace("'", "''") + "]%' \n" +
                        " And A.SalaryID=S.SalaryID ) Order By OrderID \n";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;

        }
        /// <summary>
        /// 查询工资项金额
        /// </summary>
        /// <returns></returns>
        public DataTable findRt()
        {
            // The left join returns one row per level row, and a NULL LevelMoney for a salary item
            // with no level rows. There is no filter.
            string sql = " Select B.LevelMoney From HR_SalarySet A WITH(NOLOCK) \n left join HR_SalaryLevel B on A.SalaryId=B.SalaryId \n";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="Param"></param> 
        /// <returns></returns>
        public ReturnCode Save(string Param)
        {
            ReturnCode RC = new ReturnCode();
            try
            {
                // Each 'ζ'-separated piece is one record; "AζBζ" splits into "A", "B" and "",
                // which gives two statements.
                string[] CheckStr = Param.Split('ζ');
                StringBuilder Sql = new StringBuilder();
                for (int i = 0; i < CheckStr.Length; i++)
                {
                    // This is break, not continue: the first blank piece ends the loop, and any
                    // records after it are ignored.
                    if (CheckStr[i].Trim().Equals(string.Empty))
                        break;

                    Hashtable htTmp = PublicFunction.Str2HashTable(CheckStr[i]);

                    // A positive ID produces an update of that row. The ID is removed from the
                    // hashtable first, so only the remaining fields go to GetUpdateSql. A missing
                    // or non-positive ID produces an insert.
                    if (htTmp["ID"] != null && PublicFuction.CNullToInt64(htTmp["ID"]) > 0)
                    {
                        long lId = PublicFuction.CNullToInt64(htTmp["ID"]);
                        htTmp.Remove("ID");
                        Sql.Append(PublicFunction.GetUpdateSql(htTmp, "HR_SalaryLevel", lId));
                    }
                    else
                    {
                        Sql.Append(PublicFunction.GetInsertSql1(htTmp, "HR_SalaryLevel"));
                    }
                }
                // All statements run in one Execute call, and nothing runs when there are no
                // records.
                if (Sql.Length > 0)
                    RC = COSystemLib.DataSource.Execute(Sql.ToString(), null);
            }
            catch (Exception er)
            {
                // Any exception, including one from parsing a record, is reported as Code -100
                // with its message.
                RC.Code = -100;
                RC.Summary = er.Message;
            }
            return RC;
        }


        #region 添加，修改，删除 
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="salaryID"></param>
        /// <param name="post"></param>
        /// <param name="workType"></param>
        /// <param name="fromLevel"></param>
        /// <param name="toLevel"></param>
        /// <param name="levelMoney"></param>
        /// <param name="summary"></param> 
        /// <param name="userGroup"></param>
        /// <param name="userGroupName"></param>
        /// <returns></returns>
        public int add(string salaryID, string post, string workType, string fromLevel, string toLevel, string levelMoney, string summary, string userGroup, string userGroupName)
        {
            this.Parameters.addParameter("@salaryID", salaryID);
            this.Parameters.addParameter("@post", post);
            this.Parameters.addParameter("@workType", workType);
            this.Parameters.addParameter("@fromLevel", fromLevel);
            this.Parameters.addParameter("@toLevel", toLevel);
            this.Parameters.addParameter("@levelMoney", levelMoney);
            this.Parameters.addParameter("@summary", summary);
            this.Parameters.addParameter("@userGroup", userGroup);
            this.Parameters.addParameter("@userGroupName", userGroupName);
            return this.submit(BusinessBase.OperatorType.Insert, BusinessBase.LoggerType.OperatorAccess);
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="post"></param>
        /// <param name="workType"></param>
        /// <param name="fromLevel"></param>
        /// <param name="toLevel"></param>
        /// <param name="levelMoney"></param>
        /// <param name="summary"></param>
        /// <param name="userGroup"></param>
        /// <param name="userGroupName"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int update(string post, string workType, string fromLevel, string toLevel, string levelMoney, string summary, string userGroup, string userGroupName, string id)
        {
            // update takes no salaryID, so it never moves a level row to another salary item.
            this.Parameters.addParameter("@post", post);
            this.Parameters.addParameter("@workType", workType);
            this.Parameters.addParameter("@fromLevel", fromLevel);
            this.Parameters.addParameter("@toLevel", toLevel);
            this.Parameters.addParameter("@levelMoney", levelMoney);
            this.Parameters.addParameter("@summary", summary);
            this.Parameters.addParameter("@userGroup", userGroup);
            this.Parameters.addParameter("@userGroupName", userGroupName);
            this.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.OperatorAccess);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int delete(string Id)
        {
            // The Id is converted to a number before it forms the ID condition.
            this.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(Id));
            return this.submit(BusinessBase.OperatorType.Delete);
        }
        #endregion
    }
}
