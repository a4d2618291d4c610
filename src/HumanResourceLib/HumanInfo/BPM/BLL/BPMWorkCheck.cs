/*
 * Validates attendance and card-less clock-in messages coming from an external BPM workflow,
 * writes them to staging tables through BPMWorkCheckInfo, and drives stored procedures and the
 * WFBusinessUserBPM workflow records according to the message's ActionCode. Each Sync method first
 * runs its Verify method, stops early when IsVerify is 1, and then dispatches on ActionCode
 * (start, modify, approve, reject, delete and, for attendance, terminate). Every outcome passes
 * through Addlog, which writes an EHR log entry and builds the ResponseData returned to the
 * caller. Success and failure are signalled as "1000" and "-1000", and a stored procedure or
 * staging insert counts as successful only when its ReturnCode.Code is greater than zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using COSystemLib.Tools.ESBEntity;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;
using HumanResourceLib.HumanInfo.BPM.DAL;
using HumanResourceLib.HumanInfo.BPM.Entity;

namespace HumanResourceLib.HumanInfo.BPM.BLL  //BPM考勤
{
    /// <summary>
    /// Declares no fields, so nothing carries between calls through this object; each method
    /// creates its own BPMWorkCheckInfo, WFBusinessUserBPM, SystemEHRLog and ParameterList
    /// instances.
    /// </summary>
    public class BPMWorkCheck
    {
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="code">同步结果</param>
        /// <param name="Summary"> 概要说明</param>
        /// <param name="NWErrMsg"> 错误信息</param>
        /// <param name="BusinessID"> 客户ID或ClientID</param>
        /// <param name="TypeName"> 客户ID为ClientID，系统ID为UserID</param>
        /// <param name="TaskCode">外部流程TaskCode说明</param>
        /// <returns> ResponseData结果类</returns>
        public ResponseData Addlog(string code, string Summary, string NWErrMsg, string BusinessID, string TypeName,string TaskCode)
        {
            // A new ResponseData is built on every call, so callers that assign the return value
            // replace whatever response they held before.
            ResponseData Result = new ResponseData();
            //记日志
            SystemEHRLog addlog = new SystemEHRLog();
            // Only Summary, BusinessID, TypeName and TaskCode reach the log together with the
            // fixed code string; the code and NWErrMsg arguments go only into the returned
            // ResponseData.
            addlog.addByBPM(Summary, "10400511", BusinessID, TypeName, TaskCode);

            Result.NWRespCode = code;
            Result.NWErrMsg = NWErrMsg;
            return Result;
        }

        /// <summary>
        /// OpUserID is the operator passed to the staging insert and to the stored procedure, while
        /// WorkCheckE.UserID is what every log entry is keyed by.
        /// </summary>
        public ResponseData SyncWorkCheck(WorkCheckE WorkCheckE,long OpUserID)//考勤
        {
            ResponseData Result = new ResponseData();
            // On failure the validator has already logged the reason and filled Result by
            // reference, so it is returned as is.
            if (!VerifyWorkCheckData(WorkCheckE, ref Result))
            {
                //校验失败，返回
                return Result;
            }
            // Verification-only requests return here after all checks have run, which includes the
            // detail rows already written to the check temp table by VerifyWorkCheckData.
            if (WorkCheckE.IsVerify == 1)//是否验证
            {
                //校验成功，直接返回
                Result.NWRespCode = "1000";
                Result.NWErrMsg = "校验成功！";
                return Result;
            }
                // Result is reassigned by each Addlog call below, so the response returned is the
                // one from the last step reached.
                switch (WorkCheckE.ActionCode)
                { 
                    //0开始 1修改 2审核 3拒绝 4删除 5终止
                    case 0:
                    case 1:
                        //同步员工考勤信息申请时需要插入中间表
                        if (ControlWorkCheckData(OpUserID,WorkCheckE, ref Result))
                        {
                            // An empty table means no workflow record exists yet for this
                            // TaskCode, which decides between creating one and logging a
                            // modification.
                            DataTable dt = new WFBusinessUserBPM().GetInfoByThirdTaskCode(WorkCheckE.TaskCode);
                            if (dt.Rows.Count == 0)
                            {
                                // A modify (1) arriving with no workflow record creates one with
                                // the fifth argument 0, whereas a start (0) only logs; the
                                // approval path later passes 1 in that position.
                                if (WorkCheckE.ActionCode == 1)
                                {
                                    string summary = WorkCheckE.UserName + "考勤流程";
                                    new WFBusinessUserBPM().Add("1010", summary, 0, 0, 0, WorkCheckE.UserID, WorkCheckE.UserID, 0, WorkCheckE.TaskCode, null, WorkCheckE.InstanceID);
                                    //记日志
                                    string SummaryAdd = "同步员工考勤信息申请成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                    Result = Addlog("1000", SummaryAdd, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                }
                                else
                                {
                                    //记日志
                                    string SummaryAdd = "同步员工考勤信息申请开始！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                    Result = Addlog("1000", SummaryAdd, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                }
                            }
                            else
                            {
                                //记日志
                                string SummaryAdd = "同步员工考勤信息申请修改！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                Result = Addlog("1000", SummaryAdd, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                            }

                            // For CompanyID 376 the HR_BPM_InterfaceWorkCheck procedure is skipped
                            // and only the action code is stored; every other company runs the
                            // procedure first.
                            if (SystemCompany.Company.CompanyID == 376)
                            {
                                new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(WorkCheckE.TaskCode, WorkCheckE.ActionCode);
                            }
                            else
                            {
                                //同步员工考勤信息插入中间表成功后执行sp计算HR_KQ_Record_T表
                                ParameterList pl = new ParameterList();
                                pl.addParameter("@TaskCode", SqlDbType.VarChar, 50, WorkCheckE.TaskCode);
                                pl.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                                // The procedure is keyed by TaskCode, so it works on the staging
                                // rows just written by ControlWorkCheckData.
                                ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceWorkCheck", pl);//HR_BPM_InterfaceWorkCheck

                                //执行sp成功
                                if (rc.Code > 0)
                                {
                                    new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(WorkCheckE.TaskCode, WorkCheckE.ActionCode);
                                    //记日志
                                    string SummaryAdd = "同步员工考勤信息开始成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                    Result = Addlog("1000", SummaryAdd, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                }
                                else
                                {
                                    //记日志
                                    string SummaryAdd = "同步员工考勤信息开始失败！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                    // On procedure failure the procedure's message becomes
                                    // NWErrMsg and the method returns before the action code is
                                    // stored, leaving the staging row at its earlier status.
                                    Result = Addlog("-1000", SummaryAdd, rc.Message, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                    return Result;
                                }
                            }
                        }
                        else
                        {
                            return Result;
                        }
                        break;
                    case 2:
                        // Approval repeats the staging insert and procedure run, and only after
                        // both succeed resets the computed data and marks the workflow record.
                        if (ControlWorkCheckData(OpUserID,WorkCheckE, ref Result))
                        {
                            //同步员工考勤信息插入中间表成功后执行sp计算HR_KQ_Record_T表
                            ParameterList pl = new ParameterList();
                            pl.addParameter("@TaskCode", SqlDbType.VarChar, 50, WorkCheckE.TaskCode);
                            pl.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                            ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceWorkCheck", pl);//HR_BPM_InterfaceWorkCheck

                            //执行sp成功
                            if (rc.Code > 0)
                            {
                                new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(WorkCheckE.TaskCode, WorkCheckE.ActionCode);
                                //记日志
                                string SummaryAdd = "同步员工考勤信息审核成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                Result = Addlog("1000", SummaryAdd, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                            }
                            else
                            {
                                //记日志
                                string SummaryAdd = "同步员工考勤信息失败！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                                Result = Addlog("-1000", SummaryAdd, rc.Message, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                return Result;
                            }
                            // ResetKQ runs only after a successful procedure call, because the
                            // failure branch above has already returned.
                            new BPMWorkCheckInfo().ResetKQ(WorkCheckE.TaskCode);

                            // Either creates the workflow record directly in the state given by 1,
                            // or moves the existing record with Update(1, TaskCode).
                            DataTable dt = new WFBusinessUserBPM().GetInfoByThirdTaskCode(WorkCheckE.TaskCode);
                            if (dt.Rows.Count == 0)
                            {
                                //UpdataToApproved
                                string summary = WorkCheckE.BPMType + ":" + WorkCheckE.UserName + "考勤流程";
                                new WFBusinessUserBPM().Add("1010", summary, 0, 0, 1, WorkCheckE.UserID, WorkCheckE.UserID, 0, WorkCheckE.TaskCode, null, WorkCheckE.InstanceID);
                            }
                            else
                            {
                                new WFBusinessUserBPM().Update(1, WorkCheckE.TaskCode);
                            }
                        }
                        else
                        {
                            return Result;
                        }
                        break;
                    case 3:
                        // Reject skips the staging insert and procedures; VerifyWorkCheckData has
                        // already required an existing task with status 1 or higher before this
                        // point.
                        new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(WorkCheckE.TaskCode, WorkCheckE.ActionCode);
                        new WFBusinessUserBPM().Update(1, WorkCheckE.TaskCode);
                        //记日志
                        string SummaryReject = "同步员工考勤信息拒绝成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                        Result = Addlog("1000", SummaryReject, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                        break;
                    case 4:
                        //同步员工考勤信息插入中间表成功后执行sp补卡数据删除HR_BPM_Record_T表
                        ParameterList pl2 = new ParameterList();
                        pl2.addParameter("@TaskCode", SqlDbType.VarChar, 50, WorkCheckE.TaskCode);
                        // The @Reject flag set to 1 makes this the same procedure as the start and
                        // approve paths, called in its removal mode.
                        pl2.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                        pl2.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                        ReturnCode rc2 = DataSource.RunProc("HR_BPM_InterfaceWorkCheck", pl2);//HR_BPM_InterfaceWorkCheck
                        //执行sp成功
                        if (rc2.Code > 0)
                        {
                            new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(WorkCheckE.TaskCode, WorkCheckE.ActionCode);
                            new WFBusinessUserBPM().Update(1, WorkCheckE.TaskCode);
                            //记日志
                            string SummaryReject2 = "同步员工考勤信息删除成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                            Result = Addlog("1000", SummaryReject2, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                        }
                        else
                        {
                            //记日志
                            string SummaryRejectFail = "同步员工考勤信息删除失败！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                            // A failed delete is logged with the procedure message but does not
                            // return, so ResetKQ below still runs on both outcomes.
                            Result = Addlog("-1000", SummaryRejectFail, rc2.Message, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                        }
                        new BPMWorkCheckInfo().ResetKQ(WorkCheckE.TaskCode);
                        break;
                    case 5:
                        // ActionCode is reset to 0 on the caller's own entity before storing, so a
                        // terminated task is stored as status 0 and the logged JSON shows
                        // ActionCode 0; afterwards 3, 4 and 5 fail verification as "not existing",
                        // while 0, 1 and 2 are accepted again.
                        WorkCheckE.ActionCode = 0;
                        new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(WorkCheckE.TaskCode, WorkCheckE.ActionCode);
                        new WFBusinessUserBPM().Update(1, WorkCheckE.TaskCode);
                        //记日志
                        string SummaryReject5 = "同步员工考勤信息终止成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                        Result = Addlog("1000", SummaryReject5, "", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                        break;
                    // Any other ActionCode that passes verification returns the ResponseData
                    // created at the top, with its response code left unset.
                    default:
                        break;
                }
            return Result;
        }

        /// <summary>
        /// Runs the checks in a fixed order: TaskCode present, InstanceID not already used for this
        /// action, details present and accepted by the database check, then the stored TaskStatus
        /// against the requested ActionCode. The first failure logs, sets rdata and returns false.
        /// </summary>
        private bool VerifyWorkCheckData(WorkCheckE WorkCheckE, ref ResponseData rdata)
        {
            string errcode="",err = "", msg="";
            if (string.IsNullOrEmpty(WorkCheckE.TaskCode))
            {
                err = "同步员工考勤审核信息操作失败，流程Code不能为空！" + Entity2JsonForWorkCheckE(WorkCheckE);
                msg = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                return false;
            }
            // Skipped for ActionCode 0 or below and when InstanceID is empty; otherwise a row with
            // the same InstanceID whose TaskStatus equals this ActionCode means the same action
            // was already sent, for example a second approve (2) from one instance.
            if (!string.IsNullOrEmpty(WorkCheckE.InstanceID) && WorkCheckE.ActionCode > 0)
            {
                // Rows with Intype 'clockin' are excluded, so attendance and clock-in tasks do not
                // block each other's InstanceIDs.
                DataTable dt = new BPMWorkCheckInfo().GetBPMWorkCheck(" And TaskStatus = " + WorkCheckE.ActionCode + " And Intype !='clockin' And InstanceID='" + EscapeSql(WorkCheckE.InstanceID) + "'");
                if (dt != null && dt.Rows.Count > 0)
                {
                    err = "同步员工考勤审核信息操作失败，流程InstanceID重复！" + Entity2JsonForWorkCheckE(WorkCheckE);
                    msg = "操作失败,流程InstanceID重复！";
                    rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                    return false;
                }
            }

            //考勤Detail
            if (WorkCheckE.ActionCode != 3 && WorkCheckE.ActionCode != 4)
            {
                // Reject (3) and delete (4) need no details; every other ActionCode, including
                // values outside 0–5, must carry at least one.
                if (WorkCheckE.Detail == null || WorkCheckE.Detail.Length == 0)
                {
                    err = "同步员工考勤审核信息操作失败，详情Detail不能为空！" + Entity2JsonForWorkCheckE(WorkCheckE);
                    msg = "操作失败,详情Detail不能为空！";
                    rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                    return false;
                }

                string insertTempSql = "";

                foreach (WorkCheckDetailE wce in WorkCheckE.Detail)
                {                   
                    // Builds one INSERT per detail into a single text batch; empty or null
                    // optional fields become '', except LeaveTimeUnit which defaults to '0', and
                    // every value passes through EscapeSql to double its single quotes.
                    insertTempSql = insertTempSql + "Insert Into HR_BPM_WorkCheckDetail_CheckTemp (UserID,TaskCode,LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit,IsBack,IsLongLeave) values('" + EscapeSql(wce.UserID) + "','" + EscapeSql(WorkCheckE.TaskCode) + "','" + EscapeSql(string.IsNullOrEmpty(wce.LeaveType) ? "" : wce.LeaveType) + "','" + EscapeSql(string.IsNullOrEmpty(wce.LeaveTypeID) ? "" : wce.LeaveTypeID) + "','" + EscapeSql(string.IsNullOrEmpty(wce.BeginDate) ? "" : wce.BeginDate) + "','" + EscapeSql(string.IsNullOrEmpty(wce.EndDate) ? "" : wce.EndDate) + "','" + EscapeSql(string.IsNullOrEmpty(wce.LeaveTime) ? "" : wce.LeaveTime) + "','" + EscapeSql(string.IsNullOrEmpty(wce.LeaveTimeUnit) ? "0" : wce.LeaveTimeUnit) + "','" + EscapeSql(wce.IsBack) + "','" + EscapeSql(wce.IsLongLeave) + "');";
                }

                // All detail rows are written in one execution before the check procedure reads
                // them back by TaskCode.
                DataSource.Execute(insertTempSql, null);

                // Any row returned by the check procedure is treated as a rejection of the
                // details.
                DataTable dtBPMWorkCheckDetail = BPMWorkCheckDetailCheck(WorkCheckE.TaskCode);

                if (dtBPMWorkCheckDetail != null && dtBPMWorkCheckDetail.Rows.Count > 0)
                {
                    // Only the first returned row is reported, and its UserID, not the message's
                    // UserID, becomes the log's BusinessID.
                    err = dtBPMWorkCheckDetail.Rows[0]["Summary"].ToString() + ",json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                    errcode = dtBPMWorkCheckDetail.Rows[0]["Code"].ToString();
                    msg = dtBPMWorkCheckDetail.Rows[0]["Summary"].ToString();
                    string empID = dtBPMWorkCheckDetail.Rows[0]["UserID"].ToString();
                    rdata = Addlog("-1000", err, msg, empID, "UserID", WorkCheckE.TaskCode);
                    return false;
                }
            }



            // -1 stands for "no staging row for this TaskCode"; otherwise the first row's
            // TaskStatus is used.
            int TaskStatus = -1;
            DataTable dt2 = new BPMWorkCheckInfo().GetBPMWorkCheck(" And TaskCode='" + EscapeSql(WorkCheckE.TaskCode) + "'");
            if (dt2 != null && dt2.Rows.Count > 0)
                TaskStatus = int.Parse(dt2.Rows[0]["TaskStatus"].ToString());
            // Deleted (4) and rejected (3) tasks accept no further actions at all, and an approved
            // task (2) accepts only a delete.
            if (TaskStatus == 4)
            {
                err = "同步员工考勤信息失败" + Entity2JsonForWorkCheckE(WorkCheckE);
                msg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                return false;
            }
            else if (TaskStatus == 3)
            {
                err = "同步员工考勤信息失败" + Entity2JsonForWorkCheckE(WorkCheckE);
                msg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                return false;
            }
            else
            {
                if (TaskStatus == 2)
                {
                    if (WorkCheckE.ActionCode != 4)
                    {
                        err = "同步员工考勤信息失败" + Entity2JsonForWorkCheckE(WorkCheckE);
                        msg = "流程已经通过，不能再操作！";
                        rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                        return false;
                    }
                }
                // Actions above 2 need a task whose stored status is at least 1; for example a
                // reject on a task stored with status 0 fails here, while the same reject on
                // status 1 passes.
                if (WorkCheckE.ActionCode > 2 && TaskStatus < 1)
                {
                    err = "同步员工考勤信息失败" + Entity2JsonForWorkCheckE(WorkCheckE);
                    msg = "流程不存在，不能再操作！";
                    rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                    return false;
                }
                else
                {
                    switch (WorkCheckE.ActionCode)
                    {
                        //0开始 1修改 2确认
                        case 0:
                        case 1:
                        case 2:
                            // For 0, 1 and 2 Detail has already been checked non-empty above, so
                            // the loop below cannot meet a null array.
                            if (string.IsNullOrEmpty(WorkCheckE.BPMType))
                            {
                                err = "同步员工考勤信息失败" + Entity2JsonForWorkCheckE(WorkCheckE);
                                msg = "考勤审核失败,流程来源不能为空！";
                                rdata = Addlog("-1000", err, msg, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                return false;
                            }
                            foreach (WorkCheckDetailE wce in WorkCheckE.Detail)
                            {
                                if (!string.IsNullOrEmpty(wce.Remark))
                                {
                                    // Length is measured in bytes of Encoding.Default after
                                    // trimming, so characters that take two bytes count twice; 400
                                    // such characters give 800 bytes and pass, 401 give 802 and
                                    // fail.
                                    if (Encoding.Default.GetByteCount(wce.Remark.Trim()) > 800)
                                    {
                                        err = "同步员工考勤信息失败，备注内容过长！！" + Entity2JsonForWorkCheckE(WorkCheckE);
                                        msg = "考勤审核失败,备注内容过长,最长备注内容为400！";
                                        rdata = Addlog("-1000", err, msg, wce.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                                        return false;
                                    }
                                }
                            }
                            break;
                        case 3:
                            break;
                        case 4:
                            break;
                    }   
                    return true;
                }
            }
        }

        /// <summary>
        /// Writes the message to the staging table through AddBPMWorkCheck and turns the outcome
        /// into a bool, logging success as "1000" and a non-positive code or any exception as
        /// "-1000" with the reason in NWErrMsg.
        /// </summary>
        private bool ControlWorkCheckData(long OpUserID, WorkCheckE WorkCheckE, ref ResponseData rdata)
        {
            try
            {
                ReturnCode Rec = new BPMWorkCheckInfo().AddBPMWorkCheck(OpUserID, WorkCheckE);

                if (Rec.Code > 0)
                {
                    string err = "同步员工考勤信息插入中间表成功！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                    rdata = Addlog("1000", err, "同步员工考勤信息,插入中间表成功", WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                    return true;
                }
                else
                {
                    string err = "同步员工考勤信息插入中间表失败！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                    rdata = Addlog("-1000", err, "失败原因:" + Rec.Message, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the insert are caught here, so SyncWorkCheck sees them as an
                // ordinary false result with ex.Message in the response.
                string err = "同步员工考勤信息插入中间表失败！json:" + Entity2JsonForWorkCheckE(WorkCheckE);
                rdata = Addlog("-1000", err, "失败原因:" + ex.Message, WorkCheckE.UserID.ToString(), "UserID", WorkCheckE.TaskCode);
                return false;
            }
        }

        /// <summary>
        /// Runs HR_BPM_InterFaceWorkCheckDetailCheck for the TaskCode and returns whatever rows it
        /// fills; callers read Summary, Code and UserID from the first row.
        /// </summary>
        public DataTable BPMWorkCheckDetailCheck(string TaskCode)
        {
            ParameterList param = new ParameterList();
            param.addParameter("@TaskCode", SqlDbType.VarChar, 50, TaskCode);
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_BPM_InterFaceWorkCheckDetailCheck", param, dt);
            return dt;
        }

        /// <summary>
        /// Follows the same verify, staging, procedure and workflow sequence as SyncWorkCheck, but
        /// stores through AddBPMClockIn, uses HR_BPM_InterfacePunchRetroactiveAdjustment and resets
        /// with ResetBK.
        /// </summary>
        public ResponseData SyncClockIn(ClockInE ClockInE, long OpUserID)//无卡考勤
        {
            ResponseData Result = new ResponseData();
            if (!VerifyClockInData(ClockInE, ref Result))
            {
                //校验失败，返回
                return Result;
            }
            if (ClockInE.IsVerify == 1)//是否验证
            {
                //校验成功，直接返回
                Result.NWRespCode = "1000";
                Result.NWErrMsg = "校验成功！";
                return Result;
            }

            // There is no case 5 here, so a terminate that passes VerifyClockInData returns the
            // ResponseData created at the top with no response code set.
            switch (ClockInE.ActionCode)
            {
                //0开始 1修改 2审核 3拒绝 4删除
                case 0:
                case 1:
                    // Start and modify run no procedure here; once the staging insert succeeds the
                    // action code is stored for every company alike.
                    if (ControlClockInData(OpUserID, ClockInE, ref Result))
                    {
                        DataTable dt = new WFBusinessUserBPM().GetInfoByThirdTaskCode(ClockInE.TaskCode);
                        if (dt.Rows.Count == 0)
                        {
                            if (ClockInE.ActionCode == 1)
                            {
                                string summary = ClockInE.UserName + "考勤审批";
                                new WFBusinessUserBPM().Add("1010", summary, 0, 0, 0, ClockInE.UserID, ClockInE.UserID, 0, ClockInE.TaskCode, null, ClockInE.InstanceID);
                                //记日志
                                string SummaryAdd = "同步员工考勤信息申请成功！json:" + Entity2JsonForClockInE(ClockInE);
                                Result = Addlog("1000", SummaryAdd, "", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                            }
                            else
                            {
                                //记日志
                                string SummaryAdd = "同步员工考勤信息申请开始！json:" + Entity2JsonForClockInE(ClockInE);
                                Result = Addlog("1000", SummaryAdd, "", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                            }
                        }
                        else
                        {
                            //记日志
                            string SummaryAdd = "同步员工考勤信息申请修改！json:" + Entity2JsonForClockInE(ClockInE);
                            Result = Addlog("1000", SummaryAdd, "", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                        }
                        new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(ClockInE.TaskCode, ClockInE.ActionCode);
                    }
                    else
                    {
                        return Result;
                    }
                    break;
                case 2:
                    if (ControlClockInData(OpUserID, ClockInE, ref Result))
                    {
                        //同步员工考勤信息插入中间表成功后执行sp补卡数据写入HR_KQ_DK_By_Fixed表
                        ParameterList pl = new ParameterList();
                        pl.addParameter("@TaskCode", SqlDbType.VarChar, 50, ClockInE.TaskCode);
                        pl.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                        // The procedure reads the staging rows just written by ControlClockInData
                        // for this TaskCode.
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfacePunchRetroactiveAdjustment", pl);//HR_BPM_InterfacePunchRetroactiveAdjustment

                        //执行sp成功
                        if (rc.Code > 0)
                        {
                            new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(ClockInE.TaskCode, ClockInE.ActionCode);
                            //记日志
                            string SummaryAdd = "同步员工考勤信息审核成功！json:" + Entity2JsonForClockInE(ClockInE);
                            Result = Addlog("1000", SummaryAdd, "", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                        }
                        else
                        {
                            //记日志
                            string SummaryAdd = "同步员工考勤信息失败！json:" + Entity2JsonForClockInE(ClockInE);
                            Result = Addlog("-1000", SummaryAdd, rc.Message, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                            return Result;
                        }
                        // ResetBK runs only after the procedure succeeded, since the failure
                        // branch returns first.
                        new BPMWorkCheckInfo().ResetBK(ClockInE.TaskCode);

                        DataTable dt = new WFBusinessUserBPM().GetInfoByThirdTaskCode(ClockInE.TaskCode);
                        if (dt.Rows.Count == 0)
                        {
                            //UpdataToApproved
                            string summary = ClockInE.BPMType + ":" + ClockInE.UserName + "考勤审批";
                            new WFBusinessUserBPM().Add("1010", summary, 0, 0, 1, ClockInE.UserID, ClockInE.UserID, 0, ClockInE.TaskCode, null, ClockInE.InstanceID);
                        }
                        else
                        {
                            new WFBusinessUserBPM().Update(1, ClockInE.TaskCode);
                        }


                    }
                    else
                    {
                        return Result;
                    }
                    break;
                case 3:
                    new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(ClockInE.TaskCode, ClockInE.ActionCode);
                    new WFBusinessUserBPM().Update(1, ClockInE.TaskCode);
                    // Unlike attendance reject, clock-in reject also calls ResetBK.
                    new BPMWorkCheckInfo().ResetBK(ClockInE.TaskCode);
                    //记日志
                    string SummaryReject = "同步员工考勤信息拒绝成功！" + Entity2JsonForClockInE(ClockInE);
                    Result = Addlog("1000", SummaryReject, "", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    break;
                case 4:
                    //同步员工考勤信息插入中间表成功后执行sp补卡数据删除HR_BPM_Record_T表
                    ParameterList pl2 = new ParameterList();
                    pl2.addParameter("@TaskCode", SqlDbType.VarChar, 50, ClockInE.TaskCode);
                    pl2.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    pl2.addParameter("@UserID", SqlDbType.VarChar, 50, OpUserID);
                    // Delete calls the same procedure with @Reject set to 1; it does not call
                    // ResetBK, and a failure is logged without returning.
                    ReturnCode rc2 = DataSource.RunProc("HR_BPM_InterfacePunchRetroactiveAdjustment", pl2);//HR_BPM_InterfacePunchRetroactiveAdjustment

                    //执行sp成功
                    if (rc2.Code > 0)
                    {
                        new BPMWorkCheckInfo().UpdateBPMWorkCheckActionCode(ClockInE.TaskCode, ClockInE.ActionCode);
                        new WFBusinessUserBPM().Update(1, ClockInE.TaskCode);
                        //记日志
                        string SummaryReject2 = "同步员工考勤信息删除成功！json:" + Entity2JsonForClockInE(ClockInE);
                        Result = Addlog("1000", SummaryReject2, "", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    }
                    else
                    {
                        //记日志
                        string SummaryRejectFail = "同步员工考勤信息删除失败！json:" + Entity2JsonForClockInE(ClockInE);
                        Result = Addlog("-1000", SummaryRejectFail, rc2.Message, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    }
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Mirrors VerifyWorkCheckData, but instead of a database detail check it requires every
        /// detail to carry a non-zero UserID and a FillDate and confirms that all UserIDs exist.
        /// </summary>
        private bool VerifyClockInData(ClockInE ClockInE, ref ResponseData rdata)
        {
            string err = "", msg = "";
            if (string.IsNullOrEmpty(ClockInE.TaskCode))
            {
                err = "同步员工考勤审核信息操作失败，流程Code不能为空！json:" + Entity2JsonForClockInE(ClockInE);
                msg = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                return false;
            }
            if (!string.IsNullOrEmpty(ClockInE.InstanceID) && ClockInE.ActionCode > 0)
            {
                // Only rows with Intype 'clockin' count as duplicates here, the reverse of the
                // attendance filter.
                DataTable dt = new BPMWorkCheckInfo().GetBPMWorkCheck(" And TaskStatus = " + ClockInE.ActionCode + " And Intype ='clockin' And InstanceID='" + EscapeSql(ClockInE.InstanceID) + "'");
                if (dt != null && dt.Rows.Count > 0)
                {
                    err = "同步员工考勤审核信息操作失败，流程InstanceID重复！" + Entity2JsonForClockInE(ClockInE);
                    msg = "操作失败,流程InstanceID重复！";
                    rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    return false;
                }
            }

            //同步员工考勤信息时用户ID校验
            if (ClockInE.ActionCode != 3 && ClockInE.ActionCode != 4)
            {
                if (ClockInE.Detail == null || ClockInE.Detail.Length == 0)
                {
                    err = "同步员工考勤审核信息操作失败，详情Detail不能为空！" + Entity2JsonForClockInE(ClockInE);
                    msg = "操作失败,详情Detail不能为空！";
                    rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    return false;
                }
                // Collects the detail UserIDs as a comma-separated list for one existence check,
                // for example "12,34," before trimming.
                string strUserID = string.Empty;
                foreach (ClockInDetailE cie in ClockInE.Detail)
                {
                    strUserID = strUserID + cie.UserID.ToString() + ",";
                    // A UserID that converts to 0 fails with BusinessID "0", and the first bad
                    // detail stops the loop.
                    if (PublicFuction.CNullToInt64(cie.UserID) == 0)
                    {
                        err = "同步员工考勤信息失败，员工ID为空或者0！json:" + Entity2JsonForClockInE(ClockInE);
                        msg = "考勤审核失败,员工ID为空或者0！";
                        rdata = Addlog("-1000", err, msg, "0", "UserID", ClockInE.TaskCode);
                        return false;
                    }

                    if (string.IsNullOrEmpty(cie.FillDate))
                    {
                        err = "同步员工考勤信息失败，补卡时间不存在！" + Entity2JsonForClockInE(ClockInE);
                        msg = "考勤审核失败,补卡时间不存在！";
                        rdata = Addlog("-1000", err, msg, cie.UserID.ToString(), "UserID", ClockInE.TaskCode);
                        return false;
                    }
                }
                // Removes the trailing comma, giving "12,34"; Detail is non-empty at this point,
                // so at least one comma is always present.
                strUserID = strUserID.Substring(0, strUserID.Length - 1);

                //校验员工
                string sEmployees = new SystemUsers().CheckUserIDList(strUserID);
                // A non-empty result from CheckUserIDList fails the request and is reported both
                // in the message and as the log's BusinessID.
                if (sEmployees.Length > 0)
                {
                    err = "同步员工考勤信息失败，员工不存在！" + Entity2JsonForClockInE(ClockInE);
                    msg = "考勤审核失败,员工(UserID:" + sEmployees + ")不存在！";
                    rdata = Addlog("-1000", err, msg, sEmployees, "UserID", ClockInE.TaskCode);
                    return false;
                }
            }

            // Same status ladder as the attendance check: deleted and rejected tasks are closed,
            // approved tasks allow only delete, and actions above 2 need a stored status of at
            // least 1.
            int TaskStatus = -1;
            DataTable dt2 = new BPMWorkCheckInfo().GetBPMWorkCheck(" And TaskCode='" + EscapeSql(ClockInE.TaskCode) + "'");
            if (dt2 != null && dt2.Rows.Count > 0)
                TaskStatus = int.Parse(dt2.Rows[0]["TaskStatus"].ToString());
            if (TaskStatus == 4)
            {
                err = "同步员工考勤信息失败,json:" + Entity2JsonForClockInE(ClockInE);
                msg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                return false;
            }
            else if (TaskStatus == 3)
            {
                err = "同步员工考勤信息失败,json:" + Entity2JsonForClockInE(ClockInE);
                msg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                return false;
            }
            else
            {
                if (TaskStatus == 2)
                {
                    if (ClockInE.ActionCode != 4)
                    {
                        err = "同步员工考勤信息失败,json:" + Entity2JsonForClockInE(ClockInE);
                        msg = "流程已经通过，不能再操作！";
                        rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                        return false;
                    }
                }
                if (ClockInE.ActionCode > 2 && TaskStatus < 1)
                {
                    err = "同步员工考勤信息失败,json:" + Entity2JsonForClockInE(ClockInE);
                    msg = "流程不存在，不能再操作！";
                    rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    return false;
                }
                else
                {
                    switch (ClockInE.ActionCode)
                    {
                        //0开始 1修改 2确认
                        case 0:
                        case 1:
                        case 2:
                            if (string.IsNullOrEmpty(ClockInE.BPMType))
                            {
                                err = "同步员工考勤信息失败,json:" + Entity2JsonForClockInE(ClockInE);
                                msg = "考勤审核失败,流程来源不能为空！";
                                rdata = Addlog("-1000", err, msg, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                                return false;
                            }
                            foreach (ClockInDetailE wce in ClockInE.Detail)
                            {
                                if (!string.IsNullOrEmpty(wce.Remark))
                                {
                                    // Same 800-byte limit on the trimmed remark as the attendance
                                    // check.
                                    if (Encoding.Default.GetByteCount(wce.Remark.Trim()) > 800)
                                    {
                                        err = "同步员工考勤信息失败，备注内容过长！！" + Entity2JsonForClockInE(ClockInE);
                                        msg = "考勤审核失败,备注内容过长,最长备注内容为400！";
                                        rdata = Addlog("-1000", err, msg, wce.UserID.ToString(), "UserID", ClockInE.TaskCode);
                                        return false;
                                    }
                                }
                            }
                            break;
                        case 3:
                            break;
                        case 4:
                            break;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Clock-in counterpart of ControlWorkCheckData, storing through AddBPMClockIn with the
        /// same logging and exception handling.
        /// </summary>
        private bool ControlClockInData(long OpUserID, ClockInE ClockInE, ref ResponseData rdata)
        {
            try
            {
                ReturnCode Rec = new BPMWorkCheckInfo().AddBPMClockIn(OpUserID, ClockInE);

                if (Rec.Code > 0)
                {
                    string err = "同步员工考勤信息插入中间表成功！" + Entity2JsonForClockInE(ClockInE);
                    rdata = Addlog("1000", err, "同步员工考勤信息,插入中间表成功", ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    return true;
                }
                else
                {
                    string err = "同步员工考勤信息插入中间表失败！" + Entity2JsonForClockInE(ClockInE);
                    rdata = Addlog("-1000", err, "失败原因:" + Rec.Message, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                string err = "同步员工考勤信息插入中间表失败！" + Entity2JsonForClockInE(ClockInE);
                rdata = Addlog("-1000", err, "失败原因:" + ex.Message, ClockInE.UserID.ToString(), "UserID", ClockInE.TaskCode);
                return false;
            }
        }

        /// <summary>
        /// Serialises the entity for log text; the Detail array appears in the parent's JSON as its
        /// type name and is replaced by text built from each detail.
        /// </summary>
        private string Entity2JsonForClockInE(ClockInE obj)
        {
            string rdate = PublicFunction.Entity2Json(obj);
            string detail = "[";
            if (obj.Detail != null)
            {
                foreach (ClockInDetailE rEnityOther in obj.Detail)
                {
                    string details = PublicFunction.Entity2Json(rEnityOther);
                    // Drops the first and last character of each detail's JSON and appends the
                    // rest with a comma; for example items "{x}" and "{y}" build "[x,y,".
                    detail += details.Substring(1, details.Length - 2);
                    detail += ",";
                }
            }
            // Strips the trailing comma when at least one detail was added, so an empty or null
            // Detail yields "[]".
            detail = detail.Length > 1 ? detail.Substring(0, detail.Length - 1) : detail;
            detail += "]";
            // The replacement only happens when the parent JSON contains this exact array type
            // name; otherwise the parent text is returned unchanged.
            return rdate.Replace("HumanResourceLib.HumanInfo.BPM.Entity.ClockInDetailE[]", detail);
        }

        private string Entity2JsonForWorkCheckE(WorkCheckE obj)
        {
            string rdate = PublicFunction.Entity2Json(obj);
            string detail = "[";
            if (obj.Detail != null)
            {
                foreach (WorkCheckDetailE rEnityOther in obj.Detail)
                {
                    string details = PublicFunction.Entity2Json(rEnityOther);
                    detail += details.Substring(1, details.Length - 2);
                    detail += ",";
                }
            }
            detail = detail.Length > 1 ? detail.Substring(0, detail.Length - 1) : detail;
            detail += "]";
            // Same substitution as Entity2JsonForClockInE, keyed on the WorkCheckDetailE array
            // type name.
            return rdate.Replace("HumanResourceLib.HumanInfo.BPM.Entity.WorkCheckDetailE[]", detail);
        }

        //SQL文本值转义单引号
        private static string EscapeSql(object value)
        {
            // Null becomes an empty string and each single quote is doubled, so a'b becomes a''b
            // inside the quoted SQL literals built above.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
