/*
 * Holds one named, orderable record with enable and delete flags and audit IDs alongside matching
 * display names. It also has two child lists: CmList of HRPerIndicatorCommissionEntity rows and
 * GtList of HRPerIndicatorGrantEntity rows. As in the commission class, every property is a plain
 * pass-through to a private field, with no validation or computed values. The child lists start as
 * null and are never created or filled here, so a caller must assign a list before adding items.
 * This class does not maintain the link from a parent to its commission rows through their PID.
 */
using System;
using System.Collections.Generic;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// HRPerIndicatorEntity 数据实体类。
    /// </summary>
    public class HRPerIndicatorEntity
    {
        #region Member Variables

        private Int64? m_id;
        private string m_name;
        /// <summary>
        /// Nullable and not checked for uniqueness, so several records may share an order number or
        /// have none.
        /// </summary>
        private Int32? m_orderNo;
        /// <summary>
        /// Like IsDelete, a nullable Byte that accepts null or any byte value, with no meaning
        /// attached to specific values here.
        /// </summary>
        private Byte? m_enable;
        private string m_remarks;
        private Byte? m_isDelete;
        private Int64? m_createUserID;
        /// <summary>
        /// Set independently of m_createUserID, so nothing keeps the name in step with the ID. The
        /// same holds for m_updateUserName and m_updateUserID.
        /// </summary>
        private string m_createUserName;
        private DateTime? m_createTime;
        private Int64? m_updateUserID;
        private string m_updateUserName;
        private DateTime? m_updateTime;
        /// <summary>
        /// Both lists default to null because no constructor or initializer creates them.
        /// </summary>
        private List<HRPerIndicatorCommissionEntity> m_cmList;
        private List<HRPerIndicatorGrantEntity> m_gtList;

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
        /// 名称。
        /// </summary>
        public String Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// 排序号。
        /// </summary>
        public Int32? OrderNo
        {
            get
            {
                return m_orderNo;
            }
            set
            {
                m_orderNo = value;
            }
        }

        /// <summary>
        /// 有效性。
        /// </summary>
        public Byte? Enable
        {
            get
            {
                return m_enable;
            }
            set
            {
                m_enable = value;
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
        /// 创建人。
        /// </summary>
        public String CreateUserName
        {
            get
            {
                return m_createUserName;
            }
            set
            {
                m_createUserName = value;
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
        /// 最后修改人。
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
        /// 最后修改人。
        /// </summary>
        public String UpdateUserName
        {
            get
            {
                return m_updateUserName;
            }
            set
            {
                m_updateUserName = value;
            }
        }

        /// <summary>
        /// 最后修改时间。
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

        /// <summary>
        /// The getter returns the stored List reference itself, not a copy, so adding to or
        /// removing from the returned list changes this entity's contents directly. Assigning null
        /// discards the list.
        /// </summary>
        public List<HRPerIndicatorCommissionEntity> CmList
        {
            get
            {
                return m_cmList;
            }
            set
            {
                m_cmList = value;
            }
        }

        /// <summary>
        /// Behaves the same way as CmList: the getter returns the shared reference, and the list
        /// stays null until assigned.
        /// </summary>
        public List<HRPerIndicatorGrantEntity> GtList
        {
            get
            {
                return m_gtList;
            }
            set
            {
                m_gtList = value;
            }
        }

    }
}
