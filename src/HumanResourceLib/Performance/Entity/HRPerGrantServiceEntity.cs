/*
 * Plain data holder for one service-staff detail line of a performance grant. It holds the person,
 * the outstanding total service performance, the start, end and settle months, the settle-quarter
 * multiple, progress and target factors, the resulting amount and points, a delete flag and audit
 * fields. Every property only reads and writes its private field, so no figure is derived here.
 */
using System;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// Instances are kept in the parent grant's services list, linked back by PID.
    /// </summary>
    public class HRPerGrantServiceEntity
    {

        #region Model
        /// <summary>
        /// ID is a non-nullable long and reads 0 until assigned.
        /// </summary>
        private long _id;
        private long? _pid;
        private long? _userid;
        private string _username;
        private decimal? _totalservicepoint;
        /// <summary>
        /// Months are plain strings, so their format is whatever the loader supplies. Sorting or
        /// comparing them as text only works when all of them share one zero-padded layout, such as
        /// a four-digit year followed by a two-digit month.
        /// </summary>
        private string _startmonth;
        private string _endmonth;
        private string _settlemonth;
        /// <summary>
        /// SettleQuarter is a decimal, so a fractional multiple such as 1.5 can be held.
        /// </summary>
        private decimal? _settlequarter;
        private decimal? _progressfactor;
        /// <summary>
        /// ServicePoint and SignPoint are stored as given. Nothing here recomputes them from
        /// TotalServicePoint, SettleQuarter or the factors, so changing an input does not update
        /// them.
        /// </summary>
        private decimal? _servicepoint;
        private decimal? _signpoint;
        private decimal? _targetper;
        /// <summary>
        /// IsDelete is a byte flag, so it holds 0 to 255 or null rather than a bool.
        /// </summary>
        private byte? _isdelete;
        private long? _createuserid;
        private DateTime? _createtime;
        private long? _updateuserid;
        private DateTime? _updatetime;
        /// <summary>
        /// 主键ID
        /// </summary>
        public long ID
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 父表ID
        /// </summary>
        public long? PID
        {
            set { _pid = value; }
            get { return _pid; }
        }
        /// <summary>
        /// 人员主键
        /// </summary>
        public long? UserID
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 人员名
        /// </summary>
        public string UserName
        {
            set { _username = value; }
            get { return _username; }
        }
        /// <summary>
        /// 未结清总服务绩效
        /// </summary>
        public decimal? TotalServicePoint
        {
            set { _totalservicepoint = value; }
            get { return _totalservicepoint; }
        }
        /// <summary>
        /// 起始月
        /// </summary>
        public string StartMonth
        {
            set { _startmonth = value; }
            get { return _startmonth; }
        }
        /// <summary>
        /// 结束月
        /// </summary>
        public string EndMonth
        {
            set { _endmonth = value; }
            get { return _endmonth; }
        }
        /// <summary>
        /// 结清月
        /// </summary>
        public string SettleMonth
        {
            set { _settlemonth = value; }
            get { return _settlemonth; }
        }
        /// <summary>
        /// 结清季倍数
        /// </summary>
        public decimal? SettleQuarter
        {
            set { _settlequarter = value; }
            get { return _settlequarter; }
        }
        /// <summary>
        /// 个人目标达成系数
        /// </summary>
        public decimal? ProgressFactor
        {
            set { _progressfactor = value; }
            get { return _progressfactor; }
        }
        /// <summary>
        /// 绩效金额
        /// </summary>
        public decimal? ServicePoint
        {
            set { _servicepoint = value; }
            get { return _servicepoint; }
        }
        /// <summary>
        /// 绩效点数
        /// </summary>
        public decimal? SignPoint
        {
            set { _signpoint = value; }
            get { return _signpoint; }
        }
        /// <summary>
        /// 目标达成率系数%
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
