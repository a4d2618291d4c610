/*
 * Maintains salary warning settings for the departments listed in HR_SalaryWarningDepartment.
 * Departments are added, checked and removed in bulk by ID list. Listing is limited to departments
 * the current user holds rights to. Save receives one node per department and business and turns
 * each into rows of three table variables: @Del for removals, @Set for new or changed settings,
 * and @List for the amounts of list-type warnings. It then applies them to HR_SalaryWarningSetting
 * and HR_SalaryWarningSettingList in a single batch. GetSave produces the per-node SQL that Save
 * stitches between the table declarations and the final statements.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 工资预警设置
    /// </summary>
    public class SalaryWarning : COSystemLib.BusinessBase
    {
        public SalaryWarning()
            : base("HR_SalaryWarningDepartment")
        { }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // The inner join to System_UserDepartmentRight keeps only departments the current user
            // has rights to.
            string sqlStr = @" Select A.*,U.UserName,
 D.DepartmentName,D.AncestorName 
 From HR_SalaryWarningDepartment A WITH(NOLOCK) 
 Inner Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + @" And A.DepartmentID=DR.DepartmentID 
 Left Join System_Users U WITH(NOLOCK) ON A.CreateUserID=U.UserID 
 where 1=1 
";
            // A null Condition is skipped. Otherwise it is appended before the OrderStr ordering.
            if (Condition != null)
                sqlStr += Condition;
            sqlStr += " Order By D.OrderStr ";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询预警设置
        /// </summary>
        /// <param name="ht"></param>
        public DataSet Query(System.Collections.Hashtable ht)
        {
            // Adds the current user when the caller gave no @UserID. Note that this changes the
            // caller's hashtable.
            if (ht["@UserID"] == null)
                ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList para = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            COSystemLib.DataSource.RunProc("HR_Salary_WarningQuery", para, ds);
            return ds;
        }

        private string GetSave(string Node)
        {
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            Hashtable hs = COSystemLib.Base.PublicFunction.Str2HashTable(Node);
            long sid = COSystemLib.Base.PublicFuction.CNullToInt64(hs["SID"]);
            long did = COSystemLib.Base.PublicFuction.CNullToInt64(hs["DepartmentID"]);
            long bid = COSystemLib.Base.PublicFuction.CNullToInt64(hs["BusinessID"]);
            int wt = COSystemLib.Base.PublicFuction.CNullToInt(hs["WarningType"]);
            string val = hs["Val"].ToString().Trim();
            //为空就清空设置
            if (string.IsNullOrEmpty(val))
            {
                if(sid>0)
                    stb.AppendLine(string.Format("Insert Into @Del(SID) Select {0}", sid));
            }
            else if (wt == 0)//区间
            {
                double minM = 0;
                double maxM = 0;
                string[] vals = val.Split('-');
                if (vals.Length == 2)
                {
                    minM = Convert.ToDouble(vals[0]);
                    maxM = Convert.ToDouble(vals[1]);
                }
                stb.AppendLine(string.Format(@"Insert @Set(SID,DepartmentID,BusinessID,WarningType,MinMoney,MaxMoney)
Select {0},{1},{2},{3},{4},{5}", sid, did,bid, wt, minM, maxM));
            }
            else if(wt==1)
            {
                stb.AppendLine(string.Format(@"Insert Into @Set(SID,DepartmentID,BusinessID,WarningType)
Select {0},{1},{2},{3}", sid,did,bid, wt));
              
                // Entries that do not parse are skipped: "100,abc,200" adds two @List rows.
                string[] vals = val.Split(',');
                foreach (var item in vals)
                {
                    double money;
                    if (double.TryParse(item, out money))
                        stb.AppendLine(string.Format(@"Insert Into @List(SID,[Money])
Select A.ID,{2} From @Set A Where A.DepartmentID={0} And A.BusinessID={1} ",did,bid, money));
                }
            }
            return stb.ToString();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SalaryID"></param>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Save(string SalaryID, string SaveString)
        {
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            stb.AppendLine("Declare @Del Table(SID bigint)");
            stb.AppendLine("Declare @Set Table(ID int identity,SID bigint,DepartmentID bigint,BusinessID bigint,WarningType int,MinMoney Money,MaxMoney Money)");
            stb.AppendLine("Declare @List Table(SID bigint,[Money] Money)");
            // Nodes are separated by PublicFunction.ars, and each node contributes its own SQL in
            // turn.
            string[] saves = SaveString.Split(COSystemLib.Base.PublicFunction.ars);
            for (int i = 0; i < saves.Length; i++)
            {
                stb.AppendLine(GetSave(saves[i]));
            }
            // Old list amounts are cleared for every setting that is being deleted or rewritten,
            // before the settings themselves change.
            stb.AppendLine("Delete HR_SalaryWarningSettingList Where SID IN(Select A.SID From @Del A Union Select A.SID From @Set A )");
            stb.AppendLine("Delete HR_SalaryWarningSetting Where ID IN(Select A.SID From @Del A)");
            stb.AppendLine("Insert Into HR_SalaryWarningSetting(SalaryID,DepartmentID,BusinessID,WarningType,MinMoney,MaxMoney,CreateUserID)");
            // Rows with no SID (0 or null) are new settings for this SalaryID. Rows with a SID
            // update the existing setting in place.
            stb.AppendLine("Select @SalaryID,A.DepartmentID,A.BusinessID,A.WarningType,A.MinMoney,A.MaxMoney,@UserID From @Set A Where IsNull(A.SID,0)=0");
            stb.AppendLine(@"Update HR_SalaryWarningSetting 
Set WarningType=A.WarningType,MinMoney=A.MinMoney,MaxMoney=A.MaxMoney,CreateUserID=@UserID,CreateTime=GetDate()
From HR_SalaryWarningSetting T Inner Join @Set A On A.SID=T.ID ");

            stb.AppendLine("Insert Into HR_SalaryWarningSettingList(SID,[Money])");
            // List amounts are inserted last, joined through @Set to the setting matching
            // SalaryID, department and business, so that settings inserted just above are found
            // too.
            stb.AppendLine(@"Select S.ID,A.[Money]  From @List A 
Inner Join @Set B ON A.SID=B.ID 
Inner Join HR_SalaryWarningSetting S ON S.SalaryID=@SalaryID And S.DepartmentID=B.DepartmentID And S.BusinessID=B.BusinessID 
");
            COSystemLib.Base.ReturnCode re = new ReturnCode();
            COSystemLib.Base.ParameterList para = new ParameterList();
            para.addParameter("@UserID", System.Data.SqlDbType.BigInt,0, COSystemLib.Ado.SystemUsers.UserID);
            para.addParameter("@SalaryID", System.Data.SqlDbType.VarChar, 200, SalaryID);
            DataTable dt = new DataTable();
            // The whole generated script is written to the operation log before it runs.
            new COSystemLib.Ado.SystemOperationLog().add(string.Format("工资项[{0}]预警设置{1}", SalaryID, stb.ToString()));
            re = COSystemLib.DataSource.Query(stb.ToString(),para,dt);
            return re;
        }

        /// <summary>
        /// 增加预警部门
        /// </summary>
        /// <param name="DepartmentID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Add(string DepartmentID)
        {
            // Only IDs that exist in System_Department and have no warning-department row yet are
            // inserted. The batch ends by returning how many were added.
            string sql = "Declare @Table Table(DepartmentID bigint) \n" +
            "Insert Into @Table(DepartmentID)\n" +
            "Select D.DepartmentID From System_Department D WITH(NOLOCK) \n" +
            "Left Join HR_SalaryWarningDepartment W WITH(NOLOCK) ON W.DepartmentID=D.DepartmentID \n" +
            "Where D.DepartmentID IN(" + COSystemLib.Base.PublicFuction.FormatIN(DepartmentID) + ") \n" +
            "And W.ID Is Null \n" +
            "Insert Into HR_SalaryWarningDepartment(DepartmentID,CreateUserID) \n" +
            "Select DepartmentID," + COSystemLib.Ado.SystemUsers.UserID + " From @Table \n" +
            "Select Count(*) C From @Table ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            COSystemLib.Base.ReturnCode re = new ReturnCode();
            // Count(*) always yields one row, so Code 100 is set whenever the batch returns a
            // result. Example: for "1,2,3" where department 2 already exists, Summary reads
            // "成功设置2个部门" (2 departments set).
            if (dt.Rows.Count > 0)
            {
                re.Code = 100;
                re.Summary = "成功设置" + dt.Rows[0][0].ToString() + "个部门";
            }
            else
            {
                re.Code = -100;
            }
            new COSystemLib.Ado.SystemOperationLog().add("设置工资预警部门:"+DepartmentID);
            return re;
        }

        /// <summary>
        /// 是否已经生工资预警设置
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool ExistsWarningDepartment(string ID)
        {
            // Returns true if at least one warning setting exists for any of the listed
            // departments.
            string sqlStr = " Select top 1 1 From HR_SalaryWarningSetting A WITH(NOLOCK) Where A.DepartmentID IN(" + COSystemLib.Base.PublicFuction.FormatIN(ID) + ") ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sqlStr, null, dt);
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 删除预警设置部门
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Del(string ID)
        {
            // The order is list amounts, then settings, then the department rows, so that no list
            // row is left pointing at a deleted setting.
            string sql = @"Delete HR_SalaryWarningSettingList Where SID IN(Select ID From HR_SalaryWarningSetting Where DepartmentID IN(" + COSystemLib.Base.PublicFuction.FormatIN(ID) + @") ) 
Delete HR_SalaryWarningSetting Where DepartmentID IN(" + COSystemLib.Base.PublicFuction.FormatIN(ID) + ") \n" +
"Delete HR_SalaryWarningDepartment Where DepartmentID IN(" + COSystemLib.Base.PublicFuction.FormatIN(ID) + ") \n";
            new COSystemLib.Ado.SystemOperationLog().add("删除工资预警部门:" + ID);
            return COSystemLib.DataSource.Execute(sql, null);
        }
    }
}
