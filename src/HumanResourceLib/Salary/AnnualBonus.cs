/*
 * Reads and writes annual bonus data for assessments, a per-employee settings table and a
 * relation-department table. Most write methods run a stored procedure whose parameter list always
 * ends with the current SystemUsers.UserID, then hand the result table and the ReturnCode to
 * PublicFunction.Data2Code. Read methods build SQL text with NOLOCK joins and append a
 * caller-supplied Condition fragment after a WHERE clause. Save deserializes a JSON array of
 * DetailEntity and sends each element through SaveData in order. The relation-department methods
 * build INSERT and UPDATE statements from Hashtable keys and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using COSystemLib.Ado;
using System.Collections;
using HumanResourceLib.Salary;
using HumanResourceLib;
using Newtonsoft.Json;

namespace HumanResourceLib.Salary
{
    public class AnnualBonus : BusinessBase
    {
        /// <summary>
        /// Passes the table name HR_Salary_AnnualBonus to BusinessBase; the methods below name
        /// their tables and procedures themselves.
        /// </summary>
        public AnnualBonus()
            : base("HR_Salary_AnnualBonus")
        {
        }

        /// <summary>
        /// Loads an assessment into the bonus tables through HR_Salary_AnnualBonus_LoadAssess, with
        /// AssessID passed as text. The ReturnCode from RunProc and the procedure's result table
        /// both go to Data2Code before rc is returned.
        /// </summary>
        public ReturnCode Import(string AssessID)
        {
            ReturnCode rc = new ReturnCode();
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@AssessID", SqlDbType.VarChar, 100, AssessID);
            parameter.addParameter("@UserID", SqlDbType.BigInt, 100, SystemUsers.UserID);
            DataTable dt = new DataTable();
            rc=DataSource.RunProc("HR_Salary_AnnualBonus_LoadAssess", parameter, dt);
            PublicFunction.Data2Code(dt,ref rc);
            return rc;   
            
        }
        /// <summary>
        /// 年终奖增加部门人员
        /// </summary>
        /// <param name="UserIDs"></param>
        /// <param name="ABID"></param>
        /// <param name="DepartmentID"></param>
        /// <param name="UserType"></param>
        /// <returns></returns>
        public ReturnCode AnnualBonusUserAdd(string UserIDs, string ABID, string DepartmentID, string UserType)
        {
            ReturnCode rc = new ReturnCode();
            ParameterList parameter = new ParameterList();
            // UserIDs is passed as one VarChar of up to 4000 characters, so the whole list goes to
            // HR_Salary_AnnualBonus_AddUser in a single call.
            parameter.addParameter("@Users", SqlDbType.VarChar, 4000, UserIDs);
            // CNullToInt64 turns the string IDs into numbers before they are bound as BigInt.
            parameter.addParameter("@ABID", SqlDbType.BigInt, 100, PublicFuction.CNullToInt64(ABID));
            parameter.addParameter("@DepartmentID", SqlDbType.BigInt, 100, PublicFuction.CNullToInt64(DepartmentID));
            parameter.addParameter("@UserType", SqlDbType.Int, 100, PublicFuction.CNullToInt64(UserType));
            parameter.addParameter("@UserID", SqlDbType.BigInt, 100, SystemUsers.UserID);
            DataTable dt = new DataTable();
            rc = DataSource.RunProc("HR_Salary_AnnualBonus_AddUser", parameter, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }
        /// <summary>
        /// 年终奖删除部门人员增加
        /// </summary>
        /// <param name="IDs"></param>
        /// <param name="ABID"></param>
        public ReturnCode AnnualBonusUserDel(string IDs, string ABID)
        {
            ReturnCode rc = new ReturnCode();
            ParameterList parameter = new ParameterList();
            // IDs is passed as one VarChar of up to 4000 characters, so every ID in the list goes
            // to HR_Salary_AnnualBonus_DelUser in a single call.
            parameter.addParameter("@IDs", SqlDbType.VarChar, 4000, IDs);
            parameter.addParameter("@ABID", SqlDbType.BigInt, 100, PublicFuction.CNullToInt64(ABID));
            parameter.addParameter("@UserID", SqlDbType.BigInt, 100, SystemUsers.UserID);
            DataTable dt = new DataTable();
            rc = DataSource.RunProc("HR_Salary_AnnualBonus_DelUser", parameter, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }
        //数据查询
        public DataTable Query(string Condition)
        {
            // Starts from HR_Assess and left-joins the bonus header, so an assessment with no
            // bonus row still appears. Its null Status goes through ISNULL to 0 and falls to the
            // ELSE label. Status 1, 2 and 9 get their own labels.
            string strSql = " SELECT A.Year,A.Title,A.ID AssessID,B.ID,B.CloseTime,B.UpdateTime,U1.UserName CloseUserName ,U2.UserName UpdateUserName, " +
                            " B.[Status],B.AvgRate, CASE ISNULL(B.[Status],0) WHEN 1 THEN '设置中' WHEN 2 THEN '已关账' WHEN 9 THEN '已删除' ELSE '未导入' END StatusName " +
                            " FROM HR_Assess A WITH(NOLOCK) ";
            strSql += " LEFT JOIN HR_Salary_AnnualBonus B WITH(NOLOCK) ON A.ID=B.AssessID ";
            strSql += " LEFT JOIN System_Users U1 WITH(NOLOCK) ON U1.UserID=B.CloseUserID ";
            strSql += " LEFT JOIN System_Users U2 WITH(NOLOCK) ON U2.UserID=B.UpdateUserID ";
            strSql += " WHERE A.Quarter=0 ";

            // Condition is appended straight after "WHERE A.Quarter=0 ", so it has to begin with a
            // connector such as " AND ...". A null or empty Condition adds no filter.
            if (Condition != null && !Condition.Equals("")) { strSql += Condition; }
            strSql += " ORDER BY A.ID DESC ";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        //查询员工表格设置
        public DataTable QuerySetting(string Condition)
        {
            // Returns each setting row with its department's AncestorName and the Status of its
            // bonus header. Both joins are LEFT JOINs, so a setting row with no matching header or
            // department is still returned with nulls.
            string strSql = @" SELECT A.*,D.AncestorName,B.[Status] 
  FROM HR_Salary_AnnualBonus_Setting A WITH(NOLOCK) 
 LEFT JOIN HR_Salary_AnnualBonus B WITH(NOLOCK) ON A.ABID=B.ID 
  LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID";
            // "WHERE 1=1" lets a Condition that starts with AND be appended unchanged. Without a
            // Condition, every setting row is returned.
            strSql += @" WHERE 1=1 ";

            if (Condition != null && !Condition.Equals("")) { strSql += Condition; }
            strSql += @" ORDER BY D.OrderStr,D.DepartmentID,A.ID ";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// Fills a DataSet rather than a DataTable, so every result set the procedure returns
        /// reaches the caller. The ReturnCode is not checked, and the DataSet is returned in all
        /// cases.
        /// </summary>
        public DataSet GetAnnualBonus(string ABID, string TemplateID)
        {
            DataSet ds = new DataSet();
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ABID", SqlDbType.Int, 0, PublicFuction.CNullToInt64(ABID));
            parameter.addParameter("@TemplateID", SqlDbType.Int, 0, PublicFuction.CNullToInt64(TemplateID));
            parameter.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.RunProc("HR_Salary_AnnualBonus_Get", parameter, ds);

            return ds;
        }

        //查询已导入员工
        public DataTable QuerySettingUsers(string Condition)
        {
            // Lists imported employees with the user, department, business and salary-level
            // lookups. The OrderStr and OrderId columns returned here are the same values the
            // ORDER BY below sorts on.
            string strSql = @" SELECT A.*,D.AncestorName,U.UserName,U.Workdate,U.BusinessDate,P.ParamValueName BusinessName, 
  D.OrderStr DOrderStr,P.OrderId POrderStr, G.OrderId GOrderStr,B.Status
  FROM HR_Salary_AnnualBonus_User A WITH(NOLOCK) 
 LEFT JOIN HR_Salary_AnnualBonus B WITH(NOLOCK) ON A.ABID=B.ID 
 LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID=U.UserID
 LEFT JOIN System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID
 LEFT JOIN System_ParamValue P WITH(NOLOCK) ON U.Business=P.ParamValue AND P.ParamTypeID='10400501' 
 LEFT JOIN System_ParamValue G WITH(NOLOCK) on U.SalaryLevel = G.ParamValue AND G.ParamTypeID = '27' ";
            strSql += @" WHERE 1=1 ";

            if (Condition != null && !Condition.Equals("")) { strSql += Condition; }

            SystemParamValue spv = new SystemParamValue();
            // When getParamValue("10400520", "1") returns "1", the user's own OrderID leads the
            // sort. Otherwise department order leads and OrderID only breaks ties after business
            // and salary level.
            if (spv.getParamValue("10400520", "1").Equals("1"))
            {
                strSql += " ORDER BY U.OrderID,D.OrderStr,P.OrderId,G.OrderId,U.workDate";
            }
            else {
                strSql +=@" ORDER BY D.OrderStr,P.OrderId,G.OrderId,U.OrderID,U.workDate ";
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        public DataTable CheckUsers(string ABID, string UserName)
        {
            // A null, empty or "0" ABID throws before the database is called. Any other text is
            // passed on unchecked as a BigInt.
            if (string.IsNullOrEmpty(ABID) || ABID == "0")
            {
                throw new Exception(string.Format("主表ID{0}不正确!", ABID));
            }

            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ABID", SqlDbType.BigInt, 0, ABID);
            parameter.addParameter("@UserName", SqlDbType.VarChar, 500, UserName);
            parameter.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);

            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_Salary_AnnualBonus_CheckUser", parameter, dt);
            // The table from HR_Salary_AnnualBonus_CheckUser is returned as-is, and the ReturnCode
            // is not examined.
            return dt;
        }

        /// <summary>
        /// 审核结果保存
        /// </summary>
        /// <param name="JsonObject1"></param>
        /// <returns></returns>
        public ReturnCode Save(string JsonObject1)
        {
            ReturnCode rc = new ReturnCode();
            try
            {
                // A JSON "null" gives a null list, so Ent.Count throws. The catch below turns that
                // into Code -99.
                List<DetailEntity> Ent = JsonConvert.DeserializeObject<List<DetailEntity>>(JsonObject1);
                for (int i = 0, count = Ent.Count; i < count; i++)
                {
                    // Elements are saved one at a time in array order. Example: with three
                    // elements, if the second returns Code -1, the first is already saved, a
                    // failure log is written, the exception ends the loop, and the third is never
                    // attempted.
                    rc = SaveData(Ent[i]);
                    if (rc.Code < 0)
                    {
                        string Log = string.Format("年终奖设置结果保存失败!\n错误信息：{0}\n输入信息:{1}", rc.Summary, Ent[i].ToString());
                        new SystemOperationLog().add(Log);
                        throw new Exception(Log);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including those thrown by SaveData for a bad ID and the one
                // rethrown above, ends up here as Code -99 with the exception message as Summary.
                rc.Code = -99;
                rc.Summary = ex.Message;
            }
            finally
            {
                // Runs on success and failure alike and logs the whole input JSON, so a failed
                // save writes two log entries.
                new SystemOperationLog().add(string.Format("年终奖设置结果保存{0}", JsonObject1));
            }
            
            return rc;
        }

        /// <summary>
        /// 年终奖关账数据
        /// </summary>
        /// <param name="Ent"></param>
        /// <returns></returns>        
        public ReturnCode SaveData(DetailEntity Ent)
        {
            // Only a positive ID gets past this check. An ID of 0 or less throws, which Save
            // reports as -99.
            if (!(Ent.ID>0))
            {
                throw new Exception(string.Format("主表ID{0}不正确!", Ent.ID));
            }
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", SqlDbType.BigInt, 0, Ent.ID);
            // Every DetailEntity value, amounts and rates included, is bound as VarChar text, so
            // the procedure is given the strings as the client sent them.
            parameter.addParameter("@TableType", SqlDbType.VarChar, 500, Ent.TableType);
            parameter.addParameter("@YearProfit", SqlDbType.VarChar, 500, Ent.YearProfit);
            parameter.addParameter("@ReduceRate", SqlDbType.VarChar, 500, Ent.ReduceRate);
            parameter.addParameter("@Rate", SqlDbType.VarChar, 500, Ent.Rate);
            parameter.addParameter("@SalaryLevelName", SqlDbType.VarChar, 500, Ent.SalaryLevelName);
            parameter.addParameter("@AnnualSalary", SqlDbType.VarChar, 100, Ent.AnnualSalary);
            parameter.addParameter("@BeginAnnualSalary", SqlDbType.VarChar, 100, Ent.BeginAnnualSalary);
            parameter.addParameter("@AsRate", SqlDbType.VarChar, 100, Ent.AsRate);
            parameter.addParameter("@LastYearSalary", SqlDbType.VarChar, 100, Ent.LastYearSalary);
            parameter.addParameter("@SalaryReward", SqlDbType.VarChar, 100, Ent.SalaryReward);
            parameter.addParameter("@MainRate", SqlDbType.VarChar, 100, Ent.MainRate);
            parameter.addParameter("@MinorRate", SqlDbType.VarChar, 100, Ent.MinorRate);
            parameter.addParameter("@PresidentSpecialReward", SqlDbType.VarChar, 100, Ent.PresidentSpecialReward);
            parameter.addParameter("@LastYearPresidentSpecReward", SqlDbType.VarChar, 100, Ent.LastYearPresidentSpecReward);
            parameter.addParameter("@LastYearAllSalary", SqlDbType.VarChar, 100, Ent.LastYearAllSalary);
            parameter.addParameter("@CheckDelReBack", SqlDbType.VarChar, 100, Ent.CheckDelReBack);

            parameter.addParameter("@Remark", SqlDbType.VarChar, 0, Ent.Remark);
            parameter.addParameter("@CheckDel", SqlDbType.VarChar, 0, Ent.CheckDel);
            parameter.addParameter("@CheckDelSum", SqlDbType.VarChar, 0, Ent.CheckDelSum);

            parameter.addParameter("@ApprovedYearAward", SqlDbType.VarChar, 100, Ent.ApprovedYearAward);
            parameter.addParameter("@RaiseAward", SqlDbType.VarChar, 100, Ent.RaiseAward);
            parameter.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_Salary_AnnualBonus_Update", parameter, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// Converts the bonus ID and the requested status to numbers and runs
        /// HR_Salary_AnnualBonus_Close. The chosen status value is passed through unchanged.
        /// </summary>
        public ReturnCode doClose(string ABID, string status)
        {
            ReturnCode rc = new ReturnCode();
            DataTable dt = new DataTable();
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", SqlDbType.Int, 0, PublicFuction.CNullToInt64(ABID));
            parameter.addParameter("@Status", SqlDbType.Int, 0, PublicFuction.CNullToInt64(status));
            parameter.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            rc = DataSource.RunProc("HR_Salary_AnnualBonus_Close", parameter, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        public ReturnCode doProgress(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            DataTable dt = new DataTable();
            // Hashtable2Pl builds the parameter list from the Hashtable, so the keys have to match
            // the parameters HR_Salary_AnnualBonus_Progress expects. UserID is added last.
            ParameterList parameter = PublicFunction.Hashtable2Pl(ht);
            parameter.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            rc = DataSource.RunProc("HR_Salary_AnnualBonus_Progress", parameter, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// The report filters are passed through CNullToStr. The procedure's ReturnCode is ignored,
        /// and only the table is returned.
        /// </summary>
        public DataTable GetAnnualBonusData(string ABID, string ReportID, string sDeptID, string sDeptID1, string sUserName, string sBusiness, string sType)
        {
            DataTable dt = new DataTable();
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ABID", SqlDbType.Int, 0, PublicFuction.CNullToInt64(ABID));
            parameter.addParameter("@ReportID", SqlDbType.Int, 0, PublicFuction.CNullToInt64(ReportID));
            parameter.addParameter("@DepartmentID", SqlDbType.VarChar, 0, PublicFuction.CNullToStr(sDeptID));
            parameter.addParameter("@DepartmentID1", SqlDbType.VarChar, 0, PublicFuction.CNullToStr(sDeptID1));
            parameter.addParameter("@UserName", SqlDbType.VarChar, 0, PublicFuction.CNullToStr(sUserName));
            parameter.addParameter("@Business", SqlDbType.VarChar, 0, PublicFuction.CNullToStr(sBusiness));
            parameter.addParameter("@Type", SqlDbType.VarChar, 0, PublicFuction.CNullToStr(sType));
            parameter.addParameter("@UserID", SqlDbType.Int, 0, SystemUsers.UserID);
            ReturnCode rc = DataSource.RunProc("HR_Salary_AnnualBonus_Report", parameter, dt);          
            return dt;
        }

        /// <summary>
        /// Returns the Year column of the first row found, or an empty string when no header has
        /// that ID.
        /// </summary>
        public string GetAnnualBonusYear(string ID)
        {
            string ret = "";
            string strSql = " SELECT A.* ";
            strSql += "      From HR_Salary_AnnualBonus A WITH(NOLOCK)  ";
            strSql += "      WHERE A.ID=@ID ";
            strSql += "      ORDER BY A.ID DESC ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", ID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            if (dt.Rows.Count > 0)
            {
                ret = dt.Rows[0]["Year"].ToString();
            }           
            return ret;
        }


        public DataTable GetAnnualBonusByID(string ID)
        {
            string strSql = " SELECT A.* ";
            strSql += "      From HR_Salary_AnnualBonus A WITH(NOLOCK) ";
            strSql += "      WHERE A.ID=@ID ";
            strSql += "      ORDER BY A.ID DESC ";
            ParameterList pl=new ParameterList();
            pl.addParameter("@ID",ID);
            DataTable dt = new DataTable();
            DataSource.Query(strSql,pl, dt);
            return dt;
        }
        #region 3.0 功能添加 涉及功能:年终奖分配部门

        #region 3.0 2014-7-9 年终奖分配部门获取
        /// <summary>
        /// 查询分配部门列表
        /// </summary>
        /// <param name="Condition">为空时查询全部</param>
        /// <returns>返回分配列表的表</returns>
        public DataTable QueryRelationDep(string Condition)
        {
            // Joins System_Department twice, once for the owning department and once, as D1, for
            // the related department, so each row carries both names.
            string strSql = @"SELECT A.*,D.AncestorName,D.DepartmentName,D1.AncestorName AS RelationAncestorName,
                            D1.DepartmentName AS RelationDepartmentName
                            FROM HR_Salary_AnnualBonus_RelationDepartment A WITH(NOLOCK)
                            LEFT JOIN dbo.System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID
                            LEFT JOIN dbo.System_Department D1 WITH(NOLOCK) ON A.RelationDepartmentID=D1.DepartmentID
                            WHERE 1=1 ";
            // Condition is appended after "WHERE 1=1 ". A null or empty Condition returns every
            // relation row.
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }
            strSql += @" ORDER BY D.OrderStr,D.DepartmentID,D1.OrderStr,D1.DepartmentID";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
        #endregion

        #region 3.0 2014-7-9 年终奖人员分配中修改和添加已分配的人员
        /// <summary>
        /// 更新分配部门工资表中已经添加的人员
        /// </summary>
        /// <param name="ht">更新的信息</param>
        /// <param name="ID">被更新的条件</param>
        /// <returns>更新返回的状态</returns>
        public ReturnCode RelatuonDepUpdate(Hashtable ht, long ID)
        {
            // Builds "[key]='value'," for each Hashtable entry. Values that are blank after Trim
            // become Null, and single quotes are doubled. Example: {Rate:"5", Remark:" "} with ID
            // 7 gives "[Rate]='5', [Remark]=Null Where ID=7".
            ReturnCode rc = new ReturnCode();
            if (ht != null && ht.Count < 0)
            {
                return rc;
            }
            StringBuilder sbValue = new StringBuilder();
            string strSql = @" Update HR_Salary_AnnualBonus_RelationDepartment set 
";
            IDictionaryEnumerator it = ht.GetEnumerator();
            while (it.MoveNext())
            {
                sbValue.Append("\n [" + it.Key.ToString() + "]=");
                if (!it.Value.ToString().Trim().Equals(""))
                {
                    sbValue.Append("'" + it.Value.ToString().Replace("'", "''") + "',");
                }
                else
                {
                    sbValue.Append("Null,");
                }
            }
            if (!sbValue.ToString().Equals(""))
            {
                // Substring removes the trailing comma from the last assignment before the WHERE
                // clause is added.
                strSql += sbValue.ToString().Substring(0, sbValue.ToString().Length - 1) + @" 
 Where ID=" + ID;
            }
            else
            {
                // An empty Hashtable produces no assignments, so -100 is returned and no SQL is
                // run.
                rc.Code = -100;
                return rc;
            }
            return DataSource.Execute(strSql.ToString(), null);
        }
        #endregion

        #region 3.0 2014-7-9 年终奖分配部门增加
        /// <summary>
        /// 往分配部门编辑中插入一条流水编辑信息
        /// </summary>
        /// <param name="ht">参数集合</param>
        /// <param name="ID">返回插入数据的已知</param>
        /// <returns>返回插入编辑的状态</returns>
        public ReturnCode RelatuonDepAdd(Hashtable ht, out long ID)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder sbColumn = new StringBuilder();
            StringBuilder sbValue = new StringBuilder();
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(@"Insert Into HR_Salary_AnnualBonus_RelationDepartment
(");
            IDictionaryEnumerator it = ht.GetEnumerator();
            while (it.MoveNext())
            {
                // Keys become bracketed column names and values become quoted literals, both
                // passed through CStrToSqlStr. An empty value becomes NULL. Unlike the update,
                // whitespace is not trimmed first.
                sbColumn.Append("[" + PublicFuction.CStrToSqlStr(it.Key.ToString()) + "],");
                if (!it.Value.ToString().Equals(""))
                {
                    sbValue.Append("'" + PublicFuction.CStrToSqlStr(it.Value.ToString()) + "',");
                }
                else
                {
                    sbValue.Append("NULL,");
                }
            }
            if (!sbColumn.ToString().Equals(""))
            {
                sbSql.Append(sbColumn.ToString().Substring(0, sbColumn.ToString().Length - 1) + @"
)Values(
" + sbValue.ToString().Substring(0, sbValue.ToString().Length - 1) + @")
");
            }
            // SCOPE_IDENTITY() runs in the same batch as the INSERT, so it returns the identity
            // the insert created. The out ID is that value, or 0 when no row comes back.
            sbSql.Append("Select SCOPE_IDENTITY() AS ID \n");
            DataTable dt = new DataTable();
            rc = DataSource.Query(sbSql.ToString(), null, dt);
            if (dt.Rows.Count > 0)
            {
                ID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            else
            {
                ID = 0;
            }
            return rc;
        }
        #endregion

        #region 3.0 2014-7-9 年终奖人员分配中删除已分配人员
        /// <summary>
        /// 年终奖删除部门人员增加
        /// </summary>
        /// <param name="IDs">ID，为一组ID用‘,’隔开。例如：“12,23,45,78,79”</param>
        /// <param name="ABID">删除ID范围的条件</param>
        public ReturnCode AnnualBonusRelationDepDel(string IDs, string ABID)
        {
            // f_splitstr splits the comma-separated IDs into rows. A row is deleted only if its
            // ABID also matches. Example: IDs "12,23" with ABID 5 removes rows 12 and 23 only when
            // both belong to bonus 5.
            string sSql = @"DELETE FROM HR_Salary_AnnualBonus_RelationDepartment 
                            WHERE ABID=@ABID AND ID IN (SELECT F1 FROM dbo.f_splitstr(@IDs,','))";
            ReturnCode rc = new ReturnCode();
            ParameterList plist = new ParameterList();
            plist.addParameter("@IDs", SqlDbType.VarChar, 4000, IDs);
            plist.addParameter("@ABID", SqlDbType.BigInt, 100, PublicFuction.CNullToInt64(ABID));
            rc = DataSource.Execute(sSql.ToString(), plist);
            return rc;
        }


        #endregion

        #endregion
    }
}
