/*
 * Reads the example rows of the express module and the parameter values used as express labels,
 * each optionally narrowed by an appended SQL condition.
 */
using COSystemLib;
using COSystemLib.Base;
using System.Data;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 快递模块的表前缀：HR_WorkcheckExpress_XXX
    /// </summary>
    public class ExpressExample : BusinessBase
    {
        public ExpressExample()
            : base("HR_WorkcheckExpress_Example")
        { }

        /// <summary>
        /// 查询示例
        /// </summary>
        public DataTable QueryExpressExample(string Condition)
        {
            // A null or empty Condition is skipped, and the result is always ordered by ID.
            string strSql = @"SELECT A.*  FROM HR_WorkCheckExpress_Example A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                strSql += Condition;

            strSql += " ORDER BY  A.ID ";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询快递标签
        /// </summary>
        public DataTable QueryExpress(string Condition)
        {
            // Returns every value of two parameter types plus one chosen value from each of two
            // others. The outer parentheses make an appended " AND ..." condition apply to all of
            // these.
            string strSql = @"SELECT A.ParamTypeName,B.* FROM dbo.System_ParamType A WITH(NOLOCK)
                        LEFT JOIN dbo.System_ParamValue B WITH(NOLOCK) ON A.ParamTypeID=B.ParamTypeID
                        WHERE (A.ParamTypeID IN('10401518','1040051290') OR (A.ParamTypeID='10401577' AND ParamValueID='2')
	                        OR (A.ParamTypeID='10401505' AND ParamValueID='1'))";

            if (!string.IsNullOrEmpty(Condition))
                strSql += Condition;
           
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
    }
}
