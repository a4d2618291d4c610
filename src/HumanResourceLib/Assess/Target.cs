/*
 * Manages assessment targets stored in HR_AssessTarget. It reads them per assessment, per
 * department or through a free-form filter, saves single targets, copies them between assessments
 * and rebuilds an assessment's set from a kind template. Save turns a key/value string into a
 * hashtable and translates each formula field with Expression.ChineseToEnglish, keeping the
 * untranslated main formula in ExpressChinese. It then builds an UPDATE or an INSERT depending on
 * whether a positive ID was supplied. Year-level copy and delete go through stored procedures, and
 * for deletes the returned table is passed with the ReturnCode to Data2Code.
 */
using System.Data;
using System.Collections;


namespace HumanResourceLib.Assess
{
    /// <summary>
    /// Business object bound to the HR_AssessTarget table; every query here runs through
    /// COSystemLib.DataSource.
    /// </summary>
    public class Target : COSystemLib.BusinessBase
    {
        public Target()
            : base("HR_AssessTarget")
        {

        }

        /// <summary>
        /// 查询年度指标录入
        /// </summary>
        /// <returns></returns>
        public DataTable QueryYearTarget()
        {
            // Reads every row of HR_AssessYear, newest SYear first, with creator and updater names
            // joined from System_Users; the left joins keep rows whose user IDs have no match and
            // leave their names null.
            string SQL = @"Select A.*,
U.UserName As CreateUserName,U1.UserName As UpdateUserName 
From HR_AssessYear A 
Left Join System_Users U On A.CreateUserID=U.UserID
Left Join System_Users U1 On A.UpdateUserID=U1.UserID
Order By A.SYear Desc ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SQL, null, dt);
            return dt;
        }
        /// <summary>
        /// 当前考核ID下的指标
        /// </summary>
        /// <param name="AssessID"></param>
        /// <returns></returns>
        public DataTable QueryTarget(long AssessID)
        {
            // Left joins keep targets whose FillDepartment or user IDs have no match, with null
            // names; ordering by TemplateID and then OrderID groups the targets per template in
            // display order.
            string SQL = @"Select
                    A.*,
                    B.DepartmentName As FillDepartmentName,
                    U.UserName As CreateUserName,
                    U1.UserName As UpdateUserName 
                    From HR_AssessTarget A
                    LEFT JOIN dbo.System_Department B ON A.FillDepartment=B.DepartmentID
                    Left Join System_Users U On A.CreateUserID=U.UserID
                    Left Join System_Users U1 On A.UpdateUserID=U1.UserID
                    Where A.AssessID=@AssessID
                    Order By A.TemplateID,A.OrderID ";
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.BigInt,0,AssessID);
            COSystemLib.DataSource.Query(SQL, pl, dt);
            return dt;
        }

        /// <summary>
        /// 根据ID查询
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetTarget(long ID)
        {
            // Returns the rows matching the ID, or an empty table when none match.
            string SQL = "Select A.* From HR_AssessTarget A Where A.ID=@ID";
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            COSystemLib.DataSource.Query(SQL, pl, dt);
            return dt;
        }
        /// <summary>
        /// 复制考核指标
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Copy(long ID)
        {
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            // Runs HR_AssessSyearTarget_Copy and returns its ReturnCode directly, without reading
            // a result table.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            return COSystemLib.DataSource.RunProc("HR_AssessSyearTarget_Copy", pl);
        }
        /// <summary>
        /// 删除考核年度
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Del(long ID)
        {
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.RunProc("HR_AssessSyearTarget_Del", pl, dt);
            // Data2Code receives the procedure's result table together with ret by reference, so
            // ret may be updated from the returned rows before it goes back to the caller.
            COSystemLib.Base.PublicFunction.Data2Code(dt, ref ret);
            return ret;
        }
        /// <summary>
        /// 删除指标
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode DelTarget(long ID)
        {
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt = new DataTable();
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.RunProc("HR_AssessSyearTarget_DelTarget", pl, dt);
            COSystemLib.Base.PublicFunction.Data2Code(dt, ref ret);
            return ret;
        }
        /// <summary>
        /// 保存指标
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Save(string SaveString)
        {
            Hashtable ht = COSystemLib.Base.PublicFunction.Str2HashTable(SaveString);
            // ExpressChinese is copied from Express before the translation below, so it keeps the
            // formula text as the user entered it. A value the caller already sent is kept, and if
            // Express is also absent the stored value is null.
            if (!ht.ContainsKey("ExpressChinese"))
            {
                ht.Add("ExpressChinese", ht["Express"]);
            }
            if (ht.ContainsKey("Express"))
            {
                // Each formula field that is present is converted by ChineseToEnglish. Only the
                // main Express gets its Chinese copy made here; the other Chinese columns are
                // saved only if the caller sends them.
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
            // ID is taken out of the hashtable so it is not written as a column; a missing or null
            // ID leaves ID at 0, which selects the insert path.
            if (ht["ID"] != null)
            {
                ID = COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID"]);
                ht.Remove("ID");
            }
            // A positive ID means update, so only UpdateUserID is set; otherwise the new row gets
            // CreateUserID. UpdateTime is added in both cases.
            if(ID>0)
            {
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            else
            {
                ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
            }
            // Passed as the text GetDate() for the SQL builders below to place in the statement.
            ht.Add("UpdateTime", "GetDate()");
            string SQL = string.Empty;
            if (ID > 0)
            {
 
                SQL = COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "HR_AssessTarget",ID);
            }
            else
            {
                SQL = COSystemLib.Base.PublicFunction.GetInsertSql1(ht, "HR_AssessTarget");
            }
            // No parameter list is passed; the statement built above runs as it stands.
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.Execute(SQL,null);
            return ret;
        }
        /// <summary>
        /// 通过考核ID，部门查询该部门对应指标
        /// </summary>
        /// <param name="AssessID"></param>
        /// <param name="DepartmentID"></param>
        /// <returns></returns>
        public DataTable QueryTargetDepartmentID(long AssessID,string DepartmentID)
        {
            // Same shape as QueryTarget(long) but also filtered on FillDepartment, whose parameter
            // is declared as VarChar of length 100.
            string SQL = @"Select
                    A.*,
                    B.DepartmentName As FillDepartmentName,
                    U.UserName As CreateUserName,
                    U1.UserName As UpdateUserName 
                    From HR_AssessTarget A
                    LEFT JOIN dbo.System_Department B ON A.FillDepartment=B.DepartmentID
                    Left Join System_Users U On A.CreateUserID=U.UserID
                    Left Join System_Users U1 On A.UpdateUserID=U1.UserID
                    Where A.AssessID=@AssessID AND A.FillDepartment=@FillDepartment
                    Order By A.TemplateID,A.OrderID ";
            DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@AssessID", SqlDbType.BigInt, 0, AssessID);
            pl.addParameter("@FillDepartment", SqlDbType.VarChar, 100, DepartmentID);
            COSystemLib.DataSource.Query(SQL, pl, dt);
            return dt;
        }


        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryTarget(string Condition)
        {
            // TargetYear is built from Kind: 1 gives the year, 2 gives the year plus its quarter,
            // and 3 reads Year as YYYYMM, so 202403 becomes FLOOR(202403/100)=2024 and
            // 202403%100=3, shown as 2024年3月. TemplateID values 1 to 4 map to a template name, and
            // any other value gives null.
            string SQL = @"SELECT A.*,CASE WHEN B.Kind=1 THEN CONVERT(VARCHAR(10),B.[year]) +'年度' 
                                WHEN B.Kind=2 THEN CONVERT(VARCHAR(10),B.[year]) +'年度' +
                                (CASE WHEN B.[Quarter] = 1 THEN '第一季度' 
                                WHEN B.[Quarter] = 2 THEN '第二季度' 
                                WHEN B.[Quarter] = 3 THEN '第三季度' 
                                WHEN B.[Quarter] = 4 THEN '第四季度' 
                                END)
                                WHEN B.Kind=3 THEN  CONVERT(VARCHAR(10),FLOOR(B.[Year]/100))+ '年'+ CONVERT(VARCHAR(10),FLOOR(B.[Year]%100))+'月'
                                END AS TargetYear,C.DepartmentName,CASE WHEN A.TemplateID = 1 THEN '职能部门' WHEN A.TemplateID = 2 THEN '分子公司' 
                                WHEN A.TemplateID = 3 THEN '专业公司' WHEN A.TemplateID = 4 THEN '物业服务中心' END AS TemplateName,
                                D.UserName
                            FROM dbo.HR_AssessTarget A
                            LEFT JOIN dbo.HR_Assess B ON A.AssessID=B.ID
                            LEFT JOIN dbo.System_Department C ON A.FillDepartment=C.DepartmentID
                            LEFT JOIN System_Users D ON A.UpdateUserID=D.UserID
                            WHERE 1=1 ";
            // Condition is appended verbatim after WHERE 1=1, so it must begin with AND, as in "
            // AND A.AssessID=5"; an empty or null Condition returns all targets.
            if (Condition != "")
            {
                SQL += Condition;
            }
            SQL +=  " Order By A.OrderID,A.ID";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SQL, null, dt);
            return dt;
        
        }

        /// <summary>
        /// 指标复制
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode TargetCopy(string AssessID, string TemplateID, string IDs)
        {
            // Copies the listed targets into AssessID under the given TemplateID, for example IDs
            // "3,7" inserts two new rows. Creator and updater become the current user and
            // FillDepartment is set to an empty string. Per-period formulas and flags such as
            // HalfYearExpress or IsQuarter are not in the column list, so they are not carried
            // over.
            string SQL = @"INSERT INTO HR_AssessTarget( TemplateID ,AddType ,TargetName1 ,TargetName2 ,TargetName ,Power ,
                          OrderID ,Express ,Depict ,Remark ,ChildTable ,IsCore ,
                          CreateUserID ,UpdateUserID ,AssessID,FillDepartment,UpdateTime,DatumValue,TargetValue,FillInfoExpress)";
            SQL += @"Select @TemplateID,AddType,TargetName1 ,TargetName2 ,TargetName ,Power , " +
"\nOrderID ,Express ,Depict ,Remark ,ChildTable ,IsCore ,@UserID,@UserID,@AssessID,'',GetDate(),DatumValue,TargetValue,FillInfoExpress " +
"\n from HR_AssessTarget " +
"\n Where ID in (SELECT F1 FROM dbo.f_splitstr(@IDs,','))";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@TemplateID", SqlDbType.VarChar, 0, TemplateID);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@IDs", SqlDbType.VarChar, 0, IDs);
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.Execute(SQL, pl);
            return ret;
        }



        /// <summary>
        /// 绩效考核指标验证
        /// </summary>
        /// <param name="AssessID"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode CheckTargetName(long AssessID,long ID,string TargetName)
        {
            // Excludes the target's own ID so that saving an existing target under its current
            // name passes. With ID 0, as Save uses for new targets, every same-named row in the
            // assessment counts.
            string SQL = "Select * From HR_AssessTarget A WHERE A.AssessID=@AssessID AND A.TargetName=@TargetName AND A.ID<>@ID";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@TargetName", SqlDbType.VarChar, 0, TargetName);
            DataTable dt = new DataTable();
            COSystemLib.Base.ReturnCode ret = COSystemLib.DataSource.Query(SQL, pl, dt);
            if (dt.Rows.Count > 0) 
            {
                // Code -100 with a message signals the duplicate; otherwise the query's own
                // ReturnCode is returned unchanged.
                ret.Code = -100;
                ret.Summary = "在本次绩效考核中已存在名称为‘" + TargetName + "’的考核指标，不能新增";          
            }
            return ret;     
        }

        /// <summary>
        /// 设置指标维度
        /// </summary>
        /// <param name="KindID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode SetTarget(long AssessID,string KindID)
        {
            COSystemLib.Base.ReturnCode ret = new COSystemLib.Base.ReturnCode();
            // Deletes every target of the assessment first and then inserts one copy of each
            // HR_AssessTarget_KindDetail row for the kind whose IsUse is 1 or null. Calling it
            // twice therefore leaves one set, not two, and any targets edited for this assessment
            // are replaced.
            string SQL = @" DELETE FROM HR_AssessTarget WHERE AssessID=@AssessID
                       
                        INSERT INTO dbo.HR_AssessTarget
                                ( TemplateID ,IsQuarter ,IsHalfYear ,IsYear ,AddType ,FillDepartment ,
                                  TargetName1 ,TargetName2 ,TargetName ,Power ,OrderID ,Express ,
                                  Depict ,Remark ,ChildTable ,SYear ,IsCore ,CreateUserID ,UpdateUserID ,
                                  UpdateTime ,HalfYearExpress ,QuarterExpress ,ThirdQuarterExpress ,
                                  FourthQuarterExpress ,IsThirdQuarter ,IsFourthQuarter ,AssessID ,
                                  ThirdQuarterExpressChinese ,FourthQuarterExpressChinese ,HalfYearExpressChinese ,
                                  QuarterExpressChinese ,ExpressChinese ,IsModify ,FillInfoExpress,DatumValue,TargetValue
                                )
                        SELECT B.TemplateID ,B.IsQuarter ,B.IsHalfYear ,B.IsYear ,B.AddType ,B.FillDepartment ,
                              B.TargetName1 ,B.TargetName2 ,B.TargetName ,B.Power ,B.OrderID ,B.Express ,
                              B.Depict ,B.Remark ,B.ChildTable ,B.SYear ,B.IsCore ,@UserID ,@UserID ,
                              GETDATE() ,B.HalfYearExpress ,B.QuarterExpress ,B.ThirdQuarterExpress ,
                              B.FourthQuarterExpress ,B.IsThirdQuarter ,B.IsFourthQuarter ,@AssessID ,
                              B.ThirdQuarterExpressChinese ,B.FourthQuarterExpressChinese ,B.HalfYearExpressChinese ,
                              B.QuarterExpressChinese ,B.ExpressChinese ,B.IsModify ,B.FillInfoExpress,B.DatumValue,B.TargetValue
                        FROM HR_AssessTarget_KindDetail B WITH(NOLOCK)
                        WHERE B.KindID=@KindID and isnull(B.IsUse,1)=1 ";

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            pl.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
            pl.addParameter("@KindID", SqlDbType.VarChar, 0, KindID);

            ret = COSystemLib.DataSource.Execute(SQL, pl);
            return ret;
        }
    }
}
