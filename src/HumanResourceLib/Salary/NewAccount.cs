/*
 * Computes one month's payroll into the shared static salaryTable from lookup tables loaded in the
 * constructor. StartAccount first totals that month's attendance per user and check type. It then
 * builds a table whose columns come from the salary items and check types, and adds one row per
 * input user. Next it fills the fixed items, attendance, deduction items and tax items, in that
 * order. Formula columns recompute from the other columns, and formula errors gathered along the
 * way are shown in one pop-up at the end.
 */
using System;
using System.Data;


namespace HumanResourceLib.Salary
{
    public class NewAccount
    {
        private string t_year;
        private string t_month;
        /// <summary>
        /// Static, so every instance shares it; it holds the result of the most recent StartAccount
        /// and is replaced on each run.
        /// </summary>
        public static System.Data.DataTable salaryTable;
        private System.Data.DataTable dtLevel = new System.Data.DataTable();
        private System.Data.DataTable dtScale = new System.Data.DataTable();
        public System.Data.DataTable dtSet = new System.Data.DataTable();
        private System.Data.DataTable dtWorkLen = new System.Data.DataTable();
        private System.Data.DataTable dtTx = new System.Data.DataTable();
        private System.Data.DataTable dtWorkCheck = new System.Data.DataTable();
        private System.Data.DataTable dtEscape = new System.Data.DataTable();
        private System.Data.DataTable dtCheckType = new System.Data.DataTable();
        private System.Data.DataTable dtUser = new System.Data.DataTable();
        private System.Collections.ArrayList compareSalaryItems = new System.Collections.ArrayList();
        /// <summary>
        /// Collects formula error texts from CreateTempTable; StartAccount clears it at the start
        /// of a run and shows its contents at the end.
        /// </summary>
        public System.Collections.ArrayList message = new System.Collections.ArrayList();
        /// <summary>
        /// Loads every lookup table once per instance, so changes saved afterwards are not seen by
        /// that instance. The salary items are ordered by OrderId, and that order drives both the
        /// column order and the sequence in which items are computed.
        /// </summary>
        public NewAccount()
        {
            COSystemLib.DataSource.Query("Select * From HR_SalarySet Order By OrderId ",null, dtSet);
            COSystemLib.DataSource.Query("Select * From HR_SalaryLevel", null,dtLevel);
            COSystemLib.DataSource.Query("Select * From HR_Welfare",null, dtScale);
            COSystemLib.DataSource.Query("Select * From HR_WorkLength", null,dtWorkLen);
            COSystemLib.DataSource.Query("Select * From HR_TaxSet", null,dtTx);
            COSystemLib.DataSource.Query("Select * From HR_WorkCheckType", null, dtCheckType);
            // The join only supplies ordering: deduction rows come back in their salary item's
            // OrderId order.
            COSystemLib.DataSource.Query("select A.* from HR_EscapeMoney A left join HR_SalarySet B on A.SalaryId=B.SalaryId Order by B.OrderId", null, dtEscape);
        }
        /// <summary>
        /// The dt argument must carry UserId, UserName, DepartmentName, PostName, Post,
        /// salarylevel, worktype, totalMon and IsDifficulty, because the later steps read those
        /// columns.
        /// </summary>
        public void StartAccount(string year, string month, System.Data.DataTable dt)
        {
            this.message.Clear();
            this.t_year = year;
            this.t_month = month;
            COSystemLib.Base.ParameterList pList = new COSystemLib.Base.ParameterList();
            pList.addParameter("@Year", System.Data.SqlDbType.NVarChar, 10, this.t_year ?? "");
            pList.addParameter("@Month", System.Data.SqlDbType.NVarChar, 10, this.t_month ?? "");
            // Sums actual time and days per user and check type for attendance records whose begin
            // date falls in the given year and month.
            COSystemLib.DataSource.Query("Select A.userId,A.WorkCheckType,B.WorkCheckName,sum(A.trueTime) as r_time ,sum(A.trueDay) as r_day from HR_WorkCheck A  left join HR_WorkCheckType B on A.WorkCheckType = B.WorkCheckID \n where datepart(yy,A.beginDate)=@Year and datepart(mm,A.beginDate)=@Month  group by A.userId,A.WorkCheckType,B.WorkCheckName  ", pList, dtWorkCheck);
            pList.clareParameters();
            // A new table is built before any rows are added, so row positions start at zero and
            // line up with dt.
            NewAccount.salaryTable = this.CreateTempTable();
            this.dtUser = dt;
            // The steps must keep this order: later steps index salaryTable.Rows by the same
            // position as dt.Rows. Deductions run before tax, so a tax base column computed by
            // formula already sees deduction values.
            this.AddUserInfo(dt);
            this.AddBasic(dt);
            this.AddCheck();
            this.AddEscape();
            this.AddTax();
            // Messages are joined with no separator, and the pop-up appears only when at least one
            // non-blank message exists.
            string text = "";
            foreach (string text2 in this.message)
            {
                text += text2;
            }
            if (text == null || text.Trim().Equals(""))
            {
                return;
            }
            COSystemLib.Base.PublicFuction.PopMsg(text);
        }
        /// <summary>
        /// Adds one row per input user in input order, which sets the row positions that AddBasic
        /// and AddEscape rely on.
        /// </summary>
        private void AddUserInfo(System.Data.DataTable dt)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow dataRow = NewAccount.salaryTable.NewRow();
                dataRow["Id"] = i;
                dataRow["UserId"] = dt.Rows[i]["UserId"].ToString();
                dataRow["UserName"] = dt.Rows[i]["UserName"].ToString();
                dataRow["DepartmentName"] = dt.Rows[i]["DepartmentName"].ToString();
                dataRow["PostName"] = dt.Rows[i]["PostName"].ToString();
                NewAccount.salaryTable.Rows.Add(dataRow);
            }
        }
        /// <summary>
        /// For each salary item of type 1, 2 or 5, computes a value for every user and writes it
        /// into the column named by the item's SalaryId.
        /// </summary>
        private void AddBasic(System.Data.DataTable dt)
        {
            string text = "0";
            string text2 = "0";
            System.Data.DataRow[] array = dtSet.Select(" SalaryType in (1,2,5)");
            for (int i = 0; i < array.Length; i++)
            {
                System.Data.DataRow dataRow = array[i];
                string text3 = dataRow["SalaryId"].ToString();
                string text4 = dataRow["salaryType"].ToString();
                string text5 = dataRow["disType"].ToString();
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    if (text4.Equals("1"))
                    {
                        text = this.AccountBasic(dt.Rows[j], text3);
                    }
                    else if (text4.Equals("2"))
                    {
                        // Type 2 yields two figures: the person's share goes in the item column
                        // and the company share in its "_1" column.
                        text = this.AccountWelfare(dt.Rows[j], text3, true);
                        text2 = this.AccountWelfare(dt.Rows[j], text3, false);
                        NewAccount.salaryTable.Rows[j][text3 + "_1"] = COSystemLib.Base.PublicFuction.CStrToDec(text2);
                    }
                    else
                    {
                        text = this.AccountWorkLength(dt.Rows[j], text5);
                    }
                    NewAccount.salaryTable.Rows[j][text3] = COSystemLib.Base.PublicFuction.CStrToDec(text);
                }
            }
        }
        /// <summary>
        /// Copies each user's monthly attendance total into the column named after the check type.
        /// Users with no records keep the default 0.
        /// </summary>
        private void AddCheck()
        {
            foreach (System.Data.DataRow dataRow in this.dtWorkCheck.Rows)
            {
                string columnName = dataRow["WorkCheckName"].ToString();
                string text = dataRow["userId"].ToString();
                string text2 = dataRow["r_time"].ToString();
                // Prefers the summed time, but falls back to the summed days when time is zero or
                // reads ".0". For example, r_time 0 and r_day 2.5 gives 2.5.
                text2 = ((COSystemLib.Base.PublicFuction.CStrToDec(text2) == 0m || text2.Equals(".0")) ? dataRow["r_day"].ToString() : text2);
                System.Data.DataRow[] array = NewAccount.salaryTable.Select("userId='" + text + "'");
                System.Data.DataRow[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    System.Data.DataRow dataRow2 = array2[i];
                    dataRow2[columnName] = COSystemLib.Base.PublicFuction.CStrToDec(text2);
                }
            }
        }
        /// <summary>
        /// For each type 3 item, taxes the amount in the item's BaseSalaryId column above NOTAX
        /// using the bracket table dtTx.
        /// </summary>
        public void AddTax()
        {
            decimal d = 0m;
            string text = "0";
            System.Data.DataRow[] array = dtSet.Select(" SalaryType in (3)");
            for (int i = 0; i < array.Length; i++)
            {
                System.Data.DataRow dataRow = array[i];
                string text2 = dataRow["BaseSalaryId"].ToString();
                string text3 = dataRow["SalaryId"].ToString();
                for (int j = 0; j < NewAccount.salaryTable.Rows.Count; j++)
                {
                    d = COSystemLib.Base.PublicFuction.CStrToDec(NewAccount.salaryTable.Rows[j][text2].ToString()) - NewAccount.NOTAX;
                    // A base below NOTAX gives zero tax. A base exactly at NOTAX gives d = 0,
                    // which still goes through the bracket lookup.
                    if (d < 0m)
                    {
                        text = "0.00";
                    }
                    else
                    {
                        // Brackets include the lower bound and exclude the upper bound; only the
                        // first match is used, and no match gives zero.
                        System.Data.DataRow[] array2 = dtTx.Select("BeginMoney<=" + d + " and EndMoney>" + d + " ");
                        if (array2.Length == 0)
                        {
                            text = "0.00";
                        }
                        else
                        {
                            // Tax is d times Scale percent minus the quick deduction KMoney. For
                            // example, d 3000, Scale 10 and KMoney 210 gives 300 - 210 = 90.
                            text = COSystemLib.Base.PublicFuction.CNullToStr(d * COSystemLib.Base.PublicFuction.CStrToDec(array2[0]["Scale"].ToString()) / 100m - COSystemLib.Base.PublicFuction.CStrToDec(array2[0]["KMoney"].ToString()));
                        }
                    }
                    NewAccount.salaryTable.Rows[j][text3] = COSystemLib.Base.PublicFuction.CStrToDec(text);
                }
            }
        }
        /// <summary>
        /// For each user, walks the type 7 items in OrderId order. Each item's amount is capped by
        /// a per-post limit and by the taxable excess of its base that earlier items have not
        /// already used.
        /// </summary>
        public void AddEscape()
        {
            string text = "0";
            string text2 = "0";
            System.Data.DataRow[] array = dtSet.Select(" SalaryType in (7)");

            for (int i = 0; i < NewAccount.salaryTable.Rows.Count; i++)
            {
                // Looks up the user's post by row position in dtUser, which relies on salaryTable
                // rows matching dt rows one to one.
                string c = this.dtUser.Rows[i]["Post"].ToString();
                decimal d = 0m;
                // Running total of deduction amounts already granted to this user in this pass; it
                // restarts for each user.
                decimal d2 = 0m;
                for (int j = 0; j < array.Length; j++)
                {
                    System.Data.DataRow dataRow = array[j];
                    string text3 = dataRow["BaseSalaryId"].ToString();
                    string text4 = dataRow["SalaryId"].ToString();
                    text = NewAccount.salaryTable.Rows[i][text3].ToString();
                    // An item whose base is below NOTAX, or that has no deduction setup, gets 0
                    // and does not add to the running total.
                    if (COSystemLib.Base.PublicFuction.CStrToDec(text) < NewAccount.NOTAX || dtEscape.Select("SalaryId='" + text4 + "' ").Length == 0)
                    {
                        text2 = "0";
                    }
                    else
                    {
                        d = COSystemLib.Base.PublicFuction.CStrToDec(text) - NewAccount.NOTAX;
                        System.Data.DataRow[] array2 = dtEscape.Select("SalaryId='" + text4 + "' ");
                        string a = array2[0]["PostId"].ToString();
                        // PostId is a comma list. The user's post must equal one entry exactly, so
                        // entries padded with spaces will not match.
                        string[] array3 = a.Split(new char[]
						{
							','
						});
                        decimal d3 = 0m;
                        if (Array.IndexOf<string>(array3, c) > -1)
                        {
                            d3 = COSystemLib.Base.PublicFuction.CStrToDec(array2[0]["MainMoney"].ToString());

                        }
                        else
                        {
                            d3 = COSystemLib.Base.PublicFuction.CStrToDec(array2[0]["UsuMoney"].ToString());
                        }
                        // Gives what is left of this item's excess after earlier items, capped at
                        // d3. For example, with an excess of 2000, a first item with cap 1500 gets
                        // 1500 and a second with cap 1000 gets 500.
                        decimal d4 = d - d2;
                        if (d4 > 0m)
                        {
                            if (d4 - d3 <= 0m)
                            {
                                text2 = d4.ToString();
                            }
                            else
                            {
                                text2 = d3.ToString();
                            }
                        }
                        else
                        {
                           text2 = "0";
                        }
                        d2 += COSystemLib.Base.PublicFuction.CStrToDec(text2);
                    }
                    NewAccount.salaryTable.Rows[i][text4] = COSystemLib.Base.PublicFuction.CStrToDec(text2);
                }
            }
        }
        /// <summary>
        /// Finds the fixed amount for one user and item by trying dtLevel filters from most to
        /// least specific and taking LevelMoney from the first row of the first filter that
        /// matches. If nothing matches, it returns "0.00".
        /// </summary>
        public string AccountBasic(System.Data.DataRow dataRow, string salaryId)
        {
            string result = "0";
            // An empty salarylevel is written back as 0 into the caller's row, so the numeric
            // range filters below stay valid.
            if (dataRow["salarylevel"] == null || dataRow["salarylevel"].ToString().Equals("") || dataRow["salarylevel"].ToString().Equals("null"))
            {
                dataRow["salarylevel"] = 0;
            }
            // A user group only matches when it stores ids wrapped in commas, for example
            // ",12,15,", so that ",12," cannot match inside 112.
            System.Data.DataRow[] array = dtLevel.Select("SalaryId ='" + salaryId + "' And userGroup is not null And userGroup <>'' And userGroup like '%," + dataRow["userId"] + ",%' ");
            if (array.Length <= 0)
            {
                // The fallback order is post, work type and level first, then post with level,
                // work type with level, post with work type, level alone, post alone and finally
                // work type alone.
                array = dtLevel.Select(string.Concat(new object[]
				{
					"SalaryId ='",
					salaryId,
					"' And Post='",
					dataRow["post"],
					"' and WorkType ='",
					dataRow["worktype"],
					"' and FromLevel<=",
					dataRow["salarylevel"],
					" and ToLevel>=",
					dataRow["salarylevel"]
				}));
            }
            
            if (array.Length <= 0)
            {
                array = dtLevel.Select("SalaryId ='" + salaryId + "' And Post='" + dataRow["post"] + "' and FromLevel<=" + dataRow["salarylevel"] + " and ToLevel>=" + dataRow["salarylevel"] + " ");
            }
            if (array.Length <= 0)
            {
                array = dtLevel.Select("SalaryId ='" + salaryId + "' and WorkType ='" + dataRow["worktype"] + "' and FromLevel<=" + dataRow["salarylevel"] + " and ToLevel>=" + dataRow["salarylevel"] + " ");
            }
            if (array.Length <= 0)
            {
                array = dtLevel.Select("SalaryId ='" + salaryId + "' And Post='" + dataRow["post"] + "' and WorkType ='" + dataRow["worktype"] + "' ");
            }
            if (array.Length <= 0)
            {
                array = dtLevel.Select("SalaryId ='" + salaryId + "' And FromLevel<=" + dataRow["salarylevel"] + " and ToLevel>=" +  dataRow["salarylevel"] + " ");
            }
            if (array.Length <= 0)
            {
                array = dtLevel.Select("SalaryId ='" + salaryId + "' And Post='" + dataRow["post"] + "' ");
            }
            if (array.Length <= 0)
            {
                array = dtLevel.Select("SalaryId ='" + salaryId + "' And WorkType ='" + dataRow["worktype"] + "' ");
            }
            if (array.Length == 0)
            {
                result = "0.00";
            }
            else
            {
                result = array[0]["LevelMoney"].ToString();
            }
            return result;
        }
        /// <summary>
        /// Returns the person's share when isPerson is true and the company share otherwise. A user
        /// group match wins over the level range, and no match gives "0.00".
        /// </summary>
        private string AccountWelfare(System.Data.DataRow dataRow, string salaryId, bool isPerson)
        {
            string result = "0";
            if (dataRow["salarylevel"] == null || dataRow["salarylevel"].ToString().Equals("") || dataRow["salarylevel"].ToString().Equals("null"))
            {
                dataRow["salarylevel"] = 0;
            }
            System.Data.DataRow[] array = dtScale.Select("SalaryID='" + salaryId + "' And userGroup is not null And userGroup <>'' And userGroup like '%," + dataRow["userId"] + ",%' ");
            if (array.Length <= 0)
            {
                array = dtScale.Select("SalaryId ='" + salaryId + "' And FromLevel<=" + dataRow["salarylevel"] + " and ToLevel>=" + dataRow["salarylevel"] + " ");
            }
            if (array.Length == 0)
            {
                result = "0.00";
            }
            else
            {
                if (isPerson)
                {
                    // The person's share is LevelMoney times PersonScale percent plus the fixed
                    // FastnessMoney. For example, 3000 at 8 percent plus 0 gives 240.
                    result = COSystemLib.Base.PublicFuction.CNullToStr(COSystemLib.Base.PublicFuction.CStrToDec(array[0]["LevelMoney"].ToString()) * COSystemLib.Base.PublicFuction.CStrToDec(array[0]["PersonScale"].ToString()) / 100m + COSystemLib.Base.PublicFuction.CStrToDec(array[0]["FastnessMoney"].ToString()));
                }
                else
                {
                    // The company share is LevelMoney times CompanyScale percent, with no fixed
                    // part. For example, 3000 at 20 percent gives 600.
                    result = COSystemLib.Base.PublicFuction.CNullToStr(COSystemLib.Base.PublicFuction.CStrToDec(array[0]["LevelMoney"].ToString()) * COSystemLib.Base.PublicFuction.CStrToDec(array[0]["CompanyScale"].ToString()) / 100m);
                }
            }
            return result;
        }
        /// <summary>
        /// Computes a seniority amount from total months worked. disType 1 pays a monthly twelfth
        /// only when IsDifficulty is "2"; disType 2 pays the full band amount only on whole-year
        /// marks; any other disType returns "0".
        /// </summary>
        private string AccountWorkLength(System.Data.DataRow dataRow, string disType)
        {
            double num = -1.0;
            int num2 = -1;
            // When totalMon is missing or not positive, the years value stays at -1, so it can
            // only match a band that covers negative years.
            if (dataRow["totalMon"] != null && !dataRow["totalMon"].ToString().Equals(""))
            {
                num2 = COSystemLib.Base.PublicFuction.CNullToInt(dataRow["totalMon"].ToString());
            }
            string result = "0";
            if (disType.Equals("1"))
            {
                if (dataRow["IsDifficulty"].ToString().Equals("2"))
                {
                    if (num2 > 0)
                    {
                        // Years may be fractional, so 30 months gives 2.5.
                        num = (double)num2 * 1.0 / 12.0;
                    }
                    // Bands exclude the lower bound and include the upper bound here. For example,
                    // 2.5 years falls in (2,3], and a WorkMoney of 600 for that band gives 600 /
                    // 12 = 50.
                    System.Data.DataRow[] array = dtWorkLen.Select("BeginWorkLength<" + num + " and EndWorkLength>=" + num + " ");
                    if (array.Length == 0)
                    {
                        result = "0.00";
                    }
                    else
                    {
                        result = COSystemLib.Base.PublicFuction.CNullToStr(COSystemLib.Base.PublicFuction.CStrToDec(array[0]["WorkMoney"].ToString()) / 12m);
                    }
                }
                else
                {
                    result = "0.00";
                }
            }
            else
            {
                if (disType.Equals("2"))
                {
                    // Pays only when the months are a positive multiple of 12, so 36 months gives
                    // 3 years and 30 months gives "0.00".
                    if (num2 > 0 && num2 % 12 == 0)
                    {
                        num = (double)num2 * 1.0 / 12.0;
                        // Unlike disType 1, both band bounds are inclusive, and the whole
                        // WorkMoney is returned with no division.
                        System.Data.DataRow[] array = dtWorkLen.Select("BeginWorkLength<=" + num + " and EndWorkLength>=" + num + " ");
                        if (array.Length == 0)
                        {
                            result = "0.00";
                        }
                        else
                        {
                            result = array[0]["WorkMoney"].ToString();
                        }
                    }
                    else
                    {
                        result = "0.00";
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the empty result schema. It has five text columns for the user, then one decimal
        /// column per salary item (plus a company column for type 2 items), then one decimal column
        /// per check type, with every decimal column defaulting to 0.
        /// </summary>
        private System.Data.DataTable CreateTempTable()
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            dataTable.Columns.Add(new System.Data.DataColumn("Id", Type.GetType("System.String")));
            dataTable.Columns.Add(new System.Data.DataColumn("UserId", Type.GetType("System.String")));
            dataTable.Columns.Add(new System.Data.DataColumn("UserName", Type.GetType("System.String")));
            dataTable.Columns.Add(new System.Data.DataColumn("DepartmentName", Type.GetType("System.String")));
            dataTable.Columns.Add(new System.Data.DataColumn("PostName", Type.GetType("System.String")));
            for (int i = 0; i < dtSet.Rows.Count; i++)
            {
                System.Data.DataColumn dataColumn = new System.Data.DataColumn(dtSet.Rows[i]["SalaryId"].ToString(), Type.GetType("System.Decimal"));
                dataColumn.Caption = dtSet.Rows[i]["SalaryName"].ToString();
                dataColumn.DefaultValue = 0;
                dataTable.Columns.Add(dataColumn);
                // Type 2 items get an extra column named with a "_1" suffix, which AddBasic fills
                // with the company share.
                if (dtSet.Rows[i]["SalaryType"].ToString().Equals("2"))
                {
                    System.Data.DataColumn dataColumn2 = new System.Data.DataColumn(dtSet.Rows[i]["SalaryId"].ToString() + "_1", Type.GetType("System.Decimal"));
                    dataColumn2.Caption = dtSet.Rows[i]["SalaryName"].ToString() + "(公司)";
                    dataColumn2.DefaultValue = 0;
                    dataTable.Columns.Add(dataColumn2);
                }
            }
            for (int j = 0; j < dtCheckType.Rows.Count; j++)
            {
                System.Data.DataColumn dataColumn3 = new System.Data.DataColumn(dtCheckType.Rows[j]["WorkCheckName"].ToString(), Type.GetType("System.Decimal"));
                dataColumn3.Caption = dtCheckType.Rows[j]["WorkCheckName"].ToString();
                dataColumn3.DefaultValue = 0;
                dataTable.Columns.Add(dataColumn3);
            }
            // Formulas are set only after every column exists, so a formula may refer to any item
            // or check column regardless of its order.
            for (int k = 0; k < dtSet.Rows.Count; k++)
            {
                if (dtSet.Rows[k]["Expressions"] != null && !dtSet.Rows[k]["Expressions"].ToString().Equals("NULL") && !dtSet.Rows[k]["Expressions"].ToString().Equals(""))
                {
                    string text = dtSet.Rows[k]["SalaryId"].ToString();
                    string text2 = dtSet.Rows[k]["SalaryName"].ToString();
                    System.Data.DataColumn dataColumn4 = dataTable.Columns[text];
                    string text3 = dtSet.Rows[k]["Expressions"].ToString();
                    try
                    {
                        // A percent sign becomes a multiplier, so "Base*10%" is evaluated as
                        // "Base*10*0.01".
                        dataColumn4.Expression = text3.Replace("%", "*0.01");
                    }
                    catch
                    {
                        // A formula that DataColumn rejects leaves the column as a plain value
                        // column and adds an error message instead of stopping the run.
                        this.Error(text, text2, text3);
                    }
                }
            }
            return dataTable;
        }
        private void Error(string salaryId, string salaryName, string trueExpressions)
        {
            string text = salaryName + "[" + salaryId + "]";
            text = text + "公式：" + trueExpressions + "错误";
            // Identical messages are added only once per run.
            if (this.message.IndexOf(text) < 0)
            {
                this.message.Add(text);
            }
        }
        /// <summary>
        /// Tax-free threshold, read once when the type is first initialized and shared by AddTax
        /// and AddEscape.
        /// </summary>
        private static decimal NOTAX = PerUser.NOTAX;
    }
}
