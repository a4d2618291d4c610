/*
 * Reads and writes monthly salary add-on data: per-user, per-month amounts in
 * HR_SalaryMonthAdditional, the item definitions in HR_SalaryMonthAdditionalSet, per-user-month
 * review rows in HR_SalaryMonthAdditional_Check, and an amount-change log in
 * HR_SalaryUserAdditionLog. The query methods join users, departments and parameter names, and
 * take raw SQL condition fragments that are appended after "where 1=1". When no add-on rows match,
 * the user-listing queries fall back to listing users with the requested month filled in. The
 * write paths build one SQL batch per call that logs the amount change, upserts the detail row
 * and, in the horizontal path, ensures a Check row exists. Batches run through DataSource with
 * @SalaryMonth, @Remark and @Cycle bound as parameters.
 */
using System;
using System.Collections;
using System.Web;
using System.Data;
using COSystemLib.Base;
using COSystemLib;
using Ado = COSystemLib.Ado;
using System.Text;
using COSystemLib.Ado;

using HttpContext = System.Web.HttpContext;

namespace HumanResourceLib.Salary
{
    public class SalaryMonthAdditional : BusinessBase
    {
        public SalaryMonthAdditional()
            : base("HR_SalaryMonthAdditional")
        {

        }

        #region Query_Page

        /// <summary>
        /// Returns one row per detail record, not per user, paged by DataSource.Query_Page and
        /// ordered on the department order string. The inner join drops detail rows whose UserID
        /// has no System_Users row, unlike the other queries here, which use left joins. Condition
        /// must be a complete SQL predicate fragment in whatever form Query_Page expects.
        /// </summary>
        public DataTable Query(string Condition, int PageSize, int PageIndex
            )
        {
            string StrColumns = @" A.UserID,C.UserName,a.SalaryMonth,a.PayMonth,D.DepartmentName,D.AncestorName,D.DepartmentID,  c.workdate,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName  ";
            string StrTables = @"  HR_SalaryMonthAdditional A WITH(NOLOCK) 
 inner JOIN System_Users C  WITH(NOLOCK) ON A.UserID=C.UserID  LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID  LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30'  LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ";

            string StrColumnOrder = " d.orderstr ";
            int OrderType = 1;

            DataTable Dt = new DataTable();

            DataSource.Query_Page(StrTables, StrColumns, StrColumnOrder, Condition, PageSize, PageIndex, OrderType, out Dt);

            return Dt;
        }
        #endregion


        public DataTable Query(string condition, string condition1, string SalaryMonth, int pageSize, int currentPage, 
            string orderby, out int totalCount
            )
        {
            // The default order groups rows by department order, then post parameter order, then
            // business parameter order, so rowIndex numbering stays stable between pages.
            orderby = String.IsNullOrEmpty(orderby) ? " d.orderstr,p1.orderid,p2.orderid " : orderby;
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("select * from ");
            strSql.AppendLine("(");
            // The paging is done in SQL: rows are numbered with row_number() over the chosen
            // order, and the outer where keeps one window of those numbers.
            strSql.AppendLine("\t    select row_number()over (order by " + orderby + ") rowIndex,");
            strSql.AppendLine("         A.*,C.UserName,D.DepartmentName,D.AncestorName,D.DepartmentID, ");
            strSql.AppendLine("         c.workdate,c.PostTitle,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName ");
            // The distinct subquery collapses the per-item detail rows to one row per user, salary
            // month and pay month, so a user with several add-on items shows once for each month.
            strSql.AppendLine("     from( select distinct a.userid,a.SalaryMonth,a.PayMonth from HR_SalaryMonthAdditional A WITH(NOLOCK)) a ");
            strSql.AppendLine("     left JOIN System_Users C  WITH(NOLOCK) ON A.UserID=C.UserID ");
            strSql.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
            strSql.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
            strSql.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
            // condition is spliced in raw after "where 1=1", so it must begin with a connector
            // such as " and ..." and may only reference the aliases a, C, D, p1 and p2.
            strSql.AppendLine("     where 1=1 " + condition);
            strSql.AppendLine(") mail");
            // currentPage is zero-based. For example, pageSize 20 and currentPage 2 give "between
            // 41 and 60", which is the third page.
            strSql.AppendLine("where mail.rowIndex between " + (pageSize * currentPage + 1) + " and  " + pageSize * (currentPage + 1));
            strSql.AppendLine(" ");
            // This second statement in the same batch becomes Tables[1]. It counts distinct users
            // over the raw detail rows, so totalCount is a number of users, while each page row is
            // a user and month combination.
            strSql.AppendLine("select COUNT(distinct A.userid ) ");
            strSql.AppendLine("     from HR_SalaryMonthAdditional A WITH(NOLOCK) ");
            strSql.AppendLine("     left JOIN System_Users C  WITH(NOLOCK) ON A.UserID=C.UserID ");
            strSql.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
            strSql.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
            strSql.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
            strSql.AppendLine("     where 1=1 " + condition);
            DataSet dsCount = new DataSet();
            DataSource.Query(strSql.ToString(), dsCount);
            DataTable dt = dsCount.Tables[0];
            // An empty page, including one requested past the last record, switches to the
            // fallback. The fallback lists users from System_Users filtered by condition1 and
            // stamps each row with the requested SalaryMonth.
            if (dt.Rows.Count <= 0 || dt == null)
            {
                DataSet dsCount2 = new DataSet();
                StringBuilder strSql1 = new StringBuilder();
                strSql1.AppendLine("select * from ");
                strSql1.AppendLine("(");
                strSql1.AppendLine("\t    select row_number()over (order by " + orderby + ") rowIndex,");
                // The month is written into the SQL as a literal after PublicFuction.CNullToDate
                // formats it with the "yyyy-MM" pattern. Fallback rows carry no PayMonth and no
                // detail columns from A.*.
                strSql1.AppendLine("         c.UserID,'" + PublicFuction.CNullToDate(SalaryMonth, "yyyy-MM") + "' as SalaryMonth,C.UserName,D.DepartmentName,D.AncestorName,D.DepartmentID,");
                strSql1.AppendLine("         c.workdate,c.PostTitle,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName ");
                strSql1.AppendLine("     from System_Users C  WITH(NOLOCK) ");
                strSql1.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
                strSql1.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
                strSql1.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
                strSql1.AppendLine("     where 1=1 " + condition1);
                strSql1.AppendLine(") mail");
                strSql1.AppendLine("where mail.rowIndex between " + (pageSize * currentPage + 1) + " and  " + pageSize * (currentPage + 1));
                strSql1.AppendLine(" ");
                strSql1.AppendLine("select COUNT(C.userid ) ");
                strSql1.AppendLine("     from System_Users C  WITH(NOLOCK) ");
                strSql1.AppendLine("     LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID ");
                strSql1.AppendLine("     LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30' ");
                strSql1.AppendLine("     LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501' ");
                strSql1.AppendLine("     where 1=1 " + condition1);
                DataSource.Query(strSql1.ToString(), dsCount2);
                dt = dsCount2.Tables[0];
                // In the fallback, totalCount is the number of users that match condition1, read
                // from the batch's second result set.
                totalCount = PublicFuction.CNullToInt(dsCount2.Tables[1].Rows[0][0]);
            }
            else
            {
                totalCount = PublicFuction.CNullToInt(dsCount.Tables[1].Rows[0][0]);
            }
            return dt;
        }


        /// <summary>
        /// Same shape as the paged query but returns every match. Condition filters detail rows;
        /// when nothing matches, Condition1 filters the user list used by the fallback. An empty
        /// string skips the filter entirely.
        /// </summary>
        public DataTable QueryAll(string Condition, string Condition1,string SalaryMonth)
        {
            DataTable dt = new DataTable();
            string strSql = "select distinct A.UserID,C.UserName,a.SalaryMonth,a.PayMonth,D.DepartmentName,D.AncestorName,D.DepartmentID,  c.workdate,c.PostTitle,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName   from  HR_SalaryMonthAdditional A WITH(NOLOCK)  LEFT JOIN System_Users C WITH(NOLOCK) ON A.UserID=C.UserID  LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID  LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30'  LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501'  where 1=1 ";
            if (Condition != "")
            {
                strSql += Condition;
            }

            DataSource.Query(strSql, null, dt);
            if (dt == null || dt.Rows.Count <= 0)
            {
                string strSql2 = "select distinct C.UserID,C.UserName,'" + PublicFuction.CNullToDate(SalaryMonth,"yyyy-MM") + "' as SalaryMonth,D.DepartmentName,D.AncestorName,D.DepartmentID,  c.workdate,c.PostTitle,p1.ParamValueName as PostName,p2.ParamValueName as BusinessName   from  System_Users C  WITH(NOLOCK)  LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID  LEFT JOIN System_ParamValue p1 WITH(NOLOCK) ON c.post=p1.paramvalue and p1.ParamTypeID='30'  LEFT JOIN System_ParamValue p2 WITH(NOLOCK) ON c.Business=p2.paramvalue and p2.ParamTypeID='10400501'  where 1=1 ";
                if (Condition1 != "")
                {
                    strSql2 += Condition1;
                }
                // The fallback fills the same DataTable that the empty first query used, so
                // callers always get back the one instance created above.
                DataSource.Query(strSql2, null, dt);                              
            }           
            return dt;
        }

        /// <summary>
        /// Returns full detail rows, each with its item name, its review status and the Check row's
        /// ID exposed as CheckID. The Check join matches on SalaryMonth and UserID, so every item
        /// row for a user and month shows the same status.
        /// </summary>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            string strSql = @"Select  B.AdditionalSetName,C.Status,C.ID As CheckID,U.UserName,A.*  
 From HR_SalaryMonthAdditional A WITH(NOLOCK) 
 Left join HR_SalaryMonthAdditionalSet B WITH(NOLOCK) ON A.AdditionalSetID=B.ID 
 LEFT JOIN HR_SalaryMonthAdditional_Check C WITH(NOLOCK) ON A.SalaryMonth=C.SalaryMonth AND A.UserID=C.UserID 
 Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 Where 1=1  
";

            if (Condition != "")
            {
                strSql += Condition;
            }
            // Condition is appended before this ORDER BY, so it must not contain its own ORDER BY
            // clause.
            strSql += " Order by A.ID,B.OrderID \n";
            DataSource.Query(strSql, null, dt);

            return dt;
        }

        /// <summary>
        /// Lists the active item definitions (IsDel=0) in display order. When the system parameter
        /// lookup returns "1", the inner join limits the list to the items that
        /// HR_SalaryMonthAdditional_UserRight grants to the current user.
        /// </summary>
        public DataTable QueryOrderBy(string Condition)
        {
            string strSql = @"Select A.* From HR_SalaryMonthAdditionalSet A WITH(NOLOCK) 
";
            if (new Ado.SystemParamValue().getParamValue("10402029", "1").Equals("1"))
            {
                strSql += " INNER JOIN HR_SalaryMonthAdditional_UserRight B ON A.ID=B.AdditionalSetID AND B.UserID='" + SystemUsers.UserID.ToString() + "'";
            }
            strSql += " Where A.IsDel=0 \n";
            if (!string.IsNullOrEmpty(Condition)) strSql += Condition;
            strSql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Lists all item definitions, including disabled ones. Each row gets a type name from
        /// parameter type 10402035 and a text status label derived from IsDel, with null treated as
        /// 0.
        /// </summary>
        public DataTable QueryAdditional(string Condition)
        {
            string strSql = @"Select A.*,B.ParamValueName AdditionalSetTypeName,Case When Isnull(IsDel,0)=1 then '停用' else '启用' end IsDelName 
 From HR_SalaryMonthAdditionalSet A WITH(NOLOCK) 
 Left Join System_paramValue B WITH(NOLOCK) ON A.AdditionalSetType = B.ParamValue And ParamTypeID='10402035' Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition)) strSql += Condition;
            strSql += " Order By A.OrderID,A.ID \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Enables or disables an item definition by writing IsDel, the same flag that QueryOrderBy
        /// filters on and QueryAdditional labels. Nothing is deleted.
        /// </summary>
        public ReturnCode Stop(long ID, long IsDel)
        {
            ReturnCode rCode = new ReturnCode();
            string strSql = @"Update HR_SalaryMonthAdditionalSet Set IsDel=@IsDel 
 Where ID=@ID 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@IsDel", SqlDbType.Int, 0, IsDel);
            rCode = DataSource.Execute(strSql, pl);
            return rCode;
        }

        /// <summary>
        /// Deletes an item definition only if no detail row references it. Otherwise it returns
        /// Code -100 with a message and leaves the table untouched.
        /// </summary>
        public ReturnCode Del(long ID)
        {
            ReturnCode rCode = new ReturnCode();
            // Because of the where on B.ID, the left join behaves like an inner join here: a row
            // is returned only when some detail row has AdditionalSetID equal to @ID.
            string strSql = @"Select 1 From HR_SalaryMonthAdditional A WITH(NOLOCK) 
 LEFT JOIN HR_SalaryMonthAdditionalSet B WITH(NOLOCK) ON A.AdditionalSetID=B.ID 
 Where B.ID=@ID 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            if (dt.Rows.Count > 0)
            {
                rCode.Code = -100;
                rCode.Summary = "该薪酬填报项已经被使用，不能删除！";
                return rCode;
            }
            else
            {
                ParameterList pl1 = new ParameterList();
                pl1.addParameter("@ID", SqlDbType.BigInt, 0, ID);
                strSql = @" DELETE FROM HR_SalaryMonthAdditionalSet WHERE ID =@ID 
";
                rCode = DataSource.Execute(strSql, pl1);
            }
            return rCode;
        }

        /// <summary>
        /// Inserts or updates one item definition, then re-runs HR_SalaryMonthAdditional_CreateView
        /// in the same batch, so the view is rebuilt after every save. Any exception, including one
        /// from parsing, is returned as Code -100 carrying the exception message.
        /// </summary>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode rCode = new ReturnCode();
            Hashtable htCon;
            StringBuilder strSql = new StringBuilder();
            try
            {
                // Only the first segment before a 'ζ' is used; it is turned into a column-to-value
                // Hashtable by Str2HashTable.
                string[] Str = SaveString.Split(new char[] { 'ζ' });
                htCon = COSystemLib.Base.PublicFunction.Str2HashTable(Str[0]);
                // An ID key marks an update. The key is removed so GetUpdateSql does not treat ID
                // as a column to set, and its value becomes the target row.
                if (htCon["ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(htCon["ID"]);
                    htCon.Remove("ID");
                    strSql.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(htCon, "HR_SalaryMonthAdditionalSet", ID));
                }
                else
                {
                    // For inserts, CreateUserID and CreateDate are filled with the current user
                    // and the server's local time, but only when the caller did not supply them.
                    if (htCon["CreateUserID"] == null)
                    {
                        htCon.Add("CreateUserID", SystemUsers.UserID.ToString());
                    }
                    if (htCon["CreateDate"] == null)
                    {
                        htCon.Add("CreateDate", System.DateTime.Now.ToString());
                    }
                    strSql.Append(COSystemLib.Base.PublicFunction.GetInsertSql(htCon, "HR_SalaryMonthAdditionalSet"));

                }
                strSql.Append(" exec HR_SalaryMonthAdditional_CreateView");

                if (strSql.Length > 0) rCode = DataSource.Execute(strSql.ToString());
            }
            catch (Exception ex)
            {
                rCode.Code = -100;
                rCode.Summary = ex.Message;
            }
            return rCode;
        }

        public DataTable QueryUser(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_SalaryMonthAdditional_QueryUser", pl, dt);
            return dt;
        }

        /// <summary>
        /// Same parameter handling as QueryUser, but it calls the vertical-layout procedure.
        /// </summary>
        public DataTable QueryUserVertical(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_SalaryMonthAdditional_QueryUserVertical", pl, dt);
            return dt;
        }

        /// <summary>
        /// Removes only the temp rows that the current user created, leaving other users' pending
        /// rows in HR_SalaryMonthAdditionalTemp untouched.
        /// </summary>
        public ReturnCode DeleteTemp()
        {
            string strSql = "Delete FROM HR_SalaryMonthAdditionalTemp WHERE CreateUserID=@UserID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            ReturnCode rCode = new ReturnCode();
            rCode = DataSource.Execute(strSql, pl);
            return rCode;
        }

        /// <summary>
        /// Runs HR_SalaryMonthAdditional_Save for the current user and returns whatever table the
        /// procedure produces. The procedure's own logic decides which rows it saves.
        /// </summary>
        public DataTable SaveAll()
        {

            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_SalaryMonthAdditional_Save", pl, dt);
            return dt;
        }

        public ReturnCode Check(string IDs, string Status)
        {
            ReturnCode rCode = new ReturnCode();
            string strSql = @"Update HR_SalaryMonthAdditional_Check Set Status=@Status 
 Where ID IN (SELECT F1 FROM f_splitstr(@IDs,',')) 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@IDs", SqlDbType.VarChar, 0, IDs);
            pl.addParameter("@Status", System.Data.SqlDbType.VarChar, 10, Status);
            rCode = DataSource.Execute(strSql, pl);
            return rCode;
        }

        /// <summary>
        /// Sets the status on detail rows directly and stamps them with the current user as auditor
        /// and the server time as the audit time. This is the counterpart of Check for the vertical
        /// layout, which keeps its status on the detail rows.
        /// </summary>
        public ReturnCode VerticalCheck(string IDs, string Status)
        {
            ReturnCode rCode = new ReturnCode();
            string strSql = @"Update HR_SalaryMonthAdditional Set Status=@Status,AuditUserID='"+SystemUsers.UserID+@"',AuditTime=Getdate() 
 Where ID IN (SELECT F1 FROM f_splitstr(@IDs,',')) 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@IDs", SqlDbType.VarChar, 0, IDs);
            pl.addParameter("@Status", System.Data.SqlDbType.VarChar, 10, Status);
            rCode = DataSource.Execute(strSql, pl);
            return rCode;
        }

        public ReturnCode WorkCheckReset(Hashtable ht)
        {
            ReturnCode rCode = new ReturnCode();
            ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            rCode = DataSource.RunProc("HR_SalaryMonthAdditional_WorkCheckReset", pl);
            return rCode;
        }

        /// <summary>
        /// Deletes detail rows by a comma-separated ID list. Log and Check rows for those users are
        /// not touched.
        /// </summary>
        public ReturnCode VerticalDelete(string IDs)
        {
            ReturnCode rCode = new ReturnCode();
            string strSql = @"Delete From HR_SalaryMonthAdditional 
 Where ID IN (SELECT F1 FROM f_splitstr(@IDs,',')) 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@IDs", SqlDbType.VarChar, 0, IDs);
            rCode = DataSource.Execute(strSql, pl);
            return rCode;
        }

        /// <summary>
        /// Saves one user's month in the horizontal layout. The keys WorkDay, RealDay and Remark
        /// hold the day counts and note; every other key is an item ID mapped to an amount. For
        /// example, {WorkDay:22, RealDay:20, Remark:"x", "5":"300"} first writes the day counts and
        /// note, then saves 300 for item 5.
        /// </summary>
        public ReturnCode Update(string UserID, string SalaryMonth, Hashtable ht)
        {
            ReturnCode rCode = new ReturnCode();
            StringBuilder sb = new StringBuilder();
            decimal workday = PublicFuction.CNullToDec(ht["WorkDay"]);
            decimal realDay = PublicFuction.CNullToDec(ht["RealDay"]);
            string remark = Convert.ToString(ht["Remark"]);
            StringBuilder strSql = new StringBuilder();
            strSql.Append(getUpdateSql(PublicFuction.CStrToInt64(UserID), workday, realDay));
            ParameterList pl = new ParameterList();
            pl.addParameter("@SalaryMonth", SqlDbType.VarChar, 0, SalaryMonth ?? "");
            pl.addParameter("@Remark", SqlDbType.NVarChar, 0, remark ?? "");
            // The day and remark batch runs first and by itself, and a negative code stops the
            // method before any amounts are written. Exceptions from this first batch are not
            // caught here.
            if (strSql.Length > 0) rCode = DataSource.Execute(strSql.ToString(), pl);
            if (rCode.Code < 0) return rCode;
            // These keys are removed from the caller's Hashtable itself, so that only item-ID keys
            // remain for the loop. The caller sees the Hashtable without them afterwards.
            ht.Remove("Remark");
            ht.Remove("WorkDay");
            ht.Remove("RealDay");
            try
            {
                if (ht.Count > 0)
                {
                    // Every item adds its own log, upsert and Check block to one batch, so all the
                    // amounts for the user and month are sent in a single Execute.
                    foreach (DictionaryEntry dr in ht)
                    {
                        long ID = PublicFuction.CNullToInt64(dr.Key);
                        decimal Money = PublicFuction.CNullToDec(dr.Value);
                        sb.Append(getUserWellUpdateSql(PublicFuction.CStrToInt64(UserID), Money, ID, workday, realDay));
                    }
                    if (sb.Length > 0)
                    {
                        ParameterList pl1 = new ParameterList();
                        pl1.addParameter("@SalaryMonth", SqlDbType.VarChar, 0, SalaryMonth ?? "");
                        rCode = DataSource.Execute(sb.ToString(), pl1);
                    }
                }
            }
            catch (Exception ex)
            {
                rCode.Code = -100;
                rCode.Summary = ex.Message;
            }

            return rCode;

        }

        #region private string getUserWellUpdateSql(long UserID, decimal Money, long AdditionalSetID, decimal workday, decimal realDay)
        private string getUserWellUpdateSql(long UserID, decimal Money, long AdditionalSetID, decimal workday, decimal realDay)
        {
            string userId = HttpContext.Current.Session["UserID"].ToString();

            StringBuilder sb = new StringBuilder();
            // The inner select keeps only the newest log row per user and item, the one with no
            // higher ID. A log row is inserted only when such a row exists and its NewMoney
            // differs from Money, so the first amount ever saved for a user and item produces no
            // log row.
            sb.Append(@" Insert Into HR_SalaryUserAdditionLog(UserID,AdditionalID,OldMoney,NewMoney,CreateUserID,UpdateUserID,UpdateTime) 
  Select " + UserID + "," + AdditionalSetID + ",IsNull(A.NewMoney,0)," + Money +
                @"," + userId + @"," + userId + @",GETDATE()
       From 
       (
          SELECT A.* FROM HR_SalaryUserAdditionLog A WITH(NOLOCK)
          WHERE  A.UserID=" + UserID + @" AND 
          NOT EXISTS(SELECT 1 FROM HR_SalaryUserAdditionLog B WITH(NOLOCK) WHERE A.UserID=B.UserID
              AND A.AdditionalID=B.AdditionalID AND A.ID<B.ID)
     ) A
      Where A.UserID=" + UserID + @"  and A.AdditionalID=" + AdditionalSetID + @" And A.NewMoney!=" + Money + "  \n");

            // Numbers are written into the SQL as literals through decimal.ToString, so the text
            // they produce depends on the current culture; only the month is a bound parameter.
            sb.Append("IF Exists(Select 1 From HR_SalaryMonthAdditional WITH(NOLOCK) Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth and AdditionalSetID=" + AdditionalSetID + " ) \n" +
                "Begin \n" +
                "     Update HR_SalaryMonthAdditional Set [Money]=" + Money.ToString() +
                "             ,WorkDay=" + workday.ToString() + ",RealDay=" + realDay.ToString() +
                "  Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth and AdditionalSetID=" + AdditionalSetID + " \n" +
                "End \n" +
                "Else \n" +
                "Begin \n" +
                "    Insert Into HR_SalaryMonthAdditional(UserID,SalaryMonth,PayMonth,WorkDay,RealDay,AdditionalSetID,[Money],UserName,Departmentname,PostTitle,CreateDate,CreateUserID) \n" +
                "         Select " + UserID + ",@SalaryMonth,DATEADD(MONTH, -1,@SalaryMonth),"
                + workday + "," + realDay + "," + AdditionalSetID + "," + Money + ",A.UserName,D.Departmentname,A.PostTitle,GetDate()," + userId +
                @" 
            from system_users A with(nolock) 
            left join  system_department D with(nolock) on A.departmentID=D.departmentID where A.UserID=" + UserID + @" 
End 
");

            sb.Append("IF Not Exists(Select 1 From HR_SalaryMonthAdditional_Check WITH(NOLOCK) Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth ) \n" +
               "Begin \n" +
               "    Insert Into HR_SalaryMonthAdditional_Check(UserID,SalaryMonth,Status,CreateUserID,CreateTime) \n" +
               "         Select " + UserID + ",@SalaryMonth,0," + userId + @",GetDate()" + "End \n");
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Updates WorkDay, RealDay and Remark on every detail row of the user and month, across
        /// all items. If the user has no row for that month yet, it inserts one with no
        /// AdditionalSetID to hold the day counts and remark.
        /// </summary>
        private string getUpdateSql(long UserID, decimal workday, decimal realDay)
        {
            string userId = HttpContext.Current.Session["UserID"].ToString();
            StringBuilder sb = new StringBuilder();
            sb.Append("IF Exists(Select 1 From HR_SalaryMonthAdditional WITH(NOLOCK) Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth ) \n" +
                "Begin \n" +
                "     Update HR_SalaryMonthAdditional " +
                "    Set WorkDay=" + workday.ToString() + ",RealDay=" + realDay.ToString() + " ,Remark=@Remark " +
                " Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth \n" +
                "End \n" +
                "Else \n" +
                "Begin \n" +
                "    Insert Into HR_SalaryMonthAdditional(UserID,SalaryMonth,PayMonth,WorkDay,RealDay,UserName,Departmentname,PostTitle,CreateDate,CreateUserID,Remark) \n" +
                "         Select " + UserID + ",@SalaryMonth,DATEADD(MONTH, -1,@SalaryMonth),"
                + workday + "," + realDay + ",A.UserName,D.Departmentname,A.PostTitle,GetDate()," + userId + @",@Remark 
            from system_users A with(nolock) 
            left join  system_department D with(nolock) on A.departmentID=D.departmentID where A.UserID=" + UserID + @" 
End 
");



            return sb.ToString();
        }

        /// <summary>
        /// Saves one item amount in the vertical layout. SalaryMonth, AdditionalSetID, Money,
        /// Remark and Cycle are all read from the Hashtable, and only the month, remark and cycle
        /// are bound as parameters.
        /// </summary>
        public ReturnCode UpdateVertical(string UserID, string ID, Hashtable ht)
        {
            ReturnCode rCode = new ReturnCode();
            StringBuilder sb = new StringBuilder();
            string SalaryMonth = Convert.ToString(ht["SalaryMonth"]);
            long AdditionalSetID = PublicFuction.CNullToInt64(ht["AdditionalSetID"]);
            decimal Money = PublicFuction.CNullToDec(ht["Money"]);
            string remark = Convert.ToString(ht["Remark"]);
            string Cycle = Convert.ToString(ht["Cycle"]);
            StringBuilder strSql = new StringBuilder();
            strSql.Append(getUpdateVerticalSql(PublicFuction.CStrToInt64(UserID), ID, Money, AdditionalSetID));
            ParameterList pl = new ParameterList();
            pl.addParameter("@SalaryMonth", SqlDbType.VarChar, 0, SalaryMonth ?? "");
            pl.addParameter("@Remark", SqlDbType.NVarChar, 0, remark ?? "");
            pl.addParameter("@Cycle", SqlDbType.NVarChar, 0, Cycle ?? "");
            if (strSql.Length > 0) rCode = DataSource.Execute(strSql.ToString(), pl);
            return rCode;
        }

        /// <summary>
        /// Uses the same newest-log-row comparison as getUserWellUpdateSql, but takes the editor
        /// from SystemUsers instead of the session. It also records Remark, Cycle, UpdateUserID and
        /// UpdateDate on the detail row, and it creates no Check row.
        /// </summary>
        private string getUpdateVerticalSql(long UserID, string ID, decimal Money, long AdditionalSetID)
        {
            string userId = SystemUsers.UserID.ToString();

            StringBuilder sb = new StringBuilder();

            sb.Append(@" Insert Into HR_SalaryUserAdditionLog(UserID,AdditionalID,OldMoney,NewMoney,CreateUserID,UpdateUserID,UpdateTime) 
  Select " + UserID + "," + AdditionalSetID + ",IsNull(A.NewMoney,0)," + Money +
                @"," + userId + @"," + userId + @",GETDATE()
       From 
       (
          SELECT A.* FROM HR_SalaryUserAdditionLog A WITH(NOLOCK)
          WHERE  A.UserID=" + UserID + @" AND 
          NOT EXISTS(SELECT 1 FROM HR_SalaryUserAdditionLog B WITH(NOLOCK) WHERE A.UserID=B.UserID
              AND A.AdditionalID=B.AdditionalID AND A.ID<B.ID)
     ) A
      Where A.UserID=" + UserID + @"  and A.AdditionalID=" + AdditionalSetID + @" And A.NewMoney!=" + Money + "  \n");

            // The insert branch also copies the user's current DepartmentID into the
            // DepartmentnameID column, a column that the horizontal insert leaves unset.
            sb.Append("IF Exists(Select 1 From HR_SalaryMonthAdditional WITH(NOLOCK) Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth and AdditionalSetID=" + AdditionalSetID + " ) \n" +
               "Begin \n" +
                "     Update HR_SalaryMonthAdditional " +
                "    Set Money=" + Money.ToString() + " ,Remark=@Remark,Cycle=@Cycle" +
                ",UpdateUserID=" + userId + ",UpdateDate=Getdate()" +
                " Where UserID=" + UserID + " And SalaryMonth=@SalaryMonth and AdditionalSetID=" + AdditionalSetID + @" 
End 
Else 
Begin 
    Insert Into HR_SalaryMonthAdditional(UserID,DepartmentnameID,SalaryMonth,PayMonth,AdditionalSetID,Money,UserName,Departmentname,PostTitle,CreateDate,CreateUserID,Remark,Cycle) 
         Select " + UserID + @",A.DepartmentID,
         @SalaryMonth,DATEADD(MONTH, -1,@SalaryMonth)," +
                AdditionalSetID + "," + Money + @",A.UserName,D.Departmentname,A.PostTitle,GetDate()," + userId + @",@Remark,@Cycle 
            from system_users A with(nolock) 
            left join  system_department D with(nolock) on A.departmentID=D.departmentID 
            Where A.UserID = " + UserID + "   \n" +
            @"End 
");
            return sb.ToString();
        }
    }
}
