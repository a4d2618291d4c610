/*
 * Reads dispute records from HR_DisputeInfo into a DataTable. Left joins add the registering
 * user's name and the display names of the dispute type and result status. The display names come
 * from System_ParamValue rows, each filtered by its own parameter type id. BusinessBase is given
 * the table name, and Query builds the SQL text and fills a new table through DataSource.
 */
using System;
using COSystemLib;
using System.Data;

namespace HumanResourceLib.HumanInfo
{
    public class DisputeInfo : BusinessBase
    {
        public DisputeInfo() : base("HR_DisputeInfo")
        { }

        public DataTable Query(String Condition)
        {
            #region SQL语句
            String SqlStr = @" SELECT A.*,D.UserName AS CreateUserName,P.ParamValueName AS DisputeTypeName,
 P1.ParamValueName AS ResultStatusName 
 FROM HR_DisputeInfo A WITH(NOLOCK) ";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            SqlStr += " LEFT JOIN System_ParamValue P WITH(NOLOCK) ON A.DisputeType = P.ParamValue and P.ParamTypeID='1040051461' \n";
            SqlStr += " LEFT JOIN System_ParamValue P1 WITH(NOLOCK) ON A.ResultStatus = P1.ParamValue and P1.ParamTypeID='1040051459' \n";
            SqlStr += " WHERE 1=1 ";
            // Condition is placed verbatim after "WHERE 1=1", so a non-empty value must start with
            // a connector such as " AND ...". A null Condition passes this check but adds nothing
            // to the string.
            if (Condition != "")
            {
                SqlStr += Condition;
            }
            #endregion

            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }
    }
}
