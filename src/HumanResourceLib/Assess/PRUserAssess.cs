/*
 * Maintains the list of people under assessment and the department-level workflow of an
 * assessment. Adding, querying, saving and coefficient work go through stored procedures, while
 * delete, submit, audit and send back run inline SQL. Every procedure call except Save passes the
 * current session user from SystemUsers.UserID as @UserID; Save passes it as @opUserID. Several
 * methods take comma-separated ID lists that the database function f_splitstr expands into rows,
 * so one call can act on many records. Submit, Audit and SendBack all write ChargeStatus on
 * HR_AssessDepartment, and SendBack steps that status back by one stage.
 */
using System.Data;
using System.Collections;

namespace HumanResourceLib.Assess
{
    /// <summary>
    /// 考核人名单维护
    /// </summary>
    public class PRUserAssess : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Binds the base business object to the HR_AssessUsers table name.
        /// </summary>
        public PRUserAssess()
            : base("HR_AssessUsers")
        {

        }


        public COSystemLib.Base.ReturnCode AddAssessUsers(string AssessID, string AssessDepartmentID)
        {
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@AssessDepartmentID", SqlDbType.VarChar, 0, AssessDepartmentID);
            pl.addParameter("@UserID", SqlDbType.Int, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.RunProc("HR_AssessUsers_Add", pl);
            return ret;
        }

        /// <summary>
        /// 查询名单
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUser(Hashtable ht)
        {
            // Every key/value pair in the hashtable becomes a procedure parameter through
            // Hashtable2Pl, and the current user is then appended as @UserID.
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.Int, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.RunProc("HR_AssessUsers_Query", pl, dt);
            return dt;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Save(Hashtable ht)
        {
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            // The parameter here is named @opUserID rather than @UserID as in the other calls, and
            // the procedure's result set is returned instead of a ReturnCode.
            pl.addParameter("@opUserID", SqlDbType.Int, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.RunProc("HR_AssessUsers_Save", pl, dt);
            return dt;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="AssessUsersID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Delete(string AssessUsersID)
        {
            // Detail rows are deleted before their HR_AssessUsers parent rows, both matched by the
            // same comma-separated list, so no detail row is left pointing at a removed parent;
            // for example "5,8" removes records 5 and 8 and all their details in one batch.
            string strSql = @"delete from HR_AssessUsersDetail Where AssessUsersID in(Select F1 from f_splitstr(@AssessUsersID,',')) 
delete from HR_AssessUsers Where ID in(Select F1 from f_splitstr(@AssessUsersID,',')) 
";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessUsersID", SqlDbType.VarChar, 0, AssessUsersID);
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.Execute(strSql, pl);
            return ret;
        }
        public COSystemLib.Base.ReturnCode UsersAdd(string AssessID, string AssessDepartmentID, string UserIDs)
        {
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@AssessDepartmentID", SqlDbType.VarChar, 0, AssessDepartmentID);
            pl.addParameter("@Users", SqlDbType.VarChar, 0, UserIDs);
            // @IsRecal is fixed at 1, which is what separates this call from AddAssessUsers on the
            // same procedure.
            pl.addParameter("@IsRecal", SqlDbType.Int, 0, 1);
            pl.addParameter("@UserID", SqlDbType.Int, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.RunProc("HR_AssessUsers_Add", pl);
            return ret;
        }

        /// <summary>
        /// 提交绩效考核
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Submit(string AssessID,string AssessDepartmentID,string Status)
        {
            // Sets ChargeStatus to the caller's value and stamps ChargeTime on each listed
            // department of this assessment; SendBack with status 2 undoes this by resetting
            // ChargeStatus to 1 and clearing ChargeTime.
            string strSql = @"
                        Update HR_AssessDepartment set ChargeStatus=@Status,
                                    ChargeTime=GETDATE()
                        where AssessID=@AssessID and ID in (SELECT F1 FROM dbo.f_splitstr(@AssessDepartmentID,','))
                        ";
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@AssessDepartmentID", SqlDbType.VarChar, 0, AssessDepartmentID);
            pl.addParameter("@Status", SqlDbType.VarChar, 0, Status);
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.Execute(strSql, pl);
            return ret;
        }
        /// <summary>
        /// 审批
        /// </summary>
        /// <param name="AssessID"></param>
        /// <param name="AssessDepartmentID"></param>
        /// <param name="Status"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Audit(string AssessID,string AssessDepartmentID,string Status,string ManageSuggest)
        {
            // Uses the same row selection as Submit but also records the manager's suggestion and
            // ManageTime; SendBack with status 3 clears ManageTime and returns ChargeStatus to 2.
            string strSql = @"
                        Update HR_AssessDepartment set ChargeStatus=@Status,ManageSuggest=@ManageSuggest,
                                    ManageTime=GETDATE()
                        where AssessID=@AssessID and ID in (SELECT F1 FROM dbo.f_splitstr(@AssessDepartmentID,','))
                        ";
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@AssessDepartmentID", SqlDbType.VarChar, 0, AssessDepartmentID);
            pl.addParameter("@ManageSuggest", SqlDbType.VarChar, 0, ManageSuggest);
            pl.addParameter("@Status", SqlDbType.VarChar, 0, Status);
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.Execute(strSql, pl);
            return ret;
        }
        /// <summary>
        /// 打回
        /// </summary>
        /// <param name="AssessID"></param>
        /// <param name="AssessDepartmentID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode SendBack(string AssessID, string AssessDepartmentID,string Status)
        {
            COSystemLib.Base.ReturnCode ret = new COSystemLib.Base.ReturnCode();
            // Statuses 0 and 1 cannot be sent back, so the method returns Code 100 without
            // touching the database.
            if (Status == "0" || Status== "1")
            {
                ret.Code = 100;
                return ret;
            }
            string strSql = "";
            // Each case moves ChargeStatus one step back: from 2 to 1 while clearing ChargeTime,
            // or from 3 to 2 while clearing ManageTime.
            switch(Status)
            {
                case "2":
                    strSql = @"Update HR_AssessDepartment set ChargeStatus=1,ChargeTime=null
                        where AssessID=@AssessID and ID in (SELECT F1 FROM dbo.f_splitstr(@AssessDepartmentID,','))";
                    break;
                case "3":
                    strSql = @"Update HR_AssessDepartment set ChargeStatus=2,ManageTime=null
                        where AssessID=@AssessID and ID in (SELECT F1 FROM dbo.f_splitstr(@AssessDepartmentID,','))";
                    break;
                default:
                    break;
            }
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@AssessDepartmentID", SqlDbType.VarChar, 0, AssessDepartmentID);
            pl.addParameter("@Status", SqlDbType.VarChar, 0, Status);
            ret = COSystemLib.DataSource.Execute(strSql, pl);
            return ret;
        }
        /// <summary>
        /// 绩效笃定完成率
        /// </summary>
        /// <param name="AssessID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Coefficient(string AssessID)
        {
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@UserID", SqlDbType.Int, 0, COSystemLib.Ado.SystemUsers.UserID);
            // Delegates entirely to HR_AssessUsers_Coefficient for the given assessment with the
            // current user as @UserID; the caller gets only the procedure's ReturnCode.
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.RunProc("HR_AssessUsers_Coefficient", pl);
            return ret;
        }
    }
}
