/*
 * Builds and runs SQL against the work-class (班次) tables of a human-resource module. Each public
 * method assembles a query or a batch of statements and fills a ParameterList. It then hands both
 * to DataSource.Query, DataSource.Execute or DataSource.RunProc and returns the filled DataTable
 * or the ReturnCode. The class has no fields. The operator comes from Ado.SystemUsers.UserID or,
 * in a few methods, from the web Session, so calls need a logged-in context. Writes to
 * HR_WorkClass are batched in one command text with writes to the post, applied-department,
 * over-rule and log tables, so those statements run in the order they are appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using COSystemLib.Base;
using System.Data;
using COSystemLib;
using Ado = COSystemLib.Ado;

namespace HumanResourceLib.WorkClass
{
    /// <summary>
    /// The constructor does nothing, and each method creates its own ParameterList and DataTable,
    /// so no state carries over between calls on one instance.
    /// </summary>
    public class WorkClass
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkClass()
        {
        }
        /// <summary>
        /// 查询登录用户信息
        /// </summary>
        public DataTable QueryUser(Hashtable ht)
        {
            //参数变量
            ParameterList pl = new ParameterList();
            //增加参数
            IDictionaryEnumerator k = ht.GetEnumerator();
            // Copies every Hashtable entry into a VarChar(6000) parameter named by its key exactly
            // as given, so keys must already carry the @ prefix. The operator ID is then read from
            // the web Session, which needs an active request with UserID set.
            while (k.MoveNext())
            {
                // A null value throws here because ToString is called on it. Parameters follow the
                // Hashtable's enumeration order, which is not insertion order.
                pl.addParameter(k.Key.ToString(), SqlDbType.VarChar, 6000, k.Value.ToString());
            }
            //操作员ID
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            //数据表
            DataTable dt = new DataTable();
            //执行数据
            DataSource.RunProc("HR_WorkClass_QueryUser", pl, dt);
            // Returns whatever result set HR_WorkClass_QueryUser produces into the fresh table.
            return dt;
        }
        /// <summary>
        /// 查询班次方案
        /// </summary>
        public DataTable QueryPlan(Hashtable ht)
        {
            //参数变量
            ParameterList pl = new ParameterList();
            //增加参数
            IDictionaryEnumerator k = ht.GetEnumerator();
            // Builds parameters exactly as QueryUser does, but the procedure run is
            // HR_WorkCheck_QueryPlan.
            while (k.MoveNext())
            {
                pl.addParameter(k.Key.ToString(), SqlDbType.VarChar, 6000, k.Value.ToString());
            }
            //操作员ID
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());
            //数据表
            DataTable dt = new DataTable();
            //执行数据
            DataSource.RunProc("HR_WorkCheck_QueryPlan", pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询班次【新】
        /// </summary>
        public DataTable QueryWorkClass(string Condition)
        {
            // Condition is appended right after "Where 1=1", so the caller passes it starting with
            // "And", e.g. " And A.IsDel=0"; an empty string lists every class in reach. The
            // operator ID is written into the text as a number. IsNull(A.DepartmentID,0) lets
            // classes with no department match department 0 in the rights function.
            string sSql = "Select A.* From HR_WorkClass A WITH(NOLOCK) \n Inner Join Get_UserDepartmentRightFather(" + Ado.SystemUsers.UserID + ") DR On IsNull(A.DepartmentID,0)=DR.DepartmentID \n Where 1=1 \n";
            sSql += Condition;
            // Ordering is appended after Condition, so Condition must not add its own Order By.
            sSql += " Order By A.ClassID \n";

            //数据表
            System.Data.DataTable dtSource = new System.Data.DataTable();
            //执行数据
            DataSource.Query(sSql, null, dtSource);
            return dtSource;
        }
        /// <summary>
        /// 查询我的管理班次【新】
        /// </summary>
        public DataTable QueryWorkClass(int Page, int PageSize)
        {
            //获取开始结束行
            int ns_row_begin = (Page - 1) * PageSize + 1;
            // Rows are numbered from 1 and the page is inclusive at both ends. Page 3 with
            // PageSize 20 gives begin 41 and end 60, and Page 1 gives 1 to 20. Page 0 gives -19 to
            // 0 and so an empty page.
            int ns_row_end = Page * PageSize;
            // First numbers every accessible class by ClassID into @Temp, then counts @Temp before
            // paging. ObteLixCount on each returned row is therefore the total across all pages.
            // The page joins back to HR_WorkClass by ID and adds the department's AncestorName. A
            // page past the end returns no rows, and so no count either.
            string sSql = @"
Declare @Temp Table(RowIndex int,ID bigint)
Insert Into @Temp(RowIndex,ID)
Select ROW_NUMBER() OVER(Order By A.ClassID) RowIndex,A.ID 
From HR_WorkClass A WITH(NOLOCK)
Inner Join Get_UserDepartmentRightFather(@UserID) DR On IsNull(A.DepartmentID,0)=DR.DepartmentID 
Declare @NS_Count int
Select @NS_Count=Count(1) From @Temp
Select 
@NS_Count As ObteLixCount, 
A.*,
D.AncestorName
From @Temp T
Left Join HR_WorkClass A WITH(NOLOCK) On T.ID=A.ID
Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID
Where T.RowIndex Between @Begin And @End
Order By T.RowIndex
";

            // The operator ID travels as a BigInt parameter here rather than as text in the SQL;
            // @Begin and @End bound the RowIndex range.
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            pl.addParameter("@Begin", SqlDbType.BigInt, 0, ns_row_begin);
            pl.addParameter("@End", SqlDbType.BigInt, 0, ns_row_end);
            //数据表
            DataTable dt = new DataTable();
            //执行数据
            DataSource.Query(sSql, pl, dt);
            return dt;
        }
        /// <summary>
        /// Paged list like the overload above, but Condition is spliced into the Where of the
        /// numbering step. It therefore filters before rows are numbered and counted, and
        /// ObteLixCount reflects the filtered total. Condition must start with "And" and can refer
        /// to aliases A and DR.
        /// </summary>
        public DataTable QueryWorkClass(string Condition, int Page, int PageSize)
        {
            //获取开始结束行
            int ns_row_begin = (Page - 1) * PageSize + 1;
            int ns_row_end = Page * PageSize;
            string sSql = @"
                Declare @Temp Table(RowIndex int,ID bigint)
                Insert Into @Temp(RowIndex,ID)
                Select ROW_NUMBER() OVER(Order By A.ClassID) RowIndex,A.ID 
                From HR_WorkClass A WITH(NOLOCK)
                Inner Join Get_UserDepartmentRightFather(@UserID) DR On IsNull(A.DepartmentID,0)=DR.DepartmentID 
                Where 1=1 ";
            // An empty Condition adds nothing, leaving "Where 1=1" to select all rows in reach.
            if (Condition != "")
            {
                sSql += Condition;
            }
            // The count and the paged select follow the filter; the leading space keeps
            // Condition's last token apart from Declare.
            sSql += @" Declare @NS_Count int
                Select @NS_Count=Count(1) From @Temp
                Select 
                @NS_Count As ObteLixCount, 
                A.*,
                D.AncestorName
                From @Temp T
                Left Join HR_WorkClass A WITH(NOLOCK) On T.ID=A.ID
                Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID
                Where T.RowIndex Between @Begin And @End
                Order By T.RowIndex
                ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            pl.addParameter("@Begin", SqlDbType.BigInt, 0, ns_row_begin);
            pl.addParameter("@End", SqlDbType.BigInt, 0, ns_row_end);
            //数据表
            DataTable dt = new DataTable();
            //执行数据
            DataSource.Query(sSql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询我的常用班次【新】
        /// </summary>
        public DataTable QueryCommonWorkClass(string Condition, int Page, int PageSize)
        {
            //获取开始结束行
            int ns_row_begin = (Page - 1) * PageSize + 1;
            int ns_row_end = Page * PageSize;
            // Same paging arithmetic and result shape as QueryWorkClass(Condition, Page,
            // PageSize). The extra inner join keeps only classes the operator has marked as common
            // in HR_WorkClass_UserCommon, the rows AddCommon adds and DelCommon removes.
            string sSql = @"
                Declare @Temp Table(RowIndex int,ID bigint)
                Insert Into @Temp(RowIndex,ID)
                Select ROW_NUMBER() OVER(Order By A.ClassID) RowIndex,A.ID 
                From HR_WorkClass A WITH(NOLOCK)
                Inner Join Get_UserDepartmentRightFather(@UserID) DR On IsNull(A.DepartmentID,0)=DR.DepartmentID 
                Inner Join HR_WorkClass_UserCommon UC WITH(NOLOCK) ON A.ID=UC.ClassID AND UC.UserID=@UserID
                Where 1=1 ";
            if (Condition != "")
            {
                sSql += Condition;
            }
            sSql += @" Declare @NS_Count int
                Select @NS_Count=Count(1) From @Temp
                Select 
                @NS_Count As ObteLixCount, 
                A.*,
                D.AncestorName
                From @Temp T
                Left Join HR_WorkClass A WITH(NOLOCK) On T.ID=A.ID
                Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID
                Where T.RowIndex Between @Begin And @End
                Order By T.RowIndex
                ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            pl.addParameter("@Begin", SqlDbType.BigInt, 0, ns_row_begin);
            pl.addParameter("@End", SqlDbType.BigInt, 0, ns_row_end);
            //数据表
            DataTable dt = new DataTable();
            //执行数据
            DataSource.Query(sSql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询班次
        /// </summary>
        public DataTable QueryWorkClassByID(string condition)
        {
            // Unlike QueryWorkClass, this adds " and " itself, so condition is passed without a
            // leading And, e.g. "A.ID=12". Results keep the department-rights join and add
            // AncestorName, with no ordering.
            string sSql = "Select A.*,D.AncestorName From HR_WorkClass A WITH(NOLOCK) \n Inner Join Get_UserDepartmentRightFather(" + Ado.SystemUsers.UserID + ") DR On IsNull(A.DepartmentID,0)=DR.DepartmentID \n Left Join System_Department D WITH(NOLOCK) On A.DepartmentID=D.DepartmentID \n Where  1 = 1 \n ";
            if (condition != "")
            {
                sSql = sSql + " and " + condition;
            }
            //数据表
            System.Data.DataTable dtSource = new System.Data.DataTable();
            //执行数据
            DataSource.Query(sSql, null, dtSource);
            return dtSource;
        }
        /// <summary>
        /// 查询系统班次1
        /// </summary>
        public DataTable Query(string UserID, DateTime BeginDate, DateTime EndDate)
        {
            // UserID is a comma-separated list expanded by f_splitstr, and both date bounds are
            // inclusive on WorkDate. Each HR_UserWorkClass row comes back with the class short
            // name and the name of the user who last updated it.
            string sSql = "SELECT  \n" +
                            "a.*,\n" +
                            "b.ClassShortName,c.UserName UpdateUserName FROM " +
                            " HR_UserWorkClass a WITH(NOLOCK) \n" +
                            " LEFT JOIN HR_WorkClass b WITH(NOLOCK) on a.ClassID = b.ID \n" +
                            " LEFT JOIN System_Users c WITH(NOLOCK) on a.UpdateUserID = c.UserID \n"
                            + " WHERE A.UserID IN(SELECT F1 FROM dbo.f_splitstr(@UserIDs,',')) And A.WorkDate>=@BeginDate  And A.WorkDate<=@EndDate ";
            ParameterList pl = new ParameterList();
            // An empty list is replaced by "-1", so f_splitstr never receives an empty string.
            pl.addParameter("@UserIDs", SqlDbType.VarChar, 0, UserID.Length > 0 ? UserID : "-1");
            // Dates go as year-month-day text with the time dropped, so a WorkDate later than
            // midnight on EndDate falls outside the range.
            pl.addParameter("@BeginDate", SqlDbType.VarChar, 0, BeginDate.ToString("yyyy-MM-dd"));
            pl.addParameter("@EndDate", SqlDbType.VarChar, 0, EndDate.ToString("yyyy-MM-dd"));
            System.Data.DataTable dtSource = new System.Data.DataTable();
            DataSource.Query(sSql, pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// 新增班次
        /// </summary>
        public ReturnCode Add(Hashtable ht, string Summary, string Delayedrule)
        {
            // Hashtable.Add throws on a duplicate key, so the caller's ht must not already hold
            // CreateUserID, UpdateDate or UpdateUserID. These keys are also left in the caller's
            // ht afterwards.
            ht.Add("CreateUserID", Ado.SystemUsers.UserID);
            // UpdateDate is sent as text to the second, taken from the web server's local clock.
            ht.Add("UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            ht.Add("UpdateUserID", Ado.SystemUsers.UserID);
            // GetInsertSql turns ht into the insert for HR_WorkClass. No @ID parameter is added to
            // pl in this method, so every statement appended below depends on the generated text
            // to define @ID for the new row.
            string sSql = PublicFunction.GetInsertSql(ht, "HR_WorkClass");
            ParameterList pl = new ParameterList();
            // PostID holds a comma list, and each item becomes one HR_WorkClass_Post row for the
            // new class; a missing or empty value adds no rows. PostID also stays in ht, so
            // GetInsertSql receives it as well.
            if (ht["PostID"] != null && ht["PostID"].ToString() != "")
            {
                sSql += " INSERT INTO HR_WorkClass_Post(ClassID,PostID,CreateUserID,CreateDate) \n Select @ID,F1,'" + Ado.SystemUsers.UserID + "',GETDATE() FROM dbo.f_splitstr(@PostIDs,',') \n";
                pl.addParameter("@PostIDs", SqlDbType.VarChar, 0, ht["PostID"].ToString());
            }
            // Same pattern for the departments the class applies to: one
            // HR_WorkClass_ApplyDepartment row per comma-separated item.
            if (ht["ApplyDepartmentID"] !=null && ht["ApplyDepartmentID"].ToString()!="")
            {
                sSql += " INSERT INTO HR_WorkClass_ApplyDepartment(ClassID,DepartmentID,CreateUserID,CreateDate) \n Select @ID,F1,'" + Ado.SystemUsers.UserID + "',GETDATE() FROM dbo.f_splitstr(@ApplyDepartmentIDs,',') \n";
                pl.addParameter("@ApplyDepartmentIDs", SqlDbType.VarChar, 0, ht["ApplyDepartmentID"].ToString());
            }
            //延到规则
            if (!String.IsNullOrEmpty(Delayedrule))
            {
                // Delayedrule is a JSON array of objects, each needing OverMinutes, LaterMinutes
                // and OrderID. A missing key yields null and the ToString below throws. Invalid
                // JSON throws from DeserializeObject before anything is sent to the database.
                var baseParentClass = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JObject>>(Delayedrule);
                for (int i = 0; i < baseParentClass.Count; i++)
                {
                    // Parameter names carry the loop index so rules don't collide. Two rules give
                    // @OverMinutes0, @LaterMinutes0 and @OrderID0, then @OverMinutes1,
                    // @LaterMinutes1 and @OrderID1, all sent as VarChar.
                    sSql += " Insert Into HR_WorkClass_OverRule (ClassID,OverMinutes,LaterMinutes,OrderID,CreateUserID,CreateTime) \n SELECT @ID,@OverMinutes" + i + ",@LaterMinutes" + i + ",@OrderID" + i + ",'" + Ado.SystemUsers.UserID + "',GETDATE() \n";
                    pl.addParameter("@OverMinutes" + i, SqlDbType.VarChar, 0, baseParentClass[i]["OverMinutes"].ToString());
                    pl.addParameter("@LaterMinutes" + i, SqlDbType.VarChar, 0, baseParentClass[i]["LaterMinutes"].ToString());
                    pl.addParameter("@OrderID" + i, SqlDbType.VarChar, 0, baseParentClass[i]["OrderID"].ToString());
                }
            }
            // The log insert is appended last and reads HR_WorkClass by @ID. It has to follow the
            // class insert in the batch to find the new row and its ClassName.
            if (!String.IsNullOrEmpty(Summary))
            {
                sSql += " Insert Into HR_WorkClassLog (ClassID,ClassName,Summary,CreateUserID,CreateTime) \n SELECT A.ID,A.ClassName,@Summary,'" + Ado.SystemUsers.UserID + "',GETDATE() \n FROM HR_WorkClass A WITH(NOLOCK) \n WHERE A.ID=@ID \n";
                pl.addParameter("@Summary", SqlDbType.VarChar, 0, Summary);
            }
            // All appended statements go to the database as one command text; what ReturnCode
            // reports is decided by DataSource.Execute.
            return DataSource.Execute(sSql, pl);
        }
        /// <summary>
        /// 编辑班次
        /// </summary>
        public ReturnCode Edit(Hashtable ht, long ID, string Summary, string Delayedrule, string ChangeTypeID)
        {
            // As in Add, ht.Add throws if the caller already put UpdateDate or UpdateUserID into
            // ht.
            ht.Add("UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            ht.Add("UpdateUserID", Ado.SystemUsers.UserID);
            // GetUpdateSql builds the update of HR_WorkClass for row ID. ID is then written into
            // the following statements as a quoted literal rather than a parameter.
            string sSql = PublicFunction.GetUpdateSql(ht, "HR_WorkClass", ID);
            ParameterList pl = new ParameterList();
            // Unlike Add, the mere presence of the PostID key starts a sync, even with an empty
            // value. Posts missing from the list are deleted, then only list items without a row
            // are inserted, so kept links keep their CreateUserID and CreateDate. Example: stored
            // 1,2 and new list 2,3 deletes 1, keeps 2 and inserts 3.
            if (ht["PostID"] != null)
            {
                sSql += " DELETE FROM HR_WorkClass_Post \n WHERE ClassID='" + ID + "' AND PostID NOT IN(SELECT F1 FROM dbo.f_splitstr(@PostIDs,',')) \n INSERT INTO HR_WorkClass_Post(ClassID,PostID,CreateUserID,CreateDate) \n Select '" + ID + "',F1,'" + Ado.SystemUsers.UserID + "',GETDATE() FROM dbo.f_splitstr(@PostIDs,',') \n WHERE F1 NOT IN(SELECT B.PostID FROM HR_WorkClass_Post B WITH(NOLOCK) WHERE F1=B.PostID AND B.ClassID='"+ID+"') \n";
                pl.addParameter("@PostIDs", SqlDbType.VarChar, 0, ht["PostID"].ToString());
            }
            // Same delete-then-insert-missing sync for applied departments, also triggered by the
            // key's presence alone.
            if (ht["ApplyDepartmentID"] != null)
            {
                sSql += " DELETE FROM HR_WorkClass_ApplyDepartment \n WHERE ClassID='" + ID + "' AND DepartmentID NOT IN(SELECT F1 FROM dbo.f_splitstr(@ApplyDepartmentIDs,',')) \n INSERT INTO HR_WorkClass_ApplyDepartment(ClassID,DepartmentID,CreateUserID,CreateDate) \n Select '" + ID + "',F1,'" + Ado.SystemUsers.UserID + "',GETDATE() FROM dbo.f_splitstr(@ApplyDepartmentIDs,',') \n WHERE F1 NOT IN(SELECT B.DepartmentID FROM HR_WorkClass_ApplyDepartment B WITH(NOLOCK) WHERE F1=B.DepartmentID AND B.ClassID='" + ID + "') \n";
                pl.addParameter("@ApplyDepartmentIDs", SqlDbType.VarChar, 0, ht["ApplyDepartmentID"].ToString());
            }
            // Over-rules are always cleared and then rebuilt from Delayedrule, so a null or empty
            // Delayedrule leaves the class with no over-rules.
            sSql += " DELETE FROM HR_WorkClass_OverRule WHERE ClassID='" + ID + "' ";
            if (!String.IsNullOrEmpty(Delayedrule))
            {
                var baseParentClass = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Newtonsoft.Json.Linq.JObject>>(Delayedrule);
                for (int i = 0; i < baseParentClass.Count; i++)
                {
                    // Indexed parameter names work as in Add; the class ID is written as a literal
                    // instead of @ID.
                    sSql += " Insert Into HR_WorkClass_OverRule (ClassID,OverMinutes,LaterMinutes,OrderID,CreateUserID,CreateTime) \n SELECT '" + ID + "',@OverMinutes" + i + ",@LaterMinutes" + i + ",@OrderID" + i + ",'" + Ado.SystemUsers.UserID + "',GETDATE() \n";
                    pl.addParameter("@OverMinutes" + i, SqlDbType.VarChar, 0, baseParentClass[i]["OverMinutes"].ToString());
                    pl.addParameter("@LaterMinutes" + i, SqlDbType.VarChar, 0, baseParentClass[i]["LaterMinutes"].ToString());
                    pl.addParameter("@OrderID" + i, SqlDbType.VarChar, 0, baseParentClass[i]["OrderID"].ToString());
                }
            }
            if (!String.IsNullOrEmpty(Summary))
            {
                // Appended after the update, so the logged ClassName is the name just saved.
                sSql += " Insert Into HR_WorkClassLog (ClassID,ClassName,Summary,CreateUserID,CreateTime) \n SELECT A.ID,A.ClassName,@Summary,'" + Ado.SystemUsers.UserID + "',GETDATE() \n FROM HR_WorkClass A WITH(NOLOCK) \n WHERE A.ID='" + ID + "' \n";
                pl.addParameter("@Summary", SqlDbType.VarChar, 0, Summary);
            }
            ReturnCode r = new ReturnCode();
            r = DataSource.Execute(sSql, pl);
            // A positive Code counts as success; only then is the follow-up reset considered.
            if (r.Code > 0)
            {
                // The reset runs only when this system parameter lookup returns "1" and
                // ChangeTypeID is not "0".
                if (new Ado.SystemParamValue().getParamValue("10401599", "1").Equals("1"))
                {
                    if (ChangeTypeID != "0")
                    {
                        ParameterList pl1 = new ParameterList();
                        pl1.addParameter("@opUserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
                        pl1.addParameter("@ClassID", SqlDbType.BigInt, 0, ID);
                        pl1.addParameter("@TypeID", SqlDbType.Int, 0, ChangeTypeID);
                        // HR_WorkClassDetail_Reset is started on a separate task through a new
                        // Database object and is not awaited. The method returns r at once, so the
                        // caller's ReturnCode never reflects the reset's outcome. pl1 is captured
                        // by the closure.
                        System.Threading.Tasks.Task<COSystemLib.Base.ReturnCode> taskRun = System.Threading.Tasks.Task.Factory.StartNew<COSystemLib.Base.ReturnCode>(() =>
                        {
                            return new Database().RunProc("HR_WorkClassDetail_Reset", pl1);
                        });
                    }
                }
            }
            return r;
        }
        /// <summary>
        /// 新增班次
        /// </summary>
        public ReturnCode Add(string ClassID, string ClassName, string ClassShortName,
            string OnTime1, string OffTime1, string OnTime2,
            string OffTime2, string OnTime3, string OffTime3, string RestTime,
            string WorkCheckID, string Remark, string PostID)
        {
            // Older positional overload: each field arrives as a separate string and is sent as
            // VarChar, leaving conversion to the database. The updating user is read from the web
            // Session, not from Ado.SystemUsers.
            ReturnCode Result = new ReturnCode();
            try
            {
                string sSql = @"INSERT INTO HR_WorkClass (  
ClassID,ClassName,ClassShortName,OnTime1,OffTime1,OnTime2	,OffTime2,OnTime3	,OffTime3,RestTime,WorkCheckID,PostID,UpdateDate,UpdateUserID,Remark)VALUES ( " +
"@ClassID,@ClassName,@ClassShortName,@OnTime1,@OffTime1,@OnTime2,@OffTime2,@OnTime3,@OffTime3,@RestTime,@WorkCheckID,@PostID," +
"getdate()," + System.Web.HttpContext.Current.Session["UserID"].ToString() + "," +
"@Remark)";
                ParameterList pl = new ParameterList();
                pl.addParameter("@ClassID", SqlDbType.VarChar, 0, ClassID);
                pl.addParameter("@ClassName", SqlDbType.VarChar, 0, ClassName);
                pl.addParameter("@ClassShortName", SqlDbType.VarChar, 0, ClassShortName);
                pl.addParameter("@OnTime1", SqlDbType.VarChar, 0, OnTime1);
                pl.addParameter("@OffTime1", SqlDbType.VarChar, 0, OffTime1);
                pl.addParameter("@OnTime2", SqlDbType.VarChar, 0, OnTime2);
                pl.addParameter("@OffTime2", SqlDbType.VarChar, 0, OffTime2);
                pl.addParameter("@OnTime3", SqlDbType.VarChar, 0, OnTime3);
                pl.addParameter("@OffTime3", SqlDbType.VarChar, 0, OffTime3);
                pl.addParameter("@RestTime", SqlDbType.VarChar, 0, RestTime);
                pl.addParameter("@WorkCheckID", SqlDbType.VarChar, 0, WorkCheckID);
                pl.addParameter("@PostID", SqlDbType.VarChar, 0, PostID);
                pl.addParameter("@Remark", SqlDbType.VarChar, 0, Remark);
                Result = DataSource.Execute(sSql, pl);
            }
            catch (Exception ex)
            {
                // On an exception only Summary is set; Code keeps the value the new ReturnCode
                // started with.
                Result.Summary = ex.Message;
            }
            return Result;
        }
        /// <summary>
        /// 删除班次
        /// </summary>
        public ReturnCode Delete(string ID)
        {
            // ID is a comma-separated list of class IDs. A blocking use is reported by throwing,
            // which the catch turns into Code -100 with the message in Summary, and then nothing
            // is deleted.
            ReturnCode result = new ReturnCode();
            try
            {
                string sqlStr = "";
                System.Data.DataTable dataSource = new System.Data.DataTable();
                string[] idArr = ID.Split(',');
                for (int k = 0; k < idArr.Length; k++)
                {
                    // CycClassID is matched as a comma-wrapped list. With CycClassID ",5,7," the
                    // pattern '%,7,%' matches ID 7, while ID 57 does not match it. A stored value
                    // such as "7,8", lacking the outer commas, would not match 7.
                    sqlStr = "SELECT CycClassName FROM HR_CycWorkClass WITH(NOLOCK) WHERE CycClassID LIKE '%,'+@ClassID+',%' \n";
                    ParameterList plClass = new ParameterList();
                    plClass.addParameter("@ClassID", SqlDbType.VarChar, 0, idArr[k]);
                    result = DataSource.Query(sqlStr, plClass, dataSource);
                    // The first matching row's CycClassName goes into the error message.
                    if (dataSource.Rows.Count > 0)
                    {
                        System.Data.DataRow row = dataSource.Rows[0];
                        result.Code = 0;
                        throw new Exception(string.Format("当前选中班次已被倒班\"{0}\"使用，不能删除！", row["CycClassName"].ToString()));
                    }
                }
                // After the per-ID loop, one query over the whole list looks for any
                // HR_UserWorkClass row using the classes. Top 1 means the message names one user
                // and department even when several use them.
                sqlStr = "Select Top 1 D.AncestorName,U.UserName From HR_UserWorkClass A WITH(NOLOCK)  \n" +
                    "Left Join System_Users U WITH(NOLOCK)  On A.UserID=U.UserID \n" +
                    "Left Join System_Department D WITH(NOLOCK)  On U.DepartmentID=D.DepartmentID \n" +
                    "Where  A.ClassID IN(SELECT F1 FROM dbo.f_splitstr(@ID,',')) \n";
                ParameterList plUsed = new ParameterList();
                plUsed.addParameter("@ID", SqlDbType.VarChar, 0, ID);
                DataSource.Query(sqlStr, plUsed, dataSource);
                if (dataSource.Rows.Count > 0)
                {
                    System.Data.DataRow dr = dataSource.Rows[0];
                    throw new Exception(string.Format("班次已经被{0}->{1}使用，不能删除！", dr["AncestorName"].ToString(), dr["UserName"].ToString()));
                }
                // Both log inserts read the classes from HR_WorkClass, so they must run before the
                // delete in this batch. The operation log stores operator, host address and each
                // class's ID, name, department name (所有部门 when none) and department ID.
                sqlStr = " insert into System_OperationLog(UserID,Summary,IP,OperatorDate) "
                   + "SELECT  " + Ado.SystemUsers.UserID + ",'删除班次ID：'+ Convert(varchar(10), W.ID) + '，班次名称：'+ W.ClassName +'，部门名称：'+ isnull(D.DepartmentName,'所有部门') + '，部门ID：'+CONVERT(VARCHAR(10),isnull(W.DepartmentID,'0')), '" + Ado.SystemUsers.UserHostAddress + "',getdate() from HR_WorkClass W WITH(NOLOCK) \n "
                    + " LEFT JOIN System_Department D WITH(NOLOCK) ON D.DepartmentID=W.DepartmentID WHERE W.ID IN (SELECT F1 FROM dbo.f_splitstr(@ID,',')) \n "
                    + " Insert Into HR_WorkClassLog (ClassID,ClassName,Summary,CreateUserID,CreateTime) \n SELECT A.ID,A.ClassName,'删除班次','"+Ado.SystemUsers.UserID+"',GETDATE() \n FROM HR_WorkClass A WITH(NOLOCK) \n WHERE A.ID IN (SELECT F1 FROM dbo.f_splitstr(@ID,',')) \n";
                // The delete is appended last to the same command text, after both logs.
                sqlStr = sqlStr+"DELETE FROM HR_WorkClass WHERE ID IN (SELECT F1 FROM dbo.f_splitstr(@ID,','))";
                ParameterList plDelete = new ParameterList();
                plDelete.addParameter("@ID", SqlDbType.VarChar, 0, ID);
                // This batch runs through DataSource.Query, and its ReturnCode becomes the
                // method's result.
                result = DataSource.Query(sqlStr, plDelete, dataSource);
            }
            catch (Exception ex)
            {
                result.Code = -100;
                result.Summary = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// 编辑班次
        /// </summary>
        public ReturnCode Edit(string ClassID, string ClassName, string ClassShortName,
            string OnTime1, string OffTime1, string OnTime2,
            string OffTime2, string OnTime3, string OffTime3, string RestTime,
            string WorkCheckID, string Remark, string PostID, string ID)
        {
            // Positional counterpart of the older Add, updating the row whose ID is passed. As
            // there, the operator comes from the web Session and a failure only sets Summary.
            ReturnCode Result = new ReturnCode();
            try
            {
                string sSql = @" UPDATE HR_WorkClass SET  
ClassID = @ClassID,ClassName = @ClassName,ClassShortName = @ClassShortName,OnTime1 = @OnTime1,OffTime1 = @OffTime1" +
",OnTime2	 = @OnTime2,OffTime2 = @OffTime2,OnTime3	 = @OnTime3,OffTime3 = @OffTime3" +
",RestTime = @RestTime,WorkCheckID = @WorkCheckID,PostID = @PostID,UpdateDate = getdate() " +
",UpdateUserID = " + System.Web.HttpContext.Current.Session["UserID"].ToString() + ",Remark  = @Remark" + @"
 FROM HR_WorkClass  WHERE ID = @ID";
                ParameterList pl = new ParameterList();
                pl.addParameter("@ClassID", SqlDbType.VarChar, 0, ClassID);
                pl.addParameter("@ClassName", SqlDbType.VarChar, 0, ClassName);
                pl.addParameter("@ClassShortName", SqlDbType.VarChar, 0, ClassShortName);
                pl.addParameter("@OnTime1", SqlDbType.VarChar, 0, OnTime1);
                pl.addParameter("@OffTime1", SqlDbType.VarChar, 0, OffTime1);
                pl.addParameter("@OnTime2", SqlDbType.VarChar, 0, OnTime2);
                pl.addParameter("@OffTime2", SqlDbType.VarChar, 0, OffTime2);
                pl.addParameter("@OnTime3", SqlDbType.VarChar, 0, OnTime3);
                pl.addParameter("@OffTime3", SqlDbType.VarChar, 0, OffTime3);
                pl.addParameter("@RestTime", SqlDbType.VarChar, 0, RestTime);
                pl.addParameter("@WorkCheckID", SqlDbType.VarChar, 0, WorkCheckID);
                pl.addParameter("@PostID", SqlDbType.VarChar, 0, PostID);
                pl.addParameter("@Remark", SqlDbType.VarChar, 0, Remark);
                pl.addParameter("@ID", SqlDbType.VarChar, 0, ID);
                Result = DataSource.Execute(sSql, pl);
            }
            catch (Exception ex)
            {
                Result.Summary = ex.Message;
            }
            return Result;
        }
        /// <summary>
        /// 查询班次
        /// </summary>
        public System.Data.DataTable Query(string Condition)
        {
            // Lists classes without any department-rights join. Condition starts with "And" and
            // can use aliases a through d. Rows are ordered by department OrderStr, then highest
            // ID first.
            System.Data.DataTable dtSource = new System.Data.DataTable();
            ReturnCode Result = new ReturnCode();
            try
            {
                string sSql = @"SELECT  
a.*,
b.WorkCheckName,c.UserName UpdateUserName,d.DepartmentName,d.AncestorName 
 FROM  HR_WorkClass a WITH(NOLOCK)  
 LEFT JOIN HR_WorkCheckType b WITH(NOLOCK)  on a.WorkCheckID = b.ID 
 LEFT JOIN System_Users c WITH(NOLOCK) on a.UpdateUserID = c.UserID 
 LEFT JOIN System_Department d WITH(NOLOCK) on a.DepartmentID = d.DepartmentID 
 WHERE 1=1 ";
                if (Condition != "")
                    sSql += Condition;
                // Ordering is appended after Condition, so Condition must not add its own Order
                // By.
                sSql += @" 
 ORDER BY d.OrderStr,a.ID DESC";
                Result = DataSource.Query(sSql, null, dtSource);
            }
            catch (Exception ex)
            {
                // The caller receives only dtSource, which is returned as is; the exception
                // message stays in the local Result.
                Result.Summary = ex.Message;
            }
            return dtSource;
        }
        /// <summary>
        /// 查询班次
        /// </summary>
        public System.Data.DataTable QueryMyManage(string Condition)
        {
            // Rows must pass two inner joins, Get_UserDepartmentRightFather and
            // F_GetUserDeparetmentRight called with '10401205', both matched on
            // IsNull(A.DepartmentID,0). IsEdit is 1 when the second join's DepartmentID is above 0
            // or the operator created the class, so a class with no department is editable only by
            // its creator. Status shows 停用 when IsDel is 1 and 正常 otherwise.
            string sSql = @"SELECT  
a.*,
b.WorkCheckName,c.UserName UpdateUserName,su.UserName CreateUserName,d.DepartmentName,d.AncestorName, 
P.ParamValueName As CheckTypeName,
Case When UDR.DepartmentID>0 Then 1 
When A.CreateUserID="+Ado.SystemUsers.UserID+@" Then 1 
Else 0 End As IsEdit, 
Case When ISNULL(a.IsDel,0)=1 Then '停用' Else '正常' End As Status 
 FROM  HR_WorkClass a WITH(NOLOCK)  
 Inner Join Get_UserDepartmentRightFather(" + Ado.SystemUsers.UserID + @") DR On IsNull(A.DepartmentID,0)=DR.DepartmentID 
 LEFT JOIN HR_WorkCheckType b WITH(NOLOCK)  on a.WorkCheckID = b.ID 
 LEFT JOIN System_ParamValue P WITH(NOLOCK)  on P.ParamTypeID='10401521' And IsNull(A.TypeID,0) = P.ParamValueID 
 LEFT JOIN System_Users c WITH(NOLOCK)  on a.UpdateUserID = c.UserID 
 LEFT JOIN System_Users su WITH(NOLOCK) on a.CreateUserID = su.UserID 
 LEFT JOIN System_Department d WITH(NOLOCK)  on a.DepartmentID = d.DepartmentID 
inner Join F_GetUserDeparetmentRight('10401205'," + Ado.SystemUsers.UserID + @") UDR ON IsNull(A.DepartmentID,0)=UDR.DepartmentID  WHERE 1=1 ";
            // Condition goes after "WHERE 1=1" and before the Order By, so it starts with "And".
            if (Condition != "")
                sSql += Condition;
            sSql += @" 
 ORDER BY d.OrderStr,a.ID DESC";
            System.Data.DataTable dtSource = new System.Data.DataTable();
            DataSource.Query(sSql, null, dtSource);
            return dtSource;
        }
        public System.Data.DataTable QueryMyManage(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dtSource = new System.Data.DataTable();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            //执行查询
            DataSource.RunProc("HR_WorkClass_QueryMyManage", pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// Same steps as QueryMyManage(Hashtable), running HR_WorkClassChangeQuery.
        /// </summary>
        public System.Data.DataTable QueryChanges(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dtSource = new System.Data.DataTable();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            //执行查询
            DataSource.RunProc("HR_WorkClassChangeQuery", pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// Same steps again, running HR_WorkClassAssistQuery.
        /// </summary>
        public System.Data.DataTable QueryAssists(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dtSource = new System.Data.DataTable();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            //执行查询
            DataSource.RunProc("HR_WorkClassAssistQuery", pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// Finds department changes for the listed users: HR_ChangeDetail rows with TypeId 3 whose
        /// NewDep differs from NowDep, a null NewDep counting as no change, with ForceDate in the
        /// inclusive range. Distinct collapses repeats. Each hit gets user, cyclic class, post,
        /// business and department names, and results are ordered by user, then ForceDate.
        /// </summary>
        public System.Data.DataTable QueryChangesDep(string Users, string BeginDate, string EndDate)
        {
            string sSql = "select t.UserID,U.UserName,t.DepartmentID,U.WorkDate,U.IsDifficulty,t.ForceDate,D.DepartmentName FDepartmentName,D.AncestorName,D2.DepartmentName, \n" +
                            "p.ParamValueName PostName,f.ParamValueName BusinessName,U.WorkClassID,B.CycClassName,t.PostID,t.BusinessID,ISNULL(W.WorkDay,0) as WorkDay,u.Children from \n" +
                            "(\n" +
                            "Select Distinct UserId,NowDep DepartmentID,NowPost PostID,NowBusiness BusinessID,ForceDate \n" +
                            "from HR_ChangeDetail WITH(NOLOCK)  where UserID IN(SELECT F1 FROM dbo.f_splitstr(@Users,',')) And TypeId=3 and Isnull(NewDep,NowDep)<>NowDep and ForceDate>=@BeginDate And ForceDate<=@EndDate ) t \n" +
                            "Left Join HR_WorkClassInfo W WITH(NOLOCK)  On t.UserId = W.UserID AND t.DepartmentID=W.DepartmentID \n" +
                            "Left Join System_Users U WITH(NOLOCK)  On t.UserId = U.UserID \n" +
                            "Left Join HR_CycWorkClass B WITH(NOLOCK)  On U.WorkClassID=B.ID \n" +
                            "Left join System_ParamValue P WITH(NOLOCK) on T.PostID = P.ParamValue and P.ParamTypeId='30' \n" +
                            "Left join system_paramvalue f WITH(NOLOCK) on T.BusinessID = f.paramvalue and f.paramtypeid = '10400501' \n" +
                            "Left Join HR_Department_View DV On t.DepartmentID=DV.DepartmentID \n" +
                            "Left Join System_Department D WITH(NOLOCK)  On DV.DDepartmentID=D.DepartmentID \n" +
                            "Left Join System_Department D2 WITH(NOLOCK)  On t.DepartmentID=D2.DepartmentID \n" +
                            "Order By U.UserID,t.ForceDate Asc";
            ParameterList pl = new ParameterList();
            // A null or empty Users becomes "-1"; null dates become empty strings and are passed
            // on unchanged.
            pl.addParameter("@Users", SqlDbType.VarChar, 0, !string.IsNullOrEmpty(Users) ? Users : "-1");
            pl.addParameter("@BeginDate", SqlDbType.VarChar, 0, BeginDate ?? "");
            pl.addParameter("@EndDate", SqlDbType.VarChar, 0, EndDate ?? "");

            System.Data.DataTable dtSource = new System.Data.DataTable();
            DataSource.Query(sSql, pl, dtSource);
            return dtSource;
        }
        //复制班次对象
        public ReturnCode Copy(string ID)
        {
            // Copies one class into a new HR_WorkClass row. ClassName gets the suffix _复制, and the
            // operator and current time become creator and creation time. Only this row is copied:
            // post, applied-department and over-rule rows for the class are not.
            ReturnCode Result = new ReturnCode();
            try
            {
                string sSql = "insert into HR_WorkClass(ClassID,ClassName,ClassShortName,OnTime1,OffTime1,OnTime2,OffTime2,OnTime3,OffTime3,RestTime,WorkCheckID,Remark,PostID,OnTime1Begin,OnTime1End,OffTime1Begin,OffTime1End,OnTime2Begin,OnTime2End,OffTime2Begin,OffTime2End,OnTime3Begin,OnTime3End,OffTime3Begin,OffTime3End,Express,Number,TypeID,DepartmentID,OnTime1Type,OffTime1Type,OnTime1BeginType,OnTime1EndType,OffTime1BeginType,OffTime1EndType,OnTime2Type,OffTime2Type,OnTime2BeginType,OnTime2EndType,OffTime2BeginType,OffTime2EndType,OnTime3Type,OffTime3Type,OnTime3BeginType,OnTime3EndType,OffTime3BeginType,OffTime3EndType,CreateUserID,CreateTime,LengthTime) select ClassID,ClassName+'_复制',ClassShortName,OnTime1,OffTime1,OnTime2,OffTime2,OnTime3,OffTime3,RestTime,WorkCheckID,Remark,PostID,OnTime1Begin,OnTime1End,OffTime1Begin,OffTime1End,OnTime2Begin,OnTime2End,OffTime2Begin,OffTime2End,OnTime3Begin,OnTime3End,OffTime3Begin,OffTime3End,Express,Number,TypeID,DepartmentID,OnTime1Type,OffTime1Type,OnTime1BeginType,OnTime1EndType,OffTime1BeginType,OffTime1EndType,OnTime2Type,OffTime2Type,OnTime2BeginType,OnTime2EndType,OffTime2BeginType,OffTime2EndType,OnTime3Type,OffTime3Type,OnTime3BeginType,OnTime3EndType,OffTime3BeginType,OffTime3EndType,"+ Ado.SystemUsers.UserID+",GETDATE(),LengthTime  from HR_WorkClass WITH(NOLOCK)   where ID=@ID";
                ParameterList pl = new ParameterList();
                pl.addParameter("@ID", SqlDbType.VarChar, 0, ID);
                Result = DataSource.Execute(sSql, pl);
            }
            catch (Exception ex)
            {
                // Failures give Code -100 with the message in Summary.
                Result.Code = -100;
                Result.Summary = ex.Message;
            }
            return Result;
        }
        /// <summary>
        /// 改变启用状态
        /// </summary>
        /// <param name="IsDel">0启用，1停用</param>
        public ReturnCode Status(string ID, string IsDel)
        {
            // Sets IsDel for every ID in the comma list in one statement and stamps the update
            // time and operator. A null IsDel is sent as an empty string.
            ReturnCode Result = new ReturnCode();
            try
            {
                string sSql = "UPDATE HR_WorkClass SET IsDel=@IsDel,UpdateDate=GETDATE(),UpdateUserID='" + Ado.SystemUsers.UserID.ToString() + "' WHERE ID IN(SELECT F1 FROM dbo.f_splitstr(@ID,',')) ";
                ParameterList pl = new ParameterList();
                pl.addParameter("@IsDel", SqlDbType.VarChar, 0, IsDel ?? "");
                pl.addParameter("@ID", SqlDbType.VarChar, 0, ID);
                Result = DataSource.Execute(sSql, pl);
            }
            catch (Exception ex)
            {
                Result.Code = -100;
                Result.Summary = ex.Message;
            }
            return Result;
        }
        /// <summary>
        /// 判断用户是否在班次部门权限范围内
        /// </summary>
        public DataTable QueryCheckUsersDep(string Users, string ClassID)
        {
            // The recursive CTE starts from the class's applied departments and adds every
            // descendant through FatherDepartmentID. The left join keeps listed users whose
            // DepartmentID lies outside that tree, so an empty result means every user is in
            // scope. A class with no applied departments returns every listed user.
            string sSql = @"WITH dep AS(  
SELECT DepartmentID FROM HR_WorkClass_ApplyDepartment WITH(NOLOCK) 
WHERE ClassID=@ClassID 
UNION ALL 
SELECT CONVERT(VARCHAR(50),A.DepartmentID) AS DepartmentID 
FROM dbo.System_Department A WITH(NOLOCK) 
INNER JOIN dep B ON A.FatherDepartmentID=B.DepartmentID) 
SELECT A.UserName FROM dbo.System_Users A WITH(NOLOCK) 
LEFT JOIN dep C ON A.DepartmentID=C.DepartmentID 
WHERE UserID in(SELECT F1 FROM dbo.f_splitstr(@Users,',')) AND C.DepartmentID IS NULL 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ClassID", SqlDbType.VarChar, 0, ClassID ?? "");
            pl.addParameter("@Users", SqlDbType.VarChar, 0, Users ?? "");
            System.Data.DataTable dtSource = new System.Data.DataTable();
            DataSource.Query(sSql, pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// 判断用户对应的班次岗位是否有权限
        /// </summary>
        public DataTable QueryCheckUsersPost(string Users, string ClassID)
        {
            // Returns listed users whose Post has no HR_WorkClass_Post row for this class, so an
            // empty table means every user's post is allowed. A user with a null Post never joins
            // and is always returned.
            string sSql = @"SELECT A.UserName FROM dbo.System_Users A WITH(NOLOCK) 
LEFT JOIN HR_WorkClass_Post B WITH(NOLOCK) ON A.Post=B.PostID AND B.ClassID=@ClassID 
WHERE A.UserID in(SELECT F1 FROM dbo.f_splitstr(@Users,',')) AND B.ID IS NULL 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ClassID", SqlDbType.VarChar, 0, ClassID ?? "");
            pl.addParameter("@Users", SqlDbType.VarChar, 0, Users ?? "");
            System.Data.DataTable dtSource = new System.Data.DataTable();
            DataSource.Query(sSql, pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// 查询常用班次
        /// </summary>
        public System.Data.DataTable QueryCommon(Hashtable ht)
        {
            // Same Hashtable2Pl pattern, but the operator goes in as @opUserID.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dtSource = new System.Data.DataTable();
            pl.addParameter("@opUserID", System.Data.SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            //执行查询
            DataSource.RunProc("HR_WorkClassCommonQuery", pl, dtSource);
            return dtSource;
        }
        /// <summary>
        /// 添加常用班次
        /// </summary>
        public ReturnCode AddCommon(string IDs)
        {
            // The left join skips class IDs the operator already has, so repeating a call with the
            // same IDs adds nothing. The operator is recorded both as owner and as creator of each
            // row.
            string sSql = "INSERT INTO HR_WorkClass_UserCommon(ClassID,UserID,CreateUserID,CreateDate) \n" +
                "SELECT F1,@UserID,@UserID,GETDATE() \n" +
                "FROM dbo.f_splitstr(@ID,',') \n" +
                "LEFT JOIN HR_WorkClass_UserCommon B WITH(NOLOCK) ON F1=B.ClassID AND B.UserID=@UserID \n" +
                "WHERE B.ID IS NULL \n";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            pl.addParameter("@ID", System.Data.SqlDbType.VarChar, 0, IDs);
            ReturnCode Result = DataSource.Execute(sSql, pl);
            return Result;
        }
        /// <summary>
        /// 删除常用班次
        /// </summary>
        public ReturnCode DelCommon(string IDs)
        {
            // Removes only the operator's own rows for the listed class IDs; other users' common
            // classes stay.
            string sSql = "DELETE FROM HR_WorkClass_UserCommon \n" +
                 "WHERE ClassID IN(SELECT F1 FROM dbo.f_splitstr(@ID,',')) AND UserID=@UserID \n";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
            pl.addParameter("@ID", System.Data.SqlDbType.VarChar, 0, IDs);
            ReturnCode Result = DataSource.Execute(sSql, pl);
            return Result;
        }
        /// <summary>
        /// 查询班次类型到下拉框
        /// </summary>
        public DataTable QueryWorkCheckType()
        {
            // Returns check types for a drop-down, leaving out rows with IsRecord set; a null
            // IsRecord counts as 0 and is kept.
            string sSql = "SELECT ID,WorkCheckID,WorkCheckName FROM HR_WorkCheckType A WITH(NOLOCK) \n" +
                "WHERE  IsNull(A.IsRecord,0)=0 \n";
            System.Data.DataTable dtSource = new System.Data.DataTable();
            DataSource.Query(sSql, null, dtSource);
            return dtSource;
        }

        /// <summary>
        /// Returns an empty table without querying when userId is null or empty.
        /// </summary>
        public DataTable QueryByUserID(string userId)
        {
            DataTable dt = new DataTable();

            if (!string.IsNullOrEmpty(userId))
            {
                // The other database's name is read at run time from System_ParamValue. A database
                // name can't be passed as a parameter, so the select is built as a string and run
                // through exec.
                string sql = " DECLARE @BPMDB VARCHAR(20)   \n";
                sql += " DECLARE @SQL  VARCHAR(4000)  \n";
                sql += " SELECT @BPMDB = ParamValue FROM System_ParamValue WHERE ParamTypeID = 100801 AND ParamValueID = 2  \n";
                sql += " SELECT @SQL=' select hbw.ID,su.UserName,convert(varchar(10),hbw.BeginDate,121)+''~''+convert(varchar(10),hbw.EndDate,121) as LeaveTime,\n";
                sql += " hw.WorkCheckName,hbw.TaskID,hbw.DepartmentID,hbw.WorkCheckID,hbw.BeginDate,hbw.EndDate,hbw.Number,hbw.Remark,hbw.UserID,b.State \n";
                sql += " from HR_BPM_WorkCheckQingjia hbw with(nolock) \n";
                sql += " LEFT JOIN '+@BPMDB+'..BPMInstTasks b ON hbw.TaskID = b.TaskID \n";
                sql += " left join System_UserS su with(nolock) on hbw.UserID=su.UserID \n";
                sql += " left join HR_WorkCheckType hw with(nolock) on hbw.WorkCheckID=hw.ID \n";
                // Inside the dynamic text the user ID becomes a quoted literal; REPLACE doubles
                // any single quote so the literal stays whole when exec parses it.
                sql += " WHERE hbw.UserID = '''+REPLACE(@UserID,'''','''''')+''' '";
                sql += " exec(@SQL) ";

                ParameterList pl = new ParameterList();
                pl.addParameter("@UserID", SqlDbType.VarChar, 0, userId);
                // Query sends the whole declare, select and exec batch, and the exec's result set
                // fills dt.
                DataSource.Query(sql, pl, dt);
            }
            return dt;
        }
        /// <summary>
        /// Writes one HR_WorkClassLog row for class ID using its current ClassName; an ID with no
        /// class row inserts nothing. Exceptions give Code -999 with the message in Summary.
        /// </summary>
        public ReturnCode AddLog(string Summary, long ID)
        {
            ReturnCode Result = new ReturnCode();
            string sSql = "Insert Into HR_WorkClassLog (ClassID,ClassName,Summary,CreateUserID,CreateTime) \n" +
                            "SELECT A.ID,A.ClassName,@Summary,@UserID,GETDATE() \n" +
                            "FROM HR_WorkClass A WITH(NOLOCK) \n" +
                            "WHERE A.ID=@ID \n";
            try
            {
                ParameterList pl = new ParameterList();
                pl.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
                pl.addParameter("@Summary", System.Data.SqlDbType.VarChar, 0, Summary);
                pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);
                // On success the ReturnCode from Execute is returned directly; Result is used only
                // on failure.
                return DataSource.Execute(sSql, pl);
            }
            catch (Exception ex)
            {
                Result.Summary = ex.Message;
                Result.Code = -999;
                return Result;
            }
        }

    }
}
