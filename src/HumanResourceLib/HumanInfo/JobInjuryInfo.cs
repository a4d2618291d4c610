/*
 * Reads work-injury records from HR_JobInjuryInfo with the registering user's name and display
 * names for the insurance type and the result status. Each display name is looked up in
 * System_ParamValue under its own param type id. The base class is built with the table name, and
 * Query is the only method.
 */
using System.Data;
using COSystemLib.Ado;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;

namespace HumanResourceLib.HumanInfo
{
    public class JobInjuryInfo : COSystemLib.BusinessBase
    {
        public JobInjuryInfo()
            : base("HR_JobInjuryInfo")
        {
        }

        /// <summary>
        /// 根据条件查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string SelectString = @" SELECT A.*,D.UserName AS CreateUserName,P.ParamValueName AS InsuranceTypeName,
 P1.ParamValueName AS ResultStatusName 
 FROM HR_JobInjuryInfo A WITH(NOLOCK) ";
            SelectString += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            SelectString += " LEFT JOIN System_ParamValue P WITH(NOLOCK) ON A.InsuranceType = P.ParamValue and P.ParamTypeID='1040051458' \n";
            SelectString += " LEFT JOIN System_ParamValue P1 WITH(NOLOCK) ON A.ResultStatus = P1.ParamValue and P1.ParamTypeID='1040051459' \n";
            // Condition follows WHERE 1=1 and should start with AND. An empty string returns every
            // row, and a null passes the check and appends nothing.
            SelectString += " WHERE 1=1 ";
            if (Condition != "")
            {
                SelectString += Condition;
            }
            DataTable dataTable = new DataTable();
            DataSource.Query(SelectString, (ParameterList)null, dataTable);
            return dataTable;
        }

    }

}
