/*
 * Runs the recruiting classes against two recorders and checks the results. StandInDb is primed
 * with result sets by command or table name, and it keeps every command sent. HttpStandIn answers
 * each path with canned JSON and keeps every request's path and body. Each test primes results,
 * calls one or two classes, then asserts on the ReturnCode and on the exact SQL text or parameters
 * recorded. The sync tests share static token state in SyncJobseeker, so RecruitingSite resets it
 * first.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using COSystemLib.Base;
using HumanResourceLib.Recruitting;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class RecruitingTests : Page
    {
        /// <summary>
        /// StartSession hands back the access token in Result and PutData takes each posted batch;
        /// the expected request lists in the sync tests are built from these two paths.
        /// </summary>
        private const string StartSession = "/KayangWebApi/Data/StartSession";
        private const string PutData = "/KayangWebApi/Data/PutData";

        /// <summary>The recruiting site's address and account as system parameters; the token as if five minutes had passed.</summary>
        private static void RecruitingSite(string baseUrl)
        {
            Params(new[] { "1040051374", "1", baseUrl }, new[] { "1040051374", "2", "hr" }, new[] { "1040051374", "3", "pw" });
            // Url and the token expiry are statics of SyncJobseeker, shared by every instance and
            // every test, so both are reset here before each sync test.
            SyncJobseeker.Url = null;
            ExpireToken();
        }

        private static void ExpireToken()
        {
            // TokenExpTime is private and static, so it is reached by reflection; setting it one
            // minute in the past makes the next PushJobInfo open a new session instead of reusing
            // the token held from an earlier call.
            typeof(SyncJobseeker).GetField("TokenExpTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.Now.AddMinutes(-1));
        }

        /// <summary>The result sets of HR_JobSeeker_Query: the seeker, education, work, training, family, certificates.</summary>
        private static void LoadSeeker(string hobby = null)
        {
            // There are 27 slots, one per column named below and in that order, and unset slots
            // stay null. Index 21 is Hobby, 23 Mobile, 25 EmergencyName and 26 Telephone, which
            // the sync test looks for in the posted JSON.
            object[] seeker = new object[27];
            seeker[0] = 12L;
            seeker[1] = "赵六";
            seeker[6] = new DateTime(1990, 5, 1);
            seeker[21] = hobby;
            seeker[23] = "13800000000";
            seeker[25] = "赵大";
            seeker[26] = "13900000000";
            StandInDb.Load("HR_JobSeeker_Query", "ID,Name,Nation,CertType,CertNo,Gender,birthday,party,Resident,househtype,househProvince,househcity,houseaddress,"
                + "househmail,address,addmail,Marriage,reproductive,BloodType,eweight,eHeight,Hobby,FirstDegree,Mobile,eMail_pers,EmergencyName,Telephone", seeker);
            // The second result set is one education row whose OAID ties it to seeker 12; its
            // DateTime values are expected in the posts as yyyy-MM-dd strings.
            StandInDb.LoadNext("HR_JobSeeker_Query", "OAID,Edid,eduBeginDate,eduendDate,DegreeName,DegreeType,EduType,Major,SchoolName,DegreeCert,EduCert",
                new object[] { 12L, 1L, new DateTime(2008, 9, 1), new DateTime(2012, 7, 1), "学士", "1", "1", "会计", "财经大学", null, null });
            // Sets three to six have only an OAID column and no rows, so the query returns six
            // result sets with these four empty.
            for (int set = 3; set <= 6; set++)
                StandInDb.LoadNext("HR_JobSeeker_Query", "OAID");
        }

        [Fact]
        public void SyncPostsTheSeekerWithOneTokenUntilItExpires()
        {
            using (HttpStandIn site = new HttpStandIn())
            {
                RecruitingSite(site.BaseUrl);
                LoadSeeker();
                // T1 is the token; every PutData body after this ends with it until ExpireToken is
                // called again.
                site.Answer(StartSession, "{\"MsgId\":\"0\",\"Msg\":\"ok\",\"Result\":\"T1\"}");
                site.Answer(PutData, "{\"MsgId\":\"0\",\"Msg\":\"成功\"}");

                // Each PushJobInfo call here makes three PutData posts. The expected paths are
                // therefore one StartSession and three posts, then three more posts from the
                // second call on the same token, then StartSession and three posts after
                // ExpireToken.
                ReturnCode first = new SyncJobseeker().PushJobInfo("12");
                new SyncJobseeker().PushJobInfo("12");
                ExpireToken();
                site.Answer(StartSession, "{\"MsgId\":\"0\",\"Msg\":\"ok\",\"Result\":\"T2\"}");
                new SyncJobseeker().PushJobInfo("12");

                Assert.Equal(1, first.Code);
                Assert.Equal("同步成功！", first.Summary);
                Assert.Equal(new[] { StartSession, PutData, PutData, PutData, PutData, PutData, PutData, StartSession, PutData, PutData, PutData },
                    site.Requests.Select(r => r.Path));
                // The login body carries the account and password set by RecruitingSite, with this
                // exact spacing.
                Assert.Equal("{\"acc\":\"hr\", \"pwd\":\"pw\"}", site.Requests[0].Body);
                string[] bodies = site.Requests.Where(r => r.Path == PutData).Select(r => r.Body).ToArray();
                // funcId 6 with paras WorkCity 1 opens the first post, OAID comes out as the
                // string "12", and the birthday DateTime is expected as yyyy-MM-dd.
                Assert.StartsWith("{\"funcId\": 6, \"paras\":{\"WorkCity\":1},\"bizData\":[ { \"OAID\":\"12\",\"Name\":\"赵六\",", bodies[0]);
                Assert.Contains("\"birthday\":\"1990-05-01\"", bodies[0]);
                Assert.Contains("\"Mobile\":\"13800000000\"", bodies[0]);
                // The second post ends with the seeker's last two columns, closes bizData and then
                // appends the token, so the column order of the seeker set matters here.
                Assert.Contains("\"EmergencyName\":\"赵大\",\"Telephone\":\"13900000000\"}],\"accessToken\":\"T1\" }", bodies[1]);
                Assert.Contains("\"eduBeginDate\":\"2008-09-01\",\"eduendDate\":\"2012-07-01\"", bodies[2]);
                Assert.Contains("\"SchoolName\":\"财经大学\"", bodies[2]);
                // Take(6) covers the posts of the first two calls and Skip(6) those of the third,
                // which checks both the reuse and the renewal of the token.
                Assert.All(bodies.Take(6), b => Assert.EndsWith("\"accessToken\":\"T1\" }", b));
                Assert.All(bodies.Skip(6), b => Assert.EndsWith("\"accessToken\":\"T2\" }", b));
                // After the posts, the seeker's SyncResult is written with the success text and
                // the ID is spliced unquoted into f_splitstr; a stored procedure also receives the
                // ID, as the string "12".
                RecordedCommand synced = StandInDb.Commands.First(c => c.Text.StartsWith("Update WEB_JobSeeker"));
                Assert.Contains(",[SyncResult]=N'同步成功！' Where 1=1  And ID in (select f1 from f_splitstr(12,','))", synced.Text);
                Assert.Equal("12", StandInDb.Commands.First(c => c.Type == CommandType.StoredProcedure)["JobSeekerID"]);
            }
        }

        [Fact]
        public void SyncSendsTextWithQuotesAsValidJson()
        {
            using (HttpStandIn site = new HttpStandIn())
            {
                RecruitingSite(site.BaseUrl);
                // The hobby holds double quotes, yet the body must still parse as JSON and give
                // back the exact text, so values have to be escaped rather than pasted between
                // quotes.
                LoadSeeker("读书、\"围棋\"");
                site.Answer(StartSession, "{\"MsgId\":\"0\",\"Msg\":\"ok\",\"Result\":\"T1\"}");
                site.Answer(PutData, "{\"MsgId\":\"0\",\"Msg\":\"成功\"}");

                new SyncJobseeker().PushJobInfo("12");

                string body = site.Requests.First(r => r.Path == PutData).Body;
                Assert.Equal("读书、\"围棋\"", (string)Newtonsoft.Json.Linq.JObject.Parse(body)["bizData"][0]["Hobby"]);
            }
        }

        [Fact]
        public void SyncStopsAtTheFirstRefusalAndLogsWhyItFailed()
        {
            // This is kept outside the using block so the second half can aim at the same address
            // after the HttpStandIn has been disposed.
            string deadSite;
            using (HttpStandIn site = new HttpStandIn())
            {
                RecruitingSite(site.BaseUrl);
                LoadSeeker();
                // Login is refused and returns no Result, yet a post still goes out, with an empty
                // accessToken as asserted below.
                site.Answer(StartSession, "{\"MsgId\":\"9\",\"Msg\":\"密码错误\"}");
                site.Answer(PutData, "{\"MsgId\":\"-1\",\"Msg\":\"令牌无效\"}");

                // The PutData refusal ends the call after one post. Since no token was stored, the
                // second call opens a session again, which gives the four-path list below.
                ReturnCode refused = new SyncJobseeker().PushJobInfo("12");
                new SyncJobseeker().PushJobInfo("12");

                Assert.Equal(-100, refused.Code);
                Assert.Equal("人才库基本信息导入报错!", refused.Summary);
                Assert.Equal(new[] { StartSession, PutData, StartSession, PutData }, site.Requests.Select(r => r.Path));
                Assert.EndsWith("\"accessToken\":\"\" }", site.Requests[1].Body);
                // The SyncResult written to the database and the summary returned to the caller
                // are asserted separately, and the PutData message itself goes to
                // System_EHR_OperationLog.
                Assert.Contains("[SyncResult]=N'人才库基本信息导入报错！'", StandInDb.Commands.First(c => c.Text.StartsWith("Update WEB_JobSeeker")).Text);
                Assert.Contains(StandInDb.Commands, c => c.Text.Contains("System_EHR_OperationLog") && c.Text.Contains("N'令牌无效'"));
                deadSite = site.BaseUrl;
            }

            // Recorded commands and primed results are cleared, so the seeker has to be loaded
            // again for the run against the disposed address.
            StandInDb.Reset();
            RecruitingSite(deadSite);
            LoadSeeker();
            // With nothing answering, the call fails with a different summary than a refusal does,
            // and the SyncResult update still runs with the same ID filter.
            ReturnCode down = new SyncJobseeker().PushJobInfo("12");

            Assert.Equal(-100, down.Code);
            Assert.Equal("同步失败！", down.Summary);
            Assert.EndsWith(" Where 1=1  And ID in (select f1 from f_splitstr(12,',')) \n", Sent("Update WEB_JobSeeker").Text);
        }

        [Fact]
        public void SeekerIsSavedIntoThePoolUnlessTheIDCardIsTaken()
        {
            // System_File_NewID yields 900, which becomes AttachmentID. The WEB_JobSeeker row
            // supplies both the JobID returned through id and the IDCard that the second call
            // collides with.
            StandInDb.Load("System_File_NewID", "FileID", new object[] { 900L });
            StandInDb.Load("WEB_JobSeeker", "JobID,IDCard", new object[] { 3001L, "110101198001010000" });
            long id, taken;

            ReturnCode saved = new JobSeeker().AddJob(PublicFunction.Str2HashTable("Name=赵六&IDCard=110101199001011234&Mobile=13800000000"), out id, 0);
            ReturnCode refused = new JobSeeker().AddJob(PublicFunction.Str2HashTable("Name=赵七&IDCard=110101198001010000"), out taken, 0);

            Assert.Equal(100, saved.Code);
            Assert.Equal(3001, id);
            // Columns come out in alphabetical order, strings as N'' literals, and 1001 is how
            // UserID renders. IsPool is 1 even though the input does not set it.
            Assert.Equal("Declare @ID bigint \nInsert Into WEB_JobSeeker([AttachmentID],[CreateUserID],[IDCard],[IsPool],[Mobile],[Name],[UpdateUserID]) "
                + "Values(900,1001,N'110101199001011234',1,N'13800000000',N'赵六',1001) \nSelect @ID=SCOPE_IDENTITY() \n  Select @ID As JobID", Sent("Insert Into").Text);
            // A taken IDCard gives -100, puts the card number in the summary and leaves the out ID
            // at 0.
            Assert.Equal(-100, refused.Code);
            Assert.Equal("已经存在证件号码为\"110101198001010000\"的资料!", refused.Summary);
            Assert.Equal(0, taken);
        }

        [Fact]
        public void PoolListsBlacklistedAndLockedSeekersAndLocksAndBlacklistsThroughTheirProcedures()
        {
            // The second argument picks the list. 5 gives blacklisted seekers. 6 gives seekers not
            // blacklisted, with ReportStatus -1, and either unlocked or locked by this user. 1
            // gives seekers this user has locked. The caller's filter text goes before those
            // terms.
            new Pool().Query(" AND A.Name like '%赵%'", 5, UserID);
            new Pool().Query("", 6, UserID);
            new Pool().Query("", 1, UserID);
            ReturnCode locked = new Pool().Lock(12, "复试中", UserID);
            new Pool().UnLock(12, "", UserID);
            ReturnCode black = new Pool().SetBlackList(12, "简历造假", UserID);
            new Pool().UnBlackList(12, "", UserID);
            // Fail makes the next HR_JobSeeker_Lock call fail, so the Lock below returns -100
            // while its command is still recorded as the fifth procedure.
            StandInDb.Fail("HR_JobSeeker_Lock");

            Assert.Equal(-100, new Pool().Lock(12, "复试中", UserID).Code);
            Assert.EndsWith(" AND A.Name like '%赵%' and a.IsBlacklist=1 Order By A.ID Desc ", StandInDb.Commands[0].Text);
            Assert.EndsWith(" and ((a.IsLocked=1 and LockUpdateUserID= 1001) or a.IsLocked=0) and a.ReportStatus=-1 and a.IsBlacklist=0 Order By A.ID Desc ", StandInDb.Commands[1].Text);
            Assert.EndsWith(" and a.IsLocked=1 and LockUpdateUserID= 1001 Order By A.ID Desc ", StandInDb.Commands[2].Text);
            Assert.Equal(100, locked.Code);
            Assert.Equal(100, black.Code);
            RecordedCommand[] procs = StandInDb.Commands.Skip(3).ToArray();
            Assert.Equal(new[] { "HR_JobSeeker_Lock", "HR_JobSeeker_Lock", "HR_JobSeeker_BlackList", "HR_JobSeeker_BlackList", "HR_JobSeeker_Lock" }, procs.Select(c => c.Text));
            // Lock and UnLock share one procedure and differ only in IsLock 1 and 0; SetBlackList
            // and UnBlackList do the same through IsBlackList.
            Assert.Equal(new object[] { 1, 0 }, procs.Take(2).Select(c => c["IsLock"]));
            Assert.Equal(new object[] { 1, 0 }, procs.Skip(2).Take(2).Select(c => c["IsBlackList"]));
            Assert.Equal("复试中", procs[0]["Remark"]);
            Assert.Equal("简历造假", procs[2]["BlackListCause"]);
            Assert.All(procs, c => Assert.Equal(12L, c["JobSeekerID"]));
        }

        [Fact]
        public void PoolShowsFullNumbersOnlyToItsRoleAndKeepsSeekersInTheFlowFromDeletion()
        {
            Params(new[] { "1040051368", "1", "1" });
            // With no System_RoleRight row primed, the query masks IDCard to its first and last
            // four characters, so 110101199001011234 shows as 1101******1234. Once a role row is
            // primed, the second query selects IDCard and Mobile unmasked.
            new Pool().Query(" AND A.ID=12");
            StandInDb.Load("System_RoleRight", "RoleID", new object[] { 3L });
            new Pool().Query(" AND A.ID=12");
            // The first row has TaskID 88, so Del refuses that seeker; the second has a null
            // TaskID and is deleted, with its ID passed as a parameter.
            StandInDb.Load("Web_JobSeeker", "ID,TaskID", new object[] { 12L, 88L }, new object[] { 13L, null });

            ReturnCode kept = new Pool().Del("12");
            ReturnCode deleted = new Pool().Del("13");

            string[] queries = StandInDb.Commands.Where(c => c.Text.Contains("Where isnull(A.CheckStatus,1)=1")).Select(c => c.Text).ToArray();
            Assert.Contains("LEFT(A.IDCard,4) + '******' + RIGHT(A.IDCard,4) AS IDCard", queries[0]);
            Assert.Contains("SELECT A.Id,A.Name,A.IDCard,A.Mobile,", queries[1]);
            Assert.All(queries, q => Assert.EndsWith(" AND A.ID=12 Order By A.ID Desc ", q));
            Assert.Contains("ISNULL(A.ReportStatus,-1) AS RecruittingStatus", queries[1]);
            Assert.Contains("where sr.MenuID='1040102010' and su.UserID=1001", StandInDb.Commands[0].Text);
            Assert.Equal(-100, kept.Code);
            Assert.Equal("该人员已经发起录用流程，不能删除！", kept.Summary);
            Assert.Equal(100, deleted.Code);
            Assert.Equal("13", Sent(" delete Web_JobSeeker")["ID"]);
        }

        [Fact]
        public void PoolKeepsSeveralSeekersWhenAnyOfThemIsInTheFlow()
        {
            // One row has a null TaskID and the other TaskID 88. A single blocked seeker stops the
            // delete for the whole list, so no delete command is sent at all.
            StandInDb.Load("Web_JobSeeker", "Name,TaskID", new object[] { "赵七", null }, new object[] { "赵六", 88L });

            ReturnCode kept = new Pool().Del("13,12");

            Assert.Equal(-100, kept.Code);
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains(" delete Web_JobSeeker"));
        }

        [Fact]
        public void InvitationTellsEachInterviewerAheadOfTheInterview()
        {
            // Each brace placeholder in the template is replaced by the matching column of the
            // WEB_JobSeeker row loaded below, which gives the Content asserted at the end.
            Params(new[] { "1040051530", "2", "{Name}请于{InterviewTime}到{Department}面试{Post}({RecruitChannel})" }, new[] { "1040051530", "3", "1" });
            StandInDb.Load("WEB_JobSeeker", "JobID,Name,Post,RecruitChannelName,departmentName,InterviewTime,InvitationUserName,Remark,Mobile",
                new object[] { "12", "赵六", "会计", "校园招聘", "财务部", "2026-04-10 09:00", "李四,王五", "带简历", "13800000000" });
            // InvitationUserID and InvitationUserName are parallel comma lists. The IDs are split
            // into ToUserID0 and ToUserID1 of the reminder, and WakeDate is expected one day
            // before the interview time.
            Hashtable invitation = new Hashtable { { "@CID", "12" }, { "@MianTime", "2026-04-10 09:00" }, { "@Status", "1" }, { "@Remark", "带简历" },
                { "@YaoTime", "2026-04-01" }, { "@Remind", "1" }, { "@InvitationUserID", "2001,2002" }, { "@InvitationUserName", "李四,王五" } };

            Assert.Equal(100, new Invitations().Save(invitation).Code);
            Assert.Equal(100, new Invitations().Back(new Hashtable { { "@CID", "5,6" } }).Code);

            RecordedCommand saved = StandInDb.Commands.First(c => c.Text.StartsWith("Update HR_JobInvitations"));
            Assert.Contains("InvitationUserID=@InvitationUserID", saved.Text);
            Assert.Equal(UserID, saved["UserID"]);
            Assert.Equal("12", StandInDb.Commands.Single(c => c.Text.Contains("where A.ID=@JobID"))["JobID"]);
            RecordedCommand message = Sent("Insert Into HR_JobInterviews_TimeMessage");
            Assert.Equal("赵六请于2026-04-10 09:00到财务部面试会计(校园招聘)", message["Content"]);
            Assert.Equal("2026-04-09", message["WakeDate"]);
            Assert.Equal(new object[] { "2001", "2002" }, new[] { message["ToUserID0"], message["ToUserID1"] });
            Assert.Equal("5,6", Sent("Delete From HR_JobInvitations")["CID"]);
        }

        [Fact]
        public void InterviewResultsFollowTheInvitationAndFailedSeekersReturnToThePool()
        {
            // Each CID item has three underscore parts. Item 5_0_12 starts an interview with
            // Number 1 after invitation 5 and links it through HR_JobInvitations.NextID. Item
            // 6_1_13 follows interview 6 with Number+1 and links through HR_JobInterviews.NextID.
            // The last part, 12 and 13, is the seeker sent back to the pool, passed as a long.
            Hashtable interview = new Hashtable { { "@CID", "5_0_12,6_1_13" }, { "@MianTime", "2026-04-10" }, { "@InterviewStatus", "3" }, { "@NextMianTime", "" },
                { "@Remark", "" }, { "@InterviewUserID", "2001" }, { "@InterviewUserName", "李四" }, { "@InvitationDepartmentID", "10" }, { "@Reason", "2" } };

            Assert.Equal(100, new Invitations().MianSave(interview).Code);
            Assert.Equal(100, new Interviews().Back(new Hashtable { { "CID", "7,8" } }).Code);

            // The two seeker updates come first and then one batch holding both interview inserts;
            // that batch takes no CID parameter, and the empty NextMianTime becomes DBNull.
            Assert.Equal(new object[] { 12L, 13L }, StandInDb.Commands.Where(c => c.Text.StartsWith("Update WEB_JobSeeker")).Select(c => c["CID"]));
            Assert.All(StandInDb.Commands.Take(2), c => Assert.Equal(1, c["IsPool"]));
            string sql = StandInDb.Commands[2].Text;
            Assert.Contains("Select JobID,ID,1,@MianTime,@InterviewStatus,Null    ,@Remark", sql);
            Assert.Contains("WHERE InvitationID=5 And Number=1 \n    Update HR_JobInterviews", sql);
            Assert.Contains("Where InvitationID=5  And Number=1 \n    DELETE FROM HR_JobInterviewsDetail WHERE InterviewsID=@InterviewID \nEnd", sql);
            Assert.Contains("From HR_JobInvitations Where ID=5 \n    SELECT @InterviewID=SCOPE_IDENTITY()    Update HR_JobInvitations Set NextID=@InterviewID Where ID=5", sql);
            Assert.Contains("Select JobID,ID,Number+1,@MianTime,@InterviewStatus,Null    ,@Remark", sql);
            Assert.Contains("Update HR_JobInterviews Set NextID=@InterviewID Where ID=6", sql);
            Assert.Null(StandInDb.Commands[2]["CID"]);
            Assert.Equal(DBNull.Value, StandInDb.Commands[2]["NextMianTime"]);
            RecordedCommand back = Sent("Delete HR_JobInterviews");
            Assert.Equal("7,8", back["CID"]);
            Assert.Equal(UserID, back["UserID"]);
        }

        [Fact]
        public void ApplicationIsCountedOnItsPostAndFollowedUp()
        {
            // ID 0 inserts the application, adds one to ApplyNum of post 5 in the same batch and
            // queues a System_TimeMessage from that post; a non-zero ID updates the row with that
            // ID instead.
            Assert.Equal(100, new JobApplicationUser().Save(new Hashtable { { "ID", "0" }, { "PostPublishID", "5" }, { "Name", "赵六" } }).Code);
            Assert.Equal(100, new JobApplicationUser().Save(new Hashtable { { "ID", "9" }, { "Name", "赵七" } }).Code);
            // FollowUpSave and Delete take the ID list whole in ApplicationID; an empty Remark is
            // sent as DBNull and CreateUserID is passed as a string.
            Assert.Equal(100, new JobApplicationUser().FollowUpSave(new Hashtable { { "ApplicationID", "9,10" }, { "Status", "2" }, { "Remark", "" } }).Code);
            Assert.Equal(100, new JobApplicationUser().Delete("9,10").Code);

            string added = StandInDb.Commands[0].Text;
            Assert.Contains("Insert Into JOB_ApplicationUser([CreateDate],[CreateUserID],[Name],[PostPublishID],[Status],[UpdateDate],[UpdateUserID],[UserID])", added);
            // Status defaults to '0', and PostPublishID stays a quoted string as the input
            // hashtable gives it.
            Assert.Contains(",1001,N'赵六',N'5',N'0',", added);
            Assert.Contains(",1001,1001) \nSelect @ID=SCOPE_IDENTITY() \nUPDATE JOB_PostPublish SET ApplyNum=ISNULL(ApplyNum,0) + 1 Where ID='5' Insert Into System_TimeMessage", added);
            Assert.EndsWith("'招聘管理'FROM dbo.JOB_PostPublish A WITH(NOLOCK) Where ID='5'", added);
            Assert.Contains("Set [Name]=N'赵七',[UpdateDate]='", StandInDb.Commands[1].Text);
            Assert.EndsWith("[UpdateUserID]=1001 Where 1=1 AND ID='9' \n", StandInDb.Commands[1].Text);
            RecordedCommand followed = StandInDb.Commands[2];
            Assert.Equal("9,10", followed["ApplicationID"]);
            Assert.Equal(DBNull.Value, followed["Remark"]);
            Assert.Equal("1001", followed["CreateUserID"]);
            Assert.Equal("9,10", StandInDb.Commands[3]["ApplicationID"]);
        }

        [Fact]
        public void JobListAddsSeekersWithTheirPostNameAndPagesThemWithinTheMenuRight()
        {
            // AddUser is given station 3, and the Post it writes is the post name held in this
            // parameter row.
            Params(new[] { "30", "3", "3", "销售经理" });

            Assert.Equal(100, new JobList().AddUser("赵六", "13800000000", "销售部", "3", "10", 0).Code);
            // Page size 10 and page 2 give ROW_NUMBER bounds 11 to 20, that is (2-1)*10+1 through
            // 2*10; the menu code and the user go into F_GetUserDeparetmentRight.
            new JobList().query(" AND A.Name='赵六'", 10, 2, "104010");

            RecordedCommand added = Sent("Insert Into WEB_JobSeeker");
            Assert.Equal("销售经理", added["Post"]);
            Assert.Equal("3", added["Station"]);
            Assert.Equal("1001", added["CreateUserID"]);
            string page = Sent("ROW_NUMBER()").Text;
            Assert.Contains("F_GetUserDeparetmentRight('104010','1001')", page);
            Assert.Contains("WHERE 1=1  AND A.Name='赵六') T WHERE T.RowNumber BETWEEN 11 AND 20", page);
        }

        [Fact]
        public void PostIsSavedWithItsGradeLevels()
        {
            // An empty ID inserts the post and one JOB_PostGradeLevelDetail row per listed grade
            // under @ID. ID 3 updates the post, inserts only the grades it lacks and deletes
            // grades not in the new list. If post 3 held 1 and 2, saving 2,4 would add 4 and
            // remove 1.
            Assert.Equal(100, new JobPost().Save(new Hashtable { { "ID", "" }, { "JobPostName", "会计" }, { "GradeLevelID", "1,2" } }).Code);
            Assert.Equal(100, new JobPost().Save(new Hashtable { { "ID", "3" }, { "JobPostName", "会计" }, { "GradeLevelID", "2,4" } }).Code);
            // Stop passes status, ID and the updating user as parameters.
            Assert.Equal(100, new JobPost().Stop("3", "1").Code);

            Assert.EndsWith(" INSERT INTO JOB_PostGradeLevelDetail(JobPostID,GradeLevelID,CreateUserID,CreateDate) SELECT @ID,F1,'1001',GETDATE() FROM f_splitstr('1,2',',')",
                StandInDb.Commands[0].Text);
            string edit = StandInDb.Commands[1].Text;
            Assert.Contains("[GradeLevelID]=N'2,4',[JobPostName]=N'会计',", edit);
            Assert.Contains(" SELECT '3',A.F1,'1001',GETDATE() FROM f_splitstr('2,4',',') A LEFT JOIN JOB_PostGradeLevelDetail B ON A.F1=B.GradeLevelID AND B.JobPostID='3'", edit);
            Assert.EndsWith(" WHERE JobPostID='3' AND GradeLevelID NOT IN(SELECT F1 FROM f_splitstr('2,4',','))", edit);
            Assert.Equal(new object[] { "1", "3", UserID }, new[] { "Status", "ID", "UpdateUserID" }.Select(n => StandInDb.Commands[2][n]));
        }

        [Fact]
        public void PublishedInternalPostRemindsTheChosenStaff()
        {
            Params(new[] { "1040100406", "1", "1" });
            // RemindDepartmentID becomes an IN list of N'' literals that selects users in those
            // departments; the post name, number and close date go in as the Remind parameters.
            Hashtable post = new Hashtable { { "ID", "" }, { "JobPostName", "会计" }, { "Number", "2" }, { "CloseDate", "2026-05-01" }, { "KindID", "1" }, { "RemindDepartmentID", "10,11" } };

            Assert.Equal(100, new JobPostPublish().Save(post).Code);
            Assert.Equal(100, new JobPostPublish().Publish("5", "1").Code);

            RecordedCommand saved = Sent("Insert Into JOB_PostPublish");
            Assert.Contains("Insert Into JOB_PostPublish([CloseDate],[CreateDate],[CreateUserID],[KindID],[Number],[RemindDepartmentID],[UpdateDate],[UpdateUserID])", saved.Text);
            Assert.EndsWith("WHERE U.IsDifficulty IN(1,2) AND U.UserStatus='1'  AND U.DepartmentID IN (N'10',N'11')", saved.Text);
            Assert.Equal(new object[] { "会计", "2", "2026-05-01" }, new[] { "RemindJobPostName", "RemindNumber", "RemindCloseDate" }.Select(n => saved[n]));
            RecordedCommand published = Sent("Update JOB_PostPublish SET Status=@Status");
            Assert.Equal("5", published["ID"]);
            Assert.Equal(UserID, published["UpdateUserID"]);
        }

        [Fact]
        public void TalentsClassTreeIsBuiltFromTheRowsAndKeepsNamesUniqueUnderAParent()
        {
            // Rows 1 to 3 form a chain under parent 0. Row 9 points at parent 8, which is absent,
            // so it is left out of the tree, and Root holds only the top row.
            StandInDb.Load("HR_TalentsClass", "ID,TalentsClassCode,TalentsClassName,ParentID",
                new object[] { 1, "T01", "技术人才", 0 }, new object[] { 2, "T0101", "软件", 1 }, new object[] { 3, "T010101", "后端", 2 }, new object[] { 9, "X", "无上级", 8 });

            TalentsClassTree tree = new TalentsClassTree();
            // A name already under parent 1 gives -1 with the name in the summary. An empty
            // HR_TalentsClass result is queued before the second add, which succeeds and records
            // ParentAreaCode, AreaName and Code.
            ReturnCode duplicate = tree.TreeAdd("1", "软件", "T0102");
            StandInDb.Load("HR_TalentsClass", "ID");
            ReturnCode added = tree.TreeAdd("1", "测试", "T0102");

            Assert.Equal("T01", Assert.Single(tree.Root.Childs).Code);
            Assert.Equal("软件", tree.findParentById(3).ClassName);
            Assert.Equal("后端", tree.findById(2).Childs.Single().ClassName);
            Assert.Null(tree.findById(9));
            Assert.Equal(-1, duplicate.Code);
            Assert.Equal("该父级分类下已经存在【软件】,不能重复新增！", duplicate.Summary);
            Assert.Equal(100, added.Code);
            RecordedCommand insert = Sent("insert into HR_TalentsClass");
            Assert.Equal(new object[] { "1", "测试", "T0102" }, new[] { "ParentAreaCode", "AreaName", "Code" }.Select(n => insert[n]));
        }

        [Fact]
        public void InvestQuestionsAreReadForTheSeekerOnly()
        {
            StandInDb.Load("HR_JobSeekInvest_Query", "PlanID", new object[] { 1L });
            StandInDb.LoadNext("HR_JobSeekInvest_Query", "QuestionID", new object[] { 4L }, new object[] { 5L });
            DataSet plan;

            // The seeker ID is written as a number in both the join and the filter, followed by
            // the caller's condition.
            new JobSeekInvest().QueryAnswer(" AND A.LinkQuestionID=4", "12");
            // A seeker ID that is not a plain number, such as "12;drop", is written as 0 instead
            // of being pasted into the SQL.
            new JobSeekInvest().QueryQuestionAnswer("3", "12;drop");
            // The PlanID and QuestionID sets come back as two tables with one and two rows, and
            // the seeker goes in as the JobSeekID parameter.
            ReturnCode rc = new JobSeekInvest().QueryPlanQuestion("12", out plan);

            Assert.Contains("on b.JobSeekerID = 12 and b.AnswerID = a.ID\nwhere A.JobSeekerID= 12  AND A.LinkQuestionID=4 order by A.ID", StandInDb.Commands[0].Text);
            Assert.Contains("where a.QuestionGroupID = 3 AND A.JobSeekerID=0 and a.IsMainQuestion = '0'", StandInDb.Commands[1].Text);
            Assert.Equal(100, rc.Code);
            Assert.Equal(new[] { 1, 2 }, plan.Tables.Cast<DataTable>().Select(t => t.Rows.Count));
            Assert.Equal("12", StandInDb.Commands[2]["JobSeekID"]);
        }

        [Fact]
        public void ResourceIsListedFoundAndAddedWithTheNextResourceID()
        {
            // MaxID 41 feeds getMaxBusinessId and add, which returns 42, and the same row's Title
            // fills the lists. File ID 900 comes back through fileId and reaches the insert as a
            // string.
            StandInDb.Load("WEB_Resource", "MaxID,Title", new object[] { 41L, "招聘简章" });
            StandInDb.Load("System_File_NewID", "FileID", new object[] { 900L });
            Resource all = new Resource(), found = new Resource();
            long fileId;

            Assert.Equal(1, all.findAll());
            Assert.Equal(100, found.find(" AND A.KindID='5'").Code);
            Assert.Equal(41, new Resource().getMaxBusinessId());
            Assert.Equal(42, new Resource().add("1", "5", null, "招聘简章", null, null, "正文", "1001", "2026-03-01", "30", "2", null, "0", out fileId));

            Assert.Equal("招聘简章", all.Datatable.Rows[0]["Title"]);
            Assert.Equal("招聘简章", found.Datatable.Rows[0]["Title"]);
            string find = StandInDb.Commands[1].Text;
            // find also admits resources whose TypeID is 1 and whose CID is the current user, and
            // it appends the caller's filter before its fixed ordering.
            Assert.Contains("Or (A.TypeID=1 And A.CID=1001)", find);
            Assert.EndsWith(" AND A.KindID='5' Order By A.TopPoint desc,A.StartDate Desc ,A.ID Desc ", find);
            Assert.Equal(900, fileId);
            RecordedCommand insert = Sent("INSERT INTO WEB_Resource");
            Assert.Equal("42", insert["resourceId"]);
            Assert.Equal("900", insert["fileId"]);
        }

        [Fact]
        public void DeletingResourcesMatchesTheirReadLogAndRelationsByResourceID()
        {
            // del sends one batch. CID IN takes the list raw, and the read log and the relations
            // are both matched on ResourceID, through CID and RelateID.
            new Resource().del("5,6");

            string sql = StandInDb.Commands.Single().Text;
            Assert.Contains("And CID IN(5,6) \n", sql);
            Assert.Contains("AND A.ResourceID=CID) \n", sql);
            Assert.Contains("AND A.ResourceID=RelateID) \n", sql);
        }
    }
}
