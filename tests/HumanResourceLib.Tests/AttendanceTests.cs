/*
 * Exercises the attendance classes of HumanResourceLib.Assess.WorkCheck by driving them against
 * StandInDb and checking what they send and return. A test may queue result rows with
 * StandInDb.Load and set system parameter rows with Params, then call the class under test. It
 * then checks the SQL text, parameter values and command types recorded in StandInDb.Commands,
 * along with the ReturnCode or DataTable the call returns. Many assertions index Commands by
 * position, so the number and order of commands a method sends are part of the contract, and
 * StandInDb.Reset between steps drops both earlier commands and loaded rows. The signed-in
 * operator shows up as 1001 throughout.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using COSystemLib.Base;
using HumanResourceLib.Assess.WorkCheck;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// Attendance (work check): records, audits, leave, annual leave, business trips, phones and the attendance machines.
    /// </summary>
    public class AttendanceTests : Page
    {
        /// <summary>
        /// Returns the parameter values in the order the command holds them and drops their names,
        /// so an expected array must follow the order in which the method under test added its
        /// parameters.
        /// </summary>
        private static object[] Values(RecordedCommand command)
        {
            return command.Parameters.Select(p => p.Value).ToArray();
        }

        /// <summary>
        /// Counts non-overlapping occurrences from how much shorter the text gets once every
        /// fragment is removed. For example, "abab" with "ab" drops from 4 characters to 0, and (4
        /// - 0) / 2 = 2.
        /// </summary>
        private static int Count(string text, string fragment)
        {
            return (text.Length - text.Replace(fragment, "").Length) / fragment.Length;
        }

        /// <summary>
        /// Save takes one string that holds both per-day check rows and per-month remark rows, and
        /// writes them in a single batch followed by a second command that recounts the month's
        /// full days.
        /// </summary>
        [Fact]
        public void SavingChecksWritesEachTypeOfTheDayOneRemarkPerMonthAndTheFullDays()
        {
            // Rows are split on ζ and fields on &. Within a field, ◎ separates values that pair up
            // by position: WorkCheckID 3◎5 with Number 1◎0。5 and Reason ◎感冒 give type 3 with
            // number 1 and an empty reason, and type 5 with number 0.5 and reason 感冒. The second
            // and third rows carry Remark and CheckMonth, so they are month rows, and both fall in
            // March.
            string rows = "UserID=2001&DepartmentID=10&WorkCheckID=3◎5&Number=1◎0。5&Reason=◎感冒&TaskID=0◎77&RecordID=0&Date=2026-03-02&ChangeID=&AssistID="
                + "ζUserID=2001&DepartmentID=10&Remark=病假半天&WorkDay=21.5&RealDay=20&CheckMonth=2026-03-01&ChangeID=&AssistID="
                + "ζUserID=2001&DepartmentID=10&Remark=重复&WorkDay=1&CheckMonth=2026-03-15&ChangeID=&AssistID=";

            ReturnCode rc = new WorkCheck().Save(rows);

            Assert.Equal(100, rc.Code);
            string sql = StandInDb.Commands[0].Text;
            // The first check of the day: user 2001, type '3', number '1', empty reason, the date,
            // task '0' and department '10'. The 。 in the input has become a decimal point in the
            // second check's '0.5'.
            Assert.Contains("Select 2001,'3','1','','2026-03-02','0','10','0','0'\n", sql);
            Assert.Contains("Select 2001,'5','0.5','感冒','2026-03-02','77','10','0','0'\n", sql);
            // Both March remark rows go through a single #Info insert, and the values that follow
            // come from the first one.
            Assert.Equal(1, Count(sql, "Insert Into #Info("));
            // CheckMonth 2026-03-01 becomes '202603', followed by WorkDay 21.5 and RealDay 20 from
            // the first remark row, then its remark text and department.
            Assert.Contains("\tSelect 2001,'202603',21.5,20,0,0,0,0,0,0,'0','0','病假半天','10',0, 0\n", sql);
            // Rows move from the temporary table into the check table with the operator 1001
            // inserted as a literal between CheckDate and TaskID.
            Assert.Contains("Select UserID,WorkCheckType,Number,Reason,CheckDate,1001,TaskID,RecordID,DepartmentID,IsEdited ,ChangeID,AssistID", sql);
            // After saving, annual-leave use is recomputed for the users just saved, as the
            // operator.
            Assert.Contains("exec HR_WorkCheck_Year_Use @Users='2001',@UserID=1001 ", sql);
            // The second command recounts full days for the saved month, keyed by the closing
            // month '202603'. The user is passed as a parameter rather than written into the text.
            RecordedCommand full = StandInDb.Commands[1];
            Assert.Contains("B.CloseMonth = '202603'", full.Text);
            Assert.Contains("WHERE UserID=@UserID AND CheckMonth='202603'", full.Text);
            Assert.Equal("2001", full["UserID"]);
        }

        /// <summary>
        /// The month total puts one row per employee with one D column per day of the closing
        /// period. Each cell joins that day's marks and flags days before joining and after
        /// leaving.
        /// </summary>
        [Fact]
        public void TheMonthTotalMarksEachDayOfThePeriodWithItsChecksAndTheJoinAndLeaveDates()
        {
            // The closing period 202603 runs from 2026-02-26 to 2026-03-25, so D1 is 02-26 and D28
            // is 03-25.
            StandInDb.Load("HR_MonthClosing", "CloseMonth,BeginDate,EndDate", new object[] { 202603, new DateTime(2026, 2, 26), new DateTime(2026, 3, 25) });
            // One employee with a join date of 2026-03-01 and a leave date of 2026-03-10, both
            // carried by the row's fourth and fifth values.
            StandInDb.Load("HR_WorkCheck_TotalReoport", "UserID,UserName,DepartmentID,WorkDate,Children,IsDifficulty",
                new object[] { 1001L, "张三", 10L, "2026-03-01", "2026-03-10", 3 });
            // Marks fall on 02-27, twice on 03-02, and on 03-12, which is after the leave date.
            StandInDb.Load("HR_WorkCheck", "UserID,CheckDate,Mark", new object[] { 1001L, "2026-02-27", "√" },
                new object[] { 1001L, "2026-03-02", "√" }, new object[] { 1001L, "2026-03-02", "迟" }, new object[] { 1001L, "2026-03-12", "√" });

            DataTable total = new WorkCheck().QueryWorkCheckTotal(new Hashtable { { "@YearAndMonth", "2026-03" } });

            // February 2026 has 28 days, so D4 is 03-01, the join day itself, and it is left
            // blank. D5 is 03-02, where its two marks are joined by a comma.
            DataRow day = total.Rows.Cast<DataRow>().Single();
            // D1 is 02-26 (the period's first day): before joining on 03-01; the leave date is 03-10.
            Assert.Equal(new[] { "入", "√(入)", "入", " ", "√,迟" }, Enumerable.Range(1, 5).Select(i => day["D" + i]));
            // D13 is 03-10, the leave day, and stays blank. D14 (03-11) is flagged 离, and D15
            // (03-12) keeps its √ with the leave flag in brackets.
            Assert.Equal(new[] { " ", "离", "√(离)" }, Enumerable.Range(13, 3).Select(i => day["D" + i]));
            // D31 reaches past both the period's end and the leave date, yet it is still flagged
            // as after leaving.
            Assert.Equal("离", day["D31"]);
            // Checks are read only for the users the total report returned, written as a literal
            // IN list.
            Assert.Contains("Where A.UserID IN(1001)", Sent("From HR_WorkCheck A").Text);
            // The check query takes the period bounds as DateTime values read from the closing
            // row, not the requested month text.
            Assert.Equal(new object[] { new DateTime(2026, 2, 26), new DateTime(2026, 3, 25) }, Values(Sent("From HR_WorkCheck A")));
            // The total report receives the requested month as given and the operator as the
            // string "1001".
            Assert.Equal(new object[] { "2026-03", "1001" }, Values(Sent("HR_WorkCheck_TotalReoport")));
        }

        /// <summary>
        /// LoadClass passes through whatever the class procedure returns. AddCheckAudit opens an
        /// audit row for the month of a date, and CheckUsers lists users with or without child
        /// departments.
        /// </summary>
        [Fact]
        public void SubmittingChecksForAuditNeedsChecksInTheMonth()
        {
            Hashtable month = new Hashtable { { "@TrialMonth", "2026-03" }, { "@DepartmentID", "10" } };
            WorkCheck check = new WorkCheck();

            // Nothing is loaded yet, so the procedure returns no row and LoadClass answers -100
            // with its own message.
            ReturnCode empty = check.LoadClass(month);
            StandInDb.Load("HR_WorkCheck_LoadClass", "Count", new object[] { 8 });
            // A single Count column of 8 comes back as Code 8 and the Summary "8".
            ReturnCode loaded = check.LoadClass(month);
            StandInDb.Load("HR_WorkCheck_LoadClass", "Code,Summary", new object[] { -3, "本月已审核" });
            // A Code, Summary row is returned unchanged, so a refusal from the procedure reaches
            // the caller as it is.
            ReturnCode refused = check.LoadClass(month);
            check.AddCheckAudit("10", new DateTime(2026, 3, 15));
            check.CheckUsers("10", "2026-03");
            check.CheckUsers("10", "2026-03", "0");

            Assert.Equal(-100, empty.Code);
            Assert.Equal("当前部门范围内没有考勤数据可以提交审批！", empty.Summary);
            Assert.Equal(8, loaded.Code);
            Assert.Equal("8", loaded.Summary);
            Assert.Equal(-3, refused.Code);
            Assert.Equal("本月已审核", refused.Summary);
            RecordedCommand audit = Sent("Insert Into HR_WorkCheckAudit");
            // The date 2026-03-15 is reduced to the month '202603'. The insert with AuditStatus 0
            // follows an existence check on that month, so the audit row is only added when none
            // is there yet.
            Assert.Contains("CurrAuditMonth='202603') \nInsert Into HR_WorkCheckAudit  (DepartmentID,CurrAuditMonth,AuditStatus) values(@DepartmentID,'202603',0)", audit.Text);
            string[] users = StandInDb.Commands.Where(c => c.Text.Contains("#UserTemp")).Select(c => c.Text).ToArray();
            Assert.Contains("set @TrialMonth = '2026-03'", users[0]);
            // Without a third argument, each of the four department conditions covers department
            // 10 and all its children.
            Assert.Equal(4, Count(users[0], "A.DepartmentID in (Select DepartmentID From dbo.FN_System_Department_ChildrenAll(10))"));
            // With "0" as the third argument, the four conditions cover department 10 alone.
            Assert.Equal(4, Count(users[1], "A.DepartmentID in (10)"));
        }

        /// <summary>
        /// Deleting a leaver's checks from the leave date onward writes a log entry and recomputes
        /// the closing period that contains that date.
        /// </summary>
        [Fact]
        public void ALeaversLaterChecksAreLoggedDeletedAndHisClosingPeriodRecounted()
        {
            // A system parameter row, given as parameter type, value number and value.
            Params(new[] { "1040051412", "1", "1" });

            Assert.Equal(100, new WorkCheck().DelWorkCheck("2026-03-28", "2001").Code);

            RecordedCommand cleared = StandInDb.Commands.Last();
            Assert.StartsWith("INSERT INTO HR_WorkCheckLog(", cleared.Text);
            // the closing period holding the leave date (03-26..04-25 holds 03-28) gives the month, not the calendar month
            Assert.Contains("FROM dbo.HR_MonthClosing WITH(NOLOCK) \n WHERE BeginDate<=@ForceDate AND EndDate>=@ForceDate \n IF (@CloseMonth Is NULL)", cleared.Text);
            Assert.Contains("exec HR_WorkCheck_Express @LoadEnd=@ForceDate,@UserID=@UUserID", cleared.Text);
            // The parameters are the user as given, the operator as a number, and the leave date
            // as given.
            Assert.Equal(new object[] { "2001", 1001L, "2026-03-28" }, Values(cleared));
        }

        /// <summary>
        /// The day-by-day application counts build one block of SQL per calendar day. The other
        /// calls check how their arguments reach procedure parameters.
        /// </summary>
        [Fact]
        public void ApplicationsAreCountedDayByDayOverThePeriod()
        {
            WorkCheck check = new WorkCheck();

            // Three days, from 03-01 to 03-03, each produce their own block.
            check.GetBPMTodayRunCount("2001", " AND A.TaskTypeID=2", "2026-03-01", "2026-03-03");
            check.GetTodayResultCount("2001", "", "2026-03-05", "2026-03-05");
            check.ProcessExpress(new Hashtable { { "LoadBegin", "2026-03-01" }, { "LoadEnd", "2026-03-31" } });
            check.QueryRunningBPM(new Hashtable { { "@Month", "2026-03" } });
            check.DelChange(33);

            string run = StandInDb.Commands[0].Text;
            Assert.StartsWith("Select CurrDate,sum(Count) Count From (select Convert(varchar(10),B.BeginDate,120) CurrDate", run);
            // Each day adds two Datediff conditions, so 3 days give 6. Each day also adds one
            // negated count, which gives the 3 below.
            Assert.Equal(6, Count(run, "And Datediff(d,B.BeginDate,'"));
            Assert.Equal(3, Count(run, "count(*)*-1 Count"));
            // The end date is written through DateTime.ToString, so its form follows the current
            // culture and the expectation builds it the same way.
            Assert.Contains(new DateTime(2026, 3, 3).ToString(), run);
            // The extra filter is appended as raw text just before the grouping.
            Assert.EndsWith(" AND A.TaskTypeID=2 Group by B.BeginDate \n) T group by CurrDate", run);
            Assert.Equal("2001", StandInDb.Commands[0]["UserID"]);
            // A one-day range yields a single Datediff block, with no Union between blocks.
            Assert.Equal(1, Count(StandInDb.Commands[1].Text, "Datediff(d,A.CheckDate,'"));
            Assert.DoesNotContain("Union", StandInDb.Commands[1].Text);
            Assert.Equal(new object[] { "2026-03-01", "2026-03-31", 1001L }, Values(Sent("HR_WorkCheck_Express")));
            Assert.Equal(new object[] { "2026-03", 1001L }, Values(Sent("HR_WorkCheckRuningBPMQuery")));
            // The change ID reaches the procedure as a long, followed by the operator.
            Assert.Equal(new object[] { 33L, 1001L }, Values(Sent("HR_WorkCheckDelChange")));
        }

        /// <summary>
        /// An audit counts as finished only once its workflow state is no longer running. It can
        /// only be withdrawn while no business record exists for it.
        /// </summary>
        [Fact]
        public void CheckAuditsAreFinishedOnceTheWorkflowStopsRunning()
        {
            // Its value is the name of the workflow database that the audit queries join, as the
            // second recorded command shows.
            Params(new[] { "100801", "2", "BPM2026" });
            StandInDb.Load("HR_WorkCheckAudit", "State", new object[] { "Running  " });
            WorkCheckAudit audit = new WorkCheckAudit();

            // The state is "Running" with trailing spaces, and IsFinish still treats it as running
            // and answers "-100".
            string running = audit.IsFinish("5");
            ReturnCode allowed = audit.CheckDel("5");
            StandInDb.Load("WF_Business", "BusinessCode", new object[] { "1010" });
            // Once a business code exists for the audit, withdrawal is refused with -100 and a
            // message.
            ReturnCode refused = audit.CheckDel("5");
            StandInDb.Load("HR_WorkCheckAudit", "State", new object[] { "Approved" });
            string approved = audit.IsFinish("5");
            audit.QueryLastCheck(new DateTime(2026, 12, 5), "10,11");
            audit.Audit(new Hashtable { { "@AuditID", "5" }, { "@AuditStatus", "6" } });

            Assert.Equal("-100", running);
            Assert.Equal("100", approved);
            Assert.Contains("LEFT JOIN BPM2026..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID", StandInDb.Commands[1].Text);
            Assert.Equal(100, allowed.Code);
            Assert.Equal(-100, refused.Code);
            Assert.Equal("该部门已经报审或者审核已通过，不能撤销！", refused.Summary);
            // December 2026 runs from 12-01 up to, but not including, 2027-01-01, so the range
            // crosses into the next year. The department list is written as a literal IN list.
            Assert.Contains("Where U.DepartmentID IN(10,11) \n And A.CheckDate>='2026-12-01' And A.CheckDate<'2027-01-01'", Sent("Select Top 1 A.*,U1.UserName").Text);
            RecordedCommand submit = Sent("HR_WorkCheck_Audit");
            // The audit procedure receives the ID, the status and the operator, all as strings.
            Assert.Equal(new object[] { "5", "6", "1001" }, new[] { submit["AuditID"], submit["AuditStatus"], submit["UserID"] });
        }

        /// <summary>
        /// New check types take the highest existing ID plus one, and each addition rebuilds the
        /// salary template.
        /// </summary>
        [Fact]
        public void CheckTypesTakeTheNextNumberAndRebuildTheSalaryTemplate()
        {
            // With MaxID 12, the next type gets 13.
            StandInDb.Load("HR_WorkCheckType", "MaxID", new object[] { 12L });
            WorkCheckType type = new WorkCheckType();

            int added = type.add("年假", "#00ff00", "带薪", "1", "", "1");
            ReturnCode byTable = type.Add(new Hashtable { { "WorkCheckName", "调休]假" }, { "Units", "1" } });
            StandInDb.Load("HR_WorkCheckType", "F1", new object[] { "4" }, new object[] { "9" });
            // The rows with 4 and 9 come back, and CheckLeaveTypeIDList joins them into "4,9".
            string missing = type.CheckLeaveTypeIDList("3,4,9");

            Assert.Equal(1, added);
            RecordedCommand insert = Sent("INSERT INTO HR_WorkCheckType");
            Assert.Equal("INSERT INTO HR_WorkCheckType(workCheckId,workCheckName,TypeID,color,Units,summary) VALUES(@workCheckId,@workCheckName,@TypeID,@color,@Units,@summary)", insert.Text);
            Assert.Equal("13", insert["workCheckId"]);
            Assert.Equal(100, byTable.Code);
            string sql = Sent("Declare @WorkCheckID").Text;
            // Values from the Hashtable are written as N'' literals in column-name order, so a ]
            // in the name stays as it is inside the string.
            Assert.Contains("Insert Into HR_WorkCheckType([Units],[WorkCheckID],[WorkCheckName]) Values(N'1',@WorkCheckID,N'调休]假')", sql);
            // In the bracketed column name, the ] is doubled to ]], which keeps the SQL identifier
            // valid. The column is only added when no column of that name exists yet.
            Assert.Contains("b.name='调休]假') \nBegin alter table HR_SalaryTotalTemp add [调休]]假] Money default(0) END", sql);
            // Both the add and the Add call rebuild the salary template, so the procedure runs
            // twice.
            Assert.Equal(2, StandInDb.Commands.Count(c => c.Text.Contains("exec HR_Salary_CreateSalaryTemp")));
            Assert.Equal("4,9", missing);
            new WorkCheckType().update("年假", "#00ff00", "带薪", "1", "", "1", "5");
            // The update passes TypeID as a parameter, taken from the fourth argument.
            Assert.Equal("1", Sent("UPDATE HR_WorkCheckType")["TypeID"]);
        }

        /// <summary>
        /// The name check returns the Error text from its query as the refusal summary. An empty
        /// Error means the name is free.
        /// </summary>
        [Fact]
        public void CheckTypeNamesMayNotRepeatATypeOrASalaryItem()
        {
            StandInDb.Load("HR_WorkCheckType", "Error", new object[] { "考勤种类名称【事假】同名工资项已经存在！" });
            WorkCheckType type = new WorkCheckType();

            // A non-empty Error becomes Code -1 with that text as the Summary.
            ReturnCode taken = type.VaildCheckSetName(4, "事假", "S");
            bool markTaken = type.CheckMark(4, "S");
            StandInDb.Load("HR_WorkCheckType", "Error", new object[] { "" });
            ReturnCode free = type.VaildCheckSetName(4, "年假", "N");

            Assert.Equal(-1, taken.Code);
            Assert.Equal("考勤种类名称【事假】同名工资项已经存在！", taken.Summary);
            Assert.True(markTaken);
            Assert.Equal(100, free.Code);
            // The last command receives the name, the mark and the type ID as a long, in that
            // order.
            Assert.Equal(new object[] { "年假", "N", 4L }, Values(StandInDb.Commands.Last()));
        }

        /// <summary>
        /// Adding clerks skips users who are already clerks. Removing them logs the names of the
        /// removed clerks.
        /// </summary>
        [Fact]
        public void CheckClerksAreAddedOnceAndTheirRemovalIsLoggedByName()
        {
            // Both rows carry C = 2. The first feeds the count in the add summary, and the names
            // feed the removal log.
            StandInDb.Load("HR_WorkCheckUsers", "C,UserName", new object[] { 2, "李四" }, new object[] { 2, "王五" });
            WorkCheckUsers clerks = new WorkCheckUsers();

            // The space after the comma is dropped, so the IDs appear as IN(2001,2002).
            ReturnCode added = clerks.Add("2001, 2002");
            ReturnCode removed = clerks.Del("5,6");

            Assert.Equal("成功设置2个考勤员", added.Summary);
            Assert.Contains("Where D.UserID IN(2001,2002) \nAnd Not Exists", StandInDb.Commands[0].Text);
            // The operator 1001 is written as a literal for both the creator and the updater, with
            // the current time for both.
            Assert.Contains("Select UserID,1001,GetDate(),1001,GetDate() From @Table", StandInDb.Commands[0].Text);
            Assert.Equal(100, removed.Code);
            RecordedCommand delete = StandInDb.Commands.Last();
            // The parameter type code is part of the text just before the delete. The IDs are
            // written as a literal list.
            Assert.EndsWith("'10401512'Delete HR_WorkCheckUsers Where ID IN(5,6) ", delete.Text);
            // The log summary joins the loaded UserName values with commas after a fixed prefix.
            Assert.Equal("删除考勤员,姓名:李四,王五", delete["Summary"]);
        }

        /// <summary>
        /// IsCanEdited caches its answer per department. Edit refreshes the cache, and a department
        /// that has never been set up counts as editable when its second argument is true.
        /// </summary>
        [Fact]
        public void CheckDepartmentsAreEditableUnlessTheNearestSetUpDepartmentSaysNo()
        {
            StandInDb.Load("HR_WorkCheckDepartment", "C,CanEdited", new object[] { 2, 0 });
            WorkCheckDepartment department = new WorkCheckDepartment();

            ReturnCode added = department.Add("10,11");
            bool locked = department.IsCanEdited("10");
            StandInDb.Load("HR_WorkCheckDepartment", "C,CanEdited", new object[] { 2, 1 });
            // The loaded value changed to 1, but the answer from the earlier read of department 10
            // is still returned.
            bool cached = department.IsCanEdited("10");
            department.Edit(new Hashtable { { "CanEdited", "1" } }, 5, "改为可编辑", "10");
            // After Edit on department 10 the answer is read again and becomes true.
            bool refreshed = department.IsCanEdited("10");
            bool below = department.IsCanEdited("11"); // cached by Add; its state may come from the department just edited
            StandInDb.Reset();
            // With nothing loaded, the true argument makes the unset department 99 editable.
            bool unset = department.IsCanEdited("99", true);
            department.NoAduit("2026-03-15", "10,11", 20, 2);

            Assert.Equal("成功设置2个部门", added.Summary);
            Assert.False(locked);
            Assert.False(cached);
            Assert.True(refreshed);
            Assert.True(below);
            Assert.True(unset);
            string noAudit = StandInDb.Commands.Last().Text;
            // The audit date and the department list each appear twice in the NoAduit SQL.
            Assert.Equal(2, Count(noAudit, "L.AuditMonth = '2026-03-15'"));
            Assert.Equal(2, Count(noAudit, "and A.DepartmentID in (10,11)"));
            // Page 2 with 20 rows per page covers rows ((2-1)*20+1) to (2*20), which is rows 21 to
            // 40.
            Assert.EndsWith("RowIndex between ((2-1)*20+1) and (2*20)) ", noAudit);
        }

        /// <summary>
        /// Editing a department writes both the update and a log row with the summary. Deleting one
        /// writes a fixed log text before the row goes.
        /// </summary>
        [Fact]
        public void DepartmentEditsLogTheirSummary()
        {
            new WorkCheckDepartment().Edit(new Hashtable { { "UserID", "2001" } }, 5, "更换考勤员", "10");
            new WorkCheckDepartment().Del("5");

            RecordedCommand edit = Sent("Update HR_WorkCheckDepartment");
            // Each Hashtable entry becomes a [Column]=N'value' pair, and the row ID is written as
            // a literal.
            Assert.StartsWith("Update HR_WorkCheckDepartment Set [UserID]=N'2001' Where 1=1 AND ID=5 \n Insert Into HR_WorkCheckDepartment_Log", edit.Text);
            // The log gets the department and summary as parameters, in that order.
            Assert.Equal(new object[] { "10", "更换考勤员" }, Values(edit));
            Assert.Contains("Select DepartmentID,'删除考勤部门',1001,GETDATE()", Sent("Delete HR_WorkCheckDepartment").Text);
        }

        /// <summary>
        /// Special check formulas group their conditions by RowID, join them with AND in OrderID
        /// order, and store them as a CASE in the system parameter. The results and conditions are
        /// also saved row by row.
        /// </summary>
        [Fact]
        public void SpecialCheckFormulasBecomeACaseOverTheConditions()
        {
            // Two rules: RowID 1 has two conditions with result 迟到, and RowID 2 has one condition
            // with result 缺卡.
            string rules = "[{\"RowID\":1,\"Result\":\"迟到\",\"TypeID\":\"8\",\"Mark\":\"1\",\"OrderID\":1,\"ContentID\":\"\",\"ContentName\":\"3\"},"
                + "{\"RowID\":1,\"Result\":\"迟到\",\"TypeID\":\"2\",\"Mark\":\"3\",\"OrderID\":2,\"ContentID\":\"10,11\",\"ContentName\":\"生产部\"},"
                + "{\"RowID\":2,\"Result\":\"缺卡\",\"TypeID\":\"12\",\"Mark\":\"2\",\"OrderID\":1,\"ContentID\":\"\",\"ContentName\":\"2\"}]";

            ReturnCode rc = new WorkCheckSepExpress().SaveExpress(rules);

            Assert.Equal(100, rc.Code);
            string sql = StandInDb.Commands.Single().Text;
            // Row 1's conditions trace to [迟到次数] >3 (type 8, mark 1, value 3) and an IN over the
            // listed departments 10,11 (type 2, mark 3). Row 2 traces to [缺卡次数] >=2. Days outside
            // the join-to-leave range come first and give an empty result. Quotes inside the
            // stored text are doubled.
            Assert.EndsWith(" UPDATE System_ParamValue SET ParamText='Case When [考勤日期]<[入职日期] OR [考勤日期]>[离职日期] Then '''' \n"
                + " WHEN [迟到次数] >3 AND A.DepartmentID  IN (10,11) THEN ''迟到'' WHEN [缺卡次数] >=2 THEN ''缺卡'' END' Where ParamTypeID='10401518' And ParamValueID=1", sql);
            // One result row per RowID gives 2, and one condition row per JSON entry gives 3.
            Assert.Equal(2, Count(sql, "INSERT INTO  HR_WorkCheckExpress_Result"));
            Assert.Equal(3, Count(sql, "INSERT INTO HR_WorkCheckExpress_Condition"));
            // The condition for type 2 keeps both the ID list and the display name.
            Assert.Contains("VALUES(@ID,'2','3','10,11', \n'生产部','2','1001',GETDATE())", sql);
        }

        /// <summary>
        /// Saving special check levels clears every existing level and its list before inserting
        /// the new ones. The raw input is then logged.
        /// </summary>
        [Fact]
        public void SpecialCheckLevelsAreReplacedAndLogged()
        {
            // The trailing ζ ends the row. It does not appear in the saved remark.
            ReturnCode rc = new WorkCheckSepExpress().Save("Express=[迟到次数]>3&Users=2001,2002&DepartmentID=&Remark=@车间主任 审核ζ");
            new WorkCheckSepExpress().SaveLog("Express=[迟到次数]>3");

            Assert.Equal(100, rc.Code);
            string sql = StandInDb.Commands[0].Text;
            Assert.StartsWith("\nDelete From HR_WorkCheckExpress_LevelList \nDelete HR_WorkCheckExpress_Level \nDeclare @ID bigint \nInsert Into HR_WorkCheckExpress_Level\n(", sql);
            Assert.Contains("[Express]", sql);
            Assert.Contains("'[迟到次数]>3'", sql);
            Assert.Contains("'@车间主任 审核'", sql);
            Assert.Contains("'1001'", sql);
            // The comma-separated users are inserted as a single list statement, with one row per
            // value from F1, rather than one statement per user.
            Assert.Equal(1, Count(sql, "Insert Into HR_WorkCheckExpress_LevelList(ExpressLevelID,TypeID,[SID])\nSelect @ID,'Users',F1"));
            // The log summary keeps the original input string unchanged, ζ included.
            Assert.Equal("特殊考勤公式保存成功,保存结果为：Express=[迟到次数]>3&Users=2001,2002&DepartmentID=&Remark=@车间主任 审核ζ", StandInDb.Commands[1]["Summary"]);
            // SaveLog inserts the operator and the raw text as N'' literals.
            Assert.Equal("Declare @ID bigint \nInsert Into HR_WorkCheckExpress_LevelLog([CreateUserID],[Summary]) Values(N'1001',N'Express=[迟到次数]>3') \nSelect @ID=SCOPE_IDENTITY() \n", StandInDb.Commands[2].Text);
        }

        /// <summary>
        /// Leave queries pass an empty end date as DBNull.Value and the operator as a number. Paged
        /// queries join the task table of the workflow database named by the parameter.
        /// </summary>
        [Fact]
        public void LeaveQueriesRunForTheSignedInUserAndJoinTheWorkflowDatabase()
        {
            Params(new[] { "100801", "2", "BPM2026" });
            StandInDb.Load("HR_BPM_WorkCheckQingjiaQuery", "UserID,Number", new object[] { 2001L, 1.5m });
            WorkCheckQingjia leave = new WorkCheckQingjia();

            DataTable found = leave.Query(new Hashtable { { "BeginDate", "2026-03-01" }, { "EndDate", "" } });
            leave.Query(" AND hbw.UserID=2001", 20, 1);
            leave.QueryExistsChange("2001", "2026-03-02", "5");
            leave.QueryClassNum(new Hashtable { { "UserID", "2001" } });

            Assert.Equal(1.5m, found.Rows[0]["Number"]);
            // BeginDate is passed as given, the empty EndDate becomes DBNull.Value, and the
            // operator comes last as 1001.
            Assert.Equal(new object[] { "2026-03-01", DBNull.Value, 1001L }, Values(StandInDb.Commands[0]));
            Assert.Contains("LEFT JOIN BPM2026..BPMInstTasks b with(nolock) ON hbw.TaskID = b.TaskID", Sent("ROW_NUMBER() OVER(ORDER BY  hbw.CreateDate )").Text);
            // The existing-change check runs through sp_executesql with user, date and ID passed
            // as strings.
            Assert.Equal(new object[] { "2001", "2026-03-02", "5" }, Values(Sent("sp_executesql")));
            Assert.Equal(new object[] { "2001", 1001L }, Values(Sent("HR_WorkClassQingjiaDetail_Query")));
        }

        /// <summary>
        /// Saving a work day updates the row if one exists for the WorkID and inserts it otherwise.
        /// It then replaces the overtime and late rules row by row and refreshes record results.
        /// Saving posts adds the missing posts and removes the unlisted ones.
        /// </summary>
        [Fact]
        public void WorkDaysSaveTheirClockingTimesLateRulesAndPosts()
        {
            Params(new[] { "10401599", "1", "1" });
            WorkDay day = new WorkDay();

            // The JSON array gives one rule. Its fields become the indexed parameters
            // @OverMinutes0, @LaterMinutes0 and @OrderID0.
            day.CheckSave(new Hashtable { { "WorkID", "4" }, { "OnTime", "08:30" } }, "[{\"OverMinutes\":30,\"LaterMinutes\":10,\"OrderID\":1}]");
            day.SavePost("WorkID=3&PostID=11,12");
            StandInDb.Load("HR_WorkDay", "countTotal", new object[] { 12 });
            string total = day.countTotal("2026");

            string save = Sent("HR_WorkDayCheckTime").Text;
            Assert.StartsWith("Declare @WorkID bigint \nSelect @WorkID=4\nIF Not Exists(Select 1 From HR_WorkDayCheckTime WITH(NOLOCK) Where WorkID=@WorkID) \nBegin \n"
                + "Declare @ID bigint \nInsert Into HR_WorkDayCheckTime([OnTime],[WorkID]) Values(N'08:30',N'4') \n", save);
            // The same values go into both the insert and the update branch, then the old rules
            // for the calendar are deleted before the new ones are inserted.
            Assert.Contains("Update HR_WorkDayCheckTime Set \n[OnTime]=N'08:30',[WorkID]=N'4' Where WorkID=@WorkID \nEnd \nDELETE FROM HR_WorkClass_OverRule WHERE CalenderId='4' ", save);
            Assert.Contains("SELECT ISNULL(@ID,@WorkID),@OverMinutes0,@LaterMinutes0,@OrderID0,'1001',GETDATE()", save);
            Assert.Contains("Update HR_WorkCheckRecordResult set UpdateTime=GETDATE()", save);
            // The rule values from the JSON numbers reach their parameters as strings.
            Assert.Equal(new object[] { "30", "10", "1" }, Values(Sent("HR_WorkDayCheckTime")));
            RecordedCommand posts = Sent("HR_WorkDayPost");
            Assert.Contains("Select @WorkID,12,@UserID \nEnd \n", posts.Text);
            // Posts not in 11,12 are deleted after the insertions, so the saved list is exactly
            // the one given.
            Assert.EndsWith("Delete HR_WorkDayPost Where WorkID=@WorkID  And PostID Not IN(11,12) ", posts.Text);
            // WorkID is passed as an int and the operator as a long.
            Assert.Equal(new object[] { 3, 1001L }, Values(posts));
            Assert.Equal("12", total);
        }

        /// <summary>
        /// ResetMore recalculates annual leave once per year, from the year of the given month.
        /// </summary>
        [Fact]
        public void AnnualLeaveIsRecalculatedForEachYearUpToTheSystemYear()
        {
            // The third value, 2026, is the system year that ResetMore counts up to.
            Params(new[] { "10401505", "3", "2026" });
            WorkYear year = new WorkYear();

            // Starting from 2024-05 gives one reset call each for 2024, 2025 and 2026.
            year.ResetMore("2024-05", "2001,2002");
            RecordedCommand[] resets = StandInDb.Commands.Where(c => c.Text == "HR_WorkCheck_Year_Reset").ToArray();
            StandInDb.Reset();
            // After Reset, starting from 2025-11 gives a single call, for 2025.
            year.ResetMore("2025-11", "2001");

            Assert.Equal(new object[] { "2025" }, StandInDb.Commands.Where(c => c.Text == "HR_WorkCheck_Year_Reset").Select(c => c["Year"]));
            Assert.Equal(new object[] { "2024", "2025", "2026" }, resets.Select(c => c["Year"]));
            Assert.All(resets, c => Assert.Equal("2001,2002", c["Users"]));
            Assert.All(resets, c => Assert.Equal("1001", c["UserID"]));
        }

        /// <summary>
        /// Setting and querying annual leave pass the procedures' results through. The use detail
        /// picks its filter from the type.
        /// </summary>
        [Fact]
        public void AnnualLeaveIsSetQueriedAndItsUseReadByType()
        {
            StandInDb.Load("HR_WorkCheck_Year_Set", "Code,Summary", new object[] { -1, "年假天数超出上限" });
            StandInDb.Load("HR_WorkCheck_QueryYear", "UserName,LeftDays", new object[] { "李四", 4.5m });
            WorkYear year = new WorkYear();

            // The procedure's Code and Summary become the ReturnCode unchanged.
            ReturnCode set = year.Set(new Hashtable { { "@UserIDs", "2001" }, { "@YearSum", "15" } });
            DataTable figures = year.QueryYear(new Hashtable { { "Year", "2026" } });
            year.UserAnnualLeave(2001, 2026);
            year.QueryUseDetail(new Hashtable { { "@UserID", "2001" }, { "@Year", "2026" }, { "@type", "2" } });
            year.QueryUseDetail(new Hashtable { { "@UserID", "2001" }, { "@Year", "2026" } });

            Assert.Equal(-1, set.Code);
            Assert.Equal("年假天数超出上限", set.Summary);
            Assert.Equal(4.5m, figures.Rows[0]["LeftDays"]);
            Assert.Equal(new object[] { "2026", "1001" }, Values(Sent("HR_WorkCheck_QueryYear")));
            // UserAnnualLeave writes the year and the user into the SQL as literals.
            Assert.Contains("Where 1=1 \n And A.CheckYear=2026 And A.UserID=2001 Order By A.CheckYear Desc", Sent("From HR_WorkCheckYear A").Text);
            RecordedCommand[] uses = StandInDb.Commands.Where(c => c.Text.Contains("UseSum")).ToArray();
            // With @type 2, leave use is filtered on ExchangingHolidayType=1.
            Assert.Contains("And A.UserID=@UserID \n And W.ExchangingHolidayType=1 \nGroup By", uses[0].Text);
            // Without @type, the filter is IsYear=1.
            Assert.Contains("And A.UserID=@UserID \n And W.IsYear=1 \nGroup By", uses[1].Text);
            Assert.Equal(new object[] { "2001", "2026" }, Values(uses[0]));
        }

        /// <summary>
        /// Deleting a deduction first adds its days back to the balance and takes them off the
        /// running total, and only then deletes the deduction row.
        /// </summary>
        [Fact]
        public void RemovingADeductionGivesItsDaysBack()
        {
            new WorkYearDeduct().Delete("9");
            new WorkYearYearDeduct().Delete("9");
            new WorkYearYearDeduct().DeleteForAuto("9");

            RecordedCommand holiday = StandInDb.Commands[0];
            // ISNULL defaults both sides to 0.0, so a missing balance or deduction still adds up.
            // For example, a balance of 3 with 1.5 deducted becomes 4.5.
            Assert.Contains("SET LeftHoliday=ISNULL(A.LeftHoliday,0.0) + ISNULL(B.DeductDays,0.0), \n  TotalDeduct=ISNULL(A.TotalDeduct,0.0) - ISNULL(B.DeductDays,0.0)", holiday.Text);
            Assert.EndsWith("WHERE B.ID=@ID Delete from HR_WorkCheckDeduct Where ID=@ID ", holiday.Text);
            Assert.Equal("9", holiday["ID"]);
            Assert.Contains("SET LastSum=ISNULL(A.LastSum,0.0) + ISNULL(B.YearDeductDays,0.0), \n  TotalYearDeduct=ISNULL(A.TotalYearDeduct,0.0) - ISNULL(B.YearDeductDays,0.0)", StandInDb.Commands[1].Text);
            // The automatic clear procedure gets the ID, the operator as a string, and the number
            // 1.
            Assert.Equal(new object[] { "9", "1001", 1 }, Values(Sent("HR_WorkCheckYearAutoClear_Save")));
        }

        /// <summary>
        /// BatchAdd reports the procedure's Summary as a refusal when there is one. SaveTemp writes
        /// to the holding table through literal values.
        /// </summary>
        [Fact]
        public void DeductionsAreSavedSingleInBatchesAndThroughTheHoldingTable()
        {
            WorkYearDeduct deduct = new WorkYearDeduct();

            ReturnCode saved = deduct.BatchAdd(new Hashtable { { "Users", "2001,2002" }, { "DeductDays", "1.5" } });
            StandInDb.Load("HR_WorkCheckDeduct_Add", "Summary", new object[] { "李四年假不足" });
            // When a Summary row comes back, BatchAdd returns -100 with that text.
            ReturnCode refused = deduct.BatchAdd(new Hashtable { { "Users", "2001" }, { "DeductDays", "9" } });
            ReturnCode held = deduct.SaveTemp(new Hashtable { { "GUID", "g-1" }, { "UserID", "2001" } });
            deduct.Add(new Hashtable { { "DeductDays", "1" } });
            new WorkYearYearDeduct().QueryUseAutoDeductByUserID(new Hashtable { { "Year", "2026" }, { "UserID", "2001" }, { "IsYear", "1" } });

            Assert.Equal("保存成功！", saved.Summary);
            Assert.Equal(-100, refused.Code);
            Assert.Equal("李四年假不足", refused.Summary);
            Assert.Equal("保存成功！", held.Summary);
            // CreateDate is written first as a literal N'' string, followed by the operator
            // unquoted.
            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_WorkCheckDeductTemp([CreateDate],[CreateUserID],[GUID],[UserID]) Values(N'", Sent("HR_WorkCheckDeductTemp").Text);
            Assert.Contains(",1001,N'g-1',N'2001')", Sent("HR_WorkCheckDeductTemp").Text);
            Assert.Equal(new object[] { "1", "1001" }, Values(Sent("HR_WorkCheckDeduct_Save")));
            // The parameters come in the order IsYear, UserID, Year, not the order they appear in
            // the Hashtable.
            Assert.Equal(new object[] { "1", "2001", "2026" }, Values(Sent("HR_WorkCheckAutoDeduct")));
        }

        /// <summary>
        /// Annual-leave formulas become a CASE over the grouped conditions with ELSE 0. An empty
        /// rule list leaves the stored formula untouched.
        /// </summary>
        [Fact]
        public void AnnualLeaveFormulasBecomeACaseWithZeroOtherwise()
        {
            string rules = "[{\"RowID\":1,\"Result\":\"5\",\"TypeID\":\"12\",\"Mark\":\"2\",\"OrderID\":1,\"ContentName\":\"1\"},"
                + "{\"RowID\":1,\"Result\":\"5\",\"TypeID\":\"12\",\"Mark\":\"4\",\"OrderID\":2,\"ContentName\":\"10\"},"
                + "{\"RowID\":2,\"Result\":\"10\",\"TypeID\":\"3\",\"Mark\":\"6\",\"OrderID\":1,\"ContentID\":\"31,32\"},"
                + "{\"RowID\":3,\"Result\":\"5\",\"TypeID\":\"16\",\"Mark\":\"4\",\"OrderID\":1,\"ContentName\":\"30\"}]";

            new WorkYearSepExpress().SaveNewExpress(rules);
            new WorkYearSepExpress().SaveNewExpress("[]");

            // The traces are: type 12 with marks 2 and 4 gives A.[工龄] >=1 AND <10; type 3 with
            // mark 6 gives U.Post NOT IN the listed IDs; type 16 with mark 4 gives tc.[病假] <30.
            // Each result is quoted with doubled quotes.
            Assert.EndsWith(" UPDATE System_ParamValue SET ParamText='CASE  WHEN A.[工龄] >=1 AND A.[工龄] <10 THEN ''5'' WHEN U.Post  NOT IN (31,32) THEN ''10'' WHEN tc.[病假] <30 THEN ''5'' ELSE 0 END' Where ParamTypeID='10401505' And ParamValueID=1",
                StandInDb.Commands[0].Text);
            Assert.Equal(4, Count(StandInDb.Commands[0].Text, "INSERT INTO HR_WorkCheckYearExpress_Condition"));
            // For "[]" the second command does not touch System_ParamValue.
            Assert.DoesNotContain("System_ParamValue", StandInDb.Commands[1].Text);
        }

        /// <summary>
        /// The log summary resolves IDs into names and encodes the remark for HTML. Saving levels
        /// only clears those of the clear type named by the filter.
        /// </summary>
        [Fact]
        public void AnnualLeaveLevelsAreSavedPerClearTypeAndSummarisedByName()
        {
            StandInDb.Load("System_Department", "DepartmentName", new object[] { "生产部" }, new object[] { "质检部" });
            StandInDb.Load("System_Users", "UserName", new object[] { "李四" });
            WorkYearSepExpress express = new WorkYearSepExpress();

            string summary = express.GetLogSummary(new Hashtable { { "Express", "5" }, { "DepartmentID", "10,11" }, { "Users", "2001" }, { "Remark", "<b>老员工</b>\n另计" } }, "1");
            StandInDb.Reset();
            express.Save("Express=5&LastSumExpress=2&IsYearClear=1&PostID=31&Remark=@老员工 另计ζ", " AND IsYearClear=1");
            express.SaveLog("Express=5", "1");

            // Departments and users are listed by their loaded names. Fields that were not given
            // stay empty after their labels. The remark's markup is HTML-encoded and its newline
            // becomes <br/>.
            Assert.Equal("第1个计算公式: 5,部门:生产部,质检部,员工:李四,岗位:,职位:,职级:,用工类型:,员工类型:,备注:&lt;b&gt;老员工&lt;/b&gt;<br/>另计;", summary);
            string sql = StandInDb.Commands[0].Text;
            // The filter is appended to both deletes, so levels of other clear types survive.
            Assert.StartsWith("\nDelete From HR_YearExpress_LevelList where ExpressLevelID in (select ID from HR_YearExpress_Level where 1=1  AND IsYearClear=1) \nDelete from HR_YearExpress_Level where 1=1  AND IsYearClear=1\n", sql);
            Assert.Equal(1, Count(sql, "Insert Into HR_YearExpress_LevelList"));
            // The single post ID becomes one list row tagged 'PostID'.
            Assert.Contains("Select @ID,'PostID',F1", sql);
            Assert.Contains("'@老员工 另计'", sql);
            Assert.Contains("特殊年休假公式保存成功", (string)StandInDb.Commands[1]["Summary"]);
            // The log records the clear type along with the operator and the raw text.
            Assert.Contains("HR_YearExpress_LevelLog([CreateUserID],[IsYearClear],[Summary]) Values(N'1001',N'1',N'Express=5')", StandInDb.Commands[2].Text);
        }

        /// <summary>
        /// Both queries append their filter as raw SQL at the end of fixed text.
        /// </summary>
        [Fact]
        public void ExpressExamplesAndTagsAreListed()
        {
            StandInDb.Load("HR_WorkCheckExpress_Example", "ID,Express", new object[] { 1L, "[迟到次数]>3" });

            DataTable examples = new ExpressExample().QueryExpressExample(" AND A.ID=1");
            new ExpressExample().QueryExpress(" AND B.ParamValueID=1");

            Assert.Equal("[迟到次数]>3", examples.Rows[0]["Express"]);
            Assert.EndsWith("Where 1=1 \n AND A.ID=1 ORDER BY  A.ID ", StandInDb.Commands[0].Text);
            // The fixed condition on parameter type and value comes first, and the caller's filter
            // follows it.
            Assert.EndsWith("(A.ParamTypeID='10401505' AND ParamValueID='1')) AND B.ParamValueID=1", StandInDb.Commands[1].Text);
        }

        /// <summary>
        /// A refund notice for task T100 with one flight and one passenger (P1, E001). There are
        /// two cost centres, keyed by P0 and P1.
        /// </summary>
        private const string Refund = "{\"OaSerialnumber\":\"T100\",\"OrderNo\":\"R200\",\"RebackOrderNo\":\"O100\",\"OutsidePassengerId\":\"E001\",\"ProcessTime\":\"2026-03-05 10:00\","
            + "\"SellReturnCommission\":50,\"SellServiceFee\":20,\"SalePrice\":1000,\"PriceTotal\":1280,\"SellAmount\":30,"
            + "\"FlightInfo\":[{\"FlightNo\":\"MU5101\",\"OriginCityName\":\"SHA\",\"DestinationCityName\":\"PEK\",\"Clazz\":\"Y\",\"DepartureDate\":\"2026-03-06\",\"AirlineName\":\"东航\",\"DepartureTime\":\"08:00\",\"Discount\":\"0.8\"}],"
            + "\"Passenger\":[{\"PassengerCode\":\"P1\",\"OutsidePsngrId\":\"E001\",\"TicketNo\":\"781-1\"}],\"CostInfo\":[{\"PassengerCode\":\"P0\",\"CostCenterName\":\"华北区\"},{\"PassengerCode\":\"P1\",\"CostCenterName\":\"华东区\"}]}";

        /// <summary>
        /// The order kind picks the update. A refund marks the trip that matches the refunded
        /// order, and a booking fills the first detail row that has no order number yet. An unknown
        /// task or bad JSON stops before any write.
        /// </summary>
        [Fact]
        public void TripOrdersUpdateTheTripsOfTheirWorkOrder()
        {
            StandInDb.Load("HR_BPM_GoOutDetail", "TaskID,UserCode", new object[] { "T100", "E001" });
            GoOutDetail trip = new GoOutDetail();

            ReturnCode refund = trip.UpdateBPMUserGoOut(Refund, "TROrderInfo");
            ReturnCode booked = trip.UpdateBPMUserGoOut(Refund, "OrderInfo");
            ReturnCode unknown = trip.UpdateBPMUserGoOut(Refund.Replace("T100", "T404"), "OrderInfo");
            ReturnCode broken = trip.UpdateBPMUserGoOut("{\"OaSerialnumber\":", "OrderInfo");

            Assert.Equal(100, refund.Code);
            RecordedCommand[] writes = StandInDb.Commands.Where(c => c.Type == CommandType.Text && c.Text.Contains("UPDATE")).ToArray();
            Assert.StartsWith("UPDATE HR_BPM_GoOutDetail SET ProcessTime=GETDATE(),STATUS='2',EffectiveState='1' WHERE TaskID=@TaskID AND UserCode=@UserCode0 AND Trip=@Trip  AND OrderNum=@RebackOrderNo ", writes[0].Text);
            Assert.Contains(",@SellReturnCommission,@SellServiceFee,@ReturnTotal+ ISNULL(A.serviceCommission,0),@IssueDate,@TicketNo0", writes[0].Text);
            // The trip joins the origin and destination with a hyphen. ReturnTotal adds the
            // commission and the service fee as decimals: 50 + 20 = 70.
            Assert.Equal(new object[] { "E001", "781-1", "T100", "R200", "O100", "SHA-PEK", "50", "20", 70m },
                new[] { "UserCode0", "TicketNo0", "TaskID", "OrderNo", "RebackOrderNo", "Trip", "SellReturnCommission", "SellServiceFee", "ReturnTotal" }.Select(n => writes[0][n]));
            Assert.Equal(100, booked.Code);
            Assert.Contains("WHERE A.ID IN (SELECT TOP 1 ID FROM HR_BPM_GoOutDetail WHERE TaskID=@TaskID AND UserCode=@UserCode0 AND OrderNum is null)", writes[1].Text);
            // The cost centre is the one whose PassengerCode matches the passenger, so P1 gives
            // 华东区 rather than the P0 entry.
            Assert.Equal(new object[] { "华东区", "1000", "1280", "30" }, new[] { "AreaID0", "SalePrice", "PriceTotal", "SellAmount" }.Select(n => writes[1][n]));
            Assert.Equal("传入工单号不存在!", unknown.Summary);
            Assert.Equal("传入的参数有误！", broken.Summary);
            // Only the refund and the booking wrote updates. The unknown task and the malformed
            // JSON returned messages without writing anything.
            Assert.Equal(2, writes.Length);
        }

        /// <summary>
        /// A ticket change reads originalOrderNo in place of RebackOrderNo and marks the matching
        /// trip with status 3.
        /// </summary>
        [Fact]
        public void TicketChangesUpdateTheTripOfTheirOriginalOrder()
        {
            StandInDb.Load("HR_BPM_GoOutDetail", "TaskID,UserCode", new object[] { "T100", "E001" });

            ReturnCode changed = new GoOutDetail().UpdateBPMUserGoOut(Refund.Replace("\"RebackOrderNo\":\"O100\"", "\"originalOrderNo\":\"O100\""), "TCOrderInfo");

            Assert.Equal(100, changed.Code);
            RecordedCommand write = Sent("STATUS='3'");
            Assert.Contains("AND OrderNum=@OriginalOrderNo AND Trip=@Trip", write.Text);
            Assert.Equal("O100", write["OriginalOrderNo"]);
        }

        /// <summary>
        /// Insurance writes one update per passenger and splits the price total evenly between
        /// them. An empty passenger ID is refused, and area changes log both names.
        /// </summary>
        [Fact]
        public void TripInsuranceAreasAndLogsAreWritten()
        {
            GoOutDetail trip = new GoOutDetail();

            ReturnCode insured = trip.UpdateBPMUserGoOutInsurance("{\"PriceTotal\":\"30\",\"PassengerList\":[{\"OutsidePassengerId\":\"E001\",\"FlightTicketNo\":\"781-1\"},{\"OutsidePassengerId\":\"E002\",\"FlightTicketNo\":\"781-2\"}]}");
            ReturnCode nameless = trip.UpdateBPMUserGoOutInsurance("{\"PriceTotal\":\"30\",\"PassengerList\":[{\"OutsidePassengerId\":\"\"}]}");
            trip.UpdateBPMUserGoOutDetail("2", "15");
            new GoOutDetailLog().Add("T100", "退票");

            Assert.Equal(100, insured.Code);
            RecordedCommand premium = Sent("SET Premium");
            Assert.Equal("UPDATE HR_BPM_GoOutDetail SET Premium=@Premium WHERE TicketNo=@TicketNo0 AND UserCode=@UserCode0 \n"
                + "UPDATE HR_BPM_GoOutDetail SET Premium=@Premium WHERE TicketNo=@TicketNo1 AND UserCode=@UserCode1 \n", premium.Text);
            // A total of 30 shared by two passengers gives a premium of 15 for each, and the
            // single @Premium parameter comes last.
            Assert.Equal(new object[] { "781-1", "E001", "781-2", "E002", "15" }, Values(premium));
            Assert.Equal("请传入旅客的外部系统编号!", nameless.Summary);
            RecordedCommand area = Sent("SET AreaID=@AreaID");
            // The log text is built in SQL from the user's name and the old and new area names,
            // with the quotes doubled.
            Assert.Contains("'修改员工['+U.UserName+']出差申请单的对账区域，由:'''+B.ParamValueName+'''改为'''+C.ParamValueName +''''", area.Text);
            Assert.Equal(new object[] { "2", "15", 1001L }, Values(area));
            Assert.Equal(new object[] { "T100", "退票", "1001" }, Values(Sent("INSERT INTO HR_BPM_GoOutDetailLog(TaskID,Summary")));
        }

        /// <summary>
        /// Phone checks choose the file column depending on the system parameter. Releasing a
        /// device lowers its monthly switch count by one without going below zero.
        /// </summary>
        [Fact]
        public void PhoneDevicesAreQueriedAndReleasedOneSwitchAtATimeForTheOperator()
        {
            Params(new[] { "10401589", "2", "1" });
            PhoneWorkCheck phone = new PhoneWorkCheck();

            phone.Query(new Hashtable { { "UserName", "李" } });
            ReturnCode rc = phone.Audit("5");
            phone.QueryChildUserFile(" AND A.UserID=2001");
            // With the parameter row set, the query uses the check file alone.
            string photoIgnored = Sent("OUTER apply").Text;
            // With no parameter rows, the file is chosen per row by a CASE.
            Params();
            phone.QueryChildUserFile(" AND A.UserID=2001");
            phone.QueryDetail(" AND A.Status=1", 10, 3);

            Assert.Contains(" A.WorkCheckFileID AS FileID", photoIgnored);
            Assert.Contains("CASE WHEN B.ID IS NOT NULL THEN A.WorkCheckFileID ELSE A.PhotoID END AS FileID", StandInDb.Commands.Last(c => c.Text.Contains("OUTER apply")).Text);
            // Page 3 with 10 rows per page covers rows 21 to 30.
            Assert.Contains("T.RowNumber BETWEEN 21 AND 30", StandInDb.Commands.Last().Text);
            Assert.Equal(new object[] { "李", "1001" }, Values(Sent("HR_PhoneWorkCheck_Collect_Query")));
            Assert.Equal(100, rc.Code);
            RecordedCommand audit = Sent("HR_PhoneDevice_CollectLog");
            // A count of 0, or a NULL count, stays at 0. Any other count drops by one, and the
            // status is reset.
            Assert.Contains("MonthSwitchNum= CASE WHEN ISNULL(MonthSwitchNum,0)=0 THEN 0 ELSE MonthSwitchNum-1 END,Status=0 \n WHERE ID=@ID", audit.Text);
            Assert.Equal(new object[] { "5", "1001" }, Values(audit));
        }

        /// <summary>
        /// Clock records are read up to the start of the day after the end date, and the user list
        /// is filtered down to numeric IDs before it reaches the IN list.
        /// </summary>
        [Fact]
        public void ClockRecordsAreReadUpToTheEndOfTheLastDayForListedUsersOnly()
        {
            StandInDb.Load("HR_WorkCheckRecord", "UserID,CheckDate", new object[] { 2001L, "2026-03-31" });
            HumanResourceLib.Assess.WorkCheck.Record record = new HumanResourceLib.Assess.WorkCheck.Record();

            // The user list mixes a plain ID, a quoted ID and a non-number.
            DataTable found = record.QuerySmart(new Hashtable { { "@BeginDate", "2026-03-01" }, { "@EndDate", "2026-03-31" }, { "@Users", "2001,'2002',abc" } });
            record.QueryRecordCalenderUser(new Hashtable { { "StartDate", "2026-03-01" }, { "EndDate", "2026-04-01" }, { "UserIDs", "x" }, { "UserName", "李" }, { "DepartmentID", "10,11" } });
            record.LoadRecord(new Hashtable { { "@BeginDate", "2026-03-01" } });
            record.Query(" AND A.Status=0");

            Assert.Equal(1, found.Rows.Count);
            RecordedCommand smart = StandInDb.Commands[0];
            // The quotes are stripped and the non-number is dropped, giving IN(2001,2002).
            Assert.EndsWith(" And A.UserID IN(2001,2002)", smart.Text);
            // The end date 03-31 is sent as 04-01, so records during the whole last day fall
            // before it. The raw user text is still passed as a parameter.
            Assert.Equal(new object[] { "2026-03-01", "2026-04-01", "2001,'2002',abc" }, Values(smart));
            string calendar = StandInDb.Commands[1].Text;
            // A user list with no numeric IDs becomes in (NULL), which matches no user.
            Assert.Contains("and U.UserID in (NULL)and U.UserName like '%' + @UserName + '%' and C.DepartmentID in (10,11) group by a.userid", calendar);
            // Department rights are checked with the parameter type and the operator written as
            // literals.
            Assert.Contains("F_GetUserDeparetmentRight('10401514','1001')", calendar);
            Assert.Equal(new object[] { "2026-03-01", 1001L }, Values(Sent("HR_WorkCheck_LoadRecord")));
            Assert.Contains("DR.UserID=1001 \n AND A.Status=0 Order By A.CheckTime Desc", StandInDb.Commands[3].Text);
        }

        // The attendance machines' middle database (App.ConnectionString, a SqlConnection of its own) cannot be had
        // here: its parameter points at a port on this machine where nothing listens, so every middle-database step
        // fails the way an unreachable server does, and what that leaves behind is checked.
        private static void MiddleDatabaseUnreachable(string isSync)
        {
            // Port 0 lets the operating system pick a free loopback port. Stopping the listener
            // straight away leaves nothing listening there, so connection attempts are refused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The same eight ASCII bytes serve as both the DES key and the IV, and the encrypted
            // string is stored as Base64 in the second parameter row.
            byte[] key = Encoding.ASCII.GetBytes("COSystem");
            // Connect Timeout=2 limits how long each failed connection attempt can take.
            byte[] plain = Encoding.UTF8.GetBytes("Data Source=127.0.0.1," + port + ";Initial Catalog=ZKTeco;User ID=zk;Password=zk;Connect Timeout=2");
            using (DES des = DES.Create())
            using (ICryptoTransform encryptor = des.CreateEncryptor(key, key))
                Params(new[] { "10401551", "1", isSync }, new[] { "10401551", "2", Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length)) });
            App.IsSync = true; // both are read once per process: read them again from the rows just loaded
            App.ConnectionString = null;
        }

        private static string[] MiddleDatabaseErrors()
        {
            // Every failed middle-database step adds an exception log row. The Message values are
            // returned in the order they were written.
            return StandInDb.Commands.Where(c => c.Text.StartsWith("INSERT INTO System_ExceptionLog")).Select(c => (string)c["Message"]).ToArray();
        }

        /// <summary>
        /// Machines get their code from the role-code procedure, are refused on a duplicate serial,
        /// and are edited inside a transaction. They are only deleted once no records point to
        /// them.
        /// </summary>
        [Fact]
        public void AttendanceMachinesAreRegisteredEditedAndKeptWhileTheyHaveRecords()
        {
            // The code comes back with an & inside, and Add strips it to give "KQ0001".
            StandInDb.Load("System_RoleCode_Get", "Code", new object[] { "KQ&0001" });
            StandInDb.Load("HR_WorkCheckInstallation", "ID", new object[] { 12L });
            App app = new App();
            long id;
            string code;

            ReturnCode added = app.Add(new Hashtable { { "AppName", "前台" }, { "CreateUserID", "1001" } }, out id, out code);
            // An ID of -1 from the insert means the serial already exists.
            StandInDb.Load("HR_WorkCheckInstallation", "ID", new object[] { -1L });
            ReturnCode twice = app.AddApp(new Hashtable { { "AppCode", "SN01" }, { "AppName", "前台" } });
            app.Edit(new Hashtable { { "AppName", "前台" }, { "Remark", " " } }, 12);
            StandInDb.Load("HR_WorkCheckRecord", "AppID", new object[] { 12L });
            ReturnCode kept = app.Del("12");

            Assert.Equal(100, added.Code);
            Assert.Equal(12, id);
            Assert.Equal("KQ0001", code);
            Assert.Equal("10401501", Sent("System_RoleCode_Get")["RoleID"]);
            Assert.Contains("Insert Into HR_WorkCheckInstallation([AppCode],[AppName],[CreateUserID]) Values(N'KQ0001',N'前台',N'1001') \nSelect @ID=SCOPE_IDENTITY() \n\nSelect @ID ID", Sent("N'KQ0001'").Text);
            Assert.Equal("已存在该序列号的考勤机，不能再新增！", twice.Summary);
            RecordedCommand edit = Sent("Begin Transaction");
            Assert.Contains("\n [AppName]=N'前台'", edit.Text);
            // The whitespace-only remark is written as Null, not as a string.
            Assert.Contains("\n [Remark]=Null", edit.Text);
            Assert.EndsWith(" \n Where ID=12 \nCommit Transaction", edit.Text);
            Assert.Equal("上传过考勤记录，不能删除考勤机信息！", kept.Summary);
            // With the record row gone, the delete goes ahead and also removes the machine's
            // methods.
            StandInDb.Reset();
            ReturnCode deleted = app.Del("12");
            app.SyncUser(12, "前台");
            Assert.Equal(100, deleted.Code);
            Assert.Contains(" delete from HR_WorkCheckInstallationMethod where AppID =12 ", Sent("delete from HR_WorkCheckInstallation Where").Text);
            Assert.Equal("前台[12]同步员工", Sent("System_OperationLog")["Summary"]);
        }

        /// <summary>
        /// Method procedures get their IDs as strings, the user count comes from the loaded Count,
        /// and a failing reset makes SyncMethod log the machine and return -100.
        /// </summary>
        [Fact]
        public void MachineMethodsRunTheirProceduresAndAFailedResetIsLogged()
        {
            StandInDb.Load("HR_WorkCheckInstallationUser", "Count", new object[] { 5L });
            StandInDb.Load("HR_WorkCheckInstallation", "ID,AppCode,AppName", new object[] { 12L, "SN01", "前台" });
            App app = new App();

            app.SetMethod(new Hashtable { { "@AppID", "12" } });
            app.DelMethod(new Hashtable { { "@ID", "3" } });
            long users = app.GetAppUserCount(12);
            app.SyncUser(12, 50);
            // From here on, the reset procedure throws when it runs.
            StandInDb.Fail("HR_WorkCheckApp_ResetMethod");
            ReturnCode reset = App.SyncMethod();

            Assert.Equal("12", Sent("HR_WorkCheckApp_SetMethod")["AppID"]);
            Assert.Equal("3", Sent("HR_WorkCheckApp_DelMethod")["ID"]);
            Assert.Equal(5, users);
            // The second SyncUser overload fetches at most 50 unsynced users of the machine.
            Assert.StartsWith("Select  Top 50 A.*,U.CertificateName UserCode", Sent("Where A.AppID=@AppID And A.IsSync=0").Text);
            Assert.Contains("And A.[Status]=1 And IsNull(A.LastMethodTime,'2000-01-01')<='", Sent("From HR_WorkCheckInstallation A WITH(NOLOCK)\n").Text);
            Assert.Equal(-100, reset.Code);
            Assert.Equal("12", Sent("HR_WorkCheckApp_ResetMethod")["AppID"]);
            // The failure log names the machine's serial and name, taken from the loaded
            // installation row.
            Assert.Equal("考勤机员工策略同步失败，SN01,前台", Sent("System_OperationLog")["Summary"]);
        }

        /// <summary>
        /// With sync switched on, DoSync runs its procedure and pushes machines to the middle
        /// database. Each refused statement is logged with its SQL, and nothing is flagged as done.
        /// </summary>
        [Fact]
        public void SyncingMachinesLogsWhatTheMiddleDatabaseRefusedAndLeavesItForTheNextRun()
        {
            MiddleDatabaseUnreachable("1");
            StandInDb.Load("HR_WorkCheckInstallationToZK", "ID,SN,AppName,AreaID,Status", new object[] { 7L, "SN01", "前台", "3", "1" });

            ReturnCode rc = new App().DoSync("0", "0");
            ReturnCode finger = new App().DeleteFinger("2001");

            Assert.Equal(100, rc.Code);
            // CID "0" reaches the procedure as DBNull.Value, and the operator as a long.
            Assert.Equal(DBNull.Value, Sent("HR_Workcheck_DoSync")["CID"]);
            Assert.Equal(1001L, Sent("HR_Workcheck_DoSync")["UserID"]);
            Assert.Equal(CommandType.Text, Sent("Where AppCode= 'SN01'").Type);
            string[] errors = MiddleDatabaseErrors();
            Assert.Equal("中控考勤同步出错,Select * from HR_WorkCheckArea WITH(NOLOCK) where Flag=0 ", errors[0]);
            // The statement inserts the machine only if its serial is not there yet, using values
            // from the loaded row.
            Assert.StartsWith("中控考勤同步出错,IF NOT Exists(Select 1 From HR_WorkCheckInstallation WITH(NOLOCK) where SN='SN01') insert into HR_WorkCheckInstallation(SN,AppName,AreaID,[Status],OperationTime,Flag) values('SN01','前台','3','1',GETDATE(),0)", errors[1]);
            Assert.Contains(errors, e => e.Contains("INSERT INTO DEL_USERFP(UserID,FPStatus,OperationTime,Flag) \nVALUES('2001',1,GETDATE(),0)"));
            Assert.Contains("SqlException", (string)StandInDb.Commands.First(c => c.Text.StartsWith("INSERT INTO System_ExceptionLog"))["Exception"]);
            // Because no statement succeeded, no row is marked Flag=1, so the same rows are picked
            // up again on the next run.
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains("SET Flag=1"));
            // Deleting fingerprints also goes to the middle database, so it fails and returns
            // -100.
            Assert.Equal(-100, finger.Code);
        }

        /// <summary>
        /// With sync switched off, DoSync stops after reading the switch. A trigger value of "1"
        /// pushes only the areas and skips the sync procedure.
        /// </summary>
        [Fact]
        public void SyncingStopsWhenItIsSwitchedOffAndTriggerRunsOnlyTheAreas()
        {
            MiddleDatabaseUnreachable("0");
            ReturnCode off = new App().DoSync("0", "0");
            int readOff = StandInDb.Commands.Count;
            MiddleDatabaseUnreachable("1");
            StandInDb.Load("HR_WorkCheckAreaToZK", "ID,AreaID,AreaName,FatherAreaID,Status", new object[] { 4L, "10", "生产部", "1", "0" });
            ReturnCode trigger = new App().DoSync("0", "1");

            Assert.Equal(0, off.Code);
            // The switch read is the only command sent.
            Assert.Equal(1, readOff);
            Assert.Equal(0, trigger.Code);
            // A single area row gives a single refused statement, and nothing else reaches the
            // middle database.
            string area = MiddleDatabaseErrors().Single();
            Assert.Contains("if not exists(select 1 from HR_WorkCheckArea WITH(NOLOCK) where AreaID='10') insert into HR_WorkCheckArea", area);
            // The area statement also collects the department's hierarchy, starting from
            // department 10.
            Assert.Contains(";WITH Dep1 AS(SELECT A.DepartmentID FROM System_Department A WITH(NOLOCK) WHERE A.DepartmentID='10' ", area);
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains("HR_Workcheck_DoSync"));
        }

        /// <summary>
        /// ResetUserFlag runs the reset procedure, marks the automatic sync as running, runs the
        /// sync, and finally sets the running flag back to "0".
        /// </summary>
        [Fact]
        public void AResetUserRunsTheAutomaticSyncAndReleasesItsRunningFlag()
        {
            MiddleDatabaseUnreachable("1");
            StandInDb.Load("HR_WorkCheckApp_ResetUserSync", "Code,Summary", new object[] { 1, "已重置" });

            ReturnCode rc = new App().ResetUserFlag("12", "2001");

            Assert.Equal(1, rc.Code);
            Assert.Equal(new object[] { "12", "2001", 1001L }, Values(Sent("HR_WorkCheckApp_ResetUserSync")));
            // The second command sets the running flag to '1' under a row lock, before any syncing
            // starts.
            Assert.Contains("Update System_ParamValue WITH(ROWLOCK) Set ParamValue='1',CreateTime=GetDate() Where ID=@ID", StandInDb.Commands[1].Text);
            // Reading unsent clock records from the middle database is one of the steps that fail
            // and get logged.
            Assert.Contains(MiddleDatabaseErrors(), e => e.Contains("FROM HR_WorkCheckRecord A WITH(NOLOCK) Where A.Flag=0"));
            Assert.Contains(StandInDb.Commands, c => c.Text == "HR_Workcheck_DoSync");
            // The success entry is still written even though the middle-database steps failed.
            Assert.Equal("考勤机同步成功!", StandInDb.Commands.Last(c => c.Text.Contains("System_OperationLog"))["Summary"]);
            RecordedCommand released = StandInDb.Commands.Last();
            Assert.Equal("UPDATE System_ParamValue SET ParamValue=@ParamValue WHERE ParamTypeID=@ParamTypeID AND ParamValueID=@ParamValueID", released.Text);
            // Parameter type, value number 3 and value "0": the release is the last command sent.
            Assert.Equal(new object[] { "10401551", 3, "0" }, Values(released));
        }

        /// <summary>
        /// The app's own report comes from a procedure. The middle-database report fails and comes
        /// back empty, and GoSync clears the flag.
        /// </summary>
        [Fact]
        public void SyncReportsComeFromTheProcedureAndTheMiddleDatabase()
        {
            MiddleDatabaseUnreachable("0");
            StandInDb.Load("HR_WorkCheckApp_SyncReport", "Name,Wait", new object[] { "App", 2 });

            DataTable mine = new Sync().GetMySyncReport(new DateTime(2026, 3, 15));
            DataTable zk = new Sync().GetZKSyncReport(new DateTime(2026, 3, 15));
            ReturnCode go = new Sync().GoSync();

            Assert.Equal(2, mine.Rows[0]["Wait"]);
            // The report date is passed as yyyy-MM-dd text.
            Assert.Equal("2026-03-15", Sent("HR_WorkCheckApp_SyncReport")["YM"]);
            Assert.Equal(0, zk.Rows.Count);
            // One day, 03-15, is queried as the range from 03-15 up to 03-16.
            Assert.Contains("Select @BeginDate='2026-03-15',@EndDate='2026-03-16'", MiddleDatabaseErrors()[0]);
            Assert.Equal(100, go.Code);
            // GoSync finishes by setting the parameter value to "0".
            Assert.Equal("0", StandInDb.Commands.Last()["ParamValue"]);
            new App().QueryStatus(" AND SN='SN01'");
            // QueryStatus also queries the middle database, so its failure is the latest one
            // logged.
            Assert.EndsWith("FROM iclock WITH(NOLOCK) WHERE 1=1  AND SN='SN01'", MiddleDatabaseErrors().Last());
        }
    }
}
