/*
 * Lists and maintains blacklisted people from two sources: employees in System_Users whose
 * isDifficulty is '3', and outside people stored as rows of HR_BlackList. QueryForBlack unions
 * both sources into one result, marking each row with isInnerUser 0 or 1. It filters each side and
 * the combined set with caller SQL fragments, and the paged overload passes the same fragments to
 * the System_BlackUsers_Query procedure. AddBlackList and DelBlackList set or clear the
 * IsBlackList flag and remark on users. Add, Edit and DelNew build SQL directly from a hashtable
 * or id to maintain HR_BlackList rows.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 黑名单查询类
    /// </summary>
    public class BlackList : COSystemLib.BusinessBase
    {
        public BlackList()
            : base("HR_BlackList")
        {
        }

        /// <summary>
        /// 黑名单查询
        /// </summary>
        /// <param name="condition1">SystemUsers</param>
        /// <param name="condition2">HR_BlackList</param>
        public DataTable QueryForBlack(string condition1, string condition2, string condition3, string condition4)
        {
            // In this overload condition4 is only a switch. An empty value limits employees to
            // departments the current user has a right for, and any other value allows every
            // department with Status 0 instead.
            string strjoin = "";
            if (string.IsNullOrEmpty(condition4))
            {
                strjoin = " INNER JOIN System_UserDepartmentRight DR with(nolock) on DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID=A.DepartmentID ";
            }
            else
            {
                strjoin = " INNER JOIN System_Department SD WITH(NOLOCK) ON SD.DepartmentID = A.DepartmentID AND SD.Status IN (0) ";
            }
            // The first branch takes employees with isDifficulty '3' that have a change record. It
            // drops change records whose cancellation type name contains a fixed text.
            string strSql = @" select * from (   SELECT 0 as isInnerUser, A.ID,A.UserID,A.IsDifficulty,A.UserName,A.WorkDate,A.Children,A.OrderID as AOrderID ,A.PostTitle,cd.summary as Remark,A.BlackRemark,A.IsblackList, CASE when A.IsblackList='1' THEN '是' WHEN A.IsblackList='0' THEN '否' END AS IsblackListStr,A.CertificateName, D.DepartmentName,D.AncestorName,P.ParamValueName As PostName, f.ParamValueName As BusinessName,g.ParamValueName As SalaryLevelName,  CASE WHEN A.UserStatus='0' THEN '新建' WHEN A.UserStatus='1' THEN '在用' WHEN A.UserStatus='2' THEN '禁用' END AS StatusName,  case when a.isDifficulty in (1,2,3) then s.paramvalueName else '新进'  end as isDifficultyName, D.OrderStr as dOrderStr,P.OrderId as POrderId,f.OrderID as fOrderID,g.OrderID as gOrderID, 
 z.ParamValue As fireType,z.ParamValueName As fireTypeName, 
  cd.DimissionReasonID,cd.DimissionReason 
 FROM System_Users A  WITH(NOLOCK) 
 inner join HR_ChangeDetail_view cd on cd.UserId = A.UserID 
 LEFT JOIN System_Department D  WITH(NOLOCK) ON A.DepartmentID = D.DepartmentID
 Left join System_ParamValue P  WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30' 
 left join system_paramvalue f  WITH(NOLOCK) on a.Business = f.paramvalue and f.paramtypeid = '10400501' 
 left join system_paramvalue g  WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27' 
 left join system_paramvalue s  WITH(NOLOCK) on a.isDifficulty = s.paramvalue and s.paramtypeid = 31 
 left join System_ParamValue z  WITH(NOLOCK) on cd.isCancleWorkNo = z.paramvalue and z.paramtypeid = 22 
" + strjoin + " WHERE A.isDifficulty='3'  and not exists(select 1 from System_ParamValue spv WITH(NOLOCK) where spv.paramtypeid = 22 and  spv.paramvalueName like '%商调%' and spv.paramvalue = cd.isCancleWorkNo) \n";
            // condition1 filters only the employee branch and may use that branch's aliases, such
            // as A, D and cd.
            if (condition1 != null)
            {
                strSql += condition1 + "\n";
            }
            // UNION ALL matches columns by position, so this branch must list its values in the
            // first branch's order. Nulls fill the columns HR_BlackList lacks, its Remark serves
            // as both Remark and BlackRemark, and the blacklist flag text is a constant.
            strSql += @" union all select 1 as isInnerUser,   ID,null,null,UserName,null,null,OrderID,PostTitle,Remark,Remark BlackRemark,null,'是',null, null,null,null,null,null,null,null,null,null,null,null,null,null,null,null  from  HR_BlackList A WITH(NOLOCK) where 1=1 ";
            // condition2 filters only the HR_BlackList rows, which are aliased A in this branch.
            if (condition2 != null)
            {
                strSql += condition2 + "\n";
            }
            // condition3 applies to the combined set through the dtBlack column names, so it
            // filters both sources.
            strSql += " ) dtBlack where 1=1  ";
            if (condition3 != null)
            {
                strSql += condition3 + "\n";
            }
            // isInnerUser sorts employees (0) before outside entries (1). After that, OrderByType
            // 1 sorts by the user's own OrderID first, and any other value sorts by department
            // order first.
            strSql += "  order by isInnerUser,";
            strSql += (FindUsers.OrderByType == 1) ? " dtBlack.AOrderID,dtBlack.dOrderStr,dtBlack.POrderId,dtBlack.fOrderID,dtBlack.gOrderID,dtBlack.workDate "
                : " dtBlack.dOrderStr,dtBlack.POrderId,dtBlack.fOrderID,dtBlack.gOrderID,dtBlack.AOrderID,dtBlack.workDate ";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 黑名单查询(带分页)
        /// </summary>
        /// <param name="condition1">SystemUsers</param>
        /// <param name="condition2">HR_BlackList</param>
        public DataTable QueryForBlack(string condition1, string condition2, string condition3, string condition4, Int32 PageSize, Int32 PageIndex)
        {
            // The paged overload sorts inside the procedure using this text, so its column names
            // must match that procedure's result.
            string OrderStr = (FindUsers.OrderByType == 1) ? " isInnerUser,OrderID,dOrderStr,POrderId,fOrderID,gOrderID,workDate "
                : " isInnerUser,dOrderStr,POrderId,fOrderID,gOrderID,OrderID,workDate ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);
            pl.addParameter("@PageSize", System.Data.SqlDbType.Int, 0, PageSize);
            pl.addParameter("@PageIndex", System.Data.SqlDbType.BigInt, 0, PageIndex);
            // A size of -1 binds the fragments as nvarchar(max), so long conditions are not cut
            // off.
            pl.addParameter("@condition1", System.Data.SqlDbType.NVarChar, -1, condition1);
            pl.addParameter("@condition2", System.Data.SqlDbType.NVarChar, -1, condition2);
            pl.addParameter("@condition3", System.Data.SqlDbType.NVarChar, -1, condition3);
            pl.addParameter("@condition4", System.Data.SqlDbType.NVarChar, -1, condition4);
            pl.addParameter("@OrderStr", System.Data.SqlDbType.NVarChar, 200, OrderStr);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.RunProc("System_BlackUsers_Query", pl, dt);
            return dt;
        }

        /// <summary>
        /// 黑名单记录查询
        /// </summary>
        /// <param name="condition">HR_BlackList</param>
        public DataTable Query(string condition)
        {
            // condition is appended unchecked after "Where 1=1"; null adds nothing and returns
            // every row.
            string strSql = @" select A.* from HR_BlackList A WITH(NOLOCK) where 1=1 " + condition + " ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// UserID is a comma-separated id list placed inside IN(...); for example, "3,7" clears
        /// both users. An empty string gives "in ()", which SQL Server rejects.
        /// </summary>
        public ReturnCode DelBlackList(string UserID)
        {
            ReturnCode rc = new ReturnCode();
            string strSql = @" update System_Users set IsBlackList = 0,BlackRemark=''  
 Where UserID in (" + UserID + ") ;\n";
            rc = COSystemLib.DataSource.Execute(strSql, null);
            return rc;
        }

        public ReturnCode AddBlackList(string UserID, string Remark)
        {
            ReturnCode rc = new ReturnCode();
            string strSql = @" update System_Users set IsBlackList = 1,BlackRemark = @Remark  
 Where UserID in (" + UserID + ");\n";
            ParameterList pl = new ParameterList();
            // A null remark is stored as an empty string.
            pl.addParameter("@Remark", Remark == null ? "" : Remark);
            rc = COSystemLib.DataSource.Execute(strSql, pl);
            return rc;

        }

        public ReturnCode Add(System.Collections.Hashtable ht, System.Collections.Hashtable htItem)
        {
            ReturnCode rc = new ReturnCode();
            System.Text.StringBuilder sbCol = new System.Text.StringBuilder();
            System.Text.StringBuilder sbVal = new System.Text.StringBuilder();
            string strSql = @"Begin Transaction 
Insert Into HR_BlackList 
(";
            System.Collections.IDictionaryEnumerator ie = ht.GetEnumerator();
            while (ie.MoveNext())
            {
                // Each key becomes a bracketed column and each value an N'...' literal escaped by
                // CStrToSqlStr. An empty string becomes NULL, and a null value throws on ToString.
                sbCol.Append("[" + PublicFuction.CStrToSqlStr(ie.Key.ToString()) + "],");
                if (!ie.Value.ToString().Equals(""))
                {
                    sbVal.Append("N'" + PublicFuction.CStrToSqlStr(ie.Value.ToString()) + "',");
                }
                else
                {
                    sbVal.Append("NULL,");
                }
            }
            if (!sbCol.ToString().Equals(""))
            {
                // Substring drops the trailing comma, so "[Name],[Remark]," becomes
                // "[Name],[Remark]". An empty ht skips the INSERT and leaves an empty transaction.
                strSql += sbCol.ToString().Substring(0, sbCol.ToString().Length - 1) + "\n)Values(\n" + sbVal.ToString().Substring(0, sbVal.ToString().Length - 1) + ")\n";
            }


            strSql += "Commit Transaction";
            rc = COSystemLib.DataSource.Execute(strSql, null);
            return rc;
        }

        public ReturnCode Edit(System.Collections.Hashtable ht, System.Collections.Hashtable htItem, long ID)
        {
            System.Text.StringBuilder sbEdit = new System.Text.StringBuilder();
            string strSql = @"Begin Transaction 
Update HR_BlackList Set ";

            System.Collections.IDictionaryEnumerator ie = ht.GetEnumerator();
            while (ie.MoveNext())
            {
                sbEdit.Append("\n [" + ie.Key.ToString() + @"]=");
                // Unlike Add, values are trimmed before the empty test, so whitespace-only values
                // also become NULL. Single quotes in values are doubled by Replace.
                if (!ie.Value.ToString().Trim().Equals(""))
                {
                    sbEdit.Append("N'" + ie.Value.ToString().Replace("'", "''") + "',");
                }
                else
                {
                    sbEdit.Append("Null,");
                }
            }
            if (!sbEdit.ToString().Equals(""))
            {
                // Nothing is updated when ht is empty. Otherwise the last comma is removed, and
                // ID, being a long, limits the UPDATE to one row.
                strSql += sbEdit.ToString().Substring(0, sbEdit.ToString().Length - 1) + " \n Where ID=" + ID + " \n";
            }
            strSql += "Commit Transaction";
            ReturnCode rc = COSystemLib.DataSource.Execute(strSql, null);
            return rc;
        }

        public ReturnCode DelNew(long ID)
        {
            ReturnCode rc = new ReturnCode();
            // Removes only the HR_BlackList row and leaves the flags on System_Users untouched.
            string strSql = " delete from HR_BlackList \n Where ID = " + ID + " \n";
            rc = COSystemLib.DataSource.Execute(strSql, null);
            return rc;
        }
    }
}
