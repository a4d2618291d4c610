/*
 * Drives BPMUserBusiness and SaveData against StandInDb. Each test loads rows, makes one or more
 * sync calls, and then checks the recorded command text, its parameters and the log lines. Staff,
 * Codes and Headcount seed employee 2001, the code tables with optional switches, and the
 * headcount query result. Inserted turns the recorded insert whose text contains a fragment into a
 * column-to-value map, and Task checks the WF_BusinessUserBPM row that a flow writes. Data must be
 * loaded before the business call that reads it. Where a test makes several calls, each call sees
 * whatever is loaded at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.BLL;
using HumanResourceLib.HumanInfo.BPM.CalvoTo;
using HumanResourceLib.HumanInfo.BPM.Controller;
using HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// BPMUserBusiness: the employee flows (joining, new employee, confirmation, transfer, resignation,
    /// labour contract, side post) that the workflow server synchronises into the intermediate tables.
    /// </summary>
    public class BpmUserTests : Page, IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so
        /// BpmTests.Settle runs once at the end of every test in this class.
        /// </summary>
        public void Dispose()
        {
            BpmTests.Settle();
        }

        /// <summary>Employee 2001 (李四) with its last change records, and departments 10 and 20.</summary>
        private static void Staff(string isDifficulty, params object[][] changes)
        {
            // The isDifficulty value differs by flow: the joining tests pass "3", confirmation
            // passes "1", and transfer, resignation and labour contract pass "2".
            StandInDb.Load("System_Users", "UserID,UserName,IsDifficulty,BeginWorkDate,Posttitle,IsBlackList", new object[] { 2001L, "李四", isDifficulty, "", "110101199001011234", "0" });
            StandInDb.Load("System_Department", "DepartmentID,DepartmentName,EHRID", new object[] { 10L, "研发部", "ORG-10" }, new object[] { 20L, "市场部", "ORG-20" });
            // The change rows are loaded as given, so Staff("2") with no changes leaves
            // HR_ChangeDetail with no rows.
            StandInDb.Load("HR_ChangeDetail", "UserID,TypeId,ForceDate,IsRun,NewDep,NewPost,NewBusiness,NewSalaryLevel,NewGradeLevel,NewBusinessLevel", changes);
        }

        /// <summary>
        /// Builds a row in the HR_ChangeDetail column order: employee 2001, the given TypeId and
        /// ForceDate, IsRun "True", department 10, post 301, business 11, grade 5, and empty salary
        /// and business levels. A transfer that asks for exactly these values counts as unchanged.
        /// </summary>
        private static object[] Change(string typeId, string forceDate)
        {
            return new object[] { 2001L, typeId, forceDate, "True", "10", "301", "11", "", "5", "" };
        }

        /// <summary>Posts 301/302, business 11, grade 5, salary level 3, the BPM server's parameters and any switches.</summary>
        private static void Codes(params string[][] switches)
        {
            // The five code rows come first and any switch arrays are appended after them. Codes()
            // with no arguments therefore passes only the five code rows.
            BpmTests.BpmParams("http://127.0.0.1:8081", new[] { new[] { "30", "1", "301", "工程师" }, new[] { "30", "2", "302", "销售" }, new[] { "10400501", "1", "11", "主管" },
                new[] { "1040051170", "1", "5", "P5" }, new[] { "27", "1", "3", "三档" } }.Concat(switches).ToArray());
        }

        /// <summary>
        /// Loads one result row whose values follow the column list. For example, Headcount(5, 5,
        /// 2, 0, 0, 0) means 5 fixed places and 5 people on staff, so the department is full.
        /// </summary>
        private static void Headcount(int fixedPersons, int persons, int waitingLimit, int waiting, int postFixed, int postPersons)
        {
            StandInDb.Load("System_Department_FixedQuery", "FixedPersons,CntPersons,WaitingJoinNum,CntWaitingJoin,PostFixedPersons,PostCntPersons",
                new object[] { fixedPersons, persons, waitingLimit, waiting, postFixed, postPersons });
        }

        /// <summary>The columns and values of the one insert whose text contains the fragment.</summary>
        private static Dictionary<string, string> Inserted(string fragment)
        {
            // Sent supplies the recorded command whose text contains the fragment.
            string text = Sent(fragment).Text;
            int open = text.IndexOf('(');
            // The column list is read between the first '(' and the first ')'. This relies on the
            // insert text having no parenthesis before its column list.
            string[] fields = text.Substring(open + 1, text.IndexOf(')') - open - 1).Split(',');
            // The offset 7 is the length of "Values(", so the values are read from just after that
            // bracket. The match ignores case.
            string values = text.Substring(text.IndexOf("Values(", StringComparison.OrdinalIgnoreCase) + 7);
            // Each token is either a quoted value, whose doubled quotes are kept as they are, or a
            // bare run of text up to a comma, quote or bracket. For example,
            // Values('HRS',2001,'O''K') gives HRS, 2001 and O''K, and an empty quoted value gives
            // "".
            List<string> tokens = Regex.Matches(values, "'((?:[^']|'')*)'|([^,')]+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            // Values are paired with columns by position. Column names are trimmed but values are
            // not. Fewer tokens than columns throws, and so does a column name that appears twice.
            return fields.Select((field, i) => new { field, value = tokens[i] }).ToDictionary(x => x.field.Trim(), x => x.value);
        }

        private static void Task(string businessCode, string processName, int status)
        {
            // Checks the business code, process name and status parameters of the workflow-task
            // insert against the expected values.
            RecordedCommand task = Sent("INSERT INTO WF_BusinessUserBPM");
            Assert.Equal(new object[] { businessCode, processName, status }, new[] { task["BusinessCode"], task["ProcessName"], task["Status"] });
        }

        /// <summary>
        /// Dispatch code "105001" with configuration BT01 makes SaveData write a joining into
        /// HR_BPM_UserJoin with TaskStatus 0.
        /// </summary>
        [Fact]
        public void SaveDataSendsAJoiningWithItsMappedFieldsToTheIntermediateTable()
        {
            Staff("3", Change("4", "2025-06-30"));
            Codes(new[] { "10400561", "1", "1" });
            // The department has 5 fixed places and 4 people on staff, which leaves one place, so
            // the joining is allowed.
            Headcount(5, 4, 0, 0, 0, 0);
            CalvoToConfiger mtc = new CalvoToConfiger("BT01", "TASK-31", "10");
            DataTable user = BpmTests.Table("UserName,JoinDate,DepartmentID,DepartmentName,Post,PostName,Business,BusinessName,GradeLevel,GradeLevelName,SalaryLevel,SalaryLevelName,JoinType,Remark",
                new object[] { "李四", "2026-01-05", "20", "市场部", "302", "销售", "11", "主管", "5", "P5", "3", "三档", "2", "返聘" });

            ResponseData answer = new SaveData().SendDataToObteLixWithSimulate("105001", mtc, user, new Hashtable { { "Salary3", "6500" } }, 2001);

            Assert.Equal("1000", answer.NWRespCode);
            Dictionary<string, string> row = Inserted("Insert Into HR_BPM_UserJoin");
            // ForceDate is taken from JoinDate, Salary3 comes from the extra hashtable, and
            // DepartmentID 20 comes from the data row and not from the configuration.
            Assert.Equal(new[] { "HRS", "BT01", "TASK-31", "0", "2001", "李四", new DateTime(2026, 1, 5).ToString(), "20", "302", "销售", "11", "5", "3", "三档", "返聘", "6500", "1001" },
                new[] { "BPMType", "BPMBusinessCode", "TaskCode", "TaskStatus", "UserID", "UserName", "ForceDate", "DepartmentID", "Post", "PostName", "Business", "GradeLevel", "SalaryLevel", "SalaryLevelName", "Remark", "Salary3", "CreateUserID" }.Select(c => row[c]));
            // JoinType appears in the log but is not a column of the intermediate row.
            Assert.False(row.ContainsKey("JoinType"));
            Assert.Equal(20L, Sent("System_Department_FixedQuery")["DepartmentID"]);
            Assert.Contains("TaskStatus = '0'  Where IsDel=0 And TaskCode= 'TASK-31'", Sent("update HR_BPM_UserJoin").Text);
            string log = BpmTests.Logged("同步员工入职信息申请开始！");
            // In the logged JSON, JoinType is a number and dates are written as "yyyy-MM-dd
            // HH:mm:ss".
            Assert.Contains("\"UserID\":2001,\"UserName\":\"李四\",\"JoinType\":2,\"JoinDate\":\"2026-01-05 00:00:00\"", log);
            Assert.Contains("\"UserHashtable\":{\"Salary3\":\"6500\"}", log);
        }

        /// <summary>
        /// ActionCode 1 on a new-employee application writes TaskStatus 1, records a workflow task
        /// with status 0, and then sets the row's status to 1.
        /// </summary>
        [Fact]
        public void ANewEmployeeApplicationIsRecordedWithItsTask()
        {
            Codes();
            StandInDb.Load("System_Department", "DepartmentID", new object[] { 10L });
            BPMUserJoinE add = new BPMUserJoinE { BPMType = "HRS", TaskCode = "TASK-66", ActionCode = 1, UserName = "王五", DepartmentID = "10", mobilePhone = "13800000000", JoinDate = new DateTime(2026, 4, 1) };

            ResponseData answer = new BPMUserBusiness().SyncUserAdd(add, 1001);

            Assert.Equal("1000", answer.NWRespCode);
            // Before inserting, the flow runs a lookup on System_Users filtered by the applicant's
            // mobile phone.
            Assert.Contains("A.mobilePhone='13800000000'", Sent("Select A.UserName").Text);
            Dictionary<string, string> row = Inserted("Insert Into HR_BPM_UserAdd");
            Assert.Equal(new[] { "TASK-66", "1", "王五", "10" }, new[] { row["TaskCode"], row["TaskStatus"], row["UserName"], row["DepartmentID"] });
            Task("1000", "王五新增", 0);
            Assert.Contains("TaskStatus = '1'", Sent("update HR_BPM_UserAdd").Text);
            Assert.Contains("\"mobilePhone\":\"13800000000\"", BpmTests.Logged("同步员工新增信息申请成功！"));
        }

        /// <summary>
        /// ActionCode 2 is an approval. It inserts the row with TaskStatus 2, runs
        /// HR_BPM_InterfaceZhuanZheng with the task code and operator 1001 as a long, and then
        /// records workflow task 1002 with status 1.
        /// </summary>
        [Fact]
        public void AConfirmationApprovalRunsTheConfirmationProcedure()
        {
            Staff("1", Change("1", "2025-09-01"));
            Codes();
            BPMUserZhuanZhengE confirm = new BPMUserZhuanZhengE { BPMType = "HRS", TaskCode = "TASK-32", ActionCode = 2, UserID = 2001, UserName = "李四", BeginWorkDate = new DateTime(2025, 12, 1), DepartmentID = "10", PostID = "301", SalaryLevelID = "3" };

            ResponseData answer = new BPMUserBusiness().SyncUserZhuanzheng(confirm, 1001);

            Assert.Equal(new[] { "1000", "" }, new[] { answer.NWRespCode, answer.NWErrMsg });
            Dictionary<string, string> row = Inserted("Insert Into HR_BPM_UserZhuanZheng");
            // BeginWorkDate becomes ForceDate. The department, post and salary level become the
            // New* columns.
            Assert.Equal(new[] { "2", new DateTime(2025, 12, 1).ToString(), "10", "301", "3" }, new[] { row["TaskStatus"], row["ForceDate"], row["NewDep"], row["NewPost"], row["NewSalaryLevel"] });
            RecordedCommand procedure = Sent("HR_BPM_InterfaceZhuanZheng");
            Assert.Equal(new object[] { "TASK-32", 1001L }, new[] { procedure["TaskCode"], procedure["UserID"] });
            Assert.Contains("TaskStatus = '2'", Sent("update HR_BPM_UserZhuanZheng").Text);
            Task("1002", "HRS:李四转正", 1);
            Assert.Contains("\"BeginWorkDate\":\"2025-12-01 00:00:00\"", BpmTests.Logged("同步员工转正信息审核成功！"));
        }

        /// <summary>
        /// A last change record of TypeId "2" instead of "1" does not block the confirmation. The
        /// answer still has code 1000 and an empty error message.
        /// </summary>
        [Fact]
        public void AConfirmationWhoseOnlyChangeIsAConfirmationIsApproved()
        {
            Staff("1", Change("2", "2025-09-01"));
            Codes();
            BPMUserZhuanZhengE confirm = new BPMUserZhuanZhengE { BPMType = "HRS", TaskCode = "TASK-37", ActionCode = 2, UserID = 2001, UserName = "李四", BeginWorkDate = new DateTime(2025, 12, 1), DepartmentID = "10", PostID = "301", SalaryLevelID = "3" };

            ResponseData answer = new BPMUserBusiness().SyncUserZhuanzheng(confirm, 1001);

            Assert.Equal(new[] { "1000", "" }, new[] { answer.NWRespCode, answer.NWErrMsg });
        }

        /// <summary>
        /// The transfer goes to department 20 and post 302. Headcount(8, 6, 0, 0, 3, 2) leaves room
        /// in both the department and the post.
        /// </summary>
        [Fact]
        public void ATransferApprovalRunsTheTransferProcedure()
        {
            Staff("2", Change("2", "2025-09-01"));
            Codes(new[] { "10400561", "1", "1" }, new[] { "10400564", "1", "1" });
            Headcount(8, 6, 0, 0, 3, 2);
            BPMUserTransferE transfer = new BPMUserTransferE { BPMType = "HRS", TaskCode = "TASK-33", ActionCode = 2, UserID = 2001, UserName = "李四", ChangeDate = new DateTime(2026, 2, 1), DepartmentID = "20", DepartmentName = "市场部", PostID = "302" };

            ResponseData answer = new BPMUserBusiness().SyncUserChange(transfer, 1001);

            Assert.Equal("1000", answer.NWRespCode);
            Dictionary<string, string> row = Inserted("Insert Into HR_BPM_UserTransfer");
            Assert.Equal(new[] { "2", new DateTime(2026, 2, 1).ToString(), "20", "市场部", "302" }, new[] { row["TaskStatus"], row["ForceDate"], row["NewDepartmentID"], row["NewDepartmentName"], row["NewPostID"] });
            // Two headcount queries run: the first carries UserID "2001" and the second an empty
            // UserID.
            Assert.Equal(new object[] { "2001", "" }, StandInDb.Commands.Where(c => c.Text == "System_Department_FixedQuery").Select(c => c["UserID"]));
            Assert.Equal("TASK-33", Sent("HR_BPM_InterfaceTransfer")["TaskCode"]);
            Assert.Contains("TaskStatus = '2'", Sent("update HR_BPM_UserTransfer").Text);
            Task("1003", "HRS:李四变动", 1);
            Assert.Contains("\"ChangeDate\":\"2026-02-01 00:00:00\",\"DepartmentID\":\"20\"", BpmTests.Logged("同步员工变动信息审核成功！"));
        }

        /// <summary>
        /// ActionCode 1 with an existing HR_BPM_UserResign row whose status is 0 updates that row
        /// and inserts nothing. The update keys on the task code and excludes deleted rows.
        /// </summary>
        [Fact]
        public void AResignationApplicationUpdatesItsIntermediateRowAndWritesTheActionCodeBack()
        {
            Staff("2", Change("2", "2025-09-01"));
            Codes();
            StandInDb.Load("HR_BPM_UserResign", "TaskStatus", new object[] { 0 });
            BPMUserResignE resign = new BPMUserResignE { BPMType = "HRS", TaskCode = "TASK-34", ActionCode = 1, UserID = 2001, UserName = "李四", FireType = "1", DimissionReason = "个人原因", FireDate = new DateTime(2026, 3, 31), SalaryMoney = "3000" };

            ResponseData answer = new BPMUserBusiness().SyncUserFire(resign, 1001);

            Assert.Equal("1000", answer.NWRespCode);
            string update = Sent("Update HR_BPM_UserResign Set").Text;
            // DimissionReason is written to Summary and FireDate to ForceDate. isCancleWorkNo is
            // fixed at '0', and the operator goes into UpdateUserID.
            Assert.StartsWith("Update HR_BPM_UserResign Set BPMType='HRS',TaskCode='TASK-34',UserID='2001',UserName='李四',FireType='1',Summary='个人原因',isCancleWorkNo='0',ForceDate='" + new DateTime(2026, 3, 31) + "', UpdateUserID = 1001,", update);
            Assert.EndsWith(" Where IsDel=0 And TaskCode='TASK-34'", update);
            // The resignation records workflow task 1006 with status 1 and then sets the
            // intermediate row's status to 1.
            Task("1006", "李四离职", 1);
            Assert.Contains("TaskStatus = '1'  Where IsDel=0 And TaskCode= 'TASK-34'", Sent("update HR_BPM_UserResign").Text);
            Assert.Contains("\"FireDate\":\"2026-03-31 00:00:00\"", BpmTests.Logged("同步员工离职信息成功！"));
        }

        /// <summary>
        /// Dispatch code "105005" with configuration BT05 writes a contract row. Its contract
        /// columns carry an HR_ prefix and it starts with TaskStatus 0.
        /// </summary>
        [Fact]
        public void SaveDataSendsALabourContractToTheIntermediateTable()
        {
            Staff("2");
            Codes();
            CalvoToConfiger mtc = new CalvoToConfiger("BT05", "TASK-35", "10");
            DataTable user = BpmTests.Table("UserName,ContractCode,Number,SignStatus,ContractType,ContractTimeType,BeginDate,EndDate",
                new object[] { "李四", "HT-2026-7", "2", "1", "固定期限", "1", "2026-01-01", "2028-12-31" });

            ResponseData answer = new SaveData().SendDataToObteLixWithSimulate("105005", mtc, user, new Hashtable(), 2001);

            Assert.Equal("1000", answer.NWRespCode);
            Dictionary<string, string> row = Inserted("Insert Into HR_BPM_LaborContract");
            Assert.Equal(new[] { "0", "2001", "HT-2026-7", "2", "1", "固定期限", "1", new DateTime(2026, 1, 1).ToString(), new DateTime(2028, 12, 31).ToString() },
                new[] { "TaskStatus", "UserID", "HR_ContractCode", "HR_Number", "HR_SignStatus", "HR_ContractType", "HR_ContractTimeType", "HR_BeginDate", "HR_EndDate" }.Select(c => row[c]));
            Assert.Contains("TaskStatus = '0'", Sent("update HR_BPM_LaborContract").Text);
            // Number is logged as the number 2, although the data row holds the string "2".
            Assert.Contains("\"ContractCode\":\"HT-2026-7\",\"Number\":2", BpmTests.Logged("同步员工签订劳动合同信息申请开始！"));
        }

        /// <summary>
        /// Only department 20 is loaded, with no employee rows, and the side-post approval still
        /// succeeds.
        /// </summary>
        [Fact]
        public void ASidePostApprovalRunsTheSidePostProcedure()
        {
            StandInDb.Load("System_Department", "DepartmentID", new object[] { 20L });
            Codes();
            BPMUserSidelineE sideline = new BPMUserSidelineE { BPMType = "HRS", TaskCode = "TASK-36", ActionCode = 2, UserID = 2001, UserName = "李四", ForceDate = new DateTime(2026, 4, 1), DepartmentID = "20", DepartmentName = "市场部", BusinessID = "11", PostID = "302" };

            ResponseData answer = new BPMUserBusiness().SyncUserSideline(sideline, 1001);

            Assert.Equal("1000", answer.NWRespCode);
            Dictionary<string, string> row = Inserted("Insert Into HR_BPM_UserSideline");
            Assert.Equal(new[] { "2", new DateTime(2026, 4, 1).ToString(), "20", "302", "11" }, new[] { row["TaskStatus"], row["ForceDate"], row["DepartmentID"], row["Post"], row["Business"] });
            // The side-post insert has no ForceEndDate column.
            Assert.False(row.ContainsKey("ForceEndDate"));
            Assert.Equal("TASK-36", Sent("HR_BPM_InterfaceSideline")["TaskCode"]);
            Assert.Contains("TaskStatus = '2'", Sent("update HR_BPM_UserSideline").Text);
            Task("1000", "HRS:李四兼职", 1);
            Assert.Contains("\"BusinessID\":\"11\"", BpmTests.Logged("同步员工兼职信息审核成功！"));
        }

        /// <summary>
        /// Three rejections are run in turn, and none of them inserts into any HR_BPM_User table.
        /// </summary>
        [Fact]
        public void TheFixedHeadcountOfTheDepartmentAndThePostStopsJoiningsAndTransfers()
        {
            BPMUserJoinE join = new BPMUserJoinE { BPMType = "HRS", TaskCode = "TASK-37", UserID = 2001, UserName = "李四", JoinDate = new DateTime(2026, 1, 5), DepartmentID = "20" };
            BPMUserTransferE transfer = new BPMUserTransferE { BPMType = "HRS", TaskCode = "TASK-38", UserID = 2001, ChangeDate = new DateTime(2026, 2, 1), DepartmentID = "20", PostID = "302" };

            Staff("3", Change("4", "2025-06-30"));
            Codes(new[] { "10400561", "1", "1" });
            // With 5 fixed places and 5 people on staff, the department-full message reports both
            // numbers.
            Headcount(5, 5, 2, 0, 0, 0);
            ResponseData departmentFull = new BPMUserBusiness().SyncUserJoin(join, 1001);
            // The added switch row, together with IsWaitingJoin = 1, brings in the waiting-join
            // limit. Two waiting people against a limit of 2 is full, even though one permanent
            // place is still free.
            Codes(new[] { "10400561", "1", "1" }, new[] { "10400561", "3", "1" });
            Headcount(5, 4, 2, 2, 0, 0);
            join.IsWaitingJoin = 1;
            ResponseData waitingFull = new BPMUserBusiness().SyncUserJoin(join, 1001);
            Staff("2", Change("2", "2025-09-01"));
            Codes(new[] { "10400564", "1", "1" });
            // The department has room (9 fixed, 4 on staff), but the post is full (2 fixed, 2
            // filled). This gives code -1000 and the post message.
            Headcount(9, 4, 0, 0, 2, 2);
            ResponseData postFull = new BPMUserBusiness().SyncUserChange(transfer, 1001);

            Assert.Equal("入职失败,当前部门定编人员已满，不能再新增员工！\r\n部门编制:5 部门在职:5 ", departmentFull.NWErrMsg);
            Assert.Equal("入职失败,当前部门待入职人员已满，不能再新增员工！\r\n部门编制:5 部门在职:4 待入职限额:2 ", waitingFull.NWErrMsg);
            Assert.Equal(new[] { "-1000", "变动失败,当前部门岗位定编人员已满，不能再转入员工！" }, new[] { postFull.NWRespCode, postFull.NWErrMsg });
            RecordedCommand postControl = StandInDb.Commands.Last(c => c.Text == "System_Department_FixedQuery");
            // The last headcount query carries the target department as a long, the target post
            // and the employee.
            Assert.Equal(new object[] { 20L, "302", "2001" }, new[] { postControl["DepartmentID"], postControl["PostID"], postControl["UserID"] });
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.StartsWith("Insert Into HR_BPM_User"));
        }

        [Fact]
        public void FlowStatesAndAFailedProcedureStopTheSynchronisation()
        {
            Staff("2", Change("2", "2025-09-01"));
            Codes();
            // The requested department, post, business and grade equal the loaded change row (10,
            // 301, 11, 5), so the transfer is refused as having no modification.
            BPMUserTransferE transfer = new BPMUserTransferE { BPMType = "HRS", TaskCode = "TASK-39", UserID = 2001, ChangeDate = new DateTime(2026, 2, 1), DepartmentID = "10", PostID = "301", BusinessID = "11", GradeLevelID = "5" };
            ResponseData unchanged = new BPMUserBusiness().SyncUserChange(transfer, 1001);
            // ActionCode 3 with no intermediate row is refused because the flow does not exist.
            transfer.ActionCode = 3;
            ResponseData rejectUnknown = new BPMUserBusiness().SyncUserChange(transfer, 1001);
            // An existing row with TaskStatus 2, meaning already approved, makes ActionCode 1 fail
            // with the already-approved message.
            StandInDb.Load("HR_BPM_UserTransfer", "TaskStatus", new object[] { 2 });
            transfer.ActionCode = 1;
            ResponseData changeApproved = new BPMUserBusiness().SyncUserChange(transfer, 1001);

            Staff("3", Change("4", "2025-06-30"));
            // The joining row is inserted before the procedure runs. When HR_BPM_InterfaceJoin
            // fails, its error text becomes NWErrMsg with code -1000, and no status update
            // follows.
            StandInDb.Fail("HR_BPM_InterfaceJoin");
            ResponseData failed = new BPMUserBusiness().SyncUserJoin(new BPMUserJoinE { BPMType = "HRS", TaskCode = "TASK-40", ActionCode = 2, UserID = 2001, JoinDate = new DateTime(2026, 1, 5) }, 1001);

            Assert.Equal("变动失败,员工未做任何修改！", unchanged.NWErrMsg);
            Assert.Equal("流程不存在，不能再操作！", rejectUnknown.NWErrMsg);
            Assert.Equal("流程已经通过，不能再操作！", changeApproved.NWErrMsg);
            Assert.Equal(new[] { "-1000", "stand-in told to fail HR_BPM_InterfaceJoin" }, new[] { failed.NWRespCode, failed.NWErrMsg });
            Assert.Single(StandInDb.Commands, c => c.Text.StartsWith("Insert Into HR_BPM_UserJoin"));
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.StartsWith("update HR_BPM_User") || c.Text.StartsWith("Insert Into HR_BPM_UserTransfer"));
        }

        [Fact]
        public void CheckUserBPMRunNamesTheFlowStillRunning()
        {
            // With no running flow rows, the answer is the JSON status "true" with an empty
            // errormessage.
            string free = new BPMUserBusiness().CheckUserBPMRun("2001");
            StandInDb.Load("HR_BPM_UserJoin", "TaskCode,TaskType", new object[] { "TASK-41", 3 });
            // A row with TaskType 3 is reported as a change flow in progress, and the message
            // carries its task code.
            string running = new BPMUserBusiness().CheckUserBPMRun("2001");

            Assert.Equal("{\"status\":\"true\",\"errormessage\":\"\"}", free);
            Assert.Equal("{\"status\":\"false\",\"errormessage\":\"存在进行中的变动流程，流程编号为TASK-41\"}", running);
            // The check unions the intermediate tables, giving each a constant TaskType. The
            // resignation part uses 4 and keeps only TaskStatus -1 or 1 for the employee.
            Assert.Contains("UNION SELECT TaskCode, 4 TaskType FROM dbo.HR_BPM_UserResign WHERE TaskStatus IN (-1,1) And UserID= '2001'", StandInDb.Commands.First(c => c.Text.Contains("UNION")).Text);
        }
    }
}
