using System;
using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 工时数据
    /// </summary>
    public class WorkCheckE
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
        /// 创建人OA账号
        /// </summary>
        public string CreateUserID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 员工编号
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 姓名 员工ID和姓名两个传任意一个均可
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 类型 空字符串代表全部，0离职统计，1入职统计
        /// </summary>
        public string InType { get; set; }
        /// <summary>
        /// 请假原因
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否校验明细
        /// </summary>
        public int IsVerify { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public WorkCheckDetailE[] Detail { get; set; }
    }

    /// <summary>
    /// 工时明细
    /// </summary>
    public class WorkCheckDetailE
    {
        /// <summary>
        /// 员工编号
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 假种名称
        /// </summary>
        public string LeaveType { get; set; }
        /// <summary>
        /// 假种ID
        /// </summary>
        public string LeaveTypeID { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        public string LeaveTime { get; set; }
        /// <summary>
        /// 时长单位 D天 H小时
        /// </summary>
        public string LeaveTimeUnit { get; set; }
        /// <summary>
        /// 是否跳过 1是
        /// </summary>
        public int IsSkip { get; set; }
        /// <summary>
        /// 是否在公司 1是
        /// </summary>
        public int IsBack { get; set; }
        /// <summary>
        /// 是否调休 1是
        /// </summary>
        public int IsChangeDay { get; set; }
        /// <summary>
        /// 是否长期 1是
        /// </summary>
        public int IsLongLeave { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
