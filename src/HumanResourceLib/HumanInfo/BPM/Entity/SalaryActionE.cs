using System;
using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 薪资发放4.1
    /// </summary>
    public class SalaryActionE
    {
        /// <summary>
        /// 流程平台流程类型 流程编码
        /// </summary>
        public string BPMType { get; set; }
        /// <summary>
        /// 流程平台业务号
        /// </summary>
        public string BPMBusinessCode { get; set; }
        /// <summary>
        /// 流程平台任务号
        /// </summary>
        public string TaskCode { get; set; }
        /// <summary>
        /// 流程实例ID
        /// </summary>
        public string InstanceID { get; set; }
        /// <summary>
        /// 员工动作 6提交 3暂存
        /// </summary>
        public int ActionCode { get; set; }
        /// <summary>
        /// 创建人编号
        /// </summary>
        public long CreateUserID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 企业账套
        /// </summary>
        public string CAID { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 审核状态 0审核中 -1已撤销 1已审批
        /// </summary>
        public int CheckStatus { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
