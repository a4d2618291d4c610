/*
 * Stores attendance and clock-in requests from a workflow task as a header row in HR_BPM_WorkCheck
 * plus detail rows in HR_BPM_WorkCheckDetail, all keyed by a task code, and then runs stored
 * procedures that recompute attendance afterwards. Both add methods follow the same order. They
 * look for a live header under the task code and delete the old header and details if one is
 * found. They then insert a new header, read its identity, and send every detail insert as one
 * batch. A leave entry whose dates span several closing periods becomes one detail row per period,
 * with the duration spread across them. ResetKQ and ResetBK read reset rows linked to the task's
 * header, run recalculation procedures and flag those rows as synced; WorkCheckReplay runs the
 * withdraw procedure and calls ResetKQ when it reports success.
 */
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.Entity;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace HumanResourceLib.HumanInfo.BPM.DAL
{
    /// <summary>
    /// Has no fields, so each call builds its own parameter lists and tables and nothing is shared
    /// between calls; WorkCheckReplay creates a new instance just to call ResetKQ.
    /// </summary>
    public class BPMWorkCheckInfo
    {
        /// <summary>
        /// Only the log receives Summary, BusinessID, TypeName and TaskCode; the returned
        /// ResponseData carries just the given code and message.
        /// </summary>
        public ResponseData Addlog(string code, string Summary, string NWErrMsg, string BusinessID, string TypeName, string TaskCode)
        {
            ResponseData ret = new ResponseData();
            SystemEHRLog log = new SystemEHRLog();
            log.addByBPM(Summary, "10400510", BusinessID, TypeName, TaskCode);
            ret.NWRespCode = code;
            ret.NWErrMsg = NWErrMsg;
            return ret;
        }

        /// <summary>
        /// Turns any value into text for a single-quoted SQL literal: null becomes an empty string,
        /// and each quote is doubled, so it's becomes it''s and stays one literal.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns a new list on every call, because each query or execute below needs its own
        /// parameter set; a null task code is sent as an empty string.
        /// </summary>
        private static ParameterList TaskCodeParam(object TaskCode)
        {
            ParameterList param = new ParameterList();
            param.addParameter("@TaskCode", SqlDbType.NVarChar, 0, TaskCode ?? "");
            return param;
        }

        /// <summary>
        /// 新增考勤
        /// </summary>
        /// <param name="WorkCheckE"></param>
        /// <returns></returns>
        public ReturnCode AddBPMWorkCheck(long OpUserID, WorkCheckE WorkCheckE)
        {
            // Set when an earlier submission exists; the header insert then stores TaskStatus -1
            // instead of ActionCode and also fills UpdateUserID and UpdateTime.
            bool bol = false;
            ReturnCode rc = new ReturnCode();
            // Only rows with IsDel=0 count as an earlier submission.
            string sql = "Select 1 From HR_BPM_WorkCheck(nolock) Where IsDel=0 And TaskCode = @TaskCode";
            DataTable dt = new DataTable();
            DataSource.Query(sql, TaskCodeParam(WorkCheckE.TaskCode), dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                bol = true;
                //重复提交  删除原来考勤记录   重新插入
                sql = "Delete From HR_BPM_WorkCheck Where TaskCode=@TaskCode;";
                // The deletes match on TaskCode alone, so header and detail rows already flagged
                // IsDel are removed too.
                sql += "Delete From HR_BPM_WorkCheckDetail Where TaskCode=@TaskCode";
                DataSource.Query(sql, TaskCodeParam(WorkCheckE.TaskCode), dt);
                //日志
                new SystemEHRLog().addByBPM(sql, "10087003", WorkCheckE.UserID.ToString(), "Sql", "");

                DataSource.Execute(sql, TaskCodeParam(WorkCheckE.TaskCode));
            }
            // The trailing Select @@identity makes this batch return the new header ID. UpdateTime
            // is DateTime.Now rendered with the current culture, and OpUserID is a number, so it
            // is embedded without quotes.
            sql = "Insert Into HR_BPM_WorkCheck (TaskStatus,BPMBusinessCode,BPMType,Remark,TaskCode,InstanceID,InType,UserID,UserName,CreateUserID" + (bol ? ",UpdateUserID,UpdateTime" : "") + ") values('" + (bol ? -1 : WorkCheckE.ActionCode) + "','" + SqlText(WorkCheckE.BPMBusinessCode) + "','" + SqlText(WorkCheckE.BPMType) + "','" + (string.IsNullOrEmpty(WorkCheckE.Remark) ? "" : WorkCheckE.Remark.Replace("'", "''")) + "','" + SqlText(WorkCheckE.TaskCode) + "','" + SqlText(WorkCheckE.InstanceID) + "','" + SqlText(WorkCheckE.InType) + "','" + SqlText(WorkCheckE.UserID) + "','" + SqlText(WorkCheckE.UserName) + "'," + OpUserID + (bol ? "," + OpUserID + ",'" + DateTime.Now + "'" : "") + ");Select @@identity";

            //----记录Log
            DataTable dt2 = new DataTable();
            // Runs through Query rather than Execute so that the identity row lands in dt2.
            DataSource.Query(sql, null, dt2);
            new SystemEHRLog().addByBPM(sql, "10087003", WorkCheckE.UserID.ToString(), "Sql", "");
            // This ID links every detail row below to the new header; it throws if the batch
            // returned no row.
            string ReturnID = dt2.Rows[0][0].ToString();

            // Every detail insert is appended to this one string and run together at the end; an
            // empty Detail list leaves it empty.
            sql = "";
            foreach (WorkCheckDetailE dr in WorkCheckE.Detail)
            {
                // Rows in unit 1 are stored as submitted, with no split by closing period.
                if (COSystemLib.Base.PublicFuction.CNullToInt(dr.LeaveTimeUnit) == 1)
                {
                    // Empty optional fields become '' and an empty LeaveTimeUnit becomes '0'; the
                    // leave values are copied unchanged from the request.
                    sql += "Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,UserID,UserName,TaskCode,LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit,Remark,CreateUserID,IsSkip,IsBack,IsChangeDay,IsLongLeave) values('" + ReturnID + "','" + SqlText(dr.UserID) + "','" + (string.IsNullOrEmpty(dr.UserName) ? "" : SqlText(dr.UserName)) + "','" + SqlText(WorkCheckE.TaskCode) + "','" + (string.IsNullOrEmpty(dr.LeaveType) ? "" : SqlText(dr.LeaveType)) + "','" + (string.IsNullOrEmpty(dr.LeaveTypeID) ? "" : SqlText(dr.LeaveTypeID)) + "','" + (string.IsNullOrEmpty(dr.BeginDate) ? "" : SqlText(dr.BeginDate)) + "','" + (string.IsNullOrEmpty(dr.EndDate) ? "" : SqlText(dr.EndDate)) + "','" + (string.IsNullOrEmpty(dr.LeaveTime) ? "" : SqlText(dr.LeaveTime)) + "','" + (string.IsNullOrEmpty(dr.LeaveTimeUnit) ? "0" : SqlText(dr.LeaveTimeUnit)) + "','" + (string.IsNullOrEmpty(dr.Remark) ? "" : dr.Remark.Replace("'", "''")) + "'," + OpUserID + ",'" + SqlText(dr.IsSkip) + "','" + SqlText(dr.IsBack) + "','" + SqlText(dr.IsChangeDay) + "','" + SqlText(dr.IsLongLeave) + "');";
                }
                else
                {
                    //1、查找所有考勤月
                    string strMonth = "Select BeginDate,EndDate From HR_MonthClosing Where CloseMonth>=(Select CloseMonth From HR_MonthClosing Where BeginDate<=Convert(date,@BeginDate) And EndDate>=Convert(date,@BeginDate))  And CloseMonth<=(Select CloseMonth From HR_MonthClosing Where BeginDate<=Convert(date,@EndDate) And EndDate>=Convert(date,@EndDate)) Order by CloseMonth Asc";
                    // The month query finds the closing periods that contain the begin date and
                    // the end date and returns every period from the first to the last in
                    // CloseMonth order. If either date lies in no period, nothing comes back and
                    // neither branch below writes a row for this entry.
                    ParameterList monthParam = new ParameterList();
                    monthParam.addParameter("@BeginDate", SqlDbType.VarChar, 50, dr.BeginDate ?? "");
                    monthParam.addParameter("@EndDate", SqlDbType.VarChar, 50, dr.EndDate ?? "");
                    DataTable dtMonth = new DataTable();
                    DataSource.Query(strMonth, monthParam, dtMonth);

                    //正常  仅命中同一考勤周期
                    if (dtMonth.Rows.Count == 1)
                    {
                        // The leave falls in one period, so it is stored as one row exactly as
                        // submitted.
                        sql += "Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,UserID,UserName,TaskCode,LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit,Remark,CreateUserID,IsSkip,IsBack,IsChangeDay,IsLongLeave) values('" + ReturnID + "','" + SqlText(dr.UserID) + "','" + (string.IsNullOrEmpty(dr.UserName) ? "" : SqlText(dr.UserName)) + "','" + SqlText(WorkCheckE.TaskCode) + "','" + (string.IsNullOrEmpty(dr.LeaveType) ? "" : SqlText(dr.LeaveType)) + "','" + (string.IsNullOrEmpty(dr.LeaveTypeID) ? "" : SqlText(dr.LeaveTypeID)) + "','" + (string.IsNullOrEmpty(dr.BeginDate) ? "" : SqlText(dr.BeginDate)) + "','" + (string.IsNullOrEmpty(dr.EndDate) ? "" : SqlText(dr.EndDate)) + "','" + (string.IsNullOrEmpty(dr.LeaveTime) ? "" : SqlText(dr.LeaveTime)) + "','" + (string.IsNullOrEmpty(dr.LeaveTimeUnit) ? "0" : SqlText(dr.LeaveTimeUnit)) + "','" + (string.IsNullOrEmpty(dr.Remark) ? "" : dr.Remark.Replace("'", "''")) + "'," + OpUserID + ",'" + SqlText(dr.IsSkip) + "','" + SqlText(dr.IsBack) + "','" + SqlText(dr.IsChangeDay) + "','" + SqlText(dr.IsLongLeave) + "');";
                    }
                    //跨考勤周期  拆分SQL  插入数据表
                    if (dtMonth.Rows.Count > 1)
                    {
                        // Total duration from the request, or 0 when LeaveTime is null.
                        decimal beginhours = (dr.LeaveTime == null ? 0 : COSystemLib.Base.PublicFuction.CStrToDec(dr.LeaveTime));//总的假期时长
                        // Duration still to be handed out; each period's share is subtracted in
                        // turn, and the last period receives what remains.
                        decimal Remhours = 0;//记录总的计算累计 跨考勤周期=小时总假时长-本考勤周期时长
                        DateTime dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dr.EndDate);//请假结束时间
                        dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtDate.ToShortDateString());
                        // Counts calendar days inclusively from the dates alone: a leave from day
                        // 1 at 09:00 to day 4 at 18:00 gives 3 + 1 = 4. At least two periods
                        // matched, so the end lies after the begin and the count is positive.
                        int hours = dtDate.Subtract(COSystemLib.Base.PublicFuction.CNullToDate(COSystemLib.Base.PublicFuction.CNullToDate(dr.BeginDate).ToShortDateString())).Days + 1;//请假天数
                        decimal sends = 0;//当前阶段时间段里面折算的天数

                        // Average per day, rounded to 2 places: 30 over 4 days gives 7.5, and 10
                        // over 3 days gives 3.33.
                        decimal dayHours = beginhours / hours;//除以请假天数折算当天假期小时总时数
                        dayHours = Math.Round(dayHours, 2);

                        // Inclusive day counts for the first, middle and last segments.
                        int iHisHours1 = 0, iHisHours2 = 0, iHisHours3 = 0;

                        // Each period becomes one detail row covering its part of the leave.
                        for (int i = 0; i <= dtMonth.Rows.Count - 1; i++)
                        {
                            string beginTime = string.Empty, endTime = string.Empty;
                            // First segment: it starts at the request's begin and ends on this
                            // period's EndDate, at the request's end time of day.
                            if (i == 0)
                            {
                                //本考勤周期前段  件假开始时间默认为明细里面开始时间
                                beginTime = dr.BeginDate;
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtMonth.Rows[i]["EndDate"]);
                                // The date text comes from ToShortDateString in the current
                                // culture, and CNullToDate parses it back together with the HH:mm
                                // part.
                                endTime = dtDate.ToShortDateString() + " " + COSystemLib.Base.PublicFuction.CNullToDate(dr.EndDate).ToString("HH:mm");//本考勤周期前段 假求结束时分秒取明细里面结束时间点
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(endTime);
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtDate.ToShortDateString());
                                // Example: the leave starts 2 days before the period's end date,
                                // so this gives 2 + 1 = 3.
                                iHisHours1 = dtDate.Subtract(COSystemLib.Base.PublicFuction.CNullToDate(COSystemLib.Base.PublicFuction.CNullToDate(beginTime).ToShortDateString())).Days + 1;//当期日期折算天数
                                if ((string.IsNullOrEmpty(dr.LeaveTimeUnit) ? "0" : dr.LeaveTimeUnit) == "1")//天计算请假时长
                                {
                                    // Day unit: the share is the daily average times this
                                    // segment's days, for example 7.5 × 3 = 22.5.
                                    sends = dayHours * iHisHours1;
                                }
                                else
                                {
                                    // Other units: the share is capped at one per day of the
                                    // segment. With LeaveTime 30 and 3 days, the share is 3 and 27
                                    // remain; with LeaveTime 1.5, the share is 1.5 and 0 remain.
                                    if (beginhours > iHisHours1)//小时除以24小时的倍数  请求时长减去大于一个日期周期的倍数时长
                                    {
                                        sends = iHisHours1;
                                    }
                                    else
                                    {
                                        sends = beginhours;
                                    }
                                }
                                Remhours = beginhours - sends;
                            }
                            else if (i > 0 && i < dtMonth.Rows.Count - 1)
                            {
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtMonth.Rows[i]["BeginDate"]);
                                beginTime = dtDate.ToShortDateString() + " " + COSystemLib.Base.PublicFuction.CNullToDate(dr.BeginDate).ToString("HH:mm");////本考勤周期前段 假求结束时分秒取考勤周期开始时间点
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtMonth.Rows[i]["EndDate"]);
                                endTime = dtDate.ToShortDateString() + " " + COSystemLib.Base.PublicFuction.CNullToDate(dr.EndDate).ToString("HH:mm");//本考勤周期前段 假求结束时分秒取明细里面结束时间点
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(endTime);
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtDate.ToShortDateString());
                                iHisHours2 = dtDate.Subtract(COSystemLib.Base.PublicFuction.CNullToDate(COSystemLib.Base.PublicFuction.CNullToDate(beginTime).ToShortDateString())).Days + 1;//当期日期折算天数
                                if ((string.IsNullOrEmpty(dr.LeaveTimeUnit) ? "0" : dr.LeaveTimeUnit) == "1")//天计算请假时长
                                {
                                    sends = dayHours * iHisHours2;
                                }
                                else
                                {
                                    // Capped the same way as the first segment, but against what
                                    // remains. With 27 left and 30 days the share is 27, leaving
                                    // 0.
                                    if (Remhours > iHisHours2)//小时除以24小时的倍数  请求时长减去大于一个日期周期的倍数时长
                                    {
                                        sends = iHisHours2;
                                    }
                                    else
                                    {
                                        sends = Remhours;
                                    }
                                }
                                Remhours = Remhours - sends;
                            }

                            // This is a separate if rather than an else. Because at least two
                            // periods matched, index 0 never reaches it.
                            if (i == dtMonth.Rows.Count - 1)
                            {
                                //本考勤周期后段  假求结束时间取明细本周去的开始日期
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtMonth.Rows[i]["BeginDate"]);
                                beginTime = dtDate.ToShortDateString() + " " + COSystemLib.Base.PublicFuction.CNullToDate(dr.BeginDate).ToString("HH:mm");//本考勤周期后段 假求开始时分秒取考勤周期开始时间点
                                // The last segment ends at the request's own end, not at the
                                // period's end.
                                endTime = dr.EndDate;
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(endTime);
                                dtDate = COSystemLib.Base.PublicFuction.CNullToDate(dtDate.ToShortDateString());
                                iHisHours3 = dtDate.Subtract(COSystemLib.Base.PublicFuction.CNullToDate(COSystemLib.Base.PublicFuction.CNullToDate(beginTime).ToShortDateString())).Days + 1;//当期日期折算天数
                                if ((string.IsNullOrEmpty(dr.LeaveTimeUnit) ? "0" : dr.LeaveTimeUnit) == "1")//天计算请假时长
                                {
                                    // Day unit: the last period receives whatever remains, even if
                                    // earlier shares overshot the total.
                                    sends = Remhours;
                                }
                                else
                                {
                                    // Other units: a remainder of zero or less is stored as 0.
                                    if (Remhours > 0)//小时除以24小时的倍数  请求时长减去大于一个日期周期的倍数时长
                                    {
                                        sends = Remhours;
                                    }
                                    else
                                    {
                                        sends = 0;
                                    }
                                }
                            }

                            // Stores the segment's begin and end and its share (sends). The share
                            // is a decimal turned into text, so the decimal separator follows the
                            // current culture.
                            sql += "Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,UserID,UserName,TaskCode,LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit,Remark,CreateUserID,IsSkip,IsBack,IsChangeDay,IsLongLeave) values('" + ReturnID + "','" + SqlText(dr.UserID) + "','" + (string.IsNullOrEmpty(dr.UserName) ? "" : SqlText(dr.UserName)) + "','" + SqlText(WorkCheckE.TaskCode) + "','" + (string.IsNullOrEmpty(dr.LeaveType) ? "" : SqlText(dr.LeaveType)) + "','" + (string.IsNullOrEmpty(dr.LeaveTypeID) ? "" : SqlText(dr.LeaveTypeID)) + "','" + (string.IsNullOrEmpty(beginTime) ? "" : SqlText(beginTime)) + "','" + (string.IsNullOrEmpty(endTime) ? "" : SqlText(endTime)) + "','" + sends + "','" + (string.IsNullOrEmpty(dr.LeaveTimeUnit) ? "0" : SqlText(dr.LeaveTimeUnit)) + "','" + (string.IsNullOrEmpty(dr.Remark) ? "" : dr.Remark.Replace("'", "''")) + "'," + OpUserID + ",'" + SqlText(dr.IsSkip) + "','" + SqlText(dr.IsBack) + "','" + SqlText(dr.IsChangeDay) + "','" + SqlText(dr.IsLongLeave) + "');";
                        }
                    }
                }
            }
            //记录log
            new SystemEHRLog().addByBPM(sql, "10087003", WorkCheckE.UserID.ToString(), "Sql", "");

            // The header insert has already run by itself; this call only sends the detail batch,
            // and its ReturnCode is what the caller gets back.
            rc = DataSource.Execute(sql, null);
            return rc;
        }


        /// <summary>
        /// 新增考勤  打卡说明
        /// </summary>
        /// <param name="WorkCheckE"></param>
        /// <returns></returns>
        public ReturnCode AddBPMClockIn(long OpUserID, ClockInE ClockInE)
        {

            // Same resubmission flag as in AddBPMWorkCheck: it sets TaskStatus -1 and adds the
            // update columns.
            bool bol = false;
            ReturnCode rc = new ReturnCode();
            // Clock-in requests share the header table with leave requests, so one task code
            // cannot be used by both without the later one replacing the earlier.
            string sql = "Select 1 From HR_BPM_WorkCheck(nolock) Where IsDel=0 And TaskCode = @TaskCode";
            DataTable dt = new DataTable();
            DataSource.Query(sql, TaskCodeParam(ClockInE.TaskCode), dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                bol = true;
                //重复提交  删除原来考勤记录   重新插入
                sql = "Delete From HR_BPM_WorkCheck Where TaskCode=@TaskCode;";
                // Deletes header and details for the task code, including rows already flagged
                // IsDel.
                sql += "Delete From HR_BPM_WorkCheckDetail Where TaskCode=@TaskCode";
                DataSource.Query(sql, TaskCodeParam(ClockInE.TaskCode), dt);
                //日志
                new SystemEHRLog().addByBPM(sql, "10087003", ClockInE.UserID.ToString(), "Sql", "");

                DataSource.Execute(sql, TaskCodeParam(ClockInE.TaskCode));
            }
            // Builds the same header insert as the leave path; the trailing Select @@identity
            // returns the new ID.
            sql = "Insert Into HR_BPM_WorkCheck (TaskStatus,BPMBusinessCode,BPMType,Remark,TaskCode,InstanceID,InType,UserID,UserName,CreateUserID" + (bol ? ",UpdateUserID,UpdateTime" : "") + ") values('" + (bol ? -1 : ClockInE.ActionCode) + "','" + SqlText(ClockInE.BPMBusinessCode) + "','" + SqlText(ClockInE.BPMType) + "','" + (string.IsNullOrEmpty(ClockInE.Remark) ? "" : ClockInE.Remark.Replace("'", "''")) + "','" + SqlText(ClockInE.TaskCode) + "','" + SqlText(ClockInE.InstanceID) + "','" + SqlText(ClockInE.InType) + "','" + SqlText(ClockInE.UserID) + "','" + SqlText(ClockInE.UserName) + "'," + OpUserID + (bol ? "," + OpUserID + ",'" + DateTime.Now + "'" : "") + ");Select @@identity";

            DataTable dt2 = new DataTable();
            DataSource.Query(sql, null, dt2);
            new SystemEHRLog().addByBPM(sql, "10087003", ClockInE.UserID.ToString(), "Sql", "");
            // Throws if the insert returned no identity row.
            string ReturnID = dt2.Rows[0][0].ToString();

            sql = "";
            // Each clock-in line becomes one detail row holding only FillDate and Remark; ResetBK
            // later reads these FillDate values back by WorkCheckID.
            foreach (ClockInDetailE dr in ClockInE.Detail)
            {
                sql += "Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,UserID,UserName,TaskCode,FillDate,Remark,CreateUserID) values('" + ReturnID + "','" + SqlText(dr.UserID) + "','" + (string.IsNullOrEmpty(dr.UserName) ? "" : SqlText(dr.UserName)) + "','" + SqlText(ClockInE.TaskCode) + "','" + (string.IsNullOrEmpty(dr.FillDate) ? "" : SqlText(dr.FillDate)) + "','" + (string.IsNullOrEmpty(dr.Remark) ? "" : dr.Remark.Replace("'", "''")) + "'," + OpUserID + ");";
            }
            //----日志
            new SystemEHRLog().addByBPM(sql, "10087003", ClockInE.UserID.ToString(), "Sql", "");

            // Runs every detail insert as one batch; an empty Detail list sends an empty
            // statement.
            rc = DataSource.Execute(sql, null);
            return rc;

        }

        /// <summary>
        /// The con text is appended directly after IsDel=0, so callers must start it with a
        /// connector such as " And ...". An empty or null con returns every live header.
        /// </summary>
        public DataTable GetBPMWorkCheck(string con)
        {
            DataTable dt = new DataTable();
            string sql = "Select * From HR_BPM_WorkCheck(nolock) Where IsDel=0 ";
            if (con != "")
            {
                sql += con;
            }
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Sets TaskStatus for the live header of a task. The text in ActionCode is placed straight
        /// into the statement.
        /// </summary>
        public void UpdateBPMWorkCheckActionCode(string TaskCode, int ActionCode)
        {
            string sql = "update HR_BPM_WorkCheck Set ";
            sql += " TaskStatus = '" + ActionCode + "' ";
            // The guard applies only when ActionCode is 0. If any row with this task code has
            // TaskStatus -1 (a resubmission), status 0 is not written. For any other ActionCode, 0
            // = ActionCode is false, so the update always runs; for example, 2 sets TaskStatus to
            // 2.
            sql += " Where IsDel=0 And TaskCode= @TaskCode And Not Exists (Select 1 From HR_BPM_WorkCheck(nolock) Where TaskCode= @TaskCode And TaskStatus =-1 And 0 = " + ActionCode + ") ";
            DataSource.Execute(sql, TaskCodeParam(TaskCode));
        }
        /// <summary>
        /// 重置考勤
        /// </summary>
        /// <param name="TaskCode"></param>
        public void ResetKQ(string TaskCode)
        {
            // Reset rows link to the header through TaskID = header ID. Rows already flagged
            // IsSync are read again.
            string sql = @" Select A.* 
        			 FROM HR_WorkCheck_Reset A WITH(NOLOCK),HR_BPM_WorkCheck B WITH(nolock) 
        			 WHERE A.TaskID=B.ID And B.TaskCode=@TaskCode";
            DataTable dt = new DataTable();
            DataSource.Query(sql, TaskCodeParam(TaskCode), dt);
            new SystemEHRLog().addByBPM("进入更新考勤记录之后考勤维护,SQl:" + sql, "10087003", "", "Sql", TaskCode);
            DataTable dtlow = new DataTable();
            // The configured year value is the top of the yearly loop below; this throws if no
            // parameter row exists.
            DataSource.Query("Select ParamValue From System_ParamValue(nolock) Where paramTypeID='10401505' And ParamValueID=3", null, dtlow);
            int lowyear = COSystemLib.Base.PublicFuction.CNullToInt(dtlow.Rows[0][0]);
            // Starts at the configured year and drops to the earliest year among the reset rows
            // that have already started.
            int myear = lowyear;
            string resetusers = "";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow rowReset = dt.Rows[i];
                    //月份、开始时间、结束时间、人员
                    string Month = (COSystemLib.Base.PublicFuction.CNullToInt(rowReset["CheckMonth"]) / 100) + "-" + (COSystemLib.Base.PublicFuction.CNullToInt(rowReset["CheckMonth"]) % 100);
                    DateTime begindate = COSystemLib.Base.PublicFuction.CNullToDate(rowReset["BeginDate"]);
                    DateTime enddate = COSystemLib.Base.PublicFuction.CNullToDate(rowReset["EndDate"]);
                    // Periods that have already begun are recomputed for the month; periods
                    // entirely in the future go straight to a yearly reset for that user.
                    if (begindate <= DateTime.Now)
                    {
                        string LoadBegin = begindate.ToString("yyyy-MM-dd");
                        //获取结束时间点不能超过当前日期
                        string LoadEnd = enddate <= DateTime.Now ? enddate.ToString("yyyy-MM-dd") : DateTime.Now.ToString("yyyy-MM-dd");
                        ParameterList param = new ParameterList();
                        param.addParameter(new SqlParameter("@UserID", SqlDbType.BigInt, 8) { Value = rowReset["UserID"].ToString() });
                        param.addParameter(new SqlParameter("@Month", SqlDbType.VarChar, 8) { Value = Month });
                        param.addParameter(new SqlParameter("@LoadBegin", SqlDbType.VarChar, 50) { Value = LoadBegin });
                        param.addParameter(new SqlParameter("@LoadEnd", SqlDbType.VarChar, 50) { Value = LoadEnd });
                        param.addParameter(new SqlParameter("@CreateUserID", SqlDbType.BigInt, 8) { Value = 0 });
                        DataSource.RunProcAsync("HR_WorkCheck_Express", param);
                        new SystemEHRLog().addByBPM(i + ":执行更新考勤记录之后考勤维护:路径1,SQl:HR_WorkCheck_Express " + rowReset["UserID"].ToString() + "," + Month + "," + LoadBegin + "," + LoadEnd + ",0", "10087003", "", "StoredProcedure", TaskCode);
                        //年度更新
                        int year = COSystemLib.Base.PublicFuction.CNullToDate(Month + "-01").Year;
                        if (myear > year)
                        {
                            myear = year;
                        }
                        //合并人员
                        if (resetusers == "")
                        {
                            resetusers = rowReset["UserID"].ToString();
                        }
                        else
                        {
                            resetusers += "," + rowReset["UserID"].ToString();
                        }

                    }
                    else
                    {
                        //处理明日之后请假记录
                        string yearReset = begindate.Year.ToString();
                        ParameterList param = new ParameterList();
                        param.addParameter(new SqlParameter("@UserID", SqlDbType.BigInt, 8) { Value = rowReset["UserID"].ToString() });
                        param.addParameter(new SqlParameter("@Year", SqlDbType.VarChar, 100) { Value = yearReset });
                        DataSource.RunProcAsync("HR_WorkCheck_Year_Reset", param);
                        new SystemEHRLog().addByBPM(i + ":执行更新考勤记录之后考勤维护:路径2,SQl:HR_WorkCheck_Year_Reset " + rowReset["UserID"].ToString() + ",0," + yearReset, "10087003", "", "StoredProcedure", TaskCode);
                    }

                    // Every reset row read is marked synced, on both paths.
                    sql = @" UPDATE HR_WorkCheck_Reset SET IsSync=1,SyncDate=GetDate() WHERE ID=@ID 
        			 ";

                    ParameterList worklist = new ParameterList();
                    worklist.addParameter(new SqlParameter("@ID", SqlDbType.BigInt, 8) { Value = rowReset["ID"].ToString() });
                    DataSource.Query(sql, worklist, new DataTable());
                }


                //触发年度全量更新界定人数
                if (resetusers != "" && myear != 0)
                {
                    if (lowyear == 0)
                    {
                        lowyear = myear;
                    }
                    // Runs one combined yearly reset per year from the earliest affected year up
                    // to the configured year. If the earliest is two years before the configured
                    // year, three calls are made.
                    while (myear <= lowyear)
                    {
                        //年度累计合并执行
                        ParameterList param = new ParameterList();
                        param.addParameter(new SqlParameter("@UserID", SqlDbType.BigInt, 8) { Value = 0 });
                        param.addParameter(new SqlParameter("@Users", SqlDbType.VarChar, 100) { Value = resetusers });
                        param.addParameter(new SqlParameter("@Year", SqlDbType.VarChar, 100) { Value = myear });
                        DataSource.RunProcAsync("HR_WorkCheck_Year_Reset", param);
                        new SystemEHRLog().addByBPM(myear + ":执行更新考勤记录之后考勤维护:路径3,SQl:HR_WorkCheck_Year_Reset 0," + resetusers + "," + myear, "10087003", "", "StoredProcedure", TaskCode);
                        myear++;
                    }
                }
            }
        }

        /// <summary>
        /// 重置补卡
        /// </summary>
        /// <param name="TaskCode"></param>
        public void ResetBK(string TaskCode)
        {
            string sql = @" Select A.* 
        			 FROM HR_WorkCheck_Reset A WITH(NOLOCK),HR_BPM_WorkCheck B WITH(nolock) 
        			 WHERE A.TaskID=B.ID And B.TaskCode=@TaskCode";
            DataTable dt = new DataTable();
            DataSource.Query(sql, TaskCodeParam(TaskCode), dt);
            new SystemEHRLog().addByBPM("进入更新补卡之后考勤维护,SQl:" + sql, "10087003", "", "Sql", TaskCode);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow rowReset = dt.Rows[i];
                    //月份、开始时间、结束时间、人员
                    if (COSystemLib.Base.PublicFuction.CNullToInt(rowReset["CheckMonth"]) == 0)//重置多个考勤周期
                    {
                        long ID = COSystemLib.Base.PublicFuction.CNullToInt64(rowReset["ID"]);
                        long UserID = COSystemLib.Base.PublicFuction.CNullToInt64(rowReset["UserID"]);
                        // FillDate>'' skips null and empty dates; TaskID is inserted as text taken
                        // from the reset row.
                        sql = "Select FillDate From HR_BPM_WorkCheckDetail WITH(nolock) Where FillDate>'' and WorkCheckID=" + rowReset["TaskID"];
                        DataTable dtasd = new DataTable();
                        DataSource.Query(sql, null, dtasd);
                        foreach (DataRow row in dtasd.Rows)
                        {
                            // Here the month text is zero-padded yyyy-MM, unlike the year-month
                            // split in the other branch.
                            string Month = COSystemLib.Base.PublicFuction.CNullToDate(row["FillDate"]).ToString("yyyy-MM");
                            DateTime begindate = COSystemLib.Base.PublicFuction.CNullToDate(row["FillDate"]);
                            DateTime enddate = COSystemLib.Base.PublicFuction.CNullToDate(row["FillDate"]);


                            // Each date gets its own call, so one reset row is marked synced once
                            // per date.
                            ExecProc(Month, begindate, enddate, UserID, ID, TaskCode);
                        }

                    }
                    else
                    {
                        // Same year-month split as in ResetKQ. This path has no check for periods
                        // that start in the future.
                        string Month = (COSystemLib.Base.PublicFuction.CNullToInt(rowReset["CheckMonth"]) / 100) + "-" + (COSystemLib.Base.PublicFuction.CNullToInt(rowReset["CheckMonth"]) % 100);
                        DateTime begindate = COSystemLib.Base.PublicFuction.CNullToDate(rowReset["BeginDate"]);
                        DateTime enddate = COSystemLib.Base.PublicFuction.CNullToDate(rowReset["EndDate"]);
                        long UserID = COSystemLib.Base.PublicFuction.CNullToInt64(rowReset["UserID"]);
                        long ID = COSystemLib.Base.PublicFuction.CNullToInt64(rowReset["ID"]);

                        ExecProc(Month, begindate, enddate, UserID, ID, TaskCode);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes one user's range with HR_WorkCheck_Express and marks the reset row synced,
        /// both in one parameterized batch.
        /// </summary>
        private void ExecProc(string Month, DateTime BeginDate, DateTime EndDate, long UserID, long ID, string TaskCode)
        {
            string resetsql = @"EXEC HR_WorkCheck_Express @UserID=@UserID,@Month=@Month,@LoadBegin=@LoadBegin, 
        		@LoadEnd=@LoadEnd,@CreateUserID=@CreateUserID 
                UPDATE HR_WorkCheck_Reset SET IsSync=1,SyncDate=GetDate()  WHERE ID=@ID 	  ";
            string LoadBegin = BeginDate.ToString("yyyy-MM-dd");
            // Clamps the end to today, as ResetKQ does; the begin is not clamped.
            string LoadEnd = EndDate <= DateTime.Now ? EndDate.ToString("yyyy-MM-dd") : DateTime.Now.ToString("yyyy-MM-dd");
            ParameterList proplist = new ParameterList();
            proplist.addParameter(new SqlParameter("@UserID", SqlDbType.BigInt, 8) { Value = UserID });
            proplist.addParameter(new SqlParameter("@Month", SqlDbType.VarChar, 10) { Value = Month });
            proplist.addParameter(new SqlParameter("@LoadBegin", SqlDbType.VarChar, 50) { Value = LoadBegin });
            proplist.addParameter(new SqlParameter("@LoadEnd", SqlDbType.VarChar, 50) { Value = LoadEnd });
            proplist.addParameter(new SqlParameter("@CreateUserID", SqlDbType.BigInt, 8) { Value = 0 });
            proplist.addParameter(new SqlParameter("@ID", SqlDbType.BigInt, 8) { Value = ID });
            DataSource.Query(resetsql, proplist, new DataTable());
            new SystemEHRLog().addByBPM(0 + ":执行更新补卡之后考勤维护,SQl:" + resetsql, "10087003", "", "Sql", TaskCode);
        }

        /// <summary>
        /// Unlike the header query, this one has no IsDel filter. The 1=1 lets con start with " And
        /// ...".
        /// </summary>
        public DataTable GetBPMWorkCheckDetail(string con)
        {
            DataTable dt = new DataTable();
            string sql = "Select * From HR_BPM_WorkCheckDetail(nolock) Where 1=1 ";
            if (con != "")
            {
                sql += con;
            }
            DataSource.Query(sql, null, dt);
            return dt;
        }


        /// <summary>
        /// 根据用户ID、开始、结束时间，请假类型，计算请假跨考勤周期时长
        /// </summary>
        /// <param name="UserID">员工ID</param>
        /// <param name="BeginDate">开始时间</param>
        /// <param name="EndDate">结束时间</param>
        /// <param name="LeaveTypeID">假期ID</param>
        /// <param name="LeaveTimeUnit">假期时长单位</param>
        /// <returns></returns>
        public DataTable GetBPMWorkCheckDetail(string LeaveTypeID, long UserID, string BeginDate, string EndDate, string LeaveTimeUnit)
        {
            ParameterList param = new ParameterList();

            // LeaveTypeID is passed as text into a BigInt parameter, and LeaveTimeUnit is limited
            // to one character.
            param.addParameter("@UserID", SqlDbType.BigInt, 8, UserID);
            param.addParameter("@LeaveTypeID", SqlDbType.BigInt, 8, LeaveTypeID);
            param.addParameter("@BeginDate", SqlDbType.VarChar, 50, BeginDate);
            param.addParameter("@EndDate", SqlDbType.VarChar, 50, EndDate);
            param.addParameter("@LeaveTimeUnit", SqlDbType.VarChar, 1, LeaveTimeUnit);
            DataTable ds = new DataTable();
            COSystemLib.DataSource.RunProc("HR_BPM_InterFaceWorkCheckDetailCheckCross", param, ds);
            return ds;

        }
        /// <summary>
        /// 撤回考勤日志
        /// </summary>
        /// <returns></returns>
        public ReturnCode WorkCheckReplay(string TaskCode)
        {
            ReturnCode rc;
            DataSet ds = new DataSet();
            COSystemLib.Base.ParameterList param = new ParameterList();
            param.addParameter("@TaskCode", SqlDbType.NVarChar, 0, TaskCode);
            // The acting user comes from the session-level SystemUsers.UserID rather than from a
            // parameter.
            param.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            rc = COSystemLib.DataSource.RunProc("HR_BPM_InterFaceWorkCheckReplay", param, ds);
            if (ds != null)
            {
                // With one result set the message comes from its first cell; with more than one,
                // it comes from the second set.
                if (ds.Tables.Count == 1)
                    rc.Summary = ds.Tables[0].Rows[0][0].ToString();
                else
                    rc.Summary = ds.Tables[1].Rows[0][0].ToString();
            }
            // Attendance is recomputed only when the procedure's message contains the success
            // text; any other message returns without a reset.
            if (rc.Summary.Contains("成功"))
            {
                new BPMWorkCheckInfo().ResetKQ(TaskCode);
            }
            return rc;
        }
    }
}
