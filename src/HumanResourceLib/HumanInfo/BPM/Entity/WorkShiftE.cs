/*
 * Holds a header record and its per-user detail rows as plain data. WorkShiftE carries the
 * request-level fields, the creator and the creation time, and it holds the rows in its Detail
 * array of WorkShiftDetailE. Each accessor only reads or writes its private backing field. There
 * is no validation, conversion or change notification, so the code that fills or reads these
 * objects must do any checking. The rows hold no link back to their header; only the Detail array
 * joins the two.
 */
using System;



namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    public class WorkShiftE
    {
        private string _BPMType;
        public string BPMType
        {
            get
            {
                return _BPMType;
            }
            set
            {
                _BPMType = value;
            }
        }

        private string _BPMBusinessCode;

        public string BPMBusinessCode
        {
            get
            {
                return _BPMBusinessCode;
            }
            set
            {
                _BPMBusinessCode = value;
            }
        }

        private string _TaskCode;

        public string TaskCode
        {
            get
            {
                return _TaskCode;
            }
            set
            {
                _TaskCode = value;
            }
        }

        private string _InstanceID;

        public string InstanceID
        {
            get
            {
                return _InstanceID;
            }
            set
            {
                _InstanceID = value;
            }
        }

        /// <summary>
        /// An unassigned value reads as 0, and any integer is accepted.
        /// </summary>
        private int _ActionCode;

        public int ActionCode
        {
            get
            {
                return _ActionCode;
            }
            set
            {
                _ActionCode = value;
            }
        }

        private string _CreateUserID;

        public string CreateUserID
        {
            get
            {
                return _CreateUserID;
            }
            set
            {
                _CreateUserID = value;
            }
        }

        private string _CreateUserAccount;

        public string CreateUserAccount
        {
            get
            {
                return _CreateUserAccount;
            }
            set
            {
                _CreateUserAccount = value;
            }
        }

        /// <summary>
        /// Because DateTime is a value type, an object whose creation time was never set reads
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _CreateTime;

        public DateTime CreateTime
        {
            get
            {
                return _CreateTime;
            }
            set
            {
                _CreateTime = value;
            }
        }
        private string _Remark;

        public string Remark
        {
            get
            {
                return _Remark;
            }
            set
            {
                _Remark = value;
            }
        }

        /// <summary>
        /// This is an int, not a bool, so any integer is stored as given. It reads 0 until
        /// assigned.
        /// </summary>
        private int _IsVerify;

        public int IsVerify
        {
            get
            {
                return _IsVerify;
            }
            set
            {
                _IsVerify = value;
            }
        }

        /// <summary>
        /// The setter keeps the caller's array reference, and the getter returns that same array.
        /// Changes made to its elements through either side show up here as well. It is null until
        /// assigned.
        /// </summary>
        private WorkShiftDetailE[] _Detail;

        public WorkShiftDetailE[] Detail
        {
            get
            {
                return _Detail;
            }
            set
            {
                _Detail = value;
            }
        }

    }


    /// <summary>
    /// One detail row: a user's identity, a change period and a pair of class IDs. It has its own
    /// Remark, separate from the header's.
    /// </summary>
    public class WorkShiftDetailE
    {
        private string _UserID;

        public string UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                _UserID = value;
            }
        }

        private string _UserName;

        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
            }
        }

        private string _Account;

        public string Account
        {
            get
            {
                return _Account;
            }
            set
            {
                _Account = value;
            }
        }

        /// <summary>
        /// Both period bounds are free-form strings. Nothing here parses them, checks their format
        /// or requires the begin value to come before the end value.
        /// </summary>
        private string _ChangeBeginDate;

        public string ChangeBeginDate
        {
            get
            {
                return _ChangeBeginDate;
            }
            set
            {
                _ChangeBeginDate = value;
            }
        }


        private string _ChangeEndDate;

        public string ChangeEndDate
        {
            get
            {
                return _ChangeEndDate;
            }
            set
            {
                _ChangeEndDate = value;
            }
        }

        private string _Number;

        public string Number
        {
            get
            {
                return _Number;
            }
            set
            {
                _Number = value;
            }
        }

        /// <summary>
        /// BeforeClassID and LastClassID are stored independently. Nothing here requires them to
        /// differ or to be set together.
        /// </summary>
        private string _BeforeClassID;

        public string BeforeClassID
        {
            get
            {
                return _BeforeClassID;
            }
            set
            {
                _BeforeClassID = value;
            }
        }

        private string _LastClassID;

        public string LastClassID
        {
            get
            {
                return _LastClassID;
            }
            set
            {
                _LastClassID = value;
            }
        }
        private string _Remark;

        public string Remark
        {
            get
            {
                return _Remark;
            }
            set
            {
                _Remark = value;
            }
        }
    }
}
