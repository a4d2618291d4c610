/*
 * Reads and writes family-member rows of employees in HR_FamilyInfo. The query methods and the
 * string-based Save and Delete build SQL and run it through COSystemLib.DataSource. add, update,
 * delete and findAll instead fill the inherited Parameters collection and hand an operation type
 * to the base submit. Several queries compute Age from the year of Birthday when it is set, and
 * fall back to the stored Age otherwise. GetFamilyBirthdayByUserID picks members whose birthdays
 * fall in a reminder window read from System_WakeSetup.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;

namespace HumanResourceLib.HumanInfo
{
	/// <summary>
	/// 员工家庭信息功能
	/// </summary>
	public class FamilyInfo : COSystemLib.BusinessBase 
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public FamilyInfo() : base("HR_FamilyInfo")
		{
		}

        /// <summary>
        /// A null or empty userId adds no WHERE clause, so family rows of all employees are
        /// returned. Rows are sorted by the relation's OrderStr, then by ID.
        /// </summary>
        public DataTable findByUserID(string userId)
        {
            // Age subtracts only year numbers, so a member whose birthday is still ahead this year
            // is already counted one year older.
            string sSql = " SELECT  A.ID,A.UserID,A.MemberName,A.Relation,A.RelationId,R.RelationName,A.HISID, CASE WHEN A.Birthday IS NOT NULL THEN CONVERT(VARCHAR(30), DATEPART(YEAR,GETDATE())-DATEPART(YEAR,A.Birthday)) ELSE A.Age END Age,A.WorkDep,A.Phone,A.Mobile,A.RegisterPerson,A.RegisterDateTime,A.Birthday,A.FileID,P.ParamValueName AS BankName,A.BankCode,A.Bank, D.UserName AS RegisterPersonName,A.Addresss,A.ZipCode,A.Polity,P2.ParamValueName AS PolityName,A.Post,CONVERT(VARCHAR(10),A.Birthday,120) BirthdayDateTime  FROM HR_FamilyInfo A WITH(NOLOCK) ";
            sSql += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            // Bank and Polity codes are turned into display names using System_ParamValue rows of
            // two fixed parameter types.
            sSql += " LEFT JOIN System_ParamValue P WITH(NOLOCK) ON A.Bank = P.ParamValue and P.ParamTypeID='29' \n";
            sSql += " LEFT JOIN System_ParamValue P2 WITH(NOLOCK) ON A.Polity = P2.ParamValue and P2.ParamTypeID='16' \n";
            sSql += " LEFT JOIN CRM_CustomerRelationSet R WITH(NOLOCK) ON R.ID = A.relationID \n";
            COSystemLib.Base.ParameterList pl = null;
            if (userId != null && !userId.Equals(""))
            {
                sSql = sSql + " WHERE A.userId = @UserID";
                pl = new COSystemLib.Base.ParameterList();
                pl.addParameter("@UserID", SqlDbType.VarChar, 0, userId);
            }
            sSql += " Order by R.OrderStr,A.ID ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, pl, dt);
            return dt;
        }

		/// <summary>
		/// 查询家庭信息功能
		/// </summary>
		public override int findAll()
		{
			// Delegates entirely to the base submit with a QUERY operation.
			return submit(OperatorType.QUERY);
		}

        /// <summary>
        /// Each Birthday is moved into the current year by adding the year difference. TimeType '1'
        /// keeps birthdays in the current week, and '2' keeps those in the current month. '0' or
        /// null keeps birthdays from 0 to BeForeDays days ahead: with BeForeDays 7, one 3 days away
        /// is kept and yesterday's (-1) is dropped. A null Birthday is never kept.
        /// </summary>
        public DataTable GetFamilyBirthdayByUserID(string userId)
        {
            // B holds BeForeDays and TimeType from one setup row with WakeType '50'. The
            // candidates are the newest such row for one of the current user's roles and the
            // newest such row overall. The user ID is joined into the text. With no setup row, B's
            // columns are null, BETWEEN against null is not true, and no member is returned.
            string sSql = " SELECT  A.ID,A.UserID,A.MemberName,A.Relation,CASE WHEN A.Birthday IS NOT NULL THEN CONVERT(VARCHAR(30), DATEPART(YEAR,GETDATE())-DATEPART(YEAR,A.Birthday)) ELSE A.Age END Age,A.WorkDep,A.Phone,A.Mobile,A.RegisterPerson,A.RegisterDateTime,A.Birthday,D.UserName AS RegisterPersonName,A.Addresss,A.ZipCode FROM HR_FamilyInfo A WITH(NOLOCK) " +
                                 " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n" +
" Left Join ( \n" +
"\t        Select top 1 BeForeDays ,TimeType FROM System_WakeSetup Where ID IN( \n" +
"\t\t\t    Select ID From (Select top 1 ID From System_WakeSetup Where WakeType='50'  And Roles IN (Select Convert(varchar(20),RoleID) From System_RoleUser Where UserID=" + COSystemLib.Ado.SystemUsers.UserID + " )  Order By ID Desc) T1  \n" +
"\t\t\t\tUNION\n" +
"\t\t\t\tSelect ID From (Select top 1 ID From System_WakeSetup Where WakeType='50'  Order By ID Desc) T2 \n" +
"\t\t\t)\n" +
"\t\t) B On 1=1  \n"+
"\t\tWhere CASE WHEN A.Birthday IS NULL THEN 0 \n"+
"             WHEN((DATEDIFF(week,GetDate(),DATEADD(year,(Year(GetDate())-Year(A.Birthday)),A.Birthday))=0 And B.TimeType='1') \n" +
"                 or (DATEDIFF(month,GetDate(),DATEADD(year,(Year(GetDate())-Year(A.Birthday)),A.Birthday))=0 And B.TimeType='2') \n" +
"                 or (DATEDIFF(day,GetDate(),DATEADD(year,(Year(GetDate())-Year(A.Birthday)),A.Birthday)) BETWEEN 0 And  B.BeForeDays And IsNull(B.TimeType,'0')='0')) THEN 1 \n" +
"             ELSE 0 END = 1 ";

            COSystemLib.Base.ParameterList pl = null;
            if (userId != null && !userId.Equals(""))
            {
                // userId here is a comma-separated list of user IDs split by f_splitstr. Null or
                // empty applies no user filter.
                sSql = sSql + " and A.userId in(SELECT F1 FROM dbo.f_splitstr(@UserIDs,','))";
                pl = new COSystemLib.Base.ParameterList();
                pl.addParameter("@UserIDs", SqlDbType.VarChar, 0, userId);
            }

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, pl, dt);
            return dt;
        }

        /// <summary>
        /// Condition is appended after Where 1=1, so it must begin with And. A null Condition
        /// throws at Equals before any query runs.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string sql = " SELECT  A.ID,A.UserID,A.MemberName,A.Relation,A.RelationId,CASE WHEN A.Birthday IS NOT NULL THEN CONVERT(VARCHAR(30), DATEPART(YEAR,GETDATE())-DATEPART(YEAR,A.Birthday)) ELSE A.Age END Age,A.WorkDep,A.Phone,A.Mobile,A.RegisterPerson,A.RegisterDateTime,A.Birthday,P.ParamValueName AS BankName,A.BankCode,A.Bank, D.UserName AS RegisterPersonName,A.Addresss,A.ZipCode FROM HR_FamilyInfo A WITH(NOLOCK) ";
            sql += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            sql += " LEFT JOIN System_ParamValue P WITH(NOLOCK) ON A.Bank = P.ParamValue and P.ParamTypeID='29' \n";
            sql += " Where 1=1 \n";
            if (!Condition.Equals(""))
            {
                sql += Condition;
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString">数据字符串参数</param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Save(string SaveString)
        {
            COSystemLib.Base.ReturnCode _returncode = new COSystemLib.Base.ReturnCode();
            StringBuilder SQLStr = new StringBuilder();
            try
            {
                // Only the text before the first 'ζ' is used, and Str2HashTable turns it into the
                // column values. An "ID" key means an update of that row, and the key is removed
                // so it is not written as a column. Without that key a new row is inserted. Both
                // paths stamp the current user and the current time.
                string[] _para = SaveString.Split('ζ');
                Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(_para[0]);

                if (ht["ID"] != null)
                {
                    long _ID = COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    ht.Add("RegisterPerson", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("RegisterDateTime", System.DateTime.Now.ToString());
                    SQLStr.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "HR_FamilyInfo", _ID));
                }
                else
                {
                    ht.Add("RegisterPerson", COSystemLib.Ado.SystemUsers.UserID.ToString());
                    ht.Add("RegisterDateTime", System.DateTime.Now.ToString());
                    SQLStr.Append(COSystemLib.Base.PublicFunction.GetInsertSql(ht, "HR_FamilyInfo"));
                }
                if (SQLStr.Length > 0)
                    _returncode = COSystemLib.DataSource.Execute(SQLStr.ToString(), null);
            }
            catch (Exception ex)
            {
                // Any exception from parsing, building the SQL or executing it, including a
                // duplicate key in ht.Add, is returned as Code -100 with the exception message.
                _returncode.Code = -100;
                _returncode.Summary = ex.Message;
            }
            return _returncode;
        }

        /// <summary>
        /// Only relation rows with InsertFlag = 1 are listed. Condition is appended as given and
        /// must begin with And.
        /// </summary>
        public DataTable RelationSet(string Condition)
        {
            string sql = " SELECT * FROM CRM_CustomerRelationSet";
            sql += " Where InsertFlag = 1 And 1=1 \n";
            if (!Condition.Equals(""))
            {
                sql += Condition;
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// ID is a comma-separated list, and every listed row is removed in one statement.
        /// </summary>
        public COSystemLib.Base.ReturnCode Delete(string ID)
        {
            COSystemLib.Base.ReturnCode _returncode = new COSystemLib.Base.ReturnCode();
            StringBuilder SQLStr = new StringBuilder();

            SQLStr.Append("Delete From HR_FamilyInfo Where ID in(SELECT F1 FROM dbo.f_splitstr(@IDs,','))");
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@IDs", SqlDbType.VarChar, 0, ID);

            _returncode = COSystemLib.DataSource.Execute(SQLStr.ToString(), pl);
            return _returncode;
        }

        /// <summary>
        /// Removes every family row carrying this HISID, whatever the number of rows.
        /// </summary>
        public COSystemLib.Base.ReturnCode DeleteForHIS(string HISID)
        {
            COSystemLib.Base.ReturnCode _returncode = new COSystemLib.Base.ReturnCode();
            StringBuilder SQLStr = new StringBuilder();

            SQLStr.Append("Delete From HR_FamilyInfo Where HISID=@HISID");
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@HISID", SqlDbType.VarChar, 0, HISID);

            _returncode = COSystemLib.DataSource.Execute(SQLStr.ToString(), pl);
            return _returncode;
        }

		/// <summary>
		/// 增加家庭信息记录
		/// </summary>
		/// <param name="userID">用户id</param>
		/// <param name="memberName">成员名称</param>
		/// <param name="relation">成员关系</param>
		/// <param name="age">年龄</param>
		/// <param name="workDep">工作单位</param>
		/// <param name="phone">联系电话</param>
		/// <param name="mobile">手机号</param>
		/// <param name="registerPerson">录入人</param>
		/// <returns>影响行数</returns>
		public int add( string userID, string memberName, string relation, string age,
			string workDep, string phone, string mobile, string registerPerson)
		{
			 
			// userID and registerPerson are always added, even when null. Each other argument adds
			// a parameter only when it is not null.
			Parameters.addParameter("@userID", userID);

			
            if (memberName != null)
			    Parameters.addParameter("@memberName", memberName);

		
            if (relation != null)
			    Parameters.addParameter("@relation", relation);

		
            if (age != null)
			    Parameters.addParameter("@age", age);

		
            if (workDep != null)
			    Parameters.addParameter("@workDep", workDep);

		
            if (phone != null)
			    Parameters.addParameter("@phone", phone);

		
            if (mobile != null)
			    Parameters.addParameter("@mobile", mobile);

			Parameters.addParameter("@registerPerson", registerPerson);

			// The registration time is the current time, formatted by CDateToStr.
			Parameters.addParameter("@registerDateTime", COSystemLib.Base.PublicFuction.CDateToStr(System.DateTime.Now));

			return submit(OperatorType.INSERT,LoggerType.CL201060101);
		}

		/// <summary>
		/// 删除家庭信息记录
		/// </summary>
		/// <param name="Id">家庭信息ID</param>
		/// <returns>影响行数</returns>
		public int delete(long Id)
		{
			// The condition is built from a long, so only a number goes into the ID clause.
			Parameters.addConditions("AND","ID="+Convert.ToString(Id));
			return submit(OperatorType.DELETE);
		}

		/// <summary>
		/// 修改家庭信息记录
		/// </summary>
		/// <param name="memberName">成员名称</param>
		/// <param name="relation">成员关系</param>
		/// <param name="age">年龄</param>
		/// <param name="workDep">工作单位</param>
		/// <param name="phone">联系电话</param>
		/// <param name="mobile">手机号</param>
		/// <param name="Id">家庭信息ID</param>
		/// <returns>影响行数</returns>
		public int update(string memberName, string relation, string age,
			string workDep, string phone, string mobile, string Id)
		{
			
            if (memberName != null)
			    Parameters.addParameter("@memberName", memberName);

			
            if (relation != null)
			    Parameters.addParameter("@relation", relation);

			
            if (age != null)
			    Parameters.addParameter("@age", age);

			
            if (workDep != null)
			    Parameters.addParameter("@workDep", workDep);

			
            if (phone != null)
			    Parameters.addParameter("@phone", phone);

			
            if (mobile != null)
			    Parameters.addParameter("@mobile", mobile);

			// Id is converted by CNullToInt64 before it goes into the condition. A null field
			// argument adds no parameter for that field.
			Parameters.addConditions("AND","ID="+Convert.ToString(COSystemLib.Base.PublicFuction.CNullToInt64(Id)));

			return submit(OperatorType.UPDATE,LoggerType.CL201060101);
		}

	}
}
