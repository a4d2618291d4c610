using System;
using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 员工工资阶级设置接口
    /// </summary>
    public class UserWellE
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 工资阶级
        /// </summary>
        public string WellName { get; set; }
    }


    /// <summary>
    /// 薪资基础数据设置4.3
    /// </summary>
    public class SalaryBaseSetE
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
        /// 创建人
        /// </summary>
        public string CreateUserID { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 员工开始时间格式为YYYY-MM-DD
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 是否校验 0否 1是
        /// </summary>
        public int IsVerify { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public UserWellArrE[] Detail { get; set; }
    }

    /// <summary>
    /// 工资阶级与所得到工资阶级与薪资值数组
    /// </summary>
    public class UserWellMutiE
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 每个工资阶级与所得到工资阶级与薪资值数组
        /// </summary>
        public UserWellArrE[] WellArray { get; set; }
        /// <summary>
        /// 开始日期格式为YYYY—MM-DD 如2016-01-01
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 是否检验合规性 0否 1是
        /// </summary>
        public int IsVerify { get; set; }
        /// <summary>
        /// 防篡改校验值
        /// </summary>
        public string BusinessName { get; set; }
        /// <summary>
        /// 所属岗位名称
        /// </summary>
        public string GradeLevelName { get; set; }
    }


    /// <summary>
    /// 工资阶级与所得到工资阶级与薪资值数组
    /// </summary>
    public class UserWellArrE
    {
        /// <summary>
        /// 基础薪资id
        /// </summary>
        public long WellID { get; set; }
        /// <summary>
        /// 基础薪资node
        /// </summary>
        public string WellName { get; set; }
        /// <summary>
        /// 根据防篡改规则得到的校验值
        /// </summary>
        public string WellValue { get; set; }
    }
}
