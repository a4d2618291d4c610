/*
 * Reads and writes employee attendance rows in HR_WorkCheck and monthly summary rows in
 * HR_WorkCheckInfo. Most methods turn Hashtable arguments into ParameterList entries for stored
 * procedures, or compose SQL text for DataSource.Query and Execute. Save is the main write path.
 * It parses a packed string into records and has SaveCheck and SaveRemark emit INSERTs into the
 * temp tables #Check and #Info. It then appends one batch that snapshots old rows, logs
 * differences through GetWorkCheckOperationLog, replaces rows and refreshes totals.
 * QueryWorkCheckTotal pairs the date-range Query overload with GetUserWorkCheck to fill day
 * columns D1 to D31, and two static fields cache system parameter values.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 员工考勤
    /// </summary>
    public class WorkCheck : BusinessBase
    {
        /// <summary>
        /// Cache for IsEditFire. -1 means "not read yet". Because the field is static, the value
        /// loaded by the first read is shared by every instance from then on.
        /// </summary>
        private static int _IsEditFire = -1;
        /// <summary>
        /// Cache for IsShowDiffRecord, with the same -1 "not read yet" convention as _IsEditFire.
        /// </summary>
        private static int _ShowDiffRecord = -1;

        /// <summary>
        /// Hands the table name HR_WorkCheck to BusinessBase. The base's Parameters and submit
        /// members are what add, add1, update and delete use.
        /// </summary>
        public WorkCheck()
            : base("HR_WorkCheck")
        {
        }

        /// <summary>
        /// 考勤是否启用编辑标记
        /// </summary>
        public static bool IsEditFire
        {
            get
            {
                // The parameter is read only while the cache is negative. If the stored value
                // itself parses to a negative number, the lookup repeats on every call.
                if (_IsEditFire < 0)
                {
                    // Looks up system parameter "10401510" with "1" as the second argument and
                    // converts the result with CNullToInt before caching it.
                    _IsEditFire = COSystemLib.Base.PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401510", "1"));
                }

                // Only a cached value of exactly 1 gives true. For example, 0 or 2 both give
                // false.
                return _IsEditFire == 1;
            }
        }
        /// <summary>
        /// Same lazy pattern as IsEditFire, backed by _ShowDiffRecord and system parameter
        /// "10401525". It is true only when the value is 1.
        /// </summary>
        public static bool IsShowDiffRecord
        {
            get
            {
                // As in IsEditFire, a negative stored value keeps the cache unset, so the
                // parameter is read again on the next access.
                if (_ShowDiffRecord < 0)
                {
                    _ShowDiffRecord = COSystemLib.Base.PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("10401525", "1"));
                }

                return _ShowDiffRecord == 1;
            }
        }

        /// <summary>
        /// 查询员工年内考勤状态
        /// </summary>
        /// <param name="ht">查询参数</param>
        /// <returns>查询结果集</returns>
        public DataTable QueryUserYearInfo(Hashtable ht)
        {
            // Each Hashtable entry becomes a VarChar parameter of size 99000. The key is used
            // verbatim as the parameter name and the value is passed through ToString. A null
            // value therefore throws NullReferenceException before any database call.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {

                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 99000, enu.Value.ToString());
            }
            DataTable _dtb = new DataTable();
            // The ReturnCode from RunProc is not kept. Callers get only whatever rows the
            // procedure filled into the table.
            COSystemLib.DataSource.RunProc("HR_WorkCheck_User_YearInfo", PL, _dtb);
            return _dtb;
        }

        /// <summary>
        /// Excel导入
        /// </summary>
        public ReturnCode LoadExcel(Hashtable ht)
        {
            // Unlike the loop-based methods, this one lets Hashtable2Pl build the list. The
            // current login's ID is then appended as BigInt @UserID.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_WorkCheck_LoadExcel", pl, dt);
            // Data2Code takes rc by ref, so the result table returned by HR_WorkCheck_LoadExcel
            // can replace the code and texts that RunProc produced.
            COSystemLib.Base.PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 根据部门、年月统一录入考勤
        /// </summary>
        /// <param name="ht">参数信息</param>
        /// <returns>返回值</returns>
        public ReturnCode LoadExcel0(Hashtable ht)
        {
            // Same steps as LoadExcel, but against HR_WorkCheck_LoadExcel0. The result table is
            // folded into rc through Data2Code the same way.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_WorkCheck_LoadExcel0", pl, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 根据部门查询员工
        /// </summary>
        public DataTable QueryUser(Hashtable ht)
        {
            // Builds the same VarChar list as QueryUserYearInfo, then appends the login ID as
            // @UserID. If ht already holds a "@UserID" key, a second parameter with that name
            // follows it in the list.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {

                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 99000, enu.Value.ToString());
            }
            // The ID goes in as a string while the declared type is BigInt. The same pattern
            // appears in QueryAuditUser and QueryUserChange.
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID.ToString());
            DataTable _dtb = new DataTable();
            COSystemLib.DataSource.RunProc("HR_WorkCheck_QueryUser", PL, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 查询可审核人员
        /// </summary>
        public DataTable QueryAuditUser(Hashtable ht)
        {
            // Identical to QueryUser except that the procedure is HR_WorkCheckAudit_QueryUser.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {

                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 99000, enu.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID.ToString());
            DataTable _dtb = new DataTable();
            COSystemLib.DataSource.RunProc("HR_WorkCheckAudit_QueryUser", PL, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 查询用户离职日期
        /// </summary>
        /// <param name="ht">查询参数</param>
        /// <returns>查询结果集</returns>
        public DataTable QueryUserChange(Hashtable ht)
        {
            // Identical to QueryUser except that the procedure is HR_WorkCheck_QueryUserChange.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {

                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 99000, enu.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID.ToString());
            DataTable _dtb = new DataTable();
            COSystemLib.DataSource.RunProc("HR_WorkCheck_QueryUserChange", PL, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 查询借调信息
        /// </summary>
        public DataTable QueryAssists(Hashtable ht)
        {
            // Uses Hashtable2Pl instead of the VarChar loop, adds the login ID as @UserID, and
            // returns the table from HR_WorkCheckAssistQuery.
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            DataTable _dtb = new DataTable();
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_WorkCheckAssistQuery", PL, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 根据条件查询考勤
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns>查询结果集</returns>
        public DataTable query(string Condition)
        {
            // Condition is appended after "where 1=1" exactly as given, so it has to begin with
            // its own connective such as " And ...". The LEFT JOIN keeps attendance rows with no
            // matching type, and IsNull then reports Flag 1 for them.
            string sqlStr = @" Select A.*,
 IsNull(B.Flag,1) as Flag,B.WorkCheckName, B.TypeID,B.Color,B.mark  
 From HR_WorkCheck A WITH(NOLOCK) 
 Left join HR_WorkCheckType B on A.workchecktype=B.ID 
 where 1=1 
";
            // A null Condition adds nothing, which returns every row of HR_WorkCheck, newest
            // checkDate first.
            if (Condition != null)
                sqlStr += Condition;
            sqlStr += " order by A.checkDate desc ";
            DataTable dataTable = new DataTable();
            DataSource.Query(sqlStr, null, dataTable);
            return dataTable;
        }

        /// <summary>
        /// 根据某个条件查询考勤
        /// </summary>
        /// <param name="UserID">条件</param>
        /// <returns>查询结果集</returns>

        public DataTable Query(string UserID, DateTime BeginDate, DateTime EndDate)
        {
            // Both dates are bound as parameters, and the range is inclusive at both ends.
            ParameterList PL = new ParameterList();
            PL.addParameter("@BeginDate", SqlDbType.DateTime, 0, BeginDate);
            PL.addParameter("@EndDate", SqlDbType.DateTime, 0, EndDate);

            // UserID is a comma-separated ID list placed inside IN(), so "12,15" gives IN(12,15).
            // An empty string becomes IN(-1) so the statement stays valid. A null UserID throws at
            // UserID.Length. The first column is CheckDate converted to a 10-character yyyy-mm-dd
            // string. GetUserWorkCheck filters this table by that string form.
            string sql = string.Format(@"Select Convert(varchar(10),A.CheckDate,121) as CheckDate,A.*,
IsNull(B.Flag,1) as Flag,B.WorkCheckName, B.TypeID,B.Color,B.Mark,A.ChangeID,A.AssistID 
From HR_WorkCheck A WITH(NOLOCK)
Left Join HR_WorkCheckType B WITH(NOLOCK) on A.WorkCheckType=B.ID 
Where A.UserID IN({0})
And A.CheckDate>=@BeginDate 
And A.CheckDate<=@EndDate ", UserID.Length > 0 ? UserID : "-1");
            DataTable dataTable = new DataTable();
            DataSource.Query(sql, PL, dataTable);
            return dataTable;
        }

        public DataTable Query(string UserID, long AuditID)
        {
            // Same IN(...) handling of UserID as the date-range overload. The only other filter is
            // the bound @AuditID, so all dates for that audit are returned.
            ParameterList PL = new ParameterList();
            PL.addParameter("@AuditID", SqlDbType.BigInt, 0, AuditID);
            string sql = string.Format(@"Select Convert(varchar(10),A.CheckDate,121) as CheckDate,A.*,
                IsNull(B.Flag,1) as Flag,B.WorkCheckName, B.TypeID,B.Color,B.Mark 
                From HR_WorkCheck A WITH(NOLOCK)
                Left Join HR_WorkCheckType B  on A.WorkCheckType=B.ID 
                Where A.AuditID =@AuditID and A.UserID IN({0})", UserID.Length > 0 ? UserID : "-1");
            DataTable dataTable = new DataTable();
            DataSource.Query(sql, PL, dataTable);
            return dataTable;
        }

        public ReturnCode LoadCard(Hashtable ht)
        {
            // Builds VarChar parameters of size 8000, not the 99000 used by the query methods,
            // then adds the login ID as @UserID.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {

                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 8000, enu.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            //调用存储过程   计算打卡数据
            DataTable _dtb = new DataTable();
            ReturnCode rc = new ReturnCode();
            rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_LoadCard", PL, _dtb);
            // The shape of the result decides the outcome. A single-column table is treated as an
            // error text: Code becomes -100 and Summary takes the first cell. That branch throws
            // if the single column comes back with no rows.
            if (_dtb.Columns.Count == 1)
            {
                rc.Code = -100;
                rc.Summary = _dtb.Rows[0][0].ToString();
            }
            else
            {
                // Otherwise Message carries three Table2Str results, for the UserID, ChangeID and
                // AssistID columns, joined with "&" in that order. A caller can split on "&" to
                // get the three lists back.
                rc.Message = PublicFunction.Table2Str(_dtb, "UserID") + "&" + PublicFunction.Table2Str(_dtb, "ChangeID") + "&" + PublicFunction.Table2Str(_dtb, "AssistID");
            }
            return rc;
        }



        /// <summary>
        /// 一键录入逻辑
        /// </summary>
        /// <param name="ht">参数信息</param>
        public ReturnCode ProcessExpress(Hashtable ht)
        {
            // The operator goes in as @CreateUserID, so it does not collide with any "@UserID" key
            // that ht itself supplies.
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            PL.addParameter("@CreateUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            //调用存储过程
            DataTable _dtb = new DataTable();
            ReturnCode rc = new ReturnCode();

            // The procedure fills _dtb, but the table is never read. Only the ReturnCode from
            // RunProc reaches the caller.
            rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_Express", PL, _dtb);
            return rc;
        }

        /// <summary>
        /// 一键录入逻辑新的
        /// </summary>
        public ReturnCode ProcessExpressNew(Hashtable ht)
        {
            // Same as ProcessExpress, except that it calls HR_WorkCheck_ExpressNew. Again only the
            // ReturnCode is returned.
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            PL.addParameter("@CreateUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            //调用存储过程
            DataTable _dtb = new DataTable();
            ReturnCode rc = new ReturnCode();

            rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_ExpressNew", PL, _dtb);
            return rc;
        }
        /// <summary>
        /// 自动生成考勤
        /// </summary>
        public ReturnCode LoadClass(Hashtable ht)
        {

            // Builds VarChar parameters of size 8000 from every entry, then adds the login ID as
            // @UserID.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {
                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 8000, enu.Value.ToString());
            }
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            //调用存储过程   计算打卡数据
            DataTable _dtb = new DataTable();
            ReturnCode rc = new ReturnCode();
            rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_LoadClass", PL, _dtb);
            // When rows come back, Data2Code merges them into rc first. If the code is still
            // non-negative, the first cell of the first row becomes both Code and Summary. For
            // example, a first cell of 37 gives Code 37 and Summary "37".
            if (_dtb.Rows.Count > 0)
            {
                COSystemLib.Base.PublicFunction.Data2Code(_dtb, ref rc);
                if (rc.Code >= 0)
                {
                    rc.Code = PublicFuction.CNullToInt(_dtb.Rows[0][0]);
                    rc.Summary = PublicFuction.CNullToInt(_dtb.Rows[0][0]).ToString();
                }
            }
            else
            {
                // With no rows, the call fails with -100 and a "no attendance data in the
                // department to submit for approval" message, but only when ht holds a non-null
                // "@TrialMonth" entry. Otherwise rc stays as RunProc returned it.
                if (ht["@TrialMonth"] != null)
                {
                    rc.Code = -100;
                    rc.Summary = "当前部门范围内没有考勤数据可以提交审批！";
                }
            }
            return rc;
        }


        /// <summary>
        /// Turns the full-width "。" and "，" into "." before the decimal conversion, so "1。5" and
        /// "0，5" become 1.5 and 0.5. The result is printed with decimal.ToString, which follows the
        /// current culture. A null Number throws.
        /// </summary>
        public static string FormatNumber(string Number)
        {
            return PublicFuction.CNullToDec(Number.Replace("。", ".").Replace("，", ".")).ToString();
        }
        /// <summary>
        /// 保存整体考勤
        /// </summary>
        /// <param name="ht">参数信息</param>
        /// <returns>返回值</returns>
        public StringBuilder SaveCheck(Hashtable ht)
        {
            // Produces the INSERT ... SELECT text into #Check for one user on one Date. UserID,
            // DepartmentID, WorkCheckID, Number, Reason, TaskID and RecordID are read with
            // ToString, so a missing key throws NullReferenceException.
            StringBuilder sb = new StringBuilder();
            string UserID = PublicFuction.CStrToSqlStr(ht["UserID"].ToString());
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            // The four multi-value fields are split on '◎' and matched by index. Number, Reason
            // and TaskID each need at least as many parts as WorkCheckID, or indexing throws
            // IndexOutOfRangeException.
            string[] WorkCheckIDs = PublicFuction.CStrToSqlStr(ht["WorkCheckID"].ToString()).Split('◎');
            string[] Numbers = PublicFuction.CStrToSqlStr(ht["Number"].ToString()).Split('◎');
            string[] Reasons = PublicFuction.CStrToSqlStr(ht["Reason"].ToString()).Split('◎');
            string[] TaskIDs = PublicFuction.CStrToSqlStr(ht["TaskID"].ToString()).Split('◎');

            //是否设置补录标记
            string IsEdited = PublicFuction.CStrToSqlStr(ht["RecordID"].ToString()).Contains("1") ? "1" : "";
            // ChangeID and AssistID become part of the key that Save and GetWorkCheckOperationLog
            // join on, alongside UserID and CheckDate.
            long ChangeID = PublicFuction.CNullToInt64(ht["ChangeID"]);
            long AssistID = PublicFuction.CNullToInt64(ht["AssistID"]);
            string ManualModify = "";
            // A non-empty ManualModify switches every branch to the variant that also fills the
            // IsEdited column with this value. In the single-value branches it is written without
            // quotes, so it must be numeric text.
            if (ht["ManualModify"] != null)
            {
                ManualModify = COSystemLib.Base.PublicFuction.CNullToStr(ht["ManualModify"].ToString());
            }
            DateTime Date = PublicFuction.CNullToDate(ht["Date"]);
            // A year of 1900 or earlier, or 9999 or later, returns an empty builder, so nothing is
            // queued for this record. DateTime.MinValue and MaxValue both fall in this range.
            if (Date.Year <= 1900 || Date.Year >= 9999) return sb;
            // With several IDs, each ID greater than zero gets its own insert, and the other IDs
            // are dropped. For example, WorkCheckID "3◎0◎5" yields rows for types 3 and 5, using
            // Number[0] and Number[2]. If every ID is zero or less, nothing is inserted at all.
            if (WorkCheckIDs.Length > 1)
            {
                for (int i = 0; i < WorkCheckIDs.Length; i++)
                {
                    if (PublicFuction.CNullToInt(WorkCheckIDs[i]) > 0)
                    {
                        if (ManualModify != "")
                        {
                            sb.AppendLine("	Insert Into #Check(UserID,WorkCheckType,Number,Reason,CheckDate,TaskID,DepartmentID,IsEdited,ChangeID,AssistID)");
                            sb.AppendLine(string.Format(@"Select {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}'", UserID
                                   , WorkCheckIDs[i], FormatNumber(Numbers[i]), Reasons[i], Date.ToString("yyyy-MM-dd"), TaskIDs[i], DepartmentID, ManualModify, ChangeID, AssistID));
                        }
                        else
                        {
                            sb.AppendLine("	Insert Into #Check(UserID,WorkCheckType,Number,Reason,CheckDate,TaskID,DepartmentID,ChangeID,AssistID)");
                            sb.AppendLine(string.Format(@"Select {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}'", UserID
                                   , WorkCheckIDs[i], FormatNumber(Numbers[i]), Reasons[i], Date.ToString("yyyy-MM-dd"), TaskIDs[i], DepartmentID, ChangeID, AssistID));
                        }
                    }
                }
            }
            else
            {
                // A single positive ID produces one full row. Append is used instead of
                // AppendLine, so the text ends with an explicit "\n" that separates it from the
                // next statement.
                if (PublicFuction.CNullToInt(WorkCheckIDs[0]) > 0)
                {
                    sb.Append("	Insert Into #Check(UserID,WorkCheckType,Number,Reason,CheckDate,TaskID,DepartmentID,ChangeID,AssistID");
                    if (ManualModify != "")
                    {
                        sb.Append(String.Concat(",IsEdited) \n	Select ", UserID, ",'", WorkCheckIDs[0], "','",
                            FormatNumber(Numbers[0]), "','", Reasons[0], "','", Date.ToString("yyyy-MM-dd"), "','", TaskIDs[0], "','"
                            , DepartmentID, "',",ChangeID,",",AssistID, ",", ManualModify, "\n"));
                    }
                    else
                    {
                        sb.Append(String.Concat(") \n	Select ", UserID, ",'", WorkCheckIDs[0], "','",
                             FormatNumber(Numbers[0]), "','", Reasons[0], "','", Date.ToString("yyyy-MM-dd"), "','", TaskIDs[0], "','", DepartmentID, "',", ChangeID, ",", AssistID, "\n"));
                    }
                }
                else
                {
                    // A single ID that is zero or not numeric still inserts a row, with
                    // WorkCheckType Null. Save's DELETE joins on #Check, so this row clears the
                    // user's existing entries for that date. Save's INSERT keeps only
                    // WorkCheckType>0, so the placeholder itself is never stored.
                    sb.Append("	Insert Into #Check(UserID,WorkCheckType,CheckDate,DepartmentID,ChangeID,AssistID");
                    if (ManualModify != "")
                    {
                        sb.Append(String.Concat(",IsEdited) \n	Select ", UserID, ",Null,'", Date.ToString("yyyy-MM-dd"), "','", DepartmentID, "',", ChangeID, ",", AssistID, ",", ManualModify, "\n"));
                    }
                    else
                    {
                        sb.Append(String.Concat(") \n	Select ", UserID, ",Null,'", Date.ToString("yyyy-MM-dd"), "','", DepartmentID, "',", ChangeID, ",", AssistID, "\n"));
                    }
                }

            }
            return sb;
        }

        public StringBuilder SaveRemark(Hashtable ht)
        {
            // Produces one INSERT into #Info for a user's monthly summary. UserID, DepartmentID,
            // Remark and WorkDay must be present, because they are read with ToString.
            StringBuilder sb = new StringBuilder();
            string UserID = PublicFuction.CStrToSqlStr(ht["UserID"].ToString());
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            string Remark = PublicFuction.CStrToSqlStr(ht["Remark"].ToString());
            decimal WorkDay = PublicFuction.CNullToDec(ht["WorkDay"].ToString());
            // CheckMonth is later formatted as yyyyMM, which matches the int CheckMonth column of
            // #Info and HR_WorkCheckInfo.
            DateTime CheckMonth = PublicFuction.CNullToDate(ht["CheckMonth"]);
            // Each optional figure is taken as "0" when its key is missing, so a record that only
            // carries a remark still supplies every numeric column.
            decimal RealDay = PublicFuction.CNullToDec(ht["RealDay"] != null ? ht["RealDay"] : "0");
            decimal Other0 = PublicFuction.CNullToDec(ht["Other0"] != null ? ht["Other0"] : "0");
            decimal Other1 = PublicFuction.CNullToDec(ht["Other1"] != null ? ht["Other1"] : "0");
            decimal OrdinaryOvertime = PublicFuction.CNullToDec(ht["OrdinaryOvertime"] != null ? ht["OrdinaryOvertime"] : "0");
            decimal NationalOvertime = PublicFuction.CNullToDec(ht["NationalOvertime"] != null ? ht["NationalOvertime"] : "0");
            decimal WeekendOvertime = PublicFuction.CNullToDec(ht["WeekendOvertime"] != null ? ht["WeekendOvertime"] : "0");
            decimal ForgetClock = PublicFuction.CNullToDec(ht["ForgetClock"] != null ? ht["ForgetClock"] : "0");
            decimal Other2 = PublicFuction.CNullToDec(ht["Other2"] != null ? ht["Other2"] : "0");
            decimal Other3 = PublicFuction.CNullToDec(ht["Other3"] != null ? ht["Other3"] : "0");
            long ChangeID = PublicFuction.CNullToInt64(ht["ChangeID"]);
            long AssistID = PublicFuction.CNullToInt64(ht["AssistID"]);
            // The decimals are joined in through ToString without quotes, apart from Other2,
            // Other3, Remark and DepartmentID, which are quoted. SQL Server converts the quoted
            // figures into the Money columns. The column list order must stay in step with the
            // value order.
            sb.Append(String.Concat("Insert Into #Info(UserID,CheckMonth,WorkDay,RealDay,Other0,Other1,OrdinaryOvertime,NationalOvertime,WeekendOvertime,ForgetClock,Other2,Other3,Remark,DepartmentID,ChangeID,AssistID) \n\tSelect ", UserID, ",'",
                CheckMonth.ToString("yyyyMM"), "',", WorkDay.ToString(), "," + RealDay + "," + Other0 + "," + Other1 + "," + OrdinaryOvertime + "," + NationalOvertime + "," + WeekendOvertime + "," + ForgetClock + ",'" + Other2 + "','" + Other3 + "','" + Remark + "','" + DepartmentID + "'," + ChangeID + ", " + AssistID + "\n"));
            return sb;
        }

        /// <summary>
        /// 哈希码转字符串
        /// </summary>
        /// <param name="ht">哈希码</param>
        /// <returns>字符串：以逗号分隔</returns>
        private string ht2str(Hashtable ht)
        {
            // Joins only the values, never the keys, with commas, in Hashtable enumeration order.
            // Values 12 and 15 can therefore come out as "12,15" or "15,12", and an empty table
            // gives "".
            StringBuilder sb = new StringBuilder();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {
                sb.Append(sb.Length > 0 ? "," + enu.Value.ToString() : enu.Value.ToString());
            }
            return sb.ToString();
        }
        /// <summary>
        /// 更新考勤
        /// </summary>
        /// <param name="Param">参数信息</param>
        /// <returns>返回值</returns>
        public ReturnCode Save(string Param)
        {
            // Param holds records separated by 'ζ', and each record is parsed with Str2HashTable.
            // A record with a "Remark" key is a monthly summary. Any other record is one day of
            // attendance.
            ReturnCode rc = new ReturnCode();
            try
            {
                string[] ureCount = Param.Split('ζ');
                StringBuilder sb = new StringBuilder();
                string Date = string.Empty;
                bool IsRemark = false;
                Hashtable user = new Hashtable();
                // The temp tables are created first, at the top of the same batch, so the INSERTs
                // that SaveCheck and SaveRemark emit have a target. They live only for this single
                // Execute call.
                sb.Append(@"
declare @RecordID int
Create Table #Check(UserID bigint,WorkCheckType bigint,Number Money default(0),Reason varchar(1000),CheckDate DateTime,TaskID int,RecordID int default(0),DepartmentID varchar(50),IsEdited int,ChangeID bigint,AssistID bigint)
Create Table #Info(UserID bigint,CheckMonth int,WorkDay Money,RealDay Money,Other0 Money,Other1 Money,OrdinaryOvertime Money,NationalOvertime Money,WeekendOvertime Money,ForgetClock Money,Other2 Money,Other3 Money,Remark  varchar(1000),DepartmentID varchar(50),ChangeID bigint,AssistID bigint)
");
                // An expired login returns -1 before anything runs. The prepared text is
                // discarded.
                if (SystemUsers.UserID <= 0)
                {
                    rc.Code = -1;
                    rc.Summary = "登录已过期，您可以打开新窗口重新登陆，以避免当前页面工作数据丢失！";
                    return rc;
                }

                string UserID = SystemUsers.UserID.ToString();
                for (int i = 0; i < ureCount.Length; i++)
                {
                    // The loop stops at the first blank segment rather than skipping it. A
                    // trailing 'ζ' is therefore harmless, but any records after an inner blank
                    // segment are ignored.
                    if (ureCount[i].Trim().Equals(string.Empty)) break;
                    Hashtable ht = PublicFunction.Str2HashTable(ureCount[i]);
                    if (ht["Remark"] != null)
                    {
                        #region 备注信息
                        // A summary is queued only if no earlier segment has the same UserID and
                        // the same CheckMonth (to the month). This keeps the first one. IsRemark
                        // is set even for a skipped duplicate.
                        int flag = 0;
                        for (int j = 0; j < i; j++)
                        {
                            // Every earlier segment is re-parsed on each pass, remark or not, so
                            // the check costs time that grows with the square of the record count.
                            Hashtable ht1 = PublicFunction.Str2HashTable(ureCount[j]);
                            string curUserId1 = PublicFuction.CStrToSqlStr(ht["UserID"].ToString());
                            string curUserId2 = PublicFuction.CStrToSqlStr(ht1["UserID"].ToString());
                            string checkMonth1 = PublicFuction.CNullToDate(ht["CheckMonth"]).ToString("yyyyMM");
                            string checkMonth2 = PublicFuction.CNullToDate(ht1["CheckMonth"]).ToString("yyyyMM");
                            if (curUserId1 == curUserId2 && checkMonth1 == checkMonth2)
                            {
                                flag = 1;
                                break;
                            }
                        }
                        if (flag == 0)
                        {
                            sb.Append(SaveRemark(ht));
                        }
                        IsRemark = true;
                        #endregion
                    }
                    else
                    {
                        #region 非备注信息
                        // user collects each distinct attendance UserID once, as both key and
                        // value. Save uses it for two things: its Count decides whether the #Check
                        // steps run, and ht2str turns it into the @Users list. A user whose record
                        // SaveCheck skipped for its date still counts.
                        if (user[PublicFuction.CNullToInt64(ht["UserID"]).ToString()] == null)
                        {
                            user.Add(PublicFuction.CNullToInt64(ht["UserID"]).ToString(), PublicFuction.CNullToInt64(ht["UserID"]).ToString());
                        }

                        sb.Append(SaveCheck(ht));
                        Date = ht["Date"].ToString();
                        #endregion
                    }

                }
                //查询被修改标记
                if (user.Count != 0)
                {
                    #region 查询修改后考勤

                    // Copies the existing HR_WorkCheck rows for every user, date, ChangeID and
                    // AssistID in #Check into #Data before anything is deleted. The log and
                    // IsEdited steps that follow compare against this snapshot. RecordID is
                    // carried onto new rows of the same type.
                    sb.Append(@"
Select 
b.* INTO #Data 
From #Check a 
inner join HR_WorkCheck b WITH(NOLOCK) on b.UserID =a.UserID and b.CheckDate=a.CheckDate and A.ChangeID=B.ChangeID and A.AssistID=B.AssistID 

Update A 
Set RecordID=D.RecordID
From #Check A
Inner Join #Data D ON A.UserID=D.UserID And A.CheckDate=D.CheckDate And A.WorkCheckType=D.WorkCheckType and A.ChangeID=D.ChangeID and A.AssistID=D.AssistID 
");

                    #endregion
                }
                //添加日志信息
                sb.Append(GetWorkCheckOperationLog(user));
                // #Data exists only when user.Count is not zero. GetWorkCheckOperationLog returns
                // empty text in that same case, and these steps are guarded the same way.
                if (user.Count != 0)
                {
                    #region 修改标记
                    // The first UPDATE marks a new row as edited when that user and date already
                    // had rows, but none matches it exactly on type, Number, DepartmentID,
                    // ChangeID and AssistID. Old type 5 with 1 and new type 5 with 0.5 gives
                    // IsEdited 1. The second UPDATE keeps IsEdited 1 where an old row of the same
                    // type already had it.
                    sb.Append(@"
UPDATE a set a.IsEdited = 1
from #Check a 
inner join #Data bb on bb.UserID =a.UserID and bb.CheckDate=a.CheckDate and A.ChangeID=BB.ChangeID and A.AssistID=BB.AssistID 
where not exists(
select 1 from #Data b
where a.CheckDate=b.CheckDate and a.UserID = b.UserID and a.WorkCheckType=b.WorkCheckType and a.Number=b.Number and a.DepartmentID=b.DepartmentID and A.ChangeID=B.ChangeID and A.AssistID=B.AssistID 
) 

UPDATE a Set a.IsEdited = b.IsEdited
from #Check a 
Inner join #Data b on a.CheckDate=b.CheckDate and a.UserID=b.UserID And a.WorkCheckType=b.WorkCheckType  and b.IsEdited=1 and A.ChangeID=B.ChangeID and A.AssistID=B.AssistID 
");
                    #endregion
                }

                if (user.Count != 0)
                {
                    #region 写入考勤信息
                    // Existing rows are deleted for every key in #Check, and then only rows with
                    // WorkCheckType>0 are inserted. A Null-type placeholder therefore empties the
                    // day. CheckBy is the login ID.
                    sb.Append(string.Format(@"
Delete A WITH(ROWLOCK) From HR_WorkCheck A Inner Join #Check B On A.UserID=B.UserID And A.CheckDate=B.CheckDate and A.ChangeID=B.ChangeID and A.AssistID=B.AssistID 
Insert Into HR_WorkCheck(UserID,WorkCheckType,Number,Reason,CheckDate,CheckBy,TaskID,RecordID,DepartmentID,IsEdited,ChangeID,AssistID)
Select UserID,WorkCheckType,Number,Reason,CheckDate,{0},TaskID,RecordID,DepartmentID,IsEdited ,ChangeID,AssistID
From #Check Where WorkCheckType>0 
", UserID));
                    #endregion
                }

                if (IsRemark)
                {
                    #region 写入备注信息
                    // Summary rows are replaced the same way, keyed by UserID, CheckMonth,
                    // ChangeID and AssistID. DISTINCT drops identical #Info lines.
                    sb.Append(string.Format(@"
Delete A WITH(ROWLOCK) From HR_WorkCheckInfo A Inner Join #Info B On A.UserID=B.UserID And A.CheckMonth=B.CheckMonth and A.ChangeID=B.ChangeID and A.AssistID=B.AssistID
Insert Into HR_WorkCheckInfo(UserID,CheckMonth,WorkDay,RealDay,Other0,Other1,OrdinaryOvertime,NationalOvertime,WeekendOvertime,ForgetClock,Other2,Other3,Remark,CreateUserID,DepartmentID,ChangeID,AssistID)
Select DISTINCT UserID,CheckMonth,WorkDay,RealDay,Other0,Other1,OrdinaryOvertime,NationalOvertime,WeekendOvertime,ForgetClock,Other2,Other3,Remark,{0},DepartmentID,ChangeID,AssistID From #Info
", UserID));
                    #endregion
                }

                if (user.Count != 0 || IsRemark)
                {
                    #region 应出勤天数赋值
                    // Recomputes LateTimes and LeaveEarlyTimes on the summary rows listed in
                    // #Info. It sums them over the HR_MonthClosing period of each CheckMonth,
                    // counting only types with IsRecord=1. The inner join on HR_WorkCheckType
                    // drops months with no such rows, so those months keep their old counts. With
                    // no remark records #Info is empty and nothing changes.
                    sb.Append(@"
	                                UPDATE T SET LateTimes=ISNULL(D.LateTimes,0),LeaveEarlyTimes=ISNULL(D.LeaveEarlyTimes,0)
	                                FROM dbo.HR_WorkCheckInfo T
	                                INNER JOIN(
		                                SELECT A.CheckMonth,A.UserID,SUM(ISNULL(C.LateTimes,0)) AS LateTimes,SUM(ISNULL(C.LeaveEarlyTimes,0)) AS LeaveEarlyTimes,A.ChangeID,A.AssistID
		                                FROM #Info A
		                                LEFT JOIN dbo.HR_MonthClosing B ON A.CheckMonth=B.CloseMonth
		                                LEFT JOIN dbo.HR_WorkCheck C ON C.CheckDate>=B.BeginDate AND C.CheckDate<=B.EndDate 
					                                AND C.UserID=A.UserID and A.ChangeID=C.ChangeID and A.AssistID=C.AssistID
                                        Inner Join HR_WorkCheckType E WITH(ROWLOCK) On C.WorkCheckType=E.ID And E.IsRecord=1
		                                GROUP BY A.CheckMonth,A.UserID,A.ChangeID,A.AssistID
	                                ) D ON T.CheckMonth=D.CheckMonth AND T.UserID=D.UserID  and T.ChangeID=D.ChangeID and T.AssistID=D.AssistID
                               ");
                }
                #endregion

                if (user.Count != 0)
                {
                    #region 休假年统计
                    // Calls HR_WorkCheck_Year_Use once, with the comma list of affected users and
                    // the operator ID, after the rows have been rewritten.
                    sb.Append(
                        String.Concat("\n exec HR_WorkCheck_Year_Use @Users='", ht2str(user), "',@UserID=", SystemUsers.UserID, " \n")
                        );
                    #endregion
                }

                if (sb.Length > 0)
                {
                    // The whole text runs in one Execute call. This is what keeps #Check, #Info
                    // and #Data visible to every statement in it.
                    rc = COSystemLib.DataSource.Execute(sb.ToString(), null);
                    // FullDays is refreshed only after a positive code. This is done with one
                    // separate Execute per record, outside the main batch, and those return codes
                    // are not checked.
                    if (rc.Code > 0)
                    {
                        for (int i = 0; i < ureCount.Length; i++)
                        {
                            if (ureCount[i].Trim().Equals(string.Empty)) break;
                            Hashtable ht = PublicFunction.Str2HashTable(ureCount[i]);
                            // The month comes from this record's Date, and HR_MonthClosing maps
                            // the yyyyMM value to its BeginDate and EndDate.
                            DateTime Date1 = PublicFuction.CNullToDate(ht["Date"]);
                            // 正常出全勤天数
                            string sqlStr1 = "UPDATE HR_WorkCheckInfo SET FullDays=(SELECT COUNT(1) FROM (SELECT a.CheckDate,SUM(A.Number) AS number FROM dbo.HR_WorkCheck A INNER"
                                        + "	 JOIN HR_MonthClosing B ON B.CloseMonth = '" + Date1.ToString("yyyyMM") + "' AND a.CheckDate >= B.BeginDate AND A.CheckDate <= B.EndDate AND A.UserID = @UserID"
                                        + " INNER JOIN HR_WorkCheckType C WITH(ROWLOCK) ON C.ID = A.WorkCheckType AND C.IsRecord = 1 AND c.KindID NOT IN('3', '6') AND C.WorkCheckID NOT IN('1') GROUP BY a.CheckDate) AS result WHERE result.number>=1) WHERE UserID=@UserID AND CheckMonth='" + Date1.ToString("yyyyMM") + "'";
                            ParameterList pl = new ParameterList();
                            pl.addParameter("@UserID", SqlDbType.VarChar, 50, ht["UserID"].ToString());
                            DataSource.Execute(sqlStr1, pl);
                        }                        
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing key or a bad split inside SaveCheck, is
                // turned into Code -100 with the exception message, instead of propagating.
                rc.Code = -100;
                rc.Summary = ex.Message;
            }
            return rc;
        }

        /// <summary>
        /// 工作时间修改日志
        /// </summary>
        public StringBuilder GetWorkCheckOperationLog(Hashtable User)
        {
            // Emits an INSERT into HR_WorkCheckLog that reads #Check and #Data. It only works
            // inside Save's batch, after #Data is filled and before the DELETE. With no users it
            // returns empty text.
            StringBuilder sb = new StringBuilder();
            if (User.Count == 0) return sb;
            // The first half logs old #Data rows that have no identical row in #Check (same type,
            // Number and Reason) as OperateType 2. The second half logs new rows with a positive
            // type and no identical old row as OperateType 1. Changing type 5 from 1 to 0.5 writes
            // one row of each. Unchanged rows write nothing.
            sb.Append(string.Format(@"
insert into HR_WorkCheckLog(UserID,CheckDate,Summary,OperatorDate,DepartmentID,DepartmentName,AncestorName,
 WCUserID,WCUserName,WorkCheckTypeID,WorkCheckName,OperateType,Number,AncestorID,TaskID)
select distinct {0},BB.CheckDate,'[界面修改]'+IsNull(aa.Reason,''),GETDATE(),U.DepartmentID,D.DepartmentName,D.AncestorName,
AA.UserID,U.UserName,aa.WorkCheckType,TT.WorkCheckName,2,aa.Number,D.AncestorID,aa.TaskID
From #Check BB
Inner Join #Data aa WITH(NOLOCK) On aa.UserID=BB.UserID And aa.CheckDate=BB.CheckDate 
Left Join HR_WorkCheckType tt WITH(NOLOCK) on aa.WorkCheckType=tt.ID
LEFT JOIN System_Users U WITH(NOLOCK) ON AA.UserID = U.UserID
LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID
where not exists(select 1 from #Check bb where aa.UserID = bb.UserID and aa.CheckDate=bb.CheckDate and aa.WorkCheckType=bb.WorkCheckType and aa.Number=bb.Number and isnull(aa.Reason,'') = isnull(bb.Reason,''))
UNION ALL
select distinct {0},AA.CheckDate,'[界面修改]'+IsNull(aa.Reason,''),GETDATE(),U.DepartmentID,D.DepartmentName,D.AncestorName,
AA.UserID,U.UserName,aa.WorkCheckType,TT.WorkCheckName,1,aa.Number,D.AncestorID,aa.TaskID
from #Check aa
LEFT JOIN HR_WorkCheckType tt WITH(NOLOCK) on aa.WorkCheckType=tt.ID 
LEFT JOIN System_Users U WITH(NOLOCK) ON AA.UserID = U.UserID
LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID
Where aa.WorkCheckType>0
and not exists(select 1 from #Data bb where aa.UserID = bb.UserID and aa.CheckDate=bb.CheckDate and aa.WorkCheckType=bb.WorkCheckType and aa.Number=bb.Number and isnull(aa.Reason,'') = isnull(bb.Reason,''))
",COSystemLib.Ado.SystemUsers.UserID));
            return sb;
        }

        /// <summary>
        /// 查询工作时间修改日志
        /// </summary>
        public DataTable QueryLog(string Condition)
        {
            // Condition is appended raw after "WHERE 1=1", so it must start with " And". The join
            // with System_UserDepartmentRight limits results to logs for employees in departments
            // the login has rights to.
            DataTable dt1 = new DataTable();
            string sql = @" SELECT A.*,
           CAST(A.Number as float) as Numbers,
           B.UserName,
           CASE WHEN A.OperateType='1' THEN '新增' ELSE '删除' END AS OperateTypeName 
           FROM HR_WorkCheckLog A WITH(NOLOCK) 
           Inner Join System_Users U WITH(NOLOCK) On A.WCUserID=U.UserID 
           Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.DepartmentID=U.DepartmentID 
           LEFT JOIN System_Users B  WITH(NOLOCK) ON A.UserID = B.UserID
           WHERE 1=1 " + Condition;
            sql += " ORDER BY A.OperatorDate DESC ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataSource.Query(sql, pl, dt1);
            // The parameter list is cleared only after Query has filled dt1.
            pl.clare();
            return dt1;
        }


        /// <summary>
        /// 查询工作时间修改日志
        /// </summary>
        public DataTable QueryLog(string Condition, int PageSize, int Page)
        {
            DataTable dt1 = new DataTable();
            // Paging works in two steps. The matching log IDs are first numbered through the
            // IDENTITY column of #Temp_log as they are inserted in OperatorDate-descending order.
            // The rights filter applies here, so the later page select needs only the join to
            // #Temp_log.
            string sql = @"CREATE TABLE #Temp_log(ID	BIGINT IDENTITY(1,1),WorkCheckLogID	BIGINT) 
 DECLARE @Obtelix_count INT 
 INSERT INTO #Temp_log(WorkCheckLogID)
 SELECT A.ID
FROM HR_WorkCheckLog A WITH(NOLOCK) 
Inner Join System_Users U WITH(NOLOCK) On A.WCUserID=U.UserID 
Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.DepartmentID=U.DepartmentID 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID = B.UserID 
 WHERE 1=1 " + Condition + @" 
 ORDER BY A.OperatorDate DESC 
";
            // The total match count is stored once and repeated on every returned row as
            // Obtelix_count. A page past the end returns no rows, and so no count either.
            sql += " SELECT @Obtelix_count=COUNT(*) FROM #Temp_log \n";
            // Page is zero-based. Rows whose #Temp_log ID falls between Page*PageSize+1 and
            // Page*PageSize+PageSize are returned, so Page 2 with PageSize 20 returns positions 41
            // to 60.
            sql += " SELECT @Obtelix_count AS Obtelix_count,A.*,\nCAST(A.Number as float) as Numbers,\nB.UserName,\nCASE WHEN A.OperateType='1' THEN '新增' ELSE '删除' END AS OperateTypeName \nFROM HR_WorkCheckLog A WITH(NOLOCK) \nInner JOIN #Temp_log T ON T.WorkCheckLogID=A.ID \nLEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID = B.UserID \nWHERE T.ID Between (@Page*@PageSize+1) AND (@Page*@PageSize+@PageSize)";

            sql += " ORDER BY A.OperatorDate DESC \n";

            sql += " Drop Table #Temp_log ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            pl.addParameter("@Page", SqlDbType.Int, 0, Page);
            pl.addParameter("@PageSize", SqlDbType.Int, 0, PageSize);
            DataSource.Query(sql, pl, dt1);
            pl.clare();
            return dt1;
        }

        public DataTable getTotal(String userId, String year, String month)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            // Sums trueTime and trueDay per user and attendance type. The LEFT JOIN keeps rows
            // whose type is missing from HR_WorkCheckType.
            string sql = @" Select A.userId,A.WorkCheckType,B.WorkCheckName,B.color,sum(A.trueTime) as r_time ,sum(A.trueDay) as r_day from HR_WorkCheck A WITH(NOLOCK) 
 left join HR_WorkCheckType B WITH(NOLOCK) on A.WorkCheckType = B.ID 
 Where 1=1 
";
            // Each filter is added only when its argument is non-null and not "0", so "0" means
            // "no filter". The values are bound as VarChar and compared with the numeric DatePart
            // results taken from BeginDate.
            if (userId != null && !userId.Equals("0"))
            {
                sql += " AND A.userId = @userId";
                pl.addParameter("@userId", SqlDbType.VarChar, 50, userId);
            }
            if (year != null && !year.Equals("0"))
            {
                sql += " AND DatePart(yy,A.BeginDate) = @year";
                pl.addParameter("@year", SqlDbType.VarChar, 50, year);
            }
            if (month != null && !month.Equals("0"))
            {
                sql += " AND DatePart(mm,A.BeginDate) = @month";
                pl.addParameter("@month", SqlDbType.VarChar, 50, month);
            }
            sql += " group by A.userId,A.WorkCheckType,B.WorkCheckName,B.color \n";
            DataSource.Query(sql, pl, dt);
            return dt;
        }

        public DataTable WorkCheckQuery(string UserID, string strWhere)
        {
            DataTable dt = new DataTable();
            // Every user in a department the login has rights over is listed. Users with no
            // attendance still appear once, with null B columns, because of the LEFT JOIN.
            string sql = @" Select A.UserName,D.DepartmentName,B.*,DatePart(dd,B.BeginDate) AS beginDay, 
 DatePart(dd,B.EndDate) AS endDay,C.Color,C.TypeID,C.Mark ,C.WorkCheckName  From System_Users A WITH(NOLOCK) 
 Left Join HR_WorkCheck B WITH(NOLOCK) On A.UserID=B.UserID 
 Left Join HR_WorkCheckType C WITH(NOLOCK) on B.WorkCheckType = C.ID 
 Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID 
 left join system_paramvalue e on A.post = e.paramvalue and e.paramtypeid = '30'   
 left join system_paramvalue f on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
 left join system_paramvalue g on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + @" And DR.DepartmentID=A.DepartmentID 
 Where 1=1 
";
            // strWhere is appended raw after "Where 1=1", so it must start with " And". Null or
            // empty leaves the list unfiltered.
            if (strWhere != null && !strWhere.Equals(""))
            {
                sql += strWhere;
            }
            sql += " Order By D.OrderStr,e.OrderID,f.OrderID,G.OrderID,A.OrderID,A.WorkDate ";
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public DataTable GetWorkCheckInfo(long UserID, string workCheckTypes)
        {
            DataTable dt = new DataTable();
            // A zero UserID or an empty type list returns an empty table without querying.
            if (UserID == 0 || workCheckTypes == "") return dt;

            int year = DateTime.Now.Year;
            // Sums Number per type from January 1 of the current year up to, but not including,
            // January 1 of the next year. The custom format "yyyy-01-01" keeps only the year from
            // the date. workCheckTypes is a comma list placed inside IN().
            string sql = " SELECT WorkCheckType,SUM(Number) SumNumber  FROM HR_WorkCheck WITH(NOLOCK)  WHERE UserID  = " + UserID + " AND " +
                        " CheckDate>='" + DateTime.Now.ToString("yyyy-01-01") + "'" +
                        " AND CheckDate<'" + DateTime.Now.AddYears(1).ToString("yyyy-01-01") + "'" +
                        " AND WorkCheckType in (" + workCheckTypes + ") " +
                        " GROUP BY WorkCheckType ";
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public ReturnCode AddCheckAudit(string DepartmentID, DateTime CurMonth)
        {
            // Inserts an audit row with AuditStatus 0 for the department and yyyyMM month only
            // when none exists, so a second call for the same pair adds nothing. The month is
            // written into the text and DepartmentID is bound.
            string sql = "IF Not Exists(Select * From HR_WorkCheckAudit WITH(NOLOCK) Where DepartmentID=@DepartmentID And CurrAuditMonth='"+CurMonth.ToString("yyyyMM")+"') " + "\n" +
                "Insert Into HR_WorkCheckAudit  (DepartmentID,CurrAuditMonth,AuditStatus) values(@DepartmentID,'" + CurMonth.ToString("yyyyMM") + "',0)";
            ParameterList pl = new ParameterList();
            pl.addParameter("@DepartmentID", SqlDbType.VarChar, 50, PublicFuction.CNullToStr(DepartmentID));
            return DataSource.Execute(sql, pl);
        }

        /// <summary>
        /// 添加考勤
        /// </summary>
        /// <param name="userId">用户编码</param>
        /// <param name="workCheckType">考勤类型</param>
        /// <param name="checkDate">考勤日期</param>
        /// <param name="checkTime">考勤时间</param>
        /// <param name="reason">原因</param>
        /// <param name="number">数量</param>
        /// <param name="checkBy">记录人</param>
        /// <returns>0:成功</returns>
        public int add(string userId, string workCheckType, string checkDate, string checkTime, string reason, string number, string checkBy)
        {
            // Fills the base's Parameters and submits an insert without logging. @Status is fixed
            // at "0". checkTime is sent only when it is non-empty, while reason is sent whenever
            // it is not null, even if empty.
            Parameters.addParameter("@userId", userId);
            Parameters.addParameter("@workCheckType", workCheckType);
            Parameters.addParameter("@checkDate", checkDate);
            Parameters.addParameter("@number", number);
            Parameters.addParameter("@checkBy", checkBy);
            Parameters.addParameter("@Status", "0");

            if (checkTime != null && !checkTime.Equals(""))
            {
                Parameters.addParameter("@checkTime", checkTime);
            }
            if (reason != null)
            {
                Parameters.addParameter("@reason", reason);
            }
            return submit(OperatorType.Insert, LoggerType.None);
        }

        /// <summary>
        /// 添加考勤
        /// </summary>
        /// <param name="userId">用户编码</param>
        /// <param name="workCheckType">考勤类型</param>
        /// <param name="trueTime">考勤时间</param>
        /// <param name="reason">原因</param>
        /// <param name="trueDay">天数</param>
        /// <returns>0:成功</returns>
        public int add1(string userId, string workCheckType, string beginDate, string endDate, string trueTime, string trueDay, string reason)
        {
            // Dates are passed through as given. An empty trueTime or trueDay is sent as "0" and a
            // null one is left out. trueTime is sent under the name @checkTime.
            Parameters.addParameter("@userId", userId);
            Parameters.addParameter("@workCheckType", workCheckType);
            Parameters.addParameter("@beginDate", beginDate);
            Parameters.addParameter("@endDate", endDate);
            if (trueTime != null)
            {
                trueTime = trueTime.Equals("") ? "0" : trueTime;
                Parameters.addParameter("@checkTime", trueTime);
            }
            if (trueDay != null)
            {
                trueDay = trueDay.Equals("") ? "0" : trueDay;
                Parameters.addParameter("@trueDay", trueDay);
            }
            if (reason != null)
            {
                Parameters.addParameter("@reason", reason);
            }
            return submit(OperatorType.Insert, LoggerType.None);
        }

        /// <summary>
        /// 修改考勤
        /// </summary>
        /// <param name="workCheckType">考勤类型</param>
        /// <param name="checkDate">考勤日期</param>
        /// <param name="checkTime">考勤时间</param>
        /// <param name="reason">原因</param>
        /// <param name="number">数量</param>
        /// <param name="checkBy">记录人</param>
        /// <param name="id">编码</param>
        /// <returns>0:成功</returns>
        public int update(string workCheckType, string checkDate, string checkTime, string reason, string number, string checkBy, string id)
        {
            // Unlike add, an empty reason is not sent at all, just like a null one. There is no
            // @Status parameter here.
            Parameters.addParameter("@workCheckType", workCheckType);
            Parameters.addParameter("@checkDate", checkDate);
            Parameters.addParameter("@number", number);
            Parameters.addParameter("@checkBy", checkBy);
            if (checkTime != null && !checkTime.Equals(""))
            {
                Parameters.addParameter("@checkTime", checkTime);
            }
            if (reason != null && !reason.Equals(""))
            {
                Parameters.addParameter("@reason", reason);
            }
            // The target row comes from an ID condition. id is converted with CNullToInt64 first,
            // so the condition text holds a number rather than the raw string.
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return submit(OperatorType.Edit);
        }

        /// <summary>
        /// 删除考勤
        /// </summary>
        /// <param name="Id">考勤编码</param>
        /// <returns>0:成功</returns>
        public int delete(string Id)
        {
            // Deletes by ID through the base's submit, converting Id with CNullToInt64 before
            // building the condition.
            Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(Id));
            return submit(OperatorType.Delete);
        }

        /// <summary>
        /// 查询考勤
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns>查询结果集</returns>
        public DataTable QueryWokcheck(string Condition)
        {
            // Same as query, but the extra LEFT JOIN to System_Users as U lets Condition filter on
            // user columns. Condition must still start with " And".
            string sqlStr = @" Select A.*,
 IsNull(B.Flag,1) as Flag,B.WorkCheckName, B.TypeID,B.Color,B.mark  
 From HR_WorkCheck A WITH(NOLOCK) 
 Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
 Left join HR_WorkCheckType B on A.workchecktype=B.ID 
 where 1=1 
";
            if (Condition != null)
                sqlStr += Condition;
            sqlStr += " order by A.checkDate desc ";
            DataTable dataTable = new DataTable();
            DataSource.Query(sqlStr, null, dataTable);
            return dataTable;
        }

        public DataTable CheckUsers(string TrialDepartmentID, string TrialMonth, string SaveLowerLevel = "1")
        {
            // Builds a second script inside @Sql and runs it with exec(@sql). #UserTemp is
            // therefore created and read within that inner scope, and every quote inside it is
            // doubled. @CloseMonth is the month number plus year*100, so month 7 of year Y gives
            // Y*100+7. HR_MonthClosing_GetDate turns it into the period dates.
            string sql = @" declare @CloseMonth int,@TrialMonth varchar(20),@BeginDate varchar(20),@EndDate varchar(20),@BPMDB VARCHAR(MAX)  
 Select @BPMDB=ParamValue From System_ParamValue WITH(NOLOCK) where ParamTypeID='100801' and ParamValueID=2 
 set @TrialMonth = '" + TrialMonth + @"'  
 Select @CloseMonth=Year(Convert(DateTime,@TrialMonth))*100+Month(Convert(DateTime,@TrialMonth))  
 exec HR_MonthClosing_GetDate @Month=@CloseMonth,@BeginDate=@BeginDate output,@EndDate=@EndDate output  
 Declare @Sql varchar(4000) 
 SELECT @Sql=' Create Table #UserTemp (	UserId BIGINT,	UserName VARCHAR(50),	Style INT)   
 Insert Into #UserTemp  Select A.UserID,A.UserName, 1 Style From System_Users A WITH(NOLOCK)  Inner Join System_UserDepartmentRight UDR  WITH(NOLOCK)   ON UDR.UserID=1 And UDR.DepartmentID=A.DepartmentID    Where A.IsDifficulty in (1,2)    and A.DepartmentID in (" + (SaveLowerLevel == "1" ? "Select DepartmentID From dbo.FN_System_Department_ChildrenAll(" + TrialDepartmentID + ")" : TrialDepartmentID) + ") And (A.WorkDate<='''+@EndDate+''' or(A.IsDifficulty=3 and A.Children>='''+@BeginDate+''' ))  and not exists(select 1 from HR_WorkCheck wc where CheckDate>='''+@BeginDate+''' and CheckDate<='''+@EndDate+''' and wc.UserID=A.UserID) \n";

            // Style 2 lists in-scope staff who have a row in the period of a type named 迟到, 早退 or
            // 旷工. A user can appear under several styles.
            sql += " Insert Into #UserTemp  Select A.UserID,A.UserName, 2 Style From System_Users A WITH(NOLOCK)  Inner Join System_UserDepartmentRight UDR  WITH(NOLOCK)   ON UDR.UserID=1 And UDR.DepartmentID=A.DepartmentID    Where A.IsDifficulty in (1,2)    and A.DepartmentID in (" + (SaveLowerLevel == "1" ? "Select DepartmentID From dbo.FN_System_Department_ChildrenAll(" + TrialDepartmentID + ")" : TrialDepartmentID) + ") And (A.WorkDate<='''+@EndDate+''' or(A.IsDifficulty=3 and A.Children>='''+@BeginDate+''' ))  and exists(select 1 from HR_WorkCheck(nolock) wc Left Join HR_WorkCheckType wct On WC.WorkCheckType = WCT.ID                   where CheckDate>='''+@BeginDate+''' and CheckDate<='''+@EndDate+''' and wc.UserID=A.UserID                        and wct.WorkCheckName IN (''迟到'',''早退'',''旷工'')  ) \n";

            // Style 3 is added only if a row with ParamTypeID 100801 and ParamValueID 2 has an
            // empty ParamValue. It then lists staff with a period row whose TaskID matches a task
            // with State Running in the BPMInstTasks table of the database named by @BPMDB.
            sql += " IF exists (select 1 From System_ParamValue WITH(NOLOCK) where ParamTypeID=''100801'' and ParamValueID=2 and ParamValue='''' )  \n Begin \n Insert Into #UserTemp  Select A.UserID,A.UserName, 3 Style From System_Users A WITH(NOLOCK)  Inner Join System_UserDepartmentRight UDR  WITH(NOLOCK)   ON UDR.UserID=1 And UDR.DepartmentID=A.DepartmentID    Where A.IsDifficulty in (1,2)    and A.DepartmentID in (" + (SaveLowerLevel == "1" ? "Select DepartmentID From dbo.FN_System_Department_ChildrenAll(" + TrialDepartmentID + ")" : TrialDepartmentID) + ") And (A.WorkDate<='''+@EndDate+''' or(A.IsDifficulty=3 and A.Children>='''+@BeginDate+''' ))  and exists(select 1 from HR_WorkCheck(nolock) wc  INNER JOIN '+@BPMDB+'..BPMInstTasks B WITH(NOLOCK) ON wc.TaskID=B.TaskID AND B.State=''Running''                   where CheckDate>='''+@BeginDate+''' and CheckDate<='''+@EndDate+''' and wc.UserID=A.UserID) \n End \n";

            // When HR_BPM_WorkCheck has any rows, more Style 3 entries are added for staff whose
            // period rows point at a task there with TaskStatus -1 or 1.
            sql += @" IF exists(Select 1 From HR_BPM_WorkCheck(nolock)) 
 Begin 
 Insert Into #UserTemp  Select A.UserID,A.UserName, 3 Style From System_Users A WITH(NOLOCK)  Inner Join System_UserDepartmentRight UDR  WITH(NOLOCK)   ON UDR.UserID=1 And UDR.DepartmentID=A.DepartmentID    Where A.IsDifficulty in (1,2)    and A.DepartmentID in (" + (SaveLowerLevel == "1" ? "Select DepartmentID From dbo.FN_System_Department_ChildrenAll(" + TrialDepartmentID + ")" : TrialDepartmentID) + ") And (A.WorkDate<='''+@EndDate+''' or(A.IsDifficulty=3 and A.Children>='''+@BeginDate+''' ))  and exists(select 1 from HR_WorkCheck(nolock) wc  INNER JOIN HR_BPM_WorkCheck B WITH(NOLOCK) ON wc.TaskID=B.ID AND B.TaskStatus IN (-1,1)                   where CheckDate>='''+@BeginDate+''' and CheckDate<='''+@EndDate+''' and wc.UserID=A.UserID) \n End \n";



            // The final select and the drop are part of the same @Sql text, so the rows returned
            // are the ones produced inside the exec. All generated text has to fit the
            // varchar(4000) declared for @Sql.
            sql += @" Select * From #UserTemp 
 Drop Table #UserTemp ' 
";
            sql += "exec(@sql)";
            DataTable dataTable = new DataTable();
            DataSource.Query(sql, null, dataTable);
            return dataTable;

        }

        public DataTable QueryRunningBPM(Hashtable ht)
        {
            // Builds VarChar parameters of size 99000 from ht, passes the login as @opUserID, and
            // returns the table from HR_WorkCheckRuningBPMQuery.
            ParameterList PL = new ParameterList();
            IDictionaryEnumerator enu = ht.GetEnumerator();
            while (enu.MoveNext())
            {

                PL.addParameter(enu.Key.ToString(), SqlDbType.VarChar, 99000, enu.Value.ToString());
            }
            PL.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable _dtb = new DataTable();
            COSystemLib.DataSource.RunProc("HR_WorkCheckRuningBPMQuery", PL, _dtb);
            return _dtb;
        }

        public ReturnCode DelChange(long ID)
        {
            ReturnCode rc = new ReturnCode();
            ParameterList PL = new ParameterList();
            // Sends only the record ID and the operator. This RunProc overload takes no result
            // table, so the ReturnCode is the whole answer.
            PL.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            PL.addParameter("@opUserID", System.Data.SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            rc = COSystemLib.DataSource.RunProc("HR_WorkCheckDelChange", PL);
            return rc;
        }

        /// <summary>
        /// 员工年假信息
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns>查询结果集</returns>
        public DataTable GetHR_WorkChecKYearList(string Condition)
        {
            // TOP 1 with CheckYear descending returns only the most recent year row that matches
            // Condition. Condition is appended raw and must start with " And". CreateTime is
            // returned under both the UpdateDateTime and CreateDateTime names.
            string sql = @" Select TOP 1 A.CheckYear, A.UserID,A.YearSum,A.intoSum,A.UseSum,A.LastSum,A.LastLeftHoliday,A.TotalHoliday,A.TotalUsed,
A.TotalDeduct,A.LeftHoliday,A.TotaloutWork,A.TotalParentalLeave,A.ParentalLeaveUse,A.LeftParentalLeave,A.CreateTime AS UpdateDateTime, A.CreateTime AS CreateDateTime From  HR_WorkChecKYear A WITH(NOLOCK) 
 where 1=1 
";
            if (Condition != null)
                sql += Condition;
            sql += " order  by  A.CheckYear DESC  ";
            DataTable dataTable = new DataTable();
            DataSource.Query(sql, null, dataTable);
            return dataTable;


        }
        /// <summary>
        /// 删除考勤
        /// </summary>
        /// <param name="ForceDate">强制日期</param>
        /// <returns>查询结果集</returns>
        public ReturnCode DelWorkCheck(string ForceDate, string UserID)
        {
            ReturnCode rc = new ReturnCode();
            // Logs each attendance row dated strictly after ForceDate with type -1, name 离职 and
            // OperateType 2. It then deletes those rows in the same batch, so the log reads them
            // before they are gone.
            string sql = @"INSERT INTO HR_WorkCheckLog(UserID ,CheckDate ,Summary ,OperatorDate ,DepartmentID, 
 DepartmentName ,AncestorName ,WCUserID ,WCUserName ,WorkCheckTypeID ,WorkCheckName ,OperateType ,Number ,AncestorID) 
 SELECT DISTINCT @opUserID ,BB.CheckDate ,'[由离职操作删除]',GETDATE(), 
     BB.DepartmentID ,D.DepartmentName , 
     D.AncestorName ,@UUserID ,U.UserName ,-1 ,'离职' ,2 ,BB.Number ,D.AncestorID 
 FROM HR_WorkCheck BB 
 LEFT JOIN System_Department D WITH(NOLOCK) ON BB.DepartmentID = D.DepartmentID 
 left join system_users U with(nolock) on BB.UserID=U.UserID 
 LEFT JOIN HR_WorkCheckType E WITH(NOLOCK) ON BB.WorkCheckType=E.ID 
 WHERE BB.UserID=@UUserID AND BB.CheckDate>@ForceDate 
";
            sql += @" DELETE FROM dbo.HR_WorkCheck WHERE UserID=@UUserID and CheckDate>@ForceDate 
";
            // Picks the closing month whose period contains ForceDate. If none exists, it derives
            // year*100+month and asks HR_MonthClosing_GetDate for the bounds. @Month is assigned
            // only in that fallback branch.
            sql += @" DECLARE @CloseMonth INT 
 DECLARE @Month VARCHAR(20) 
 DECLARE @LoadBegin VARCHAR(20) 
 DECLARE @LoadEnd VARCHAR(20) 
 SELECT @CloseMonth=CloseMonth,@LoadBegin=Convert(varchar(10),BeginDate,121),@LoadEnd=Convert(varchar(10),EndDate,121) 
 FROM dbo.HR_MonthClosing WITH(NOLOCK) 
 WHERE BeginDate<=@ForceDate AND EndDate>=@ForceDate 
 IF (@CloseMonth Is NULL)
 BEGIN 
      SELECT @Month=CONVERT(VARCHAR(10),YEAR(@ForceDate)) + '-' + CONVERT(VARCHAR(10),MONTH(@ForceDate)), 
         @CloseMonth=YEAR(@ForceDate)*100 + MONTH(@ForceDate) 
     exec HR_MonthClosing_GetDate @Month=@CloseMonth,@BeginDate=@LoadBegin output,@EndDate=@LoadEnd output END 
";
            // Summary rows for later months are removed. The month that contains ForceDate is kept
            // and refreshed by one of the branches below.
            sql += @" DELETE FROM HR_WorkCheckInfo WHERE UserID=@UUserID and CheckMonth>@CloseMonth 
";
            // Parameter "1040051412" selects the refresh. "1" reruns HR_WorkCheck_Express from the
            // period start to ForceDate with saveIsEdited '1'. "0" recomputes RealDay directly.
            // Any other value skips both.
            if (new COSystemLib.Ado.SystemParamValue().getParamValue("1040051412", "1") == "1")
            {
                sql += @"exec HR_WorkCheck_Express @LoadEnd=@ForceDate,@UserID=@UUserID, 
 @Month=@Month,@saveIsEdited='1',@LoadBegin=@LoadBegin,@CreateUserID=@opUserID 
";
            }

            else if (new COSystemLib.Ado.SystemParamValue().getParamValue("1040051412", "1") == "0")
            {
                // The inner SUM has no GROUP BY, so it always yields one row. If no recorded rows
                // remain between @LoadBegin and ForceDate, RealDay becomes NULL.
                sql += @"UPDATE A SET RealDay=T.RealDay 
 FROM HR_WorkCheckInfo A 
 INNER JOIN( 
     Select Sum(A.Number) AS RealDay 
     From HR_WorkCheck A WITH(ROWLOCK) 
     Inner Join HR_WorkCheckType B WITH(ROWLOCK) On A.WorkCheckType=B.ID And B.IsRecord=1  
     Where A.CheckDate>=@LoadBegin And A.CheckDate<=@ForceDate and A.UserID=@UUserID  
 ) T ON A.UserID=@UUserID AND A.CheckMonth=@CloseMonth  
";
            }
            ParameterList pl = new ParameterList();
            pl.addParameter("@UUserID", SqlDbType.BigInt, 0, UserID);
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // ForceDate is bound as VarChar and converted by SQL Server wherever it is compared
            // with the datetime columns.
            pl.addParameter("@ForceDate", SqlDbType.VarChar, 0, ForceDate);
            rc = COSystemLib.DataSource.Execute(sql, pl);
            return rc;
        }

        public DataTable QueryWorkCheckTotal1(Hashtable ht)
        {
            // Passes ht through Hashtable2Pl, adds the login as @UserID, and returns only the
            // table from HR_WorkCheck_Total.
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            DataTable _dtb = new DataTable();
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID.ToString());
            ReturnCode rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_Total", PL, _dtb);
            return _dtb;
        }

        public DataTable QueryWorkCheckTotal(Hashtable ht)
        {
            // @YearAndMonth must be "yyyy-MM" text, because "-01" is appended to make a date. A
            // missing key throws at ToString. Year*100+Month gives the CloseMonth key that
            // GetCloseMonth uses to return the period BeginDate and EndDate.
            DateTime CurMonth = PublicFuction.CNullToDate(ht["@YearAndMonth"].ToString() + "-01");
            int CloseMonth = CurMonth.Year * 100 + CurMonth.Month;
            Hashtable CloseMonthInfo = new HumanResourceLib.Closing.Closing().GetCloseMonth(CloseMonth);
            string BeginDate = CloseMonthInfo["BeginDate"].ToString();
            string EndDate = CloseMonthInfo["EndDate"].ToString();

            ParameterList PL = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID.ToString());
            DataTable _dtb = new DataTable();
            // Each row returned by HR_WorkCheck_TotalReoport needs UserID, DepartmentID, WorkDate,
            // Children and IsDifficulty, because GetUserWorkCheck reads all of them.
            ReturnCode rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_TotalReoport", PL, _dtb);

            //添加列
            for (int i = 1; i < 32; i++)
            {
                // Adds 31 string columns, D1 to D31, one per day offset from BeginDate, whatever
                // the real length of the period.
                _dtb.Columns.Add(new DataColumn("D" + i, Type.GetType("System.String")));
            }
            string UserID = string.Empty;
            int startIndex = 0;
            for (int j = 0; j < _dtb.Rows.Count; j++)
            {
                if (string.IsNullOrEmpty(UserID))
                {
                    UserID = _dtb.Rows[j]["UserID"].ToString();
                }
                else
                {
                    UserID += "," + _dtb.Rows[j]["UserID"].ToString();
                }
                // Users are processed in batches of 100 to keep each IN list bounded. A batch
                // closes at every hundredth row and at the last row. 250 rows give queries after
                // rows 99, 199 and 249, covering rows 0–99, 100–199 and 200–249. An empty result
                // runs no query.
                if ((j + 1) % 100 == 0 || j == _dtb.Rows.Count - 1)
                {
                    //查询用户考勤
                    DataTable dtWorkCheck = Query(UserID, PublicFuction.CNullToDate(BeginDate), PublicFuction.CNullToDate(EndDate));
                    for (int i = startIndex; i < j + 1; i++)
                    {
                        DataRow dr = _dtb.Rows[i];
                        // The row object belongs to _dtb, so the day marks written by
                        // GetUserWorkCheck land in the returned table directly.
                        dr = GetUserWorkCheck(dr, dtWorkCheck, BeginDate);
                    }
                    startIndex = j + 1;
                    UserID = string.Empty;
                }
            }
            // A full garbage collection is forced before returning, after the batch tables are no
            // longer referenced.
            GC.Collect();

            return _dtb;
        }

        /// <summary>
        /// Writes one mark string per day into D1 to D31 of dr. Day i is BeginDate plus i days.
        /// dt_workcheck has to carry the string CheckDate produced by the date-range Query
        /// overload, because rows are matched as text.
        /// </summary>
        public DataRow GetUserWorkCheck(DataRow dr, DataTable dt_workcheck, string BeginDate)
        {
            string CheckDate = string.Empty;
            string UserID = string.Empty;
            string DepartmentID = string.Empty;
            string WorkDate = string.Empty;
            string Children = string.Empty;
            string IsDifficulty = string.Empty;
            string displayMark = string.Empty;
            for (int i = 0; i < 31; i++)
            {
                CheckDate = PublicFuction.CNullToDate(BeginDate).AddDays(i).ToString("yyyy-MM-dd");
                UserID = dr["UserID"].ToString();
                DepartmentID = dr["DepartmentID"].ToString();
                WorkDate = PublicFuction.CNullToDate(dr["WorkDate"].ToString()).ToString("yyyy-MM-dd");
                // An empty Children is replaced by 9999-01-01, so the "after leaving" test can
                // never fire for that user.
                Children = (dr["Children"].ToString() == "" ? "9999-01-01" : PublicFuction.CNullToDate(dr["Children"].ToString()).ToString("yyyy-MM-dd"));
                IsDifficulty = dr["IsDifficulty"].ToString();
                displayMark = " ";
                // The filter compares UserID and CheckDate as quoted strings. With Query's output,
                // that means the date must be in the yyyy-MM-dd form built on the line above.
                DataRow[] drWorkCheck = dt_workcheck.Select(" UserID='" + UserID + "' AND CheckDate='" + CheckDate + "'");
                if (drWorkCheck.Length > 0)
                {
                    for (int j = 0, count = drWorkCheck.Length; j < count; j++)
                    {
                        // The starting value of a single space marks "nothing yet". Several rows
                        // with marks X and Y become "X,Y".
                        if (displayMark == " ")
                        {
                            displayMark = drWorkCheck[j]["Mark"].ToString();
                        }
                        else
                        {
                            displayMark = string.Format("{0},{1}", displayMark, drWorkCheck[j]["Mark"].ToString());
                        }
                    }
                    // A day with rows before WorkDate gets "(入)" appended. A day with rows after
                    // Children, for IsDifficulty "3", gets "(离)" instead. The first test wins.
                    if (PublicFuction.CNullToDate(CheckDate) < PublicFuction.CNullToDate(WorkDate))
                    {
                        displayMark = string.Format("{0}{1}", displayMark, "(入)");
                    }
                    else if (IsDifficulty == "3" && PublicFuction.CNullToDate(CheckDate) > PublicFuction.CNullToDate(Children))
                    {
                        displayMark = string.Format("{0}{1}", displayMark, "(离)");
                    }
                }
                else
                {
                    // A day with no rows shows "入" before WorkDate, "离" after Children when
                    // IsDifficulty is "3", and a single space otherwise. Days past EndDate in a
                    // short period are covered by these cases.
                    if (PublicFuction.CNullToDate(CheckDate) < PublicFuction.CNullToDate(WorkDate))
                    {
                        displayMark = "入";
                    }
                    else if (IsDifficulty == "3" && PublicFuction.CNullToDate(CheckDate) > PublicFuction.CNullToDate(Children))
                    {
                        displayMark = "离";
                    }
                }
                dr["D" + (i + 1)] = displayMark;
            }
            return dr;
        }
        /// <summary>
        /// 查询Limit表是否有执行中
        /// </summary>
        /// <param name="LimitSql">保存一键录入SQL</param>
        public DataTable QueryCurrentLimit(string LimitSql)
        {
            // Matches registry rows whose [SQL] equals LimitSql exactly. The LEFT JOIN leaves
            // Runing and LastRunTime null when there is no System_CurrentLimitRun row.
            string Sql = @"SELECT A.*,B.Runing,B.LastRunTime FROM System_CurrentLimit A WITH(NOLOCK) 
 LEFT JOIN System_CurrentLimitRun B WITH(NOLOCK) ON A.ID=B.LimitID 
 WHERE 1=1 AND [SQL]=@LimitSql 
";
            ParameterList PL = new ParameterList();
            PL.addParameter("@LimitSql", SqlDbType.VarChar, 0, LimitSql);
            DataTable _dtb = new DataTable();
            ReturnCode rc = DataSource.Query(Sql, PL, _dtb);
            return _dtb;
        }

        /// <summary>
        ///Limit开始记录
        /// </summary>
        public ReturnCode CurrentLimitBegin()
        {
            // Calls System_CurrentLimit_Begin with an empty URL and the text HR_WorkCheck_Express.
            // That is the value QueryCurrentLimit compares with the [SQL] column. CurrentLimitEnd
            // takes the LimitID for the same operator.
            ParameterList PL = new ParameterList();
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            PL.addParameter("@URL", SqlDbType.VarChar, 0, "");
            PL.addParameter("@SQL", SqlDbType.VarChar, 0, "HR_WorkCheck_Express");
            ReturnCode rc = DataSource.RunProc("System_CurrentLimit_Begin", PL);
            return rc;
        }

        /// <summary>
        ///Limit执行完，更改记录
        /// </summary>
        /// <param name="LimitID">limitID</param>
        public ReturnCode CurrentLimitEnd(string LimitID)
        {
            ParameterList PL = new ParameterList();
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // LimitID is passed as VarChar together with the login ID. Whether the ID exists is
            // left to System_CurrentLimit_End.
            PL.addParameter("@LimitID", SqlDbType.VarChar, 0, LimitID);
            ReturnCode rc = DataSource.RunProc("System_CurrentLimit_End", PL);
            return rc;
        }


        /// <summary>
        /// 根据借调id 返回详情。判断是否已经生成考勤
        /// </summary>
        /// <param name="AssistID">借调id</param>
        public DataTable QueryByAssist(string AssistID)
        {
            // Returns every attendance row carrying this AssistID. A non-empty table shows that
            // attendance was already generated for it.
            string Sql = @"SELECT A.* FROM hr_workcheck A WITH(NOLOCK) 
 WHERE 1=1 and A.AssistID=@AssistID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssistID", SqlDbType.VarChar, 50, PublicFuction.CNullToStr(AssistID));
            DataTable _dtb = new DataTable();
            ReturnCode rc = DataSource.Query(Sql, pl, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 返回生成的月上下班忘打卡汇总表信息
        /// </summary>
        public int GetMonthClockInCount(string Condition)
        {
            // Counts detail rows of HR_BPM_WorkCheck tasks with TaskStatus 1 or 2 that are not
            // deleted. Condition is appended raw, must start with " and", and can filter on MC,
            // the closing month whose period holds FillDate.
            string Sql = @"select count(*) Count From HR_BPM_WorkCheck(nolock) A
                        inner join HR_BPM_WorkCheckDetail(nolock) B ON A.TaskCode = B.TaskCode
						Left join HR_MonthClosing(nolock) MC on B.FillDate >= MC.BeginDate And B.FillDate <= MC.EndDate
                        where A.TaskStatus in(1,2) and A.IsDel=0 ";
            Sql += Condition;
            ParameterList pl = new ParameterList();
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(Sql, pl, dt);
            // COUNT(*) always yields one row when the query runs, so Rows[0][0] can be parsed. A
            // failed query leaves dt without rows and this line throws.
            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// 计算职员工请假需要按8.5小时计算的工作日数（每晚工作一小时但没有申请晚加班的，扣除一天工作时间）
        /// </summary>
        /// <param name="BegTime">请假开始时间</param>
        /// <param name="EndTime">请假结束时间</param>
        /// <param name="UserID">请假人ID</param>
        public DataTable CheckWorkTimeForLeave(long UserID, DateTime BegTime, DateTime EndTime)
        {
            // Returns the per-day rows of Get_QingjiaDetail with positive QHours for the user and
            // time span. Both times are bound as VarChar and turned into style 121 text inside the
            // SQL.
            string Sql = @"SELECT UserID,CheckDate,QHours,QRestHours,LengthTime,LengthRestTime,Days
        FROM dbo.Get_QingjiaDetail(@UserID, CONVERT(VARCHAR(50), @BeginDate, 121),
            CONVERT(VARCHAR(50), @EndDate, 121))
        WHERE ISNULL(QHours,0)> 0 ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, UserID);
            pl.addParameter("@BeginDate", System.Data.SqlDbType.VarChar, 50, BegTime);
            pl.addParameter("@EndDate", System.Data.SqlDbType.VarChar, 50, EndTime);
            DataTable _dtb = new DataTable();
            ReturnCode rc = DataSource.Query(Sql, pl, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 计算职员工加班需要按8.5小时计算的工作日数（每晚工作一小时但没有申请晚加班的，扣除一天工作时间）
        /// </summary>
        /// <param name="BegTime">加班开始时间</param>
        /// <param name="EndTime">加班结束时间</param>
        /// <param name="UserID">加班人ID</param>
        public DataTable CheckWorkTimeForOver(long UserID, DateTime BegTime, DateTime EndTime)
        {
            // Same shape as CheckWorkTimeForLeave, but reads Get_JiaBanDetail, which returns no
            // QRestHours column.
            string Sql = @"SELECT UserID,CheckDate,QHours,LengthTime,LengthRestTime,Days
        FROM dbo.Get_JiaBanDetail(@UserID, CONVERT(VARCHAR(50), @BeginDate, 121),
            CONVERT(VARCHAR(50), @EndDate, 121))
        WHERE ISNULL(QHours,0)> 0 ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, UserID);
            pl.addParameter("@BeginDate", System.Data.SqlDbType.VarChar, 50, BegTime);
            pl.addParameter("@EndDate", System.Data.SqlDbType.VarChar, 50, EndTime);
            DataTable _dtb = new DataTable();
            ReturnCode rc = DataSource.Query(Sql, pl, _dtb);
            return _dtb;
        }

        /// <summary>
        /// 获取待统计数据
        /// </summary>
        public DataTable GetBPMTodayRunCount(string UserID, string Condition, string beginDate, string endDate)
        {
            string sql = string.Empty;
            DateTime i;
            // For each day from beginDate to endDate inclusive, the query counts active task
            // details, not sent back, whose BeginDate to EndDate span covers that day, grouped by
            // BeginDate. Condition is placed before the GROUP BY, so it must start with " And".
            for (i = DateTime.Parse(beginDate).Date; i <= DateTime.Parse(endDate).Date; i = i.AddDays(1))
            {
                sql += @"select Convert(varchar(10),B.BeginDate,120) CurrDate, count(*) Count From HR_BPM_WorkCheck(nolock) A 
 inner join HR_BPM_WorkCheckDetail(nolock) B ON A.TaskCode = B.TaskCode 
 where B.UserID = @UserID 
 And isnull(B.ISBack,0) = 0 
 And A.TaskStatus = 1 
 And A.IsDel=0 
 And Datediff(d,B.BeginDate,'" + i + @"')>=0 
 And Datediff(d,B.EndDate,'" + i + @"')<=0 
" + Condition + @" Group by B.BeginDate 
 Union ";
            }
            // The same per-day counts for details with ISBack 1, negated with *-1, so the outer
            // SUM subtracts them.
            for (i = DateTime.Parse(beginDate).Date; i <= DateTime.Parse(endDate).Date; i = i.AddDays(1))
            {
                sql += @"select Convert(varchar(10),B.BeginDate,120) CurrDate, count(*)*-1 Count From HR_BPM_WorkCheck(nolock) A 
 inner join HR_BPM_WorkCheckDetail(nolock) B ON A.TaskCode = B.TaskCode 
 where B.UserID = @UserID 
 And isnull(B.ISBack,0) = 1 
 And A.TaskStatus = 1 
 And A.IsDel=0 
 And Datediff(d,B.BeginDate,'" + i + @"')>=0 
 And Datediff(d,B.EndDate,'" + i + @"')<=0 
" + Condition + @" Group by B.BeginDate 
 Union ";
            }
            // Removes the trailing " Union ", which is exactly 7 characters. An endDate before
            // beginDate leaves sql empty, and Substring then throws ArgumentOutOfRangeException.
            sql = sql.Substring(0, sql.Length - 7);
            // Sums the counts per CurrDate. CurrDate is the detail's BeginDate, not the loop day.
            sql = @"Select CurrDate,sum(Count) Count From (" + sql + ") T group by CurrDate";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.VarChar, 50, PublicFuction.CNullToStr(UserID));
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, pl, dt);
            return dt;
        }

        public DataTable GetTodayResultCount(string UserID, string Condition, string beginDate, string endDate)
        {
            string sql = string.Empty;
            DateTime i;
            // For each day from beginDate to endDate inclusive, counts the user's attendance rows
            // with a TaskID above 0 on that exact CheckDate. Condition can filter on the joined
            // type B and must start with " And".
            for (i = DateTime.Parse(beginDate).Date; i <= DateTime.Parse(endDate).Date; i = i.AddDays(1))
            {
                sql += @"select Convert(varchar(10),A.CheckDate,120) CurrDate, count(*) Count From HR_WorkCheck(nolock) A 
 Left join HR_WorkChecktype(nolock) B ON A.workchecktype = B.ID 
 where A.UserID = @UserID 
 And A.TaskID > 0 
" + Condition + " And Datediff(d,A.CheckDate,'" + i + @"')=0 
 Group by A.CheckDate 
 Union ";
            }
            // Removes the trailing " Union " the same way as GetBPMTodayRunCount, and throws the
            // same way when the range is empty.
            sql = sql.Substring(0, sql.Length - 7);
            sql = @"Select CurrDate,sum(Count) Count From (" + sql + ") T group by CurrDate";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.VarChar, 50, PublicFuction.CNullToStr(UserID));
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql, pl, dt);
            return dt;
        }
    }
}
