/*
 * Tests for the human-resource classes: employee changes, contracts, punishments, month closing,
 * work companies, settings and several employee records. Each test first loads the rows a query
 * should get back through StandInDb.Load or LoadNext, then calls the class. It then checks the
 * return value and the SQL text and parameters recorded in StandInDb.Commands, in the order they
 * were sent. Sent, Awaited, Params and UserID come from the Page base. The signed-in user shows up
 * in the expected SQL as 1001. Rows must be loaded before the call that reads them, and
 * index-based checks depend on how many commands each earlier call sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using COSystemLib.Base;
using Hr.Punishments;
using HumanResourceLib.Company;
using HumanResourceLib.Config;
using HumanResourceLib.HumanInfo;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// Deriving from Page gives the tests UserID, Params, Sent and Awaited, none of which are
    /// declared in this class.
    /// </summary>
    public class EmployeeChangeTests : Page
    {
        /// <summary>The column=value pairs of an "Insert Into T\n([A],[B]\n)Values(\n'a',NULL)" statement built from a Hashtable.</summary>
        private static Dictionary<string, string> Inserted(string sql)
        {
            // Group 1 takes everything between the first "([" and the "]\n)Values(\n" on the same
            // line, because "." stops at a newline. Group 2 lazily takes the values up to the
            // first ")\n". For "([A],[B]\n)Values(\n'a',NULL)\n" this gives "A],[B" and
            // "'a',NULL".
            Match match = Regex.Match(sql, @"\(\[(.*)\]\n\)Values\(\n(.*?)\)\n");
            // Splitting on "],[" removes the inner brackets, so "A],[B" becomes A and B.
            string[] columns = match.Groups[1].Value.Split(new[] { "],[" }, StringSplitOptions.None);
            // Values are split at every comma, so this only reads statements whose values hold no
            // comma, as all those below do. Zip stops at the shorter list. ToDictionary would
            // throw on a repeated column name.
            return columns.Zip(match.Groups[2].Value.Split(','), (column, value) => new { column, value }).ToDictionary(x => x.column, x => x.value);
        }

        /// <summary>
        /// Returns one column's cells in row order as object[], so a test can compare them with
        /// typed values such as 2L without converting.
        /// </summary>
        private static object[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column]).ToArray();
        }

        // ---- ChangeDetail: one test per purpose ----

        [Fact]
        public void TransferIsRecordedWithItsChangeFlagsAndRunFlagAndLogged()
        {
            ChangeDetail change = new ChangeDetail();

            // Both calls answer 1. The two calls differ mainly in their effective date, and the
            // asserts below expect the first to run at once and the second to wait.
            Assert.Equal(1, change.add("3", "调动", "2001", "10", "5", "1", "2", "11", "0", "", "3", "部门调整", "1", null, "W1",
                "2026-01-01", "", "1001", "1", "2", "1", "0"));
            // This call names a department and post 6 but leaves the salary level empty and passes
            // null for the last four arguments. So only the first two flag positions are set:
            // "110000".
            Assert.Equal(1, change.add("3", "调动", "2002", "10", "5", "1", "2", "11", "6", "", "", "", "1", null, null,
                "2099-01-01", "", "1001", null, null, null, null));

            // Filtering by the insert prefix keeps the log commands out, so index 0 and index 1
            // are the two add calls in call order.
            RecordedCommand[] inserts = StandInDb.Commands.Where(c => c.Text.StartsWith("INSERT INTO HR_ChangeDetail")).ToArray();
            // new department, post "0", business "", salary level 3, grade 2, business level "0": 1 0 0 1 1 0
            Assert.Equal("100110", inserts[0]["ChangeFlag"]);
            // A post of "0" counts as no new post: it is stored as null and its flag position
            // stays 0.
            Assert.Null(inserts[0]["newPost"]);
            Assert.Equal("3", inserts[0]["NewSalaryLevel"]);
            Assert.Equal(1, inserts[0]["IsRun"]);
            Assert.Equal("110000", inserts[1]["ChangeFlag"]);
            Assert.Equal(0, inserts[1]["IsRun"]);
            // Each add writes exactly one log entry. Its Summary lists the parameters as
            // "@name=value," pairs, starting with @typeId.
            RecordedCommand[] logs = StandInDb.Commands.Where(c => c.Text.Contains("System_OperationLog")).ToArray();
            Assert.Equal(2, logs.Length);
            Assert.StartsWith("Add HR_ChangeDetail: @typeId=3,@title=调动,@userID=2001,", (string)logs[0]["Summary"]);
        }

        [Fact]
        public void ResignationClearsTheRecordCodeAndWritesTheApplicationBesideTheResignation()
        {
            // Params supplies the values that ChangeDetail reads for this test; the resignation
            // calls below depend on them.
            Params(new[] { "10400530", "1", "1" });
            ChangeDetail change = new ChangeDetail();

            // add, add2 and FireApp take the same resignation fields. add2 adds a file ID, and
            // FireApp drops the contract end date.
            Assert.Equal(1, change.add("4", "离职", "2001", "10", "5", "1", "2", null, null, null, null, "个人原因", "2", "1", "W1",
                "2026-01-01", "2026-01-31", "交接完成", "1001", "3", "家庭", "1", "2", "1", "2", "2026-06-30"));
            Assert.Equal(1, change.add2("4", "离职", "2001", "10", "5", "1", "2", null, null, null, null, "个人原因", "2", "1", "W1",
                "2026-01-01", "2026-01-31", "交接完成", "1001", "3", "家庭", "1", "2", "1", "2", "2026-06-30", "77"));
            // Unlike add and add2, which answer 1, FireApp answers 100 on success.
            Assert.Equal(100, change.FireApp("李四", "辞职", "2001", "10", "5", "1", "2", null, null, null, null, "个人原因", "2", "1", "W1",
                "2026-01-01", "2026-01-31", "交接完成", "1001", "3", "家庭", "1", "2", "1", "2"));

            // Each of the three calls clears the employee's RecordCode on its own, so the clearing
            // update is seen once per call.
            Assert.Equal(3, StandInDb.Commands.Count(c => c.Text.Contains("Update System_Users Set RecordCode = null") && (string)c["UserID"] == "2001"));
            RecordedCommand[] resign = StandInDb.Commands.Where(c => c.Text.StartsWith("INSERT INTO HR_ChangeDetail")).ToArray();
            // only the new grade (2) and the new business level (2) change: 0 0 0 0 1 1, as FireApp writes it
            Assert.Equal(new object[] { "000011", "000011" }, resign.Select(c => c["ChangeFlag"]));
            // add writes the contract end date and the reason ID. It takes no file, so FileID
            // stays null; add2 stores its "77" as the number 77.
            Assert.Equal(new object[] { "2026-06-30", "3", null }, new[] { resign[0]["ContractEndDate"], resign[0]["DimissionReasonID"], resign[0]["FileID"] });
            Assert.Equal(77, resign[1]["FileID"]);
            // FireApp sends a single statement that inserts both the application row (type '6')
            // and the resignation row (type '4').
            RecordedCommand both = Sent("@AppTitle");
            Assert.Contains("values('6',@AppTitle,@userID,", both.Text);
            Assert.Contains("values('4',@FireTitle,@userID,", both.Text);
            // Both rows in that statement carry '1', the salary end date parameter and the same
            // flag string "000011", so the pattern occurs twice.
            Assert.Equal(2, Regex.Matches(both.Text, @",'1',@salaryEndDate,'000011',").Count);
            // Both titles begin with the first argument to FireApp, followed by the resignation
            // word. The application title adds the word for application before the title argument.
            // The summary is the reason with a bracketed application note appended.
            Assert.Equal("李四离职申请辞职", both["AppTitle"]);
            Assert.Equal("李四离职辞职", both["FireTitle"]);
            Assert.Equal("个人原因[申请离职]", both["FireSummary"]);
        }

        [Fact]
        public void EditingAChangeSetsTheFlagsAndEmptiesTheClearedValues()
        {
            Params(new[] { "1040051408", "1", "1" });

            // update2 turns empty strings and nulls for business, salary level and salary end date
            // into DBNull, so those columns are emptied rather than kept.
            Assert.Equal(1, new ChangeDetail().update2("3", "调动", "2001", "10", "5", "1", "2", "11", "6", "", "0", "s", "1", null, null,
                "2026-01-01", "", null, "1001", "5", "", null, "1", "2", "2026-02-01", "1", "2", null, "7"));
            // An ID of 0 means "the employee's latest change". The batch checked below looks that
            // row up by user when @ID<=0.
            Assert.Equal(100, new ChangeDetail().Edit(new Hashtable { { "OperatorDate", "GetDate()" } }, 0, 2001).Code);

            RecordedCommand update = Sent("UPDATE HR_ChangeDetail");
            // The change ID goes straight into the WHERE clause, not into a parameter.
            Assert.EndsWith("WHERE 1=1 AND ID=5", update.Text);
            Assert.Equal("110011", update["ChangeFlag"]);
            Assert.Equal(DBNull.Value, update["NewBusiness"]);
            Assert.Equal(DBNull.Value, update["NewSalaryLevel"]);
            Assert.Equal(DBNull.Value, update["salaryEndDate"]);
            Assert.Equal("2026-02-01", update["AppointDate"]);
            Assert.Equal(7, update["FileID"]);
            // Hashtable values are inlined unquoted here, so "GetDate()" stays a SQL function
            // call. With @ID=0 the batch falls back to the row with the highest ID for user 2001,
            // and the whole edit runs inside one transaction.
            Assert.Equal("Begin Transaction \nDeclare @ID bigint ,@UserID bigint\nSelect @ID=0 ,@UserID=2001\nIF(@ID<=0)\n"
                + "Select Top 1 @ID=ID From HR_ChangeDetail Where UserID=@UserID Order By ID Desc \n"
                + "Update HR_ChangeDetail Set \n [OperatorDate]=GetDate() \n Where ID=@ID \nCommit Transaction", Sent("Begin Transaction").Text);
        }

        [Fact]
        public void ChangesSavedFromHashtablesBecomeInsertsAndUpdatesByTheSessionsUser()
        {
            // SCOPE_IDENTITY returns a decimal, so the loaded ID is 88m; Add hands it back as the
            // long 88.
            StandInDb.Load("HR_ChangeDetail", "ID", new object[] { 88m });
            ChangeDetail change = new ChangeDetail();

            // The empty Summary is written as NULL, and operatorUser is added from the signed-in
            // user even though the Hashtable lacks it.
            Assert.Equal(88L, change.Add(new Hashtable { { "UserID", "2001" }, { "TypeID", "3" }, { "Summary", "" }, { "operatorDate", "2026-03-01" } }));
            // Values are inlined with single quotes doubled, so O'K becomes 'O''K', while the row
            // ID travels as the @ID parameter.
            Assert.Equal(100, change.Update(new Hashtable { { "Summary", "O'K" } }, "5"));
            // An empty Hashtable has nothing to set, so Update answers -100 and sends no command;
            // the count of 2 below confirms it.
            Assert.Equal(-100, change.Update(new Hashtable(), "5"));

            string insert = StandInDb.Commands[0].Text;
            Assert.StartsWith("Insert Into HR_ChangeDetail\n(", insert);
            // The insert statement ends by selecting SCOPE_IDENTITY(), which is where Add gets the
            // new ID.
            Assert.EndsWith("Select SCOPE_IDENTITY() \n", insert);
            Assert.Equal(new Dictionary<string, string> { { "UserID", "'2001'" }, { "TypeID", "'3'" }, { "Summary", "NULL" },
                { "operatorDate", "'2026-03-01'" }, { "operatorUser", "'1001'" } }, Inserted(insert));
            RecordedCommand update = StandInDb.Commands[1];
            Assert.Equal("Update HR_ChangeDetail Set \n [Summary]='O''K' \n Where ID=@ID", update.Text);
            Assert.Equal("5", update["ID"]);
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void ChangeHistoryIsReadForTheEmployee()
        {
            // One change row belongs to user 2002. The view row below gives user 2001 a date
            // without any row in HR_ChangeDetail.
            StandInDb.Load("HR_ChangeDetail", "ID,UserID,TypeID,ForceDate,NewSalaryLevel", new object[] { 2L, 2002L, 3, new DateTime(2025, 3, 1), "4" });
            StandInDb.Load("HR_ChangeDetail_View", "UserID,ForceDate", new object[] { 2001L, new DateTime(2024, 5, 6) });
            ChangeDetail change = new ChangeDetail();

            Assert.Equal(new object[] { 2L }, Column(change.find("2002"), "ID"));
            Assert.Empty(change.find("2001").Rows);
            Assert.Equal(new object[] { 2L }, Column(change.LastChargeDetail("2002", "3,4"), "ID"));
            // GetFixSalaryDate formats the ForceDate as yyyy-MM-dd. For 2002 it comes from the
            // change table; for 2001, which has no change row, it comes from the view.
            Assert.Equal("2025-03-01", change.GetFixSalaryDate("2002"));
            Assert.Equal("2024-05-06", change.GetFixSalaryDate("2001"));
            // With no row for the user, GetLastDepartmentChange answers 1 January 1900 rather than
            // null.
            Assert.Equal(new DateTime(1900, 1, 1), change.GetLastDepartmentChange("2009"));

            // The type list "3,4" is inlined into IN (...). Ordering by ForceDate and then ID,
            // both descending, makes Top 1 the latest change; the ID breaks ties between changes
            // on the same date.
            Assert.Contains("Where UserID =@UserID \n And TypeID IN (3,4) \n Order By A.ForceDate Desc ,A.ID Desc ", Sent("Select Top 1 A.*").Text);
            // Every query on the resignation table filters by the @UserID parameter and orders by
            // ID.
            Assert.All(StandInDb.Commands.Where(c => c.Text.Contains("Hr_BPM_UserResign")), c => Assert.Contains(" And A.userId = @UserID Order by A.ID ", c.Text));
        }

        [Fact]
        public void PendingWorkflowChecksLookUpTheEmployeesOpenTasks()
        {
            // The third Params value, BPMDB, reappears as the database prefix of the task join
            // checked at the end.
            Params(new[] { "100801", "2", "BPMDB" });
            StandInDb.Load("WF_BusinessUserBPM", "UserID,TaskID,InstanceID", new object[] { 2001L, 77L, "I-9" });
            ChangeDetail change = new ChangeDetail();

            // IsExistsBPM is true only when an open task row comes back for the user; 2002 has
            // none.
            Assert.True(change.IsExistsBPM("2001"));
            Assert.False(change.IsExistsBPM("2002"));
            // GetBPMTaskID answers the TaskID as a string, and "0" when the user has no matching
            // task.
            Assert.Equal("77", change.GetBPMTaskID("2001", "1003"));
            Assert.Equal("0", change.GetBPMTaskID("2002", "1003"));
            Assert.Equal("I-9", change.QueryExistsBPM("2001").Rows[0]["InstanceID"]);

            // Each earlier IsExistsBPM call sends one command, so Commands[2] is the first
            // GetBPMTaskID query. It shows the business code inlined and only status 0 tasks
            // counted.
            Assert.Contains("and BusinessCode in (1003) and Status = 0", StandInDb.Commands[2].Text);
            Assert.Contains("LEFT JOIN BPMDB..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID", Sent("BPMInstTasks").Text);
        }

        [Fact]
        public void ChangeProceduresCarryTheOperatorAndTheirAnswer()
        {
            // The procedure's result row supplies the Code and Summary that ChangeSalaryLevel
            // returns, here a refusal with code -2.
            StandInDb.Load("HR_User_ChangeDetail_SalaryLevel", "Code,Summary", new object[] { -2, "薪级不存在" });
            ChangeDetail change = new ChangeDetail();

            // delete runs a stored procedure with the row ID and the signed-in user. It answers
            // 100 when no error row comes back.
            Assert.Equal(100, change.delete(5L));
            ReturnCode level = change.ChangeSalaryLevel(new Hashtable { { "@Users", "2001" }, { "@SalaryLevel", "9" } });
            Assert.Equal(100, change.DoWorkClassChange("2001,2002", null, "1").Code);

            RecordedCommand delete = Sent("HumanResource_ChangeDetail_Del");
            Assert.Equal(CommandType.StoredProcedure, delete.Type);
            Assert.Equal(5L, delete["ID"]);
            Assert.Equal(UserID, delete["UserID"]);
            Assert.Equal(-2, level.Code);
            Assert.Equal("薪级不存在", level.Summary);
            Assert.Equal(UserID, Sent("HR_User_ChangeDetail_SalaryLevel")["UserID"]);
            RecordedCommand workClass = Sent("HR_ChangeUserWorkClass");
            // The null second argument of DoWorkClassChange still goes out as the Type parameter,
            // in the order UserID, Type, opUserID.
            Assert.Equal(new[] { "UserID", "Type", "opUserID" }, workClass.Parameters.Select(p => p.Key));
            Assert.Equal("2001,2002", workClass["UserID"]);
        }

        // ---- Contract ----

        [Fact]
        public void NewContractIsCheckedSupersedesTheOldOneAndIsLogged()
        {
            // The loaded decimal 88 is what SCOPE_IDENTITY yields for the new contract, returned
            // through the out parameter.
            StandInDb.Load("HR_Contract", "ID", new object[] { 88m });
            long id;

            ReturnCode rc = new Contract().Add(new Hashtable { { "UserID", "2001" }, { "ContractID", "5" }, { "Remark", "" } }, out id);

            Assert.Equal(100, rc.Code);
            Assert.Equal(88, id);
            string insert = StandInDb.Commands[0].Text;
            Assert.Equal(new Dictionary<string, string> { { "UserID", "'2001'" }, { "ContractID", "'5'" }, { "Remark", "NULL" } }, Inserted(insert));
            // After the insert, the same batch runs HR_Contract_CheckError for the contract's
            // user, with the operator inlined as 1001.
            Assert.EndsWith("Select SCOPE_IDENTITY() \nExec HR_Contract_CheckError @Users='2001',@UserID=1001 \n", insert);
            // A separate command sets Status 2, selected by the user ID (UID) and contract ID
            // (CID) of the new contract.
            RecordedCommand supersede = Sent("SET Status = 2");
            Assert.Equal("2001", supersede["UID"]);
            Assert.Equal("5", supersede["CID"]);
            Assert.Equal("新增员工合同,员工编号:2001", Sent("System_OperationLog")["Summary"]);
        }

        [Fact]
        public void ContractNumbersFollowTheLargestAndSavesAreChecked()
        {
            // The contract number is one more than the loaded MaxID: 41 gives "42".
            StandInDb.Load("HR_Contract", "MaxID", new object[] { 41 });
            Contract contract = new Contract();

            // Empty and blank date arguments are stored as null, as the endDate and probationDate
            // checks show.
            Assert.Equal(1, contract.add("HT-42", "2001", "1", "2026-01-01", "2026-01-01", "", "1001", null, "1", "2", "0", " "));
            Assert.Equal(100, contract.Save(new Hashtable { { "EndDate", "2028-12-31" } }, "9").Code);

            RecordedCommand insert = Sent("INSERT INTO HR_Contract");
            Assert.Equal("42", insert["contractId"]);
            Assert.Equal("1", insert["Status"]);
            Assert.Null(insert["endDate"]);
            Assert.Null(insert["probationDate"]);
            Assert.Contains("Add HR_Contract: @contractId=42,@contractCode=HT-42,", (string)Sent("System_OperationLog")["Summary"]);
            RecordedCommand save = Sent("Update HR_Contract");
            // Save puts RegisterDatetime=GETDATE() first, then each Hashtable entry as
            // [column]=N'value'. The contract ID stays a parameter.
            Assert.StartsWith("Update HR_Contract Set RegisterDatetime=GETDATE(),[EndDate]=N'2028-12-31' Where ID=@ID \n", save.Text);
            // After the update, Save runs the error check for @Users, with the operator inlined.
            Assert.EndsWith("Exec HR_Contract_CheckError @Users=@Users,@UserID=1001 \n", save.Text);
            // The ID parameter is compared through Convert.ToInt64, since its numeric type is left
            // to Save.
            Assert.Equal(9L, Convert.ToInt64(save["ID"]));
        }

        [Fact]
        public void ContractListsFollowTheSignedInUsersRights()
        {
            Params(new[] { "10400552", "1", "1" });
            // A null EndDateTime is loaded to show it comes back as an empty string, while the
            // other dates keep their text.
            StandInDb.Load("HR_Contract", "ID,SignDateTime,BeginDateTime,EndDateTime", new object[] { 9L, "2026-01-01", "2026-01-01", null });
            Contract contract = new Contract();

            contract.findProbationDate(" AND A.Status=1");
            DataTable rows = contract.QueryUserContract("Select ID From HR_Contract WITH(NOLOCK) Where Status=1", " AND B.UserID=2001");

            Assert.Equal(new object[] { "2026-01-01", "" }, new[] { rows.Rows[0]["SignDateTime"], rows.Rows[0]["EndDateTime"] });
            Assert.Contains("Select @UserID=1001 \n", Sent("System_WakeSetup").Text);
            // The reminder query must not end in an ORDER BY before a UNION, which SQL Server
            // refuses outside TOP or subqueries.
            Assert.DoesNotMatch(@"Order By ID Desc\s*UNION", Sent("System_WakeSetup").Text);
            string list = Sent("Select ID From HR_Contract").Text;
            // The caller's query is wrapped as derived table T and joined back to HR_Contract on
            // ID, so it only has to select IDs.
            Assert.Contains("FROM (\nSelect ID From HR_Contract WITH(NOLOCK) Where Status=1\n) T \n Inner Join HR_Contract A WITH(NOLOCK) On T.ID=A.ID", list);
            // The join on the user's department rights limits the list to departments that user
            // 1001 may see.
            Assert.Contains("on DR.UserID=1001 And DR.DepartmentID = d.DepartmentID", list);
            Assert.Contains("d.AncestorName as showDepartment", list);
            // The caller's condition is appended after "Where 1=1", then the rows are ordered by
            // the department order string.
            Assert.Contains(" Where 1=1 \n AND B.UserID=2001 ORDER BY d.OrderStr", list);
        }

        // ---- punishments ----

        [Fact]
        public void PunishmentsAreWrittenLoggedAndThoseInApprovalAreKeptOnDelete()
        {
            PunishmentsSet set = new PunishmentsSet();

            // The empty notice date is sent as DBNull rather than as an empty string.
            Assert.Equal(1, set.add("迟到", "3", "迟到三次", "2001", "扣款", "2026-01-05", "", "1", "1001", "2026-01-06", "50"));
            // The workflow row is loaded only now, so that add does not see it and only delete's
            // check does.
            StandInDb.Load("WF_Business", "BusinessCode,Status", new object[] { 10350010, 1 });
            Assert.Equal(1, set.delete("7,8"));

            RecordedCommand insert = Sent("INSERT INTO HR_Punishments");
            Assert.Equal(DBNull.Value, insert["AvisoDate"]);
            Assert.Equal("50", insert["PunishmentsMoney"]);
            // The ID list is inlined into IN(...), and rows whose FlowStatus is 1 are excluded, so
            // records still in approval survive the delete.
            Assert.Equal("DELETE FROM HR_Punishments WHERE 1=1 AND ID IN(7,8)  AND ISNULL(FlowStatus,0) <> 1 ", Sent("DELETE FROM").Text);
            // Insert and delete each log once; the text before the first colon names the action
            // and the table.
            Assert.Equal(new[] { "Insert HR_Punishments", "Delete HR_Punishments" },
                StandInDb.Commands.Where(c => c.Text.Contains("System_OperationLog")).Select(c => ((string)c["Summary"]).Split(':')[0]));
        }

        [Fact]
        public void MonthlyPunishmentListGetsOneRowPerTypeFilledIn()
        {
            // 31 is the ID of the new list header. The three type rows below decide which
            // Hashtable keys count as amounts.
            StandInDb.Load("Hr_PunishmentsList", "ID", new object[] { 31L });
            StandInDb.Load("HR_PunishmentsType", "PunishmentsTypeID", new object[] { 3 }, new object[] { 4 }, new object[] { 5 });

            // Keys "3" and "5" match type IDs and become rows. Type 4 has no value and gets none.
            // YearMonth, UserID and the title are header fields, not amounts.
            ReturnCode rc = new PunishmentsSet().SaveValue(new Hashtable
            {
                { "YearMonth", "2026-01" }, { "UserID", "2001" }, { "3", "20.5" }, { "5", "-10" }, { "PunishmentsTitle", "一月'奖惩" }
            });

            Assert.Equal(100, rc.Code);
            // The header columns come out in alphabetical order, with the create and update
            // columns added from the signed-in user.
            Assert.Contains("Insert Into Hr_PunishmentsList([CreateTime],[CreateUserID],[UpdateTime],[UpdateUserId],[UserID],[YearMonth]) ", StandInDb.Commands[0].Text);
            // YearMonth is written without its hyphen, and the new ID is selected back as column
            // ID.
            Assert.EndsWith(",N'1001',N'2001',N'202601') \nSelect @ID=SCOPE_IDENTITY() \n\nSelect @ID ID", StandInDb.Commands[0].Text);
            const string columns = "INSERT INTO Hr_Punishments(CAID,PunishmentsTypeID,PunishmentsUserID,PunishmentsDate,PunishmentsMoney,ActionDate,ActionUserID,PunishmentsTitle) \n";
            // Each row is dated on the first day of YearMonth. Amounts are inlined unquoted,
            // including the negative one. The quote in the title is doubled. Commands[2] is the
            // third command sent.
            Assert.Equal(columns + "Values( 31,'3','2001','2026-01-01',20.5,GETDATE(),1001,'一月''奖惩' ); \n"
                + columns + "Values( 31,'5','2001','2026-01-01',-10,GETDATE(),1001,'一月''奖惩' ); \n", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void PunishmentUpdateSavesItsState()
        {
            // The eighth argument is the state and is passed through as the State parameter.
            new PunishmentsSet().update("迟到", "3", "迟到三次", "2001", "扣款", "2026-01-05", "", "2", "1001", "2026-01-07", "7", "50");

            Assert.Equal("2", Sent("UPDATE HR_Punishments")["State"]);
        }

        [Fact]
        public void EditedPunishmentListReplacesItsRowsInOneTransaction()
        {
            StandInDb.Load("HR_PunishmentsType", "PunishmentsTypeID", new object[] { 3 });

            // With an ID in the Hashtable, SaveValue edits list 31 instead of creating a header.
            Assert.Equal(100, new PunishmentsSet().SaveValue(new Hashtable { { "ID", "31" }, { "YearMonth", "2026-01" }, { "UserID", "2001" }, { "3", "20.5" } }).Code);

            RecordedCommand save = Sent("Delete from Hr_Punishments where CAID=31");
            // XACT_ABORT with one transaction makes a failing insert roll back the delete too, so
            // the old rows are never lost on their own.
            Assert.StartsWith("SET XACT_ABORT ON; BEGIN TRAN; \n", save.Text);
            Assert.Contains("Delete from Hr_Punishments where CAID=31 \nINSERT INTO Hr_Punishments(", save.Text);
        }

        [Fact]
        public void PunishmentTypesAreSavedAndFoundByTheirTypeID()
        {
            StandInDb.Load("HR_PunishmentsType", "PunishmentsTypeID,PunishmentsName", new object[] { "3", "迟到" }, new object[] { "4", "表彰" });
            PunishmentsTypeSet types = new PunishmentsTypeSet();

            // Type IDs are compared as strings, so "4" finds only its own row.
            Assert.Equal(new object[] { "表彰" }, Column(types.findPunishmentsTypeID("4"), "PunishmentsName"));
            // An empty type ID adds no filter, so both loaded types come back.
            Assert.Equal(2, types.findPunishmentsTypeID("").Rows.Count);
            Assert.Equal(1, types.update("2", "表彰", "年度", "9", "4", "0"));
            Assert.Equal(1, types.delete("4"));

            // Field values travel as parameters, while the type ID is inlined into the WHERE
            // clause.
            Assert.Equal("UPDATE Hr_PunishmentsType SET PunishmentsType=@PunishmentsType,PunishmentsName=@PunishmentsName,PunishmentsDepict=@PunishmentsDepict,"
                + "OrderID=@OrderID,IsEnabled=@IsEnabled WHERE 1=1 AND PunishmentsTypeID=4", Sent("UPDATE").Text);
            Assert.Equal("DELETE FROM Hr_PunishmentsType WHERE 1=1 AND PunishmentsTypeID=4", Sent("DELETE").Text);
        }

        [Fact]
        public void PunishmentResultsAreStagedThenSavedByTheProcedure()
        {
            // The save procedure's row supplies the Summary returned by SaveAll.
            StandInDb.Load("HR_PunishmentsResult_Save", "Code,Summary", new object[] { 100, "已导入2条" });
            PunishmentsResult result = new PunishmentsResult();

            ReturnCode staged = result.SaveTemp(new Hashtable { { "TaskID", "9" }, { "GUID", "g-1" }, { "UserID", "2001" }, { "Money", "50" } });
            DataTable saved = result.SaveAll("9", "g-1");
            result.Query("9", "");

            Assert.Equal("保存成功！", staged.Summary);
            // SaveTemp writes the Hashtable's columns in alphabetical order as N'...' literals and
            // answers a fixed success summary.
            Assert.Equal("Declare @ID bigint \nInsert Into HR_PunishmentsResultTemp([GUID],[Money],[TaskID],[UserID]) Values(N'g-1',N'50',N'9',N'2001') \n"
                + "Select @ID=SCOPE_IDENTITY() \n", StandInDb.Commands[0].Text);
            Assert.Equal("已导入2条", saved.Rows[0]["Summary"]);
            Assert.Equal(UserID, Sent("HR_PunishmentsResult_Save")["UserID"]);
            // With an empty second argument, Query filters only by the @TaskID parameter;
            // Commands[2] is the third command, after SaveTemp and SaveAll.
            Assert.Equal("select A.* FROM HR_PunishmentsResult A with(nolock) \n Where 1=1 \n AND A.TaskID=@TaskID  Order by A.ID ", StandInDb.Commands[2].Text);
        }

        // ---- month closing ----

        [Fact]
        public void MonthClosingAddsPeriodsAndClosesAsTheSignedInUser()
        {
            StandInDb.Load("HR_MonthClosing_Close", "Code,Summary", new object[] { 100, "关闭成功" });
            Closing.Closing closing = new Closing.Closing();

            // Add reads query-string style "name=value&..." text and passes each value as a
            // parameter.
            Assert.Equal(100, closing.Add("BeginMonth=202601&CloseDay=25&Number=3").Code);
            DataTable closed = closing.Close("CloseID=7");
            // The space after the comma in "4, 5" is removed, and only rows with IsClose=0 are
            // deleted.
            Assert.Equal(100, closing.Del("4, 5").Code);

            RecordedCommand add = Sent("Insert Into HR_MonthClosing");
            Assert.Equal(new[] { "202601", "25", "3" }, new[] { add["BeginMonth"], add["CloseDay"], add["Number"] });
            Assert.Equal("关闭成功", closed.Rows[0]["Summary"]);
            RecordedCommand close = Sent("HR_MonthClosing_Close");
            Assert.Equal("7", close["CloseID"]);
            Assert.Equal("1001", close["UserID"]);
            Assert.Equal(" Delete From HR_MonthClosing Where IsClose=0 And ID IN(4,5)", Sent("Delete From").Text);
        }

        [Fact]
        public void ClosingPeriodIsTheStoredOneOrElseTheCalendarMonth()
        {
            Closing.Closing closing = new Closing.Closing();
            // With no row loaded, GetCurMonth answers 0.
            Assert.Equal(0, closing.GetCurMonth());
            // Without a stored period, GetCloseMonth uses the calendar month. 202402 gives the 1st
            // to the 29th because that February falls in a leap year; 202612 runs to the 31st.
            Hashtable leap = closing.GetCloseMonth(202402);
            Hashtable december = closing.GetCloseMonth(202612);
            // The stored period is loaded after the calendar calls, so only the later calls see
            // it.
            StandInDb.Load("HR_MonthClosing", "CloseMonth,BeginDate,EndDate",
                new object[] { 202601, new DateTime(2025, 12, 26), new DateTime(2026, 1, 25) });

            // With a stored row the period comes from its BeginDate and EndDate and may cross a
            // month boundary.
            Hashtable stored = closing.GetCloseMonth(202601);

            Assert.Equal(new object[] { "2024-02-01", "2024-02-29" }, new[] { leap["BeginDate"], leap["EndDate"] });
            Assert.Equal(new object[] { "2026-12-01", "2026-12-31" }, new[] { december["BeginDate"], december["EndDate"] });
            Assert.Equal(new object[] { "2025-12-26", "2026-01-25" }, new[] { stored["BeginDate"], stored["EndDate"] });
            Assert.Equal("Select A.* From HR_MonthClosing A WITH(NOLOCK) Where A.CloseMonth=202601 ", StandInDb.Commands.Last().Text);
            // Once the row is loaded, GetCurMonth answers its CloseMonth.
            Assert.Equal(202601, closing.GetCurMonth());
        }

        // ---- company ----

        [Fact]
        public void WorkCompaniesAreSavedWithALogAndFoundByName()
        {
            StandInDb.Load("HR_WorkCompany", "ID,WorkCompanyName", new object[] { 12L, "华东分公司" }, new object[] { 13L, "华南分公司" });
            WorkCompany company = new WorkCompany();

            // add and update each answer 1 and each write a log entry, which makes the count of 2
            // checked below.
            Assert.Equal(1, company.add("华东分公司", "王五", "上海", "", null, null, "2", "2"));
            Assert.Equal(1, company.update("华东分公司", "王五", "杭州", "2026-03-01", "1001", "迁址", "12", "2", "1"));
            Assert.Equal(new object[] { 12L }, Column(company.findByName("华东分公司"), "ID"));

            Assert.Equal("INSERT INTO HR_WorkCompany(WorkCompanyName,ContractMan,Address,remark,OrderId,IsUser) "
                + "VALUES(@WorkCompanyName,@ContractMan,@Address,@remark,@OrderId,@IsUser)", Sent("INSERT INTO HR_WorkCompany").Text);
            RecordedCommand update = Sent("UPDATE HR_WorkCompany");
            // The company ID is inlined into the WHERE clause; the other fields are parameters.
            Assert.EndsWith("updateDate=@updateDate,updateUserID=@updateUserID WHERE 1=1 AND ID=12", update.Text);
            Assert.Equal("杭州", update["address"]);
            Assert.Equal(2, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog") && ((string)c["Summary"]).Contains(" HR_WorkCompany: ")));
        }

        [Fact]
        public void WorkCompanyCostsAreAddedAndReportedForTheChosenFiltersOnly()
        {
            StandInDb.Load("HumanResource_WorkCompany_CostQuery", "UserName,Cost", new object[] { "李四", 3500m });
            WorkCompanyCost cost = new WorkCompanyCost();

            Assert.Equal(1, cost.add("12", "1", "3500"));
            // Filters given as "0" are left out, so the procedure receives only userType,
            // beginMonth, endMonth and limitDay.
            DataTable detail = cost.queryWorkCompanyCostDetail("0", "2", "0", "202601", "202603", "15");

            Assert.Equal(new object[] { 3500m }, Column(detail, "Cost"));
            RecordedCommand query = Sent("HumanResource_WorkCompany_CostQuery");
            Assert.Equal(new[] { "userType", "beginMonth", "endMonth", "limitDay" }, query.Parameters.Select(p => p.Key));
            Assert.Equal("2", query["userType"]);
            // The log summary lists the inserted values and ends with the "WHERE 1=1" stub.
            Assert.Equal("Insert HR_WorkCompanyCost: @workCompanyID=12,@costType=1,@cost=3500 WHERE 1=1", Sent("System_OperationLog")["Summary"]);
        }

        // ---- configuration ----

        [Fact]
        public void OperationLogWritesTheSessionsUserIntoItsTable()
        {
            StandInDb.Load("System_OperationLog", "ID,TypeID,Summary", new object[] { 5L, "1040", "调薪" });
            // The table name given to the constructor is the table the log writes to and reads
            // from.
            OperationLog log = new OperationLog("System_OperationLog");

            // The user comes from the session and IP is sent as an empty string; the other fields
            // come from the Hashtable.
            log.AddLog(new Hashtable { { "TypeID", "1040" }, { "TypeIDName", "UserID" }, { "BusinessID", "2001" }, { "Summary", "调薪" } });
            DataTable found = log.SearchLog("TypeID='1040'");

            RecordedCommand insert = Sent("Insert Into System_OperationLog");
            Assert.Equal(UserID, insert["UserID"]);
            Assert.Equal(new object[] { "1040", "UserID", "2001", "调薪", "" },
                new[] { insert["TypeID"], insert["TypeIDName"], insert["BusinessID"], insert["Summary"], insert["IP"] });
            // SearchLog inlines the caller's condition and returns at most the 100 newest entries,
            // newest first.
            Assert.Equal("Select top 100 * From System_OperationLog(nolock) Where TypeID='1040' Order By ID Desc", Sent("Select top 100").Text);
            Assert.Equal(new object[] { 5L }, Column(found, "ID"));
        }

        [Fact]
        public void ContractPositiveSettingsKeepTheDaysOnlyWhenSwitchedOn()
        {
            ContractPositiveStaffSet set = new ContractPositiveStaffSet();

            // The padded " 1 " switch comes through as "1" and keeps its day count 5. The day
            // setting switched off with "0" leaves OfDay null.
            Assert.Equal(1, set.add("1", "2", "12", "3", "1.5", " 1 ", "5", "0", "8", "满一年", "2", null));
            // Add first deletes the setting of the same workTypeID, then inserts, inside one
            // transaction, so each work type keeps one row.
            Assert.Equal(100, set.Add(new Hashtable { { "workTypeID", "1" } }).Code);
            // A blank Remark is written as Null, and the row ID is inlined into the WHERE clause.
            Assert.Equal(100, set.Edit(new Hashtable { { "Remark", " " } }, 4).Code);

            RecordedCommand insert = Sent("INSERT INTO HR_ContractPositiveStaffSet");
            Assert.Equal(new object[] { "1", "5", "0", null, "0" },
                new[] { insert["IsIF"], insert["IFDay"], insert["IsDaySet"], insert["OfDay"], insert["BeforeDays"] });
            Assert.Contains("Insert HR_ContractPositiveStaffSet:", (string)Sent("System_OperationLog")["Summary"]);
            Assert.Equal("Begin Transaction \n delete from Hr_ContractPositiveStaffSet where workTypeID='1' \n Insert Into Hr_ContractPositiveStaffSet \n"
                + " ([workTypeID]\n)Values(\n'1')\nCommit Transaction", Sent("delete from Hr_ContractPositiveStaffSet").Text);
            Assert.Equal("Begin Transaction \n update Hr_ContractPositiveStaffSet set \n \n [Remark]=Null \n Where ID=4 \nCommit Transaction",
                Sent("update Hr_ContractPositiveStaffSet").Text);
        }

        [Fact]
        public void PostPositiveSettingsAreListedPerPostAndUpdated()
        {
            StandInDb.Load("System_ParamValue", "PostName,APostID,TypeID", new object[] { "出纳", 30L, 1 });
            PostPositiveStaffSet set = new PostPositiveStaffSet();

            DataTable posts = set.queryAll(" AND B.TypeID=1");
            Assert.Equal(1, set.update("30", "2", "3", "0", "9", "1", "", null, "6"));

            Assert.Equal(new object[] { "出纳" }, Column(posts, "PostName"));
            // The parameter type '30' is fixed in the query, and the caller's condition is
            // appended last.
            Assert.EndsWith("Where A.ParamTypeID = '30'  AND B.TypeID=1", Sent("HR_PostPositiveStaffSet B").Text);
            RecordedCommand update = Sent("UPDATE HR_PostPositiveStaffSet");
            // Only these five columns are updated, and the row ID is inlined.
            Assert.Equal("UPDATE HR_PostPositiveStaffSet SET PostID=@PostID,TypeID=@TypeID,PositiveValue=@PositiveValue,IsIF=@IsIF,IsDaySet=@IsDaySet "
                + "WHERE 1=1 AND ID=6", update.Text);
            Assert.Equal(new object[] { "0", "1" }, new[] { update["IsIF"], update["IsDaySet"] });
            // Only the update writes a log; queryAll logs nothing.
            Assert.Single(StandInDb.Commands, c => c.Text.Contains("System_OperationLog"));
        }

        // ---- other employee records ----

        [Fact]
        public void AppointmentsAreQueriedWithTheCallersCondition()
        {
            StandInDb.Load("HR_AppointInfo", "ID,DepartmentID", new object[] { 3L, 10L });

            // The caller's condition is appended unchanged after "WHERE 1=1".
            DataTable rows = new AppointInfo().Query(" AND A.DepartmentID=10");

            Assert.Equal(new object[] { 3L }, Column(rows, "ID"));
            Assert.EndsWith("WHERE 1=1 AND A.DepartmentID=10", Sent("HR_AppointInfo").Text);
        }

        [Fact]
        public void BIReportIsCalculatedAndReadAsTheSignedInUser()
        {
            StandInDb.Load("BI_HR_Month", "Month", new object[] { "202512" });
            StandInDb.Load("BI_HR_Report", "Item,Value", new object[] { "在职", 120 });
            // LoadNext supplies a second result table for the same report query, so Report returns
            // a two-table DataSet.
            StandInDb.LoadNext("BI_HR_Report", "Department,Value", new object[] { "销售部", 40 });
            BI_HR report = new BI_HR();

            Assert.Equal(100, report.Cal(new Hashtable { { "Month", "202601" } }).Code);
            Assert.Equal("202512", report.GetLastMonth());
            DataSet tables = report.Report(5);

            RecordedCommand calc = Sent("BI_HR_ComplexCalc");
            Assert.Equal(new object[] { "202601", UserID }, new[] { calc["Month"], calc["UserID"] });
            // Report passes the month ID as a long parameter along with the signed-in user.
            Assert.Equal(new object[] { 5L, UserID }, new[] { Sent("BI_HR_Report")["MonthID"], Sent("BI_HR_Report")["UserID"] });
            Assert.Equal(2, tables.Tables.Count);
            Assert.Equal("销售部", tables.Tables[1].Rows[0]["Department"]);
        }

        [Fact]
        public void BankCardChangeIsRefusedWhenALaterChangeExists()
        {
            BankChange change = new BankChange();
            // BankChange takes its parameter names with the leading @ already in the keys.
            Hashtable card = new Hashtable { { "@UserID", "2001" }, { "@NewBankType", "2" }, { "@NewBankCode", "6222" }, { "@ChangeDate", "2026-03-01" }, { "@Remark", "" } };

            Assert.Equal(100, change.Add(card).Code);
            // The loaded row makes the next, earlier-dated change find a later change for the same
            // user.
            StandInDb.Load("HR_BankChangeDetail", "UserID", new object[] { "2001" });
            ReturnCode refused = change.Add(new Hashtable { { "@UserID", "2001" }, { "@ChangeDate", "2026-02-01" } });

            RecordedCommand insert = Sent("Insert Into HR_BankChangeDetail");
            // The empty Remark is sent as DBNull, and the same command also updates the card on
            // System_Users.
            Assert.Equal(new object[] { UserID, "6222", DBNull.Value }, new[] { insert["ActionUserID"], insert["NewBankCode"], insert["Remark"] });
            Assert.Contains("Update System_Users Set BankType=@NewBankType,BankCode=@NewBankCode Where UserID=@UserID", insert.Text);
            Assert.Equal(-100, refused.Code);
            Assert.Equal("已经存在大于当前变动日期的银行卡变动记录！", refused.Summary);
            // Three commands in all: the second call stops after its check and writes nothing.
            Assert.Equal(3, StandInDb.Commands.Count);
        }

        [Fact]
        public void AssistRecordsCarryTheirCreatorAndEditor()
        {
            Assist assist = new Assist();

            Assert.Equal(100, assist.Add(new Hashtable { { "UserID", "2001" }, { "DepartmentID", "11" }, { "BeginDate", "2026-01-01" } }).Code);
            Assert.Equal(100, assist.Edit(new Hashtable { { "EndDate", "2026-06-30" } }, 5).Code);
            assist.Query(new Hashtable { { "BeginDate", "2026-01-01" } });

            string insert = StandInDb.Commands[0].Text;
            // The inserted columns are sorted and include CreateTime and CreateUserID from the
            // signed-in user.
            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_Assist_Detail([BeginDate],[CreateTime],[CreateUserID],[DepartmentID],[UserID]) Values(N'2026-01-01',N'", insert);
            Assert.EndsWith("',N'1001',N'11',N'2001') \nSelect @ID=SCOPE_IDENTITY() \n", insert);
            // Edit adds UpdateTime and UpdateUserID and inlines the row ID.
            Assert.StartsWith("Update HR_Assist_Detail Set [EndDate]=N'2026-06-30',[UpdateTime]=N'", StandInDb.Commands[1].Text);
            Assert.EndsWith("',[UpdateUserID]=N'1001' Where 1=1 AND ID=5 \n", StandInDb.Commands[1].Text);
            Assert.Equal(UserID, Sent("HR_AssistQuery")["opUserID"]);
        }

        [Fact]
        public void AuthenticationsAreAddedWithALogAndFoundForTheEmployee()
        {
            StandInDb.Load("HR_Authentication", "ID,UserID", new object[] { 1L, 2001L }, new object[] { 2L, 2002L });
            Authentication authentication = new Authentication();

            // The null argument is not part of the insert; the register person comes from the
            // arguments.
            Assert.Equal(1, authentication.add("2001", "2026-01-01", "1", "12", "1", null, "1001"));
            DataTable found = authentication.findByUserID("2001");

            RecordedCommand insert = Sent("INSERT INTO HR_Authentication");
            Assert.Equal("INSERT INTO HR_Authentication(userID,AuthenticationDate,AuthenticationProjectID,AuthenticationPeriod,AuthenticationResults,registerPerson,registerDateTime) "
                + "VALUES(@userID,@AuthenticationDate,@AuthenticationProjectID,@AuthenticationPeriod,@AuthenticationResults,@registerPerson,@registerDateTime)", insert.Text);
            // The log summary starts with "add" and lists the parameters in @name=value form.
            Assert.StartsWith("add HR_Authentication: @userID=2001,", (string)Sent("System_OperationLog")["Summary"]);
            Assert.Equal(new object[] { 1L }, Column(found, "ID"));
        }

        [Fact]
        public void BlackListMarksUsersAndKeepsOutsideNames()
        {
            BlackList black = new BlackList();

            Assert.Equal(100, black.AddBlackList("2001,2002", "不再录用").Code);
            Assert.Equal(100, black.Add(new Hashtable { { "UserName", "赵'六" } }, null).Code);
            black.QueryForBlack(" AND A.UserName like '%李%'", null, null, "", 20, 2);

            RecordedCommand mark = Sent("IsBlackList = 1");
            // The user IDs are inlined into IN(...), while the remark is a parameter.
            Assert.Equal(" update System_Users set IsBlackList = 1,BlackRemark = @Remark  \n Where UserID in (2001,2002);\n", mark.Text);
            Assert.Equal("不再录用", mark["Remark"]);
            // Add writes the name as an N'' literal with its quote doubled, inside a transaction.
            Assert.Equal("Begin Transaction \nInsert Into HR_BlackList \n([UserName]\n)Values(\nN'赵''六')\nCommit Transaction", Sent("Insert Into HR_BlackList").Text);
            RecordedCommand query = Sent("System_BlackUsers_Query");
            // Page size and page index pass through as given, and the null second condition
            // becomes DBNull.
            Assert.Equal(new object[] { UserID, 20, 2, " AND A.UserName like '%李%'", DBNull.Value },
                new[] { query["UserID"], query["PageSize"], query["PageIndex"], query["condition1"], query["condition2"] });
        }

        [Fact]
        public void ThirdPartyTasksAreRecordedUpdatedAndPaged()
        {
            // The first loaded table gives the total count; the next one gives the page rows.
            StandInDb.Load("BPM_BusinessUserBPM_Query", "Total", new object[] { 2 });
            StandInDb.LoadNext("BPM_BusinessUserBPM_Query", "ThirdTaskCode,Status", new object[] { "T-9", 1 }, new object[] { "T-8", 0 });
            WFBusinessUserBPM tasks = new WFBusinessUserBPM();
            long total;

            // A null third-party URL is sent as DBNull; the creating user comes from the session.
            Assert.Equal(100, tasks.Add("1015", "调薪审批", 0, 0, 0, 2001, 2001, 0, "T-9", null, "I-9").Code);
            Assert.Equal(100, tasks.Update(1, "T-9").Code);
            DataTable page = tasks.Query(new Hashtable { { "@PageIndex", "1" } }, out total);

            RecordedCommand insert = Sent("INSERT INTO WF_BusinessUserBPM");
            Assert.Equal(new object[] { "1015", "T-9", DBNull.Value, "I-9", UserID },
                new[] { insert["BusinessCode"], insert["ThirdTaskCode"], insert["ThirdURL"], insert["InstanceID"], insert["CreateUserID"] });
            Assert.Equal(new object[] { 1, "T-9" }, new[] { Sent("UPDATE WF_BusinessUserBPM")["Status"], Sent("UPDATE WF_BusinessUserBPM")["ThirdTaskCode"] });
            // Query fills its out parameter from the Total row.
            Assert.Equal(2, total);
            Assert.Equal(new object[] { "T-9", "T-8" }, Column(page, "ThirdTaskCode"));
        }

        [Fact]
        public void JobRotationDeleteLogsTheEmployeeAndRefusesABadID()
        {
            StandInDb.Load("HR_JobRotation", "ID,UserID,UserName", new object[] { 5L, 2001L, "李四" });
            JobRotation rotation = new JobRotation();

            // Save reads "name=value&..." text and adds create and update fields from the
            // signed-in user.
            Assert.Equal(100, rotation.Save("UserID=2001&DepartmentID=11").Code);
            Assert.Equal(100, rotation.Delete("5").Code);
            // An ID that is not a plain number list is refused with "ID无效" before any SQL is sent.
            ReturnCode bad = rotation.Delete("5) OR (1=1");

            Assert.StartsWith("Declare @ID bigint \nInsert Into HR_JobRotation([CreateDate],[CreateUserID],[DepartmentID],[UpdateDate],[UpdateUserID],[UserID]) Values(N'", StandInDb.Commands[0].Text);
            Assert.Contains("',N'1001',N'11',N'", StandInDb.Commands[0].Text);
            Assert.Equal("Delete From HR_JobRotation Where ID in(5)", Sent("Delete From").Text);
            RecordedCommand log = Sent("System_OperationLog");
            Assert.Equal(new object[] { "删除轮岗信息，ID：5,UserID:2001,UserName:李四", "104005783015", "UserID", 2001L },
                new[] { log["Summary"], log["TypeID"], log["TypeIDName"], log["BusinessID"] });
            Assert.Equal(new object[] { -100, "ID无效" }, new object[] { bad.Code, bad.Summary });
            // The insert, the lookup of the row to log, the delete and the log make four commands;
            // the refused call adds none.
            Assert.Equal(4, StandInDb.Commands.Count);
        }

        [Fact]
        public void JobRotationDeleteOfSeveralIDsLooksThemAllUp()
        {
            Assert.Equal(100, new JobRotation().Delete("5,6").Code);

            // Every listed ID is looked up in one IN(...) query before deleting.
            Assert.EndsWith(" AND A.ID in(5,6)", Sent("FROM HR_JobRotation A").Text);
        }

        [Fact]
        public void JoinStandardsAreUpdatedByIDAndCheckedForDuplicates()
        {
            StandInDb.Load("HR_UserJoinStandards", "business,TopAge", new object[] { "2", 45 });
            JoinStandards standards = new JoinStandards();

            // With ID=3 in the text, Save updates that row instead of inserting, with the columns
            // in sorted order.
            Assert.Equal(100, standards.Save("ID=3&business=2&TopAge=50").Code);
            // Passing a nonzero ID adds it as a parameter, so the existing row can be set apart.
            // With "0" only the business parameter is sent.
            Assert.True(standards.IsExistsBusiness("2", "3"));
            Assert.False(standards.IsExistsBusiness("4", "0"));

            Assert.Equal("Update HR_UserJoinStandards Set [TopAge]=N'50',[business]=N'2' Where 1=1 AND ID=3 \n", StandInDb.Commands[0].Text);
            Assert.Equal("3", StandInDb.Commands[1]["ID"]);
            Assert.Equal(new[] { "business" }, StandInDb.Commands[2].Parameters.Select(p => p.Key));
        }

        [Fact]
        public void MedicalTreatmentsAreQueriedWithTheCallersCondition()
        {
            StandInDb.Load("HR_MedicalTreatmentInfo", "ID,UserID", new object[] { 8L, 2001L });

            DataTable rows = new MedicalTreatmentInfo().Query(" AND A.UserID=2001");

            Assert.Equal(new object[] { 8L }, Column(rows, "ID"));
            // The caller's condition follows "WHERE 1=1" with one extra space.
            Assert.EndsWith(" WHERE 1=1  AND A.UserID=2001", Sent("HR_MedicalTreatmentInfo").Text);
        }

        [Fact]
        public void PictureLogNumbersTheRecordAndTakesANewFileGroup()
        {
            // The record number is the loaded MaxID plus one (6 gives 7), and System_File_NewID
            // supplies the file group 300.
            StandInDb.Load("HR_PicLog", "MaxID", new object[] { 6L });
            StandInDb.Load("System_File_NewID", "FileID", new object[] { 300L });
            PictureLog picture = new PictureLog();
            long fileId;

            Assert.Equal(7L, picture.add("照片", "2001", "10", "1", "2026-01-01", null, "1001", "0", "1", "C-1", out fileId));
            Assert.Equal(100, picture.addLog("9", "2001", "2", "1").Code);

            Assert.Equal(300L, fileId);
            RecordedCommand insert = Sent("INSERT INTO HR_PicLog");
            // The number and file ID are sent as strings, and the null remark stays null.
            Assert.Equal(new object[] { "7", "300", null }, new[] { insert["fireId"], insert["fileID"], insert["remark"] });
            Assert.Contains("Add HR_PicLog: @fireId=7,", (string)Sent("System_OperationLog")["Summary"]);
            // addLog copies file 9 for the employee under type 2.
            RecordedCommand copy = Sent("from system_file where ID=@FileID");
            Assert.Equal(new object[] { "9", "2001", "2" }, new[] { copy["FileID"], copy["UserID"], copy["Type"] });
        }

        [Fact]
        public void ProceduresAreSavedByTheRegistrarAndDeletedOnlyByNumericIDs()
        {
            ProcedureInfo procedure = new ProcedureInfo();

            Assert.Equal(100, procedure.Save("ID=4&TypeId=2").Code);
            Assert.Equal(100, procedure.Delete("4, 5").Code);
            Assert.Equal(-100, procedure.Delete("4;drop table HR_ProcedureInfo").Code);

            // Save fills RegisterPerson and RegisterTime from the session before the given fields.
            Assert.StartsWith("Update HR_ProcedureInfo Set [RegisterPerson]=N'1001',[RegisterTime]=N'", StandInDb.Commands[0].Text);
            Assert.EndsWith("',[TypeId]=N'2' Where 1=1 AND ID=4 \n", StandInDb.Commands[0].Text);
            // Delete keeps the list exactly as given, spaces included. A list holding anything
            // other than numbers is refused with -100 and sends nothing.
            Assert.Equal("Delete From HR_ProcedureInfo Where ID in(4, 5)", StandInDb.Commands[1].Text);
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void EHRLogIsWrittenAtOnceOrHandedToTheProcedureInTheBackground()
        {
            SystemEHRLog log = new SystemEHRLog();

            Assert.Equal(100, log.add("入职审批", "10087002", "2001", "UserID").Code);
            // addByBPM returns before the log is written, so the test waits with Awaited until the
            // procedure call is recorded.
            log.addByBPM("考勤同步", "10087003", "2001", "Sql", "T-5");

            RecordedCommand insert = Sent("Insert Into System_EHR_OperationLog");
            Assert.Equal(new object[] { UserID, "入职审批", "10087002", "2001" }, new[] { insert["UserID"], insert["Summary"], insert["TypeID"], insert["BusinessID"] });
            RecordedCommand proc = Awaited("Proc_Insert_System_EHR_OperationLog", c => c.Text == "Proc_Insert_System_EHR_OperationLog");
            Assert.Equal(CommandType.StoredProcedure, proc.Type);
            Assert.Equal(new object[] { UserID, "考勤同步", "T-5" }, new[] { proc["UserID"], proc["Summary"], proc["TaskCode"] });
        }

        [Fact]
        public void KindsAreListedForTheUsersGroupAndSavedThroughTheProcedure()
        {
            Kind kind = new Kind();
            // The group ID is loaded to answer the query's own lookup of the user's OwnerGroupID.
            StandInDb.Load("System_Users", "OwnerGroupID", new object[] { "4651321" });
            StandInDb.Load("WEB_ResourceKind_Save", "Code,Summary", new object[] { -1, "名称重复" });

            kind.Query(" AND A.Flag=1");
            ReturnCode saved = kind.Save(new Hashtable { { "@KindName", "制度" } });

            // Carriage returns are stripped so the checks do not depend on the line endings of the
            // query text.
            string query = Sent("WEB_ResourceKind A").Text.Replace("\r", "");
            Assert.StartsWith("DECLARE @GroupID VARCHAR(100)\nSELECT @GroupID=OwnerGroupID FROM dbo.System_Users WITH(NOLOCK) WHERE UserID=1001\n", query);
            Assert.Contains(" AND A.Flag=1", query);
            // Kinds with no group count as shared and are listed next to those of the user's
            // group.
            Assert.Contains("AND ISNULL(a.GroupID,'') IN(@GroupID,'')", query);
            // The save procedure's own Code and Summary come back unchanged, here a refusal for a
            // duplicate name.
            Assert.Equal(new object[] { -1, "名称重复" }, new object[] { saved.Code, saved.Summary });
            Assert.Equal(new object[] { "制度", UserID }, new[] { Sent("WEB_ResourceKind_Save")["KindName"], Sent("WEB_ResourceKind_Save")["UserID"] });
        }
    }
}
