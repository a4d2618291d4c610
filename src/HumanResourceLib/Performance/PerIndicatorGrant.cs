/*
 * Reads and maintains the grant rows that tie a performance indicator to departments and users, in
 * the same shape as the commission class. Query lists a parent's non-deleted rows. Add and Update
 * push Hashtable entries through the inherited Parameters to submit, and Delete soft-deletes by
 * setting IsDelete.
 */
using System.Collections;
using System.Linq;
using System.Web;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using HumanResourceLib.Performance.Entity;

namespace HumanResourceLib.Performance
{
    /// <summary>
    /// 绩效方案对应人员关系
    /// </summary>
    public class PerIndicatorGrant : BusinessBase
    {

        #region 构造函数

        public PerIndicatorGrant()
            : base("HR_Per_Indicator_Grant")
        {
        }

        #endregion

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Query(Hashtable ht)
        {
            DataTable dtbs = new DataTable();
            ParameterList list = PublicFunction.Hashtable2PlNoTrans(ht);
            // Rows come back in ID order. The parameter list from ht must supply @PID, and
            // with(nolock) can return uncommitted data.
            string sql = @"select
hpi.*
from HR_Per_Indicator_Grant hpi with(nolock)
where PID=@PID
and IsDelete=0
order by hpi.ID";
            DataSource.Query(sql, list, dtbs);
            return dtbs;
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="ht"></param>
        public int Add(Hashtable ht)
        {
            ParameterList list = PublicFunction.Hashtable2PlNoTrans(ht);
            Parameters.Parameters.Add(list.Parameters);
            int retVal = 0;
            retVal = base.submit(OperatorType.Add);
            return retVal;
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="ht"></param>
        public int Update(Hashtable ht)
        {
            ParameterList list = PublicFunction.Hashtable2PlNoTrans(ht);
            Parameters.Parameters.Add(list.Parameters);
            int retVal = 0;
            retVal = submit(OperatorType.Update);
            return retVal;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        public int Delete(long ID)
        {
            // Sets IsDelete to 1 through an Update on the given ID, so the row stays in the table
            // but Query stops returning it.
            Parameters.addParameter("@IsDelete", "1");
            Parameters.addConditions("AND", "ID =" + PublicFuction.CNullToStr(ID));
            int retVal = 0;
            retVal = submit(OperatorType.Update);
            return retVal;
        }
    }
}
