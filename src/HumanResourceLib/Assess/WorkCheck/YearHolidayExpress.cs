/*
 * Keeps annual-leave level rules in the database and turns rule rows into SQL. Save rewrites
 * HR_YearExpress_Level and HR_YearExpress_LevelList as one batch script. In that script,
 * GetInsertSql writes each level row and sets @ID to its identity, and GetExpressLevelList then
 * adds detail rows that point at that @ID. SaveNewExpress reads JSON ExpressDetail rows and
 * rebuilds HR_WorkCheckYearExpress_Result and HR_WorkCheckYearExpress_Condition. It also uses
 * GetExpress, GetTypeName and GetMarkName to build a SQL CASE expression, which it stores in
 * System_ParamValue. The query, log and naming methods read these tables back or describe their
 * rows as text.
 */
using System;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;

namespace HumanResourceLib.Assess.WorkCheck
{
    public class WorkYearSepExpress:BusinessBase
    {
        /// <summary>
        /// Passes the table name "HR_YearExpress_Level" to BusinessBase.
        /// </summary>
        public WorkYearSepExpress()
            : base("HR_YearExpress_Level")
        {}

        /// <summary>
        /// Condition is appended as-is after "Where 1=1", so it must begin with a connector such as
        /// " AND ...". A null or empty Condition returns every row, ordered by ID.
        /// </summary>
        public DataTable Query( string Condition)
        {
            string SQL = @"SELECT A.*  FROM HR_YearExpress_Level A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
                SQL += Condition;
            SQL += " ORDER BY  A.ID ";

            DataTable tab = new DataTable();
            DataSource.Query(SQL, null, tab);
            return tab;
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString, string condition)
        {
            ReturnCode ret = new ReturnCode();
            DataTable tab = new DataTable();
            StringBuilder sql = new StringBuilder();
            try
            {
                // Each record in SaveString is one segment between 'ζ' characters, and
                // Str2HashTable parses it into a Hashtable of column to value. Blank segments are
                // skipped below.
                string[] sArray = SaveString.Split(new Char[] { 'ζ' });
                // The script first deletes the detail rows whose parent matches condition and then
                // the parent rows, with the same condition text in both. @ID is declared once
                // here, and each level insert resets it. For two segments the script is: delete,
                // delete, declare, insert level 1, set @ID, detail inserts, insert level 2, set
                // @ID, detail inserts.
                sql.Append("\nDelete From HR_YearExpress_LevelList where ExpressLevelID in (select ID from HR_YearExpress_Level where 1=1 " + condition + ") \n" +
                    "Delete from HR_YearExpress_Level where 1=1 " + condition + "\n" +
                    "Declare @ID bigint \n");
                for (int i = 0; i < sArray.Length; i++)
                {
                    if (sArray[i].Trim().Length > 0)
                    {
                        //取得一行的数据
                        Hashtable ht = PublicFunction.Str2HashTable(sArray[i]);
                        //添加新增人员
                        ht.Add("CreateUserID", SystemUsers.UserID.ToString());
                        //生成插入语句
                        sql.Append(this.GetInsertSql(ht, "HR_YearExpress_Level"));
                        // CreateUserID is removed before the detail statements are built, because
                        // GetExpressLevelList turns every key except four into LevelList rows.
                        ht.Remove("CreateUserID");
                        //生成明细语句
                        sql.Append(this.GetExpressLevelList(ht));
                    }
                }
                // The delete prefix is appended before the loop. So if no segment holds data, the
                // batch still runs and only removes the rows that match condition.
                if (sql.Length > 0)
                {
                    // The deletes and all inserts go to the database in one Execute call, and its
                    // ReturnCode becomes the method's result.
                    ret = DataSource.Execute(sql.ToString(), null);
                }
                // 写入操作日志;
                new SystemOperationLog().add(string.Format("特殊年休假公式保存成功,保存结果为：{0}", SaveString));
                
            }
            catch (Exception err)
            {
                // Any exception is turned into Code -100 with the exception message and logged
                // with the input, and the success log above is skipped. This covers a parse error,
                // a null SaveString or a failure in Execute.
                ret.Code = -100;
                ret.Summary = err.Message;
                new SystemOperationLog().add(string.Format("特殊年休假公式保存失败,失败原因：{0},保存参数：{1}", err.Message, SaveString));
            }

            return ret;
        }

        /// <summary>
        /// 生成插入Sql语句
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="Tablename"></param>
        /// <returns></returns>
        public string GetInsertSql(Hashtable ht, string TableName)
        {
            StringBuilder sql = new StringBuilder();
            StringBuilder col = new StringBuilder();
            StringBuilder val = new StringBuilder();
            // TableName is written directly into the statement text.
            sql.Append("Insert Into " + TableName + "\n(");
            IDictionaryEnumerator ide = ht.GetEnumerator();
            // Column names and values are appended in the same pass over the Hashtable, so they
            // stay in matching positions whatever order it enumerates in.
            while (ide.MoveNext())
            {
                //写字段
                col.Append("[" + PublicFuction.CStrToSqlStr(ide.Key.ToString()) + "],");

                // An empty value becomes NULL. "getdate()" in any letter case becomes the server's
                // GetDate(). A value matching ^@\w+$, such as "@ID", is written unquoted as a SQL
                // variable. Anything else is quoted. For example, {Express:"a*2", Remark:""} gives
                // ([Express],[Remark]) Values('a*2',NULL).
                if (!ide.Value.ToString().Equals(""))
                {
                    switch (ide.Value.ToString().ToLower())
                    {
                        case "getdate()": //判断是否要直接写getdate()时间
                            val.Append("GetDate(),");
                            break;
                        default:
                            //判断要写入的时间是否为函数，是，直接写入，不是，转换为SqlStr后写入
                            if (System.Text.RegularExpressions.Regex.IsMatch(ide.Value.ToString(), @"^@\w+$"))
                                val.Append(PublicFuction.CStrToSqlStr(ide.Value.ToString()) + ",");
                            else
                                val.Append("'" + PublicFuction.CStrToSqlStr(ide.Value.ToString()) + "',");
                            break;
                    }
                }
                else
                {//为空写推NULL
                    val.Append("NULL,");
                }
            }

            // This drops the trailing commas. An empty Hashtable produces no INSERT, but the
            // SCOPE_IDENTITY line is still appended.
            if (!col.ToString().Equals(""))
            {
                sql.Append(col.ToString().Substring(0, col.ToString().Length - 1) + "\n)Values(\n"
                       + val.ToString().Substring(0, val.ToString().Length - 1) + ")\n");
            }
            // This sets @ID to the identity created by the insert just above it. The calling
            // script must already have declared @ID, as Save does in its prefix.
            sql.Append("Select @ID=SCOPE_IDENTITY() \n");
            return sql.ToString();
        }

        /// <summary>
        /// 生成插入明细的语句
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public System.Text.StringBuilder GetExpressLevelList(Hashtable ht)
        {
            StringBuilder sql = new StringBuilder();
            IDictionaryEnumerator ide = ht.GetEnumerator();
            while (ide.MoveNext())
            {
                // These four keys are columns of the level row itself. Every other key is treated
                // as a detail type, and its value as a list of IDs.
                if (!ide.Key.ToString().Equals("Express") && !ide.Key.ToString().Equals("LastSumExpress")
                    && !ide.Key.ToString().Equals("IsYearClear") && !ide.Key.ToString().Equals("IsHolidayClear"))
                {
                    // The value is passed through FormatIN, and a key whose formatted value is
                    // empty gets no detail rows.
                    string strsql = PublicFuction.FormatIN(ide.Value.ToString());
                    if (!string.IsNullOrEmpty(strsql))
                    {
                        // Each key produces one INSERT...SELECT. It adds one LevelList row per F1
                        // value returned by dbo.f_splitstr, linked to @ID from the preceding
                        // GetInsertSql, with the key name as TypeID.
                        sql.Append("Insert Into HR_YearExpress_LevelList(ExpressLevelID,TypeID,[SID])\n"
                            + "Select @ID,'" + SqlText(ide.Key) + "',F1 From dbo.f_splitstr('" + strsql + "',',')  \n");
                    }
                }
            }
            return sql;
        }



        /// <summary>
        /// 保存LOG
        /// </summary>
        /// <param name="SaveString"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public ReturnCode SaveLog(string SaveString, string Type)
        {
            // This method has no try/catch, so an exception from Execute reaches the caller.
            ReturnCode ret = new ReturnCode();
            StringBuilder sql = new StringBuilder();

            Hashtable ht = new Hashtable();
            ht.Add("CreateUserID", SystemUsers.UserID.ToString());
            ht.Add("Summary", SaveString);
            // IsYearClear is only written when Type is non-empty. Otherwise that column is left
            // out of the insert.
            if (!string.IsNullOrEmpty(Type))
            {
                ht.Add("IsYearClear", Type);
            }
            // This statement is built by PublicFunction.GetInsertSql, not by this class's
            // GetInsertSql.
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_YearExpress_LevelLog"));

            ret = DataSource.Execute(sql.ToString(), null);
            return ret;
        }

        // 年休假计算规则执行LOG
        public DataTable QueryLog(string Condition, int PageSize, int PageIndex)
        {
            // Joins each log row to System_Users so the result carries CreateUserName next to the
            // log columns.
            string strFields = @" A.*,U.UserName AS CreateUserName 
";
            string strTables = @" HR_YearExpress_LevelLog A WITH(NOLOCK)  
 LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.CreateUserID=U.UserID 
";
            string strOrderby = " A.ID";
            int PageRecordsCount = 1;//一次需要返回的记录总数
            DataTable tab = new DataTable();
            // Condition, the page size and the page index are passed to Query_Page, and the page
            // is returned through the out table.
            DataSource.Query_Page(strTables, strFields, strOrderby, Condition, PageSize, PageIndex, PageRecordsCount, out tab);
            return tab;
        }

        /// <summary>
        /// 保存新的年休假计算公式
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode SaveNewExpress(string SaveString)
        {
            ReturnCode ret = new ReturnCode();
            // Each JSON element is one condition of a rule, grouped by RowID. A new group starts
            // only when RowID differs from the previous element's, so elements of the same rule
            // must be adjacent.
            List<ExpressDetail> List = JsonConvert.DeserializeObject<List<ExpressDetail>>(SaveString);
            // Both tables are cleared with no filter, so every save replaces the whole rule set.
            // @ID is declared once and reset for each result row.
            string sql = @"DECLARE @ID BIGINT 
 DELETE FROM HR_WorkCheckYearExpress_Condition 
 DELETE FROM HR_WorkCheckYearExpress_Result  
";
            string SqlStr = "";
            Hashtable ht = new Hashtable();
            if (List.Count > 0)
            {
                // RowID 0 is the "no group yet" value, so an element opens a group only when its
                // RowID is non-zero and differs from the current one.
                long RowID = 0;
                for (int i = 0, j = List.Count; i < j; i++)
                {
                    // When a new group starts, this writes one result row, with the element's
                    // Result as Express and RowID as OrderID, and captures its @ID. GetExpress
                    // then builds the WHEN text from every element in the list with that RowID.
                    if (RowID != List[i].RowID)
                    {
                        RowID = List[i].RowID;
                        sql = sql + @" INSERT INTO  HR_WorkCheckYearExpress_Result(Express,OrderID,CreateUserID,CreateTime) 
 VALUES('" + SqlText(List[i].Result) + @"','" + RowID + @"','" + SystemUsers.UserID + @"',GETDATE()) 
";
                        sql += @" SELECT @ID=SCOPE_IDENTITY() 
";
                        string strThen = GetExpress(List, RowID.ToString());
                        if (strThen == "")
                        {
                            // A rule with no conditions gets WHEN 1=1, which always matches.
                            // Because CASE checks branches in order, any rules after it are never
                            // reached.
                            strThen = " WHEN 1=1 ";
                        }
                        SqlStr += strThen + @" THEN '" + SqlText(List[i].Result) + @"'";
                    }
                    // Only elements with OrderID above 0 get a condition row. GetExpress still
                    // puts every element of the group into the WHEN text, whatever its OrderID.
                    if (List[i].OrderID > 0)
                    {
                        sql += @" INSERT INTO HR_WorkCheckYearExpress_Condition(ResultID,TypeID,Mark,ContentID,ContentName, 
      OrderID,CreateUserID,CreateTime) 
 VALUES(@ID,'" + SqlText(List[i].TypeID) + @"','" + SqlText(List[i].Mark) + @"','" + SqlText(List[i].ContentID) + @"', 
'" + SqlText(List[i].ContentName) + @"','" + List[i].OrderID + @"','" + SystemUsers.UserID + @"',GETDATE())";
                    }
                }
            }
            if (SqlStr != "")
            {
                // Example: rule 1 (TypeID 2, Mark 3, ContentID "5,7", Result "10") and rule 2 (no
                // conditions, Result "5") give "CASE  WHEN U.DepartmentID  IN (5,7) THEN '10' WHEN
                // 1=1  THEN '5' ELSE 0 END".
                SqlStr = "CASE " + SqlStr + " ELSE 0 END";
                // Quotes are doubled twice: once for Result inside the CASE text and once more
                // because the whole CASE is itself a string literal. The CASE names columns
                // through the aliases U, A and tc, so the query that runs it has to define them.
                sql = sql + @" UPDATE System_ParamValue SET ParamText='" + SqlText(SqlStr) + "' Where ParamTypeID='10401505' And ParamValueID=1";
            }
            // With an empty list, SqlStr stays empty, so only the two deletes run and the
            // parameter text is left unchanged.
            ret = DataSource.Execute(sql, null);
            return ret;
        }

        /// <summary>
        /// 获取判断条件
        /// </summary>
        /// <param name="List"></param>
        /// <returns></returns>
        public string GetExpress(List<ExpressDetail> List, string RowID)
        {
            // Compares RowIDs as strings. The first matching element opens the text with WHEN, and
            // every later one adds AND. If nothing matches, the result is "" and the caller
            // substitutes WHEN 1=1.
            string strVal = "";
            bool IsWhen = true;
            if (List.Count > 0)
            {
                for (int i = 0, j = List.Count; i < j; i++)
                {
                    if (RowID == List[i].RowID.ToString())
                    {
                        if (IsWhen)
                        {
                            strVal = strVal + " WHEN " + GetTypeName(List[i].TypeID) + " " + GetMarkName(List[i].TypeID, List[i].Mark, List[i].ContentID, List[i].ContentName);
                            IsWhen = false;
                        }
                        else
                        {
                            strVal = strVal + " AND " + GetTypeName(List[i].TypeID) + " " + GetMarkName(List[i].TypeID, List[i].Mark, List[i].ContentID, List[i].ContentName);
                        }
                    }
                }
            }
            return strVal;
        }

        /// <summary>
        /// 获取类型对应的数据库表的字段
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public string GetTypeName(string TypeID)
        {
            // Maps a condition TypeID to the column it tests. Any TypeID outside "1" to "17"
            // returns "", which leaves the condition without a column.
            string strVal = "";
            switch (TypeID)
            {
                case "1"://员工
                    strVal = "U.UserID";
                    break;
                case "2"://部门
                    strVal = "U.DepartmentID";
                    break;
                case "3"://岗位
                    strVal = "U.Post";
                    break;
                case "4"://职位
                    strVal = "U.Business";
                    break;
                case "5"://职级
                    strVal = "U.GradeLevel";
                    break;
                case "6"://用工类型
                    strVal = "U.WorkType";
                    break;
                case "7"://员工类型
                    strVal = "U.UserType";
                    break;
                case "8"://入职日期
                    strVal = "A.[入职日期]";
                    break;
                case "9"://转正日期
                    strVal = "A.[转正日期]";
                    break;
                case "10"://婚否
                    strVal = "U.Children";
                    break;
                case "11"://入职前工龄
                    strVal = "A.[入职前工龄]";
                    break;
                case "12"://工龄
                    strVal = "A.[工龄]";
                    break;
                case "13"://考核年度
                    strVal = "A.[年度]";
                    break;
                case "14"://上年剩余年休
                    strVal = "A.[上年剩余年休]";
                    break;
                case "15"://上年剩余调休
                    strVal = "A.[上年剩余调休]";
                    break;
                case "16"://病假
                    strVal = "tc.[病假]";
                    break;
                case "17"://事假
                    strVal = "tc.[事假]";
                    break;
            }
            return strVal;
        }

        /// <summary>
        /// 获取Sql语句中的符号
        /// </summary>
        /// <param name="TypeID"></param>
        /// <param name="ContentID"></param>
        /// <returns></returns>
        public string GetMarkName(string TypeID, string Mark, string ContentID, string ContentName)
        {
            // For TypeIDs 1 to 7, Mark "3" gives IN and Mark "6" gives NOT IN over ContentID, and
            // other marks give "". For TypeIDs 8 to 17, Marks "1" to "6" give >, >=, =, <, <= and
            // != followed by ContentName, written without quotes. For example, TypeID 12, Mark 2
            // and ContentName 5 become "A.[工龄] >=5".
            string strVal = "";
            switch (TypeID)
            {
                case "1"://员工
                case "2"://部门
                case "3"://岗位
                case "4"://职位
                case "5"://职级
                case "6"://用工类型
                case "7"://员工类型
                    if (Mark == "3")
                    {
                        strVal = " IN (" + ContentID + ")";
                    }
                    else if (Mark == "6")
                    {
                        strVal = " NOT IN (" + ContentID + ")";
                    }
                    break;
                case "8"://入职日期
                case "9"://转正日期
                case "10"://婚否
                case "11"://入职前工龄
                case "12"://工龄
                case "13"://考核年度
                case "14"://上年剩余年休
                case "15"://上年剩余调休
                case "16"://病假
                case "17"://事假
                    switch (Mark)
                    {
                        case "1":
                            strVal = ">" + ContentName;
                            break;
                        case "2":
                            strVal = ">=" + ContentName;
                            break;
                        case "3":
                            strVal = "=" + ContentName;
                            break;
                        case "4":
                            strVal = "<" + ContentName;
                            break;
                        case "5":
                            strVal = "<=" + ContentName;
                            break;
                        case "6":
                            strVal = "!=" + ContentName;
                            break;
                    }
                    break;
            }
            return strVal;
        }

        /// <summary>
        /// 获取规则设置摘要
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="RowID"></param>
        /// <returns></returns>
        public string GetLogSummary(Hashtable ht, string RowID)
        {
            // Builds a readable line for one level row. A missing key leaves its segment empty,
            // the ID-list keys are turned into names through GetName, and Remark goes through
            // Str2Html.
            StringBuilder sql = new StringBuilder();
            sql.Append(string.Format("第{0}个计算公式: ", RowID));
            sql.Append(string.Format("{0},", ht.Contains("Express") ? ht["Express"].ToString() : ""));
            sql.Append(string.Format("部门:{0},", ht.Contains("DepartmentID") ? this.GetName("DepartmentID", ht["DepartmentID"].ToString()) : ""));
            sql.Append(string.Format("员工:{0},", ht.Contains("Users") ? this.GetName("Users", ht["Users"].ToString()) : ""));
            sql.Append(string.Format("岗位:{0},", ht.Contains("PostID") ? this.GetName("PostID", ht["PostID"].ToString()) : ""));
            sql.Append(string.Format("职位:{0},", ht.Contains("BusinessID") ? this.GetName("BusinessID", ht["BusinessID"].ToString()) : ""));
            sql.Append(string.Format("职级:{0},", ht.Contains("GradeLevelID") ? this.GetName("GradeLevelID", ht["GradeLevelID"].ToString()) : ""));
            sql.Append(string.Format("用工类型:{0},", ht.Contains("WorkTypeID") ? this.GetName("WorkTypeID", ht["WorkTypeID"].ToString()) : ""));
            sql.Append(string.Format("员工类型:{0},", ht.Contains("UserTypeID") ? this.GetName("UserTypeID", ht["UserTypeID"].ToString()) : ""));
            sql.Append(string.Format("备注:{0};", ht.Contains("Remark") ? PublicFunction.Str2Html(ht["Remark"].ToString()) : ""));

            return sql.ToString();
        }


        /// <summary>
        /// 获取名称
        /// </summary>
        /// <param name="Mark"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public string GetName(string Mark, string str)
        {

            // An empty input is returned unchanged without a lookup.
            if (str.Equals(string.Empty))
                return str;
            DataTable tab = new DataTable();
            // The FormatIN result is used in every lookup. For an unrecognised Mark, that
            // formatted string is returned instead of a name.
            str = PublicFuction.FormatIN(str);
            switch (Mark)
            {
                case "DepartmentID"://部门
                    // Each case looks up the listed IDs and returns the values of one name column
                    // through Table2Str. The ParamValue cases differ only in their ParamTypeID
                    // filter.
                    tab = new SystemDepartment().Query(" And A.DepartmentID IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "DepartmentName");
                    break;
                case "Users"://用户
                    tab = new SystemUsers().Query(" And A.UserID IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "UserName");
                    break;
                case "PostID"://岗位
                    tab = new SystemParamValue().query(@" AND A.ParamTypeID='30' And A.ParamValue IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "ParamValueName");
                    break;
                case "BusinessID"://职位
                    tab = new SystemParamValue().query(@" AND A.ParamTypeID='10400501' And A.ParamValue IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "ParamValueName");
                    break;
                case "GradeLevelID"://职级
                    tab = new SystemParamValue().query(@" AND A.ParamTypeID='1040051170' And A.ParamValue IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "ParamValueName");
                    break;
                case "WorkTypeID"://用工类型
                    tab = new SystemParamValue().query(@" AND A.ParamTypeID='28' And A.ParamValue IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "ParamValueName");
                    break;
                case "UserTypeID"://员工类型
                    tab = new SystemParamValue().query(@" AND A.ParamTypeID='10405009' And A.ParamValue IN(" + str + ")");
                    str = PublicFunction.Table2Str(tab, "ParamValueName");
                    break;
            }
            return str;
        }

        /// <summary>
        /// 读取结果集表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryExpress()
        {
            DataTable tab = new DataTable();
            // Result rows come back in OrderID order, which SaveNewExpress set from RowID, so they
            // follow the order of the CASE branches.
            string sql = @"SELECT A.* 
 FROM HR_WorkCheckYearExpress_Result A WITH(NOLOCK) 
 ORDER BY A.OrderID";
            DataSource.Query(sql, null, tab);
            return tab;
        }

        /// <summary>
        /// 读取公式表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryExpressDetail()
        {
            DataTable tab = new DataTable();
            // Condition rows from all rules are sorted together by their own OrderID. ResultID
            // links each one back to its result row.
            string sql = @"SELECT A.* 
 FROM HR_WorkCheckYearExpress_Condition A WITH(NOLOCK) 
 ORDER BY A.OrderID";
            DataSource.Query(sql, null, tab);
            return tab;
        }

        /// <summary>
        /// 转换为Sql字符串值(单引号转义)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // Doubles single quotes for use inside a SQL string literal, so "O'Neil" becomes
            // "O''Neil". Convert.ToString turns a null value into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

    }
}
