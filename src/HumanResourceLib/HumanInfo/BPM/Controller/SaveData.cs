/*
 * Turns a submitted workflow form into a sync request, picking the entity type and the sync call
 * by the template code NWCode. Header values come from the first row of dtUser, and MTC supplies
 * BSID, BTID and BOID, which become BPMType, BPMBusinessCode and TaskCode. One overload builds
 * attendance requests from the detail rows in dtMulti. The other builds personnel requests that
 * carry the htSalary table. An unmatched code returns an empty ResponseData. Attendance sync
 * failures are logged and swallowed, while personnel sync calls are returned directly, so their
 * exceptions reach the caller.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.BLL;
using HumanResourceLib.HumanInfo.BPM.Entity;
using HumanResourceLib.HumanInfo.BPM.Entity.HR;
using HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo;
using HumanResourceLib.HumanInfo.BPM.CalvoTo;

namespace HumanResourceLib.HumanInfo.BPM.Controller
{
    /// <summary>
    /// Stateless: every call builds its own entity and business object, so one instance can serve
    /// any number of calls.
    /// </summary>
    public class SaveData
    {
        public SaveData() {}

        #region 发送数据

        /// <summary>
        /// [HR]考勤信息同步(缺勤管理 and 加班管理)
        /// </summary>
        /// <param name="NWCode">模板Code</param>
        /// <param name="UserID">userid字段</param>
        /// <param name="dtUser">表单数据</param>
        public ResponseData SendDataToObteLixWithSimulate(string NWCode,CalvoToConfiger MTC,DataTable dtUser,DataTable dtMulti,long UserID)
        {
            // This default is what the caller gets when NWCode matches no case or when an
            // attendance sync throws.
            ResponseData rd = new ResponseData();         
            // Every header field is read from the first row only. An empty dtUser throws
            // IndexOutOfRangeException before any case runs.
            DataRow dr = dtUser.Rows[0];
            switch (NWCode)
            { 
                // Attendance case: one WorkCheckE header plus one WorkCheckDetailE for each row of
                // dtMulti.
                case "105011":
                    WorkCheckE workCheck = new WorkCheckE();
                    workCheck.BPMType = MTC.BSID;
                    workCheck.BPMBusinessCode = MTC.BTID;
                    workCheck.TaskCode = MTC.BOID;
                    workCheck.ActionCode = 0;
                    workCheck.UserID = UserID;
                    // UserName, InType and Remark are read without a Contains check, so dtUser
                    // must have these columns or the DataRow indexer throws ArgumentException.
                    workCheck.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    workCheck.InType = COSystemLib.Base.PublicFuction.CNullToStr(dr["InType"]);
                    workCheck.Remark = COSystemLib.Base.PublicFuction.CNullToStr(dr["Remark"]);
                    // The array is sized to the detail row count, so j runs from 0 to Count-1 with
                    // no gaps. Zero detail rows send an empty Detail array.
                    workCheck.Detail = new WorkCheckDetailE[dtMulti.Rows.Count];
                    // Switch sections share one scope, so this j is the same variable that the
                    // 105012 case resets with "j = 0" instead of declaring a new one.
                    int j = 0;
                    foreach (DataRow drMulti in dtMulti.Rows)
                    {
                        WorkCheckDetailE wcdE = new WorkCheckDetailE();
                        wcdE.UserID = UserID;
                        // UserName and Remark on each detail are copied from the header row dr,
                        // not from the detail row.
                        wcdE.UserName =  COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                        // Each optional detail column is read only if the table has it; otherwise
                        // the property keeps its default. ToString turns DBNull into "".
                        if (drMulti.Table.Columns.Contains("LeaveType")) wcdE.LeaveType = drMulti["LeaveType"].ToString();
                        if(drMulti.Table.Columns.Contains("LeaveTypeID")) wcdE.LeaveTypeID = drMulti["LeaveTypeID"].ToString();
                        if (drMulti.Table.Columns.Contains("BeginDate")) wcdE.BeginDate = drMulti["BeginDate"].ToString();
                        if (drMulti.Table.Columns.Contains("EndDate")) wcdE.EndDate = drMulti["EndDate"].ToString();
                        if (drMulti.Table.Columns.Contains("LeaveTime")) wcdE.LeaveTime = drMulti["LeaveTime"].ToString();
                        if (drMulti.Table.Columns.Contains("LeaveTimeUnit")) wcdE.LeaveTimeUnit = drMulti["LeaveTimeUnit"].ToString();
                        // The flag columns go through CNullToInt instead of ToString because the
                        // entity holds them as ints.
                        if (drMulti.Table.Columns.Contains("IsChangeDay")) wcdE.IsChangeDay = COSystemLib.Base.PublicFuction.CNullToInt(drMulti["IsChangeDay"]);
                        if (drMulti.Table.Columns.Contains("IsLongLeave")) wcdE.IsLongLeave = COSystemLib.Base.PublicFuction.CNullToInt(drMulti["IsLongLeave"]);
                        wcdE.Remark =  COSystemLib.Base.PublicFuction.CNullToStr(dr["Remark"]);
					    //时序图新加的两个属性
                        wcdE.IsSkip = 0;
                        // IsBack is 1 when InType contains "cancle" as an exact, case-sensitive
                        // substring. For example, "leave_cancle" gives 1, while "Cancle" or
                        // "leave" give 0.
                        wcdE.IsBack = COSystemLib.Base.PublicFuction.CNullToStr(dr["InType"]).Contains("cancle")?1:0;
                        workCheck.Detail[j] = wcdE;
                        j++;
                    }
                    // The break inside try leaves the switch with the sync result. On an exception
                    // the catch logs it and falls through to the next break, so rd stays empty.
                    try
                    {
                        // SystemUsers.UserID is passed as the acting user, separately from UserID,
                        // which identifies the employee the form is about.
                        rd = new BPMWorkCheck().SyncWorkCheck(workCheck, SystemUsers.UserID);
                        break;
                    }catch(Exception ex)
                    {
                        // The log entry takes the exception message, the fixed code "10087002",
                        // the form's UserID, and MTC's Title and BOID, so the failure can be
                        // traced to its workflow task.
                        new SystemEHRLog().addByBPM(ex.Message, "10087002", UserID.ToString(), MTC.Title, MTC.BOID);
                    }
                    break;

                // Clock-in case: same header fields as 105011, but each detail row carries only
                // FillDate on top of the header's user and remark.
                case "105012":
                    ClockInE clockIn = new ClockInE();
                    clockIn.BPMType = MTC.BSID;
                    clockIn.BPMBusinessCode = MTC.BTID;
                    clockIn.TaskCode = MTC.BOID;
                    clockIn.ActionCode = 0;
                    clockIn.UserID = UserID;
                    clockIn.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    clockIn.InType = COSystemLib.Base.PublicFuction.CNullToStr(dr["InType"]);
                    clockIn.Remark = COSystemLib.Base.PublicFuction.CNullToStr(dr["Remark"]);
                    clockIn.Detail = new ClockInDetailE[dtMulti.Rows.Count];
                    // Reset of the j shared with the 105011 section, so the detail array is again
                    // filled from index 0.
                    j = 0;
                    foreach (DataRow drMulti in dtMulti.Rows)
                    {
                        ClockInDetailE incE = new ClockInDetailE();
                        incE.UserID = UserID;
                        incE.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                        incE.Remark = COSystemLib.Base.PublicFuction.CNullToStr(dr["Remark"]);
                        // A detail table without a FillDate column still produces a detail entry,
                        // with FillDate left at its default.
                        if (drMulti.Table.Columns.Contains("FillDate")) incE.FillDate = drMulti["FillDate"].ToString();
                        clockIn.Detail[j] = incE;
                        j++;
                    }

                    try
                    {
                        // Uses the same BPMWorkCheck class as 105011 and has the same
                        // log-and-swallow handling.
                        rd = new BPMWorkCheck().SyncClockIn(clockIn, SystemUsers.UserID);
                        break;
                    }
                    catch (Exception ex)
                    {
                        new SystemEHRLog().addByBPM(ex.Message, "10087002", UserID.ToString(), MTC.Title, MTC.BOID);
                    }
                    break;
            }
            return rd;
        }



        /// <summary>
        /// [HR]用户信息同步(新员工管理 and 转正管理 and 员工调岗 and 员工离职 and 合同管理)
        /// </summary>
        /// <param name="NWCode">模板Code</param>
        /// <param name="UserID">userid字段</param>
        /// <param name="dtUser">表单数据</param>
        /// <param name="htSalary">工资项目</param>
        public ResponseData SendDataToObteLixWithSimulate(string NWCode,CalvoToConfiger MTC,DataTable dtUser,Hashtable htSalary,long UserID)
        {
            // Overload with no job seeker: passes JobSeekerID 0. Only the 105001 case reads
            // JobSeekerID, so the other codes behave exactly as in the full overload.
            return SendDataToObteLixWithSimulate(NWCode, MTC, dtUser, htSalary, UserID, 0);
        }

        /// <summary>
        /// [HR]用户信息同步(新员工管理 and 转正管理 and 员工调岗 and 员工离职 and 合同管理)
        /// </summary>
        /// <param name="NWCode">模板Code</param>
        /// <param name="UserID">userid字段</param>
        /// <param name="dtUser">表单数据</param>
        /// <param name="htSalary">工资项目</param>
        public ResponseData SendDataToObteLixWithSimulate(string NWCode, CalvoToConfiger MTC, DataTable dtUser, Hashtable htSalary,long UserID,long JobSeekerID)
        {
            // Stays empty for any NWCode that matches no case. Every matching case returns its
            // sync result straight away.
            ResponseData rd = new ResponseData();
            // All cases read this first row, so an empty dtUser throws before the switch.
            DataRow dr = dtUser.Rows[0];
            switch (NWCode)
            { 
                // New-employee case: builds a BPMUserJoinE. Only UserName and JoinDate are
                // required columns; everything else is optional.
                case "105001":
                    BPMUserJoinE join = new BPMUserJoinE();
                    join.BPMType = MTC.BSID;
                    join.BPMBusinessCode = MTC.BTID;
                    join.TaskCode = MTC.BOID;
                    join.ActionCode = 0;
                    // JobSeekerID is 0 when called through the five-argument overload.
                    join.JobSeekerID = JobSeekerID;
                    join.UserID = UserID;
                    join.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    join.JoinDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["JoinDate"]);
                    // The same Hashtable object is attached, not a copy, so later changes the
                    // caller makes to htSalary are visible through the entity.
                    join.UserHashtable = htSalary;
                    // Optional pairs follow one rule: the ID column must exist and its text must
                    // not be "0"; then both ID and name are set. The name column is read
                    // unchecked, so it must exist whenever the ID passes. For example,
                    // DepartmentID 0 leaves the department unset, and 12 sets "12" with its
                    // DepartmentName. A DBNull ID becomes "" and also passes.
                    if (dtUser.Columns.Contains("DepartmentID") && dtUser.Rows[0]["DepartmentID"] != null && dtUser.Rows[0]["DepartmentID"].ToString()!="0")
                    {
                        join.DepartmentID = dr["DepartmentID"].ToString();
                        join.DepartmentName = dr["DepartmentName"].ToString();
                    }
                    if (dtUser.Columns.Contains("Post") && dtUser.Rows[0]["Post"] != null && dtUser.Rows[0]["Post"].ToString() != "0")
                    {
                        join.PostID = dr["Post"].ToString();
                        join.PostName = dr["PostName"].ToString();
                    }
                    if (dtUser.Columns.Contains("Business") && dtUser.Rows[0]["Business"] != null && dtUser.Rows[0]["Business"].ToString()!="0")
                    {
                        join.BusinessID = dr["Business"].ToString();
                        join.BusinessName = dr["BusinessName"].ToString();
                    }
                    if(dtUser.Columns.Contains("GradeLevel") && dtUser.Rows[0]["GradeLevel"] != null && dtUser.Rows[0]["GradeLevel"].ToString()!="0")
                    {
                        join.GradeLevelID = dr["GradeLevel"].ToString();
                        join.GradeLevelName = dr["GradeLevelName"].ToString();
                    }
                    if (dtUser.Columns.Contains("BusinessLevelID") && dtUser.Rows[0]["BusinessLevelID"] != null && dtUser.Rows[0]["BusinessLevelID"].ToString() != "0")
                    {
                        join.BusinessLevelID = dr["BusinessLevelID"].ToString();
                        join.BusinessLevelName = dr["BusinessLevelName"].ToString();
                    }
                    if (dtUser.Columns.Contains("PostType") && dtUser.Rows[0]["PostType"] != null && dtUser.Rows[0]["PostType"].ToString() != "0")
                    {
                        join.PostType = dr["PostType"].ToString();
                        join.PostTypeName = dr["PostTypeName"].ToString();
                    }
                    // WorkType has no paired name column, so only the ID is copied.
                    if (dtUser.Columns.Contains("WorkType") && dtUser.Rows[0]["WorkType"] != null && dtUser.Rows[0]["WorkType"].ToString() != "0")
                    {
                        join.WorkType = dr["WorkType"].ToString();
                    }
                    if (dtUser.Columns.Contains("SupervisorUserID") && dtUser.Rows[0]["SupervisorUserID"] != null && dtUser.Rows[0]["SupervisorUserID"].ToString()!="0")
                    {
                        join.SupervisorUserID = dr["SupervisorUserID"].ToString();
                        join.SupervisorName = dr["SupervisorName"].ToString();
                    }
                    
                    if (dtUser.Columns.Contains("FinanceCompany") && dtUser.Rows[0]["FinanceCompany"] != null && dtUser.Rows[0]["FinanceCompany"].ToString() != "0")
                    {
                        join.FinanceCompany = dr["FinanceCompany"].ToString();
                    }
                    // Unlike the other IDs, SalaryLevel is skipped only when it is empty. A value
                    // of "0" is sent as SalaryLevelID "0" and its name is read.
                    if (dtUser.Columns.Contains("SalaryLevel") && dtUser.Rows[0]["SalaryLevel"] !=null && dtUser.Rows[0]["SalaryLevel"].ToString()!="")
                    {
                        join.SalaryLevelID = dr["SalaryLevel"].ToString();
                        join.SalaryLevelName = dr["SalaryLevelName"].ToString();
                    }
                    // JoinType and UserStatus are converted to ints only when they are not "0", so
                    // a "0" leaves the entity default in place.
                    if (dtUser.Columns.Contains("JoinType") && dtUser.Rows[0]["JoinType"] != null && dtUser.Rows[0]["JoinType"].ToString() != "0") 
                    {
                        join.JoinType = COSystemLib.Base.PublicFuction.CNullToInt(dr["JoinType"]);
                    }
                    if (dtUser.Columns.Contains("UserStatus") && dtUser.Rows[0]["UserStatus"] != null && dtUser.Rows[0]["UserStatus"].ToString() != "0") 
                    {
                        join.UserStatus = COSystemLib.Base.PublicFuction.CNullToInt(dr["UserStatus"]);
                    }
                    // Remark is copied only when its text is not empty.
                    if (dtUser.Columns.Contains("Remark") && dtUser.Rows[0]["Remark"] != null && dtUser.Rows[0]["Remark"].ToString() != "") join.Remark = dr["Remark"].ToString();
                    BPMUserBusiness humanJoinBll = new BPMUserBusiness();
                    // No try/catch here, so an exception from SyncUserJoin reaches the caller
                    // instead of being logged.
                    return humanJoinBll.SyncUserJoin(join, SystemUsers.UserID);
                    

                // Builds a BPMUserZhuanZhengE. UserName and BeginWorkDate are required columns,
                // and the other pairs use the same "0"-skipping rule as 105001.
                case "105002":
                    BPMUserZhuanZhengE zhengzhengE = new BPMUserZhuanZhengE();
                    zhengzhengE.BPMType = MTC.BSID;
                    zhengzhengE.TaskCode = MTC.BOID;
                    zhengzhengE.BPMBusinessCode = MTC.BTID;
                    zhengzhengE.ActionCode = 0;
                    zhengzhengE.UserID = UserID;
                    zhengzhengE.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    zhengzhengE.BeginWorkDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["BeginWorkDate"]);
                    // Attaches the caller's salary table by reference, as in 105001.
                    zhengzhengE.UserHashtable = htSalary;
                    if (dtUser.Columns.Contains("DepartmentID") && dtUser.Rows[0]["DepartmentID"] != null && dtUser.Rows[0]["DepartmentID"].ToString() != "0")
                    {
                        zhengzhengE.DepartmentID = dr["DepartmentID"].ToString();
                        zhengzhengE.DepartmentName = dr["DepartmentName"].ToString();
                    }
                    if (dtUser.Columns.Contains("Post") && dtUser.Rows[0]["Post"] != null && dtUser.Rows[0]["Post"].ToString() != "0")
                    {
                        zhengzhengE.PostID = dr["Post"].ToString();
                        zhengzhengE.PostName = dr["PostName"].ToString();
                    }
                    if (dtUser.Columns.Contains("Business") && dtUser.Rows[0]["Business"] != null && dtUser.Rows[0]["Business"].ToString() != "0")
                    {
                        zhengzhengE.BusinessID = dr["Business"].ToString();
                        zhengzhengE.BusinessName = dr["BusinessName"].ToString();
                    }
                    if (dtUser.Columns.Contains("GradeLevel") && dtUser.Rows[0]["GradeLevel"] != null && dtUser.Rows[0]["GradeLevel"].ToString() != "0")
                    {
                        zhengzhengE.GradeLevelID = dr["GradeLevel"].ToString();
                        zhengzhengE.GradeLevelName = dr["GradeLevelName"].ToString();
                    }
                    // Here SalaryLevel is skipped when it is "0", unlike 105001, which skips only
                    // an empty value.
                    if (dtUser.Columns.Contains("SalaryLevel") && dtUser.Rows[0]["SalaryLevel"] != null &&dtUser.Rows[0]["SalaryLevel"].ToString() !="0")
                    {
                        zhengzhengE.SalaryLevelID = dr["SalaryLevel"].ToString();
                        zhengzhengE.SalaryLevelName = dr["SalaryLevelName"].ToString();
                    }
                    if (dtUser.Columns.Contains("Remark") && dtUser.Rows[0]["Remark"] != null && dtUser.Rows[0]["Remark"].ToString() !="")zhengzhengE.Remark = dr["Remark"].ToString();
                    BPMUserBusiness humanZZBll = new BPMUserBusiness();
                    return humanZZBll.SyncUserZhuanzheng(zhengzhengE, SystemUsers.UserID);
                    

                // Builds a BPMUserTransferE. Target values come from the New* columns and are
                // written into the plain entity properties, so NewDepartmentID fills DepartmentID.
                case "105003":
                    BPMUserTransferE transferE= new BPMUserTransferE();
                    transferE.BPMType = MTC.BSID;
                    transferE.TaskCode = MTC.BOID;
                    transferE.BPMBusinessCode = MTC.BTID;
                    transferE.ActionCode = 0;
                    transferE.UserID=UserID;
                    transferE.UserName=COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    // ChangeKindID and ForceDate are read unchecked and so are required. ForceDate
                    // becomes ChangeDate.
                    transferE.ChangeKindID = COSystemLib.Base.PublicFuction.CNullToStr(dr["ChangeKindID"]);
                    transferE.ChangeDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["ForceDate"]);
                    transferE.UserHashtable = htSalary;
                    if (dtUser.Columns.Contains("NewDepartmentID") && dtUser.Rows[0]["NewDepartmentID"] != null && dtUser.Rows[0]["NewDepartmentID"].ToString()!="0")
                    {
                        transferE.DepartmentID = dr["NewDepartmentID"].ToString();
                        transferE.DepartmentName = dr["NewDepartmentName"].ToString();
                    }
                    if (dtUser.Columns.Contains("NewPost") && dtUser.Rows[0]["NewPost"] != null && dtUser.Rows[0]["NewPost"].ToString()!="0")
                    {
                        transferE.PostID = dr["NewPost"].ToString();
                        transferE.PostName = dr["NewPostName"].ToString();
                    }
                    if (dtUser.Columns.Contains("NewBusiness") && dtUser.Rows[0]["NewBusiness"] != null && dtUser.Rows[0]["NewBusiness"].ToString() != "0")
                    {
                        transferE.BusinessID = dr["NewBusiness"].ToString();
                        transferE.BusinessName = dr["NewBusinessName"].ToString();
                    }
                    if (dtUser.Columns.Contains("NewGradeLevel") && dtUser.Rows[0]["NewGradeLevel"] != null && dtUser.Rows[0]["NewGradeLevel"].ToString() != "0")
                    {
                        transferE.GradeLevelID = dr["NewGradeLevel"].ToString();
                        transferE.GradeLevelName = dr["NewGradeLevelName"].ToString();
                    }
                    // NewSalaryLevel is skipped only when empty, so "0" is sent, matching 105001
                    // and not 105002.
                    if (dtUser.Columns.Contains("NewSalaryLevel") && dtUser.Rows[0]["NewSalaryLevel"] != null && dtUser.Rows[0]["NewSalaryLevel"].ToString()!="")
                    {
                        transferE.SalaryLevelID = dr["NewSalaryLevel"].ToString();
                        transferE.SalaryLevelName = dr["NewSalaryLevelName"].ToString();
                    }
                    if (dtUser.Columns.Contains("Remark") && dtUser.Rows[0]["Remark"] != null && dtUser.Rows[0]["Remark"].ToString() !="")transferE.Remark = dr["Remark"].ToString();
                    BPMUserBusiness humanTransferBll = new BPMUserBusiness();
                    return humanTransferBll.SyncUserChange(transferE, SystemUsers.UserID);
                 

                // Builds a BPMUserResignE with no salary table. UserName, FireType,
                // DimissionReasonID, DimissionReason and workEndDate are required, and workEndDate
                // becomes FireDate.
                case "105004":
                    BPMUserResignE resignE = new BPMUserResignE();
                    resignE.BPMType = MTC.BSID;
                    resignE.TaskCode = MTC.BOID;
                    resignE.BPMBusinessCode = MTC.BTID;
                    resignE.ActionCode = 0;
                    resignE.UserID = UserID;
                    resignE.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    resignE.FireType = COSystemLib.Base.PublicFuction.CNullToStr(dr["FireType"]);
                    resignE.DimissionReasonID = COSystemLib.Base.PublicFuction.CNullToStr(dr["DimissionReasonID"]);
                    resignE.DimissionReason = COSystemLib.Base.PublicFuction.CNullToStr(dr["DimissionReason"]);
                    resignE.FireDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["workEndDate"]);
                    // IssuranceInfo and CancleCN are skipped when "0". The date and money columns
                    // below are skipped only when empty.
                    if (dtUser.Columns.Contains("IssuranceInfo") && dtUser.Rows[0]["IssuranceInfo"] != null && dtUser.Rows[0]["IssuranceInfo"].ToString() !="0")resignE.IssuranceInfo = dr["IssuranceInfo"].ToString();
                    if (dtUser.Columns.Contains("CancleCN") && dtUser.Rows[0]["CancleCN"] != null && dtUser.Rows[0]["CancleCN"].ToString()!="0")resignE.CancleCN = COSystemLib.Base.PublicFuction.CNullToInt(dr["CancleCN"]);
                    if (dtUser.Columns.Contains("SalaryEndDate") && dtUser.Rows[0]["SalaryEndDate"] != null && dtUser.Rows[0]["SalaryEndDate"].ToString() !="")resignE.SalaryEndDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["SalaryEndDate"]);
                    if (dtUser.Columns.Contains("HandlingDate") && dtUser.Rows[0]["HandlingDate"] != null && dtUser.Rows[0]["HandlingDate"].ToString() != "") resignE.HandlingDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["HandlingDate"]);
                    // Both money values are passed as their raw text with no numeric conversion.
                    if (dtUser.Columns.Contains("SalaryMoney") && dtUser.Rows[0]["SalaryMoney"] != null && dtUser.Rows[0]["SalaryMoney"].ToString() != "") resignE.SalaryMoney = dr["SalaryMoney"].ToString();
                    if (dtUser.Columns.Contains("LastSalaryMoney") && dtUser.Rows[0]["LastSalaryMoney"] != null && dtUser.Rows[0]["LastSalaryMoney"].ToString() != "")resignE.LastSalaryMoney = dr["LastSalaryMoney"].ToString();
                    if (dtUser.Columns.Contains("Remark") && dtUser.Rows[0]["Remark"] != null && dtUser.Rows[0]["Remark"].ToString() !="")resignE.Remark = dr["Remark"].ToString();
                    BPMUserBusiness humanResignBll = new BPMUserBusiness();
                    return humanResignBll.SyncUserFire(resignE, SystemUsers.UserID);

                // Builds a LaborContractE. ContractCode, Number, SignStatus, ContractType and
                // ContractTimeType are required, and the numeric ones go through CNullToInt.
                case "105005":
                    LaborContractE contractE = new LaborContractE();
                    contractE.BPMType = MTC.BSID;
                    contractE.TaskCode = MTC.BOID;
                    contractE.BPMBusinessCode = MTC.BTID;
                    contractE.ActionCode = 0;
                    contractE.UserID = UserID;
                    contractE.UserName = COSystemLib.Base.PublicFuction.CNullToStr(dr["UserName"]);
                    contractE.ContractCode = COSystemLib.Base.PublicFuction.CNullToStr(dr["ContractCode"]);
                    contractE.Number = COSystemLib.Base.PublicFuction.CNullToInt(dr["Number"]);
                    contractE.SignStatus = COSystemLib.Base.PublicFuction.CNullToInt(dr["SignStatus"]);
                    contractE.ContractType = COSystemLib.Base.PublicFuction.CNullToStr(dr["ContractType"]);
                    contractE.ContractTimeType = COSystemLib.Base.PublicFuction.CNullToInt(dr["ContractTimeType"]);
                    // The subject ID is skipped when "0", while the subject name, work type and
                    // the four dates are skipped only when empty.
                    if (dtUser.Columns.Contains("ContractSubjectId") && dtUser.Rows[0]["ContractSubjectId"] != null && dtUser.Rows[0]["ContractSubjectId"].ToString() !="0")contractE.ContractSubjectID = COSystemLib.Base.PublicFuction.CNullToInt(dr["ContractSubjectID"]);
                    if (dtUser.Columns.Contains("ContractSubjectName") && dtUser.Rows[0]["ContractSubjectName"] != null && dtUser.Rows[0]["ContractSubjectName"].ToString() !="")contractE.ContractSubjectName = COSystemLib.Base.PublicFuction.CNullToStr(dr["ContractSubjectName"]);
                    if (dtUser.Columns.Contains("ContractWorkType") && dtUser.Rows[0]["ContractWorkType"] != null && dtUser.Rows[0]["ContractWorkType"].ToString() != "") contractE.ContractWorkType = COSystemLib.Base.PublicFuction.CNullToStr(dr["ContractWorkType"]);
                    if (dtUser.Columns.Contains("ProbationDate") && dtUser.Rows[0]["ProbationDate"] != null && dtUser.Rows[0]["ProbationDate"].ToString() != "")contractE.ProbationDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["ProbationDate"]);
                    if (dtUser.Columns.Contains("SignDate") && dtUser.Rows[0]["SignDate"] != null && dtUser.Rows[0]["SignDate"].ToString() != "")contractE.SignDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["SignDate"]);
                    if (dtUser.Columns.Contains("BeginDate") && dtUser.Rows[0]["BeginDate"] != null && dtUser.Rows[0]["BeginDate"].ToString() != "")contractE.BeginDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["BeginDate"]);
                    if (dtUser.Columns.Contains("EndDate") && dtUser.Rows[0]["EndDate"] != null && dtUser.Rows[0]["EndDate"].ToString() != "")contractE.EndDate = COSystemLib.Base.PublicFuction.CNullToDate(dr["EndDate"]);
                    if (dtUser.Columns.Contains("Remark") && dtUser.Rows[0]["Remark"] != null && dtUser.Rows[0]["Remark"].ToString() != "")contractE.Remark = dr["Remark"].ToString();
                    BPMUserBusiness humanContractBll = new BPMUserBusiness();
                    return humanContractBll.SyncUserContract(contractE, SystemUsers.UserID);

                // Builds a DepPostFixNumberE. Unlike the other cases it sets no UserID or UserName
                // and ignores htSalary, and every column it reads is required.
                case "105020":
                    DepPostFixNumberE postFixedNumberE = new DepPostFixNumberE();
                    postFixedNumberE.BPMType = MTC.BSID;
                    postFixedNumberE.TaskCode = MTC.BOID;
                    postFixedNumberE.BPMBusinessCode = MTC.BTID;
                    postFixedNumberE.ActionCode = 0;
                    postFixedNumberE.DepartmentID = COSystemLib.Base.PublicFuction.CNullToStr(dr["DepartmentID"]);
                    postFixedNumberE.DepartmentName = COSystemLib.Base.PublicFuction.CNullToStr(dr["DepartmentName"]);
                    postFixedNumberE.PostID = COSystemLib.Base.PublicFuction.CNullToStr(dr["PostID"]);
                    postFixedNumberE.PostName = COSystemLib.Base.PublicFuction.CNullToStr(dr["PostName"]);
                    // ExistingNumber and FixedNumber are sent as text, with no numeric conversion.
                    postFixedNumberE.ExistingNumber = COSystemLib.Base.PublicFuction.CNullToStr(dr["ExistingNumber"]);
                    postFixedNumberE.FixedNumber = COSystemLib.Base.PublicFuction.CNullToStr(dr["FixedNumber"]);
                    postFixedNumberE.Remark = COSystemLib.Base.PublicFuction.CNullToStr(dr["Remark"]);
                    BPMHRSetting bpmHrSetting = new BPMHRSetting();
                    // Goes to BPMHRSetting instead of BPMUserBusiness, and is returned directly
                    // like the other personnel cases.
                    return bpmHrSetting.SyncDepPostFixNumber(postFixedNumberE, SystemUsers.UserID);
            }
            // Reached only when NWCode matches none of the six codes, returning the empty
            // ResponseData.
            return rd;
        }



        #endregion

    }
}
