/*
 * Checks the HR record classes by calling their public methods and then reading back the SQL text
 * and parameters they sent, which StandInDb keeps in StandInDb.Commands in sending order. Each
 * test first queues the rows a table should answer with through StandInDb.Load, then calls the
 * class under test and compares the recorded commands. Most comparisons first pass through
 * Stamped, which replaces clock times with "now" so the expected strings stay fixed.
 * StandInDb.Fail makes commands on a named table fail, which lets tests reach the failure
 * branches. The class derives from Page, which supplies UserID, Sent and Params, and the asserted
 * statements show 1001 as the acting user's id.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using HumanResourceLib.HumanInfo;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class EmployeeRecordTests : Page
    {
        /// <summary>The statement with the times the code stamped with DateTime.Now (either format) written as "now".</summary>
        private static string Stamped(string sql)
        {
            return Regex.Replace(sql, @"\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}|\d{1,2}/\d{1,2}/\d{4} \d{1,2}:\d{2}:\d{2}( [AP]M)?", "now");
        }

        /// <summary>
        /// Assert.Single fails the test unless the table holds exactly one row, so callers check
        /// the row count and get the row in one step.
        /// </summary>
        private static DataRow Row(DataTable dt)
        {
            return (DataRow)Assert.Single(dt.Rows);
        }

        [Fact]
        public void DisputeQueryAppendsTheCallersCondition()
        {
            // The caller's condition is appended raw after " WHERE 1=1 ", which is why the
            // expected tail has two spaces before AND.
            StandInDb.Load("HR_DisputeInfo", "ID,DisputeType,Remark", new object[] { 1L, "2", "加班费争议" });

            Assert.Equal("加班费争议", Row(new DisputeInfo().Query(" AND A.DisputeType='2'"))["Remark"]);
            Assert.EndsWith(" WHERE 1=1  AND A.DisputeType='2'", Sent("HR_DisputeInfo").Text);
        }

        [Fact]
        public void EducationSaveClearsTheOtherHighestDegreesThenInsertsOrUpdatesByID()
        {
            // Save reads field=value pairs joined by '&'. Pairs without an ID become an insert,
            // and pairs with an ID become an update of that row. In both cases the columns come
            // out in alphabetical order, with RegisterDateTime and RegisterPerson added from the
            // clock and the acting user.
            Education education = new Education();

            // IsFirstDegree=1 makes the insert batch open with an update that sets IsFirstDegree=0
            // on the user's other rows. The second save, with IsFirstDegree=0, sends only its
            // update, as the exact match on Commands[1] shows.
            Assert.Equal(100, education.Save("UserID=2001&School=华南理工&IsFirstDegree=1").Code);
            Assert.Equal(100, education.Save("ID=5&UserID=2001&School=华南理工大学&IsFirstDegree=0").Code);

            // The whole first batch is one command: the clearing update, the insert, and the
            // SCOPE_IDENTITY read, in that order.
            string insert = Stamped(StandInDb.Commands[0].Text);
            Assert.StartsWith("Update HR_Education Set IsFirstDegree=0 Where UserID=2001", insert);
            Assert.EndsWith("Insert Into HR_Education([IsFirstDegree],[RegisterDateTime],[RegisterPerson],[School],[UserID]) Values(N'1',N'now',N'1001',N'华南理工',N'2001') \nSelect @ID=SCOPE_IDENTITY() \n", insert);
            Assert.Equal("Update HR_Education Set [IsFirstDegree]=N'0',[RegisterDateTime]=N'now',[RegisterPerson]=N'1001',[School]=N'华南理工大学',[UserID]=N'2001' Where 1=1 AND ID=5 \n",
                Stamped(StandInDb.Commands[1].Text));
        }

        [Fact]
        public void EvaluationImportRunsTheTransferAndReportsTheCalculationErrors()
        {
            // The Remark value holds a single quote so the asserted insert can show it doubled as
            // ''. The other keys map one-to-one onto the columns of the asserted insert.
            Hashtable row = new Hashtable { { "UserName", "李四" }, { "CertificateName", "HR001" }, { "PostTitle", "440101199001011234" }, { "Year", "2025" },
                { "Kind", "1" }, { "KindDate", "2" }, { "Evaluation", "A" }, { "IsInterview", "1" }, { "EvaluatorScore", "95" },
                { "EvaluatorUserName", "王五" }, { "EvaluatorCertificateName", "HR009" }, { "Remark", "O'K" }, { "UserID", "2001" } };
            int code;

            // On success InsertImport answers its success text with code 1000. The insert is
            // Commands[1], not the first command sent.
            Assert.Equal("添加成功！", new Evaluation().InsertImport(row, out code));
            Assert.Equal(1000, code);
            Assert.Equal("insert into 员工考评记录样表(姓名,工号,身份证,年份,考评类型,考评时间,考评等级,是否面谈,考评分数,考评人姓名,考评人工号,备注,UserID)"
                + "values('李四','HR001','440101199001011234','2025','1','2','A','1','95','王五','HR009','O''K','2001')", StandInDb.Commands[1].Text);
            // After the insert, the transfer runs as a stored procedure and receives the UserID
            // taken from the imported row.
            RecordedCommand transfer = Sent("Wygl_System_TransDataForUserEvaluation");
            Assert.Equal(CommandType.StoredProcedure, transfer.Type);
            Assert.Equal("2001", transfer["UserID"]);

            // Once the error table answers with a row, InsertImport returns that row's Content as
            // its message and sets code -1002. A non-empty error table is therefore what turns the
            // import into a failure.
            StandInDb.Load("wygl_charge_calcerror", "Content", new object[] { "第2行：考评等级不存在" });
            Assert.Equal("第2行：考评等级不存在", new Evaluation().InsertImport(row, out code));
            Assert.Equal(-1002, code);
            // The error rows are cleared for one fixed item type id before the import is checked
            // again.
            Assert.Equal("delete from Wygl_Charge_CalcError where ChargeItemtypeID = '10400565'", Sent("delete from").Text);
        }

        [Fact]
        public void ExperienceAddAndUpdateWriteOnlyTheGivenFieldsAndLogThem()
        {
            // Arguments passed as null leave their columns out of the statement. Each write is
            // followed by a log command, so the order is insert, log, update, log.
            Experience experience = new Experience();

            Assert.Equal(1, experience.add("2001", "2019-07", null, "广州分公司", "会计", null, null, "1001", "1"));
            // The last argument of update is the row id, placed inline as ID=9. Only the two
            // non-null fields become SET items, and their values travel as parameters.
            Assert.Equal(1, experience.update(null, null, "深圳分公司", "主管", null, null, "9"));

            Assert.Equal("INSERT INTO HR_WorkExperience(userID,workDate,workDept,job,existWorkExperience,registerPerson,registerDateTime) "
                + "VALUES(@userID,@workDate,@workDept,@job,@existWorkExperience,@registerPerson,@registerDateTime)", StandInDb.Commands[0].Text);
            Assert.Equal("UPDATE HR_WorkExperience SET workDept=@workDept,job=@job WHERE 1=1 AND ID=9", StandInDb.Commands[2].Text);
            Assert.Equal("深圳分公司", StandInDb.Commands[2]["workDept"]);
            Assert.All(new[] { StandInDb.Commands[1], StandInDb.Commands[3] }, log => Assert.Contains("HR_WorkExperience", (string)log["Summary"]));
        }

        [Fact]
        public void BusinessDepartmentAddsTheNewStoresAndCountsThem()
        {
            // The 2 in the expected summary is the C value queued here for HR_BusinessDepartment.
            StandInDb.Load("HR_BusinessDepartment", "C", new object[] { 2 });
            BusinessDepartment store = new BusinessDepartment();

            // The id list "10, 11" loses its space and is placed inline as IN(10,11). The same
            // command inserts the rows with the acting user 1001 selected from a table variable.
            ReturnCode rc = store.Add("10, 11");
            // Del removes the HR_BusinessDepartmentList rows of the chosen departments first and
            // then the HR_BusinessDepartment rows, all in one command.
            Assert.Equal(100, store.Del("3").Code);

            Assert.Equal("成功设置2个部门", rc.Summary);
            string add = StandInDb.Commands[0].Text;
            Assert.Contains("Where D.DepartmentID IN(10,11) \n", add);
            Assert.Contains("Select DepartmentID,1001 From @Table \n", add);
            Assert.Equal("Delete HR_BusinessDepartmentList Where DepartmentID IN(Select DepartmentID From HR_BusinessDepartment Where ID IN(3)) Delete HR_BusinessDepartment Where ID IN(3) ",
                StandInDb.Commands[1].Text);
        }

        [Fact]
        public void BusinessDepartmentListSavesEachStoreRowAndMarksAPartTimeAmount()
        {
            // Rows are separated by 'ζ' and pairs by '&'. The row with DepartmentID=0 produces no
            // statement, leaving two IF Exists blocks. A Money value of 兼 is stored as Amount -1,
            // and the numeric 3 is kept as given.
            Assert.Equal(100, new BusinessDepartmentList().UserSave("DepartmentID=10&BusinessID=5&Money=兼ζDepartmentID=11&BusinessID=5&Money=3ζDepartmentID=0&BusinessID=5&Money=2").Code);

            string sql = StandInDb.Commands.Single().Text;
            Assert.Equal(2, Regex.Matches(sql, "IF Exists").Count);
            Assert.Contains("Update HR_BusinessDepartmentList Set [Amount]=-1  Where DepartmentID=10 And BusinessID=5 \n", sql);
            // For an existing row, the old Amount is selected next to the new value 3 and the
            // acting user 1001. If the row does not exist, the "Select 11,5,3" branch inserts it
            // instead.
            Assert.Contains("Select DepartmentID,BusinessID,Amount,3,1001 From HR_BusinessDepartmentList Where  DepartmentID=11 And BusinessID=5\n", sql);
            Assert.Contains("Select 11,5,3 \n", sql);
        }

        [Fact]
        public void BusinessDepartmentUserQueryKeepsOneRowPerUserAndType()
        {
            // The row is keyed by the acting user 1001 and the type argument 3: it is updated if
            // present and inserted otherwise. BusinessID is stored as the quoted text '5,6'.
            Assert.Equal(100, new BusinessDepartmentUserQuery().QueryGridSave(new Hashtable { { "BusinessID", "5,6" } }, 3).Code);

            string sql = StandInDb.Commands.Single().Text;
            Assert.StartsWith("IF Exists(Select 1 From HR_BusinessDepartmentUserQuery WITH(NOLOCK) Where UserID=1001 And TypeID=3) \n", sql);
            Assert.Contains("Update HR_BusinessDepartmentUserQuery Set [BusinessID]='5,6'  Where UserID=1001 And TypeID=3 \n", sql);
            Assert.Contains("Select 1001,'5,6',3 \n", sql);
        }

        [Fact]
        public void WelfareInfoSaveInsertsOrUpdatesByID()
        {
            FLInfo welfare = new FLInfo();

            // Without an ID, the statement declares @ID and inserts. With ID=4, only the given
            // field and the register stamps are written, so UserID is absent from the update.
            Assert.Equal(100, welfare.Save("UserID=2001&FLKind=1&FLDate=2026-02-01&FLDescription=春节慰问").Code);
            Assert.Equal(100, welfare.Save("ID=4&FLDescription=中秋慰问").Code);

            Assert.Equal("Declare @ID bigint \nInsert Into hr_FLInfo([FLDate],[FLDescription],[FLKind],[RegisterDateTime],[RegisterPerson],[UserID]) "
                + "Values(N'2026-02-01',N'春节慰问',N'1',N'now',N'1001',N'2001') \nSelect @ID=SCOPE_IDENTITY() \n", Stamped(StandInDb.Commands[0].Text));
            Assert.Equal("Update hr_FLInfo Set [FLDescription]=N'中秋慰问',[RegisterDateTime]=N'now',[RegisterPerson]=N'1001' Where 1=1 AND ID=4 \n", Stamped(StandInDb.Commands[1].Text));
        }

        [Fact]
        public void FindUsersSearchesByTheGivenDepartmentPostAndName()
        {
            // Of the three queued rows, only the one matching department 10 and the given name
            // comes back from find.
            StandInDb.Load("System_Users", "UserID,DepartmentID,UserName",
                new object[] { 2001L, "10", "李四" }, new object[] { 2002L, "11", "李四" }, new object[] { 2003L, "10", "王五" });
            FindUsers users = new FindUsers();

            Assert.Equal(2001L, Row(users.find("1001", "10", "3", "李四", "0,1", "10,11"))["UserID"]);
            // findByConditions answers the row count, here 3, and keeps the rows in Datatable.
            Assert.Equal(3, users.findByConditions("1001", " and a.Sex=1", "10", "2020-01-01", "", "李", "", ""));

            RecordedCommand find = StandInDb.Commands[0];
            // Department, post and name travel as parameters, in that order. The lists "0,1" and
            // "10,11" are inlined into IN clauses.
            Assert.EndsWith(" where 1=1 and a.isDifficulty IN(1,2,3) \n and A.DepartmentID =@DepartmentID  \n and A.DepartmentID in (10,11)  \n"
                + " and A.post =@PostID  \n and A.workcheckrules in (0,1)  \n and a.userName like '%'+@UserName+'%'  \n", find.Text);
            Assert.Equal(new object[] { "10", "3", "李四" }, find.Parameters.Select(p => p.Value));
            string conditions = StandInDb.Commands[1].Text;
            // No ManageDepartmentsID is in the session yet, so the rights join is absent.
            // ConditionsFollowTheCallersInput sets it and sees the join appear.
            Assert.DoesNotContain("System_UserDepartmentRight", conditions);
            Assert.Contains(" and a.Sex=1\n and A.UserID IN(", conditions);
            // Department 10 is widened to its whole subtree by matching each department's
            // AncestorID path against 10's path as a prefix.
            Assert.Contains("on d1.AncestorID+d1.departmentid+'|' like d.AncestorID+d.DepartmentID+'|%'\r\n    where d.DepartmentID=10 ", conditions);
            // With no difficulty list given, the filter falls back to IN(-1,1,2,3). A name
            // fragment is inlined inside like '%...%'.
            Assert.Contains(" and a.workDate >='2020-01-01'   \n and a.userName like '%李%'  \n And A.isDifficulty IN(-1,1,2,3) \n ORDER BY dd.OrderStr", conditions);
            Assert.Equal(3, users.Datatable.Rows.Count);
        }

        [Fact]
        public void FindUsersGivesTheNextFreeWorkNumberOrKeepsTheUsersOwn()
        {
            Params(new[] { "10400560", "2", "2" });
            // The first row's MaxName "12" is the highest number found. The second row shows HR013
            // already held by user 2002.
            StandInDb.Load("System_Users", "UserID,certificateName,MaxName", new object[] { 2009L, "", "12" }, new object[] { 2002L, "HR013", null });
            FindUsers users = new FindUsers();

            // For a new user, 12+1 padded to the three zeros of the format gives HR013. That code
            // is already held by user 2002, so the next value, HR014, is checked and returned.
            Assert.Equal("HR014", users.GetcertificateName("0", "HR", "{deptAbb}&000&"));
            // For user 2002, the candidate HR013 is its own code, so it is kept after a single
            // check.
            Assert.Equal("HR013", users.GetcertificateName("2002", "HR", "{deptAbb}&000&"));
            // With prefix HRD, the number query runs but no uniqueness check is sent and the
            // answer is empty.
            Assert.Equal("", users.GetcertificateName("0", "HRD", "{deptAbb}&000&"));
            Assert.Equal(new[] { "HR", "HR", "HRD" }, StandInDb.Commands.Where(c => c.Text.Contains("declare @MaxNum")).Select(c => (string)c["Prefix"]));
            Assert.Equal(new[] { "HR013", "HR014", "HR013" }, StandInDb.Commands.Where(c => c.Text.Contains("certificateName=@certificateName")).Select(c => (string)c["certificateName"]));

            StandInDb.Load("System_Users", "RecordCode,CntSum", new object[] { "GZ001", 1 });
            // The answer "1" matches the CntSum queued for the record code. The user id is sent
            // alongside the code.
            Assert.Equal("1", users.CheckRecordCode("GZ001", "2001"));
            Assert.Equal("2001", Sent("RecordCode=@RecordCode")["UserID"]);
        }

        [Fact]
        public void FindUsersPhotoUploadWritesUnderTheApplicationFolderAndRegistersTheFile()
        {
            byte[] photo = { 0xFF, 0xD8, 0xFF, 0xE0 };

            // SaveFile takes the content as Base64, the size (4 here) and a FileID of 77.
            Assert.Equal(100, new FindUsers().SaveFile("photo.jpg", Convert.ToBase64String(photo), 4, "77").Code);

            // The stored name is the original name plus a 14-digit timestamp and a '1' before the
            // extension. The URL is upload/User/ plus the current yyyyMM folder and that name. The
            // \1 back-reference ties the URL's name to FileName, and SavePath is NULL.
            Match insert = Regex.Match(Sent("System_File").Text,
                @"^Insert Into System_File\(\[DateTime],\[FileID],\[FileName],\[FileSize],\[SavePath],\[URL]\) Values\(N'[\d\- :]{19}',N'77',N'(photo\d{14}1\.jpg)',N'4',NULL,N'(upload/User/"
                + DateTime.Now.ToString("yyyyMM") + @"/)\1'\) \n$");
            Assert.True(insert.Success, Sent("System_File").Text);
            // Group 2 plus group 1 is the relative path, and the bytes written under
            // WebHost.AppPath must equal the uploaded ones.
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(WebHost.AppPath, insert.Groups[2].Value + insert.Groups[1].Value)));
        }

        [Fact]
        public void FireTakesTheNextFireIdAndAFileGroupOrAnswersMinusOne()
        {
            StandInDb.Load("HR_Fire", "MaxID", new object[] { 41L });
            StandInDb.Load("System_File_NewID", "FileID", new object[] { 9001L });
            long fileId;

            // The queued MaxID 41 yields fireId 42. The file group id comes from System_File_NewID
            // as 9001 and is handed back through fileId.
            Assert.Equal(42L, new Fire().add("辞退", "2001", "10", "2", "2026-03-31", null, "1001", "0", "1", "HR001", out fileId));
            Assert.Equal(9001L, fileId);
            RecordedCommand insert = Sent("INSERT INTO HR_Fire");
            Assert.Equal("42", insert["fireId"]);
            Assert.Equal("9001", insert["fileID"]);
            // The null argument reaches the remark parameter as null.
            Assert.Null(insert["remark"]);

            // When HR_Fire commands fail, add answers -1 and also sets fileId to -1.
            StandInDb.Fail("HR_Fire");
            Assert.Equal(-1L, new Fire().add("辞退", "2001", "10", "2", "2026-03-31", null, "1001", "0", "1", "HR001", out fileId));
            Assert.Equal(-1L, fileId);
        }

        [Fact]
        public void FixSalaryAddsTheLevelChangeAndFindsItByUser()
        {
            StandInDb.Load("HR_FixSalary", "UserID,nowLevel", new object[] { "2001", "4" });
            FixSalary fix = new FixSalary();

            // add answers 1 and sends only its insert. The count check at the end shows no log
            // command follows it.
            Assert.Equal(1, fix.add("2001", "3", "4", "2026-03-01", "1001", null));
            Assert.Equal("4", Row(fix.find("2001"))["nowLevel"]);

            Assert.Equal("INSERT INTO HR_FixSalary(userID,perLevel,nowLevel,fixSalaryDate,RegisterPerson,registerDateTime) "
                + "VALUES(@userID,@perLevel,@nowLevel,@fixSalaryDate,@RegisterPerson,@registerDateTime)", StandInDb.Commands[0].Text);
            // find places the user id inline as a quoted string.
            Assert.EndsWith(" WHERE A.userId = '2001'", StandInDb.Commands[1].Text);
            Assert.Equal(2, StandInDb.Commands.Count);
        }

        [Fact]
        public void HeadCountIsAskedForTheGivenDepartments()
        {
            StandInDb.Load("System_Department", "departmentid,HeadCount", new object[] { 10L, 12 }, new object[] { 11L, 8 });

            DataTable dt = new HRDepartment().GetDepartmentHeadCountList(new[] { "10", "11" });

            Assert.Equal(new object[] { 12, 8 }, dt.Rows.Cast<DataRow>().Select(r => r["HeadCount"]));
            string sql = Sent("System_Department").Text;
            // The ids are quoted strings both in the inner group-by query and in the outer filter.
            Assert.Contains("Where departmentid IN ('10','11') Group by departmentid", sql);
            Assert.EndsWith(" Where sd.departmentid IN('10','11')", sql);
        }

        [Fact]
        public void MigrationRecordIsKeptWithItsUsersAndTheMigrationAnswersAtOnce()
        {
            StandInDb.Load("HR_MigrationDataDetail", "ID", new object[] { 12L });
            HRMigrationData migration = new HRMigrationData();

            // Add answers the new row's ID as its Code, here 12 from the queued row via "Select
            // @ID AS ID", rather than 100.
            Assert.Equal(12, migration.Add(new Hashtable { { "MigrationType", "1" }, { "MigrationDate", "2024-12-31" } }).Code);
            // The field name "Sattus" is written as the column name exactly as given. Update adds
            // UpdateTime and UpdateUserID.
            Assert.Equal(100, migration.Update(new Hashtable { { "ID", "12" }, { "Sattus", "2" } }).Code);
            Assert.Equal(100, migration.WorkCheckMigration("12", "2024-12-31", "HR_History").Code);

            Assert.Equal("Declare @ID bigint \nInsert Into HR_MigrationDataDetail([CreateUserID],[MigrationDate],[MigrationType],[UpdateTime],[UpdateUserID]) "
                + "Values(N'1001',N'2024-12-31',N'1',N'now',N'1001') \nSelect @ID=SCOPE_IDENTITY() \n Select @ID AS ID ", Stamped(StandInDb.Commands[0].Text));
            Assert.Equal("Update HR_MigrationDataDetail Set [Sattus]=N'2',[UpdateTime]=N'now',[UpdateUserID]=N'1001' Where 1=1 AND ID=12 \n", Stamped(StandInDb.Commands[1].Text));
        }

        [Fact]
        public void InsuranceIsAddedWithEmptyDatesAsNullAndDeletedWithItsLinks()
        {
            StandInDb.Load("HR_Insurance", "EndDate", new object[] { new DateTime(2026, 12, 31) });
            Insurance insurance = new Insurance();

            // The empty ChargeDate argument becomes DBNull in its parameter, while DueDate keeps
            // its text.
            Assert.Equal(1, insurance.add("1", "2001", "1", "2026-12-31", "", "320.50", "1001", null, "2027-01-15", "广州社保"));
            // UserMaxDate answers the Max(EndDate) the query returns, filtering on the user and
            // InsuranceInfo=1.
            Assert.Equal(new DateTime(2026, 12, 31), insurance.UserMaxDate(2001));
            // delete first clears OutDate, OutInfo and LinkID on rows linked to 7, then removes
            // row 7, and answers 1.
            Assert.Equal(1, insurance.delete(7));

            RecordedCommand insert = StandInDb.Commands[0];
            Assert.Equal("INSERT INTO HR_Insurance(insuranceType,userID,insuranceInfo,endDate,ChargeDate,money,RegisterPerson,RegisterTime,InsuranceUnit,DueDate) "
                + "VALUES(@insuranceType,@userID,@insuranceInfo,@endDate,@ChargeDate,@money,@RegisterPerson,@RegisterTime,@InsuranceUnit,@DueDate)", insert.Text);
            Assert.Equal(DBNull.Value, insert["ChargeDate"]);
            Assert.Equal("2027-01-15", insert["DueDate"]);
            Assert.Equal("Select Max(A.EndDate) EndDate From HR_Insurance A Where A.UserID=2001 And InsuranceInfo=1 ", StandInDb.Commands[1].Text);
            Assert.Equal("Update HR_Insurance Set OutDate=null , OutInfo=null , LinkID=null Where LinkID=7", StandInDb.Commands[2].Text);
            Assert.Equal("DELETE FROM HR_Insurance WHERE 1=1 AND ID=7", StandInDb.Commands[3].Text);
            insurance.Query(" AND A.UserID=2001");
            // The caller's condition sits between " Where 1=1 " and the fixed order by EndDate and
            // ID.
            Assert.EndsWith(" Where 1=1  AND A.UserID=2001 Order By A.EndDate,A.ID \n", StandInDb.Commands[4].Text);
        }

        [Fact]
        public void JobInjuryQueryAppendsTheCallersCondition()
        {
            StandInDb.Load("HR_JobInjuryInfo", "ID,InsuranceType", new object[] { 3L, "1" });

            Assert.Equal(3L, Row(new JobInjuryInfo().Query(" AND A.InsuranceType='1'"))["ID"]);
            Assert.EndsWith(" WHERE 1=1  AND A.InsuranceType='1'", Sent("HR_JobInjuryInfo").Text);
        }

        [Fact]
        public void TrainExperienceSavesDeletesOnlyNumericIdsAndFindsTheLatestTraining()
        {
            StandInDb.Load("HR_TrainExperience", "UserID,TrainDate", new object[] { "2001", "2025-09-01" });
            TrainExperience train = new TrainExperience();

            // An update with ID=8 writes the given field plus RegisterDatetime and RegisterPerson.
            Assert.Equal(100, train.Save("ID=8&TrainName=消防培训").Code);
            // Items that are not numbers are dropped and the spaces are trimmed, so "5,abc, 6"
            // becomes in(5,6).
            Assert.Equal(100, train.Delete("5,abc, 6").Code);
            // GetMaxTrainDate answers the TrainDate of the returned row as text. The user id is
            // passed as the @UserID parameter.
            Assert.Equal("2025-09-01", train.GetMaxTrainDate("2001"));

            Assert.Equal("Update HR_TrainExperience Set [RegisterDatetime]=N'now',[RegisterPerson]=N'1001',[TrainName]=N'消防培训' Where 1=1 AND ID=8 \n", Stamped(StandInDb.Commands[0].Text));
            Assert.Equal("Delete From HR_TrainExperience Where ID in(5,6)", StandInDb.Commands[1].Text);
            Assert.EndsWith(" AND A.userId = @UserID", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void UserAbilityIsAddedAndUpdatedWithItsUsers()
        {
            UserAbility ability = new UserAbility();

            // The acting user is written as the bare number 1001, unlike the N'1001' string in
            // Education. Both CreateDate and UpdateDate are stamped.
            Assert.Equal(100, ability.Add(new Hashtable { { "UserID", "2001" }, { "AbilityType", "2" } }).Code);
            // The second argument, 6, is the row id. Only UpdateDate and UpdateUserID are stamped
            // on update.
            Assert.Equal(100, ability.Update(new Hashtable { { "Score", "90" } }, 6).Code);

            Assert.Equal("Declare @ID bigint \nInsert Into HR_UserAbility([AbilityType],[CreateDate],[CreateUserID],[UpdateDate],[UpdateUserID],[UserID]) "
                + "Values(N'2',N'now',1001,N'now',1001,N'2001') \nSelect @ID=SCOPE_IDENTITY() \n", Stamped(StandInDb.Commands[0].Text));
            Assert.Equal("Update HR_UserAbility Set [Score]=N'90',[UpdateDate]=N'now',[UpdateUserID]=1001 Where 1=1 AND ID=6 \n", Stamped(StandInDb.Commands[1].Text));
        }

        [Fact]
        public void AchievementsQueryAppendsTheConditionBeforeTheOrder()
        {
            StandInDb.Load("HR_UserAchievements", "UserID,CheckYear", new object[] { 2001L, 2025 });

            Assert.Equal(2025, Row(new UserAchievements().Query(" AND A.CheckYear=2025"))["CheckYear"]);
            // Here the condition follows " Where 1=1 \n " and comes before the fixed ORDER BY on
            // CheckYear and CheckMonth.
            Assert.EndsWith(" Where 1=1 \n AND A.CheckYear=2025 ORDER BY A.CheckYear DESC,A.CheckMonth DESC", Sent("HR_UserAchievements").Text);
        }

        [Fact]
        public void UserCareAddsARemindAndQueriesThroughTheProcedure()
        {
            StandInDb.Load("HR_UserCareRemind_Query", "RemindType,UserName", new object[] { "1", "李四" }, new object[] { "2", "王五" });
            UserCare care = new UserCare();

            // The reminder setting goes into System_RemindSet. Its times are quoted without the N
            // prefix.
            Assert.Equal(100, care.Add(new Hashtable { { "RemindType", "1" }, { "BeforeDays", "3" } }).Code);
            // Query runs a stored procedure, and of the two queued rows only the RemindType 1 row
            // comes back.
            Assert.Equal("李四", Row(care.Query(new Hashtable { { "RemindType", "1" } }))["UserName"]);

            Assert.Equal("Insert Into System_RemindSet([BeforeDays],[CreateTime],[CreateUserID],[RemindType],[UpdateTime],[UpdateUserID]) Values(N'3','now',1001,N'1','now',1001) \n",
                Stamped(StandInDb.Commands[0].Text));
            RecordedCommand query = StandInDb.Commands[1];
            Assert.Equal(CommandType.StoredProcedure, query.Type);
            // The procedure receives the page's UserID, not a value from the hashtable.
            Assert.Equal(UserID, query["UserID"]);
        }

        [Fact]
        public void CertificateIsAddedOnceForEachFieldAndFoundByUser()
        {
            StandInDb.Load("HR_Certificate", "UserID,CertificateNo", new object[] { 2001L, "KJ001" }, new object[] { 2002L, "KJ002" });
            Certificate certificate = new Certificate();

            // The insert is followed by a System_OperationLog command whose Summary names
            // HR_Certificate. The lookup therefore is Commands[2].
            Assert.Equal(1, certificate.add("2001", "2020-05-01", "", "会计证", "KJ001", "财政局", null, "1001"));
            // Of the two queued rows only user 2001's comes back, and rows are ordered newest
            // transferDate first.
            Assert.Equal("KJ001", Row(certificate.findByUserID("2001"))["CertificateNo"]);

            Assert.Equal("INSERT INTO HR_Certificate(userID,transferDate,certificateName,certificateNo,byDep,registerPerson,registerDateTime) "
                + "VALUES(@userID,@transferDate,@certificateName,@certificateNo,@byDep,@registerPerson,@registerDateTime)", StandInDb.Commands[0].Text);
            Assert.Contains("HR_Certificate", (string)Sent("System_OperationLog")["Summary"]);
            Assert.EndsWith(" WHERE A.userId = @userId Order By A.transferDate Desc", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void UserInfoAutoUpdatesEachTableItsFieldsBelongTo()
        {
            // Entries name a value, a table and a column. UserID is the key, so it becomes the
            // WHERE clause rather than a SET item. The empty Email is sent as DBNull.
            NSList<UserInfoAuto.UserInfoAutoEntity> fields = new NSList<UserInfoAuto.UserInfoAutoEntity>
            {
                new UserInfoAuto.UserInfoAutoEntity("2001", "System_Users", "UserID"),
                new UserInfoAuto.UserInfoAutoEntity("13800000000", "System_Users", "Mobile"),
                new UserInfoAuto.UserInfoAutoEntity("", "System_Users", "Email"),
                new UserInfoAuto.UserInfoAutoEntity("篮球", "HR_UsersAutoField", "Hobby"),
                new UserInfoAuto.UserInfoAutoEntity("x", "HR_Other", "Col")
            };

            // One UPDATE is sent per table. HR_UsersAutoField also gets UpdateDateTime and
            // UpdateUserID, and nothing is sent for HR_Other, leaving two commands.
            Assert.True(new UserInfoAuto().updateForAuto(fields, 2001, "F01"));

            Assert.Equal(2, StandInDb.Commands.Count);
            RecordedCommand users = StandInDb.Commands[0];
            Assert.Equal("UPDATE System_Users SET Mobile=@Mobile,Email=@Email WHERE 1=1 AND UserID=2001", users.Text);
            Assert.Equal(DBNull.Value, users["Email"]);
            RecordedCommand auto = StandInDb.Commands[1];
            Assert.Equal("UPDATE HR_UsersAutoField SET Hobby=@Hobby,UpdateDateTime=@UpdateDateTime,UpdateUserID=@UpdateUserID WHERE 1=1 AND UserID=2001", auto.Text);
            Assert.Equal("1001", auto["UpdateUserID"]);

            // A failing HR_UsersAutoField write makes updateForAuto answer false.
            StandInDb.Fail("HR_UsersAutoField");
            Assert.False(new UserInfoAuto().updateForAuto(fields, 2001, "F01"));
        }

        [Fact]
        public void UserDepartmentAddKeepsTheHistoryAndAnswersTheNewID()
        {
            StandInDb.Load("System_UserDepartment", "ID", new object[] { 88L });
            UserDepartment side = new UserDepartment();
            long id;

            // Add inserts the row and copies it into System_UserDepartmentList by its new
            // SCOPE_IDENTITY. The trailing "Select @scoID" returns the new id, 88 from the queued
            // row, through id.
            Assert.Equal(100, side.Add(new Hashtable { { "UserID", "2001" }, { "DepartmentID", "11" }, { "BusinessID", "5" } }, out id).Code);
            Assert.Equal(100, side.Del(id).Code);

            Assert.Equal(88L, id);
            string add = StandInDb.Commands[0].Text;
            Assert.Contains("[DepartmentID]", add);
            Assert.Contains("'11'", add);
            Assert.Contains("[CreateUserID]", add);
            Assert.EndsWith("Select @scoID=SCOPE_IDENTITY() \ninsert into System_UserDepartmentList(UserID,DepartmentID,BusinessID,CreateDate,BeginDate,EngageNo,PostID,GradeLevelID) \n"
                + "    select UserID,DepartmentID,BusinessID,getdate(),BeginDate,EngageNo,PostID,GradeLevelID from System_UserDepartment WITH(NOLOCK) where id = @scoID \nSelect @scoID \n", add);
            Assert.Contains(" Delete System_UserDepartment \n Where ID=88 ", StandInDb.Commands[1].Text);

            // Update also writes a history row. Its parameters carry a "1" suffix, such as
            // @UserID1.
            Assert.Equal(100, side.Update(new Hashtable { { "DepartmentID", "12" } }, 88).Code);
            Assert.Contains("values (@UserID1,@DepartmentID1,@BusinessID1,getdate(),@BeginDate1,@EngageNo1,@PostID1,@GradeLevelID1) \n", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void FinanceCompanyChangeIsRefusedWhenALaterChangeExists()
        {
            FinanceCompanyChange change = new FinanceCompanyChange();

            // With no later change on record, Add sends one transaction command. Its ActionUserID
            // is the page's UserID, and its other values come from the hashtable.
            Assert.Equal(100, change.Add(new Hashtable { { "UserID", "2001" }, { "NewFinanceCompany", "3" }, { "NewFinanceCompanyDate", "2026-03-01" } }).Code);
            RecordedCommand insert = Sent("Begin Transaction");
            Assert.Equal(UserID, insert["ActionUserID"]);
            Assert.Equal("3", insert["NewFinanceCompany"]);
            Assert.Equal("2001", insert["UserID"]);

            // The queued detail row has a FinanceCompanyDate later than the date the next Add asks
            // for.
            StandInDb.Load("HR_FinanceCompanyChangeDetail", "UserID,FinanceCompanyDate", new object[] { 2001L, new DateTime(2026, 4, 1) });
            ReturnCode refused = change.Add(new Hashtable { { "UserID", "2001" }, { "NewFinanceCompany", "4" }, { "NewFinanceCompanyDate", "2026-03-15" } });

            // A later change already exists, so Add answers -100 with its refusal text and sends
            // no second transaction.
            Assert.Equal(-100, refused.Code);
            Assert.Equal("已经存在大于当前变动日期的财务划分公司变动记录！", refused.Summary);
            Assert.Single(StandInDb.Commands, c => c.Text.StartsWith("Begin Transaction"));
        }

        [Fact]
        public void FamilyInfoIsFoundByUserAndByCondition()
        {
            StandInDb.Load("HR_FamilyInfo", "ID,UserID,MemberName", new object[] { 1L, "2001", "李小四" }, new object[] { 2L, "2002", "王小五" });
            FamilyInfo family = new FamilyInfo();

            // findByUserID passes the user id as @UserID and orders by the relation's OrderStr,
            // then ID. Only user 2001's row comes back.
            Assert.Equal("李小四", Row(family.findByUserID("2001"))["MemberName"]);
            // The Query condition is inlined, so both queued rows come back.
            Assert.Equal(2, family.Query(" AND A.Relation='子女'").Rows.Count);

            RecordedCommand byUser = StandInDb.Commands[0];
            Assert.EndsWith(" WHERE A.userId = @UserID Order by R.OrderStr,A.ID ", byUser.Text);
            Assert.Equal("2001", byUser["UserID"]);
            Assert.EndsWith(" Where 1=1 \n AND A.Relation='子女'", StandInDb.Commands[1].Text);

            family.GetFamilyBirthdayByUserID("2001");
            // GetFamilyBirthdayByUserID builds a UNION of two subqueries, the first ordered by ID
            // descending.
            Assert.Contains(" Order By ID Desc) T1  \n\t\t\t\tUNION\n", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void MasterApprenticeIsAddedBothWays()
        {
            StandInDb.Load("HR_UserMater", "ID", new object[] { 31L });
            long id;

            // One batch inserts the given pair and its mirror. The mirror swaps UserID with
            // MasterUserID and turns Relation 1 into 2. The "Select @ID" after the first insert
            // returns 31 from the queued row through id.
            Assert.Equal(100, new UserMasterApprentice().Add(new Hashtable { { "UserID", "2001" }, { "MasterUserID", "2002" }, { "Relation", "1" } }, out id).Code);

            Assert.Equal(31L, id);
            Assert.Equal("Declare @ID bigint \nInsert Into HR_UserMater([CreateTime],[CreateUserID],[MasterUserID],[Relation],[UpdateTime],[UpdateUserID],[UserID]) "
                + "Values(N'now',1001,N'2002',N'1',N'now',1001,N'2001') \nSelect @ID=SCOPE_IDENTITY() \nSelect @ID \n"
                + "Insert Into HR_UserMater([CreateTime],[CreateUserID],[MasterUserID],[Relation],[UpdateTime],[UpdateUserID],[UserID]) "
                + "Values(N'now',1001,N'2001',N'2',N'now',1001,N'2002') \n", Stamped(StandInDb.Commands.Single().Text));
        }

        [Fact]
        public void PostTrainMarksTheUserInTrainingUntilTheEndDate()
        {
            UserPostTrain train = new UserPostTrain();
            // The end date is set 30 days after today so the first save falls while training is
            // still running. The second save's end date is already past.
            string future = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");

            Assert.Equal(100, train.Save(new Hashtable { { "ID", "" }, { "UserID", "2001" }, { "NewBusinessID", "5" }, { "NewDep", "11" },
                { "TrainBeginDate", "2026-01-01" }, { "TrainEndDate", future }, { "Summary", "轮岗" } }).Code);
            Assert.Equal(100, train.Save(new Hashtable { { "ID", "3" }, { "UserID", "2001" }, { "NewBusinessID", "5" }, { "NewDep", "11" },
                { "TrainBeginDate", "2020-01-01" }, { "TrainEndDate", "2020-01-31" }, { "Summary", "轮岗" } }).Code);

            RecordedCommand insert = StandInDb.Commands[0];
            Assert.StartsWith("Insert into HR_PostTrain(", insert.Text);
            Assert.EndsWith(" Update System_Users Set IsTrain=1,TrainBeginDate=@TrainBeginDate,TrainEndDate=@TrainEndDate where UserID = @UserID \n", insert.Text);
            Assert.Equal(future, insert["TrainEndDate"]);
            Assert.Equal("1001", insert["GreateUserID"]);
            RecordedCommand update = StandInDb.Commands[1];
            Assert.StartsWith("Update A Set NewBusinessID=@NewBusinessID", update.Text);
            // With ID=3 the row is updated, and System_Users gets IsTrain=0 with both dates
            // cleared.
            Assert.EndsWith(" Update System_Users Set IsTrain=0,TrainBeginDate=null,TrainEndDate=null where UserID = @UserID \n", update.Text);
            Assert.Equal("3", update["ID"]);
        }

        [Fact]
        public void ProtocolIsAddedWithItsUsersAndDeletedByID()
        {
            UserProtocol protocol = new UserProtocol();

            Assert.Equal(100, protocol.Add(new Hashtable { { "UserID", "2001" }, { "ProtocolType", "2" }, { "SignDate", "2026-01-05" } }).Code);
            Assert.Equal(100, protocol.Delete("7").Code);

            Assert.Equal("Declare @ID bigint \nInsert Into HR_Protocol([CreateDate],[CreateUserID],[ProtocolType],[SignDate],[UpdateDate],[UpdateUserID],[UserID]) "
                + "Values(N'now',1001,N'2',N'2026-01-05',N'now',1001,N'2001') \nSelect @ID=SCOPE_IDENTITY() \n", Stamped(StandInDb.Commands[0].Text));
            // Delete passes the id as the @ID parameter rather than inline.
            Assert.Equal("Delete from HR_Protocol Where ID=@ID", StandInDb.Commands[1].Text);
            Assert.Equal("7", StandInDb.Commands[1]["ID"]);
        }

        [Fact]
        public void ScoreAddsOrSubtractsFromTheLastScoreAndAsksForTheNewID()
        {
            // The queued CurrentScore 50 is what both score lookups read.
            StandInDb.Load("HR_UserScore", "CurrentScore,UserID", new object[] { 50, 2001L });
            UserScore score = new UserScore();
            long id;

            // ChangeType 1 adds to the last score: 50 + 15 = 65. Each Add sends a lookup and then
            // the insert, so the inserts are Commands[1] and Commands[3].
            Assert.Equal(100, score.Add(new Hashtable { { "UserID", "2001" }, { "ChangeType", "1" }, { "ChangeScore", "15" } }, out id).Code);
            Assert.Equal(100, score.Add(new Hashtable { { "UserID", "2001" }, { "ChangeType", "0" }, { "ChangeScore", "15" } }, out id).Code);

            Assert.Equal("2001", StandInDb.Commands[0]["UserID"]);
            Assert.Equal("Declare @ID bigint \nInsert Into HR_UserScore([ChangeScore],[ChangeType],[CreateDate],[CreateUserID],[CurrentScore],[UserID]) "
                + "Values(N'15',N'1',N'now',1001,65,N'2001') \nSelect @ID=SCOPE_IDENTITY() \nSelect @ID \n", Stamped(StandInDb.Commands[1].Text));
            // ChangeType 0 subtracts: 50 − 15 = 35. CurrentScore is written unquoted.
            Assert.Contains("Values(N'15',N'0',N'now',1001,35,N'2001')", Stamped(StandInDb.Commands[3].Text));
        }

        [Fact]
        public void UserTypeChangeIsAddedAndLogged()
        {
            Assert.Equal(1, new UserTypeChange().add("2001", "1", "2", "1001"));

            Assert.Equal("INSERT INTO HR_UserTypeChangeDetail(userID,OldUserType,NewUserType,ActionUserID) VALUES(@userID,@OldUserType,@NewUserType,@ActionUserID)",
                StandInDb.Commands[0].Text);
            Assert.Equal("2", StandInDb.Commands[0]["NewUserType"]);
            // The insert is followed by a log command whose Summary names the table.
            Assert.Contains("HR_UserTypeChangeDetail", (string)Sent("System_OperationLog")["Summary"]);
        }

        [Fact]
        public void YearEvaluationResultIsSavedOnlyForAKnownUser()
        {
            UserYearEvaluationResult result = new UserYearEvaluationResult();
            Func<string, Hashtable> fill = name => new Hashtable { { "UserName", name }, { "PostTitle", "440101199001011234" }, { "Result", "优秀" }, { "TaskID", "7" } };

            // An empty name is refused before any command is sent.
            Assert.Equal("姓名未填写", result.Save(fill("")).Summary);
            Assert.Empty(StandInDb.Commands);
            // With no System_Users row for the id number, Save is refused.
            Assert.Equal("证件号码不存在", result.Save(fill("李四")).Summary);

            StandInDb.Load("System_Users", "UserID,PostTitle,UserName", new object[] { 2001L, "440101199001011234", "李四" });
            ReturnCode saved = result.Save(fill("李四"));

            Assert.Equal(100, saved.Code);
            Assert.Equal("保存成功！", saved.Summary);
            // Once the id number matches a user, that user's UserID, 2001, is written with the
            // filled fields.
            Assert.Equal("Declare @ID bigint \nInsert Into HR_YearEvaluationFill([CreateDate],[CreateUserID],[PostTitle],[Result],[TaskID],[UserID],[UserName]) "
                + "Values(N'now',1001,N'440101199001011234',N'优秀',N'7',N'2001',N'李四') \nSelect @ID=SCOPE_IDENTITY() \n", Stamped(StandInDb.Commands.Last().Text));
        }

        [Fact]
        public void AssessmentSavesByIDDeletesOnlyNumericIdsAndFindsByUser()
        {
            StandInDb.Load("HR_Assessment", "ID,UserID", new object[] { 1L, "2001" }, new object[] { 2L, "2002" });
            Assessment assessment = new Assessment();

            Assert.Equal(100, assessment.Save("UserID=2001&AssessmentKindID=3").Code);
            // The insert gets both Register and Update stamps, while the update gets only
            // UpdateTime and UpdateUserID.
            Assert.Equal(100, assessment.Save("ID=1&AssessmentKindID=4").Code);
            // Items that are not numbers are dropped and spaces trimmed, so "3, 4,x" becomes
            // in(3,4).
            Assert.Equal(100, assessment.Delete("3, 4,x").Code);
            Assert.Equal(1L, Row(assessment.findByUserID("2001"))["ID"]);

            Assert.Equal("Declare @ID bigint \nInsert Into HR_Assessment([AssessmentKindID],[RegisterDateTime],[RegisterPerson],[UpdateTime],[UpdateUserID],[UserID]) "
                + "Values(N'3',N'now',N'1001',N'now',N'1001',N'2001') \nSelect @ID=SCOPE_IDENTITY() \n", Stamped(StandInDb.Commands[0].Text));
            Assert.Equal("Update HR_Assessment Set [AssessmentKindID]=N'4',[UpdateTime]=N'now',[UpdateUserID]=N'1001' Where 1=1 AND ID=1 \n", Stamped(StandInDb.Commands[1].Text));
            Assert.Equal("Delete From HR_Assessment Where ID in(3,4)", StandInDb.Commands[2].Text);
        }

        [Fact]
        public void ConditionsFollowTheCallersInput()
        {
            FindUsers users = new FindUsers();
            // A null user, "0" for department and post, and empty name and lists add no
            // conditions, so the command carries no parameters.
            users.find(null, "0", "0", "", "", "0");
            // ManageDepartmentsID in the session makes findByConditions join the rights table for
            // user 1001.
            HttpContext.Current.Session["ManageDepartmentsID"] = "10,11";
            users.findByConditions("1001", null, "10,11", "", "", "", "", "1,2");
            // The report's hashtable keys carry the '@' of the parameter names. The empty EndDate
            // becomes DBNull and adds no date condition.
            new FinanceCompanyChange().Report(new Hashtable { { "@UserID", UserID }, { "@BeginDate", "2026-01-01" }, { "@EndDate", "" },
                { "@DepartmentID", "10" }, { "@Users", "2001,2002" }, { "@UserName", "李" } });
            new UserYearEvaluationResult().Query("7", "");

            Assert.EndsWith(" where 1=1 and a.isDifficulty IN(1,2,3) \n", StandInDb.Commands[0].Text);
            Assert.Empty(StandInDb.Commands[0].Parameters);
            string managed = StandInDb.Commands[1].Text;
            Assert.Contains(" Inner Join System_UserDepartmentRight DR WITH(NOLOCK) On DR.UserID=1001 And DR.DepartmentID=A.DepartmentID ", managed);
            Assert.Contains("Where A.DepartmentID In (10,11)", managed);
            Assert.Contains(" AND (a.isDifficulty in ( 1,2 ) )\n ORDER BY", managed);
            RecordedCommand report = StandInDb.Commands[2];
            // Department 10 is widened to its subtree by AncestorID path prefix. @Users is split
            // on commas with f_splitstr.
            Assert.EndsWith("Where 1=1  And A.FinanceCompanyDate>=@BeginDate \n And Exists(\nSelect 1 From System_Department D WITH(NOLOCK)  \n"
                + "Left Join System_Department D1 WITH(NOLOCK) ON  D1.AncestorID+Convert(varchar(20),D1.DepartmentID)+'|' Like D.AncestorID +Convert(varchar(20),D.DepartmentID)+'|%' \n"
                + "Where D.DepartmentID=@DepartmentID And D1.DepartmentID=U.DepartmentID )\n And Exists(Select 1 From f_splitstr(@Users,',') F Where F.F1= A.UserID )  \n"
                + " And U.UserName Like '%'+@UserName+'%'  \n Order By A.FinanceCompanyDate,A.ID ", report.Text);
            Assert.Equal(DBNull.Value, report["EndDate"]);
            Assert.Equal(UserID, report["UserID"]);
            RecordedCommand evaluation = StandInDb.Commands[3];
            // An empty second argument leaves only the TaskID filter, so one parameter is sent.
            Assert.Contains(" AND A.TaskID=@TaskID  Order by A.ID ", evaluation.Text);
            Assert.Equal("7", evaluation.Parameters.Single().Value);
        }

        [Fact]
        public void OverridesAreReachedThroughTheBaseClass()
        {
            string[] tables = { "HR_Education", "HR_UserEvaluation", "HR_WorkExperience", "HR_TrainExperience", "HR_Certificate", "HR_FamilyInfo", "HR_Assessment" };
            foreach (string table in tables)
                StandInDb.Load(table, "ID,UserID", new object[] { 1L, 2001L }, new object[] { 2L, 2002L });
            StandInDb.Load("HR_Fire", "MaxID", new object[] { 41L });
            BusinessBase[] records = { new Education(), new Evaluation(), new Experience(), new TrainExperience(), new Certificate(), new FamilyInfo(), new Assessment() };

            // findAll is reached through a BusinessBase reference and answers the row count, 2 for
            // each queued table. It also fills Datatable.
            Assert.All(records, record => Assert.Equal(2, record.findAll()));
            Assert.All(records, record => Assert.Equal(2, record.Datatable.Rows.Count));
            // Each class sends a plain SELECT * on its own table, in the order of the array.
            Assert.Equal(tables.Select(t => "SELECT * FROM " + t + " WHERE 1=1"), StandInDb.Commands.Select(c => c.Text));
            // getMaxBusinessId answers the queued MaxID 41 as is, whereas Fire.add adds one to it.
            Assert.Equal(41L, ((BusinessBase)new Fire()).getMaxBusinessId());
            Assert.Equal(" SELECT ISNULL(MAX(fireId),0) AS MaxID FROM HR_Fire WITH(NOLOCK) ", StandInDb.Commands.Last().Text);
        }

        [Fact]
        public void LegalUnitSaveUpdatesOrInsertsTheUnitAndEachDetailRowByItsID()
        {
            UserDepartment settings = new UserDepartment();

            // The part before the first 'ζ' is the unit, and each later part is a detail row. ID=3
            // updates the unit, ID=0 inserts a detail and ID=12 updates one, all in a single
            // command.
            Assert.Equal(100, settings.SaveLegalUnitAndDetail("ID=3&CompanyID=9&UpperLimit=30000ζID=0&InsuranceID=1&CompanyProportion=16ζID=12&InsuranceID=2&CompanyProportion=8").Code);
            // Without an ID the unit is inserted. Its times are GetDate() rather than clock text,
            // so this statement needs no Stamped.
            Assert.Equal(100, settings.SaveLegalUnitAndDetail("CompanyID=9&UpperLimit=30000").Code);

            Assert.Equal("Update HR_LegalUnit_UpperLowerLimit Set [CompanyID]=N'9',[UpdateTime]=GetDate(),[UpdateUserId]=1001,[UpperLimit]=N'30000' Where 1=1 AND ID=3 \n"
                + "Insert Into HR_InsuranceDetail([CompanyProportion],[CreateDate],[CreateUserID],[InsuranceID],[UpdateDate],[UpdateUserID]) Values(N'16','now',1001,N'1','now',1001) \n"
                + "Update HR_InsuranceDetail Set [CompanyProportion]=N'8',[InsuranceID]=N'2',[UpdateDate]=GetDate(),[UpdateUserID]=1001 Where 1=1 AND ID=12 \n",
                Stamped(StandInDb.Commands[0].Text));
            Assert.Equal("Insert Into HR_LegalUnit_UpperLowerLimit([CompanyID],[CreateTime],[CreateUserId],[UpdateTime],[UpdateUserId],[UpperLimit]) Values(N'9',GetDate(),1001,GetDate(),1001,N'30000') \n",
                StandInDb.Commands[1].Text);
        }
    }
}
