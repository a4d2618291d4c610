/*
 * Maintains settings for each work type and contract type in Hr_ContractPositiveStaffSet. There
 * are two write paths. add, update and delete put values into the inherited Parameters and call
 * submit. Del, Add(Hashtable) and Edit build whole transaction batches as SQL text and send them
 * through DataSource. queryAll joins the settings to System_ParamValue to supply display names.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;
using System.Collections;

namespace HumanResourceLib.Config
{
    public class ContractPositiveStaffSet : BusinessBase
    {
        public ContractPositiveStaffSet()
            : base("HR_ContractPositiveStaffSet")
        { }

        public DataTable queryAll(string strWhere)
        {
            // TypeID 1, 2 and 3, and TimeType 1, 2 and 0, are turned into display labels in SQL,
            // and any other value gives a NULL name. The two LEFT JOINs look up the work-type and
            // contract-type names by their parameter type IDs. A row whose code has no match still
            // comes back, with a NULL name.
            string sql = " SELECT A.*, \n " +
                " Case \n When A.TypeID=1 then '天' \n When A.TypeID=2 then '旬' \n When A.TypeID=3 then '月' \n End As TypeName, " +
                "Case \n When A.TimeType=1 then '本周' \n When A.TimeType=2 then '本月' \n When A.TimeType=0 then '提前' \n End As TimeTypeName, " +
                "B.ParamValueName As workTypeName, \n C.ParamValueName As ContractTypeName \n " +
                " FROM HR_ContractPositiveStaffSet A \n " +
                " Left Join  System_ParamValue B On A.workTypeID = B.ParamValue And B.ParamTypeID='28' \n" +
                " Left Join  System_ParamValue C On A.ContractTypeID = C.ParamValue And C.ParamTypeID='10405011' \n" +
                " Where 1=1";
            // strWhere follows "Where 1=1" after a space, so it should begin with AND or something
            // similar. It is placed before the fixed ORDER BY, so it cannot carry an ordering of
            // its own.
            if (strWhere != null)
            {
                sql += " " + strWhere;
            }

            sql += " order by B.OrderId,B.ParamValue,C.OrderId,C.ParamValue ";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string Del(string ID)
        {
            System.Text.StringBuilder SqlStr = new System.Text.StringBuilder();
            // Each comma-separated entry is trimmed and converted with Convert.ToInt64, then the
            // entries are joined again, so " 3, 7" becomes "3,7". An empty or non-numeric entry
            // throws FormatException, and no SQL runs.
            string IdList = string.Join(",", ID.Split(',').Select(s => Convert.ToInt64(s.Trim()).ToString()).ToArray());
            // The delete and a SELECT 1 run inside one explicit transaction, in a single batch
            // sent through Query.
            SqlStr.Append("Begin Transaction \n--删除选项表\nDelete Hr_ContractPositiveStaffSet \n  Where ID IN(" + IdList + ")  \n Select 1 \nCommit Transaction");

            DataTable TempDt = new DataTable();
            ReturnCode rc = DataSource.Query(SqlStr.ToString(), null, TempDt);

            // Only the numeric Code of the ReturnCode is handed back, as a string.
            return rc.Code.ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="workTypeID"></param>
        /// <param name="ContractTypeID"></param>
        /// <param name="ContractLimit">合同月限</param>
        /// <param name="TypeID"></param>
        /// <param name="PositiveValue"></param>
        /// <param name="IsIF"></param>
        /// <param name="IFDay"></param>
        /// <param name="IsDaySet"></param>
        /// <param name="OfDay"></param>
        /// <param name="Remark"></param>
        /// <param name="TimeType"></param>
        /// <param name="BeforeDays"></param>
        /// <returns></returns>
        public int add(string workTypeID, string ContractTypeID, string ContractLimit, string TypeID, string PositiveValue,
            string IsIF, string IFDay, string IsDaySet, string OfDay, string Remark, string TimeType, string BeforeDays)
        {
            Parameters.addParameter("@workTypeID", workTypeID);
            Parameters.addParameter("@ContractTypeID", ContractTypeID);
            Parameters.addParameter("@ContractLimit", ContractLimit);

            if (TypeID != null) Parameters.addParameter("@TypeID", TypeID);

            if (PositiveValue != null) Parameters.addParameter("@PositiveValue", PositiveValue);
            //是否工作满多少年多发
            if (IsIF.Trim().Equals("1"))
            {
                // IsIF is trimmed and compared with "1", so a null IsIF throws. When it equals
                // "1", the flag is set to 1 and IFDay is added only if it is not empty. Otherwise
                // the flag is 0 and IFDay is not added at all.
                Parameters.addParameter("@IsIF", "1");
                if (IFDay != null && !IFDay.Equals("")) Parameters.addParameter("@IFDay", IFDay);
            }
            else
            {
                Parameters.addParameter("@IsIF", "0");
            }
            //是否当日贴标小于某个值不算当天
            if (IsDaySet.Trim().Equals("1"))
            {
                // IsDaySet follows the same rule as IsIF: "1" sets the flag and adds OfDay when it
                // is not empty, and any other value sets 0. A null IsDaySet throws on Trim.
                Parameters.addParameter("@IsDaySet", "1");
                if (OfDay != null && !OfDay.Equals("")) Parameters.addParameter("@OfDay", OfDay);
            }
            else
            {
                Parameters.addParameter("@IsDaySet", "0");
            }

            if (Remark != null) Parameters.addParameter("@Remark", Remark);
            //按周锁定
            if (TimeType != null) Parameters.addParameter("@TimeType", TimeType);
            // BeforeDays defaults to "0" when it is null. TimeType and Remark are simply left out
            // when they are null.
            if (BeforeDays != null) Parameters.addParameter("@BeforeDays", BeforeDays);
            else Parameters.addParameter("@BeforeDays", "0");
            return submit(OperatorType.Insert, LoggerType.Activity);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int delete(long Id)
        {
            // The long Id is formatted straight into the condition. No logging type is passed
            // here, unlike add and update.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return submit(OperatorType.Delete);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="workTypeID"></param>
        /// <param name="ContractTypeID"></param>
        /// <param name="ContractLimit"></param>
        /// <param name="TypeID"></param>
        /// <param name="PositiveValue"></param>
        /// <param name="IsIF"></param>
        /// <param name="IFDay"></param>
        /// <param name="IsDaySet"></param>
        /// <param name="OfDay"></param>
        /// <param name="Remark"></param>
        /// <param name="TimeType"></param>
        /// <param name="BeforeDays"></param>
        /// <returns></returns>
        public int update(string Id, string workTypeID, string ContractTypeID, string ContractLimit, string TypeID, string PositiveValue,
            string IsIF, string IFDay, string IsDaySet, string OfDay, string Remark, string TimeType, string BeforeDays)
        {
            Parameters.addParameter("@workTypeID", workTypeID);
            Parameters.addParameter("@ContractTypeID", ContractTypeID);
            Parameters.addParameter("@ContractLimit", ContractLimit);

            if (TypeID != null) Parameters.addParameter("@TypeID", TypeID);

            if (PositiveValue != null) Parameters.addParameter("@PositiveValue", PositiveValue);

            // Applies the same flag rules as add, including the throw when IsIF or IsDaySet is
            // null.
            if (IsIF.Trim().Equals("1"))
            {
                Parameters.addParameter("@IsIF", "1");
                if (IFDay != null && !IFDay.Equals("")) Parameters.addParameter("@IFDay", IFDay);
            }
            else
            {
                Parameters.addParameter("@IsIF", "0");
            }

            if (IsDaySet.Trim().Equals("1"))
            {
                Parameters.addParameter("@IsDaySet", "1");
                if (OfDay != null && !OfDay.Equals("")) Parameters.addParameter("@OfDay", OfDay);
            }
            else
            {
                Parameters.addParameter("@IsDaySet", "0");
            }

            if (Remark != null) Parameters.addParameter("@Remark", Remark);
            if (TimeType != null) Parameters.addParameter("@TimeType", TimeType);
            if (BeforeDays != null) Parameters.addParameter("@BeforeDays", BeforeDays);
            else Parameters.addParameter("@BeforeDays", "0");
            // Id must parse as Int64. A non-numeric Id throws FormatException after the column
            // values have already been added to Parameters.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return submit(OperatorType.Update, LoggerType.Activity);
        }


        public ReturnCode Add(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder Keys = new StringBuilder();
            StringBuilder Values = new StringBuilder();

            try
            {
                // This method replaces rather than appends. In one transaction it deletes every
                // row with the same workTypeID, then inserts one row built from ht. ht must
                // contain workTypeID: when the key is missing, ht["workTypeID"] is null, ToString
                // throws, and the catch returns code -100.
                string strSql = "Begin Transaction \n" +
                         " delete from Hr_ContractPositiveStaffSet where workTypeID='" + PublicFuction.CStrToSqlStr(ht["workTypeID"].ToString()) + "' \n" +
                        " Insert Into Hr_ContractPositiveStaffSet \n" +
                        " (";
                // Columns and values are appended in the same loop, so they stay in matching
                // positions even though Hashtable enumeration order is not specified.
                foreach (DictionaryEntry Field in ht)
                {
                    Keys.Append("[" + PublicFuction.CStrToSqlStr(Field.Key.ToString()) + "],");
                    // An empty string becomes SQL NULL, and any other value is passed through
                    // CStrToSqlStr and quoted. A null value throws on ToString and ends with code
                    // -100. For example, {workTypeID: "5", Remark: ""} gives the columns
                    // [workTypeID],[Remark] and the values '5',NULL, in whatever order the table
                    // lists them.
                    if (!Field.Value.ToString().Equals(""))
                    {
                        Values.Append("'" + PublicFuction.CStrToSqlStr(Field.Value.ToString()) + "',");
                    }
                    else
                    {
                        Values.Append("NULL,");
                    }
                }
                if (!Keys.ToString().Equals(""))
                {
                    // Substring removes the trailing comma that the loop leaves after the last
                    // column and the last value.
                    strSql += Keys.ToString().Substring(0, Keys.ToString().Length - 1) + "\n)Values(\n" +
                        Values.ToString().Substring(0, Values.ToString().Length - 1) + ")\n";
                }

                strSql += "Commit Transaction";
                // On the normal path, the ReturnCode from Execute is returned unchanged.
                rc = DataSource.Execute(strSql, null);
            }

            catch (Exception ex)
            {
                // An exception does not propagate. It is turned into code -100, with the exception
                // message placed in Summary.
                rc.Code = -100;
                rc.Summary = ex.Message;
            }

            return rc;
        }

        public ReturnCode Edit(Hashtable ht, Int64 ID)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder Keys = new StringBuilder();
            StringBuilder Values = new StringBuilder();

            try
            {
                string strSql = "Begin Transaction \n" +
                    " update Hr_ContractPositiveStaffSet set \n" +
                    " ";
                // Each entry becomes a [key]='value' pair, with single quotes in the value
                // doubled.
                foreach (DictionaryEntry Field in ht)
                {
                    Values.Append("\n [" + Field.Key + "]=");

                    // A value that is empty after trimming becomes Null here. Add only checks for
                    // an exactly empty string, so a value made only of spaces is handled
                    // differently by the two methods.
                    if (!Field.Value.ToString().Trim().Equals(""))
                    {
                        Values.Append("'" + Field.Value.ToString().Replace("'", "''") + "',");
                    }
                    else
                    {
                        Values.Append("Null,");
                    }
                }

                if (!Values.ToString().Equals(""))
                {
                    // ID is an Int64, so it goes into the WHERE clause as a bare number. The
                    // trailing comma is cut off in the same way as in Add.
                    strSql += Values.ToString().Substring(0, Values.ToString().Length - 1) + " \n Where ID=" + ID + " \n";
                }
                strSql += "Commit Transaction";
                rc = DataSource.Execute(strSql, null);
            }

            catch (Exception ex)
            {
                rc.Code = -100;
                rc.Summary = ex.Message;
            }

            return rc;
        }
    }
}
