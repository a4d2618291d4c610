/*
 * Reads and writes employee contract rows in HR_Contract. It builds SQL text and runs it through
 * the inherited DataSource, Parameters and submit members of BusinessBase. The list queries join
 * each contract to System_users, System_Department and several system_paramValue lookups so rows
 * carry display names. Most of them keep only departments that the current operator
 * (SystemUsers.UserID) holds a System_UserDepartmentRight row for. Add, delete and Save end their
 * SQL batch by running the procedure HR_Contract_CheckError for the affected employee, while @add,
 * update and the three-argument Balk fill the instance's Parameters before calling submit. Many
 * query methods append a caller's condition string right after "Where 1=1", so that string has to
 * begin with AND.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace HumanResourceLib.HumanInfo
{	
	/// <remarks>
	/// <item>功能:逻辑层－员工合同信息类。</item>  
	/// </remarks>
	public class Contract : BusinessBase
	{
		///  <summary>
		/// 构造函数
		///  </summary>
		public Contract() : base("HR_Contract")
		{

		}
		
		#region 方法
		/// <summary >
		/// 员工信息
		/// </summary>
		/// <param name="contractId">contractId</param>
		/// <returns>查询返回记录数</returns>
		public int findbyContractId(string contractId)
		{
			// TableName is the value passed to the base constructor, so this reads HR_Contract;
			// with a null or empty contractId no WHERE is added and the query covers every
			// contract.
			string sqlQuery = " SELECT * FROM " + TableName ;
			if(contractId!=null && !contractId.Equals(""))
			{
				// The id is put through PublicFuction.CStrToSqlStr and embedded as a quoted string
				// literal rather than passed as a parameter.
				sqlQuery += " WHERE contractId = '" + PublicFuction.CStrToSqlStr(contractId) + "'";
			}

			// Only the int produced by the base submit call is returned; the rows themselves are
			// not handed back by this method.
			return submit(sqlQuery, OperatorType.Query );
		}

        /// <summary>
        /// Lists contracts, optionally for one employee, with formatted dates, lookup names and a
        /// computed IsValid. The CASE takes its first true branch: IsDifficulty 3 gives 解除; a
        /// joined HR_ChangeDetail row gives 解除; otherwise EndDate is compared with the server
        /// clock. For example, a contract running 2020-01-01 to 2023-12-31 with a TypeID 4
        /// ForceDate of 2022-06-01 shows 解除 even before 2023-12-31. A NULL EndDate with no earlier
        /// match leaves IsValid NULL.
        /// </summary>
        public DataTable find(string userId)
        {
            // The change-detail join matches only when ForceDate falls strictly after SignDate and
            // BeginDate and before EndDate. Several such rows would repeat the contract with
            // identical values, which DISTINCT collapses to one row. CONVERT style 120 cut to
            // VARCHAR(10) keeps only yyyy-mm-dd, so 2023-07-15 08:30 becomes 2023-07-15.
            string sqlQuery = " SELECT DISTINCT A.*,CONVERT(VARCHAR(10),A.SignDate,120) AS SignDateTime, \n" +
								"CONVERT(VARCHAR(10),A.BeginDate,120) AS BeginDateTime,CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n" +
								"B.UserName AS UserName,B.IsDifficulty,C.paramValueName as StatusName,\n"+
								"d.paramValueName as ContractTypeName, \n" +
								"  Case When (B.IsDifficulty IN (3)) THEN '解除' \n" +
								" When (BB.ID Is Not Null) Then '解除' \n" +
								" WHEN EndDate >= getDate() THEN '有效' \n"+
								"WHEN EndDate < getDate() THEN '无效' \n" +
								"END AS IsValid " +
                                "FROM HR_Contract A WITH(NOLOCK) \n" +
                                " Left Join HR_ChangeDetail BB WITH(NOLOCK) On A.UserID=BB.UserID And BB.TypeID=4 \n" +	
								" And A.SignDate<BB.ForceDate And A.EndDate>BB.ForceDate And A.BeginDate<BB.ForceDate \n" +			
								"LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
								"left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
								"left join system_paramValue d WITH(NOLOCK) on a.ContractType = d.paramValue and d.paramTypeId=10405011 \n";
            // Pl stays null when no userId is given, so the query runs without parameters and
            // returns every contract.
            ParameterList Pl = null;
            if (userId != null && !userId.Equals(""))
            {
                // The SQL above has no WHERE yet, so the filter starts one here and binds the id
                // as a parameter.
                sqlQuery += " WHERE A.userId = @userId";
                Pl = new ParameterList();
                Pl.addParameter("@userId", userId);
            }

            DataTable dt = new DataTable();
            // The rows are filled into dt by DataSource.Query; the call's ReturnCode is not
            // examined.
            DataSource.Query(sqlQuery, Pl, dt);
            return dt;
        }

        /// <summary>
        /// 验证合同是否正确
        /// </summary>
        /// <param name="Ht"></param>
        public ReturnCode CheckContract(Hashtable Ht)
        {
            // When the caller has not supplied @UserID, the current operator's id is used for that
            // procedure parameter.
            if(Ht["@UserID"] == null)
            Ht.Add("@UserID", SystemUsers.UserID);
            // Each hashtable entry becomes a procedure parameter, so keys must match the
            // procedure's parameter names, including the @ prefix.
            ParameterList PL = PublicFunction.Hashtable2Pl(Ht);
            DataTable Dt = new DataTable();
            // The procedure's result rows land in Dt while its outcome is returned as a
            // ReturnCode.
            ReturnCode Code = DataSource.RunProc("HR_Contract_CheckError", PL, Dt);
            // Code is passed by reference, so Data2Code can overwrite it from the rows the
            // procedure returned before it goes back to the caller.
            PublicFunction.Data2Code(Dt, ref Code);
            return Code;
        }

        /// <summary>
        /// 查询合同权限视图(HR_Contact_View)
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryContractView(string Condition)
        {
            // Reads HR_Contract_View instead of the base table and adds status, sign status and
            // contract type names. "Where 1=1" lets the optional Condition be appended as AND
            // clauses without checking whether a WHERE already exists.
            string Sql = " SELECT A.*,\n" +
                                "B.UserName AS UserName,\n" +
                                " C.paramValueName as StatusName,\n" +
                                " P.paramValueName as SignStatusName,\n" +
                                " d.paramValueName as ContractTypeName \n" +
                                "  FROM HR_Contract_View A WITH(NOLOCK) \n" +
                                "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                                "left join system_paramValue d WITH(NOLOCK) on a.ContractType = d.paramValue and d.paramTypeId=10405011 \n" +
                                "left join system_paramValue P WITH(NOLOCK) on P.paramTypeId=10400509 And a.SignStatus = P.paramValue  \n" +
                                " Where 1=1 \n";
            if (Condition != null && !Condition.Equals(""))
            {
                // Condition is raw SQL text appended verbatim; no parameters are sent with this
                // query, so any values must already be inside the string.
                Sql += Condition;
            }
            // Rows come back in ascending contract ID order.
            Sql += " Order By A.ID ";

            DataTable Dt = new DataTable();
            DataSource.Query(Sql, null, Dt);
            return Dt;
        }

        /// <summary>
        /// 查询员工合同(HR_Contract)
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // Same shape as QueryContractView, but it reads HR_Contract directly and also resolves
            // ContractWorkType to WorkTypeName.
            string Sql = " SELECT A.*,\n" +
                                "B.UserName AS UserName,\n" +
                                " C.paramValueName as StatusName,\n" +
                                " P.paramValueName as SignStatusName,\n" +
                                " d.paramValueName as ContractTypeName, \n" +
                                "  E.paramValueName as WorkTypeName \n" +
                                "  FROM HR_Contract A WITH(NOLOCK) \n" +
                                "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                                "left join system_paramValue d WITH(NOLOCK) on a.ContractType = d.paramValue and d.paramTypeId=10405011 \n" +
                                "left join system_paramValue P WITH(NOLOCK) on P.paramTypeId=10400509 And a.SignStatus = P.paramValue  \n" +
                                "left join system_paramValue E WITH(NOLOCK) on E.paramTypeId=28 And a.ContractWorkType = E.paramValue  \n" +
                                " Where 1=1 \n";
            if (Condition != null && !Condition.Equals(""))
            {
                // As above, Condition must start with AND or OR because it follows "Where 1=1".
                Sql += Condition;
            }
            Sql += " Order By A.ID ";

            DataTable Dt = new DataTable();
            DataSource.Query(Sql, null, Dt);
            return Dt;
        }

        /// <summary>
        /// 查询员工最后一份有效的合同
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable findLastContract(string UserID, string ID)
        {
            // Finds the employee's current contracts after the latest re-entry point. @Resign
            // takes the ForceDate of the highest-ID TypeID 4 change row and @WorkDate the user's
            // WorkDate, and both default to 1900-01-01 when no row is found. Only contracts signed
            // on or after both dates with Status 1 or 2 survive. For example, with @Resign
            // 2021-05-01 and @WorkDate 2019-03-01, only contracts signed from 2021-05-01 qualify.
            // A NULL WorkDate makes the comparison unknown and yields no rows. COUNT over()
            // repeats the total row count in SumCount on each row.
            string Sql = "Declare @Resign DateTime,@WorkDate DateTime \n" +
                         "Select @Resign='1900-01-01',@WorkDate='1900-01-01' \n" +
                         "Select Top 1 @Resign=ForceDate From HR_ChangeDetail Where UserID=@UID And TypeID=4 Order By ID Desc  \n" +
                         "Select @WorkDate=WorkDate From System_Users Where UserID=@UID \n" +
                         "SELECT  COUNT(a.ID) over() SumCount,A.*, \n" +
                         "B.UserName AS UserName,\n" +
                         " C.paramValueName as StatusName,\n" +
                         " P.paramValueName as SignStatusName,\n" +
                         " d.paramValueName as ContractTypeName \n" +
                         "  FROM HR_Contract A WITH(NOLOCK) \n" +
                         "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                         "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                         "left join system_paramValue d WITH(NOLOCK) on a.ContractType = d.paramValue and d.paramTypeId=10405011 \n" +
                         "left join system_paramValue P WITH(NOLOCK) on P.paramTypeId=10400509 And a.SignStatus = P.paramValue  \n" +
                         " WHERE A.UserID = @UID And A.SignDate>=@Resign And A.SignDate>=@WorkDate And A.Status IN (1,2) \n";

            // ID is a comma-separated list of contract IDs to exclude. Each piece is trimmed and
            // run through Convert.ToInt64, so "12, 7" becomes "Not In (12,7)". A non-numeric or
            // empty piece, such as the one after a trailing comma, throws FormatException before
            // any SQL runs.
            if (ID != null && !ID.Equals(""))            
                Sql += " And A.ID Not In (" + string.Join(",", Array.ConvertAll(ID.Split(','), s => Convert.ToInt64(s.Trim()).ToString())) + ") \n";
             
            // Newest signing date first, with ties broken by the higher ID, so row 0 is the latest
            // qualifying contract.
            Sql += " Order by A.SignDate Desc,A.ID Desc ";

            ParameterList Pl = new ParameterList();
            // The single @UID parameter feeds the two variable lookups as well as the main WHERE.
            Pl.addParameter("@UID", UserID);
            DataTable Dt = new DataTable();
            DataSource.Query(Sql, Pl, Dt);
            return Dt;
        }

        #region 员工合同
        /// <summary>
        /// 查询员工合同信息
        /// </summary>
        /// <param name="Join">查询条件</param>
        /// <param name="Condition">查询条件</param>
        /// <returns>员工合同信息</returns>
        public DataTable QueryUserContract(String Join, string Condition)
        {
            // Join must be a SELECT that yields an ID column. It becomes derived table T and is
            // inner-joined on T.ID=A.ID, so only the contracts it names are returned. They are
            // then further limited by the inner joins to user, department and the current
            // operator's department rights.
            string sqlQuery = string.Empty;

            SystemParamValue sysparamValue = new SystemParamValue();
            // The returned setting picks the showDepartment column: "1" selects the department's
            // AncestorName, and any other value selects its DepartmentName.
            string OrganizationStructure = sysparamValue.getParamValue("10400552", "1");

            // Every date alias here is a yyyy-mm-dd string produced by CONVERT style 120 truncated
            // to ten characters.
            sqlQuery += "SELECT \n" +
                       "A.*,\n" +
                       "CONVERT(VARCHAR(10),B.Birthday,120) AS BirthdayDateTime,\n" +
                       "f.paramValueName as BusinessName,d.DepartmentName as DepartmentName,B.PostTitle,d.AncestorName,p.paramValueName AS PostName,Py.paramValueName AS SexName,\n" +
                       "CONVERT(VARCHAR(10),A.SignDate,120) AS SignDateTime, \n" +
                       "CONVERT(VARCHAR(10),A.BeginDate,120) AS BeginDateTime,CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n" +
                       "B.UserName AS UserName,B.IsDifficulty,B.CertificateName,SS.paramValueName as StatusName,ct.paramValueName as ContractTypeName,\n" +
                       "h.paramValueName as IsSecretName,\n";

            if (OrganizationStructure == "1")
                sqlQuery += "d.AncestorName as showDepartment, \n ";
            else
                sqlQuery += "d.DepartmentName as showDepartment, \n ";

            // In this query IsValid is the name of the contract's status lookup, not the
            // date-based CASE used in find.
            sqlQuery += " C.paramValueName AS IsValid \n" +
                        "FROM (\n" +
                        Join + "\n" +
                        ") T \n" +
                        " Inner Join HR_Contract A WITH(NOLOCK) On T.ID=A.ID \n" +
                        "Inner JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                        "Inner JOIN System_Department d WITH(NOLOCK) on B.DepartmentID = d.DepartmentID  \n" +
                        "Inner JOIN System_UserDepartmentRight DR WITH(NOLOCK) on DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = d.DepartmentID \n" +
                        "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                        "left join system_paramValue SS WITH(NOLOCK) on a.SignStatus = SS.paramValue and SS.paramTypeId=10400509 \n" +
                        " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId=30 \n" +
                        " left join system_paramvalue f WITH(NOLOCK) on B.Business = f.paramvalue and f.paramtypeid = '10400501' \n" +
                        " left join system_paramvalue g WITH(NOLOCK) on B.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n" +
                        " Left Join System_paramValue PY WITH(NOLOCK) On B.sex = PY.ParamValue and PY.paramTypeId = 6 \n" +
                        "left join system_paramValue ct WITH(NOLOCK) on a.ContractType = ct.paramValue and ct.paramTypeId=10405011 \n" +
                        "left join system_paramValue h WITH(NOLOCK) on a.IsSecret = h.paramValue and h.paramTypeId='3' \n" +
                        " Where 1=1 \n";
            // Condition is appended even when null, which C# concatenation turns into nothing;
            // when present it must start with AND.
            sqlQuery += Condition;
            // Sort by department OrderStr, then the post, business and salary-level lookups'
            // OrderID, then the user's OrderID and work date.
            sqlQuery += " ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,b.OrderID,B.workDate ";

            DataTable dt = new DataTable();

            DataSource.Query(sqlQuery, null, dt);

            // Each row's three date strings are rewritten in place through
            // PublicFuction.CNullToDate with the yyyy-MM-dd pattern. Renaming these aliases in the
            // SELECT makes the indexers throw ArgumentException.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                dr["SignDateTime"] = PublicFuction.CNullToDate(dr["SignDateTime"], "yyyy-MM-dd");
                dr["BeginDateTime"] = PublicFuction.CNullToDate(dr["BeginDateTime"], "yyyy-MM-dd");
                dr["EndDateTime"] = PublicFuction.CNullToDate(dr["EndDateTime"], "yyyy-MM-dd");
            }
            return dt;
        }
        /// <summary>
        /// 查询员工合同信息
        /// </summary>
        /// <param name="Join">查询条件</param>
        /// <param name="Condition">查询条件</param>
        /// <returns>员工合同信息</returns>
        public DataTable QueryUserContract(String Join, string Condition, int PageSize, int PageIndex)
        {
            // The paged version builds the same query in three parts: the select list, the FROM
            // clause and the sort. DataSource.Query_Page assembles them with Condition, PageSize
            // and PageIndex. It additionally returns ContractWorkTypeName and SignStatusName.
            string sqlQuery = string.Empty;

            SystemParamValue sysparamValue = new SystemParamValue();
            string OrganizationStructure = sysparamValue.getParamValue("10400552", "1");


            // The select list has no leading SELECT keyword because Query_Page receives it as a
            // separate piece.
            string SelectStr = "A.*,\n" +
                       "CONVERT(VARCHAR(10),B.Birthday,120) AS BirthdayDateTime,\n" +
                       "f.paramValueName as BusinessName,d.DepartmentName as DepartmentName,B.PostTitle,d.AncestorName,p.paramValueName AS PostName,Py.paramValueName AS SexName,\n" +
                       "CONVERT(VARCHAR(10),A.SignDate,120) AS SignDateTime, \n" +
                       "CONVERT(VARCHAR(10),A.BeginDate,120) AS BeginDateTime,CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n" +
                       "B.UserName AS UserName,B.IsDifficulty,B.CertificateName,SS.paramValueName as StatusName,ct.paramValueName as ContractTypeName,\n" +
                       "h.paramValueName as IsSecretName,wt.paramValueName as ContractWorkTypeName, qt.paramValueName as SignStatusName, \n";
            if (OrganizationStructure == "1")
                SelectStr += "d.AncestorName as showDepartment, \n ";
            else
                SelectStr += "d.DepartmentName as showDepartment, \n ";
            SelectStr += " C.paramValueName AS IsValid \n";

            // This local TableName hides the inherited TableName property inside this method; here
            // it holds the whole FROM clause, starting with the Join subquery.
            string TableName = "(\n" +
                            Join + "\n" +
                            ") T \n" +
                            " Inner Join HR_Contract A WITH(NOLOCK) On T.ID=A.ID \n" +
                            "Inner JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                            "Inner JOIN System_Department d WITH(NOLOCK) on B.DepartmentID = d.DepartmentID  \n" +
                            "Inner JOIN System_UserDepartmentRight DR WITH(NOLOCK) on DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = d.DepartmentID \n" +
                            "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                            "left join system_paramValue SS WITH(NOLOCK) on a.SignStatus = SS.paramValue and SS.paramTypeId=10400509 \n" +
                            " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId=30 \n" +
                            " left join system_paramvalue f WITH(NOLOCK) on B.Business = f.paramvalue and f.paramtypeid = '10400501' \n" +
                            " left join system_paramvalue g WITH(NOLOCK) on B.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n" +
                            " Left Join System_paramValue PY WITH(NOLOCK) On B.sex = PY.ParamValue and PY.paramTypeId = 6 \n" +
                            "left join system_paramValue ct WITH(NOLOCK) on a.ContractType = ct.paramValue and ct.paramTypeId=10405011 \n" +
                            "left join system_paramValue h WITH(NOLOCK) on a.IsSecret = h.paramValue and h.paramTypeId='3' \n" +
                            " left join system_paramValue wt WITH(NOLOCK) on A.ContractWorkType = wt.paramValue and wt.paramTypeId='28' \n" +
                            " left join system_paramValue qt WITH(NOLOCK) on A.SignStatus = qt.paramValue and qt.paramTypeId='10400509'  \n";

            // This is the same ordering as the unpaged overload, passed without the ORDER BY
            // keyword.
            string OrderBy = " d.OrderStr,P.OrderId,f.OrderID,g.OrderID,b.OrderID,B.workDate  ";
            // SumCount is a plain int passed by value, so this method cannot receive a total row
            // count from Query_Page; only the page table comes back.
            int SumCount = 0;
            DataTable dt = new DataTable();
            // Condition is handed to Query_Page as the filter text, and the page rows arrive
            // through the out parameter.
            DataSource.Query_Page(TableName, SelectStr, OrderBy,
                Condition, PageSize, PageIndex, SumCount, out dt);

            // The same yyyy-MM-dd rewrite is applied to the page rows only.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                dr["SignDateTime"] = PublicFuction.CNullToDate(dr["SignDateTime"], "yyyy-MM-dd");
                dr["BeginDateTime"] = PublicFuction.CNullToDate(dr["BeginDateTime"], "yyyy-MM-dd");
                dr["EndDateTime"] = PublicFuction.CNullToDate(dr["EndDateTime"], "yyyy-MM-dd");
            }
            return dt;
        }

        /// <summary>
        /// 查询员工合同信息
        /// </summary>
        /// <param name="WhereStr"></param>
        /// <returns></returns>
        public DataTable findContract(string WhereStr)
        {
            // Unlike QueryUserContract, this reads all of HR_Contract with no ID subquery. It
            // keeps only departments with Status 1 on top of the operator's department rights.
            SystemParamValue sysparamValue = new SystemParamValue();
            string OrganizationStructure = sysparamValue.getParamValue("10400552", "1");

            // The select list matches the paged overload below, so both return the same column
            // set.
            string sqlQuery = "SELECT A.*,CONVERT(VARCHAR(10),B.Birthday,120) AS BirthdayDateTime,B.PostTitle,f.paramValueName as BusinessName,d.DepartmentName as DepartmentName,d.AncestorName,p.paramValueName AS PostName,Py.paramValueName AS SexName,\n" +
                                "CONVERT(VARCHAR(10),A.SignDate,120) AS SignDateTime, \n" +
                                "CONVERT(VARCHAR(10),A.BeginDate,120) AS BeginDateTime,CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n" +
                                "B.UserName AS UserName,B.IsDifficulty,B.CertificateName,SS.paramValueName as StatusName,ct.paramValueName as ContractTypeName," +
                                "wt.paramValueName as ContractWorkTypeName, qt.paramValueName as SignStatusName, \n" +
                                "h.paramValueName as IsSecretName,\n";
            if (OrganizationStructure == "1")
            {
                sqlQuery += "d.AncestorName as showDepartment, \n ";
            }            
                else
            {
                sqlQuery += "d.DepartmentName as showDepartment, \n ";
            }               
                
            // d.Status = 1 on the department join drops contracts whose employee sits in a
            // department of any other status.
            sqlQuery += " C.paramValueName AS IsValid FROM HR_Contract A WITH(NOLOCK) \n" +
                                "Inner JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                "Inner JOIN System_Department d WITH(NOLOCK) on B.DepartmentID = d.DepartmentID And d.Status =1 \n" +
                                "Inner JOIN System_UserDepartmentRight DR WITH(NOLOCK) on DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = d.DepartmentID \n" +
                                "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                                "left join system_paramValue SS WITH(NOLOCK) on a.SignStatus = SS.paramValue and SS.paramTypeId=10400509 \n" +
                                " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId=30 \n" +
                                " left join system_paramvalue f WITH(NOLOCK) on B.Business = f.paramvalue and f.paramtypeid = '10400501' \n" +
                                " left join system_paramvalue g WITH(NOLOCK) on B.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n" +
                                " Left Join System_paramValue PY WITH(NOLOCK) On B.sex = PY.ParamValue and PY.paramTypeId = 6 \n" +
                                "left join system_paramValue ct WITH(NOLOCK) on a.ContractType = ct.paramValue and ct.paramTypeId=10405011 \n" +
                                "left join system_paramValue wt WITH(NOLOCK) on A.ContractWorkType = wt.paramValue and wt.paramTypeId='28' \n" +
                                "left join system_paramValue qt WITH(NOLOCK) on A.SignStatus = qt.paramValue and qt.paramTypeId='10400509' \n"+
                                " left join system_paramvalue h WITH(NOLOCK) on A.IsSecret = h.paramvalue and h.paramtypeid = '3' \n" +
                                " Where 1=1 \n";
            if (WhereStr != null && !WhereStr.Equals(""))
            {
                // A newline follows WhereStr so the ORDER BY cannot run into a trailing comment or
                // word in it.
                sqlQuery += WhereStr + " \n";
            }
            // The sort is the same as in QueryUserContract, keeping list and export orders
            // consistent.
            sqlQuery += " ORDER BY d.OrderStr,P.OrderId,f.OrderID,g.OrderID,b.OrderID,B.workDate ";
            

            DataTable dt = new DataTable();

            DataSource.Query(sqlQuery, null, dt);


            // The three date columns are normalised through CNullToDate in each row before
            // returning.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                dr["SignDateTime"] = PublicFuction.CNullToDate(dr["SignDateTime"], "yyyy-MM-dd");
                dr["BeginDateTime"] = PublicFuction.CNullToDate(dr["BeginDateTime"], "yyyy-MM-dd");
                dr["EndDateTime"] = PublicFuction.CNullToDate(dr["EndDateTime"], "yyyy-MM-dd");
            }
            return dt;
        }

        /// <summary>
        /// 查询员工合同信息
        /// </summary>
        /// <param name="WhereStr"></param>
        /// <returns></returns>
        public DataTable findContract(string WhereStr, int PageSize, int PageIndex)
        {
            // This is the paged form of findContract, with the same joins and filters split into
            // the pieces Query_Page expects.
            SystemParamValue sysparamValue = new SystemParamValue();
            string OrganizationStructure = sysparamValue.getParamValue("10400552", "1");

            string SelectStr = "A.*,CONVERT(VARCHAR(10),B.Birthday,120) AS BirthdayDateTime,B.PostTitle,f.paramValueName as BusinessName,d.DepartmentName as DepartmentName,d.AncestorName,p.paramValueName AS PostName,Py.paramValueName AS SexName,\n" +
                                "CONVERT(VARCHAR(10),A.SignDate,120) AS SignDateTime, \n" +
                                "CONVERT(VARCHAR(10),A.BeginDate,120) AS BeginDateTime,CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n" +
                                "B.UserName AS UserName,B.IsDifficulty,B.CertificateName,SS.paramValueName as StatusName,ct.paramValueName as ContractTypeName,\n" +
                                "h.paramValueName as IsSecretName,wt.paramValueName as ContractWorkTypeName, qt.paramValueName as SignStatusName, \n";
            if (OrganizationStructure == "1")
                SelectStr += "d.AncestorName as showDepartment, \n ";
            else
                SelectStr += "d.DepartmentName as showDepartment, \n ";
            SelectStr += " C.paramValueName AS IsValid \n";

            // Again a local TableName holds the FROM clause and hides the inherited table name
            // within this method.
            string TableName = " HR_Contract A WITH(NOLOCK) \n" +
                                "Inner JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                "Inner JOIN System_Department d WITH(NOLOCK) on B.DepartmentID = d.DepartmentID And d.Status =1 \n" +
                                "Inner JOIN System_UserDepartmentRight DR WITH(NOLOCK) on DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = d.DepartmentID \n" +
                                "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                                "left join system_paramValue SS WITH(NOLOCK) on a.SignStatus = SS.paramValue and SS.paramTypeId=10400509 \n" +
                                " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId=30 \n" +
                                " left join system_paramvalue f WITH(NOLOCK) on B.Business = f.paramvalue and f.paramtypeid = '10400501' \n" +
                                " left join system_paramvalue g WITH(NOLOCK) on B.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n" +
                                " Left Join System_paramValue PY WITH(NOLOCK) On B.sex = PY.ParamValue and PY.paramTypeId = 6 \n" +
                                "left join system_paramValue ct WITH(NOLOCK) on a.ContractType = ct.paramValue and ct.paramTypeId=10405011 \n" +
                                "left join system_paramValue wt WITH(NOLOCK) on A.ContractWorkType = wt.paramValue and wt.paramTypeId='28' \n" +
                                "left join system_paramValue qt WITH(NOLOCK) on A.SignStatus = qt.paramValue and qt.paramTypeId='10400509' \n" +
                                " left join system_paramvalue h WITH(NOLOCK) on A.IsSecret = h.paramvalue and h.paramtypeid = '3' \n";

            string OrderBy = " d.OrderStr,P.OrderId,f.OrderID,g.OrderID,b.OrderID,B.workDate ";
            int SumCount = 0;
            DataTable Dt = new DataTable();
            // WhereStr is passed unchanged as the filter text; the total-count argument is a
            // by-value 0.
            DataSource.Query_Page(TableName, SelectStr, OrderBy,
                WhereStr, PageSize, PageIndex, SumCount, out Dt);

            for (int i = 0; i < Dt.Rows.Count; i++)
            {
                DataRow dr = Dt.Rows[i];
                dr["SignDateTime"] = PublicFuction.CNullToDate(dr["SignDateTime"], "yyyy-MM-dd");
                dr["BeginDateTime"] = PublicFuction.CNullToDate(dr["BeginDateTime"], "yyyy-MM-dd");
                dr["EndDateTime"] = PublicFuction.CNullToDate(dr["EndDateTime"], "yyyy-MM-dd");
            }

            return Dt;
        }

        /// <summary>
        /// 离职时自动解除员工合同
        /// </summary>
        /// <param name="BalkDate">解除日期</param>
        /// <param name="UserID">员工ID</param>
        /// <returns></returns>
        public int Balk(string BalkDate, string UserID)
        {
            // Closes every open contract of the employee in one update: rows whose Status is 1, or
            // NULL (treated as 1), get the BalkDate, Status 3 and a fixed BalkCause. The date
            // string is converted on the server, so an unparsable value fails there. UserID is
            // assigned to an int variable, so it has to fit int.
            string sqlQuery = " Declare @BalkDate DateTime ,@UserID int \n" +
                                " Select  @BalkDate=Convert(DateTime,@pBalkDate), @UserID=@pUserID \n" +
                                " Update HR_Contract Set BalkDate=@BalkDate,Status=3,BalkCause='离职自动解除'  \n" +
                                " Where UserID=@UserID and IsNull(Status,1) =1 \n" +
                                " \n";
            ParameterList Pl = new ParameterList();
            Pl.addParameter("@pBalkDate", BalkDate);
            Pl.addParameter("@pUserID", UserID);
            // Only the numeric Code of the Execute result is returned.
            return DataSource.Execute(sqlQuery, Pl).Code;
        }

        #endregion

        /// <summary>
        /// 获取最大ID
        /// </summary>
        /// <returns></returns>
		public override long getMaxBusinessId()
		{
			// ISNULL(MAX(...),0) always yields one row, so on an empty table this returns 0 and
			// @add then uses 1. The base fallback runs only if no row comes back at all.
			string sqlQuery = " SELECT ISNULL(MAX(contractId),0) AS MaxID FROM " + TableName + " WITH(NOLOCK) ";
			DataTable dt = new DataTable();
            DataSource.Query(sqlQuery, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {   
                // The single cell is MaxID, converted to long.
                return Convert.ToInt64(dt.Rows[0].ItemArray[0]);
            }
			return base.getMaxBusinessId();
		}

        #region 试用期列表
        /// <summary>
        /// 试用期列表
        /// </summary>
        /// <param name="WhereStr"></param>
        /// <returns></returns>
        public DataTable findProbationDate(string WhereStr)
        {
            // The batch first loads reminder settings into variables. The UNION keeps up to two
            // candidates: the newest WakeType '2' setup whose Roles match one of the session
            // user's roles, and the newest WakeType '2' setup overall. The outer TOP 1 has no
            // ORDER BY, so SQL Server does not define which one supplies @BeForeDays and
            // @TimeType. The user id is read from HttpContext.Current.Session["UserID"], which
            // must exist and be non-null or this line throws NullReferenceException.
            string sqlQuery = "Declare " +
                               " @BeForeDays int ," +
                               "@TimeType int ," +
                               "@UserID bigint\n"+
                                "Select @UserID=" + System.Web.HttpContext.Current.Session["UserID"].ToString() + 
                                " \n" +
                                "  Select top 1 @BeForeDays=BeForeDays ,@TimeType=TimeType FROM System_WakeSetup Where ID IN( \n"+
                                "\tSelect ID From (Select top 1 ID From System_WakeSetup WITH(NOLOCK) Where WakeType='2'  And Roles IN(Select  cast (RoleID as varchar(50)) From System_RoleUser Where  UserID=@UserID)   Order By ID Desc) W1  \n" +
                                "\tUNION \n" +
                                "\tSelect ID From (Select top 1 ID From System_WakeSetup WITH(NOLOCK) Where WakeType='2'  Order By ID Desc) W2 \n) \n";
                                
            // The contract list part uses the same joins as the other list queries, but without a
            // department-status filter.
            string sqlQuery1 = "SELECT A.*,d.DepartmentName as DepartmentName,"+
                                "d.AncestorName,p.paramValueName AS PostName,Py.paramValueName AS SexName,\n" +
                                "CONVERT(VARCHAR(10),A.SignDate,120) AS SignDateTime, \n" +
                                "CONVERT(VARCHAR(10),A.BeginDate,120) AS BeginDateTime,CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n" +
                                "B.UserName AS UserName,B.IsDifficulty,SS.paramValueName as StatusName,ct.paramValueName as ContractTypeName,\n" +
                                " C.paramValueName AS IsValid FROM HR_Contract A WITH(NOLOCK) \n" +
                                "Inner JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                "Inner JOIN System_Department d WITH(NOLOCK) on B.DepartmentID = d.DepartmentID \n" +
                                "Inner JOIN System_UserDepartmentRight DR WITH(NOLOCK) on DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID = d.DepartmentID \n" +
                                "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId=10400505 \n" +
                                "left join system_paramValue SS WITH(NOLOCK) on a.SignStatus = SS.paramValue and SS.paramTypeId=10400509 \n" +
                                " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId=30 \n" +
                                " left join system_paramvalue f WITH(NOLOCK) on B.Business = f.paramvalue and f.paramtypeid = '10400501' \n" +
                                " left join system_paramvalue g WITH(NOLOCK) on B.SalaryLevel = g.paramvalue and g.paramtypeid = '27' \n" +
                                " Left Join System_paramValue PY WITH(NOLOCK) On B.sex = PY.ParamValue and PY.paramTypeId = 6 \n" +
                                "left join system_paramValue ct WITH(NOLOCK) on a.ContractType = ct.paramValue and ct.paramTypeId=10405011 \n" +
                                " Where 1=1 \n";
            // Both parts run as one batch so the declared variables stay in scope for WhereStr;
            // the fixed SQL itself does not reference @BeForeDays or @TimeType.
            sqlQuery = sqlQuery + sqlQuery1;
            if (WhereStr != null && !WhereStr.Equals(""))
            {
                sqlQuery += WhereStr + " \n";
            }

            // Newest contract IDs come first.
            sqlQuery += " ORDER BY A.ID desc ";
            DataTable Dt = new DataTable();
            DataSource.Query(sqlQuery, null, Dt);
            return Dt;
        }
        #endregion

        #region 获取合同编码
        /// <summary>
        /// 获取合同编码
        /// </summary>
        /// <returns></returns>
        public string GetCode(string SignStatusID, string ContractType, string Code)
        {
            // Fills a contract-number template. Each lookup that finds its lookup row replaces the
            // braced placeholder first and then the bare word. The braced replacements must run
            // first; if the bare replacement came first it would leave the braces in place. For
            // example, "HT-{SignStatusID}-{ContractTypeName}" with sign status 2 and a type named
            // 劳动 becomes "HT-2-劳动". When a lookup finds no row, its placeholders stay in the
            // result untouched.
            DataTable Dt = new DataTable();
            ParameterList Pl = new ParameterList();
            Pl.addParameter("@SignStatusID", SignStatusID);
            // Sign status is resolved against the sign-status lookup type by ParamValue, with the
            // id bound as a parameter.
            DataSource.Query("Select ParamValue,ParamValueName From System_ParamValue Where ParamTypeID='10400509' And ParamValue=@SignStatusID", Pl, Dt);
            if (Dt.Rows.Count > 0)
            {
                // Code must be non-null here, since Replace is called on it as soon as the lookup
                // returns a row.
                Code = Code.Replace("{SignStatusID}", SignStatusID);
                Code = Code.Replace("SignStatusID", SignStatusID);
                Code = Code.Replace("{SignStatusName}", Dt.Rows[0]["ParamValueName"].ToString());
                Code = Code.Replace("SignStatusName", Dt.Rows[0]["ParamValueName"].ToString());
            }

            // Fresh table and parameter objects keep the first lookup's row and parameter out of
            // the second query.
            Dt = new DataTable();
            Pl = new ParameterList();
            Pl.addParameter("@ContractType", ContractType);
            DataSource.Query("Select ParamValue,ParamValueName From System_ParamValue Where ParamTypeID='10405011' And ParamValueID=@ContractType", Pl, Dt);
            if (Dt.Rows.Count > 0)
            {
                // The same braced-then-bare order applies to the contract type placeholders.
                Code = Code.Replace("{ContractTypeID}", ContractType);
                Code = Code.Replace("ContractTypeID", ContractType);
                Code = Code.Replace("{ContractTypeName}", Dt.Rows[0]["ParamValueName"].ToString());
                Code = Code.Replace("ContractTypeName", Dt.Rows[0]["ParamValueName"].ToString());
            }
            return Code;
        }
        #endregion

        #region 判断合同编码是否已存在
        /// <summary>
        /// 判断合同编码是否已存在
        /// </summary>
        /// <param name="ContractCode"></param>
        /// <returns></returns>
        public bool TestCode(string ContractCode, string OldContractCode)
        {
            // Returns true when some contract already carries ContractCode. When editing,
            // OldContractCode excludes rows that still hold the contract's current code, so saving
            // A001 unchanged as A001 returns false. IN with one parameter is a plain equality, so
            // a comma list inside the string is not split.
            string Sql = " Select Top 1 ContractCode From HR_Contract \n" +
                                " Where ContractCode In (@ContractCode) \n";
            ParameterList Pl = new ParameterList();
            Pl.addParameter("@ContractCode", ContractCode);

            if (OldContractCode != null && !OldContractCode.Equals(""))
            {
                Sql += " And ContractCode Not In(@OldContractCode) \n ";
                Pl.addParameter("@OldContractCode", OldContractCode);
            }
            DataTable Dt = new DataTable();
            DataSource.Query(Sql, Pl, Dt);
            // Any returned row, at most one because of TOP 1, counts as a duplicate.
            if (Dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 合同提醒
        /// </summary>
        /// <returns></returns>
        public DataTable QueryRemind()
        {
            // The procedure is scoped to the current operator; its ReturnCode is ignored and only
            // the rows are returned.
            DataTable Dt = new DataTable();
            ParameterList Pl = new ParameterList();
            // The procedure receives the operator id as a string parameter.
            Pl.addParameter("@UserID", SystemUsers.UserID.ToString());
            DataSource.RunProc("HR_ContractRemind", Pl, Dt);
            return Dt;
        }

        /// <summary>
        /// 查询合同提醒
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryContractRemind(Hashtable ht)
        {
            // Caller filters come from the hashtable keys, and the operator id is added on top as
            // a BigInt @opUserID.
            ParameterList objParameterList = PublicFunction.Hashtable2Pl(ht);
            DataTable Dt = new DataTable();
            objParameterList.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            // Only the rows the procedure returns are passed back; its outcome code is dropped.
            DataSource.RunProc("HR_ContractRemindQuery", objParameterList, Dt);
            return Dt;
        }

        /// <summary>
        /// 查询合同打印(HR_Contact_View)
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryWordContract(string Condition)
        {
            // Gathers the fields a printed contract needs: employee dates, addresses, phone and
            // post title, plus every column of HR_SalaryTotalWelfare for that employee. Because
            // that table is left-joined on UserID alone, a contract repeats once per matching
            // welfare row.
            string Sql = " SELECT A.*,\n" +
                                "B.UserName AS UserName,\n" +
                                " C.paramValueName as StatusName,\n" +
                                " P.paramValueName as SignStatusName,\n" +
                                " d.paramValueName as ContractTypeName, \n" +
                                "  E.paramValueName as WorkTypeName, \n" +
                                "  F.paramValueName as BusinessName,B.Workdate,B.BeginWorkDate, \n" +
                                "  B.NowPlaceAddress,B.HomeAddress,B.MobilePhone,B.PostTitle,G.* \n" +
                                "  FROM HR_Contract A WITH(NOLOCK) \n" +
                                "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                "left join system_paramValue c WITH(NOLOCK) on a.status = c.paramValue and c.paramTypeId='10400505' \n" +
                                "left join system_paramValue d WITH(NOLOCK) on a.ContractType = d.paramValue and d.paramTypeId='10405011' \n" +
                                "left join system_paramValue P WITH(NOLOCK) on P.paramTypeId='10400509' And a.SignStatus = P.paramValue  \n" +
                                "left join system_paramValue E WITH(NOLOCK) on E.paramTypeId='28' And a.ContractWorkType = E.paramValue  \n" +
                                "left join system_paramValue F WITH(NOLOCK) on F.paramTypeId='10400501' And B.Business = F.paramValue  \n" +
                                "left join HR_SalaryTotalWelfare G WITH(NOLOCK) on B.UserID=G.UserID  \n" +
                                " Where 1=1 \n";
            if (Condition != null && !Condition.Equals(""))
            {
                // Condition is raw SQL appended after "Where 1=1" and must begin with AND.
                Sql += Condition;
            }
            Sql += " Order By A.ID ";

            DataTable Dt = new DataTable();
            DataSource.Query(Sql, null, Dt);
            return Dt;
        }

        #region 合同信息维护

        #region 添加员工合同信息
        /// <summary>
        /// 添加员工合同信息
        /// </summary>
        /// <param Name="ht">信息</param>
        /// <returns>员工合同ID</returns>
        public ReturnCode Add(Hashtable ht, out Int64 ID)
        {
            // Inserts one contract from a hashtable of column-to-value pairs and returns the new
            // identity through ID. Keys become bracketed column names and values become quoted
            // string literals, with an empty string mapped to NULL. A null value would throw at
            // ToString.
            ReturnCode Result = new ReturnCode();
            ID = 0;
            StringBuilder Fields = new StringBuilder();
            StringBuilder FieldsValue = new StringBuilder();
            string sqlInsert = "Insert Into HR_Contract\n(";
            IDictionaryEnumerator MyEnumerator = ht.GetEnumerator();
            // Columns and values are appended in the same pass, so they stay aligned even though
            // Hashtable enumeration order is unspecified. For example, {UserID:"15", Remark:""}
            // yields ([UserID],[Remark]) Values('15',NULL) in some order.
            while (MyEnumerator.MoveNext())
            {
                Fields.Append("[" + PublicFuction.CStrToSqlStr(MyEnumerator.Key.ToString()) + "],");
                if (!MyEnumerator.Value.ToString().Equals(""))
                {
                    FieldsValue.Append("'" + PublicFuction.CStrToSqlStr(MyEnumerator.Value.ToString()) + "',");
                }
                else
                {
                    FieldsValue.Append("NULL,");
                }
            }
            if (!Fields.ToString().Equals(""))
            {
                // Substring drops the trailing comma each list ends with, so "[UserID],[Remark],"
                // becomes "[UserID],[Remark]".
                sqlInsert += Fields.ToString().Substring(0, Fields.ToString().Length - 1) + "\n)Values(\n" + FieldsValue.ToString().Substring(0, FieldsValue.ToString().Length - 1) + ")\n";
            }
            // SCOPE_IDENTITY returns the identity created by this batch's insert and becomes the
            // first result row. HR_Contract_CheckError then runs for the employee. ht must contain
            // a "UserID" key or this line throws NullReferenceException.
            sqlInsert += "Select SCOPE_IDENTITY() \nExec HR_Contract_CheckError @Users='" + PublicFuction.CStrToSqlStr(ht["UserID"].ToString()) + "',@UserID=" + SystemUsers.UserID + " \n";

            DataTable Dt = new DataTable();
            Result = DataSource.Query(sqlInsert, null, Dt);

            // Follow-up work runs only when the batch reports a positive code.
            if (Result.Code > 0)
            {
                // Other contracts of the same employee still at Status 1 move to Status 2. The new
                // contract is excluded by the ContractID value taken from ht, not by the identity
                // read below.
                string sqlUp = " UPDATE HR_Contract SET Status = 2 WHERE UserID = @UID AND ContractID != @CID AND Status=1";

                ParameterList Pl = new ParameterList();
                Pl.addParameter("@UID", SqlDbType.BigInt, 0, ht["UserID"]);
                Pl.addParameter("@CID", SqlDbType.BigInt, 0, ht["ContractID"]);
                DataTable Dt1 = new DataTable();
                DataSource.Query(sqlUp, Pl, Dt1);

                // The operation log records the employee id of the new contract.
                new SystemOperationLog().add("新增员工合同,员工编号:" + ht["UserID"].ToString());

                // Dt.Rows[0][0] is the SCOPE_IDENTITY result selected in the batch.
                ID = PublicFuction.CNullToInt64(Dt.Rows[0][0]);
            }

            return Result;
        }
        #endregion

        #region 添加合同信息
        /// <summary>
        /// 添加合同信息
        /// </summary>
        /// <param Name="contractCode">合同编号</param>
        /// <param Name="userID">员工ID</param>
        /// <param Name="SignStatus">签署状态</param>
        /// <param Name="signDate">签署日期</param>
        /// <param Name="beginDate">合同开始日期</param>
        /// <param Name="endDate">合同结束日期</param>
        /// <param name="operatorUserID">操作员ID</param>
        /// <param name="remark">相关备注</param>
        /// <param name="contractType">合同类型</param>
        /// <param name="isAgreement">是否有协议</param>
        /// <param name="probationDate">试用期截止日期</param>
        public int @add(string contractCode, string userID, string SignStatus, string signDate, string beginDate, string endDate,
                        string operatorUserID, string remark, string contractType, string contractTimeType, string isAgreement, string probationDate)
        {
            // The next contractId is the current maximum plus one, so an empty table starts at 1.
            Int64 maxId = this.getMaxBusinessId() + 1;
            Parameters.addParameter("@contractId", Convert.ToString(maxId));
            // Null optional arguments are left out of the parameter list, but an empty string is
            // still sent. endDate and probationDate also skip empty or blank strings.
            if (contractCode != null)
                Parameters.addParameter("@contractCode", contractCode);
            Parameters.addParameter("@userID", userID);
            Parameters.addParameter("@SignStatus", SignStatus);
            Parameters.addParameter("@signDate", signDate);
            Parameters.addParameter("@beginDate", beginDate);
            if (endDate != null && !endDate.Equals(""))
            {
                Parameters.addParameter("@endDate", endDate);
            }
            Parameters.addParameter("@operatorUserID", operatorUserID);
            // The registration time comes from the application server clock, formatted by
            // PublicFuction.CDateToStr.
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(System.DateTime.Now));
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            if (contractType != null)
                Parameters.addParameter("@contractType", contractType);
            if (contractTimeType != null)
                Parameters.addParameter("@contractTimeType", contractTimeType);
            if (isAgreement != null)
                Parameters.addParameter("@isAgreement", isAgreement);
            if (probationDate != null && !probationDate.Trim().Equals(""))
                Parameters.addParameter("@probationDate", probationDate);
            // A new contract always starts with Status "1".
            Parameters.addParameter("@Status", "1");
            // submit consumes the Parameters collected on this instance and writes a log entry of
            // type 日志.
            return submit(OperatorType.Add, LoggerType.日志);
        }
        #endregion

        #region 删除合同信息
        /// <summary>
        /// 删除合同信息
        /// </summary>
        /// <param Name="Id">合同ID</param>
        /// <returns>0,1或 -1</returns>
        public int delete(long Id)
        {
            // The employee id is read before the delete because the row is gone afterwards. The
            // check procedure then runs for that employee. If no contract has this ID, @UserID
            // stays NULL and the procedure receives NULL.
            string Sql = "Declare @UserID varchar(20)\n" +
                         "Select @UserID=Convert(varchar(20),A.UserID) From HR_Contract A Where A.ID=@ID \n" +
                         "Delete HR_Contract Where ID=@ID \n" +
                         "Exec HR_Contract_CheckError @Users=@UserID,@UserID=" + SystemUsers.UserID + " \n"; ;
            ParameterList Pl = new ParameterList();
            Pl.addParameter("@ID", SqlDbType.BigInt, 0, Id);
            DataTable Dt = new DataTable();
            ReturnCode Code = DataSource.Query(Sql, Pl, Dt);
            // Rows selected by the check procedure are folded into Code through Data2Code before
            // its numeric Code is returned.
            PublicFunction.Data2Code(Dt, ref Code);
            return Code.Code;
        }
        #endregion

        #region 保存合同信息
        /// <summary>
        /// 保存合同信息
        /// </summary>
        /// <param Name="ht">合同</param>
        /// <param name="ID">合同ID</param>
        /// <returns></returns>
        public ReturnCode Save(Hashtable ht, string ID)
        {
            // RegisterDatetime is always reset to the server time. The text from
            // PublicFunction.HashTable2UpdateSql follows that comma directly, so it must be a SET
            // assignment list.
            string Sql = "Update HR_Contract Set RegisterDatetime=GETDATE()," +
                             PublicFunction.HashTable2UpdateSql(ht) +
                             " Where ID=@ID \n";

            // The employee id is read after the update from the same row, so the check procedure
            // runs for that contract's owner.
            Sql += "Declare @Users varchar(20)\n" +
                         "Select @Users=Convert(varchar(20),A.UserID) From HR_Contract A Where A.ID=@ID \n";
            Sql += "Exec HR_Contract_CheckError @Users=@Users,@UserID=" + SystemUsers.UserID + " \n";
            ParameterList Pl = new ParameterList();
            // The ID string is bound as a BigInt parameter.
            Pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            ReturnCode Code = DataSource.Execute(Sql, Pl);
            // Only this method's local parameter list is cleared after execution.
            Pl.clareParameters();
            return Code;
        }
        #endregion

        #region 更新合同信息
        /// <summary>
        /// 更新合同信息
        /// </summary>
        /// <param Name="contractCode">合同编号</param>
        /// <param Name="status">合同状态</param>
        /// <param Name="signDate">签署日期</param>
        /// <param Name="beginDate">合同开始日期</param>
        /// <param Name="endDate">合同结束日期</param>
        /// <param name="remark">相关备注</param>
        /// <param name="contractType">合同类型</param>
        /// <param name="isAgreement">是否有协议</param>
        /// <param name="probationDate">试用期截止日期</param>
        /// <param name="Id">合同ID</param>
        public int update(string contractCode, string status, string signDate, string beginDate, string endDate,
                        string remark, string contractType, string contractTimeType, string isAgreement, string probationDate, string Id)
        {
            // The same optional-argument rules as @add apply, but status is only sent when it is
            // given. signDate and beginDate are always added, even when null.
            if (contractCode != null)
                Parameters.addParameter("@contractCode", contractCode);
            if (status != null)
            {
                Parameters.addParameter("@status", status);
            }
            Parameters.addParameter("@signDate", signDate);
            Parameters.addParameter("@beginDate", beginDate);

            if (endDate != null && !endDate.Equals(""))
            {
                Parameters.addParameter("@endDate", endDate);
            }
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            if (contractType != null)
                Parameters.addParameter("@contractType", contractType);
            if (contractTimeType != null)
                Parameters.addParameter("@contractTimeType", contractTimeType);
            if (isAgreement != null)
                Parameters.addParameter("@isAgreement", isAgreement);
            if (probationDate != null && !probationDate.Trim().Equals(""))
                Parameters.addParameter("@probationDate", probationDate);

            // Convert.ToInt64 turns Id into a number before it enters the condition, so a
            // non-numeric Id throws FormatException before any SQL runs.
            Parameters.addConditions("AND", "ID=" + Convert.ToInt64(Id));
            // submit applies the collected values as a modify on HR_Contract and writes a log
            // entry of type 日志.
            return submit(OperatorType.Modify, LoggerType.日志);
        }
        #endregion

        /// <summary>
        /// 解除合同
        /// </summary>
        /// <param name="BalkDate">解除合同的日期</param>
        /// <param name="remark">备注</param>
        /// <param name="ID">合同ID</param>
        /// <returns></returns>
        public int Balk(string BalkDate, string remark, string ID)
        {
            // Ends one contract by ID: Status becomes 3 with the given BalkDate. Unlike the
            // two-argument Balk, it ignores the current status, sets no BalkCause and calls submit
            // without a log type.
            Parameters.addParameter("@status", "3");
            Parameters.addParameter("@BalkDate", BalkDate);
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            // The contract ID is converted to a number before being placed in the condition text.
            Parameters.addConditions("AND", "ID=" + Convert.ToInt64(ID));
            return submit(OperatorType.Modify);
        }


        #endregion
		
		#endregion
	}
}
