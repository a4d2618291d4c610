/*
 * Exercises the shared data helpers through BankSet and FamilyInfo against StandInDb. These cover
 * the rights-filtered bank query, parameterised insert, update and delete with operation logging,
 * the conversion of "key=value&..." save strings into SQL, Hashtable-to-parameter conversion,
 * null-tolerant value conversions, and DataSource return codes. Each test calls the helper and
 * then checks the recorded command text or parameters.
 */
using System;
using System.Collections;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using HumanResourceLib.Salary;
using StandIn;
using Xunit;

namespace HumanResourceLib.Tests
{
    public class CoreTests : Page
    {
        [Fact]
        public void BankSetQueryReturnsTheBankListOfTheUsersDepartments()
        {
            // Two switch rows are set before the query. The query then joins department and
            // business rights for the current user, 1001.
            Params(new[] { "10402004", "1", "1" }, new[] { "10400520", "1", "0" });
            StandInDb.Load("HR_SalaryPayRelation", "UserID,UserName,BankCode,PersonMoney",
                new object[] { 2001L, "李四", "6222020200112233", 8650.50m });

            // The condition string is appended to the query text unchanged.
            DataTable rows = new BankSet().Query(" AND R.SYear=2026");

            Assert.Equal("李四", ((DataRow)Assert.Single(rows.Rows))["UserName"]);
            string sql = Sent("HR_SalaryPayRelation").Text;
            Assert.Contains("DR.UserID=1001", sql);
            Assert.Contains("System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=1001", sql);
            Assert.Contains("Order by D.OrderStr", sql);
            Assert.Contains("AND R.SYear=2026", sql);
        }

        [Fact]
        public void SubmitWritesInsertUpdateAndDeleteFromParametersAndConditions()
        {
            BankSet bank = new BankSet();

            // The positional arguments map in order to bankType, salaryId, partSymbol, rightLen
            // and snapType. The return value 1 means success.
            Assert.Equal(1, bank.add("2", "15", "-", "4", "1"));
            // The fifth argument, 7, becomes the literal ID in the WHERE clause. The other values
            // are sent as parameters.
            Assert.Equal(1, bank.update("16", "+", "6", "2", "7", "1"));

            RecordedCommand insert = Sent("INSERT INTO HR_BankSet");
            Assert.Equal("INSERT INTO HR_BankSet(bankType,salaryId,partSymbol,rightLen,snapType) VALUES(@bankType,@salaryId,@partSymbol,@rightLen,@snapType)", insert.Text);
            Assert.Equal("15", insert["salaryId"]);
            RecordedCommand update = Sent("UPDATE HR_BankSet");
            Assert.Equal("UPDATE HR_BankSet SET salaryId=@salaryId,partSymbol=@partSymbol,rightLen=@rightLen,snapType=@snapType,IsShowOtherBank=@IsShowOtherBank WHERE 1=1 AND ID=7", update.Text);
            Assert.Equal("+", update["partSymbol"]);
        }

        [Fact]
        public void SubmitDeletesByConditionAndLogsWhenTheLoggerTypeAsks()
        {
            // Deleting by ID 42 builds "WHERE 1=1 AND ID=42". The add that follows writes an
            // operation-log row naming HR_FamilyInfo and the page's user.
            Assert.Equal(1, new HumanResourceLib.HumanInfo.FamilyInfo().delete(42));
            Assert.Equal(1, new HumanResourceLib.HumanInfo.FamilyInfo().add("2001", "李小四", "子女", "8", "", "", "", "1001"));

            Assert.Equal("DELETE FROM HR_FamilyInfo WHERE 1=1 AND ID=42", Sent("DELETE FROM").Text);
            RecordedCommand log = Sent("System_OperationLog");
            Assert.Contains("HR_FamilyInfo", (string)log["Summary"]);
            Assert.Equal(UserID, log["UserID"]);
        }

        [Fact]
        public void SubmitAnswersMinusOneWhenTheDatabaseFails()
        {
            // When the HR_BankSet command fails, add returns -1 and no operation log is written.
            StandInDb.Fail("HR_BankSet");

            Assert.Equal(-1, new BankSet().add("2", "15", "-", "4", "1"));
            Assert.DoesNotContain(StandInDb.Commands, c => c.Text.Contains("System_OperationLog"));
        }

        [Fact]
        public void SaveStringBecomesAnInsertOrAnUpdateByItsID()
        {
            BankSet bank = new BankSet();

            // Without an ID, the string becomes an insert. Columns are sorted by name, values get
            // N'' quoting with quotes doubled, an empty value becomes NULL, and the new ID is read
            // back with SCOPE_IDENTITY.
            Assert.Equal(100, bank.Save("BankType=2&SalaryID=15&PartSymbol=O'K&RightLen=").Code);
            // With ID=7 it becomes an update of that ID, and GetDate() is written unquoted.
            Assert.Equal(100, bank.Save("ID=7&SalaryID=16&UpdateTime=GetDate()").Code);

            Assert.Equal("Declare @ID bigint \nInsert Into HR_BankSet([BankType],[PartSymbol],[RightLen],[SalaryID]) Values(N'2',N'O''K',NULL,N'15') \nSelect @ID=SCOPE_IDENTITY() \n",
                StandInDb.Commands[0].Text);
            // Carriage returns are stripped because the update text may contain "\r\n" line
            // breaks.
            Assert.Equal("Declare @ID bigint \nSelect @ID=7 \nUpdate HR_BankSet Set [SalaryID]=N'16',[UpdateTime]=GetDate() Where 1=1 AND ID=7 \n",
                StandInDb.Commands[1].Text.Replace("\r", ""));
        }

        [Fact]
        public void HashtablesBecomeParametersAndSql()
        {
            // Pairs are split on '&', and each pair is split at its first '=', so "Formula=A=B"
            // keeps "A=B" as the value.
            Hashtable ht = PublicFunction.Str2HashTable("UserID=5&Remark=&Formula=A=B");
            Assert.Equal("5", ht["UserID"]);
            Assert.Equal("", ht["Remark"]);
            Assert.Equal("A=B", ht["Formula"]);

            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // Parameter names come out sorted: @Formula, @Remark, @UserID. Hashtable2Pl sends an
            // empty value as DBNull, while Hashtable2PlNoTrans keeps "".
            Assert.Equal(new[] { "@Formula", "@Remark", "@UserID" }, pl.Parameters.ConvertAll(p => p.ParameterName));
            Assert.Equal(DBNull.Value, pl.Parameters[1].Value);
            Assert.Equal("", PublicFunction.Hashtable2PlNoTrans(ht).Parameters[1].Value);

            Hashtable row = new Hashtable { { "Money", 12.5m }, { "Day", new DateTime(2026, 12, 1) } };
            // A date is written quoted as "yyyy-MM-dd HH:mm:ss" without an N prefix, and a decimal
            // is written bare.
            Assert.Equal("Insert Into T([Day],[Money]) Values('2026-12-01 00:00:00',12.5) \n", PublicFunction.GetInsertSql1(row, "T"));
            Assert.Equal("Update T Set [Day]='2026-12-01 00:00:00',[Money]=12.5 Where 1=1 AND ID=3 \n", PublicFunction.GetUpdateSql(row, "T", 3));
            // Text that starts with '@' is still an N-quoted literal and is not read as a
            // parameter.
            Assert.Equal("Update T Set [Remark]=N'@张三 请审批' Where 1=1 AND ID=3 \n", PublicFunction.GetUpdateSql(new Hashtable { { "Remark", "@张三 请审批" } }, "T", 3));
        }

        [Fact]
        public void ConversionsTurnNullDBNullAndBadInputIntoDefaults()
        {
            // Null, DBNull, non-numeric text and the empty string all give 0, the date 1900-01-01,
            // or "" when a date format is given.
            foreach (object bad in new object[] { null, DBNull.Value, "abc", "" })
            {
                Assert.Equal(0, PublicFuction.CNullToInt(bad));
                Assert.Equal(0L, PublicFuction.CNullToInt64(bad));
                Assert.Equal(0m, PublicFuction.CNullToDec(bad));
                Assert.Equal(new DateTime(1900, 1, 1), PublicFuction.CNullToDate(bad));
                Assert.Equal("", PublicFuction.CNullToDate(bad, "yyyy-MM-dd"));
            }
            Assert.Equal("", PublicFuction.CNullToStr(DBNull.Value));
            // "12.9" is truncated to 12, not rounded.
            Assert.Equal(12, PublicFuction.CNullToInt("12.9"));
            Assert.Equal(-3.25m, PublicFuction.CStrToDec(" -3.25 "));
            Assert.Equal(9000000000L, PublicFuction.CStrToInt64("9000000000"));
            Assert.Equal(0, PublicFuction.CStrToInt(null));
            Assert.Equal(new DateTime(2026, 3, 1), PublicFuction.CStrToDate("2026-03-01"));
            Assert.Equal("2026-03-01", PublicFuction.CNullToDateString("2026-03-01 08:00"));
            Assert.Equal("", PublicFuction.CDateToEmpty(DateTime.MinValue.ToString()));
            Assert.Equal("O''K", PublicFuction.CStrToSqlStr("O'K"));
            // Blank items and non-numeric items are dropped, so "1, 2,O'K," becomes "1,2".
            Assert.Equal("1,2", PublicFuction.FormatIN("1, 2,O'K,"));
        }

        [Fact]
        public void AFailedCommandBecomesAReturnCodeBelowZero()
        {
            StandInDb.Fail("HR_Salary_Save");

            ReturnCode rc = DataSource.RunProc("HR_Salary_Save", new ParameterList());
            ReturnCode ok = DataSource.Execute("Delete HR_BankSet Where ID=1");

            // A failed procedure gives code -100 with the procedure name in the summary. A
            // successful Execute gives code 100.
            Assert.Equal(-100, rc.Code);
            Assert.Contains("HR_Salary_Save", rc.Summary);
            Assert.Equal(100, ok.Code);
            Assert.Equal(CommandType.StoredProcedure, StandInDb.Commands[0].Type);
        }

        [Fact]
        public void ProcedureResultsCarryTheirCodeAndSummary()
        {
            StandInDb.Load("HR_Salary_CheckSalaryWarning", "Code,Summary", new object[] { -5, "超出预警" });
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_Salary_CheckSalaryWarning", null, dt);

            // Data2Code copies the Code and Summary columns of the procedure's result table into
            // the return code.
            PublicFunction.Data2Code(dt, ref rc);

            Assert.Equal(-5, rc.Code);
            Assert.Equal("超出预警", rc.Summary);
        }
    }
}
