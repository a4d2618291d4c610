/*
 * Plain data holder for one person's share in a performance grant's sales detail. It holds the
 * person, the indicator the share is booked under, the amount, the split percentage, a medal type,
 * a sort number and audit fields. The properties only read and write their fields, so no amount is
 * derived from the percentage here.
 */
using System;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// Instances sit in the parent grant's sales list, linked back by PID. Unlike the
    /// implementation and service lines, this type has no IsDelete flag, so deletion state is not
    /// tracked on the object.
    /// </summary>
    public class HRPerGrantSalesEntity
    {

        #region Model
        /// <summary>
        /// ID is a non-nullable long, so it reads 0 until assigned.
        /// </summary>
        private long _id;
        private long? _pid;
        private long? _userid;
        private string _username;
        /// <summary>
        /// IndicatorID and IndicatorName are stored separately with nothing linking them, so both
        /// need setting for a consistent row.
        /// </summary>
        private long? _indicatorid;
        private string _indicatorname;
        /// <summary>
        /// Amount and DistPercent are independent fields, so changing one does not change the
        /// other.
        /// </summary>
        private decimal? _amount;
        private decimal? _distpercent;
        /// <summary>
        /// MedalType is a decimal?, so any comparison against an integer code is done on decimal
        /// values.
        /// </summary>
        private decimal? _medaltype;
        private Int32? _orderno;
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
        /// 指标
        /// </summary>
        public long? IndicatorID
        {
            set { _indicatorid = value; }
            get { return _indicatorid; }
        }
        /// <summary>
        /// 指标
        /// </summary>
        public string IndicatorName
        {
            set { _indicatorname = value; }
            get { return _indicatorname; }
        }
        /// <summary>
        /// 分奖金额
        /// </summary>
        public decimal? Amount
        {
            set { _amount = value; }
            get { return _amount; }
        }
        /// <summary>
        /// 分成占比例
        /// </summary>
        public decimal? DistPercent
        {
            set { _distpercent = value; }
            get { return _distpercent; }
        }
        /// <summary>
        /// 勋章类型
        /// </summary>
        public decimal? MedalType
        {
            set { _medaltype = value; }
            get { return _medaltype; }
        }
        /// <summary>
        /// 基础绩效排序号
        /// </summary>
        public Int32? OrderNo
        {
            set { _orderno = value; }
            get { return _orderno; }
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
