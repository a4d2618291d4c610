/*
 * Reads and writes HR_FixSalary salary-level change records. add, update and delete fill the base
 * Parameters and call submit. find runs its own joined select through DataSource, joining
 * System_ParamValue twice under the same param type id so that perLevel and nowLevel each get a
 * display name.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;


namespace HumanResourceLib.HumanInfo
{
    public class FixSalary : COSystemLib.BusinessBase
    {
        //当前系统所属表名
        public FixSalary()
            : base("HR_FixSalary")
        {
        }
        
        /// <summary>
        /// 获得Sql脚本查询返回的表集
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable find(String userId)
        {
            string selectString = " SELECT A.*,CONVERT(VARCHAR(10),A.FixSalaryDate,120) AS FixSalaryDateTime, \n" +
                                  "B.UserName AS UserName,C.paramValueName as preLevelName,d.paramValueName as nowLevelName FROM HR_FixSalary A WITH(NOLOCK) \n" +
                                  "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                  "left join system_paramValue c WITH(NOLOCK) on a.perLevel = c.paramValue and c.paramTypeId=27 \n" +
                                  "left join system_paramValue d WITH(NOLOCK) on a.nowLevel = d.paramValue and d.paramTypeId=27 \n";

            // A null or empty userId returns every record; otherwise quotes are doubled and the id
            // is matched as a literal.
            if (userId != null && !userId.Equals(""))
            {
                selectString += " WHERE A.userId = '" + userId.Replace("'", "''") + "'";
            }

            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, (ParameterList)null, dataTable);
            return dataTable;
        }


        public int add(String userID, String perLevel, String nowLevel, String fixSalaryDate, String operatorUserID, String remark)
        {
            Parameters.addParameter("@userID", userID);
            Parameters.addParameter("@perLevel", perLevel);
            Parameters.addParameter("@nowLevel", nowLevel);
            Parameters.addParameter("@fixSalaryDate", fixSalaryDate);
            Parameters.addParameter("@RegisterPerson", operatorUserID);
            // The registration time is the current time formatted by CDateToStr, and
            // operatorUserID is stored as RegisterPerson.
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(DateTime.Now));
            if(remark != null)
                Parameters.addParameter("@remark", remark);
            // The insert passes LoggerType.Ignore to the base submit, whereas delete and update
            // use the default overload.
            return base.submit(OperatorType.Insert, LoggerType.Ignore);
        }

        public int delete(long Id)
        {
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return ((BusinessBase)this).submit(OperatorType.Delete);
        }

        /// <summary>
        /// Only nowLevel, the date and the remark can change; the user and the previous level stay
        /// as inserted.
        /// </summary>
        public int update(String nowLevel, String fixSalaryDate, String remark, String Id)
        {
            Parameters.addParameter("@nowLevel", nowLevel);
            Parameters.addParameter("@fixSalaryDate", fixSalaryDate);
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            // Converting Id to long and back makes a non-numeric Id throw FormatException before
            // any SQL runs, so only digits reach the condition.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return ((BusinessBase)this).submit(OperatorType.Update);
        }
    }
}
