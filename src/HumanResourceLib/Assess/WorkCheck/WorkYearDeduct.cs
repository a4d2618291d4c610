/*
 * Wraps annual-leave deductions in HR_WorkCheckDeduct, with a staging table used for batch entry.
 * Reads either take parameters from a Hashtable or append a raw Condition after "Where 1=1".
 * Single and batch adds go through stored procedures. Delete first adds a deduction back to the
 * year's balance and then removes the row. SaveTemp stages rows one at a time, and SaveAll hands a
 * GUID to a procedure that saves them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Collections;
using System.Web;
using System.Text;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
	/// 对象名:WorkYearDeduct,年假扣款表（HR_WorkCheckDeduct）
	/// <para>摘要：本对象把对表HR_WorkCheckDeduct的添加，删除和查询方法封装起来</para>
	/// </summary>
    public class WorkYearDeduct : BusinessBase
    {
        public WorkYearDeduct()
            : base("HR_WorkCheckDeduct")
        {
        }
        #region 查询
        /// <summary>
        /// 方法:查询使用情况明细
        /// 参数:UserIDsCondition-用户IDs条件,RealNameCondition-真实姓名条件,DepartmentCondition-部门条件,Year-使用年份,RemarkCondition-备注条件
        /// 返回:
        /// </summary>        
        public DataTable QueryUseDeductByUserID(System.Collections.Hashtable ht)
        {
            // ht must yield @Year and @UserID parameters. The joins add department, creator and
            // updater names.
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            DataTable DT=new DataTable();
            string Condition=@"Select A.*,U.UserName,U1.UserName AS CreateUserName,U2.UserName AS UpdateUserName,D.DepartmentName,D.AncestorName 
FROM HR_WorkCheckDeduct A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Department D WITH(NOLOCK) On U.DepartmentID=D.DepartmentID 
Left Join System_Users U1 WITH(NOLOCK) On A.CreateUserID=U1.UserID 
Left Join System_Users U2 WITH(NOLOCK) On A.UpdateUserID=U2.UserID 
Where A.CheckYear=@Year 
And A.UserID=@UserID 
Order By A.ID Desc 
";
            DataSource.Query(Condition, PL, DT);
            return DT;
        }
        /// <summary>
        /// 方法:查询使用情况明细
        /// 参数:UserIDsCondition-用户IDs条件,RealNameCondition-真实姓名条件,DepartmentCondition-部门条件,Year-使用年份,RemarkCondition-备注条件
        /// 返回:
        /// </summary>        
        public DataTable QueryUseDeduct(String Condition)
        {
            DataTable dt=new DataTable();
            string sql = @"Select A.*,U.UserName,U1.UserName AS CreateUserName,U2.UserName AS UpdateUserName 
FROM HR_WorkCheckDeduct A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Users U1 WITH(NOLOCK) On A.CreateUserID=U1.UserID 
Left Join System_Users U2 WITH(NOLOCK) On A.UpdateUserID=U2.UserID 
Where 1=1 
";
            // Only "" skips the append; a null Condition concatenates as empty text anyway.
            if (Condition != "")
            {
                sql += Condition;
            }
            sql+="Order By A.CheckYear \n";
            DataSource.Query(sql, null, dt);
            return dt;
        }
        #endregion
        #region 添加
        /// <summary>
        /// 方法:添加扣款
        /// 参数:DeductDays-扣款天数,Remark-备注,UserID-用户ID,UserName,Year-年份
        /// 返回:COSystemLib.Base.ReturnCode
        /// </summary>
        public ReturnCode Add(System.Collections.Hashtable ht)
        {
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            //------操作人------
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            // The session operator is appended as @UserID before the save procedure runs.
            return DataSource.RunProc("HR_WorkCheckDeduct_Save", PL);
        }
        #endregion
        #region 删除
        /// <summary>
        /// 方法:删除扣款
        /// 参数:ID-ID
        /// 返回:COSystemLib.Base.ReturnCode
        /// </summary>
        public ReturnCode Delete(string ID)
        {
            ParameterList pl = new ParameterList();
            // The deducted days are given back before the row goes. For example, LeftHoliday 3 and
            // TotalDeduct 2 with a deduction of 2 become 5 and 0. The update must come first
            // because it reads B.DeductDays from the row that is about to be deleted.
            string Delete = @"UPDATE A SET LeftHoliday=ISNULL(A.LeftHoliday,0.0) + ISNULL(B.DeductDays,0.0), 
  TotalDeduct=ISNULL(A.TotalDeduct,0.0) - ISNULL(B.DeductDays,0.0) 
  FROM HR_WorkCheckYear A 
  LEFT JOIN HR_WorkCheckDeduct B ON A.UserID=B.UserID AND A.CheckYear=B.CheckYear 
  WHERE B.ID=@ID";
            Delete += " Delete from HR_WorkCheckDeduct Where ID=@ID ";
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);

            // Both statements run in one Execute call under the same @ID.
            return DataSource.Execute(Delete, pl);
        }
        #endregion
        #region 批量添加扣款
        /// <summary>
        /// 批量添加扣款
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode BatchAdd(System.Collections.Hashtable ht)
        {
            ReturnCode RC = new ReturnCode();
            ParameterList PL = PublicFunction.Hashtable2Pl(ht);
            PL.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable DT = new DataTable();
            RC = DataSource.RunProc("HR_WorkCheckDeduct_Add", PL, DT);
            // Any row selected by the procedure is treated as failure: Code is set to -100 with
            // that row's Summary. With no rows, the procedure's own Code is kept and the message
            // is set to success.
            if (DT.Rows.Count > 0)
            {
                RC.Code = -100;
                RC.Summary = DT.Rows[0]["Summary"].ToString();
            }
            else
            {
                RC.Summary = "保存成功！";
            }

            return RC;
        }


        /// <summary>
        /// 批量添加扣款(暂存表)
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode SaveTemp(System.Collections.Hashtable ht)
        {
            ReturnCode RC = new ReturnCode();
            StringBuilder keys = new StringBuilder();            
            // The creator and time are added to the caller's Hashtable. Hashtable.Add throws if
            // either key is already present.
            ht.Add("CreateUserID", SystemUsers.UserID);
            ht.Add("CreateDate", DateTime.Now.ToString());

            keys.Append(PublicFunction.GetInsertSql(ht, "HR_WorkCheckDeductTemp"));            
            RC = DataSource.Execute(keys.ToString(), null);
            // Only Code 100 gets the success message; any other code is returned unchanged.
            if (RC.Code == 100)
            {
                RC.Summary = "保存成功！";
            }
            return RC;
        }

        /// <summary>
        /// 批量添加扣款(暂存表)
        /// </summary>
        /// <param name="GUID"></param>
        /// <returns></returns>
        public DataTable SaveAll(String GUID)
        {
            ParameterList pl = new ParameterList();

            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            // The GUID is passed to the procedure, and whatever table it fills is returned as is.
            pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID);
            DataTable DT = new DataTable();
            DataSource.RunProc("HR_WorkCheckBatchDeduct_Save", pl, DT);           

            return DT;
        }
        #endregion
    }
}
