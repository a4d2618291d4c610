/*
 * Maintains bank export settings in HR_BankSet and reads salary rows for bank payment lists. Query
 * and discover inner-join the current user's department rights, so they return only rows for
 * departments that user may see. Query can also be limited to that user's business rights.
 * findAll, Save, add, update and delete read and change HR_BankSet rows. add and update go through
 * BusinessBase's Parameters and submit, while Save and delete run SQL directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using HumanResourceLib.Salary;

namespace HumanResourceLib.Salary
{
    public class BankSet:BusinessBase
    {
        public BankSet()
            : base("HR_BankSet")
        {

        }
        public DataTable Query(string Condition)
        {
            // The Inner Join on System_UserDepartmentRight with the current UserID drops every
            // pay-relation row outside that user's departments.
            string strSql = @"Select D.DepartmentName,D.AncestorName,R.DepartmentID,R.UserID,U.BankCode,U.UserName,U.PostTitle,U.BankDeposit,U.OtherBankCode,
P0.ParamValueName BankName,S.SalaryID,S.PersonMoney 
From HR_SalaryPayRelation R WITH(NOLOCK) 
Left Join HR_Salary S WITH(NOLOCK) On R.ID=S.PayID 
 Left join System_users U WITH(NOLOCK) on R.UserID=U.UserID  
 left join system_department d WITH(NOLOCK) on R.DepartmentID=D.DepartmentID 
 Left join System_ParamValue P0 WITH(NOLOCK) on U.BankType = P0.ParamValue and P0.ParamTypeId='29' 
 Left join System_ParamValue P WITH(NOLOCK) on R.PostID = P.ParamValue and P.ParamTypeId='30' 
 left join system_paramvalue f WITH(NOLOCK) on R.BusinessID = f.paramvalue and f.paramtypeid = '10400501' 
 left join system_paramvalue g WITH(NOLOCK) on R.SalaryLevelID =g.paramvalue and g.paramtypeid = '27' 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + @" And R.DepartmentID=DR.DepartmentID";
            SystemParamValue sp = new SystemParamValue();       
            // When getParamValue("10402004", "1") returns "1", a second inner join also limits
            // rows to the user's allowed businesses.
            if (sp.getParamValue("10402004", "1").Equals("1")) {
            strSql += @"  Inner Join  System_UserBusinessRight UB WITH(NOLOCK) ON UB.UserID=" + SystemUsers.UserID + @" And UB.BusinessID=R.BusinessID   
";
            }
            strSql += @" Where 1=1 
";
            // Appending a null Condition adds nothing, because C# string concatenation treats null
            // as empty.
            strSql += Condition;
            // FindUsers.OrderByType 1 sorts by the user's OrderID first. Any other value sorts by
            // department order first.
            int orderType = HumanInfo.FindUsers.OrderByType;
            if (orderType == 1)
            {
                strSql += @" ORDER BY U.OrderID, D.OrderStr,P.OrderId,F.OrderID,G.OrderID,U.workDate,U.UserID  
";            
            }
            else {
                strSql += @" Order by D.OrderStr,P.OrderId,F.OrderID,G.OrderID,U.OrderID,U.workDate,U.UserID 
";             
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql,null,dt);
            return dt;
        }

        public DataTable discover(string bankType,string year,string month,string PayCounts)
        {
            ParameterList pl = new ParameterList();
            // Rows with no matching user or bank type get a null bankCode and are removed by
            // Len(B.bankCode)>=1. NOT EXISTS skips salary rows that already have a payType 2
            // relation for the same year, month, PayCounts and user.
            string strSql = @" select B.UserID,B.BankCode,B.UserName,C.PersonMoney,A.PartSymbol,A.RightLen,A.SnapType, 
 g.departmentName ,g.AncestorName
 from HR_Salary C WITH (INDEX (HR_Salary_idx_SalaryMonth)) 
 left join HR_bankSet A WITH(NOLOCK) on A.SalaryId = C.SalaryId  
 Left join System_users B WITH(NOLOCK) on C.UserID=B.UserID And A.bankType = B.bankType 
 left join system_department g WITH(NOLOCK) on c.departmentid=g.departmentid 
 Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30' 
 left join system_paramvalue f1 WITH(NOLOCK) on B.Business = f1.paramvalue and f1.paramtypeid = '10400501' 
 left join system_paramvalue g1 WITH(NOLOCK) on B.SalaryLevel = g1.paramvalue and g1.paramtypeid = '27' 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID="
 + SystemUsers.UserID
 + " And c.DepartmentID=DR.DepartmentID" + @"  where Len(B.bankCode)>=1 
 and Not Exists(Select 1 From HR_SalaryPayRelation f WITH(NOLOCK) Where f.payType=2 And c.syear=f.syear and c.smonth = f.smonth And C.PayCounts=F.PayCounts and c.userid=f.userid   )  
";
            // A null bankType means no bank-type filter.
            if (bankType != null)
            {
                strSql += " AND B.BankType = @BankType\n";
                pl.addParameter("@BankType", bankType);
            }
            if (year != null && month != null)
            {
                // The month filter is applied only when both year and month are given. Going
                // through DateTime rejects a month outside 1–12 with an exception, and sdate.Month
                // writes "03" as 3.
                DateTime sdate = new DateTime(PublicFuction.CNullToInt(year), PublicFuction.CNullToInt(month), 1);
                strSql += " AND C.SYear = " + sdate.ToString("yyyy") + " And C.Smonth=" + sdate.Month + " \n";
            }
            // PayCounts filters only when CompanyAccount.isPayCounts is true and the value
            // converts to a number above zero.
            if(CompanyAccount.isPayCounts)
                if (PayCounts != null && !PayCounts.Equals(""))
                {
                    if (PublicFuction.CNullToInt(PayCounts) > 0)
                    {
                        strSql += " And C.PayCounts=@PayCounts \n";
                        pl.addParameter("@PayCounts", PayCounts);
                    }
                }
            strSql += @" order by g.OrderStr,P.OrderId,f1.OrderID,g1.OrderID,b.OrderID,b.workDate,b.UserID  
";      
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }


        public DataTable findAll()
        {
            string strSql = " SELECT A.*,B.ParamValueName BankName,C.SalaryName from HR_BankSet A WITH(NOLOCK) \n Left join System_paramValue B WITH(NOLOCK) on A.BankType = B.ParamValue and B.ParamTypeId = 29 \n Left join HR_SalarySet C WITH(NOLOCK) on A.SalaryId = C.SalaryId \n";
            DataTable dt = new DataTable();
            DataSource.Query(strSql,null,dt);
            return dt;
        }

        public ReturnCode Save(string SaveString)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder sbSql = new StringBuilder();
            try
            {
                // If the parsed Hashtable holds an ID, the row is updated. ID is removed from the
                // Hashtable first so it is not written as a column, and is declared as @ID for the
                // generated UPDATE. Without an ID, an INSERT is built.
                Hashtable ht = PublicFunction.Str2HashTable(SaveString);
                if (ht[ "ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    sbSql.Append(@"Declare @ID bigint 
Select @ID=" + ID + @" 
");
                    sbSql.Append(PublicFunction.GetUpdateSql(ht, "HR_BankSet", ID));
                }
                else
                {
                    sbSql.Append(PublicFunction.GetInsertSql(ht, "HR_BankSet"));
                }


                if (sbSql.Length > 0)
                    rc = DataSource.Execute(sbSql.ToString(),null);
            }
            catch(Exception ex)
            {
                // Parsing or SQL-building exceptions are returned as Code -100 with the exception
                // message instead of being thrown.
                rc.Code = -100;
                rc.Summary = ex.Message;
            }
            return rc;
        }

        public int add(string bankType,string salaryId,string partSymbol,string  rightLen, string snapType)
        {
            // Values go into the Parameters collection inherited from BusinessBase, not a local
            // list. The int returned is whatever base.submit returns.
            base.Parameters.addParameter("@bankType", bankType);
            base.Parameters.addParameter("@salaryId", salaryId);
            base.Parameters.addParameter("@partSymbol", partSymbol);
            base.Parameters.addParameter("@rightLen", rightLen);
            base.Parameters.addParameter("@snapType", snapType);         
            return base.submit(OperatorType.Add);
        }

        public int update(string salaryId,string partSymbol, string rightLen,string snapType,string id,string IsShowOtherBank)
        {         
            base.Parameters.addParameter("@salaryId", salaryId);
            base.Parameters.addParameter("@partSymbol", partSymbol);
            base.Parameters.addParameter("@rightLen", rightLen);
            base.Parameters.addParameter("@snapType", snapType);
            base.Parameters.addParameter("@IsShowOtherBank", IsShowOtherBank);
            // The id is converted with CNullToInt64 before it is put into the condition text, so
            // only a number reaches the condition.
            base.Parameters.addConditions("AND", "ID=" + PublicFuction.CNullToInt64(id));
            return base.submit(OperatorType.Update);
        }

        public ReturnCode delete(string Id)
        {
            string strSql = "Delete HR_BankSet Where ID=@ID";
            ParameterList parameter = new ParameterList();
            parameter.addParameter("@ID", SqlDbType.BigInt, 0, Id);
            return DataSource.Execute(strSql, parameter);
        }
    }
}
