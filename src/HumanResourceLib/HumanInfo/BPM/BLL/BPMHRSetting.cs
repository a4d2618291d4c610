/*
 * Receives department-post headcount (编制) actions pushed from a BPM workflow and applies them on
 * the HR side, writing an EHR log entry for each outcome it handles. SyncDepPostFixNumber is the
 * entry point. It first runs VerifyFixNumberData against the entity and the TaskStatus stored in
 * the intermediate table, then branches on ActionCode. Request and approve actions go through
 * ControlFixNumberData, which writes the entity into the intermediate table. Approve and delete
 * then run the HR_BPM_InterfaceDPFixedNumber procedure. A failing step returns early with the
 * ResponseData built by Addlog; otherwise the caller gets the ResponseData of the last logged
 * step.
 */
using System;
using System.Web;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.Entity;
using HumanResourceLib.HumanInfo.BPM.DAL;
namespace HumanResourceLib.HumanInfo.BPM.BLL
{
    /// <summary>
    /// BPM流程－人力资源系统设置
    /// </summary>
    public class BPMHRSetting
    {
        #region 添加BPM人力系统设置操作日志
        /// <summary>
        /// 添加BPM人力系统设置操作日志
        /// </summary>
        /// <param name="code">操作成功状态</param>
        /// <param name="Summary">日志说明</param>
        /// <param name="NWErrMsg">错误消息</param>
        /// <param name="BusinessID">业务ID</param>
        /// <param name="TypeName">日志名称</param>
        /// <param name="TaskCode">流程实例ID</param>
        /// <returns></returns>
        public ResponseData Addlog(string code, string Summary, string NWErrMsg,string BusinessID,string TypeName, string TaskCode)
        {
            // Writes the log entry whatever the code is, then wraps the caller's code and error
            // text in a new ResponseData. In this class "1000" marks success and "-1000" marks
            // failure. The fixed second argument is passed through unchanged.
            ResponseData respdata = new ResponseData();
            SystemEHRLog ehrlog = new SystemEHRLog();
            ehrlog.addByBPM(Summary, "10400512", BusinessID, TypeName, TaskCode);
            respdata.NWRespCode = code;
            respdata.NWErrMsg = NWErrMsg;
            return respdata;
        }
        #endregion

        #region 同步设置部门岗位编制

        /// <summary>
        /// 同步设置部门岗位编制
        /// ActionCode=0同意request
        /// ActionCode=1编制流程发起request
        /// ActionCode=2同意，通过
        /// ActionCode=3拒绝,不通过
        /// ActionCode=4参照主流程删除子流程,通过
        /// </summary>
        /// <param name="OpUserID">操作人</param>
        /// <param name="dpFixedNumber">流程内容</param>
        /// <returns></returns>
        public ResponseData SyncDepPostFixNumber(DepPostFixNumberE dpFixedNumber, Int64 OpUserID)
        {
            // Starts empty and is replaced by an Addlog result in every case below. An ActionCode
            // outside 0–4 can still pass validation, for example with a stored status of 1. It
            // then matches no case, and this empty object is returned with no log written.
            ResponseData respdata = new ResponseData();
            //验证传值的合法性
            if (!VerifyFixNumberData(dpFixedNumber, ref respdata))
                return respdata;
            // Validation has already rejected tasks stored as deleted (4) or rejected (3). It has
            // also rejected tasks stored as passed (2), unless the action is a delete.
            switch (dpFixedNumber.ActionCode)
            {
                #region 申请
                case 0://同意request
                case 1:
                    // On failure the ResponseData from ControlFixNumberData is returned as is, and
                    // no workflow or status change is made.
                    if (ControlFixNumberData(OpUserID, dpFixedNumber, ref respdata))
                    {
                        // The branch depends on whether a workflow-user row exists for this
                        // TaskCode. No row means a first submission; one or more rows means the
                        // request is being changed.
                        DataTable dt =new WFBusinessUserBPM().GetInfoByThirdTaskCode(dpFixedNumber.TaskCode);
                        string summary = string.Empty;
                        if (dt.Rows.Count == 0)
                        {
                            // Only ActionCode 1 creates the workflow-user row, with 0 in the fifth
                            // argument. ActionCode 0 with no row only logs that the request
                            // started.
                            if (dpFixedNumber.ActionCode == 1)
                            {
                                summary = dpFixedNumber.DepartmentName + "设置部门岗位编制";
                                new WFBusinessUserBPM().Add("10350076", summary, 0, 0, 0, OpUserID, OpUserID, 0, dpFixedNumber.TaskCode, null, dpFixedNumber.InstanceID);
                                summary = "同步设置部门岗位编制申请成功！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                                respdata = Addlog("1000", summary, "", dpFixedNumber.DepartmentID,"DepartmentID", dpFixedNumber.TaskCode);
                            }
                            else
                            {
                                summary = "同步设置部门岗位编制申请开始！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                                respdata = Addlog("1000", summary, "", dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                            }
                        }
                        else
                        {
                            summary = "同步设置部门岗位编制申请修改！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                            respdata = Addlog("1000", summary, "", dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                        }
                        // Runs after logging for both new and changed requests, so the
                        // intermediate-table row records the latest action.
                        new BPMHRSettingInfo().UpdateBPMDepPostFixedNumberActionCode(dpFixedNumber.TaskCode,dpFixedNumber.ActionCode);
                    }
                    else
                    {
                        return respdata;
                    }
                    break;
                #endregion
                #region 审核
                case 2:
                    // Approval stores the entity it carries in the intermediate table before the
                    // procedure is called with only TaskCode and user ID.
                    if (ControlFixNumberData(OpUserID, dpFixedNumber, ref respdata))
                    {
                        ParameterList pl = new ParameterList();
                        pl.addParameter("@TaskCode", SqlDbType.VarChar, 50, dpFixedNumber.TaskCode);
                        pl.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceDPFixedNumber", pl);
                        // A positive Code is success. On zero or negative, the procedure's message
                        // is logged and the method returns before the action code or the
                        // workflow-user row is touched.
                        if (rc.Code > 0)
                        {
                            new BPMHRSettingInfo().UpdateBPMDepPostFixedNumberActionCode(dpFixedNumber.TaskCode, dpFixedNumber.ActionCode);
                            string summary = "同步设置部门岗位编制审核成功！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                            respdata = Addlog("1000", summary, "", dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode); 
                        }
                        else
                        {
                            string summary = "同步设置部门岗位编制失败！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                            respdata = Addlog("-1000", summary,rc.Message, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                            return respdata;
                        }
                        // After a successful approval, the workflow-user row is created if it is
                        // missing, for example when only ActionCode 0 was sent earlier. Otherwise
                        // the existing row is updated with 1 for this TaskCode.
                        DataTable dt = new WFBusinessUserBPM().GetInfoByThirdTaskCode(dpFixedNumber.TaskCode);
                        if (dt.Rows.Count == 0)
                        {
                            string summary = dpFixedNumber.BPMType + ":" + dpFixedNumber.DepartmentName + "的" + dpFixedNumber.PostName + "设置编制";
                            // Unlike the request branch, this row gets 1 in the fifth argument and
                            // the department ID, converted by CNullToInt64, in place of the second
                            // user ID.
                            new WFBusinessUserBPM().Add("10350076", summary, 0, 0, 1,OpUserID, PublicFuction.CNullToInt64(dpFixedNumber.DepartmentID),0, dpFixedNumber.TaskCode, null, dpFixedNumber.InstanceID);
                        }
                        else
                        {
                            new WFBusinessUserBPM().Update(1, dpFixedNumber.TaskCode);
                        }

                    }
                    else
                    {
                        return respdata;
                    }
                    break;
                #endregion
                #region 拒绝
                // Reject skips ControlFixNumberData and the procedure. Validation has already
                // required a stored status of at least 1 that is not 2, 3 or 4.
                case 3://拒绝
                      new BPMHRSettingInfo().UpdateBPMDepPostFixedNumberActionCode(dpFixedNumber.TaskCode, dpFixedNumber.ActionCode);
                      new WFBusinessUserBPM().Update(1,dpFixedNumber.TaskCode);
                        string summary2 = "同步设置部门岗位编制拒绝成功！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                        respdata = Addlog("1000", summary2, "", dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                  break;
                #endregion 
                #region 删除流程
                case 4://参照主流程删除子流程,通过
                    // Uses the same procedure as approval, with @Reject set to 1. Validation lets
                    // this through even when the stored status is 2.
                    ParameterList pl2 = new ParameterList();
                    pl2.addParameter("@TaskCode", SqlDbType.VarChar, 50, dpFixedNumber.TaskCode);
                    pl2.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    pl2.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                    ReturnCode rc2 = DataSource.RunProc("HR_BPM_InterfaceDPFixedNumber", pl2);
                    // On failure the error is logged and handed back through the final return,
                    // with no action-code or workflow-user update.
                    if (rc2.Code > 0)
                    {
                        new BPMHRSettingInfo().UpdateBPMDepPostFixedNumberActionCode(dpFixedNumber.TaskCode, dpFixedNumber.ActionCode);
                        new WFBusinessUserBPM().Update(1, dpFixedNumber.TaskCode);
                        string summary = "同步设置部门岗位编制删除成功！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                        respdata = Addlog("1000", summary, "", dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                    }
                    else
                    {
                        string summary = "同步设置部门岗位编制删除失败！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                        respdata = Addlog("-1000", summary, rc2.Message, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                    }
                 break;
               #endregion
            }
            return respdata;
        }
        #endregion
        #region 验证部门岗位编制是否合法
        /// <summary>
        /// 验证部门岗位编制是否合法 TaskCode,DepartmentID,PostID,
        /// </summary>
        /// <param name="dpFixedNumber"></param>
        /// <returns></returns>
        private bool VerifyFixNumberData(DepPostFixNumberE dpFixedNumber,ref ResponseData rdata)
        {
            // Checks run in a fixed order and stop at the first failure, which sets rdata through
            // Addlog and returns false. The TaskCode check must come first because the lookup
            // below calls Replace on TaskCode.
            string logSummary = string.Empty;
            string logMsg = string.Empty;
            if (string.IsNullOrEmpty(dpFixedNumber.TaskCode))
            {
                logSummary = "同步设置部门岗位编制操作失败，流程Code不能为空！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                logMsg = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                return false;
            }
            // A result of 0 fails the check; the log message describes this as an empty or zero
            // department ID.
            if (PublicFuction.CNullToInt64(dpFixedNumber.DepartmentID) == 0)
            {
                logSummary = "同步设置部门岗位编制失败，部门ID为空或者0！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                logMsg = "设置部门岗位编制失败,部门ID为空或者0！";
                rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID",dpFixedNumber.TaskCode);
                return false;
            }
            if (PublicFuction.CNullToInt64(dpFixedNumber.PostID) == 0)
            {
                logSummary = "同步设置部门岗位编制失败，岗位ID为空或者0！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                logMsg = "设置部门岗位编制失败,岗位ID为空或者0！";
                // This failure is logged against PostID, not DepartmentID, so the log's business
                // ID is the post.
                rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.PostID, "PostID", dpFixedNumber.TaskCode);
                return false;
            }
            // -1 marks that no intermediate-table row exists. Doubling single quotes keeps a quote
            // inside TaskCode from ending the SQL string literal.
            int taskStatus = -1;
            DataTable dt = new BPMHRSettingInfo().GetBPMDepPostFixedNumber(" And TaskCode='" + dpFixedNumber.TaskCode.Replace("'", "''") + "'");
            if (dt != null && dt.Rows.Count > 0)
                taskStatus = int.Parse(dt.Rows[0]["TaskStatus"].ToString());
            if (taskStatus == 4)
            {
                logSummary = "同步设置部门岗位编制失败" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                logMsg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                return false;
            }
            if (taskStatus == 3)
            {
                logSummary = "同步设置部门岗位编制失败" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                logMsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                return false;
            }
            // A passed task still accepts ActionCode 4; every other action on it fails here.
            if (taskStatus == 2)
            {
                if (dpFixedNumber.ActionCode  != 4)
                {
                    logSummary = "同步设置部门岗位编制失败" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                    logMsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                    return false;
                }
            }
            // Actions above 2 need an existing row with status of at least 1. For example,
            // ActionCode 3 with no row gives taskStatus -1 and fails here. ActionCode 0–2 is
            // allowed with no row because the request path creates it.
            if (dpFixedNumber.ActionCode > 2 && taskStatus < 1)
            {
                logSummary = "同步设置部门岗位编制失败" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                logMsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                return false;
            }
            switch (dpFixedNumber.ActionCode)
            { 
                case 0://同意request
                case 1://编制流程发起request
                case 2://同意，通过
                    // Request and approve actions must name the BPM source.
                    if (string.IsNullOrEmpty(dpFixedNumber.BPMType))
                    {
                        logSummary="同步设置部门岗位编制失败"+ PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                        logMsg="设置部门岗位编制失败,流程来源不能为空！";
                        rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                        return false;
                    }
                    if (!string.IsNullOrEmpty(dpFixedNumber.Remark))
                    {
                        // The limit is 800 bytes of the trimmed remark in the system default
                        // encoding, so the allowed character count depends on that encoding. For
                        // example, 400 characters of two bytes each total exactly 800 and pass,
                        // while one more such character fails.
                        if (System.Text.Encoding.Default.GetByteCount(dpFixedNumber.Remark.Trim()) > 800)
                        {
                            logSummary = "同步设置部门岗位编制失败，备注内容过长！！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                            logMsg = "设置部门岗位编制,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", logSummary, logMsg, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                            return false;
                        }
                    }
                    break;
                // Reject and delete carry no source or remark checks, and any other ActionCode
                // reaches the final true.
                case 3://拒绝
                    break;
                case 4://参照主流程删除子流程,通过
                    break;
            }
            return true;
        }
        #endregion
        #region 控制部门岗位编制
        /// <summary>
        /// 控制部门岗位编制
        /// </summary>
        /// <param name="OpUserID"></param>
        /// <param name="dpFixedNumber"></param>
        /// <param name="rdata">输出错误消息，log</param>
        /// <returns></returns>
        private bool ControlFixNumberData(Int64 OpUserID,DepPostFixNumberE dpFixedNumber, ref ResponseData rdata)
        {
          
            // Stores the entity through AddBPMDepPostFixedNumber, and a positive Code counts as
            // success. Either way a log entry is written and rdata replaced. On success the
            // caller's next Addlog call overwrites this ResponseData, so only the failure result
            // reaches the caller directly.
            BPMHRSettingInfo bpminfo = new BPMHRSettingInfo();
            ReturnCode rc = bpminfo.AddBPMDepPostFixedNumber(OpUserID, dpFixedNumber);
            if (rc.Code > 0)
            {
                string summary = "同步设置部门岗位编制插入中间表成功！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                rdata = Addlog("1000", summary, "同步设置部门岗位编制,插入中间表成功", dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                return true;
            }
            else
            {
                string summary = "同步设置部门岗位编制插入中间表失败！" + PublicFunction.Entity2Json<DepPostFixNumberE>(dpFixedNumber);
                rdata = Addlog("-1000", summary, "失败原因:" + rc.Message, dpFixedNumber.DepartmentID, "DepartmentID", dpFixedNumber.TaskCode);
                return false;
            }
        }
        #endregion
    }
}
