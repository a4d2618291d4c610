/*
 * Reads and writes company records in HR_WorkCompany. The write methods put column values and an
 * ID condition into the inherited Parameters collection and then call the base class's submit with
 * an operation type. The read methods build their own SQL and ParameterList, run it through
 * DataSource.Query and return the filled DataTable. None of the read methods touches Parameters.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace HumanResourceLib.Company
{
    public class WorkCompany : BusinessBase
    {
        /// <summary>
        /// Passes the table name to BusinessBase. The add, update and delete methods below never
        /// name a table themselves, so they depend on this name.
        /// </summary>
        public WorkCompany()
            : base("HR_WorkCompany")
        {

        }

        /// <summary>
        /// 增加公司
        /// </summary>
        /// <param name="workCompanyName"></param>
        /// <param name="contractMan"></param>
        /// <param name="address"></param>
        /// <param name="remark"></param>
        /// <param name="updateDate"></param>
        /// <param name="updateUserID"></param>
        /// <returns></returns>
        public int add(string workCompanyName, string contractMan, string address, string remark, string updateDate, string updateUserID, string OrderId, string IsUser)
        {
            Parameters.addParameter("@WorkCompanyName", workCompanyName);
            Parameters.addParameter("@ContractMan", contractMan);
            Parameters.addParameter("@Address", address);
            Parameters.addParameter("@remark", remark);
            Parameters.addParameter("@OrderId", OrderId);
            Parameters.addParameter("@IsUser", IsUser);
            // Update date and user are added only when they are supplied. A null leaves these two
            // parameters out of the insert.
            if (updateDate != null) Parameters.addParameter("@updateDate", updateDate);
            if (updateUserID != null) Parameters.addParameter("@updateUserID", updateUserID);

            // Activity logging is asked for on insert and update. The delete call below asks for
            // none.
            return submit(OperatorType.Insert, LoggerType.Activity);
        }

        /// <summary>
        /// 修改公司
        /// </summary>
        /// <param name="workCompanyName"></param>
        /// <param name="contractMan"></param>
        /// <param name="address"></param>
        /// <param name="updateDate"></param>
        /// <param name="updateUserID"></param>
        /// <param name="remark"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int update(string workCompanyName, string contractMan, string address, string updateDate, string updateUserID, string remark, string id, string OrderId, string IsUser)
        {
            Parameters.addParameter("@workCompanyName", workCompanyName);
            Parameters.addParameter("@contractMan", contractMan);
            Parameters.addParameter("@address", address);
            Parameters.addParameter("@remark", remark);
            Parameters.addParameter("@OrderId", OrderId);
            Parameters.addParameter("@IsUser", IsUser);
            if (updateDate != null) Parameters.addParameter("@updateDate", updateDate);
            if (updateUserID != null) Parameters.addParameter("@updateUserID", updateUserID);
            // The id goes through PublicFuction.CNullToInt64, and that result is joined after
            // "ID=". The condition is built from the converted value, not from the raw text.
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));

            return submit(OperatorType.Update, LoggerType.Activity);
        }

        public int delete(string id)
        {
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return submit(OperatorType.Delete);
        }

        /// <summary>
        /// 查询公司
        /// </summary>
        /// <returns></returns>
        public DataTable findA()
        {
            // IsUserName is worked out in SQL. An IsUser of 2 gives the first label, and any other
            // value, NULL included, falls to ELSE and gives the second label. For example, IsUser
            // 1 gives the second label. Rows come back ordered by OrderId.
            string sql = "SELECT ID, WorkCompanyName, ContractMan, Address, ManagerPrice, UpdateDate, UpdateUserID, Remark, OrderId,IsUser, CASE IsUser WHEN 2 THEN '是' else '否' END AS IsUserName From HR_WorkCompany WITH(NOLOCK) Order by OrderId \n";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }
        /// <summary>
        /// 是否公司名称存在
        /// </summary>
        /// <param name="workCompanyName"></param>
        /// <returns></returns>
        public DataTable findByName(string workCompanyName)
        {
            string sql = " select * From HR_WorkCompany WITH(NOLOCK) where workCompanyName=@workCompanyName\n";
            ParameterList Pm = new ParameterList();
            // The name is bound as an NVarChar(200) parameter. When nothing matches, the method
            // returns an empty table, so a caller checks the row count to decide whether the name
            // already exists.
            Pm.addParameter("@workCompanyName", SqlDbType.NVarChar, 200, workCompanyName);
            DataTable dt = new DataTable();
            DataSource.Query(sql, Pm, dt);

            return dt;
        }
        /// <summary>
        /// 根据查询条件
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // The "1=1" predicate lets Condition be appended exactly as given, so Condition must
            // begin with a word such as AND. A null or empty Condition returns every row.
            string sql = " select * From HR_WorkCompany WITH(NOLOCK) where 1=1 \n";
            if (!String.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }
    }
}
