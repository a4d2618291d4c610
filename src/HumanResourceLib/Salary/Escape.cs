/*
 * Keeps per-salary money rows in HR_EscapeMoney through the BusinessBase bound to that table.
 * findBySid reads rows, add and update stage values in the inherited Parameters collection before
 * base.submit, and two delete methods remove rows by ID or by salaryId. Empty money strings are
 * filled in before staging, and salaryId text is placed inside quoted SQL literals with each quote
 * doubled.
 */
using System;
using COSystemLib;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 逃跑工资表
    /// </summary>
    public class Escape : COSystemLib.BusinessBase
    {
        #region 构造函数
        public Escape()
            : base("HR_EscapeMoney")
        {
        }
        #endregion

        #region 查询工作补贴
        public int findBySid(string salaryId)
        {
            // A null or empty salaryId returns every row. A quote is doubled, so a'b is matched as
            // 'a''b'.
            string sql = " SELECT * FROM " + base.TableName;
            if (salaryId != null && !salaryId.Equals(""))
            {
                sql = sql + " WHERE salaryId = '" + salaryId.Replace("'", "''") + "'";
            }
            return submit(sql);
        }
        #endregion

        #region 增加工作补贴数据
        /// <summary>
        /// 增加工作补贴数据
        /// </summary>
        public int add(string salaryID, string usuMoney, string postId, string mainMoney)
        {
            Parameters.addParameter("@salaryID", salaryID);
            // A null usuMoney leaves @usuMoney out entirely, while an empty string is sent as "0".
            if (usuMoney != null)
            {
                usuMoney = usuMoney.Equals("") ? "0" : usuMoney;
                Parameters.addParameter("@usuMoney", usuMoney);
            }
            Parameters.addParameter("@postId", postId);
            if (mainMoney != null)
            {
                // An empty mainMoney copies the already adjusted usuMoney, so "" and "" give "0"
                // and "0". If usuMoney was null, mainMoney becomes null.
                mainMoney = mainMoney.Equals("") ? usuMoney : mainMoney;
                Parameters.addParameter("@mainMoney", mainMoney);
            }
            return base.submit(OperatorType.Add, LoggerType.NoLogger);
        }
        #endregion

        #region 修改工作补贴数据
        /// <summary>
        /// 修改工作补贴数据
        /// </summary>
        public int update(string usuMoney, string postId, string mainMoney, string salaryId)
        {
            if (usuMoney != null)
            {
                usuMoney = usuMoney.Equals("") ? "0" : usuMoney;
                Parameters.addParameter("@usuMoney", usuMoney);
            }
            Parameters.addParameter("@postId", postId);
            if (mainMoney != null)
            {
                mainMoney = mainMoney.Equals("") ? usuMoney : mainMoney;
                Parameters.addParameter("@mainMoney", mainMoney);
            }
            // A null salaryId becomes salaryId='', which only matches rows with an empty salaryId.
            Parameters.addConditions("AND", "salaryId='" + (salaryId ?? string.Empty).Replace("'", "''") + "'");

            return base.submit(OperatorType.Update, LoggerType.NoLogger);
        }
        #endregion

        #region 删除工作补贴数据
        /// <summary>
        /// 删除工作补贴数据
        /// </summary>
        public int delete(string Id)
        {
            long id;
            // Same ID parsing as CompanyAccount.delete: text that is not a number becomes ID=NULL
            // and deletes nothing.
            Parameters.addConditions("AND", "ID=" + (long.TryParse(Id, out id) ? id.ToString() : "NULL"));
            return base.submit(OperatorType.Delete);
        }
        #endregion

        #region 删除工资工作补贴数据
        /// <summary>
        /// 删除工作补贴数据
        /// </summary>
        public int deleteBySId(string salaryID)
        {
            // Removes every row sharing this salaryID; null matches only rows with an empty
            // salaryID.
            Parameters.addConditions("AND", "salaryID= '" + (salaryID ?? string.Empty).Replace("'", "''") + "'");
            return base.submit(OperatorType.Delete);
        }
        #endregion
    }
}
