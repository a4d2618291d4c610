/*
 * Records and lists photo change entries in HR_PicLog, and offers add, edit and delete helpers
 * driven by BusinessBase on the same table. addLog writes an entry either with no file data or
 * with file data copied from a system_file row. QueryLog pages the entries newest first through a
 * temporary table. add, update and delete put their parameters and conditions on the inherited
 * Parameters collection and then call submit, so every value must be added before submit runs.
 */
using System;
using System.Linq;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using COSystemLib.Ado;





namespace HumanResourceLib.HumanInfo
{
    public class PictureLog : BusinessBase
    {
              

        public PictureLog()
            : base("HR_PicLog")
        {
           
        }
        /// <summary>
        /// 通过火焰upfile id查找
        /// </summary>
        /// <param name="fireId"></param>
        /// <returns></returns>
        public Int32 findbyFireId(string fireId)
        {
            // A null or empty fireId leaves out the WHERE clause, so the whole table is queried;
            // single quotes are doubled to keep the value inside its literal.
            string strSql = " SELECT * FROM " + this.TableName + " WITH(NOLOCK) ";
            if (fireId != null && !fireId.Equals(""))
            {
                strSql += " WHERE fireId = '" + fireId.Replace("'", "''") + "'";
            }
            return this.submit(strSql, BusinessBase.OperatorType.Query);
        }

        public ReturnCode addLog(string FileID, string UserID, string Type, string GroupType)
        {
            String strSql = String.Empty;
            ParameterList Params = new ParameterList();
            Params.addParameter("@UserID", UserID);
            Params.addParameter("@Type", Type);
            Params.addParameter("@GroupType", GroupType);
            // Without a FileID, only the user, type and audit columns are filled. With one, the
            // file columns are copied from the system_file row whose ID matches, and if none
            // matches, the insert adds no row.
            if (String.IsNullOrEmpty(FileID))
            {
                strSql = "Insert into  HR_PicLog(UserID,CreateUserID,CreateTime,UpdateUserID,UpdateTime,Type,groupType) \n" +
                         " values(@UserID," + SystemUsers.UserID + ",GetDate()," + SystemUsers.UserID + ",GetDate(),@Type,@GroupType) ";
            }
            else
            {
                strSql = "Insert into  HR_PicLog(FileID,FileName,URL,FileSize,Hits,SavePath,FilePoint,OrderNo,OSS,Endpoint,BucketName,FileLength,PreviewURL,UserID,  CreateUserID,CreateTime,UpdateUserID,UpdateTime,Type,GroupType) \n" +
                      " select ID,FileName,URL,FileSize,Hits,SavePath,FilePoint,OrderNo,OSS,Endpoint,BucketName,FileLength,PreviewURL,@UserID," + SystemUsers.UserID + ",GetDate()," + SystemUsers.UserID + ",GetDate(), @Type,@GroupType from system_file where ID=@FileID";
                Params.addParameter("@FileID", FileID);
            }
            return DataSource.Execute(strSql, Params);
        }

        /// <summary>
        /// 查询照片修改日志
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="PageSize"></param>
        /// <param name="Page"></param>
        /// <returns></returns>
        public DataTable QueryLog(string Condition, Int32 PageSize, Int32 Page)
        {
            DataTable InnerTable = new DataTable();
            // Rows matching Condition get consecutive identity numbers in UpdateTime DESC order,
            // which the page window later filters on. Condition may refer to A, to U (joined on
            // the updater, so entries whose updater has no System_Users row are left out) and to B
            // (the subject user).
            string TableSql = "CREATE TABLE #Temp_log(ID	BIGINT IDENTITY(1,1),LogID	BIGINT) \n"
                + " DECLARE @Obtelix_count INT \n"
                + " INSERT INTO #Temp_log(LogID)\n "
                + " SELECT A.ID \n"
                + "FROM HR_PicLog A WITH(NOLOCK) \n"
                + "Inner Join System_Users U WITH(NOLOCK) On A.UpdateUserID=U.UserID \n"
                + " LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID = B.UserID \n"
                + " WHERE 1=1 " + Condition + " \n"
                + " ORDER BY A.UpdateTime DESC \n";
            // The total is kept in a variable and returned on every row as Obtelix_count, giving
            // the count across all pages.
            TableSql += " SELECT @Obtelix_count=COUNT(*) FROM #Temp_log \n";

            //查询页面表数据
            TableSql += " SELECT @Obtelix_count AS Obtelix_count,A.*,\n" 
                     + "B.UserName,case when A.Type=1 then '新增' when  A.Type=2 then '修改' when A.Type='3' then '删除' end as TypeName \n"
                     + "FROM HR_PicLog A WITH(NOLOCK) \n"
                     + "Inner JOIN #Temp_log T ON T.LogID=A.ID \n"
                     + "LEFT JOIN System_Users B WITH(NOLOCK) ON A.UpdateUserID = B.UserID \n"
                     + "WHERE T.ID Between (@Page*@PageSize+1) AND (@Page*@PageSize+@PageSize)";
            TableSql += " ORDER BY A.UpdateTime DESC \n";
            // Dropping the table in the same batch lets a later call on the same session create
            // #Temp_log again.
            TableSql += " Drop Table #Temp_log ";
            ParameterList Params = new ParameterList();
            // Page is zero-based: Page=2 with PageSize=20 selects T.ID between 41 and 60. The
            // returned UserName is the updater's name, and TypeName is null for Type values other
            // than 1, 2 or 3.
            Params.addParameter("@Page", System.Data.SqlDbType.Int, 0, Page);
            Params.addParameter("@PageSize", System.Data.SqlDbType.Int, 0, PageSize);
            DataSource.Query(TableSql, Params, InnerTable);
            Params.clare();
            return InnerTable;
        }

        /// <summary>
        /// 添加一条记录
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="fireType">动火类型</param>
        /// <param name="workEndDate">作业结束时间（yyyy-mm-dd）</param>
        /// <param name="remark">备注</param>
        /// <param name="operatorUserID">操作人Id</param>
        /// <param name="outFileId">返回文件目录Id</param>
        /// <returns></returns>
        public Int64 add(string title, string userID, string departmentId, string fireType, string workEndDate, string remark, string operatorUserID, string cancle, string isDifficulty, string certificateName,out Int64 outFileId)
        {
            // The business number is one more than getMaxBusinessId returns; it is stored as
            // fireId and is what the method returns on success, not the primary key.
            Int64 maxBusinessId = getMaxBusinessId() + 1; //记录的id（不是主键id）
            Int64 fileId = new SystemFile().getFileId();
            outFileId = -1;
            base.Parameters.addParameter("@fireId", Convert.ToString(maxBusinessId));
            base.Parameters.addParameter("@title", title);
            base.Parameters.addParameter("@userID", userID);
            base.Parameters.addParameter("@departmentId", departmentId);
            base.Parameters.addParameter("@fireType", fireType);
            base.Parameters.addParameter("@workEndDate", workEndDate);
            // @remark is added only when it is non-null, so a null remark is not part of the
            // parameter set sent to submit.
            if (remark != null)
                base.Parameters.addParameter("@remark", remark);
            base.Parameters.addParameter("@operatorUserID", operatorUserID);
            base.Parameters.addParameter("@cancleCN", cancle);
            base.Parameters.addParameter("@isDifficulty", isDifficulty);
            base.Parameters.addParameter("@certificateName", certificateName);
            base.Parameters.addParameter("@fileID", PublicFuction.CNullToStr(fileId));
            // Built from the short date and time strings, so its format follows the thread's
            // current culture.
            base.Parameters.addParameter("@OperationDate", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            Int64 ret = base.submit(
                BusinessBase.OperatorType.Add,
                BusinessBase.LoggerType.Add);
            // On success, the business number is returned and the file id is handed out; a
            // negative submit result is returned as is, and outFileId stays -1.
            if (ret >= 0)
            {
                outFileId = fileId;
                return maxBusinessId;
            }
            return ret;
        }
        /// <summary>
        /// 删除一条记录
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public Int32 delete(long Id)
        {
            
            // Id is a long, so the condition text can only hold a number.
            base.Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return base.submit(OperatorType.Delete);
        }

        /// <summary>
        /// 修改一条记录
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public Int32 update(string title, string userID, string departmentId, string fireType, string workEndDate, string remark,string cancle, string Id)
        {

            base.Parameters.addParameter("@title", title);
            base.Parameters.addParameter("@userID", userID);
            base.Parameters.addParameter("@departmentId", departmentId);
            base.Parameters.addParameter("@fireType", fireType);
            base.Parameters.addParameter("@workEndDate", workEndDate);
            if (remark != null)
                base.Parameters.addParameter("@remark", remark);
            base.Parameters.addParameter("@cancleCN", cancle);
            base.Parameters.addParameter("@OperationDate", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
            // Id goes through CNullToInt64 before it is placed in the condition, so only a number
            // reaches the SQL text.
            base.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(Id));
            return base.submit(OperatorType.Edit);
        }
    }
}
