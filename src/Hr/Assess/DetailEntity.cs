using System.Data.SqlClient;

namespace HR.Assess
{
    /// <summary>
    /// HR_AssessDetail Model
    /// </summary>
    public class DetailEntity
    {
        #region 表的字段定义
        /// <summary>
        /// 考核内部ID
        /// </summary>
        public long AssessID;

        /// <summary>
        /// 考核指标ID
        /// </summary>
        public long TargetID;

        /// <summary>
        /// 被考核单位ID
        /// </summary>
        public long AssessDepartmentID;

        /// <summary>
        /// 填写数据
        /// </summary>
        public string FillInfo;

        /// <summary>
        /// 超计划责任或其他审核意见
        /// </summary>
        public string OtherInfo;

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;

        /// <summary>
        /// 批注
        /// </summary>
        public string Tip;

        /// <summary>
        /// Batch key written to HR_AssessDetailTemp by SaveTemp. Save ignores it. SaveAll passes
        /// its own GUID argument to the procedure, separate from this field.
        /// </summary>
        public string GUID;


        #endregion
    }
}
