/*
 * Manages subsidy definitions in HR_SalarySubsidySet. Query lists them with an enabled or stopped
 * label, Del refuses to remove definitions still referenced by HR_SalarySubsidyDetail, Stop sets
 * IsDel, and Save inserts or updates from a 'ζ'-separated string. After a save that reports a
 * positive Code, the HR_SalarySubsidy_CreateView procedure is run.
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
    public class SalarySubsidySet : COSystemLib.BusinessBase
    {
        public SalarySubsidySet()
            : base("HR_SalarySubsidySet")
        {
        }

        /// <summary>
        /// 查询补贴设置
        /// </summary>
        public DataTable Query(string Condition)
        {
            // IsDel 1 is labelled '停用' (stopped), and anything else, including NULL, is labelled
            // '启用' (enabled). Condition is raw SQL appended after "Where 1=1", and null or empty
            // adds nothing.
            string strsql = @"Select A.*,Case When Isnull(IsDel,0)=1 then '停用' else '启用' end IsDelName 
 From HR_SalarySubsidySet A WITH(NOLOCK) 
 Where 1=1 
";
            if (!String.IsNullOrEmpty(Condition))
                strsql += Condition;
            strsql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strsql, null, dt);
            return dt;
        }
        /// <summary>
        /// 删除
        /// </summary>
        public ReturnCode Del(Int64 ID)
        {
            ReturnCode myReturn = new ReturnCode();
            // Usage check first: if any detail row points at this ID, the method returns Code -100
            // with a message and deletes nothing.
            string strsql = @"Select 1 From HR_SalarySubsidyDetail A WITH(NOLOCK) 
 LEFT JOIN HR_SalarySubsidySet B WITH(NOLOCK) ON A.SubsidyID=B.ID 
 Where B.ID=@ID 
";
            ParameterList myProcParms = new ParameterList();
            myProcParms.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strsql, myProcParms, dt);
            if (dt.Rows.Count > 0)
            {
                myReturn.Code = -100;
                myReturn.Summary = "该补贴项已经被使用，不能删除！";
                return myReturn;
            }
            ParameterList myProcParms1 = new ParameterList();
            myProcParms1.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            strsql = @" DELETE FROM HR_SalarySubsidySet WHERE ID =@ID 
";

            myReturn = COSystemLib.DataSource.Execute(strsql, myProcParms1);
            return myReturn;
        }
        /// <summary>
        /// 停用
        /// </summary>
        public ReturnCode Stop(Int64 ID, Int64 IsDel)
        {
            ReturnCode myReturn = new ReturnCode();
            // IsDel is written exactly as given. Query labels only 1 as stopped, so passing 0
            // re-enables the definition.
            string strDelSql = @"Update HR_SalarySubsidySet Set IsDel=@IsDel 
 Where ID=@ID 
";
            ParameterList myProcParms = new ParameterList();
            myProcParms.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            myProcParms.addParameter("@IsDel", SqlDbType.Int, 0, IsDel);

            myReturn = COSystemLib.DataSource.Execute(strDelSql, myProcParms);
            return myReturn;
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
                string[] strArayy = SaveString.Split('ζ');
                // Uses the same rule as the detail Save: only the first 'ζ' segment is read, and
                // an ID key means update. Otherwise a row with creation and update stamps from
                // DateTime.Now is inserted.
                Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(strArayy[0]);
                if (ht["ID"] != null)
                {
                    Int64 ID = COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("UpdateDate", DateTime.Now.ToString());
                    sbSql.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "HR_SalarySubsidySet", ID));

                }
                else
                {
                    ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("CreateDate", DateTime.Now.ToString());
                    ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("UpdateDate", DateTime.Now.ToString());
                    sbSql.Append(COSystemLib.Base.PublicFunction.GetInsertSql(ht, "HR_SalarySubsidySet"));
                }   

                if (sbSql.Length>0)
                    myReturn = COSystemLib.DataSource.Execute(sbSql.ToString());
                // The view procedure runs only when Execute reports a positive Code. If the
                // procedure throws after a successful save, the catch still reports -100 and its
                // message even though the row was written.
                if (myReturn.Code > 0)
                {
                    COSystemLib.DataSource.RunProc("HR_SalarySubsidy_CreateView");
                }
            }
            catch (Exception e)
            {
                myReturn.Code = -100;
                myReturn.Summary = e.Message;
            }
            return myReturn;
        }
    }
}
