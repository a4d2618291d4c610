/*
 * Keeps monthly per-department allocation numbers in HR_WorkClassAllocation.
 * QueryWorkClassAllocation reads the rows the current user may see, and Save upserts a packed
 * batch of department, month and number entries in one DataSource.Execute call. Both take the user
 * ID from Ado.SystemUsers, and the class holds no state.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using COSystemLib;
using Ado = COSystemLib.Ado;
using System.Collections;
using COSystemLib.Base;

namespace HumanResourceLib.WorkClass
{
    public class WorkClassAllocation : BusinessBase
    {
        public WorkClassAllocation()
            : base("HR_WorkClassAllocation")
        {
        }

        public DataTable QueryWorkClassAllocation(string Condition)
        {
            // Rows are limited to the departments that Get_UserDepartmentRightFather returns for
            // the current user, and a null DepartmentID is compared as 0. Condition is appended
            // after "Where 1=1", so it is expected to start with "And". An empty or null Condition
            // adds no filter.
            string sqlStr = "Select B.* From HR_WorkClassAllocation B WITH(NOLOCK) " + " \n";
            sqlStr += " Inner Join Get_UserDepartmentRightFather(" + Ado.SystemUsers.UserID + ") DR On IsNull(B.DepartmentID,0)=DR.DepartmentID " + "\n";
            sqlStr += " LEFT JOIN dbo.System_Department A WITH(NOLOCK)  ON A.DepartmentID=B.DepartmentID Where 1=1 " + "\n";
            if (Condition != "")
            {
                sqlStr += Condition;
            }
            sqlStr += " Order By B.ID " + "\n";

            DataTable dt = new DataTable();
            DataSource.Query(sqlStr, null, dt);
            return dt;
        }

        public ReturnCode Save(string SaveString, string Year)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder ExecString = new StringBuilder();
            ParameterList plist = new ParameterList();
            string UserID = Ado.SystemUsers.UserID.ToString();
            try
            {
                // Entries are split on U+03B6. Each non-blank entry is read through
                // PublicFunction.Str2HashTable, and Number defaults to 0 when it is absent.
                string[] SaveArray = SaveString.Split('\u03B6');
                for (int i = 0; i < SaveArray.Length; i++)
                {
                    string s = SaveArray[i];
                    if (s.Trim().Length > 0)
                    {
                        Hashtable SaveHash = PublicFunction.Str2HashTable(s);
                        string DepartmentID = SaveHash["DepartmentID"] != null ? PublicFuction.CNullToStr(SaveHash["DepartmentID"]) : "";
                        string Month = SaveHash["Month"] != null ? PublicFuction.CNullToStr(SaveHash["Month"]) : "";
                        decimal Number = SaveHash["Number"] != null ? PublicFuction.CNullToDec(SaveHash["Number"]) : 0;

                        // Entries lacking DepartmentID or Month are skipped. WorkMonth is the
                        // first of the month: Month "7" gives Year + "-7-01".
                        if (DepartmentID != "" && Month != "")
                        {
                            string month = Year + "-" + Month + "-01";
                            // The entry index keeps parameter names unique within the batch; for
                            // example, the third entry binds @DepartmentID2 and @WorkMonth2.
                            string depParam = "@DepartmentID" + i;
                            string monthParam = "@WorkMonth" + i;
                            plist.addParameter(depParam, SqlDbType.VarChar, 0, DepartmentID);
                            plist.addParameter(monthParam, SqlDbType.VarChar, 0, month);
                            // Updates the department/month row if it exists and inserts it
                            // otherwise. Number and the user ID are written into the SQL text as
                            // literals.
                            ExecString.Append("IF Exists(Select 1 From HR_WorkClassAllocation WITH(NOLOCK)  Where DepartmentID=" + depParam + " And WorkMonth=" + monthParam + ") " + "\n");
                            ExecString.Append("Begin " + "\n");
                            ExecString.Append("     Update HR_WorkClassAllocation Set [Number]=" + Number.ToString() + ",UpdateUserID='" + UserID + "',UpdateDate=GETDATE() Where DepartmentID=" + depParam + " And WorkMonth=" + monthParam + " " + "\n");
                            ExecString.Append("End " + "\n");
                            ExecString.Append("Else " + "\n");
                            ExecString.Append("Begin " + "\n");
                            ExecString.Append("    Insert Into HR_WorkClassAllocation(DepartmentID,WorkMonth,[Number],CreateUserID,UpdateUserID) " + "\n");
                            ExecString.Append("         Select " + depParam + "," + monthParam + "," + Number + ",'" + UserID + "','" + UserID + "' " + "\n");
                            ExecString.Append("End " + "\n");
                        }
                    }
                }

                // Nothing runs when no entry was valid, and rc then stays a new ReturnCode. Any
                // exception becomes Code -100 with the exception's message.
                if (ExecString.Length > 0) rc = DataSource.Execute(ExecString.ToString(), plist);
            }
            catch (Exception ex)
            {
                rc.Code = -100;
                rc.Summary = ex.Message;
            }

            return rc;
        }
    }
}
