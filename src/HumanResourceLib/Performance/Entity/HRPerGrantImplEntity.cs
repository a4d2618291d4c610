/*
 * Plain data holder for one implementation-staff detail line of a performance grant. It holds the
 * person, three percentage factors, a point figure, two further percentages and audit fields.
 * Every property simply reads or writes its private field.
 */
using System;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// Instances are kept in the parent grant's impls list; PID is the link back to the parent and
    /// is not set here.
    /// </summary>
    public class HRPerGrantImplEntity
    {

        #region Model
        /// <summary>
        /// Unlike the sales and service detail types, ID here is nullable, so a line not yet saved
        /// can carry null instead of 0.
        /// </summary>
        private long? _id;
        private long? _pid;
        private long? _userid;
        private string _username;
        /// <summary>
        /// Factors and percentages are stored as given, with no scaling or range check, so the
        /// caller decides whether 50 or 0.5 means half.
        /// </summary>
        private decimal? _compfactor;
        private decimal? _contfactor;
        private decimal? _divisionfactor;
        /// <summary>
        /// Point is not computed from the factors here, so changing a factor leaves Point unchanged
        /// until something assigns it again.
        /// </summary>
        private decimal? _point;
        private decimal? _progressper;
        private decimal? _targetper;
        /// <summary>
        /// IsDelete is a byte flag, and audit users are kept only as IDs, with no name fields on
        /// this type.
        /// </summary>
        private byte? _isdelete;
        private long? _createuserid;
        private DateTime? _createtime;
        private long? _updateuserid;
        private DateTime? _updatetime;
        public long? ID
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 父表id
        /// </summary>
        public long? PID
        {
            set { _pid = value; }
            get { return _pid; }
        }
        /// <summary>
        /// 人员
        /// </summary>
        public long? UserID
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 人员姓名
        /// </summary>
        public string UserName
        {
            set { _username = value; }
            get { return _username; }
        }
        /// <summary>
        /// 公司系数值%
        /// </summary>
        public decimal? CompFactor
        {
            set { _compfactor = value; }
            get { return _compfactor; }
        }
        /// <summary>
        /// 合同系数值%
        /// </summary>
        public decimal? ContFactor
        {
            set { _contfactor = value; }
            get { return _contfactor; }
        }
        /// <summary>
        /// 部门系数值%
        /// </summary>
        public decimal? DivisionFactor
        {
            set { _divisionfactor = value; }
            get { return _divisionfactor; }
        }
        /// <summary>
        /// 绩效点数
        /// </summary>
        public decimal? Point
        {
            set { _point = value; }
            get { return _point; }
        }
        /// <summary>
        /// 个人实施员工金额比%
        /// </summary>
        public decimal? ProgressPer
        {
            set { _progressper = value; }
            get { return _progressper; }
        }
        /// <summary>
        /// 完成率系数%
        /// </summary>
        public decimal? TargetPer
        {
            set { _targetper = value; }
            get { return _targetper; }
        }
        /// <summary>
        /// 是否有效
        /// </summary>
        public byte? IsDelete
        {
            set { _isdelete = value; }
            get { return _isdelete; }
        }
        /// <summary>
        /// 创建人
        /// </summary>
        public long? CreateUserID
        {
            set { _createuserid = value; }
            get { return _createuserid; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }
        /// <summary>
        /// 修改人
        /// </summary>
        public long? UpdateUserID
        {
            set { _updateuserid = value; }
            get { return _updateuserid; }
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdateTime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
        #endregion Model

    }
}
