/*
 * Maintains HR_UserJoinStandards, keyed by business value. Query returns every standard with its
 * business name, a readable list of its education levels and the names of the users to remind,
 * numbered and sorted by business. Save inserts or updates from a ζ-delimited string without
 * adding audit columns. IsExistsBusiness guards against a second row for the same business, and
 * QueryByBusiness and Del read and remove entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using System.Collections;

namespace HumanResourceLib.HumanInfo
{
    public class JoinStandards : BusinessBase
    {
        public JoinStandards() : base("HR_UserJoinStandards") { }
        /// <summary>
        /// Subquery C turns each row's comma-separated eduLevel codes into names. f_splitstr splits
        /// the codes and FOR XML AUTO emits one &lt;D ParamValueName="X"/&gt; per match. The
        /// REPLACEs turn that into ",X", and STUFF drops the first comma, so names A and B go from
        /// "&lt;D ParamValueName="A"/&gt;&lt;D ParamValueName="B"/&gt;" to ",A,B" and finally to
        /// "A,B".
        /// </summary>
        public DataTable Query(string Condition)
        {   string SqlStr = @" SELECT A.*,b.ParamValueName AS BusinessName ,C.eduLevelName,d.UserName AS TopAgeUserName,f.UserName AS eduLevelUserName, 
 ROW_NUMBER() OVER(ORDER BY  A.business ) AS RowNum 
 FROM HR_UserJoinStandards A WITH(NOLOCK) 
 LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.Business = b.paramvalue AND b.ParamTypeID='10400501' 
 LEFT JOIN ( 
 SELECT  temp1.business,MAX(temp2.ParamValue) AS eduLevelName 
 FROM  ( 
     SELECT d.ParamValue,A.business 
      FROM HR_UserJoinStandards A,System_ParamValue D 
      WHERE d.ParamTypeID='5' AND d.ParamValue IN (SELECT F1 FROM dbo.f_splitstr(A.eduLevel,',')))temp1 
 OUTER APPLY( 
 SELECT ParamValue = STUFF(REPLACE(REPLACE( 
 	(SELECT ParamValueName FROM  HR_UserJoinStandards A,System_ParamValue D WHERE d.ParamTypeID='5' AND  
 	 A.business = temp1.business AND d.ParamValue IN (SELECT F1 FROM dbo.f_splitstr(A.eduLevel,',')) 
  FOR XML AUTO),'<D ParamValueName=""',','),'""/>',''),1,1,'') 
            )temp2 
 GROUP BY temp1.business,temp2.ParamValue 
 )C ON c.business = A.business  
 LEFT JOIN dbo.System_Users d WITH(NOLOCK) ON A.TopAgeRemindUserID = D.UserID 
 LEFT JOIN dbo.System_Users f WITH(NOLOCK) ON A.eduLevelRemindUserID = f.UserID 
 where 1=1 
";

            // Condition lands after where 1=1 and before the fixed order by, so it must start with
            // AND and carry no ORDER BY of its own.
            if (!string.IsNullOrEmpty(Condition))
            {
                SqlStr += Condition;
            }
            SqlStr += "order by A.business ";

            DataTable RetTable = new DataTable();
            DataSource.Query(SqlStr, null, RetTable);
            return RetTable;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode TempRet = new ReturnCode();
            StringBuilder strSql = new StringBuilder();
            try
            {
                string[] Rows = SaveString.Split('ζ');
                Hashtable ht = PublicFunction.Str2HashTable(Rows[0].ToString());
                // Insert or update is chosen by the ID key, as in the other Save methods, but no
                // user or time columns are added here.
                if (ht["ID"] != null)
                {
                    Int64 Id = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    
                    strSql.Append(PublicFunction.GetUpdateSql(ht, "HR_UserJoinStandards", Id));
                }
                else
                {
                    
                    strSql.Append(PublicFunction.GetInsertSql(ht, "HR_UserJoinStandards"));
                }
                
                 
                if (strSql.Length > 0)
                    TempRet = DataSource.Execute(strSql.ToString(), null);
            }
            catch (Exception ex)
            {
                TempRet.Code = -100;
                TempRet.Summary = ex.Message;
            }
            return TempRet;
        }

        /// <summary>
        /// Returns true when a row already uses this business. A null, empty or "0" ID is treated
        /// as a new record; otherwise the row with that ID is excluded, so saving an edited record
        /// does not clash with itself.
        /// </summary>
        public bool IsExistsBusiness(string business, string ID)
        {
            string SqlStr = "select A.* from HR_UserJoinStandards A WITH(NOLOCK) where A.business = @business";
            ParameterList Params = new ParameterList();
            Params.addParameter("@business", business ?? "");
            if (!string.IsNullOrEmpty(ID) && ID != "0")
            {
                SqlStr += " and A.ID <> @ID";
                Params.addParameter("@ID", ID);
            }
            DataTable RetTable = new DataTable();
            DataSource.Query(SqlStr, Params, RetTable);
            if (RetTable.Rows.Count > 0)
                return true;
            return false;
        }

        public DataTable QueryByBusiness(string business)
        {
            string SqlStr = "select A.* from HR_UserJoinStandards A WITH(NOLOCK) where A.business = @business";

            ParameterList Params = new ParameterList();
            Params.addParameter("@business", business);
            DataTable RetTable = new DataTable();
            DataSource.Query(SqlStr, Params, RetTable);
            return RetTable;
        }

        public ReturnCode Del(Int64 ID)
        {
            ReturnCode ret = new ReturnCode();
            // ID is an Int64, so the concatenation can only produce a number.
            string SqlStr = "delete from HR_UserJoinStandards where ID = " + ID;
            ret = DataSource.Execute(SqlStr, null);
            return ret;
        }
    }
}
