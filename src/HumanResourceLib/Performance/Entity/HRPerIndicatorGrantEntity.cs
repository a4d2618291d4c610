/*
 * Holds one row of HR_Per_Indicator_Grant as plain get/set properties over private fields, with no
 * validation, defaults or change tracking, so any value set is kept as given.
 */
using System;

namespace HumanResourceLib.Performance.Entity
{
    /// <summary>
    /// HRPerIndicatorGrantEntity 数据实体类（绩效指标的发放设置，表 HR_Per_Indicator_Grant）。
    /// </summary>
    public class HRPerIndicatorGrantEntity
    {
        #region Member Variables

        /// <summary>
        /// The numeric fields are nullable, so a missing value stays null rather than turning into
        /// 0; callers must check HasValue before using ID, DepartmentID or UserID in arithmetic or
        /// as keys.
        /// </summary>
        private Int64? m_id;
        /// <summary>
        /// Both formulas are kept as raw text; nothing here parses or checks them.
        /// </summary>
        private String m_monthFormula;
        private String m_yearFormula;
        private Int64? m_departmentID;
        private String m_departmentName;
        private Int64? m_userID;
        private String m_userName;
        private String m_remarks;
        /// <summary>
        /// Null here differs from 0, so code that treats IsDelete as a flag must decide what a null
        /// value means.
        /// </summary>
        private Byte? m_isDelete;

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
        /// 月度公式。
        /// </summary>
        public String MonthFormula
        {
            get
            {
                return m_monthFormula;
            }
            set
            {
                m_monthFormula = value;
            }
        }

        /// <summary>
        /// 年度公式。
        /// </summary>
        public String YearFormula
        {
            get
            {
                return m_yearFormula;
            }
            set
            {
                m_yearFormula = value;
            }
        }

        /// <summary>
        /// 部门ID。
        /// </summary>
        public Int64? DepartmentID
        {
            get
            {
                return m_departmentID;
            }
            set
            {
                m_departmentID = value;
            }
        }

        /// <summary>
        /// 部门名称。
        /// </summary>
        public String DepartmentName
        {
            get
            {
                return m_departmentName;
            }
            set
            {
                m_departmentName = value;
            }
        }

        /// <summary>
        /// 员工ID。
        /// </summary>
        public Int64? UserID
        {
            get
            {
                return m_userID;
            }
            set
            {
                m_userID = value;
            }
        }

        /// <summary>
        /// 员工姓名。
        /// </summary>
        public String UserName
        {
            get
            {
                return m_userName;
            }
            set
            {
                m_userName = value;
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
    }
}
