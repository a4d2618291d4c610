/*
 * Keeps the department/post fixed-headcount workflow records in HR_BPM_DepPostFixNumber, keyed by
 * TaskCode. AddBPMDepPostFixedNumber looks the TaskCode up, then builds an UPDATE or an INSERT
 * from the entity's public properties by reflection, and logs the SQL through SystemEHRLog before
 * running it. UpdateBPMDepPostFixedNumberActionCode rewrites only TaskStatus.
 */
using System;
using System.Data;
using COSystemLib.Base;
using COSystemLib;
using System.Reflection;
using HumanResourceLib.HumanInfo.BPM.Entity;

namespace HumanResourceLib.HumanInfo.BPM.DAL
{
    /// <summary>
    /// 人事设置与BPM流程的交互
    /// </summary>
    public class BPMHRSettingInfo
    {
        #region 部门/职位定岗人数卡
        /// <summary>
        /// 获取部门/职位定岗人数卡
        /// </summary>
        public DataTable GetBPMDepPostFixedNumber(string con)
        {
            DataTable dt = new DataTable();
            // con is appended directly after "IsDel=0 ", so it must start with a connector such as
            // "And ...". An empty string returns all undeleted rows.
            string sqlStr = "Select * From HR_BPM_DepPostFixNumber(nolock) Where IsDel=0 ";
            if (con != "")
            {
                sqlStr += con;
            }
            DataSource.Query(sqlStr, null, dt);
            return dt;
        }

        public ReturnCode AddBPMDepPostFixedNumber(long UserID, DepPostFixNumberE FixNumberE)
        {
            // Any undeleted row with this TaskCode sends the call down the UPDATE branch; if there
            // is none, it goes to the INSERT branch.
            string sqlStr = "Select 1 From HR_BPM_DepPostFixNumber(nolock) Where IsDel=0 And TaskCode = '" + EscapeSql(FixNumberE.TaskCode) + "'";
            DataTable dt = new DataTable();
            DataSource.Query(sqlStr, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                sqlStr = "Update HR_BPM_DepPostFixNumber Set ";
                Type t = FixNumberE.GetType();
                PropertyInfo[] info = t.GetProperties();
                // Each kept property is written to the column of the same name, except ActionCode,
                // which is stored as TaskStatus. Null values, empty text and DateTime values that
                // PublicFuction.CDateToEmpty reduces to an empty string are left out, so those
                // columns keep their stored values.
                foreach (PropertyInfo pi in info)
                {
                    string strName = pi.Name;
                    object objValue = pi.GetValue(FixNumberE, null);
                    if (objValue == null)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(objValue.ToString()))
                    {
                        continue;
                    }
                    if ((pi.PropertyType.Name == typeof(DateTime).Name) && PublicFuction.CDateToEmpty(objValue.ToString()) == "")
                    {
                        continue;
                    }
                    switch (strName)
                    {
                        case "ActionCode":
                            strName = "TaskStatus";
                            break;
                    }
                    
                    sqlStr += strName + "='" + EscapeSql(objValue) + "',";
                }
                // Each kept property leaves a trailing comma, which this audit pair closes.
                // Example: TaskCode T1, ActionCode 2 and UserID 5 give "Set
                // TaskCode='T1',TaskStatus='2', UpdateUserID = 5,UpdateTime='…'", with the time in
                // the current culture's default format.
                sqlStr += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";
                sqlStr += " Where IsDel=0 And TaskCode='" + EscapeSql(FixNumberE.TaskCode) + "'";
                new SystemEHRLog().addByBPM(sqlStr, "10087002", FixNumberE.DepartmentID, "Sql", "");
                ReturnCode rcu = DataSource.Execute(sqlStr, null);
                return rcu;
            }
            else
            {
                sqlStr = "Insert Into HR_BPM_DepPostFixNumber (";
                Type t = FixNumberE.GetType();
                PropertyInfo[] info = t.GetProperties();
                string sqlFiled = string.Empty;
                string sqlValue = string.Empty;
                foreach (PropertyInfo pi in info)
                {
                    string strName = pi.Name;
                    object objValue = pi.GetValue(FixNumberE, null);
                    if (objValue == null)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(objValue.ToString()))
                    {
                        continue;
                    }
                    if ((pi.PropertyType.Name == typeof(DateTime).Name) && PublicFuction.CDateToEmpty(objValue.ToString()) == "")
                    {
                        continue;
                    }
                    switch (strName)
                    {
                        case "ActionCode":
                            strName = "TaskStatus";
                            break;
                    }
                    sqlFiled += strName + ",";
                    sqlValue += "'" + EscapeSql(objValue) + "',";
                }
                // sqlFiled and sqlValue both end with a comma, so appending the creator columns
                // and their values completes the two lists in matching order.
                sqlStr += sqlFiled + "CreateUserID,CreateTime)";
                sqlStr += " Values(" + sqlValue + UserID + ",'" + DateTime.Now + "')";
                new SystemEHRLog().addByBPM(sqlStr, "10087002", FixNumberE.DepartmentID, "Sql", "");
                ReturnCode rcu = DataSource.Execute(sqlStr, null);
                return rcu;
            }
        }
        /// <summary>
        /// 更新对应流程实例的部门职位定岗人数卡状态
        /// </summary>
        /// <param name="TaskCode"></param>
        /// <param name="ActionCode"></param>
        public void UpdateBPMDepPostFixedNumberActionCode(string TaskCode, int ActionCode)
        {
            string strSql = "update HR_BPM_DepPostFixNumber Set ";
            strSql += " TaskStatus = '" + ActionCode + "' ";
            // The NOT EXISTS guard matters only when ActionCode is 0. In that case nothing changes
            // if any row with this TaskCode, deleted or not, already has TaskStatus -1. For other
            // values, 0 = ActionCode is false and the update goes ahead.
            strSql += " Where IsDel=0 And TaskCode= '" + EscapeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_DepPostFixNumber(nolock) Where TaskCode= '" + EscapeSql(TaskCode) + "' And TaskStatus =-1 And 0 = "+ActionCode+") ";
            DataSource.Execute(strSql, null);
        }

        #endregion

        private static string EscapeSql(object value)
        {
            // Null gives an empty string; otherwise each single quote is doubled, so it's becomes
            // it''s inside a quoted literal.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
