namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 实体类
    /// </summary>
    public class DetailEntity
    {
        /// <summary>
        /// 编号
        /// </summary>
        public long ID;
        /// <summary>
        /// 表格类型
        /// </summary>
        public string TableType;
        /// <summary>
        /// 利润分配调整比例页面公司年度利润
        /// </summary>
        public string YearProfit;
        /// <summary>
        /// 利润分配调整比例页面减持率区间
        /// </summary>
        public string ReduceRate;
        /// <summary>
        /// 利润分配调整比例页面公司年度利润处见额区间
        /// </summary>
        public string Rate;
        /// <summary>
        /// 个人情况表页面岗位名称
        /// </summary>
        public string SalaryLevelName;
        /// <summary>
        ///个人情况表页面考核年度年度预计工资总额
        /// </summary>
        public string AnnualSalary;
        /// <summary>
        /// 个人情况表页面年初工资总额
        /// </summary>
        public string BeginAnnualSalary;
        /// <summary>
        /// 个人情况表页面工资调增比例
        /// </summary>
        public string AsRate;
        /// <summary>
        /// 个人情况表页面上年度年终奖
        /// </summary>
        public string LastYearSalary;
        /// <summary>
        /// 个人情况表页面考核年度12月份应发工资及季度奖励（个税扣除前）
        /// </summary>
        public string SalaryReward;
        /// <summary>
        /// 个人情况表页面岗位等级工资标准（主）
        /// </summary>
        public string MainRate;
        /// <summary>
        /// 个人情况表页面岗位等级工资标准（副）
        /// </summary>
        public string MinorRate;
        /// <summary>
        /// 个人情况表页面备注
        /// </summary>
        public string Remark;
        /// <summary>
        /// 个人情况表页面已发年终奖-审批金额
        /// </summary>
        public string CheckDel;
        /// <summary>
        /// 个人情况表页面已发年终奖-审批金额 
        /// </summary>
        public string CheckDelReBack;
        /// <summary>
        /// 个人情况表页面发放说明-审批补扣年终奖
        /// </summary>
        public string CheckDelSum;
        /// <summary>
        /// 个人情况表页面兼任总裁助理年终奖（提成）
        /// </summary>
        public string PresidentSpecialReward;
        /// <summary>
        /// 个人情况表页面上年度兼任总裁助理年终奖 
        /// </summary>
        public string LastYearPresidentSpecReward;
        /// <summary>
        /// 个人情况表页面上年度应受水额
        /// </summary>
        public string LastYearAllSalary;
        /// <summary>
        /// 个人情况表页面核定年终奖励
        /// </summary>
        public string ApprovedYearAward;
        /// <summary>
        /// 个人情况表页面加薪金额
        /// </summary>
        public string RaiseAward;
    }
}
