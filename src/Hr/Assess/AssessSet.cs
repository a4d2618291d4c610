/*
 * Maintains assessment types in Hr_AssessSet. Query and findA read the types with a CycleName
 * looked up from System_paramValue. The add and update methods go through the inherited Parameters
 * and submit, and add then refreshes the public MaxID field through getMaxId. Del removes types
 * together with their item tree rows unless an assessment in Hr_AssessOf uses them.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;

namespace Hr.Assess
{
    /// <summary>
    /// 业务类: AssessSet 考核种类设置
    /// </summary>
    public class AssessSet : COSystemLib.BusinessBase
    {
        /// <summary>
        /// 最的ID值
        /// </summary>
        public long MaxID = 0;

        //构造方法
        public AssessSet()
            : base("Hr_AssessSet")
        {

        }

        /// <summary>
        /// 查询考核种类设置
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable Query(string Condition)
        {
            // Condition is appended verbatim after "Where 1=1", so it must begin with a connector
            // such as " And ". The left join keeps types whose AssessCycle has no matching
            // parameter value, and those rows get a NULL CycleName.
            string sSql = @" Select A.* ,
B.ParamValueName as CycleName 
from Hr_AssessSet A 
Left join System_paramValue B on (A.AssessCycle = B.ParamValue and B.ParamTypeId ='10405005') 
Where 1=1 " + Condition + " Order by A.AssessID Desc ";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询考核种类设置
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable findA()
        {
            // Same as Query with no condition, except that here the ParamTypeId is written as a
            // number rather than a quoted string.
            string sSql = " Select A.* ,B.ParamValueName as CycleName from Hr_AssessSet A Left join System_paramValue B on (A.AssessCycle = B.ParamValue and B.ParamTypeId =10405005) Order by A.AssessID Desc ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 删除考核种类设置
        /// </summary>
        /// <returns>操作结果</returns>
        public ReturnCode Del(string ID)
        {
            // Each id is parsed as a long and re-joined, so non-numeric input throws
            // FormatException before any SQL is built.
            ID = SafeIdList(ID);
            // If any listed type is referenced by Hr_AssessOf, nothing is deleted and a -99 row is
            // returned instead. Otherwise the item tree rows in Hr_AssessSetList are deleted
            // before the types themselves.
            string sSql = @"IF Not Exists(Select top 1 1 From Hr_AssessOf A Where A.AssessID IN(" + ID + @") )
Begin
Delete Hr_AssessSetList Where AssessID IN(" + ID + @")
Delete Hr_AssessSet Where AssessID IN(" + ID + @") 
End
Else 
Begin
Select -99 NS_Code,'考核种类已经被使用！' NS_Summary 
End
";
            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(sSql, null, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 新增方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int add(string AssessName, string AssessCycle,  string AssessType, string PostID,
        string PostName,  string Remark)
        {
            this.Parameters.addParameter("@AssessName", AssessName);
            this.Parameters.addParameter("@AssessCycle",  AssessCycle);
            this.Parameters.addParameter("@AssessType", AssessType);
            this.Parameters.addParameter("@PostID", PostID);
            this.Parameters.addParameter("@PostName", PostName);
            this.Parameters.addParameter("@Remark", Remark);
            // MaxID is read afterwards as the largest AssessID in the table, not as an id returned
            // by the insert, and it is refreshed whatever submit returns.
            int rel = this.submit(BusinessBase.OperatorType.Add, BusinessBase.LoggerType.OnlyLogger);
            //最的ID值
            MaxID = getMaxId();
            return rel;
        }
        /// <summary>
        /// 获取Table 的最大值
        /// </summary>
        /// <returns>表最大的值</returns>
        public long getMaxId()
        {
            // ISNULL makes an empty table yield 0, so getMaxBusinessId is reached only when the
            // query returns no row at all.
            string sql = " SELECT ISNULL(MAX(AssessID),0) AS MaxID FROM " + this.TableName;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt64(dt.Rows[0].ItemArray[0]);
            }
            return this.getMaxBusinessId();
        }
        /// <summary>
        /// 编辑方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int update(string AssessName, string AssessCycle,   string AssessType,  string PostID, string PostName,
       string Remark, string ID)
        {
            this.Parameters.addParameter("@AssessName", AssessName);
            this.Parameters.addParameter("@AssessCycle",AssessCycle);
            this.Parameters.addParameter("@AssessType", AssessType);
            this.Parameters.addParameter("@PostID", PostID);
            this.Parameters.addParameter("@PostName", PostName);
            this.Parameters.addParameter("@Remark", Remark);
            // The id is parsed as a long, so a non-numeric ID throws before submit.
            this.Parameters.addConditions("AND", "AssessID=" + long.Parse(ID).ToString());
            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int delete(string ID)
        {

            // Same numeric parsing. This delete removes only the Hr_AssessSet row, while Del also
            // clears hr_AssessSetList.
            this.Parameters.addConditions("AND", "AssessID=" + long.Parse(ID).ToString());
            return this.submit(BusinessBase.OperatorType.Delete);
        }

        private static string SafeIdList(string ID)
        {
            string[] parts = ID.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = long.Parse(parts[i]).ToString();
            return string.Join(",", parts);
        }


    }
}
