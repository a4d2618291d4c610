/*
 * Reads and maintains the commission rows that belong to one performance indicator. Query returns
 * a parent's non-deleted rows with a contract type name looked up in system_paramvalue. Add and
 * Update pass Hashtable entries through the inherited Parameters to submit, and Delete flags a row
 * through IsDelete instead of removing it.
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
    public class PerIndicatorCommission : BusinessBase
    {
        #region 构造函数

        public PerIndicatorCommission()
            : base("HR_Per_Indicator_Commission")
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
            // The parameter list built from ht must supply @PID. The left join keeps rows with no
            // matching parameter value and leaves ContractTypeName null. with(nolock) reads
            // without shared locks, so uncommitted changes can appear.
            string sql = @"select
hpi.*,p1.ParamValueName ContractTypeName
from HR_Per_Indicator_Commission hpi with(nolock)
left join system_paramvalue p1 with(nolock) on hpi.ContractType = p1.ParamValue and p1.ParamTypeID = 35053001
where hpi.PID=@PID
and hpi.IsDelete=0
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
            // This is a soft delete: an Update sets IsDelete to 1 for the given ID. Unlike
            // PerIndicator.Delete(long), Parameters are not cleared first.
            Parameters.addParameter("@IsDelete", "1");
            Parameters.addConditions("AND", "ID =" + PublicFuction.CNullToStr(ID));
            int retVal = 0;
            retVal = submit(OperatorType.Update);
            return retVal;
        }
    }
}
