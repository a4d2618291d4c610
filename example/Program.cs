using System;
using System.Data;
using HumanResourceLib.Salary;
using StandIn;

namespace Example
{
    /// <summary>
    /// Does the web application's part: a session for a signed-in user, a few rows in the database
    /// stand-in, then the bank list page's query through BankSet.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            WebHost.SignIn(1001, "张三", "zhangsan", 10);
            StandInDb.Load("System_ParamValue", "ParamTypeID,ParamValueID,ParamValue",
                new object[] { "10402004", "1", "1" },
                new object[] { "10400520", "1", "0" });
            StandInDb.Load("HR_SalaryPayRelation", "DepartmentName,UserID,UserName,BankName,BankCode,PersonMoney",
                new object[] { "财务部", 2001L, "李四", "工商银行", "6222020200112233", 8650.50m },
                new object[] { "人事部", 2002L, "王五", "建设银行", "6227000011223344", 7200.00m });

            DataTable rows = new BankSet().Query(" AND R.SYear=2026 AND R.SMonth=11");

            Console.WriteLine("Bank list, " + rows.Rows.Count + " rows:");
            foreach (DataRow row in rows.Rows)
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
            Console.WriteLine("Statements that reached the database stand-in:");
            foreach (RecordedCommand command in StandInDb.Commands)
                Console.WriteLine("  " + command.ToString().Replace("\n", "\n    "));
        }
    }
}
