/*
 * Maintains upper-limit settings in HR_UserAssess_UpperLimitSet. Query reads them with creator and
 * kind names, Save inserts or updates one row from a Hashtable of column values, and Delete
 * removes rows given a comma-separated ID list.
 */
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
    /// 浮动工资上限设置
    /// </summary>
    public class HR_UserAssessUpperLimit : BusinessBase
    {
        public HR_UserAssessUpperLimit()
            : base("HR_UserAssessUpperLimit")
        {

        }

        /// <summary>
        /// 查询
        /// </summary>
        public DataTable Query(string condition)
        {
            // Kind names come from System_ParamValue under one fixed type. The raw condition
            // follows WHERE 1=1, and no ordering is applied.
            string strSql = @" SELECT A.* ,U.UserName AS CreateUserName,P.ParamValueName AS KindName  
 FROM HR_UserAssess_UpperLimitSet A WITH(NOLOCK) 
 LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.CreateUserID=U.UserID 
 LEFT JOIN dbo.System_ParamValue P WITH(NOLOCK) ON A.Kind=P.ParamValue AND P.ParamTypeID='1040051212' 
 WHERE 1=1 ";

            if (condition != "")
            {
                strSql += condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public ReturnCode Save(Hashtable ht)
        {
            long ID = 0;
            // The ID key decides between update and insert, and it is removed so it is not written
            // as a column. A missing, zero or negative ID means insert.
            if (ht["ID"] != null)
            {
                ID = PublicFuction.CNullToInt64(ht["ID"]);
                ht.Remove("ID");
            }
            if (ID > 0)
            {
                ht.Add("UpdateUserID", SystemUsers.UserID);
            }
            else
            {
                ht.Add("CreateUserID", SystemUsers.UserID);
                ht.Add("CreateDate", "GetDate()");
            }
            // UpdateDate is set on both insert and update.
            ht.Add("UpdateDate", "GetDate()");
            string sql = string.Empty;
            if (ID > 0)
            {
                sql = PublicFunction.GetUpdateSql(ht, "HR_UserAssess_UpperLimitSet", ID);
            }
            else
            {
                sql = PublicFunction.GetInsertSql1(ht, "HR_UserAssess_UpperLimitSet");
            }
            ReturnCode rc = DataSource.Execute(sql);
            return rc;
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ReturnCode Delete(string CID)
        {
            // Each piece is trimmed and bound as @ID0, @ID1 and so on, so "3, 8" deletes rows 3
            // and 8. An empty piece is still bound, as an empty value.
            string[] ids = CID.Split(',');
            List<string> names = new List<string>();
            ParameterList pl = new ParameterList();
            for (int i = 0; i < ids.Length; i++)
            {
                names.Add("@ID" + i);
                pl.addParameter("@ID" + i, ids[i].Trim());
            }
            string strSql = "DELETE FROM HR_UserAssess_UpperLimitSet WHERE ID IN(" + string.Join(",", names.ToArray()) + ")";
            ReturnCode rc = DataSource.Execute(strSql, pl);
            return rc;
        }

    }

}
