using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using COSystemLib.Tools.ESBEntity;
using HumanResourceLib.HumanInfo.BPM.BLL;
using HumanResourceLib.HumanInfo.BPM.CalvoTo;
using HumanResourceLib.HumanInfo.BPM.Controller;
using HumanResourceLib.HumanInfo.BPM.Entity;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    /// <summary>
    /// The BPM workflow interface: the server's addresses, what is posted to it, the controllers and the
    /// attendance, salary and headcount businesses that the workflow server synchronises back.
    /// </summary>
    public class BpmTests : Page, IDisposable
    {
        /// <summary>
        /// Installed as the second 100806 parameter; the address test decrypts the signature with
        /// this same value, so both uses must agree.
        /// </summary>
        private const string Key = "0123456789abcdef";

        /// <summary>The BPM server's parameters (type 100806) pointed at this machine, and any further rows.</summary>
        internal static void BpmParams(string host, params string[][] more)
        {
            // Ordinals 1 to 4 carry the system code "HRS", the key and the host twice; extra rows
            // from callers are appended after these four, never replacing them.
            Params(new[] { new[] { "100806", "1", "HRS" }, new[] { "100806", "2", Key }, new[] { "100806", "3", host }, new[] { "100806", "4", host } }
                .Concat(more).ToArray());
        }

        /// <summary>Lets the asynchronous BPM logs of a test land before the next test resets the stand-in.</summary>
        internal static void Settle()
        {
            // Polls the recorded command count every 100 ms and stops once one interval passes
            // with no new command; for example, counts 5, 7, 7 stop after the second sleep, so
            // even an idle test costs about 100 ms.
            int count;
            do
            {
                count = StandInDb.Commands.Count;
                Thread.Sleep(100);
            }
            while (StandInDb.Commands.Count != count);
        }

        public void Dispose()
        {
            // xUnit creates and disposes a new instance for each test, so this wait runs after
            // every test in the class.
            Settle();
        }

        /// <summary>The summary of the BPM log row containing the fragment (logs are written asynchronously).</summary>
        internal static string Logged(string fragment)
        {
            // The predicate requires both the log procedure's name and the fragment inside
            // Summary, so each fragment should be specific enough to match only the intended log
            // row.
            return (string)Awaited("logs " + fragment, c => c.Text == "Proc_Insert_System_EHR_OperationLog" && ((string)c["Summary"]).Contains(fragment))["Summary"];
        }

        /// <summary>
        /// Columns are split on commas without trimming and are added with the default string type,
        /// so each row's values are stored as strings and must follow the column order given.
        /// </summary>
        internal static DataTable Table(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(','))
                table.Columns.Add(column);
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Uses a fixed host because only the built addresses are checked and nothing is sent.
        /// </summary>
        [Fact]
        public void CalvoToConfigerSignsTheServerAddressesFromTheSystemParameters()
        {
            BpmParams("http://127.0.0.1:8081");
            // The department row maps id 10 to the organisation code expected in the orgcode query
            // value; the user row lets the user-id constructor reach the same department.
            StandInDb.Load("System_Department", "DepartmentID,EHRID", new object[] { 10L, "ORG-10" });
            StandInDb.Load("System_Users", "UserID,DepartmentId", new object[] { 2001L, 10L });

            // Four constructor forms: business type with task code and department id, an empty
            // task code with a user id, and task code plus instance id with a mode string of "2"
            // or "3".
            CalvoToConfiger start = new CalvoToConfiger("BT01", "TASK-1", "10");
            CalvoToConfiger group = new CalvoToConfiger("BT01", "", 2001L);
            CalvoToConfiger status = new CalvoToConfiger("BT01", "TASK-1", "I9", "2");
            CalvoToConfiger view = new CalvoToConfiger("BT01", "TASK-1", "I9", "3");

            // The signature varies with time, so it is cut from the URL at the offset of
            // "&signature=" plus its 11 characters and reused in the exact comparisons.
            string signature = start.PostDataURL.Substring(start.PostDataURL.IndexOf("&signature=") + 11);
            Assert.Equal("http://127.0.0.1:8081/apiCenter/businessData?BSID=HRS&BTID=BT01&BOID=TASK-1&UserID=zhangsan&orgcode=ORG-10&signature=" + signature, start.PostDataURL);
            Assert.Equal("http://127.0.0.1:8081/Workflow/MTStart2.aspx?BSID=HRS&BTID=BT01&BOID=TASK-1&UserID=zhangsan&signature=" + signature, start.OpenTaskURL);
            // The decrypted signature has three pipe-separated fields: the system code, the user
            // and a tick count.
            string[] signed = CryptographyHelper.DecryptData(System.Web.HttpUtility.ParseQueryString(new Uri(start.PostDataURL).Query)["signature"], Key).Split('|');
            Assert.Equal(new[] { "HRS", "zhangsan" }, signed.Take(2));
            // The ticks must fall within the last minute, which shows the signature is stamped at
            // construction time.
            Assert.InRange(long.Parse(signed[2]), DateTime.Now.AddMinutes(-1).Ticks, DateTime.Now.Ticks);

            // An empty task code makes the constructor generate a BOID of "LA_NS_" followed by
            // exactly 15 digits.
            Assert.Matches("^LA_NS_[0-9]{15}$", group.BOID);
            Assert.Contains("&BOID=" + group.BOID + "&UserID=zhangsan&orgcode=ORG-10&signature=", group.PostDataURL);
            // StartsWith is used because the trailing signature changes on every construction.
            Assert.StartsWith("http://127.0.0.1:8081/Workflow/processStatus?BSID=HRS&BTID=BT01&BOID=TASK-1&instanceid=I9&UserID=zhangsan&signature=", status.PostStatuURL);
            string md5;
            // The view address appends, straight after the instance id and with no separator, the
            // uppercase hex MD5 of the instance id joined to the user, giving 32 hex characters.
            using (MD5 hash = MD5.Create())
                md5 = string.Concat(hash.ComputeHash(Encoding.UTF8.GetBytes("I9zhangsan")).Select(b => b.ToString("X2")));
            Assert.Equal("http://127.0.0.1:8081/Workflow/MTApproval.aspx?procInstId=I9" + md5, view.ViewTaskURL);
        }

        [Fact]
        public void SendDataTellsSuccessAnErrorMessageAndAnUnreachableServerApart()
        {
            CalvoToConfiger mtc;
            // Remark is empty so the body check can show that empty fields are dropped from the
            // plain send.
            DataRow row = Table("UserID,Remark", new object[] { "2001", "" }).Rows[0];
            using (HttpStandIn server = new HttpStandIn())
            {
                BpmParams(server.BaseUrl);
                StandInDb.Load("System_Department", "DepartmentID,EHRID", new object[] { 10L, "ORG-10" });
                // Title set here shows up both as businessObjectName and as a TITLE field.
                mtc = new CalvoToConfiger("BT01", "TASK-1", "10") { Title = "张三入职" };

                // Four answers cover each outcome: a success status returns an empty string, a
                // fail status returns the server's message, a non-JSON body comes back verbatim
                // and an empty body returns a fixed message.
                server.Answer("/apiCenter/businessData", "{\"status\":\"success\"}");
                Assert.Equal("", new SendData().SendDataToCalvoTo(mtc, row));
                server.Answer("/apiCenter/businessData", "{\"status\":\"fail\",\"message\":\"表单不存在\"}");
                Assert.Equal("表单不存在", new SendData().SendDataToCalvoTo(mtc, row));
                server.Answer("/apiCenter/businessData", "busy");
                Assert.Equal("busy", new SendData().SendDataToCalvoTo(mtc, row));
                server.Answer("/apiCenter/businessData", "");
                Assert.Equal("返回数据为空", new SendData().SendDataToCalvoTo(mtc, row));

                // The first recorded request is the one answered with success; the query string
                // carries the same parameters as PostDataURL.
                RecordedRequest first = server.Requests[0];
                Assert.StartsWith("?BSID=HRS&BTID=BT01&BOID=TASK-1&UserID=zhangsan&orgcode=ORG-10&signature=", first.Query);
                JObject business = (JObject)JObject.Parse(first.Body)["businessObject"];
                Assert.Equal("张三入职", (string)business["businessObjectName"]);
                Assert.Equal("1.0", (string)business["businessObjectVersion"]);
                // Field order is the row's columns with empty ones omitted, then TITLE last.
                Assert.Equal(new[] { "UserID=2001", "TITLE=张三入职" }, business["fields"].Select(f => f["id"] + "=" + f["value"]));
                // The log summary records the posted address and the JSON body together.
                Assert.Contains("[url]:" + mtc.PostDataURL + ",[json]:{\"businessObject\":", Logged("[url]:"));
            }

            // Runs after the server is disposed so the connection fails; xUnit's Assert.Throws
            // needs the exact type Exception, not a subclass.
            Exception unreachable = Assert.Throws<Exception>(() => new SendData().SendDataToCalvoTo(mtc, row));
            Assert.Equal("网络异常请重新尝试", unreachable.Message);
        }

        [Fact]
        public void SendDataPutsDetailRowsIntoTheListsOfTheBusinessObject()
        {
            using (HttpStandIn server = new HttpStandIn())
            {
                BpmParams(server.BaseUrl);
                server.Answer("/apiCenter/businessData", "{\"status\":\"success\"}");
                CalvoToConfiger mtc = new CalvoToConfiger("BT02", "TASK-2", "10") { Title = "请假" };
                DataRow head = Table("UserID,UserName", new object[] { "2001", "李四" }).Rows[0];
                // The second day's LeaveTime is empty to show how each list variant treats empty
                // values.
                DataTable days = Table("BeginDate,LeaveTime", new object[] { "2026-03-02", "8" }, new object[] { "2026-03-03", "" });
                DataSet both = new DataSet();
                // Copy is needed because a DataTable can belong to only one DataSet, and days is
                // still passed on its own above.
                both.Tables.Add(days.Copy());
                both.Tables.Add(Table("Remark", new object[] { "" }));

                // Three variants are sent in this order, so sent[0], sent[1] and sent[2] below
                // follow it.
                Assert.Equal("", new SendData().SendDataToCalvoToWithList(mtc, "L1", head, days));
                Assert.Equal("", new SendData().SendDataToCalvoToWithOneList(mtc, "L2", head));
                Assert.Equal("", new SendData().SendDataToCalvoToWithMultiList(mtc, new List<string> { "A", "B" }, head, both));

                // Flattens a list of items to "id=value" pairs joined by commas, with items
                // separated by semicolons; fields are wrapped in a JArray first so they look like
                // a single item.
                Func<JToken, string> pairs = items => string.Join(";", items.Select(item => string.Join(",", item.Select(f => f["id"] + "=" + f["value"]))));
                JObject[] sent = server.Requests.Select(r => (JObject)JObject.Parse(r.Body)["businessObject"]).ToArray();
                // Unlike the plain send, TITLE comes first here and is followed by the head row's
                // columns.
                Assert.Equal("TITLE=请假,UserID=2001,UserName=李四", pairs(new JArray(sent[0]["fields"])));
                Assert.Equal("L1", (string)sent[0]["lists"][0]["listId"]);
                // The list variant drops empty cells from items, so the second day holds only
                // BeginDate.
                Assert.Equal("BeginDate=2026-03-02,LeaveTime=8;BeginDate=2026-03-03", pairs(sent[0]["lists"][0]["items"]));
                Assert.Equal("TITLE=请假", pairs(new JArray(sent[1]["fields"])));
                // The one-list variant sends only TITLE as a field and moves the head row into a
                // single list item.
                Assert.Equal("UserID=2001,UserName=李四", pairs(sent[1]["lists"][0]["items"]));
                // List ids come from the supplied names in order, and each list name is the fixed
                // prefix plus the table index.
                Assert.Equal(new[] { "A:明细-0", "B:明细-1" }, sent[2]["lists"].Select(l => l["listId"] + ":" + l["listName"]));
                // The multi-list variant keeps empty cells, so "LeaveTime=" appears for the second
                // day, and "Remark=" appears below.
                Assert.Equal("BeginDate=2026-03-02,LeaveTime=8;BeginDate=2026-03-03,LeaveTime=", pairs(sent[2]["lists"][0]["items"]));
                Assert.Equal("Remark=", pairs(sent[2]["lists"][1]["items"]));
            }
        }

        [Fact]
        public void BPMHRControllerSendsAHeadcountRequestThroughSaveData()
        {
            BpmParams("http://127.0.0.1:8081");
            // Maps business types to codes; both BT11 and BT20 rows are loaded so the lookup must
            // choose by business code.
            StandInDb.Load("WF_Business2BPM", "BPMType,BPMBusinessCode,BPMNWCode", new object[] { "HRS", "BT11", "105011" }, new object[] { "HRS", "BT20", "105020" });
            // Stands in for the procedure that turns the save string into department and post rows
            // used for the insert and the log.
            StandInDb.Load("HR_BPM_GetLaborContractInfo", "DepartmentID,DepartmentName,PostID,PostName,ExistingNumber,FixedNumber,Remark",
                new object[] { "10", "研发部", "301", "工程师", "3", "5", "增编" });
            CalvoToConfiger mtc = new CalvoToConfiger("BT20", "TASK-20", "10") { Title = "编制申请" };
            string message = null;

            // Returns true and fills message by ref, where an empty string means success.
            Assert.True(new BPMHRController().AddDepPostFixedNumber(1001, "5", mtc, ref message));

            Assert.Equal("", message);
            // The save string reaches the procedure unchanged as its SaveString parameter.
            Assert.Equal("5", Sent("HR_BPM_GetLaborContractInfo")["SaveString"]);
            // The insert starts the task at TaskStatus '0' and stamps CreateUserID with the user
            // id passed to AddDepPostFixedNumber.
            Assert.StartsWith("Insert Into HR_BPM_DepPostFixNumber (BPMType,BPMBusinessCode,TaskCode,TaskStatus,DepartmentID,DepartmentName,PostID,PostName,ExistingNumber,FixedNumber,Remark,CreateUserID,CreateTime) "
                + "Values('HRS','BT20','TASK-20','0','10','研发部','301','工程师','3','5','增编',1001,'", Sent("Insert Into HR_BPM_DepPostFixNumber").Text);
            // The double space inside the SQL text is part of the asserted text and must match
            // exactly.
            Assert.Contains("TaskStatus = '0'  Where IsDel=0 And TaskCode= 'TASK-20'", Sent("update HR_BPM_DepPostFixNumber").Text);
            // This log serialises ActionCode as the string "0", while the start log below has a
            // numeric ActionCode and a null InstanceID.
            Assert.Equal("{\"BPMType\":\"HRS\",\"BPMBusinessCode\":\"BT20\",\"TaskCode\":\"TASK-20\",\"ActionCode\":\"0\",\"DepPostDetail\":[{\"DepartmentID\":\"10\",\"DepartmentName\":\"研发部\","
                + "\"PostID\":\"301\",\"PostName\":\"工程师\",\"ExistingNumber\":\"3\",\"FixedNumber\":\"5\",\"Remark\":\"增编\"}]}", Logged("DepPostDetail"));
            Assert.Equal("同步设置部门岗位编制申请开始！{\"BPMType\":\"HRS\",\"BPMBusinessCode\":\"BT20\",\"TaskCode\":\"TASK-20\",\"InstanceID\":null,\"ActionCode\":0,"
                + "\"DepartmentID\":\"10\",\"DepartmentName\":\"研发部\",\"PostID\":\"301\",\"PostName\":\"工程师\",\"ExistingNumber\":\"3\",\"FixedNumber\":\"5\",\"Remark\":\"增编\"}", Logged("申请开始"));
        }

        [Fact]
        public void BPMHRSettingApprovesAHeadcountAndRecordsTheTask()
        {
            // The preloaded TaskStatus 1 is what the sync finds for the task before it is
            // approved.
            StandInDb.Load("HR_BPM_DepPostFixNumber", "TaskStatus", new object[] { 1 });
            DepPostFixNumberE fixedNumber = new DepPostFixNumberE { BPMType = "HRS", TaskCode = "TASK-21", ActionCode = 2, DepartmentID = "10", DepartmentName = "研发部", PostID = "301", PostName = "工程师", FixedNumber = "6" };

            // ActionCode 2 is the approval path; it shows up as TaskStatus '2' in both updates.
            ResponseData answer = new BPMHRSetting().SyncDepPostFixNumber(fixedNumber, 1001);

            // "1000" is the success response code throughout; failures below use "-1000".
            Assert.Equal("1000", answer.NWRespCode);
            Assert.StartsWith("Update HR_BPM_DepPostFixNumber Set BPMType='HRS',TaskCode='TASK-21',TaskStatus='2',DepartmentID='10',DepartmentName='研发部',PostID='301',PostName='工程师',FixedNumber='6', UpdateUserID = 1001,",
                Sent("Update HR_BPM_DepPostFixNumber").Text);
            Assert.Equal("TASK-21", Sent("HR_BPM_InterfaceDPFixedNumber")["TaskCode"]);
            Assert.Contains("TaskStatus = '2'", Sent("update HR_BPM_DepPostFixNumber").Text);
            RecordedCommand task = Sent("INSERT INTO WF_BusinessUserBPM");
            // The process name is built as the BPM type, a colon, the department name, the fixed
            // joining character, the post name and the fixed suffix.
            Assert.Equal(new object[] { "10350076", "HRS:研发部的工程师设置编制", 1, 10L, "TASK-21" },
                new[] { task["BusinessCode"], task["ProcessName"], task["Status"], task["BusinessID"], task["ThirdTaskCode"] });
            Assert.StartsWith("同步设置部门岗位编制审核成功！{", Logged("审核成功"));
        }

        [Fact]
        public void BPMCheckControllerSendsALeaveThroughSaveDataToTheAttendanceTables()
        {
            BpmParams("http://127.0.0.1:8081");
            StandInDb.Load("WF_Business2BPM", "BPMType,BPMBusinessCode,BPMNWCode", new object[] { "HRS", "BT11", "105011" }, new object[] { "HRS", "BT20", "105020" });
            StandInDb.Load("HR_BPM_GetWorkCheckInfo", "UserName,InType,Remark", new object[] { "张三", "leave", "看病" });
            // Row 501 supplies the header id that the detail insert uses as WorkCheckID.
            StandInDb.Load("HR_BPM_WorkCheck", "ID,TaskCode,TaskStatus", new object[] { 501L, "TASK-0", 1 });
            DataTable days = Table("LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit", new object[] { "病假", "12", "2026-03-02 09:00", "2026-03-03 18:00", "2", "1" });
            CalvoToConfiger mtc = new CalvoToConfiger("BT11", "TASK-11", "10") { Title = "请假" };
            string message = null;

            // The save string "9" is passed through to the info procedure, and the detail table
            // fills the temporary check table.
            Assert.True(new BPMCheckController().AddWorkCheck(1001, "9", days, mtc, ref message));

            Assert.Equal("", message);
            Assert.Equal("9", Sent("HR_BPM_GetWorkCheckInfo")["SaveString"]);
            // Each day becomes a temporary row with IsBack and IsLongLeave set to '0'.
            Assert.Equal("Insert Into HR_BPM_WorkCheckDetail_CheckTemp (UserID,TaskCode,LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit,IsBack,IsLongLeave) "
                + "values('1001','TASK-11','病假','12','2026-03-02 09:00','2026-03-03 18:00','2','1','0','0');", Sent("HR_BPM_WorkCheckDetail_CheckTemp").Text);
            // The trailing space in the match key separates the header insert from the
            // WorkCheckDetail insert; the header ends with "Select @@identity" to read back its
            // new id.
            Assert.Equal("Insert Into HR_BPM_WorkCheck (TaskStatus,BPMBusinessCode,BPMType,Remark,TaskCode,InstanceID,InType,UserID,UserName,CreateUserID) "
                + "values('0','BT11','HRS','看病','TASK-11','','leave','1001','张三',1001);Select @@identity", Sent("Insert Into HR_BPM_WorkCheck ").Text);
            Assert.Equal("Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,UserID,UserName,TaskCode,LeaveType,LeaveTypeID,BeginDate,EndDate,LeaveTime,LeaveTimeUnit,Remark,CreateUserID,IsSkip,IsBack,IsChangeDay,IsLongLeave) "
                + "values('501','1001','张三','TASK-11','病假','12','2026-03-02 09:00','2026-03-03 18:00','2','1','看病',1001,'0','0','0','0');", Sent("Insert Into HR_BPM_WorkCheckDetail ").Text);
            Assert.Equal("TASK-11", Sent("HR_BPM_InterfaceWorkCheck")["TaskCode"]);
            Assert.Contains("TaskStatus = '0'", Sent("update HR_BPM_WorkCheck").Text);
            // The posted log carries TypeID "1" and leaves LeaveTimeUnit out of each detail.
            Assert.Equal("{\"BPMType\":\"HRS\",\"BPMBusinessCode\":\"BT11\",\"TaskCode\":\"TASK-11\",\"ActionCode\":\"0\",\"Remark\":\"看病\",\"UserID\":\"1001\",\"UserName\":\"张三\",\"InType\":\"leave\",\"TypeID\":\"1\","
                + "\"Detail\":[{\"UserID\":\"1001\",\"LeaveType\":\"病假\",\"LeaveTypeID\":\"12\",\"BeginDate\":\"2026-03-02 09:00\",\"EndDate\":\"2026-03-03 18:00\",\"LeaveTime\":\"2\"}]}", Logged("\"TypeID\""));
        }

        [Fact]
        public void BPMWorkCheckApprovalRunsTheAttendanceProcedureAndResetsTheAttendance()
        {
            // Supplies a parameter the attendance sync reads; the value is loaded as a string.
            StandInDb.Load("System_ParamValue", "ParamValue,ParamTypeID,ParamValueName", new object[] { "2025", "10401505", "" });
            StandInDb.Load("HR_BPM_WorkCheck", "ID,TaskStatus", new object[] { 502L, 1 });
            // Reset row 9 covers the leave's dates and is the row later marked as synced.
            StandInDb.Load("HR_WorkCheck_Reset", "ID,UserID,CheckMonth,BeginDate,EndDate", new object[] { 9L, 2001L, 202503, "2025-03-03", "2025-03-04" });
            WorkCheckE leave = new WorkCheckE
            {
                BPMType = "HRS", TaskCode = "TASK-12", ActionCode = 2, UserID = 2001, UserName = "李四", InType = "leave",
                Detail = new[] { new WorkCheckDetailE { UserID = 2001, UserName = "李四", LeaveType = "年假", LeaveTypeID = "3", BeginDate = "2025-03-03", EndDate = "2025-03-04", LeaveTime = "2", LeaveTimeUnit = "1" } }
            };

            ResponseData answer = new BPMWorkCheck().SyncWorkCheck(leave, 1001);

            Assert.Equal("1000", answer.NWRespCode);
            // Existing rows for the task code are deleted before the reinsert, so a repeated sync
            // does not duplicate them.
            Assert.Equal("Delete From HR_BPM_WorkCheck Where TaskCode=@TaskCode;Delete From HR_BPM_WorkCheckDetail Where TaskCode=@TaskCode", StandInDb.Commands.Last(c => c.Text.StartsWith("Delete")).Text);
            // The header is inserted at TaskStatus '-1' and then moved to '2' by the later update.
            Assert.StartsWith("Insert Into HR_BPM_WorkCheck (TaskStatus,BPMBusinessCode,BPMType,Remark,TaskCode,InstanceID,InType,UserID,UserName,CreateUserID,UpdateUserID,UpdateTime) values('-1',",
                Sent("Insert Into HR_BPM_WorkCheck ").Text);
            Assert.StartsWith("Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,", Sent("Insert Into HR_BPM_WorkCheckDetail ").Text);
            Assert.Contains("values('502','2001','李四','TASK-12','年假','3','2025-03-03','2025-03-04','2','1',", Sent("Insert Into HR_BPM_WorkCheckDetail ").Text);
            Assert.Contains("TaskStatus = '2'", Sent("update HR_BPM_WorkCheck").Text);
            // The attendance procedure runs asynchronously here, so it is awaited instead of read
            // directly.
            RecordedCommand express = Awaited("HR_WorkCheck_Express", c => c.Text == "HR_WorkCheck_Express");
            // Month is year and month without zero padding, while the clock-in path below pads the
            // month.
            Assert.Equal(new object[] { "2001", "2025-3", "2025-03-03", "2025-03-04" }, new[] { express["UserID"], express["Month"], express["LoadBegin"], express["LoadEnd"] });
            RecordedCommand year = Awaited("HR_WorkCheck_Year_Reset", c => c.Text == "HR_WorkCheck_Year_Reset");
            // Users is passed as a string and Year as an integer.
            Assert.Equal(new object[] { "2001", 2025 }, new[] { year["Users"], year["Year"] });
            // The synced flag is set on reset row 9; the ID is recorded as the string "9".
            Assert.Equal("9", Sent("UPDATE HR_WorkCheck_Reset SET IsSync=1")["ID"]);
            RecordedCommand task = Sent("INSERT INTO WF_BusinessUserBPM");
            Assert.Equal(new object[] { "1010", "HRS:李四考勤流程", 1 }, new[] { task["BusinessCode"], task["ProcessName"], task["Status"] });
        }

        [Fact]
        public void BPMWorkCheckApprovesAClockInAndRecalculatesItsDay()
        {
            StandInDb.Load("System_Users", "UserID,UserName", new object[] { 2001L, "李四" });
            StandInDb.Load("HR_BPM_WorkCheck", "ID,TaskCode,TaskStatus", new object[] { 503L, "TASK-0", 1 });
            // Reset row 11 is linked to header 503 through TaskID, which lets the clock-in find
            // the row to recalculate.
            StandInDb.Load("HR_WorkCheck_Reset", "ID,UserID,CheckMonth,TaskID", new object[] { 11L, 2001L, 0, 503L });
            StandInDb.Load("HR_BPM_WorkCheckDetail", "FillDate", new object[] { "2025-03-05 09:00" });
            ClockInE clockIn = new ClockInE
            {
                BPMType = "HRS", TaskCode = "TASK-13", ActionCode = 2, UserID = 2001, UserName = "李四", InType = "clockin",
                Detail = new[] { new ClockInDetailE { UserID = 2001, UserName = "李四", FillDate = "2025-03-05 09:00", Remark = "忘打卡" } }
            };

            ResponseData answer = new BPMWorkCheck().SyncClockIn(clockIn, 1001);

            Assert.Equal("1000", answer.NWRespCode);
            // A clock-in header is inserted directly at TaskStatus '2' with an empty business code
            // and remark.
            Assert.Contains("values('2','','HRS','','TASK-13','','clockin','2001','李四',1001);Select @@identity", Sent("Insert Into HR_BPM_WorkCheck ").Text);
            Assert.Equal("Insert Into HR_BPM_WorkCheckDetail (WorkCheckID,UserID,UserName,TaskCode,FillDate,Remark,CreateUserID) values('503','2001','李四','TASK-13','2025-03-05 09:00','忘打卡',1001);",
                Sent("Insert Into HR_BPM_WorkCheckDetail ").Text);
            Assert.Equal("TASK-13", Sent("HR_BPM_InterfacePunchRetroactiveAdjustment")["TaskCode"]);
            Assert.Contains("TaskStatus = '2'", Sent("update HR_BPM_WorkCheck").Text);
            // The fill time is read back from the detail by header id 503 before recalculation.
            Assert.EndsWith("WorkCheckID=503", Sent("Select FillDate From HR_BPM_WorkCheckDetail").Text);
            RecordedCommand express = Sent("EXEC HR_WorkCheck_Express");
            // Here the procedure runs synchronously through EXEC; Month is zero-padded, LoadBegin
            // and LoadEnd are both the fill day, and ID is reset row 11.
            Assert.Equal(new object[] { 2001L, "2025-03", "2025-03-05", "2025-03-05", 11L }, new[] { express["UserID"], express["Month"], express["LoadBegin"], express["LoadEnd"], express["ID"] });
            RecordedCommand task = Sent("INSERT INTO WF_BusinessUserBPM");
            // The process name for a clock-in differs from the leave name used in the attendance
            // approval test.
            Assert.Equal(new object[] { "1010", "HRS:李四考勤审批", 1, 2001L }, new[] { task["BusinessCode"], task["ProcessName"], task["Status"], task["UserID"] });
            Assert.Contains("\"Detail\":[{\"UserID\":2001,\"UserName\":\"李四\",\"FillDate\":\"2025-03-05 09:00\",\"Remark\":\"忘打卡\"}]", Logged("审核成功"));
        }

        [Fact]
        public void AttendanceIsRejectedForUnknownEmployeesMissingDetailsAndTheDetailCheck()
        {
            StandInDb.Load("System_Users", "UserID", new object[] { 2001L });
            // The check procedure returns Code -1 with a summary, which becomes the error text.
            StandInDb.Load("HR_BPM_InterFaceWorkCheckDetailCheck", "Code,Summary,UserID", new object[] { -1, "请假时间重叠", 2001L });
            // User 2999 is not loaded in System_Users, so the clock-in fails on that detail.
            ClockInE clockIn = new ClockInE { BPMType = "HRS", TaskCode = "TASK-14", Detail = new[] { new ClockInDetailE { UserID = 2001, FillDate = "2026-03-05" }, new ClockInDetailE { UserID = 2999, FillDate = "2026-03-05" } } };
            WorkCheckE empty = new WorkCheckE { BPMType = "HRS", TaskCode = "TASK-15", ActionCode = 1 };
            WorkCheckE overlapping = new WorkCheckE { BPMType = "HRS", TaskCode = "TASK-16", Detail = new[] { new WorkCheckDetailE { UserID = 2001, LeaveTimeUnit = "1" } } };

            ResponseData unknown = new BPMWorkCheck().SyncClockIn(clockIn, 1001);
            ResponseData noDetail = new BPMWorkCheck().SyncWorkCheck(empty, 1001);
            ResponseData overlap = new BPMWorkCheck().SyncWorkCheck(overlapping, 1001);

            // The error message names the missing user id.
            Assert.Equal(new[] { "-1000", "考勤审核失败,员工(UserID:2999)不存在！" }, new[] { unknown.NWRespCode, unknown.NWErrMsg });
            // A null Detail is rejected before any database write.
            Assert.Equal(new[] { "-1000", "操作失败,详情Detail不能为空！" }, new[] { noDetail.NWRespCode, noDetail.NWErrMsg });
            // The check procedure's summary is returned unchanged as NWErrMsg.
            Assert.Equal(new[] { "-1000", "请假时间重叠" }, new[] { overlap.NWRespCode, overlap.NWErrMsg });
            Assert.Equal("TASK-16", Sent("HR_BPM_InterFaceWorkCheckDetailCheck")["TaskCode"]);
            // None of the three rejections reaches the header insert.
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.StartsWith("Insert Into HR_BPM_WorkCheck "));
        }

        [Fact]
        public void BPMSalaryActionSetsTheAccountFlowAndWritesTheActionCodeBack()
        {
            StandInDb.Load("HR_CompanyAccount", "ID", new object[] { 5L });
            // ActionCode 1 submits the salary check for account 5.
            SalaryActionE apply = new SalaryActionE { BPMType = "HRS", BPMBusinessCode = "BT15", TaskCode = "TASK-15", InstanceID = "I15", ActionCode = 1, CreateUserID = 1001, CAID = "5", Title = "2026年3月工资" };

            Assert.Equal("1000", new BPMSalary().SyncSalaryAction(apply, 1001).NWRespCode);
            // Loaded only after the apply call, so the reject call finds an existing task at
            // TaskStatus 1.
            StandInDb.Load("HR_BPM_SalaryCheck", "TaskStatus", new object[] { 1 });
            // ActionCode 3 rejects; BPMBusinessCode and InstanceID are left null, as the log below
            // shows.
            ResponseData rejected = new BPMSalary().SyncSalaryAction(new SalaryActionE { BPMType = "HRS", TaskCode = "TASK-15", ActionCode = 3, CAID = "5" }, 1001);

            Assert.Equal("1000", rejected.NWRespCode);
            Assert.StartsWith("Insert Into HR_BPM_SalaryCheck (BPMType,BPMBusinessCode,TaskCode,InstanceID,TaskStatus,CAID,Title,CheckStatus,CreateUserID,CreateTime) "
                + "Values('HRS','BT15','TASK-15','I15','1','5','2026年3月工资','0',1001,'", Sent("Insert Into HR_BPM_SalaryCheck").Text);
            RecordedCommand task = Sent("INSERT INTO WF_BusinessUserBPM");
            // The apply call records its workflow task with Status 0 and the process name taken
            // from Title plus a fixed suffix.
            Assert.Equal(new object[] { "1015", "2026年3月工资薪酬审批", 0, 1001L, 5L, "I15" },
                new[] { task["BusinessCode"], task["ProcessName"], task["Status"], task["UserID"], task["BusinessID"], task["InstanceID"] });
            // Links the account to the new check row by joining on CAID for this task code.
            Assert.Equal("UPDATE A SET A.TaskID = B.ID FROM HR_CompanyAccount A LEFT JOIN HR_BPM_SalaryCheck B ON A.id = B.CAID WHERE B.TaskCode='TASK-15'", Sent("UPDATE A SET A.TaskID").Text);
            // Apply sets FlowStatus '1'; reject sets '-1' and clears TaskID, in that order.
            Assert.Equal(new[] { "Update HR_CompanyAccount Set FlowStatus = '1'  Where ID='5'", "Update HR_CompanyAccount Set FlowStatus = '-1' ,TaskID=null Where ID='5'" },
                StandInDb.Commands.Where(c => c.Text.StartsWith("Update HR_CompanyAccount")).Select(c => c.Text));
            // Splitting on the single quote and taking index 1 gives the first quoted value, the
            // TaskStatus, so the statuses are 1 and then 3.
            Assert.Equal(new[] { "1", "3" }, StandInDb.Commands.Where(c => c.Text.StartsWith("update HR_BPM_SalaryCheck")).Select(c => c.Text.Split('\'')[1]));
            // The reject call updates the existing workflow task, found by the third-party task
            // code.
            Assert.Equal("TASK-15", Sent("UPDATE WF_BusinessUserBPM")["ThirdTaskCode"]);
            Assert.StartsWith("同步薪酬审核信息拒绝成功！{\"BPMType\":\"HRS\",\"BPMBusinessCode\":null,\"TaskCode\":\"TASK-15\",\"InstanceID\":null,\"ActionCode\":3,", Logged("拒绝成功"));
        }

        [Fact]
        public void BPMSalaryBaseSetReplacesTheSubmittedSalaryBases()
        {
            StandInDb.Load("System_Users", "UserID", new object[] { 2001L });
            // Row 77 supplies BaseSetID for the detail inserts.
            StandInDb.Load("HR_BPM_SalaryBaseSet", "ID,TaskStatus", new object[] { 77L, 1 });
            StandInDb.LoadOnce("HR_BPM_SalaryBaseSet", "ID,TaskStatus");
            SalaryBaseSetE baseSet = new SalaryBaseSetE
            {
                BPMType = "HRS", BPMBusinessCode = "BT16", TaskCode = "TASK-16", InstanceID = "816", ActionCode = 2, UserID = "2001", UserName = "李四",
                Detail = new[] { new UserWellArrE { WellID = 3, WellName = "基本工资", WellValue = "6500" }, new UserWellArrE { WellID = 4, WellName = "岗位津贴", WellValue = "800" } }
            };

            ResponseData answer = new BPMSalary().SyncSalaryBaseSet(baseSet, 1001);

            Assert.Equal(new[] { "1000", "" }, new[] { answer.NWRespCode, answer.NWErrMsg });
            // Looks for approved rows that share the same instance id before replacing them.
            Assert.Equal("Select * From HR_BPM_SalaryBaseSet(nolock) Where IsDel=0  And TaskStatus = 2 And InstanceID='816'", Sent("And InstanceID=").Text);
            // Header and detail rows for the task are deleted in one command before the reinsert.
            Assert.Equal("Delete From HR_BPM_SalaryBaseSet Where TaskCode='TASK-16';Delete From HR_BPM_SalaryBaseSetDetail Where TaskCode='TASK-16'", StandInDb.Commands.Last(c => c.Text.StartsWith("Delete")).Text);
            // The header is inserted at TaskStatus '-1' and then updated to '2'.
            Assert.StartsWith("Insert Into HR_BPM_SalaryBaseSet (TaskStatus,BPMBusinessCode,BPMType,Remark,TaskCode,InstanceID,UserID,UserName,CreateUserID,UpdateUserID,UpdateTime) values('-1','BT16','HRS','','TASK-16','816','2001','李四',1001,1001,'",
                Sent("Insert Into HR_BPM_SalaryBaseSet ").Text);
            // All detail rows go out as one concatenated command, one insert for each salary item.
            Assert.Equal("Insert Into HR_BPM_SalaryBaseSetDetail (BaseSetID,WellID,WellName,WellValue,TaskCode,CreateUserID) values('77','3','基本工资','6500','TASK-16','1001');"
                + "Insert Into HR_BPM_SalaryBaseSetDetail (BaseSetID,WellID,WellName,WellValue,TaskCode,CreateUserID) values('77','4','岗位津贴','800','TASK-16','1001');", Sent("Insert Into HR_BPM_SalaryBaseSetDetail").Text);
            Assert.Equal("update HR_BPM_SalaryBaseSet Set  TaskStatus = '2'  Where IsDel=0  And TaskCode= 'TASK-16' ", Sent("update HR_BPM_SalaryBaseSet").Text);
            RecordedCommand task = Sent("INSERT INTO WF_BusinessUserBPM");
            // BusinessID is asserted as 816L, the same number as the instance id.
            Assert.Equal(new object[] { "1016", "HRS:薪酬基数设置", 1, 816L }, new[] { task["BusinessCode"], task["ProcessName"], task["Status"], task["BusinessID"] });
            Assert.Contains("\"Detail\":[{\"WellID\":3,\"WellName\":\"基本工资\",\"WellValue\":\"6500\"},{\"WellID\":4,", Logged("审核成功"));
        }
    }
}
