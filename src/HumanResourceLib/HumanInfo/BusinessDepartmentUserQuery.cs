/*
 * Stores and reads per-user query settings in HR_BusinessDepartmentUserQuery. Query returns rows
 * filtered by the caller's condition. QueryGridSave upserts one row per session user and TypeID,
 * storing the caller's BusinessID string in it.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using Newtonsoft.Json;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 名  称：人事数据－业绩工资门店查询参数　
    /// 描  述: 定制对系统基础部门表的操作方法，如增加、修改等
    /// </summary>
    public class BusinessDepartmentUserQuery : COSystemLib.BusinessBase
    {
        public BusinessDepartmentUserQuery()
            : base("HR_BusinessDepartmentUserQuery")
        {
        }
        /// <summary>
        /// 查询门店查询参数
        /// </summary>
        /// <param name="Condition">查询指令如: and and UserWellLog.name='"+txtName.Text+"' for update;</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            StringBuilder Sql = new StringBuilder();
            Sql.Append("Select A.* From HR_BusinessDepartmentUserQuery A WITH(NOLOCK) \n" +
                " Where 1=1 \n");

            // Both null and empty Condition return every row, in no set order.
            if (!string.IsNullOrEmpty(Condition))
                Sql.Append(Condition);

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 登陆门店查询更新
        /// </summary>
        /// <param name="ht">门店查询数组</param>
        /// <returns></returns>
        public ReturnCode QueryGridSave(Hashtable ht,int TypeID)
        {
            ReturnCode result = new ReturnCode();
            StringBuilder Sql = new StringBuilder();
            // This read happens before the try, so a missing session UserID throws to the caller
            // rather than returning -100.
            string UserID = HttpContext.Current.Session["UserID"].ToString();
            try
            {
                // There is one row per (UserID, TypeID) pair. BusinessID is stored as quoted text
                // with single quotes doubled, so a'b is saved as a'b. A missing "BusinessID" key
                // throws and is returned as Code -100.
                Sql.Append("IF Exists(Select 1 From HR_BusinessDepartmentUserQuery WITH(NOLOCK) Where "
                      + "UserID=" + UserID + " And TypeID=" + TypeID + ") \n"
                      + "Begin \n"
                      + "     Update HR_BusinessDepartmentUserQuery Set "
                      + "[BusinessID]='" + ht["BusinessID"].ToString().Replace("'", "''") + "'"
                      + "  Where UserID=" + UserID + " And TypeID=" + TypeID + " \n"
                      + "End \n"
                      + "Else \n"
                      + "Begin \n"
                      + "    Insert Into HR_BusinessDepartmentUserQuery(UserID,BusinessID,[TypeID]) \n"
                      + "         Select " + UserID + ",'" + ht["BusinessID"].ToString().Replace("'", "''") + "'," + TypeID + " \n"
                      + "End \n");
                // The ReturnCode from Execute is returned unchanged on success.
                result = COSystemLib.DataSource.Execute(Sql.ToString(), null);
            }
            catch (Exception EE)
            {
                result.Code = -100;
                result.Summary = EE.Message;
            }
            return result;

        }
    }
}
