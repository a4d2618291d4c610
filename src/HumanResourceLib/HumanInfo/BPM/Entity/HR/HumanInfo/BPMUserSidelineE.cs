/*
 * Carries a secondment form's data as plain auto-properties with no behavior. It repeats the seven
 * workflow header properties of the join and resignation records. Then come the person, the
 * secondment period, and the target department, post, business, grade and supervisor, each stored
 * as an ID beside its display name.
 */
using System;

namespace HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo
{
    /// <summary>
    /// 借调单
    /// </summary>
    public class BPMUserSidelineE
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
        /// <summary>
        /// ForceDate and ForceEndDate bound the secondment period. No ordering between them is
        /// checked here, and an unset value defaults to DateTime.MinValue.
        /// </summary>
        public DateTime ForceDate { get; set; }
        public DateTime ForceEndDate { get; set; }
        /// <summary>
        /// Each ID and its name are separate settable strings, so setting one without the other
        /// leaves them out of step.
        /// </summary>
        public string DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string PostID { get; set; }
        public string PostName { get; set; }
        public string BusinessID { get; set; }
        public string BusinessName { get; set; }
        public string GradeLevelID { get; set; }
        public string GradeLevelName { get; set; }
        public string SupervisorUserID { get; set; }
        public string SupervisorName { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 是否导入
        /// </summary>
        public int IsVerify { get; set; }

        #endregion
    }
}
