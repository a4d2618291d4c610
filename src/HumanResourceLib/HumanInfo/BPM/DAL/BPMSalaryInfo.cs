/*
 * Reads and writes salary workflow tables keyed by TaskCode: account checks in HR_BPM_SalaryCheck,
 * and batch actual-pay settings in HR_BPM_SalaryBaseSet with detail rows in
 * HR_BPM_SalaryBaseSetDetail. It also links HR_CompanyAccount rows back to their check record.
 * Each Add method queries the TaskCode first and logs its SQL through SystemEHRLog. Account checks
 * are then updated or inserted from the entity's properties. Batch settings are deleted and
 * re-inserted, and their details point at the new base row's identity.
 */
using System;
using COSystemLib;
using System.Data;
using HumanResourceLib.HumanInfo.BPM.Entity;
using COSystemLib.Base;
using System.Reflection;

namespace HumanResourceLib.HumanInfo.BPM.DAL
{
    public class BPMSalaryInfo
    {
        #region 个别账户统发
        /// <summary>
        /// 获取账户验证流程记录
        /// </summary>
        public DataTable GetBPMSalaryAction(string con)
        {
            DataTable dt = new DataTable();
            // con goes after "IsDel=0 " unchanged, so it must begin with a connector such as "AND
            // TaskStatus = -1". An empty string returns all undeleted rows.
            string sqlStr = "Select * From HR_BPM_SalaryCheck(nolock) Where IsDel=0 ";
            if (con != "")
            {
                sqlStr += con;
            }
            DataSource.Query(sqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// 添加或更新账户验证流程记录
        /// </summary>
        public ReturnCode AddBPMSalaryAction(long UserID,SalaryActionE CAIDE)
        {
            string sqlStr = "Select 1 From HR_BPM_SalaryCheck(nolock) Where IsDel=0 And TaskCode = '" + EscapeSql(CAIDE.TaskCode) + "'";
            DataTable dt = new DataTable();
            DataSource.Query(sqlStr, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                sqlStr = "Update HR_BPM_SalaryCheck Set ";
                Type t = CAIDE.GetType();
                PropertyInfo[] info = t.GetProperties();
                // Null values, empty text and DateTime values that PublicFuction.CDateToEmpty
                // reduces to an empty string are skipped, so those columns keep their stored
                // values. ActionCode is written to TaskStatus.
                foreach (PropertyInfo pi in info)
                {
                    string strName = pi.Name;
                    object objValue = pi.GetValue(CAIDE, null);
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
                        // The entity's own audit properties are skipped because UpdateUserID and
                        // UpdateTime are set below from UserID and DateTime.Now. Here continue
                        // moves on to the next property rather than just leaving the switch.
                        case "UpdateUserID": case "UpdateTime":
                            continue;
                    }
                    sqlStr += strName + "='" + EscapeSql(objValue) + "',";
                }
                // This pair closes the trailing comma left by the last kept property, so the SET
                // clause is valid even when no property was kept.
                sqlStr += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";
                sqlStr += " Where IsDel=0 And TaskCode='" + EscapeSql(CAIDE.TaskCode) + "'";
                new SystemEHRLog().addByBPM(sqlStr, "10087002", CAIDE.CAID, "Sql", "");
                ReturnCode rcu = DataSource.Execute(sqlStr, null);
                return rcu;
            }
            else
            {
                sqlStr = "Insert Into HR_BPM_SalaryCheck (";
                Type t = CAIDE.GetType();
                PropertyInfo[] info = t.GetProperties();
                string sqlFiled = string.Empty;
                string sqlValue = string.Empty;
                foreach (PropertyInfo pi in info)
                {
                    string strName = pi.Name;
                    object objValue = pi.GetValue(CAIDE, null);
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
                        // CreateUserID and CreateTime are dropped from the property list because
                        // they are appended once, after the trailing commas of sqlFiled and
                        // sqlValue, with UserID and the current time.
                        case "CreateUserID": case "CreateTime":
                            continue;
                    }
                    sqlFiled += strName + ",";
                    sqlValue += "'" + EscapeSql(objValue) + "',";
                }
                sqlStr += sqlFiled + "CreateUserID,CreateTime)";
                sqlStr += " Values(" + sqlValue + UserID + ",'" + DateTime.Now + "')";
                new SystemEHRLog().addByBPM(sqlStr, "10087002", CAIDE.CAID, "Sql", "");
                ReturnCode rcu = DataSource.Execute(sqlStr, null);
                return rcu;
            }
        }

        /// <summary>
        /// 根据流程实例删除或禁用已添加的账户验证记录
        /// </summary>
        public void UpdateBPMSalaryAccountCheckActionCode(string TaskCode, int ActionCode)
        {
            string strSql = "update HR_BPM_SalaryCheck Set ";
            strSql += " TaskStatus = '" + ActionCode + "' ";
            // With ActionCode 0, the NOT EXISTS guard blocks the update when any row of this
            // TaskCode, deleted or not, has TaskStatus -1. For any other ActionCode the guard is
            // true.
            strSql += " Where IsDel=0 And TaskCode= '" + EscapeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_SalaryCheck(nolock) Where TaskCode= '" + EscapeSql(TaskCode) + "' And TaskStatus =-1 And 0 = "+ActionCode+") ";
            DataSource.Execute(strSql, null);
        }
        #endregion

        #region 账户新增开启
        public void UpdateSalaryAccountTask(string TaskCode)
        {
            // Sets each company account's TaskID to the ID of the check row whose CAID equals the
            // account id. The WHERE on B.TaskCode drops accounts without such a row, so only
            // accounts in this task change.
            string strSql = "UPDATE A SET A.TaskID = B.ID FROM HR_CompanyAccount A LEFT JOIN HR_BPM_SalaryCheck B ON A.id = B.CAID WHERE B.TaskCode='" + EscapeSql(TaskCode) + "'";
            DataSource.Execute(strSql, null);
        }
        #endregion

        #region 批量设置实发工资设置

        /// <summary>
        /// 获取批量的实发工资设置基表流程信息
        /// </summary>
        /// <param name="con">condtion例：AND TaskStatus = -1</param>
        public DataTable GetBPMSalaryBase(string con)
        {
            DataTable dt = new DataTable();
            string sqlStr = "Select * From HR_BPM_SalaryBaseSet(nolock) Where IsDel=0 ";
            if (con != "")
            {
                sqlStr += con;
            }
            DataSource.Query(sqlStr, null, dt);
            return dt;
        }
        /// <summary>
        /// 添加批量的实发工资设置基表流程
        /// </summary>
        /// <param name="OpUserID">操作人编号</param>
        /// <param name="SBSE">流程的基表信息和业务信息</param>
        /// <returns></returns>
        public ReturnCode AddBPMSalaryBaseSet(long OpUserID, SalaryBaseSetE SBSE)
        {
            bool hasEntit = false;
            ReturnCode rcu = new ReturnCode();
            string strSql = "Select 1 From HR_BPM_SalaryBaseSet(nolock) Where IsDel=0 And TaskCode = '" + EscapeSql(SBSE.TaskCode) + "'";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            // A resubmitted TaskCode replaces its whole batch: the base row and all detail rows
            // with that code, deleted or not, are removed. hasEntit records this for the insert
            // below.
            if (dt != null && dt.Rows.Count > 0)
            {
                hasEntit = true;
                strSql = "Delete From HR_BPM_SalaryBaseSet Where TaskCode='" + EscapeSql(SBSE.TaskCode) + "';";
                strSql += "Delete From HR_BPM_SalaryBaseSetDetail Where TaskCode='" + EscapeSql(SBSE.TaskCode) + "'";
                DataSource.Query(strSql, null, dt);
                new SystemEHRLog().addByBPM(strSql, "10087004", SBSE.UserID.ToString(), "Sql", "");
                DataSource.Execute(strSql, null);
            }
            // A replacement base row gets TaskStatus -1 instead of SBSE.ActionCode, plus
            // UpdateUserID and UpdateTime; a first submission stores ActionCode and only
            // CreateUserID. Example: if T2 already exists and OpUserID is 9, the values start with
            // '-1' and end with 9,9,'<current time>'.
            strSql = "Insert Into HR_BPM_SalaryBaseSet (TaskStatus,BPMBusinessCode,BPMType,Remark,TaskCode,InstanceID,UserID,UserName,CreateUserID"
            + (hasEntit ? ",UpdateUserID,UpdateTime" : "") + ") values('" + (hasEntit ? -1 : SBSE.ActionCode) + "','" + EscapeSql(SBSE.BPMBusinessCode) + "','" + EscapeSql(SBSE.BPMType) + "','" + (string.IsNullOrEmpty(SBSE.Remark) ? "" : SBSE.Remark.Replace("'", "''")) + "','" + EscapeSql(SBSE.TaskCode) + "','" + EscapeSql(SBSE.InstanceID) + "','" + EscapeSql(SBSE.UserID) + "','" + EscapeSql(SBSE.UserName) + "'," + OpUserID + (hasEntit ? "," + OpUserID + ",'" + DateTime.Now + "'" : "") + ");";
            // @@identity returns the identity just generated by the insert in this batch. It is
            // read back as the first cell of dtInsert and used as BaseSetID for every detail row.
            strSql += "Select @@identity";
            DataTable dtInsert = new DataTable();
            DataSource.Query(strSql, null, dtInsert);
            new SystemEHRLog().addByBPM(strSql, "10087004", SBSE.UserID.ToString(), "Sql", "");
            string baseID = dtInsert.Rows[0][0].ToString();
            strSql = "";
            // Each detail becomes its own INSERT carrying the same TaskCode and OpUserID. All of
            // them are joined into one batch and executed once.
            foreach (UserWellArrE dr in SBSE.Detail)
            {
                strSql += "Insert Into HR_BPM_SalaryBaseSetDetail (BaseSetID,WellID,WellName,WellValue,TaskCode,CreateUserID) values('" + baseID + "','" + EscapeSql(dr.WellID) + "','" + EscapeSql(dr.WellName) + "','" + EscapeSql(dr.WellValue) + "','" + EscapeSql(SBSE.TaskCode) + "','" + OpUserID + "');";
            }
            new SystemEHRLog().addByBPM(strSql, "10087004", SBSE.UserID.ToString(), "Sql", "");
            // The returned ReturnCode comes from the detail batch only; the base-row insert ran
            // through Query and its outcome is not reflected here.
            rcu = DataSource.Execute(strSql, null);
            return rcu;
        }

        /// <summary>
        /// 删除流程单据或禁用流程单据
        /// </summary>
        /// <param name="TaskCode"></param>
        /// <param name="ActionCode"></param>
        public void UpdateBPMSalaryBaseSetActionCode(string TaskCode, int ActionCode)
        {
            string strSql = "update HR_BPM_SalaryBaseSet Set ";
            strSql += " TaskStatus = '" + ActionCode + "' ";
            // Unlike the other two status updates there is no NOT EXISTS guard here, so ActionCode
            // 0 also overwrites a TaskStatus of -1.
            strSql += " Where IsDel=0  And TaskCode= '" + EscapeSql(TaskCode) + "' ";
            DataSource.Execute(strSql, null);
        }

        #endregion

        private static string EscapeSql(object value)
        {
            // Same quoting rule as the settings class: null gives an empty string, and each single
            // quote is doubled for use inside a quoted SQL literal.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
    }
}
