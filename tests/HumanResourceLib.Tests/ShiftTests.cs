/*
 * Exercises the shift classes (WorkClass, CycWorkClass, UserWorkClass, WorkClassAllocation,
 * WorkClassAudit, WorkClassRule and SyncWorkClassInfo). They run against StandInDb, which records
 * each command's text, type and parameters and hands back rows prepared with Load and LoadNext,
 * and against HttpStandIn, which answers set paths with fixed JSON. Each test calls the library,
 * then checks the SQL or HTTP traffic it produced. Params, Sent and Awaited come from the Page
 * base; Awaited is used wherever work finishes on a background thread. The current user shows up
 * as 1001 in the expected SQL and parameters.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Threading;
using COSystemLib.Base;
using HumanResourceLib.WorkClass;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// Shifts (work class): definitions, rotations, plans, allocation, audit, and the push to the attendance service.
    /// </summary>
    public class ShiftTests : Page
    {
        /// <summary>
        /// Request paths of the attendance service. The sync tests compare them with the recorded
        /// request paths, so they must match what SyncWorkClassInfo appends to the base URL.
        /// </summary>
        private const string PutData = "/KayangWebApi/Data/PutData";
        private const string StartSession = "/KayangWebApi/Data/StartSession";

        [Fact]
        public void AddingAShiftWritesItsPostsDepartmentsLateRulesAndLog()
        {
            // Hashtable keys become bracketed column names. The expected insert lists them
            // alphabetically, with CreateUserID, UpdateDate and UpdateUserID added by Add, and
            // each value is written as an N'' literal.
            Hashtable ht = new Hashtable { { "ClassName", "早班" }, { "OnTime1", "08:30" }, { "PostID", "31,32" }, { "ApplyDepartmentID", "10" } };

            // The second argument is the log text. The third is a JSON array of late rules, and
            // each element gets its own numbered parameters, so the first rule becomes
            // @OverMinutes1, @LaterMinutes1 and @OrderID1.
            ReturnCode rc = new HumanResourceLib.WorkClass.WorkClass().Add(ht, "新增班次早班",
                "[{\"OverMinutes\":\"30\",\"LaterMinutes\":\"10\",\"OrderID\":\"1\"},{\"OverMinutes\":\"60\",\"LaterMinutes\":\"20\",\"OrderID\":\"2\"}]");

            Assert.Equal(100, rc.Code);
            // Single shows that the shift row, post links, late rules and log all go in one batch.
            // The @ID declared at its head carries the new key into the later inserts.
            RecordedCommand sql = StandInDb.Commands.Single();
            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_WorkClass([ApplyDepartmentID],[ClassName],[CreateUserID],[OnTime1],[PostID],[UpdateDate],[UpdateUserID]) Values(N'10',N'早班',1001,N'08:30',N'31,32',N'", sql.Text);
            // The whole post list travels as one @PostIDs parameter and is split on the server, so
            // "31,32" yields two link rows.
            Assert.Contains("INSERT INTO HR_WorkClass_Post(ClassID,PostID,CreateUserID,CreateDate) \n Select @ID,F1,'1001',GETDATE() FROM dbo.f_splitstr(@PostIDs,',')", sql.Text);
            Assert.Contains("SELECT @ID,@OverMinutes1,@LaterMinutes1,@OrderID1,'1001',GETDATE()", sql.Text);
            Assert.Contains("Insert Into HR_WorkClassLog", sql.Text);
            // The parameter order is the post list, the department, then three values per rule in
            // JSON order, then the log text. For example, the first rule contributes 30, 10, 1.
            Assert.Equal(new object[] { "31,32", "10", "30", "10", "1", "60", "20", "2", "新增班次早班" }, sql.Parameters.Select(p => p.Value));
        }

        [Fact]
        public void EditingAShiftResetsItsPlannedDaysInTheBackgroundWhenTheParameterAsks()
        {
            // Parameter 10401599 is set so that Edit takes the path that resets planned days.
            // SaveClassLog below uses the same setting to rebuild clocking data.
            Params(new[] { "10401599", "1", "1" });

            // The empty log and rule arguments still run the update. The last argument, "2", is
            // passed through unchanged to the reset procedure.
            ReturnCode rc = new HumanResourceLib.WorkClass.WorkClass().Edit(new Hashtable { { "OffTime1", "17:30" } }, 7, "", "", "2");

            Assert.Equal(100, rc.Code);
            RecordedCommand update = Sent("Update HR_WorkClass Set");
            Assert.StartsWith("Update HR_WorkClass Set [OffTime1]=N'17:30',[UpdateDate]=N'", update.Text);
            // An empty rule list still deletes the class's existing OverRule rows, so an edit
            // replaces the rules rather than adding to them.
            Assert.Contains("[UpdateUserID]=1001 Where 1=1 AND ID=7 \n DELETE FROM HR_WorkClass_OverRule WHERE ClassID='7' ", update.Text);
            // The reset runs on another thread, so the test waits for it. Without this wait the
            // following Sent could look before the command exists.
            Awaited("HR_WorkClassDetail_Reset", c => c.Text == "HR_WorkClassDetail_Reset");
            RecordedCommand reset = Sent("HR_WorkClassDetail_Reset");
            Assert.Equal(CommandType.StoredProcedure, reset.Type);
            // The procedure receives the user and the class id as longs and Edit's last argument
            // as a string.
            Assert.Equal(new object[] { 1001L, 7L, "2" }, reset.Parameters.Select(p => p.Value));
        }

        [Fact]
        public void AShiftInUseIsNotDeleted()
        {
            // Loading a row for the rotation lookup makes Delete see the shift as used by a
            // rotation. The refusal message carries the rotation name.
            StandInDb.Load("HR_CycWorkClass", "CycClassName", new object[] { "四班三倒" });
            ReturnCode byRotation = new HumanResourceLib.WorkClass.WorkClass().Delete("5");
            // Reset clears the loaded rows and recorded commands, so each of the three Delete
            // calls sees only its own data.
            StandInDb.Reset();
            // The plan check reports the first user found, joining AncestorName and UserName with
            // "->".
            StandInDb.Load("HR_UserWorkClass", "AncestorName,UserName", new object[] { "总部/生产部", "李四" });
            ReturnCode byPlan = new HumanResourceLib.WorkClass.WorkClass().Delete("5,6");
            StandInDb.Reset();
            // With nothing loaded, neither usage check finds a row, so the delete goes ahead.
            ReturnCode free = new HumanResourceLib.WorkClass.WorkClass().Delete("5,6");

            Assert.Equal(-100, byRotation.Code);
            Assert.Equal("当前选中班次已被倒班\"四班三倒\"使用，不能删除！", byRotation.Summary);
            Assert.Equal(-100, byPlan.Code);
            Assert.Equal("班次已经被总部/生产部->李四使用，不能删除！", byPlan.Summary);
            Assert.Equal(100, free.Code);
            RecordedCommand delete = Sent("DELETE FROM HR_WorkClass WHERE");
            Assert.Contains("insert into System_OperationLog(UserID,Summary,IP,OperatorDate) SELECT  1001,'删除班次ID：'", delete.Text);
            // The id list goes as one @ID parameter. The same command also writes the operation
            // log.
            Assert.Equal("5,6", delete["ID"]);
        }

        [Fact]
        public void ShiftListsPageCopyAndSwitchShifts()
        {
            StandInDb.Load("HR_WorkClass", "ObteLixCount,ID,ClassName", new object[] { 45, 41L, "夜班" });
            HumanResourceLib.WorkClass.WorkClass shift = new HumanResourceLib.WorkClass.WorkClass();

            // This asks for page 3 of 20 rows. The procedure gets bounds computed as (3-1)*20+1 =
            // 41 and 3*20 = 60, which the assert on its parameters checks.
            DataTable page = shift.QueryWorkClass(" AND A.TypeID=1", 3, 20);
            // Copy inserts a new row from the existing one with a suffix on ClassName. Status sets
            // IsDel for every listed id through one parameter. AddCommon records the shift for the
            // current user.
            shift.Copy("41");
            shift.Status("41,42", "1");
            shift.AddCommon("41");

            Assert.Equal("夜班", page.Rows[0]["ClassName"]);
            RecordedCommand query = StandInDb.Commands[0];
            Assert.Contains("Where 1=1  AND A.TypeID=1 Declare @NS_Count int", query.Text);
            Assert.Equal(new object[] { 1001L, 41, 60 }, query.Parameters.Select(p => p.Value));
            Assert.Contains("ClassName+'_复制'", Sent("insert into HR_WorkClass(").Text);
            Assert.Contains(",1001,GETDATE(),LengthTime  from HR_WorkClass", Sent("insert into HR_WorkClass(").Text);
            Assert.Equal("41,42", Sent("UPDATE HR_WorkClass SET IsDel=@IsDel")["ID"]);
            Assert.Equal(1001L, Sent("INSERT INTO HR_WorkClass_UserCommon")["UserID"]);
        }

        [Fact]
        public void ShiftLogsAndLeaveListsNameTheirUser()
        {
            new HumanResourceLib.WorkClass.WorkClass().AddLog("改为弹性班", 7);
            DataTable leave = new HumanResourceLib.WorkClass.WorkClass().QueryByUserID("2001");
            // An empty user id returns an empty table without querying. That is why only two
            // commands are recorded: the log insert and one leave query.
            DataTable none = new HumanResourceLib.WorkClass.WorkClass().QueryByUserID("");

            Assert.Equal(new object[] { 7L, "改为弹性班", 1001L }, Sent("Insert Into HR_WorkClassLog").Parameters.Select(p => p.Value));
            Assert.Equal("2001", Sent("HR_BPM_WorkCheckQingjia")["UserID"]);
            Assert.Equal(0, none.Rows.Count);
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void RotationsAreSavedWithAClosingCommaAndRefusedWhenAShiftIsMissing()
        {
            CycWorkClass rotation = new CycWorkClass();

            // The last argument lands at the end of the insert's value list, after the remark.
            ReturnCode added = rotation.Add("四班三倒", "5,6,0", "夜班后休息", 10);
            // A shift list that finds no matching shifts makes Edit return code 0 with a message,
            // and no UPDATE is sent.
            ReturnCode missing = rotation.Edit("四班三倒", "查询出错！", "", "3", 10);
            // Here page size comes before page index, unlike QueryWorkClass. Size 20 and page 2
            // give the range 21 to 40.
            rotation.Query(" AND A.IsDel=0", 20, 2);

            Assert.Equal(100, added.Code);
            RecordedCommand insert = Sent("INSERT INTO HR_CycWorkClass");
            Assert.Contains("getdate(),1001,@Remark,10)", insert.Text);
            // Add appends a closing comma, so "5,6,0" is stored as "5,6,0,".
            Assert.Equal("5,6,0,", insert["CycClassID"]);
            Assert.Equal(0, missing.Code);
            Assert.Equal("倒班班次在班次设置中不存在！", missing.Summary);
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains("UPDATE HR_CycWorkClass"));
            Assert.Contains("Get_UserDepartmentRightFather(1001)", Sent("ROW_NUMBER()").Text);
            Assert.Contains("T.RowNumber BETWEEN 21 AND 40", Sent("ROW_NUMBER()").Text);
        }

        [Fact]
        public void PlanSaveWritesShiftsRemarksAndRotationsPerRow()
        {
            // Rows are separated by ζ, and each row holds query-string pairs. A row with ClassID
            // and Date plans a day, a row with ClassID=0 clears that day, a row with CheckMonth
            // writes the month summary, and a row with WorkClassID changes a user's default shift.
            // The trailing ζ leaves an empty tail, and Save still succeeds.
            string rows = "UserID=2001&DepartmentID=10&BusinessID=&PostID=31&ClassID=5&CycIDX=2&Date=2026-03-02"
                + "ζUserID=2001&DepartmentID=10&BusinessID=4&PostID=31&ClassID=0&CycIDX=0&Date=2026-03-03"
                + "ζUserID=2001&DepartmentID=10&Remark=调休&WorkDay=21.5&CheckMonth=2026-03-01"
                + "ζUserID=2002&WorkClassID=9ζ";

            ReturnCode rc = new UserWorkClass().Save(rows);

            Assert.Equal(100, rc.Code);
            string sql = StandInDb.Commands.Single().Text;
            // An empty BusinessID becomes NULL. Department and post are quoted while ClassID and
            // CycIndex are not, and each day is written as an update followed by an insert.
            Assert.Contains("Set ClassID=5,CycIndex=2,\n          DepartmentID='10',BusinessID=NULL,PostID='31',", sql);
            Assert.Contains("Select 2001,'10','31',NULL,5,2,'2026-03-02',1001,GetDate()", sql);
            // ClassID=0 deletes the day's plan instead of storing shift 0.
            Assert.Contains("Delete HR_UserWorkClass Where UserID=2001 And WorkDate='2026-03-03'", sql);
            // The month's first day is turned into a six-digit year-month key, and WorkDay is
            // inlined as a number.
            Assert.Contains("Select 2001,'202603',21.5,'调休',1001,'10'", sql);
            Assert.Contains("Set WorkClassID=9 \n\tWhere UserID=2002", sql);
        }

        [Fact]
        public void PlanSaveWithLogRebuildsTheClockingSlotsWhenTheParameterAsks()
        {
            Params(new[] { "10401599", "1", "1" });
            // These rows add ChangeID and AssistID. An empty ChangeID is written as 0, as the
            // expected insert shows.
            string rows = "UserID=2001&DepartmentID=10&BusinessID=4&PostID=31&ChangeID=&AssistID=6&ClassID=5&CycIDX=1&Date=2026-03-02"
                + "ζUserID=2001&DepartmentID=10&Remark=&WorkDay=20&CheckMonth=2026-03-01&ChangeID=0&AssistID=6";

            ReturnCode rc = new UserWorkClass().SaveClassLog(rows);

            Assert.Equal(100, rc.Code);
            // SaveClassLog can send several commands, and the expected batch is the last one.
            string sql = StandInDb.Commands.Last().Text;
            // Unlike Save, here BusinessID and ClassID are quoted, and the two extra ids follow
            // the user id.
            Assert.Contains("Select 2001,'10','31','4','5',1,'2026-03-02',0,6 \n", sql);
            Assert.Contains("select distinct 1001,BB.WorkDate,'[界面修改]'", sql);
            // The clocking result and shift info inserts appear only because parameter 10401599
            // was set above.
            Assert.Contains("Insert Into HR_WorkCheckRecordResult(", sql);
            Assert.Contains("Select 2001,'202603',20,'',1001,'10',0,6 \n", sql);
            Assert.Contains("Insert Into HR_WorkClassInfo(", sql);
        }

        [Fact]
        public void PlanCheckSaveMarksShiftsTooCloseAndReturnsThem()
        {
            // The loaded row is what the conflict query returns. R and C are the grid position
            // passed in, and the test reads them back.
            StandInDb.Load("HR_UserWorkClass", "UserID,WorkDate,IsError,R,C", new object[] { 2001L, "2026-03-02", 1, 2, 4 });

            DataTable errors = new UserWorkClass().CheckSave("UserID=2001&DepartmentID=10&BusinessID=&PostID=31&ClassID=7&CycIDX=0&Date=2026-03-02&R=2&C=4", "2026-03");

            Assert.Equal(4, ((DataRow)Assert.Single(errors.Rows))["C"]);
            string sql = StandInDb.Commands.Single().Text;
            // Every value is quoted here except the empty BusinessID, which becomes NULL.
            Assert.Contains("Select '2001','10','31',NULL,'7','0','2026-03-02','2','4'", sql);
            // The month "2026-03" reaches the procedure as 202603.
            Assert.Contains("exec HR_MonthClosing_GetDate @Month=202603,", sql);
            // A shift is flagged when fewer than 480 minutes separate the previous off-time from
            // the next on-time, so a gap of exactly eight hours passes.
            Assert.Contains("WHERE DATEDIFF(Minute,A.offtime,B.ontime) < 480", sql);
            StandInDb.Fail("HR_UserWorkClass");
            // When the query fails, CheckSave throws instead of returning an empty table.
            Assert.Throws<Exception>(() => new UserWorkClass().CheckSave("UserID=2001&DepartmentID=10&BusinessID=&PostID=31&ClassID=7&CycIDX=0&Date=2026-03-02&R=2&C=4", "2026-03"));
        }

        [Fact]
        public void ARotationFillsTheDaysFromTheLeftOverShiftsThenRepeatsTheCycle()
        {
            // The arguments are the left-over shifts "7,0", the cycle "5,6,0", the rotation id
            // "3", the date range and the users. Rest days (0) produce no insert, which is why
            // only five days appear.
            ReturnCode rc = new UserWorkClass().AddWorkClass("7,0", "5,6,0", "3", new DateTime(2026, 3, 1), new DateTime(2026, 3, 7), "2001,2002");

            Assert.Equal(100, rc.Code);
            string sql = StandInDb.Commands.Single().Text;
            // Existing plans inside the range, both ends included, are deleted for all users
            // before the inserts.
            Assert.StartsWith("Delete HR_UserWorkClass Where UserID IN(2001,2002) \nAnd DateDiff(Day,WorkDate,'2026-03-01')<=0 \nAnd  DateDiff(Day,WorkDate,'2026-03-07')>=0", sql);
            // The user list is matched once with IN for all users rather than one statement per
            // user.
            Assert.Contains(" Where A.UserID IN(2001,2002) ", sql);
            Assert.DoesNotContain("A.UserID=", sql);
            // 03-01 and 03-02 take what is left over from the last round (7, rest); then 5,6,rest,5,6 from 03-03.
            string[] days = sql.Split(new[] { "Select A.UserID,A.DepartmentID,A.Post,A.Business, \n" }, StringSplitOptions.None).Skip(1)
                .Select(s => s.Substring(0, s.IndexOf(",1001", StringComparison.Ordinal))).ToArray();
            Assert.Equal(new[] { "7,3,'2026-03-01'", "5,3,'2026-03-03'", "6,3,'2026-03-04'", "5,3,'2026-03-06'", "6,3,'2026-03-07'" }, days);
        }

        [Fact]
        public void CopyingAPlanShiftsTheDaysByTheDistanceBetweenThePeriods()
        {
            // The source range is seven days and the target range four. The day offset is computed
            // on the server from the dates passed in.
            ReturnCode rc = new UserWorkClass().Copy(new DateTime(2026, 3, 1), new DateTime(2026, 3, 7), new DateTime(2026, 3, 15), new DateTime(2026, 3, 18), "2001,2002");

            Assert.Equal(100, rc.Code);
            RecordedCommand copy = StandInDb.Commands.Single();
            Assert.Contains("Delete HR_UserWorkClass Where UserID IN(2001,2002)", copy.Text);
            Assert.Contains("DateAdd(Day,@DiffDays,D.WorkDate),@UserID", copy.Text);
            // Dates are sent as yyyy-MM-dd strings, and the user id as a string.
            Assert.Equal(new object[] { "2026-03-01", "2026-03-07", "2026-03-15", "2026-03-18", "1001" }, copy.Parameters.Select(p => p.Value));
        }

        [Fact]
        public void PlanProceduresReturnTheirCodeAndTheApprovalNeedsShiftsInRange()
        {
            // The CopyUser procedure's Code and Summary row becomes the ReturnCode unchanged.
            StandInDb.Load("HR_WorkClass_CopyUser", "Code,Summary", new object[] { -2, "目标日期已审核" });
            Hashtable month = new Hashtable { { "@TrialMonth", "2026-03" }, { "@DepartmentID", "10" } };
            DataTable copied;

            ReturnCode copy = new UserWorkClass().CopyUser(new Hashtable { { "FromDate", "2026-03-01" } }, out copied);
            // With no rows from HR_WorkClass_Copy, LoadClass refuses with -100. After a Count of
            // 12 is loaded, that count comes back as the code.
            ReturnCode empty = new UserWorkClass().LoadClass(month);
            StandInDb.Load("HR_WorkClass_Copy", "Count", new object[] { 12 });
            ReturnCode loaded = new UserWorkClass().LoadClass(month);
            // Del passes ForceDate as text, then the user to remove and the current user as longs.
            new UserWorkClass().Del(new Hashtable { { "UserID", "2001" }, { "ForceDate", "2026-03-20" } });

            Assert.Equal(-2, copy.Code);
            Assert.Equal("目标日期已审核", copy.Summary);
            Assert.Equal(new object[] { "2026-03-01", "1001" }, Sent("HR_WorkClass_CopyUser").Parameters.Select(p => p.Value));
            Assert.Equal(-100, empty.Code);
            Assert.Equal("当前部门范围内没有排班数据可以提交审批！", empty.Summary);
            Assert.Equal(12, loaded.Code);
            Assert.Equal(new object[] { "2026-03-20", 2001L, 1001L }, Sent("HR_Resign_DelWorkClass").Parameters.Select(p => p.Value));
        }

        [Fact]
        public void PlanQueriesAndTheLogReadTheirPeriod()
        {
            StandInDb.Load("HR_UserWorkClassLog", "Obtelix_count,WCUserName", new object[] { 1, "李四" });
            UserWorkClass plan = new UserWorkClass();

            // Only 2001,2002 reach the IN list; the text after the semicolon does not appear in
            // the SQL.
            plan.Query("2001,2002;drop", new DateTime(2026, 3, 1), new DateTime(2026, 3, 31));
            DataTable log = plan.QueryLog(" AND A.WorkDate>='2026-03-01'", 20, 2);
            plan.WorkClassInfoReset("2001", "2026-03-01", "2026-03-31");

            Assert.Contains("A.UserID IN(2001,2002) \nAnd A.WorkDate>='2026-03-01' And A.WorkDate<='2026-03-31'", StandInDb.Commands[0].Text);
            Assert.Equal("李四", log.Rows[0]["WCUserName"]);
            // QueryLog passes the user, page index 2 and size 20 as parameters in that order.
            Assert.Equal(new object[] { 1001L, 2, 20 }, Sent("#Temp_log").Parameters.Select(p => p.Value));
            // The reset procedure receives the id and dates as given, plus the current user.
            Assert.Equal(new object[] { "2001", "2026-03-01", "2026-03-31", 1001L }, Sent("HR_WorkClassInfoReset").Parameters.Select(p => p.Value));
        }

        [Fact]
        public void AllocationSavesOneRowPerDepartmentAndMonth()
        {
            // Each row gives a department, a month and a number. The row with an empty
            // DepartmentID is skipped, while the others keep their row index in parameter names,
            // so the third row uses @DepartmentID2.
            ReturnCode rc = new WorkClassAllocation().Save("DepartmentID=10&Month=03&Number=2.5ζDepartmentID=&Month=04&Number=1ζDepartmentID=11&Month=04&Number=3", "2026");
            new WorkClassAllocation().QueryWorkClassAllocation(" AND B.WorkMonth='2026-03-01'");

            Assert.Equal(100, rc.Code);
            RecordedCommand save = Sent("HR_WorkClassAllocation WITH(NOLOCK)  Where");
            // Each department and month is updated, then inserted if missing. The month "03" and
            // the year "2026" form the first-of-month date sent as @WorkMonth.
            Assert.Contains("Set [Number]=2.5,UpdateUserID='1001',UpdateDate=GETDATE() Where DepartmentID=@DepartmentID0 And WorkMonth=@WorkMonth0", save.Text);
            Assert.Contains("Select @DepartmentID2,@WorkMonth2,3,'1001','1001'", save.Text);
            Assert.Equal(new object[] { "10", "2026-03-01", "11", "2026-04-01" }, save.Parameters.Select(p => p.Value));
            // The allocation query limits rows to departments the current user may see.
            Assert.Contains("Get_UserDepartmentRightFather(1001)", StandInDb.Commands[1].Text);
        }

        [Fact]
        public void ShiftAuditsRunTheirProceduresAndPageWithinTheUsersDepartments()
        {
            StandInDb.Load("HR_WorkClassAudit_Query", "ID,AuditStatus", new object[] { 3L, 5 });
            WorkClassAudit audit = new WorkClassAudit();

            audit.Audit(new Hashtable { { "@AuditID", "3" } });
            DataTable found = audit.query(new Hashtable { { "AuditMonth", "2026-03" } });
            audit.query(" AND wca.AuditStatus=5", 10, 1);
            audit.QueryTotalClassName(3, "2026-03-01", "2026-03-31");
            new WorkClassRule().Query(" AND A.ClassID=7");

            // Audit passes the audit id and the user as strings.
            Assert.Equal(new object[] { "3", "1001" }, Sent("HR_WorkClass_Audit").Parameters.Select(p => p.Value));
            Assert.Equal(5, found.Rows[0]["AuditStatus"]);
            // The Hashtable query sends AuditMonth as given and the user as a long.
            Assert.Equal(new object[] { "2026-03", 1001L }, Sent("HR_WorkClassAudit_Query").Parameters.Select(p => p.Value));
            // The paged audit query joins the user's department rights on the audit's department.
            Assert.Contains("DR.UserID=1001 And DR.DepartmentID=wca.AuditDepartmentID", Sent("ROW_NUMBER()").Text);
            Assert.Equal(new object[] { 3L, "2026-03-01", "2026-03-31" }, Sent("Inner Join hr_workClass").Parameters.Select(p => p.Value));
            // Late rules are listed by OrderID, then ID.
            Assert.Contains("Where 1=1 \n AND A.ClassID=7 Order By A.OrderID,A.ID", Sent("HR_WorkClass_OverRule").Text);
        }

        /// <summary>
        /// LoadNext appends further result sets to the same procedure, so the sync reads shifts,
        /// then leave items, then month totals, in that order.
        /// </summary>
        private static void LoadAuditData()
        {
            StandInDb.Load("HR_WorkCheckWorkClass_Query", "OAID,Name,Term,IS_Plan,aShift,ashiftcode,Remark",
                new object[] { "2001", "李四", new DateTime(2026, 3, 2), 1, "早班", "ZB", "" });
            StandInDb.LoadNext("HR_WorkCheckWorkClass_Query", "OAID,Name,Term,aType,Amount,atypecode,Remark",
                new object[] { "2001", "李四", new DateTime(2026, 3, 3), "事假", "0.5", "SJ", "家中有事" });
            StandInDb.LoadNext("HR_WorkCheckWorkClass_Query", "OAID,Name,Term,Objname,objcode,xvalue",
                new object[] { "2001", "李四", new DateTime(2026, 3, 25), "出勤天数", "CQ", "21.5" });
        }

        [Fact]
        public void SyncPostsChecksShiftsAndTotalsToTheAttendanceService()
        {
            // The server listens on BaseUrl until the using block disposes it.
            using (HttpStandIn server = new HttpStandIn())
            {
                server.Answer(StartSession, "{\"MsgId\":\"0\",\"Msg\":\"ok\",\"Result\":\"TK-1\"}");
                server.Answer(PutData, "{\"MsgId\":\"0\",\"Msg\":\"ok\",\"Result\":\"3\"}");
                // Parameter 1040051374 supplies the base URL, account and password in its rows 1
                // to 3. The session request body shows the account and password.
                Params(new[] { "1040051374", "1", server.BaseUrl }, new[] { "1040051374", "2", "ehr" }, new[] { "1040051374", "3", "p@ss" });
                SyncWorkClassInfo.Url = null; // the address is read once from the parameter, as on a fresh start
                LoadAuditData();

                // SyncWorkCheckInfo runs in the caller's thread and returns code 1 on success.
                ReturnCode rc = new SyncWorkClassInfo().SyncWorkCheckInfo("88");

                Assert.Equal(1, rc.Code);
                Assert.Equal("同步成功！", rc.Summary);
                // One session call is followed by one PutData post per result set.
                Assert.Equal(new[] { StartSession, PutData, PutData, PutData }, server.Requests.Select(r => r.Path));
                Assert.Equal("{\"acc\":\"ehr\", \"pwd\":\"p@ss\"}", server.Requests[0].Body);
                JObject check = JObject.Parse(server.Requests[1].Body), shift = JObject.Parse(server.Requests[2].Body), total = JObject.Parse(server.Requests[3].Body);
                // The posts go as leave items, shifts, then totals. That is not the order of the
                // result sets, and each post carries its own funcId and the session token.
                Assert.Equal(new[] { "15", "14", "13" }, new[] { check, shift, total }.Select(j => (string)j["funcId"]));
                Assert.All(new[] { check, shift, total }, j => Assert.Equal("TK-1", (string)j["accessToken"]));
                // The leave row's date is written as yyyy-MM-dd, and its other columns become
                // strings.
                Assert.Equal("{\"OAID\":\"2001\",\"Name\":\"李四\",\"Term\":\"2026-03-03\",\"aType\":\"事假\",\"Amount\":\"0.5\",\"atypecode\":\"SJ\",\"Remark\":\"家中有事\"}",
                    check["bizData"][0].ToString(Newtonsoft.Json.Formatting.None));
                // IS_Plan stays a number, and the totals post sets WorkCity to 1 in its paras.
                Assert.Equal(1, (int)shift["bizData"][0]["IS_Plan"]);
                Assert.Equal("2026-03-25", (string)total["bizData"][0]["Term"]);
                Assert.Equal(1, (int)total["paras"]["WorkCity"]);
            }
            // After success the audit row is marked synced, with the audit ids passed as one
            // parameter and split on the server.
            RecordedCommand done = StandInDb.Commands.Last();
            Assert.StartsWith("Update hr_WorkCheckAudit Set [IsSync]=1,[SyncEndTime]='", done.Text);
            Assert.Contains("[SyncResult]=N'同步成功！' Where 1=1  And ID in (select f1 from f_splitstr(@AuditID,','))", done.Text);
            Assert.Equal("88", done["AuditID"]);
            Assert.Contains(StandInDb.Commands, c => c.Text.StartsWith("Declare @ID bigint \nInsert Into System_EHR_OperationLog") && c.Text.Contains("N'同步成功！'"));
        }

        [Fact]
        public void AFailedPostStopsTheSyncAndLeavesTheAuditMarkedFailed()
        {
            string deadUrl;
            using (HttpStandIn server = new HttpStandIn())
            {
                // Only PutData is answered here, and a negative MsgId counts as a failure.
                server.Answer(PutData, "{\"MsgId\":\"-3\",\"Msg\":\"员工不存在\"}");
                Params(new[] { "1040051374", "1", server.BaseUrl });
                SyncWorkClassInfo.Url = null;
                LoadAuditData();

                // PushWorkCheckInfo returns code 2 at once and finishes in the background, so the
                // test waits for the failure mark.
                ReturnCode pushed = new SyncWorkClassInfo().PushWorkCheckInfo("88");

                Assert.Equal(2, pushed.Code);
                Assert.Equal("考勤数据同步中...", pushed.Summary);
                Awaited("[IsSync]=-100", c => c.Text.Contains("[IsSync]=-100"));
                // A single PutData request shows the first failure stops the remaining posts.
                Assert.Single(server.Requests, r => r.Path == PutData);
                // The URL is kept so the next sync aims at a server that is no longer running.
                deadUrl = server.BaseUrl;
            }
            string[] marks = StandInDb.Commands.Where(c => c.Text.StartsWith("Update hr_WorkCheckAudit")).Select(c => c.Text).ToArray();
            // The audit is first marked in progress with code 2 and a sync time, then marked
            // failed with -100.
            Assert.StartsWith("Update hr_WorkCheckAudit Set [IsSync]=2,[SyncResult]=N'考勤数据同步中...',[SyncTime]='", marks[0]);
            Assert.StartsWith("Update hr_WorkCheckAudit Set [IsSync]=-100,[SyncResult]=N'考勤信息同步失败！' Where", marks[1]);
            // The service's own message is logged.
            Assert.Contains(StandInDb.Commands, c => c.Text.Contains("N'员工不存在'"));

            StandInDb.Reset();
            LoadAuditData();
            Params(new[] { "1040051374", "1", deadUrl });
            SyncWorkClassInfo.Url = null;
            // With the server gone, the sync returns -100, and the logged detail starts with the
            // exception prefix.
            ReturnCode unreachable = new SyncWorkClassInfo().SyncWorkCheckInfo("88");
            StandInDb.Fail("HR_WorkCheckWorkClass_Query");
            // When the data query fails, the sync reports its own message instead of posting
            // anything.
            ReturnCode noData = new SyncWorkClassInfo().SyncWorkCheckInfo("88");

            Assert.Equal(-100, unreachable.Code);
            Assert.Equal("考勤信息同步异常！", unreachable.Summary);
            Assert.Equal("查询结果异常，同步失败！", noData.Summary);
            Assert.Contains(StandInDb.Commands, c => c.Text.Contains("N'同步异常,详情:"));
        }
    }
}
