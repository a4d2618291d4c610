/*
 * Stores and reads performance indicators along with their commission and grant child rows. Query
 * reads a total count and a result table from a stored procedure. Save builds one SQL batch that
 * inserts or updates the indicator, then applies each child row's insert, update or soft delete.
 * The indicator's fields travel as parameters, while child values are written into the SQL text
 * through NullFormat. Update and Delete(long) go through the inherited Parameters and submit, and
 * Delete(string) flags a list of IDs as deleted directly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using HumanResourceLib.Performance.Entity;

namespace HumanResourceLib.Performance
{
    /// <summary>
    /// Bound to HR_Per_Indicator through the base constructor; BusinessBase supplies the Parameters
    /// collection and submit used by Update and Delete(long).
    /// </summary>
    public class PerIndicator : BusinessBase
    {
        #region 构造函数

        public PerIndicator()
            : base("HR_Per_Indicator")
        {
        }

        #endregion

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Query(Hashtable ht, out long totalCount)
        {
            // The procedure must return two result sets: the total count in the first cell of the
            // first table, and the rows in the second. An empty first table throws on Rows[0]
            // instead of returning.
            DataSet ds = new DataSet();
            ParameterList list = PublicFunction.Hashtable2PlNoTrans(ht);
            COSystemLib.DataSource.RunProc("HR_Per_Indicator_Query", list, ds);
            totalCount = PublicFuction.CNullToInt(ds.Tables[0].Rows[0][0]);
            return ds.Tables[1];
        }

        public ReturnCode Save(HRPerIndicatorEntity entity)
        {
            // A fresh ReturnCode is replaced by Execute's result on success. If building or
            // running the batch throws, it carries Code -100 and the exception message instead.
            ReturnCode result = new ReturnCode();
            try
            {
                // Only the indicator's own fields are bound as named parameters; child rows below
                // are formatted into the SQL text as literals.
                ParameterList paras = new ParameterList();
                paras.addParameter("@Name", PublicFuction.CNullToStr(entity.Name));
                paras.addParameter("@OrderNo", PublicFuction.CNullToStr(entity.OrderNo));
                paras.addParameter("@Enable", PublicFuction.CNullToStr(entity.Enable));
                paras.addParameter("@Remarks", PublicFuction.CNullToStr(entity.Remarks));
                paras.addParameter("@CreateUserID", PublicFuction.CNullToStr(SystemUsers.UserID));
                paras.addParameter("@CreateUserName", PublicFuction.CNullToStr(SystemUsers.UserName));
                paras.addParameter("@UpdateUserID", PublicFuction.CNullToStr(SystemUsers.UserID));
                paras.addParameter("@UpdateUserName", PublicFuction.CNullToStr(SystemUsers.UserName));
                string sqlcmd;
                // An ID that CNullToInt reads as 0 takes the insert path; any other value updates
                // the indicator with that ID.
                if (PublicFuction.CNullToInt(entity.ID) == 0)
                {
                    // @indentity holds the new indicator's identity so the child inserts later in
                    // the same batch can use it as PID. @@IDENTITY is read right after the parent
                    // insert, before any child insert changes it.
                    sqlcmd = "declare @indentity int \r\n";
                    sqlcmd += "insert HR_Per_Indicator(Name,OrderNo,Enable,Remarks,CreateUserID,CreateUserName,CreateTime,UpdateUserID,UpdateUserName,UpdateTime) values(@Name,@OrderNo,@Enable,@Remarks,@CreateUserID,@CreateUserName,getdate(),@UpdateUserID,@UpdateUserName,getdate())  \r\n";
                    sqlcmd += "select @indentity = @@IDENTITY  \r\n";
                    // For a new indicator every child row is inserted, whatever its ID or IsDelete
                    // value.
                    if (entity.CmList != null)
                    {
                        foreach (HRPerIndicatorCommissionEntity row in entity.CmList)
                        {
                            // Through NullFormat an int 2 is written as 2, a null as NULL and the
                            // string O'Neil as 'O''Neil', so each placeholder becomes a SQL
                            // literal.
                            sqlcmd += "insert HR_Per_Indicator_Commission(PID,ContractType,YearStart,YearEnd,UpperPercent,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                                   + string.Format(new NullFormat(), "values(@indentity,{0},{1},{2},{3},{4},{5},getdate(),{6},getdate()) \r\n",
                                         row.ContractType,
                                         row.YearStart,
                                         row.YearEnd,
                                         row.UpperPercent,
                                         row.Remarks,
                                         SystemUsers.UserID,
                                         SystemUsers.UserID);
                        }
                    }
                    if (entity.GtList != null)
                    {
                        foreach (HRPerIndicatorGrantEntity row in entity.GtList)
                        {
                            sqlcmd += "insert HR_Per_Indicator_Grant(PID,MonthFormula,YearFormula,DepartmentID,DepartmentName,UserID,UserName,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                                   + string.Format(new NullFormat(), "values(@indentity,{0},{1},{2},{3},{4},{5},{6},{7},getdate(),{8},getdate()) \r\n",
                                         row.MonthFormula,
                                         row.YearFormula,
                                         row.DepartmentID,
                                         row.DepartmentName,
                                         row.UserID,
                                         row.UserName,
                                         row.Remarks,
                                         SystemUsers.UserID,
                                         SystemUsers.UserID);
                        }
                    }
                }
                else
                {
                    // @ID is added only here because only the update statement refers to it.
                    paras.addParameter("@ID", PublicFuction.CNullToStr(entity.ID));
                    sqlcmd = "update HR_Per_Indicator set Name=@Name,OrderNo=@OrderNo,Enable=@Enable,Remarks=@Remarks,UpdateUserID=@UpdateUserID,UpdateUserName=@UpdateUserName,UpdateTime=getdate() where ID=@ID \r\n";
                    // Each child row chooses its own action. ID 0 inserts it under this indicator,
                    // IsDelete equal to 1 flags the existing row, and otherwise its columns are
                    // overwritten. Child rows missing from the list are left untouched.
                    if (entity.CmList != null)
                    {
                        foreach (HRPerIndicatorCommissionEntity row in entity.CmList)
                        {
                            if (row.ID == 0)
                            {
                                // The parent ID is known on this path, so entity.ID is formatted
                                // straight into the values list in place of @indentity.
                                sqlcmd += "insert HR_Per_Indicator_Commission(PID,ContractType,YearStart,YearEnd,UpperPercent,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                                   + string.Format(new NullFormat(), "values({0},{1},{2},{3},{4},{5},{6},getdate(),{7},getdate()) \r\n",
                                        entity.ID,
                                        row.ContractType,
                                        row.YearStart,
                                        row.YearEnd,
                                        row.UpperPercent,
                                        row.Remarks,
                                        SystemUsers.UserID,
                                        SystemUsers.UserID);
                            }
                            else
                            {
                                // A flagged row gets only the IsDelete update; any other edited
                                // fields on it are not written.
                                if (row.IsDelete != null && row.IsDelete == 1)
                                {
                                    sqlcmd += string.Format(new NullFormat(), "update HR_Per_Indicator_Commission set IsDelete = 1 where ID={0} \r\n",
                                        row.ID);
                                }
                                else
                                {
                                    // Child updates change UpdateUserID and UpdateTime but not
                                    // UpdateUserName.
                                    sqlcmd += string.Format(new NullFormat(), "update HR_Per_Indicator_Commission set ContractType={0},YearStart={1},YearEnd={2},UpperPercent={3},Remarks={4},UpdateUserID={5},UpdateTime=getdate() where ID={6} \r\n",
                                        row.ContractType,
                                        row.YearStart,
                                        row.YearEnd,
                                        row.UpperPercent,
                                        row.Remarks,
                                        SystemUsers.UserID,
                                        row.ID);
                                }
                            }
                        }
                    }
                    if (entity.GtList != null)
                    {
                        foreach (HRPerIndicatorGrantEntity row in entity.GtList)
                        {
                            if (row.ID == 0)
                            {
                                sqlcmd += "insert HR_Per_Indicator_Grant(PID,MonthFormula,YearFormula,DepartmentID,DepartmentName,UserID,UserName,Remarks,CreateUserID,CreateTime,UpdateUserID,UpdateTime)"
                                       + string.Format(new NullFormat(), "values({0},{1},{2},{3},{4},{5},{6},{7},{8},getdate(),{9},getdate()) \r\n",
                                            entity.ID,
                                            row.MonthFormula,
                                            row.YearFormula,
                                            row.DepartmentID,
                                            row.DepartmentName,
                                            row.UserID,
                                            row.UserName,
                                            row.Remarks,
                                            SystemUsers.UserID,
                                            SystemUsers.UserID);
                            }
                            else
                            {
                                if (row.IsDelete != null && row.IsDelete == 1)
                                {
                                    sqlcmd += string.Format(new NullFormat(), "update HR_Per_Indicator_Grant set IsDelete = 1 where ID={0} \r\n",
                                        row.ID);
                                }
                                else
                                {
                                    sqlcmd += string.Format(new NullFormat(), "update HR_Per_Indicator_Grant set MonthFormula={0},YearFormula={1},DepartmentID={2},DepartmentName={3},UserID={4},UserName={5},Remarks={6},UpdateUserID={7},UpdateTime=getdate() where ID={8} \r\n",
                                        row.MonthFormula,
                                        row.YearFormula,
                                        row.DepartmentID,
                                        row.DepartmentName,
                                        row.UserID,
                                        row.UserName,
                                        row.Remarks,
                                        SystemUsers.UserID,
                                        row.ID);
                                }
                            }
                        }
                    }
                }
                // The parent statement and every child statement go to the database in one Execute
                // call with the parent parameters.
                result = DataSource.Execute(sqlcmd, paras);
            }
            catch (Exception ex)
            {
                result.Code = -100;
                result.Message = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="ht"></param>
        public int Update(Hashtable ht)
        {
            // Entries from ht are appended to the inherited Parameters without clearing them
            // first, then submit runs an update and its result is returned.
            ParameterList list = PublicFunction.Hashtable2PlNoTrans(ht);
            Parameters.Parameters.Add(list.Parameters);
            int retVal = 0;
            retVal = submit(OperatorType.Update);
            return retVal;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        public int Delete(long ID)
        {
            // Parameters are cleared first so only the ID condition applies. This overload uses
            // submit's Delete operation rather than setting IsDelete as the string overload does.
            Parameters.clareParameters();
            Parameters.addConditions("AND", "ID=" + ID);
            return submit(OperatorType.Delete);
        }

        public ReturnCode Delete(string ids)
        {
            string sql = string.Empty;
            List<string> idList = new List<string>();
            // A null ids is treated as empty. Each comma-separated piece is trimmed of spaces and
            // single quotes and kept only if it parses as a long, so "1, '2',x" yields 1,2, and
            // 007 is rewritten as 7.
            foreach (string part in (ids ?? string.Empty).Split(','))
            {
                long id;
                if (long.TryParse(part.Trim().Trim('\''), out id))
                    idList.Add(id.ToString());
            }
            // The indicators stay in the table with IsDelete set to 1.
            sql = "update HR_Per_Indicator set IsDelete = 1\r\n                    WHERE ID in (" + string.Join(",", idList.ToArray()) + ")";
            return DataSource.Execute(sql, null);
        }
    }

    public class NullFormat : System.IFormatProvider, System.ICustomFormatter
    {
        /// <summary>
        /// string.Format asks the provider for an ICustomFormatter; returning this for that request
        /// only sends every argument through Format below.
        /// </summary>
        public Object GetFormat(Type service)
        {
            if (service == typeof(System.ICustomFormatter))
                return this;
            return null;
        }

        /// <summary>
        /// Save's placeholders carry no format string, so format is null. Strings and DateTime
        /// values therefore take the quoting branch even though DateTime is IFormattable, and
        /// numbers fall through to ToString. For example, null gives NULL, 12 gives 12, and O'Neil
        /// gives 'O''Neil'.
        /// </summary>
        public String Format(String format, Object arg, IFormatProvider provider)
        {
            if (arg == null)
                return "NULL";
            IFormattable formattableArg = arg as IFormattable;
            if (formattableArg != null && format != null)
                return formattableArg.ToString(format, provider);
            else if (arg.GetType().Name.ToUpper().Equals("STRING") || arg.GetType().Name.ToUpper().Equals("DATETIME"))
            {
                // Embedded single quotes are doubled so the value stays inside one SQL string
                // literal.
                return "'" + arg.ToString().Replace("'", "''") + "'";
            }
            return arg.ToString();
        }
    }
}
