/*
 * Tracks changes to an employee's bank type and card number, keeping the current values in
 * System_Users and the history in HR_BankChangeDetail. Add first calls IsLastTime to reject a
 * change dated before an existing one. In one transaction it then copies the user's current bank
 * fields into a new record as the old values and writes the new ones to System_Users. Back undoes
 * only a user's newest record: it restores the old values from that record, deletes it and writes
 * an operation log. Report and Query read the history with bank and user names, and Save edits a
 * record's columns.
 */
using System;
using COSystemLib.Base;
using System.Data;
using System.Collections;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    public class BankChange:COSystemLib.BusinessBase
    {

        public BankChange()
            : base("HR_BankChangeDetail")
        { 
        
        }

        public DataTable Report(Hashtable ht)
        {
            // The INNER JOIN on System_UserDepartmentRight keeps only employees in departments
            // that @UserID has a right for. Every parameter here comes from ht, so ht must carry
            // @UserID.
            string strSql = @"Select A.*,Convert(varchar(10),A.ChangeDate,121) ChangeD,P1.ParamValueName NewBankTypeName,P.ParamValueName OldBankTypeName,
U.UserName ,U1.UserName ActionUserName ,UD.DepartmentName,UD.AncestorName,Convert(varchar(10),U.WorkDate,121) WorkDate
From HR_BankChangeDetail A WITH(NOLOCK) 
Left Join System_ParamValue P WITH(NOLOCK) On P.ParamTypeID='29' And A.OldBankType=P.ParamValue Left Join System_ParamValue P1 WITH(NOLOCK) On P1.ParamTypeID='29' And A.NewBankType=P1.ParamValue Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Department UD WITH(NOLOCK) On UD.DepartmentID=U.DepartmentID 
Left Join System_Users U1 WITH(NOLOCK) On A.ActionUserID=U1.UserID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.DepartmentID=U.DepartmentID   Where 1=1 ";

            // Each filter is added only when its key holds a non-empty value, and that value is
            // bound from the same ht.
            if (ht["@BeginDate"] != null && !string.IsNullOrEmpty(ht["@BeginDate"].ToString()))
            {
                strSql += " And A.ChangeDate>=@BeginDate \n";
            }

            if (ht["@EndDate"] != null && !string.IsNullOrEmpty(ht["@EndDate"].ToString()))
            {
                strSql += " And A.ChangeDate<=@EndDate \n";
            }

            if (ht["@DepartmentID"] != null && !string.IsNullOrEmpty(ht["@DepartmentID"].ToString()))
            {
                // A comma after the first character marks a list. "12,15" (comma at index 2)
                // matches those two departments exactly, while "12" matches department 12 and
                // every department below it.
                if (ht["@DepartmentID"].ToString().IndexOf(",") > 0)
                {
                    strSql += " And Exists(Select 1 From f_splitstr(@DepartmentID,',') F Where F.F1=U.DepartmentID) \n";
                }
                else
                {
                    // Department paths are compared as AncestorID + ID + '|'. A descendant's path
                    // begins with D's path, and D's own path matches as well, so D itself is
                    // included.
                    strSql += " And Exists(\nSelect 1 From System_Department D WITH(NOLOCK)  \nLeft Join System_Department D1 WITH(NOLOCK) ON  D1.AncestorID+Convert(varchar(20),D1.DepartmentID)+'|' Like D.AncestorID +Convert(varchar(20),D.DepartmentID)+'|%' \nWhere D.DepartmentID=@DepartmentID And D1.DepartmentID=U.DepartmentID )\n";
                }
            }

            if (ht["@Users"] != null && !string.IsNullOrEmpty(ht["@Users"].ToString()))
            {
                // @Users is a comma-separated list of user ids, each matched exactly.
                strSql += " And Exists(Select 1 From f_splitstr(@Users,',') F Where F.F1= A.UserID )  \n";
            }

            if (ht["@UserName"] != null && !string.IsNullOrEmpty(ht["@UserName"].ToString()))
            {
                // Matches any part of the name, with the value bound as a parameter.
                strSql += " And U.UserName Like '%'+@UserName+'%'  \n";
            }

            strSql += " Order By A.ChangeDate,A.ID ";

            // Every ht entry becomes a parameter, including keys the SQL does not use.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 查找银行卡变动记录
        /// </summary>
        public DataTable Query(string Condition)
        {
            string strSql = @"Select A.*,P1.ParamValueName NewBankTypeName,P.ParamValueName OldBankTypeName,
U.UserName ,U1.UserName ActionUserName 
From HR_BankChangeDetail A WITH(NOLOCK)
Left Join System_ParamValue P On P.ParamTypeID='29' And A.OldBankType=P.ParamValue Left Join System_ParamValue P1 On P1.ParamTypeID='29' And A.NewBankType=P1.ParamValue Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID 
Left Join System_Users U1 WITH(NOLOCK) On A.ActionUserID=U1.UserID 
 Where 1=1 ";

            // Condition is appended after "Where 1=1" and must begin with a connective. A null or
            // empty Condition lists every record, newest first.
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }

            strSql += " Order By A.ID Desc";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 撤消变动
        /// </summary>
        public ReturnCode Back(long ID)
        {
            // The record is read with its bank and user names before it can be deleted, only to
            // build the log text. A missing bank name shows a fixed placeholder.
            string strSql = @" select a.*,isnull(b.ParamValueName,'<空>') as OldBankName,isnull(c.ParamValueName,'<空>') as NewBankName,d.userName as UserName,e.username as ActionUserName from HR_BankChangeDetail a WITH(NOLOCK)  left join System_ParamValue b WITH(NOLOCK) on a.OldBankType = b.ParamValue and b.ParamTypeID=29 left join System_ParamValue c WITH(NOLOCK) on a.NewBankType = c.ParamValue and c.ParamTypeID=29 left join System_Users d WITH(NOLOCK) on a.UserID = d.UserID left join System_Users e WITH(NOLOCK) on a.ActionUserID = e.UserID where a.ID=@ID ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt,0, ID);
            DataTable dtLog = new DataTable();//操作日志数据
            ReturnCode rc = COSystemLib.DataSource.Query(strSql, pl, dtLog);
            // @MaxID is the highest record ID for the same user. For example, if a user has
            // records 5 and 9, Back(5) gives @MaxID 9 and is refused. Back(9) restores the old
            // bank fields from row 9 and deletes it, after which Back(5) succeeds. An unknown
            // nonzero ID gives a null @MaxID, read as 0, and is refused.
            strSql = @"Declare @MaxID bigint 
Select  @MaxID=Max(ID) From HR_BankChangeDetail WITH(NOLOCK) Where UserID IN( Select UserID From HR_BankChangeDetail WITH(NOLOCK) Where ID=@ID) 
IF(IsNull(@MaxID,0)!=@ID)
Begin 
Select -1 Code,'您要撤消的变动记录不是最新的变动记录！' Summary 
End 
Else 
Begin 
 Update System_Users Set BankType=B.OldBankType,BankCode=B.OldBankCode 
 From System_Users A 
 Left Join HR_BankChangeDetail B On A.UserID=B.UserID  
 Where B.ID=@MaxID 
Delete HR_BankChangeDetail Where ID=@MaxID 
End 
";

            pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt,0, ID);
            DataTable dt = new DataTable(); 
            ReturnCode rc1 = COSystemLib.DataSource.Query(strSql, pl, dt);
            // Only the refusal branch selects a row, so any row means nothing changed; its Summary
            // becomes the message, with Code -1.
            if (dt.Rows.Count > 0)
            {
                rc1.Code = -1;
                rc1.Summary = dt.Rows[0]["Summary"].ToString();
            }
            else
            {
                string strLog = "";//操作日志
                // If the earlier read found no record, the log entry is an empty string.
                if (dtLog.Rows.Count > 0)
                {
                    strLog = "撤消员工【" + dtLog.Rows[0]["UserName"] + "】,UserID：" + dtLog.Rows[0]["UserID"] + "  的银行卡变动记录"
                        + "：原银行：" + dtLog.Rows[0]["OldBankName"] + ",卡号： " + dtLog.Rows[0]["OldBankCode"].ToString() + ";新银行：" + dtLog.Rows[0]["NewBankName"] + ",卡号： " + dtLog.Rows[0]["NewBankCode"].ToString() + ";变动日期：" + PublicFuction.CNullToDateString(dtLog.Rows[0]["ChangeDate"].ToString()) +
                        ",备注：" + dtLog.Rows[0]["Remark"].ToString() + ";操作时间：" + PublicFuction.CNullToDate(dtLog.Rows[0]["ActionTime"].ToString(), "yyyy-MM-dd HH:mm:ss") + ",操作员：" + dtLog.Rows[0]["ActionUserName"].ToString() + ";";
                }

                COSystemLib.Ado.SystemOperationLog log = new SystemOperationLog();
                // The log is written only after a successful undo.
                log.add(strLog);
            }
            return rc1;
        }

        /// <summary>
        /// 添加银行卡变动记录
        /// </summary>
        public ReturnCode Add(System.Collections.Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            // The date check runs as a separate query before the insert, outside its transaction.
            if (!IsLastTime(ht))
            {
                rc.Code = -100;
                rc.Summary = "已经存在大于当前变动日期的银行卡变动记录！";
                return rc;
            }

            // Hashtable.Add throws if ht already holds @ActionUserID, and this method has no
            // catch.
            ht.Add("@ActionUserID", COSystemLib.Ado.SystemUsers.UserID);
            // The INSERT reads BankType and BankCode from System_Users before the UPDATE
            // overwrites them, which is how the old values are kept. For an unknown @UserID,
            // neither statement touches any row.
            string strSql = @"Begin Transaction 
Insert Into HR_BankChangeDetail
(OldBankType,OldBankCode,NewBankType,NewBankCode,ChangeDate,Remark,UserID,ActionUserID)
Select BankType,BankCode,@NewBankType,@NewBankCode,@ChangeDate,@Remark,UserID,@ActionUserID From System_Users Where UserID=@UserID 
Update System_Users Set BankType=@NewBankType,BankCode=@NewBankCode Where UserID=@UserID 
Commit Transaction";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
           
            DataTable dt = new DataTable(); 
            return COSystemLib.DataSource.Query(strSql, pl, dt);

            
        }

        /// <summary>
        /// 判断正在新建的记录日期是否大于原有日期
        /// </summary>
        public bool IsLastTime(Hashtable ht)
        {
            // The comparison is strict, so a change dated the same day as the latest one is
            // allowed. The method returns true when the user has no later record, and ht must
            // supply @UserID and @ChangeDate.
            string strSql = @"Select top 1 1 From HR_BankChangeDetail Where UserID=@UserID And ChangeDate>@ChangeDate 
";
 
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
 
            DataTable dt = new DataTable(); 
                COSystemLib.DataSource.Query(strSql, pl, dt);
                return dt.Rows.Count<=0; 
        }

        /// <summary>
        /// 修改银行卡变动记录记录
        /// </summary>
        public ReturnCode Save(System.Collections.Hashtable ht, string ID)
        {
            string strSql = "Begin Transaction \nUpdate HR_BankChangeDetail Set ";

            // The SET list is generated from ht. Only @ID is bound here, so ht's values reach the
            // statement solely through that generated text.
            strSql += PublicFunction.HashTable2UpdateSql(ht);

            strSql += " Where ID=@ID \n";
            strSql += @"Commit Transaction";
            ParameterList pl = new ParameterList();
            // ID arrives as a string but is bound as BigInt.
            pl.addParameter("@ID", SqlDbType.BigInt,0, ID);
 
            ReturnCode rc = COSystemLib.DataSource.Execute(strSql, pl);
            pl.clareParameters();
            return rc;
        }
    }
}
