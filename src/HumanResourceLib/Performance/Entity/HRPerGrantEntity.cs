/*
 * Plain data holder for one performance grant tied to a customer contract and one of its payments.
 * It carries that grant's amounts, flags and workflow dates, plus three lists of per-person detail
 * rows for sales, implementation and service. Every property is a get/set pair over a private
 * field with no checks or derived values, so the object holds exactly what the caller or loader
 * assigns. Most scalar members are nullable, so a missing database value can stay null instead of
 * becoming zero.
 */
using System;
using System.Collections.Generic;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// Each child detail type has a PID property commented as the parent id. Nothing in this class
    /// fills it in, so whoever builds the lists must set PID to this record's ID.
    /// </summary>
    public class HRPerGrantEntity
    {
        #region Model
        /// <summary>
        /// Unlike the other keys, ID is a non-nullable long, so an unsaved record reads as 0 rather
        /// than null.
        /// </summary>
        private long _id;
        private long? _customerid;
        private string _customername;
        private long? _contractid;
        private string _contractname;
        /// <summary>
        /// ContractType and PerType are bare integers, and this class defines no meaning for their
        /// values.
        /// </summary>
        private Int32? _contracttype;
        /// <summary>
        /// Money and performance amounts use decimal? to keep exact values. Null means no value was
        /// loaded, which is not the same as 0.
        /// </summary>
        private decimal? _contractcost;
        private decimal? _paymentcost;
        private decimal? _costfee;
        private decimal? _salescost;
        private decimal? _basicpoint;
        private decimal? _basicservicepoint;
        /// <summary>
        /// Exposed through the property spelled ActuralBalance, so code or mappings that bind by
        /// property name must use that spelling.
        /// </summary>
        private decimal? _actualbalance;
        /// <summary>
        /// Expire, Balance, FirstPay and IsDelete are flags stored as byte?, so each holds 0 to 255
        /// or null rather than a bool.
        /// </summary>
        private byte? _expire;
        private DateTime? _signdate;
        private DateTime? _paymentdate;
        private string _shouldchargename;
        private long? _paymentid;
        private byte? _balance;
        private byte? _firstpay;
        private Int32? _pertype;
        private string _taskid;
        private DateTime? _createat;
        private DateTime? _finishedat;
        /// <summary>
        /// State is free text, and no set of allowed values is enforced.
        /// </summary>
        private string _state;
        private byte? _isdelete;
        private long? _createuserid;
        private string _createusername;
        private DateTime? _createtime;
        private long? _updateuserid;
        private string _updateusername;
        private DateTime? _updatetime;
        /// <summary>
        /// The three lists start as null because no constructor or initializer creates them. Code
        /// that loops over sales, impls or services must check for null or assign a list first.
        /// </summary>
        private List<HRPerGrantSalesEntity> _HRPerGrantSales;
        private List<HRPerGrantImplEntity> _HRPerGrantImpls;
        private List<HRPerGrantServiceEntity> _HRPerGrantServices;
        public long ID
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 客户主键
        /// </summary>
        public long? CustomerID
        {
            set { _customerid = value; }
            get { return _customerid; }
        }
        /// <summary>
        /// 客户名
        /// </summary>
        public string CustomerName
        {
            set { _customername = value; }
            get { return _customername; }
        }
        /// <summary>
        /// 合同主键
        /// </summary>
        public long? ContractID
        {
            set { _contractid = value; }
            get { return _contractid; }
        }
        /// <summary>
        /// 合同名
        /// </summary>
        public string ContractName
        {
            set { _contractname = value; }
            get { return _contractname; }
        }
        /// <summary>
        /// 合同类型
        /// </summary>
        public Int32? ContractType
        {
            set { _contracttype = value; }
            get { return _contracttype; }
        }
        /// <summary>
        /// 合同金额
        /// </summary>
        public decimal? ContractCost
        {
            set { _contractcost = value; }
            get { return _contractcost; }
        }
        /// <summary>
        /// 回款金额
        /// </summary>
        public decimal? PaymentCost
        {
            set { _paymentcost = value; }
            get { return _paymentcost; }
        }
        /// <summary>
        /// 费用
        /// </summary>
        public decimal? CostFee
        {
            set { _costfee = value; }
            get { return _costfee; }
        }
        /// <summary>
        /// 销售合计
        /// </summary>
        public decimal? SalesCost
        {
            set { _salescost = value; }
            get { return _salescost; }
        }
        /// <summary>
        /// 基础销售绩效
        /// </summary>
        public decimal? BasicPoint
        {
            set { _basicpoint = value; }
            get { return _basicpoint; }
        }
        /// <summary>
        /// 基础服务绩效
        /// </summary>
        public decimal? BasicServicePoint
        {
            set { _basicservicepoint = value; }
            get { return _basicservicepoint; }
        }
        /// <summary>
        /// 实际发放结余绩效余额
        /// </summary>
        public decimal? ActuralBalance
        {
            set { _actualbalance = value; }
            get { return _actualbalance; }
        }
        /// <summary>
        /// 是否失效
        /// </summary>
        public byte? Expire
        {
            set { _expire = value; }
            get { return _expire; }
        }
        /// <summary>
        /// 签约日
        /// </summary>
        public DateTime? SignDate
        {
            set { _signdate = value; }
            get { return _signdate; }
        }
        /// <summary>
        /// 回款日
        /// </summary>
        public DateTime? PayMentDate
        {
            set { _paymentdate = value; }
            get { return _paymentdate; }
        }
        /// <summary>
        /// 回款名
        /// </summary>
        public string ShouldChargeName
        {
            set { _shouldchargename = value; }
            get { return _shouldchargename; }
        }
        /// <summary>
        /// 回款主键
        /// </summary>
        public long? PaymentID
        {
            set { _paymentid = value; }
            get { return _paymentid; }
        }
        /// <summary>
        /// 是否尾款
        /// </summary>
        public byte? Balance
        {
            set { _balance = value; }
            get { return _balance; }
        }
        /// <summary>
        /// 是否首款
        /// </summary>
        public byte? FirstPay
        {
            set { _firstpay = value; }
            get { return _firstpay; }
        }
        /// <summary>
        /// 绩效类型
        /// </summary>
        public Int32? PerType
        {
            set { _pertype = value; }
            get { return _pertype; }
        }
        /// <summary>
        /// 流程ID
        /// </summary>
        public string TaskID
        {
            set { _taskid = value; }
            get { return _taskid; }
        }
        /// <summary>
        /// 发起日
        /// </summary>
        public DateTime? CreateAt
        {
            set { _createat = value; }
            get { return _createat; }
        }
        /// <summary>
        /// 完成日
        /// </summary>
        public DateTime? FinishedAt
        {
            set { _finishedat = value; }
            get { return _finishedat; }
        }
        /// <summary>
        /// 薪资状态
        /// </summary>
        public string State
        {
            set { _state = value; }
            get { return _state; }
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
        /// CreateUserName and UpdateUserName sit beside the user IDs, but nothing ties a name to
        /// its ID, so both must be set together to stay consistent.
        /// </summary>
        public string CreateUserName
        {
            set { _createusername = value; }
            get { return _createusername; }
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
        public string UpdateUserName
        {
            set { _updateusername = value; }
            get { return _updateusername; }
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdateTime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
        /// <summary>
        /// 绩效明细-销售
        /// </summary>
        public List<HRPerGrantSalesEntity> sales
        {
            get { return _HRPerGrantSales; }
            // The setter keeps the caller's list reference, so later changes to that list show
            // through this property; the same holds for impls and services.
            set { _HRPerGrantSales = value; }
        }
        /// <summary>
        /// 绩效明细-实施
        /// </summary>
        public List<HRPerGrantImplEntity> impls
        {
            get { return _HRPerGrantImpls; }
            set { _HRPerGrantImpls = value; }
        }
        /// <summary>
        /// 绩效明细-服务
        /// </summary>
        public List<HRPerGrantServiceEntity> services
        {
            get { return _HRPerGrantServices; }
            set { _HRPerGrantServices = value; }
        }
        #endregion Model

    }
}
