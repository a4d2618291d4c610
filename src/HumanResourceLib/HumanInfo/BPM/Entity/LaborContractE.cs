using System;
using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 劳动合同
    /// </summary>
    public class LaborContractE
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
        /// 姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 合同编号
        /// </summary>
        public string ContractCode { get; set; }
        /// <summary>
        /// 第几次签订
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// 签订状态 0为 半年内首签 1 半年后首签  2为续签
        /// </summary>
        public int SignStatus { get; set; }
        /// <summary>
        /// 合同主体ID
        /// </summary>
        public int ContractSubjectID { get; set; }
        /// <summary>
        /// 合同主体名称
        /// </summary>
        public string ContractSubjectName { get; set; }
        /// <summary>
        /// 合同工种
        /// </summary>
        public string ContractWorkType { get; set; }
        /// <summary>
        /// 合同类型
        /// </summary>
        public string ContractType { get; set; }
        /// <summary>
        /// 合同期限 0为无固定期限 1为固定期限
        /// </summary>
        public int ContractTimeType { get; set; }
        /// <summary>
        /// 合同签订日期
        /// </summary>
        public DateTime SignDate { get; set; }
        /// <summary>
        /// 试用期截止
        /// </summary>
        public DateTime ProbationDate { get; set; }
        /// <summary>
        /// 合同开始时间
        /// </summary>
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// 合同结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
