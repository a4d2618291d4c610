/*
 * Registers attachments: getFileId reserves a group ID from a stored procedure, then Add inserts
 * one System_File row per file, with that ID carried in the Hashtable.
 */
using System.Collections;
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 附件（表 System_File）：一组附件共用一个 FileID
    /// </summary>
    public class SystemFile
    {
        /// <summary>
        /// 取新的附件组编号（存储过程 System_File_NewID），失败为 0
        /// </summary>
        public long getFileId()
        {
            DataTable dt = new DataTable();
            DataSource.RunProc("System_File_NewID", null, dt);
            // 0 means the procedure returned no row.
            return dt.Rows.Count > 0 ? PublicFuction.CNullToInt64(dt.Rows[0]["FileID"]) : 0;
        }

        /// <summary>
        /// 登记附件：FileID、FileName、SavePath、URL、DateTime、FileSize
        /// </summary>
        public ReturnCode Add(Hashtable ht)
        {
            // GetInsertSql1 builds the whole INSERT statement from ht, so Execute receives no
            // parameter list.
            return DataSource.Execute(PublicFunction.GetInsertSql1(ht, "System_File"), null);
        }
    }
}
