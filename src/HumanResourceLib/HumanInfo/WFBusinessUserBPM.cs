/*
 * Stores and reads the link between a user's workflow task step and a task code in an external
 * process system, kept in WF_BusinessUserBPM, and lists external process types from
 * WF_Business2BPM. Add and Update send parameterized statements through DataSource.Execute and
 * return its ReturnCode. Any exception they hit becomes Code -999 with the exception message in
 * Summary. The read methods fill a DataTable through DataSource.Query or DataSource.RunProc, and
 * two of them append caller text after a fixed WHERE clause.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Ado;
using COSystemLib;
using COSystemLib.Base;
namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// Data-access class with no fields of its own, so each call builds its own SQL text and
    /// parameter list.
    /// </summary>
    public class WFBusinessUserBPM : BusinessBase
    {
        public WFBusinessUserBPM()
            : base("WF_BusinessUserBPM")
        {

        }
        /// <summary>
        /// 添加用户接收第三方任务信息
        /// </summary>
        /// <param name="BusinessCode">业务类型</param>
        /// <param name="ProcessName">流程名称</param>
        /// <param name="TaskID">任务编号</param>
        /// <param name="StepID">步骤编号</param>
        /// <param name="Status">状态</param>
        /// <param name="UserID">操作人</param>
        /// <param name="BusinessID">业务编号</param>
        /// <param name="ThirdTaskCode">第三方任务编号</param>
        /// <returns>影响行数，大于0表示成功</returns>
        public ReturnCode Add(string BusinessCode, string ProcessName, long TaskID, long StepID, int Status, long UserID, long BusinessID, long JobSeekerID, string ThirdTaskCode, string ThirdURL, string InstanceID = "")
        {
            ReturnCode result = new ReturnCode();
            // CreateTime comes from the database clock through GETDATE(), and CreateUserID comes
            // from SystemUsers.UserID, so the caller supplies neither.
            string cmdText = "INSERT INTO WF_BusinessUserBPM(BusinessCode,ProcessName,TaskID,StepID, Status,UserID,CreateTime,BusinessID,JobSeekerID,ThirdTaskCode,ThirdURL,InstanceID,CreateUserID) values (@BusinessCode,@ProcessName,@TaskID,@StepID,@Status,@UserID,GETDATE(), @BusinessID,@JobSeekerID,@ThirdTaskCode,@ThirdURL,@InstanceID,@CreateUserID)";
            try
            {
                ParameterList pl = new ParameterList();
                // BusinessCode arrives as a string but is bound as Int, so it has to be numeric
                // text such as "12".
                pl.addParameter("@BusinessCode", SqlDbType.Int, 0, BusinessCode);
                pl.addParameter("@ProcessName", SqlDbType.VarChar, 0, ProcessName);
                pl.addParameter("@TaskID", SqlDbType.BigInt, 0, TaskID);
                pl.addParameter("@StepID", SqlDbType.BigInt, 0, StepID);
                pl.addParameter("@Status", SqlDbType.Int, 0, Status);
                pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
                pl.addParameter("@BusinessID", SqlDbType.BigInt, 0, BusinessID);
                pl.addParameter("@JobSeekerID", SqlDbType.BigInt, 0, JobSeekerID);
                pl.addParameter("@ThirdTaskCode", SqlDbType.VarChar, 0, ThirdTaskCode);
                pl.addParameter("@ThirdURL", SqlDbType.VarChar, 0, ThirdURL);
                pl.addParameter("@InstanceID", SqlDbType.VarChar, 0, InstanceID);
                pl.addParameter("@CreateUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
                return DataSource.Execute(cmdText, pl);
            }
            catch (Exception e)
            {
                // Exceptions are reported instead of thrown: Summary gets the message and Code
                // -999 marks the failure.
                result.Summary = e.Message;
                result.Code = -999;
                return result;
            }
        }
        /// <summary>
        /// 更新用户接收第三方任务状态
        /// </summary>
        /// <param name="Status">状态</param>
        /// <param name="ThirdTaskCode">第三方任务编号</param>
        /// <returns>影响行数，大于0成功</returns>
        public ReturnCode Update(int Status, string ThirdTaskCode)
        {
            ReturnCode result = new ReturnCode();
            // Matches on ThirdTaskCode alone, so every row sharing that code gets the new Status,
            // and an unknown code changes no rows.
            string cmdText = "UPDATE WF_BusinessUserBPM SET Status=@Status WHERE ThirdTaskCode=@ThirdTaskCode";
            try
            {
                ParameterList pl = new ParameterList();
                pl.addParameter("@Status", SqlDbType.Int, 0, Status);
                pl.addParameter("@ThirdTaskCode", SqlDbType.VarChar, 0, ThirdTaskCode);
                return DataSource.Execute(cmdText, pl);
            }
            catch (Exception e)
            {
                result.Summary = e.Message;
                result.Code = -999;
                return result;
            }
        }
        /// <summary>
        /// 查询用户第三方BPM任务
        /// </summary>
        /// <param name="Condition">查询条件</param>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            // WHERE 1=1 lets Condition be appended directly, so it must start with a connector,
            // e.g. " AND Status=1". NOLOCK reads without waiting on locks and can return
            // uncommitted rows.
            string cmdText = "Select * FROM WF_BusinessUserBPM WITH(NOLOCK) WHERE 1=1";
            // A null Condition also passes this test, but concatenating null adds nothing, so null
            // and "" both return the whole table.
            if (Condition != "")
            {
                cmdText += Condition;
            }
            DataSource.Query(cmdText, null, dt);
            return dt;
        }
        /// <summary>
        /// 根据第三方编号查询任务信息
        /// </summary>
        /// <param name="ThirdTaskCode">第三方任务编号</param>
        public DataTable GetInfoByThirdTaskCode(string ThirdTaskCode)
        {
            DataTable dt = new DataTable();
            string cmdText = "Select * FROM WF_BusinessUserBPM WITH(NOLOCK) WHERE ThirdTaskCode=@ThirdTaskCode";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ThirdTaskCode", SqlDbType.VarChar, 0, ThirdTaskCode);
            DataSource.Query(cmdText, pl, dt);
            return dt;
        }
        /// <summary>
        /// Passes the hashtable's entries to the stored procedure as parameters and expects two
        /// result sets: the total count first, then the rows to return.
        /// </summary>
        public DataTable Query(Hashtable ht, out long totalCount)
        {
            DataSet ds = new DataSet();
            ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2PlNoTrans(ht);
            DataSource.RunProc("BPM_BusinessUserBPM_Query", pl, ds);

            // Takes the count from the first row and column of the first result set, and returns
            // the second result set as the data.
            totalCount = PublicFuction.CNullToInt(ds.Tables[0].Rows[0][0]);
            return ds.Tables[1];
        }
        /// <summary>
        /// 根据条件查询第三方系统对应的类型数据
        /// </summary>
        /// <param name="Condition">查询条件</param>
        public DataTable GetThirdTaskTypeList(string Condition)
        {
            DataTable dt = new DataTable();
            // BPMType>'' keeps rows whose BPMType is neither NULL nor empty, and DISTINCT
            // collapses repeated name and code pairs. Condition is appended as in Query, so it
            // also needs a leading AND.
            string cmdText = "select distinct BPMName,BPMBusinessCode from WF_Business2BPM where BPMType>''";
            if (Condition != "")
            {
                cmdText += Condition;
            }
            DataSource.Query(cmdText, null, dt);
            return dt;
        }
    }
}
