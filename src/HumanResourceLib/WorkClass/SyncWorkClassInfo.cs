/*
 * Pushes an attendance audit's data to a remote HR web service as JSON over HTTP POST.
 * PushWorkCheckInfo logs a pending state and starts SyncWorkCheckInfo on a background task. That
 * method reads three tables for the audit and posts attendance details, then shift schedules, then
 * attendance summaries, stopping at the first failure and recording the outcome through
 * WorkCheckAudit.InsertLog. Each payload is built by a formatter that wraps the rows in a
 * WorkCheckInfo envelope with a function ID and an access token. The token and base URL are static
 * fields shared by all instances and threads, and the token is renewed by a login call when it is
 * empty or expired.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using COSystemLib.Base;
using COSystemLib.Ado;
using Newtonsoft.Json;

namespace HumanResourceLib.WorkClass
{
    public class SyncWorkClassInfo
    {
        /// <summary>
        /// Starts five minutes in the past, so the first read of token always triggers a login.
        /// </summary>
        private static DateTime TokenExpTime = DateTime.Now.AddMinutes(-5);
        private static string _token;
        public static string token
        {
            get { 
                // Reading token can make a network call. An empty or expired token is replaced by
                // AccToken's result, which is itself empty when the login was rejected.
                if(string.IsNullOrEmpty(_token)|| DateTime.Now > TokenExpTime)
                {
                    _token = AccToken();
                }
                return _token;
            }
            set { _token = value; }
        }
        private static string _Url;

        /// <summary>
        /// 地址
        /// </summary>
        public static string Url
        {
            get
            {
                // The base URL is read from system parameters once and then kept for the life of
                // the process. A later change to the parameter takes effect only if the setter is
                // called.
                if (string.IsNullOrEmpty(_Url))
                {
                    _Url = new COSystemLib.Ado.SystemParamValue().getParamValue("1040051374", "1");
                }
                return _Url;
            }
            set { _Url = value; }
        }

        /// <summary>
        /// 获取EHR同步时使用的Token（5分钟过时）
        /// </summary>
        /// <returns></returns>
        private static string AccToken()
        {

            try
            {
                DateTime now = DateTime.Now;
                // Expiry is checked again here, so a token that is still valid is returned without
                // a login call.
                if (now > TokenExpTime)
                {
                    
                    string url = Url+"/KayangWebApi/Data/StartSession";
                    StringBuilder json = new StringBuilder();
                    string acc = new COSystemLib.Ado.SystemParamValue().getParamValue("1040051374", "2");
                    string pwd = new COSystemLib.Ado.SystemParamValue().getParamValue("1040051374", "3");
                    // The login body is built by string concatenation from the stored account and
                    // password parameter values.
                    json.Append("{\"acc\":\""+ acc + "\", \"pwd\":\""+ pwd + "\"}");
                    Output result = ResultVal(url, json.ToString(), "application/json;charset=utf-8");
                    new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(acc, result.Msg + url, "WorkCheckEHRID");
                    // MsgId "0" marks success, and only then is the result kept and the expiry
                    // moved five minutes ahead. Any other reply clears the token but leaves the
                    // expiry alone, so the next read tries again.
                    if (result.MsgId == "0")
                    {
                        _token= result.Result;
                        TokenExpTime = now.AddMinutes(5);
                        
                    }
                    else
                    {
                        _token = "";
                    }

                }
                return _token;

            }
            catch (Exception e)
            {
                string name = "获取Token失败！";
                // Errors are logged, not thrown, and the method then returns whatever token was
                // held before the failure.
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(SystemUsers.UserID.ToString(), name + e.Message, "WorkCheckEHRID");
            }
            return _token;
        }
        #region 同步信息到EHR
        public ReturnCode PushWorkCheckInfo(string AuditID)
        {
            try
            {
                ReturnCode returnCode = new ReturnCode();
                returnCode.Summary = "考勤数据同步中...";
                returnCode.Code = 2;
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, returnCode.Summary, "WorkCheckEHRID");
                new HumanResourceLib.Assess.WorkCheck.WorkCheckAudit().InsertLog(returnCode.Summary,AuditID, returnCode.Code);
                // The sync runs on a thread-pool task whose result is not awaited. The returned
                // code 2 only means the job was started; the final outcome is written to the audit
                // log later by SyncWorkCheckInfo.
                System.Threading.Tasks.Task.Factory.StartNew(()=> SyncWorkCheckInfo(AuditID));
                

                return returnCode;
            }
            catch (Exception e)
            {
                ReturnCode returnCode = new ReturnCode();
                returnCode.Code = -100;
                returnCode.Summary = "同步失败！";
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, e.Message, "WorkCheckEHRID");
                new HumanResourceLib.Assess.WorkCheck.WorkCheckAudit().InsertLog(returnCode.Summary, AuditID, returnCode.Code);

                return returnCode;
            }
        }

        /// <summary>
        /// Expects WorkCheckQuery to return schedules in table 0, attendance details in table 1 and
        /// summaries in table 2. All three posts go to the same PutData address and are told apart
        /// only by the funcId inside each payload.
        /// </summary>
        public ReturnCode SyncWorkCheckInfo(String AuditID)
        {
            try { 
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, "同步考勤信息,查询数据", "WorkCheckEHRID");
                DataSet ds = new HumanResourceLib.Assess.WorkCheck.WorkCheckAudit().WorkCheckQuery(AuditID);
            string Smsg = "";
            string Emsg = "";
            int Scode = 0;
            if (ds.Tables.Count > 1)
            {
                DataTable dtworking = ds.Tables[0];
                DataTable dtworkcheck = ds.Tables[1];
                DataTable dt = ds.Tables[2];

                    string jsonWorkClass = "";
                    String url = Url+"/KayangWebApi/Data/PutData";
                    // Attendance details are required. With no rows, the whole sync fails before
                    // any schedules or summaries are sent.
                    if (dtworkcheck.Rows.Count > 0)
                {
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, "同步考勤信息，开始组合数据", "WorkCheckEHRID");
                        string jsonInfo = FormatWorkCheck(dtworkcheck);
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, string.Format("同步考勤信息，组合数据完成，开始向EHR同步,{0}", jsonInfo), "WorkCheckEHRID");
                        Output result = ResultVal(url, jsonInfo, "application/json;charset=utf-8");
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, result.Result + result.Msg, "WorkCheckEHRID");
                    if (result.MsgId != "0")
                        {
                            // "-101" comes from ResultVal when the HTTP call itself failed; any
                            // other non-zero MsgId is a reply in which the service rejected the
                            // data.
                            if (result.MsgId == "-101")
                            {
                                Smsg = "考勤信息同步异常！";
                                Scode = -100;
                                return InsertJobLog(Smsg, Scode, AuditID);
                            }
                            else
                            {
                                Smsg = "考勤信息同步失败！";
                                Scode = -100;
                                    return InsertJobLog(Smsg, Scode, AuditID);
                            }
                        }

                }
                else
                {
                    Smsg = "考勤信息不存在!";
                    Scode = -100;
                        return InsertJobLog(Smsg, Scode, AuditID);

                }
                // Schedules and summaries are optional: an empty table is skipped, and the sync
                // can still succeed without it.
                if (dtworking.Rows.Count > 0)
                {
                    try { 
                    new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, "同步排班信息，开始组合数据", "WorkCheckEHRID");
                    jsonWorkClass = FormatWorkClass(dtworking);
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, string.Format("同步排班信息，组合数据完成，开始向EHR同步,{0}", jsonWorkClass), "WorkCheckEHRID");
                        Output result = ResultVal(url, jsonWorkClass, "application/json;charset=utf-8");
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, result.Result + result.Msg, "WorkCheckEHRID");

                        if (result.MsgId != "0")
                        {
                            if (result.MsgId == "-101")
                            {
                                Smsg = "排班同步异常！";
                                Scode = -100;
                                    return InsertJobLog(Smsg, Scode, AuditID);
                            }
                            else
                            {
                                Smsg = "排班信息同步出错！";
                                Scode = -100;
                                    return InsertJobLog(Smsg, Scode, AuditID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown to the outer catch, which records a generic
                        // failure.
                        throw ex;
                    }

                }
                if (dt.Rows.Count > 0)
                {
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, "同步考勤汇总信息，开始组合数据", "WorkCheckEHRID");
                        string jsonStr = WorkCheckInfo(dt);
                        new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, string.Format("同步考勤汇总信息，组合数据完成，开始向EHR同步,{0}",jsonStr), "WorkCheckEHRID");
                        Output result = ResultVal(url, jsonStr, "application/json;charset=utf-8");
                    new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, result.Result + result.Msg, "WorkCheckEHRID");
                    if (result.MsgId != "0")
                    {
                        if (result.MsgId == "-101")
                        {
                            Smsg = "考勤汇总信息同步异常！";
                            Scode = -100;
                                return InsertJobLog(Smsg, Scode, AuditID);
                        }
                        else
                        {
                            Smsg = "考勤汇总信息同步失败！";
                            Scode = -100;
                                return InsertJobLog(Smsg, Scode, AuditID);
                            }
                    }

                }

                // Reached only after attendance and every non-empty optional table were accepted.
                // Code 1 is written to the audit log as the final state.
                Smsg = "同步成功！";
                Emsg = "同步成功！";
                Scode = 1;
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, Emsg, "WorkCheckEHRID");
                    return InsertJobLog(Smsg, Scode, AuditID);


            }
            // Reached when the query returned fewer than two tables.
            Emsg = "查询结果异常，同步失败！";
            Smsg = "查询结果异常，同步失败！";
            Scode = -100;
            new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, Emsg, "WorkCheckEHRID");
                return InsertJobLog(Smsg, Scode, AuditID);
        }
        catch (Exception e)
        {
                // Any exception, including one from a formatter or from reading token, ends here
                // with code -100, and its message is logged.
                ReturnCode returnCode = new ReturnCode();
                returnCode.Code = -100;
                returnCode.Summary = "同步失败！";
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(AuditID, e.Message, "WorkCheckEHRID");
                new HumanResourceLib.Assess.WorkCheck.WorkCheckAudit().InsertLog(returnCode.Summary, AuditID, returnCode.Code);
                return returnCode;
        }
        }

        /// <summary>
        /// Writes the summary and code to the audit log and returns the same pair, so the caller's
        /// ReturnCode matches what was logged.
        /// </summary>
        private ReturnCode InsertJobLog(string Summary,int codeval,string AiditID)
        {
            ReturnCode rc = new ReturnCode();
            new HumanResourceLib.Assess.WorkCheck.WorkCheckAudit().InsertLog(Summary,AiditID,codeval);
            rc.Code = codeval;
            rc.Summary = Summary;


            return rc;
        }
        /// <summary>
        /// Transport errors and service replies both come back as an Output. A negative HTTP result
        /// becomes MsgId "-101"; otherwise the reply body is deserialized. If deserialization
        /// fails, the error is logged and the newly created Output is returned unchanged.
        /// </summary>
        public static Output ResultVal(string url, string json, string posttype)
        {
            Output r = new Output();
            DoHttpPost dh = new DoHttpPost();
            ReturnCode rt = dh.PostHttpReturnCode(url, json, posttype, 300000);
            if (rt.Code < 0)
            {
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(SystemUsers.UserID.ToString(), 
                    string.Format("同步异常,详情:{0}",rt.Summary), "WorkCheckEHRID");
                r.MsgId = "-101";
            }
            else
            {
                new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(SystemUsers.UserID.ToString(), string.Format("同步返回Json,{0}", rt.ReturnData.ToString()), "WorkCheckEHRID");
                try
                {
                    r = JsonConvert.DeserializeObject<Output>(rt.ReturnData.ToString());
                }
                catch (Exception ex)
                {
                    new HumanResourceLib.Recruitting.JobSeeker().InsertEHRLog(SystemUsers.UserID.ToString(), string.Format("Json转换失败,{0},{1}",rt.ReturnData.ToString(),ex.Message), "WorkCheckEHRID");
                }
            }
            return r;
        }

        private string WorkCheckInfo(DataTable dt)
        {
            WorkCheckInfo Info = new WorkCheckInfo();
            Info.funcId = "13";
            Info.bizData = new List<object>();
            // Reading token here can trigger a login call before the payload is serialized.
            Info.accessToken = token;
            Info.paras = new Paras();
            Info.paras.WorkCity = 1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dw = dt.Rows[i];
                WorkInfo ef = new WorkInfo();
                ef.OAID = PublicFuction.CNullToStr(dw["OAID"]);
                ef.Name = PublicFuction.CNullToStr(dw["Name"]);
                // Term is sent as a yyyy-MM-dd string, as in the other two formatters.
                ef.Term = PublicFuction.CNullToDate(dw["Term"],"yyyy-MM-dd");
                ef.Objname = PublicFuction.CNullToStr(dw["Objname"]);
                ef.objcode = PublicFuction.CNullToStr(dw["objcode"]);
                ef.xvalue = PublicFuction.CNullToStr(dw["xvalue"]);
                Info.bizData.Add(ef);
            }
            return JsonConvert.SerializeObject(Info);
        }
        /// <summary>
        /// 格式化排班信息
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string FormatWorkClass(DataTable dt)
        {
            WorkCheckInfo Info = new WorkCheckInfo();
            // Same envelope as the summary payload, but with its own funcId and one WorkClassDate
            // per schedule row.
            Info.funcId = "14";
            Info.bizData = new List<object>();
            Info.accessToken = token;
            Info.paras = new Paras();
            Info.paras.WorkCity = 1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dw = dt.Rows[i];
                WorkClassDate ef = new WorkClassDate();
                ef.OAID = PublicFuction.CNullToStr(dw["OAID"]);
                ef.Name = PublicFuction.CNullToStr(dw["Name"]);
                ef.Term = PublicFuction.CNullToDate(dw["Term"], "yyyy-MM-dd");
                // IS_Plan is the only integer field in this payload; the other fields are sent as
                // text.
                ef.IS_Plan = PublicFuction.CNullToInt(dw["IS_Plan"]);
                ef.aShift = PublicFuction.CNullToStr(dw["aShift"]);
                ef.ashiftcode = PublicFuction.CNullToStr(dw["ashiftcode"]);
                ef.Remark = PublicFuction.CNullToStr(dw["Remark"]);

                Info.bizData.Add(ef);
            }
            return JsonConvert.SerializeObject(Info);
        }
        /// <summary>
        /// 格式化考勤信息
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private string FormatWorkCheck(DataTable dt)
        {
            WorkCheckInfo Info = new WorkCheckInfo();
            Info.funcId = "15";
            Info.bizData = new List<object>();
            Info.paras = new Paras();
            Info.paras.WorkCity = 1;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dw = dt.Rows[i];
                WorkCheckDate ef = new WorkCheckDate();
                ef.OAID = PublicFuction.CNullToStr(dw["OAID"]);
                ef.Name = PublicFuction.CNullToStr(dw["Name"]);
                ef.Term = PublicFuction.CNullToDate(dw["Term"], "yyyy-MM-dd");
                ef.aType = PublicFuction.CNullToStr(dw["aType"]);
                ef.Amount = PublicFuction.CNullToStr(dw["Amount"]);
                ef.atypecode = PublicFuction.CNullToStr(dw["atypecode"]);
                ef.Remark = PublicFuction.CNullToStr(dw["Remark"]);

                Info.bizData.Add(ef);
            }
            // Here the token is read after the rows are converted, while the other two formatters
            // read it before their loops. Either way, each payload carries the token that is
            // current when it is built.
            Info.accessToken = token;
            return JsonConvert.SerializeObject(Info);
        }

        #endregion



    }
}
