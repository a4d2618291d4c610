/*
 * Carries a resignation form's data as plain mutable auto-properties with no logic of its own. The
 * first seven properties are the same workflow header found on the join and secondment records.
 * They are followed by the person, the resignation type and reason, the key dates and the salary
 * amounts.
 */
using System;

namespace HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo
{
    /// <summary>
    /// 离职单
    /// </summary>
    public class BPMUserResignE
    {
        #region 公共业务属性

        public string BPMType { get; set; }
        public string BPMBusinessCode { get; set; }
        public string TaskCode { get; set; }
        public string InstanceID { get; set; }
        public int ActionCode { get; set; }
        public string CreateUserID { get; set; }
        public DateTime CreateTime { get; set; }
        public long UserID { get; set; }
        public string UserName { get; set; }
        public string FireType { get; set; }
        public string DimissionReasonID { get; set; }
        public string DimissionReason { get; set; }
        public string IssuranceInfo { get; set; }
        public int CancleCN { get; set; }
        /// <summary>
        /// FireDate, SalaryEndDate and HandlingDate are non-nullable DateTime values, so a date
        /// that is never set reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime FireDate { get; set; }
        public DateTime SalaryEndDate { get; set; }
        public DateTime HandlingDate { get; set; }
        /// <summary>
        /// Both money amounts are held as strings, so no numeric parsing or range check happens in
        /// this class.
        /// </summary>
        public string SalaryMoney { get; set; }
        public string LastSalaryMoney { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 是否导入
        /// </summary>
        public int IsVerify { get; set; }

        #endregion
    }
}
