/*
 * Reads HR_MedicalTreatmentInfo with the registrar's name and the display names of the medical
 * type and result status from System_ParamValue; the caller's condition follows WHERE 1=1.
 */
using COSystemLib;
using COSystemLib.Base;
using System.Data;
namespace HumanResourceLib.HumanInfo
{
    public class MedicalTreatmentInfo : BusinessBase
    {
        public MedicalTreatmentInfo() : base("HR_MedicalTreatmentInfo") { }

        public DataTable Query(string Condition)
        {
            string SqlStr = @" SELECT A.*,D.UserName AS CreateUserName,P.ParamValueName AS MedicalTypeName,
 P1.ParamValueName AS ResultStatusName 
 FROM HR_MedicalTreatmentInfo A WITH(NOLOCK) ";
            SqlStr += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            SqlStr += " LEFT JOIN System_ParamValue P WITH(NOLOCK) ON A.MedicalType = P.ParamValue and P.ParamTypeID='1040051463' \n";
            SqlStr += " LEFT JOIN System_ParamValue P1 WITH(NOLOCK) ON A.ResultStatus = P1.ParamValue and P1.ParamTypeID='1040051459' \n";
            SqlStr += " WHERE 1=1 ";
            // A null Condition also passes this test, and appending null adds nothing, so null and
            // empty both return all rows.
            if (Condition != "")
            {
                SqlStr += Condition;
            }
            DataTable RetTable = new DataTable();
            DataSource.Query(SqlStr, null, RetTable);
            return RetTable;
        }  
    }
}
