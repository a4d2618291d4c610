/*
 * Manages cost rows linked to a work company and runs two cost reports. add and delete put values
 * or a condition into the inherited Parameters and call submit. findByWorkCompanyID binds its ID
 * to its own ParameterList. The two report methods bind only the filters that are set, call a
 * stored procedure through DataSource.RunProc, and return the table even when the call fails.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;


namespace HumanResourceLib.Company
{
    public class WorkCompanyCost : BusinessBase
    {
        public WorkCompanyCost()
            : base("HR_WorkCompanyCost")
        {

        }

        /// <summary>
        /// 增加公司费用
        /// </summary>
        /// <param name="workCompanyID"></param>
        /// <param name="costType"></param>
        /// <param name="cost"></param>
        /// <returns></returns>
        public int add(string workCompanyID, string costType, string cost)
        {
            Parameters.addParameter("@workCompanyID", workCompanyID);
            Parameters.addParameter("@costType", costType);
            Parameters.addParameter("@cost", cost);

            return submit(OperatorType.Insert, LoggerType.Activity);
        }

        public int delete(string workCompanyID)
        {
            // The company ID is matched as quoted text, with any single quotes doubled so the
            // value stays inside the literal. A null workCompanyID throws before any condition is
            // added.
            Parameters.addConditions("AND", "workCompanyID='" + workCompanyID.Replace("'", "''") + "'");
            return submit(OperatorType.Delete, LoggerType.Activity);
        }

        /// <summary>
        /// 根据公司ID查找公司费用
        /// </summary>
        /// <param name="workCompanyID"></param>
        /// <returns></returns>
        public DataTable findByWorkCompanyID(string workCompanyID)
        {
            string sql = " select * From HR_WorkCompanyCost where workCompanyID=@workCompanyID\n";
            ParameterList Pm = new ParameterList();
            // This lookup binds the ID as a VarChar(20) parameter, while delete builds it into the
            // condition text.
            Pm.addParameter("@workCompanyID", SqlDbType.VarChar, 20, workCompanyID);
            DataTable dt = new DataTable();
            DataSource.Query(sql, Pm, dt);

            return dt;
        }
        /// <summary>
        /// 查询员工公司费用明细
        /// </summary>
        /// <param name="departmentId"></param>
        /// <param name="userType"></param>
        /// <param name="workType"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <param name="limitDay"></param>
        /// <returns></returns>
        public DataTable queryWorkCompanyCostDetail(string departmentId, string userType,string workType, string beginTime, string endTime, string limitDay)
        {
            DataTable dt = new DataTable();

            try
            {
                ParameterList Pm = new ParameterList();
                // A filter that is null or "0" is left off the parameter list completely, so the
                // procedure gets no value for it.
                if (departmentId != null && !departmentId.Equals("0")) Pm.addParameter("@departmentID", SqlDbType.VarChar, 16, departmentId);
                if (userType != null && !userType.Equals("0")) Pm.addParameter("@userType", SqlDbType.VarChar, 20, userType);
                if (workType != null && !workType.Equals("0")) Pm.addParameter("@workType", SqlDbType.VarChar, 20, workType);
                // The month bounds are bound as six-character strings. limitDay is bound as Int,
                // so it must convert to an integer.
                Pm.addParameter("@beginMonth", SqlDbType.VarChar, 6, beginTime);
                Pm.addParameter("@endMonth", SqlDbType.VarChar, 6, endTime);
                Pm.addParameter("@limitDay", SqlDbType.Int, 0, limitDay);

                DataSource.RunProc("[HumanResource_WorkCompany_CostQuery]", Pm, dt);
                // The parameters are cleared only after RunProc returns normally. When an
                // exception is thrown, this step is skipped along with the rest of the try block.
                Pm.clareParameters();
            }
            catch
            {

            }
            // Every exception is swallowed, so the caller sees a failed call and an empty result
            // the same way: both return the table as it stands.
            return dt;
        }
        /// <summary>
        /// 查询员工公司费用统计
        /// </summary>
        /// <param name="workCompanyId"></param>
        /// <param name="departmentId"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <param name="limitDay"></param>
        /// <returns></returns>
        public DataTable queryWorkCompanyCostStatistics(string workCompanyId, string departmentId, string beginTime, string endTime, string limitDay)
        {
            DataTable dt = new DataTable();

            try
            {
                ParameterList Pm = new ParameterList();
                // Uses the same null-or-"0" rule as the detail query, applied here to the
                // department and the company.
                if (departmentId != null && !departmentId.Equals("0")) Pm.addParameter("@departmentID", SqlDbType.VarChar, 16, departmentId);
                if (workCompanyId != null && !workCompanyId.Equals("0")) Pm.addParameter("@workCompanyId", SqlDbType.VarChar, 20, workCompanyId);
                Pm.addParameter("@beginMonth", SqlDbType.VarChar, 6, beginTime);
                Pm.addParameter("@endMonth", SqlDbType.VarChar, 6, endTime);
                Pm.addParameter("@limitDay", SqlDbType.Int, 0, limitDay);

                // limitDay is bound as Int here too. An exception thrown while binding it or while
                // running the procedure falls into the empty catch below.
                DataSource.RunProc("[HumanResource_WorkCompany_CostStatistics]", Pm, dt);
                Pm.clareParameters();
            }
            catch
            {

            }
            return dt;
        }
    }
}
