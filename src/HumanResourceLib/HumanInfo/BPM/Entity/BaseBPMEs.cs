using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 部门岗位编制数修正实体
    /// </summary>
    public class DepPostFixNumberE
    {
        /// <summary>
        /// 流程平台流程类型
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
        /// 员工动作 2新增 5减少 -99其他(需要传消息)
        /// </summary>
        public int ActionCode { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DepartmentID { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 岗位ID
        /// </summary>
        public string PostID { get; set; }

        /// <summary>
        /// 岗位名称
        /// </summary>
        public string PostName { get; set; }

        /// <summary>
        /// 原编制数
        /// </summary>
        public string ExistingNumber { get; set; }

        /// <summary>
        /// 修正编制数
        /// </summary>
        public string FixedNumber { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
