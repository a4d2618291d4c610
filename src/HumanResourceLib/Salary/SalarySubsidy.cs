/*
 * Reads, saves and deletes per-user subsidy detail rows in HR_SalarySubsidyDetail, each linked to
 * a subsidy definition through SubsidyID. Query limits rows to departments the current user has
 * rights to, Save inserts or updates one row from a 'ζ'-separated string, and Del removes a
 * comma-separated list of IDs.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using COSystemLib;
using COSystemLib.Base;
using Newtonsoft.Json;
using System.Collections;
using System.Text;
using System.Data.SqlClient;

namespace HumanResourceLib.Salary
{
    public class SalarySubsidy : COSystemLib.BusinessBase
    {
        public SalarySubsidy()
            : base("HR_SalarySubsidyDetail")
        {
        }

        /// <summary>
        /// 查询补贴明细
        /// </summary>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            // The INNER JOIN to System_UserDepartmentRight on the current user's ID keeps only
            // details of users in departments that user may see. Details whose user is missing
            // from System_Users are dropped too. Condition is raw SQL appended after "Where 1=1",
            // and null or empty adds nothing.
            string strsql = @"SELECT A.*,B.SubsidyName,U.UserName,D.DepartmentName,D.AncestorName 
 FROM HR_SalarySubsidyDetail A WITH(NOLOCK) 
 LEFT JOIN HR_SalarySubsidySet B WITH(NOLOCK) ON A.SubsidyID=B.ID 
 INNER JOIN dbo.System_Users U WITH(NOLOCK) ON A.UserID=U.UserID  
 LEFT JOIN dbo.System_Department D WITH(NOLOCK) ON U.DepartmentID=D.DepartmentID 
 INNER JOIN dbo.System_UserDepartmentRight UR WITH(NOLOCK) ON UR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + @" AND U.DepartmentID=UR.DepartmentID 
 Where 1=1  
";
            if (Condition != "")
            {
                strsql += Condition;
            }
            strsql += " Order by A.ID Desc,B.OrderID \n";

            COSystemLib.DataSource.Query(strsql, null, dt);
            return dt;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode myReturn = new ReturnCode();
            StringBuilder sbSql = new StringBuilder();
            try
            {   //解析数据成Hash
                // Only segment 0 is used. An ID key selects an update; otherwise a new row is
                // inserted with both creation and update stamps.
                string[] strArayy = SaveString.Split('ζ');
                Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(strArayy[0]);
                if (ht["ID"] != null)
                {
                    Int64 ID = COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    // Dates are DateTime.Now rendered as text in the server's current culture, not
                    // a SQL GETDATE().
                    ht.Add("UpdateDate", DateTime.Now.ToString());
                    sbSql.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "HR_SalarySubsidyDetail", ID));

                }
                else
                {
                    ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("CreateDate", DateTime.Now.ToString());
                    ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("UpdateDate", DateTime.Now.ToString());
                    sbSql.Append(COSystemLib.Base.PublicFunction.GetInsertSql(ht, "HR_SalarySubsidyDetail"));
                }   

                // On success the ReturnCode from Execute is returned. Any exception becomes Code
                // -100 with its message.
                if (sbSql.Length > 0)
                    myReturn = COSystemLib.DataSource.Execute(sbSql.ToString());
            }
            catch (Exception e)
            {
                myReturn.Code = -100;
                myReturn.Summary = e.Message;
            }
            return myReturn;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        public ReturnCode Del(string ID)
        {
            ReturnCode myReturn = new ReturnCode();
            // ID is a comma-separated list split by dbo.f_splitstr, so "4,7" deletes rows 4 and 7
            // in one parameterized statement.
            string strDelSql = @" DELETE FROM HR_SalarySubsidyDetail WHERE ID in(SELECT F1 FROM dbo.f_splitstr(@ID,',')) 
";
            ParameterList myProcParms = new ParameterList();
            //赋值参数
            myProcParms.addParameter("@ID", SqlDbType.VarChar, 0, ID);

            myReturn = COSystemLib.DataSource.Execute(strDelSql, myProcParms);
            return myReturn;
        }
    }
}
