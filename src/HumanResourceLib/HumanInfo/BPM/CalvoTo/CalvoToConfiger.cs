/*
 * Builds the addresses used to send a business record to the external workflow service and to open
 * or check its task. Host addresses, BSID and the signature key are read from parameter group
 * "100806" each time their properties are read. The first two constructors set BTID and BOID,
 * encrypt "BSID|UserID|ticks" with CryptographyHelper.EncryptData into a signature, and compose
 * PostDataURL and OpenTaskURL; they differ only in how orgcode is found. The four-argument
 * constructor sets only ViewTaskURL or PostStatuURL. Callers such as SendData set Title themselves
 * and then read PostDataURL, BTID and BOID.
 */
using System;
using COSystemLib.Ado;
using System.Data;

namespace HumanResourceLib.HumanInfo.BPM.CalvoTo
{
    /// <summary>
    /// 对接盟拓参数配置
    /// </summary>
    public class CalvoToConfiger
    {
        /// <summary>
        /// SendDataToCalvoTo
        /// </summary>
        public string PostDataURL { get; set; }

        /// <summary>
        /// OpenTaskURL
        /// </summary>
        public string OpenTaskURL { get; set; }

        /// <summary>
        /// ViewTaskURL
        /// </summary>
        public string ViewTaskURL { get; set; }

        /// <summary>
        /// PostData_POST
        /// </summary>
        public string PostStatuURL { get; set; }
        /// <summary>
        /// Base address for PostDataURL and PostStatuURL, read from entry "4". The appended paths
        /// begin with "/", so a value ending in "/" gives a double slash.
        /// </summary>
        private string PostHost
        {
            get
            {
                return new SystemParamValue().getParamValue("100806","4");
            }
        }

        /// <summary>
        /// Base address for OpenTaskURL and ViewTaskURL, read from entry "3" on every access.
        /// </summary>
        private string GetHost
        {
            get
            {
                return new SystemParamValue().getParamValue("100806","3");
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// BSID
        /// </summary>
        public string BSID
        {
            // Read from entry "1" on every access. Each of the first two constructors reads it
            // three times, and each read is a separate lookup.
            get
            {
                return new SystemParamValue().getParamValue("100806","1");
            }
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string BTID { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        public string BOID { get; set; }

        /// <summary>
        /// Read from SystemUsers.Account each time. The same value goes into the signed text and,
        /// without escaping, into the query strings.
        /// </summary>
        private string UserID
        {
            get
            {
                    return SystemUsers.Account.ToString();
            }
        }

        /// <summary>
        /// The value is matched against the UserID column of the user table, and that row's
        /// DepartmentId is then used to read the department's EHRID. It returns "" when either row
        /// is missing, so PostDataURL is still built, with an empty orgcode.
        /// </summary>
        private string GetOrgCode(long BusinessId)
        {
            DataTable objUserDT = new SystemUsers().Query(" And A.UserID = '" + BusinessId + "'");
            string DepartMentID = (objUserDT != null && objUserDT.Rows.Count > 0) ? objUserDT.Rows[0]["DepartmentId"].ToString() : "";

            // A missing user row or a blank DepartmentId ends here, before the department query
            // runs.
            if (DepartMentID == "")
            {
                return "";
            }

            DataTable objDT = new SystemDepartment().Query(" And A.DepartmentID = '" + DepartMentID + "'");
            return (objDT != null && objDT.Rows.Count > 0) ? objDT.Rows[0]["EHRID"].ToString() : "";
        }

        /// <summary>
        /// A single department lookup. Null becomes "", single quotes are doubled inside the filter
        /// text, and the result is EHRID or "" when no row matches.
        /// </summary>
        private string GetOrgCode(string DepartmentId)
        {
            DataTable objDT = new SystemDepartment().Query(" And A.DepartmentID = '" + (DepartmentId ?? "").Replace("'", "''") + "'");
            return (objDT != null && objDT.Rows.Count > 0) ? objDT.Rows[0]["EHRID"].ToString() : "";
        }

        /// <summary>
        /// 服务认证码
        /// </summary>
        private string Signsture { get; set; }

        /// <summary>
        /// Entry "2". Its UTF-8 bytes become the Rijndael key, so it must be 16, 24 or 32 bytes
        /// long, or EncryptData throws during construction.
        /// </summary>
        private string SignstureKey
        {
            get
            {
                return new SystemParamValue().getParamValue("100806","2");
            }
        }

        /// <summary>
        /// 提交建
        /// </summary>
        /// <param name="BTID">类型编码 </param>
        /// <param name="TaskCode">BOID编码,如果为空则自动生成一个 </param>
        /// <param name="BusinessID">1为整个集团公司</param>
        public CalvoToConfiger(string BTID, string TaskCode, long BusinessID)
        {
            this.BTID = BTID;
            // An empty TaskCode yields "LA_NS_" plus a timestamp to the millisecond. Two instances
            // created in the same millisecond therefore get the same BOID.
            this.BOID = string.IsNullOrEmpty(TaskCode) ? "LA_NS_" + DateTime.Now.ToString("yyMMddHHmmssfff") : TaskCode;
            // Including DateTime.Now.Ticks changes the signature on every construction. The Base64
            // result can contain '+', '/' and '=', which is why it is passed through
            // Uri.EscapeDataString below.
            Signsture = CryptographyHelper.EncryptData(BSID + "|" + UserID + "|" + DateTime.Now.Ticks, SignstureKey);
            // BOID, UserID and orgcode are appended exactly as they are. Only the signature is
            // escaped.
            PostDataURL = PostHost + "/apiCenter/businessData?BSID=" + BSID + "&BTID=" + BTID + "&BOID=" + this.BOID + "&UserID=" + UserID + "&orgcode=" + GetOrgCode(BusinessID) + "&signature=" + Uri.EscapeDataString(Signsture ?? "");
            // Carries the same BSID, BTID, BOID, UserID and signature as PostDataURL, but no
            // orgcode.
            OpenTaskURL = GetHost + "/Workflow/MTStart2.aspx?BSID=" + BSID + "&BTID=" + BTID + "&BOID=" + this.BOID + "&UserID=" + UserID + "&signature=" + Uri.EscapeDataString(Signsture ?? "");
        }

        /// <summary>
        /// 提交建
        /// </summary>
        /// <param name="BTID">类型编码 </param>
        /// <param name="TaskCode">BOID编码,如果为空则自动生成一个 </param>
        /// <param name="DepartmentId">登陆者部门Id</param>
        public CalvoToConfiger(string BTID, string TaskCode, string DepartmentId)
        {
            this.BTID = BTID;
            this.BOID = string.IsNullOrEmpty(TaskCode) ? "LA_NS_" + DateTime.Now.ToString("yyMMddHHmmssfff") : TaskCode;
            Signsture = CryptographyHelper.EncryptData(BSID + "|" + UserID + "|" + DateTime.Now.Ticks, SignstureKey);
            // Matches the first constructor, except that orgcode comes from the department id
            // rather than from a user lookup.
            PostDataURL = PostHost + "/apiCenter/businessData?BSID=" + BSID + "&BTID=" + BTID + "&BOID=" + this.BOID + "&UserID=" + UserID + "&orgcode=" + GetOrgCode(DepartmentId) + "&signature=" + Uri.EscapeDataString(Signsture ?? "");
            OpenTaskURL = GetHost + "/Workflow/MTStart2.aspx?BSID=" + BSID + "&BTID=" + BTID + "&BOID=" + this.BOID + "&UserID=" + UserID + "&signature=" + Uri.EscapeDataString(Signsture ?? "");
        }

        /// <summary>
        /// URL查看流程
        /// </summary>
        /// <param name="BTID">类型编码</param>
        /// <param name="TaskCode">tasid编码</param>
        /// <param name="instanceid">实例编码</param>
        /// <param name="actionType">实例类型1：手机端，2：PC端,3:数据端</param>
        public CalvoToConfiger(string BTID, string TaskCode, string instanceid,string actionType)
        {
            // "1" builds a view address carrying only the instance id. No signature is computed,
            // and BTID and TaskCode are not used.
            if (actionType == "1")
            {
                ViewTaskURL = GetHost + "/Workflow/MTApproval.aspx?procInstId=" + instanceid;
            }
            else if (actionType == "2")
            {
                // "2" signs the request like the other constructors and builds the status query on
                // the post host, with TaskCode as BOID. ViewTaskURL stays null.
                Signsture = CryptographyHelper.EncryptData(BSID + "|" + UserID + "|" + DateTime.Now.Ticks, SignstureKey);
                PostStatuURL = PostHost + "/Workflow/processStatus?BSID=" + BSID + "&BTID=" + BTID + "&BOID=" + TaskCode + "&instanceid=" + instanceid + "&UserID=" + UserID + "&signature=" + Uri.EscapeDataString(Signsture ?? "");
            }
            else
            {
                // Any other value, including null, appends the result of COSystemLib.Util.MD5_32
                // over instanceid followed by UserID directly after the instance id, with no
                // separator.
                ViewTaskURL = GetHost + "/Workflow/MTApproval.aspx?procInstId=" + instanceid + COSystemLib.Util.MD5_32(instanceid + UserID);
            }
        }
    }
}
