/*
 * Checks the assessment and performance classes by the database commands they send. Each test
 * loads the rows a command should read back through StandInDb, calls one class, then asserts on
 * the recorded SQL text, command type and parameter values, and on the results built from the
 * loaded rows. UserID, Sent and Params come from the Page base; the signed-in user's ID is the
 * 1001 written into the expected SQL. Assertions index StandInDb.Commands from 0, so each test
 * relies on starting with an empty log and on the order of its own calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using COSystemLib.Base;
using HR.Assess;
using Hr.Assess;
using HumanResourceLib.Assess;
using HumanResourceLib.Performance;
using HumanResourceLib.Performance.Entity;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class AssessmentTests : Page
    {
        [Fact]
        public void DetailSavesEachResultThroughItsProcedureAndStopsAtTheFirstRefusal()
        {
            // Each row carries the procedure's answer for one target: target 7 is accepted with
            // 100, and target 8 is refused with -2 and a message of its own.
            StandInDb.Load("HR_Assess_Detail_Save", "TargetID,Code,Summary", new object[] { 7L, 100, "保存成功" }, new object[] { 8L, -2, "指标已锁定" });
            Detail detail = new Detail();

            // The JSON is loose, with unquoted keys and single-quoted strings; FillInfo '95' must
            // reach the procedure as the string "95", as asserted below.
            ReturnCode saved = detail.Save("[{AssessID:5,AssessDepartmentID:10,TargetID:7,FillInfo:'95'}]");
            // The second item, target 8, is refused. The method does not pass the procedure's -2
            // through; it answers -99 with a summary that contains the procedure's message.
            ReturnCode refused = detail.Save("[{AssessID:5,AssessDepartmentID:10,TargetID:7},{AssessID:5,AssessDepartmentID:10,TargetID:8}]");
            // AssessID 0 is rejected, with a message that names the field and the value it had.
            ReturnCode bad = detail.Save("[{AssessID:0,AssessDepartmentID:10,TargetID:7}]");

            Assert.Equal(100, saved.Code);
            Assert.Equal("保存成功", saved.Summary);
            // Command 0 is the first save's call: a stored procedure whose parameters hold the
            // filled value and the session's user ID, which is not taken from the JSON.
            RecordedCommand first = StandInDb.Commands[0];
            Assert.Equal(CommandType.StoredProcedure, first.Type);
            Assert.Equal("95", first["FillInfo"]);
            Assert.Equal(UserID, first["UserID"]);
            // Contains rather than Equal, because the method wraps the procedure's message in text
            // of its own.
            Assert.Equal(-99, refused.Code);
            Assert.Contains("指标已锁定", refused.Summary);
            Assert.Equal(-99, bad.Code);
            Assert.Equal("考核主题AssessID0不正确!", bad.Summary);
            // Counting by text ignores any other command the saves send; only calls to the save
            // procedure are totalled, over all three saves.
            Assert.Equal(3, StandInDb.Commands.Count(c => c.Text == "HR_Assess_Detail_Save"));
        }

        [Fact]
        public void DetailImportStagesEveryRowUnderItsGuidThenMergesThem()
        {
            // The merge procedure's answer; SaveAll hands its summary back unchanged.
            StandInDb.Load("HR_Assess_Detail_SaveAll", "Code,Summary", new object[] { 100, "导入2条" });

            // Both rows share batch GUID g-1 and differ only in department (10 and 11) and value.
            // The trailing "5" and "g-1" name the assessment and the batch that the merge works
            // on.
            ReturnCode rc = new Detail().SaveAll("[{AssessID:5,AssessDepartmentID:10,TargetID:7,FillInfo:'95',GUID:'g-1'},"
                + "{AssessID:5,AssessDepartmentID:11,TargetID:7,FillInfo:'88',GUID:'g-1'}]", "5", "g-1");

            Assert.Equal("导入2条", rc.Summary);
            RecordedCommand[] staged = StandInDb.Commands.Where(c => c.Text.Contains("INSERT INTO HR_AssessDetailTemp")).ToArray();
            // Each row is staged by its own INSERT. The JSON number reaches the command as a long
            // (10L, 11L), so a change of type breaks this Equal.
            Assert.Equal(new object[] { 10L, 11L }, staged.Select(c => c["AssessDepartmentID"]));
            Assert.All(staged, c => Assert.Equal("g-1", c["GUID"]));
            // Index 2 means both staging inserts (commands 0 and 1) are sent before the merge, so
            // the merge only sees the batch after every row is staged.
            RecordedCommand merge = StandInDb.Commands[2];
            Assert.Equal("HR_Assess_Detail_SaveAll", merge.Text);
            // Exactly three parameters, in this order: the assessment ID and GUID as passed
            // (strings), then the session user.
            Assert.Equal(new object[] { "5", "g-1", UserID }, merge.Parameters.Select(p => p.Value));
        }

        [Fact]
        public void AssessOfAddsTheRecordTakesTheNewestIDAndQueriesOnlyManagedDepartments()
        {
            // MaxID is read back from this single row after the insert.
            StandInDb.Load("Hr_AssessOf", "MaxID", new object[] { 17L });
            AssessOf assess = new AssessOf();

            // add answers 1 for the inserted record. Its thirteenth argument, "1001", is the same
            // ID the MAX query below filters on.
            Assert.Equal(1, assess.add("3", "2026年3月考核", "2026-03-01", "2026-03-31", "10", null, "2001", "", "10", "2026-04-02", "", "", "1001", "2026-04-02"));
            // query reads the managed departments from session when it runs, so they are set after
            // add and before query.
            HttpContext.Current.Session["ManageDepartmentsID"] = "10,11";
            assess.query(" And A.AssessID=3");

            Assert.Equal(17L, assess.MaxID);
            // Only the start is fixed: the eleven columns are listed and the values follow inline.
            Assert.StartsWith("INSERT INTO Hr_AssessOf(AssessID,AssessOfName,BeginDate,EndDate,DepartmentID,UserID,AssessDepartmentID,AssessDate,Remark,ActionUserID,ActionDate) VALUES(",
                Sent("INSERT INTO Hr_AssessOf").Text);
            // The new ID is found by MAX(AssessOfID) over this operator's rows, not from the
            // insert statement itself.
            Assert.EndsWith("Where ActionUserID=1001", Sent("MAX(AssessOfID)").Text);
            // The returned command is discarded; the call only requires that an operation-log
            // command was sent.
            Sent("System_OperationLog");
            string sql = Sent("Order by A.AssessDate").Text;
            // The session value "10,11" goes into the IN list as it stands, with the two spaces
            // before IN.
            Assert.Contains("DepartmentID  IN(10,11)", sql);
            // The caller's condition is appended verbatim, just before the ordering.
            Assert.Contains(" And A.AssessID=3 Order by", sql);
        }

        [Fact]
        public void AssessSetListSetReadsTheTreeAndSavesItsItems()
        {
            // One node of the item tree, read back by findA.
            StandInDb.Load("Hr_AssessSetList", "AssessListID,AssessListName", new object[] { "12", "出勤" });
            AssessSetListSet list = new AssessSetListSet();

            Assert.Equal("出勤", list.findA("3").Rows[0]["AssessListName"]);
            // The seventh argument "1" ends up as the integer 1 in IsAdd, as asserted below.
            Assert.Equal(1, list.add("3", "12", "0", "1", "100", "", "1", "出勤", ""));
            // The last argument, 21, is the ListID that the UPDATE targets.
            Assert.Equal(1, list.update("3", "13", "12", "2", "40", "{[出勤][12]}", "0", "", "", "21"));
            // "21,22" are the items to keep; every other item of assessment 3 is deleted.
            Assert.Equal(1, list.delete("3", "21,22"));

            // findA goes through a #FileList temp table and passes the assessment as
            // InputAssessID.
            Assert.Equal("3", Sent("#FileList")["InputAssessID"]);
            Assert.Equal(1, Sent("INSERT INTO Hr_AssessSetList")["IsAdd"]);
            // Every column is a parameter, but the ListID is written into the WHERE clause.
            Assert.Equal("UPDATE Hr_AssessSetList SET AssessID=@AssessID,AssessListID=@AssessListID,FatherID=@FatherID,LayerID=@LayerID,"
                + "AssessScore=@AssessScore,Formula=@Formula,IsAdd=@IsAdd,AssessDepict=@AssessDepict,Remark=@Remark WHERE 1=1 AND ListID=21", Sent("UPDATE Hr_AssessSetList").Text);
            // The keep list becomes NOT IN, scoped to AssessID 3 so that other assessments' items
            // stay.
            Assert.Equal("DELETE FROM Hr_AssessSetList WHERE 1=1 AND AssessID=3 And ListID NOT IN (21,22)", Sent("DELETE FROM Hr_AssessSetList").Text);
        }

        [Fact]
        public void AssessSetListSetDeletesEveryItemWhenNoneIsKept()
        {
            Assert.Equal(1, new AssessSetListSet().delete("3", ""));

            // With nothing to keep, the NOT IN clause is left out entirely and every item of
            // assessment 3 goes. SQL Server would reject an empty NOT IN ().
            Assert.Equal("DELETE FROM Hr_AssessSetList WHERE 1=1 AND AssessID=3", Sent("DELETE FROM Hr_AssessSetList").Text);
        }

        [Fact]
        public void AssessPlanIsAddedByProcedureAndOnlyAnUnstartedOneMayChange()
        {
            HR_Assess assess = new HR_Assess();

            // Seventeen positional arguments. The first is the title and the fourteenth is the
            // assessed user "2001"; both are checked below as named parameters.
            Assert.Equal(100, assess.Add("2026年度考核", "2026-01", "0", "", "<xml1/>", "<xml2/>", "1", "10", "1", "", "", "", "", "2001", "李四", "", "").Code);
            // Status 0 lets CanOperate answer true; the status 1 loaded next makes it answer
            // false.
            StandInDb.Load("HR_Assess", "ID,Status", new object[] { 5L, 0 });
            Assert.True(assess.CanOperate(5));
            StandInDb.Load("HR_Assess", "ID,Status", new object[] { 6L, 1 });
            Assert.False(assess.CanOperate(6));

            RecordedCommand add = Sent("Hr_Assess_Add");
            Assert.Equal(CommandType.StoredProcedure, add.Type);
            Assert.Equal("2026年度考核", add["title"]);
            Assert.Equal("2001", add["AssessUserID"]);
            Assert.Equal(UserID, add["UserID"]);
            // The plan ID is compared as a quoted string literal, not bound as a parameter.
            Assert.EndsWith("WHERE ID  =  '6'", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void AssessFormulaScoresTheItemLeftToRightAndCarriesTheChangeToItsParent()
        {
            // Score sums per item: item 12 totals 8.5 and item 13 totals 2.
            StandInDb.Load("Hr_AssessOfList", "SumAssessScore,ListID", new object[] { 8.5m, "12" }, new object[] { 2m, "13" });
            DataTable items = new DataTable();
            items.Columns.Add("LayerID", typeof(long));
            items.Columns.Add("Formula");
            items.Columns.Add("ListScore", typeof(decimal));
            // The layer-1 parent, whose ListScore of 50 already includes its children's 20 and 30.
            items.Rows.Add(1L, "", 50m);
            // Each {[name][ID]} is replaced by that item's sum, and [加] [乘] [除] are applied in
            // reading order, not by precedence. With precedence the result would be 8.5 + 3*2/4 =
            // 10 instead.
            items.Rows.Add(2L, "{[出勤][12]}[加]3[乘]{[绩效][13]}[除]4", 20m);
            // A layer-2 row without a formula keeps its 30 and leaves the parent alone.
            items.Rows.Add(2L, "", 30m);

            // After the table come user 2001, department 10, an empty filter and the period
            // bounds.
            new AssessOfListSet().Formula(items, "2001", "10", "", "2026-03-01", "2026-03-31");

            // (8.5 + 3) * 2 / 4 = 5.75, rounded to 6; the parent's 50 loses the old 20 and gains 6
            Assert.Equal(new[] { 36m, 6m, 30m }, items.Rows.Cast<DataRow>().Select(r => (decimal)r["ListScore"]));
            RecordedCommand sum = StandInDb.Commands[0];
            // When a user is given, the sum is filtered on B.UserID.
            Assert.Contains("And B.UserID=@UserID", sum.Text);
            // The parameters are item ID, user and the period; department "10" is not among them.
            Assert.Equal(new object[] { "12", "2001", "2026-03-01", "2026-03-31" }, sum.Parameters.Select(p => p.Value));
            // With no user, department or filter, the sum is 0.
            Assert.Equal(0m, new AssessOfListSet().SumAssessScore("12", "", "", "", "2026-03-01", "2026-03-31"));
            // Two commands in all, across the formula and the empty-filter sum.
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void AssessItemIsAddedAndKeptWhileAKindUsesIt()
        {
            AssessOfSet set = new AssessOfSet();

            // The Hashtable keys become bracketed columns, and each value becomes an N'' literal.
            Assert.Equal(100, set.Add(new Hashtable { { "AssessListName", "出勤" }, { "Config", "Table=HR_WorkCheck" } }).Code);
            Assert.Equal(100, set.Del("12").Code);
            // The refusal row the delete batch reads back when a kind already uses the item.
            StandInDb.Load("Hr_AssessSetList", "NS_Code,NS_Summary", new object[] { -99, "考核种类已经调用本项目！" });
            ReturnCode refused = set.Del("12");

            // Insert, then SCOPE_IDENTITY into @ID; every statement ends with " \n".
            Assert.Equal("Declare @ID bigint \nInsert Into Hr_AssessOfSet([AssessListName],[Config]) Values(N'出勤',N'Table=HR_WorkCheck') \nSelect @ID=SCOPE_IDENTITY() \n",
                StandInDb.Commands[0].Text);
            // The ID is written inline into IN(...).
            Assert.Contains("Delete Hr_AssessOfSet Where AssessListID IN(12)", StandInDb.Commands[1].Text);
            // The batch carries its own refusal: a Select of -99 and the message, read back
            // through the NS_Code and NS_Summary columns into the ReturnCode.
            Assert.Contains("Select -99 NS_Code,'考核种类已经调用本项目！' NS_Summary", StandInDb.Commands[2].Text);
            Assert.Equal(-99, refused.Code);
            Assert.Equal("考核种类已经调用本项目！", refused.Summary);
        }

        [Fact]
        public void AssessKindIsAddedWithItsNewIDAndKeptOnceAssessmentsUseIt()
        {
            // The new kind's ID comes back in a MaxID column after the insert.
            StandInDb.Load("Hr_AssessSet", "MaxID", new object[] { 4L });
            AssessSet set = new AssessSet();

            Assert.Equal(1, set.add("月度考核", "3", "1", "30", "销售经理", ""));
            // The usage check reads Hr_AssessOf; this row makes Del report the kind as in use.
            StandInDb.Load("Hr_AssessOf", "NS_Code,NS_Summary", new object[] { -99, "考核种类已经被使用！" });
            ReturnCode refused = set.Del("4");

            Assert.Equal(4L, set.MaxID);
            // Unlike AssessOfSet.Add, the kind insert is fully parameterised.
            Assert.Equal("INSERT INTO Hr_AssessSet(AssessName,AssessCycle,AssessType,PostID,PostName,Remark) VALUES(@AssessName,@AssessCycle,@AssessType,@PostID,@PostName,@Remark)",
                Sent("INSERT INTO Hr_AssessSet").Text);
            Assert.Equal(-99, refused.Code);
            Assert.Equal("考核种类已经被使用！", refused.Summary);
            // As with items, the refusal text is part of the delete batch itself.
            Assert.Contains("Select -99 NS_Code,'考核种类已经被使用！' NS_Summary", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void TargetKindIsSavedFromThePageStringAndItsNameMustBeFree()
        {
            TargetKind kind = new TargetKind();

            // No ID in the page string means insert. OrderID stays a string and is written as
            // N'1'.
            Assert.Equal(100, kind.Save("KindName=职能部门模板&OrderID=1").Code);
            // ID=4 switches to an update of row 4, setting only the given field plus the update
            // stamps.
            Assert.Equal(100, kind.Save("ID=4&KindName=分子公司模板").Code);
            StandInDb.Load("HR_AssessTarget_Kind", "KindName", new object[] { "职能部门模板" });

            // CheckName(0, …) checks a new kind's name; a name already present answers -100.
            Assert.Equal(-100, kind.CheckName(0, "职能部门模板").Code);
            Assert.Equal(100, kind.CheckName(0, "专业公司模板").Code);
            // Columns appear in alphabetical order. User IDs and GetDate() are written bare, page
            // values as N'' literals, and CreateUserID is set only on insert.
            Assert.Equal("Insert Into HR_AssessTarget_Kind([CreateUserID],[KindName],[OrderID],[UpdateTime],[UpdateUserID]) Values(1001,N'职能部门模板',N'1',GetDate(),1001) \n",
                StandInDb.Commands[0].Text);
            Assert.Equal("Update HR_AssessTarget_Kind Set [KindName]=N'分子公司模板',[UpdateTime]=GetDate(),[UpdateUserID]=1001 Where 1=1 AND ID=4 \n",
                StandInDb.Commands[1].Text);
        }

        [Fact]
        public void TargetLibrarySavesFormulasWithEnglishSymbolsAndRefusesATakenName()
        {
            TargetLibrary library = new TargetLibrary();

            // The formula arrives with full-width brackets, ÷, × and full-width digits.
            Assert.Equal(100, library.Save("ID=21&TargetName=回款率&Express=（回款÷应收）×１００").Code);
            StandInDb.Load("HR_AssessTarget_Library", "TargetName", new object[] { "回款率" });
            ReturnCode taken = library.CheckTargetName(0, "回款率");

            // Express holds the converted ASCII form, while ExpressChinese keeps the text as it
            // was typed.
            Assert.Equal("Update HR_AssessTarget_Library Set [Express]=N'(回款/应收)*100',[ExpressChinese]=N'（回款÷应收）×１００',[TargetName]=N'回款率',"
                + "[UpdateTime]=GetDate(),[UpdateUserID]=1001 Where 1=1 AND ID=21 \n", StandInDb.Commands[0].Text);
            Assert.Equal(-100, taken.Code);
            // The refusal quotes the taken name back.
            Assert.Equal("在考核指标中已存在名称为‘回款率’的考核指标，不能新增", taken.Summary);
        }

        [Fact]
        public void TargetIsSavedForTheAssessmentAndItsYearDeletedByProcedure()
        {
            // The year-delete procedure's answer, which is returned unchanged.
            StandInDb.Load("HR_AssessSyearTarget_Del", "Code,Summary", new object[] { -1, "该年度已有考核数据" });
            Target target = new Target();

            // Only QuarterExpress is given: × becomes * and the full-width digits become ASCII.
            // ExpressChinese is NULL because no Express was sent.
            Assert.Equal(100, target.Save("AssessID=9&TargetName=回款率&Power=30&QuarterExpress=回款×０.３").Code);
            ReturnCode refused = target.Del(9);

            Assert.Equal("Insert Into HR_AssessTarget([AssessID],[CreateUserID],[ExpressChinese],[Power],[QuarterExpress],[TargetName],[UpdateTime]) "
                + "Values(N'9',1001,NULL,N'30',N'回款*0.3',N'回款率',GetDate()) \n", StandInDb.Commands[0].Text);
            // Del passes the ID to the procedure as a long.
            Assert.Equal(9L, Sent("HR_AssessSyearTarget_Del")["ID"]);
            // The -1 is passed through as it is, whereas Detail.Save turns refusals into -99.
            Assert.Equal(-1, refused.Code);
            Assert.Equal("该年度已有考核数据", refused.Summary);
        }

        [Fact]
        public void TargetValueSavesTheFilledTargetsOfTheLibraryAndLogsTheirChanges()
        {
            // Three library targets; the values are matched to them by TargetName to find their
            // IDs.
            StandInDb.Load("HR_AssessTarget_Library", "ID,TargetName", new object[] { 21L, "回款率" }, new object[] { 22L, "满意度" }, new object[] { 23L, "人均产值" });
            // ID 0 means a new value record. The keys named after targets carry filled values, and
            // target 23 has none.
            Hashtable ht = new Hashtable { { "ID", "0" }, { "Kind", "3" }, { "Year", "202603" }, { "Quarter", "0" }, { "回款率", "95.5" }, { "满意度", "0" } };

            Assert.Equal(100, new TargetValue().SaveValue(ht).Code);

            // Everything goes in one batch: insert the header, take its ID into @ID, then write
            // each filled target against @ID.
            string sql = Sent("HR_AssessTargetValue_Detail").Text;
            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_AssessTargetValue([CreateTime],[CreateUserID],[Kind],[Quarter],[UpdateTime],[UpdateUserId],[Year]) Values(", sql);
            // Kind, Quarter and Year go in as N'' strings, in column order.
            Assert.Contains(",N'1001',N'3',N'0',", sql);
            Assert.Contains(",N'1001',N'202603') \nSelect @ID=SCOPE_IDENTITY() \n", sql);
            // A filled target is updated where it exists; the SELECT below inserts it otherwise.
            Assert.Contains("UPDATE HR_AssessTargetValue_Detail SET FillInfo='95.5',UpdateTime=GETDATE(),UpdateUserID=1001 \nWHERE ValueID=@ID AND TargetID='21' \n", sql);
            Assert.Contains("SELECT @ID,'21','95.5',GETDATE(),1001,GETDATE(),1001 \n", sql);
            // Target 22's value "0" still produces a statement; zero is not treated as empty.
            Assert.Contains("WHERE ValueID=@ID AND TargetID='22' \n", sql);
            // The whole batch holds exactly one ELSE.
            Assert.Single(Regex.Matches(sql, "ELSE"));
            // A target missing from the Hashtable gets no statement at all.
            Assert.DoesNotContain("TargetID=23", sql);
        }

        [Fact]
        public void AssessUsersAreAddedAndSentBackOneStep()
        {
            PRUserAssess users = new PRUserAssess();

            // Assessment 9, department 31, two users; the procedure also gets a constant 1 and the
            // session user.
            Assert.Equal(100, users.UsersAdd("9", "31", "2001,2002").Code);
            Assert.Equal(100, users.SendBack("9", "31", "1").Code);
            users.SendBack("9", "31,32", "2");
            // Step 3 sends nothing, which is why the count below is 3: one add and two send-backs.
            users.SendBack("9", "31", "3");

            RecordedCommand add = StandInDb.Commands[0];
            Assert.Equal("HR_AssessUsers_Add", add.Text);
            Assert.Equal(new object[] { "9", "31", "2001,2002", 1, UserID }, add.Parameters.Select(p => p.Value));
            Assert.Equal(3, StandInDb.Commands.Count);
            // Step 1 sets ChargeStatus back to 1 and clears ChargeTime; step 2 sets it to 2 and
            // clears ManageTime.
            Assert.Contains("set ChargeStatus=1,ChargeTime=null", StandInDb.Commands[1].Text);
            // The department list travels as one string parameter.
            Assert.Equal("31,32", StandInDb.Commands[1]["AssessDepartmentID"]);
            Assert.Contains("set ChargeStatus=2,ManageTime=null", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void UserAssessTotalsTheFloatSalaryAndUnchecksTheGivenRows()
        {
            // The null salary row checks that a missing value does not break the total.
            StandInDb.Load("HR_UserAssess_Query", "UserName,FloatSalaryMoney", new object[] { "李四", 1200.50m }, new object[] { "王五", null }, new object[] { "赵六", 800m });
            HR_UserAssess assess = new HR_UserAssess();

            // 1200.50 + 800 = 2000.50, with the null row adding nothing; the total comes back as a
            // string with two decimals.
            Assert.Equal("2000.50", assess.GetTotal(new Hashtable { { "@AssessDate", "2026-03" } }));
            // The ID list arrives quoted, spaced and with a trailing comma. It is cleaned to "5"
            // and "6" and bound as @ID0 and @ID1.
            Assert.Equal(100, assess.UnCheck("'5', 6,").Code);

            Assert.Equal(UserID, Sent("HR_UserAssess_Query")["UserID"]);
            RecordedCommand uncheck = Sent("Update A Set CheckStatus=0");
            Assert.Contains("UpdateUserID='1001'", uncheck.Text);
            // Only rows that are still checked (CheckStatus=1) are unchecked.
            Assert.Contains("Where ID in(@ID0,@ID1) AND A.CheckStatus=1", uncheck.Text);
            Assert.Equal(new object[] { "5", "6" }, uncheck.Parameters.Select(p => p.Value));
        }

        [Fact]
        public void UserAssessAdjustmentIsSavedByProcedureAndListedPerAssessment()
        {
            StandInDb.Load("HR_UserAssessAdjustLog", "UserAssessID,OldScore,NewScore", new object[] { "9", 85m, 92m }, new object[] { "10", 70m, 75m });
            Hr_UserAssessAdjustLog log = new Hr_UserAssessAdjustLog();

            // An empty Remark is sent as DBNull, as asserted below.
            Assert.Equal(100, log.Save(new Hashtable { { "@UserAssessID", "9" }, { "@AssessScore", "92" }, { "@Remark", "" } }).Code);
            DataTable rows = log.Query("9");

            RecordedCommand save = Sent("HR_UserAssess_AdjustScore");
            Assert.Equal(DBNull.Value, save["Remark"]);
            Assert.Equal(UserID, save["UserID"]);
            // Of the two loaded rows, only UserAssessID 9's comes back.
            Assert.Equal(92m, Assert.Single(rows.Rows.Cast<DataRow>())["NewScore"]);
        }

        [Fact]
        public void UpperLimitIsInsertedUpdatedByItsIDAndDeleted()
        {
            HR_UserAssessUpperLimit limit = new HR_UserAssessUpperLimit();

            // No ID means insert. The decimal 1.5 is written bare, while Kind becomes N'2'.
            limit.Save(new Hashtable { { "Kind", "2" }, { "UpperLimit", 1.5m } });
            // ID 6 switches to an update by that ID.
            limit.Save(new Hashtable { { "ID", "6" }, { "UpperLimit", 1.2m } });
            Assert.Equal(100, limit.Delete("6").Code);
            Assert.Equal(100, limit.Delete("7,8").Code);

            Assert.Equal("Insert Into HR_UserAssess_UpperLimitSet([CreateDate],[CreateUserID],[Kind],[UpdateDate],[UpperLimit]) Values(GetDate(),1001,N'2',GetDate(),1.5) \n",
                StandInDb.Commands[0].Text);
            Assert.Equal("Update HR_UserAssess_UpperLimitSet Set [UpdateDate]=GetDate(),[UpdateUserID]=1001,[UpperLimit]=1.2 Where 1=1 AND ID=6 \n",
                StandInDb.Commands[1].Text);
            // A single ID is still bound as @ID0, the same shape as a list.
            Assert.Equal("6", StandInDb.Commands[2]["ID0"]);
            // "7,8" becomes two parameters in one IN list.
            Assert.Equal("DELETE FROM HR_UserAssess_UpperLimitSet WHERE ID IN(@ID0,@ID1)", StandInDb.Commands[3].Text);
            Assert.Equal(new object[] { "7", "8" }, StandInDb.Commands[3].Parameters.Select(p => p.Value));
        }

        [Fact]
        public void IndicatorQueryReturnsTheCountAndThePage()
        {
            // The procedure's first result holds the total.
            StandInDb.Load("HR_Per_Indicator_Query", "Total", new object[] { 2 });
            // LoadNext supplies the same procedure's second result, the page rows.
            StandInDb.LoadNext("HR_Per_Indicator_Query", "ID,Name", new object[] { 5L, "销售提成" }, new object[] { 6L, "服务提成" });
            long total;

            DataTable page = new PerIndicator().Query(new Hashtable { { "PageIndex", 1 }, { "PageSize", 20 } }, out total);

            // The int 2 of the first result comes out as a long total.
            Assert.Equal(2L, total);
            Assert.Equal(new[] { "销售提成", "服务提成" }, page.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            // PageSize is bound as the int that was given, not as a string.
            Assert.Equal(20, Sent("HR_Per_Indicator_Query")["PageSize"]);
        }

        [Fact]
        public void NewIndicatorIsInsertedWithItsCommissionAndGrantLists()
        {
            // With no ID set, Save inserts. The remark O'K checks quote escaping in the inlined
            // list values.
            HRPerIndicatorEntity indicator = new HRPerIndicatorEntity
            {
                Name = "销售提成", OrderNo = 2, Enable = 1,
                CmList = new List<HRPerIndicatorCommissionEntity> { new HRPerIndicatorCommissionEntity { ContractType = 1, YearStart = 2024, YearEnd = 2026, UpperPercent = 12.5m, Remarks = "O'K" } },
                GtList = new List<HRPerIndicatorGrantEntity> { new HRPerIndicatorGrantEntity { MonthFormula = "回款*0.1", DepartmentID = 10, DepartmentName = "销售部" } }
            };

            Assert.Equal(100, new PerIndicator().Save(indicator).Code);

            // Indicator, commissions and grants all go in one command.
            RecordedCommand save = StandInDb.Commands.Single();
            // The new indicator's ID is taken from @@IDENTITY and reused as PID. List values are
            // inlined, with ' doubled and unset fields as NULL, while the indicator row itself
            // uses parameters.
            Assert.Equal(new[]
            {
                "declare @indentity int ",
                "insert HR_Per_Indicator(Name,OrderNo,Enable,Remarks,CreateUserID,CreateUserName,CreateTime,UpdateUserID,UpdateUserName,UpdateTime) "
                    + "values(@Name,@OrderNo,@Enable,@Remarks,@CreateUserID,@CreateUserName,getdate(),@UpdateUserID,@UpdateUserName,getdate())  ",
                "select @indentity = @@IDENTITY  ",
                "insert HR_Per_Indicator_Commission(PID,ContractType,YearStart,YearEnd,UpperPercent,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                    + "values(@indentity,1,2024,2026,12.5,'O''K',1001,getdate(),1001,getdate()) ",
                "insert HR_Per_Indicator_Grant(PID,MonthFormula,YearFormula,DepartmentID,DepartmentName,UserID,UserName,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                    + "values(@indentity,'回款*0.1',NULL,10,'销售部',NULL,NULL,NULL,1001,getdate(),1001,getdate()) "
            }, save.Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            // The first six parameters are all strings: Name, OrderNo, Enable, an empty Remarks
            // for the unset value, then the creating user's ID and name.
            Assert.Equal(new object[] { "销售提成", "2", "1", "", "1001", "张三" }, save.Parameters.Take(6).Select(p => p.Value));
        }

        [Fact]
        public void SavedIndicatorInsertsUpdatesOrDeletesEachListEntryByItsIDAndIsDelete()
        {
            // ID 5 makes Save update the indicator, and each list entry then picks its own
            // statement.
            HRPerIndicatorEntity indicator = new HRPerIndicatorEntity
            {
                ID = 5, Name = "销售提成",
                CmList = new List<HRPerIndicatorCommissionEntity>
                {
                    new HRPerIndicatorCommissionEntity { ID = 0, ContractType = 2 },
                    new HRPerIndicatorCommissionEntity { ID = 31, IsDelete = 1, ContractType = 2 },
                    new HRPerIndicatorCommissionEntity { ID = 32, IsDelete = 0, ContractType = 1, YearStart = 2027, UpperPercent = 8m }
                },
                GtList = new List<HRPerIndicatorGrantEntity> { new HRPerIndicatorGrantEntity { ID = 41, MonthFormula = "回款*0.2", UserID = 2001, UserName = "李四" } }
            };

            Assert.Equal(100, new PerIndicator().Save(indicator).Code);

            RecordedCommand save = StandInDb.Commands.Single();
            // Commission ID 0 is inserted under PID 5. ID 31 with IsDelete 1 is only flagged. ID
            // 32 is rewritten in full, with unset fields as NULL, and grant 41 is rewritten the
            // same way.
            Assert.Equal(new[]
            {
                "update HR_Per_Indicator set Name=@Name,OrderNo=@OrderNo,Enable=@Enable,Remarks=@Remarks,UpdateUserID=@UpdateUserID,UpdateUserName=@UpdateUserName,UpdateTime=getdate() where ID=@ID ",
                "insert HR_Per_Indicator_Commission(PID,ContractType,YearStart,YearEnd,UpperPercent,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                    + "values(5,2,NULL,NULL,NULL,NULL,1001,getdate(),1001,getdate()) ",
                "update HR_Per_Indicator_Commission set IsDelete = 1 where ID=31 ",
                "update HR_Per_Indicator_Commission set ContractType=1,YearStart=2027,YearEnd=NULL,UpperPercent=8,Remarks=NULL,UpdateUserID=1001,UpdateTime=getdate() where ID=32 ",
                "update HR_Per_Indicator_Grant set MonthFormula='回款*0.2',YearFormula=NULL,DepartmentID=NULL,DepartmentName=NULL,UserID=2001,UserName='李四',Remarks=NULL,"
                    + "UpdateUserID=1001,UpdateTime=getdate() where ID=41 "
            }, save.Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            // The indicator ID is bound as the string "5".
            Assert.Equal("5", save["ID"]);
        }

        [Fact]
        public void CommissionIsListedPerIndicatorUpdatedByItsIDAndMarkedDeleted()
        {
            StandInDb.Load("HR_Per_Indicator_Commission", "PID,ContractType,UpperPercent", new object[] { "5", 1, 12.5m }, new object[] { "6", 1, 9m });
            PerIndicatorCommission commission = new PerIndicatorCommission();

            // Filtering by PID leaves only indicator 5's row.
            Assert.Equal(12.5m, Assert.Single(commission.Query(new Hashtable { { "PID", "5" } }).Rows.Cast<DataRow>())["UpperPercent"]);
            // Update sets only the columns present in the Hashtable; ID becomes the WHERE
            // parameter.
            Assert.Equal(1, commission.Update(new Hashtable { { "ID", "31" }, { "UpperPercent", "15" } }));
            Assert.Equal(1, commission.Delete(32));

            Assert.Equal("UPDATE HR_Per_Indicator_Commission SET UpperPercent=@UpperPercent WHERE 1=1 AND ID=@ID", StandInDb.Commands[1].Text);
            Assert.Equal("31", StandInDb.Commands[1]["ID"]);
            // Delete only flags IsDelete, and writes the ID into the WHERE clause.
            Assert.Equal("UPDATE HR_Per_Indicator_Commission SET IsDelete=@IsDelete WHERE 1=1 AND ID =32", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void GrantPeopleAreAddedAndTheIndicatorsGrantsListed()
        {
            StandInDb.Load("HR_Per_Indicator_Grant", "PID,MonthFormula", new object[] { "5", "回款*0.1" }, new object[] { "6", "回款*0.3" });
            PerIndicatorGrant grant = new PerIndicatorGrant();

            // The insert columns follow sorted key order: CompFactor, PID, UserID.
            Assert.Equal(1, grant.Add(new Hashtable { { "PID", "5" }, { "UserID", "2001" }, { "CompFactor", "80" } }));
            DataTable rows = grant.Query(new Hashtable { { "PID", "5" } });

            Assert.Equal("INSERT INTO HR_Per_Indicator_Grant(CompFactor,PID,UserID) VALUES(@CompFactor,@PID,@UserID)", StandInDb.Commands[0].Text);
            // Only PID 5's grant comes back.
            Assert.Equal("回款*0.1", Assert.Single(rows.Rows.Cast<DataRow>())["MonthFormula"]);
        }

        [Fact]
        public void SalesGrantIsPivotedIntoOneColumnPerIndicator()
        {
            // Two indicators of PID 5; the apostrophe in the second name checks the quoting of a
            // column alias.
            StandInDb.Load("HR_Per_Grant_Sales", "PID,IndicatorID,IndicatorName,OrderNo", new object[] { "5", "7", "提成", 1 }, new object[] { "5", "8", "O'K奖", 2 });
            PerGrantSales sales = new PerGrantSales();

            // The indicators are read first (command 0), then the pivot is sent (command 1).
            sales.QuerySalesByPID("5");
            // PID 6 has no indicators, so the result is empty and no pivot is sent; that makes
            // three commands in all.
            Assert.Equal(0, sales.QuerySalesByPID("6").Rows.Count);

            RecordedCommand pivot = StandInDb.Commands[1];
            // There is one SUM(CASE…) column per indicator, named after it with ' doubled. The
            // parameters are the indicator IDs in order, then PID.
            Assert.Equal("SELECT UserID,UserName,MedalType,SUM(CASE WHEN IndicatorID = @IndicatorID0 THEN Amount ELSE 0 end) AS '提成',"
                + "SUM(CASE WHEN IndicatorID = @IndicatorID1 THEN Amount ELSE 0 end) AS 'O''K奖' FROM HR_Per_Grant_Sales  with(nolock) WHERE PID = @PID GROUP BY UserID,UserName,MedalType", pivot.Text);
            Assert.Equal(new object[] { "7", "8", "5" }, pivot.Parameters.Select(p => p.Value));
            Assert.Equal(3, StandInDb.Commands.Count);
            Assert.Equal(1, sales.Delete(61));
            // Deleting a sales grant flags IsDelete, with the ID written inline.
            Assert.Equal("UPDATE HR_Per_Grant_Sales SET IsDelete=@IsDelete WHERE 1=1 AND ID =61", StandInDb.Commands[3].Text);
        }

        [Fact]
        public void ServiceGrantIsListedPerIndicatorAndUpdatedByItsID()
        {
            StandInDb.Load("HR_Per_Grant_Service", "PID,UserName,ServicePoint", new object[] { "5", "李四", 3000m });
            PerGrantService service = new PerGrantService();

            Assert.Equal(3000m, Assert.Single(service.Query(new Hashtable { { "PID", "5" } }).Rows.Cast<DataRow>())["ServicePoint"]);
            // Only SettleMonth is set; ID 51 becomes the WHERE parameter.
            Assert.Equal(1, service.Update(new Hashtable { { "ID", "51" }, { "SettleMonth", "2026-03" } }));

            Assert.Equal("UPDATE HR_Per_Grant_Service SET SettleMonth=@SettleMonth WHERE 1=1 AND ID=@ID", StandInDb.Commands[1].Text);
            Assert.Equal("51", StandInDb.Commands[1]["ID"]);
        }
    }
}
