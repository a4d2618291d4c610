/*
 * Tests for the HumanResourceLib salary classes, run against StandInDb instead of a live database.
 * Each test loads tables into StandInDb, calls one library method and checks two things: the
 * values it returns and the commands it records, by text and by parameter. Load fills a table's
 * first result set and LoadNext fills the set after it. Fail makes a named command fail, so the
 * error paths can be checked. Some state outlives a single call: the static NewAccount.salaryTable
 * and a cached CompanyAccount parameter, which PayCountsFromParams clears by reflection before any
 * test that changes it.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using COSystemLib.Base;
using HumanResourceLib.Salary;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// The class derives from Page, so Params, Sent and UserID used below come through the base
    /// class. The assertions show the signed-in user as 1001 in the SQL and parameters that are
    /// sent.
    /// </summary>
    public class SalaryTests : Page
    {
        /// <summary>
        /// Salary items S1 basic (by level), S2 pension (welfare scale), S3 seniority (work length, paid in whole years),
        /// S4 gross by its formula, S5 tax on S4, S6 escape money on the given base. No parameter 10405020 is loaded:
        /// PerUser reads it once, when first touched, and the threshold stays at its default 2000.
        /// </summary>
        private static void LoadPayroll(string escapeBase, string gross)
        {
            // S5 names S4 as its base, so tax is worked out on gross. S6 takes its base from
            // escapeBase, which lets the tests switch escape money between gross (S4) and basic
            // (S1). S3 carries DisType "2".
            StandInDb.Load("HR_SalarySet", "SalaryId,SalaryName,SalaryType,BaseSalaryId,DisType,Expressions,OrderID",
                new object[] { "S1", "基本工资", 1, null, null, null, 1 },
                new object[] { "S2", "养老保险", 2, null, null, null, 2 },
                new object[] { "S3", "工龄工资", 5, null, "2", null, 3 },
                new object[] { "S4", "应发工资", 4, null, null, gross, 4 },
                new object[] { "S5", "个税", 3, "S4", null, null, 5 },
                new object[] { "S6", "逃跑工资", 7, escapeBase, null, null, 6 });
            // There are two basic-salary rules. Post 5 with work type 1 at levels 1 to 3 pays
            // 6000. A row with no post, work type or level range pays 9000 to user group ",1002,".
            // User 1001 (post 5, type 1, level 2) matches the first rule; 1002 (post 6, type 2)
            // matches only the group row.
            StandInDb.Load("HR_SalaryLevel", "SalaryId,Post,WorkType,FromLevel,ToLevel,LevelMoney,UserGroup",
                new object[] { "S1", "5", "1", 1, 3, 6000m, "" },
                new object[] { "S1", null, null, null, null, 9000m, ",1002," });
            // There is one welfare band, for levels 1 to 5, on a base of 4000. The person pays 8%
            // plus a fixed 10 and the company pays 20%. Results show the company share as S2_1
            // (NewAccount) or S2Company (PerUser).
            StandInDb.Load("HR_Welfare", "SalaryId,UserGroup,FromLevel,ToLevel,LevelMoney,PersonScale,CompanyScale,FastnessMoney",
                new object[] { "S2", "", 1, 5, 4000m, 8m, 20m, 10m });
            // Seniority bands are in years: 0 to 2 pays 600 and 2 to 5 pays 1200. The months
            // worked come from the TotalMon column of the user rows.
            StandInDb.Load("HR_WorkLength", "BeginWorkLength,EndWorkLength,WorkMoney",
                new object[] { 0, 2, 600m }, new object[] { 2, 5, 1200m });
            // These are the tax brackets, with the rate in percent and a quick deduction. The
            // taxable amount is gross less the threshold. It is taxed as amount*Scale/100-KMoney
            // of the bracket it falls in.
            StandInDb.Load("HR_TaxSet", "BeginMoney,EndMoney,Scale,KMoney",
                new object[] { 0m, 1500m, 3m, 0m }, new object[] { 1500m, 4500m, 10m, 105m }, new object[] { 4500m, 9000m, 20m, 555m });
            // Attendance type 1 is personal leave (事假). Its name becomes a result column that
            // holds the leave taken.
            StandInDb.Load("HR_WorkCheckType", "WorkCheckID,WorkCheckName", new object[] { 1, "事假" });
            // Escape money rule for S6. A user whose post appears in PostId "6,7" gets MainMoney,
            // and any other post gets UsuMoney. In both cases the amount is capped by the escape
            // base less the threshold.
            StandInDb.Load("HR_EscapeMoney", "SalaryId,PostId,UsuMoney,MainMoney", new object[] { "S6", "6,7", 100m, 300m });
        }

        /// <summary>
        /// Loads System_Users with the given rows and returns the same table. NewAccount can then
        /// be handed the table directly, and PerUser can find a user by id in StandInDb. The
        /// columns are id, name, department id and name, post name, SalaryLevel, Post, WorkType,
        /// TotalMon and IsDifficulty.
        /// </summary>
        private static DataTable Users(params object[][] rows)
        {
            return StandInDb.Load("System_Users", "UserId,UserName,DepartmentId,DepartmentName,PostName,SalaryLevel,Post,WorkType,TotalMon,IsDifficulty", rows);
        }

        /// <summary>
        /// NewAccount writes its results into the static NewAccount.salaryTable. There is one row
        /// per user, in the order of the users table. Each item id has a column, S2_1 holds the
        /// company share, and each attendance type name has a column.
        /// </summary>
        [Fact]
        public void NewAccountCalculatesBasicWelfareSeniorityEscapeAndTaxPerUser()
        {
            // Escape money is based on gross (S4). Gross is basic plus seniority less the personal
            // pension.
            LoadPayroll("S4", "S1+S3-S2");
            // Two days of personal leave, read from r_day, are recorded for 1001 only, so 1002
            // shows 0 in that column.
            StandInDb.Load("HR_WorkCheck", "userId,WorkCheckType,WorkCheckName,r_time,r_day", new object[] { "1001", 1, "事假", 0m, 2m });
            DataTable users = Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" },
                new object[] { "1002", "李四", "10", "人事部", "经理", "4", "6", "2", "40", "1" });

            // StartAccount takes the year and month as strings plus the users to calculate. It
            // reads every rule from the tables loaded above.
            NewAccount account = new NewAccount();
            account.StartAccount("2026", "3", users);

            // The rows are read from the static table, not from the instance. That table is shared
            // by every NewAccount in the process.
            DataRow zhang = NewAccount.salaryTable.Rows[0], li = NewAccount.salaryTable.Rows[1];
            // 张三: level 2 of post 5/work type 1 -> 6000; pension 4000*8%+10 = 330 (company 4000*20% = 800);
            // 36 months = 3 whole years -> 1200; gross 6000+1200-330 = 6870; escape min(6870-2000, 100) = 100; tax 4870*20%-555 = 419
            Assert.Equal(new object[] { 6000m, 330m, 800m, 1200m, 6870m, 419m, 100m, 2m },
                new[] { "S1", "S2", "S2_1", "S3", "S4", "S5", "S6", "事假" }.Select(c => zhang[c]).ToArray());
            // 李四: his own user group -> 9000; 40 months is no whole year -> 0; gross 8670; escape on main post 6 is 300; tax 6670*20%-555 = 779
            Assert.Equal(new object[] { 9000m, 0m, 8670m, 779m, 300m, 0m },
                new[] { "S1", "S3", "S4", "S5", "S6", "事假" }.Select(c => li[c]).ToArray());
            // message collects formula errors. This run has none.
            Assert.Empty(account.message);
            // The attendance query is sent with Year and Month as parameters, taken from the
            // StartAccount arguments.
            RecordedCommand check = Sent("from HR_WorkCheck A");
            Assert.Equal("2026", check["Year"]);
            Assert.Equal("3", check["Month"]);
        }

        /// <summary>
        /// HR_EscapeMoney is loaded again with its columns but no rows. S6 then has no rule and
        /// comes out 0, while gross keeps its 6870.
        /// </summary>
        [Fact]
        public void NewAccountPaysNoEscapeWhereTheItemHasNoEscapeRule()
        {
            LoadPayroll("S4", "S1+S3-S2");
            // This second Load of the same table takes the place of the rule loaded by
            // LoadPayroll. The 0 in S6 shows that no rule is left.
            StandInDb.Load("HR_EscapeMoney", "SalaryId,PostId,UsuMoney,MainMoney");
            StandInDb.Load("HR_WorkCheck", "userId,WorkCheckName,r_time,r_day");

            new NewAccount().StartAccount("2026", "3", Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" }));

            Assert.Equal(new object[] { 6870m, 0m }, new[] { "S4", "S6" }.Select(c => NewAccount.salaryTable.Rows[0][c]).ToArray());
        }

        [Fact]
        public void NewAccountReportsAWrongFormulaOnThePage()
        {
            // Escape moves to basic (S1), and the gross formula "S1+" is left incomplete.
            LoadPayroll("S1", "S1+");
            StandInDb.Load("HR_WorkCheck", "userId,WorkCheckName,r_time,r_day");

            NewAccount account = new NewAccount();
            account.StartAccount("2026", "3", Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" }));

            // The only message names the item, its id in brackets and its formula, followed by 错误.
            // The other items calculate without error.
            Assert.Equal("应发工资[S4]公式：S1+错误", Assert.Single(account.message));
            // The item whose formula fails is set to 0, and the run goes on.
            Assert.Equal(0m, NewAccount.salaryTable.Rows[0]["S4"]);
        }

        /// <summary>
        /// PerUser works on users one at a time. It keeps its results per instance and reports the
        /// changed items as a string.
        /// </summary>
        [Fact]
        public void PerUserLiquidatesOneUserOfTheMonthAndReportsTheItems()
        {
            // HR_SalaryLevel is loaded again so that post 7 pays 5000 at the same levels. The
            // second liquidation below relies on this.
            LoadPayroll("S1", "S1+S3-S2");
            StandInDb.Load("HR_SalaryLevel", "SalaryId,Post,WorkType,FromLevel,ToLevel,LevelMoney,UserGroup",
                new object[] { "S1", "5", "1", 1, 3, 6000m, "" }, new object[] { "S1", "7", "1", 1, 3, 5000m, "" });
            // PerUser reads attendance from a SumNum column per user and type name. NewAccount
            // reads r_day instead.
            StandInDb.Load("HR_WorkCheck", "UserID,WorkCheckName,SumNum", new object[] { "1001", "事假", 1.5m });
            Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" });

            // The year and month are fixed when PerUser is constructed. Reset is called before the
            // first StartLiquidate, as a page starting its liquidation does.
            PerUser perUser = new PerUser("2026", "3");
            perUser.Reset();
            perUser.StartLiquidate("1001");

            // GetLiquidatedResult holds one row per liquidated user. GetModifiedResult gives one
            // id=amount pair per item, joined by "|".
            DataRow row = Assert.Single(perUser.GetLiquidatedResult().Rows.Cast<DataRow>());
            // escape on basic 6000: min(6000-2000, 100) = 100; gross from its formula 6000+1200-330 = 6870; tax 4870*20%-555 = 419
            Assert.Equal("S1=6000|S2=330|S3=1200|S4=6870|S5=419|S6=100", perUser.GetModifiedResult());
            // The company pension share appears here as S2Company. NewAccount names it S2_1.
            Assert.Equal(800m, row["S2Company"]);
            Assert.Equal(1.5m, row["事假"]);
            // For March 2026, attendance is chosen by its month distance from "2026-02-01", the
            // first day of the month before. The users query cuts off at "2026-4-1", the first day
            // of the month after.
            Assert.Contains("DateDiff(m,A.checkDate,'2026-02-01')", Sent("from HR_WorkCheck A").Text);
            string users = Sent("from system_users a").Text;
            Assert.Contains("ForceDate<'2026-4-1'", users);
            // The year and the user id go in as parameters, FindYear and FindUserID, not as
            // literals in the text.
            Assert.Contains("AND q.Syear = @FindYear", users);
            Assert.Contains("AND A.userId = @FindUserID", users);
            Assert.Equal(new object[] { "2026", "1001" }, new[] { "FindYear", "FindUserID" }.Select(n => Sent("from system_users a")[n]));

            // moved to main post 7: basic 5000 recalculated, escape min(5000-2000, 300) = 300, the gross 5870 is worked out before its tax (5870-2000)*10%-105 = 282
            perUser.StartLiquidate(Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "7", "1", "36", "1" }), new[] { "S1" });
            Assert.Equal("S1=5000|S2=330|S3=1200|S4=5870|S5=282|S6=300", perUser.GetModifiedResult());

            // another page starting its own liquidation leaves this one's rows alone
            new PerUser("2026", "3").Reset();
            Assert.Single(perUser.GetLiquidatedResult().Rows);
        }

        /// <summary>CompanyAccount reads parameter 10402010 once per application; start it afresh.</summary>
        private static void PayCountsFromParams()
        {
            // Sets the cached private static field back to an empty string. The next
            // CompanyAccount read then fetches parameter 10402010 again, so a value cached by
            // another test does not carry over.
            typeof(CompanyAccount).GetField("_isPayCounts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
        }

        [Fact]
        public void SalaryRegistrationSavesRecalculatesAndRefreshesTheReportInTheBackground()
        {
            // The recalculation procedure answers Code 3 and a summary, and Again hands both back
            // unchanged.
            StandInDb.Load("HR_Salary_AgainExpSalary", "Code,Summary", new object[] { 3, "重算3人" });
            Salary.Salary salary = new Salary.Salary();

            // Save sends HR_Salary_Save with the signed-in user and answers 100.
            ReturnCode saved = salary.Save(new Hashtable { { "@CAID", "9" } });
            ReturnCode again = salary.Again(new Hashtable { { "@CAID", "9" } });

            Assert.Equal(100, saved.Code);
            Assert.Equal("1001", Sent("HR_Salary_Save")["UserID"]);
            // The report refresh (HR_Salary_ReportDetailUpdate) runs on another thread after Save
            // returns. The test therefore polls for up to 5000 ms rather than checking at once.
            Assert.True(SpinWait.SpinUntil(() => StandInDb.Commands.Any(c => c.Text == "HR_Salary_ReportDetailUpdate"), 5000));
            Assert.Equal(3, again.Code);
            Assert.Equal("重算3人", again.Summary);
            Assert.Equal("9", Sent("HR_Salary_AgainExpSalary")["CAID"]);

            // After Fail, Save turns the failure into Code -100. Again instead lets an Exception
            // through, with the procedure name in its message.
            StandInDb.Fail("HR_Salary_Save");
            StandInDb.Fail("HR_Salary_AgainExpSalary");
            Assert.Equal(-100, salary.Save(new Hashtable { { "@CAID", "9" } }).Code);
            Assert.Contains("HR_Salary_AgainExpSalary", Assert.Throws<Exception>(() => salary.Again(new Hashtable())).Message);
        }

        [Fact]
        public void SalaryPayListSumsEachItemOfAPayRecordAndShowsPayCountsWhenSwitchedOn()
        {
            // Parameter 10402010 set to 1 switches pay counts on. The cache is cleared right after
            // so that the new value is read.
            Params(new[] { "10402010", "1", "1" });
            PayCountsFromParams();
            StandInDb.Load("HR_SalarySet", "SalaryID,SalaryName", new object[] { "S1", "基本工资" }, new object[] { "S2", "养老保险" }, new object[] { "S3", "奖金" });
            // First result set: amounts per pay record and item. Pay record 7 has two S1 lines and
            // one S2 line. Pay record 8 has no user row in the next set, so it yields no output
            // row.
            StandInDb.Load("HR_Salary_QuerySalaryUser", "PayID,SalaryID,PersonMoney",
                new object[] { 7L, "S1", 3000m }, new object[] { 7L, "S1", 1500.456m }, new object[] { 7L, "S2", -330m }, new object[] { 8L, "S1", 5000m });
            // Second result set: one user row per pay record. Its raw codes come out as labels.
            StandInDb.LoadNext("HR_Salary_QuerySalaryUser", "ID,UserCode,UserName,BankTypeName,BankCode,AncestorName,PostName,BusinessName,PostTitle,WorkTypeName,UserTypeName,WorkDate,Syear,Smonth,PayCounts,PayMonth,PayType,IsPay,Remark",
                new object[] { 7L, "A001", "张三", "工商银行", "6222001", "总部/人事部", "专员", "职员", "440101", "全职", "正式", new DateTime(2020, 5, 6), 2026, 3, 2, "202602", "1", "2", "补发" });

            // The items of account 0 are the three loaded above, and each becomes a column named
            // by its SalaryName.
            DataTable items = new SalaryAccountSet().GetSalaryItemsTable(0);
            DataRow row = Assert.Single(new Salary.Salary().QueryUserSalary(new Hashtable { { "@CAID", "9" } }, items).Rows.Cast<DataRow>());

            // The amounts of one item on one pay record are summed and rounded to two places:
            // 3000+1500.456 = 4500.456, shown as 4500.46. An item with no amount stays DBNull
            // rather than 0.
            Assert.Equal(4500.46m, row["基本工资"]);
            Assert.Equal(-330m, row["养老保险"]);
            Assert.Equal(DBNull.Value, row["奖金"]);
            // Formatting rules: WorkDate shows as yyyy年MM月dd日 and Syear/Smonth as "2026年3月".
            // PayMonth "202602" shows as "2026年02月". PayType 1 shows as 按银行卡发 and IsPay 2 as 缓发.
            Assert.Equal(new object[] { "A001", "工商银行", "2020年05月06日", "2026年3月", "2", "2026年02月", "按银行卡发", "缓发" },
                new[] { "工号", "银行类别", "入职日期", "发放月份", "发放次数", "工资月份", "发放形式", "发放标志" }.Select(c => row[c]).ToArray());
            // With pay counts switched on, the procedure is sent ShowDate 1.
            Assert.Equal(1, Sent("HR_Salary_QuerySalaryUser")["ShowDate"]);
        }

        [Fact]
        public void SalaryExportLaysOutTheParameterColumnsAndTheAccountItemsWithATotal()
        {
            // Each 10402016 row names one export column, in order 1 to 4. In the layout, 部门全称
            // expands into twelve department layer columns.
            Params(new[] { "10402016", "1", "1", "姓名" }, new[] { "10402016", "2", "1", "部门全称" }, new[] { "10402016", "3", "1", "发放月份" }, new[] { "10402016", "4", "1", "工资月份" },
                new[] { "1040051520", "1", "1" });
            // The department layer table has L1 and L2 filled and L3 to L12 null.
            // Enumerable.Range(3, 10) adds the columns for levels 3 to 12, and new object[10] adds
            // their null values.
            StandInDb.Load("System_Department_ShowLayer", "DepartmentID,DepartemntNameL1,DepartemntNameL2," + string.Join(",", Enumerable.Range(3, 10).Select(i => "DepartemntNameL" + i)),
                new object[] { 10L, "总部", "人事部" }.Concat(new object[10]).ToArray(), new object[] { 11L, "总部", "财务部" }.Concat(new object[10]).ToArray());
            // System_Grid maps the shown column 姓名 to the UserName field of the source rows.
            StandInDb.Load("System_Grid", "GridID,ColumnCN,ColumnEN", new object[] { 104020, "姓名", "UserName" });
            // IsRemark "1" on S2 gives that item a remark column, 养老保险备注, right after its amount.
            StandInDb.Load("HR_SalarySet", "SalaryID,SalaryName,IsRemark",
                new object[] { "S1", "基本工资", "0" }, new object[] { "S2", "养老保险", "1" }, new object[] { "S3", "奖金", "0" });
            // Account 2 lists S2 before S1, so the pension column comes before basic. S3 (奖金) is
            // not in the account and gets no column.
            StandInDb.Load("HR_SalaryAccountSet", "ID,SalaryItems", new object[] { 2L, "|S2|S1|" });
            // Amounts per user, department and item. User 1001 appears in departments 10 and 11,
            // which gives two sheet rows.
            StandInDb.Load("HR_Salary_QuerySalaryUser", "UserID,DepartmentID,SalaryID,PersonMoney",
                new object[] { 1001L, 10L, "S1", 6000m }, new object[] { 1001L, 10L, "S2", -330.5m }, new object[] { 1001L, 11L, "S1", 4000m });
            // The second row's PayMonth is the date string "2026-02-01", and it still shows as
            // "2026年02月".
            StandInDb.LoadNext("HR_Salary_QuerySalaryUser", "UserID,DepartmentID,UserName,Syear,Smonth,PayMonth,SalaryMonth,PayType,isPay,养老保险备注,备注",
                new object[] { 1001L, 10L, "张三", 2026, 3, "202602", "202603", "1", "1", "补缴", "" },
                new object[] { 1001L, 11L, "张三", 2026, 3, "2026-02-01", "", "2", "3", "", "病假" });

            DataTable sheet = new Salary.Salary().QueryPayUser(new Hashtable { { "@ShowDate", "1" }, { "@AccountID", "2" }, { "@CAID", "9" } });

            string[] layers = { "一级部门", "二级部门", "三级部门", "四级部门", "五级部门", "六级部门", "七级部门", "八级部门", "九级部门", "十级部门", "十一级部门", "十二级部门" };
            // Column order: the parameter columns, with the layers in place of 部门全称, then the
            // account items with their remarks, then pay form, pay flag and remark.
            Assert.Equal(new[] { "姓名" }.Concat(layers).Concat(new[] { "发放月份", "工资月份", "养老保险", "养老保险备注", "基本工资", "发放形式", "发放标志", "备注" }),
                sheet.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            string[] shown = { "姓名", "一级部门", "二级部门", "三级部门", "发放月份", "工资月份", "养老保险", "养老保险备注", "基本工资", "发放形式", "发放标志", "备注" };
            // 三级部门 is DBNull because the department has only two layers. 工资月份 comes from PayMonth,
            // not SalaryMonth. isPay 1 shows as 正常.
            Assert.Equal(new object[] { "张三", "总部", "人事部", DBNull.Value, "2026年3月", "2026年02月", -330.5m, "补缴", 6000m, "按银行卡发", "正常", "" }, shown.Select(c => sheet.Rows[0][c]).ToArray());
            // The second row has no S2 amount, so that cell is DBNull, and its remark is empty.
            // PayType 2 shows as 按现金发 and isPay 3 as 不发.
            Assert.Equal(new object[] { "张三", "总部", "财务部", DBNull.Value, "2026年3月", "2026年02月", DBNull.Value, "", 4000m, "按现金发", "不发", "病假" }, shown.Select(c => sheet.Rows[1][c]).ToArray());
            // The last row carries 合计 in the name column and the sum of each item: -330.5, and
            // 6000+4000 = 10000.
            Assert.Equal(new object[] { "合计", -330.5m, 10000m }, new[] { "姓名", "养老保险", "基本工资" }.Select(c => sheet.Rows[2][c]).ToArray());
            // The export is written to the operation log, with a summary starting 工资导出3人.
            Assert.StartsWith("工资导出3人", (string)Sent("System_OperationLog")["Summary"]);
        }

        [Fact]
        public void SalaryPayListJoinsThePayRecordsOfEachUserDepartmentAndKind()
        {
            // First result set: one row per user, department, annual-bonus flag and salary type,
            // each with PayID 0.
            StandInDb.Load("HR_Salary_QuerySalaryUser", "UserID,DepartmentID,IsAnnualBonus,SalaryTypeID,PayID",
                new object[] { 1001L, 10L, 0, 1, 0L }, new object[] { 1001L, 11L, 1, 1, 0L });
            // Second result set: the pay records, each with its own PayID.
            StandInDb.LoadNext("HR_Salary_QuerySalaryUser", "UserID,DepartmentID,IsAnnualBonus,SalaryTypeID,PayID",
                new object[] { 1001L, 10L, 0, 1, 7L }, new object[] { 1001L, 10L, 0, 1, 9L }, new object[] { 1001L, 10L, 1, 1, 12L }, new object[] { 1001L, 11L, 1, 1, 13L });

            DataTable list = new Salary.Salary().QueryPayUser(new Hashtable { { "@CAID", "9" } });

            // The PayIDs of the records matching a listed row are joined with commas. That gives
            // "7,9" for (1001, 10, 0, 1) and "13" for (1001, 11, 1, 1). Record 12 (department 10,
            // annual bonus 1) matches no listed row and is left out.
            Assert.Equal(new object[] { "7,9", "13" }, list.Rows.Cast<DataRow>().Select(r => r["PayID"]).ToArray());
        }

        [Fact]
        public void SalaryOfALeaverFindsItsTaxItemAndThisAndLastMonthsTax()
        {
            // Row 1 of parameter 10402025, set to 1, makes IsFireSalary true. Row 2 names the tax
            // item 离职个税 to search for.
            Params(new[] { "10402025", "1", "1" }, new[] { "10402025", "2", "离职个税" });
            // User 1002 has two tax amounts, 350 and 120.
            StandInDb.Load("HR_Salary", "ID,UserID,PersonMoney", new object[] { 12L, 1002L, 350m }, new object[] { 11L, 1002L, 120m });
            StandInDb.Load("HR_Salary_FireAdd", "CAID", new object[] { 15L });
            StandInDb.Load("HR_SalaryPayRelation", "UserID,PayMonth", new object[] { 1002L, "202603" });
            Salary.Salary salary = new Salary.Salary();
            long caid;

            Assert.True(Salary.Salary.IsFireSalary);
            // The two amounts come back joined by "§": this month's 350 first, then last month's
            // 120.
            Assert.Equal("350§120", salary.GetUserFireSalaryMoney(new Hashtable { { "@UserID", "1002" }, { "@CAID", "9" } }));
            // The item name from the parameter is passed as SalaryName to the union query.
            Assert.Equal("离职个税", Sent("union")["SalaryName"]);
            // GetFireSalaryMoney answers only the first of the two amounts.
            Assert.Equal(350m, salary.GetFireSalaryMoney(new Hashtable { { "@UserID", "1002" }, { "@CAID", "9" } }));
            // SalaryFire answers 100. It hands back the new account id 15 from HR_Salary_FireAdd,
            // which is sent with the signed-in user.
            Assert.Equal(100, salary.SalaryFire(new Hashtable { { "@FireDate", "2026-03-20" } }, out caid).Code);
            Assert.Equal(15L, caid);
            Assert.Equal(UserID, Sent("HR_Salary_FireAdd")["UserID"]);
            // User 1002 has a pay relation for 202603. A leaving date in March 2026 therefore
            // finds a fire salary, and a date in April does not.
            Assert.True(salary.IsExistsFireSalary(1002, new DateTime(2026, 3, 20)));
            Assert.False(salary.IsExistsFireSalary(1002, new DateTime(2026, 4, 2)));
        }

        [Fact]
        public void SalarySelectionDatesItsPayeesAndConditions()
        {
            Salary.Salary salary = new Salary.Salary();

            // For January 2026, the payee query takes staff who started before "2026-01-01". It
            // compares Children with "2025-12-01", the first day of the month before.
            salary.getSalaryPers("2026", "1");
            // find takes all its filters as strings. The assertions below show where the year,
            // month, pay count, department, difficulty, pay type and pay flag arguments end up.
            salary.find("3", "0", "张", "1,2", "1", "1", "0", "2026", "3", "2", "2026", "2", null, "", "1");

            string pers = StandInDb.Commands[0].Text;
            Assert.Contains("a.WorkDate < '2026-01-01'", pers);
            Assert.Contains("datediff(month,a.Children,'2025-12-01')<=0", pers);
            RecordedCommand find = StandInDb.Commands[1];
            Assert.Equal("张", find["FindUserName"]);
            // Salary month "202603" is built from year 2026 and month 3, and pay month "202602"
            // from 2026 and 2. The department is matched inside a "|"-delimited path. Pay counts,
            // difficulty and pay flag are split from comma lists by dbo.f_splitstr.
            foreach (string part in new[] { "a.WorkDate < '2026-03-01'", "d.SYear = @FindSalaryYear and d.SMonth = @FindSalaryMonth   And d.PayCounts = @FindPayCounts ", "like '%|'+@FindDepartmentID+'|%'",
                "and (isnull(d.PayType,1) = @FindPayType and isnull(b.bankcode,'')<>'')", "and b.IsDifficulty in (SELECT F1 FROM dbo.f_splitstr(@FindIsDifficulty,','))", "and isnull(d.IsPay,1) in (SELECT F1 FROM dbo.f_splitstr(@FindIsPay,','))",
                "AND A.salaryMonth = '202603'", "And A.PayCounts IN( SELECT F1 FROM dbo.f_splitstr(@FindPayCounts,',') )", "AND A.payMonth = '202602'", "left join HR_SalaryAccountSet d on b.salaryaccountset =d.id" })
                Assert.Contains(part, find.Text);
            Assert.Equal(new object[] { "2026", "3", "2", "3", "1,2", "1", "1" }, new[] { "FindSalaryYear", "FindSalaryMonth", "FindPayCounts", "FindDepartmentID", "FindIsDifficulty", "FindPayType", "FindIsPay" }.Select(n => find[n]));
            // No work type filter is added for the arguments given.
            Assert.DoesNotContain("b.WorkType =", find.Text);
        }

        [Fact]
        public void SalaryPayRecordsBecomeOneRowPerUserAndDepartmentWithTheLatestAccount()
        {
            // Parameter 10402004, switched on, limits the records to businesses of the signed-in
            // user, via UB.UserID=1001.
            Params(new[] { "10402004", "1", "1" });
            string columns = "PayID,CAID,UserID,DepartmentID,UserName,WorkDate,UserCode,BeginWorkDate,Children,PostTitle,DepartmentName,AncestorName,PostName,BusinessName,"
                + "UserTypeName,WorkTypeName,PostTypeName,SYear,SMonth,SalaryMonth,PayType,IsPay,BankCode,SalaryAccountSet,PayCounts,PayMonth,Remark";
            // Builds a 27-column pay record: the six given values followed by 21 nulls for the
            // rest.
            Func<long, long, long, long, string, object[]> pay = (payId, account, user, department, name) =>
                new object[] { payId, account, user, department, name, new DateTime(2020, 5, 6) }.Concat(new object[21]).ToArray();
            // There are four records. Pay 7 appears under both accounts 8 and 9. Pay 8 is under
            // account 9 in department 11. Pay 9, for user 1002, is under account 8.
            StandInDb.Load("HR_SalaryPayRelation", columns, pay(7, 8, 1001, 10, "张三"), pay(7, 9, 1001, 10, "张三"), pay(8, 9, 1001, 11, "张三"), pay(9, 8, 1002, 10, "李四"));
            Salary.Salary salary = new Salary.Salary();
            long caid;

            // QuerySalary appends the given condition to its where clause. GetUser folds the
            // records into one row per pay id, user and department, and returns the account id
            // through caid.
            DataTable users = salary.GetUser(salary.QuerySalary(" AND D.CAID IN(8,9)"), out caid);

            // caid comes out 9, the higher of the two accounts in the data.
            Assert.Equal(9L, caid);
            // Pay 7's two records become one row, and WorkDate is formatted as yyyy-MM-dd.
            Assert.Equal(new[] { "7|1001|10|2020-05-06", "8|1001|11|2020-05-06", "9|1002|10|2020-05-06" },
                users.Rows.Cast<DataRow>().Select(r => r["PayID"] + "|" + r["UserID"] + "|" + r["DepartmentID"] + "|" + r["WorkDate"]));
            string sql = Sent("HR_SalaryPayRelation").Text;
            Assert.Contains("UB.UserID=1001 And UB.BusinessID=D.BusinessID", sql);
            // Records whose PersonMoney is zero are left out. The caller's condition follows after
            // a line break.
            Assert.Contains("where 1=1 And A.PersonMoney!=0  \n AND D.CAID IN(8,9)", sql);
        }

        [Fact]
        public void SalaryChecksTurnTheProcedureAnswerIntoTheCode()
        {
            StandInDb.Load("HR_Salary_CheckSalary", "Result", new object[] { -2 });
            StandInDb.Load("HR_Salary_CheckSalaryWarning", "Code,Summary", new object[] { -5, "张三超出预警" });
            Salary.Salary salary = new Salary.Salary();

            // CheckSalary reads the procedure's Result column and returns it as the Code.
            Assert.Equal(-2, salary.CheckSalary(new Hashtable { { "@CAID", "9" } }).Code);
            ReturnCode warning = salary.CheckSalaryWarning(new Hashtable { { "@CAID", "9" } });
            Assert.Equal(-5, warning.Code);
            Assert.Equal("张三超出预警", warning.Summary);
            // When the warning procedure fails, the call answers -100 instead of throwing.
            StandInDb.Fail("HR_Salary_CheckSalaryWarning");
            Assert.Equal(-100, salary.CheckSalaryWarning(new Hashtable()).Code);
        }

        [Fact]
        public void SalaryImportOfSyCountsItsUsersAndThoseNotSent()
        {
            // Counts from the import temp table: 1 unknown, 5 normal, 2 repeated and 0 repeated
            // within the sheet. The next table gives 3 users not sent.
            StandInDb.Load("HR_SalaryTotalTempForSY", "NotExists,Nomal,Repeat,ExcelRepeat", new object[] { 1, 5, 2, 0 });
            StandInDb.Load("System_Users", "NotSend", new object[] { 3 });
            Salary.Salary salary = new Salary.Salary();

            // The answer joins Repeat, Nomal, NotExists, ExcelRepeat and NotSend in that order,
            // each followed by "&".
            Assert.Equal("2&5&1&0&3&", salary.QuerySalarySY("202603", "10"));
            // The query for the not-sent count takes the pay month and the department as
            // parameters.
            RecordedCommand notSent = Sent("NotSend");
            Assert.Equal("202603", notSent["PayMonth"]);
            Assert.Equal("10", notSent["DepartmentID"]);

            StandInDb.Reset();
            // With nothing loaded, every count reads 0, and the trailing "&" is kept.
            Assert.Equal("0&0&0&0&0&", salary.QuerySalarySY("202603", "10"));
            // UpdateRepeatUser answers 100 and sends the user id as a parameter.
            Assert.Equal(100, salary.UpdateRepeatUser("1003", "5"));
            Assert.Equal("1003", StandInDb.Commands.Last()["UserID"]);
        }

        [Fact]
        public void SalaryPersonalPasswordIsSavedForTheSignedInUser()
        {
            StandInDb.Load("System_UserSetting", "UserID,SettingName,SettingValue", new object[] { "1001", "SalaryPersonPass", "abc" }, new object[] { "1002", "SalaryPersonPass", "xyz" });
            Salary.Salary salary = new Salary.Salary();

            // SavePass sends the signed-in user 1001 and the new password. It does not change the
            // rows loaded into StandInDb, so the query below still reads "abc".
            Assert.Equal(100, salary.SavePass("n3w").Code);
            // Only the signed-in user's setting is returned; the "xyz" row of 1002 is left out.
            Assert.Equal("abc", Assert.Single(salary.QueryPersonPass().Rows.Cast<DataRow>())["SettingValue"]);
            RecordedCommand save = StandInDb.Commands[0];
            Assert.Equal(new object[] { "1001", "n3w" }, new[] { "UserID", "NewPass" }.Select(n => save[n]).ToArray());
        }

        [Fact]
        public void AnnualBonusSavesEachResultRowAndStopsAtAWrongOne()
        {
            StandInDb.Load("HR_Salary_AnnualBonus_Update", "Code,Summary", new object[] { 100, "保存成功" });
            AnnualBonus bonus = new AnnualBonus();

            // Each JSON object is saved with its own call to HR_Salary_AnnualBonus_Update. Fields
            // that are left out go in as DBNull, and the signed-in user is added to each call.
            ReturnCode saved = bonus.Save("[{\"ID\":5,\"AnnualSalary\":\"120000\",\"RaiseAward\":\"3000\"},{\"ID\":6,\"Remark\":\"调岗\"}]");
            // ID 0 is refused with Code -99 before any procedure is called.
            ReturnCode wrong = bonus.Save("[{\"ID\":0}]");
            // From here on the procedure answers -1. The save of ID 7 fails, and ID 8 is never
            // sent.
            StandInDb.Load("HR_Salary_AnnualBonus_Update", "Code,Summary", new object[] { -1, "已关账" });
            ReturnCode closed = bonus.Save("[{\"ID\":7},{\"ID\":8}]");

            Assert.Equal(100, saved.Code);
            RecordedCommand[] updates = StandInDb.Commands.Where(c => c.Text == "HR_Salary_AnnualBonus_Update").ToArray();
            // Only 5, 6 and 7 reach the procedure. The wrong ID 0 sent nothing, and 8 came after
            // the failure.
            Assert.Equal(new object[] { 5L, 6L, 7L }, updates.Select(c => c["ID"]).ToArray());
            Assert.Equal(new object[] { "120000", "3000", DBNull.Value, UserID }, new[] { "AnnualSalary", "RaiseAward", "Remark", "UserID" }.Select(n => updates[0][n]).ToArray());
            Assert.Equal("调岗", updates[1]["Remark"]);
            Assert.Equal(-99, wrong.Code);
            Assert.Equal("主表ID0不正确!", wrong.Summary);
            Assert.Equal(-99, closed.Code);
            // A failing row gives -99, with the procedure's summary after the fixed message.
            Assert.StartsWith("年终奖设置结果保存失败!\n错误信息：已关账", closed.Summary);
            // Four log commands are written across the three saves.
            Assert.Equal(4, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog")));
            // With parameter 10400520 switched on, the condition goes in before a fixed ORDER BY.
            Params(new[] { "10400520", "1", "1" });
            bonus.QuerySettingUsers(" AND A.ABID=5");
            Assert.EndsWith(" AND A.ABID=5 ORDER BY U.OrderID,D.OrderStr,P.OrderId,G.OrderId,U.workDate", Sent("HR_Salary_AnnualBonus_User").Text);
        }

        [Fact]
        public void AnnualBonusRelationDepartmentIsAddedWithItsNewIDAndUpdatedByField()
        {
            StandInDb.Load("HR_Salary_AnnualBonus_RelationDepartment", "ID", new object[] { 31L });
            AnnualBonus bonus = new AnnualBonus();
            long id;

            // RelatuonDepAdd builds an INSERT from the hashtable keys. It reads the new id through
            // SCOPE_IDENTITY into id.
            bonus.RelatuonDepAdd(new Hashtable { { "ABID", "5" } }, out id);
            // RelatuonDepUpdate writes each key as a column, and an empty value becomes Null.
            bonus.RelatuonDepUpdate(new Hashtable { { "Money", "" } }, 31);

            Assert.Equal(31L, id);
            Assert.Equal("Insert Into HR_Salary_AnnualBonus_RelationDepartment\n([ABID]\n)Values(\n'5')\nSelect SCOPE_IDENTITY() AS ID \n", StandInDb.Commands[0].Text);
            Assert.EndsWith("set \n\n [Money]=Null \n Where ID=31", StandInDb.Commands[1].Text);
        }

        [Fact]
        public void SalaryMonthAdditionalUpdatesTheDaysAndEachItemOfAUsersMonth()
        {
            // WorkDay, RealDay and Remark are the day fields. Any other key, here "3", is an item
            // id with its money.
            ReturnCode rc = new SalaryMonthAdditional().Update("1002", "2026-03-01",
                new Hashtable { { "WorkDay", "21.75" }, { "RealDay", "20" }, { "Remark", "调休" }, { "3", "250.5" } });

            Assert.Equal(100, rc.Code);
            RecordedCommand days = StandInDb.Commands[0], money = StandInDb.Commands[1];
            // The day numbers are written as literals, while the remark and the month go in as
            // parameters.
            Assert.Contains("Set WorkDay=21.75,RealDay=20 ,Remark=@Remark  Where UserID=1002 And SalaryMonth=@SalaryMonth", days.Text);
            Assert.Equal(new object[] { "2026-03-01", "调休" }, new[] { "SalaryMonth", "Remark" }.Select(n => days[n]).ToArray());
            // For item 3, a row records user 1002, the item, IsNull(A.NewMoney,0), the new 250.5,
            // the signed-in user twice and the time. The item row then gets the new money and
            // days, and a further SELECT carries the month and, via DATEADD, the month before.
            Assert.Contains("Select 1002,3,IsNull(A.NewMoney,0),250.5,1001,1001,GETDATE()", money.Text);
            Assert.Contains("Set [Money]=250.5             ,WorkDay=21.75,RealDay=20  Where UserID=1002 And SalaryMonth=@SalaryMonth and AdditionalSetID=3", money.Text);
            Assert.Contains("Select 1002,@SalaryMonth,DATEADD(MONTH, -1,@SalaryMonth),21.75,20,3,250.5,", money.Text);
            // The days and the items take two commands in all.
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void SalaryMonthAdditionalPagesTheMonthOrFallsBackToTheUsers()
        {
            // The month table returns no rows and a total of 0, so Query falls back to listing
            // users.
            StandInDb.Load("HR_SalaryMonthAdditional", "UserID");
            StandInDb.LoadNext("HR_SalaryMonthAdditional", "Total", new object[] { 0 });
            StandInDb.Load("System_Users", "UserID,UserName", new object[] { 1001L, "张三" }, new object[] { 1002L, "李四" });
            StandInDb.LoadNext("System_Users", "Total", new object[] { 42 });
            int total;

            // Page size 20 with page index 1 gives rows 21 to 40 (1*20+1 to 2*20), so this index
            // starts at 0.
            DataTable page = new SalaryMonthAdditional().Query(" AND A.SalaryMonth='2026-03'", " AND C.IsDifficulty IN(1,2)", "2026-03-01", 20, 1, null, out total);

            // The total and the rows both come from the fallback user query.
            Assert.Equal(42, total);
            Assert.Equal(new object[] { "张三", "李四" }, page.Rows.Cast<DataRow>().Select(r => r["UserName"]).ToArray());
            string users = StandInDb.Commands[1].Text;
            // The fallback labels each user with month "2026-03" and applies the user condition
            // passed as the second argument.
            Assert.Contains("'2026-03' as SalaryMonth", users);
            Assert.Contains("where mail.rowIndex between 21 and  40", users);
            Assert.Contains("where 1=1  AND C.IsDifficulty IN(1,2)", users);
        }

        [Fact]
        public void SalaryMonthAdditionalOffersOnlyTheItemsTheUserMayFillWhenSwitchedOn()
        {
            SalaryMonthAdditional additional = new SalaryMonthAdditional();

            // Called first with parameter 10402029 unset, then again with it switched on.
            additional.QueryOrderBy(" AND A.AdditionalSetType=2");
            Params(new[] { "10402029", "1", "1" });
            additional.QueryOrderBy(" AND A.AdditionalSetType=2");

            RecordedCommand[] lists = StandInDb.Commands.Where(c => c.Text.Contains("HR_SalaryMonthAdditionalSet")).ToArray();
            Assert.DoesNotContain("HR_SalaryMonthAdditional_UserRight", lists[0].Text);
            // Once switched on, the item list is joined to the signed-in user's rights, so only
            // items granted to 1001 are offered.
            Assert.Contains("INNER JOIN HR_SalaryMonthAdditional_UserRight B ON A.ID=B.AdditionalSetID AND B.UserID='1001' Where A.IsDel=0 \n AND A.AdditionalSetType=2", lists[1].Text);
        }

        [Fact]
        public void SalaryOverallCostPagesTheDepartmentCostsAndKeepsOneLatestPerKind()
        {
            StandInDb.Load("HR_SalaryTotalOverallCost", "ID,DepartmentID", new object[] { 3L, 10L });
            StandInDb.LoadNext("HR_SalaryTotalOverallCost", "totalCount", new object[] { 7 });
            SalaryOverallCost cost = new SalaryOverallCost();
            int total;

            // Page size 5 with index 1 gives rows 6 to 10. The total comes from the second result
            // set.
            DataTable page = cost.Query(" AND A.DepartmentID=10", 5, 1, null, out total);
            // ID 0 means a new row. The departments "10,11" are stored by one insert.
            ReturnCode saved = cost.SaveDep(new Hashtable { { "ID", "0" }, { "DepartmentID", "10,11" }, { "IsAnnualBonus", "1" }, { "Money", "5000" } });

            Assert.Equal(7, total);
            Assert.Equal(3L, Assert.Single(page.Rows.Cast<DataRow>())["ID"]);
            Assert.Contains("where mail.rowIndex between 6 and  10", StandInDb.Commands[0].Text);
            Assert.Equal(100, saved.Code);
            string sql = StandInDb.Commands[1].Text;
            // The insert columns appear sorted by name, with create and update stamps added.
            Assert.Contains("Insert Into HR_SalaryTotalOverallCost([CreateTime],[CreateUserID],[DepartmentID],[IsAnnualBonus],[IsMax],[Money],[UpdateTime],[UpdateUserId])", sql);
            // After the insert, every other row of the same departments and kind loses its IsMax,
            // which leaves the new row as the latest.
            Assert.EndsWith(" update HR_SalaryTotalOverallCost set ismax=0 where id<>@ID AND departmentid IN (10,11) AND IsAnnualBonus='1'", sql);
        }

        [Fact]
        public void BankSetDiscoversTheBankListOfAMonthAndItsPayCount()
        {
            Params(new[] { "10402010", "1", "1" });
            PayCountsFromParams();
            StandInDb.Load("HR_Salary", "UserID,BankCode,UserName,PersonMoney,PartSymbol,RightLen,SnapType,BankType",
                new object[] { 1001L, "6222001", "张三", 6870m, "-", 4, "1", "2" }, new object[] { 1002L, "6228002", "李四", 8670m, "-", 4, "1", "3" });
            BankSet bank = new BankSet();

            // Bank type, year, month and pay count narrow the list. The query is also joined to
            // the departments of the signed-in user.
            DataRow row = Assert.Single(bank.discover("2", "2026", "3", "2").Rows.Cast<DataRow>());
            // Switching the parameter off needs the cache cleared again before the next call.
            Params(new[] { "10402010", "1", "0" });
            PayCountsFromParams();
            // With only the pay count given and the parameter off, none of the bank type, year or
            // pay count conditions is added.
            bank.discover(null, null, null, "2");

            Assert.Equal("张三", row["UserName"]);
            RecordedCommand month = StandInDb.Commands.First(c => c.Text.Contains("HR_bankSet")), any = StandInDb.Commands.Last();
            Assert.Contains("DR.UserID=1001 And c.DepartmentID=DR.DepartmentID", month.Text);
            Assert.Contains(" AND B.BankType = @BankType\n AND C.SYear = 2026 And C.Smonth=3 \n And C.PayCounts=@PayCounts \n", month.Text);
            Assert.Equal(new object[] { "2", "2" }, new[] { "BankType", "PayCounts" }.Select(n => month[n]).ToArray());
            Assert.DoesNotContain("BankType = @BankType", any.Text);
            Assert.DoesNotContain("C.SYear", any.Text);
            Assert.DoesNotContain("PayCounts=@PayCounts", any.Text);
        }

        [Fact]
        public void CompanyAccountNamesTheDepartmentsWithUnauditedAttendanceAndTheMonthsAsked()
        {
            // Two departments have unaudited attendance. The message names only the first, in
            // quotes, followed by 等部门.
            StandInDb.Load("HR_WorkCheck_CheckDepartmentAudit", "AncestorName", new object[] { "总部/人事部" }, new object[] { "总部/财务部" });
            StandInDb.Load("HR_CompanyAccount", "MaxPayCounts,SYear,SMonth", new object[] { 3, "2026", "3" });
            CompanyAccount account = new CompanyAccount();

            // The audit check is sent with the signed-in user's id and answers -100 when
            // departments are listed.
            ReturnCode audit = account.CheckWorkCheckDepartmentAudit(new Hashtable { { "@SYear", "2026" } });
            // When the answer has a Code column, that code (88) is passed through as it is.
            StandInDb.Load("HR_WorkCheck_CheckDepartmentAudit", "Code,AncestorName", new object[] { 88, "总部/人事部" });
            ReturnCode notRequired = account.CheckWorkCheckDepartmentAudit(new Hashtable());

            Assert.Equal(-100, audit.Code);
            Assert.Equal("\"总部/人事部\"等部门存在未经审核的考勤数据！\n请先审核后再进行本操作！", audit.Summary);
            Assert.Equal(UserID, StandInDb.Commands[0]["UserID"]);
            Assert.Equal(88, notRequired.Code);
            // The loaded account row is for 2026/3, so March answers 3 and April, which has no
            // row, answers 0.
            Assert.Equal(3, account.MaxPayCounts("2026", "3"));
            Assert.Equal(0, account.MaxPayCounts("2026", "4"));
            // Year and month ranges are compared as syear*100+smonth, so November 2025 to February
            // 2026 becomes 202511 to 202602.
            account.findByYearAndMonth(2025, 11, 2026, 2);
            Assert.Contains("where 1=1  and syear*100+smonth>=202511 and syear*100+smonth<=202602", StandInDb.Commands.Last().Text);
            account.find(" AND A.SYear=2026");
            // Parameter 10402003, switched on, adds a join on the signed-in user's department
            // rights.
            Params(new[] { "10402003", "1", "1" });
            account.find(" AND A.SYear=2026");
            RecordedCommand[] finds = StandInDb.Commands.Where(c => c.Text.Contains("HR_Department_View")).ToArray();
            Assert.DoesNotContain("System_UserDepartmentRight", finds[0].Text);
            Assert.Contains("Inner Join System_UserDepartmentRight DR ON DR.UserID=1001 And A.ActionDepartmentID=DR.DepartmentID \n WHERE 1=1  AND A.SYear=2026\n", finds[1].Text);
        }

        [Fact]
        public void CompanyAccountCheckOfTheUsersFailsWhenItsProcedureFails()
        {
            // When the check procedure fails, the call throws an Exception whose message names the
            // procedure.
            StandInDb.Fail("HR_Salary_CheckSalaryUser");

            Assert.Contains("HR_Salary_CheckSalaryUser", Assert.Throws<Exception>(() => new CompanyAccount().QuerySalaryCheckUser(new Hashtable { { "@CAID", "9" } })).Message);
        }

        [Fact]
        public void SalaryWarningSavesRangesListsAndClearsPerDepartment()
        {
            // Records are split on ζ and fields on &. Type 0 with "3000-8000" stores a minimum and
            // a maximum, and type 1 with "100,abc,200.5" adds one list money per number. A blank
            // Val puts SID 8 into the delete list.
            ReturnCode rc = new SalaryWarning().Save("S1", "SID=0&DepartmentID=10&BusinessID=2&WarningType=0&Val=3000-8000"
                + "ζSID=7&DepartmentID=11&BusinessID=2&WarningType=1&Val=100,abc,200.5ζSID=8&DepartmentID=12&BusinessID=0&WarningType=0&Val= ");
            StandInDb.Load("System_Department", "C", new object[] { 2 });
            // Add takes comma-separated department ids and reports the count from the C column.
            ReturnCode added = new SalaryWarning().Add("10,12");

            Assert.Equal(100, rc.Code);
            RecordedCommand save = Sent("HR_SalaryWarningSettingList(SID,[Money])");
            // The save command carries the signed-in user and the item id as parameters.
            Assert.Equal(new object[] { UserID, "S1" }, new[] { "UserID", "SalaryID" }.Select(n => save[n]).ToArray());
            foreach (string part in new[] { "Insert @Set(SID,DepartmentID,BusinessID,WarningType,MinMoney,MaxMoney)\nSelect 0,10,2,0,3000,8000",
                "Insert Into @Set(SID,DepartmentID,BusinessID,WarningType)\nSelect 7,11,2,1", "Select A.ID,100 From @Set A Where A.DepartmentID=11 And A.BusinessID=2",
                "Select A.ID,200.5 From @Set A Where A.DepartmentID=11 And A.BusinessID=2", "Insert Into @Del(SID) Select 8" })
                Assert.Contains(part, save.Text);
            // Entries that are not numbers, such as "abc", are dropped from the list.
            Assert.DoesNotContain("abc", save.Text);
            Assert.Equal("成功设置2个部门", added.Summary);
            Assert.Contains("Where D.DepartmentID IN(10,12)", Sent("Insert Into @Table(DepartmentID)").Text);
        }

        [Fact]
        public void SalaryVoucherLogsEachVoucherItDeletesAndAddsByAccount()
        {
            StandInDb.Load("BCRM_Salary_Voucher_JD", "ID,CAID,DepartmentID,DepartmentName", new object[] { 5L, 9L, 10L, "人事部" }, new object[] { 6L, 9L, 11L, "财务部" });
            SalaryVoucher voucher = new SalaryVoucher();

            // Detele writes one log per voucher, with its id, account, department id and
            // department name.
            Assert.Equal(100, voucher.Detele("5,6").Code);
            Assert.Equal(100, voucher.Add("9,10").Code);

            Assert.Equal(new object[] { "删除金蝶工资凭证,ID:5,CAID:9,部门ID:10,部门名称:人事部", "删除金蝶工资凭证,ID:6,CAID:9,部门ID:11,部门名称:财务部" },
                StandInDb.Commands.Where(c => c.Text.Contains("System_OperationLog")).Select(c => c["Summary"]).ToArray());
            // The delete removes detail rows before their vouchers, with the id list written
            // inline.
            Assert.Equal(" Delete FROM BCRM_Salary_VoucherDetail_JD WHERE SalaryVoucherID IN(5,6) Delete FROM BCRM_Salary_Voucher_JD WHERE ID IN(5,6)", StandInDb.Commands[3].Text);
            // Add passes the account id list as CAIDS, together with the signed-in user.
            Assert.Equal(new object[] { "9,10", UserID }, new[] { "CAIDS", "UserID" }.Select(n => Sent("HR_SalaryVoucher_Add")[n]).ToArray());
        }

        [Fact]
        public void SalaryVoucherForU8RecordsEachSendingAndDeletingWithItsResult()
        {
            StandInDb.Load("BCRM_Salary_Voucher_U8", "ID,CAID", new object[] { 3L, 9L });
            SalaryVoucherForU8 voucher = new SalaryVoucherForU8();

            // Every send and every delete writes a history row. It holds the voucher id, 1 for a
            // send or 0 for a delete, the result code and text, and the signed-in user.
            Assert.Equal(100, voucher.AddForU8("9").Code);
            Assert.Equal(100, voucher.DeteleForU8("9").Code);
            StandInDb.Fail("HR_SalaryVoucherForU8_Add");
            // A failing send answers -100 and records the failure message as its result text.
            Assert.Equal(-100, voucher.AddForU8("10").Code);

            RecordedCommand[] history = StandInDb.Commands.Where(c => c.Text.Contains("Sales_Charge_VoucherForU8History")).ToArray();
            Assert.Equal(new[] { "9|100|执行成功", "9|100|执行成功", "10|-100|stand-in told to fail HR_SalaryVoucherForU8_Add" },
                history.Select(c => c["VoucherID"] + "|" + c["ResultCode"] + "|" + c["ResultSum"]));
            Assert.Contains("values(@VoucherID,1,@ResultCode,@ResultSum,1001)", history[0].Text);
            Assert.Contains("values(@VoucherID,0,@ResultCode,@ResultSum,1001)", history[1].Text);
            // A delete by account also writes a log with the voucher id and the account.
            Assert.Equal("删除工资凭证,ID:3,CAID:9", Sent("System_OperationLog")["Summary"]);
            Assert.Contains("Delete FROM BCRM_Salary_Voucher_U8 WHERE CAID IN(9)", Sent("Delete FROM BCRM_Salary_Voucher_U8").Text);
        }

        /// <summary>
        /// Three items shared by the account set and calculate set tests. Names reads them back by
        /// SalaryName.
        /// </summary>
        private static void LoadSalaryItems()
        {
            StandInDb.Load("HR_SalarySet", "SalaryID,SalaryName", new object[] { "S1", "基本工资" }, new object[] { "S2", "养老保险" }, new object[] { "S3", "奖金" });
        }

        private static string[] Names(DataTable items)
        {
            return items.Rows.Cast<DataRow>().Select(r => (string)r["SalaryName"]).ToArray();
        }

        [Fact]
        public void SalaryAccountSetKeepsOneDefaultAndListsItsItemsInAccountOrder()
        {
            SalaryAccountSet set = new SalaryAccountSet();

            // Items given as "S1|S2" are stored with bars at both ends, as "|S1|S2|".
            Assert.Equal(1, set.add("默认账套", "S1|S2", "0", "3", "1"));
            // "|S3" given to update is stored as "|S3|", and the update targets ID 7.
            Assert.Equal(1, set.update("月薪", "|S3", "1", "3", "1", "7"));
            LoadSalaryItems();
            // Account 7 lists S3, S9 and S1, and S9 has no item row.
            StandInDb.Load("HR_SalaryAccountSet", "ID,AccountName,SalaryItems,ContractType", new object[] { 7L, "月薪", "|S3|S9|S1|", "1" }, new object[] { 8L, "年薪", "|S2|", "2" });
            HtmlSelect select = new HtmlSelect();
            set.BindItem(select, "8");

            RecordedCommand insert = Sent("INSERT INTO HR_SalaryAccountSet"), update = Sent("UPDATE HR_SalaryAccountSet");
            Assert.Equal(new object[] { "|S1|S2|", "1" }, new[] { "salaryItems", "accountFlag" }.Select(n => insert[n]).ToArray());
            Assert.Equal("|S3|", update["salaryItems"]);
            Assert.EndsWith("WHERE 1=1 AND ID=7", update.Text);
            // The reset of every default flag is sent once across these calls.
            Assert.Single(StandInDb.Commands, c => c.Text == "update hr_salaryAccountSet set accountFlag=0 ");
            Assert.Equal(2, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog")));
            // Items come back in account order, and the unknown S9 is skipped.
            Assert.Equal(new[] { "奖金", "基本工资" }, Names(set.GetSalaryItemsTable(7)));
            // The contract types of the accounts are joined with commas.
            Assert.Equal("1,2", set.GetContractType());
            // BindItem lists each account as its ID and name and adds a "---请选择---" item with
            // value 0 at the end. It then selects the given id, 8.
            Assert.Equal(new[] { "7月薪", "8年薪", "0---请选择---" }, select.Items.Cast<ListItem>().Select(i => i.Value + i.Text));
            Assert.Equal("8", select.Value);

            // clearing the flag of the default account looks for another default than this one
            set.update("月薪", "|S3", "0", "3", "1", "7");
            Assert.Equal("select * from hr_salaryAccountSet where accountFlag=1 and ID<>7 ", StandInDb.Commands.Last(c => c.Text.Contains("where accountFlag=1")).Text);
        }

        [Fact]
        public void SalaryCalculateSetStoresItsItemsBetweenBarsAndListsThemInOrder()
        {
            SalaryCalculateSet set = new SalaryCalculateSet();

            // add stores "S2" as "|S2|", with the signed-in user as both creator and updater.
            Assert.Equal(1, set.add("提成", "S2"));
            LoadSalaryItems();
            StandInDb.Load("HR_SalaryCalculateSet", "ID,SalaryItems", new object[] { 4L, "|S2|S1|" });
            string[] items = Names(set.GetSalaryItemsTable(4));
            ReturnCode deleted = set.Del("4");

            RecordedCommand insert = Sent("INSERT INTO HR_SalaryCalculateSet");
            Assert.Equal(new object[] { "|S2|", "1001", "1001" }, new[] { "salaryItems", "CreateUserID", "UpdateUserID" }.Select(n => insert[n]).ToArray());
            Assert.Equal(new[] { "养老保险", "基本工资" }, items);
            // The item lookup filters by the account id.
            Assert.Contains("WHERE 1=1  And A.ID=4", Sent("from HR_SalaryCalculateSet A").Text);
            Assert.Equal(100, deleted.Code);
            // Del answers 100 and sends the id as a string parameter.
            Assert.Equal("4", StandInDb.Commands.Last()["ID"]);
        }

        [Fact]
        public void SalarySetSavesAnItemWithItsLevelsAndAnswersTheNewID()
        {
            // The new item id is read from the HR_SalarySet result and returned as the Code.
            StandInDb.Load("HR_SalarySet", "ID", new object[] { 15L });
            SalarySet set = new SalarySet();

            // Records are split on ζ. The first holds the item fields and the second a level with
            // an expression and a post. The trailing ζ leaves an empty record.
            ReturnCode rc = set.Save("SalaryID=S7&SalaryName=绩效&SalaryType=4ζExpress=[基本工资]*0.1&Post=5ζ");

            Assert.Equal(15, rc.Code);
            Assert.Equal("操作成功!", rc.Summary);
            string sql = Sent("HR_Salary_CreateSalaryTemp").Text;
            // The item columns are sorted by name and the values are written as N'' literals, with
            // the signed-in user as both creator and updater.
            Assert.Contains("Insert Into HR_SalarySet([CreateUserID],[SalaryID],[SalaryName],[SalaryType],[UpdateUserID]) Values(1001,N'S7',N'绩效',N'4',1001)", sql);
            Assert.Contains("'[基本工资]*0.1'", sql);
            // The level insert refers to the new item through @SalaryID. Its posts are split into
            // HR_SalaryLevelList rows.
            Assert.Contains("@SalaryID", sql.Substring(sql.IndexOf("Insert Into HR_SalaryLevel\n")));
            Assert.Contains("Select @SalaryLevelID=SCOPE_IDENTITY() \nInsert Into HR_SalaryLevelList(SalaryLevelID,TypeID,[SID])\nSelect @SalaryLevelID,'Post',F1 From dbo.f_splitstr(", sql);
            // The item's temp structure is rebuilt in the same batch of SQL.
            Assert.Contains("exec HR_Salary_CreateSalaryTemp @SalaryID=@SalaryID,@UserID=1001", sql);
            Assert.Equal("工资项绩效,保存结果为：SalaryID=S7&SalaryName=绩效&SalaryType=4ζExpress=[基本工资]*0.1&Post=5ζ", Sent("System_OperationLog")["Summary"]);

            // Other users are shown as editing, so IsSalaryEdit answers -100 with their names
            // joined by commas.
            StandInDb.Load("System_Users", "UserName", new object[] { "李四" }, new object[] { "王五" });
            ReturnCode editing = set.IsSalaryEdit();
            Assert.Equal(-100, editing.Code);
            Assert.Equal("李四,王五正在修改工资数据", editing.Summary);
            StandInDb.Reset();
            StandInDb.Fail("HR_SalarySet");
            // A failing save answers -100 and writes a log whose summary starts with 工资项保存失败.
            Assert.Equal(-100, set.Save("SalaryName=绩效").Code);
            Assert.StartsWith("工资项保存失败", (string)Sent("System_OperationLog")["Summary"]);
            // With nothing loaded, nobody is editing, and a fresh instance answers 100.
            Assert.Equal(100, new SalarySet().IsSalaryEdit().Code);
        }

        [Fact]
        public void SalaryLevelSavesUpdatesAndInsertsUntilTheFirstEmptyRow()
        {
            SalaryLevel level = new SalaryLevel();

            // A record with an ID becomes an update and one without becomes an insert. The empty
            // record between ζζ ends the list, so ID 9 is never written.
            Assert.Equal(100, level.Save("ID=3&LevelMoney=5000ζPost=5&LevelMoney=4000ζζID=9&LevelMoney=1").Code);
            // The search text is matched in brackets inside Express. For LIKE, "[" becomes "[[]",
            // and the quote is doubled.
            level.QueryLinkSalary("基本'工资");

            Assert.Equal("Update HR_SalaryLevel Set [LevelMoney]=N'5000' Where 1=1 AND ID=3 \nInsert Into HR_SalaryLevel([LevelMoney],[Post]) Values(N'4000',N'5') \n", StandInDb.Commands[0].Text);
            Assert.Contains("And A.Express Like '%[[]基本''工资]%'", StandInDb.Commands[1].Text);
        }

        [Fact]
        public void TaxSetWritesItsBracketsAndLogsTheChanges()
        {
            TaxSet tax = new TaxSet();

            // An empty city id is stored as "0".
            Assert.Equal(1, tax.add("", "0", "1500", "3", "0", "首档"));
            Assert.Equal(1, tax.update("2", "1500", "4500", "10", "105", "二档", "4"));
            Assert.Equal(1, tax.delete("4"));

            Assert.Equal("0", Sent("INSERT INTO HR_TaxSet")["cityId"]);
            Assert.EndsWith("kMoney=@kMoney,summary=@summary WHERE 1=1 AND ID=4", Sent("UPDATE HR_TaxSet").Text);
            Assert.Equal("DELETE FROM HR_TaxSet WHERE 1=1 AND ID=4", StandInDb.Commands.Last().Text);
            // Two log commands are written across add, update and delete.
            Assert.Equal(2, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog")));
        }

        [Fact]
        public void WorkLengthWritesItsRangesWithoutALog()
        {
            WorkLength length = new WorkLength();
            StandInDb.Load("HR_WorkLength", "ID,BeginWorkLength,EndWorkLength,WorkMoney", new object[] { 7L, 2, 5, 1200m });

            // add, update and delete each answer 1 and write no operation log.
            Assert.Equal(1, length.add("0", "2", "600", "两年内"));
            Assert.Equal(1, length.update("2", "5", "1200", "五年内", "7"));
            Assert.Equal(1, length.delete("7"));
            // findAll returns the loaded range.
            Assert.Equal(1200m, Assert.Single(length.findAll().Rows.Cast<DataRow>())["WorkMoney"]);

            Assert.Equal("600", Sent("INSERT INTO HR_WorkLength")["workMoney"]);
            Assert.EndsWith("summary=@summary WHERE 1=1 AND ID=7", Sent("UPDATE HR_WorkLength").Text);
            Assert.Equal("DELETE FROM HR_WorkLength WHERE 1=1 AND ID=7", Sent("DELETE FROM").Text);
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains("System_OperationLog"));
        }

        [Fact]
        public void EscapeMoneyDefaultsItsAmountsAndKeepsItsConditionsSafe()
        {
            Escape escape = new Escape();
            StandInDb.Load("HR_EscapeMoney", "ID,salaryId", new object[] { 2L, "S6" });

            // Empty amounts are stored as "0".
            Assert.Equal(1, escape.add("S6", "", "6,7", ""));
            // A null main money leaves that column out of the SET, and the quote inside the item
            // id is doubled.
            Assert.Equal(1, escape.update("150", "6,7", null, "S'6"));
            // An id that is not a number is written as NULL, and ID=NULL matches no row.
            Assert.Equal(1, escape.delete("abc"));
            // findBySid answers 1 when a row is found.
            Assert.Equal(1, escape.findBySid("S6"));

            Assert.Equal(new object[] { "0", "0" }, new[] { "usuMoney", "mainMoney" }.Select(n => StandInDb.Commands[0][n]).ToArray());
            Assert.Equal("UPDATE HR_EscapeMoney SET usuMoney=@usuMoney,postId=@postId WHERE 1=1 AND salaryId='S''6'", StandInDb.Commands[1].Text);
            Assert.Equal("DELETE FROM HR_EscapeMoney WHERE 1=1 AND ID=NULL", StandInDb.Commands[2].Text);
            Assert.Equal(" SELECT * FROM HR_EscapeMoney WHERE salaryId = 'S6'", StandInDb.Commands[3].Text);
        }

        [Fact]
        public void SalaryBatchAdjustAnswersTheProcedureResultAndQuotesItsDynamicSql()
        {
            StandInDb.Load("HR_SalaryBatchAdjust_Set", "Code,Summary", new object[] { -3, "张三调整后低于最低工资" });
            SalaryBatchAdjust adjust = new SalaryBatchAdjust();

            // Set passes the task id and the signed-in user, and answers with the procedure's Code
            // and Summary.
            ReturnCode set = adjust.Set(new Hashtable { { "@TaskID", "T1" } });
            // The condition sits inside dynamic SQL, so a quote is doubled once for the literal
            // and again for the string run by exec. "T'1" therefore becomes ''T''''1''.
            adjust.Query("T'1", "");
            // With no task id given, Delete filters by the GUID G1.
            adjust.Delete("", "G1");

            Assert.Equal(-3, set.Code);
            Assert.Equal("张三调整后低于最低工资", set.Summary);
            Assert.Equal(new object[] { "T1", "1001" }, new[] { "TaskID", "UserID" }.Select(n => StandInDb.Commands[0][n]).ToArray());
            Assert.EndsWith("BPM_薪酬批量调整_明细表 A WHERE 1=1  AND TaskID=''T''''1'' ' exec(@Sql)", StandInDb.Commands[1].Text);
            Assert.EndsWith("BPM_薪酬批量调整_明细表 Where 1=1  AND GUID=''G1''' exec(@sql)", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void SalaryImportLogShowsEachDepartmentsLastImportAndItsDetails()
        {
            StandInDb.Load("HR_SalaryImportLogForSy", "ID,DepartmentID,Counts", new object[] { 9L, 10L, 3 });
            SalaryImportLogForSy log = new SalaryImportLogForSy();

            // QueryLastLog joins each department's latest log, grouped by DepartmentID, and
            // appends the condition.
            Assert.Equal(3, Assert.Single(log.QueryLastLog(" AND A.DepartmentID=10").Rows.Cast<DataRow>())["Counts"]);
            Assert.Single(log.QueryLogDetail(" AND A.IsDel=0").Rows);

            Assert.Contains("GROUP BY DepartmentID) B ON A.ID = B.ID", StandInDb.Commands[0].Text);
            Assert.EndsWith("WHERE 1=1  AND A.DepartmentID=10", StandInDb.Commands[0].Text);
            Assert.EndsWith("WHERE 1=1  AND A.IsDel=0", StandInDb.Commands[1].Text);
        }

        [Fact]
        public void OperateLogRecordsAnOperationOnceAndTellsWhetherTheUserIsEditing()
        {
            OperateLog log = new OperateLog();
            StandInDb.Load("HR_SalaryTotalTemp", "CreateUserID", new object[] { 1001L });
            StandInDb.Load("HR_SalaryOperateLog", "ID,GUID", new object[] { 4L, "g1" });

            // Save inserts only when no log with that GUID exists. The quote in the GUID is
            // doubled, and the row records status 1 and the signed-in user.
            Assert.Equal(100, log.Save(new Hashtable { { "GUID", "g'1" } }).Code);
            // IsEditTempData is true when temp rows were created by the signed-in user.
            Assert.True(log.IsEditTempData());
            // IsEditExists looks for the GUID with status 1 or 2, newest first.
            Assert.True(log.IsEditExists("g1"));
            // SetLastOperateLog answers 100 and sends the signed-in user.
            Assert.Equal(100, log.SetLastOperateLog().Code);

            Assert.Equal("\nIF Not Exists(Select 1 From HR_SalaryOperateLog Where GUID='g''1')\nBegin \nDeclare @ID bigint \n"
                + "Insert Into HR_SalaryOperateLog([GUID],[Status],[UserID]) Values(N'g''1',1,1001) \nSelect @ID=SCOPE_IDENTITY() \n\nEnd\n", StandInDb.Commands[0].Text);
            Assert.EndsWith("Where CreateUserID=1001", StandInDb.Commands[1].Text);
            Assert.Contains("And A.Status IN(1,2) And A.GUID='g1' Order By ID Desc", StandInDb.Commands[2].Text);
            Assert.Equal(UserID, StandInDb.Commands[3]["UserID"]);
        }

        [Fact]
        public void SalarySubsidyDetailsAreSavedWithTheirAuthorAndDeletedByList()
        {
            SalarySubsidy subsidy = new SalarySubsidy();

            // Without an ID, Save inserts a row with create and update dates and the signed-in
            // user as creator and updater.
            Assert.Equal(100, subsidy.Save("UserID=1002&SubsidyID=3&Money=200").Code);
            // With ID 8, Save updates the given field together with the update date and the
            // updater.
            Assert.Equal(100, subsidy.Save("ID=8&Money=260").Code);
            // Del passes the whole id list as one parameter, which dbo.f_splitstr splits in SQL.
            Assert.Equal(100, subsidy.Del("5,6").Code);

            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_SalarySubsidyDetail([CreateDate],[CreateUserID],[Money],[SubsidyID],[UpdateDate],[UpdateUserID],[UserID]) Values(N'", StandInDb.Commands[0].Text);
            Assert.Contains("',N'1001',N'200',N'3',N'", StandInDb.Commands[0].Text);
            Assert.EndsWith("',N'1001',N'1002') \nSelect @ID=SCOPE_IDENTITY() \n", StandInDb.Commands[0].Text);
            Assert.StartsWith("Update HR_SalarySubsidyDetail Set [Money]=N'260',[UpdateDate]=N'", StandInDb.Commands[1].Text);
            Assert.EndsWith("',[UpdateUserID]=N'1001' Where 1=1 AND ID=8 \n", StandInDb.Commands[1].Text);
            Assert.Equal("5,6", StandInDb.Commands[2]["ID"]);
            Assert.Contains("WHERE ID in(SELECT F1 FROM dbo.f_splitstr(@ID,','))", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void SalarySubsidySetRefusesToDeleteAUsedSubsidyAndRebuildsTheViewAfterSaving()
        {
            // A detail row refers to subsidy 3, so the first Del refuses.
            StandInDb.Load("HR_SalarySubsidyDetail", "ID", new object[] { 3L });
            SalarySubsidySet set = new SalarySubsidySet();

            ReturnCode used = set.Del(3);
            StandInDb.Reset();
            // After Reset nothing refers to the subsidy, and Del sends ID 3 as a long.
            ReturnCode deleted = set.Del(3);
            ReturnCode saved = set.Save("SubsidyName=餐补&OrderID=2");
            // A failing save answers -100 and does not rebuild the view. The view procedure is
            // therefore sent only once, after the successful save.
            StandInDb.Fail("HR_SalarySubsidySet");
            ReturnCode failed = set.Save("ID=3&IsDel=1");

            Assert.Equal(-100, used.Code);
            Assert.Equal("该补贴项已经被使用，不能删除！", used.Summary);
            Assert.Equal(100, deleted.Code);
            Assert.Equal(3L, StandInDb.Commands[1]["ID"]);
            Assert.Equal(100, saved.Code);
            Assert.Equal(-100, failed.Code);
            Assert.Single(StandInDb.Commands, c => c.Text == "HR_SalarySubsidy_CreateView");
        }

        [Fact]
        public void SalaryMonthFillSetRefusesToDeleteAUsedItemAndRebuildsTheViewAfterSaving()
        {
            // A fill row refers to item 4, so Del refuses.
            StandInDb.Load("HR_SalaryMonthFill", "ID", new object[] { 4L });
            SalaryMonthFillSet set = new SalaryMonthFillSet();

            ReturnCode used = set.Del(4);
            // Stop sends the id and the IsDel flag as longs.
            ReturnCode stopped = set.Stop(4, 1);
            ReturnCode saved = set.Save("FillSetName=夜班补贴");

            Assert.Equal("该填报项已经被使用，不能删除！", used.Summary);
            Assert.Equal(new object[] { 4L, 1L }, new[] { "ID", "IsDel" }.Select(n => StandInDb.Commands[1][n]).ToArray());
            Assert.Equal(100, saved.Code);
            Assert.Contains("Insert Into HR_SalaryMonthFillSet([CreateDate],[CreateUserID],[FillSetName]) Values(N'", StandInDb.Commands[2].Text);
            Assert.Contains("',N'1001',N'夜班补贴')", StandInDb.Commands[2].Text);
            // The view is rebuilt right after the insert.
            Assert.Equal("HR_SalaryMonthFill_CreateView", StandInDb.Commands[3].Text);
        }

        [Fact]
        public void SalaryMonthFillListsTheFormsOfTheWorkflowDatabase()
        {
            // Row 2 of parameter 100801 names the workflow database BPMDB, which prefixes
            // BPMInstTasks in the queries.
            Params(new[] { "100801", "2", "BPMDB" });
            StandInDb.Load("BPM_薪酬月度填报表", "TaskID", new object[] { 88L });
            SalaryMonthFill fill = new SalaryMonthFill();

            Assert.Single(fill.Query(" AND A.发放年月='2026-03'").Rows);
            // Page size 10 with page 2 gives rows 11 to 20, so pages here start at 1.
            fill.Query(" AND A.发放年月='2026-03'", 10, 2);

            RecordedCommand[] queries = StandInDb.Commands.Where(c => c.Text.Contains("BPMInstTasks")).ToArray();
            Assert.Contains("INNER JOIN BPMDB..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID", queries[0].Text);
            Assert.EndsWith("WHERE 1=1  AND A.发放年月='2026-03' Order By A.发放年月 desc,B.CreateAt desc ", queries[0].Text);
            Assert.Contains("INNER JOIN BPMDB..BPMInstTasks", queries[1].Text);
            Assert.EndsWith("AND A.发放年月='2026-03') T WHERE T.RowNumber BETWEEN 11 AND 20 ORDER BY T.RowNumber", queries[1].Text);
        }

        [Fact]
        public void SalaryMonthAssessFillQueriesTheWorkflowDatabaseThroughDynamicSql()
        {
            StandInDb.Load("BPM_绩效月度填报表", "TaskID", new object[] { 88L });

            // The condition arrives with doubled quotes because it is placed inside a dynamic SQL
            // string.
            Assert.Single(new SalaryMonthAssessFill().Query(" AND A.发放年月=''2026-03''").Rows);

            string sql = StandInDb.Commands[0].Text;
            // The workflow database name is read in SQL from System_ParamValue and joined into the
            // string run by exec. Only running and approved tasks are kept.
            Assert.StartsWith("Declare @BPMDB	varchar(200) Declare @Sql	varchar(max) Select @BPMDB=ParamValue From System_ParamValue", sql);
            Assert.Contains(" INNER JOIN '+@BPMDB+'..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN(''Running'',''Approved'')", sql);
            Assert.EndsWith("WHERE 1=1  AND A.发放年月=''2026-03'' Order By A.发放年月 desc,B.CreateAt desc' exec(@Sql)", sql);
        }

        /// <summary>
        /// Builds a filled-in row: the name, the id card held in PostTitle and GUID G1, then the
        /// extra values read as key/value pairs. more must therefore have an even length.
        /// </summary>
        private static Hashtable Filled(string name, string idCard, params object[] more)
        {
            Hashtable ht = new Hashtable { { "UserName", name }, { "PostTitle", idCard }, { "GUID", "G1" } };
            for (int i = 0; i < more.Length; i += 2)
                ht.Add(more[i], more[i + 1]);
            return ht;
        }

        [Fact]
        public void SalaryMonthAssessFillResultChecksTheNameAndIDCardBeforeSaving()
        {
            SalaryMonthAssessFillResult result = new SalaryMonthAssessFillResult();

            // The checks run in order: name, then id card, then a user with that id card and name.
            // Each failure answers only its own message.
            Assert.Equal("姓名未填写", result.Save(Filled("", "440101", "Score", "95")).Summary);
            Assert.Equal("证件号码未填写", result.Save(Filled("张三", "", "Score", "95")).Summary);
            Assert.Equal("证件号码不存在", result.Save(Filled("李四", "440102", "Score", "95")).Summary);
            StandInDb.Load("System_Users", "UserID,UserName,PostTitle", new object[] { 1002L, "李四", "440102" });
            // The user found, 1002, is saved with their id, the GUID, the fields and the signed-in
            // user.
            ReturnCode saved = result.Save(Filled("李四", "440102", "Score", "95"));

            Assert.Equal(100, saved.Code);
            Assert.Equal("保存成功！", saved.Summary);
            Assert.EndsWith(" AND A.PostTitle='440102' AND A.UserName='李四'", StandInDb.Commands[StandInDb.Commands.Count - 2].Text);
            string insert = StandInDb.Commands.Last().Text;
            Assert.Contains("Insert Into HR_SalaryMonthAssessFill([CreateDate],[CreateUserID],[GUID],[PostTitle],[Score],[UserID],[UserName]) Values(N'", insert);
            Assert.Contains("',1001,N'G1',N'440102',N'95',N'1002',N'李四')", insert);
            // Delete with both arguments empty becomes 1=0 and removes nothing.
            result.Delete("", "");
            Assert.Equal("Delete from HR_SalaryMonthAssessFill Where 1=1 AND 1=0 ", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void SalaryMonthFillResultQueriesByRightSavesTemporaryRowsAndMergesThem()
        {
            StandInDb.Load("HR_SalaryMonthFillResult_Save", "Code,Summary", new object[] { 100, "合并2人" });
            SalaryMonthFillResult result = new SalaryMonthFillResult();

            // Query limits the rows to departments of the signed-in user and passes the task id
            // and the GUID as parameters.
            result.Query("T1", "G1", "1");
            // Save writes into the temp table, with the signed-in user as creator.
            Assert.Equal(100, result.Save(new Hashtable { { "GUID", "G1" }, { "Money", "300" } }).Code);
            // SaveAll merges the temp rows through a procedure and returns its answer as a table.
            Assert.Equal("合并2人", Assert.Single(result.SaveAll("T1", "G1").Rows.Cast<DataRow>())["Summary"]);
            result.Delete("", "G1");

            RecordedCommand query = StandInDb.Commands[0];
            Assert.Contains("AND DR.UserID='1001' Where 1=1 \n AND A.TaskID=@TaskID  AND A.GUID=@GUID  Order by A.ID,B.OrderID ", query.Text);
            Assert.Equal(new object[] { "T1", "G1" }, new[] { "TaskID", "GUID" }.Select(n => query[n]).ToArray());
            Assert.Contains("Insert Into HR_SalaryMonthFillTemp([CreateDate],[CreateUserID],[GUID],[Money]) Values(N'", StandInDb.Commands[1].Text);
            Assert.Contains("',1001,N'G1',N'300')", StandInDb.Commands[1].Text);
            Assert.Equal(new object[] { UserID, "T1", "G1" }, new[] { "UserID", "TaskID", "GUID" }.Select(n => StandInDb.Commands[2][n]).ToArray());
            Assert.Equal("Delete from HR_SalaryMonthFIll Where 1=1 AND GUID=@GUID ", StandInDb.Commands[3].Text);
            result.Delete("", "");
            Assert.Equal("Delete from HR_SalaryMonthFIll Where 1=1 AND 1=0 ", StandInDb.Commands.Last().Text);
            result.DeleteTemp("");
            Assert.Equal("Delete from HR_SalaryMonthFillTemp Where 1=1 AND 1=0 ", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void SalaryPartnershipIncomeListsTheFormsOfTheWorkflowDatabase()
        {
            Params(new[] { "100801", "2", "BPMDB" });
            StandInDb.Load("BPM_SalaryPartnershipIncome", "TaskID", new object[] { 91L });
            SalaryPartnershipIncome income = new SalaryPartnershipIncome();

            Assert.Single(income.Query(" AND A.发放年月='2026-03'").Rows);
            // Page size 10 with page 1 gives rows 1 to 10.
            income.Query(" AND A.发放年月='2026-03'", 10, 1);

            RecordedCommand[] queries = StandInDb.Commands.Where(c => c.Text.Contains("BPMInstTasks")).ToArray();
            Assert.Contains("INNER JOIN BPMDB..BPMInstTasks B WITH(NOLOCK)", queries[0].Text);
            Assert.EndsWith("WHERE 1=1  AND A.发放年月='2026-03' Order By A.发放年月 Desc,A.TaskID Desc", queries[0].Text);
            Assert.Contains("ROW_NUMBER() OVER(ORDER BY  A.发放年月 Desc,A.TaskID)", queries[1].Text);
            Assert.Contains("BETWEEN 1 AND 10", queries[1].Text);
        }

        [Fact]
        public void SalaryPartnershipIncomeSetPlacesAnItemUnderItsParentWithAFileGroup()
        {
            // The item gets a new file group id, 501.
            StandInDb.Load("System_File_NewID", "FileID", new object[] { 501L });
            StandInDb.Load("HR_SalaryPartnershipIncomeSet", "ID,AncestorID", new object[] { 5L, "|0|" });
            SalaryPartnershipIncomeSet set = new SalaryPartnershipIncomeSet();

            // The child's AncestorID is the parent's "|0|" followed by "|5|".
            ReturnCode child = set.Save("IncomeSetName=项目分红&ParentID=5");

            Assert.Equal(100, child.Code);
            string insert = Sent("Insert Into HR_SalaryPartnershipIncomeSet").Text;
            Assert.Contains("Insert Into HR_SalaryPartnershipIncomeSet([AncestorID],[CreateDate],[CreateUserID],[FileID],[IncomeSetName],[ParentID]) Values(N'|0||5|',N'", insert);
            Assert.Contains("',N'1001',501,N'项目分红',N'5')", insert);
            // The file group is bound to the user who created the item.
            Assert.Equal(new object[] { "501", UserID }, new[] { "FileID", "CreateUserID" }.Select(n => Sent("Update System_File")[n]).ToArray());
            Assert.Equal("HR_SalaryPartnershipIncome_CreateView", StandInDb.Commands.Last().Text);
            StandInDb.Reset();
            // An unknown parent is refused.
            Assert.Equal("上级项目不存在！", set.Save("IncomeSetName=分红&ParentID=9").Summary);
            // Without a parent, AncestorID is "|0|".
            Assert.Equal(100, set.Save("IncomeSetName=分红&FileID=7").Code);
            Assert.Contains("([AncestorID],[CreateDate],[CreateUserID],[FileID],[IncomeSetName],[ParentID]) Values(N'|0|',", Sent("Insert Into").Text);
        }

        [Fact]
        public void SalaryPartnershipIncomeResultNeedsAKnownPersonAndAnActiveProject()
        {
            SalaryPartnershipIncomeResult result = new SalaryPartnershipIncomeResult();
            Func<string, Hashtable> row = project => Filled("李四", "440102", "IncomeSetName", project, "Money", "800");

            // The checks run in order: project filled in, id card found, project found, then
            // project active.
            Assert.Equal("未填写收益项目", result.Save(row("")).Summary);
            Assert.Equal("证件号码不存在", result.Save(row("分红")).Summary);
            StandInDb.Load("System_Users", "UserID,UserName,PostTitle", new object[] { 1002L, "李四", "440102" });
            Assert.Equal("收益项目不存在", result.Save(row("分红")).Summary);
            // IsDel 1 marks the project as stopped.
            StandInDb.Load("HR_SalaryPartnershipIncomeSet", "ID,IsDel", new object[] { 5L, 1 });
            Assert.Equal("收益项目已停用", result.Save(row("分红")).Summary);
            // Loading an active project 6 lets the save through with IncomeSetID 6.
            StandInDb.Load("HR_SalaryPartnershipIncomeSet", "ID,IsDel", new object[] { 6L, 0 });
            ReturnCode saved = result.Save(row("分红"));

            Assert.Equal("保存成功！", saved.Summary);
            // Projects are looked up by name and ordered by OrderID, then ID.
            Assert.EndsWith(" AND A.IncomeSetName='分红' Order By A.OrderID,A.ID \n", StandInDb.Commands[StandInDb.Commands.Count - 2].Text);
            string insert = StandInDb.Commands.Last().Text;
            Assert.Contains("Insert Into HR_SalaryPartnershipIncome([CreateDate],[CreateUserID],[GUID],[IncomeSetID],[Money],[PostTitle],[UserID],[UserName]) Values(N'", insert);
            Assert.Contains("',1001,N'G1',N'6',N'800',N'440102',N'1002',N'李四')", insert);
            result.Delete("", "");
            Assert.Equal("Delete from HR_SalaryPartnershipIncome Where 1=1 AND 1=0 ", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void SalaryUserSetSavesWhoSeesWhoseSalary()
        {
            SalaryUserSet set = new SalaryUserSet();

            // Save stores the list in PayUserID and rebuilds the detail rows: the old ones are
            // deleted and new ones are split from the list.
            Assert.Equal(100, set.Save("Name=财务查看&PayUserID=1002,1003").Code);
            // An empty list is stored as NULL, and no detail rows are inserted.
            Assert.Equal(100, set.Save("ID=4&PayUserID=").Code);
            // Query passes the name and the signed-in user, as opUserID.
            set.Query(new Hashtable { { "Name", "财务" } });

            RecordedCommand added = StandInDb.Commands[0], changed = StandInDb.Commands[1];
            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_SalaryUserSet([CreateUserID],[Name],[PayUserID],[UpdateUserID]) Values(1001,N'财务查看',N'1002,1003',1001)", added.Text);
            Assert.Contains("\nDelete From HR_SalaryUserSetDetail Where SUID=@ID \n", added.Text);
            Assert.Contains("SELECT @ID,F1,'1001',GETDATE() \nFROM dbo.f_splitstr(@PayUserID,',') A", added.Text);
            Assert.Equal("1002,1003", added["PayUserID"]);
            Assert.Contains("Update HR_SalaryUserSet Set [PayUserID]=NULL,[UpdateDate]=GetDate(),[UpdateUserID]=1001 Where 1=1 AND ID=4", changed.Text);
            Assert.DoesNotContain("INSERT INTO HR_SalaryUserSetDetail", changed.Text);
            Assert.Equal(new object[] { "财务", UserID }, new[] { "Name", "opUserID" }.Select(n => StandInDb.Commands[2][n]).ToArray());
        }
    }
}
