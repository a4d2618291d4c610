/*
 * Keeps a running points ledger per user in HR_UserScore: each row stores one change and the
 * resulting CurrentScore balance. Add reads the user's latest balance, taken from the row with the
 * highest Id, and writes the new balance with the new row. Stored balances therefore depend on
 * rows being added in Id order. QueryGroupByYear lists the years that have entries, and RestScore
 * sends HR_ResetUserScore through DataSource.Execute.
 */
using System;
using System.Data;
using COSystemLib;
using System.Web;
using System.Web.UI;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 积分管理
    /// </summary>
    public class UserScore : BusinessBase
    {
        public UserScore() : base("HR_UserScore")
        {
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string sql = @" SELECT A.*,B.UserName,C.UserName AS CreateUserName,E.ParamValueName ChangeReasonName FROM HR_UserScore A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.CreateUserId=C.UserID 
 LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.ChangeReason=E.ParamValue AND E.ParamTypeID='10400581' 
 WHERE 1=1 
";
            // Condition follows "WHERE 1=1" and must bring its own " AND "; results come newest
            // first.
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + Condition;		//条件
            }
            sql = sql + " Order By A.ID Desc";										 //排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public DataTable QueryGroupByYear(string Condition)
        {
            // Unlike Query, this method inserts " And " itself, so callers pass a bare predicate.
            string sql = " select YEAR(CreateDate) YearList From HR_UserScore WITH(NOLOCK) Where 1=1 ";
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + " And " + Condition;		//条件
            }
            // One row per distinct year of CreateDate, in the YearList column, latest year first.
            sql = sql + " group by YEAR(CreateDate) ";
            sql = sql + " order by YEAR(CreateDate) desc ";//排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public ReturnCode Add(Hashtable ht, out Int64 ID)
        {
            int CurrentScore = 0;
            // The balance comes from the user's highest-Id row; a user with no rows starts at 0.
            string Sql = @"SELECT Top 1 CurrentScore From HR_UserScore WITH(NOLOCK) Where UserId=@UserID Order By Id Desc";
            ParameterList p = new ParameterList();
            p.addParameter("@UserID", ht["UserID"].ToString());
            DataTable dt = new DataTable();
            DataSource.Query(Sql, p, dt);

            if (dt != null && dt.Rows.Count > 0)
            {
                CurrentScore = PublicFuction.CNullToInt(dt.Rows[0][0]);
            }

            // ChangeType "1" adds and "0" subtracts, e.g. a balance of 50 with ChangeScore 20
            // gives 70 or 30; any other value leaves CurrentScore out of ht, so the insert omits
            // that column.
            if (ht["ChangeType"].ToString() == "1")
            {
                ht.Add("CurrentScore", (CurrentScore + PublicFuction.CNullToInt(ht["ChangeScore"])));
            }
            if (ht["ChangeType"].ToString() == "0")
            {
                ht.Add("CurrentScore", (CurrentScore - PublicFuction.CNullToInt(ht["ChangeScore"])));
            }

            ht.Add("CreateUserID", SystemUsers.UserID);
            ht.Add("CreateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            StringBuilder sql = new StringBuilder();
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_UserScore"));
            // Selecting @ID after the insert returns the new row's ID, which is read below; if no
            // row comes back, ID is 0.
            sql.Append("Select @ID \n");

            DataTable Result = new DataTable();
            var rc = DataSource.Query(sql.ToString(), null, Result);



            if (Result.Rows.Count > 0)
            {
                ID = PublicFuction.CNullToInt64(Result.Rows[0][0]);
            }
            else
            {
                ID = 0;
            }

            return rc;
        }


        /// <summary>
        /// 重新计算积分
        /// </summary>
        /// <returns></returns>
        public ReturnCode RestScore()
        {
            ParameterList p = new ParameterList();
            // The procedure name is sent with an empty parameter list; in SQL Server, a batch
            // whose first statement is a procedure name runs that procedure.
            return DataSource.Execute("HR_ResetUserScore", p);
        }
    }
}
