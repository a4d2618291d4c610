/*
 * Keeps two sets of abnormal-attendance rules in SQL Server: priority levels with their list rows,
 * and result formulas with their conditions. Save and SaveExpress each replace their tables whole.
 * Each builds one batch that first deletes the old rows, then inserts the new ones, reading
 * SCOPE_IDENTITY() into a declared @ID after every parent insert so the child inserts that follow
 * link to it. SaveExpress also compiles the formulas into one SQL CASE expression through
 * GetExpress, GetTypeName and GetMarkName, and stores it in a System_ParamValue row. The other
 * methods read these tables back, or write and page a log table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using Newtonsoft.Json;



namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 异常考勤公式
    /// </summary>
    public class WorkCheckSepExpress : BusinessBase
    {
        /// <summary>
        /// 自定义构造函数
        /// </summary>
        public WorkCheckSepExpress():base("HR_WorkCheckExpress_Level")
        {
        }

        /// <summary>
        /// 查询优先级公式
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // The "Where 1=1" lets a caller's Condition be appended as is, so a non-empty
            // Condition is expected to begin with a connective such as AND.
            string sql = @"SELECT A.*  FROM HR_WorkCheckExpress_Level A WITH(NOLOCK) 
 Where 1=1 
";
            if (!string.IsNullOrEmpty(Condition)) sql += Condition;
            sql += " ORDER BY  A.ID ";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 保存公式
        /// </summary>
        /// <param name="SaveString">保存参数</param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            DataTable dt = new DataTable();
            StringBuilder sbSQL = new StringBuilder();
            try
            {
                // Each 'ζ'-separated piece is one level; blank pieces are skipped below.
                string[] sExpressLevel = SaveString.Split('ζ');
                // The batch always starts with these deletes, so the Length check below always
                // passes and both tables are cleared even when no level is given.
                sbSQL.Append(
                    @"
Delete From HR_WorkCheckExpress_LevelList 
Delete HR_WorkCheckExpress_Level 
Declare @ID bigint 
");
                for (int i = 0; i < sExpressLevel.Length; i++)
                {
                    if (sExpressLevel[i].Trim().Length > 0)
                    {
                        Hashtable ht = PublicFunction.Str2HashTable(sExpressLevel[i]);
                        // CreateUserID goes only into the level row. It is removed again before
                        // GetExpressLevelList so it does not become a list row.
                        ht.Add("CreateUserID", SystemUsers.UserID.ToString());
                        // GetInsertSql ends with "Select @ID=SCOPE_IDENTITY()", so the list
                        // inserts appended next use this level's new ID; swapping these two
                        // appends would link them to the previous level.
                        sbSQL.Append(GetInsertSql(ht, "HR_WorkCheckExpress_Level"));
                        ht.Remove("CreateUserID");
                        sbSQL.Append(GetExpressLevelList(ht));
                    }
                }
                if (sbSQL.Length > 0)
                {
                    rc = DataSource.Execute(sbSQL.ToString(), null);
                }
                new SystemOperationLog().add(string.Format("特殊考勤公式保存成功,保存结果为：{0}",SaveString));
            }
            catch (Exception ex)
            {
                // Any exception, from parsing or from the database, is turned into Code -100 with
                // the message as Summary instead of being thrown.
                rc.Code = -100;
                rc.Summary = ex.Message;
                new SystemOperationLog().add(string.Format("特殊考勤公式保存失败,失败原因：{0},保存参数：{1}", 
                    ex.Message, SaveString));
            }
            return rc;
        }

        /// <summary>
        /// 获得插入语句
        /// </summary>
        /// <param name="ht">对应参数</param>
        /// <param name="TableName">表名</param>
        /// <returns></returns>
        public string GetInsertSql(Hashtable ht, string TableName)
        {
            StringBuilder sbCondition = new StringBuilder();
            StringBuilder sbInsert = new StringBuilder();
            StringBuilder sbValue = new StringBuilder();
            // Column names and values are built in two buffers during the same enumeration, so
            // their order matches even though Hashtable order is unspecified.
            sbCondition.Append("Insert Into " + TableName + "\n(");
            IDictionaryEnumerator denum = ht.GetEnumerator();
            while (denum.MoveNext())
            {
                sbInsert.Append("[" + PublicFuction.CStrToSqlStr(denum.Key.ToString()) + "],");
                // Each value is written in one of four ways: empty as NULL, "getdate()" in any
                // case as the server function, a bare variable such as "@ID" unquoted, and
                // anything else as a quoted literal.
                if (!denum.Value.ToString().Equals(""))
                {
                    switch (denum.Value.ToString().ToLower())
                    {
                        case "getdate()":
                            sbValue.Append("GetDate(),");
                            break;
                        default:
                            {
                                if (System.Text.RegularExpressions.Regex.IsMatch(denum.Value.ToString(), @"^@\w+$")) sbValue.Append(PublicFuction.CStrToSqlStr(denum.Value.ToString()) + ",");
                                else sbValue.Append("'" + PublicFuction.CStrToSqlStr(denum.Value.ToString()) + "',");
                                break;
                            }

                    }
                }
                else
                {
                    sbValue.Append("NULL,");
                }
            }
            if (!sbInsert.ToString().Equals(""))
            {
                // Both buffers end with a comma, which Substring trims. Example: {Name:"A",
                // Ref:"@ID", Note:""} gives ([Name],[Ref],[Note]) Values('A',@ID,NULL), in
                // enumeration order.
                sbCondition.Append(sbInsert.ToString().Substring(0, sbInsert.ToString().Length - 1) + "\n)Values(\n" + sbValue.ToString().Substring(0, sbValue.ToString().Length - 1) + ")\n");
            }
            // Appended even when there are no columns, so every call leaves @ID set by the batch's
            // last identity insert.
            sbCondition.Append("Select @ID=SCOPE_IDENTITY() \n");
            return sbCondition.ToString();
        }


        /// <summary>
        /// 获得条件表龙临时表
        /// </summary>
        /// <param name="ht">参数</param>
        /// <returns></returns>
        public StringBuilder GetExpressLevelList(Hashtable ht)
        {
            StringBuilder sbCondition = new StringBuilder();            
            IDictionaryEnumerator denum = ht.GetEnumerator();
            while (denum.MoveNext())
            {
                // The "Express" key is stored only in the level row; every other key becomes a
                // TypeID in the list table.
                if (!denum.Key.ToString().Equals("Express"))
                {
                    string sValue = PublicFuction.FormatIN(denum.Value.ToString());
                    if (!string.IsNullOrEmpty(sValue))
                    {
                        // Writes one list row per F1 value that dbo.f_splitstr returns for the
                        // formatted value and ',' separator, all tied to the @ID of the level
                        // inserted just before.
                        sbCondition.Append(@"Insert Into HR_WorkCheckExpress_LevelList(ExpressLevelID,TypeID,[SID])
Select @ID,'" + PublicFuction.CStrToSqlStr(denum.Key.ToString()) + @"',F1 From dbo.f_splitstr('" + sValue + @"',',')  
");
                    }
                }
            }
            return sbCondition;
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="SaveString">保存参数</param>
        /// <returns></returns>
        public ReturnCode SaveLog(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder sbSQL = new StringBuilder();
            Hashtable ht = new Hashtable();
            ht.Add("CreateUserID", SystemUsers.UserID.ToString());
            ht.Add("Summary", SaveString);
            // Uses PublicFunction.GetInsertSql, not this class's GetInsertSql, to build the
            // insert.
            sbSQL.Append(PublicFunction.GetInsertSql(ht, "HR_WorkCheckExpress_LevelLog"));
            rc = DataSource.Execute(sbSQL.ToString(), null);
            return rc;
        }

        /// <summary>
        /// 获得日志数据
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <param name="PageSize">每页条数</param>
        /// <param name="PageIndex">页码</param>
        /// <returns></returns>
        public DataTable QueryLog(string Condition, int PageSize, int PageIndex)
        {
            // The user name comes from a LEFT JOIN, so log rows whose CreateUserID has no user
            // still appear, with a null CreateUserName.
            string SqlCondition = @" A.*,U.UserName AS CreateUserName 
";
            string SqlTable = @" HR_WorkCheckExpress_LevelLog A WITH(NOLOCK)  
 LEFT JOIN dbo.System_Users U WITH(NOLOCK) ON A.CreateUserID=U.UserID 
";
            string SqlKey = " A.ID";
            int OrderType = 1;
            DataTable dt = new DataTable();
            DataSource.Query_Page(SqlTable, SqlCondition, SqlKey, Condition, PageSize, PageIndex, OrderType, out dt);
            return dt;
        }

        /// <summary>
        /// 保存公式
        /// </summary>
        /// <param name="SaveString">保存参数</param>
        /// <returns></returns>
        public ReturnCode SaveExpress(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            // Each ExpressDetail is one line of a formula: entries sharing a RowID form one
            // result, and those with OrderID above 0 are also its conditions.
            List<ExpressDetail> ls = JsonConvert.DeserializeObject<List<ExpressDetail>>(SaveString);

            string sql = "DECLARE @ID BIGINT DELETE FROM HR_WorkCheckExpress_Result \n DELETE FROM HR_WorkCheckExpress_Condition \n";
            // The CASE text is later embedded in a quoted literal in the UPDATE, so its quotes are
            // doubled here: '''' is stored as '', an empty string. This first branch blanks the
            // result for dates before hiring or after leaving.
            string sqlD = @"Case When [考勤日期]<[入职日期] OR [考勤日期]>[离职日期] Then '''' 
";
            if (ls.Count > 0)
            {
                long RowID = 0;
                #region 公式
                for (int i = 0, j = ls.Count; i < j; i++)
                {
                    #region 结果
                    // RowID starts at 0, so a new Result row starts whenever RowID differs from
                    // the previous entry. Entries with RowID 0 never start one.
                    if (RowID != ls[i].RowID)
                    {
                        RowID = ls[i].RowID;
                        sql += @" INSERT INTO  HR_WorkCheckExpress_Result(Express,OrderID,CreateUserID,CreateTime) 
 VALUES('" + ToSqlText(ls[i].Result) + "','" + RowID + "','" + SystemUsers.UserID + "',GETDATE())";
                        // Conditions inserted after this point attach to this result through @ID
                        // until the next RowID change.
                        sql += " SELECT @ID=SCOPE_IDENTITY() ";

                        #region 格式化公式
                        string sRow = GetExpress(ls, RowID.ToString());
                        // A result with no usable conditions becomes an unconditional WHEN 1=1
                        // branch. Branches are tried in list order, so it catches every row not
                        // matched by an earlier branch.
                        if (sRow == "")
                        {
                            sRow = " WHEN 1=1 ";
                        }
                        // Result is escaped twice because it sits in a literal inside the stored
                        // expression, which is itself inside the UPDATE literal. Example: O'K
                        // becomes O''''K here, is stored as 'O''K', and evaluates to O'K.
                        sqlD = sqlD + ToSqlText(sRow) + " THEN ''" + ToSqlText(ToSqlText(ls[i].Result)) + "''";
                        #endregion
                    }
                    #endregion
                    #region 条件
                    // Entries with OrderID 0 or below add no Condition row, but GetExpress still
                    // reads them when building the branch.
                    if (ls[i].OrderID > 0)
                    {

                        sql += @" INSERT INTO HR_WorkCheckExpress_Condition(ResultID,TypeID,Mark,ContentID,ContentName, 
      OrderID,CreateUserID,CreateTime) 
 VALUES(@ID,'" + ToSqlText(ls[i].TypeID) + "','" + ToSqlText(ls[i].Mark) + "','" + ToSqlText(ls[i].ContentID) + @"', 
'" + ToSqlText(ls[i].ContentName) + "','" + ls[i].OrderID + "','" + SystemUsers.UserID + @"',GETDATE())";
                    }
                    #endregion
                }
                #endregion
            }
            // Closes the CASE, so with an empty list only the date branch remains.
            sqlD += " END";

            // Overwrites the stored expression in the one parameter row picked by these IDs, in
            // the same batch as the deletes and inserts.
            sql = sql + " UPDATE System_ParamValue SET ParamText='" + sqlD + @"' Where ParamTypeID='10401518' And ParamValueID=1";//格式化公式
            rc = DataSource.Execute(sql, null);
            return rc;
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a T-SQL string literal; null becomes an
        /// empty string.
        /// </summary>
        private static string ToSqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Scans the whole list, not only adjacent entries, for the given RowID, comparing string
        /// forms. It joins each match as " WHEN" for the first and " AND" after that. Example:
        /// TypeID 2, Mark 3, ContentID "5,6", then TypeID 8, Mark 1, ContentName "2" gives " WHEN
        /// A.DepartmentID  IN (5,6) AND [迟到次数] &gt;2". No match gives "".
        /// </summary>
        public string GetExpress(List<ExpressDetail> List, string RowID)
        {
            string sRow = "";
            bool bo = true;
            if (List.Count > 0)
            {
                for (int i = 0, j = List.Count; i < j; i++)
                {
                    if (RowID == List[i].RowID.ToString())
                    {
                        //类型
                        //格式判断符
                        if (bo)
                        {
                            sRow = sRow + " WHEN " + GetTypeName(List[i].TypeID) + " " + GetMarkName(List[i].TypeID, List[i].Mark, List[i].ContentID, List[i].ContentName);
                            bo = false;
                        }
                        else
                        {
                            sRow = sRow + " AND " + GetTypeName(List[i].TypeID) + " " + GetMarkName(List[i].TypeID, List[i].Mark, List[i].ContentID, List[i].ContentName);
                        }

                    }
                }
            }
            return sRow;
        }

        /// <summary>
        /// Maps TypeID "1" to "15" to the column the condition tests. Types 1 to 5 use alias A; the
        /// rest are unqualified. Any other value gives "".
        /// </summary>
        public string GetTypeName(string TypeID)
        {
            string TypeName = "";
            switch (TypeID)
            {
                case "1"://员工
                    TypeName = "A.UserID";
                    break;
                case "2":
                    TypeName = "A.DepartmentID";
                    break;
                case "3":
                    TypeName = "A.[岗位]";
                    break;
                case "4":
                    TypeName = "A.[职位]";
                    break;
                case "5":
                    TypeName = "A.[职级]";
                    break;
                case "6":
                    TypeName = "[ClassID]";
                    break;
                case "7":
                    TypeName = "[班次类型ID]";
                    break;
                case "8":
                    TypeName = "[迟到次数]";
                    break;
                case "9":
                    TypeName = "[LateTimes]";
                    break;
                case "10":
                    TypeName = "[早退次数]";
                    break;
                case "11":
                    TypeName = "[LeaveEarlyTimes]";
                    break;
                case "12":
                    TypeName = "[缺卡次数]";
                    break;
                case "13":
                    TypeName = "[入职日期]";
                    break;
                case "14":
                    TypeName = "[转正日期]";
                    break;
                case "15":
                    TypeName = "[离职日期]";
                    break;
                default:
                    break;
            }
            return TypeName;
        }

        /// <summary>
        /// 获得公式判断符
        /// </summary>
        /// <param name="TypeID"></param>
        /// <param name="Mark"></param>
        /// <param name="ContentID"></param>
        /// <param name="ContentName"></param>
        /// <returns></returns>
        public string GetMarkName(string TypeID, string Mark, string ContentID, string ContentName)
        {
            string MarkName = "";
            switch (TypeID)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                    // For list-type conditions, Mark "3" and "6" pair with IN and NOT IN over
                    // ContentID, which is inserted verbatim as the list body; any other Mark gives
                    // "".
                    if (Mark == "3")//包括
                    {
                        MarkName = " IN (" + ContentID + ")";
                    }
                    else
                    {
                        if (Mark == "6")//不包括
                        {
                            MarkName = " NOT IN (" + ContentID + ")";
                        }
                    }
                    break;
                case "8"://迟到统计数
                case "9"://迟到统计时间
                case "10"://早退统计数
                case "11"://早退统计时间
                case "12"://缺卡统计数
                case "13"://入职
                case "14"://转正
                case "15"://离职
                    // Scalar conditions compare against ContentName, appended as is with no quotes
                    // added. Mark "3" and "6" mean = and != here, and Mark values outside 1 to 6
                    // give "".
                    switch (Mark)
                    {
                        case "1"://大于
                            MarkName = ">" + ContentName;
                            break;
                        case "2":
                            MarkName = ">=" + ContentName;
                            break;
                        case "3":
                            MarkName = "=" + ContentName;
                            break;
                        case "4":
                            MarkName = "<" + ContentName;
                            break;
                        case "5":
                            MarkName = "<=" + ContentName;
                            break;
                        case "6":
                            MarkName = "!=" + ContentName;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return MarkName;
        }

        /// <summary>
        /// 查询公式(格式化)
        /// </summary>
        /// <returns></returns>
        public DataTable QueryExpress()
        {
            DataTable dt = new DataTable();
            // OrderID here holds the RowID that SaveExpress wrote for each result.
            string sql = @"SELECT A.* 
 FROM HR_WorkCheckExpress_Result A WITH(NOLOCK) 
 ORDER BY A.OrderID";
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Returns the conditions in their saved OrderID order; ResultID links each one to a row
        /// returned by QueryExpress.
        /// </summary>
        public DataTable QueryExpressDetail()
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT A.* 
 FROM HR_WorkCheckExpress_Condition A WITH(NOLOCK) 
 ORDER BY A.OrderID";
            DataSource.Query(sql, null, dt);
            return dt;
        }
    }

    /// <summary>
    /// 公式参数
    /// </summary>
    public class ExpressDetail
    {
        /// <summary>
        /// RowID groups entries into one result, and its value becomes the Result row's OrderID.
        /// </summary>
        public long RowID;
        public string Result;
        /// <summary>
        /// TypeID picks the column through GetTypeName, and Mark picks the operator through
        /// GetMarkName.
        /// </summary>
        public string TypeID;
        public string Mark;
        /// <summary>
        /// Above 0 means the entry is stored as a condition, with this value as its order.
        /// </summary>
        public long OrderID;
        /// <summary>
        /// ContentID feeds the IN and NOT IN lists for types 1 to 7; ContentName is the compared
        /// value for types 8 to 15.
        /// </summary>
        public string ContentID;
        public string ContentName;
    }
}
