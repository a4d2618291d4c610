/*
 * Holds a flat, mutable record: identification and audit values, the employee, and for each
 * organisational attribute (department, post, business, grade level, business level, salary level,
 * supervisor) a paired ID and name. Each property reads or writes its private backing field with
 * no validation, so an ID and its matching name stay consistent only if whoever sets them keeps
 * them so. The empty constructor leaves every field at its type default, and UserHashtable carries
 * any further values as untyped entries.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Web.Caching;

using COSystemLib;
namespace HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo
{
    /// <summary>
    /// BPMUserTransferE 的摘要说明。
    /// </summary>
    public class BPMUserTransferE
    {
        /// <summary>
        /// BPMType through CreateTime, UserID and UserName repeat the same members of ClockInE and
        /// BPMUserZhuanZhengE; with no shared base type, code that handles all three must address
        /// each class separately.
        /// </summary>
        private string BPMType_;
        private string BPMBusinessCode_;
        private string TaskCode_;
        private string InstanceID_;
        private int ActionCode_;
        private string CreateUserID_;
        private DateTime CreateTime_;
        /// <summary>
        /// UserID is a long, while CreateUserID and SupervisorUserID are strings, so comparing
        /// these ids needs an explicit conversion; an unset UserID reads 0.
        /// </summary>
        private long UserID_;
        private string UserName_;
        private string ChangeKindID_;
        /// <summary>
        /// ChangeDate is a DateTime and reads DateTime.MinValue if never set, whereas
        /// SalaryForceDate below is a plain string that is never parsed here.
        /// </summary>
        private DateTime ChangeDate_;
        private string DepartmentID_;
        private string DepartmentName_;
        private string PostID_;
        private string PostName_;
        private string BusinessID_;
        private string BusinessName_;
        /// <summary>
        /// GradeLevel, BusinessLevel and SalaryLevel each keep an ID and a name as separate
        /// strings; setting one never updates the other.
        /// </summary>
        private string GradeLevelID_;
        private string GradeLevelName_;
        private string BusinessLevelID_;
        private string BusinessLevelName_;
        private string SalaryLevelID_;
        private string SalaryLevelName_;
        private string SupervisorUserID_;
        private string SupervisorName_;
        private string FinanceCompany_;
        private string Remark_;
        /// <summary>
        /// IsVerify is an int rather than a bool, so any integer is stored as given and 0 is both
        /// the default and a settable value.
        /// </summary>
        private int IsVerify_;
        private string SalaryForceDate_;
        /// <summary>
        /// SalaryBaseStr and SalaryBaseList are stored verbatim; no structure inside them is
        /// checked or split by this class.
        /// </summary>
        private string SalaryBaseStr_;
        private string SalaryBaseList_;

        /// <summary>
        /// A Hashtable holds object keys and values, so readers must cast what they take out, and a
        /// missing key returns null rather than throwing; the setter stores the caller's instance,
        /// so both sides see the same table.
        /// </summary>
        private Hashtable UserHashtable_;
        public BPMUserTransferE()
        {
        }
        public string BPMType
        {
            set { BPMType_ = value; }
            get { return BPMType_; }
        }
        public string BPMBusinessCode
        {
            set { BPMBusinessCode_ = value; }
            get { return BPMBusinessCode_; }
        }
        public string TaskCode
        {
            set { TaskCode_ = value; }
            get { return TaskCode_; }
        }
        public string InstanceID
        {
            set { InstanceID_ = value; }
            get { return InstanceID_; }
        }
        public int ActionCode
        {
            set { ActionCode_ = value; }
            get { return ActionCode_; }
        }
        public string CreateUserID
        {
            set { CreateUserID_ = value; }
            get { return CreateUserID_; }
        }
        public DateTime CreateTime
        {
            set { CreateTime_ = value; }
            get { return CreateTime_; }
        }
        public long UserID
        {
            set { UserID_ = value; }
            get { return UserID_; }
        }
        public string UserName
        {
            set { UserName_ = value; }
            get { return UserName_; }
        }
        public string ChangeKindID
        {
            set { ChangeKindID_ = value; }
            get { return ChangeKindID_; }
        }
        public DateTime ChangeDate
        {
            set { ChangeDate_ = value; }
            get { return ChangeDate_; }
        }
        public string DepartmentID
        {
            set { DepartmentID_ = value; }
            get { return DepartmentID_; }
        }
        public string DepartmentName
        {
            set { DepartmentName_ = value; }
            get { return DepartmentName_; }
        }
        public string PostID
        {
            set { PostID_ = value; }
            get { return PostID_; }
        }
        public string PostName
        {
            set { PostName_ = value; }
            get { return PostName_; }
        }
        public string BusinessID
        {
            set { BusinessID_ = value; }
            get { return BusinessID_; }
        }
        public string BusinessName
        {
            set { BusinessName_ = value; }
            get { return BusinessName_; }
        }
        public string GradeLevelID
        {
            set { GradeLevelID_ = value; }
            get { return GradeLevelID_; }
        }
        public string GradeLevelName
        {
            set { GradeLevelName_ = value; }
            get { return GradeLevelName_; }
        }
        public string BusinessLevelID
        {
            set { BusinessLevelID_ = value; }
            get { return BusinessLevelID_; }
        }
        public string BusinessLevelName
        {
            set { BusinessLevelName_ = value; }
            get { return BusinessLevelName_; }
        }
        public string SalaryLevelID
        {
            set { SalaryLevelID_ = value; }
            get { return SalaryLevelID_; }
        }
        public string SalaryLevelName
        {
            set { SalaryLevelName_ = value; }
            get { return SalaryLevelName_; }
        }
        public string SupervisorUserID
        {
            set { SupervisorUserID_ = value; }
            get { return SupervisorUserID_; }
        }
        public string SupervisorName
        {
            set { SupervisorName_ = value; }
            get { return SupervisorName_; }
        }

        public string FinanceCompany
        {
            set { FinanceCompany_ = value; }
            get { return FinanceCompany_; }
        }
        public string Remark
        {
            set { Remark_ = value; }
            get { return Remark_; }
        }
        public int IsVerify
        {
            set { IsVerify_ = value; }
            get { return IsVerify_; }
        }
        public string SalaryForceDate
        {
            set { SalaryForceDate_ = value; }
            get { return SalaryForceDate_; }
        }
        public string SalaryBaseStr
        {
            set { SalaryBaseStr_ = value; }
            get { return SalaryBaseStr_; }
        }
        public string SalaryBaseList
        {
            set { SalaryBaseList_ = value; }
            get { return SalaryBaseList_; }
        }
        public Hashtable UserHashtable
        {
            set { UserHashtable_ = value; }
            get { return UserHashtable_; }
        }
    }
}
