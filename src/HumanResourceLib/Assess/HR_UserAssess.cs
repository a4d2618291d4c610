/*
 * Handles individual assessment scores in HR_UserAssess and their adjustment log in
 * HR_UserAssessAdjustLog. Query(string) and QueryUser append raw SQL filters; Query(string) also
 * keeps only departments the current user has rights on. The Hashtable-based methods turn the
 * entries into procedure parameters and add @UserID when the caller left it out, except Set, which
 * takes the user from the session. Query(Hashtable) and GetTotal run the same HR_UserAssess_Query
 * procedure: one returns the rows and the other sums them. UnCheck returns rows from CheckStatus 1
 * to 0 with a direct UPDATE.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Web;

using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Assess
{
    /// <summary>
    /// 个人考核评分
    /// </summary>
    public class HR_UserAssess : BusinessBase
    {
        public HR_UserAssess()
            : base("HR_UserAssess")
        {

        }

        /// <summary>
        /// 查询个人考核评分
        /// </summary>
        public DataTable Query(string condition)
        {
            // WellSalaryMoney divides Money from subquery J by 1.15 and rounds to two places, so
            // 115 gives 100.00. J holds HR_SalaryUserWell rows for the well with the literal name
            // given. A user with no such row gets NULL, and a user with several gets one result
            // row for each. CheckStatusName treats anything but 1, including NULL, as unchecked.
            string strSql = @" SELECT A.*,B.UserName,C.DepartmentName,D.ParamValueName AS PostName,  
 F.ParamValueName AS BusinessName,G.ParamValueName AS PostTypeName, 
 CASE WHEN A.CheckStatus=1 THEN '已审核' ELSE '未审核' END AS CheckStatusName, 
 E.ParamValueName AS KindName,Convert(decimal(18,2),J.Money/1.15) As WellSalaryMoney 
 FROM HR_UserAssess A 
 LEFT JOIN System_Users B ON A.UserID=B.UserID 
 LEFT JOIN System_Department C ON A.DepartmentID=C.DepartmentID  
 LEFT JOIN system_paramvalue D on A.PostID = D.paramvalue and D.paramtypeid = 30  
 left join system_paramvalue F on A.BusinessID = F.paramvalue and F.paramtypeid = 10400501 
 left join system_paramvalue G on A.PostType = G.paramvalue and G.paramtypeid = 10400532 
 left join system_paramvalue E on A.Kind = E.paramvalue and E.paramtypeid = 1040051212 
 INNER JOIN dbo.System_UserDepartmentRight H ON A.DepartmentID = H.DepartmentID AND H.UserID=" + SystemUsers.UserID.ToString() + @" 
 Left join  (   
      SELECT A.* FROM HR_SalaryUserWell A   
      LEFT JOIN HR_SalaryWell B ON A.WellID=B.ID   
      Where B.WellName='级别工资'   
    )J on A.UserID=J.UserID 
 WHERE 1=1 ";

            if (condition != "")
            {
                strSql += condition;
            }
            // Highest score comes first, with a NULL score ranked as 0 and ties broken by ID.
            strSql += " ORDER BY ISNULL(A.AssessScore,0) DESC,A.ID";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询转入全面考核的数据
        /// </summary>
        public DataTable Query(Hashtable ht)
        {
            // The default user is added to the caller's own Hashtable, so the caller sees the
            // extra key afterwards.
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);

            DataTable dt = new DataTable();
            DataSource.RunProc("HR_UserAssess_Query", pl, dt);
            return dt;
        }

        /// <summary>
        /// 得到浮动工资合计
        /// </summary>
        public string GetTotal(Hashtable ht)
        {
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);

            DataTable dt = new DataTable();
            // Runs the same procedure as Query(Hashtable), then sums FloatSalaryMoney over the
            // rows. With no rows the result is "0", and rows of 100.5 and 200 give "300.5".
            DataSource.RunProc("HR_UserAssess_Query", pl, dt);
            decimal FloatSalaryTotal = new decimal(0);
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    FloatSalaryTotal = FloatSalaryTotal + PublicFuction.CNullToDec(dt.Rows[i]["FloatSalaryMoney"]);
                }
            }
            return FloatSalaryTotal.ToString();
        }

        public DataTable QueryKind()
        {
            // Lists every distinct Kind in the table, with no rights filter or ordering.
            string strSql = @" SELECT DISTINCT A.Kind   
 FROM HR_UserAssess A 
";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 审核结算
        /// </summary>
        public ReturnCode Check(Hashtable ht)
        {
            // Passes the whole table, plus @UserID if it was missing, to HR_UserAssess_Check; no
            // result table is collected.
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);

            ReturnCode rc = DataSource.RunProc("HR_UserAssess_Check", pl);
            return rc;
        }

        /// <summary>
        /// 取消审核结算
        /// </summary>
        public ReturnCode UnCheck(string IDs)
        {
            ParameterList pl = new ParameterList();
            List<string> idNames = new List<string>();
            // Each comma-separated piece is trimmed of spaces and single quotes and bound as its
            // own parameter, named by its position. So "5, '7'" yields @ID0=5 and @ID1=7. An empty
            // piece is skipped but still uses up its index, and a null IDs string counts as empty.
            string[] arrID = (IDs ?? "").Split(',');
            for (int k = 0; k < arrID.Length; k++)
            {
                string id = arrID[k].Trim().Trim('\'');
                if (id == "")
                    continue;
                string name = "@ID" + k;
                idNames.Add(name);
                pl.addParameter(name, SqlDbType.VarChar, 50, id);
            }
            // Only rows still at CheckStatus 1 are reset to 0, with the check user and time
            // cleared. AdjustRate, FloatMoney and WellMoney are cleared only when IsEdit is 0 or
            // NULL, and kept otherwise. OldRate, Coefficient, RewardRate and AvgScore are always
            // cleared.
            string sql = @" Update A Set CheckStatus=0,CheckUserID='',CheckTime='',UpdateUserID='" + SystemUsers.UserID + @"',UpdateTime=GetDate(),AdjustRate = CASE WHEN isnull(A.IsEdit,0)=0 THEN NULL ELSE A.AdjustRate END, 
FloatMoney = CASE WHEN isnull(A.IsEdit,0)=0 THEN NULL ELSE A.FloatMoney END, 
WellMoney = CASE WHEN isnull(A.IsEdit,0)=0 THEN NULL ELSE A.WellMoney END, 
OldRate = null,Coefficient=null,RewardRate=null,AvgScore=null 
FROM HR_UserAssess A  
  Where ID in(" + string.Join(",", idNames.ToArray()) + ") AND A.CheckStatus=1 \n";
            ReturnCode rc = DataSource.Execute(sql, pl);
            return rc;
        }

        #region 统计明细
        public DataTable QueryUser(string Condition, string AssessDate)
        {
            // Lists users whose IsDifficulty is 1 or 2 and who have no HR_UserAssess row for the
            // given AssessDate. The LEFT JOIN with B.ID IS NULL keeps exactly the users without a
            // match. The optional Condition is appended raw and must start with AND.
            string strSql = @" SELECT A.*,C.AncestorName,C.DepartmentName FROM dbo.System_Users A 
 LEFT JOIN dbo.HR_UserAssess B ON A.UserID=B.UserID AND B.AssessDate=@AssessDate  
 LEFT JOIN dbo.System_Department C ON A.DepartmentID=C.DepartmentID 
 WHERE B.ID IS NULL AND A.IsDifficulty IN(1,2)   
";
            if (Condition != "")
            {
                strSql += Condition;
            }
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessDate", SqlDbType.VarChar, 50, AssessDate);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        public ReturnCode Set(Hashtable ht)
        {
            ParameterList pl = new ParameterList();
            foreach (DictionaryEntry item in ht)
            {
                // Each entry is bound as VarChar under its own key, so keys must be the
                // procedure's parameter names, including the @. Here the user ID is read from the
                // HttpContext session, not from SystemUsers.
                pl.addParameter(item.Key.ToString(), SqlDbType.VarChar, 99000, item.Value.ToString());
            }
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());

            DataTable dt = new DataTable();

            ReturnCode rc = DataSource.RunProc("HR_UserAssess_Set", pl, dt);
            // When the procedure returns a row, that row's Code and Summary replace the values in
            // the ReturnCode from RunProc.
            if (dt.Rows.Count > 0)
            {
                rc.Code = PublicFuction.CNullToInt(dt.Rows[0]["Code"]);
                rc.Summary = dt.Rows[0]["Summary"].ToString();
            }
            return rc;
        }
        #endregion
    }

    /// <summary>
    /// 考核浮动工资调整日志
    /// </summary>
    public class Hr_UserAssessAdjustLog : BusinessBase
    {
        public Hr_UserAssessAdjustLog()
            : base("HR_UserAssessAdjustLog")
        {

        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public ReturnCode Save(Hashtable ht)
        {
            // Adds @UserID when it is absent and runs HR_UserAssess_AdjustScore with all entries
            // as parameters.
            ReturnCode rc = new ReturnCode();
            if (ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);

            DataTable dt = new DataTable();
            rc = DataSource.RunProc("HR_UserAssess_AdjustScore", pl);
            return rc;
        }

        /// <summary>
        /// 操作日志
        /// </summary>
        public DataTable Query(string UserAssessID)
        {
            // Returns all log rows for one assessment score record, oldest first, each with the
            // name of the user who created it.
            string strSql = @" SELECT A.*,B.UserName 
 FROM HR_UserAssessAdjustLog A 
 LEFT JOIN System_Users B ON A.CreateUserID=B.UserID 
 WHERE A.UserAssessID=@UserAssessID";
            strSql += " Order By A.ID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserAssessID", SqlDbType.VarChar, 50, UserAssessID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

    }

}
