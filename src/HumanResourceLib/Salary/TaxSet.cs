/*
 * Stores income-tax brackets in HR_TaxSet. Each bracket holds a city, a money range, a rate, a
 * deduction and a note. findAll reads every row with inline SQL. add, update and delete fill the
 * inherited Parameters collection and hand it to the base class's submit with the matching
 * operation type.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 个税设置表
    /// </summary>
    public class TaxSet : COSystemLib.BusinessBase
    {
        public TaxSet()
            : base("HR_TaxSet")
        { }

        /// <summary>
        /// 返回全部数据
        /// </summary>
        public DataTable findAll()
        {
            string sql = " SELECT * FROM " + TableName;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="cityId"></param>
        /// <param name="beginMoney"></param>
        /// <param name="endMoney"></param>
        /// <param name="scale"></param>
        /// <param name="kMoney"></param>
        /// <param name="summary"></param>
        /// <returns></returns>
        public int add(string cityId, string beginMoney, string endMoney, string scale, string kMoney, string summary)
        {
            // A null cityId adds no @cityId parameter at all. An empty string is stored as "0".
            if (cityId != null)
            {
                //cityId不能为空 如果为空则改为0
                cityId = cityId.Equals("") ? "0" : cityId;
                Parameters.addParameter("@cityId", cityId);
            }
            Parameters.addParameter("@beginMoney", beginMoney);
            Parameters.addParameter("@endMoney", endMoney);
            Parameters.addParameter("@scale", scale);
            Parameters.addParameter("@kMoney", kMoney);
            Parameters.addParameter("@summary", summary);
            // add and update pass LoggerType.Log to submit. delete calls submit without it.
            return submit(COSystemLib.BusinessBase.OperatorType.Insert, COSystemLib.BusinessBase.LoggerType.Log);
        }


        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="cityId"></param>
        /// <param name="beginMoney"></param>
        /// <param name="endMoney"></param>
        /// <param name="scale"></param>
        /// <param name="kMoney"></param>
        /// <param name="summary"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int update(string cityId, string beginMoney, string endMoney, string scale, string kMoney, string summary, string id)
        {
            // Unlike add, update passes cityId as it is, with no null or empty handling.
            Parameters.addParameter("@cityId", cityId); 
            Parameters.addParameter("@beginMoney", beginMoney);
            Parameters.addParameter("@endMoney", endMoney);
            Parameters.addParameter("@scale", scale);
            Parameters.addParameter("@kMoney", kMoney);
            Parameters.addParameter("@summary", summary);
            // The id is converted to a long before being placed in the ID condition.
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return submit(COSystemLib.BusinessBase.OperatorType.Update, COSystemLib.BusinessBase.LoggerType.Log);
        }

        /// <summary>
        /// 根据Id删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int delete(string Id)
        {
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(Id));
            return submit(COSystemLib.BusinessBase.OperatorType.Delete);
        }



    }
}
