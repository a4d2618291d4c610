/*
 * Manages HR_Fire rows through BusinessBase, which is built with that table name and holds the
 * Parameters collection. add, update and delete fill Parameters before calling submit. Reads go
 * two ways: findbyFireId submits a select through the base, while query runs a joined select
 * directly through DataSource, newest WorkEndDate first. Before inserting, add computes the next
 * fireId from the current maximum and reserves a file id from SystemFile.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;
using COSystemLib.Ado;


namespace HumanResourceLib.HumanInfo
{
    public class Fire : COSystemLib.BusinessBase
    {
        //当前系统所属表名
        public Fire()
            : base("HR_Fire")
        {
        }

        /// <summary>
        /// Returns the int result of the base submit for the select, not a table. A null or empty
        /// fireId selects the whole table.
        /// </summary>
        public int findbyFireId(string fireId)
        {
            String selectString = " SELECT * FROM " + TableName + " WITH(NOLOCK) ";
            if (fireId != null && !fireId.Equals(""))
            {
                selectString += " WHERE fireId = '" + fireId.Replace("'", "''") + "'";
            }
            return ((BusinessBase)this).submit(selectString, OperatorType.Select);
        }

        public DataTable query(String condition)
        {
            String selectString = " SELECT A.*,B.UserName,C.DepartmentName,D.ParamValueName,CONVERT(VARCHAR(10),A.WorkEndDate,120) AS NewWorkEndDate \n" +
                "From HR_Fire A WITH(NOLOCK) \n" +
                "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                "LEFT JOIN System_department C WITH(NOLOCK) on A.DepartmentID = C.DepartmentID \n" +
                "LEFT JOIN System_ParamValue D WITH(NOLOCK) on A.FireType = D.ParamValue AND D.ParamTypeID=22";

            // condition is placed right after WHERE, so it must be a full predicate without a
            // leading AND. A null condition leaves the select unfiltered.
            if (condition != null)
            {
                selectString += " WHERE " + condition;
            }
            // The ordering is appended after any filter, so it applies whether or not a condition
            // was given.
            selectString += " order by A.workenddate desc \n";

            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, (ParameterList)null, dataTable);
            return dataTable;
        }

        /// <summary>
        /// ISNULL turns the MAX of an empty table into 0, so the first fireId that add assigns is
        /// 1. The base implementation is used only when no row comes back.
        /// </summary>
        public override long getMaxBusinessId()
        {
            string selectString = " SELECT ISNULL(MAX(fireId),0) AS MaxID FROM " + TableName + " WITH(NOLOCK) ";
            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, (ParameterList)null, dataTable);
            if (dataTable != null && dataTable.Rows.Count > 0)
                return Convert.ToInt64(dataTable.Rows[0].ItemArray[0]);
            else return base.getMaxBusinessId();
        }


        public long add(String title, String userID, String departmentId, String fireType, String workEndDate, String remark, String operatorUserID,
                        String cancle, string isDifficulty, string certificateName,out long outFileId)
        {

            // The new id is the current maximum plus one; a maximum of 41 gives fireId 42.
            long FireID = getMaxBusinessId() + 1;

            // The file id is reserved before the insert and is stored in the @fileID column of the
            // new row.
            long FileId = (new SystemFile()).getFileId();
            // outFileId stays -1 unless the insert returns a non-negative result.
            outFileId = -1;

            Parameters.addParameter("@fireId", Convert.ToString(FireID));
            Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            Parameters.addParameter("@departmentId", departmentId);
            Parameters.addParameter("@fireType", fireType);
            Parameters.addParameter("@workEndDate", workEndDate);
            // A null remark leaves the parameter out, so the insert does not set that column.
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            Parameters.addParameter("@operatorUserID", operatorUserID);
            Parameters.addParameter("@cancleCN", cancle);
            Parameters.addParameter("@isDifficulty", isDifficulty);
            Parameters.addParameter("@certificateName", certificateName);
            Parameters.addParameter("@fileID", PublicFuction.CNullToStr((Object)FileId));
            // OperationDate joins the short date and short time strings, so its text follows the
            // current culture.
            Parameters.addParameter("@OperationDate", (System.DateTime.Now).ToShortDateString() + " " + (System.DateTime.Now).ToShortTimeString());
            long ret = 0;
            ret = ((BusinessBase)this).submit(OperatorType.Insert, LoggerType.Ignore);
            // On success the method returns the new fireId instead of the submit result, and
            // outFileId receives the reserved file id. A negative submit result is returned
            // unchanged.
            if (ret >= 0)
            {
                outFileId = FileId;
                ret = FireID;
            }
            return ret;
        }

        public int delete(long Id)
        {
            // The condition matches the ID column, not fireId.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return ((BusinessBase)this).submit(OperatorType.Delete);
        }

        public int update(String title, String userID, String departmentId, String fireType, String workEndDate, String remark,
                         String cancle, String Id)
        {
            Parameters.addParameter("@title", title);
            Parameters.addParameter("@userID", userID);
            Parameters.addParameter("@departmentId", departmentId);
            Parameters.addParameter("@fireType", fireType);
            Parameters.addParameter("@workEndDate", workEndDate);
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            Parameters.addParameter("@cancleCN", cancle);
            Parameters.addParameter("@OperationDate", (System.DateTime.Now).ToShortDateString() + " " + (System.DateTime.Now).ToShortTimeString());
            // Id is quoted as a string literal, with single quotes doubled.
            Parameters.addConditions("AND", "ID='" + Id.Replace("'", "''") + "'");
            return ((BusinessBase)this).submit(OperatorType.Update);
        }
    }
}
