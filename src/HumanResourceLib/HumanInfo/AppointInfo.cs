/*
 * Reads appointment records from HR_AppointInfo, adding the registering user's name, the
 * department name and a post name looked up in System_ParamValue; the caller supplies the filter.
 */
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 人员任命书管理 
    /// </summary>

    public class AppointInfo : BusinessBase
    {
        public AppointInfo()
            : base("HR_AppointInfo")
        { }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public System.Data.DataTable Query(string Condition)
        {
            // All joins are LEFT JOINs, so an appointment with no matching user, department or
            // parameter row is still returned, with those columns NULL. WHERE 1=1 lets a caller's
            // condition start with AND.
            string strSql = @" SELECT A.*,D.UserName AS CreateUserName,E.DepartmentName,f.ParamValueName PostName
                               FROM dbo.HR_AppointInfo A WITH(NOLOCK) 
                               LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID 
                               LEFT JOIN dbo.System_Department E WITH(NOLOCK) ON A.DepartmentID = E.DepartmentID
                               LEFT JOIN System_ParamValue F WITH(NOLOCK) ON A.Business = F.ParamValue AND F.ParamTypeID='10400501' 
                               WHERE 1=1";
            // Condition is appended verbatim, so it must begin with a connector such as " AND ".
            // An empty string skips this step, and a null adds nothing to the string.
            if (Condition != "")
            {
                strSql += Condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }


    }
}
