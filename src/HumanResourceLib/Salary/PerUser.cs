/*
 * Calculates one month's salary figures per employee into an in-memory DataTable. Reset loads the
 * lookup tables (salary items, level pay, welfare scales, work-length bands, tax brackets, escape
 * amounts and last month's attendance) into static tables, then builds SalaryTable with one column
 * per salary item. StartLiquidate then takes one user row at a time: in ADD mode it appends a new
 * row and fills level, welfare, work-length and attendance values, and after setModify it reuses
 * an existing row. Either way it then runs AddEscape, ExpColumn, AddTax and ExpColumn, in that
 * order. The lookup tables are static, so a Reset on any instance replaces them for every
 * instance.
 */
using System;
using System.Web;
using System.Data;
using COSystemLib;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    public class PerUser : BusinessBase
    {
        /// <summary>
        /// Set once when the type initializes. It is the threshold subtracted from a base amount in
        /// both AddEscape and AddTax.
        /// </summary>
        public static decimal NOTAX = GetNoTax();
        /// <summary>
        /// Salary item definitions in OrderId order. They drive the column layout in
        /// CreateSalaryTable and every calculation loop, selected by SalaryType.
        /// </summary>
        public static DataTable dtSet;
        private static DataTable dtLevel;
        private static DataTable dtScale;
        private static DataTable dtWorkLen;
        private static DataTable dtTax;
        /// <summary>
        /// One row per user and attendance name, with SumNum summed over the month before the
        /// liquidation month.
        /// </summary>
        private static DataTable dtWorkCheck;
        private static DataTable dtEscape;
        private static DataTable dtCheckType;

        /// <summary>
        /// The result table. Reset rebuilds it, and setModify replaces it with a caller's table.
        /// </summary>
        private DataTable SalaryTable;        
        /// <summary>
        /// The row being calculated. Every Add and Modify step writes into it, so StartLiquidate
        /// must set it before they run.
        /// </summary>
        private DataRow CurrRow;
                
        private DataRow UserInfo;

        /// <summary>
        /// Holds "ADD" until setModify switches it to "MODIFY"; no member in this class sets it
        /// back.
        /// </summary>
        string Model = "ADD";
        /// <summary>
        /// Names the one expression item whose current value ExpColumn keeps instead of overwriting
        /// it from its _Exp column.
        /// </summary>
        private string _CurrColnum;

        public PerUser()
        {

        }

        /// <summary>
        /// The period set here decides which attendance month Reset loads and which period
        /// StartLiquidate(string) queries.
        /// </summary>
        public PerUser(string LiquidateYear, string LiquidateMonth)
        {
            this.LiquidateYear = LiquidateYear;
            this.LiquidateMonth = LiquidateMonth;            
        }

        public string CurrColnum
        {
            get
            {
                return _CurrColnum;
            }
            set
            {
                _CurrColnum = value;
            }
        }


        private string LiquidateYear;
        private string LiquidateMonth;

        private string PayCounts;
        private string _AccountID;

        public string AssessID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        /// <summary>
        /// Starts from 2000 and replaces it with the first ParamValue of the matching parameter
        /// type. If the query returns no rows, 2000 stays.
        /// </summary>
        private static decimal GetNoTax()
        {
            decimal NoTax = Convert.ToDecimal(2000.00);
            DataTable dt = new DataTable();
            DataSource.Query("select top 1 ParamValue from System_ParamValue where ParamTypeID = '10405020'", null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                NoTax = PublicFuction.CStrToDec(dt.Rows[0]["ParamValue"].ToString());
            }
            return NoTax;
        }

        public void SetPayCounts(string PayCounts)
        {
            this.PayCounts = PayCounts;
        }

        public void SetLiquidateDate(string LiquidateYear, string LiquidateMonth)
        {
            this.LiquidateYear = LiquidateYear;
            this.LiquidateMonth = LiquidateMonth;
        }

        /// <summary>
        /// dtSet and dtCheckType must be loaded before CreateSalaryTable runs, because its columns
        /// come from their rows. Any rows already in SalaryTable are discarded.
        /// </summary>
        public void Reset()
        {
            dtSet = new DataTable();
            DataSource.Query("Select * From HR_SalarySet Order By OrderId ", null, dtSet);

            dtLevel = new DataTable();
            DataSource.Query("Select * From HR_SalaryLevel", null, dtLevel);

            dtScale = new DataTable();
            DataSource.Query("Select * From HR_Welfare", null, dtScale);

            dtWorkLen = new DataTable();
            DataSource.Query("Select * From HR_WorkLength", null, dtWorkLen);

            dtTax = new DataTable();
            DataSource.Query("Select * From HR_TaxSet", null, dtTax);

            dtCheckType = new DataTable();
            DataSource.Query("Select WorkCheckName From HR_WorkCheckType Group By WorkCheckName ", null, dtCheckType);

            dtEscape = new DataTable();
            // Ordered by the linked salary item's OrderId. AddEscape reads only the first row for
            // each SalaryId.
            DataSource.Query("select A.* from HR_EscapeMoney A left join HR_SalarySet B on A.SalaryId = B.SalaryId Order by B.OrderId", null, dtEscape);

            dtWorkCheck = new DataTable();
            // If either the year or the month is unset, the current date is used. The query then
            // steps back one month, so liquidation month 1 reads December of the previous year,
            // and DateDiff(m,...)=0 keeps only check dates in that calendar month.
            DateTime currdate = LiquidateYear != null && LiquidateMonth != null ? new DateTime(Convert.ToInt16(LiquidateYear), Convert.ToInt16(LiquidateMonth), 1) : DateTime.Now;
            DataSource.Query("Select A.UserID,B.WorkCheckName,sum(A.number) as SumNum from HR_WorkCheck A \n"
                + " left join HR_WorkCheckType B on A.WorkCheckType = B.WorkCheckID \n"
                + " where DateDiff(m,A.checkDate,'" + currdate.AddMonths(-1).ToString("yyyy-MM-dd") + "') =0 \n"
                + " group by A.UserID,B.WorkCheckName", null, dtWorkCheck);

            SalaryTable = CreateSalaryTable();
        }

        /// <summary>
        /// After this call, StartLiquidate(DataRow) looks up each user's existing row by UserID
        /// instead of adding one. The table needs the columns CreateSalaryTable builds, including
        /// the Company and _Exp columns, because later steps index them by name.
        /// </summary>
        public void setModify(DataTable ModifiedSalaryTable)
        {
            Model = "MODIFY";
            SalaryTable = ModifiedSalaryTable;
        }

        /// <summary>
        /// Reloads attendance only when the period changes, and SalaryTable is not rebuilt. The
        /// current year and month fields must already be set, because Equals is called on them.
        /// </summary>
        public void ClearLiquidateWorkCheck(string LiquidateYear, string LiquidateMonth)
        {
            if (!this.LiquidateYear.Equals(LiquidateYear) || !this.LiquidateMonth.Equals(LiquidateMonth))
            {
                this.LiquidateYear = LiquidateYear;
                this.LiquidateMonth = LiquidateMonth;
                DateTime currdate = LiquidateYear != null && LiquidateMonth != null ? new DateTime(Convert.ToInt16(LiquidateYear), Convert.ToInt16(LiquidateMonth), 1) : DateTime.Now;
                DataSource.Query("Select A.UserID,B.WorkCheckName,sum(A.number) as SumNum from HR_WorkCheck A \n"
                + " left join HR_WorkCheckType B on A.WorkCheckType = B.WorkCheckID \n"
                + " where DateDiff(m,A.checkDate,'" + currdate.AddMonths(-1).ToString("yyyy-MM-dd") + "') =0 \n"
                + " group by A.UserID,B.WorkCheckName", null, dtWorkCheck);
            }
        }

        /// <summary>
        /// Keeps the columns and lookup tables and drops only the calculated rows. With no table
        /// yet, it falls back to a full Reset.
        /// </summary>
        public void ClearLiquidateResult()
        {
            if (SalaryTable != null)
            {
                SalaryTable.Clear();
            }
            else
            {
                Reset();
            }
        }

        public DataTable GetLiquidatedResult()
        {
            return SalaryTable;
        }

        /// <summary>
        /// Reads CurrRow, so the result reflects only the most recently processed user. It produces
        /// "id=value" pairs in dtSet order joined by "|", with the trailing separator removed; with
        /// no items it returns an empty string. Math.Round on a decimal uses banker's rounding, so
        /// 1234.567 becomes 1234.57 and 2.345 becomes 2.34.
        /// </summary>
        public string GetModifiedResult()
        {
            string SalaryItemsValue = string.Empty;

            for (int i = 0; i < dtSet.Rows.Count; i++)
            {
                string SalaryID = dtSet.Rows[i]["SalaryID"].ToString();
                SalaryItemsValue += SalaryID + "=" + Math.Round(PublicFuction.CStrToDec(this.CurrRow[SalaryID].ToString()), 2) + "|";
            }

            if (SalaryItemsValue.Length > 0)
            {
                SalaryItemsValue = SalaryItemsValue.Substring(0, SalaryItemsValue.Length - 1);
            }
            return SalaryItemsValue;
        }

        /// <summary>
        /// Calculates only when the lookup for the current period returns exactly one row; zero or
        /// several rows leave SalaryTable unchanged.
        /// </summary>
        public void StartLiquidate(string UserID)
        {
            DataTable oneUserDtbl = new Salary().getSalaryPersByCondition("0", UserID, string.Empty, "0", string.Empty, "0", LiquidateYear, LiquidateMonth, null);
            if (oneUserDtbl.Rows.Count == 1)
            {
                StartLiquidate(oneUserDtbl.Rows[0]);
            }
        }

        public void StartLiquidate(DataTable UserInfos)
        {
            foreach (DataRow row in UserInfos.Rows)
            {
                StartLiquidate(row);
            }
        }

        /// <summary>
        /// ExpColumn runs once after AddEscape, so expression items are copied before AddTax reads
        /// its base item. It runs again after AddTax, so expressions that use tax values get their
        /// final figures. In MODIFY mode, Select(...)[0] throws if the user has no row in the
        /// supplied table, and level, welfare, work-length and attendance values are kept as
        /// supplied.
        /// </summary>
        public void StartLiquidate(DataRow UserInfo)
        {
            this.UserInfo = UserInfo;
            if (Model.Equals("ADD"))
            {
                AddUserInfo();
                AddBasic();
                AddCheck();
            }
            else
            {
                CurrRow = SalaryTable.Select("UserID = '" + UserInfo["UserID"].ToString() + "'")[0];
            }
            AddEscape();
            ExpColumn();
            AddTax();
            ExpColumn();
        }

        public void StartLiquidate(DataTable UserInfos, string[] SalaryItems)
        {
            foreach (DataRow row in UserInfos.Rows)
            {
                StartLiquidate(row, SalaryItems);
            }
        }

        /// <summary>
        /// Needs an existing row for the user in either mode. Only the type-1 items listed in
        /// SalaryItems are recalculated, and every other stored value is kept before escape,
        /// expressions and tax run again.
        /// </summary>
        public void StartLiquidate(DataRow UserInfo, string[] SalaryItems)
        {
            this.UserInfo = UserInfo;
            this.CurrRow = SalaryTable.Select("UserID = '" + UserInfo["UserID"].ToString() + "'")[0];
            ModifyBasic(SalaryItems);
            AddEscape();
            ExpColumn();
            AddTax();
            ExpColumn();
        }

        /// <summary>
        /// The row is added to SalaryTable straight away, so the values written to CurrRow later
        /// land in the table. PostName and payMonth are not set here.
        /// </summary>
        private void AddUserInfo()
        {
            this.CurrRow = SalaryTable.NewRow();
            this.CurrRow["UserId"] = UserInfo["UserId"].ToString();
            this.CurrRow["UserName"] = UserInfo["UserName"].ToString();
            this.CurrRow["DepartmentId"] = UserInfo["DepartmentId"].ToString();
            this.CurrRow["DepartmentName"] = UserInfo["DepartmentName"].ToString();

            SalaryTable.Rows.Add(CurrRow);
        }

        /// <summary>
        /// Type 1 is level pay. Type 2 is welfare: the personal share goes into the item column and
        /// the company share into its Company column. Type 5 is work-length pay, chosen by the
        /// item's DisType.
        /// </summary>
        private void AddBasic()
        {
            string AccountResult = "0";
            DataRow[] SalarySet = dtSet.Select("SalaryType in (1,2,5)");
            foreach (DataRow tempRow in SalarySet)
            {
                string SalaryId = tempRow["SalaryId"].ToString();
                string SalaryType = tempRow["SalaryType"].ToString();
                string DisType = tempRow["DisType"].ToString();

                if (SalaryType.Equals("1"))
                {
                    AccountResult = AccountBasic(SalaryId);
                }
                else if (SalaryType.Equals("2"))
                {
                    AccountResult = AccountWelfare(SalaryId, true);
                    string CompanyResult = AccountWelfare(SalaryId, false);
                    CurrRow[SalaryId + "Company"] = PublicFuction.CStrToDec(CompanyResult);
                }
                else if (SalaryType.Equals("5"))
                {
                    AccountResult = AccountWorkLength(DisType);
                }

                CurrRow[SalaryId] = PublicFuction.CStrToDec(AccountResult);
            }
        }

        /// <summary>
        /// Items not named in SalaryItems are skipped, so their earlier values stay in CurrRow.
        /// </summary>
        private void ModifyBasic(string[] SalaryItems)
        {
            string AccountResult = "0";

            DataRow[] SalarySet = dtSet.Select("SalaryType = 1");

            foreach (DataRow tempRow in SalarySet)
            {
                string SalaryId = tempRow["SalaryId"].ToString();

                if (Array.IndexOf(SalaryItems, SalaryId) == -1)
                {
                    continue;
                }

                AccountResult = AccountBasic(SalaryId);
                CurrRow[SalaryId] = PublicFuction.CStrToDec(AccountResult);
            }
        }

        /// <summary>
        /// Each attendance name is a column created from dtCheckType, so the summed count lands
        /// under that name. A user with no records keeps the column default of 0, and an empty
        /// SumNum also gives 0.
        /// </summary>
        private void AddCheck()
        {
            DataRow[] rows = dtWorkCheck.Select("UserID = '" + UserInfo["UserID"] + "'");
            foreach (DataRow row in rows)
            {
                string CheckType = row["WorkCheckName"].ToString();
                decimal num = !row["SumNum"].ToString().Equals("") ? PublicFuction.CNullToDec(row["SumNum"]) : 0;
                this.CurrRow[CheckType] = num;
            }
        }

        /// <summary>
        /// For each type-3 item, taxable income is the value in its BaseSalaryId column minus
        /// NOTAX. The bracket is the one with BeginMoney &lt;= income &lt; EndMoney, and tax =
        /// income*Scale/100 - KMoney. For example, with NOTAX 2000 and a base of 5000, income is
        /// 3000; a bracket with Scale 15 and KMoney 125 gives 325. The local named SalaryType
        /// actually holds the item's own SalaryId, so the tax is written to the item's own column.
        /// </summary>
        public void AddTax()
        {
            string AccountResult = "0";
            DataRow[] SalarySet = dtSet.Select(" SalaryType in (3)");
            foreach (DataRow tempRow in SalarySet)
            {
                string SalaryId = tempRow["BaseSalaryId"].ToString();
                string SalaryType = tempRow["SalaryId"].ToString();
                decimal Income = PublicFuction.CStrToDec(CurrRow[SalaryId].ToString()) - NOTAX;

                if (Income <= 0)
                {
                    AccountResult = "0.00";
                }
                else
                {
                    // Income outside every bracket, including above the highest EndMoney, yields
                    // 0.00.
                    DataRow[] rows = dtTax.Select("BeginMoney <= " + Income + " and EndMoney > " + Income);
                    if (rows.Length == 0)
                    {
                        AccountResult = "0.00";
                    }
                    else
                    {
                        AccountResult = PublicFuction.CNullToStr(Income * PublicFuction.CStrToDec(rows[0]["Scale"].ToString()) / 100 - PublicFuction.CStrToDec(rows[0]["KMoney"].ToString()));
                    }
                }
                CurrRow[SalaryType] = PublicFuction.CStrToDec(AccountResult);
            }
        }

        /// <summary>
        /// For each type-7 item in dtSet order, the excess is its base value minus NOTAX, and the
        /// amount granted is the item's cap limited to what earlier type-7 items in this call have
        /// not already used. For example, with a base of 3500, the excess is 1500. A first cap of
        /// 1000 grants 1000, a second cap of 800 grants the remaining 500, and a third item grants
        /// 0.
        /// </summary>
        public void AddEscape()
        {
            string AccountResult = "0";
            decimal totalResult;
            decimal totalMoney;
            DataRow[] SalarySet = dtSet.Select(" SalaryType in (7) ");
            string Post = UserInfo["Post"].ToString();

            totalResult = 0;
            totalMoney = 0;

            foreach (DataRow tempRow in SalarySet)
            {
                string BaseSalaryId = tempRow["BaseSalaryId"].ToString();
                string SalaryId = tempRow["SalaryId"].ToString();

                string preResult = this.CurrRow[BaseSalaryId].ToString();
                // A base below NOTAX gives 0 and adds nothing to totalMoney.
                if (PublicFuction.CStrToDec(preResult) < NOTAX)
                {
                    AccountResult = "0";
                }
                else
                {
                    totalResult = PublicFuction.CStrToDec(preResult) - NOTAX;

                    DataRow[] rows = dtEscape.Select("SalaryId = '" + SalaryId + "'");
                    if (rows.Length > 0)
                    {
                        // Wrapping the list and the post in commas makes the match exact. With
                        // Post "1" and PostId "12,13", ",1," is not found in ",12,13,", so
                        // UsuMoney applies.
                        string PostNames = "," + PublicFuction.CNullToStr(rows[0]["PostId"]) + ",";

                        decimal RealMoney = 0;
                        if (PostNames.IndexOf("," + Post + ",") != -1)
                        {
                            RealMoney = PublicFuction.CStrToDec(rows[0]["MainMoney"].ToString());
                        }
                        else
                        {
                            RealMoney = PublicFuction.CStrToDec(rows[0]["UsuMoney"].ToString());
                        }

                        // totalResult comes from this item's own base, but totalMoney accumulates
                        // across all type-7 items.
                        decimal surplus = totalResult - totalMoney;
                        if (surplus > 0)
                        {
                            if ((surplus - RealMoney) <= 0)
                            {
                                AccountResult = surplus.ToString();
                            }
                            else
                            {
                                AccountResult = RealMoney.ToString();
                            }
                        }
                        else
                        {
                            AccountResult = "0";
                        }
                        totalMoney += PublicFuction.CStrToDec(AccountResult);
                    }
                    else
                    {
                        AccountResult = "0";
                    }
                }
                CurrRow[SalaryId] = PublicFuction.CStrToDec(AccountResult);
            }
        }

        /// <summary>
        /// The _Exp columns are DataColumn expressions that the table evaluates from other columns
        /// of the row. Copying them into the item columns gives types 4 and 6 their values, and
        /// overwrites a type-7 value from AddEscape when that item has an expression. The
        /// CurrColnum item is left as it is.
        /// </summary>
        public void ExpColumn()
        {
            DataRow[] SalarySet = dtSet.Select(" SalaryType in (4,6,7) And  Len(Expressions)>0 ", " OrderID ");
            foreach (DataRow tempRow in SalarySet)
            {
                string SalaryId = tempRow["SalaryId"].ToString();

                if (this.CurrRow[SalaryId] != null && this.CurrRow[SalaryId + "_Exp"] != null)
                {
                    this.CurrRow[SalaryId] = SalaryId.Equals(CurrColnum) ? CurrRow[SalaryId] : CurrRow[SalaryId + "_Exp"];
                }
            }
        }

        /// <summary>
        /// Tries the filters from most to least specific, and the first filter that matches any row
        /// wins, using rows[0]. The order is: user listed in UserGroup; post, work type and level
        /// range; post and level; work type and level; post and work type; level only; post only;
        /// and work type only. An empty SalaryLevel returns "0", and no match returns "0.00".
        /// </summary>
        public string AccountBasic(string SalaryId)
        {
            string LevelMoney = "0";
            DataRow[] rows = null;

            string Level = PublicFuction.CNullToStr(UserInfo["SalaryLevel"]);
            if (Level.Length > 0)
            {
                // The commas around the UserID keep a user ID from matching inside a longer ID in
                // the comma-separated UserGroup.
                rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And  UserGroup <> '' And UserGroup like '%," + UserInfo["UserID"] + ",%' ");
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And Post = '" + UserInfo["post"] + "' and WorkType = '" + UserInfo["worktype"] + "' and FromLevel <= " + UserInfo["salarylevel"] + " and ToLevel >= " + UserInfo["salarylevel"]);
                }
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And Post = '" + UserInfo["post"] + "' and FromLevel <= " + UserInfo["salarylevel"] + " and ToLevel >= " + UserInfo["salarylevel"]);
                }
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' and WorkType = '" + UserInfo["worktype"] + "' and FromLevel <= " + UserInfo["salarylevel"] + " and ToLevel >= " + UserInfo["salarylevel"]);
                }
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And Post = '" + UserInfo["post"] + "' and WorkType = '" + UserInfo["worktype"] + "'");
                }
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And FromLevel <= " + Level + " and ToLevel >= " + Level);
                }
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And Post = '" + UserInfo["post"] + "'");
                }
                if (rows.Length <= 0)
                {
                    rows = dtLevel.Select("SalaryId = '" + SalaryId + "' And WorkType = '" + UserInfo["worktype"] + "'");
                }
                if (rows.Length == 0)
                {
                    LevelMoney = "0.00";
                }
                else
                {
                    LevelMoney = rows[0]["LevelMoney"].ToString();
                }
            }
            return LevelMoney;
        }

        /// <summary>
        /// An empty level is treated as 0. A UserGroup listing takes priority over the level range.
        /// For example, LevelMoney 3000, PersonScale 8 and FastnessMoney 10 give a personal share
        /// of 250, and CompanyScale 20 gives a company share of 600.
        /// </summary>
        private string AccountWelfare(string SalaryId, bool IsPerson)
        {
            string WelfareResult = "0";
            string Level = PublicFuction.CNullToStr(UserInfo["SalaryLevel"]);
            if (Level.Length == 0)
            {
                Level = "0";
            }
            DataRow[] rows = dtScale.Select("SalaryId = '" + SalaryId + "' And UserGroup <> '' And UserGroup like '%," + UserInfo["UserID"] + ",%'");
            if (rows.Length <= 0)
            {
                rows = dtScale.Select("SalaryId = '" + SalaryId + "' And FromLevel <= " + Level + " and ToLevel >= " + Level);
            }

            if (rows.Length == 0)
            {
                WelfareResult = "0";
            }
            else
            {
                if (IsPerson)
                {
                    WelfareResult = PublicFuction.CNullToStr(PublicFuction.CStrToDec(rows[0]["LevelMoney"].ToString()) * PublicFuction.CStrToDec(rows[0]["PersonScale"].ToString()) / 100 + PublicFuction.CStrToDec(rows[0]["FastnessMoney"].ToString()));
                }
                else
                {
                    WelfareResult = PublicFuction.CNullToStr(PublicFuction.CStrToDec(rows[0]["LevelMoney"].ToString()) * PublicFuction.CStrToDec(rows[0]["CompanyScale"].ToString()) / 100);
                }
            }

            return WelfareResult;
        }

        /// <summary>
        /// With DisType 1, only users whose IsDifficulty is "2" are paid. Their years of service
        /// are fractional (30 months gives 2.5), the band is the one with BeginWorkLength &lt;
        /// years &lt;= EndWorkLength, and the monthly amount is WorkMoney/12. For example, a band
        /// with WorkMoney 1200 pays 100. With DisType 2, WorkMoney is paid in full only when the
        /// month total is a positive multiple of 12, so 36 months gives 3 years. Any other DisType
        /// returns "0".
        /// </summary>
        private string AccountWorkLength(string DisType)
        {
            double workLen = 0; 
            int TotalMonth = 0;
            string TotalMon = PublicFuction.CNullToStr(UserInfo["totalMon"]);
            if (TotalMon.Length > 0)
            {
                TotalMonth = PublicFuction.CNullToInt(TotalMon);
            }

            string WorkLengthResult = "0";
            if (DisType.Equals("1"))
            {
                if (UserInfo["IsDifficulty"].ToString().Equals("2"))
                {
                    if (TotalMonth > 0)
                    {
                        workLen = TotalMonth * 1.0 / 12;
                    }
                    // With no months recorded, workLen stays 0, so only a band with a
                    // BeginWorkLength below 0 can match.
                    DataRow[] rows = dtWorkLen.Select("BeginWorkLength < " + workLen + " and EndWorkLength >= " + workLen);
                    if (rows.Length == 0)
                    {
                        WorkLengthResult = "0.00";
                    }
                    else
                    {
                        WorkLengthResult = PublicFuction.CNullToStr(PublicFuction.CStrToDec(rows[0]["WorkMoney"].ToString()) / 12);
                    }
                }
                else
                {
                    WorkLengthResult = "0";
                }
            }
            else if (DisType.Equals("2"))
            {
                if (TotalMonth > 0 && TotalMonth % 12 == 0)
                {
                    workLen = TotalMonth / 12;
                    DataRow[] rows = dtWorkLen.Select("BeginWorkLength < " + workLen + " and EndWorkLength >= " + workLen);
                    if (rows.Length == 0)
                    {
                        WorkLengthResult = "0.00";
                    }
                    else
                    {
                        WorkLengthResult = rows[0]["WorkMoney"].ToString();
                    }
                }
                else
                {
                    WorkLengthResult = "0";
                }
            }
            return WorkLengthResult;
        }

        /// <summary>
        /// The columns come in this order: five fixed identity columns; one decimal column per
        /// salary item, plus a Company column for type-2 items; one column per attendance name; the
        /// _Exp expression columns; and finally payMonth.
        /// </summary>
        private DataTable CreateSalaryTable()
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("UserId", Type.GetType("System.String"));
            dc.Caption = "员工编号";
            dt.Columns.Add(dc);

            dc = new DataColumn("UserName", Type.GetType("System.String"));
            dc.Caption = "姓名";
            dt.Columns.Add(dc);

            // DepartmentID
            dc = new DataColumn("DepartmentId", Type.GetType("System.String"));
            dc.Caption = "部门编号";
            dt.Columns.Add(dc);

            dc = new DataColumn("DepartmentName", Type.GetType("System.String"));
            dc.Caption = "部门";
            dt.Columns.Add(dc);

            dc = new DataColumn("PostName", Type.GetType("System.String"));
            dc.Caption = "岗位";
            dt.Columns.Add(dc);

            int i = 0;
            for (; i < dtSet.Rows.Count; ++i)
            {
                string SalaryId = dtSet.Rows[i]["SalaryId"].ToString();
                string SalaryName = dtSet.Rows[i]["SalaryName"].ToString();
                string SalaryType = dtSet.Rows[i]["SalaryType"].ToString();

                dc = new DataColumn(SalaryId, Type.GetType("System.Decimal"));
                dc.Caption = SalaryName;
                // Because of this default, a new row starts at 0 for every item, so items that are
                // never calculated read as 0 rather than DBNull.
                dc.DefaultValue = 0;
                dt.Columns.Add(dc);

                if (SalaryType.Equals("2"))
                {
                    dc = new DataColumn(SalaryId + "Company", Type.GetType("System.Decimal"));
                    dc.Caption = SalaryName + "（公司）";
                    dc.DefaultValue = 0;
                    dt.Columns.Add(dc);
                }
            }

            for (i = 0; i < dtCheckType.Rows.Count; i += 1)
            {
                // An attendance name that matches a column already present makes Columns.Add
                // throw, and the catch skips that name, so no attendance column is created for it.
                try
                {
                    string SalaryId = dtCheckType.Rows[i]["WorkCheckName"].ToString();

                    dc = new DataColumn(SalaryId, Type.GetType("System.Decimal"));
                    dc.Caption = SalaryId;
                    dc.DefaultValue = 0;
                    dt.Columns.Add(dc);
                }
                catch
                {
                }
            }

            // Expression columns are added only after all item and attendance columns exist, so
            // the names their expressions refer to can be resolved.
            for (i = 0; i < dtSet.Rows.Count; ++i)
            {
                string Expressions = PublicFuction.CNullToStr(dtSet.Rows[i]["Expressions"]);
                string SalaryType = dtSet.Rows[i]["SalaryType"].ToString();

                if (Expressions.Length > 0)
                {
                    string SalaryId = dtSet.Rows[i]["SalaryId"].ToString();
                    dc = new DataColumn(SalaryId + "_Exp", Type.GetType("System.Decimal"));
                    dc.Caption = dt.Columns[SalaryId].Caption + "_计算列";
                    dc.DefaultValue = 0;
                    // Replacing "%" turns a percentage written as 5% into 5*0.01, which DataColumn
                    // expressions can evaluate.
                    dc.Expression = Expressions.Replace("%", "*0.01");
                    dt.Columns.Add(dc);
                }
            }

            dc = new DataColumn("payMonth", Type.GetType("System.String"));
            dc.Caption = "发放月份";
            dt.Columns.Add(dc);

            return dt;
        }
    }

}
