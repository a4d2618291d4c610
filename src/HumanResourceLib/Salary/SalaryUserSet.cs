/*
 * Manages who may view which salary set: rows in HR_SalaryUserSet carry the set itself, and
 * HR_SalaryUserSetDetail holds one row per viewing user, keyed by SUID. Save builds one SQL batch
 * that writes the header and then rebuilds all of that set's detail rows from a comma-separated
 * PayUserID list. Delete removes the detail rows first and then the header. Query goes through a
 * stored procedure with the caller's filters, while QueryMySet runs inline SQL. Every read and
 * write is tied to the signed-in user through SystemUsers.UserID.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 工资查看人关系
    /// </summary>
    public class SalaryUserSet : COSystemLib.BusinessBase
    {
        public SalaryUserSet()
            : base("HR_SalaryUserSet")
        { }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Query(System.Collections.Hashtable ht)
        {
            ParameterList para = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // The stored procedure also receives the current user, in addition to the filters
            // converted from the hashtable.
            para.addParameter("@opUserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_SalaryUserSetQuery", para, dt);
            return dt;
        }

        /// <summary>
        /// 查看我可看的关系
        /// </summary>
        /// <returns></returns>
        public DataTable QueryMySet()
        {
            // Returns only sets whose Status is 1 or null and that have a detail row for the
            // current user.
            string query = @"SELECT A.*  
FROM HR_SalaryUserSet A WITH(NOLOCK) 
WHERE  ISNULL(A.Status,1)=1 AND  
EXISTS(SELECT 1 FROM HR_SalaryUserSetDetail B WITH(NOLOCK) WHERE A.ID=B.SUID AND B.UserID=@UserID) 
";
            ParameterList para = new ParameterList();
            DataTable dt = new DataTable();
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.Query(query, para, dt);
            return dt;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Save(string SaveString)
        {
            ReturnCode returncode = new ReturnCode();
            StringBuilder strBud = new StringBuilder();
            ParameterList para = new ParameterList();
            try
            {
                // The field list is read from the text before the first 'ζ'.
                string[] strS = SaveString.Split('ζ');
                System.Collections.Hashtable hs = COSystemLib.Base.PublicFunction.Str2HashTable(strS[0]);

                // An ID in the input selects an update of that row; without an ID a new row is
                // inserted.
                if (hs["ID"] != null)
                {
                    long id = COSystemLib.Base.PublicFuction.CNullToInt64(hs["ID"]);
                    hs.Remove("ID");
                    // This declares and sets @ID, which the detail delete and insert below refer
                    // to. ID is removed from the hashtable first so that it is not written as a
                    // column.
                    strBud.Append(@"Declare @ID bigint 
Select @ID=" + id + " \n");
                    hs.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
                    hs.Add("UpdateDate", "GetDate()");
                    strBud.Append(COSystemLib.Base.PublicFunction.GetUpdateSql(hs, TableName, id));
                }
                else
                {
                    hs.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
                    hs.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
                    strBud.Append(COSystemLib.Base.PublicFunction.GetInsertSql(hs, TableName));
                }

                // On every save the old detail rows are cleared, so the PayUserID list given now
                // replaces the previous viewers rather than adding to them.
                strBud.Append("\nDelete From HR_SalaryUserSetDetail Where SUID=@ID \n");

                if (hs["PayUserID"] != null && hs["PayUserID"].ToString() != "")
                {
                    //插入相关人员信息
                    strBud.Append(@"
INSERT INTO HR_SalaryUserSetDetail(SUID,UserID,CreateUserID,CreateDate) 
SELECT @ID,F1,'" + COSystemLib.Ado.SystemUsers.UserID + @"',GETDATE() 
FROM dbo.f_splitstr(@PayUserID,',') A 
");
                    para.addParameter("@PayUserID", SqlDbType.VarChar, 0, hs["PayUserID"].ToString());
                }


                if (strBud.Length > 0)
                    returncode = COSystemLib.DataSource.Execute(strBud.ToString(), para);
            }
            catch (Exception ex)
            {
                // Any exception in parsing or executing becomes Code -100, and the exception
                // message is placed in Summary.
                returncode.Code = -100;
                returncode.Summary = ex.Message;
            }
            return returncode;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Delete(string ID)
        {
            // Detail rows are deleted before the header in one batch, both keyed by the same @ID
            // parameter.
            string query = @" DELETE FROM dbo.HR_SalaryUserSetDetail WHERE SUID=@ID 
 DELETE From HR_SalaryUserSet WHERE ID = @ID  
";
            ParameterList para = new ParameterList();
            para.addParameter("@ID", SqlDbType.BigInt, 0, ID);

            return COSystemLib.DataSource.Execute(query, para);
        }
    }
}
