using System;
using System.Text;
using COSystemLib.Base;
using COSystemLib.Ado;
using HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo;
using System.Collections;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.Entity.HR;
using HumanResourceLib.HumanInfo.BPM.Entity;
using HumanResourceLib;
using HumanResourceLib.Recruitting;
using HumanResourceLib.HumanInfo.BPM.DAL;
using System.Data;
using COSystemLib;

namespace HumanResourceLib.HumanInfo.BPM.BLL
{
    public class BPMUserBusiness
    {
        #region 日志插入

        /// <summary>
        /// 日志插入 
        /// </summary>
        /// <param name="code">结果码</param>
        /// <param name="Summary">日志内容</param>
        /// <param name="NWErrMsg">异常信息</param>
        public ResponseData Addlog(string code, string Summary, string NWErrMsg, string BusinessID, string TypeName, string TaskCode)
        {
            // A new ResponseData is built on every call. Callers assign the result back to their
            // own rdata, so each Addlog replaces whatever response an earlier step had produced,
            // and the method's return value always describes the most recent logged step.
            ResponseData rdata = new ResponseData();
            SystemEHRLog log = new SystemEHRLog();
            // The log record receives only Summary, BusinessID, TypeName and TaskCode, with the
            // constant "10400510" as its first argument. NWErrMsg never reaches the log here, so
            // an error text such as a procedure message is visible only to the caller through the
            // returned response. The log is written for successes and failures alike, before the
            // response is filled.
            log.addByBPM(Summary, "10400510", BusinessID, TypeName, TaskCode);
            rdata.NWRespCode = code;
            rdata.NWErrMsg = NWErrMsg;
            return rdata;
        }
        #endregion

        /// <summary>
        /// 转义SQL条件中的单引号
        /// </summary>
        private static string SqlEscape(object value)
        {
            // Doubles every single quote so the value can sit inside a '...' literal of the
            // hand-built filter strings that the query helpers append to their SQL; for example
            // a'b becomes a''b. A null value becomes the empty string, so a missing field filters
            // on '' instead of throwing. UserID values are spliced into filters through ToString
            // without passing through this helper.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        #region 新增情况
        /// <summary>
        ///  同步员工新增信息
        /// </summary>
        public ResponseData SyncUserAdd(BPMUserJoinE UserJoin, long UserID)
        {
            // Handles one add-employee request in three stages: validation, the IsVerify exit, and
            // the ActionCode switch. Validation can already change the caller's UserJoin, because
            // VerifyBaseAddData rewrites UserStatus to 1 unless it is 2. This happens before
            // anything is serialized or stored.
            ResponseData rdata = new ResponseData();
            // On failure VerifyBaseAddData has already written a log entry and placed the error
            // response into rdata through ref. On success it leaves rdata exactly as it was
            // created here.
            bool istrue = VerifyBaseAddData(UserJoin, ref rdata);
            if (!istrue)
                return rdata;
            // An IsVerify of 1 turns the call into a dry run: every check has run, but no
            // intermediate row, business row or stored procedure is touched. Failed checks still
            // write their log entries, so a dry run that fails can leave log rows behind.
            if (UserJoin.IsVerify == 1)
            {
                // The dry-run answer uses the same "1000" code as a processed request. Only
                // NWErrMsg tells the two apart.
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }
            // ActionCode 0 and 1 only record the request. ActionCode 2 records it and applies it
            // through HR_BPM_InterfaceAdd. ActionCode 3 only stores the rejection, and ActionCode
            // 4 calls the same procedure with @Reject to undo it. An ActionCode outside 0–4 that
            // got past validation matches no case, so the method returns the response as created
            // and nothing is written.
            switch (UserJoin.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过
                    //0：申请 1：申请通过
                    if (ControlAddData(UserID, UserJoin, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserJoin.TaskCode);
                        // GetInfoByThirdTaskCode finds the business row an earlier call created
                        // for this TaskCode. When such a row already exists, nothing is logged in
                        // this branch, so the response returned is the success that ControlAddData
                        // produced.
                        if (dt_Business.Rows.Count == 0)
                        {
                            // ActionCode 0 only logs the start. The business row is created by the
                            // first ActionCode 1, or, if 1 never arrives, by the ActionCode 2
                            // branch.
                            if (UserJoin.ActionCode == 1)
                            {
                                // The Add call that follows passes 0 in fifth position, where the
                                // approval branch passes 1, and 0 as the eighth argument. The
                                // title has no BPMType prefix here, only the user name followed by
                                // the add suffix.
                                string newtitle = UserJoin.UserName + "新增";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1000", newtitle, 0, 0, 0, UserJoin.UserID, UserJoin.UserID, 0, UserJoin.TaskCode, null, UserJoin.InstanceID);

                                // Entity2Json serializes the whole request into the log summary.
                                // Each log row therefore carries the payload as it stood after
                                // validation, including the normalized UserStatus.
                                string strlog = "同步员工新增信息申请成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                // No HR user exists yet for an add request, so the log is keyed
                                // with BusinessID "0" and TypeName "UserAdd" instead of a user ID.
                                rdata = Addlog("1000", strlog, "", "0", "UserAdd", UserJoin.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工新增信息申请开始！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                rdata = Addlog("1000", strlog, "", "0", "UserAdd", UserJoin.TaskCode);
                            }
                        }
                        // This runs for both 0 and 1, whether or not a business row already
                        // existed. The stored ActionCode therefore always follows the latest
                        // request that passed ControlAddData.
                        new BPMUserInfo().UpdateBPMUserAddActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                    }
                    else
                    {
                        // ControlAddData has already logged the intermediate-table failure and set
                        // rdata. Nothing else was written on this path.
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    // Approval also rewrites the intermediate row first. The payload stored for
                    // this TaskCode is then the one sent with the approval at the moment
                    // HR_BPM_InterfaceAdd is called with that TaskCode.
                    if (ControlAddData(UserID, UserJoin, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserJoin.TaskCode);
                        // @UserID is this method's UserID argument, not UserJoin.UserID. The
                        // argument goes to every Control and procedure call, while log keys and
                        // business rows use the entity's own UserID.
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceAdd", mylist);
                        // A ReturnCode.Code above zero means success. Zero or any negative value
                        // counts as failure, and its Message becomes NWErrMsg in the response.
                        if (rc.Code > 0)
                        {
                            //新增审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserAddActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                            string strlog = "同步员工新增信息审核成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            rdata = Addlog("1000", strlog, "", "0", "UserAdd", UserJoin.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工新增信息失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            rdata = Addlog("-1000", strlog, rc.Message, "0", "UserAdd", UserJoin.TaskCode);
                            // Returns before UpdateBPMUserAddActionCode and before any
                            // WFBusinessUserBPM change. Only the intermediate-table write and the
                            // log entries remain from this call.
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserJoin.TaskCode);
                        // A missing business row occurs when, for example, only ActionCode 0 or
                        // nothing preceded this approval. The row is then created with 1 in fifth
                        // position. An existing row gets Update(1, TaskCode), the same call that
                        // the reject and delete branches make.
                        if (dt_Business.Rows.Count == 0)
                        {
                            // The approval title adds BPMType in front: BPMType "A" and UserName
                            // "B" give "A:B" followed by the add suffix.
                            string newtitle = UserJoin.BPMType + ":" + UserJoin.UserName + "新增";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1000", newtitle, 0, 0, 1, UserJoin.UserID, UserJoin.UserID, 0, UserJoin.TaskCode, null, UserJoin.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, UserJoin.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝

                    // Rejection runs neither ControlAddData nor a stored procedure; it only stores
                    // ActionCode 3 and updates the business row. Validation lets it through only
                    // when the stored TaskStatus is at least 1 and is not 2, 3 or 4.
                    new BPMUserInfo().UpdateBPMUserAddActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                    new WFBusinessUserBPM().Update(1, UserJoin.TaskCode);

                    string strlog1 = "同步员工新增信息拒绝成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    rdata = Addlog("1000", strlog1, "", "0", "UserAdd", UserJoin.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    // Deletion skips ControlAddData, so the intermediate row keeps the payload of
                    // the last 0–2 request. Validation has already required a stored status of at
                    // least 1, other than 3 or 4, an HR user whose IsDifficulty is "-1", and a
                    // latest change record with TypeId "2".
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserJoin.TaskCode);
                    // The only difference from the approval call is @Reject, declared as a Bit and
                    // set to 1; the same procedure serves both directions.
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceAdd", mylist1);
                    if (rc1.Code > 0)
                    {
                        //新增删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserAddActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, UserJoin.TaskCode);

                        string strlog = "同步员工新增信息删除成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        // Deletion logs under the entity's UserID with TypeName "UserID", whereas
                        // the earlier add-flow logs are keyed "0"/"UserAdd".
                        rdata = Addlog("1000", strlog, "", UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工新增信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        rdata = Addlog("-1000", strlog, rc1.Message, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);

                    }
                    #endregion
                    break;
            }
            // Returns the response of the last Addlog reached, or the untouched ResponseData when
            // no case matched.
            return rdata;
        }
        /// <summary>
        /// 校验
        /// </summary>
        private bool VerifyBaseAddData(BPMUserJoinE UserJoin, ref ResponseData rdata)
        {
            // Checks run in a fixed order and stop at the first failure. A failure logs the
            // serialized entity through Addlog, puts the error into rdata and returns false. The
            // order is: TaskCode, UserName and DepartmentID must be present; then the stored
            // TaskStatus of the TaskCode is checked against the requested ActionCode; then come
            // the action-specific checks. A true result leaves rdata unchanged and, for ActionCode
            // 0–2, has normalized UserJoin.UserStatus.
            string jsonstr = "";
            string errmsg = "";
            //流程编码为空，新增失败，并插入日志
            if (PublicFuction.CNullToStr(UserJoin.TaskCode) == "")
            {
                jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                errmsg = "新增失败,系统参数TaskCode不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                return false;
            }
            //姓名，新增失败，并插入日志
            if (PublicFuction.CNullToStr(UserJoin.UserName) == "")
            {
                jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                errmsg = "新增失败,姓名不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                return false;
            }
            //部门不存在，新增失败，并插入日志
            if (PublicFuction.CNullToStr(UserJoin.DepartmentID) == "")
            {
                // DepartmentID is required for every ActionCode here, including reject and delete.
                // Whether the department exists is checked later, and only for ActionCode 0–2.
                jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                errmsg = "新增失败,部门不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                return false;
            }
            // Traced against the checks below. With no stored row, ActionCode 0–2 passes and 3 or
            // 4 fails. Stored 1 with ActionCode 3 passes. Stored 2 with ActionCode 4 passes, but
            // stored 2 with a repeated 2 fails. Stored 0 with ActionCode 4 fails, and stored 3 or
            // 4 fails for every action.
            int taskStatus = -1;
            // The condition is appended to the query as raw SQL, which is why TaskCode is escaped.
            // If several rows match, only the first row's TaskStatus is used.
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserAdd(" And TaskCode='" + SqlEscape(UserJoin.TaskCode) + "'");
            // int.Parse throws on an empty or non-numeric TaskStatus, and a database null reads as
            // an empty string through ToString. Nothing in this method catches that exception.
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                errmsg = "流程已经删除，不能再操作！";
                // This refusal is keyed by the entity's UserID with TypeName "UserID", while the
                // neighbouring refusals use "0"/"UserAdd".
                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                // An approved task accepts only deletion. Any other ActionCode, including a
                // repeated approval, is refused here.
                if (UserJoin.ActionCode != 4)
                {
                    jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (UserJoin.ActionCode > 2 && taskStatus < 1)
            {
                // An ActionCode above 2 needs a stored status of at least 1. A reject or delete
                // for a task that was never recorded, or was recorded only with ActionCode 0,
                // stops here. ActionCode values above 4 fall under the same test.
                jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                return false;
            }
            // Action-specific checks. A rejection adds nothing beyond the status rules above, and
            // unknown codes pass through the default branch with true.
            switch (UserJoin.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //部门不正确，部门不存在，新增失败，并插入日志
                    if (PublicFuction.CNullToStr(UserJoin.DepartmentID) != "")
                    {
                        System.Data.DataTable dt = new System.Data.DataTable();
                        // Existence is checked by querying SystemDepartment with the escaped ID; a
                        // null or empty result refuses the add.
                        string condition = " AND A.DepartmentID='" + SqlEscape(UserJoin.DepartmentID) + "'";
                        dt = new SystemDepartment().Query(condition);
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,部门ID不正确，部门不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        errmsg = "新增失败,部门不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                        return false;
                    }
                    //岗位不正确，岗位不存在，新增失败，并插入日志
                    if (PublicFuction.CNullToStr(UserJoin.PostID) != "" && PublicFuction.CNullToStr(UserJoin.PostID) != "0")
                    {
                        // A PostID of "" or "0" skips the lookup, so a post is optional. A given
                        // post must be returned by findIsAdd under the key "30", or the add is
                        // refused.
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("30", UserJoin.PostID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,岗位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //职位不正确，职位不存在，新增失败，并插入日志
                    if (PublicFuction.CNullToStr(UserJoin.BusinessID) != "" && PublicFuction.CNullToStr(UserJoin.BusinessID) != "0")
                    {
                        // The same optional pattern applies to BusinessID, looked up under
                        // "10400501". An empty or "0" value passes without a lookup.
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("10400501", UserJoin.BusinessID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,职位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //职级不正确，职级不存在，新增失败，并插入日志
                    if (PublicFuction.CNullToStr(UserJoin.GradeLevelID) != "" && PublicFuction.CNullToStr(UserJoin.GradeLevelID) != "0")
                    {
                        // GradeLevelID follows the same rule, looked up under "1040051170".
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("1040051170", UserJoin.GradeLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,职级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //薪酬档级不正确，薪酬档级不存在，新增失败，并插入日志
                    if (PublicFuction.CNullToStr(UserJoin.SalaryLevelID) != "" && PublicFuction.CNullToStr(UserJoin.SalaryLevelID) != "0")
                    {
                        // SalaryLevelID follows the same rule, looked up under "27"; it is the
                        // last of the four optional master-data lookups.
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("27", UserJoin.SalaryLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,薪酬档级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    if (PublicFuction.CNullToStr(UserJoin.PostTitle) != "")
                    {
                        // Any existing user whose PostTitle equals the incoming value blocks the
                        // add; the value is compared as an exact escaped literal. An empty
                        // PostTitle skips this check, so several users without one are allowed.
                        System.Data.DataTable dt = new FindUsers().QueryUsers(" and A.PostTitle='" + SqlEscape(UserJoin.PostTitle) + "' ");
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,系统中已经存在相同身份证号的员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    if (PublicFuction.CNullToStr(UserJoin.mobilePhone) != "")
                    {
                        // The same duplicate rule applies to mobilePhone. An empty phone skips it,
                        // while any existing user with the same number refuses the add.
                        System.Data.DataTable dt = new FindUsers().QueryUsers(" and A.mobilePhone='" + SqlEscape(UserJoin.mobilePhone) + "' ");
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,系统中已经存在相同手机号码的员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //备注信息长度不能超过数据库设置的长度
                    if (!string.IsNullOrEmpty(UserJoin.Remark))
                    {
                        // The limit is 800 bytes in Encoding.Default after trimming, not 800
                        // characters. In a two-byte code page, such as a Chinese system default on
                        // .NET Framework, 400 Chinese characters make exactly 800 bytes and pass,
                        // while 401 fail. Where Encoding.Default is UTF-8, as on .NET Core, such
                        // characters take 3 bytes each, so 266 pass and 267 fail.
                        if (System.Text.Encoding.Default.GetByteCount(UserJoin.Remark.Trim()) > 800)
                        {
                            jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    // UserStatus is rewritten on the caller's entity: any value other than 2
                    // becomes 1. The same object is later serialized and passed to AddBPMUserAdd,
                    // so the intermediate table receives the normalized value. This also happens
                    // on an IsVerify dry run.
                    if (UserJoin.UserStatus != 2)
                    {
                        UserJoin.UserStatus = 1;
                    }


                    // 添加员工黑名单控制
                    if (new SystemParamValue().getParamValue("10400550", "1") == "1")
                    {
                        // PostTitle and UserName come from the request. A null PostTitle passes
                        // the != "" test and SqlEscape turns it into an empty literal, so the
                        // query then looks for blacklist rows whose PostTitle is ''.
                        string postTitle = UserJoin.PostTitle;
                        string userName = UserJoin.UserName;
                        //根据身份证查询黑名单
                        if (postTitle != "")
                        {
                            if (new BlackList().Query(string.Format(" And A.PostTitle = '{0}'", SqlEscape(postTitle))).Rows.Count > 0)
                            {
                                jsonstr = "同步员工新增信息失败，已列入黑名单！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                errmsg = "新增失败,已列入黑名单！";
                                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                                return false;
                            }
                        }
                        //根据姓名查询黑名单
                        if (userName != "")
                        {
                            // A name match counts only for blacklist rows with no PostTitle. Rows
                            // that carry a PostTitle are matched by the query above, so an entry
                            // listed with a PostTitle does not block by name alone.
                            if (new BlackList().Query(string.Format(" And A.UserName = '{0}' and A.PostTitle is null", SqlEscape(userName))).Rows.Count > 0)
                            {
                                jsonstr = "同步员工新增信息失败，已列入黑名单！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                errmsg = "新增失败,已列入黑名单！";
                                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                                return false;
                            }
                        }
                    }

                    #endregion
                    break;
                // A rejection needs no data checks beyond the status rules already applied.
                case 3:
                    break;
                case 4:
                    //只有新增之后没有其他变动的员工才能删除
                    if (UserJoin.UserID == 0)
                    {
                        jsonstr = "同步员工新增信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        errmsg = "新增删除失败,UserID不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                        return false;
                    }
                    // isDifficulty is "" when the user row is missing, and an empty value then
                    // fails the "-1" test below whenever a change record exists.
                    DataTable dttableUser = new COSystemLib.Ado.SystemUsers().findUser(UserJoin.UserID.ToString());
                    string isDifficulty = dttableUser != null && dttableUser.Rows.Count > 0 ? dttableUser.Rows[0]["IsDifficulty"].ToString() : "";
                    // Rows[0] is read as the user's most recent change record.
                    DataTable dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserJoin.UserID.ToString() + "'");
                    if (dt_Change.Rows.Count > 0)
                    {
                        DataRow row = dt_Change.Rows[0];
                        string typeid = row["TypeId"].ToString();
                        // In this flow only an IsDifficulty of "-1" allows deletion. Any other
                        // value, including the empty string of a missing user, is refused; the
                        // join flow's delete accepts "1" instead.
                        if (isDifficulty != "-1")
                        {
                            jsonstr = "同步员工新增信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增删除失败,员工已经不是新进员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                            return false;
                        }
                        // The latest change record must have TypeId "2". Any other type is
                        // reported as a change made after the add, and deletion is refused.
                        if (typeid != "2")
                        {
                            jsonstr = "同步员工新增信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            errmsg = "新增删除失败,员工新增之后已有新的变动记录！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        // A user without any change record cannot be deleted through this flow
                        // either.
                        jsonstr = "同步员工新增信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        rdata = Addlog("-1000", jsonstr, "新增删除失败，员工没有新增信息！", UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                        return false;
                    }
                    break;
                default:
                    break;
            }
            // Reached only when every applicable check passed; rdata is untouched.
            return true;
        }
        /// <summary>
        /// 控制新增的信息
        /// </summary>
        private bool ControlAddData(long UserID, BPMUserJoinE JoinE, ref ResponseData rdata)
        {
            // Writes the whole entity, together with the operator UserID argument, into the
            // intermediate table. This happens for every ActionCode 0–2 request, including repeats
            // of the same TaskCode; whether a repeat inserts or updates is up to AddBPMUserAdd. A
            // Code above zero counts as success.
            ReturnCode newrc = new BPMUserInfo().AddBPMUserAdd(UserID, JoinE);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工新增信息插入中间表成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(JoinE);
                // The success response is usually replaced by a later Addlog in the caller. It is
                // returned as-is only when nothing else gets logged, as for ActionCode 0 or 1 when
                // the business row already exists.
                rdata = Addlog("1000", jsonstr, "同步员工新增信息,插入中间表成功", JoinE.UserID.ToString(), "UserID", JoinE.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工新增信息插入中间表失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(JoinE);
                // The failure response carries the ReturnCode message behind a fixed prefix in
                // NWErrMsg. The log summary holds only the serialized entity.
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, JoinE.UserID.ToString(), "UserID", JoinE.TaskCode);
                return false;
            }
        }
        #endregion

        #region 入职情况
        /// <summary>
        /// 同步员工入职信息
        /// </summary>
        public ResponseData SyncUserJoin(BPMUserJoinE UserJoin, long UserID)
        {
            // Join flow with the same stages as SyncUserAdd, using VerifyBaseJoinData, the join
            // intermediate table, HR_BPM_InterfaceJoin and the business code "1001".
            ResponseData rdata = new ResponseData();
            // Both tables start empty and are replaced by VerifyBaseJoinData only when IsNewAdd is
            // not 1. The later checks read Rows.Count on them either way, so starting from empty
            // tables, rather than null, keeps those reads from throwing.
            DataTable Dt_User = new DataTable();
            DataTable Dt_JobSeeker = new DataTable();
            bool istrue = VerifyBaseJoinData(UserJoin, ref rdata, ref Dt_User, ref Dt_JobSeeker);
            if (!istrue)
                return rdata;
            // Dry-run exit after full validation, as in the other flows.
            if (UserJoin.IsVerify == 1)
            {
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }
            switch (UserJoin.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过
                    //0：申请 1：申请通过
                    if (ControlJoinData(UserID, UserJoin, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserJoin.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            if (UserJoin.ActionCode == 1)
                            {
                                // The Add that follows passes JobSeekerID in eighth position,
                                // where the approval branch passes 0. A business row created at
                                // ActionCode 1 therefore records the JobSeekerID.
                                string newtitle = UserJoin.UserName + "入职";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1001", newtitle, 0, 0, 0, UserJoin.UserID, UserJoin.UserID, UserJoin.JobSeekerID, UserJoin.TaskCode, null, UserJoin.InstanceID);

                                string strlog = "同步员工入职信息申请成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                // Logs are keyed by UserID when it is positive and by JobSeekerID
                                // otherwise. For example, UserID 0 with JobSeekerID 57 gives
                                // BusinessID "57" and TypeName "JobSeekerID".
                                rdata = Addlog("1000", strlog, "", UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工入职信息申请开始！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                rdata = Addlog("1000", strlog, "", UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            }
                        }
                        // The stored action code follows each accepted 0 or 1 request, whether or
                        // not the business row already existed.
                        new BPMUserInfo().UpdateBPMUserJoinActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    // Approval writes the intermediate join row again before HR_BPM_InterfaceJoin
                    // runs for the same TaskCode.
                    if (ControlJoinData(UserID, UserJoin, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserJoin.TaskCode);
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceJoin", mylist);
                        if (rc.Code > 0)
                        {
                            //入职审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserJoinActionCode(UserJoin.TaskCode, UserJoin.ActionCode);

                            string strlog = "同步员工入职信息审核成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            // The approval log is keyed by the entity's UserID even when the
                            // request carried only a JobSeekerID; in that case BusinessID is "0".
                            rdata = Addlog("1000", strlog, "", UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工入职信息失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            rdata = Addlog("-1000", strlog, rc.Message, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                            // Returns with the procedure's message. The stored action code and the
                            // business row stay as they were.
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserJoin.TaskCode);
                        // Creates the business row if the 0/1 stage never did, otherwise updates
                        // it. The eighth argument is 0 here, unlike the ActionCode 1 branch.
                        if (dt_Business.Rows.Count == 0)
                        {
                            string newtitle = UserJoin.BPMType + ":" + UserJoin.UserName + "入职";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1001", newtitle, 0, 0, 1, UserJoin.UserID, UserJoin.UserID, 0, UserJoin.TaskCode, null, UserJoin.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, UserJoin.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝
                    // Rejection only stores ActionCode 3 and updates the business row; no
                    // procedure runs.
                    new BPMUserInfo().UpdateBPMUserJoinActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                    new WFBusinessUserBPM().Update(1, UserJoin.TaskCode);

                    string strlog1 = "同步员工入职信息拒绝成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    rdata = Addlog("1000", strlog1, "", UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    // Deletion calls HR_BPM_InterfaceJoin with @Reject set to 1, after
                    // VerifyBaseJoinData has required IsDifficulty "1" and a latest change record
                    // with TypeId "2".
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserJoin.TaskCode);
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceJoin", mylist1);
                    if (rc1.Code > 0)
                    {
                        //入职删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserJoinActionCode(UserJoin.TaskCode, UserJoin.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, UserJoin.TaskCode);

                        string strlog = "同步员工入职信息删除成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        rdata = Addlog("1000", strlog, "", UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工入职信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        rdata = Addlog("-1000", strlog, rc1.Message, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    }
                    #endregion
                    break;
            }
            return rdata;
        }
        /// <summary>
        /// 校验
        /// </summary>
        private bool VerifyBaseJoinData(BPMUserJoinE UserJoin, ref ResponseData rdata, ref System.Data.DataTable dt_User, ref System.Data.DataTable dt_JobSeeker)
        {

            #region 入职前处理 删除流程
            //手动入职
            if (UserJoin.IsNewAdd != 1)
            {
                //EHR 系统不存在员工信息 ID和人才ID同时为空或者等于0
                if (PublicFuction.CNullToInt64(UserJoin.UserID) == 0 && PublicFuction.CNullToInt64(UserJoin.JobSeekerID) == 0)
                {
                    // Join validation. When IsNewAdd is not 1, the request must name an existing
                    // HR user or job seeker, and those lookups fill dt_User and dt_JobSeeker for
                    // the checks further down. The status rules follow. For ActionCode 0–2 come
                    // dates, master data, duplicates (only for IsNewAdd "1"), change history,
                    // blacklist and headcount limits; ActionCode 4 has its deletability rules.
                    // This first check fails when both IDs are zero or empty.
                    string jsonstr = "同步员工入职信息失败，员工ID和人才库ID为空或者0！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    string errmsg = "入职失败,员工ID为空或者0！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    return false;
                }
                //如果UserID字段含有值但是值在员工表中不存在
                dt_User = new COSystemLib.Ado.SystemUsers().findUser(UserJoin.UserID.ToString());
                // findUser runs even for UserID 0. Only a positive UserID without a matching row
                // fails, so a request carrying only a JobSeekerID continues with whatever findUser
                // returned.
                if (PublicFuction.CNullToInt64(UserJoin.UserID) > 0 && (dt_User == null || dt_User.Rows.Count == 0))
                {
                    string jsonstr = "同步员工入职信息失败，员工不存在！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    string errmsg = "入职失败,员工不存在！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    return false;
                }
                //人才库不存在员工信息 
                dt_JobSeeker = new JobSeeker().GetJobInfo(UserJoin.JobSeekerID);
                // GetJobInfo is likewise always called, and a positive JobSeekerID must match a
                // row. Both IDs may be set, in which case both must exist.
                if (PublicFuction.CNullToInt64(UserJoin.JobSeekerID) > 0 && (dt_JobSeeker == null || dt_JobSeeker.Rows.Count == 0))
                {
                    string jsonstr = "同步员工入职信息失败，人才库不存在该员工！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    string errmsg = "入职失败,人才库不存在该员工！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.JobSeekerID.ToString(), "JobSeekerID", UserJoin.TaskCode);
                    return false;
                }
            }
            // The status comes from the join intermediate table, and the same rules as in the add
            // flow follow: deleted and rejected tasks are closed, approved tasks accept only
            // deletion, and reject or delete needs a recorded task.
            int taskStatus = -1;
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserJoin(" And TaskCode='" + SqlEscape(UserJoin.TaskCode) + "'");
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                string errmsg = "流程已经删除，不能再操作！";
                // Status refusals in this flow are keyed by the entity's UserID, which logs as "0"
                // for a request that carries only a JobSeekerID.
                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                string errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                if (UserJoin.ActionCode != 4)
                {
                    string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                    string errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (UserJoin.ActionCode > 2 && taskStatus < 1)
            {
                string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                string errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                return false;
            }
            #endregion

            switch (UserJoin.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //入职日期控制
                    if (string.IsNullOrEmpty(UserJoin.JoinDate.ToString()))
                    {
                        string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        string errmsg = "入职失败,入职日期不能为空！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                        return false;
                    }
                    // A beginWorkDate that converts to a date earlier than JoinDate refuses the
                    // join, while the same instant passes. For example, joining on the 10th with
                    // beginWorkDate on the 5th of the same month fails. A null or empty
                    // beginWorkDate skips the comparison.
                    if (!string.IsNullOrEmpty(UserJoin.JoinDate.ToString())
                        && UserJoin.beginWorkDate != null
                        && !string.IsNullOrEmpty(UserJoin.beginWorkDate.ToString())
                        && UserJoin.JoinDate > PublicFuction.CNullToDate(UserJoin.beginWorkDate))
                    {
                        string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        string errmsg = "入职失败,入职日期不能迟于转正日期！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                        return false;
                    }
                    //部门不正确，部门不存在，入职失败
                    if (PublicFuction.CNullToStr(UserJoin.DepartmentID) != "")
                    {
                        // Unlike the add flow, an empty DepartmentID skips the department check
                        // instead of failing.
                        System.Data.DataTable dt = new System.Data.DataTable();
                        string condition = " AND A.DepartmentID='" + SqlEscape(UserJoin.DepartmentID) + "'";
                        dt = new SystemDepartment().Query(condition);
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,部门不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //岗位不正确，岗位不存在，入职失败
                    if (PublicFuction.CNullToStr(UserJoin.PostID) != "" && PublicFuction.CNullToStr(UserJoin.PostID) != "0")
                    {
                        // The optional master-data checks work as in the add flow: "" or "0" skips
                        // the check, and any other value must be returned by findIsAdd under its
                        // key.
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("30", UserJoin.PostID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,岗位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //职位不正确，职位不存在，入职失败
                    if (PublicFuction.CNullToStr(UserJoin.BusinessID) != "" && PublicFuction.CNullToStr(UserJoin.BusinessID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("10400501", UserJoin.BusinessID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,职位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //职级不正确，职级不存在，入职失败
                    if (PublicFuction.CNullToStr(UserJoin.GradeLevelID) != "" && PublicFuction.CNullToStr(UserJoin.GradeLevelID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("1040051170", UserJoin.GradeLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,职级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //薪酬档级不正确，薪酬档级不存在，入职失败
                    if (PublicFuction.CNullToStr(UserJoin.SalaryLevelID) != "" && PublicFuction.CNullToStr(UserJoin.SalaryLevelID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("27", UserJoin.SalaryLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,薪酬档级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            return false;
                        }
                    }

                    // The duplicate PostTitle and mobilePhone checks apply only when IsNewAdd is
                    // "1". Their failures use the add-flow wording and the "0"/"UserAdd" log key.
                    if (PublicFuction.CNullToStr(UserJoin.IsNewAdd) == "1" && PublicFuction.CNullToStr(UserJoin.PostTitle) != "")
                    {
                        System.Data.DataTable dt = new FindUsers().QueryUsers(" and A.PostTitle='" + SqlEscape(UserJoin.PostTitle) + "' ");
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            string jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "新增失败,系统中已经存在相同身份证号的员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }

                    if (PublicFuction.CNullToStr(UserJoin.IsNewAdd) == "1" && PublicFuction.CNullToStr(UserJoin.mobilePhone) != "")
                    {
                        System.Data.DataTable dt = new FindUsers().QueryUsers(" and A.mobilePhone='" + SqlEscape(UserJoin.mobilePhone) + "' ");
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            string jsonstr = "同步员工新增信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "新增失败,系统中已经存在相同手机号码的员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserAdd", UserJoin.TaskCode);
                            return false;
                        }
                    }

                    if (!string.IsNullOrEmpty(UserJoin.Remark))
                    {
                        //备注信息长度不能超过数据库设置的长度
                        if (System.Text.Encoding.Default.GetByteCount(UserJoin.Remark.Trim()) > 800)
                        {
                            string jsonstr = "同步员工入职信息失败" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID > 0 ? UserJoin.UserID.ToString() : UserJoin.JobSeekerID.ToString(), UserJoin.UserID > 0 ? "UserID" : "JobSeekerID", UserJoin.TaskCode);
                            return false;
                        }

                    }
                    // As in the add flow, UserStatus on the caller's entity becomes 1 unless it is
                    // 2, before ControlJoinData stores the entity.
                    if (UserJoin.UserStatus != 2)
                    {
                        UserJoin.UserStatus = 1;
                    }
                    //是否审核：入职，判断是否存在相应的转正，离职等信息
                    ReturnCode rc = new ReturnCode();
                    // The history checks apply only to a positive UserID, so a request with only a
                    // JobSeekerID skips them entirely.
                    if (PublicFuction.CNullToInt64(UserJoin.UserID) > 0)
                    {
                        // LastChargeDetail is used here, whereas the delete branch uses
                        // QueryLastDetail. Rows[0] is read as the latest record.
                        System.Data.DataTable dtchange = new ChangeDetail().LastChargeDetail(UserJoin.UserID.ToString());
                        if (dtchange.Rows.Count > 0)
                        {
                            DataRow row = dtchange.Rows[0];
                            string typeid = row["TypeId"].ToString();
                            // With JoinType 1, the latest record must have TypeId "1", "5" or "4";
                            // any other type, for example "2", refuses the join. Other JoinType
                            // values skip this test.
                            if (UserJoin.JoinType == 1 && typeid != "1" && typeid != "5" && typeid != "4")//新进员工不能有转正，离职和入职的记录
                            {
                                string jsonstr = "同步员工入职信息失败，员工已经入职，并且存在入职时间后的变动！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,员工已经入职，并且存在入职时间后的变动！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                            // The latest record's ForceDate is parsed with CStrToDate; only TypeId
                            // "4" compares it.
                            DateTime forcedate = PublicFuction.CStrToDate(row["ForceDate"].ToString());
                            // For TypeId "4" the join must not come before that record's
                            // ForceDate. A ForceDate on the 10th with a JoinDate on the 9th fails,
                            // while the same instant passes.
                            if (typeid == "4")//离职员工必须大于离职时间
                            {
                                if (forcedate > UserJoin.JoinDate)
                                {
                                    string jsonstr = "同步员工入职信息失败，入职日期小于离职日期！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                    string errmsg = "入职失败,入职日期小于离职日期！";
                                    rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                    return false;
                                }
                            }
                            // For TypeId "1", a stored BeginWorkDate, if present, must not be
                            // earlier than JoinDate, with JoinDate cut to yyyy-MM-dd before the
                            // comparison. TypeId "5" passes without a date check. For example, a
                            // BeginWorkDate on the 5th with a JoinDate on the 10th fails.
                            if (typeid == "1" || typeid == "5")//实习或者编外必须转正
                            {
                                //HR_Users中是否存在转正日期
                                string date = dt_User.Rows.Count > 0 ? dt_User.Rows[0]["BeginWorkDate"].ToString() : "";
                                //有转正日期、执行种类是转正 、转正日期早于入职日期 （只有一个判断条件为true,即可认为此项合法）                                
                                if (typeid == "1" && dt_User.Rows.Count > 0)
                                    if (!string.IsNullOrEmpty(date) && PublicFuction.CNullToDate(date) < PublicFuction.CNullToDate(UserJoin.JoinDate.ToString("yyyy-MM-dd")))
                                    {
                                        string jsonstr = "同步员工入职信息失败，入职日期大于转正日期！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                        string errmsg = "入职失败,入职日期大于转正日期！";
                                        rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                        return false;
                                    }
                            }
                        }
                        else
                        {
                            // With no change record, the same BeginWorkDate rule applies whatever
                            // the JoinType. When dt_User is empty the date is "" and the rule
                            // passes.
                            string date = dt_User.Rows.Count > 0 ? dt_User.Rows[0]["BeginWorkDate"].ToString() : "";
                            //没有转正日期或者（有转正日期 但转正日期的日期 早于入职日期的日期）                            
                            if (!string.IsNullOrEmpty(date) && PublicFuction.CNullToDate(date) < PublicFuction.CNullToDate(UserJoin.JoinDate.ToString("yyyy-MM-dd")))
                            {
                                string jsonstr = "同步员工入职信息失败，入职日期大于转正日期！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,入职日期大于转正日期！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                        }
                    }
                    #region 添加员工黑名单控制
                    // The blacklist values come from the stored HR user row or, failing that, from
                    // the job seeker row, whose IDCard and Name columns are used as PostTitle and
                    // UserName. They do not come from the request. With IsNewAdd 1 both tables are
                    // empty, so none of the three blacklist tests run.
                    if (new SystemParamValue().getParamValue("10400550", "1") == "1")
                    {
                        string postTitle = "";
                        string userName = "";
                        if (dt_User.Rows.Count > 0)
                        {
                            postTitle = dt_User.Rows[0]["Posttitle"].ToString();
                            userName = dt_User.Rows[0]["UserName"].ToString();
                        }
                        else if (dt_JobSeeker.Rows.Count > 0)
                        {
                            postTitle = dt_JobSeeker.Rows[0]["IDCard"].ToString();
                            userName = dt_JobSeeker.Rows[0]["Name"].ToString();
                        }
                        //判断员工是否在黑名单中
                        if (dt_User.Rows.Count > 0)
                        {
                            // A stored IsBlackList of "1" refuses the join before any blacklist
                            // table is queried.
                            if (dt_User.Rows[0]["IsBlackList"].ToString() == "1")
                            {
                                string jsonstr = "同步员工入职信息失败，已列入黑名单！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,已列入黑名单！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                        }
                        //根据身份证查询黑名单
                        if (postTitle != "")
                        {
                            if (new BlackList().Query(string.Format(" And A.PostTitle = '{0}'", SqlEscape(postTitle))).Rows.Count > 0)
                            {
                                string jsonstr = "同步员工入职信息失败，已列入黑名单！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,已列入黑名单！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                        }
                        //根据姓名查询黑名单
                        if (userName != "")
                        {
                            if (new BlackList().Query(string.Format(" And A.UserName = '{0}' and A.PostTitle is null", SqlEscape(userName))).Rows.Count > 0)
                            {
                                string jsonstr = "同步员工入职信息失败，已列入黑名单！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,已列入黑名单！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                        }
                    }
                    #endregion

                    #region 部门定编控制
                    //是否开启部门岗位定编控制
                    string DEP_POST = new SystemParamValue().getParamValue("10400564", "1");
                    // Post headcount control runs when getParamValue("10400564", "1") returns "1".
                    // PostControl returning true refuses the join. The entity's UserID goes along
                    // as a string, which is "0" for a request with only a JobSeekerID.
                    if (DEP_POST == "1")
                    {
                        if (new SystemUsers().PostControl(UserJoin.DepartmentID, UserJoin.PostID, UserJoin.UserID.ToString()))
                        {
                            string jsonstr = "入职失败！原因：当前部门岗位定编人员已满，不能再新增员工！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职失败,当前部门岗位定编人员已满，不能再新增员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    //是否开启部门定编控制
                    string DEP = new SystemParamValue().getParamValue("10400561", "1");
                    // Department headcount control is switched on by getParamValue("10400561",
                    // "1").
                    if (DEP == "1")
                    {
                        // A second read of the same parameter with "3", together with
                        // IsWaitingJoin, picks between the two OverDeptFixed overloads below.
                        string DEP_CTRL = new SystemParamValue().getParamValue("10400561", "3");
                        //HR_BPM_InterfaceJoin接口调用，新进员工不用控开启控制信息为在职和待入职，其他程序(招聘) 开启控制信息为在职
                        if (DEP_CTRL == "1" && UserJoin.IsWaitingJoin.ToString() == "1")
                        {
                            // The three-argument overload reports an exceeded limit through a
                            // negative Code. The message then lists FixedPersons, CntPersons and
                            // WaitingJoinNum taken from GetDeptFixed.
                            ReturnCode WaitingJoin = new SystemUsers().OverDeptFixed(UserJoin.DepartmentID, "", "1");
                            if (WaitingJoin.Code < 0)
                            {
                                Hashtable curDepFixed = new SystemUsers().GetDeptFixed(UserJoin.DepartmentID);
                                string paramMaxFixedNum = string.Empty;
                                string paramCurUserCount = string.Empty;
                                string paramWaitingJoin = string.Empty;
                                // If GetDeptFixed returns null or an empty table, the figures stay
                                // empty and the message shows blanks after each label.
                                if (curDepFixed != null && curDepFixed.Count > 0)
                                {
                                    paramMaxFixedNum = PublicFuction.CNullToInt64(curDepFixed["FixedPersons"].ToString()).ToString();
                                    paramCurUserCount = PublicFuction.CNullToInt64(curDepFixed["CntPersons"].ToString()).ToString();
                                    paramWaitingJoin = PublicFuction.CNullToInt64(curDepFixed["WaitingJoinNum"].ToString()).ToString();
                                }
                                string jsonstr = "入职失败！原因：当前部门待入职人员已满，不能再新增员工！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,当前部门待入职人员已满，不能再新增员工！\r\n部门编制:" + paramMaxFixedNum + " 部门在职:" + paramCurUserCount + " 待入职限额:" + paramWaitingJoin + " ";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                        }
                        else
                        {
                            // The two-argument overload returns true when the department is over
                            // its limit. That refuses the join, with the fixed and current counts
                            // in the message.
                            if (new SystemUsers().OverDeptFixed(UserJoin.DepartmentID, ""))
                            {
                                Hashtable curDepFixed = new SystemUsers().GetDeptFixed(UserJoin.DepartmentID);
                                string paramMaxFixedNum = string.Empty;
                                string paramCurUserCount = string.Empty;
                                if (curDepFixed != null && curDepFixed.Count > 0)
                                {
                                    paramMaxFixedNum = PublicFuction.CNullToInt64(curDepFixed["FixedPersons"].ToString()).ToString();
                                    paramCurUserCount = PublicFuction.CNullToInt64(curDepFixed["CntPersons"].ToString()).ToString();
                                }
                                string jsonstr = "入职失败！原因：当前部门定编人员已满，不能再新增员工！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                                string errmsg = "入职失败,当前部门定编人员已满，不能再新增员工！\r\n部门编制:" + paramMaxFixedNum + " 部门在职:" + paramCurUserCount + " ";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                                return false;
                            }
                        }
                    }
                    #endregion
                    #endregion
                    break;
                case 3:
                    break;
                case 4:
                    //只有入职之后没有其他变动的新进员工才能删除
                    System.Data.DataTable dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserJoin.UserID.ToString() + "'");
                    // dt_User is empty when IsNewAdd was 1 or findUser found nothing, so it is
                    // loaded here from the entity's UserID.
                    if (dt_User == null || dt_User.Rows.Count == 0)
                        dt_User = new COSystemLib.Ado.SystemUsers().findUser(UserJoin.UserID.ToString());
                    string isDifficulty = dt_User != null && dt_User.Rows.Count > 0 ? dt_User.Rows[0]["IsDifficulty"].ToString() : "";
                    if (dt_Change.Rows.Count > 0)
                    {
                        DataRow row = dt_Change.Rows[0];
                        string typeid = row["TypeId"].ToString();
                        // Deleting a join needs IsDifficulty "1" and a latest change record with
                        // TypeId "2". A missing user yields "" and is refused whenever a change
                        // record exists, and no change record at all is refused below.
                        if (isDifficulty != "1")
                        {
                            string jsonstr = "同步员工入职信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职删除失败,员工已经不是新进员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                            return false;
                        }
                        if (typeid != "2")
                        {
                            string jsonstr = "同步员工入职信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                            string errmsg = "入职删除失败,员工入职之后已有新的变动记录！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        string jsonstr = "同步员工入职信息删除失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(UserJoin);
                        rdata = Addlog("-1000", jsonstr, "入职删除失败，员工没有入职信息！", UserJoin.UserID.ToString(), "UserID", UserJoin.TaskCode);
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 控制插入的信息
        /// </summary>
        private bool ControlJoinData(long UserID, BPMUserJoinE JoinE, ref ResponseData rdata)
        {
            // Works like ControlAddData, but writes to the join intermediate table. It logs
            // success or failure and returns whether Code was above zero.
            ReturnCode newrc = new BPMUserInfo().AddBPMUserJoin(UserID, JoinE);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工入职信息插入中间表成功！" + PublicFunction.Entity2Json<BPMUserJoinE>(JoinE);
                rdata = Addlog("1000", jsonstr, "同步员工入职信息,插入中间表成功", JoinE.UserID.ToString(), "UserID", JoinE.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工入职信息插入中间表失败！" + PublicFunction.Entity2Json<BPMUserJoinE>(JoinE);
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, JoinE.UserID.ToString(), "UserID", JoinE.TaskCode);
                return false;
            }
        }
        #endregion

        #region 转正情况
        /// <summary>
        /// 同步员工转正信息
        /// </summary>
        public ResponseData SyncUserZhuanzheng(BPMUserZhuanZhengE UserZhuanZ, long UserID)
        {
            // ZhuanZheng flow with the same stages, using VerifyZhuanZhengData, its own
            // intermediate table, HR_BPM_InterfaceZhuanZheng and the business code "1002".
            ResponseData rdata = new ResponseData();
            bool istrue = VerifyZhuanZhengData(UserZhuanZ, ref rdata);
            if (!istrue)
                return rdata;
            if (UserZhuanZ.IsVerify == 1)
            {
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }
            switch (UserZhuanZ.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过

                    //0：申请 1：申请通过
                    if (ControlZhuanZhengData(UserID, UserZhuanZ, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserZhuanZ.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            if (UserZhuanZ.ActionCode == 1)
                            {
                                // The ActionCode 1 title has no BPMType prefix; the approval
                                // branch adds one.
                                string newtitle = UserZhuanZ.UserName + "转正";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1002", newtitle, 0, 0, 0, UserZhuanZ.UserID, UserZhuanZ.UserID, 0, UserZhuanZ.TaskCode, null, UserZhuanZ.InstanceID);

                                string strlog = "同步员工转正信息申请成功！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                                rdata = Addlog("1000", strlog, "", UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工转正信息申请开始！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                                rdata = Addlog("1000", strlog, "", UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                            }
                        }
                        else
                        {
                            // Unlike the add and join flows, an existing business row is logged as
                            // a modification. A repeated 0 or 1 therefore returns this log rather
                            // than the ControlZhuanZhengData response.
                            string strlog = "同步员工转正信息申请修改！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                            rdata = Addlog("1000", strlog, "", UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                        }
                        // The stored action code follows every accepted 0 or 1.
                        new BPMUserInfo().UpdateBPMUserZhuanZhengActionCode(UserZhuanZ.TaskCode, UserZhuanZ.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    if (ControlZhuanZhengData(UserID, UserZhuanZ, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserZhuanZ.TaskCode);
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceZhuanZheng", mylist);
                        if (rc.Code > 0)
                        {
                            //转正审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserZhuanZhengActionCode(UserZhuanZ.TaskCode, UserZhuanZ.ActionCode);
                            string strlog = "同步员工转正信息审核成功！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                            rdata = Addlog("1000", strlog, "", UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工转正信息失败！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                            rdata = Addlog("-1000", strlog, rc.Message, UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                            // On failure the stored action code and the business row keep their
                            // previous values; only the intermediate write and the logs remain.
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserZhuanZ.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            // Creates the business row with a BPMType-prefixed title if the 0/1
                            // stage did not, otherwise calls Update(1, TaskCode).
                            string newtitle = UserZhuanZ.BPMType + ":" + UserZhuanZ.UserName + "转正";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1002", newtitle, 0, 0, 1, UserZhuanZ.UserID, UserZhuanZ.UserID, 0, UserZhuanZ.TaskCode, null, UserZhuanZ.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, UserZhuanZ.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝
                    // Rejection only stores ActionCode 3 and updates the business row.
                    new BPMUserInfo().UpdateBPMUserZhuanZhengActionCode(UserZhuanZ.TaskCode, UserZhuanZ.ActionCode);
                    new WFBusinessUserBPM().Update(1, UserZhuanZ.TaskCode);

                    string strlog1 = "同步员工转正信息拒绝成功！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                    rdata = Addlog("1000", strlog1, "", UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    // Deletion calls the procedure with @Reject set to 1. Validation has already
                    // required IsDifficulty "2" and a latest change record with TypeId "2".
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserZhuanZ.TaskCode);
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceZhuanZheng", mylist1);
                    if (rc1.Code > 0)
                    {
                        //转正删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserZhuanZhengActionCode(UserZhuanZ.TaskCode, UserZhuanZ.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, UserZhuanZ.TaskCode);

                        string strlog = "同步员工转正信息删除成功！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                        rdata = Addlog("1000", strlog, "", UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工转正信息删除失败！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuanZ);
                        rdata = Addlog("-1000", strlog, rc1.Message, UserZhuanZ.UserID.ToString(), "UserID", UserZhuanZ.TaskCode);
                    }
                    #endregion
                    break;
            }
            return rdata;
        }
        /// <summary>
        /// 转正验证
        /// </summary>
        private bool VerifyZhuanZhengData(BPMUserZhuanZhengE UserZhuangZ, ref ResponseData rdata)
        {
            // ZhuanZheng validation covers the TaskCode, a positive UserID with an HR user row,
            // and the stored status. For ActionCode 0–2 it then checks BPMType, BeginWorkDate,
            // master data, Remark length and change history; for ActionCode 4 it checks
            // deletability. The user row loaded here is read again later, and Rows[0] cannot be
            // missing because an absent row has already failed.
            string jsonstr = ""; string errmsg = "";
            //流程Code无效                
            if (string.IsNullOrEmpty(UserZhuangZ.TaskCode))
            {
                jsonstr = "同步员工转正信息操作失败，流程Code不能为空！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                errmsg = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }
            //UserID不存在
            if (PublicFuction.CNullToInt64(UserZhuangZ.UserID) == 0)
            {
                jsonstr = "同步员工转正信息失败，员工ID为空或者0！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                errmsg = "转正失败,员工ID为空或者0！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }
            //如果UserID字段含有值但是值在员工表中不存在
            System.Data.DataTable dt_User = new COSystemLib.Ado.SystemUsers().Query(" And A.UserID='" + UserZhuangZ.UserID.ToString() + "'");
            // The user is found through SystemUsers.Query with a UserID filter, not through
            // findUser as in the join flow.
            if (dt_User == null || dt_User.Rows.Count == 0)
            {
                jsonstr = "同步员工转正信息失败，员工不存在！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                errmsg = "转正失败,员工不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }

            int taskStatus = -1;
            // The status is read from the ZhuanZheng intermediate table. As elsewhere, an empty or
            // non-numeric TaskStatus makes int.Parse throw.
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserZhuanZheng(" And TaskCode='" + SqlEscape(UserZhuangZ.TaskCode) + "'");
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                jsonstr = "同步员工转正信息失败" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                errmsg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                jsonstr = "同步员工转正信息失败" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                if (UserZhuangZ.ActionCode != 4)
                {
                    jsonstr = "同步员工转正信息失败" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                    errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (UserZhuangZ.ActionCode > 2 && taskStatus < 1)
            {
                jsonstr = "同步员工转正信息失败" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }

            switch (UserZhuangZ.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //BPMType不正确，转正失败
                    if (string.IsNullOrEmpty(UserZhuangZ.BPMType))
                    {
                        // BPMType is required in this flow, while the add and join flows never
                        // test it.
                        jsonstr = "同步员工转正信息失败" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                        errmsg = "转正失败,流程来源不能为空！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                        return false;
                    }
                    //转正日期控制
                    if (string.IsNullOrEmpty(UserZhuangZ.BeginWorkDate.ToString()))
                    {
                        jsonstr = "同步员工转正信息失败，转正日期不能为空！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                        errmsg = "转正失败,转正日期不能为空！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                        return false;
                    }

                    //部门不正确，部门不存在，转正失败
                    if (!string.IsNullOrEmpty(UserZhuangZ.DepartmentID))
                    {
                        // An empty DepartmentID skips the department check.
                        System.Data.DataTable dt = new System.Data.DataTable();
                        string condition = " AND A.DepartmentID='" + SqlEscape(UserZhuangZ.DepartmentID) + "'";
                        dt = new SystemDepartment().Query(condition);
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工转正信息失败，部门不存在！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正失败,部门不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    //岗位不正确，岗位不存在，转正失败
                    if (PublicFuction.CNullToStr(UserZhuangZ.PostID) != "" && PublicFuction.CNullToStr(UserZhuangZ.PostID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("30", UserZhuangZ.PostID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工转正信息失败，岗位不存在！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正失败,岗位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    //职位不正确，职位不存在，转正失败
                    if (PublicFuction.CNullToInt64(UserZhuangZ.BusinessID) > 0)
                    {
                        // BusinessID, GradeLevelID and SalaryLevelID are looked up only when they
                        // convert to a positive Int64 through CNullToInt64. The other flows
                        // instead test for a string that is neither "" nor "0".
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("10400501", UserZhuangZ.BusinessID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工转正信息失败，职位不存在！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正失败,职位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    //职级不正确，职级不存在，转正失败
                    if (PublicFuction.CNullToInt64(UserZhuangZ.GradeLevelID) > 0)
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("1040051170", UserZhuangZ.GradeLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工转正信息失败，职级不存在！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正失败,职级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    //薪酬档级不正确，薪酬档级不存在，转正失败
                    if (PublicFuction.CNullToInt64(UserZhuangZ.SalaryLevelID) > 0)
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("27", UserZhuangZ.SalaryLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工转正信息失败，薪酬档级不存在！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正失败,薪酬档级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    //备注信息长度不能超过数据库设置的长度
                    if (!string.IsNullOrEmpty(UserZhuangZ.Remark))
                    {
                        // Same 800-byte Encoding.Default limit on the trimmed Remark as in the
                        // other flows.
                        if (System.Text.Encoding.Default.GetByteCount(UserZhuangZ.Remark.Trim()) > 800)
                        {
                            jsonstr = "同步员工转正信息失败，备注内容过长！！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    //控制 先查看系统的变动信息最后一条，当做判断
                    System.Data.DataTable dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserZhuangZ.UserID.ToString() + "'");
                    // The stored user's IsDifficulty drives the history rules below.
                    string isDifficulty = dt_User.Rows[0]["IsDifficulty"].ToString();
                    //不是最近变动记录
                    if (dt_Change.Rows.Count > 0)
                    {
                            // Rows[0] is read as the latest change record, and Rows[1] further
                            // down as the one before it.
                            DataRow row = dt_Change.Rows[0];
                            // An IsDifficulty of "2" refuses the request whenever the user has any
                            // change record, whatever its type.
                            string typeid = row["TypeId"].ToString();
                            //已经转正不能再转正，维护新增转正或者离职】
                            if (isDifficulty == "2")
                            {
                                jsonstr = "同步员工转正信息失败，员工已经转正！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                                errmsg = "转正失败,员工已经转正，并且存在转正时间后的变动！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                                return false;
                            }
                            // The latest record's ForceDate. With IsDifficulty "1" and a latest
                            // TypeId other than "2", a ForceDate later than BeginWorkDate refuses
                            // the request, while the same instant passes.
                            DateTime forcedate = PublicFuction.CStrToDate(row["ForceDate"].ToString());
                            //审批中的是转正的时候，那么转正日期需要大于相应的入职，转正 或者 异动的forcedate
                            if (isDifficulty == "1" && typeid != "2")
                            {
                                //如果提交的转正时间小于最近一次变动的时间，转正失败
                                if (forcedate > UserZhuangZ.BeginWorkDate)
                                {
                                    jsonstr = "同步员工转正信息失败，转正日期必须大于历史变动最后一次的变动时间！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                                    errmsg = "转正失败,转正日期必须大于历史变动最后一次的变动时间！";
                                    rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                                    return false;
                                }
                            }
                            // When the latest record already has TypeId "2", the comparison moves
                            // to the record before it.
                            if (typeid == "2")//最后一次变动时候转正
                            {
                                // With only one record, DateTime.MinValue is used, which never
                                // blocks. For example, with records of the 20th (TypeId "2") and
                                // the 5th, a BeginWorkDate on the 3rd fails because the 5th is
                                // later.
                                DateTime forcedate2 = dt_Change.Rows.Count > 1 ? PublicFuction.CStrToDate(dt_Change.Rows[1]["ForceDate"].ToString()) : DateTime.MinValue;
                                //如果提交的转正时间小于转正之前最近一次变动的时间，转正失败
                                if (forcedate2 > UserZhuangZ.BeginWorkDate)
                                {
                                    jsonstr = "同步员工转正信息失败，转正日期必须大于转正前最后一次的变动时间！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                                    errmsg = "转正失败,转正日期必须大于转正前最后一次的变动时间！";
                                    rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                                    return false;
                                }
                            }
                            else
                            {
                                // Any other latest type must already have run. IsRun reads "1" for
                                // a numeric flag or "True" for a bit column, since
                                // Boolean.ToString gives "True". Anything else, including "" for a
                                // database null, refuses the request.
                                if (!row["IsRun"].ToString().Equals("1") && !row["IsRun"].ToString().Equals("True"))
                                {
                                    jsonstr = "同步员工转正信息失败，最后一次变动还没有执行不能转正！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                                    errmsg = "转正失败,最后一次变动还没有执行不能转正！";
                                    rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                                    return false;
                                }
                            }
                    }
                    else
                    {
                        // A user with no change record cannot pass the ZhuanZheng check for
                        // ActionCode 0–2.
                        jsonstr = "同步员工转正信息失败，员工没有入职信息！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                        rdata = Addlog("-1000", jsonstr, "转正失败，员工没有入职信息！", UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                        return false;
                    }
                    #endregion
                    break;
                case 3:
                    break;
                case 4:
                    //只有转正之后没有其他变动的正式员工才能删除
                    dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserZhuangZ.UserID.ToString() + "'");
                    isDifficulty = dt_User.Rows[0]["IsDifficulty"].ToString();
                    if (dt_Change.Rows.Count > 0)
                    {
                        DataRow row = dt_Change.Rows[0];
                        string typeid = row["TypeId"].ToString();
                        // Deleting a ZhuanZheng needs IsDifficulty "2" and a latest change record
                        // with TypeId "2".
                        if (isDifficulty != "2")
                        {
                            jsonstr = "同步员工转正信息删除失败！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正删除失败,员工已经不是正式员工！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                        if (typeid != "2")
                        {
                            jsonstr = "同步员工转正信息删除失败！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                            errmsg = "转正删除失败,员工转正之后已有新的变动记录！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        jsonstr = "同步员工转正信息删除失败！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                        rdata = Addlog("-1000", jsonstr, "转正删除失败，员工没有入职信息！", UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 控制插入的信息
        /// </summary>
        private bool ControlZhuanZhengData(long UserID, BPMUserZhuanZhengE UserZhuangZ, ref ResponseData rdata)
        {
            // Writes the ZhuanZheng payload into its intermediate table. Success and failure are
            // logged, and the bool tells the caller whether to go on.
            ReturnCode newrc = new BPMUserInfo().AddBPMUserZhuanZheng(UserID, UserZhuangZ);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工转正信息插入中间表成功！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                rdata = Addlog("1000", jsonstr, "同步员工转正信息,插入中间表成功", UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工转正信息插入中间表失败！" + PublicFunction.Entity2Json<BPMUserZhuanZhengE>(UserZhuangZ);
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, UserZhuangZ.UserID.ToString(), "UserID", UserZhuangZ.TaskCode);
                return false;
            }
        }
        #endregion

        #region 变动情况
        /// <summary>
        /// 同步员工变动信息
        /// </summary>
        public ResponseData SyncUserChange(BPMUserTransferE UserChange, long UserID)
        {
            // Transfer flow with the same stages, using VerifyBaseTransferData, the transfer
            // intermediate table, HR_BPM_InterfaceTransfer and the business code "1003". dt_User
            // receives the stored user row from validation.
            ResponseData rdata = new ResponseData();
            System.Data.DataTable dt_User = new System.Data.DataTable();
            //【用户是否存在在系统中，流程结束状态判断，流程类型判断】return:true.通过
            bool istrue = VerifyBaseTransferData(UserChange, ref rdata, ref dt_User);
            if (!istrue)
                return rdata;
            if (UserChange.IsVerify == 1)
            {
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }
            switch (UserChange.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过
                    //0：申请 1：申请通过
                    if (ControlTranferData(UserID, UserChange, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的                       
                        System.Data.DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserChange.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            if (UserChange.ActionCode == 1)
                            {
                                // The ActionCode 1 title has no BPMType prefix, and the business
                                // row is created with 0 in fifth position.
                                string newtitle = UserChange.UserName + "变动";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1003", newtitle, 0, 0, 0, UserChange.UserID, UserChange.UserID, 0, UserChange.TaskCode, null, UserChange.InstanceID);

                                string strlog = "同步员工变动信息申请成功！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                                rdata = Addlog("1000", strlog, "", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工变动信息申请开始！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                                rdata = Addlog("1000", strlog, "", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            }
                        }
                        else
                        {
                            // An existing business row is logged as a modification, so that log
                            // becomes the response for a repeated 0 or 1.
                            string strlog = "同步员工变动信息申请修改！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            rdata = Addlog("1000", strlog, "", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        }
                        // The stored action code follows every accepted 0 or 1.
                        new BPMUserInfo().UpdateBPMUserTransferActionCode(UserChange.TaskCode, UserChange.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    // Approval rewrites the intermediate transfer row before
                    // HR_BPM_InterfaceTransfer runs for the same TaskCode.
                    if (ControlTranferData(UserID, UserChange, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserChange.TaskCode);
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceTransfer", mylist);
                        if (rc.Code > 0)
                        {
                            //变动审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserTransferActionCode(UserChange.TaskCode, UserChange.ActionCode);
                            string strlog = "同步员工变动信息审核成功！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            rdata = Addlog("1000", strlog, "", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工变动信息失败！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            rdata = Addlog("-1000", strlog, rc.Message, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserChange.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            string newtitle = UserChange.BPMType + ":" + UserChange.UserName + "变动";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1003", newtitle, 0, 0, 1, UserChange.UserID, UserChange.UserID, 0, UserChange.TaskCode, null, UserChange.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, UserChange.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝
                    new BPMUserInfo().UpdateBPMUserTransferActionCode(UserChange.TaskCode, UserChange.ActionCode);
                    new WFBusinessUserBPM().Update(1, UserChange.TaskCode);

                    string strlog1 = "同步员工变动信息拒绝成功！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                    // The rejection and deletion logs in this flow put a fixed text into NWErrMsg
                    // even on success, where the other flows leave it empty.
                    rdata = Addlog("1000", strlog1, "同步员工变动信息拒绝成功", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    // Deletion calls the procedure with @Reject set to 1. Validation has required
                    // a latest change record with TypeId "3".
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserChange.TaskCode);
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceTransfer", mylist1);
                    if (rc1.Code > 0)
                    {
                        //变动删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserTransferActionCode(UserChange.TaskCode, UserChange.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, UserChange.TaskCode);

                        string strlog = "同步员工变动信息删除成功！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        rdata = Addlog("1000", strlog, "同步员工变动信息删除成功", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工变动信息删除失败！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        rdata = Addlog("-1000", strlog, rc1.Message, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                    }
                    #endregion
                    break;
            }
            return rdata;
        }
        /// <summary>
        /// 变动校验
        /// </summary>
        private bool VerifyBaseTransferData(BPMUserTransferE UserChange, ref ResponseData rdata, ref System.Data.DataTable dt_User)
        {
            //UserID不存在
            if (PublicFuction.CNullToInt64(UserChange.UserID) == 0)
            {
                // Transfer validation requires a positive UserID, a ChangeDate and an existing
                // user row, which is handed back through dt_User, followed by the status rules.
                // For ActionCode 0–2 it checks master data, employment state, that something
                // really changes, date order against the latest change record, and headcount
                // limits. For ActionCode 4 it checks only the latest record's type.
                string jsonstr = "同步员工变动信息失败，员工ID为空或者0！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                string errmsg = "变动失败,员工ID为空或者0！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                return false;
            }
            //ForceDate 变动日期不为空
            if (string.IsNullOrEmpty(UserChange.ChangeDate.ToString()))
            {
                string jsonstr = "同步员工变动信息失败，变动日期不能为空！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                string errmsg = "变动失败,变动日期不能为空！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                return false;
            }
            //如果UserID字段含有值但是值在员工表中不存在
            dt_User = new COSystemLib.Ado.SystemUsers().Query(" And A.UserID='" + UserChange.UserID.ToString() + "'");
            // The user is found through SystemUsers.Query with a UserID filter. The row is reused
            // later for IsDifficulty.
            if (dt_User == null || dt_User.Rows.Count == 0)
            {
                string jsonstr = "同步员工变动信息失败，员工不存在！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                string errmsg = "变动失败,员工不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                return false;
            }
            int taskStatus = -1;
            // The status is read from the transfer intermediate table, and the same
            // closed/approved/missing rules follow.
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserTransfer(" And TaskCode='" + SqlEscape(UserChange.TaskCode) + "'");
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                string jsonstr = "同步员工变动信息失败" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                string errmsg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                string jsonstr = "同步员工变动信息失败" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                string errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                if (UserChange.ActionCode != 4)
                {
                    string jsonstr = "同步员工变动信息失败" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                    string errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (UserChange.ActionCode > 2 && taskStatus < 1)
            {
                string jsonstr = "同步员工变动信息失败" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                string errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                return false;
            }

            switch (UserChange.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //BPMType不正确，变动失败
                    if (string.IsNullOrEmpty(UserChange.BPMType))
                    {
                        // BPMType is required for ActionCode 0–2 in this flow.
                        string jsonstr = "同步员工变动信息失败" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        string errmsg = "变动失败,流程来源不能为空！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        return false;
                    }
                    
                    //部门不正确，部门不存在，变动失败
                    if (!string.IsNullOrEmpty(UserChange.DepartmentID))
                    {
                        // Each master-data field is optional, but a given value must exist.
                        System.Data.DataTable dt = new System.Data.DataTable();
                        string condition = " AND A.DepartmentID='" + SqlEscape(UserChange.DepartmentID) + "'";
                        dt = new SystemDepartment().Query(condition);
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工变动信息失败，部门不存在！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,部门不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    //岗位不正确，岗位不存在，变动失败
                    if (PublicFuction.CNullToStr(UserChange.PostID) != "" && PublicFuction.CNullToStr(UserChange.PostID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("30", UserChange.PostID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工变动信息失败，岗位不存在！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,岗位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    //职位不正确，职位不存在，变动失败
                    if (PublicFuction.CNullToStr(UserChange.BusinessID) != "" && PublicFuction.CNullToStr(UserChange.BusinessID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("10400501", UserChange.BusinessID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工变动信息失败，职位不存在！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,职位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    //职级不正确，职级不存在，变动失败
                    if (PublicFuction.CNullToStr(UserChange.GradeLevelID) != "" && PublicFuction.CNullToStr(UserChange.GradeLevelID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("1040051170", UserChange.GradeLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工变动信息失败，职级不存在！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,职级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    //薪酬档级不正确，薪酬档级不存在，变动失败
                    if (PublicFuction.CNullToStr(UserChange.SalaryLevelID) != "" && PublicFuction.CNullToStr(UserChange.SalaryLevelID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("27", UserChange.SalaryLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            string jsonstr = "同步员工变动信息失败，薪酬档级不存在！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,薪酬档级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    //员工必须在职（试用或正式）
                    string isDifficulty = dt_User.Rows[0]["IsDifficulty"].ToString();
                    // Only IsDifficulty "1" or "2" may be transferred. "" or any other value, for
                    // instance "3", refuses the request.
                    if (isDifficulty != "1" && isDifficulty != "2")
                    {
                        string jsonstr = "同步员工变动信息失败，员工未入职或者已离职！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        string errmsg = "变动失败,员工未入职或者已离职！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        return false;
                    }
                    // At least one target must be present: a non-empty DepartmentID, PostID,
                    // BusinessID, SalaryLevelID, GradeLevelID, BusinessLevelID or SalaryBaseStr,
                    // or a UserHashtable with entries.
                    if (string.IsNullOrEmpty(UserChange.DepartmentID) &&
                        string.IsNullOrEmpty(UserChange.PostID) &&
                        string.IsNullOrEmpty(UserChange.BusinessID) &&
                        string.IsNullOrEmpty(UserChange.SalaryLevelID) &&
                        string.IsNullOrEmpty(UserChange.GradeLevelID) &&
                        string.IsNullOrEmpty(UserChange.BusinessLevelID) &&
                        (UserChange.UserHashtable == null || UserChange.UserHashtable.Count == 0) &&
                        string.IsNullOrEmpty(UserChange.SalaryBaseStr))
                    {
                        string jsonstr = "同步员工变动信息失败，部门、岗位、职位、薪酬档级或者职级至少提供一个！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        string errmsg = "变动失败,部门、岗位、职位、薪酬档级或者职级至少提供一个！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        return false;
                    }

                    // Same 800-byte Encoding.Default limit on the trimmed Remark.
                    if (!string.IsNullOrEmpty(UserChange.Remark))
                    {
                        //备注信息长度不能超过数据库设置的长度
                        if (System.Text.Encoding.Default.GetByteCount(UserChange.Remark.Trim()) > 800)
                        {
                            string jsonstr = "同步员工变动信息失败，备注内容过长！！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    //控制 先查看系统的变动信息最后一条，当做判断
                    System.Data.DataTable dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserChange.UserID.ToString() + "'");
                    //不是最近变动记录
                    if (dt_Change.Rows.Count > 0)
                    {
                        // Rows[0] is read as the latest change record, and the request is compared
                        // field by field with its New* columns. Omitted fields count as "", and a
                        // database null column also reads as "", so an omitted field equals only
                        // an empty or null column.
                        DataRow row = dt_Change.Rows[0];
                        //变动的信息不能和以前的信息一致
                        if (PublicFuction.CNullToStr(UserChange.DepartmentID) == row["NewDep"].ToString() &&
                            PublicFuction.CNullToStr(UserChange.PostID) == row["NewPost"].ToString() &&
                            PublicFuction.CNullToStr(UserChange.BusinessID) == row["NewBusiness"].ToString() &&
                            PublicFuction.CNullToStr(UserChange.SalaryLevelID) == row["NewSalaryLevel"].ToString() &&
                            PublicFuction.CNullToStr(UserChange.GradeLevelID) == row["NewGradeLevel"].ToString() &&
                            PublicFuction.CNullToStr(UserChange.BusinessLevelID) == row["NewBusinessLevel"].ToString() &&
                            (UserChange.UserHashtable == null || UserChange.UserHashtable.Count == 0) &&
                            string.IsNullOrEmpty(UserChange.SalaryBaseStr))
                        {
                            // Traced refusal: a request with only DepartmentID "12", against a
                            // latest record whose NewDep is "12" and whose other New* columns are
                            // empty, counts as unchanged. If that record's NewPost were "7", the
                            // empty PostID would differ and the request would pass.
                            string jsonstr = "同步员工变动信息失败，员工未做任何修改！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,员工未做任何修改！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                        //变动日期必须大于历史最后一次的变动信息
                        if (PublicFuction.CNullToDate(row["ForceDate"]) > UserChange.ChangeDate)
                        {
                            // A latest ForceDate later than ChangeDate refuses the request, while
                            // the same instant passes.
                            string jsonstr = "同步员工变动信息失败，变动日期必须大于历史最后一条变动的生效日期！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,变动日期必须大于历史最后一条变动的生效日期！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                        // The latest change must have run (IsRun "1" or "True") before another
                        // transfer is accepted.
                        if (!row["IsRun"].ToString().Equals("1") && !row["IsRun"].ToString().Equals("True"))
                        {
                            string jsonstr = "同步员工变动信息失败，最后一次变动还没有执行不能变动！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动失败,最后一次变动还没有执行不能变动！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        // A user without any change record cannot be transferred.
                        string jsonstr = "同步员工变动信息失败，员工没有入职信息！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        rdata = Addlog("-1000", jsonstr, "变动失败，员工没有入职信息！", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        return false;
                    }
                    #region 部门定编控制

                    // Post headcount is checked only when both DepartmentID and PostID are given.
                    // A post-only change therefore skips PostControl.
                    if (PublicFuction.CNullToStr(UserChange.DepartmentID) != "" && PublicFuction.CNullToStr(UserChange.PostID) != "")
                    {
                        //是否开启部门岗位定编控制
                        string DEP_POST = new SystemParamValue().getParamValue("10400564", "1");
                        if (DEP_POST == "1")
                        {
                            if (new SystemUsers().PostControl(UserChange.DepartmentID, UserChange.PostID, UserChange.UserID.ToString()))
                            {
                                string jsonstr = "变动失败！原因：当前部门岗位定编人员已满，不能再转入员工！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                                string errmsg = "变动失败,当前部门岗位定编人员已满，不能再转入员工！";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                                return false;
                            }
                        }
                    }
                    //是否开启部门定编控制
                    if (PublicFuction.CNullToStr(UserChange.DepartmentID) != "")
                    {
                        // Department headcount uses only the two-argument OverDeptFixed here, with
                        // no waiting-to-join variant, and only when a DepartmentID is given.
                        string DEP = new SystemParamValue().getParamValue("10400561", "1");
                        if (DEP == "1")
                        {
                            if (new SystemUsers().OverDeptFixed(UserChange.DepartmentID, ""))
                            {
                                Hashtable curDepFixed = new SystemUsers().GetDeptFixed(UserChange.DepartmentID);
                                string paramMaxFixedNum = string.Empty;
                                string paramCurUserCount = string.Empty;
                                if (curDepFixed != null && curDepFixed.Count > 0)
                                {
                                    paramMaxFixedNum = PublicFuction.CNullToInt64(curDepFixed["FixedPersons"].ToString()).ToString();
                                    paramCurUserCount = PublicFuction.CNullToInt64(curDepFixed["CntPersons"].ToString()).ToString();
                                }
                                string jsonstr = "变动失败！原因：当前部门定编人员已满，不能再转入员工！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                                string errmsg = "变动失败,当前部门定编人员已满，不能再转入员工！\r\n部门编制:" + paramMaxFixedNum + " 部门在职:" + paramCurUserCount + " ";
                                rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                                return false;
                            }
                        }
                    } 
                    #endregion


                    #endregion
                    break;
                case 3:
                    break;
                case 4:
                    //只有最后一条变动记录是本次变动时才能删除
                    dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserChange.UserID.ToString() + "'");
                    if (dt_Change.Rows.Count > 0)
                    {
                        DataRow row = dt_Change.Rows[0];
                        string typeid = row["TypeId"].ToString();
                        // Only the type of the latest change record is checked: TypeId "3" allows
                        // deletion. The record is not matched to this TaskCode, so any latest
                        // TypeId "3" record satisfies the check.
                        if (typeid != "3")
                        {
                            string jsonstr = "同步员工变动信息删除失败！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                            string errmsg = "变动删除失败,员工已有新的变动记录！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        string jsonstr = "同步员工变动信息删除失败！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserChange);
                        rdata = Addlog("-1000", jsonstr, "变动删除失败，员工没有入职信息！", UserChange.UserID.ToString(), "UserID", UserChange.TaskCode);
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 控制插入的信息
        /// </summary>
        private bool ControlTranferData(long UserID, BPMUserTransferE UserTransferE, ref ResponseData rdata)
        {
            ReturnCode newrc = new BPMUserInfo().AddBPMUserTransfer(UserID, UserTransferE);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工变动信息插入中间表成功！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserTransferE);
                rdata = Addlog("1000", jsonstr, "同步员工变动信息,插入中间表成功", UserTransferE.UserID.ToString(), "UserID", UserTransferE.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工变动信息插入中间表失败！" + PublicFunction.Entity2Json<BPMUserTransferE>(UserTransferE);
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, UserTransferE.UserID.ToString(), "UserID", UserTransferE.TaskCode);
                return false;
            }
        }
        #endregion

        #region 离职情况
        /// <summary>
        /// 同步员工离职信息
        /// </summary>
        public ResponseData SyncUserFire(BPMUserResignE UserFire,  long UserID)
        {
            // Resignation flow with the same stages, using VerifyBaseFireData, the resignation
            // intermediate table, HR_BPM_InterfaceResign and the business code "1006".
            ResponseData rdata = new ResponseData();
            System.Data.DataTable dt_User = new System.Data.DataTable();
            //【用户是否存在在系统中，流程结束状态判断，流程类型判断】return:true.通过
            bool istrue = VerifyBaseFireData(UserFire, ref rdata, ref dt_User);
            if (!istrue)
                return rdata;
            if (UserFire.IsVerify == 1)
            {
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }
            switch (UserFire.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过
                    //0：申请 1：申请通过
                    if (ControlFireData(UserID, UserFire, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的                       
                        System.Data.DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserFire.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            if (UserFire.ActionCode == 1)
                            {
                                // ActionCode 1 creates the business row with 1 in fifth position,
                                // the same value the approval branch uses, while the other flows
                                // pass 0 at this stage.
                                string newtitle = UserFire.UserName + "离职";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1006", newtitle, 0, 0, 1, UserFire.UserID, UserFire.UserID, 0, UserFire.TaskCode, null, UserFire.InstanceID);

                                string strlog = "同步员工离职信息成功！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                                // The success logs here put a fixed text into NWErrMsg.
                                rdata = Addlog("1000", strlog, "同步员工离职信息成功", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工离职信息开始！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                                rdata = Addlog("1000", strlog, "同步员工离职信息开始", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            }
                        }
                        new BPMUserInfo().UpdateBPMUserFireActionCode(UserFire.TaskCode, UserFire.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    if (ControlFireData(UserID, UserFire, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserFire.TaskCode);
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        // @UserID is the operator argument of this method, as in every flow.
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceResign", mylist);
                        if (rc.Code > 0)
                        {
                            //离职审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserFireActionCode(UserFire.TaskCode, UserFire.ActionCode);
                            string strlog = "同步员工离职信息审核成功！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            rdata = Addlog("1000", strlog, "", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工离职信息失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            rdata = Addlog("-1000", strlog, rc.Message, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserFire.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            string newtitle = UserFire.BPMType + ":" + UserFire.UserName + "离职";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1006", newtitle, 0, 0, 1, UserFire.UserID, UserFire.UserID, 0, UserFire.TaskCode, null, UserFire.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, UserFire.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝
                    new BPMUserInfo().UpdateBPMUserFireActionCode(UserFire.TaskCode, UserFire.ActionCode);
                    new WFBusinessUserBPM().Update(1, UserFire.TaskCode);

                    string strlog1 = "同步员工离职信息拒绝成功！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                    rdata = Addlog("1000", strlog1, "同步员工离职信息拒绝成功", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    // Deletion calls HR_BPM_InterfaceResign with @Reject set to 1. Validation has
                    // required a latest change record with TypeId "4".
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserFire.TaskCode);
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceResign", mylist1);
                    if (rc1.Code > 0)
                    {
                        //离职删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserFireActionCode(UserFire.TaskCode, UserFire.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, UserFire.TaskCode);

                        string strlog = "同步员工离职信息删除成功！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        rdata = Addlog("1000", strlog, "同步员工离职信息删除成功", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工离职信息删除失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        rdata = Addlog("-1000", strlog, rc1.Message, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                    }
                    #endregion
                    break;
            }
            return rdata;
        }
        /// <summary>
        /// 离职校验
        /// </summary>
        private bool VerifyBaseFireData(BPMUserResignE UserFire, ref ResponseData rdata, ref System.Data.DataTable dt_User)
        {
            //UserID不存在
            if (PublicFuction.CNullToInt64(UserFire.UserID) == 0)
            {
                // Resignation validation requires a positive UserID, a FireDate, an existing user
                // row and the status rules. For ActionCode 0–2 it checks BPMType, DimissionReason,
                // FireType, Remark length and change history. For ActionCode 4 it checks only the
                // latest record's type.
                string jsonstr = "同步员工离职信息失败，员工ID为空或者0！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                string errmsg = "离职失败,员工ID为空或者0！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }
            //离职日期不为空
            if (string.IsNullOrEmpty(UserFire.FireDate.ToString()))
            {
                string jsonstr = "同步员工离职信息失败，离职日期不能为空！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                string errmsg = "离职失败,离职日期不能为空！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }
            //如果UserID字段含有值但是值在员工表中不存在
            dt_User = new COSystemLib.Ado.SystemUsers().Query(" And A.UserID='" + UserFire.UserID.ToString() + "'");
            // The user row is loaded with SystemUsers.Query and handed back through dt_User.
            if (dt_User == null || dt_User.Rows.Count == 0)
            {
                string jsonstr = "同步员工离职信息失败，员工不存在！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                string errmsg = "离职失败,员工不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }
            int taskStatus = -1;
            // The status is read from the resignation intermediate table.
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserFire(" And TaskCode='" + SqlEscape(UserFire.TaskCode) + "'");
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                string jsonstr = "同步员工离职信息失败" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                string errmsg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                string jsonstr = "同步员工离职信息失败" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                string errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                if (UserFire.ActionCode != 4)
                {
                    string jsonstr = "同步员工离职信息失败" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                    string errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (UserFire.ActionCode > 2 && taskStatus < 1)
            {
                string jsonstr = "同步员工离职信息失败" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                string errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }

            switch (UserFire.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //BPMType不正确，离职失败
                    if (string.IsNullOrEmpty(UserFire.BPMType))
                    {
                        string jsonstr = "同步员工离职信息失败" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        string errmsg = "离职失败,流程来源不能为空！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        return false;
                    }
                    //离职日期不为空
                    if (string.IsNullOrEmpty(UserFire.FireDate.ToString()))
                    {
                        string jsonstr = "同步员工离职信息失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        string errmsg = "离职失败,离职时间不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        return false;
                    }
                    // DimissionReason must be non-empty. FireType, below, must be neither empty
                    // nor "0".
                    if (string.IsNullOrEmpty(UserFire.DimissionReason))
                    {
                        string jsonstr = "同步员工离职信息失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        string errmsg = "离职失败,离职原因不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        return false;
                    }
                    //离职类型不能为空
                    if (PublicFuction.CNullToStr(UserFire.FireType) == "" || PublicFuction.CNullToStr(UserFire.FireType) == "0")
                    {
                        string jsonstr = "同步员工离职信息失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        string errmsg = "离职失败,离职类型不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        return false;
                    }

                    // Same 800-byte Encoding.Default limit on the trimmed Remark.
                    if (!string.IsNullOrEmpty(UserFire.Remark))
                    {
                        //备注信息长度不能超过数据库设置的长度
                        if (System.Text.Encoding.Default.GetByteCount(UserFire.Remark.Trim()) > 800)
                        {
                            string jsonstr = "同步员工离职信息失败，备注内容过长！！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            string errmsg = "离职失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            return false;
                        }
                    }
                    //控制 先查看系统的变动信息最后一条，当做判断
                    System.Data.DataTable dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserFire.UserID.ToString() + "'");
                    // The stored user's IsDifficulty drives the history rules below.
                    string isDifficulty = dt_User.Rows[0]["IsDifficulty"].ToString();
                    //不是最近变动记录
                    if (dt_Change.Rows.Count > 0)
                    {
                        // Rows[0] is read as the latest change record.
                        DataRow row = dt_Change.Rows[0];
                        string typeid = row["TypeId"].ToString();
                        // IsDifficulty "3" with a latest record other than TypeId "4" refuses the
                        // request. With TypeId "4", the later rules decide.
                        if (typeid != "4" && isDifficulty == "3")
                        {
                            string jsonstr = "同步员工离职信息失败，员工已经离职，并且存在离职时间后的变动！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            string errmsg = "离职失败,员工已经离职，并且存在离职时间后的变动！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            return false;
                        }
                        // For IsDifficulty "1" or "2" and a latest record other than "4", that
                        // record's ForceDate must not be after FireDate. For example, a ForceDate
                        // on the 10th with a FireDate on the 9th fails, while the same instant
                        // passes.
                        DateTime forcedate = PublicFuction.CStrToDate(row["ForceDate"].ToString());
                        //ForceDate>离职日期 离职失败
                        if ((isDifficulty == "1" || isDifficulty == "2") && typeid != "4" && forcedate > UserFire.FireDate)
                        {
                            string jsonstr = "同步员工离职信息失败，离职日期必须大于历史变动最后一次的变动时间！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            string errmsg = "离职失败,离职日期必须大于历史变动最后一次的变动时间！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            return false;
                        }
                        // A latest TypeId "4" record is accepted only if it is the user's only
                        // change record. With two or more records the request is refused as an
                        // existing resignation, while a single TypeId "4" record passes.
                        if (typeid == "4" && dt_Change.Rows.Count > 1)
                        {
                            string jsonstr = "同步员工离职信息失败，员工已经存在离职记录！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            string errmsg = "离职失败,员工已经存在离职记录！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        // A user without any change record cannot resign through this flow.
                        string jsonstr = "同步员工离职信息失败，员工没有入职信息！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        rdata = Addlog("-1000", jsonstr, "离职失败，员工没有入职信息！", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        return false;
                    }
                    #endregion
                    break;
                case 3:
                    break;
                case 4:
                    //只有最后一条变动记录是离职时才能删除
                    dt_Change = new ChangeDetail().QueryLastDetail(" AND A.UserID='" + UserFire.UserID.ToString() + "'");
                    if (dt_Change.Rows.Count > 0)
                    {
                        DataRow row = dt_Change.Rows[0];
                        string typeid = row["TypeId"].ToString();
                        // Deletion needs a latest record with TypeId "4". The record is not
                        // matched to this TaskCode.
                        if (typeid != "4")
                        {
                            string jsonstr = "同步员工离职信息删除失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                            string errmsg = "离职删除失败,员工已有新的变动记录！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        string jsonstr = "同步员工离职信息删除失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                        rdata = Addlog("-1000", jsonstr, "离职删除失败，员工没有入职信息！", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 控制插入的信息
        /// </summary>
        private bool ControlFireData(long UserID, BPMUserResignE UserFire, ref ResponseData rdata)
        {
            // Writes the resignation payload into its intermediate table. It logs success or
            // failure and returns whether Code was above zero.
            ReturnCode newrc = new BPMUserInfo().AddBPMUserFire(UserID, UserFire);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工变动信息插入中间表成功！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                rdata = Addlog("1000", jsonstr, "同步员工变动信息,插入中间表成功", UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工变动信息插入中间表失败！" + PublicFunction.Entity2Json<BPMUserResignE>(UserFire);
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, UserFire.UserID.ToString(), "UserID", UserFire.TaskCode);
                return false;
            }
        }
        #endregion
        #region 签订劳动合同
        /// <summary>
        /// 同步员工签订劳动合同信息
        /// </summary>
        public ResponseData SyncUserContract(LaborContractE UserLaborContract, long UserID)
        {
            // Labour contract flow using VerifyContractData, the contract intermediate table,
            // HR_BPM_InterfaceContractRenew and the business code "1009".
            ResponseData rdata = new ResponseData();
            bool istrue = VerifyContractData(UserLaborContract, ref rdata);
            if (!istrue)
                return rdata;
            // The switch follows validation directly, with no IsVerify return in between, so every
            // request that passes validation is written.
            switch (UserLaborContract.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过

                    //0：申请 1：申请通过
                    if (ControlContractData(UserID, UserLaborContract, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserLaborContract.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            if (UserLaborContract.ActionCode == 1)
                            {
                                string newtitle = UserLaborContract.UserName + "签订劳动合同";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1009", newtitle, 0, 0, 0, UserLaborContract.UserID, UserLaborContract.UserID, 0, UserLaborContract.TaskCode, null, UserLaborContract.InstanceID);

                                string strlog = "同步员工签订劳动合同信息申请成功！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                                rdata = Addlog("1000", strlog, "", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工签订劳动合同信息申请开始！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                                rdata = Addlog("1000", strlog, "", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                            }
                        }
                        else
                        {
                            // An existing business row is logged as a modification, so that log
                            // becomes the response for a repeated 0 or 1.
                            string strlog = "同步员工签订劳动合同信息申请修改！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                            rdata = Addlog("1000", strlog, "", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                        }
                        new BPMUserInfo().UpdateBPMUserContractActionCode(UserLaborContract.TaskCode, UserLaborContract.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    if (ControlContractData(UserID, UserLaborContract, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserLaborContract.TaskCode);
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        // Approval rewrites the intermediate contract row before
                        // HR_BPM_InterfaceContractRenew runs for the same TaskCode.
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceContractRenew", mylist);
                        if (rc.Code > 0)
                        {
                            //签订劳动合同审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserContractActionCode(UserLaborContract.TaskCode, UserLaborContract.ActionCode);
                            string strlog = "同步员工签订劳动合同信息审核成功！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                            rdata = Addlog("1000", strlog, "", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工签订劳动合同信息失败！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                            rdata = Addlog("-1000", strlog, rc.Message, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(UserLaborContract.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            string newtitle = UserLaborContract.BPMType + ":" + UserLaborContract.UserName + "签订劳动合同";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1009", newtitle, 0, 0, 1, UserLaborContract.UserID, UserLaborContract.UserID, 0, UserLaborContract.TaskCode, null, UserLaborContract.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, UserLaborContract.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝
                    new BPMUserInfo().UpdateBPMUserContractActionCode(UserLaborContract.TaskCode, UserLaborContract.ActionCode);
                    new WFBusinessUserBPM().Update(1, UserLaborContract.TaskCode);

                    string strlog1 = "同步员工签订劳动合同信息拒绝成功！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                    rdata = Addlog("1000", strlog1, "", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    // VerifyContractData adds no deletion rules beyond the status checks. Any task
                    // stored with status 1 or 2 can therefore be deleted here through @Reject set
                    // to 1.
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, UserLaborContract.TaskCode);
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceContractRenew", mylist1);
                    if (rc1.Code > 0)
                    {
                        //签订劳动合同删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserContractActionCode(UserLaborContract.TaskCode, UserLaborContract.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, UserLaborContract.TaskCode);

                        string strlog = "同步员工签订劳动合同信息删除成功！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                        rdata = Addlog("1000", strlog, "", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工签订劳动合同信息删除失败！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                        rdata = Addlog("-1000", strlog, rc1.Message, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                    }
                    #endregion
                    break;
            }
            return rdata;
        }
        /// <summary>
        /// 签订劳动合同验证
        /// </summary>
        private bool VerifyContractData(LaborContractE UserLaborContract, ref ResponseData rdata)
        {
            // Contract validation is lighter than in the other flows. It requires a TaskCode, a
            // positive UserID with a user row, and the stored status. For ActionCode 0–2 it adds
            // only BPMType and the Remark length; no master data, dates or change history are
            // examined.
            string jsonstr = ""; string errmsg = "";
            //流程Code无效                
            if (string.IsNullOrEmpty(UserLaborContract.TaskCode))
            {
                jsonstr = "同步员工签订劳动合同信息操作失败，流程Code不能为空！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                errmsg = "操作失败,流程Code不能为空！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }
            //UserID不存在
            if (PublicFuction.CNullToInt64(UserLaborContract.UserID) == 0)
            {
                jsonstr = "同步员工签订劳动合同信息失败，员工ID为空或者0！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                errmsg = "签订劳动合同失败,员工ID为空或者0！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }
            //如果UserID字段含有值但是值在员工表中不存在
            System.Data.DataTable dt_User = new COSystemLib.Ado.SystemUsers().Query(" And A.UserID='" + UserLaborContract.UserID.ToString() + "'");
            // The user is found through SystemUsers.Query, but the row is not read again after
            // this existence test.
            if (dt_User == null || dt_User.Rows.Count == 0)
            {
                jsonstr = "同步员工签订劳动合同信息失败，员工不存在！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                errmsg = "签订劳动合同失败,员工不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }

            int taskStatus = -1;
            // The status is read from the contract intermediate table.
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserContract(" And TaskCode='" + SqlEscape(UserLaborContract.TaskCode) + "'");
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                jsonstr = "同步员工签订劳动合同信息失败" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                errmsg = "流程已经删除，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                jsonstr = "同步员工签订劳动合同信息失败" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                if (UserLaborContract.ActionCode != 4)
                {
                    jsonstr = "同步员工签订劳动合同信息失败" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                    errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (UserLaborContract.ActionCode > 2 && taskStatus < 1)
            {
                jsonstr = "同步员工签订劳动合同信息失败" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }

            switch (UserLaborContract.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //BPMType不正确，签订劳动合同失败
                    if (string.IsNullOrEmpty(UserLaborContract.BPMType))
                    {
                        // BPMType is required for ActionCode 0–2.
                        jsonstr = "同步员工签订劳动合同信息失败" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                        errmsg = "签订劳动合同失败,流程来源不能为空！";
                        rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                        return false;
                    }
                    //备注信息长度不能超过数据库设置的长度
                    if (!string.IsNullOrEmpty(UserLaborContract.Remark))
                    {
                        // Same 800-byte Encoding.Default limit on the trimmed Remark.
                        if (System.Text.Encoding.Default.GetByteCount(UserLaborContract.Remark.Trim()) > 800)
                        {
                            jsonstr = "同步员工签订劳动合同信息失败，备注内容过长！！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                            errmsg = "签订劳动合同失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                            return false;
                        }
                    }
                    break;
                    #endregion
                case 3:
                    break;
                case 4:
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 控制插入的信息
        /// </summary>
        private bool ControlContractData(long UserID, LaborContractE UserLaborContract, ref ResponseData rdata)
        {
            ReturnCode newrc = new BPMUserInfo().AddBPMUserContract(UserID, UserLaborContract);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工签订劳动合同信息插入中间表成功！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                rdata = Addlog("1000", jsonstr, "同步员工签订劳动合同信息,插入中间表成功", UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工签订劳动合同信息插入中间表失败！" + PublicFunction.Entity2Json<LaborContractE>(UserLaborContract);
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, UserLaborContract.UserID.ToString(), "UserID", UserLaborContract.TaskCode);
                return false;
            }
        }
        #endregion


        #region 同步员工兼职信息
        /// <summary>
        ///  同步员工兼职信息
        /// </summary>
        public ResponseData SyncUserSideline(BPMUserSidelineE SidelineE, long UserID)
        {
            // Sideline flow with the same stages, using VerifyBaseSidelineData, the sideline
            // intermediate table and HR_BPM_InterfaceSideline.
            ResponseData rdata = new ResponseData();
            bool istrue = VerifyBaseSidelineData(SidelineE, ref rdata);
            if (!istrue)
                return rdata;
            if (SidelineE.IsVerify == 1)
            {
                rdata.NWRespCode = "1000";
                rdata.NWErrMsg = "校验成功！";
                return rdata;
            }
            switch (SidelineE.ActionCode)
            {
                case 0:
                case 1:
                    #region 0:申请 1:申请通过
                    //0：申请 1：申请通过
                    if (ControlSidelineData(UserID, SidelineE, ref rdata))
                    {
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(SidelineE.TaskCode);
                        // The business row is looked up only by TaskCode and is created with the
                        // code "1000", the same first argument that SyncUserAdd uses.
                        if (dt_Business.Rows.Count == 0)
                        {
                            if (SidelineE.ActionCode == 1)
                            {
                                string newtitle = SidelineE.UserName + "兼职";
                                //添加HR_WF_BusinessUserBPM业务
                                new WFBusinessUserBPM().Add("1000", newtitle, 0, 0, 0, SidelineE.UserID, SidelineE.UserID, 0, SidelineE.TaskCode, null, SidelineE.InstanceID);

                                string strlog = "同步员工兼职信息申请成功！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                                // Logs before deletion are keyed "0"/"UserSideline" rather than by
                                // user.
                                rdata = Addlog("1000", strlog, "", "0", "UserSideline", SidelineE.TaskCode);
                            }
                            else
                            {
                                string strlog = "同步员工兼职信息申请开始！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                                rdata = Addlog("1000", strlog, "", "0", "UserSideline", SidelineE.TaskCode);
                            }
                        }
                        new BPMUserInfo().UpdateBPMUserSidelineActionCode(SidelineE.TaskCode, SidelineE.ActionCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 2:
                    #region 2:通过
                    if (ControlSidelineData(UserID, SidelineE, ref rdata))
                    {
                        ParameterList mylist = new ParameterList();
                        mylist.addParameter("@TaskCode", SqlDbType.VarChar, 50, SidelineE.TaskCode);
                        mylist.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                        ReturnCode rc = DataSource.RunProc("HR_BPM_InterfaceSideline", mylist);
                        if (rc.Code > 0)
                        {
                            //兼职审核成功之后，更新中间表中的ActionCode
                            new BPMUserInfo().UpdateBPMUserSidelineActionCode(SidelineE.TaskCode, SidelineE.ActionCode);
                            string strlog = "同步员工兼职信息审核成功！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            rdata = Addlog("1000", strlog, "", "0", "UserSideline", SidelineE.TaskCode);
                        }
                        else
                        {
                            string strlog = "同步员工兼职信息失败！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            rdata = Addlog("-1000", strlog, rc.Message, "0", "UserSideline", SidelineE.TaskCode);
                            return rdata;
                        }
                        //如果UserAdd不存在，那么WFBUserD中一定是不存在的，如果UserAdd存在，那么WFBUserD中还是不存在的。因为WFBusinessUserBPM是稳定的
                        DataTable dt_Business = new WFBusinessUserBPM().GetInfoByThirdTaskCode(SidelineE.TaskCode);
                        if (dt_Business.Rows.Count == 0)
                        {
                            string newtitle = SidelineE.BPMType + ":" + SidelineE.UserName + "兼职";
                            //添加HR_WF_BusinessUserBPM业务
                            new WFBusinessUserBPM().Add("1000", newtitle, 0, 0, 1, SidelineE.UserID, SidelineE.UserID, 0, SidelineE.TaskCode, null, SidelineE.InstanceID);
                        }
                        else
                            new WFBusinessUserBPM().Update(1, SidelineE.TaskCode);
                    }
                    else
                    {
                        return rdata;
                    }
                    #endregion
                    break;
                case 3:
                    #region 3：拒绝
                    new BPMUserInfo().UpdateBPMUserSidelineActionCode(SidelineE.TaskCode, SidelineE.ActionCode);
                    new WFBusinessUserBPM().Update(1, SidelineE.TaskCode);

                    string strlog1 = "同步员工兼职信息拒绝成功！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                    rdata = Addlog("1000", strlog1, "", "0", "UserSideline", SidelineE.TaskCode);
                    #endregion
                    break;
                case 4:
                    #region 4：删除
                    ParameterList mylist1 = new ParameterList();
                    mylist1.addParameter("@TaskCode", SqlDbType.VarChar, 50, SidelineE.TaskCode);
                    mylist1.addParameter("@Reject", SqlDbType.Bit, 50, 1);
                    mylist1.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
                    ReturnCode rc1 = DataSource.RunProc("HR_BPM_InterfaceSideline", mylist1);
                    if (rc1.Code > 0)
                    {
                        //兼职删除成功之后，更新中间表中的ActionCode
                        new BPMUserInfo().UpdateBPMUserSidelineActionCode(SidelineE.TaskCode, SidelineE.ActionCode);
                        //同时更新WFBusinessUserBPM
                        new WFBusinessUserBPM().Update(1, SidelineE.TaskCode);
                        string strlog = "同步员工兼职信息删除成功！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        // The deletion logs, unlike the earlier sideline logs, are keyed by the
                        // entity's UserID.
                        rdata = Addlog("1000", strlog, "", SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                    }
                    else
                    {
                        string strlog = "同步员工兼职信息删除失败！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        rdata = Addlog("-1000", strlog, rc1.Message, SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                    }
                    #endregion
                    break;
            }
            return rdata;
        }
        /// <summary>
        /// 兼职信息校验
        /// </summary>
        private bool VerifyBaseSidelineData(BPMUserSidelineE SidelineE, ref ResponseData rdata)
        {
            // Sideline validation requires TaskCode and DepartmentID, followed by the status
            // rules. For ActionCode 0–2 the department and BusinessID must exist, PostID and
            // GradeLevelID are required or optional depending on a parameter, ForceDate must be
            // set, and Remark must stay within 800 bytes. ActionCode 4 needs a matching
            // UserDepartment row.
            string jsonstr = "";
            string errmsg = "";
            //流程编码为空，兼职失败，并插入日志
            if (PublicFuction.CNullToStr(SidelineE.TaskCode) == "")
            {
                jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                errmsg = "兼职失败,系统参数TaskCode不存在！";
                // Early refusals in this flow are keyed "0"/"UserSideline".
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                return false;
            }
            //部门不存在，兼职失败，并插入日志
            if (PublicFuction.CNullToStr(SidelineE.DepartmentID) == "")
            {
                jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                errmsg = "兼职失败,部门不存在！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                return false;
            }
            int taskStatus = -1;
            DataTable dbtblStatus = new BPMUserInfo().GetBPMUserSideline(" And TaskCode='" + SqlEscape(SidelineE.TaskCode) + "'");
            if (dbtblStatus != null && dbtblStatus.Rows.Count > 0)
                taskStatus = int.Parse(dbtblStatus.Rows[0]["TaskStatus"].ToString());
            // 0：申请 1：申请通过 2：通过 3：拒绝 4:删除
            // TaskStatus -1：不存在，0：申请，存在，1：申请通过，存在，2：审核通过，3：拒绝 ，4：删除
            //如果taskstatus=4:流程已经删除，不能再操作！
            if (taskStatus == 4)
            {
                jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                errmsg = "流程已经删除，不能再操作！";
                // Among the status refusals, only the deleted-task one is keyed by UserID.
                rdata = Addlog("-1000", jsonstr, errmsg, SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                return false;
            }
            //如果taskstatus=3:流程已经被拒绝，不需要再操作！
            else if (taskStatus == 3)
            {
                jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                errmsg = "流程已经被拒绝，不需要再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                return false;
            }
            //如果taskstatus=2:流程已经通过，那么只能进行删除流程
            if (taskStatus == 2)
            {
                if (SidelineE.ActionCode != 4)
                {
                    jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                    errmsg = "流程已经通过，不能再操作！";
                    rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                    return false;
                }
            }
            //如果流程不存在或者只是申请状态，
            //那么不能进行 【拒绝】【删除】操作
            if (SidelineE.ActionCode > 2 && taskStatus < 1)
            {
                jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                errmsg = "流程不存在，不能再操作！";
                rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                return false;
            }
            switch (SidelineE.ActionCode)
            {
                //0:申请 1:申请通过 2:通过
                #region  case 0: case 1: case 2:
                case 0:
                case 1:
                case 2:
                    //部门不正确，部门不存在，兼职失败，并插入日志
                    if (PublicFuction.CNullToStr(SidelineE.DepartmentID) != "")
                    {
                        // DepartmentID was already required above, so here only its existence in
                        // SystemDepartment is tested.
                        System.Data.DataTable dt = new System.Data.DataTable();
                        string condition = " AND A.DepartmentID='" + SqlEscape(SidelineE.DepartmentID) + "'";
                        dt = new SystemDepartment().Query(condition);
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,部门ID不正确，部门不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        errmsg = "兼职失败,部门不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                        return false;
                    }
                    //职位不正确，职位不存在，兼职失败，并插入日志
                    if (PublicFuction.CNullToStr(SidelineE.BusinessID) != "" && PublicFuction.CNullToStr(SidelineE.BusinessID) != "0")
                    {
                        // BusinessID is mandatory in this flow: "" or "0" falls to the else branch
                        // and fails with the same message as an unknown ID.
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("10400501", SidelineE.BusinessID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,职位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        errmsg = "兼职失败,职位不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                        return false;
                    }
                    #region 兼职岗位可以选填
                    // flag is true when getParamValue("1040051302", "1") returns "1". PostID and
                    // GradeLevelID are then mandatory; otherwise they are checked only when given.
                    // For example, with flag false and PostID "0", the post check is skipped.
                    bool flag = new SystemParamValue().getParamValue("1040051302", "1").Equals("1");
                    //岗位不正确，岗位不存在，兼职失败，并插入日志
                    if (PublicFuction.CNullToStr(SidelineE.PostID) != "" && PublicFuction.CNullToStr(SidelineE.PostID) != "0")
                    {
                        // A given PostID must be found by findIsAdd under "30". With flag true, an
                        // empty or "0" PostID fails in the else branch.
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("30", SidelineE.PostID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,岗位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        if (flag)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,岗位不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    //职级不正确，职级不存在，兼职失败，并插入日志
                    if (PublicFuction.CNullToStr(SidelineE.GradeLevelID) != "" && PublicFuction.CNullToStr(SidelineE.GradeLevelID) != "0")
                    {
                        System.Data.DataTable dt = new SystemParamValue().findIsAdd("1040051170", SidelineE.GradeLevelID.ToString());
                        if (dt == null || dt.Rows.Count == 0)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,职级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    else
                    {
                        if (flag)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,职级不存在！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    #endregion

                    // An unset ForceDate is recognized by its formatted value: the DateTime
                    // default, DateTime.MinValue, formats as 0001-01-01.
                    if (SidelineE.ForceDate.ToString("yyyy-MM-dd").Equals("0001-01-01"))
                    {
                        jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        errmsg = "兼职开始日期不能为空";
                        rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                        return false;
                    }

                    // Same 800-byte Encoding.Default limit on the trimmed Remark.
                    if (!string.IsNullOrEmpty(SidelineE.Remark))
                    {
                        //备注信息长度不能超过数据库设置的长度
                        if (System.Text.Encoding.Default.GetByteCount(SidelineE.Remark.Trim()) > 800)
                        {
                            jsonstr = "同步员工兼职信息失败" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                            errmsg = "兼职失败,备注内容过长,最长备注内容为400！";
                            rdata = Addlog("-1000", jsonstr, errmsg, "0", "UserSideline", SidelineE.TaskCode);
                            return false;
                        }
                    }
                    #endregion
                    break;
                case 3:
                    break;
                case 4:
                    // Deletion needs a user ID to locate the existing sideline assignment.
                    if (SidelineE.UserID == 0)
                    {
                        jsonstr = "同步员工兼职信息删除失败！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        errmsg = "兼职删除失败,UserID不存在！";
                        rdata = Addlog("-1000", jsonstr, errmsg, SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                        return false;
                    }
                    // The assignment must exist in UserDepartment with the same UserID,
                    // DepartmentID, BusinessID and PostID. The string fields are escaped, and a
                    // null PostID becomes an empty literal, so it matches only rows whose PostID
                    // is ''.
                    DataTable dt_Change = new UserDepartment().Query(" And A.UserID=" + SidelineE.UserID + " And A.DepartmentID='" + SqlEscape(SidelineE.DepartmentID) + "' And A.BusinessID='" + SqlEscape(SidelineE.BusinessID) + "' And A.PostID='" + SqlEscape(SidelineE.PostID) + "'");
                    if (dt_Change == null || dt_Change.Rows.Count == 0)
                    {
                        jsonstr = "同步员工兼职信息删除失败！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                        rdata = Addlog("-1000", jsonstr, "兼职删除失败，员工没有兼职信息！", SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// 兼职信息控制
        /// </summary>
        private bool ControlSidelineData(long UserID, BPMUserSidelineE SidelineE, ref ResponseData rdata)
        {
            // Writes the sideline payload into its intermediate table. It logs success or failure
            // under the entity's UserID and returns whether Code was above zero.
            ReturnCode newrc = new BPMUserInfo().AddBPMUserSideline(UserID, SidelineE);
            if (newrc.Code > 0)
            {
                string jsonstr = "同步员工兼职信息插入中间表成功！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                rdata = Addlog("1000", jsonstr, "同步员工兼职信息,插入中间表成功", SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                return true;
            }
            else
            {
                string jsonstr = "同步员工兼职信息插入中间表失败！" + PublicFunction.Entity2Json<BPMUserSidelineE>(SidelineE);
                rdata = Addlog("-1000", jsonstr, "失败原因:" + newrc.Message, SidelineE.UserID.ToString(), "UserID", SidelineE.TaskCode);
                return false;
            }
        }
        #endregion
        #region 查询是否用户存在未完成的流程
        /// <summary>
        /// 查询是否用户存在未完成的流程
        /// </summary>
        public string CheckUserBPMRun(string UserID)
        {
            // The template is filled with string.Replace rather than string.Format, whose parser
            // would read the JSON braces as format items and throw a FormatException.
            string Josnstr = "{\"status\":\"{0}\",\"errormessage\":\"{1}\"}";
            // UserID is passed to CheckUserRunBPM as given. When several rows come back, only the
            // first one is reported.
            DataTable dtable = new BPMUserInfo().CheckUserRunBPM(UserID);
            if (dtable != null && dtable.Rows.Count > 0)
            {
                //一般情况只能有一个流程
                DataRow row = dtable.Rows[0];
                string TaskType = row["TaskType"].ToString();
                string TaskCode = row["TaskCode"].ToString();
                // TaskType "1" to "4" map to the join, ZhuanZheng, transfer and resignation
                // labels. Any other value gives an empty label, so the message names a running
                // process with no type.
                TaskType = TaskType == "1" ? "入职流程" : TaskType == "2" ? "转正流程" : TaskType == "3" ? "变动流程" : TaskType == "4" ? "离职流程" : "";
                // For example, TaskType "3" and TaskCode "T9" produce
                // {"status":"false","errormessage":"存在进行中的变动流程，流程编号为T9"}. The status is the string
                // "false", not a JSON boolean.
                Josnstr = Josnstr.Replace("{0}", "false").Replace("{1}", "存在进行中的" + TaskType + "，流程编号为" + TaskCode);
            }
            else
            {
                // With no running process, or a null result, the status is the string "true" and
                // errormessage is empty.
                Josnstr = Josnstr.Replace("{0}", "true").Replace("{1}", "");
            }
            return Josnstr;
        }
        #endregion
    }

}
