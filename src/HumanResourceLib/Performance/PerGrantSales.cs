/*
 * Reads and writes HR_Per_Grant_Sales rows through the BusinessBase data layer, and builds pivot
 * tables of indicator values per user. Each column query fetches the distinct indicators (ID,
 * name, order) for a contract or for a parent PID. The matching sales query turns each of those
 * indicators into its own SUM column, so the result has one row per UserID, UserName and
 * MedalType. Add and Update push hashtable values into the inherited Parameters before calling
 * submit. Delete marks a row with IsDelete instead of removing it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Web.Script.Serialization;
using COSystemLib;
using COSystemLib.Base;
using Newtonsoft.Json.Linq;

namespace HumanResourceLib.Performance
{
    public class PerGrantSales : BusinessBase
    {
        /// <summary>
        /// Binds the inherited data layer to the HR_Per_Grant_Sales table, which submit acts on.
        /// </summary>
        public PerGrantSales()
            : base("HR_Per_Grant_Sales")
        {
        }


        public DataTable Query(Hashtable ht)
        {
            DataTable _dt = new DataTable();
            // The SQL references @PID, so the parameters built from ht must include it.
            ParameterList _pl = PublicFunction.Hashtable2PlNoTrans(ht);
            string _sql = @"select
hpi.*
from HR_Per_Grant_Sales hpi with(nolock)
where hpi.PID=@PID
order by hpi.id";
            DataSource.Query(_sql, _pl, _dt);
            return _dt;
        }

        /// <summary>
        /// 根据合同ID查询指标列
        /// </summary>
        /// <param name="contractID"></param>
        /// <returns></returns>
        public System.Data.DataTable QuerySalesColumnByContractID(string contractID)
        {
            DataTable _dt = new DataTable();
            // Indicators come from the commission rows of every customer on the contract. Grouping
            // collapses repeats so each indicator appears once, ordered by OrderNo, and that order
            // becomes the column order of QuerySalesByContractID.
            string _sql = @"	select com.IndicatorID,com.IndicatorName,com.OrderNo
                            from HR_Per_Customer cus with(nolock)
                            inner join HR_Per_Customer_Commission com with(nolock) on cus.ID = com.PID
                            where cus.ContractID = @ContractID
							group by com.IndicatorID,com.IndicatorName,com.OrderNo
                            order by com.OrderNo";
            ParameterList _pl = new ParameterList();
            _pl.addParameter("@ContractID", PublicFuction.CNullToStr(contractID));
            DataSource.Query(_sql, _pl, _dt);
            return _dt;
        }
        /// <summary>
        /// 根据ID查询指标列
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public System.Data.DataTable QuerySalesColumnByPID(string PID)
        {
            DataTable _dt = new DataTable();
            // Like the contract version, but reads the indicators already stored in
            // HR_Per_Grant_Sales for one PID; these drive the columns of QuerySalesByPID.
            string _sql = @"select IndicatorID,IndicatorName,OrderNo
from HR_Per_Grant_Sales
where PID = @PID
group by IndicatorID,IndicatorName,OrderNo
order by OrderNo";
            ParameterList _pl = new ParameterList();
            _pl.addParameter("@PID", PublicFuction.CNullToStr(PID));
            DataSource.Query(_sql, _pl, _dt);
            return _dt;
        }

        /// <summary>
        /// 根据合同ID查询销售指标
        /// </summary>
        /// <param name="contractID"></param>
        /// <param name="PaymentCost"></param>
        /// <returns></returns>
        public System.Data.DataTable QuerySalesByContractID(string contractID,string PaymentCost)
        {
            DataTable _dt = new DataTable();
            DataTable dt = new DataTable();
            dt = QuerySalesColumnByContractID(contractID);
            
            // No indicators means no pivot columns, so an empty table without columns is returned
            // and no query runs.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return _dt;
            }
            // The trailing comma lets the loop append indicator columns directly; MAX keeps one
            // SalesCost value per user group.
            string _sql = "SELECT UserID,UserName,MedalType,max(SalesCost) SalesCost, \r\n";
            ParameterList _pl = new ParameterList();
            int _index = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // Indicator IDs are passed as numbered parameters (@IndicatorID0, @IndicatorID1,
                // ...). Names become column aliases inside single quotes, with any quote doubled
                // so a name cannot end the alias early.
                string _indicatorParam = "@IndicatorID" + _index++;
                _pl.addParameter(_indicatorParam, PublicFuction.CNullToStr(dr["IndicatorID"]));
                // For indicators A and B this appends one SUM for A and one for B, each followed
                // by a comma; each sum adds DistPercent, as money, only for rows of that
                // indicator.
                _sql += "SUM(CASE WHEN IndicatorID = " + _indicatorParam + " THEN CONVERT(money,DistPercent) ELSE 0 end) AS '" + PublicFuction.CNullToStr(dr["IndicatorName"]).Replace("'", "''") + "',";

            }
            // Drops the comma after the last column; this relies on the early return, which
            // guarantees at least one indicator was appended.
            _sql = _sql.Substring(0, _sql.Length - 1);
            // Grouping by user and medal type gives one row per person, with one column per
            // indicator.
            _sql += " FROM HR_Per_Customer_Commission com with(nolock) inner join HR_Per_Customer cus with(nolock) on com.PID = cus.ID WHERE cus.ContractID = @ContractID GROUP BY com.UserID,com.UserName,com.MedalType";
            _pl.addParameter("@ContractID", PublicFuction.CNullToStr(contractID));
            DataSource.Query(_sql, _pl, _dt);
            return _dt;
        }

        /// <summary>
        /// 根据ID查询销售指标
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public System.Data.DataTable QuerySalesByPID(string PID)
        {
            DataTable _dt = new DataTable();
            DataTable dt = new DataTable();
            dt = QuerySalesColumnByPID(PID);
            // Empty when the PID has no stored rows; an empty table without columns is then
            // returned.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return _dt;
            }
            string _sql = "SELECT UserID,UserName,MedalType,";
            ParameterList _pl = new ParameterList();
            int _index = 0;
            foreach (DataRow dr in dt.Rows)
            {
                string _indicatorParam = "@IndicatorID" + _index++;
                _pl.addParameter(_indicatorParam, PublicFuction.CNullToStr(dr["IndicatorID"]));
                // Same pivot as QuerySalesByContractID, but summing the stored Amount and with no
                // SalesCost column.
                _sql += "SUM(CASE WHEN IndicatorID = " + _indicatorParam + " THEN Amount ELSE 0 end) AS '" + PublicFuction.CNullToStr(dr["IndicatorName"]).Replace("'", "''") + "',";
                
            }
            // Removes the final comma; the early return ensures the loop wrote at least one
            // column.
            _sql = _sql.Substring(0, _sql.Length - 1);
            _sql += " FROM HR_Per_Grant_Sales  with(nolock) WHERE PID = @PID GROUP BY UserID,UserName,MedalType";
            _pl.addParameter("@PID", PublicFuction.CNullToStr(PID));
            DataSource.Query(_sql, _pl, _dt);
            return _dt;
        }

        public int Add(Hashtable ht)
        {
            ParameterList _pl = PublicFunction.Hashtable2PlNoTrans(ht);
            // Values from ht are added to the instance's inherited Parameters, which submit then
            // uses for the insert.
            Parameters.Parameters.Add(_pl.Parameters);
            int i = 0;
            i = this.submit(OperatorType.Add);
            return i;
        }

        public int Update(Hashtable ht)
        {
            ParameterList _pl = PublicFunction.Hashtable2PlNoTrans(ht);
            // Same parameter path as Add, submitted as OperatorType.Update.
            Parameters.Parameters.Add(_pl.Parameters);
            int i = 0;
            i = this.submit(OperatorType.Update);
            return i;
        }

        public int Delete(long ID)
        {
            // Soft delete: sets IsDelete to 1 and submits an update, so the row is kept.
            this.Parameters.addParameter("@IsDelete", "1");
            // ID is a long, so the condition text holds only its number.
            this.Parameters.addConditions("AND", "ID =" + PublicFuction.CNullToStr(ID));
            int i = 0;
            i = this.submit(OperatorType.Update);
            return i;
        }

    }
}
