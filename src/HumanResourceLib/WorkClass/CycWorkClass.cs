/*
 * Maintains rotating shift definitions in HR_CycWorkClass, each holding a comma-separated list of
 * work class IDs and a department. The write methods build SQL for DataSource.Execute and catch
 * every exception into the returned ReturnCode's Summary. Callers therefore check the result
 * instead of expecting an exception. QueryClassName expands a stored list back into HR_WorkClass
 * rows in list order. Both Query overloads limit rows to the departments that
 * Get_UserDepartmentRightFather returns for the logged-in user, and flag the rows that user may
 * edit.
 */
using System;
using System.Data;
using COSystemLib.Base;
using COSystemLib;
using COSystemLib.Ado;

namespace HumanResourceLib.WorkClass
{
    /// <summary>
    /// 倒班班次
    /// </summary>
    public class CycWorkClass
    {
        public CycWorkClass()
        {

        }

        #region 班次设置
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="CycClassName"></param>
        /// <param name="CycClassID"></param>
        /// <param name="Remark"></param>
        /// <returns></returns>
        public ReturnCode Add(string CycClassName, string CycClassID,string Remark,Int64 DepartmentID)
        {
            // On failure only Summary is filled in here; Code keeps whatever value a new
            // ReturnCode starts with, unlike Status, which sets -100.
            ReturnCode re = new ReturnCode();
            try
            {
                string Ids = CycClassID;
                // If the incoming list equals the fixed error text, the insert is refused with a
                // message instead of saving that text.
                if (Ids == "查询出错！")
                    throw new Exception("倒班班次在班次设置中不存在！");
                   
                // A trailing comma is appended to every stored list, so "3,1" is saved as "3,1,".
                // Edit does the same, which keeps the stored format consistent.
                Ids += ",";

                // The user ID is taken from the web session and concatenated into the statement.
                // Without a session or a UserID entry, the ToString call throws, and the catch
                // reports that in Summary. DepartmentID is written as a bare number.
                string strSql = @"INSERT INTO HR_CycWorkClass (  
CycClassName,CycClassID,UpdateDate,UpdateUserID,Remark,DepartmentID)VALUES ( 
@CycClassName,@CycClassID,getdate()," + System.Web.HttpContext.Current.Session["UserID"].ToString() + ",@Remark," + DepartmentID + ")";
                ParameterList ps = new ParameterList();
                ps.addParameter("@CycClassName", SqlDbType.NVarChar, 0, CycClassName ?? "");
                ps.addParameter("@CycClassID", SqlDbType.NVarChar, 0, Ids);
                ps.addParameter("@Remark", SqlDbType.NVarChar, 0, Remark ?? "");
                re = DataSource.Execute(strSql, ps);
            }
            catch (Exception e)
            {
                re.Summary = e.Message;
            }
            return re;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(string ID)
        {
            ReturnCode re = new ReturnCode();
            try
            {
                // ID may hold several IDs, which PublicFuction.FormatIN turns into the IN list, so
                // one call can delete many rows.
                string strSql = @"DELETE FROM HR_CycWorkClass WHERE ID IN (  
" + PublicFuction.FormatIN(ID) + ")";
                re = DataSource.Execute(strSql, null);
            }
            catch (Exception e)
            {
                re.Summary = e.Message;
            }
            return re;
        }

        /// <summary>
        /// Sets the IsDel flag for one or more IDs and restamps the update time and user. The paged
        /// Query shows IsDel null or 0 as active and any other value as disabled.
        /// </summary>
        public ReturnCode Status(string ID, string IsDel)
        {
            ReturnCode re = new ReturnCode();
            try
            {
                string strSql = "UPDATE HR_CycWorkClass SET IsDel=@IsDel,UpdateDate=GETDATE(),UpdateUserID='" + SystemUsers.UserID.ToString() + "' WHERE ID IN(" + PublicFuction.FormatIN(ID) + ") ";
                ParameterList ps = new ParameterList();
                ps.addParameter("@IsDel", SqlDbType.VarChar, 0, IsDel ?? "");
                re = DataSource.Execute(strSql, ps);
            }
            catch (Exception e)
            {
                // Only this method marks a failure with Code -100.
                re.Code = -100;
                re.Summary = e.Message;
            }
            return re;
        }

        /// <summary>
        /// 查询班次名称
        /// </summary>
        /// <param name="CycClassID"></param>
        /// <returns></returns>
        public DataTable QueryClassName(string CycClassID)
        {
            // The identity column records each ID's position in the split list, and ordering by it
            // returns classes in stored order. For example, "3,1,2," yields classes 3, 1 and 2 in
            // that sequence, and a repeated ID gives one row per occurrence.
            string strSql = @"Declare @Temp Table (ID int identity,ClassID bigint) 
Insert Into @Temp(ClassID) Select A.F1 From dbo.F_SplitStr(@CycClassID,',') A 
Select A.* From @Temp T Inner Join HR_WorkClass A On T.ClassID=A.ID Order By T.ID ";
            ParameterList ps = new ParameterList();
            ps.addParameter("@CycClassID", SqlDbType.NVarChar, 0, CycClassID ?? "");

            DataTable dt = new DataTable();
            DataSource.Query(strSql, ps, dt);
            return dt;
        }

        public ReturnCode Edit(string CycClassName, string CycClassID, string Remark,string ID, Int64 DepartmentID)
        {
            ReturnCode re = new ReturnCode();
            try
            {
                string Ids = CycClassID;
                if (Ids == "查询出错！")
                    throw new Exception("倒班班次在班次设置中不存在！");
                   

                Ids += ",";

                // DepartmentID is written here as a quoted literal rather than a bare number, and
                // the session user ID is concatenated as in Add.
                string strSql = @"UPDATE HR_CycWorkClass SET  
CycClassName = @CycClassName,CycClassID = @CycClassID,UpdateDate = getdate() ,UpdateUserID = " +
System.Web.HttpContext.Current.Session["UserID"].ToString() + ",Remark  = @Remark,DepartmentID='" + DepartmentID + @"'
 FROM HR_CycWorkClass WITH(NOLOCK)  WHERE ID = @ID";
                ParameterList ps = new ParameterList();
                // A non-numeric ID makes Int64.Parse throw inside the try, so the error text goes
                // to Summary and nothing is executed.
                ps.addParameter("@ID", SqlDbType.BigInt, 0, Int64.Parse(ID));
                ps.addParameter("@CycClassName", SqlDbType.NVarChar, 0, CycClassName ?? "");
                ps.addParameter("@CycClassID", SqlDbType.NVarChar, 0, Ids);
                ps.addParameter("@Remark", SqlDbType.NVarChar, 0, Remark ?? "");
                re = DataSource.Execute(strSql, ps);
            }
            catch (Exception e)
            {
                re.Summary = e.Message;
            }
            return re;
        }

        /// <summary>
        /// 查询单条
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable Get(Int64 ID)
        {
            string strSql = @"Select A.* From HR_CycWorkClass A WITH(NOLOCK) Where A.ID=@ID";
            ParameterList ps = new ParameterList();
            ps.addParameter("@ID", SqlDbType.BigInt, 0, ID);

            DataTable dt = new DataTable();
            DataSource.Query(strSql, ps, dt);
            return dt;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            try
            {
                // {0} is the current user's ID. It selects the departments this user has rights
                // over and also grants IsEdit for rows the user last updated. IsEdit is 1 when the
                // row's department is positive or when this user last updated it, and 0 otherwise.
                // A null department is treated as 0 and appears only if the rights function
                // returns department 0.
                string strSql = string.Format(@"SELECT
                                            a.ID,
                                            CycClassName,
                                            CycClassID As CycClassIDName,
                                            UpdateDate,
                                            a.UpdateUserID,
                                            c.UserName UpdateUserName,
                                            a.Remark,
                                            a.DepartmentID,
                                            d.DepartmentName,
                                            Case When DR.DepartmentID>0 Then 1 When A.UpdateUserID={0} Then 1 Else 0 End As IsEdit,
                                            a.IsDel,
                                            d.AncestorName 
                                            From HR_CycWorkClass a WITH(NOLOCK)
                                            Inner Join Get_UserDepartmentRightFather({0}) DR On IsNull(A.DepartmentID,0)=DR.DepartmentID
                                            LEFT JOIN System_Users c WITH(NOLOCK) on a.UpdateUserID = c.UserID
                                            LEFT JOIN System_Department d WITH(NOLOCK) on a.DepartmentID = d.DepartmentID
                                            WHERE 1=1", SystemUsers.UserID);
                // Condition is raw SQL appended after "WHERE 1=1", so it should begin with AND. A
                // null Condition passes this check but appends nothing.
                if (Condition != "")
                    strSql += Condition;

                strSql += " Order By A.ID ";
                // Any error is swallowed and an empty table is returned, so a failed query looks
                // the same as a query with no matches.
                DataSource.Query(strSql, null, dt);
            }
            catch
            {

            }
            return dt;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <returns></returns>
        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            DataTable dt = new DataTable();
            try
            {
                // The column list mirrors the unpaged Query, plus a Status text column derived
                // from IsDel.
                string strColumns = string.Format(@"a.ID,
                            CycClassName,
                            CycClassID As CycClassIDName,
                            UpdateDate,
                            a.UpdateUserID,
                            c.UserName UpdateUserName,
                            case when isnull(a.IsDel,0)=0 then '正常' else '停用' end Status,
                            a.Remark,
                            a.DepartmentID,
                            d.DepartmentName,
                            Case When DR.DepartmentID>0 Then 1 When A.UpdateUserID={0} Then 1 Else 0 End As IsEdit,
                            a.IsDel,
                            d.AncestorName ", SystemUsers.UserID);

                string strFrom = string.Format(@"HR_CycWorkClass a WITH(NOLOCK)
                    Inner Join Get_UserDepartmentRightFather({0}) DR On IsNull(A.DepartmentID,0)=DR.DepartmentID
                    LEFT JOIN System_Users c WITH(NOLOCK) on a.UpdateUserID = c.UserID
                    LEFT JOIN System_Department d WITH(NOLOCK) on a.DepartmentID = d.DepartmentID
                    ", SystemUsers.UserID);
                string orderBy = " A.ID ";

                // Filtering and paging are handed to Query_Page, sorted by A.ID. Errors are
                // swallowed here as in the unpaged overload.
                DataSource.Query_Page(strFrom, strColumns, orderBy, Condition, PageSize, PageIndex, 0, out dt);
            }
            catch
            {

            }
            return dt;
        }
        #endregion

    }
}
