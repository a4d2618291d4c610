/*
 * Tests of the Welfare, WelfareHistory and WellBatchAdjustResult classes, which check the SQL text
 * and parameters each call sends and the ReturnCode it answers. Each test calls the classes, then
 * reads StandInDb.Commands, or the command Sent returns for a piece of text, to compare fragments
 * of the generated SQL. StandInDb.Load supplies the rows a query reads back, StandInDb.Fail makes
 * a table fail, and Params sets parameter rows. In every expected text, 1001 is the acting user's
 * ID.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using COSystemLib.Base;
using HumanResourceLib.Salary;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class WelfareTests : Page
    {
        [Fact]
        public void WelfareUserSaveLogsAndSetsEachUsersBaseFromItsStartDate()
        {
            // Two records are joined by ζ. The second has UserID=0, and the remark holds an
            // apostrophe so the test can check that it is written doubled.
            ReturnCode rc = new Welfare().UserSave("UserID=1002&WellID=3&Money=1200.5&StartDate=2026-04-01ζUserID=0&WellID=3&Money=1", "调'整");

            Assert.Equal(100, rc.Code);
            string sql = StandInDb.Commands.Single().Text;
            // The start date goes into the SQL through DateTime.ToString in the current culture,
            // so the expected text is built the same way. The logged start becomes the later of
            // the newest logged date for user 1002 and item 3, and 2026-04-01.
            string start = new DateTime(2026, 4, 1).ToString();
            foreach (string part in new[] { " select @IsNew = ParamValue from System_ParamValue where ParamTypeID='1040060525' and ParamValueID=1",
                "SELECT @StartDate=IsNull(Max(StartDate),'1900-01-01') FROM HR_SalaryUserWellLog H WITH(NOLOCK) WHERE H.UserID=1002 AND H.WellID=3",
                "Select @StartDate=Case When @StartDate>'" + start + "' Then @StartDate Else '" + start + "' End",
                "Select 1002,3,Money,1200.5,1001,@StartDate,1001,GetDate(),'调''整',0 From HR_SalaryUserWell Where  UserID=1002 And WellID=3",
                "Update HR_SalaryUserWell Set [Money]=1200.5  Where UserID=1002 And WellID=3",
                "exec('Update dbo.HR_SalaryTotalWelfare Set ['+@WellName+']=1200.5  Where UserID=1002')" })
                Assert.Contains(part, sql);
            // Splitting on the marker and skipping the first piece leaves exactly one piece, so
            // the marker appears once and the UserID=0 record adds no block of its own.
            Assert.Single(sql.Split(new[] { ">=@CompareDay" }, StringSplitOptions.None).Skip(1));
        }

        [Fact]
        public void WelfareBatchSetsTheBaseOfTheRightfulUsersAndCountsThem()
        {
            // These rows for parameter types 10402004 and 1040060525 are what the assertions about
            // the business-right join and CloseMonth depend on.
            Params(new[] { "10402004", "1", "1" }, new[] { "1040060525", "1", "1" });
            // The count the batch reads back is 3, and it comes back as rc.Code.
            StandInDb.Load("System_Users", "C", new object[] { 3 });
            // For example, April 2026 gives 2026*100+4 = 202604, the expected CloseMonth.
            int month = DateTime.Now.Year * 100 + DateTime.Now.Month;

            ReturnCode rc = new Welfare().UserBatchSave(" AND A.DepartmentID=10", "WellID=3&Money=500");
            RecordedCommand batch = Sent("CREATE TABLE #User");
            StandInDb.Reset();

            Assert.Equal(3, rc.Code);
            Assert.Contains("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=1001 And UB.BusinessID=A.Business", batch.Text);
            // The caller's filter is placed after "Where 1=1" and is followed by fixed conditions
            // on isDifficulty and IsSalary.
            Assert.Contains(" Where 1=1 \n AND A.DepartmentID=10 And A.isDifficulty IN(1,2,3) And A.IsSalary=1 \n", batch.Text);
            // WellID and Money stay strings from the query string and CreateUserID is the string
            // "1001", while CloseMonth is an int.
            Assert.Equal(new object[] { "3", "500", month, "1001" }, new[] { "WellID", "Money", "CloseMonth", "CreateUserID" }.Select(n => batch[n]).ToArray());
            // After Reset no rows or parameters are loaded, so the expected count is 0, the
            // business-right join is absent and CloseMonth is null.
            Assert.Equal(0, new Welfare().UserBatchSave("", "WellID=3&Money=500").Code);
            Assert.DoesNotContain("UB.BusinessID", Sent("CREATE TABLE #User").Text);
            Assert.Null(Sent("CREATE TABLE #User")["CloseMonth"]);
        }

        [Fact]
        public void WelfareUserListMasksNamesAndIDCardsUnlessTheUserMayViewThem()
        {
            Welfare welfare = new Welfare();

            // No System_RoleRight row is loaded yet, so this first list is the masked one.
            welfare.QueryUser(" AND A.DepartmentID=10");
            StandInDb.Load("System_RoleRight", "RoleID,MenuID", new object[] { 1L, "1040052010" });
            welfare.QueryUser(" AND A.DepartmentID=10");

            RecordedCommand[] lists = StandInDb.Commands.Where(c => c.Text.StartsWith("Select ")).ToArray();
            // With the mask, an 18-character ID card shows its first four and last four characters
            // around six asterisks.
            Assert.Contains("LEFT(A.PostTitle,4) + '******' + RIGHT(A.PostTitle,4) AS Idcard", lists[0].Text);
            Assert.StartsWith("Select A.UserName AS Name, A.PostTitle AS Idcard", lists[1].Text);
            Assert.Contains("DR.UserID=1001 And DR.DepartmentID=D.DepartmentID", lists[1].Text);
            Assert.Contains("Where 1=1  AND A.DepartmentID=10 Order by", lists[1].Text);
            // Viewing rights are decided by the role right for menu 1040052010 held by user 1001.
            Assert.EndsWith("where sr.MenuID='1040052010' and su.UserID=1001", StandInDb.Commands.First(c => c.Text.Contains("System_RoleRight")).Text);
        }

        [Fact]
        public void WelfareItemIsSavedWithItsTotalsColumnAndAnswersItsID()
        {
            // The ID read back after the insert, 12, becomes the code the add answers.
            StandInDb.Load("HR_SalaryWell", "ID", new object[] { 12L });
            Welfare welfare = new Welfare();

            ReturnCode added = welfare.Save("WellName=住房公积金&OrderID=3");
            ReturnCode renamed = welfare.Save("ID=12&WellName=公积金");
            StandInDb.Fail("HR_SalaryWell");
            ReturnCode failed = welfare.Save("WellName=餐补");

            Assert.Equal(12, added.Code);
            string add = StandInDb.Commands[0].Text, rename = StandInDb.Commands[1].Text;
            // The columns come out as [OrderID],[WellName] even though the input gave WellName
            // first, and every value is written as an N'' literal.
            Assert.Contains("Insert Into HR_SalaryWell([OrderID],[WellName]) Values(N'3',N'住房公积金') \nSelect @ID=SCOPE_IDENTITY() \nSelect @WellID=SCOPE_IDENTITY() \n", add);
            // Adding an item also adds a Money column with default 0 to the history table, with
            // its name quoted by QUOTENAME.
            Assert.Contains("exec ('alter table HR_SalaryTotalWelfareHistory  \n\tadd '+QUOTENAME(@WellName)+' Money default(0) with values ')", add);
            Assert.EndsWith(" SELECT @WellID --exec HR_Salary_CreateSalaryTemp", add);
            Assert.Equal(12, renamed.Code);
            // A rename finds the old column by its table-qualified name so the totals column can
            // be renamed to match.
            Assert.Contains("Select @WellID=12 \nSelect @OldWellName='HR_SalaryTotalWelfare.['+WellName+']' From HR_SalaryWell Where ID=@WellID", rename);
            Assert.Contains("where a.name='HR_SalaryTotalWelfare' and 'HR_SalaryTotalWelfare.['+b.name+']'=@OldWellName", rename);
            Assert.Contains("Update HR_SalaryWell Set [WellName]=N'公积金' Where 1=1 AND ID=12", rename);
            // Once HR_SalaryWell fails, Save answers -100.
            Assert.Equal(-100, failed.Code);
        }

        [Fact]
        public void WelfareUndoesOnlyTheLastAdjustmentAndSavesItemSettings()
        {
            StandInDb.Load("HR_SalaryUserWellLog", "ID", new object[] { 40L });
            Welfare welfare = new Welfare();

            // With log row 40 loaded, undoing 40 is refused with code -100 and the refusal
            // message.
            ReturnCode notLast = welfare.DeleteLog("40");
            StandInDb.Reset();
            ReturnCode undone = welfare.DeleteLog("41");
            welfare.SaveSetting(3, 1, "500, 800");
            welfare.SaveSetting(3, 2, "2|5|1000|3000,3|6|2000|5000");
            StandInDb.Load("HR_SalaryWellLogSave", "Summary", new object[] { "金额超出范围" });
            ReturnCode refused = welfare.SaveLog("WellID=3&Money=9000");

            Assert.Equal(-100, notLast.Code);
            Assert.Equal("不是最后一条调整，不能撤销！", notLast.Summary);
            Assert.Equal(100, undone.Code);
            // The undo is the second command sent after Reset.
            string undo = StandInDb.Commands[1].Text;
            Assert.Contains("WHERE B.ID=41  end", undo);
            Assert.Contains("'撤销基数调整，ID:41,OldMoney:'", undo);
            Assert.EndsWith(" EXEC HR_Salary_WelfareSetting @UserID=@UserID  \n Delete From HR_SalaryUserWellLog WHERE ID=41 \n", undo);
            // For input type 1 the old settings are deleted first, then each comma-separated value
            // is inserted trimmed: "500, 800" yields '500' and '800'.
            Assert.Equal("Delete From HR_SalaryWell_InputSetting Where WellID = 3;"
                + "Insert into HR_SalaryWell_InputSetting(WellID,InputType,InputValue,CreateUserID) values('3',1,'500',1001);"
                + "Insert into HR_SalaryWell_InputSetting(WellID,InputType,InputValue,CreateUserID) values('3',1,'800',1001);", StandInDb.Commands[2].Text);
            // For input type 2 each comma-separated record carries four pipe-separated fields:
            // BusinessID, GradeLevelID, MinValue and MaxValue.
            Assert.EndsWith("values('3',2,'2','5','1000','3000',1001);Insert into HR_SalaryWell_InputSetting(WellID,InputType,BusinessID,GradeLevelID,MinValue,MaxValue,CreateUserID) "
                + "values('3',2,'3','6','2000','5000',1001);", StandInDb.Commands[3].Text);
            // The Summary row returned by HR_SalaryWellLogSave makes SaveLog answer -100 with that
            // text.
            Assert.Equal(-100, refused.Code);
            Assert.Equal("金额超出范围", refused.Summary);
            Assert.Equal(UserID, StandInDb.Commands.Last()["UserID"]);
        }

        [Fact]
        public void WelfareScalesAreWrittenWithZeroForMissingRates()
        {
            Welfare welfare = new Welfare();

            // Empty rates are written as "0": personScale "" and fastnessMoney "" become "0",
            // while companyScale "20" and levelMoney "4000" are kept.
            Assert.Equal(1, welfare.add("S2", "", "20", "", null, null, "4000", "1", "5"));
            Assert.Equal(1, welfare.update("8", null, "10", ",1002,", "李四", "4000", "1", "5", "6"));

            RecordedCommand add = Sent("INSERT INTO HR_Welfare");
            Assert.Equal(new object[] { "0", "20", "0", "4000" }, new[] { "personScale", "companyScale", "fastnessMoney", "levelMoney" }.Select(n => add[n]).ToArray());
            // The update sets no companyScale, and the last argument, 6, becomes the ID in the
            // WHERE clause.
            Assert.Equal("UPDATE HR_Welfare SET personScale=@personScale,fastnessMoney=@fastnessMoney,userGroup=@userGroup,userGroupName=@userGroupName,"
                + "levelMoney=@levelMoney,fromLevel=@fromLevel,toLevel=@toLevel WHERE 1=1 AND ID=6", Sent("UPDATE HR_Welfare").Text);
            // Each of the two calls writes one operation log entry.
            Assert.Equal(2, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog")));
        }

        [Fact]
        public void WelfareHistoryArchivesAUsersBaseAndAdjustsOrAddsAnArchive()
        {
            WelfareHistory history = new WelfareHistory();
            DateTime force = new DateTime(2026, 4, 1);

            // The archive copies the user's rows into history with their ForceDate before deleting
            // them from HR_SalaryUserWell.
            Assert.Equal(100, history.InsertHistory("1002", force).Code);
            // The Hashtable maps WellID to money. An empty archive ID means the history row for
            // that date is inserted only when none exists, and is then updated.
            Assert.Equal(100, history.updateUserWell(new Hashtable { { "3", "800" } }, "1002", "", "2026-04-01").Code);
            // With archive ID 77, that row is updated by ID and its ForceDate moved to 2026-05-01,
            // with no insert.
            Assert.Equal(100, history.updateUserWell(new Hashtable { { "3", "850.5" } }, "1002", "77", "2026-05-01").Code);
            // The DateTime overload writes to the totals table, which the fourth command checks.
            Assert.Equal(100, history.updateUserWell(new Hashtable { { "3", "900" } }, "1002", force).Code);

            string archive = StandInDb.Commands[0].Text, added = StandInDb.Commands[1].Text, adjusted = StandInDb.Commands[2].Text;
            Assert.Contains("Select UserID,WellID,Money,ForceDate,GetDate(),1001 from HR_SalaryUserWell Where UserID=1002 Delete from HR_SalaryUserWell Where UserID=1002", archive);
            Assert.Contains("'''" + force + "''   from HR_SalaryTotalWelfare where UserID=1002'    exec(@sql)", archive);
            Assert.Contains("where userid=1002 and ForceDate='2026-04-01') begin  Insert into HR_SalaryTotalWelfareHistory(UserID,ForceDate,CreateTime,CreateUserID) Select 1002,'2026-04-01',GetDate(),1001 End ", added);
            Assert.Contains("Where ID=3 \n    exec('Update dbo.HR_SalaryTotalWelfareHistory Set ['+@WellName+']=800  Where userid=1002 and ForceDate=''2026-04-01''' )", added);
            Assert.Contains("Set ['+@WellName+']=850.5,ForceDate=''2026-05-01''  Where ID=77 ')", adjusted);
            Assert.DoesNotContain("Insert into", adjusted);
            // the HR import tests the totals table that it writes, one row per user
            Assert.Contains("Where ID=3 \nIF Exists(Select 1 From dbo.HR_SalaryTotalWelfare WITH(NOLOCK) Where UserID=1002) \nBegin \n    exec('Update dbo.HR_SalaryTotalWelfare Set", StandInDb.Commands[3].Text);
        }

        [Fact]
        public void WelfareHistoryUndoesOnlyTheLastAdjustmentAndQueriesByMenuRight()
        {
            Params(new[] { "10402004", "1", "1" });
            StandInDb.Load("HR_SalaryUserWellLog", "ID", new object[] { 40L });
            WelfareHistory history = new WelfareHistory();

            ReturnCode notLast = history.DeleteLog("40");
            // The apostrophe in the menu ID must reach the rights function doubled.
            history.UserWellQueryNew(" AND A.DepartmentID=10", "104'02");
            // Only the ID column is loaded and no rows, so the undo of 41 is not refused.
            StandInDb.Load("HR_SalaryUserWellLog", "ID");
            ReturnCode undone = history.DeleteLog("41");

            Assert.Equal("不是最后一条调整，不能撤销！", notLast.Summary);
            string query = Sent("F_GetUserDeparetmentRight").Text;
            Assert.Contains("Inner Join F_GetUserDeparetmentRight('104''02',1001) DR ON DR.DepartmentID=D.DepartmentID", query);
            Assert.Contains("Inner Join System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=1001 And UB.BusinessID=A.Business", query);
            Assert.Contains("Where 1=1  AND A.DepartmentID=10", query);
            Assert.Equal(100, undone.Code);
            Assert.EndsWith(" EXEC HR_Salary_WelfareSetting @UserID=@UserID  \n Delete From HR_SalaryUserWellLog WHERE ID=41 \n", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void WellBatchAdjustResultKeepsTheImportedRowsOfATask()
        {
            StandInDb.Load("HR_SalaryUserWellAdjustResult_Save", "Code,Summary", new object[] { 100, "合并3人" });
            WellBatchAdjustResult result = new WellBatchAdjustResult();

            // The task ID's apostrophe is checked as doubled in the first command.
            result.Query("T'1", "");
            Assert.Equal(100, result.Save(new Hashtable { { "GUID", "G1" }, { "WellID", "3" } }).Code);
            // SaveAll answers the table from HR_SalaryUserWellAdjustResult_Save, here its single
            // row.
            Assert.Equal("合并3人", Assert.Single(result.SaveAll("T1", "G1").Rows.Cast<DataRow>())["Summary"]);
            result.Delete("", "G'1");

            Assert.EndsWith(" Where 1=1 \r\n AND A.TaskID='T''1'  Order by A.ID,B.OrderID ", StandInDb.Commands[0].Text);
            // The Hashtable keys are written in the order CreateDate, CreateUserID, GUID, WellID,
            // with CreateDate and CreateUserID 1001 added alongside GUID and WellID.
            Assert.Contains("Insert Into HR_SalaryUserWellFillTemp([CreateDate],[CreateUserID],[GUID],[WellID]) Values(N'", StandInDb.Commands[1].Text);
            Assert.Contains("',1001,N'G1',N'3')", StandInDb.Commands[1].Text);
            Assert.Equal(new object[] { UserID, "T1", "G1" }, new[] { "UserID", "TaskID", "GUID" }.Select(n => StandInDb.Commands[2][n]).ToArray());
            // With an empty task ID, the delete filters by GUID alone.
            Assert.Equal("Delete from HR_SalaryUserWellFill Where 1=1 AND GUID='G''1' ", StandInDb.Commands[3].Text);
        }
    }
}
