/*
 * Maintains the assessment item definitions in Hr_AssessOfSet. Query, findA and the
 * Hashtable-based Add and Edit work directly through DataSource and PublicFunction. The add,
 * update and delete methods fill the inherited Parameters and call submit, with AssessListID as
 * the key. Del refuses to remove items that hr_AssessSetList still references.
 */
using System.Data;
using System.Collections;
using COSystemLib;
using COSystemLib.Base;

namespace Hr.Assess
{
    /// <summary>
    /// 业务类: AssessOfSet 
    /// </summary>
    public class AssessOfSet : COSystemLib.BusinessBase
    {
        //构造方法
        public AssessOfSet()
            : base("Hr_AssessOfSet")
        {

        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable Query(string Condition)
        {
            string sSql = " Select A.* from Hr_AssessOfSet A Where 1=1 ";

            // Condition is appended verbatim after "Where 1=1", so it must start with a connector
            // such as " And "; an empty string returns every row.
            sSql += Condition;
            sSql += " Order By A.AssessListID \n";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 新增考核项目设置
        /// </summary>
        /// <returns>操作结果</returns>
        public ReturnCode Add(Hashtable ht)
        {
            return COSystemLib.DataSource.Execute(PublicFunction.GetInsertSql(ht, "Hr_AssessOfSet"), null);
        }

        /// <summary>
        /// 编辑考核项目设置
        /// </summary>
        /// <returns>操作结果</returns>
        public ReturnCode Edit(Hashtable ht, long ID)
        {
            return COSystemLib.DataSource.Execute(PublicFunction.GetUpdateSql(ht, "Hr_AssessOfSet", ID), null);
        }

        /// <summary>
        /// 删除考核项目设置
        /// </summary>
        /// <returns>操作结果</returns>
        public ReturnCode Del(string ID)
        {
            // The id list is normalized before it is placed into both IN clauses.
            ID = ToIdList(ID);
            // The existence check and the delete run as one batch. If any listed id is used in
            // Hr_AssessSetList, nothing is deleted and a single row with NS_Code -99 and a message
            // comes back; Data2Code then receives that table along with rc.
            string sSql = @"IF Not Exists(Select 1 From Hr_AssessSetList A Where A.AssessListID IN(" + ID + @") )
Begin
Delete Hr_AssessOfSet Where AssessListID IN(" + ID + @") 
End
Else 
Begin
Select -99 NS_Code,'考核种类已经调用本项目！' NS_Summary 
End
";
            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(sSql, null, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// Each comma-separated part is parsed as a long and written back, so "3, 07" becomes
        /// "3,7". An empty part or non-numeric text throws FormatException, and a null ID throws on
        /// Split.
        /// </summary>
        private static string ToIdList(string ID)
        {
            string[] parts = ID.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = long.Parse(parts[i]).ToString();
            return string.Join(",", parts);
        }

        /// <summary>
        /// 查询方法
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable findA()
        {
            string sSql = " Select * from Hr_AssessOfSet ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, null, dt);
            return dt;
        }
        /// <summary>
        /// 新增方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int add( string AssessListName,  string Remark)
        {

            this.Parameters.addParameter("@AssessListName",AssessListName);
            this.Parameters.addParameter("@Remark",Remark);
            return this.submit(BusinessBase.OperatorType.Add, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 编辑方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int update( string AssessListName,  string Remark,string ID)
        {

            this.Parameters.addParameter("@AssessListName",AssessListName);
            this.Parameters.addParameter("@Remark",Remark);
            // The id is parsed as a long, so a non-numeric ID throws before submit.
            this.Parameters.addConditions("AND", "AssessListID=" + long.Parse(ID));
            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int delete(string ID)
        {

            this.Parameters.addConditions("AND", "AssessListID=" + long.Parse(ID));
            return this.submit(BusinessBase.OperatorType.Delete);
        }
    

    }
}
