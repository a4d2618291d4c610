/*
 * Keeps the self-referencing HR_TalentsClass table as an in-memory tree with add, rename, delete
 * and lookup SQL, and checks and runs employee onboarding records for the BPM workflow.
 * TalentsClassTree fills its root node once in the constructor by reading every row. Its write
 * methods go straight to the database through DataSource and do not touch root. TreeAdd and
 * TreeUpdate both call isExistsTree first and stop with code -1 on a sibling name clash.
 * UserEntrant reads an entrant through GetEntrant and resolves or allocates a user id in
 * UserJoinEntrant before running a stored procedure. UserUnJoin sets the status that the two Check
 * methods treat as finished.
 */
using System;
using System.Text;
using System.Data;


using COSystemLib.Base;
using COSystemLib;

namespace HumanResourceLib.Recruitting
{
    //  人才分类树对象。
    public class TalentsClassTree:BusinessBase
    {
        /// <summary>
        /// Placeholder node that never comes from a row; top-level rows become its children, and
        /// every lookup in this class starts from it.
        /// </summary>
        private TalentsClassItem root = new TalentsClassItem();
        /// <summary>
        /// load() runs here, so each new instance issues the full select before it can be used.
        /// </summary>
        public TalentsClassTree() : base("WEB_TalentsClassTree") {
            load();
        }

        public TalentsClassItem Root {
            get { return root; }
        }
        /// <summary>
        /// 加载人才分类树
        /// </summary>
        public void load() {
            string sql = " select * from HR_TalentsClass ";
            DataTable dtable = new DataTable();
            DataSource.Query(sql, null, dtable);
            TalentsClassItem item = null;
            if (dtable != null) {
                // With no rows, root is left without children.
                if (dtable.Rows.Count == 0) return;
                for (int i = 0, count = dtable.Rows.Count; i < count; i++) {
                    DataRow row = dtable.Rows[i];
                    item = new TalentsClassItem(row);
                    // Rows with ParentID 0 hang directly under root; any other row is attached to
                    // a parent already present in the tree.
                    if (PublicFuction.CNullToInt(row["ParentID"]) == 0) {
                        root.addChild(item);
                    } else {
                        // The lookup only sees items added earlier in this loop, so a row that
                        // comes before its parent row gets null and is not added; the select has
                        // no ORDER BY, so row order is whatever the database returns.
                        TalentsClassItem parentItem = root.getChildById(PublicFuction.CNullToInt(row["ParentID"]));
                        if (parentItem != null)
                            parentItem.addChild(item);
                    }
                }
            }
        }
        /// <summary>
        /// 根据ID查找人才分类项目。
        /// </summary>
        /// <param name="id">人才分类项目的唯一标识。</param>
        /// <returns>返回一个TalentsClassItem对象。</returns>
        public TalentsClassItem findById(int id) {
            // Lookup is delegated entirely to root.getChildById, so it covers only rows that
            // load() managed to attach.
            return root.getChildById(id);
        }
        /// <summary>
        /// 根据ID查找人才分类项目的父节点。
        /// </summary>
        /// <param name="id">人才分类项目的唯一标识。</param>
        /// <returns>返回一个TalentsClassItem对象。</returns>
        public TalentsClassItem findParentById(int id) {
            // Two lookups: the item itself, then whatever getChildById returns for its ParentID.
            TalentsClassItem item = root.getChildById(id);
            if (item != null)
                return root.getChildById(item.ParentID);
            else return null;
        }

         /// <summary>
        /// 删除一个人才分类树节点
        /// </summary>
        public ReturnCode TreeDelete(string AreaCode)
        {
            DataTable dtable = new DataTable();
            ReturnCode rc = new ReturnCode();
            // Removes the node and the rows whose parentID equals it, which is one level only;
            // rows further down keep their records.
            string sql = " Delete from HR_TalentsClass where ID=@AreaCode or parentID=@AreaCode ";
            ParameterList sQLParameterList = new ParameterList();
            // A null id becomes an empty string, so no row has that ID.
            sQLParameterList.addParameter("@AreaCode", System.Data.SqlDbType.VarChar, 20, AreaCode ?? "");
            rc = DataSource.Execute(sql, sQLParameterList);
            return rc;
        }
        /// <summary>
        /// 更新一个人才分类树节点
        /// </summary>
        public ReturnCode TreeUpdate(string AreaCode, string AreaName, string Code,string ParentAreaCode)
        {
            ReturnCode rc = new ReturnCode();
            //先看看有没有相同的ParentID、相同的AreaName 
            if (!isExistsTree(AreaCode, ParentAreaCode,AreaName))
            {
                rc.Code = -1;
                rc.Summary = "该父级分类下已经存在【" + AreaName + "】,不能修改！";
                return rc;
            }

            // Only name and code change; ParentAreaCode is used just for the duplicate check, and
            // the node keeps its stored ParentID.
            string sql = "update HR_TalentsClass set TalentsClassName = @AreaName,TalentsClassCode=@Code where ID = @AreaCode";
            ParameterList sQLParameterList = new ParameterList();
            sQLParameterList.addParameter("@AreaName", System.Data.SqlDbType.NVarChar, 0, AreaName ?? "");
            sQLParameterList.addParameter("@Code", System.Data.SqlDbType.NVarChar, 0, Code ?? "");
            sQLParameterList.addParameter("@AreaCode", System.Data.SqlDbType.VarChar, 20, AreaCode ?? "");
            rc = DataSource.Execute(sql, sQLParameterList);
            return rc;
        }
        /// <summary>
        ///    校验在树形结构里是否有相同节点（通过ParentID、名称，排除自身ID）
        /// </summary>
        /// <returns> 
        ///    true：     无重复节点
        ///    false：    有重复节点
        /// </returns>
        public bool isExistsTree(string AreaCode, string ParentAreaCode, string AreaName)
        {
            string sqlOne = "select top 1 * from HR_TalentsClass where ParentID = @ParentAreaCode and TalentsClassName = @AreaName";
            ParameterList sQLParameterList = new ParameterList();
            sQLParameterList.addParameter("@ParentAreaCode", System.Data.SqlDbType.VarChar, 20, ParentAreaCode ?? "");
            sQLParameterList.addParameter("@AreaName", System.Data.SqlDbType.NVarChar, 0, AreaName ?? "");
            // On update the node's own id is excluded, so saving a node with its unchanged name is
            // not a clash; an empty AreaCode, as TreeAdd passes, means no exclusion.
            if (!string.IsNullOrEmpty(AreaCode))
            {
                sqlOne += " and id <> @AreaCode";
                sQLParameterList.addParameter("@AreaCode", System.Data.SqlDbType.VarChar, 20, AreaCode);
            }
            DataTable dt_dateone = new DataTable();
            DataSource.Query(sqlOne, sQLParameterList, dt_dateone);
            // Any matching row means a sibling already uses the name, reported as false.
            if (dt_dateone.Rows.Count > 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 新增一个人才分类树节点
        /// </summary>
        public ReturnCode TreeAdd(string ParentAreaCode, string AreaName, string Code)
        {
            ReturnCode rc = new ReturnCode();
            //先看看有没有相同的ParentID、相同的AreaName 
            if (!isExistsTree("", ParentAreaCode, AreaName))
            {
                rc.Code = -1;
                rc.Summary = "该父级分类下已经存在【" + AreaName + "】,不能重复新增！";
                return rc;
            }

            string sql = " declare @AncestorID varchar(500);";
            // The new path is the parent's AncestorID plus the parent id plus '|'; for example, a
            // parent with id 5 and AncestorID '|0|' gives '|0|5|'. When the parent's AncestorID is
            // null, the result is '|0|' without the parent id.
            sql += "select  @AncestorID=Case When a.AncestorID Is Null Then '|0|' Else IsNull(a.AncestorID,'|0|')+Convert(varchar(20),@ParentAreaCode)+'|' End from HR_TalentsClass a  where A.id=@ParentAreaCode";
            // If no row matches ParentAreaCode, such as for a top-level parent 0, the variable
            // stays null and the child gets '|0|'.
            sql += " if (isnull(@AncestorID,'')='') select  @AncestorID='|0|' ";

            // The declare, path lookup and insert run as one batch through a single Execute call.
            sql += "insert into HR_TalentsClass(TalentsClassCode , TalentsClassName , ParentID ,AncestorID) \n" +
                    " values(@Code,@AreaName,@ParentAreaCode,@AncestorID)";
            ParameterList sQLParameterList = new ParameterList();
            sQLParameterList.addParameter("@ParentAreaCode", System.Data.SqlDbType.VarChar, 20, ParentAreaCode ?? "");
            sQLParameterList.addParameter("@AreaName", System.Data.SqlDbType.NVarChar, 0, AreaName ?? "");
            sQLParameterList.addParameter("@Code", System.Data.SqlDbType.NVarChar, 0, Code ?? "");
            
            rc = DataSource.Execute(sql, sQLParameterList);
                
            return rc;
        }
        /// <summary>
        /// 根据id返回一个人才分类树节点表
        /// </summary>
        public DataTable Get(string ID)
        {
            DataTable dt = new DataTable();

            System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
            // The self join adds ParentName; because it is a left join, a top-level row still
            // comes back, with a null ParentName.
            sbSql.AppendLine("select a.* ,b.TalentsClassName as ParentName  ");
            sbSql.AppendLine("from HR_TalentsClass a ");
            sbSql.AppendLine("     left join HR_TalentsClass b on a.ParentID=b.id ");
            sbSql.AppendLine("where a.id=@AreaCode");
            ParameterList sQLParameterList = new ParameterList();
            // ID is passed as given, with no null-to-empty substitution as the other methods use.
            sQLParameterList.addParameter("@AreaCode", System.Data.SqlDbType.VarChar, 20, ID);


            DataSource.Query(sbSql.ToString(), sQLParameterList, dt);
            return dt;
        }
    }
    /// <summary>
    /// 入职户信息BPM处理
    /// </summary>
    public class UserEntrant
    {
        /// <summary>
        /// 是否存在入职档案
        /// （直接返回true均为非法性数据）
        /// </summary>
        public bool CheckUserExists(long userID)
        {
            //正在入职reday or new任务数
            string sql = "select 1 from WF_BusinessUserBPM WITH(NOLOCK) where Status=0 and BusinessCode='1001' and BusinessID=" + userID;
            // First check: an open BPM task (Status 0, BusinessCode '1001') whose BusinessID is
            // this user; userID is a long, so the concatenated text is only digits.
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            if (dt.Rows.Count > 0) { return true; }

            //已经入职未转正
            sql = "select 1 from HR_Recruitting_Entrant a WITH(NOLOCK) where a.ReportStatus<>2 and a.UserID=" + userID;
            // Second check runs only when no open task was found: an entrant record for the user
            // whose ReportStatus is not 2, the value UserUnJoin writes.
            DataTable dt2 = new DataTable();
            DataSource.Query(sql, null, dt2);
            if (dt2.Rows.Count > 0) { return true; }

            // False only when both queries return no rows.
            return false;
        }

        /// <summary>
        /// 获取入职登记申请信息
        /// </summary>
        public DataTable GetEntrant(long EntrantID)
        {
            COSystemLib.Ado.SystemParamValue pVal = new COSystemLib.Ado.SystemParamValue();
            // The parameter value is used as the database name in the three-part BPM_录用 name
            // filled in by string.Format.
            string FlowDB = pVal.GetParamValue(100801, 2);//取得有效BPM工作流数据库
            // Sex and Birthday come from the system user first and from the job seeker record
            // otherwise. SalaryDepartmentID falls back to the join department's own id when no
            // salary department row matches.
            string sql = string.Format(
@"
          select A.*,
Case
When U.Sex=1 Then '男' When U.Sex=2 Then '女'
When J.Sex=1 Then '男' When J.Sex=2 Then '女'
Else '' End As SexName,
Case When U.ID>0 then U.Birthday 
When J.ID>0 Then J.Birthday Else Null End As Birthday,
D.AncestorName,D.DepartmentName,
T.相关专业部负责人 As TeacherAccount,
T.相关专业部负责人姓名 As TeacherName,
P1.ParamValueName  As BusinessName,
P2.ParamValueName As PostName,
P3.ParamValueName As GradeLevelName,
Case When D1.ID>0 Then D1.DepartmentID Else D.DepartmentID End SalaryDepartmentID,
d1.legalUnit,
D1.DepartMentName As SalaryDepartmentName
from HR_Recruitting_Entrant A WITH(NOLOCK)
Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID
Left Join WEB_JobSeeker J  WITH(NOLOCK) On A.JobSeekerID=J.Id
Left Join System_Department D WITH(NOLOCK) On A.JoinDepartmentID=D.DepartmentID
Left Join System_Department D1 WITH(NOLOCK) On D.SalaryDepartmentID=D1.DepartmentID
Left Join System_ParamValue P1 WITH(NOLOCK) On P1.ParamTypeID='10400501' And P1.ParamValue=A.Business
Left Join System_ParamValue P2 WITH(NOLOCK) On P2.ParamTypeID='30' And P2.ParamValue=A.JoinPostID
Left Join System_ParamValue P3 WITH(NOLOCK) On P3.ParamTypeID='1040051170' And P3.ParamValue=A.GradeLevel
--Left Join System_ParamValue P4 WITH(NOLOCK) On P4.ParamTypeID='1040051160' And P4.ParamValue=A.groupType 族群
Left Join {0}..BPM_录用 T  WITH(NOLOCK) On A.TaskID=T.TaskID
Where A.ID=@EntrantID
"
              ,FlowDB);
            DataTable dt = new DataTable();
            ParameterList SQLParameterList = new ParameterList();
            SQLParameterList.addParameter("@EntrantID", System.Data.SqlDbType.BigInt, 0, EntrantID);
            // Yields zero rows when no entrant has this ID; callers check Rows.Count.
            DataSource.Query(sql, SQLParameterList, dt);
            return dt;
        }
        /// <summary>
        /// 应聘者信息是否已入职
        /// </summary>
        public bool CheckJobSeekerExists(long jobSeekerID)
        {
            //正在入职reday or new任务数
            string sql = "select 1 from WF_BusinessUserBPM WITH(NOLOCK) where Status=0 and BusinessCode='1001' and JobSeekerID=" + jobSeekerID;
            // Same two-step test as CheckUserExists, keyed on JobSeekerID in both tables.
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            if (dt.Rows.Count > 0) { return true; }

            //已经入职未转正
            sql = "select 1 from HR_Recruitting_Entrant a WITH(NOLOCK) where a.ReportStatus<>2 and a.JobSeekerID=" + jobSeekerID;
            DataTable dt2 = new DataTable();
            DataSource.Query(sql, null, dt2);
            if (dt2.Rows.Count > 0) { return true; }

            return false;
        }

        /// <summary>
        /// 新员工入职准备
        /// 1、插入或更新人员档案Users
        /// 2、更新入职登记表
        /// </summary>
        public ReturnCode UserJoinEntrant(long EntrantID, long TaskID, string ForceDate)
        {
            ReturnCode rs = new ReturnCode();
            DataTable dt = new DataTable();
            dt = GetEntrant(EntrantID);
            // A missing entrant returns -100 before any user lookup or write.
            if (dt.Rows.Count == 0)
            {
                rs.Code = -100;
                rs.Summary = "未找到对应的入职报到信息！";
                return rs;
            }
            string UserID = dt.Rows[0]["UserID"].ToString();
            string IDCord = dt.Rows[0]["IDCard"].ToString().Trim();
            // An empty or "0" UserID means the entrant is not yet linked to a user record.
            if (string.IsNullOrEmpty(UserID) || UserID == "0")
            {
                //为老员工再入职
                DataTable dtUser = new COSystemLib.Ado.SystemUsers().Query(" AND A.PostTitle='" + IDCord.Replace("'", "''") + "'");
                // Looks for an existing user whose PostTitle equals the trimmed IDCard; quotes are
                // doubled because the value is concatenated into the filter text.
                if (dtUser.Rows.Count > 0)
                {
                    // When several users match, the first row's id is used.
                    UserID = dtUser.Rows[0]["UserID"].ToString();
                }
                else
                {
                    #region 试用期ID 号
                    //适用于老员工档案信息导入的情况
                    string UserID1 = COSystemLib.Base.PublicFuction.GetRoleCode("10400502");
                    // The role code has '&' removed and is then parsed as a long, so "&00123"
                    // becomes "00123" and then "123". ConfirmRoleCode is called before the parse,
                    // and non-numeric text makes Convert.ToInt64 throw FormatException.
                    string UserID2 = UserID1.Replace("&", "");
                    COSystemLib.Base.PublicFuction.ConfirmRoleCode("10400502", "", "", "");
                    UserID = Convert.ToInt64(UserID2).ToString();
                    #endregion
                }
            }
            #region 日志记录
            string strLog = "人事工单生成员工,TaskID：" + TaskID + ",UserID:" + UserID + ",EntrantID:" + EntrantID + ",ForceDate:" + ForceDate;
            // This ReturnCode is replaced by the procedure's result below, so the log outcome
            // never reaches the caller.
            rs = new COSystemLib.Ado.SystemOperationLog().add(strLog, "10400510");
            #endregion
            //生成用户数据
            ParameterList SQLParameterList = new ParameterList();
            // UserID is still a string here and is bound to a BigInt parameter.
            SQLParameterList.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, UserID);
            SQLParameterList.addParameter("@TaskID", System.Data.SqlDbType.BigInt, 0, TaskID);
            SQLParameterList.addParameter("@EntrantID", System.Data.SqlDbType.BigInt, 0, EntrantID);
            SQLParameterList.addParameter("@ForceDate", System.Data.SqlDbType.VarChar, 0, ForceDate);
            // The operator id is read from the static SystemUsers.UserID.
            SQLParameterList.addParameter("@opUserID", System.Data.SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            DataTable dt1 = new DataTable();
            rs = COSystemLib.DataSource.RunProc("HR_UserJoin_Entrant", SQLParameterList, dt1);
            // The procedure's result table and rs are passed by ref to PublicFunction.Data2Code,
            // which can set the returned code from that table.
            PublicFunction.Data2Code(dt1, ref rs);

            return rs;
        }

        /// <summary>
        /// 取消入职-反入职
        /// </summary>
        public ReturnCode UserUnJoin(long EntrantID)
        {
            // Sets ReportStatus to 2 instead of deleting the row, so both Check methods stop
            // counting this entrant.
            string sql = "UPDATE HR_Recruitting_Entrant SET ReportStatus=2,UpdateUserID=@UserID,UpdateTime=GETDATE() WHERE ID=@EntrantID";
            ParameterList SQLParameterList = new ParameterList();
            SQLParameterList.addParameter("@EntrantID", System.Data.SqlDbType.BigInt, 0, EntrantID);
            SQLParameterList.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            ReturnCode rs = DataSource.Execute(sql, SQLParameterList);

            return rs;
        }
        
    }
}
