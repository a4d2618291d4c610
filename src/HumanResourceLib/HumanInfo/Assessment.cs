/*
 * Reads, deletes and saves assessment results in HR_Assessment. Both queries join the parameter
 * table for the assessment kind name and System_Users for the registering person, and Query also
 * joins the assessed user and that user's department. Delete reduces its ID list to parsed
 * integers before building an IN list. Save turns a key=value string into an insert or an update,
 * stamping the current SystemUsers.UserID and time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.HumanInfo
{
    public class Assessment : BusinessBase
    {
        public Assessment() : base("HR_Assessment") { }

        /// <summary>
        /// 通过用户ID获取设定考核结果
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable findByUserID(string userId) 
        {
            string sql = " SELECT  A.*,C.ParamValueName AS AssessmentKindName,D.UserName AS RegisterPersonName FROM  HR_Assessment A WITH(NOLOCK) \n";
                    sql += " LEFT JOIN System_ParamValue C ON A.AssessmentKindID = C.ParamValue AND C.ParamTypeID = 1040051140 \n";
            sql += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            ParameterList param =new ParameterList();
            // A null or empty userId adds no WHERE clause, so every assessment row is returned.
            // Otherwise the value is bound as the @userId parameter rather than concatenated.
            if (!string.IsNullOrEmpty(userId)) 
            {
                sql += " WHERE A.UserID = @userId ";
                param.addParameter("userId",userId);
            }
            DataTable dt = new DataTable();
            DataSource.Query(sql, param, dt);
            return dt;
        }


        /// <summary>
        /// Delegates to the base submit with OperatorType.Select and returns its int result.
        /// </summary>
        public override int findAll() 
        { 
            return submit(OperatorType.Select);
        }   


        public DataTable Query(string Condition)
        {
            string strSql = " SELECT  A.*,B.UserName,C.ParamValueName AS AssessmentKindName,D.UserName AS RegisterPersonName,E.DepartmentName \n";
            strSql += " FROM  HR_Assessment A WITH(NOLOCK) \n";
            strSql += " LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID \n";
            strSql += " LEFT JOIN System_ParamValue C WITH(NOLOCK) ON A.AssessmentKindID = C.ParamValue AND C.ParamTypeID = 1040051140 \n";
            strSql += " LEFT JOIN System_Users D WITH(NOLOCK) ON A.RegisterPerson = D.UserID \n";
            // The department comes from the assessed user's row (B.DepartmentID), not from the
            // assessment row.
            strSql += " LEFT JOIN System_Department E ON B.DepartmentID=E.DepartmentID \n";
            strSql += " Where 1=1 \n";
            // Condition is appended after "Where 1=1" unchanged, so it should start with AND. A
            // null or empty value adds nothing.
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }


        /// <summary>
        /// 根据ID 删除一条或多条记录
        /// </summary>
        /// <param name="ID">格式 (1,2,3,4) 不包含括号</param>
        /// <returns></returns>
        public ReturnCode Delete(string ID)
        {
            ReturnCode res = new ReturnCode();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            List<string> ids = new List<string>();
            // Each comma-separated part is trimmed and kept only if it parses as a long, then
            // written back in canonical form. For example, " 3, x ,05" becomes "3,5". A null ID is
            // treated as an empty string.
            foreach (string part in (ID ?? "").Split(','))
            {
                long value;
                if (long.TryParse(part.Trim(), out value)) ids.Add(value.ToString());
            }
            sb.Append("Delete From HR_Assessment Where ID in(" + string.Join(",", ids.ToArray()) + ")");
            res = DataSource.Execute(sb.ToString(), null);
            return res;
        }

           /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString">参数格式：ID=1321̧
        /// dsfff=sdfsf</param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            ReturnCode res = new ReturnCode();
            try
            {
                // Only the text before the first 'ζ' is used. A null SaveString throws here, and
                // the catch then returns Code -100.
                string[] str = SaveString.Split('ζ');
                Hashtable ht = PublicFunction.Str2HashTable(str[0]);

                // A Hashtable returns null for a missing key, so an ID entry selects an update of
                // that record and its absence selects an insert.
                if(ht["ID"] != null)
                {
                    long iD = PublicFuction.CNullToInt64(ht["ID"]);
                    // ID is taken out of the table so it is not written as a column value; it is
                    // passed to GetUpdateSql as a separate argument.
                    ht.Remove("ID");

		 		    ht.Add("UpdateUserID", SystemUsers.UserID.ToString());
			 		ht.Add("UpdateTime", DateTime.Now.ToString());

                    sb.Append(PublicFunction.GetUpdateSql(ht, "HR_Assessment", iD));
                }
                else
                {
				    // Hashtable.Add throws if the parsed string already holds one of these keys,
				    // and the catch reports that as Code -100.
				    ht.Add("RegisterPerson", SystemUsers.UserID.ToString());
			 		ht.Add("RegisterDateTime", DateTime.Now.ToString());
                    ht.Add("UpdateUserID", SystemUsers.UserID.ToString());
			 		ht.Add("UpdateTime", DateTime.Now.ToString());
                    
                    sb.Append(PublicFunction.GetInsertSql(ht, "HR_Assessment"));
                }

                if (sb.Length > 0) res = DataSource.Execute(sb.ToString(), null);
            }
            catch (Exception ex)
            {
                // Any failure in parsing, building the SQL or executing it is returned as Code
                // -100 with the exception message instead of being thrown.
                res.Code = -100;
                res.Summary = ex.Message;
            }
            return res;
        }
    }
}
