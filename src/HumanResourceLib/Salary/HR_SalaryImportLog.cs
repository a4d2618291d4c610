/*
 * Reads the import log in HR_SalaryImportLogForSy, either as the latest entry for each department
 * or as full detail. Both queries add department and user names and append a caller-supplied
 * condition after WHERE 1=1. Both number their rows with ROW_NUMBER.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using COSystemLib.Base;
namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 底薪收入导入日志
    /// </summary>
    public class SalaryImportLogForSy : COSystemLib.BusinessBase
    {
        public SalaryImportLogForSy()
            : base("HR_SalaryImportLogForSy")
        {
        }

        /// <summary>
        /// 查询各部门最近导入日志记录
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryLastLog(string Condition)
        {
            DataTable DT = new DataTable();
            // Subquery B keeps, for each department, the log row with the highest ID and the count
            // of that department's logs. For a department with logs 5, 9 and 12, the result is row
            // 12 with Counts 3. rowIndex follows the department's OrderStr, then DepartmentID.
            string Sql = @"SELECT ROW_NUMBER() OVER(order BY C.OrderStr,C.DepartmentID) AS rowIndex,
                            A.*,B.Counts,C.DepartmentName,U.UserName
                        FROM HR_SalaryImportLogForSy A WITH(NOLOCK)
                        INNER JOIN (SELECT DepartmentID,COUNT(*) Counts,MAX(ID) ID 
                                    FROM HR_SalaryImportLogForSy WITH(NOLOCK)
                                    GROUP BY DepartmentID) B ON A.ID = B.ID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID=C.DepartmentID
                        LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.UserID=U.UserID
                        WHERE 1=1 ";

            // The condition must begin with AND. ROW_NUMBER is evaluated after WHERE, so rowIndex
            // numbers only the rows that pass the condition.
            if (!string.IsNullOrEmpty(Condition))
            {
                Sql += Condition;
            }
            COSystemLib.DataSource.Query(Sql, null, DT);
            return DT;
        }

        /// <summary>
        /// 查询部门导入日志详细记录
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryLogDetail(string Condition)
        {
            DataTable DT = new DataTable();
            // Lists every log row in ImportDate order. IsDelName is '是' (yes) for IsDel=1 and '否'
            // (no) otherwise, and the stored file's URL and FileName come from System_File.
            string Sql = @"SELECT ROW_NUMBER() OVER(order BY A.ImportDate) AS rowIndex,
                            A.*,C.DepartmentName,U.UserName,CASE WHEN A.IsDel=1 THEN '是' ELSE '否' END IsDelName,
                            F.URL,F.FileName  
                        FROM HR_SalaryImportLogForSy A WITH(NOLOCK)
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID=C.DepartmentID
                        LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.UserID=U.UserID
                        LEFT JOIN dbo.System_File F WITH(NOLOCK) ON A.FileID=F.FileID
                        WHERE 1=1 ";
            // An empty or null condition returns every log row.
            if (!string.IsNullOrEmpty(Condition))
            {
                Sql += Condition;
            }
            COSystemLib.DataSource.Query(Sql, null, DT);
            return DT;
        }

    }
}
