/*
 * Maintains teacher records in Hr_TrainingTeacher and their photos in System_File. Add and Edit
 * take a Hashtable from column name to value and build an INSERT or UPDATE text. Each key becomes
 * a bracketed column, and each value becomes a quoted literal or NULL. TopTime is set from IsTop,
 * and the same transaction sets FileID to the PhotoFileID value on the session user's System_File
 * rows whose FileID is at most 0. Query and findA list teachers with their file columns and yes/no
 * labels, and CheckTeacher tests whether listed user IDs already have a teacher row.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Collections;
using System.Data.SqlClient;
using System.Web.Security;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using Newtonsoft.Json;


namespace Hr.Training
{
    public class TrainingTeacherSet : BusinessBase
    {
        public TrainingTeacherSet()
            : base("HR_TrainingTeacher")
        {
        }



        /// <summary>
        /// Here IsTopStr reads '推荐' or '未推荐', while findA labels the same flag '是' or '否'. A null
        /// Conditon is skipped; otherwise it is appended after Where 1=1.
        /// </summary>
        public DataTable Query(string Conditon)
        {
            string SqlStr = @" Select A.* ,B.*,sp.ParamValueName as LecturerLevelName,
 CASE IsIn 
 WHEN 1 THEN '是' ELSE '否' 
 END AS IsInStr,
 CASE IsTop 
 WHEN 1 THEN '推荐' ELSE '未推荐' 
 END AS IsTopStr
 From Hr_TrainingTeacher A with(nolock)  Left Join System_File B with(nolock) On A.PhotoFileID=B.FileID 
 Left Join System_Paramvalue sp with(nolock) On sp.ParamTypeID='1040051600' and A.LecturerLevel=sp.ParamValue 
 Where 1=1 
";
            if (Conditon != null)
                SqlStr += Conditon;
            SqlStr += @"  Order by A.TeacherID ";
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }


        public ReturnCode Add(Hashtable ht)
        {

            // The Hashtable returned by XssHashTable, with Remark named, replaces ht before any
            // SQL text is built.
            ht = PublicFunction.XssHashTable(ht, "Remark");
            StringBuilder strFiled = new StringBuilder();
            StringBuilder strValues = new StringBuilder();
            string strSql = @"Begin Transaction 
INSERT INTO Hr_TrainingTeacher(
";

            IDictionaryEnumerator ide = ht.GetEnumerator();
            int top = 0;
            int photoId = 0;
            // Column names and values are appended in the same pass over the Hashtable, so they
            // stay aligned whatever order it enumerates in.
            while (ide.MoveNext()) //拼接Sql语句
            {
                strFiled.Append("[" + PublicFuction.CStrToSqlStr(ide.Key.ToString()) + "],");
                // An exactly empty value is written as NULL rather than ''.
                if (!ide.Value.ToString().Equals(""))
                {
                    strValues.Append("'" + PublicFuction.CStrToSqlStr(ide.Value.ToString()) + "',");
                }
                else
                {
                    strValues.Append("NULL,");
                }
                if (ide.Key.ToString() == "IsTop")
                {
                    if (ide.Value.ToString().Replace("'", "''") == "1")
                    {
                        top = 1;
                    }
                    else
                    {
                        top = 0;
                    }
                }
                // When no PhotoFileID key is present, photoId stays 0.
                if (ide.Key.ToString() == "PhotoFileID")
                    photoId = PublicFuction.CNullToInt(ide.Value.ToString());
            }

            // TopTime is always added: the server's current time in its culture format when IsTop
            // is "1", and null otherwise.
            if (top == 1)
            {
                strFiled.Append("[TopTime],");
                strValues.Append("'" + DateTime.Now.ToString() + "',");
            }
            else
            {
                strFiled.Append("[TopTime],");
                strValues.Append("null,");
            }

            ReturnCode strResult;
            // Substring drops the trailing comma from each list. Because TopTime is always
            // appended, the column list is never empty here.
            if (!strFiled.ToString().Equals(""))
                strSql += strFiled.ToString().Substring(0, strFiled.ToString().Length - 1) + "\n)Values(\n" + strValues.ToString().Substring(0, strValues.ToString().Length - 1) + ")\n";
            
            // Reads Session["UserID"] directly, so a request without it throws. With no photo key,
            // the matching rows get FileID 0.
            strSql += "Update System_File Set FileID=" + photoId + " Where CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + " And FileID<=0 \n ";

            strSql += "Commit Transaction";
            strResult = DataSource.Execute(strSql, null);

            return strResult;
        }

        /// <summary>
        /// UpdateTime=GETDATE() comes first, so each appended pair follows a comma. Keys here are
        /// not passed through CStrToSqlStr; values have apostrophes doubled. Whitespace-only values
        /// become Null, while Add turns only exactly empty values into NULL.
        /// </summary>
        public ReturnCode Edit(Hashtable ht, string ID)
        {
            ht = PublicFunction.XssHashTable(ht, "Remark");
            StringBuilder paraStr = new StringBuilder();
            string strSql = "Begin Transaction \n";
            strSql += "Update Hr_TrainingTeacher Set UpdateTime=GETDATE(), ";
            IDictionaryEnumerator ide = ht.GetEnumerator();
            int top = 0;
            int photoId = 0;
            while (ide.MoveNext()) //循环拼接Sql语句
            {
                paraStr.Append("\n [" + ide.Key.ToString() + "]=");
                if (ide.Key.ToString() == "IsTop")
                {
                    if (ide.Value.ToString().Replace("'", "''") == "1")
                    {
                        top = 1;
                    }
                    else
                    {
                        top = 0;
                    }
                }
                if (!ide.Value.ToString().Trim().Equals(""))
                {
                    paraStr.Append("'" + ide.Value.ToString().Replace("'", "''") + "',");
                }
                else
                {
                    paraStr.Append("Null,");
                }
                if (ide.Key.ToString() == "PhotoFileID") photoId = PublicFuction.CNullToInt(ide.Value.ToString());
            }
            // Clearing IsTop, or omitting it, sets TopTime to null, because top starts at 0.
            if (top == 1)
            {
                paraStr.Append("\n [TopTime]=");
                paraStr.Append("'" + DateTime.Now.ToString() + "',");
            }
            else
            {
                paraStr.Append("\n [TopTime]=");
                paraStr.Append("null,");
            }
            ReturnCode strResult;
            long teacherId;
            // An unparseable ID becomes 0, giving Where TeacherID=0.
            long.TryParse(ID, out teacherId);
            if (!paraStr.ToString().Equals(""))
                strSql += paraStr.ToString().Substring(0, paraStr.ToString().Length - 1) + " \n Where TeacherID=" + teacherId + " \n";
            strSql += "Update System_File Set FileID=" + photoId + " Where CreateUserID=" + HttpContext.Current.Session["UserID"].ToString() + " And FileID<=0 \n ";

            strSql += "Commit Transaction";
            strResult = DataSource.Execute(strSql, null);
            // Logs the change only when Code is above 0 and a TeacherName key was supplied.
            if(strResult.Code>0&&ht["TeacherName"]!=null)
                new SystemOperationLog().add("修改讲师为:"+ht["TeacherName"].ToString()+",讲师编号:"+ID);
            return strResult;

        }

        /// <summary>
        /// Returns every teacher with file columns and no filter or ordering.
        /// </summary>
        public DataTable findA()//查找所有
        {
            string SqlStr = @" Select Hr_TrainingTeacher.*,System_File.*,
CASE IsIn 
WHEN 1 THEN '是' ELSE '否' 
END AS IsInStr,
CASE IsTop 
WHEN 1 THEN '是' ELSE '否' 
END AS IsTopStr
From Hr_TrainingTeacher Left Join System_File 
On Hr_TrainingTeacher.PhotoFileID = System_File.FileID";

            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Each comma piece becomes a number or NULL, and the list is compared with the UserID
        /// column, not TeacherID. Returns true if any row matches; a null input gives "in (NULL)"
        /// and false.
        /// </summary>
        public Boolean CheckTeacher(string TeacherID)
        {
            string[] teacherIds = (TeacherID ?? "").Split(',');
            for (int i = 0; i < teacherIds.Length; i++)
            {
                long idValue;
                teacherIds[i] = long.TryParse(teacherIds[i], out idValue) ? idValue.ToString() : "NULL";
            }
            string SqlStr = @" select 1 from Hr_TrainingTeacher WITH(NOLOCK)  where UserID in ("+string.Join(",", teacherIds)+") ";

           
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
