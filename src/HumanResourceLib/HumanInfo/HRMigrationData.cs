/*
 * Tracks data-migration records in HR_MigrationDataDetail and starts the stored procedures that
 * move work-check and salary data or delete migrated detail. Query pages the records, adding
 * creator and deleter names and a status label. Add and Update build insert and update SQL from a
 * Hashtable, stamping the current user and time. The three procedure methods connect with the
 * history connection string, run the procedure on a background task and return at once with code
 * 100, so the returned code does not reflect what the procedure did.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using COSystemLib.Ado;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;

namespace HumanResourceLib.HumanInfo
{
    public class HRMigrationData : COSystemLib.BusinessBase
    {
        public HRMigrationData()
            : base("HR_MigrationDataDetail")
        {
        }

        /// <summary>
        /// 自定义分页
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="PageSize">页行数</param>
        /// <param name="PageIndex">页码</param>
        /// <returns>返回的表</returns>
        public DataTable Query(string condition, int PageSize, int PageIndex)
        {
            //创建表
            string SqlFrom = @" HR_MigrationDataDetail A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.CreateUserID=B.UserID 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.DeleteUserID=C.UserID
";
            //选择列
            string SqlSelect = @"A.*,CASE WHEN A.[Sattus]=1 THEN '迁移失败' 
 WHEN A.[Sattus]=2 THEN '迁移成功' ELSE '迁移中' END AS SattusName, 
 B.UserName AS CreateUserName,C.UserName AS DeleteUserName 
";
            //排序依据
            string sortString = " A.CreateTime ";
            // The status CASE maps 1 to migration failed, 2 to migration succeeded, and any other
            // value, including null, to in progress. Records are sorted by CreateTime.
            DataTable dt = new DataTable();
            // Query_Page assembles the paged select from the FROM text, the column list, the sort
            // column and condition, and picks the page by PageSize and PageIndex. The table comes
            // back through the out parameter.
            DataSource.Query_Page(SqlFrom, SqlSelect, sortString, condition, PageSize, PageIndex, 1, out dt);
            return dt;
        }

        /// <summary>
        /// 数据迁移记录
        /// </summary>
        /// <param name="ht">JSON对象</param>
        /// <returns></returns>
        public ReturnCode Add(System.Collections.Hashtable ht)
        {
            ReturnCode Result = new ReturnCode();

            System.Text.StringBuilder SqlText = new System.Text.StringBuilder();

            try
            {

                // The three keys are added to the caller's own Hashtable, so that object is
                // changed. A key that is already present makes Add throw, which is reported as
                // code -100.
                ht.Add("CreateUserID", SystemUsers.UserID.ToString());
                ht.Add("UpdateUserID", SystemUsers.UserID.ToString());
                ht.Add("UpdateTime", DateTime.Now.ToString());
                // A select of @ID is appended after the insert in the same batch, so @ID has to be
                // declared by the insert text. The batch runs as a query so that this row can be
                // read back.
                SqlText.Append(PublicFunction.GetInsertSql(ht, "HR_MigrationDataDetail"));
                //返回新增数据的ID
                SqlText.Append(" Select @ID AS ID ");


                DataTable dt = new DataTable();

                if (SqlText.Length > 0)
                    Result = DataSource.Query(SqlText.ToString(), (ParameterList)null, dt);
                // When the batch returns a row, Code is overwritten with the new record's ID, so a
                // successful Add reports the id rather than a status value.
                if (dt.Rows.Count > 0)
                {
                    Result.Code = PublicFuction.CNullToInt(dt.Rows[0]["ID"]);
                }
            }
            catch (Exception exc)
            {
                Result.Code = -100;
                Result.Summary = exc.Message;
            }

            return Result;
        }

        /// <summary>
        /// 修改数据迁移记录
        /// </summary>
        /// <param name="ht">JSON对象</param>
        /// <returns></returns>
        public ReturnCode Update(System.Collections.Hashtable ht)
        {
            ReturnCode Result = new ReturnCode();

            System.Text.StringBuilder SqlText = new System.Text.StringBuilder();

            try
            {

                // Without an ID key no SQL is built, and the default ReturnCode comes back without
                // any database call.
                if (ht["ID"] != null)
                {
                    long id = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    ht.Add("UpdateUserID", SystemUsers.UserID.ToString());
                    ht.Add("UpdateTime", DateTime.Now.ToString());
                    SqlText.Append(PublicFunction.GetUpdateSql(ht, "HR_MigrationDataDetail", id));
                }

                if (SqlText.Length > 0)
                    Result = DataSource.Execute(SqlText.ToString(), (ParameterList)null);
            }
            catch (Exception exc)
            {
                Result.Code = -100;
                Result.Summary = exc.Message;
            }

            return Result;
        }

        /// <summary>
        /// 执行工作档案数据迁移
        /// </summary>
        /// <param name="MigrationID"></param>
        /// <param name="MigrationDate"></param>
        /// <param name="SDBName"></param>
        /// <returns>利用异步执行并返回code = 100</returns>
        public ReturnCode WorkCheckMigration(string MigrationID, string MigrationDate, string SDBName)
        {
            // This connection uses the history connection string, not the DataSource used by the
            // other methods.
            SqlConnection cnn = new SqlConnection(SysConfig.HistoryConnectionString);
            ReturnCode Result = new ReturnCode();
            ParameterList pl = new ParameterList();
            pl.addParameter("@MigrationID", SqlDbType.BigInt, 0, MigrationID);
            pl.addParameter("@MigrationDate", SqlDbType.VarChar, 20, MigrationDate);
            pl.addParameter("@SDBName", SqlDbType.VarChar, 200, SDBName);
            // The current user's id is read from SystemUsers on the calling thread, before the
            // task starts.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            // Code 100 is set before the task starts and returned at once. The Task's ReturnCode
            // is not read, so the procedure's result does not reach the caller.
            Result.Code = 100;
            // The lambda captures cnn, pl and dt, and the background procedure call still uses
            // them after this method has returned.
            System.Threading.Tasks.Task<ReturnCode> Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return  new Database().RunProc(cnn, "HR_WorkCheck_Migration",pl,dt);
            }
            );
            return Result;

        }

        /// <summary>
        /// 执行工资条数据迁移
        /// </summary>
        /// <param name="MigrationID"></param>
        /// <param name="MigrationDate"></param>
        /// <param name="SDBName"></param>
        /// <returns>利用异步执行并返回code = 100</returns>
        public ReturnCode SalaryMigration(string MigrationID, string MigrationDate, string SDBName)
        {
            // Follows the same flow as WorkCheckMigration, and only the procedure name differs.
            SqlConnection cnn = new SqlConnection(SysConfig.HistoryConnectionString);
            ReturnCode Result = new ReturnCode();
            ParameterList pl = new ParameterList();
            pl.addParameter("@MigrationID", SqlDbType.BigInt, 0, MigrationID);
            pl.addParameter("@MigrationDate", SqlDbType.VarChar, 20, MigrationDate);
            pl.addParameter("@SDBName", SqlDbType.VarChar, 200, SDBName);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            Result.Code = 100;
            System.Threading.Tasks.Task<ReturnCode> Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return new Database().RunProc(cnn, "HR_Salary_Migration", pl, dt);
            }
            );
            return Result;

        }

        /// <summary>
        /// 删除数据迁移记录的明细
        /// </summary>
        /// <param name="MigrationID"></param>
        /// <returns>利用异步执行并返回code = 100</returns>
        public ReturnCode MigrationDel(string MigrationID, string MigrationDate, string TypeID)
        {
            SqlConnection cnn = new SqlConnection(SysConfig.HistoryConnectionString);
            ReturnCode Result = new ReturnCode();
            ParameterList pl = new ParameterList();
            pl.addParameter("@MigrationID", SqlDbType.BigInt, 0, MigrationID);
            pl.addParameter("@MigrationDate", SqlDbType.VarChar, 20, MigrationDate);
            // Here TypeID takes the place of SDBName and is sent as varchar(20). Otherwise the
            // flow matches the two migration methods: return 100 at once and run the procedure in
            // the background.
            pl.addParameter("@TypeID", SqlDbType.VarChar, 20, TypeID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            Result.Code = 100;
            System.Threading.Tasks.Task<ReturnCode> Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return  new Database().RunProc(cnn, "HR_Migration_Del", pl, dt);
            }
            );
            return Result;
        }
    }
}
