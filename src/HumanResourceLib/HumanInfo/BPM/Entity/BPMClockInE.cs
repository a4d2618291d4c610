/*
 * Holds a header record plus per-user detail rows as plain mutable objects: ClockInE carries the
 * header values and a Detail array of ClockInDetailE. Each property only reads or writes its
 * private backing field, with no checks, conversion or copying. Because nothing else is shared or
 * ordered, callers may fill and read the properties in any order.
 */
using System;
using System.Data.SqlClient;
using System.Web.Caching;

using COSystemLib;
namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// ClockInE 的摘要说明。
    /// </summary>
    public class ClockInE
    {
        /// <summary>
        /// The first seven fields match those of BPMUserTransferE and BPMUserZhuanZhengE by name
        /// and type, but no base class links them, so a change here must be repeated in each.
        /// </summary>
        private string BPMType_;
        private string BPMBusinessCode_;
        private string TaskCode_;
        private string InstanceID_;
        private int ActionCode_;
        private string CreateUserID_;
        /// <summary>
        /// Left unset, CreateTime reads as DateTime.MinValue, and ActionCode, UserID and IsVerify
        /// read as 0, so an unset value cannot be told apart from an explicit zero.
        /// </summary>
        private DateTime CreateTime_;
        private string InType_;
        private long UserID_;
        private string UserName_;
        private string Remark_;
        private int IsVerify_;
        /// <summary>
        /// Detail starts as null, not as an empty array, so callers that iterate it must check for
        /// null first; the setter keeps the caller's array reference, so later edits to that array
        /// show through this object.
        /// </summary>
        private ClockInDetailE[] Detail_;
        public ClockInE()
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
        public string InType
        {
            set { InType_ = value; }
            get { return InType_; }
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
        public ClockInDetailE[] Detail
        {
            set { Detail_ = value; }
            get { return Detail_; }
        }
    }
    /// <summary>
    /// ClockInDetailE 的摘要说明。
    /// </summary>
    public class ClockInDetailE
    {
        private long UserID_;
        private string UserName_;
        /// <summary>
        /// FillDate is a string, so no date format is checked or parsed when it is set.
        /// </summary>
        private string FillDate_;
        private string Remark_;
        public ClockInDetailE()
        {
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
        public string FillDate
        {
            set { FillDate_ = value; }
            get { return FillDate_; }
        }
        public string Remark
        {
            set { Remark_ = value; }
            get { return Remark_; }
        }
    }
}
