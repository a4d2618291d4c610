/*
 * Keeps the shared library of assessment targets in HR_AssessTarget_Library. TargetKind.SaveDetail
 * copies rows from here into templates. Reads return DataTables, whole or paged, with the last
 * editor's name. Save converts expression fields, stamps user and time, and inserts or updates by
 * the ID it receives. CheckTargetName is a separate call that callers make before Save.
 */
using System.Collections.Generic;
using System.Data;
using COSystemLib.Base;

namespace HumanResourceLib.Assess
{
    public class TargetLibrary : COSystemLib.BusinessBase
    {
        public TargetLibrary()
            : base("HR_AssessTarget_Library") { }

        /// <summary>
        /// Condition is appended raw after "WHERE 1=1 " and must start with " AND ". An empty
        /// string lists the whole library ordered by OrderID, then ID.
        /// </summary>
        public DataTable Query(string Condition)
        {


            string SQL = @"SELECT A.*,D.UserName
                        FROM dbo.HR_AssessTarget_Library A WITH(NOLOCK)
                        LEFT JOIN System_Users D  WITH(NOLOCK) ON A.UpdateUserID=D.UserID
                        WHERE 1=1 ";
            if (Condition != "")
            {
                SQL += Condition;
            }
            SQL += " Order By A.OrderID,A.ID";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SQL, null, dt);

            return dt;
        }

        /// <summary>
        /// Query_Page builds the statement from these parts and returns only the requested page
        /// through dt.
        /// </summary>
        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            string Columns = " A.*,D.UserName";
            string From = @" HR_AssessTarget_Library A WITH(NOLOCK)
                        LEFT JOIN System_Users D  WITH(NOLOCK) ON A.UpdateUserID=D.UserID";
            string OrderBy = " A.OrderID,A.ID";
            int TotalRecords = 0;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(From, Columns, OrderBy, Condition, PageSize, PageIndex, TotalRecords, out dt);
            return dt;
        }

        /// <summary>
        /// Returns zero or one row for the library ID.
        /// </summary>
        public DataTable GetTarget(long ID)
        {
            string SQL = "Select A.* From HR_AssessTarget_Library A WITH(NOLOCK) Where A.ID=@ID";
            DataTable dtResult = new DataTable();

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            COSystemLib.DataSource.Query(SQL, pl, dtResult);

            return dtResult;
        }

        /// <summary>
        /// Parses SaveString into column/value pairs. If ExpressChinese is absent, it copies
        /// Express before the expression conversions. It then follows the same ID rule as
        /// TargetKind.Save: an ID above 0 updates that row, and anything else inserts. The string
        /// must not carry CreateUserID, UpdateUserID or UpdateTime, since Hashtable.Add throws on
        /// duplicates.
        /// </summary>
        public COSystemLib.Base.ReturnCode Save(string SaveString)
        {
            System.Collections.Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(SaveString);
            if (!ht.ContainsKey("ExpressChinese"))
            {
                ht.Add("ExpressChinese", ht["Express"]);
            }
             if (ht.ContainsKey("Express"))
            {
                ht["Express"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["Express"].ToString());
            }
             if (ht.ContainsKey("HalfYearExpress"))
             {
                 ht["HalfYearExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["HalfYearExpress"].ToString());
             }
             if (ht.ContainsKey("QuarterExpress"))
             {
                 ht["QuarterExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["QuarterExpress"].ToString());
             }
             if (ht.ContainsKey("ThirdQuarterExpress"))
             {
                 ht["ThirdQuarterExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["ThirdQuarterExpress"].ToString());
             }
             if (ht.ContainsKey("FourthQuarterExpress"))
             {
                 ht["FourthQuarterExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["FourthQuarterExpress"].ToString());
             }
            long ID= 0;
            if (ht["ID"] != null)
            {
                ID = PublicFuction.CNullToInt64(ht["ID"]);
                ht.Remove("ID");
            }
            if (ID > 0)
            {
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            else
            {
                ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            ht.Add("UpdateTime", "GetDate()");

            string SQL = string.Empty;
            if (ID > 0)
            {
                SQL = PublicFunction.GetUpdateSql(ht, "HR_AssessTarget_Library", ID);
            }
            else
            {
                SQL = PublicFunction.GetInsertSql1(ht, "HR_AssessTarget_Library");
            }
            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL, null);
            return rc;
        }

        /// <summary>
        /// Target names are unique across the whole library, not per group. Pass 0 as ID for a new
        /// target so every row is compared. If a match is found, Code becomes -100.
        /// </summary>
        public COSystemLib.Base.ReturnCode CheckTargetName(long ID, string TargetName)
        {
            string SQL = @"Select * From HR_AssessTarget_Library A WITH(NOLOCK) WHERE A.TargetName=@TargetName AND A.ID<>@ID";

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@TargetName", SqlDbType.VarChar, 0, TargetName);

            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(SQL, pl, dt);
            if (dt.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = "在考核指标中已存在名称为‘"+TargetName+"’的考核指标，不能新增";
            }
            return rc;
        }

        /// <summary>
        /// Removes only the library row. Copies already made into HR_AssessTarget_KindDetail are
        /// separate rows that this statement does not touch.
        /// </summary>
        public COSystemLib.Base.ReturnCode DelTarget(long ID)
        {
            string SQL="DELETE From HR_AssessTarget_Library Where ID=@ID";
           
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
               
            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL,pl);
            return rc;
        }
    }
}
