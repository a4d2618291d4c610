/*
 * Keeps assessment templates and the targets inside each template in HR_AssessTarget_Kind and
 * HR_AssessTarget_KindDetail. Reads return DataTables, either whole or one page at a time, with
 * the user name joined in. Writes take key/value data, stamp the current user and time, and choose
 * insert or update by the ID they carry. Targets can also be copied in bulk from
 * HR_AssessTarget_Library, skipping names the template already has. Save does not call the name
 * checks, so callers run CheckName or CheckTargetName first and stop when Code is -100.
 */
using System.Collections.Generic;
using System.Data;
using COSystemLib.Base;

namespace HumanResourceLib.Assess
{
    public class TargetKind: COSystemLib.BusinessBase
    {
        public TargetKind()
            : base("HR_AssessTarget_Kind") { }

        /// <summary>
        /// Condition is appended raw after "WHERE 1=1 ", so it must begin with a connector such as
        /// " AND A.KindName LIKE ..." and use the alias A or D. An empty string returns every
        /// template. The LEFT JOIN on UpdateUserID keeps templates whose last editor has no
        /// System_Users row; their UserName is null.
        /// </summary>
        public DataTable Query(string Condition)
        {


            string SQL = @"SELECT A.*,D.UserName
                        FROM dbo.HR_AssessTarget_Kind A WITH(NOLOCK)
                        LEFT JOIN System_Users D  WITH(NOLOCK) ON A.UpdateUserID=D.UserID
                        WHERE 1=1 ";
            if (Condition != "")
            {
                SQL += Condition;
            }
            SQL += " Order By A.OrderID,A.ID";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SQL, null, dt);

            return dt;
        }

        /// <summary>
        /// Same columns, join and ordering as Query(Condition), but Query_Page assembles and runs
        /// the statement and returns only page PageIndex of PageSize rows through dt.
        /// </summary>
        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {
            string Columns = " A.*,D.UserName";
            string From = @" HR_AssessTarget_Kind A WITH(NOLOCK)
                        LEFT JOIN System_Users D  WITH(NOLOCK) ON A.UpdateUserID=D.UserID";
            string OrderBy = " A.OrderID,A.ID";
            int TotalRecords = 0;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(From, Columns, OrderBy, Condition, PageSize, PageIndex, TotalRecords, out dt);
            return dt;
        }

        /// <summary>
        /// Lists template targets with the template's KindName. Unlike the template queries,
        /// UserName comes from CreateUserID here. Condition follows the same raw " AND ..." rule.
        /// </summary>
        public DataTable QueryDetail(string Condition)
        {


            string SQL = @"SELECT A.*,D.UserName,B.KindName
                        FROM HR_AssessTarget_KindDetail A WITH(NOLOCK)
                        LEFT JOIN HR_AssessTarget_Kind B WITH(NOLOCK) ON A.KindID=B.ID
                        LEFT JOIN System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID
                        WHERE 1=1 ";
            if (Condition != "")
            {
                SQL += Condition;
            }
            SQL += " Order By A.OrderID,A.ID";

            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SQL, null, dt);

            return dt;
        }



        /// <summary>
        /// Paged form of QueryDetail. It keeps the same joins and order so rows line up with the
        /// unpaged list.
        /// </summary>
        public DataTable QueryDetail(string Condition, int PageSize, int PageIndex)
        {
            string Columns = " A.*,D.UserName,B.KindName";
            string From = @" HR_AssessTarget_KindDetail A WITH(NOLOCK)
                        LEFT JOIN HR_AssessTarget_Kind B WITH(NOLOCK) ON A.KindID=B.ID
                        LEFT JOIN System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID";
            string OrderBy = " A.OrderID,A.ID";
            int TotalRecords = 0;
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query_Page(From, Columns, OrderBy, Condition, PageSize, PageIndex, TotalRecords, out dt);
            return dt;
        }

        /// <summary>
        /// Returns zero or one row. An empty table means no template has that ID.
        /// </summary>
        public DataTable GetKind(long ID)
        {
            string SQL = "Select A.* From HR_AssessTarget_Kind A WITH(NOLOCK) Where A.ID=@ID";
            DataTable dtResult = new DataTable();

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            COSystemLib.DataSource.Query(SQL, pl, dtResult);

            return dtResult;
        }

        /// <summary>
        /// SaveString is parsed into column/value pairs. For example, "ID=15" plus fields updates
        /// row 15, while a missing ID or ID 0 inserts a new row. The string must not already carry
        /// CreateUserID, UpdateUserID or UpdateTime, because Hashtable.Add throws on a duplicate
        /// key.
        /// </summary>
        public COSystemLib.Base.ReturnCode Save(string SaveString)
        {
            System.Collections.Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(SaveString);

            long ID = 0;
            if (ht["ID"] != null)
            {
                ID = PublicFuction.CNullToInt64(ht["ID"]);
                // ID is removed so the builders below do not treat it as a column to write. It is
                // passed to GetUpdateSql separately.
                ht.Remove("ID");
            }
            if (ID > 0)
            {
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            else
            {
                ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            // The text GetDate() is handed to the SQL builders as the value for UpdateTime.
            ht.Add("UpdateTime", "GetDate()");

            string SQL = string.Empty;
            if (ID > 0)
            {
                SQL = PublicFunction.GetUpdateSql(ht, "HR_AssessTarget_Kind", ID);
            }
            else
            {
                SQL = PublicFunction.GetInsertSql1(ht, "HR_AssessTarget_Kind");
            }
            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL,null);
            return rc;
        }




        /// <summary>
        /// Looks for another template with the same KindName, leaving out the row being edited. A
        /// new template passes ID 0, so every existing row is compared. The ReturnCode from the
        /// query is returned, with Code set to -100 and a message when a clash is found.
        /// </summary>
        public COSystemLib.Base.ReturnCode CheckName(long ID, string KindName)
        {
            string SQL = "Select * From HR_AssessTarget_Kind A WITH(NOLOCK) WHERE A.KindName=@KindName AND A.ID<>@ID";

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@KindName", SqlDbType.VarChar, 0, KindName);

            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(SQL, pl, dt);
            if (dt.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = "该模板已经存在！";
            }
            return rc;
        }

        /// <summary>
        /// Checks for a duplicate target name only within one template. The same name may exist
        /// under other templates.
        /// </summary>
        public COSystemLib.Base.ReturnCode CheckTargetName(long ID, string KindID,string TargetName)
        {
            string SQL = @"Select 1 From HR_AssessTarget_KindDetail A WITH(NOLOCK) 
                    WHERE A.KindID=@KindID AND TargetName=@TargetName AND A.ID<>@ID";

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@KindID", SqlDbType.VarChar, 0, KindID);
            pl.addParameter("@TargetName", SqlDbType.VarChar, 0, TargetName);

            DataTable dt = new DataTable();
            ReturnCode rc = COSystemLib.DataSource.Query(SQL, pl, dt);
            if (dt.Rows.Count > 0)
            {
                rc.Code = -100;
                rc.Summary = "该模板下已经存在考核指标["+TargetName+"]！";
            }
            return rc;
        }


        /// <summary>
        /// All three statements run as one batch in this order. The log row is written first
        /// because it reads KindName from the row about to be deleted. If no template has that ID,
        /// INSERT…SELECT logs nothing and both deletes affect no rows. Detail rows are deleted with
        /// their template, so none are left pointing at the removed ID.
        /// </summary>
        public COSystemLib.Base.ReturnCode Del(long ID)
        {

            string SQL=@"INSERT INTO System_OperationLog(UserID,Summary,OperatorDate,IP,TypeID)
                            SELECT @UserID,'删除指标库模板：'+A.KindName+',ID:'+CONVERT(VARCHAR(20),A.ID),GETDATE(),@IP,0
                            FROM HR_AssessTarget_Kind A WITH(NOLOCK)
                            WHERE ID=@ID ";
            SQL += @"DELETE From HR_AssessTarget_KindDetail Where KindID=@ID
                     DELETE From HR_AssessTarget_Kind Where ID=@ID";

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            pl.addParameter("@IP", SqlDbType.VarChar, 0, COSystemLib.Ado.SystemUsers.UserHostAddress);

            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL,pl);
            return rc;
        }

        /// <summary>
        /// IDS is a comma-separated list of HR_AssessTarget_Library IDs that f_splitstr splits into
        /// rows. Each library row's fields are copied under KindID, and its own ID is kept in
        /// TargetID. The join to C with "C.ID IS NULL" skips any library target whose TargetName
        /// already exists in this template. For example, with IDS "3,7", if the template already
        /// holds library row 3's name, only row 7 is inserted.
        /// </summary>
        public COSystemLib.Base.ReturnCode SaveDetail(string KindID, string IDS)
        {
            string SQL = @"INSERT INTO dbo.HR_AssessTarget_KindDetail
                                ( KindID,TemplateID ,IsQuarter ,IsHalfYear ,IsYear ,AddType ,FillDepartment ,
                                  TargetName1 ,TargetName2 ,TargetName ,Power ,OrderID ,Express ,
                                  Depict ,Remark ,ChildTable ,SYear ,IsCore ,CreateUserID ,UpdateUserID ,
                                  UpdateTime ,HalfYearExpress ,QuarterExpress ,ThirdQuarterExpress ,
                                  FourthQuarterExpress ,IsThirdQuarter ,IsFourthQuarter ,
                                  ThirdQuarterExpressChinese ,FourthQuarterExpressChinese ,HalfYearExpressChinese ,
                                  QuarterExpressChinese ,ExpressChinese ,IsModify ,FillInfoExpress,DatumValue,TargetValue,TargetID
                                )
                        SELECT @KindID,B.TemplateID ,B.IsQuarter ,B.IsHalfYear ,B.IsYear ,B.AddType ,B.FillDepartment ,
                              B.TargetName1 ,B.TargetName2 ,B.TargetName ,B.Power ,B.OrderID ,B.Express ,
                              B.Depict ,B.Remark ,B.ChildTable ,B.SYear ,B.IsCore ,@UserID ,@UserID ,
                              GETDATE() ,B.HalfYearExpress ,B.QuarterExpress ,B.ThirdQuarterExpress ,
                              B.FourthQuarterExpress ,B.IsThirdQuarter ,B.IsFourthQuarter ,
                              B.ThirdQuarterExpressChinese ,B.FourthQuarterExpressChinese ,B.HalfYearExpressChinese ,
                              B.QuarterExpressChinese ,B.ExpressChinese ,B.IsModify ,B.FillInfoExpress,B.DatumValue,B.TargetValue,b.ID
                        FROM (
							SELECT F1 AS TargetID FROM dbo.f_splitstr(@IDS,',')
                        ) A
                        LEFT JOIN HR_AssessTarget_Library B WITH(NOLOCK) ON A.TargetID=B.ID
                        LEFT JOIN HR_AssessTarget_KindDetail C WITH(NOLOCK) ON B.TargetName=C.TargetName AND C.KindID=@KindID
                        WHERE C.ID IS NULL ";

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@KindID", SqlDbType.VarChar, 0, KindID);
            pl.addParameter("@IDS", SqlDbType.VarChar, 0, IDS);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);


            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL, pl);
            return rc;
        }

        /// <summary>
        /// The caller's Hashtable is changed in place: expressions are rewritten, ID is removed and
        /// user/time keys are added. After the expressions are handled, it follows the same
        /// insert-or-update path as Save.
        /// </summary>
        public COSystemLib.Base.ReturnCode SaveDetail(System.Collections.Hashtable ht)
        {
            // This step has to run before Express is converted, so that ExpressChinese keeps the
            // text as typed. If Express is also absent, ExpressChinese is added with a null value.
            if (!ht.ContainsKey("ExpressChinese"))
            {
                ht.Add("ExpressChinese", ht["Express"]);
            }
            // Each expression field that is present is stored in its ChineseToEnglish form. The
            // Chinese forms are kept in the *Chinese columns.
            if (ht.ContainsKey("Express"))
            {
                ht["Express"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["Express"].ToString());
            }
            if (ht.ContainsKey("HalfYearExpress"))
            {
                ht["HalfYearExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["HalfYearExpress"].ToString());
            }
            if (ht.ContainsKey("QuarterExpress"))
            {
                ht["QuarterExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["QuarterExpress"].ToString());
            }
            if (ht.ContainsKey("ThirdQuarterExpress"))
            {
                ht["ThirdQuarterExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["ThirdQuarterExpress"].ToString());
            }
            if (ht.ContainsKey("FourthQuarterExpress"))
            {
                ht["FourthQuarterExpress"] = COSystemLib.Tools.Expression.ChineseToEnglish(ht["FourthQuarterExpress"].ToString());
            }
            long ID = 0;
            if (ht["ID"] != null)
            {
                ID = PublicFuction.CNullToInt64(ht["ID"]);
                ht.Remove("ID");
            }
            if (ID > 0)
            {
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            else
            {
                ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            ht.Add("UpdateTime", "GetDate()");

            string SQL = string.Empty;
            if (ID > 0)
            {
                SQL = PublicFunction.GetUpdateSql(ht, "HR_AssessTarget_KindDetail", ID);
            }
            else
            {
                SQL = PublicFunction.GetInsertSql1(ht, "HR_AssessTarget_KindDetail");
            }
            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL, null);
            return rc;
        }

        /// <summary>
        /// Deletes a single target row. Unlike Del, it writes nothing to System_OperationLog.
        /// </summary>
        public COSystemLib.Base.ReturnCode DelDetail(string ID)
        {
            string SQL = "DELETE From HR_AssessTarget_KindDetail Where ID=@ID";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);

            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(SQL, pl);
            return rc;
        }
    }
}
