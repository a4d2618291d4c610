/*
 * Holds one row of percentage-cap settings: a contract type, a YearStart/YearEnd pair of
 * whole-number bounds and an upper percentage, plus a parent reference and audit fields. It is a
 * mutable object with no logic. Each public property only reads or writes its private backing
 * field, so nothing is validated, defaulted or computed here. Every value-type member is nullable,
 * so an unset value reads as null rather than 0. HRPerIndicatorEntity collects instances of this
 * class in its CmList.
 */
using System;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// HRPerIndicatorCommissionEntity 数据实体类。
    /// </summary>
    public class HRPerIndicatorCommissionEntity
    {
        #region Member Variables

        /// <summary>
        /// Reads null until a value is assigned, so a freshly constructed instance has no ID.
        /// </summary>
        private Int64? m_id;
        /// <summary>
        /// Holds the parent reference. This class never compares it with any ID, so keeping it
        /// consistent is up to whoever sets it.
        /// </summary>
        private Int64? m_pid;
        private Int32? m_contractType;
        /// <summary>
        /// Nothing enforces YearStart &lt;= YearEnd or non-negative bounds. A pair such as 5 and 3
        /// is stored exactly as given, and this class does not define whether the bounds are
        /// inclusive.
        /// </summary>
        private Int32? m_yearStart;
        private Int32? m_yearEnd;
        /// <summary>
        /// Decimal keeps the percentage exact, without binary floating-point rounding. No range is
        /// enforced, so 15.5 and 1550 are both accepted unchanged.
        /// </summary>
        private Decimal? m_upperPercent;
        private String m_remarks;
        /// <summary>
        /// A nullable Byte rather than a bool, so it accepts null or any value from 0 to 255. This
        /// class gives no meaning to particular values.
        /// </summary>
        private Byte? m_isDelete;
        private Int64? m_createUserID;
        private DateTime? m_createTime;
        private Int64? m_updateUserID;
        private DateTime? m_updateTime;

        #endregion

        /// <summary>
        /// 编号。
        /// </summary>
        public Int64? ID
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// 上级ID。
        /// </summary>
        public Int64? PID
        {
            get
            {
                return m_pid;
            }
            set
            {
                m_pid = value;
            }
        }

        /// <summary>
        /// 合同类型。
        /// </summary>
        public Int32? ContractType
        {
            get
            {
                return m_contractType;
            }
            set
            {
                m_contractType = value;
            }
        }

        /// <summary>
        /// 工龄开始。
        /// </summary>
        public Int32? YearStart
        {
            get
            {
                return m_yearStart;
            }
            set
            {
                m_yearStart = value;
            }
        }

        /// <summary>
        /// 工龄结束。
        /// </summary>
        public Int32? YearEnd
        {
            get
            {
                return m_yearEnd;
            }
            set
            {
                m_yearEnd = value;
            }
        }

        /// <summary>
        /// 百分比上限。
        /// </summary>
        public Decimal? UpperPercent
        {
            get
            {
                return m_upperPercent;
            }
            // Assigns directly with no range check, so a negative or oversized percentage is kept
            // as is.
            set
            {
                m_upperPercent = value;
            }
        }

        /// <summary>
        /// 备注。
        /// </summary>
        public String Remarks
        {
            get
            {
                return m_remarks;
            }
            set
            {
                m_remarks = value;
            }
        }

        /// <summary>
        /// 已删除。
        /// </summary>
        public Byte? IsDelete
        {
            get
            {
                return m_isDelete;
            }
            set
            {
                m_isDelete = value;
            }
        }

        /// <summary>
        /// 创建人。
        /// </summary>
        public Int64? CreateUserID
        {
            get
            {
                return m_createUserID;
            }
            set
            {
                m_createUserID = value;
            }
        }

        /// <summary>
        /// 创建时间。
        /// </summary>
        public DateTime? CreateTime
        {
            get
            {
                return m_createTime;
            }
            set
            {
                m_createTime = value;
            }
        }

        /// <summary>
        /// 修改人。
        /// </summary>
        public Int64? UpdateUserID
        {
            get
            {
                return m_updateUserID;
            }
            set
            {
                m_updateUserID = value;
            }
        }

        /// <summary>
        /// 修改时间。
        /// </summary>
        public DateTime? UpdateTime
        {
            get
            {
                return m_updateTime;
            }
            set
            {
                m_updateTime = value;
            }
        }
    }
}
