/*
 * Pushes one talent-pool person's records to a remote HR web API, one HTTP POST per record
 * section, and records each outcome in two log tables. PushJobInfo loads the person's data set
 * through JobSeeker and turns each table into a JSON body with one of the Format/Job* builders. It
 * posts each body with ResultVal and stops at the first reply whose MsgId is not "0". Every
 * builder appends the static token, so reading it can trigger a login call through AccToken before
 * the body is finished. The static Url, _token and TokenExpTime are shared by every instance, so
 * all pushes share one cached session.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Ado;

namespace HumanResourceLib.Recruitting
{ 
    /// <summary>
    /// Instances hold no state of their own; everything shared lives in the static members below.
    /// </summary>
    public class SyncJobseeker
    {
        /// <summary> 
        /// Url
        /// </summary>
        private static string _Url;
        /// <summary>
        /// Starts five minutes in the past, so the first read of token always performs a login.
        /// After each successful login it is moved to five minutes after that login.
        /// </summary>
        private static DateTime TokenExpTime = System.DateTime.Now.AddMinutes(-5); //定义过期时间

        /// <summary>
        /// 同步的程序
        /// </summary>
        /// <param name="JobSeekerID">人才库人员ID</param>
        public COSystemLib.Base.ReturnCode PushJobInfo(string JobSeekerID)
        {
            try
            {
                JobSeeker objJobSeeker = new JobSeeker();//变量当前的jobseeker
                // The returned tables are read by position below, so their order must stay: basic
                // info, education, work, training, family, certificate.
                DataSet objResult = objJobSeeker.JobSeekerQuery(JobSeekerID); //得到结果集的返回的

                string JobSummary = "";
                string Summary = "";
                int codeval = 0;
                // Indexes 0 to 5 are read inside this block, so the query must return six tables
                // for the sync to proceed. An index that is not there throws, and the catch at the
                // bottom handles it.
                if (objResult.Tables.Count > 1)//jobseekerresult table
                {
                    DataTable JobResult = objResult.Tables[0];//dt jobseekerresult table
                    DataTable JobEducationResult = objResult.Tables[1];//dt JobEducationResult table
                    DataTable JobWorkExperienceResult = objResult.Tables[2];//dt JobWorkExperienceResult table
                    DataTable JobTrainExperienceResult = objResult.Tables[3];//dt JobTrainExperience table
                    DataTable JobFamilyResult = objResult.Tables[4];//dt JobFamilyResult table
                    DataTable JobCertificateResult = objResult.Tables[5];//dt JobCertificateResult table


                    string jsonKay = "";
                    // Every section goes to this same endpoint; only the funcId inside each body
                    // tells the server which kind of record it carries.
                    string cloudUrl = Url + "/KayangWebApi/Data/PutData";//任职履历信息导入接口

                    //发送请求求 基本信息
                    Output objOutPutResult;
                    if (JobResult.Rows.Count > 0)
                    {
                        // Basic info is sent first, before any dependent section.
                        jsonKay = FormatJobseekerDetail(JobResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonKay, "application/json;charset=utf-8");
                        // The raw reply is logged before it is checked, so failed pushes also
                        // leave a trace.
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        // "0" is the only reply code treated as success. Any other code ends the
                        // sync here: later sections are not sent, and sections already accepted by
                        // the server are not undone by this method.
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库基本信息导入报错！";
                            Summary = "人才库基本信息导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }
                    else
                    {
                        // With no basic row nothing at all is posted, and -100 is returned.
                        JobSummary = "人才库基本信息不存在！";
                        Summary = "人才库基本信息不存在!";
                        codeval = -100;
                        return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                    }

                    //发送请求求 紧急联系人信息
                    if (JobResult.Rows.Count > 0)
                    {
                        // Emergency contacts are built from the basic-info table, so they are sent
                        // whenever basic info exists.
                        jsonKay = JobUrgencyContract(JobResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonKay, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库紧急联系人信息导入报错！";
                            Summary = "人才库紧急联系人信息导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }
                    
                    //发送请求求 JobEducation
                    if (JobEducationResult.Rows.Count > 0)
                    {
                        // Sections with an empty table are skipped without a request and do not
                        // count as failures.
                        string jsonJobEducation = JobEducation(JobEducationResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonJobEducation, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库教育信息导入报错！";
                            Summary = "人才库教育信息导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }
                    //发送请求 JobWorkExperience  jsonWorkExperience
                    if (JobWorkExperienceResult.Rows.Count > 0)
                    {
                        string jsonWorkExperience = JobWorkExperience(JobWorkExperienceResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonWorkExperience, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库工作经历信息导入报错！";
                            Summary = "人才库工作经历信息导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }

                    //发送请求 TrainExperience
                    if (JobTrainExperienceResult.Rows.Count > 0)
                    {
                        string jsonTrainExperience = JobTrainExperience(JobTrainExperienceResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonTrainExperience, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库培训经历导入报错！";
                            Summary = "人才库培训经历导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }
                    //Family
                    if (JobFamilyResult.Rows.Count > 0)
                    {
                        string jsonFamily = JobFamily(JobFamilyResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonFamily, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库家庭信息导入报错！";
                            Summary = "人才库家庭信息导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }
                    //JobCertificate
                    if (JobCertificateResult.Rows.Count > 0)
                    {
                        string jsonCertificate = JobCertificate(JobCertificateResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonCertificate, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
                        if (objOutPutResult.MsgId != "0")
                        {
                            JobSummary = "人才库资格证书信息导入报错！";
                            Summary = "人才库资格证书信息导入报错!";
                            codeval = -100;
                            return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                        }
                    }
                    // Reached only when every non-empty section got MsgId "0"; code 1 marks
                    // success.
                    Summary = "同步成功！";
                    JobSummary = "同步成功！";
                    codeval = 1;
                    objJobSeeker.InsertEHRLog(JobSeekerID, JobSummary, "EHRID");
                }
                else
                {
                    // Taken when the query returns one table or none.
                    JobSummary = "查询结果异常，同步失败！";
                    Summary = "查询结果异常，同步失败！";
                    codeval = -100;
                    objJobSeeker.InsertEHRLog(JobSeekerID, JobSummary, "EHRID");
                }
                // Both the success path and the query-failure path end here, writing JobSummary to
                // the job log and returning codeval with Summary.
                return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);    
            }
            catch (Exception objEx)
            {
                // Any exception from the query, an HTTP call, reply parsing or table indexing
                // lands here. The message goes to both logs, and -100 is returned directly without
                // InsertJobLog.
                new JobSeeker().InsertEHRLog(JobSeekerID, objEx.Message, "EHRID");
                new JobSeeker().InsertJobLog(objEx.Message, JobSeekerID);
                var objResult = new COSystemLib.Base.ReturnCode();
                objResult.Code = -100;
                objResult.Summary = "同步失败！";
                return objResult;
            }
        }


        /// <summary>
        /// Shared exit: writes JobSummary to the job log through a fresh JobSeeker, then wraps
        /// codeval and Summary in a ReturnCode for the caller.
        /// </summary>
        private COSystemLib.Base.ReturnCode InsertJobLog(string JobSummary, string Summary, int codeval, string JobSeekerID)
        {
            var objResult = new COSystemLib.Base.ReturnCode();
            new JobSeeker().InsertJobLog(JobSummary, JobSeekerID);
            objResult.Code = codeval;
            objResult.Summary = Summary;
            return objResult;
        }

        /// <summary>
        /// 访问令牌
        /// </summary>
        public static string token
        {
            get
            {
                // Refreshes when no token is cached or the five-minute window has passed;
                // otherwise the cached value is reused.
                if (string.IsNullOrEmpty(SyncJobseeker._token) || System.DateTime.Now > TokenExpTime)
                {
                    _token = AccToken();
                }
                return SyncJobseeker._token;
            }
            set
            {
                // Replaces the cached token without touching TokenExpTime, so an assigned value is
                // dropped at the next read after expiry.
                SyncJobseeker._token = value;
            }
        }

        
        private static string _token;

        
        

        /// <summary>
        /// 接口地址
        /// </summary>
        public static string Url
        {
            get
            {
                // Loaded lazily from a system parameter and cached. An empty lookup result is not
                // cached, so the lookup runs again on the next read.
                if (string.IsNullOrEmpty(SyncJobseeker._Url))
                {
                    _Url = new SystemParamValue().getParamValue("1040051374", "1");
                }
                return SyncJobseeker._Url;
            }
            set
            {
                SyncJobseeker._Url = value;
            }
        }


        /// <summary>
        /// api 交互的token
        /// </summary>
        private static string AccToken()
        {
            //创建当前时间
            DateTime now = System.DateTime.Now;
            // Repeats the expiry test. When the getter calls in only because the token is empty
            // but the window has not ended, no request is made and the empty value is returned.
            if (now > TokenExpTime)
            {
                string url = Url + "/KayangWebApi/Data/StartSession";
                StringBuilder json = new StringBuilder();
                
                // Account and password come from the same parameter group as Url, under codes "2"
                // and "3".
                string acc = new SystemParamValue().getParamValue("1040051374", "2");
                string pwd = new SystemParamValue().getParamValue("1040051374", "3");

                json.Append("{\"acc\":\"" + acc + "\", \"pwd\":\"" + pwd + "\"}");

                Output ms = ResultVal(url, json.ToString(), "application/json;charset=utf-8");

                // The login reply message and URL are logged against the account name, not a
                // person ID.
                new JobSeeker().InsertEHRLog(acc, ms.Msg + url, "EHRID");

                // On success, Result holds the session token. The new expiry counts from now,
                // taken before the request, so the window is slightly under five minutes of real
                // use.
                if (ms.MsgId == "0")
                {
                    _token = ms.Result;
                    TokenExpTime = now.AddMinutes(5);
                }
                else
                {
                    // On failure the token is cleared and the expiry left as it was, so the next
                    // read of token tries to log in again.
                    _token = "";
                }
            }
            return _token;
        }

        /// <summary>
        /// 发送请求处理
        /// </summary>
        public static Output ResultVal(string url, string json, string posttype)
        {
            //短连接发送
            string results = new COSystemLib.Base.DoHttpPost().PostHttp(url, json, posttype);
            //json 转换成对象            
            Output objOutPut = Newtonsoft.Json.JsonConvert.DeserializeObject<Output>(results);
            // Callers read MsgId, Msg and Result from this object. For both logins and data
            // pushes, MsgId "0" means success.
            return objOutPut;
        }

        private static string JsonStr(object value)
        {
            // JsonConvert.ToString turns the text from CNullToStr into a quoted, escaped JSON
            // string literal, so quotes and backslashes in the data cannot break the hand-built
            // JSON. For example, the text a"b becomes "a\"b".
            string s = Newtonsoft.Json.JsonConvert.ToString(COSystemLib.Base.PublicFuction.CNullToStr(value));
            // Drops the surrounding quotes, because the callers write their own quotes around the
            // value: "a\"b" becomes a\"b.
            return s.Substring(1, s.Length - 2);
        }

        /// <summary>
        /// JobseekerResult
        /// </summary>
        private string FormatJobseekerDetail(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId 6 is basic info. Every builder in this class wraps its rows as {funcId,
            // paras, bizData[...], accessToken}.
            json.Append("{\"funcId\": 6, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                // OAID is taken from the ID column here, while the child-section builders read an
                // OAID column.
                json.Append("{ \"OAID\":\"" + JsonStr(row["ID"]) + "\",\"Name\":\"" + JsonStr(row["Name"]) + "\",");
                json.Append(" \"Nation\":\"" + JsonStr(row["Nation"]) + "\",\"CertType\":\"" + JsonStr(row["CertType"]) + "\",");
                json.Append(" \"CertNo\":\"" + JsonStr(row["CertNo"]) + "\",\"Gender\":\"" + JsonStr(row["Gender"]) + "\",");
                // Dates go through CNullToDate with yyyy-MM-dd instead of JsonStr, so they are not
                // escaped.
                json.Append(" \"birthday\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["birthday"], "yyyy-MM-dd") + "\",\"party\":\"" + JsonStr(row["party"]) + "\",");
                json.Append(" \"Resident\":\"" + JsonStr(row["Resident"]) + "\",\"househtype\":\"" + JsonStr(row["househtype"]) + "\",");
                json.Append(" \"househProvince\":\"" + JsonStr(row["househProvince"]) + "\",\"househcity\":\"" + JsonStr(row["househcity"]) + "\",");
                json.Append(" \"houseaddress\":\"" + JsonStr(row["houseaddress"]) + "\",\"househmail\":\"" + JsonStr(row["househmail"]) + "\",");
                json.Append(" \"address\":\"" + JsonStr(row["address"]) + "\",\"addmail\":\"" + JsonStr(row["addmail"]) + "\",");
                json.Append(" \"Marriage\":\"" + JsonStr(row["Marriage"]) + "\",\"reproductive\":\"" + JsonStr(row["reproductive"]) + "\",");
                json.Append(" \"BloodType\":\"" + JsonStr(row["BloodType"]) + "\",\"eweight\":\"" + JsonStr(row["eweight"]) + "\",");
                json.Append(" \"eHeight\":\"" + JsonStr(row["eHeight"]) + "\",\"Hobby\":\"" + JsonStr(row["Hobby"]) + "\",");
                json.Append(" \"FirstDegree\":\"" + JsonStr(row["FirstDegree"]) + "\", ");
                json.Append(" \"Mobile\":\"" + JsonStr(row["Mobile"]) + "\",\"eMail_pers\":\"" + JsonStr(row["eMail_pers"]) + "\"}");
                // Adds a comma after every row but the last. With three rows, commas follow rows 0
                // and 1 only.
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            // The token is read after the rows are written, so a login request can happen here, in
            // the middle of building the body.
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// JobEducation
        /// </summary>
        private string JobEducation(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId is written as the string "7" here, while the other builders write a bare
            // number.
            json.Append("{\"funcId\": \"7\", \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + JsonStr(row["OAID"]) + "\",\"Edid\":\"" + JsonStr(row["Edid"]) + "\",");
                json.Append(" \"eduBeginDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["eduBeginDate"], "yyyy-MM-dd") + "\",\"eduendDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["eduendDate"], "yyyy-MM-dd") + "\",");
                json.Append(" \"DegreeName\":\"" + JsonStr(row["DegreeName"]) + "\",\"DegreeType\":\"" + JsonStr(row["DegreeType"]) + "\",");
                json.Append(" \"EduType\":\"" + JsonStr(row["EduType"]) + "\",\"Major\":\"" + JsonStr(row["Major"]) + "\",");
                json.Append(" \"SchoolName\":\"" + JsonStr(row["SchoolName"]) + "\",");
                json.Append(" \"DegreeCert\":\"" + JsonStr(row["DegreeCert"]) + "\",\"EduCert\":\"" + JsonStr(row["EduCert"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// JobWorkExperience
        /// </summary>
        private string JobWorkExperience(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId 8 carries work history, one bizData entry per row.
            json.Append("{\"funcId\": 8, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + JsonStr(row["OAID"]) + "\",\"Wkid\":\"" + JsonStr(row["Wkid"]) + "\",");
                json.Append(" \"wkBeginDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["wkBeginDate"], "yyyy-MM-dd") + "\",\"wkendDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["wkendDate"], "yyyy-MM-dd") + "\",");
                json.Append(" \"company\":\"" + JsonStr(row["company"]) + "\",\"job\":\"" + JsonStr(row["job"]) + "\",");
                json.Append(" \"workplace\":\"" + JsonStr(row["workplace"]) + "\",\"Reference\":\"" + JsonStr(row["Reference"]) + "\",");
                json.Append(" \"Tel\":\"" + JsonStr(row["Tel"]) + "\",\"Leavereason\":\"" + JsonStr(row["Leavereason"]) + "\",");
                // The salary goes through CNullToDec and is sent as a quoted string, not as a JSON
                // number.
                json.Append(" \"Oldpayroll\":\"" + COSystemLib.Base.PublicFuction.CNullToDec(row["Oldpayroll"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// JobTrainExperience
        /// </summary>
        private string JobTrainExperience(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId 9 carries training records and sends only OAID, Trid and Course for each row.
            json.Append("{\"funcId\": 9, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + JsonStr(row["OAID"]) + "\",\"Trid\":\"" + JsonStr(row["Trid"]) + "\",");
                json.Append(" \"Course\":\"" + JsonStr(row["Course"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// JobFamily
        /// </summary>
        private string JobFamily(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId 10 carries family members.
            json.Append("{\"funcId\": 10, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + JsonStr(row["OAID"]) + "\",\"Fyid\":\"" + JsonStr(row["Fyid"]) + "\",");
                json.Append(" \"Fname\":\"" + JsonStr(row["Fname"]) + "\",\"relation\":\"" + JsonStr(row["relation"]) + "\",");
                json.Append(" \"fyCompany\":\"" + JsonStr(row["fyCompany"]) + "\",\"Fmobile\":\"" + JsonStr(row["Fmobile"]) + "\",");
                json.Append(" \"fyJob\":\"" + JsonStr(row["fyJob"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// JobUrgencyContract
        /// </summary>
        private string JobUrgencyContract(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId 11 carries emergency contacts, one per basic-info row.
            json.Append("{\"funcId\": 11, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                // The person's ID fills both OAID and Egid, so each person has exactly one contact
                // entry, keyed by their own ID.
                json.Append("{ \"OAID\":\"" + JsonStr(row["ID"]) + "\",\"Egid\":\"" + JsonStr(row["ID"]) + "\",");
                json.Append(" \"EmergencyName\":\"" + JsonStr(row["EmergencyName"]) + "\",\"Telephone\":\"" + JsonStr(row["Telephone"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// jobCertificate
        /// </summary>
        private string JobCertificate(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            // funcId 12 carries certificates; the issue and end dates are formatted like the other
            // dates, not escaped.
            json.Append("{\"funcId\": 12, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + JsonStr(row["OAID"]) + "\",\"Prid\":\"" + JsonStr(row["Prid"]) + "\",");
                json.Append(" \"ProTitle\":\"" + JsonStr(row["ProTitle"]) + "\",\"ProGrade\":\"" + JsonStr(row["ProGrade"]) + "\",");
                json.Append(" \"ProCertDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["ProCertDate"], "yyyy-MM-dd") + "\",\"ProCertNo\":\"" + JsonStr(row["ProCertNo"]) + "\",");
                json.Append(" \"ProEndDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["ProEndDate"], "yyyy-MM-dd") + "\",\"ProIs\":\"" + JsonStr(row["ProIs"]) + "\",");
                json.Append(" \"ProAtta\":\"" + JsonStr(row["ProAtta"]) + "\",\"ProOrg\":\"" + JsonStr(row["ProOrg"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }
    }

    /// <summary>
    /// 返回的结果值
    /// </summary>
    public class Output
    {
        /// <summary>
        /// 信息id
        /// </summary>
        private string _MsgId;
        /// <summary>
        /// 信息内容
        /// </summary>
        private string _Msg;
        /// <summary>
        /// 返回内容
        /// </summary>
        private string _Result;

        /// <summary>
        /// Newtonsoft.Json fills these properties by matching the reply's key names to the property
        /// names.
        /// </summary>
        public string MsgId
        {
            get { return _MsgId; }
            set { _MsgId = value; }
        }
        public string Msg
        {
            get { return _Msg; }
            set { _Msg = value; }
        }
        public string Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
    }
}
