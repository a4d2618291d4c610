/*
 * Reads HR_WorkClass_OverRule rows through DataSource.Query, with Condition appended after "Where
 * 1=1", so it is expected to start with "And". Rows are ordered by OrderID, then ID.
 */
using System.Data;
using System.Data.SqlClient;
using COSystemLib;
using COSystemLib.Base;

namespace HumanResourceLib.WorkClass
{
    public class WorkClassRule
    {
        public WorkClassRule()
        {
        }

        public DataTable Query(string Condition)
        {
            string sqlStr = "Select A.* From HR_WorkClass_OverRule A WITH(NOLOCK) " + "\n" +
        " Where 1=1 " + "\n";
            sqlStr += Condition;
            sqlStr += " Order By A.OrderID,A.ID " + "\n";
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlStr, null, dtbl);
            return dtbl;
        }
    }
}
