using System.Web.UI.HtmlControls;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// 薪资审核
    /// </summary>
    public class SalaryAuditMultiE
    {

        /// <summary>
        /// 明细
        /// </summary>
        public SalaryAuditE[] Detail { get; set; }
    }
    /// <summary>
    /// One entry of SalaryAuditMultiE.Detail. Each entry carries its own SalaryID and Flag, so a
    /// single batch can approve some salaries and return others.
    /// </summary>
    public class SalaryAuditE
    {

        /// <summary>
        /// 薪资ID
        /// </summary>
        public long SalaryID { get; set; }
        /// <summary>
        /// 账户名
        /// </summary>
        public string Account { get; set; }
        /// <summary>
        /// 标志 2审批通过 3退回
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// 薪资审核通过
    /// </summary>
    public class SalaryAuditPassE
    {
        /// <summary>
        /// 企业账套
        /// </summary>
        public string CAID { get; set; }
    }
}
