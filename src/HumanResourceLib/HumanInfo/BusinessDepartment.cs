/*
 * Keeps the list of departments marked as HR statistics stores in HR_BusinessDepartment, and reads
 * related per-department staffing data: fixed persons, scheduling persons and GM establishment
 * levels. The string-condition queries build a fixed SELECT that ends in "where 1=1", append the
 * caller's fragment, sort by the department's OrderStr and fill a new DataTable through
 * COSystemLib.DataSource.Query. Query, QueryfixedPersons(string) and QuerySchedulePersons(string)
 * inner-join System_UserDepartmentRight on the current user's ID, so they return only departments
 * that user has a right row for. The Hashtable overloads add @UserID to the caller's table and run
 * a stored procedure instead. Add and Del write to HR_BusinessDepartment.
 */
using System.Text;
using System.Data;
using System.Collections;
using System.Web;
using COSystemLib.Base;
using Newtonsoft.Json;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 名  称：人事数据－店部信息表　
    /// 描  述: 定制对系统基础部门表的操作方法，如增加、修改等
    /// </summary>
    public class BusinessDepartment : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Passes the table name HR_BusinessDepartment to the BusinessBase constructor.
        /// </summary>
        public BusinessDepartment()
            : base("HR_BusinessDepartment")
        {
        }
        /// <summary>
        /// 查询基础部门信息
        /// </summary>
        /// <param name="Condition">查询指令如: and and BusinessDepartment.name='"+txtName.Text+"' for update;</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // Condition is appended after "where 1=1" and before the ORDER BY, so it must begin
            // with " and ..." and must not carry its own ORDER BY.
            StringBuilder Sql = new StringBuilder();
            // The inner join on the current user's rights drops any stored department the user has
            // no System_UserDepartmentRight row for. The left joins keep rows whose department or
            // user record is missing, with null names.
            Sql.Append(" Select A.*,U.UserName,\n"
                + " D.DepartmentName,D.AncestorName \n"
                + " From HR_BusinessDepartment A WITH(NOLOCK) \n"
                + " Left Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \n"
                + " Left Join System_Users U WITH(NOLOCK)  ON A.UserID=U.UserID \n"
                + " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID
                + " And A.DepartmentID=DR.DepartmentID  where 1=1 \n");

            // A null Condition adds no filter, so every department the user has rights to is
            // returned.
            if (Condition != null)
                Sql.Append(Condition);

            // When a row has no matching System_Department record, OrderStr is null, and SQL
            // Server sorts such rows first in ascending order.
            Sql.Append(" Order By D.OrderStr ");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }

        /// <summary>
        /// 设置指定部门为人事有效统计门店
        /// </summary>
        /// <returns></returns>
        public ReturnCode Add(string DepartmentID)
        {
            // The DepartmentID string goes through PublicFuction.FormatIN into IN(...), so it can
            // name several departments. The table variable holds only IDs that exist in
            // System_Department and are not yet in HR_BusinessDepartment. For example, with 5,6,7
            // where 6 is already set and 7 has no department record, only 5 is inserted and the
            // count is 1.
            string Sql = "Declare @Table Table(DepartmentID bigint) \n"
                + "Insert Into @Table(DepartmentID)\n"
                + "Select D.DepartmentID From System_Department D WITH(NOLOCK) "
                + "Where D.DepartmentID IN(" + PublicFuction.FormatIN(DepartmentID) + ") \n"
                + "And Not Exists(Select 1 From HR_BusinessDepartment W WITH(NOLOCK) "
                + "Where W.DepartmentID=D.DepartmentID ) \n"
                + "Insert Into HR_BusinessDepartment(DepartmentID,UserID) \n"
                + "Select DepartmentID," + COSystemLib.Ado.SystemUsers.UserID + " From @Table \n"
                + "Select Count(*) C From @Table ";

            DataTable dt=new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dt);
            
            ReturnCode result = new ReturnCode();
            // Success depends on whether a result row came back, not on the count. A count of 0
            // still gives Code 100 with the summary 成功设置0个部门.
            if (dt.Rows.Count > 0)
            {
                result.Code = 100;
                result.Summary = "成功设置" + dt.Rows[0][0].ToString() + "个部门";
            }
            else
                result.Code = -100;
            return result;
        }

        /// <summary>
        /// 删除指定ID的门店信息
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Del(string ID)
        {
            string Sql = "Delete HR_BusinessDepartmentList Where DepartmentID IN(Select DepartmentID From HR_BusinessDepartment Where ID IN(" + PublicFuction.FormatIN(ID) + ")) ";
            Sql = Sql + "Delete HR_BusinessDepartment Where ID IN(" + PublicFuction.FormatIN(ID) + ") ";
            // Both deletes go out as one batch, and the ReturnCode from Execute is passed back
            // unchanged.
            return COSystemLib.DataSource.Execute(Sql.ToString(), null);
        }
        /// <summary>
        /// 查询门店固定人员信息
        /// </summary>
        /// <param name="Condition">查询指令如: and and db.fixedPersons='"+txtName.Text+"' for update;</param>
        /// <returns></returns>
        public DataTable QueryfixedPersons(string Condition)
        {
            StringBuilder Sql = new StringBuilder();
            // The creator name comes from createUserid. The same rights join as in Query limits
            // rows to the current user's departments.
            Sql.Append("select U.userName,D.departmentname,D.Ancestorname,A.* from system_department_fixedpersons A\r\n" +
            "            left join system_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \r\n" +
            "            Left Join System_Users U WITH(NOLOCK)  ON A.createUserid=U.UserID\r\n" +
            "            Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID
                + " And A.DepartmentID=DR.DepartmentID \r\n" +
            "            where 1=1 ");

            if (Condition != null)
                Sql.Append(Condition);

            Sql.Append(" Order By D.OrderStr ");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询门店排班人员
        /// </summary>
        /// <param name="Condition">查询指令如: and and SchedulingPersons.name='"+txtName.Text+"' for update;</param>
        /// <returns></returns>
        public DataTable QuerySchedulePersons(string Condition)
        {
            StringBuilder Sql = new StringBuilder();
            // Same shape as QueryfixedPersons(string), reading system_department_SchedulePersons
            // instead.
            Sql.Append("select U.userName,D.departmentname,D.Ancestorname,A.* from system_department_SchedulePersons A\r\n" +
            "            left join system_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \r\n" +
            "            Left Join System_Users U WITH(NOLOCK)  ON A.createUserid=U.UserID\r\n" +
            "            Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID
                + " And A.DepartmentID=DR.DepartmentID \r\n" +
            "            where 1=1 ");
            if (Condition != null)
                Sql.Append(Condition);

            Sql.Append(" Order By D.OrderStr ");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询门店固定人员
        /// </summary>
        /// <param name="ht">查询条件</param>
        public DataTable QueryfixedPersons(Hashtable ht)
        {
            // Hashtable.Add throws if the caller's table already holds "@UserID". The caller's
            // Hashtable is changed in place, so passing the same instance to a second call throws.
            ht.Add("@UserID",COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dtRet = new DataTable();
            // All filtering comes from the parameters built out of ht, including the added
            // @UserID.
            COSystemLib.DataSource.RunProc("HR_DepartmentFixedPersons_Query", pl, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询门店排班人员
        /// </summary>
        /// <param name="ht">查询条件</param>
        public DataTable QuerySchedulePersons(Hashtable ht)
        {
            // Same rule as in QueryfixedPersons(Hashtable): the key is added to the caller's table
            // and a duplicate key throws.
            ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.RunProc("HR_DepartmentSchedulePersons_Query", pl, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询某一年的固定人员
        /// </summary>
        /// <param name="DepartmentID">门店ID</param>
        /// <param name="Year">年份</param>
        public DataTable QueryfixedPersonsByDepartmentID(string DepartmentID, string Year)
        {
            StringBuilder Sql = new StringBuilder();
            // Unlike the Condition overload, this has no rights join, so it returns the
            // department's rows whatever the user's rights. Both inputs are converted to numbers
            // first, so only numeric text reaches the SQL.
            Sql.Append("select U.userName,D.departmentname,D.Ancestorname,A.* from system_department_fixedpersons A\r\n" +
            "            left join system_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \r\n" +
            "            Left Join System_Users U WITH(NOLOCK)  ON A.createUserid=U.UserID\r\n" +
            "            where 1=1 and A.DepartmentID= " + PublicFuction.CNullToInt64(DepartmentID) + " and Year=" + PublicFuction.CNullToInt(Year));

            Sql.Append(" Order By D.OrderStr ");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询某门店固定人员定编数
        /// </summary>
        /// <param name="DepartmentID">门店ID</param>
        public DataTable QueryfixedPersonsNumberByDepartmentID(string DepartmentID)
        {
            StringBuilder Sql = new StringBuilder();
            // Returns only the FixedPersons column of the given System_Department row, with no
            // ordering.
            Sql.Append("select FixedPersons from system_Department A WITH(NOLOCK)\r\n" +
            "            where 1=1 and A.DepartmentID= " + PublicFuction.CNullToInt64(DepartmentID) + " ");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询门店建制hashtable gm
        /// </summary>
        public DataTable QueryDepartmentHistoryGM(Hashtable ht)
        {
            // Adds @UserID to the caller's Hashtable, so a table that already has that key throws
            // here.
            ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.RunProc("HR_DepartmentHistory_QueryGM", pl, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询门店建制 gm
        /// </summary>
        public DataTable QueryDepartmentHistoryGM(string Condition)
        {
            StringBuilder Sql = new StringBuilder();
            // Unlike Query, this has no rights join, so only the caller's Condition limits which
            // departments appear.
            Sql.Append("select D.departmentname,D.Ancestorname,A.* from System_Department_LevelForGM A\r\n" +
            "            left join system_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \r\n" +
            "            where 1=1 ");

            if (Condition != null)
                Sql.Append(Condition);

            Sql.Append(" Order By D.OrderStr ");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
    }
}
