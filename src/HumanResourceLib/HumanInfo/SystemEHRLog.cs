/*
 * Writes entries to System_EHR_OperationLog with the current user and that user's host address.
 * add inserts directly and returns the outcome, turning exceptions into Code -999. addByBPM also
 * carries a task code, hands the entry to the Proc_Insert_System_EHR_OperationLog procedure
 * through RunProcAsync and returns nothing.
 */
using System;
using COSystemLib;
using COSystemLib.Ado;
using System.Data;
using COSystemLib.Base;
namespace HumanResourceLib.HumanInfo
{
    public class SystemEHRLog : BusinessBase
    {
        
        public SystemEHRLog()
            : base("System_EHR_OperationLog")
        { }


        /// <summary>
        /// 增加一条记录，操作人为当前操作人
        /// </summary>
        /// <param name="summary">摘要</param>
        /// <param name="TypeID">操作类型</param>
        /// <param name="BusinessID">操作的对象编号</param>
        /// <returns></returns>
        public ReturnCode add(string summary, string TypeID, string BusinessID, string TypeIDName)
        {
            ReturnCode ret = new ReturnCode();
            // CreateTime comes from the database clock through getdate(), not from the application
            // server.
            string strSql = "Insert Into System_EHR_OperationLog ( UserID ,Summary ,CreateTime ,TypeID ,IP ,BusinessID ,TypeIDName) values (@UserID,@Summary,getdate(),@TypeID,@IP,@BusinessID,@TypeIDName)"; 
            try
            {
                ParameterList prams = new ParameterList();
                prams.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);
                prams.addParameter("@IP", System.Data.SqlDbType.VarChar, 0, SystemUsers.UserHostAddress);
                prams.addParameter("@Summary", System.Data.SqlDbType.VarChar, 0, summary);
                prams.addParameter("@TypeID", System.Data.SqlDbType.VarChar, 0, TypeID);
                prams.addParameter("@BusinessID", System.Data.SqlDbType.VarChar, 0, BusinessID);
                prams.addParameter("@TypeIDName", System.Data.SqlDbType.VarChar, 0, TypeIDName);
                return DataSource.Execute(strSql, prams);
            }
            catch(Exception ex)
            {
                // Exceptions from building the parameters or executing become Code -999 with the
                // exception message, so callers check Code instead of catching.
                ret.Summary = ex.Message;
                ret.Code = -999;
                return ret;
            }
            
        }

        public void addByBPM(string summary, string TypeID, string BusinessID, string TypeIDName,string TaskCode)
        {
            try
            {
                ParameterList prams = new ParameterList();
                prams.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);
                prams.addParameter("@IP", System.Data.SqlDbType.VarChar, 0, SystemUsers.UserHostAddress);
                prams.addParameter("@Summary", System.Data.SqlDbType.VarChar, 0, summary);
                prams.addParameter("@TypeID", System.Data.SqlDbType.VarChar, 0, TypeID);
                prams.addParameter("@BusinessID", System.Data.SqlDbType.VarChar, 0, BusinessID);
                prams.addParameter("@TypeIDName", System.Data.SqlDbType.VarChar, 0, TypeIDName);
                prams.addParameter("@TaskCode", System.Data.SqlDbType.VarChar, 0, TaskCode);
                // The result of RunProcAsync is not inspected, and any exception raised inside the
                // try is discarded by the empty catch, so the caller learns nothing about the
                // outcome.
                DataSource.RunProcAsync("Proc_Insert_System_EHR_OperationLog", prams);
            }
            catch { }
        }
    }
}
