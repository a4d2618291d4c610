/*
 * Reads and writes employee assist records in HR_Assist_Detail. Query(string) returns each record
 * joined to its user and department rows. Query(Hashtable) hands filtering to the HR_AssistQuery
 * procedure together with the current user's id. Add and Edit stamp who and when into the caller's
 * hashtable, let PublicFunction turn it into an INSERT or UPDATE, and fold any exception into a
 * ReturnCode of -100. Del removes one record by ID, and DelWorkClass separately removes the
 * HR_UserWorkClass rows that point at an assist id.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using COSystemLib.Base;
using COSystemLib.Log;
using COSystemLib.Ado;
using System.Collections;

namespace HumanResourceLib.HumanInfo
{
    public class Assist : COSystemLib.BusinessBase
    {
        public Assist()
            : base("HR_Assist_Detail")
        { 

        }

        public DataTable Query(string Condition)
        {
            // The fixed "Where 1=1" lets Condition be appended as is, so it must start with a
            // connective, e.g. " And A.UserID=5"; a null Condition adds nothing and returns every
            // record.
            string strSql = @" SELECT A.*,U.*,D.* 
From HR_Assist_Detail A WITH(NOLOCK) 
left join  system_users U WITH(NOLOCK) on A.userid=u.userid 
left join  system_department D WITH(NOLOCK) on A.DepartmentID=D.DepartmentID 
 Where 1=1 
";
            if (Condition != null)
            {
                strSql = strSql + Condition;
            }

            // The ORDER BY is appended after Condition, so Condition must not carry one of its
            // own.
            strSql += @" order by A.UserID,A.DepartmentID,A.beginDate 
";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(strSql, null, dt);
            return dt;
        }

        public ReturnCode Add(System.Collections.Hashtable ht)
        {
            ReturnCode rCode = new ReturnCode();
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            try
            {
                // Hashtable.Add throws if the caller already put CreateUserID or CreateTime in ht;
                // the catch below turns that into Code -100 with the exception message as Summary.
                ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                ht.Add("CreateTime", DateTime.Now.ToString());
                sbSql.Append(PublicFunction.GetInsertSql(ht, "HR_Assist_Detail"));
                // If the generator yields no SQL, nothing runs and the default ReturnCode is
                // returned.
                if (sbSql.Length > 0)
                    rCode = COSystemLib.DataSource.Execute(sbSql.ToString(), null);
            }
            catch (Exception e)
            {
                rCode.Code = -100;
                rCode.Summary = e.Message;
            }
            return rCode;
        }

        public DataTable Query(System.Collections.Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // The current user id is always added as a BigInt @opUserID after the parameters taken
            // from the hashtable.
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_AssistQuery", pl, dt);
            return dt;
        }

        public ReturnCode Edit(System.Collections.Hashtable ht, long id)
        {
            ReturnCode rCode = new ReturnCode();
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            try
            {
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID.ToString());
                ht.Add("UpdateTime", DateTime.Now.ToString());
                // The same stamping rule as Add applies: existing UpdateUserID or UpdateTime keys
                // make Add throw. The id selects the row to update.
                sbSql.Append(PublicFunction.GetUpdateSql(ht, "HR_Assist_Detail", id));
                if (sbSql.Length > 0)
                    rCode = COSystemLib.DataSource.Execute(sbSql.ToString(), null);
            }
            catch (Exception e)
            {
                rCode.Code = -100;
                rCode.Summary = e.Message;
            }
            return rCode;
        }

        public ReturnCode Del(string ID)
        {
            string strSql = @"Delete From HR_Assist_Detail 
               Where 1=1 and ID=@ID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", ID);

            COSystemLib.Base.ReturnCode rcode = COSystemLib.DataSource.Execute(strSql, pl);

            return rcode;
        }

        public ReturnCode DelWorkClass(string ID)
        {
            // Removes every work-class row whose AssistID matches, which may be several. Del does
            // not call this, so deleting a record leaves these rows unless this method is called
            // too.
            string strSql = @"Delete From HR_UserWorkClass 
               Where 1=1 and AssistID=@ID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", ID);

            COSystemLib.Base.ReturnCode rcode = COSystemLib.DataSource.Execute(strSql, pl);


            return rcode;
        }

    }
}
