using System;
using System.Data;
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Ado;

namespace HumanResourceLib.Recruitting
{ 
    public class SyncJobseeker
    {
        /// <summary> 
        /// Url
        /// </summary>
        private static string _Url;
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
                DataSet objResult = objJobSeeker.JobSeekerQuery(JobSeekerID); //得到结果集的返回的

                string JobSummary = "";
                string Summary = "";
                int codeval = 0;
                if (objResult.Tables.Count > 1)//jobseekerresult table
                {
                    DataTable JobResult = objResult.Tables[0];//dt jobseekerresult table
                    DataTable JobEducationResult = objResult.Tables[1];//dt JobEducationResult table
                    DataTable JobWorkExperienceResult = objResult.Tables[2];//dt JobWorkExperienceResult table
                    DataTable JobTrainExperienceResult = objResult.Tables[3];//dt JobTrainExperience table
                    DataTable JobFamilyResult = objResult.Tables[4];//dt JobFamilyResult table
                    DataTable JobCertificateResult = objResult.Tables[5];//dt JobCertificateResult table


                    string jsonKay = "";
                    string cloudUrl = Url + "/KayangWebApi/Data/PutData";//任职履历信息导入接口

                    //发送请求求 基本信息
                    Output objOutPutResult;
                    if (JobResult.Rows.Count > 0)
                    {
                        jsonKay = FormatJobseekerDetail(JobResult);
                        objOutPutResult = ResultVal(cloudUrl, jsonKay, "application/json;charset=utf-8");
                        objJobSeeker.InsertEHRLog(JobSeekerID, objOutPutResult.Result + objOutPutResult.Msg, "EHRID");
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
                        JobSummary = "人才库基本信息不存在！";
                        Summary = "人才库基本信息不存在!";
                        codeval = -100;
                        return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);
                    }

                    //发送请求求 紧急联系人信息
                    if (JobResult.Rows.Count > 0)
                    {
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
                    Summary = "同步成功！";
                    JobSummary = "同步成功！";
                    codeval = 1;
                    objJobSeeker.InsertEHRLog(JobSeekerID, JobSummary, "EHRID");
                }
                else
                {
                    JobSummary = "查询结果异常，同步失败！";
                    Summary = "查询结果异常，同步失败！";
                    codeval = -100;
                    objJobSeeker.InsertEHRLog(JobSeekerID, JobSummary, "EHRID");
                }
                return InsertJobLog(JobSummary, Summary, codeval, JobSeekerID);    
            }
            catch (Exception objEx)
            {
                new JobSeeker().InsertEHRLog(JobSeekerID, objEx.Message, "EHRID");
                new JobSeeker().InsertJobLog(objEx.Message, JobSeekerID);
                var objResult = new COSystemLib.Base.ReturnCode();
                objResult.Code = -100;
                objResult.Summary = "同步失败！";
                return objResult;
            }
        }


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
                if (string.IsNullOrEmpty(SyncJobseeker._token) || System.DateTime.Now > TokenExpTime)
                {
                    _token = AccToken();
                }
                return SyncJobseeker._token;
            }
            set
            {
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
            if (now > TokenExpTime)
            {
                string url = Url + "/KayangWebApi/Data/StartSession";
                StringBuilder json = new StringBuilder();
                
                string acc = new SystemParamValue().getParamValue("1040051374", "2");
                string pwd = new SystemParamValue().getParamValue("1040051374", "3");

                json.Append("{\"acc\":\"" + acc + "\", \"pwd\":\"" + pwd + "\"}");

                Output ms = ResultVal(url, json.ToString(), "application/json;charset=utf-8");

                new JobSeeker().InsertEHRLog(acc, ms.Msg + url, "EHRID");

                if (ms.MsgId == "0")
                {
                    _token = ms.Result;
                    TokenExpTime = now.AddMinutes(5);
                }
                else
                {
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
            return objOutPut;
        }

        /// <summary>
        /// JobseekerResult
        /// </summary>
        private string FormatJobseekerDetail(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            json.Append("{\"funcId\": 6, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ID"]) + "\",\"Name\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Name"]) + "\",");
                json.Append(" \"Nation\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Nation"]) + "\",\"CertType\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["CertType"]) + "\",");
                json.Append(" \"CertNo\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["CertNo"]) + "\",\"Gender\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Gender"]) + "\",");
                json.Append(" \"birthday\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["birthday"], "yyyy-MM-dd") + "\",\"party\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["party"]) + "\",");
                json.Append(" \"Resident\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Resident"]) + "\",\"househtype\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["househtype"]) + "\",");
                json.Append(" \"househProvince\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["househProvince"]) + "\",\"househcity\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["househcity"]) + "\",");
                json.Append(" \"houseaddress\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["houseaddress"]) + "\",\"househmail\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["househmail"]) + "\",");
                json.Append(" \"address\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["address"]) + "\",\"addmail\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["addmail"]) + "\",");
                json.Append(" \"Marriage\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Marriage"]) + "\",\"reproductive\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["reproductive"]) + "\",");
                json.Append(" \"BloodType\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["BloodType"]) + "\",\"eweight\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["eweight"]) + "\",");
                json.Append(" \"eHeight\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["eHeight"]) + "\",\"Hobby\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Hobby"]) + "\",");
                json.Append(" \"FirstDegree\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["FirstDegree"]) + "\", ");
                json.Append(" \"Mobile\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Mobile"]) + "\",\"eMail_pers\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["eMail_pers"]) + "\"}");
                if (i < dt.Rows.Count - 1) json.Append(",");
            }
            json.Append("],\"accessToken\":\"" + token + "\" }");
            return json.ToString();
        }

        /// <summary>
        /// JobEducation
        /// </summary>
        private string JobEducation(DataTable dt)
        {
            StringBuilder json = new StringBuilder();
            json.Append("{\"funcId\": \"7\", \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["OAID"]) + "\",\"Edid\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Edid"]) + "\",");
                json.Append(" \"eduBeginDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["eduBeginDate"], "yyyy-MM-dd") + "\",\"eduendDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["eduendDate"], "yyyy-MM-dd") + "\",");
                json.Append(" \"DegreeName\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["DegreeName"]) + "\",\"DegreeType\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["DegreeType"]) + "\",");
                json.Append(" \"EduType\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["EduType"]) + "\",\"Major\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Major"]) + "\",");
                json.Append(" \"SchoolName\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["SchoolName"]) + "\",");
                json.Append(" \"DegreeCert\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["DegreeCert"]) + "\",\"EduCert\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["EduCert"]) + "\"}");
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
            json.Append("{\"funcId\": 8, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["OAID"]) + "\",\"Wkid\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Wkid"]) + "\",");
                json.Append(" \"wkBeginDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["wkBeginDate"], "yyyy-MM-dd") + "\",\"wkendDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["wkendDate"], "yyyy-MM-dd") + "\",");
                json.Append(" \"company\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["company"]) + "\",\"job\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["job"]) + "\",");
                json.Append(" \"workplace\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["workplace"]) + "\",\"Reference\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Reference"]) + "\",");
                json.Append(" \"Tel\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Tel"]) + "\",\"Leavereason\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Leavereason"]) + "\",");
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
            json.Append("{\"funcId\": 9, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["OAID"]) + "\",\"Trid\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Trid"]) + "\",");
                json.Append(" \"Course\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Course"]) + "\"}");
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
            json.Append("{\"funcId\": 10, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["OAID"]) + "\",\"Fyid\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Fyid"]) + "\",");
                json.Append(" \"Fname\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Fname"]) + "\",\"relation\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["relation"]) + "\",");
                json.Append(" \"fyCompany\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["fyCompany"]) + "\",\"Fmobile\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Fmobile"]) + "\",");
                json.Append(" \"fyJob\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["fyJob"]) + "\"}");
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
            json.Append("{\"funcId\": 11, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ID"]) + "\",\"Egid\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ID"]) + "\",");
                json.Append(" \"EmergencyName\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["EmergencyName"]) + "\",\"Telephone\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Telephone"]) + "\"}");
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
            json.Append("{\"funcId\": 12, \"paras\":{\"WorkCity\":1},\"bizData\":[ ");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                json.Append("{ \"OAID\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["OAID"]) + "\",\"Prid\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["Prid"]) + "\",");
                json.Append(" \"ProTitle\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ProTitle"]) + "\",\"ProGrade\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ProGrade"]) + "\",");
                json.Append(" \"ProCertDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["ProCertDate"], "yyyy-MM-dd") + "\",\"ProCertNo\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ProCertNo"]) + "\",");
                json.Append(" \"ProEndDate\":\"" + COSystemLib.Base.PublicFuction.CNullToDate(row["ProEndDate"], "yyyy-MM-dd") + "\",\"ProIs\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ProIs"]) + "\",");
                json.Append(" \"ProAtta\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ProAtta"]) + "\",\"ProOrg\":\"" + COSystemLib.Base.PublicFuction.CNullToStr(row["ProOrg"]) + "\"}");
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
