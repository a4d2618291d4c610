/*
 * Exercises the training layouts, lessons, teachers, assessments, apprises, class tree and user
 * training records and checks the SQL text and named parameters each call leaves in
 * StandInDb.Commands. Several assess classes first fill a temp table from comma lists and then
 * select from it; the tests pin whether the lists are paired by position or crossed, and how each
 * value is quoted. Rows loaded beforehand are what finds, existence checks and the class tree read
 * back. The signed-in user appears as 1001 in SQL and logs, and ManageDepartmentsID in the session
 * feeds the apprise list's department filter.
 */
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Hr.Training;
using HumanResourceLib.Training;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class TrainingTests : Page
    {
        /// <summary>
        /// Four classes as a tree: 1 and 3 are roots with FatherID 0, 2 sits under 1 and 4 under 2,
        /// on layers 1, 2 and 3; 3 comes last, so root order follows row order rather than ID.
        /// </summary>
        private static void LoadClasses()
        {
            StandInDb.Load("HR_TrainingClass", "ClassID,ClassName,FatherID,LayerID,Depict",
                new object[] { 1L, "管理类", 0L, 1L, null },
                new object[] { 2L, "领导力", 1L, 2L, null },
                new object[] { 4L, "团队建设", 2L, 3L, "班组长" },
                new object[] { 3L, "技术类", 0L, 1L, null });
        }

        [Fact]
        public void LayoutIsSavedWithItsPlanMonthAndListedWithinTheManagedDepartments()
        {
            // The session department list is set for the calls below; the layout query itself
            // filters through System_UserDepartmentRight for user 1001.
            HttpContext.Current.Session["ManageDepartmentsID"] = "10,11";
            StandInDb.Load("HR_TrainingLayout", "LayoutID,LayoutName", new object[] { 7L, "春季安全培训" });

            // PlanMonth is year * 100 + month, so "2026" and "3" give 202603, and an empty
            // department is stored as "0"; add returns 1.
            Assert.Equal(1, new TrainingLayoutSet().add("春季安全培训", "2026", "3", "5", "安全生产", "", ""));
            // Month "11" gives 202611, department "20" is kept, and the last argument "7" is the
            // LayoutID in the WHERE; add and update each write one operation log line.
            Assert.Equal(1, new TrainingLayoutSet().update("春季安全培训", "2026", "11", "5", "安全生产", "", "20", "7"));
            DataTable rows = new TrainingLayoutSet().Query(" AND A.LayoutYear=2026");

            RecordedCommand insert = Sent("INSERT INTO HR_TrainingLayout");
            Assert.Equal(202603, insert["PlanMonth"]);
            Assert.Equal("0", insert["DepartmentID"]);
            Assert.Equal(UserID, insert["CreateUserID"]);
            RecordedCommand update = Sent("UPDATE HR_TrainingLayout");
            Assert.EndsWith("WHERE 1=1 AND LayoutID=7", update.Text);
            Assert.Equal(202611, update["PlanMonth"]);
            Assert.Equal("20", update["DepartmentID"]);
            Assert.Equal(2, StandInDb.Commands.Count(c => c.Text.Contains("System_OperationLog")));
            Assert.Equal("春季安全培训", rows.Rows[0]["LayoutName"]);
            string sql = Sent("Select A.*,D.DepartmentName").Text;
            Assert.Contains("Select DepartmentID From System_UserDepartmentRight Where UserID=1001", sql);
            // Layouts are listed newest first by the same year * 100 + month key.
            Assert.Contains("AND A.LayoutYear=2026 Order By  (A.LayoutYear*100+A.LayoutMonth) Desc", sql);
        }

        [Fact]
        public void LessonIsSavedWithItsScoresAndBoundToItsTeacher()
        {
            // A row with a TeacherID is what makes IsExistFinish return true.
            StandInDb.Load("HR_TrainingInfo_Lesson", "TeacherID", new object[] { 2001L });

            // Score and flag strings are stored as integers: IsMust 1, LessonScore 90 and
            // DepartmentID 10, while ExamScore and LectureScore come out as 0.
            Assert.Equal(1, new TrainingLessonSet().add("L01", "安全生产", "3", "1", "90", "10", "", "x", "2001", "李老师", "8", "1", "", "", "10", ""));
            // InsertLseeon writes one insert per lesson ID in list order, each ending in a space
            // and a newline; DelLseeon removes the listed link IDs in one IN clause limited to the
            // teacher.
            new TrainingLessonSet().InsertLseeon("3,5", 2001);
            new TrainingLessonSet().DelLseeon("7,8", 2001);

            RecordedCommand insert = Sent("INSERT INTO HR_TrainingLesson");
            Assert.Equal(1, insert["IsMust"]);
            Assert.Equal(90, insert["LessonScore"]);
            Assert.Equal(0, insert["ExamScore"]);
            Assert.Equal(0, insert["LectureScore"]);
            Assert.Equal(10, insert["DepartmentID"]);
            Assert.Equal("insert into HR_Training_TeacherLesson(LessonID,TeacherID,CreateUserID,CreateTime) values (3,2001,1001,getdate()) \n"
                + "insert into HR_Training_TeacherLesson(LessonID,TeacherID,CreateUserID,CreateTime) values (5,2001,1001,getdate()) \n",
                Sent("insert into HR_Training_TeacherLesson").Text);
            Assert.Equal("Delete from HR_Training_TeacherLesson where ID in (7,8) and TeacherID=2001 \n", Sent("Delete from").Text);
            Assert.True(new TrainingLessonSet().IsExistFinish("2001"));
        }

        [Fact]
        public void TeacherIsSavedWithPhotoAndTopTimeAndItsEditIsLogged()
        {
            // IsTop 1 adds TopTime to the insert, script markup is removed from Remark, and
            // PhotoFileID 55 is written onto the user's files that still have FileID 0 or less,
            // all inside one transaction.
            Hashtable teacher = new Hashtable { { "TeacherName", "李老师" }, { "IsTop", "1" }, { "PhotoFileID", "55" }, { "Remark", "<script>alert(1)</script>资深" } };

            Assert.Equal(100, new TrainingTeacherSet().Add(teacher).Code);
            // On edit IsTop 0 sets TopTime to null, single quotes are doubled, pending files get
            // FileID 0, and the log summary names the teacher and ID 9.
            Assert.Equal(100, new TrainingTeacherSet().Edit(new Hashtable { { "TeacherName", "李老师" }, { "IsTop", "0" }, { "Title", "O'K" } }, "9").Code);

            string add = StandInDb.Commands[0].Text;
            Assert.StartsWith("Begin Transaction \nINSERT INTO Hr_TrainingTeacher(\n", add);
            Assert.Contains("[TopTime]\n)Values(\n", add);
            Assert.Contains("'资深'", add);
            Assert.DoesNotContain("script", add);
            Assert.EndsWith(")\nUpdate System_File Set FileID=55 Where CreateUserID=1001 And FileID<=0 \n Commit Transaction", add);
            string edit = StandInDb.Commands[1].Text;
            Assert.Contains("[Title]='O''K',", edit);
            Assert.Contains("\n [TopTime]=null \n Where TeacherID=9 \nUpdate System_File Set FileID=0 Where CreateUserID=1001", edit);
            Assert.Equal("修改讲师为:李老师,讲师编号:9", Sent("System_OperationLog")["Summary"]);
        }

        [Fact]
        public void TeacherAssessListsEachLessonWithItsTeacher()
        {
            // The loaded row answers the select that runs after the temp table is filled.
            StandInDb.Load("HR_TrainingLesson", "AppriseID,LessonID,LessonName,TeacherID", new object[] { 12L, "3", "安全生产", 7L });

            // Lessons and teachers are paired by position, so "3,4" with "7,8" gives (3,7) and
            // (4,8); lesson IDs are quoted, teacher IDs are not, and the temp table is dropped at
            // the end.
            DataTable rows = new TrainingTeacherAssessSet().selectTempAssess("12", "3,4", "7,8");
            Assert.Equal(1, new TrainingTeacherAssessSet().delete("12"));

            Assert.Equal("安全生产", rows.Rows[0]["LessonName"]);
            string sql = StandInDb.Commands[0].Text;
            Assert.Contains("insert into #Hr_TrainingTeacherAssess values(12,'3',7) \ninsert into #Hr_TrainingTeacherAssess values(12,'4',8) \n", sql);
            Assert.EndsWith(" drop table #Hr_TrainingTeacherAssess \n", sql);
            Assert.Equal("DELETE FROM HR_TrainingTeacherAssess WHERE 1=1 AND AppriseID=12", Sent("DELETE").Text);
        }

        [Fact]
        public void TeacherAssessKeepsLessonCodesAsWritten()
        {
            // Because lesson values are quoted, leading zeros and letters survive, so 007 stays
            // 007.
            new TrainingTeacherAssessSet().selectTempAssess("12", "007,A1", "7,8");

            Assert.Contains("values(12,'007',7) \ninsert into #Hr_TrainingTeacherAssess values(12,'A1',8) \n", StandInDb.Commands[0].Text);
        }

        [Fact]
        public void UserAssessAntiListsEachUserUnderTheChargeUser()
        {
            // Each listed user gets one row under the single charge user: 1001 with 2001, then
            // 1001 with 2002.
            DataTable rows = new TrainingUserAssessAntiSet().selectTempAssess("12", "1001", "2001,2002");
            // AssessScore stays the string "85".
            Assert.Equal(1, new TrainingUserAssessAntiSet().add("12", "2001", "1001", "85", "1001", "2026-03-02", ""));

            Assert.NotNull(rows);
            Assert.Contains("values(12,1001,2001) \ninsert into #Hr_TrainingUserAssessAnti values(12,1001,2002) \n", StandInDb.Commands[0].Text);
            Assert.Equal("85", Sent("INSERT INTO HR_TrainingUserAssessAnti")["AssessScore"]);
        }

        [Fact]
        public void UserAssessListsEveryLessonForEveryUserAndSavesWithoutLog()
        {
            // Lessons are crossed with users, lesson in the outer loop: two by two gives four
            // rows, 3 with 2001 and 2002, then 4 with both.
            new TrainingUserAssessSet().selectTempAssess("12", "3,4", "2001,2002");
            // The last argument "5" is the row ID in the WHERE, and this update writes no
            // operation log.
            Assert.Equal(1, new TrainingUserAssessSet().update("12", "2001", "3", "全勤", "90", "10", "80", "1001", "2026-03-02", "", "5"));

            Assert.Contains("values(12,'3',2001) \ninsert into #Hr_TrainingUserAssess values(12,'3',2002) \n"
                + "insert into #Hr_TrainingUserAssess values(12,'4',2001) \ninsert into #Hr_TrainingUserAssess values(12,'4',2002) \n", StandInDb.Commands[0].Text);
            Assert.EndsWith("WHERE 1=1 AND ID=5", Sent("UPDATE Hr_TrainingUserAssess").Text);
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains("System_OperationLog"));
        }

        [Fact]
        public void UserAssessKeepsLessonCodesAsWritten()
        {
            new TrainingUserAssessSet().selectTempAssess("12", "007,A1", "2001");

            Assert.Contains("values(12,'007',2001) \ninsert into #Hr_TrainingUserAssess values(12,'A1',2001) \n", StandInDb.Commands[0].Text);
        }

        [Fact]
        public void DepartmentAssessListsEveryLessonForEveryDepartment()
        {
            // Department IDs arrive already quoted and are split on commas as they are; every
            // value, the apprise ID included, goes in quoted, and two lessons by two departments
            // give four rows.
            new TrainingDepartmentAssessSet().selectTempAssess("12", "3,4", "'20','21'");
            // The row ID "6" goes into the WHERE quoted.
            Assert.Equal(1, new TrainingDepartmentAssessSet().update("12", "20", "3", "全勤", "88", "1001", "2026-03-02", "", "6"));

            Assert.Contains("values('12','3','20') \ninsert into #Hr_TrainingDepartmentAssess values('12','3','21') \n"
                + "insert into #Hr_TrainingDepartmentAssess values('12','4','20') \ninsert into #Hr_TrainingDepartmentAssess values('12','4','21') \n", StandInDb.Commands[0].Text);
            Assert.EndsWith("WHERE 1=1 AND ID='6'", Sent("UPDATE Hr_TrainingDepartmentAssess").Text);
        }

        [Fact]
        public void DepartmentAssessAntiListsEachDepartmentUnderTheChargeDepartment()
        {
            // One row per listed department under charge department 10; delete returns 1 and
            // matches AppriseID as a quoted string.
            new TrainingDepartmentAssessAntiSet().selectTempAssess("12", "10", "'20','21'");
            Assert.Equal(1, new TrainingDepartmentAssessAntiSet().delete("12"));

            Assert.Contains("values('12','10','20') \ninsert into #Hr_TrainingDepartmentAssessAnti values('12','10','21') \n", StandInDb.Commands[0].Text);
            Assert.Equal("DELETE FROM HR_TrainingDepartmentAssessAnti WHERE 1=1 AND AppriseID='12'", Sent("DELETE").Text);
        }

        [Fact]
        public void AppriseAssessIsFoundBySavedAndTold()
        {
            // The loaded row is what findAppriseAssess puts in Datatable and what makes IsAssess
            // true.
            StandInDb.Load("Hr_TrainingAppriseAssess", "AppriseID,Overview,ChargeUserName", new object[] { "12", "效果良好", "张三" });
            TrainingAppriseAssessSet assess = new TrainingAppriseAssessSet();

            // findAppriseAssess returns 100, keeps the rows on the instance, and filters by the
            // apprise ID quoted.
            Assert.Equal(100, assess.findAppriseAssess("12").Code);
            Assert.True(new TrainingAppriseAssessSet().IsAssess("12"));
            // An empty end date leaves the EndDate parameter out of the insert instead of sending
            // an empty value.
            Assert.Equal(1, new TrainingAppriseAssessSet().add("12", "2026-03-01", "", "2001", "李四", "3", "安全生产", "一楼", "1001", "1001", "2026-03-02", "效果良好", "2026-03-02", ""));

            Assert.Equal("张三", assess.Datatable.Rows[0]["ChargeUserName"]);
            Assert.EndsWith(" Where A.AppriseID='12'", StandInDb.Commands[0].Text);
            RecordedCommand insert = Sent("INSERT INTO HR_TrainingAppriseAssess");
            Assert.Equal("2026-03-01", insert["BeginDate"]);
            Assert.DoesNotContain(insert.Parameters, p => p.Key == "EndDate");
        }

        [Fact]
        public void AppriseKeepsDepartmentOrUserAttendeesAndIsListedWithinTheManagedDepartments()
        {
            HttpContext.Current.Session["ManageDepartmentsID"] = "10,11";
            // getMaxBusinessId returns MaxID 41 as an int.
            StandInDb.Load("Hr_TrainingApprise", "MaxID", new object[] { 41L });

            // add passes "1" as the fifth argument and update passes "0", and the parameters
            // differ to match: the insert keeps attend department 20 and charge department 10 with
            // no user IDs, while the update keeps AttendUserID 2001 with a null attend department.
            Assert.Equal(1, new TrainingAppriseSet().add("安全培训评估", "7", "", "", "1", "2001", "李四", "20", "财务部", "3", "安全生产", "9", "李老师", "1", "2026-03-01", "", "一楼", "1001", "10", "1001", "2026-03-02", ""));
            // UpdateDate is the date string passed in, and the apprise ID "12" closes the WHERE
            // quoted.
            Assert.Equal(1, new TrainingAppriseSet().update("安全培训评估", "7", "", "", "0", "2001", "李四", "20", "财务部", "3", "安全生产", "9", "李老师", "1", "", "", "一楼", "1001", "10", "1001", "2026-03-02", "", "12"));
            // findA limits the list to the session's managed departments, matching either the
            // layout's department or the charge department.
            new TrainingAppriseSet().findA("1001");

            RecordedCommand insert = Sent("INSERT INTO Hr_TrainingApprise");
            Assert.Equal("20", insert["AttendDepartmentID"]);
            Assert.Equal("10", insert["ChargeDepartmentID"]);
            Assert.DoesNotContain(insert.Parameters, p => p.Key == "AttendUserID" || p.Key == "ChargeUserID" || p.Key == "EndDate");
            RecordedCommand update = Sent("UPDATE Hr_TrainingApprise");
            Assert.Equal("2001", update["AttendUserID"]);
            Assert.Null(update["AttendDepartmentID"]);
            Assert.Equal("2026-03-02", update["UpdateDate"]);
            Assert.EndsWith("WHERE 1=1 AND AppriseID='12'", update.Text);
            Assert.Contains("And (B.DepartmentID in (10,11) OR A.ChargeDepartmentID IN(10,11) )", Sent("Order by A.UpdateDate").Text);
            Assert.Equal(41, new TrainingAppriseSet().getMaxBusinessId());
        }

        [Fact]
        public void AppriseIsFoundUnderItsAlias()
        {
            // The apprise table is aliased A and joined to Hr_TrainingLayout as B.
            new TrainingAppriseSet().findApprise("12");

            Assert.Contains(" from Hr_TrainingApprise A WITH(NOLOCK) \n Left join Hr_TrainingLayout B", StandInDb.Commands[0].Text);
        }

        [Fact]
        public void ClassIsAddedOneLayerBelowItsFatherAndDeletedWithItsSubclasses()
        {
            // The father's LayerID is read first, and the new class is stored one layer below it,
            // 2 + 1 = 3, with FatherID 2.
            StandInDb.Load("HR_TrainingClass", "LayerID", new object[] { 2 });

            Assert.Equal(1, new TrainingClassSet().add("团队建设", "班组长", "2", "3"));
            // delete returns 100 and starts the temp-table walk from class ID 4, so its subclasses
            // are removed with it.
            Assert.Equal(100, new TrainingClassSet().delete(4));

            Assert.EndsWith("WHERE ClassID = '2'", StandInDb.Commands[0].Text);
            RecordedCommand insert = Sent("INSERT INTO HR_TrainingClass");
            Assert.Equal("3", insert["LayerID"]);
            Assert.Equal("2", insert["FatherID"]);
            Assert.Contains("set @inID=4 \n", Sent("CREATE TABLE  #temp1").Text);
        }

        [Fact]
        public void ClassTreeIsBuiltFromTheRowsAndListedUnderItsParents()
        {
            LoadClasses();
            DropDownList list = new DropDownList();

            // The tree loads every class ordered by OrderStr and links each to its father; class 3
            // is a root, so it has no parent, and it has no children.
            TrainingClassTree tree = new TrainingClassTree();
            // DepSelect indents two dashes per layer below 1, so layers 1, 2 and 3 show none, two
            // and four dashes; it adds the placeholder item last and selects the given ID.
            new TrainingClass().DepSelect(list, "4");

            Assert.Equal(new[] { "管理类", "技术类" }, tree.Root.Childs.Select(c => c.ClassName));
            Assert.Equal("领导力", tree.findParentById("4").ClassName);
            Assert.Equal("班组长", tree.findById("4").Depict);
            Assert.Null(tree.findParentById("3"));
            Assert.False(tree.findById("3").hasChild);
            Assert.Equal(" SELECT * FROM HR_TrainingClass ORDER BY OrderStr", StandInDb.Commands[0].Text);
            Assert.Equal(new[] { "管理类", "--领导力", "----团队建设", "技术类", "---请选择---" }, list.Items.Cast<ListItem>().Select(i => i.Text));
            Assert.Equal("4", list.SelectedValue);
        }

        [Fact]
        public void UserTrainingIsSavedForTheSignedInUserAndListedWithItsKind()
        {
            StandInDb.Load("HR_UserTraining", "UserID,TrainingCompany,KindName", new object[] { 2001L, "培训公司", "外训" });

            // The second argument is null; the insert records updateUserID as the string "1001"
            // and kind from the last argument.
            Assert.Equal(1, new UserTraining().add("2001", null, "财务部", "3", "2026-03-01", "培训公司", "1", "安全", "合格", "1", "", "", "", "2026-03-01", "2026-03-02", "2"));
            // delete returns 1, and the operation log summary names the table.
            Assert.Equal(1, new UserTraining().delete("5"));
            // findByUserID quotes the user ID and returns the kind name with the rows.
            DataTable rows = new UserTraining().findByUserID("2001");

            RecordedCommand insert = Sent("INSERT INTO HR_UserTraining");
            Assert.StartsWith("INSERT INTO HR_UserTraining(userID,departmentName,postID,trainingDate,", insert.Text);
            Assert.Equal("1001", insert["updateUserID"]);
            Assert.Equal("2", insert["kind"]);
            Assert.Contains("HR_UserTraining", (string)Sent("System_OperationLog")["Summary"]);
            Assert.Equal("外训", rows.Rows[0]["KindName"]);
            Assert.EndsWith("where UserID= '2001'", StandInDb.Commands.Last().Text);
        }
    }
}
