/*
 * Receives salary-review and salary-base-setting workflow events from a BPM process and mirrors
 * them into local tables. Each public Sync method first runs its Verify method, which fills the
 * ResponseData and returns false on any rejection. It then branches on ActionCode. For codes 0 to
 * 2 a Control method inserts the event into an intermediate table before anything else runs, while
 * the other codes update status or call a stored procedure directly. Workflow-task rows are
 * created or updated through WFBusinessUserBPM, keyed by TaskCode. Every outcome goes through
 * Addlog, so the response returned is the one built by the last Addlog call on that path.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.DAL;
using HumanResourceLib.HumanInfo.BPM.Entity;
using HumanResourceLib.Salary;

namespace HumanResourceLib.HumanInfo.BPM.BLL
{
    /// <summary>
    /// Has no fields, and every method creates fresh helper objects, so an instance carries no
    /// state between calls.
    /// </summary>
    public class BPMSalary
    {
        /// <summary>
        /// 写BPM日志信息
        /// </summary>
        public ResponseData Addlog(string code, string Summary, string NWErrMsg, string BusinessID, string TypeName, string TaskCode)
        {
            // Summary and the record identifiers go only to the log, while the response carries
            // just code and NWErrMsg. Callers use "1000" on success paths and "-1000" on failures.
            var rdata = new ResponseData();
            // The log is written before the response is built, so every caller's outcome is
            // persisted even when the response is later overwritten by another Addlog call.
            new SystemEHRLog().addByBPM(Summary, "10400513", BusinessID, TypeName, TaskCode);

            rdata.NWRespCode = code;
            rdata.NWErrMsg = NWErrMsg;
            return rdata;
        }

        #region  薪酬审核操作接口 /HR/Salary/SalaryAction

        /// <summary>
        /// 同步薪酬审核表数据
        /// </summary>
        /// <param name="SCACE"></param>
        /// <param name="OpUserID"></param>
        /// <returns></returns>
        public ResponseData SyncSalaryAction(SalaryActionE SCACE, long OpUserID)
        {
            var rdata = new ResponseData();
            // On failure, rdata already holds the failure code and message set by
            // VerifySalaryActionData, so it is returned as is.
            if (!VerifySalaryActionData(SCACE, ref rdata)) //SCACE数据检查
                return rdata;

            // An ActionCode not listed here passes through untouched and returns the empty
            // ResponseData created above, because a passing verification never sets rdata.
            switch (SCACE.ActionCode)
            {
                case 0: //申请新建
                case 1: //申请修改
                    // The intermediate-table insert must succeed before any task or status change.
                    // On failure, rdata already carries the insert error and the method returns at
                    // once.
                    if (ControlSalaryActionData(OpUserID, SCACE, ref rdata))//数据插入中间表
                    {
                        // A row in the task table for this TaskCode means an earlier application
                        // already registered the workflow task.
                        var dtTask = new WFBusinessUserBPM().GetInfoByThirdTaskCode(SCACE.TaskCode);
                        if (dtTask.Rows.Count == 0) // 不存在
                        {
                            // Only a modify application (1) creates the task row when none exists.
                            // A new application (0) is only logged here.
                            if (SCACE.ActionCode == 1) // 申请修改插入调用状态
                            {
                                var title = SCACE.Title + "薪酬审批";
                                // The fifth argument is 0 on this application path, while the
                                // approval path passes 1 and later updates call Update(1, ...).
                                // CAID is converted to Int64 for the business-id slot.
                                new WFBusinessUserBPM().Add("1015", title, 0, 0, 0,
                                                            SCACE.CreateUserID, PublicFuction.CNullToInt64(SCACE.CAID), 0, SCACE.TaskCode, null, SCACE.InstanceID);

                                // Runs only when a modify application creates the task row, and is
                                // keyed by TaskCode.
                                new BPMSalaryInfo().UpdateSalaryAccountTask(SCACE.TaskCode);

                                var succ = string.Format("同步薪酬审核信息申请成功！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                                rdata = Addlog("1000", succ, "", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                            }
                            else
                            {
                                var succ = string.Format("同步薪酬审核信息申请开始！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                                rdata = Addlog("1000", succ, "", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                            }
                            // Runs for both 0 and 1 whenever no task row existed yet. FlowStatus
                            // "1" leaves TaskID untouched, unlike "0" and "-1".
                            SetSalaryCheckFlowStatus(SCACE.CAID, "1");
                        }
                        else
                        {
                            // A repeated application for an existing task is only logged;
                            // FlowStatus and the task row are left as they are.
                            var succ = string.Format("同步薪酬审核信息申请修改！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                            rdata = Addlog("1000", succ, "", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                        }
                        // Records the incoming ActionCode against TaskCode after either branch. It
                        // runs after Addlog, so it does not affect the returned response.
                        new BPMSalaryInfo().UpdateBPMSalaryAccountCheckActionCode(SCACE.TaskCode, SCACE.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    break;
                case 2: //审核通过
                    if (ControlSalaryActionData(OpUserID, SCACE, ref rdata))//数据插入中间表
                    {
                        // The same stored procedure is used for deletion below, where an extra
                        // @Reject flag tells the two uses apart.
                        var param = new ParameterList();
                        param.addParameter("@TaskCode", SqlDbType.VarChar, 50, SCACE.TaskCode);
                        // The Int64 operator id is bound as a VarChar parameter.
                        param.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                        ReturnCode rCode = DataSource.RunProc("HR_BPM_InterfaceSalaryAction", param);
                        // A positive Code counts as success, matching the check used on the
                        // AddBPMSalaryAction result.
                        if (rCode.Code > 0)
                        {
                            new BPMSalaryInfo().UpdateBPMSalaryAccountCheckActionCode(SCACE.TaskCode, SCACE.ActionCode);

                            var succ = string.Format("同步薪酬审核信息审核成功！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                            rdata = Addlog("1000", succ, "", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                        }
                        else
                        {
                            var fai = string.Format("同步薪酬审核信息失败！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                            rdata = Addlog("-1000", fai, rCode.Message, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                            // An early return skips the task-table update below, so a failed
                            // procedure call leaves the workflow task as it was.
                            return rdata;
                        }
                        //调用状态
                        var dtTask = new WFBusinessUserBPM().GetInfoByThirdTaskCode(SCACE.TaskCode);
                        // If no application registered a task (for example, an approval arriving
                        // with no prior 0 or 1), the task row is created here already in state 1,
                        // with BPMType prefixed to the title.
                        if (dtTask.Rows.Count == 0) // 不存在
                        {
                            var title = SCACE.BPMType + ":" + SCACE.Title + "薪酬审批";
                            new WFBusinessUserBPM().Add("1015", title, 0, 0, 1,
                                                        SCACE.CreateUserID, PublicFuction.CNullToInt64(SCACE.CAID), 0, SCACE.TaskCode, null, SCACE.InstanceID);
                        }
                        else
                        {
                            // This branch never calls SetSalaryCheckFlowStatus, so FlowStatus is
                            // not set to "1" here.
                            new WFBusinessUserBPM().Update(1, SCACE.TaskCode);
                        }
                    }
                    else
                    {
                        return rdata;
                    }
                    break;
                case 3: //审核不通过
                    // Rejection skips the intermediate-table insert. It only records status 3,
                    // moves the task row to state 1, and resets the account.
                    new BPMSalaryInfo().UpdateBPMSalaryAccountCheckActionCode(SCACE.TaskCode, SCACE.ActionCode);
                    new WFBusinessUserBPM().Update(1, SCACE.TaskCode);
                    // "-1" also clears TaskID on the HR_CompanyAccount row.
                    SetSalaryCheckFlowStatus(SCACE.CAID, "-1");

                    var rej = string.Format("同步薪酬审核信息拒绝成功！{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                    rdata = Addlog("1000", rej, "", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                    break;
                case 4: //审批删除薪酬审核，调用接口
                    var DelParam = new ParameterList();
                    DelParam.addParameter("@TaskCode", SqlDbType.VarChar, 50, SCACE.TaskCode);
                    // @Reject = 1 switches the shared procedure into its delete/reject mode. The
                    // other two parameters match the approval call.
                    DelParam.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    DelParam.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                    ReturnCode DelCode = DataSource.RunProc("HR_BPM_InterfaceSalaryAction", DelParam);
                    // Status and task rows are updated only when the procedure reports success. On
                    // failure both stay as they were, and the procedure's message is returned in
                    // NWErrMsg.
                    if (DelCode.Code > 0)
                    {
                        new BPMSalaryInfo().UpdateBPMSalaryAccountCheckActionCode(SCACE.TaskCode, SCACE.ActionCode);
                        new WFBusinessUserBPM().Update(1, SCACE.TaskCode);

                        var succ = string.Format("同步薪酬审核信息删除成功！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                        rdata = Addlog("1000", succ, "", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                    }
                    else
                    {
                        var fai = string.Format("同步薪酬审核信息删除失败！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                        rdata = Addlog("-1000", fai, DelCode.Message, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                    }
                    break;
                case 5: //审批中的撤销操作，重置flag状态
                    // A withdrawal only resets FlowStatus to "0", which also clears TaskID.
                    // Nothing is logged, and the empty ResponseData from the start is returned.
                    SetSalaryCheckFlowStatus(SCACE.CAID, "0");
                    break;
            }
            return rdata;
        }

        /// <summary>
        /// SalaryActionE类型，必填字段验证
        /// </summary>
        /// <param name="SCACE">SalaryActionE对象</param>
        /// <param name="rdata">关键信息返回ESB后台</param>
        /// <returns>bool</returns>
        private bool VerifySalaryActionData(SalaryActionE SCACE, ref ResponseData rdata)
        {
            #region ** 必填项验证 **
            string succ;
            string fai;
            // TaskCode is checked first because every later log and lookup is keyed by it. CAID
            // may still be null here, hence the ?? "".
            if (string.IsNullOrEmpty(SCACE.TaskCode))
            {
                succ = string.Format("同步员工薪酬审核信息操作失败，流程Code不能为空！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID ?? "", "CAID", SCACE.TaskCode);
                return false;
            }
            if (string.IsNullOrEmpty(SCACE.CAID))
            {
                succ = string.Format("同步员工薪酬审核信息操作失败，CAID不能为空！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "操作失败,CAID不能为空！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID ?? "", "CAID", SCACE.TaskCode);
                return false;
            }
            // CAID is converted to Int64 before it is appended to the filter. A CAID with no
            // matching company-account row is rejected.
            var dtSalary = new CompanyAccount().Query(" And A.ID=" + PublicFuction.CNullToInt64(SCACE.CAID));
            if (dtSalary == null || dtSalary.Rows.Count == 0)
            {
                succ = string.Format("同步员工薪酬审核信息操作失败，CAID不存在！json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "操作失败,CAID不存在！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                return false;
            }
            // Rejects a replay in which the same InstanceID was already stored with the same
            // TaskStatus. For example, a second approval (2) for an instance already stored with
            // status 2 fails. ActionCode 0 skips this check.
            if (!string.IsNullOrEmpty(SCACE.InstanceID) && SCACE.ActionCode > 0)
            {
                var dtSalaryAction = new BPMSalaryInfo().GetBPMSalaryAction(" And TaskStatus = " + SCACE.ActionCode + " And InstanceID='" + SCACE.InstanceID.Replace("'", "''") + "'");
                if (dtSalaryAction != null && dtSalaryAction.Rows.Count > 0)
                {
                    succ = string.Format("同步员工薪酬审核信息操作失败，流程InstanceID重复！{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                    fai = "操作失败,流程InstanceID重复！";
                    rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                    return false;
                }
            }
            //检查TaskCode的ActionCode属性状态（防止已经审批完后，继续操作的情况【并且是最新一条数据】）
            int iActionCode = -1;
            // Only Rows[0] is read, so this state check depends on the row order that
            // GetBPMSalaryAction returns. iActionCode stays -1 when TaskCode has no rows.
            DataTable dtBpmSalary = new BPMSalaryInfo().GetBPMSalaryAction(" And TaskCode='" + SCACE.TaskCode.Replace("'", "''") + "'");
            if (dtBpmSalary != null && dtBpmSalary.Rows.Count > 0)
                iActionCode = int.Parse(dtBpmSalary.Rows[0]["TaskStatus"].ToString());
            // Statuses 4 (deleted) and 3 (rejected) are terminal: no further action of any code is
            // accepted for the TaskCode.
            if (iActionCode == 4)
            {
                succ = string.Format("同步薪酬审核信息失败,json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                return false;
            }
            if (iActionCode == 3)
            {
                succ = string.Format("同步薪酬审核信息失败,json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                return false;
            }
            // After approval (2), only a delete (4) may follow. For example, stored 2 with
            // incoming 3 is rejected, while stored 2 with incoming 4 passes.
            if (iActionCode == 2 && SCACE.ActionCode != 4)
            {
                succ = string.Format("同步薪酬审核信息失败,json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "流程已经通过，不能再操作！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                return false;
            }
            // Actions 3, 4 and 5 need a stored status of at least 1. For example, stored 0 or no
            // row (-1) with incoming 3 is rejected, while incoming 2 with no row passes.
            if (SCACE.ActionCode > 2 && iActionCode < 1)
            {
                succ = string.Format("同步薪酬审核信息失败,json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                fai = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                return false;
            }
            // BPMType is required only for 0, 1 and 2. Rejection, deletion and withdrawal may omit
            // it.
            switch (SCACE.ActionCode)
            {
                case 0: //申请新建
                case 1: //申请修改
                case 2: //审核通过
                    if (string.IsNullOrEmpty(SCACE.BPMType))
                    {
                        succ = string.Format("同步薪酬审核信息失败,json:{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                        fai = "薪酬审核失败,流程来源不能为空！";
                        rdata = Addlog("-1000", succ, fai, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                        return false;
                    }
                    break;
                case 3: //审核不通过
                    break;
                case 4: //审批删除
                    break;
            }
            #endregion
            // Success leaves rdata untouched, so the caller's switch decides the response.
            return true;
        }

        /// <summary>
        /// 薪酬审核表(HR_BPM_InterfaceSalaryAction)操作
        /// </summary>
        /// <param name="OpUserID">当前操作人</param>
        /// <param name="SCACE">SalaryActionE对象</param>
        /// <returns>bool</returns>
        private bool ControlSalaryActionData(long OpUserID, SalaryActionE SCACE, ref ResponseData rdata)
        {
            // Both a non-positive return code and any exception from the insert become false, with
            // the reason in NWErrMsg, so callers only branch on the bool.
            try
            {
                var rCode = new BPMSalaryInfo().AddBPMSalaryAction(OpUserID, SCACE);
                if (rCode.Code > 0)
                {
                    var succ = string.Format("同步薪酬审核信息插入中间表成功！{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                    // The success response set here is normally replaced by a later Addlog in the
                    // caller.
                    rdata = Addlog("1000", succ, "同步薪酬审核信息,插入中间表成功", SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                    return true;
                }
                else
                {
                    var fai = string.Format("同步薪酬审核信息插入中间表失败！{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                    rdata = Addlog("-1000", fai, "失败原因:" + rCode.Message, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                var fai = string.Format("同步薪酬审核信息插入中间表失败！{0}", PublicFunction.Entity2Json<SalaryActionE>(SCACE));
                rdata = Addlog("-1000", fai, "失败原因:" + ex.Message, SCACE.CAID.ToString(), "CAID", SCACE.TaskCode);
                return false;
            }
        }

        /// <summary>
        /// 设置薪酬审核表流程状态
        /// </summary>
        private void SetSalaryCheckFlowStatus(string CAID, string FlowStatus)
        {
            // Callers pass only the literals "1", "-1" and "0". The last two also set TaskID to
            // null, so rejection and withdrawal detach the account from its task while "1" keeps
            // it.
            var strSql = "Update HR_CompanyAccount Set FlowStatus = '" + FlowStatus + "' " + ((FlowStatus.Equals("-1") || FlowStatus.Equals("0")) ? ",TaskID=null" : "") + " Where ID='" + CAID.Replace("'", "''") + "'";
            // Runs as a plain statement with no parameters and no check of the affected row count,
            // so a missing CAID row is not reported.
            DataSource.Execute(strSql, null);
        }

        #endregion


        #region  薪酬基数重设接口 /HR/Salary/SalaryBaseSet

        /// <summary>
        /// 同步薪酬基数设置数据
        /// </summary>
        /// <param name="SBSE"></param>
        /// <param name="OpUserID"></param>
        /// <returns></returns>
        public ResponseData SyncSalaryBaseSet(SalaryBaseSetE SBSE, long OpUserID)
        {
            var rdata = new ResponseData();
            // On failure, rdata already holds the reason set by VerifySalaryBaseSetData.
            if (!VerifySalaryBaseSetData(SBSE, ref rdata)) //SBSE数据检查
                return rdata;

            // IsVerify = 1 makes the call a dry run: validation runs in full, but no insert, task
            // or log write happens after it.
            if (SBSE.IsVerify == 1) // 接口验证
            {
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }

            // Unlike salary review, no branch here touches HR_CompanyAccount FlowStatus. An
            // unlisted ActionCode returns the empty ResponseData.
            switch (SBSE.ActionCode)
            {
                case 0: //申请新建
                case 1: //申请修改
                    // The insert into the base-setting intermediate table must succeed before any
                    // task handling. On failure, the error is already in rdata.
                    if (ControlSalaryBaseSetData(OpUserID, SBSE, ref rdata))//数据插入中间表
                    {
                        var dtTask = new WFBusinessUserBPM().GetInfoByThirdTaskCode(SBSE.TaskCode);
                        // As in salary review, only a modify application (1) creates the task row
                        // when none exists.
                        if (dtTask.Rows.Count == 0) // 不存在
                        {
                            if (SBSE.ActionCode == 1) // 申请修改插入调用状态
                            {
                                var account = "薪酬基数设置";
                                // Uses business type "1016" and the InstanceID converted to Int64
                                // in the slot where salary review passes CAID. CreateUserID is
                                // converted the same way.
                                new WFBusinessUserBPM().Add("1016", account, 0, 0, 0,
                                                            PublicFuction.CNullToInt64(SBSE.CreateUserID), PublicFuction.CNullToInt64(SBSE.InstanceID), 0, SBSE.TaskCode, null, SBSE.InstanceID);

                                var succ = string.Format("同步薪酬基数设置信息申请成功！json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                                rdata = Addlog("1000", succ, "", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                            }
                            else
                            {
                                //申请添加暂不做处理，抽取记录
                                var succ = string.Format("同步薪酬基数设置信息申请开始！json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                                rdata = Addlog("1000", succ, "", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                            }
                        }
                        else
                        {
                            // An existing task row means a repeated application, which is only
                            // logged. Applications 0 and 1 never call
                            // UpdateBPMSalaryBaseSetActionCode, unlike the salary-review path.
                            var succ = string.Format("同步薪酬基数设置信息申请修改！json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                            rdata = Addlog("1000", succ, "", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                        }
                    }
                    else
                    {
                        return rdata;
                    }
                    break;
                case 2: //审核通过
                    if (ControlSalaryBaseSetData(OpUserID, SBSE, ref rdata))//数据插入中间表
                    {
                        // Approval needs no stored procedure here: once the insert succeeds, the
                        // status is recorded directly before the task row is handled.
                        new BPMSalaryInfo().UpdateBPMSalaryBaseSetActionCode(SBSE.TaskCode, SBSE.ActionCode);

                        var succ = string.Format("同步薪酬基数设置信息审核成功！json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                        rdata = Addlog("1000", succ, "", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);

                        //调用状态
                        var dtTask = new WFBusinessUserBPM().GetInfoByThirdTaskCode(SBSE.TaskCode);
                        // A missing task row is created already in state 1 with BPMType in its
                        // title. Otherwise the existing row is moved to state 1.
                        if (dtTask.Rows.Count == 0) // 不存在
                        {
                            var account = SBSE.BPMType + ":薪酬基数设置";
                            new WFBusinessUserBPM().Add("1016", account, 0, 0, 1,
                                                        PublicFuction.CNullToInt64(SBSE.CreateUserID), PublicFuction.CNullToInt64(SBSE.InstanceID), 0, SBSE.TaskCode, null, SBSE.InstanceID);
                        }
                        else
                        {
                            new WFBusinessUserBPM().Update(1, SBSE.TaskCode);
                        }
                    }
                    else
                    {
                        return rdata;
                    }
                    break;
                case 3: //审核不通过
                    // Rejection skips the intermediate insert and only records status 3 and
                    // updates the task row.
                    new BPMSalaryInfo().UpdateBPMSalaryBaseSetActionCode(SBSE.TaskCode, SBSE.ActionCode);
                    new WFBusinessUserBPM().Update(1, SBSE.TaskCode);

                    var rej = string.Format("同步薪酬基数设置信息拒绝成功！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                    rdata = Addlog("1000", rej, "", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                    break;
                case 4: //审批删除
                    // Deletion marks status 4 and updates the task row. No salary-base data is
                    // reverted by this code, and the response code is still "1000".
                    new BPMSalaryInfo().UpdateBPMSalaryBaseSetActionCode(SBSE.TaskCode, SBSE.ActionCode);
                    new WFBusinessUserBPM().Update(1, SBSE.TaskCode);
                    var del = string.Format("同步薪酬基数设置信息删除失败，暂不提供反修改机制！");
                    rdata = Addlog("1000", del, "", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                    break;
                // Withdrawal performs no action here and returns the empty ResponseData.
                case 5: //审批中的撤销操作
                    break;
            }
            return rdata;
        }

        /// <summary>
        /// SalaryBaseSetE类型，必填字段验证
        /// </summary>
        /// <param name="SBSE">SalaryBaseSetE对象</param>
        /// <param name="rdata">关键信息返回ESB后台</param>
        /// <returns>bool</returns>
        private bool VerifySalaryBaseSetData(SalaryBaseSetE SBSE, ref ResponseData rdata)
        {
            #region ** 必填项验证 **
            string succ;
            string fai;
            // TaskCode and InstanceID are both mandatory. InstanceID identifies the record in
            // every later log entry.
            if (string.IsNullOrEmpty(SBSE.TaskCode))
            {
                succ = string.Format("同步员工薪酬基数设置信息操作失败，流程Code不能为空！json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", succ, fai, SBSE.InstanceID ?? "", "InstanceID", SBSE.TaskCode);
                return false;
            }
            if (string.IsNullOrEmpty(SBSE.InstanceID))
            {
                succ = string.Format("同步员工薪酬基数设置信息操作失败，InstanceID不能为空！json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "操作失败,InstanceID不能为空！";
                rdata = Addlog("-1000", succ, fai, SBSE.InstanceID ?? "", "InstanceID", SBSE.TaskCode);
                return false;
            }
            // A UserID that converts to 0 (for example, null or "0") is rejected before the
            // database lookup.
            if (PublicFuction.CNullToInt64(SBSE.UserID) == 0)
            {
                succ = string.Format("同步员工薪酬基数设置信息操作失败，员工ID为空或者0！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "操作失败,员工ID为空或者0！";
                rdata = Addlog("-1000", succ, fai, "0", "UserID", SBSE.TaskCode);
                return false;
            }
            // A non-empty result is treated as the user IDs that were not found, and it is echoed
            // in the message and used as the log's business id.
            var userstr = new SystemUsers().CheckUserIDList(SBSE.UserID);
            if (userstr.Length > 0)
            {
                succ = string.Format("同步员工薪酬基数设置信息操作失败，员工不存在！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "操作失败,员工(UserID:" + userstr + ")不存在！";
                rdata = Addlog("-1000", succ, fai, userstr, "UserID", SBSE.TaskCode);
                return false;
            }
            // The same replay check as salary review, run against the base-setting table. A
            // repeated InstanceID with the same TaskStatus is rejected, while ActionCode 0 is
            // never checked.
            if (!string.IsNullOrEmpty(SBSE.InstanceID) && SBSE.ActionCode > 0)
            {
                var dtSalaryAction = new BPMSalaryInfo().GetBPMSalaryBase(" And TaskStatus = " + SBSE.ActionCode + " And InstanceID='" + SBSE.InstanceID.Replace("'", "''") + "'");
                if (dtSalaryAction != null && dtSalaryAction.Rows.Count > 0)
                {
                    succ = string.Format("同步员工薪酬基数设置信息操作失败，流程InstanceID重复！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                    fai = "操作失败,流程InstanceID重复！";
                    rdata = Addlog("-1000", succ, fai, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                    return false;
                }
            }
            // Detail is required for every action except rejection (3) and deletion (4), so
            // withdrawal (5) and the dry-run validation still need it.
            if (SBSE.ActionCode != 3 && SBSE.ActionCode != 4)
            {
                if (SBSE.Detail == null || SBSE.Detail.Length == 0)
                {
                    succ = string.Format("同步员工薪酬基数设置信息操作失败，详情Detail不能为空！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                    fai = "操作失败,详情Detail不能为空！";
                    rdata = Addlog("-1000", succ, fai, SBSE.UserID.ToString(), "UserID", SBSE.TaskCode);
                    return false;
                }
            }
            //检查TaskCode的ActionCode属性状态（防止已经审批完后，继续操作的情况【并且是最新一条数据】）
            int iActionCode = -1;
            // Only the first returned row is read. The transitions below match the salary-review
            // rules: 3 and 4 are terminal, 2 allows only 4, and actions above 2 need a stored
            // status of 1 or more.
            DataTable dtBpmSalary = new BPMSalaryInfo().GetBPMSalaryBase(" And TaskCode='" + SBSE.TaskCode.Replace("'", "''") + "'");
            if (dtBpmSalary != null && dtBpmSalary.Rows.Count > 0)
                iActionCode = int.Parse(dtBpmSalary.Rows[0]["TaskStatus"].ToString());
            if (iActionCode == 4)
            {
                succ = string.Format("同步薪酬基数设置信息失败,json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", succ, fai, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                return false;
            }
            if (iActionCode == 3)
            {
                succ = string.Format("同步薪酬基数设置信息失败,json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", succ, fai, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                return false;
            }
            if (iActionCode == 2 && SBSE.ActionCode != 4)
            {
                succ = string.Format("同步薪酬基数设置信息失败,json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "流程已经通过，不能再操作！";
                rdata = Addlog("-1000", succ, fai, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                return false;
            }
            if (SBSE.ActionCode > 2 && iActionCode < 1)
            {
                succ = string.Format("同步薪酬基数设置信息失败,json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                fai = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", succ, fai, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                return false;
            }
            // BPMType is required only for 0, 1 and 2.
            switch (SBSE.ActionCode)
            {
                case 0: //申请新建
                case 1: //申请修改
                case 2: //审核通过
                    if (string.IsNullOrEmpty(SBSE.BPMType))
                    {
                        succ = string.Format("同步薪酬基数设置信息失败,json:{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                        fai = "薪酬基数设置失败,流程来源不能为空！";
                        rdata = Addlog("-1000", succ, fai, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                        return false;
                    }
                    break;
                case 3: //审核不通过
                    break;
                case 4: //审批删除
                    break;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// 薪酬基数设置中间表操作
        /// </summary>
        /// <param name="OpUserID">当前操作人</param>
        /// <param name="SBSE">SalaryBaseSetE对象</param>
        /// <returns>bool</returns>
        private bool ControlSalaryBaseSetData(long OpUserID, SalaryBaseSetE SBSE, ref ResponseData rdata)
        {
            try
            {
                // Any exception from the insert is caught and reported as a failed insert with its
                // message, so SyncSalaryBaseSet never sees it thrown.
                var rCode = new BPMSalaryInfo().AddBPMSalaryBaseSet(OpUserID, SBSE);
                if (rCode.Code > 0)
                {
                    var succ = string.Format("同步薪酬基数设置信息插入中间表成功！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                    rdata = Addlog("1000", succ, "同步薪酬基数设置信息,插入中间表成功", SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                    return true;
                }
                else
                {
                    var fai = string.Format("同步薪酬基数设置信息插入中间表失败！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                    rdata = Addlog("-1000", fai, "失败原因:" + rCode.Message, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                var fai = string.Format("同步薪酬基数设置信息插入中间表失败！{0}", PublicFunction.Entity2Json<SalaryBaseSetE>(SBSE));
                rdata = Addlog("-1000", fai, "失败原因:" + ex.Message, SBSE.InstanceID.ToString(), "InstanceID", SBSE.TaskCode);
                return false;
            }
        }

        #endregion
    }
}
