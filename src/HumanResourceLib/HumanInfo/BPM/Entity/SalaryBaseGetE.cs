using System;
using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 员工工资阶级与编用
    /// </summary>
    public class SalaryBaseGetE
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
        /// 动作代码 2表示新增 5表示减少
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
        /// 员工ID逗号分割
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 工资阶级
        /// </summary>
        public string WellName { get; set; }
    }
}
