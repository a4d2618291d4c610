/*
 * Reads and writes punishment and reward records in Hr_Punishments, along with the monthly batch
 * rows in Hr_PunishmentsList that group them through CAID. Single-record writes go one of two
 * ways: through the inherited Parameters collection and submit, or as SQL text built from a
 * hashtable by PublicFunction helpers and run with DataSource.Execute. Most list queries keep only
 * departments the current user, SystemUsers.UserID, has rights to. queryForDetail instead falls
 * back to the user's own batches. SaveValue writes a batch header, then one Hr_Punishments line
 * for each punishment type found in its input, and deleteForDetail removes both levels together.
 */
using System;
using System.Collections;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using Hr.Punishments;
using COSystemLib.Base;
namespace Hr.Punishments
{
    /// <summary>
    /// The table name passed to the base constructor is the one that add, update and delete act on
    /// through the inherited Parameters and submit.
    /// </summary>
    public class PunishmentsSet : BusinessBase
    {

        public PunishmentsSet()
            : base("HR_Punishments")
        {
        }
        #region 根据用户ID 查询
        public System.Data.DataTable findByUserId(string userId)
        {
            // Lists every record for one person, newest PunishmentsDate first, with the type name
            // and the person's UserName; the user ID is passed as a bound parameter.
            String selectedR1 = " SELECT A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName from Hr_Punishments A WITH(NOLOCK)\n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Users D WITH(NOLOCK) on A.ActionUserID=D.UserID \n Where 1=1 and A.PunishmentsUserID=@PunishmentsUserID \n ORDER BY A.PunishmentsDate DESC";
            Hashtable ParamHt = new Hashtable();
            ParamHt.Add("@PunishmentsUserID", userId);
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, PublicFunction.Hashtable2Pl(ParamHt), Sets);
            return Sets;
        }

        public System.Data.DataTable QuerFinish(string userId)
        {
            // Returns the same columns as findByUserId, but keeps only rows whose FlowStatus is 2,
            // the value the other queries label as approved.
            String selectedR1 = " SELECT A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName from Hr_Punishments A WITH(NOLOCK)\n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Users D WITH(NOLOCK) on A.ActionUserID=D.UserID \n Where A.FlowStatus=2 and A.PunishmentsUserID=@PunishmentsUserID \n ORDER BY A.PunishmentsDate DESC";
            Hashtable ParamHt = new Hashtable();
            ParamHt.Add("@PunishmentsUserID", userId);
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, PublicFunction.Hashtable2Pl(ParamHt), Sets);
            return Sets;
        }
        #endregion

        #region 查询
        public System.Data.DataTable query(String Condition)
        {
            // Keeps rows whose person belongs to a department returned by
            // F_GetUserDeparetmentRight for the current user. The amount goes into RewardMoney
            // when the type's PunishmentsType is 1 and into PunishMoney when it is 2, leaving the
            // other column empty. FlowStatus 1 and 2 get the in-approval and approved labels; any
            // other value, null included, gets the not-approved label.
            String selectedR1 = " SELECT A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName,D.DepartmentName,C.certificateName, \n case when B.PunishmentsType=1 then A.PunishmentsMoney else '' end as RewardMoney, \n case when B.PunishmentsType=2 then A.PunishmentsMoney else '' end as PunishMoney, \n CASE WHEN A.FlowStatus=1 THEN '审批中' WHEN A.FlowStatus=2 THEN '已审批' ELSE '未审批' END Status, \n D.AncestorName,H.WorkCompanyName \n from Hr_Punishments A WITH(NOLOCK) \n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Department D WITH(NOLOCK) on C.DepartmentID=D.DepartmentID \n Left Join HR_WorkCompany H WITH(NOLOCK) on C.WorkCompany=H.ID \n Where 1=1 And D.DepartmentID IN ( \nSELECT DepartmentID FROM F_GetUserDeparetmentRight('10403502'," + SystemUsers.UserID + ")\n)";
            // Condition is appended unchanged after the department filter, so it must start with
            // an operator such as AND; null adds nothing.
            if (Condition != null)
            {
                selectedR1 += Condition;
            }
            selectedR1 += " Order by A.PunishmentsDate Desc ";
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            return Sets;
        }

        /// <summary>
        /// 根据查询条件PageSize,PageIndex查询
        /// </summary>
        /// <returns>DataTable</returns>
        public System.Data.DataTable query(string Condition, int PageSize, int PageIndex)
        {
            // Uses the same columns as query(Condition), but applies the department rights as an
            // INNER JOIN and hands the extra Condition to Query_Page separately, together with
            // page size, page index, PunishmentsDate as order field and Sort 1.
            string ColumnSets = " A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName,D.DepartmentName,C.certificateName, \n case when B.PunishmentsType=1 then A.PunishmentsMoney else '' end as RewardMoney, \n case when B.PunishmentsType=2 then A.PunishmentsMoney else '' end as PunishMoney, \n CASE WHEN A.FlowStatus=1 THEN '审批中' WHEN A.FlowStatus=2 THEN '已审批' ELSE '未审批' END Status, \n D.AncestorName,H.WorkCompanyName ";
            string TableAndWhere = " Hr_Punishments A WITH(NOLOCK) \n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Department D WITH(NOLOCK) on C.DepartmentID=D.DepartmentID \n INNER JOIN F_GetUserDeparetmentRight('10403502'," + SystemUsers.UserID + ") GR ON D.DepartmentID=GR.DepartmentID \n Left Join HR_WorkCompany H WITH(NOLOCK) on C.WorkCompany=H.ID ";
            string OrderFields = " A.PunishmentsDate ";
            int Sort = 1;
            DataTable Submits = new System.Data.DataTable();
            DataSource.Query_Page(TableAndWhere, ColumnSets, OrderFields, Condition, PageSize, PageIndex, Sort, out Submits);
            return Submits;
        }

        #endregion

        #region
        public System.Data.DataTable findPunishments(string PunishmentsType, string PunishmentsName,
            string BeginDate, string EndDate, string UserName, string Title, string userId)
        {
            // Joins the current user's department rights to the department of the user in
            // ActionUserID, so only records whose acting user sits in a permitted department come
            // back. WHERE 1=1 lets every optional filter below start with And.
            String selectedR1 = "SELECT A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName from HR_Punishments A WITH(NOLOCK) \n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Users D WITH(NOLOCK) on A.ActionUserID=D.UserID \n Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID +
                " And DR.DepartmentID=D.DepartmentID " +
                " Where 1=1 \n ";
            // Each filter is skipped when its argument is null or empty, and PunishmentsType is
            // also skipped when it is 0. Values are embedded as quoted literals with single quotes
            // doubled, so ab'c becomes ab''c.
            if (PunishmentsType != null && !PunishmentsType.Equals("") && PunishmentsType != "0")
            {
                selectedR1 = selectedR1 + " And B.PunishmentsType = '" + PunishmentsType.Replace("'", "''") + "' ";
            }
            if (PunishmentsName != null && !PunishmentsName.Equals(""))
            {
                selectedR1 = selectedR1 + " And B.PunishmentsName like( '%" + PunishmentsName.Replace("'", "''") + "%') ";
            }
            if (BeginDate != null && !BeginDate.Equals(""))
            {
                // The dates are compared as the strings given, and both bounds are inclusive.
                selectedR1 = selectedR1 + " And A.PunishmentsDate >='" + BeginDate.Replace("'", "''") + "' ";
            }
            if (EndDate != null && !EndDate.Equals(""))
            {
                selectedR1 = selectedR1 + " And  A.PunishmentsDate<= '" + EndDate.Replace("'", "''") + "' ";
            }
            if (UserName != null && !UserName.Equals(""))
            {
                selectedR1 = selectedR1 + " And C.UserName like( '%" + UserName.Replace("'", "''") + "%') ";
            }
            if (Title != null && !Title.Equals(""))
            {
                // One search text is matched against title, Depict and Deal; a row matches if any
                // of the three contains it.
                string SafeTitle = Title.Replace("'", "''");
                selectedR1 = selectedR1 + " And ( A.PunishmentsTitle like( '%" + SafeTitle + "%') OR A.Depict like( '%" + SafeTitle + "%') OR A.Deal like( '%" + SafeTitle + "%') )";
            }
            selectedR1 = selectedR1 + " Order by A.PunishmentsDate Desc  \n";
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            return Sets;

        }
        #endregion

        #region
        public System.Data.DataTable findA()
        {
            // Returns every record, with no department or user filter.
            String selectedR1 = " Select A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName from Hr_Punishments A WITH(NOLOCK) \n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Order by PunishmentsDate Desc ";
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            return Sets;

        }

        public int add(string PunishmentsTitle, string PunishmentsTypeID, string Depict, string PunishmentsUserID, string Deal,
            string PunishmentsDate, string AvisoDate, string State, string ActionUserID, string ActionDate, string PunishmentsMoney)
        {
            Parameters.addParameter("@PunishmentsTitle", PunishmentsTitle);
            Parameters.addParameter("@PunishmentsTypeID", PunishmentsTypeID);
            Parameters.addParameter("@Depict", Depict);
            Parameters.addParameter("@PunishmentsUserID", PunishmentsUserID);
            Parameters.addParameter("@Deal", Deal);
            Parameters.addParameter("@PunishmentsDate", PunishmentsDate);
            // An empty AvisoDate is stored as null rather than as an empty string; the other
            // values pass through as given.
            Parameters.addParameter("@AvisoDate", AvisoDate == "" ? null : AvisoDate);
            Parameters.addParameter("@State", State);
            Parameters.addParameter("@ActionUserID", ActionUserID);
            Parameters.addParameter("@ActionDate", ActionDate);
            Parameters.addParameter("@PunishmentsMoney", PunishmentsMoney);
            return submit(OperatorType.Insert, LoggerType.Submit);
        }
        #endregion

        #region
        public int update(string PunishmentsTitle, string PunishmentsTypeID, string Depict, string PunishmentsUserID,
            string Deal, string PunishmentsDate, string AvisoDate, string State, string ActionUserID, string ActionDate, string id, string PunishmentsMoney)
        {
            Parameters.addParameter("@PunishmentsTitle", PunishmentsTitle);
            Parameters.addParameter("@PunishmentsTypeID", PunishmentsTypeID);
            Parameters.addParameter("@Depict", Depict);
            Parameters.addParameter("@PunishmentsUserID", PunishmentsUserID);
            Parameters.addParameter("@Deal", Deal);
            Parameters.addParameter("@PunishmentsDate", PunishmentsDate);
            Parameters.addParameter("@AvisoDate", AvisoDate == "" ? null : AvisoDate);
            Parameters.addParameter("@State", State);
            Parameters.addParameter("@ActionUserID", ActionUserID);
            Parameters.addParameter("@ActionDate", ActionDate);
            Parameters.addParameter("@PunishmentsMoney", PunishmentsMoney);
            // The record key is converted with CNullToInt64 before it is written into the
            // condition text.
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return submit(OperatorType.Update, LoggerType.Submit);
        }

        #endregion

        #region
        public int delete(string Id)
        {
            // Splits the comma-separated IDs, trims each one and converts it with CNullToInt64, so
            // " 3, 7" becomes ID IN(3,7); a null Id throws here.
            Parameters.addConditions("AND", "ID IN(" + string.Join(",", Array.ConvertAll<string, string>(Id.Split(','), s => PublicFuction.CNullToInt64(s.Trim()).ToString())) + ") ");

            // If the workflow row selected here exists with Status 1, records whose FlowStatus is
            // 1 are excluded from the delete, with a null FlowStatus counted as 0. Otherwise the
            // IDs alone decide.
            String selectedR1 = "Select A.* From WF_Business A WITH(NOLOCK) \n Where A.BusinessCode=10350010 And A.Status=1 \n";
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            if (Sets.Rows.Count > 0)
            {
                Parameters.addConditions("AND", "ISNULL(FlowStatus,0) <> 1 ");
            }
            return submit(OperatorType.Delete, LoggerType.Submit);
        }
        #endregion

        public ReturnCode Save(string SaveString)
        {
            ReturnCode Code = new ReturnCode();
            System.Text.StringBuilder SqlString = new System.Text.StringBuilder();
            try
            {
                // Only the first ζ-separated segment is read; Str2HashTable turns it into
                // column/value pairs.
                string[] Strings = SaveString.Split(new char[] { 'ζ' });
                Hashtable SaveHt = new Hashtable();
                SaveHt = PublicFunction.Str2HashTable(Strings[0]);
                // A present ID selects the update path. ID is removed so it is not written as a
                // column, and is used as the row key instead.
                if (SaveHt["ID"] != null)
                {
                    Int64 ID = PublicFuction.CNullToInt64(SaveHt["ID"]);
                    SaveHt.Remove("ID");
                    // Hashtable.Add throws if the input already carries ActionUserID or
                    // ActionDate; that exception is caught and returned as code -100.
                    SaveHt.Add("ActionUserID", SystemUsers.UserID.ToString());
                    SaveHt.Add("ActionDate", DateTime.Now.ToString());
                    SqlString.Append(PublicFunction.GetUpdateSql(SaveHt, "Hr_Punishments", ID));
                }
                else
                {
                    SaveHt.Add("ActionUserID", SystemUsers.UserID.ToString());
                    SaveHt.Add("ActionDate", DateTime.Now.ToString());
                    SqlString.Append(PublicFunction.GetInsertSql(SaveHt, "Hr_Punishments"));
                }
                if (SqlString.Length > 0)
                    Code = DataSource.Execute(SqlString.ToString(), null);
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try comes back as code -100 with the exception
                // message instead of propagating.
                Code.Code = -100;
                Code.Summary = ex.Message;
            }
            return Code;
        }

        public System.Data.DataTable findPunishmentsType()
        {
            // Lists only types with IsEnabled 0, ordered by OrderID.
            String selectedR1 = " select PunishmentsTypeID,PunishmentsName,PunishmentsDepict,PunishmentsType,OrderID,Status,IsEnabled \n  from Hr_PunishmentsType A  WITH(NOLOCK) WHERE IsEnabled=0 \n Order by OrderID ";
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            return Sets;
        }

        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            // Pages like query(Condition, PageSize, PageIndex) but has no department rights and no
            // department or company columns, so Condition alone limits the rows.
            string ColumnSets = " A.*,B.PunishmentsName ,C.UserName as PunishmentsUserName  \n";
            string TableAndWhere = " Hr_Punishments A WITH(NOLOCK)\n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n";
            string OrderFields = " A.PunishmentsDate ";
            int Sort = 1;
            DataTable Submits = new System.Data.DataTable();
            DataSource.Query_Page(TableAndWhere, ColumnSets, OrderFields, Condition, PageSize, PageIndex, Sort, out Submits);
            return Submits;
        }

        public DataTable queryForDetail(string Condition, int PageSize, int PageIndex)
        {
            string TableJoin = string.Empty;

            // Works on the batch rows of Hr_PunishmentsList. Apply is ApplyUserID when set,
            // otherwise CreateUserID. PostName comes from the type 30 parameter values matched to
            // the user's Post.
            string ColumnSets = " A.*,C.UserName as PunishmentsUserName,D.DepartmentName,C.certificateName,isnull(A.ApplyUserID,A.CreateUserID) as Apply, \n D.AncestorName,P.ParamValueName as PostName,E.UserName as UpdateUserName, CASE WHEN A.FlowStatus=1 THEN '审批中' WHEN A.FlowStatus=2 THEN '已审批' else '未审批' END Status \n";
            string TableAndWhere = " Hr_PunishmentsList A  WITH(NOLOCK) \n left join System_Users C WITH(NOLOCK) on A.UserID=C.UserID \n Left Join System_Department D WITH(NOLOCK) on C.DepartmentID=D.DepartmentID \n Left Join System_ParamValue P WITH(NOLOCK) on P.ParamValue=C.Post and ParamTypeID='30' \n left join System_Users E WITH(NOLOCK) on A.UpdateUserID=E.UserID \n";


            // The parameter value is used as a list of role IDs. If the current user holds any of
            // them, rows are limited by department rights; otherwise they are limited to batches
            // the user applied for or created.
            string ParamValueName = new SystemParamValue().getParamValue("1040051542", "1");
            DataTable Role = new SystemRoleUser().queryRole(SystemUsers.UserID.ToString());
            if (Role != null && Role.Rows.Count > 0 && !string.IsNullOrEmpty(ParamValueName))
            {
                // DataTable.Select builds an IN list from the parameter text, so that text must be
                // a valid comma-separated list of values.
                DataRow[] Rows = Role.Select(" RoleID in (" + ParamValueName + ")");
                if (Rows.Length > 0)
                {
                    TableJoin = " INNER JOIN F_GetUserDeparetmentRight('10403504'," + SystemUsers.UserID + ") GR ON D.DepartmentID=GR.DepartmentID \n";
                }
            }
            if (string.IsNullOrEmpty(TableJoin))
            {
                // If Condition is null, appending yields just this clause, because string
                // concatenation treats null as empty.
                Condition += " and isnull(A.ApplyUserID,A.CreateUserID)=" + SystemUsers.UserID;
            }

            // Batches are paged in YearMonth order.
            string OrderFields = " A.YearMonth ";
            int Sort = 1;
            DataTable Submits = new System.Data.DataTable();
            DataSource.Query_Page(TableAndWhere + TableJoin, ColumnSets, OrderFields, Condition, PageSize, PageIndex, Sort, out Submits);
            return Submits;
        }

        public DataTable findDetail(string condition)
        {
            string Sql = string.Empty;
            Sql += " select A.*,F.*,b.PunishmentsName,D.DepartmentName,C.certificateName,P.ParamValueName as PostName,C.UserName,  CASE WHEN A.FlowStatus=1 THEN '审批中' WHEN A.FlowStatus=2 THEN '已审批' ELSE '未审批' END Status \n";
            // Starts from the batch rows and left joins their lines through CAID, so a batch
            // yields one row per line, or a single row with empty line columns if it has none.
            // condition is appended after where 1=1 and must begin with an operator such as and.
            Sql += " from  Hr_PunishmentsList F  WITH(NOLOCK) \n left join Hr_Punishments A WITH(NOLOCK) on F.ID=A.CAID \n left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Department D WITH(NOLOCK) on C.DepartmentID=D.DepartmentID \n Left Join System_ParamValue P WITH(NOLOCK) on P.ParamValue=C.Post and ParamTypeID='30' \n";
            Sql += " where 1=1 ";
            if (!string.IsNullOrEmpty(condition))
            {
                Sql += condition;
            }

            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }

        public ReturnCode SaveValue(Hashtable ht)
        {
            Hashtable SaveHt = new Hashtable();
            ReturnCode Code = new ReturnCode();
            System.Text.StringBuilder SqlStr = new System.Text.StringBuilder();
            Int64 CAID = 0;
            string PreSql = string.Empty;
            try
            {
                // An ID that is neither null nor 0 means an existing batch: its update time and
                // user are refreshed and all its lines deleted. This SQL is only kept in PreSql
                // and runs later together with the new lines.
                if (ht["ID"] != null && COSystemLib.Base.PublicFuction.CNullToStr(ht["ID"]) != "0")
                {
                    CAID = PublicFuction.CNullToInt64(ht["ID"]);
                    SqlStr.Append("Declare @ID bigint ");
                    SqlStr.Append("SELECT @ID=" + CAID);
                    SaveHt.Add("UpdateTime", DateTime.Now.ToString());
                    SaveHt.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    SqlStr.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(SaveHt, "Hr_PunishmentsList", CAID));
                    SqlStr.Append(" Delete from Hr_Punishments where CAID=" + CAID);
                    PreSql = SqlStr.ToString();
                }
                else
                {
                    // A new batch stores YearMonth with its dashes removed, so a value in yyyy-MM
                    // form is saved as yyyyMM.
                    SaveHt.Add("YearMonth", PublicFuction.CNullToStr(ht["YearMonth"]).Replace("-", ""));
                    SaveHt.Add("UserID", ht["UserID"]);
                    SaveHt.Add("UpdateTime", DateTime.Now.ToString());
                    SaveHt.Add("UpdateUserId", SystemUsers.UserID.ToString());
                    SaveHt.Add("CreateTime", DateTime.Now.ToString());
                    SaveHt.Add("CreateUserID", SystemUsers.UserID.ToString());
                    SqlStr.Append(COSystemLib.Base.PublicFunction.GetInsertSql(SaveHt, "Hr_PunishmentsList"));
                    // The insert runs at once, and the first column of the first returned row is
                    // taken as the new batch ID. If no row comes back, CAID stays 0 and no lines
                    // are written.
                    SqlStr.Append("\nSelect @ID ID");
                    DataTable dt = new DataTable();
                    Code = DataSource.Query(SqlStr.ToString(), null, dt);
                    if (dt.Rows.Count > 0)
                        CAID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
                }
                if (CAID > 0)
                {
                    SqlStr = new System.Text.StringBuilder();
                    PunishmentsTypeSet ps = new PunishmentsTypeSet();
                    // An empty ID returns every punishment type. A line is written for each type
                    // whose ID appears as a key in ht, with that key's value as the amount.
                    DataTable dt = ps.findPunishmentsTypeID("");
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string PTID = dt.Rows[i]["PunishmentsTypeID"].ToString();
                            if (ht[PTID] != null)
                            {
                                SqlStr.Append("INSERT INTO Hr_Punishments(CAID,PunishmentsTypeID,PunishmentsUserID,PunishmentsDate,PunishmentsMoney,ActionDate,ActionUserID,PunishmentsTitle) \n");
                                // Each line takes PunishmentsDate from YearMonth plus -01, so a
                                // yyyy-MM value gives the first day of that month, and takes its
                                // amount through CNullToDec. ht must hold UserID and YearMonth on
                                // both paths; if either is missing, this line throws and the catch
                                // returns code -100.
                                SqlStr.Append("Values( " + CAID + ",'" + PTID + "','" + ht["UserID"].ToString().Replace("'", "''") + "','" + PublicFuction.CNullToDateString(ht["YearMonth"].ToString() + "-01") + "'," + PublicFuction.CNullToDec(ht[PTID]) + ",GETDATE(),"
                                    + SystemUsers.UserID + ",'" + PublicFuction.CNullToStr(ht["PunishmentsTitle"]).Replace("'", "''") + "' ); \n");
                            }
                        }
                    }
                    // On the update path, the refresh, the delete and the new inserts run as one
                    // transaction with XACT_ABORT ON, so an error rolls back the delete instead of
                    // leaving the batch without lines. A new batch runs its inserts alone. An
                    // update with no matching type keys still runs PreSql and so clears the
                    // batch's lines.
                    if (SqlStr.Length > 0 || PreSql.Length > 0)
                        Code = DataSource.Execute(PreSql.Length > 0 ? "SET XACT_ABORT ON; BEGIN TRAN; \n" + PreSql + " \n" + SqlStr.ToString() + " \nCOMMIT TRAN;" : SqlStr.ToString(), null);
                }
            }
            catch (Exception ex)
            {
                Code.Code = -100;
                Code.Summary = ex.Message;
            }
            return Code;
        }

        public int deleteForDetail(string Id)
        {
            ReturnCode Code = new ReturnCode();
            string Sql = string.Empty;
            // Removes the batches and their lines for the comma-separated IDs, which f_splitstr
            // splits in SQL from one bound parameter; only the Code of the ReturnCode is returned.
            Sql += "Delete from Hr_PunishmentsList where ID in (Select F.F1 From f_splitstr(@ID,',') F); ";
            Sql += "Delete from Hr_Punishments where CAID in (Select F.F1 From f_splitstr(@ID,',') F); ";
            Hashtable ParamHt = new Hashtable();
            ParamHt.Add("@ID", Id);
            Code = DataSource.Execute(Sql, PublicFunction.Hashtable2Pl(ParamHt));
            return Code.Code;
        }



        public string findDetailForBPM(string condition)
        {
            string Sql = string.Empty;
            // The inner query sums PunishmentsMoney per person, date and type over the lines of
            // the batches matching condition; names, department and post are joined onto each
            // total afterwards.
            Sql += " select A.*,C.UserName,p.ParamValueName as PostName,B.PunishmentsName,D.DepartmentName  from  ( select sum(A.PunishmentsMoney) as total,A.PunishmentsUserID,A.PunishmentsDate,A.PunishmentsTypeID \n";
            Sql += " from  Hr_PunishmentsList F  WITH(NOLOCK)  \n left join Hr_Punishments A WITH(NOLOCK) on F.ID=A.CAID  \n";
            Sql += " where 1=1 ";
            // condition sits inside the grouped subquery, so it can refer only to aliases F and A.
            if (!string.IsNullOrEmpty(condition))
            {
                Sql += condition;
            }
            Sql += " group by A.PunishmentsUserID,A.PunishmentsDate,A.PunishmentsTypeID  ) A " +
                " left join Hr_PunishmentsType B WITH(NOLOCK) on A.PunishmentsTypeID=B.PunishmentsTypeID \n left join System_Users C WITH(NOLOCK) on A.PunishmentsUserID=C.UserID \n Left Join System_Department D WITH(NOLOCK) on C.DepartmentID=D.DepartmentID \n Left Join System_ParamValue P WITH(NOLOCK) on P.ParamValue=C.Post and ParamTypeID='30' \n";



            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            // Returns the rows as a JSON string passed through PublicFunction.escape, not as a
            // DataTable.
            return COSystemLib.Base.PublicFunction.escape(COSystemLib.Base.PublicFunction.Data2Json(dt));
        }

        public ReturnCode SaveApplyUser(string UserID, string ID)
        {
            string Sql = string.Empty;
            // Sets the applicant for each comma-separated batch ID; queryForDetail then treats
            // that user as the batch owner instead of the creator.
            Sql += "update Hr_PunishmentsList set ApplyUserID=@ApplyUserID,UpdateUserID=" + SystemUsers.UserID + ",UpdateTime=GetDate() where ID in (Select F.F1 From f_splitstr(@ID,',') F)";
            Hashtable ParamHt = new Hashtable();
            ParamHt.Add("@ApplyUserID", UserID);
            ParamHt.Add("@ID", ID);
            return DataSource.Execute(Sql, PublicFunction.Hashtable2Pl(ParamHt));
        }
    }
}
