/*
 * Reads and writes settings for each post in HR_PostPositiveStaffSet through BusinessBase.
 * queryAll starts from the post list in System_ParamValue and attaches any settings. add and
 * update put column values into the inherited Parameters and call submit, and delete adds only an
 * ID condition. The flag handling in add and update matches ContractPositiveStaffSet, without the
 * contract fields, time type and before-days value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;

namespace HumanResourceLib.Config
{
    public class PostPositiveStaffSet : BusinessBase
    {
        public PostPositiveStaffSet()
            : base("HR_PostPositiveStaffSet")
        { }
        public DataTable queryAll(string strWhere)
        {
            // The query is driven by System_ParamValue rows with ParamTypeID '30', left-joined to
            // the settings on ParamValue = PostID. A post appears once for each matching setting,
            // and a post with no setting comes back with NULL B columns. TypeID 1 and 2 get
            // labels, and any other value, including a missing setting, gives a NULL TypeName.
            string sql = " SELECT  A.ParamValueName As PostName,A.ParamValueID As APostID, \n " +
                " Case \n When B.TypeID=1 then '天' \n When B.TypeID=2 then '月' \n End As TypeName, B.* FROM System_ParamValue A " +
                " \n Left Join  HR_PostPositiveStaffSet B On A.ParamTypeID = '30' And A.ParamValue=B.PostID \n Where A.ParamTypeID = '30'" +
                "";
            // strWhere follows the ParamTypeID filter after a space, so it must begin with AND or
            // something similar. No ORDER BY is added, so the server decides the row order.
            if (strWhere != null)
            {
                sql += " " + strWhere;
            }
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="PostID"></param>
        /// <param name="TypeID"></param>
        /// <param name="PositiveValue"></param>
        /// <param name="IsIF"></param>
        /// <param name="IFDay"></param>
        /// <param name="IsDaySet"></param>
        /// <param name="OfDay"></param>
        /// <param name="Remark"></param>
        /// <returns></returns>
        public int add(string PostID, string TypeID, string PositiveValue,
            string IsIF, string IFDay, string IsDaySet, string OfDay, string Remark)
        {
            // PostID is always added, even when it is null. TypeID, PositiveValue and Remark are
            // added only when they are not null.
            Parameters.addParameter("@PostID", PostID);
            
            if (TypeID != null) Parameters.addParameter("@TypeID", TypeID);

            if (PositiveValue != null) Parameters.addParameter("@PositiveValue", PositiveValue);
            //是否工作满多少年多发
            if (IsIF.Trim().Equals("1"))
            {
                // IsIF is trimmed and compared with "1", so a null IsIF throws. When it equals
                // "1", IFDay is added only if it is not empty. Otherwise the flag is 0 and IFDay
                // is left out.
                Parameters.addParameter("@IsIF", "1");
                if (IFDay != null && !IFDay.Equals("")) Parameters.addParameter("@IFDay", IFDay);
            }
            else
            {
                Parameters.addParameter("@IsIF", "0");
            }
            //是否当日贴标小于某个值不算当天
            if (IsDaySet.Trim().Equals("1"))
            {
                // IsDaySet works the same way with OfDay: "1" adds OfDay when it is not empty, and
                // any other value sets the flag to 0.
                Parameters.addParameter("@IsDaySet", "1");
                if (OfDay != null && !OfDay.Equals("")) Parameters.addParameter("@OfDay", OfDay);
            }
            else
            {
                Parameters.addParameter("@IsDaySet", "0");
            }

            if (Remark != null) Parameters.addParameter("@Remark", Remark);

            return submit(OperatorType.Insert, LoggerType.Activity);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int delete(long Id)
        {
            // No logging type is passed, unlike add and update.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return submit(OperatorType.Delete);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="PostID"></param>
        /// <param name="TypeID"></param>
        /// <param name="PositiveValue"></param>
        /// <param name="IsIF"></param>
        /// <param name="IFDay"></param>
        /// <param name="IsDaySet"></param>
        /// <param name="OfDay"></param>
        /// <param name="Remark"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int update(string PostID, string TypeID, string PositiveValue,
            string IsIF, string IFDay, string IsDaySet, string OfDay, string Remark, string Id)
        {
            // update takes Id as its last argument, and the column values are added before the
            // condition. The null rules are the same as in add.
            Parameters.addParameter("@PostID", PostID);
            
            if (TypeID != null) Parameters.addParameter("@TypeID", TypeID);

            if (PositiveValue != null) Parameters.addParameter("@PositiveValue", PositiveValue);

            // The flag rules are the same as in add, so a null IsIF or IsDaySet throws on Trim.
            if (IsIF.Trim().Equals("1"))
            {
                Parameters.addParameter("@IsIF", "1");
                if (IFDay != null && !IFDay.Equals("")) Parameters.addParameter("@IFDay", IFDay);
            }
            else
            {
                Parameters.addParameter("@IsIF", "0");
            }

            if (IsDaySet.Trim().Equals("1"))
            {
                Parameters.addParameter("@IsDaySet", "1");
                if (OfDay != null && !OfDay.Equals("")) Parameters.addParameter("@OfDay", OfDay);
            }
            else
            {
                Parameters.addParameter("@IsDaySet", "0");
            }
            if (Remark != null) Parameters.addParameter("@Remark", Remark);

            // Id must parse as Int64. A non-numeric Id throws FormatException after the columns
            // have already been added, and submit is not reached.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return submit(OperatorType.Update, LoggerType.Activity);
        }
    }
}
