using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using COSystemLib.Base;
using HumanResourceLib.Salary;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class SalaryTests : Page
    {
        /// <summary>
        /// Salary items S1 basic (by level), S2 pension (welfare scale), S3 seniority (work length, paid in whole years),
        /// S4 gross by its formula, S5 tax on S4, S6 escape money on the given base. No parameter 10405020 is loaded:
        /// PerUser reads it once, when first touched, and the threshold stays at its default 2000.
        /// </summary>
        private static void LoadPayroll(string escapeBase, string gross)
        {
            StandInDb.Load("HR_SalarySet", "SalaryId,SalaryName,SalaryType,BaseSalaryId,DisType,Expressions,OrderID",
                new object[] { "S1", "基本工资", 1, null, null, null, 1 },
                new object[] { "S2", "养老保险", 2, null, null, null, 2 },
                new object[] { "S3", "工龄工资", 5, null, "2", null, 3 },
                new object[] { "S4", "应发工资", 4, null, null, gross, 4 },
                new object[] { "S5", "个税", 3, "S4", null, null, 5 },
                new object[] { "S6", "逃跑工资", 7, escapeBase, null, null, 6 });
            StandInDb.Load("HR_SalaryLevel", "SalaryId,Post,WorkType,FromLevel,ToLevel,LevelMoney,UserGroup",
                new object[] { "S1", "5", "1", 1, 3, 6000m, "" },
                new object[] { "S1", null, null, null, null, 9000m, ",1002," });
            StandInDb.Load("HR_Welfare", "SalaryId,UserGroup,FromLevel,ToLevel,LevelMoney,PersonScale,CompanyScale,FastnessMoney",
                new object[] { "S2", "", 1, 5, 4000m, 8m, 20m, 10m });
            StandInDb.Load("HR_WorkLength", "BeginWorkLength,EndWorkLength,WorkMoney",
                new object[] { 0, 2, 600m }, new object[] { 2, 5, 1200m });
            StandInDb.Load("HR_TaxSet", "BeginMoney,EndMoney,Scale,KMoney",
                new object[] { 0m, 1500m, 3m, 0m }, new object[] { 1500m, 4500m, 10m, 105m }, new object[] { 4500m, 9000m, 20m, 555m });
            StandInDb.Load("HR_WorkCheckType", "WorkCheckID,WorkCheckName", new object[] { 1, "事假" });
            StandInDb.Load("HR_EscapeMoney", "SalaryId,PostId,UsuMoney,MainMoney", new object[] { "S6", "李四", 100m, 300m });
        }

        private static DataTable Users(params object[][] rows)
        {
            return StandInDb.Load("System_Users", "UserId,UserName,DepartmentId,DepartmentName,PostName,SalaryLevel,Post,WorkType,TotalMon,IsDifficulty", rows);
        }

        [Fact]
        public void NewAccountCalculatesBasicWelfareSeniorityEscapeAndTaxPerUser()
        {
            LoadPayroll("S4", "S1+S3-S2");
            StandInDb.Load("HR_WorkCheck", "userId,WorkCheckType,WorkCheckName,r_time,r_day", new object[] { "1001", 1, "事假", 0m, 2m });
            DataTable users = Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" },
                new object[] { "1002", "李四", "10", "人事部", "经理", "4", "6", "2", "40", "1" });

            NewAccount account = new NewAccount();
            account.StartAccount("2026", "3", users);

            DataRow zhang = NewAccount.salaryTable.Rows[0], li = NewAccount.salaryTable.Rows[1];
            // 张三: level 2 of post 5/work type 1 -> 6000; pension 4000*8%+10 = 330 (company 4000*20% = 800);
            // 36 months = 3 whole years -> 1200; gross 6000+1200-330 = 6870; escape min(6870-2000, 100) = 100; tax 4870*20%-555 = 419
            Assert.Equal(new object[] { 6000m, 330m, 800m, 1200m, 6870m, 419m, 100m, 2m },
                new[] { "S1", "S2", "S2_1", "S3", "S4", "S5", "S6", "事假" }.Select(c => zhang[c]).ToArray());
            // 李四: his own user group -> 9000; 40 months is no whole year -> 0; gross 8670; escape as named post 300; tax 6670*20%-555 = 779
            Assert.Equal(new object[] { 9000m, 0m, 8670m, 779m, 300m, 0m },
                new[] { "S1", "S3", "S4", "S5", "S6", "事假" }.Select(c => li[c]).ToArray());
            Assert.Empty(account.message);
            RecordedCommand check = Sent("from HR_WorkCheck A");
            Assert.Equal("2026", check["Year"]);
            Assert.Equal("3", check["Month"]);
        }

        [Fact]
        public void NewAccountReportsAWrongFormulaOnThePage()
        {
            LoadPayroll("S1", "S1+");
            StandInDb.Load("HR_WorkCheck", "userId,WorkCheckName,r_time,r_day");

            NewAccount account = new NewAccount();
            account.StartAccount("2026", "3", Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" }));

            Assert.Equal("应发工资[S4]公式：S1+错误", Assert.Single(account.message));
            Assert.Equal(0m, NewAccount.salaryTable.Rows[0]["S4"]);
        }

        [Fact]
        public void PerUserLiquidatesOneUserOfTheMonthAndReportsTheItems()
        {
            LoadPayroll("S1", "S1+S3-S2");
            StandInDb.Load("HR_WorkCheck", "UserID,WorkCheckName,SumNum", new object[] { "1001", "事假", 1.5m });
            Users(new object[] { "1001", "张三", "10", "人事部", "专员", "2", "5", "1", "36", "1" });

            PerUser perUser = new PerUser("2026", "3");
            perUser.Reset();
            perUser.StartLiquidate("1001");

            DataRow row = Assert.Single(perUser.GetLiquidatedResult().Rows.Cast<DataRow>());
            // escape on basic 6000: min(6000-2000, 100) = 100; gross from its formula 6000+1200-330 = 6870; tax 4870*20%-555 = 419
            Assert.Equal("S1=6000|S2=330|S3=1200|S4=6870|S5=419|S6=100", perUser.GetModifiedResult());
            Assert.Equal(800m, row["S2Company"]);
            Assert.Equal(1.5m, row["事假"]);
            Assert.Contains("DateDiff(m,A.checkDate,'2026-02-01')", Sent("from HR_WorkCheck A").Text);
            string users = Sent("from system_users a").Text;
            Assert.Contains("ForceDate<'2026-4-1'", users);
            Assert.Contains("AND q.Syear = 2026", users);
            Assert.Contains("AND A.userId = 1001", users);
        }

        /// <summary>CompanyAccount reads parameter 10402010 once per application; start it afresh.</summary>
        private static void PayCountsFromParams()
        {
            typeof(CompanyAccount).GetField("_isPayCounts", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
        }

        [Fact]
        public void SalaryRegistrationSavesRecalculatesAndRefreshesTheReportInTheBackground()
        {
            StandInDb.Load("HR_Salary_AgainExpSalary", "Code,Summary", new object[] { 3, "重算3人" });
            Salary.Salary salary = new Salary.Salary();

            ReturnCode saved = salary.Save(new Hashtable { { "@CAID", "9" } });
            ReturnCode again = salary.Again(new Hashtable { { "@CAID", "9" } });

            Assert.Equal(100, saved.Code);
            Assert.Equal("1001", Sent("HR_Salary_Save")["UserID"]);
            Assert.True(SpinWait.SpinUntil(() => StandInDb.Commands.Any(c => c.Text == "HR_Salary_ReportDetailUpdate"), 5000));
            Assert.Equal(3, again.Code);
            Assert.Equal("重算3人", again.Summary);
            Assert.Equal("9", Sent("HR_Salary_AgainExpSalary")["CAID"]);

            StandInDb.Fail("HR_Salary_Save");
            StandInDb.Fail("HR_Salary_AgainExpSalary");
            Assert.Equal(-100, salary.Save(new Hashtable { { "@CAID", "9" } }).Code);
            Assert.Contains("HR_Salary_AgainExpSalary", Assert.Throws<Exception>(() => salary.Again(new Hashtable())).Message);
        }

        [Fact]
        public void SalaryPayListSumsEachItemOfAPayRecordAndShowsPayCountsWhenSwitchedOn()
        {
            Params(new[] { "10402010", "1", "1" });
            PayCountsFromParams();
            StandInDb.Load("HR_SalarySet", "SalaryID,SalaryName", new object[] { "S1", "基本工资" }, new object[] { "S2", "养老保险" }, new object[] { "S3", "奖金" });
            StandInDb.Load("HR_Salary_QuerySalaryUser", "PayID,SalaryID,PersonMoney",
                new object[] { 7L, "S1", 3000m }, new object[] { 7L, "S1", 1500.456m }, new object[] { 7L, "S2", -330m }, new object[] { 8L, "S1", 5000m });
            StandInDb.LoadNext("HR_Salary_QuerySalaryUser", "ID,UserCode,UserName,BankTypeName,BankCode,AncestorName,PostName,BusinessName,PostTitle,WorkTypeName,UserTypeName,WorkDate,Syear,Smonth,PayCounts,PayMonth,PayType,IsPay,Remark",
                new object[] { 7L, "A001", "张三", "工商银行", "6222001", "总部/人事部", "专员", "职员", "440101", "全职", "正式", new DateTime(2020, 5, 6), 2026, 3, 2, "202602", "1", "2", "补发" });

            DataTable items = new SalaryAccountSet().GetSalaryItemsTable(0);
            DataRow row = Assert.Single(new Salary.Salary().QueryUserSalary(new Hashtable { { "@CAID", "9" } }, items).Rows.Cast<DataRow>());

            Assert.Equal(4500.46m, row["基本工资"]);
            Assert.Equal(-330m, row["养老保险"]);
            Assert.Equal(DBNull.Value, row["奖金"]);
            Assert.Equal(new object[] { "A001", "工商银行", "2020年05月06日", "2026年3月", "2", "2026年02月", "按银行卡发", "缓发" },
                new[] { "工号", "银行类别", "入职日期", "发放月份", "发放次数", "工资月份", "发放形式", "发放标志" }.Select(c => row[c]).ToArray());
            Assert.Equal(1, Sent("HR_Salary_QuerySalaryUser")["ShowDate"]);
        }

        [Fact]
        public void SalaryExportLaysOutTheParameterColumnsAndTheAccountItemsWithATotal()
        {
            Params(new[] { "10402016", "1", "姓名" }, new[] { "10402016", "2", "发放月份" }, new[] { "10402016", "3", "工资月份" });
            StandInDb.Load("System_Grid", "GridID,ColumnCN,ColumnEN", new object[] { 104020, "姓名", "UserName" });
            StandInDb.Load("HR_SalarySet", "SalaryID,SalaryName,IsRemark",
                new object[] { "S1", "基本工资", "0" }, new object[] { "S2", "养老保险", "1" }, new object[] { "S3", "奖金", "0" });
            StandInDb.Load("HR_SalaryAccountSet", "ID,SalaryItems", new object[] { 2L, "|S2|S1|" });
            StandInDb.Load("HR_Salary_QuerySalaryUser", "UserID,DepartmentID,SalaryID,PersonMoney",
                new object[] { 1001L, 10L, "S1", 6000m }, new object[] { 1001L, 10L, "S2", -330.5m }, new object[] { 1001L, 11L, "S1", 4000m });
            StandInDb.LoadNext("HR_Salary_QuerySalaryUser", "UserID,DepartmentID,UserName,Syear,Smonth,PayMonth,SalaryMonth,PayType,isPay,养老保险备注,备注",
                new object[] { 1001L, 10L, "张三", 2026, 3, "202602", "202603", "1", "1", "补缴", "" },
                new object[] { 1001L, 11L, "张三", 2026, 3, "2026-02-01", "", "2", "3", "", "病假" });

            DataTable sheet = new Salary.Salary().QueryPayUser(new Hashtable { { "@ShowDate", "1" }, { "@AccountID", "2" }, { "@CAID", "9" } });

            Assert.Equal(new[] { "姓名", "发放月份", "工资月份", "养老保险", "养老保险备注", "基本工资", "发放形式", "发放标志", "备注" },
                sheet.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { "张三", "2026年3月", "2026年02月", -330.5m, "补缴", 6000m, "按银行卡发", "正常", "" }, sheet.Rows[0].ItemArray);
            Assert.Equal(new object[] { "张三", "2026年3月", "2026年02月", DBNull.Value, "", 4000m, "按现金发", "不发", "病假" }, sheet.Rows[1].ItemArray);
            Assert.Equal(new object[] { "合计", -330.5m, 10000m }, new[] { "姓名", "养老保险", "基本工资" }.Select(c => sheet.Rows[2][c]).ToArray());
            Assert.StartsWith("工资导出3人", (string)Sent("System_OperationLog")["Summary"]);
        }

        [Fact]
        public void SalaryOfALeaverFindsItsTaxItemAndThisAndLastMonthsTax()
        {
            Params(new[] { "10402025", "1", "1" }, new[] { "10402025", "2", "离职个税" });
            StandInDb.Load("HR_Salary", "ID,UserID,PersonMoney", new object[] { 12L, 1002L, 350m }, new object[] { 11L, 1002L, 120m });
            StandInDb.Load("HR_Salary_FireAdd", "CAID", new object[] { 15L });
            StandInDb.Load("HR_SalaryPayRelation", "UserID,PayMonth", new object[] { 1002L, "202603" });
            Salary.Salary salary = new Salary.Salary();
            long caid;

            Assert.True(Salary.Salary.IsFireSalary);
            Assert.Equal("350§120", salary.GetUserFireSalaryMoney(new Hashtable { { "@UserID", "1002" }, { "@CAID", "9" } }));
            Assert.Equal("离职个税", Sent("union")["SalaryName"]);
            Assert.Equal(350m, salary.GetFireSalaryMoney(new Hashtable { { "@UserID", "1002" }, { "@CAID", "9" } }));
            Assert.Equal(100, salary.SalaryFire(new Hashtable { { "@FireDate", "2026-03-20" } }, out caid).Code);
            Assert.Equal(15L, caid);
            Assert.Equal(UserID, Sent("HR_Salary_FireAdd")["UserID"]);
            Assert.True(salary.IsExistsFireSalary(1002, new DateTime(2026, 3, 20)));
            Assert.False(salary.IsExistsFireSalary(1002, new DateTime(2026, 4, 2)));
        }

        [Fact]
        public void SalarySelectionDatesItsPayeesAndConditions()
        {
            Salary.Salary salary = new Salary.Salary();

            salary.getSalaryPers("2026", "1");
            salary.find("3", "0", "张", "1,2", "1", "1", "0", "2026", "3", "2", "2026", "2", null, "", "1");

            string pers = StandInDb.Commands[0].Text;
            Assert.Contains("a.WorkDate < '2026-01-01'", pers);
            Assert.Contains("datediff(month,a.Children,'2025-12-01')<=0", pers);
            RecordedCommand find = StandInDb.Commands[1];
            Assert.Equal("张", find["FindUserName"]);
            foreach (string part in new[] { "a.WorkDate < '2026-03-01'", "d.SYear = 2026 and d.SMonth = 3   And d.PayCounts = 2 ", "like '%|3|%'",
                "and (isnull(d.PayType,1) = 1 and isnull(b.bankcode,'')<>'')", "and b.IsDifficulty in (1,2)", "and isnull(d.IsPay,1) in (1)",
                "AND A.salaryMonth = '202603'", "And A.PayCounts IN( 2 )", "AND A.payMonth = '202602'", "left join HR_SalaryAccountSet d on b.salaryaccountset =d.id" })
                Assert.Contains(part, find.Text);
            Assert.DoesNotContain("b.WorkType =", find.Text);
        }

        [Fact]
        public void SalaryPayRecordsBecomeOneRowPerUserAndDepartmentWithTheLatestAccount()
        {
            Params(new[] { "10402004", "1", "1" });
            string columns = "PayID,CAID,UserID,DepartmentID,UserName,WorkDate,UserCode,BeginWorkDate,Children,PostTitle,DepartmentName,AncestorName,PostName,BusinessName,"
                + "UserTypeName,WorkTypeName,PostTypeName,SYear,SMonth,SalaryMonth,PayType,IsPay,BankCode,SalaryAccountSet,PayCounts,PayMonth,Remark";
            Func<long, long, long, long, string, object[]> pay = (payId, account, user, department, name) =>
                new object[] { payId, account, user, department, name, new DateTime(2020, 5, 6) }.Concat(new object[21]).ToArray();
            StandInDb.Load("HR_SalaryPayRelation", columns, pay(7, 8, 1001, 10, "张三"), pay(7, 9, 1001, 10, "张三"), pay(8, 9, 1001, 11, "张三"), pay(9, 8, 1002, 10, "李四"));
            Salary.Salary salary = new Salary.Salary();
            long caid;

            DataTable users = salary.GetUser(salary.QuerySalary(" AND D.CAID IN(8,9)"), out caid);

            Assert.Equal(9L, caid);
            Assert.Equal(new[] { "7|1001|10|2020-05-06", "8|1001|11|2020-05-06", "9|1002|10|2020-05-06" },
                users.Rows.Cast<DataRow>().Select(r => r["PayID"] + "|" + r["UserID"] + "|" + r["DepartmentID"] + "|" + r["WorkDate"]));
            string sql = Sent("HR_SalaryPayRelation").Text;
            Assert.Contains("UB.UserID=1001 And UB.BusinessID=D.BusinessID", sql);
            Assert.Contains("where 1=1 And A.PersonMoney!=0  \n AND D.CAID IN(8,9)", sql);
        }

        [Fact]
        public void SalaryChecksTurnTheProcedureAnswerIntoTheCode()
        {
            StandInDb.Load("HR_Salary_CheckSalary", "Result", new object[] { -2 });
            StandInDb.Load("HR_Salary_CheckSalaryWarning", "Code,Summary", new object[] { -5, "张三超出预警" });
            Salary.Salary salary = new Salary.Salary();

            Assert.Equal(-2, salary.CheckSalary(new Hashtable { { "@CAID", "9" } }).Code);
            ReturnCode warning = salary.CheckSalaryWarning(new Hashtable { { "@CAID", "9" } });
            Assert.Equal(-5, warning.Code);
            Assert.Equal("张三超出预警", warning.Summary);
            StandInDb.Fail("HR_Salary_CheckSalaryWarning");
            Assert.Equal(-100, salary.CheckSalaryWarning(new Hashtable()).Code);
        }

        [Fact]
        public void SalaryImportOfSyCountsItsUsersAndThoseNotSent()
        {
            StandInDb.Load("HR_SalaryTotalTempForSY", "NotExists,Nomal,Repeat,ExcelRepeat", new object[] { 1, 5, 2, 0 });
            StandInDb.Load("System_Users", "NotSend", new object[] { 3 });
            Salary.Salary salary = new Salary.Salary();

            Assert.Equal("2&5&1&0&3&", salary.QuerySalarySY("202603", "10"));
            RecordedCommand notSent = Sent("NotSend");
            Assert.Equal("202603", notSent["PayMonth"]);
            Assert.Equal("10", notSent["DepartmentID"]);

            StandInDb.Reset();
            Assert.Equal("0&0&0&0&0&", salary.QuerySalarySY("202603", "10"));
            Assert.Equal(100, salary.UpdateRepeatUser("1003", "5"));
            Assert.Equal("1003", StandInDb.Commands.Last()["UserID"]);
        }

        [Fact]
        public void SalaryPersonalPasswordIsSavedForTheSignedInUser()
        {
            StandInDb.Load("System_UserSetting", "UserID,SettingName,SettingValue", new object[] { "1001", "SalaryPersonPass", "abc" }, new object[] { "1002", "SalaryPersonPass", "xyz" });
            Salary.Salary salary = new Salary.Salary();

            Assert.Equal(100, salary.SavePass("n3w").Code);
            Assert.Equal("abc", Assert.Single(salary.QueryPersonPass().Rows.Cast<DataRow>())["SettingValue"]);
            RecordedCommand save = StandInDb.Commands[0];
            Assert.Equal(new object[] { "1001", "n3w" }, new[] { "UserID", "NewPass" }.Select(n => save[n]).ToArray());
        }

        [Fact]
        public void AnnualBonusSavesEachResultRowAndStopsAtAWrongOne()
        {
            StandInDb.Load("HR_Salary_AnnualBonus_Update", "Code,Summary", new object[] { 100, "保存成功" });
            AnnualBonus bonus = new AnnualBonus();

            ReturnCode saved = bonus.Save("[{\"ID\":5,\"AnnualSalary\":\"120000\",\"RaiseAward\":\"3000\"},{\"ID\":6,\"Remark\":\"调岗\"}]");
            ReturnCode wrong = bonus.Save("[{\"ID\":0}]");
            StandInDb.Load("HR_Salary_AnnualBonus_Update", "Code,Summary", new object[] { -1, "已关账" });
            ReturnCode closed = bonus.Save("[{\"ID\":7},{\"ID\":8}]");

            Assert.Equal(100, saved.Code);
            RecordedCommand[] updates = StandInDb.Commands.Where(c => c.Text == "HR_Salary_AnnualBonus_Update").ToArray();
            Assert.Equal(new object[] { 5L, 6L, 7L }, updates.Select(c => c["ID"]).ToArray());
            Assert.Equal(new object[] { "120000", "3000", DBNull.Value, UserID }, new[] { "AnnualSalary", "RaiseAward", "Remark", "UserID" }.Select(n => updates[0][n]).ToArray());
            Assert.Equal("调岗", updates[1]["Remark"]);
            Assert.Equal(-99, wrong.Code);
            Assert.Equal("主表ID0不正确!", wrong.Summary);
            Assert.Equal(-99, closed.Code);
            Assert.StartsWith("年终奖设置结果保存失败!\n错误信息：已关账", closed.Summary);
            Assert.Equal(4, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog")));
        }

        [Fact]
        public void AnnualBonusRelationDepartmentIsAddedWithItsNewIDAndUpdatedByField()
        {
            StandInDb.Load("HR_Salary_AnnualBonus_RelationDepartment", "ID", new object[] { 31L });
            AnnualBonus bonus = new AnnualBonus();
            long id;

            bonus.RelatuonDepAdd(new Hashtable { { "ABID", "5" } }, out id);
            bonus.RelatuonDepUpdate(new Hashtable { { "Money", "" } }, 31);

            Assert.Equal(31L, id);
            Assert.Equal("Insert Into HR_Salary_AnnualBonus_RelationDepartment\n([ABID]\n)Values(\n'5')\nSelect SCOPE_IDENTITY() AS ID \n", StandInDb.Commands[0].Text);
            Assert.EndsWith("set \n\n [Money]=Null \n Where ID=31", StandInDb.Commands[1].Text);
        }

        [Fact]
        public void SalaryMonthAdditionalUpdatesTheDaysAndEachItemOfAUsersMonth()
        {
            ReturnCode rc = new SalaryMonthAdditional().Update("1002", "2026-03-01",
                new Hashtable { { "WorkDay", "21.75" }, { "RealDay", "20" }, { "Remark", "调休" }, { "3", "250.5" } });

            Assert.Equal(100, rc.Code);
            RecordedCommand days = StandInDb.Commands[0], money = StandInDb.Commands[1];
            Assert.Contains("Set WorkDay=21.75,RealDay=20 ,Remark=@Remark  Where UserID=1002 And SalaryMonth=@SalaryMonth", days.Text);
            Assert.Equal(new object[] { "2026-03-01", "调休" }, new[] { "SalaryMonth", "Remark" }.Select(n => days[n]).ToArray());
            Assert.Contains("Select 1002,3,IsNull(A.NewMoney,0),250.5,1001,1001,GETDATE()", money.Text);
            Assert.Contains("Set [Money]=250.5             ,WorkDay=21.75,RealDay=20  Where UserID=1002 And SalaryMonth=@SalaryMonth and AdditionalSetID=3", money.Text);
            Assert.Contains("Select 1002,@SalaryMonth,DATEADD(MONTH, -1,@SalaryMonth),21.75,20,3,250.5,", money.Text);
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void SalaryMonthAdditionalPagesTheMonthOrFallsBackToTheUsers()
        {
            StandInDb.Load("HR_SalaryMonthAdditional", "UserID");
            StandInDb.LoadNext("HR_SalaryMonthAdditional", "Total", new object[] { 0 });
            StandInDb.Load("System_Users", "UserID,UserName", new object[] { 1001L, "张三" }, new object[] { 1002L, "李四" });
            StandInDb.LoadNext("System_Users", "Total", new object[] { 42 });
            int total;

            DataTable page = new SalaryMonthAdditional().Query(" AND A.SalaryMonth='2026-03'", " AND C.IsDifficulty IN(1,2)", "2026-03-01", 20, 1, null, out total);

            Assert.Equal(42, total);
            Assert.Equal(new object[] { "张三", "李四" }, page.Rows.Cast<DataRow>().Select(r => r["UserName"]).ToArray());
            string users = StandInDb.Commands[1].Text;
            Assert.Contains("'2026-03' as SalaryMonth", users);
            Assert.Contains("where mail.rowIndex between 21 and  40", users);
            Assert.Contains("where 1=1  AND C.IsDifficulty IN(1,2)", users);
        }

        [Fact]
        public void SalaryOverallCostPagesTheDepartmentCostsAndKeepsOneLatestPerKind()
        {
            StandInDb.Load("HR_SalaryTotalOverallCost", "ID,DepartmentID", new object[] { 3L, 10L });
            StandInDb.LoadNext("HR_SalaryTotalOverallCost", "totalCount", new object[] { 7 });
            SalaryOverallCost cost = new SalaryOverallCost();
            int total;

            DataTable page = cost.Query(" AND A.DepartmentID=10", 5, 1, null, out total);
            ReturnCode saved = cost.SaveDep(new Hashtable { { "ID", "0" }, { "DepartmentID", "10,11" }, { "IsAnnualBonus", "1" }, { "Money", "5000" } });

            Assert.Equal(7, total);
            Assert.Equal(3L, Assert.Single(page.Rows.Cast<DataRow>())["ID"]);
            Assert.Contains("where mail.rowIndex between 6 and  10", StandInDb.Commands[0].Text);
            Assert.Equal(100, saved.Code);
            string sql = StandInDb.Commands[1].Text;
            Assert.Contains("Insert Into HR_SalaryTotalOverallCost(CreateTime,CreateUserID,DepartmentID,IsAnnualBonus,IsMax,Money,UpdateTime,UpdateUserId)", sql);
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

            DataRow row = Assert.Single(bank.discover("2", "2026", "3", "2").Rows.Cast<DataRow>());
            Params(new[] { "10402010", "1", "0" });
            PayCountsFromParams();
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
            StandInDb.Load("HR_WorkCheck_CheckDepartmentAudit", "AncestorName", new object[] { "总部/人事部" }, new object[] { "总部/财务部" });
            StandInDb.Load("HR_CompanyAccount", "MaxPayCounts,SYear,SMonth", new object[] { 3, "2026", "3" });
            CompanyAccount account = new CompanyAccount();

            ReturnCode audit = account.CheckWorkCheckDepartmentAudit(new Hashtable { { "@SYear", "2026" } });
            StandInDb.Load("HR_WorkCheck_CheckDepartmentAudit", "Code,AncestorName", new object[] { 88, "总部/人事部" });
            ReturnCode notRequired = account.CheckWorkCheckDepartmentAudit(new Hashtable());

            Assert.Equal(-100, audit.Code);
            Assert.Equal("\"总部/人事部\"等部门存在未经审核的考勤数据！\n请先审核后再进行本操作！", audit.Summary);
            Assert.Equal(UserID, StandInDb.Commands[0]["UserID"]);
            Assert.Equal(88, notRequired.Code);
            Assert.Equal(3, account.MaxPayCounts("2026", "3"));
            Assert.Equal(0, account.MaxPayCounts("2026", "4"));
            account.findByYearAndMonth(2025, 11, 2026, 2);
            Assert.Contains("where 1=1  and syear*100+smonth>=202511 and syear*100+smonth<=202602", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void SalaryWarningSavesRangesListsAndClearsPerDepartment()
        {
            ReturnCode rc = new SalaryWarning().Save("S1", "SID=0&DepartmentID=10&BusinessID=2&WarningType=0&Val=3000-8000"
                + "ζSID=7&DepartmentID=11&BusinessID=2&WarningType=1&Val=100,abc,200.5ζSID=8&DepartmentID=12&BusinessID=0&WarningType=0&Val= ");
            StandInDb.Load("System_Department", "C", new object[] { 2 });
            ReturnCode added = new SalaryWarning().Add("10,12");

            Assert.Equal(100, rc.Code);
            RecordedCommand save = Sent("HR_SalaryWarningSettingList(SID,[Money])");
            Assert.Equal(new object[] { UserID, "S1" }, new[] { "UserID", "SalaryID" }.Select(n => save[n]).ToArray());
            foreach (string part in new[] { "Insert @Set(SID,DepartmentID,BusinessID,WarningType,MinMoney,MaxMoney)\nSelect 0,10,2,0,3000,8000",
                "Insert Into @Set(SID,DepartmentID,BusinessID,WarningType)\nSelect 7,11,2,1", "Select A.ID,100 From @Set A Where A.DepartmentID=11 And A.BusinessID=2",
                "Select A.ID,200.5 From @Set A Where A.DepartmentID=11 And A.BusinessID=2", "Insert Into @Del(SID) Select 8" })
                Assert.Contains(part, save.Text);
            Assert.DoesNotContain("abc", save.Text);
            Assert.Equal("成功设置2个部门", added.Summary);
            Assert.Contains("Where D.DepartmentID IN('10','12')", Sent("Insert Into @Table(DepartmentID)").Text);
        }

        [Fact]
        public void SalaryVoucherLogsEachVoucherItDeletesAndAddsByAccount()
        {
            StandInDb.Load("BCRM_Salary_Voucher_JD", "ID,CAID,DepartmentID,DepartmentName", new object[] { 5L, 9L, 10L, "人事部" }, new object[] { 6L, 9L, 11L, "财务部" });
            SalaryVoucher voucher = new SalaryVoucher();

            Assert.Equal(100, voucher.Detele("5,6").Code);
            Assert.Equal(100, voucher.Add("9,10").Code);

            Assert.Equal(new object[] { "删除金蝶工资凭证,ID:5,CAID:9,部门ID:10,部门名称:人事部", "删除金蝶工资凭证,ID:6,CAID:9,部门ID:11,部门名称:财务部" },
                StandInDb.Commands.Where(c => c.Text.Contains("System_OperationLog")).Select(c => c["Summary"]).ToArray());
            Assert.Equal(" Delete FROM BCRM_Salary_VoucherDetail_JD WHERE SalaryVoucherID IN(5,6) Delete FROM BCRM_Salary_Voucher_JD WHERE ID IN(5,6)", StandInDb.Commands[3].Text);
            Assert.Equal(new object[] { "9,10", UserID }, new[] { "CAIDS", "UserID" }.Select(n => Sent("HR_SalaryVoucher_Add")[n]).ToArray());
        }

        [Fact]
        public void SalaryVoucherForU8RecordsEachSendingAndDeletingWithItsResult()
        {
            StandInDb.Load("BCRM_Salary_Voucher_U8", "ID,CAID", new object[] { 3L, 9L });
            SalaryVoucherForU8 voucher = new SalaryVoucherForU8();

            Assert.Equal(100, voucher.AddForU8("9").Code);
            Assert.Equal(100, voucher.DeteleForU8("9").Code);
            StandInDb.Fail("HR_SalaryVoucherForU8_Add");
            Assert.Equal(-100, voucher.AddForU8("10").Code);

            RecordedCommand[] history = StandInDb.Commands.Where(c => c.Text.Contains("Sales_Charge_VoucherForU8History")).ToArray();
            Assert.Equal(new[] { "9|100|执行成功", "9|100|执行成功", "10|-100|stand-in told to fail HR_SalaryVoucherForU8_Add" },
                history.Select(c => c["VoucherID"] + "|" + c["ResultCode"] + "|" + c["ResultSum"]));
            Assert.Contains("values(@VoucherID,1,@ResultCode,@ResultSum,1001)", history[0].Text);
            Assert.Contains("values(@VoucherID,0,@ResultCode,@ResultSum,1001)", history[1].Text);
            Assert.Equal("删除工资凭证,ID:3,CAID:9", Sent("System_OperationLog")["Summary"]);
            Assert.Contains("Delete FROM BCRM_Salary_Voucher_U8 WHERE CAID IN(9)", Sent("Delete FROM BCRM_Salary_Voucher_U8").Text);
        }
    }
}
