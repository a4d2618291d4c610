/*
 * Maintains staff contract rows in HR_Protocol. Query joins the user, updater and contract-type
 * names. Add and Update stamp audit fields from SystemUsers.UserID and pass the Hashtable to
 * PublicFunction's SQL builders. Delete removes one row by ID, bound as a BigInt parameter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib;
using System.Web;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Text;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 职工--合同
    /// </summary>
    public class UserProtocol : BusinessBase
    {
        public UserProtocol()
            : base("HR_Protocol")
        {
        }
       

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string sql = @" SELECT A.*,
B.UserName AS UserName,D.UserName AS UpdateUserName, 
 C.paramValueName as ProtocolTypeName 
  FROM HR_Protocol A WITH(NOLOCK) 
 LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID 
 left join system_paramValue C WITH(NOLOCK) on a.ProtocolType = C.paramValue and C.paramTypeId=1040051236 
 LEFT JOIN System_users D WITH(NOLOCK) on A.UpdateUserID = D.UserID 
 Where 1=1 
";
            // Condition is appended after "Where 1=1" and must start with " AND ..."; null or
            // empty returns every contract.
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + Condition;		//条件
            }
            sql = sql + " Order By A.ID ";										 //排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;


        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Add(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            // ht must not already hold these audit keys, or Hashtable.Add throws.
            ht.Add("CreateUserID", SystemUsers.UserID);//创建人
            // These dates use DateTime.Now.ToString(), so their format follows the current
            // culture, not the fixed yyyy-MM-dd HH:mm:ss used elsewhere.
            ht.Add("CreateDate", DateTime.Now.ToString());//创建时间
            ht.Add("UpdateUserID", SystemUsers.UserID);
            ht.Add("UpdateDate", DateTime.Now.ToString());
            StringBuilder sql = new StringBuilder();
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_Protocol"));
            rc = DataSource.Execute(sql.ToString(), null);
            return rc;
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Update(Hashtable ht, Int64 ID)
        {
            ReturnCode rc = new ReturnCode();
            ht.Add("UpdateUserID", SystemUsers.UserID);
            ht.Add("UpdateDate", DateTime.Now.ToString());
            StringBuilder sql = new StringBuilder();
            // Only the row with this ID is targeted.
            sql.Append(PublicFunction.GetUpdateSql(ht, "HR_Protocol", ID));
            rc = DataSource.Execute(sql.ToString(), null);
            return rc;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(string ID)
        {
            ReturnCode rc = new ReturnCode();
            string sql = "Delete from HR_Protocol Where ID=@ID";
            ParameterList p = new ParameterList();
            // ID arrives as a string but is bound with type BigInt.
            p.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            rc = DataSource.Execute(sql, p);
            return rc;
        }
     
     
      
    }
}
