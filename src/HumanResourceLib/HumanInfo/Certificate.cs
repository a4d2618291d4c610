/*
 * Reads and writes employee certificate records, their borrow (lend-out) records and their recheck
 * records in SQL Server through DataSource. The query methods build SQL text, join
 * System_ParamValue to turn stored codes into display names, and return the rows as a DataTable.
 * Most list queries keep only employees whose department has a System_UserDepartmentRight row for
 * the current user, read from the shared SystemUsers.UserID. The write methods either assemble a
 * Begin/Commit Transaction batch from Hashtable key/value pairs, or fill the base class's
 * Parameters and call submit. Borrow, Back and Delete(Int64, int, Int64) change an
 * HR_CertificateBorrow row and set HR_Certificate.isBorrowed in the same batch, so the flag tracks
 * open borrows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// Data-access class for certificates and their borrow and recheck records. It builds much of
    /// its SQL directly and also inherits Parameters and submit from BusinessBase.
    /// </summary>
    public class Certificate : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Passes the table name to BusinessBase. findAll, both add overloads, delete and update
        /// build no SQL here and rely on the base class to act on this table.
        /// </summary>
        public Certificate() : base("HR_Certificate")
        {

        }
        /// <summary>
        /// 查询所有的证书
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public System.Data.DataTable findByUserID(string userId)
        {
            // Resolves the type, name and level codes to display names and the registering user to
            // a user name. The name lookup also requires fatherParamTypeID to equal the row's
            // CertificateType, so the same name code can show a different name under a different
            // type. All joins are left joins, so a code with no matching lookup row keeps its
            // certificate row and the name column is NULL.
            string sql = " SELECT A.*,B.ParamValueName CertificateTypeName,C.ParamValueName CertificateNameName,D.ParamValueName CertificateLevelName,E.UserName As RegisterPersonName FROM HR_Certificate A WITH(NOLOCK)  left join System_ParamValue B WITH(NOLOCK) on A.CertificateType = B.ParamValue and B.ParamTypeId='10405010' \n" +
                "left join System_ParamValue C WITH(NOLOCK) on A.CertificateName = C.ParamValue and C.ParamTypeId='10400537' and C.fatherParamTypeID=A.CertificateType \n"
           + " left join System_ParamValue D WITH(NOLOCK) on A.CertificateLevel = D.ParamValue and D.ParamTypeId='10400538' \n"
           + " LEFT JOIN System_Users E WITH(NOLOCK) ON A.RegisterPerson = E.UserID \n";
            ParameterList para = null;
            // A null or empty userId adds no WHERE clause, so every certificate of every user is
            // returned. In that case para stays null and Query runs with no parameters.
            if (userId != null && !userId.Equals(""))
            {
                sql = sql + " WHERE A.userId = @userId";
                para = new ParameterList();
                para.addParameter("@userId", System.Data.SqlDbType.BigInt, 0, userId);
            }
            // The sort is appended after the optional WHERE because ORDER BY has to come last.
            // Newest transferDate comes first.
            sql = sql + " Order By A.transferDate Desc";
            System.Data.DataTable dt = new System.Data.DataTable();
            // DataSource.Query fills the caller-visible table passed in; the method then returns
            // that same instance.
            DataSource.Query(sql, para, dt);
            return dt;
        }

        /// <summary>
        /// 查询证书信息
        /// </summary>
        /// <param name="strWhere">条件</param>
        /// <returns>DATATABLE</returns>
        public System.Data.DataTable findCertificate(string strWhere, string UserID)
        {
            // TransferDateTime and ValidDateTime use CONVERT style 120 cut to 10 characters, which
            // keeps only the yyyy-mm-dd part. IsValid compares ValidDate with the current time. A
            // ValidDate stored at midnight of today is already earlier than getDate() later in the
            // day, so it shows 无效. A NULL ValidDate matches neither branch and yields NULL. The
            // inner join on System_UserDepartmentRight keeps only employees in departments the
            // @UserID user has a right row for. The isDifficulty filter keeps values 0, 1 and 2.
            string sql = "SELECT  A.* ,d.DepartmentName as DepartmentName,e.paramValueName AS PostName,f.paramValueName AS SexName,\r\n                 CONVERT(VARCHAR(10),A.TransferDate,120) As TransferDateTime,CONVERT(VARCHAR(10),A.ValidDate,120) As ValidDateTime,\r\n                B.UserName,Case WHEN A.ValidDate >= getDate() THEN '有效'\r\n                 WHEN A.ValidDate < getDate() THEN '无效'\r\n                 END AS IsValid  FROM  HR_Certificate A WITH(NOLOCK) \r\n                 LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \r\n                LEFT JOIN System_Department d WITH(NOLOCK) on B.DepartmentID = d.DepartmentID \r\n                left join system_paramValue e WITH(NOLOCK) on B.post = e.paramValue and e.paramTypeId=30 \r\n                 Left Join System_paramValue f WITH(NOLOCK) On B.sex = f.ParamValue and f.paramTypeId = 6 \r\n                  Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.DepartmentID=B.DepartmentID\r\n                Where B.isDifficulty IN ( 0,1,2 )  ";

            // strWhere is raw SQL appended after " And ", so it must be a bare predicate with no
            // leading AND or WHERE, such as "A.CertificateNo='x'".
            if (strWhere != null && !strWhere.Equals(""))
            {
                sql = sql + " And " + strWhere + " \n";
            }

            sql = sql + " Order By A.ValidDate Desc ";
            System.Data.DataTable dt = new System.Data.DataTable();

            ParameterList para = new ParameterList();
            // @UserID is always bound here, unlike findByUserID, because the department-right join
            // references it on every call.
            para.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, UserID);

            DataSource.Query(sql, para, dt);
            return dt;
        }

        /// <summary>
        /// 查询所有证书
        /// </summary>
        /// <returns>一个间值,表示表的信息条数</returns>
        public override int findAll()
        {
            // The base class runs the query and returns an int result. Nothing is added to
            // Parameters first, so no extra condition is supplied from here.
            return base.submit(BusinessBase.OperatorType.QUERY);
        }

        public System.Data.DataTable QueryBorrowHistory(string Condition)
        {
            // Collects borrowed certificates that are not yet returned and are due soon or
            // overdue, using reminder settings from System_WakeSetup rows of WakeType 7. The first
            // batch block reads the newest setting whose Roles equals one of the current user's
            // role ids as text. The second block reads the newest setting regardless of role. When
            // no row matches, the variables keep 0, so TimeType 0 with BeForeDays 0 selects only
            // borrows due today. TimeType 1 selects due dates in the current week and TimeType 2
            // selects the current month. TimeType 0 selects due dates from today up to BeForeDays
            // days ahead; with BeForeDays 3, a due date two days away qualifies. Overdue rows
            // always qualify.
            string sql = "  Declare @BeForeDays int ,@TimeType bigint ,@UserID Bigint \n"
                      + " Select @BeForeDays=0,@TimeType=0,@UserID= " + SystemUsers.UserID + " \n"
                      + " Declare @BeForeDays1 int ,@TimeType1 bigint \n"
                      + " Select @BeForeDays1=0,@TimeType1=0  \n"
                      + " Select top 1 @BeForeDays=BeForeDays ,@TimeType=TimeType FROM System_WakeSetup Where ID IN( \n"

                      + "     Select top 1 ID From System_WakeSetup Where WakeType='7'  And Roles IN(Select  cast (RoleID as varchar(50)) From System_RoleUser Where  UserID=@UserID)   Order By ID Desc  \n"
                      + " ) \n"
                      + " Select top 1 @BeForeDays1=BeForeDays ,@TimeType1=TimeType FROM System_WakeSetup Where ID IN( \n"

                      + "     Select top 1 ID From System_WakeSetup Where WakeType='7'  Order By ID Desc  \n"
                      + " ) \n"
                      + " select hh.*,ha.UserName OwnUserName,hb.UserName BorrowUserName,hc.DepartmentName,hc.AncestorName, \n"
                      + "  he.ParamValueName CertificateNameName, \n"
                      + "  case when hh.IsGiveBack=1 then '是' else '否' end IsGiveBackName \n"
                      + " from (select A.* from HR_CertificateBorrow A  \n"
                      + "     Left Join System_Users B WITH(NOLOCK) ON A.BorrowUserID=B.UserID   \n"
                      + "     Left Join System_Users C WITH(NOLOCK) ON A.OwnUserID=C.UserID   \n"
                      + "     Left Join System_Department sdept WITH(NOLOCK) ON sdept.DepartmentID=C.DepartmentID   \n"
                      + " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID=sdept.DepartmentID "
                      + "     Where B.isDifficulty  IN ( 0,1,2 )   \n"
                      + "     And  A.ID IN(\t  \n"
                      + "         Select ID FROM HR_CertificateBorrow WITH(NOLOCK)  \n"
                      + "         Where DATEDIFF(week,GetDate(),ExpectGiveBackDate)=0 And @TimeType='1'  \n"
                      + "         UNION  \n"
                      + "         Select ID FROM HR_CertificateBorrow  WITH(NOLOCK) \n"
                      + "         Where DATEDIFF(month,GetDate(),ExpectGiveBackDate)=0 And @TimeType='2'  \n"
                      + "         UNION  \n"
                      + "         Select ID FROM HR_CertificateBorrow  WITH(NOLOCK)\n"
                      + "         Where DATEDIFF(day,GetDate(),ExpectGiveBackDate) BETWEEN 0 And  @BeForeDays And IsNull(@TimeType,0)='0'  \n"
                      + "         UNION  \n"
                      + "         Select ID FROM HR_CertificateBorrow  WITH(NOLOCK) \n"
                      + "         Where DATEDIFF(d,GetDate(),ExpectGiveBackDate)<0 --过期  \n"
                      + "     )  \n"
                      + "     and A.ExpectGiveBackDate >'1900-01-01' --排除没有限定归还日期的证书  \n"
                      + "     and A.IsGiveBack = 0 \n";
            // The second branch uses the role-independent setting and keeps only borrows where the
            // current user is the borrower. It has no department-right join, so it covers the
            // user's own borrows in departments they cannot otherwise see. UNION drops a row found
            // by both branches, and the outer joins then add owner, borrower, department and
            // certificate names.
            sql += "   union  \n"
                      + "     select A1.* from HR_CertificateBorrow A1 WITH(NOLOCK)  \n"
                      + "     Left Join System_Users B1 WITH(NOLOCK) ON A1.BorrowUserID=B1.UserID   \n"
                      + "     Where B1.isDifficulty  IN ( 0,1,2 )  \n"
                      + "     and A1.BorrowUserID = @UserID   \n"
                      + "     And  A1.ID IN(\t  \n"
                      + "         Select ID FROM HR_CertificateBorrow  WITH(NOLOCK) \n"
                      + "         Where DATEDIFF(week,GetDate(),ExpectGiveBackDate)=0 And @TimeType1='1'  \n"
                      + "         UNION  \n"
                      + "         Select ID FROM HR_CertificateBorrow  WITH(NOLOCK) \n"
                      + "         Where DATEDIFF(month,GetDate(),ExpectGiveBackDate)=0 And @TimeType1='2'  \n"
                      + "         UNION  \n"
                      + "         Select ID FROM HR_CertificateBorrow WITH(NOLOCK) \n"
                      + "         Where DATEDIFF(day,GetDate(),ExpectGiveBackDate) BETWEEN 0 And  @BeForeDays1 And IsNull(@TimeType1,0)='0'  \n"
                      + "         UNION  \n"
                      + "         Select ID FROM HR_CertificateBorrow  WITH(NOLOCK)  \n"
                      + "         Where DATEDIFF(d,GetDate(),ExpectGiveBackDate)<0 --过期  \n"
                      + "     )  \n"
                      + "     and A1.ExpectGiveBackDate >'1900-01-01' --排除没有限定归还日期的证书  \n"
                      + "     and A1.IsGiveBack = 0 \n"
                      + " ) HH  \n"
                      + " left join System_Users ha WITH(NOLOCK) on ha.UserID = hh.OwnUserID \n"
                      + " left join System_Users hb WITH(NOLOCK) on hb.UserID = hh.BorrowUserID \n"
                      + " left join System_Department hc WITH(NOLOCK) on hc.DepartmentID = hh.BorrowDeptNo \n"
                      + " left join HR_Certificate hd WITH(NOLOCK) on hd.UserID = hh.OwnUserID and hd.CertificateNo=hh.CertificateNo \n"
                      + " left join System_ParamValue he on hd.CertificateName = he.ParamValue and he.ParamTypeID= 10400537 and he.fatherParamTypeID=hd.CertificateType\t--证书名称 \n"
                      + " ORDER BY HH.BorrowUserID,HH.BorrowDeptNo,HH.BorrowDate ";
            System.Data.DataTable dt = new System.Data.DataTable();

            // Every value in this batch comes from the text above, including SystemUsers.UserID
            // concatenated in, so no parameter list is passed.
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public System.Data.DataTable QueryForList(string Condition)
        {
            // The query starts from System_Users and left-joins certificates, so an employee with
            // no certificate still appears as one row with every A column NULL. The CASE WHEN A.ID
            // IS NULL branches show empty text for those rows instead of 否. The recheck join keeps
            // only the recheck with the highest ID for each owner and certificate number, because
            // NOT EXISTS rejects any row that has a later one. The borrow join matches only open
            // borrows (IsGiveBack=0); a certificate with two open borrows would produce two rows.
            // validDateFromTo shows 永久有效 when validDate is NULL. Otherwise it shows 从, the start
            // date or ten spaces, 至, and the end date, each in style 23 (yyyy-mm-dd).
            string sql = "  select A.*,B.UserID AS CertificateUserID, b.UserName, b.CertificateName AS UserNo,b.DepartmentID,b.postTitle,d.DepartmentName,d.AncestorName,e.ParamValueName sexName, \n"
                      + " f.ParamValueName BusinessName ,g.ParamValueName CertificateTypeName,h.ParamValueName CertificateNameName, \n"
                      + " i.ParamValueName CertificateLevelName,j.ParamValueName isDifficultyName, \n"
                      + " CASE WHEN A.ID IS NULL THEN '' ELSE case when a.isBorrowed=1 then '是' else '否' end END isBorrowedName, \n"
                      + " CASE WHEN A.ID IS NULL THEN '' ELSE case when Isnull(a.CertiForever,0)=1 then '是' else '否' end END CertiForeverName, \n"
                      + "  CASE WHEN A.ID IS NULL THEN '' ELSE case when a.validDate IS null then '永久有效' else \n"
                      + " '从'+ case when a.validDateStart is null then '          ' else \n"
                      + "CONVERT(varchar(100), a.validDateStart,23) end  \n"
                      + " +'至' + case when a.validDate IS null then '' else \n"
                      + "CONVERT(varchar(100), a.validDate,23) end  \n"
                      + "  end END as validDateFromTo,  \n"
                      + "case when a.serviceTimeStart is null and a.serviceTimeend is null then '' else   \n"
                      + "'从'+ case when a.serviceTimeStart is null then '          ' else  \n"
                      + "CONVERT(varchar(100), a.serviceTimeStart,23) end  \n"
                      + " +'至' + case when a.serviceTimeend is null then '          ' else  \n"
                      + " CONVERT(varchar(100), a.serviceTimeend,23) end  \n"
                      + "end as serviceTimeFromTo,   \n"
                      + " --sf1.ID As FileDown ,   \n"
                      + " --sf2.ID As FileByCDown ,   \n"
                      + " cb.ID BorrowID,crc.RecheckDate,crc.RecheckCycle,jf.ParamValueName TrainingTypeName,SP1.ParamValueName eduLevelName,SP2.ParamValueName educationTypeName \n"

                      + " FROM System_Users B WITH(NOLOCK) \n"
                      + " left join  HR_Certificate A WITH(NOLOCK) on a.UserID = b.UserID \n"
                      + " left join HR_CertificateReCheck crc WITH(NOLOCK) on a.UserID = crc.OwnUserID and a.CertificateNo = crc.CertificateNo \n"
                      + "         and not exists(select 1 from HR_CertificateReCheck bb where crc.OwnUserID=bb.OwnUserID and crc.CertificateNo=bb.CertificateNo and bb.ID >crc.ID) \n"
                      + " left join System_Department D WITH(NOLOCK) ON B.DepartmentID = D.DepartmentID \n"
                      + " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID=B.DepartmentID "
                      + " left join System_ParamValue e WITH(NOLOCK) on B.Sex= e.ParamValue and e.ParamTypeID= 6\t\t\t\t\t--性别  \n"
                      + " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30'               --岗位名称 \n"
                      + " left join System_ParamValue f WITH(NOLOCK) on B.Business = f.ParamValue and f.ParamTypeID= 10400501\t--职务 \n"
                      + " left join System_ParamValue g WITH(NOLOCK) on a.CertificateType = g.ParamValue and g.ParamTypeID= 10405010\t--证书类型 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on a.CertificateName = h.ParamValue and h.ParamTypeID= 10400537 and h.fatherParamTypeID=a.CertificateType\t--证书名称 \n"
                      + " left join System_ParamValue i WITH(NOLOCK) on a.CertificateLevel = i.ParamValue and i.ParamTypeID= 10400538\t--证书等级 \n"
                      + " left join System_ParamValue j WITH(NOLOCK) on B.isDifficulty = j.ParamValue and j.ParamTypeID= 31  --员工状态 \n"
                      + " left join system_paramvalue q WITH(NOLOCK) on B.SalaryLevel = q.paramvalue and q.paramtypeid = '27'     --工资级别 \n"
                      + " left join HR_CertificateBorrow cb WITH(NOLOCK) on cb.OwnUserID = A.UserID and cb.CertificateNo = A.CertificateNo and cb.IsGiveBack=0     --证书借用归还表 \n"
                      + " left join System_ParamValue jf on crc.TrainingType = jf.ParamValue and jf.ParamTypeID= '10400540' \n"
                      + " left join System_ParamValue SP1 on B.eduLevel = SP1.ParamValue and SP1.ParamTypeID= '5' \n "
                      + " left join System_ParamValue SP2 on B.educationType = SP2.ParamValue and SP2.ParamTypeID= '10400534' \n "
                      + " where 1=1 \n";
            // Condition is appended after "where 1=1", so it must start with "and". Replacing
            // A.isBorrowed with isnull(A.isBorrowed,0) makes a NULL flag count as 0. For example,
            // "and A.isBorrowed=0" becomes "and isnull(A.isBorrowed,0)=0", which also matches rows
            // with no certificate at all.
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + Condition.Replace("A.isBorrowed", "isnull(A.isBorrowed,0)") + " \n";

            }
            // Rows are grouped by certificate type, name and level, then by user. Employees
            // without certificates have NULL in these columns and sort together as a group.
            sql = sql + "  ORDER BY a.CertificateType,a.CertificateName,a.CertificateLevel,b.UserID ";

            System.Data.DataTable dt = new System.Data.DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public System.Data.DataTable QueryExcelForDH(string Condition, string ConditiontrainName)
        {
            // This is the export variant. Here A is a UNION of HR_Certificate rows and
            // HR_TrainExperience rows. Training rows get ID 0 and empty values for the
            // certificate-only columns. For ID 0 rows, CertificateTypeName shows TrainName and
            // CertificateNameName shows the training Certificate text instead of a lookup name.
            // ConditiontrainName is pasted directly after the HR_TrainExperience FROM, so it
            // filters only the training branch and must be empty or a complete WHERE clause. Age
            // is only the difference of calendar years, so an employee whose birthday is still
            // ahead this year counts one year more than their completed years. Birthday is cut to
            // yyyy-mm by style 120 with varchar(7). OUTER APPLY takes each employee's contract
            // with the highest ID and keeps employees with no contract.
            string sql = "  select A.ID,A.CertificateNo,A.FileID,A.isBorrowed,A.CertiForever,A.validDate,A.validDateStart,A.serviceTimeStart,A.serviceTimeend,A.CertificateType,A.CertificateName,A.CertificateLevel,A.FileName, B.UserID AS CertificateUserID, b.UserName, b.DepartmentID,d.DepartmentName,d.AncestorName,e.ParamValueName sexName, \n"
                      + " f.ParamValueName BusinessName ,case when A.ID=0 then A.TrainName else g.ParamValueName end CertificateTypeName,case when A.ID=0 then A.Certificate else h.ParamValueName end CertificateNameName, \n"
                      + " i.ParamValueName CertificateLevelName, \n"
                      + "  CASE WHEN A.ID IS NULL THEN '' ELSE case when a.validDate IS null then '永久有效' else \n"
                      + " '从'+ case when a.validDateStart is null then '          ' else \n"
                      + "CONVERT(varchar(100), a.validDateStart,23) end  \n"
                      + " +'至' + case when a.validDate IS null then '' else \n"
                      + "CONVERT(varchar(100), a.validDate,23) end  \n"
                      + "  end END as validDateFromTo,  \n"
                      + " cb.ID BorrowID, \n"
                      + " Year(Getdate()) - Year(B.Birthday) Age, \n"
                      + " r.ParamValueName educationTypeName, s.ParamValueName polityName, t.ParamValueName EduLevelName, u.ParamValueName ContractTypeName, v.accountName SalaryAccountSetName, \n"
                      + " CONVERT(varchar(7), B.Birthday, 120) Birthday, \n"
                      + " B.speciality,B.workDate  \n"

                      + " FROM System_Users B WITH(NOLOCK) \n"
                      + " left join ( Select ID,UserID,CertificateNo,FileID,isBorrowed,CertiForever,validDate,validDateStart,serviceTimeStart,serviceTimeend,CertificateType,CertificateName,CertificateLevel,FileName,'' TrainName,'' Certificate From HR_Certificate WITH(NOLOCK)  Union  Select 0 ID,UserID,CertificateNo,FileID,0 isBorrowed,'' CertiForever,'' validDate,'' validDateStart,'' serviceTimeStart,'' serviceTimeend,'' CertificateType,'' CertificateName,'' CertificateLevel,'' FileName, TrainName,Certificate From HR_TrainExperience WITH(NOLOCK) " + ConditiontrainName + " ) A on a.UserID = b.UserID  \n"
                      + " left join System_Department D WITH(NOLOCK) ON B.DepartmentID = D.DepartmentID \n"
                      + " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID=B.DepartmentID "
                      + " left join System_ParamValue e WITH(NOLOCK) on B.Sex= e.ParamValue and e.ParamTypeID= 6\t\t\t\t\t--性别  \n"
                      + " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30'               --岗位名称 \n"
                      + " left join System_ParamValue f WITH(NOLOCK) on B.Business = f.ParamValue and f.ParamTypeID= 10400501\t--职务 \n"
                      + " left join System_ParamValue g WITH(NOLOCK) on a.CertificateType = g.ParamValue and g.ParamTypeID= 10405010\t--证书类型 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on a.CertificateName = h.ParamValue and h.ParamTypeID= 10400537 and h.fatherParamTypeID=a.CertificateType\t--证书名称 \n"
                      + " left join System_ParamValue i WITH(NOLOCK) on a.CertificateLevel = i.ParamValue and i.ParamTypeID= 10400538\t--证书等级 \n"
                      + " left join system_paramvalue q WITH(NOLOCK) on B.SalaryLevel = q.paramvalue and q.paramtypeid = '27'     --工资级别 \n"
                      + " left join HR_CertificateBorrow cb WITH(NOLOCK) on cb.OwnUserID = A.UserID and cb.CertificateNo = A.CertificateNo and cb.IsGiveBack=0     --证书借用归还表 \n"
                      + " left join system_paramvalue r WITH(NOLOCK) on B.educationType = r.paramvalue and r.paramtypeid = '10400534'     --学习类型 \n"
                      + " left join system_paramvalue s WITH(NOLOCK) on B.polity = s.paramvalue and s.paramtypeid = '16'     --政治面貌 \n"
                      + " left join system_paramvalue t WITH(NOLOCK) on B.eduLevel = t.paramvalue and t.paramtypeid = '5'     --学历 \n"
                      + " outer apply (Select top 1 ContractType,ContractSubjectName From HR_Contract HRC Where HRC.UserID = B.UserID Order By ID Desc) HRCO left join system_paramValue u WITH(NOLOCK) on HRCO.ContractType = u.paramValue and u.paramTypeId=10405011  left join hr_salaryAccountSet v WITH(NOLOCK) on v.id = B.SalaryAccountSet where 1=1 \n";
            // Applies the same rule as QueryForList: the condition must start with "and", and
            // A.isBorrowed is rewritten so that NULL counts as 0.
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + Condition.Replace("A.isBorrowed", "isnull(A.isBorrowed,0)") + " \n";

            }
            sql = sql + "  ORDER BY a.CertificateType,a.CertificateName,a.CertificateLevel,b.UserID ";

            System.Data.DataTable dt = new System.Data.DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }
        public System.Data.DataTable QueryForList(string Condition, int PageSize,int PageIndex)
        {
            // Builds the same columns as the unpaged QueryForList, but as a separate select list
            // so Query_Page can put the FROM, WHERE, ORDER BY and paging together itself. Columns,
            // Tables and OrderfldName must stay consistent with each other. They must also stay in
            // step with the unpaged overload if both feed the same screen.
            string Columns = " A.*,B.UserID AS CertificateUserID, b.UserName, b.CertificateName AS UserNo,b.DepartmentID,b.postTitle,d.DepartmentName,d.AncestorName,e.ParamValueName sexName, \n"
                      + " f.ParamValueName BusinessName ,g.ParamValueName CertificateTypeName,h.ParamValueName CertificateNameName, \n"
                      + " i.ParamValueName CertificateLevelName,j.ParamValueName isDifficultyName, \n"
                      + "  CASE WHEN A.ID IS NULL THEN '' ELSE case when a.isBorrowed=1 then '是' else '否' end END isBorrowedName, \n"
                      +  " CASE WHEN A.ID IS NULL THEN '' ELSE case when Isnull(a.CertiForever,0)=1 then '是' else '否' end END CertiForeverName, \n"
                      + " CASE WHEN A.ID IS NULL THEN '' ELSE case when a.validDate IS null then '永久有效' else \n"
                      + " '从'+ case when a.validDateStart is null then '          ' else \n"
                      + "CONVERT(varchar(100), a.validDateStart,23) end  \n"
                      + " +'至' + case when a.validDate IS null then '' else \n"
                      + "CONVERT(varchar(100), a.validDate,23) end  \n"
                      + "  end END as validDateFromTo,  \n"
                      + "case when a.serviceTimeStart is null and a.serviceTimeend is null then '' else   \n"
                      + "'从'+ case when a.serviceTimeStart is null then '          ' else  \n"
                      + "CONVERT(varchar(100), a.serviceTimeStart,23) end  \n"
                      + " +'至' + case when a.serviceTimeend is null then '          ' else  \n"
                      + " CONVERT(varchar(100), a.serviceTimeend,23) end  \n"
                      + "end as serviceTimeFromTo,   \n"
                      + " --sf1.ID As FileDown ,   \n"
                      + " --sf2.ID As FileByCDown ,   \n"
                      + " cb.ID BorrowID,crc.RecheckDate,crc.RecheckCycle,jf.ParamValueName TrainingTypeName,SP1.ParamValueName eduLevelName,SP2.ParamValueName educationTypeName ";

            // Repeats the unpaged joins, including the latest-recheck NOT EXISTS and the
            // department-right inner join for SystemUsers.UserID. The lookup type ids are quoted
            // here and numeric in the unpaged version; SQL Server converts them implicitly, so
            // both forms match the same rows.
            string Tables = " System_Users B WITH(NOLOCK) \n"
                      + " left join HR_Certificate A WITH(NOLOCK) on a.UserID = b.UserID  \n"
                      + " left join HR_CertificateReCheck crc WITH(NOLOCK) on a.UserID = crc.OwnUserID and a.CertificateNo = crc.CertificateNo \n"
                      + "         and not exists(select 1 from HR_CertificateReCheck bb WITH(NOLOCK) where crc.OwnUserID=bb.OwnUserID and crc.CertificateNo=bb.CertificateNo and bb.ID >crc.ID) \n"
                      + " left join System_Department D WITH(NOLOCK) ON B.DepartmentID = D.DepartmentID \n"
                      + " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID=B.DepartmentID "
                      + " left join System_ParamValue e WITH(NOLOCK) on B.Sex= e.ParamValue and e.ParamTypeID= '6'\t\t\t\t--性别  \n"
                      + " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30'               --岗位名称 \n"
                      + " left join System_ParamValue f WITH(NOLOCK) on B.Business = f.ParamValue and f.ParamTypeID= '10400501'\t--职务 \n"
                      + " left join System_ParamValue g WITH(NOLOCK) on a.CertificateType = g.ParamValue and g.ParamTypeID= '10405010'\t--证书类型 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on a.CertificateName = h.ParamValue and h.ParamTypeID= '10400537' and h.fatherParamTypeID=a.CertificateType\t--证书名称 \n"
                      + " left join System_ParamValue i WITH(NOLOCK) on a.CertificateLevel = i.ParamValue and i.ParamTypeID= '10400538'\t--证书等级 \n"
                      + " left join System_ParamValue j WITH(NOLOCK) on B.isDifficulty = j.ParamValue and j.ParamTypeID= '31'  --员工状态 \n"
                      + " left join system_paramvalue q WITH(NOLOCK) on B.SalaryLevel = q.paramvalue and q.paramtypeid = '27'     --工资级别 \n"
                      + " left join HR_CertificateBorrow cb WITH(NOLOCK) on cb.OwnUserID = A.UserID and cb.CertificateNo = A.CertificateNo and cb.IsGiveBack=0     --证书借用归还表 \n"
                      + " left join System_ParamValue jf WITH(NOLOCK) on crc.TrainingType = jf.ParamValue and jf.ParamTypeID= '10400540' \n"
                      + " left join System_ParamValue SP1 on B.eduLevel = SP1.ParamValue and SP1.ParamTypeID= '5' \n "
                      + " left join System_ParamValue SP2 on B.educationType = SP2.ParamValue and SP2.ParamTypeID= '10400534' \n ";
            // Only the isBorrowed rewrite is applied. A null Condition is passed on unchanged to
            // Query_Page, which decides how the condition is joined to the FROM clause.
            if (Condition != null && !Condition.Equals(""))
            {
                Condition = Condition.Replace("A.isBorrowed", "isnull(A.isBorrowed,0)") + " \n";
            }
            string OrderfldName = " a.CertificateType,a.CertificateName,a.CertificateLevel,b.UserID ";
            int RecordCount = 0;
            DataTable dt = new DataTable();
            // RecordCount is passed by value, so any total that Query_Page computes does not reach
            // this method. Only the page of rows in dt is returned.
            DataSource.Query_Page(Tables,Columns, OrderfldName,Condition, PageSize, PageIndex, RecordCount,out dt);
            return dt;
        }

        public System.Data.DataTable QueryForListDH(string Condition, string ConditiontrainName, int PageSize, int PageIndex)
        {
            // This is the paged counterpart of QueryExcelForDH. It merges HR_Certificate with
            // HR_TrainExperience rows, which have ID 0. It also adds employee-status and
            // latest-recheck columns and computes Age by year difference only.
            string Columns = " A.ID,A.CertificateNo,A.FileID,A.isBorrowed,A.CertiForever,A.validDate,A.validDateStart,A.serviceTimeStart,A.serviceTimeend,A.CertificateType,A.CertificateName,A.CertificateLevel, B.UserID AS CertificateUserID, b.UserName, b.CertificateName AS UserNo,b.DepartmentID,d.DepartmentName,d.AncestorName,e.ParamValueName sexName, \n"
                      + " f.ParamValueName BusinessName ,case when A.ID=0 then A.TrainName else g.ParamValueName end CertificateTypeName,case when A.ID=0 then A.Certificate else h.ParamValueName end CertificateNameName, \n"
                      + " i.ParamValueName CertificateLevelName,j.ParamValueName isDifficultyName, \n"
                      + "  CASE WHEN A.ID IS NULL THEN '' ELSE case when a.isBorrowed=1 then '是' else '否' end END isBorrowedName, \n"
                      + " CASE WHEN A.ID IS NULL THEN '' ELSE case when Isnull(a.CertiForever,0)=1 then '是' else '否' end END CertiForeverName, \n"
                      + " CASE WHEN A.ID IS NULL THEN '' ELSE case when a.validDate IS null then '永久有效' else \n"
                      + " '从'+ case when a.validDateStart is null then '          ' else \n"
                      + "CONVERT(varchar(100), a.validDateStart,23) end  \n"
                      + " +'至' + case when a.validDate IS null then '' else \n"
                      + "CONVERT(varchar(100), a.validDate,23) end  \n"
                      + "  end END as validDateFromTo,  \n"
                      + "case when a.serviceTimeStart is null and a.serviceTimeend is null then '' else   \n"
                      + "'从'+ case when a.serviceTimeStart is null then '          ' else  \n"
                      + "CONVERT(varchar(100), a.serviceTimeStart,23) end  \n"
                      + " +'至' + case when a.serviceTimeend is null then '          ' else  \n"
                      + " CONVERT(varchar(100), a.serviceTimeend,23) end  \n"
                      + "end as serviceTimeFromTo,   \n"
                      + " --sf1.ID As FileDown ,   \n"
                      + " --sf2.ID As FileByCDown ,   \n"
                      + " cb.ID BorrowID,crc.RecheckDate,crc.RecheckCycle,jf.ParamValueName TrainingTypeName, \n"
                      + " Year(Getdate()) - Year(B.Birthday) Age, \n"
                      + " r.ParamValueName educationTypeName, \n"
                      + " s.ParamValueName polityName, \n"
                      + " t.ParamValueName EduLevelName, \n"
                      + " u.ParamValueName ContractTypeName, \n"
                      + " v.accountName SalaryAccountSetName, \n"
                      + " CONVERT(varchar(7), B.Birthday, 120) Birthday, \n"
                      + " B.speciality,B.workDate  \n";

            // ConditiontrainName again goes straight after the HR_TrainExperience FROM inside the
            // derived table A, so it filters only training rows. The contract OUTER APPLY and the
            // salary-account join come last in the table list because Query_Page appends the
            // condition after these tables.
            string Tables = " System_Users B WITH(NOLOCK) \n"
                      + " left join ( Select ID,UserID,CertificateNo,FileID,isBorrowed,CertiForever,validDate,validDateStart,serviceTimeStart,serviceTimeend,CertificateType,CertificateName,CertificateLevel,'' TrainName,'' Certificate From HR_Certificate WITH(NOLOCK)  Union  Select 0 ID,UserID,CertificateNo,FileID,0 isBorrowed,'' CertiForever,'' validDate,'' validDateStart,'' serviceTimeStart,'' serviceTimeend,'' CertificateType,'' CertificateName,'' CertificateLevel, TrainName,Certificate From HR_TrainExperience WITH(NOLOCK) " + ConditiontrainName + ") A on a.UserID = b.UserID  \n"
                      + " left join HR_CertificateReCheck crc WITH(NOLOCK) on a.UserID = crc.OwnUserID and a.CertificateNo = crc.CertificateNo and not exists(select 1 from HR_CertificateReCheck bb WITH(NOLOCK) where crc.OwnUserID=bb.OwnUserID and crc.CertificateNo=bb.CertificateNo and bb.ID >crc.ID) \n"
                      + " left join System_Department D WITH(NOLOCK) ON B.DepartmentID = D.DepartmentID \n"
                      + " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + " And DR.DepartmentID=B.DepartmentID "
                      + " left join System_ParamValue e WITH(NOLOCK) on B.Sex= e.ParamValue and e.ParamTypeID= '6'\t\t\t\t--性别  \n"
                      + " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30'               --岗位名称 \n"
                      + " left join System_ParamValue f WITH(NOLOCK) on B.Business = f.ParamValue and f.ParamTypeID= '10400501'\t--职务 \n"
                      + " left join System_ParamValue g WITH(NOLOCK) on a.CertificateType = g.ParamValue and g.ParamTypeID= '10405010'\t--证书类型 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on a.CertificateName = h.ParamValue and h.ParamTypeID= '10400537' and h.fatherParamTypeID=a.CertificateType\t--证书名称 \n"
                      + " left join System_ParamValue i WITH(NOLOCK) on a.CertificateLevel = i.ParamValue and i.ParamTypeID= '10400538'\t--证书等级 \n"
                      + " left join System_ParamValue j WITH(NOLOCK) on B.isDifficulty = j.ParamValue and j.ParamTypeID= '31'  --员工状态 \n"
                      + " left join system_paramvalue q WITH(NOLOCK) on B.SalaryLevel = q.paramvalue and q.paramtypeid = '27'     --工资级别 \n"
                      + " left join HR_CertificateBorrow cb WITH(NOLOCK) on cb.OwnUserID = A.UserID and cb.CertificateNo = A.CertificateNo and cb.IsGiveBack=0     --证书借用归还表 \n"
                      + " left join System_ParamValue jf WITH(NOLOCK) on crc.TrainingType = jf.ParamValue and jf.ParamTypeID= '10400540' \n"
                      + " left join system_paramvalue r WITH(NOLOCK) on B.educationType = r.paramvalue and r.paramtypeid = '10400534'     --学习类型 \n"
                      + " left join system_paramvalue s WITH(NOLOCK) on B.polity = s.paramvalue and s.paramtypeid = '16'     --政治面貌 \n"
                      + " left join system_paramvalue t WITH(NOLOCK) on B.eduLevel = t.paramvalue and t.paramtypeid = '5'     --学历 \n"
                      + " outer apply (Select top 1 ContractType,ContractSubjectName From HR_Contract HRC WITH(NOLOCK) Where HRC.UserID = B.UserID Order By ID Desc) HRCO left join system_paramValue u WITH(NOLOCK) on HRCO.ContractType = u.paramValue and u.paramTypeId=10405011  left join hr_salaryAccountSet v WITH(NOLOCK) on v.id = B.SalaryAccountSet";
            if (Condition != null && !Condition.Equals(""))
            {
                Condition = Condition.Replace("A.isBorrowed", "isnull(A.isBorrowed,0)") + " \n";
            }
            string OrderfldName = " a.CertificateType,a.CertificateName,a.CertificateLevel,b.UserID ";
            int RecordCount = 0;
            DataTable dt = new DataTable();
            // As in the other paged overload, only the DataTable comes back to the caller; the
            // record count does not.
            DataSource.Query_Page(Tables, Columns, OrderfldName, Condition, PageSize, PageIndex, RecordCount, out dt);
            return dt;
        }


        public System.Data.DataTable QueryForBack(string ID)
        {
            // Loads one borrow record for the return screen. It includes the owner's details and
            // the borrower's name and department through the second System_Users alias BB and
            // department alias DD. Unlike the list queries, a NULL validDateStart falls back to
            // TransferDate, so the range reads 从 transfer date 至 end date. A.ID is exposed as ID2,
            // the certificate's own ID, which Back and Delete(Int64, int, Int64) take as their
            // second ID to reset isBorrowed.
            string sql = "  select cb.*, b.UserName,b.DepartmentID,d.DepartmentName,d.AncestorName,BB.UserName BorrowUserName,bb.DepartmentID BorrowDeptID,dd.DepartmentName BorrowDeptName,dd.AncestorName BorrowDeptFullName, \n"
                      + "  e.ParamValueName sexName, \n"
                      + " f.ParamValueName BusinessName ,g.ParamValueName CertificateTypeName,h.ParamValueName CertificateNameName, \n"
                      + " i.ParamValueName CertificateLevelName,j.ParamValueName isDifficultyName, \n"

                      + " case when a.isBorrowed=1 then '是' else '否' end isBorrowedName, \n"
                      + " case when a.validDate IS null then '永久有效' else \n"
                      + " '从'+ case when a.validDateStart is null then CONVERT(varchar(100), a.TransferDate,23) else \n"
                      + "CONVERT(varchar(100), a.validDateStart,23) end  \n"
                      + " +'至' + case when a.validDate IS null then '' else \n"
                      + "CONVERT(varchar(100), a.validDate,23) end  \n"
                      + "  end as validDateFromTo,  \n"
                      + "case when a.serviceTimeStart is null and a.serviceTimeend is null then '' else   \n"
                      + "'从'+ case when a.serviceTimeStart is null then '          ' else  \n"
                      + "CONVERT(varchar(100), a.serviceTimeStart,23) end  \n"
                      + " +'至' + case when a.serviceTimeend is null then '          ' else  \n"
                      + " CONVERT(varchar(100), a.serviceTimeend,23) end  \n"
                      + "end as serviceTimeFromTo,A.ID ID2   \n"

                      + " from HR_CertificateBorrow cb WITH(NOLOCK) \n"
                      + " left join HR_Certificate A WITH(NOLOCK) on cb.OwnUserID = A.UserID and cb.CertificateNo = A.CertificateNo      --资格证书表 \n"
                      + " left join System_Users B WITH(NOLOCK) on a.UserID = b.UserID \n"
                      + " left join System_Department D WITH(NOLOCK) ON B.DepartmentID = D.DepartmentID \n"
                      + " left join System_ParamValue e WITH(NOLOCK) on B.Sex= e.ParamValue and e.ParamTypeID= 6\t\t\t\t\t--性别  \n"
                      + " Left join System_ParamValue P WITH(NOLOCK) on B.Post = P.ParamValue and P.ParamTypeId='30'               --岗位名称 \n"
                      + " left join System_ParamValue f WITH(NOLOCK) on B.Business = f.ParamValue and f.ParamTypeID= 10400501\t--职务 \n"
                      + " left join System_ParamValue g WITH(NOLOCK) on a.CertificateType = g.ParamValue and g.ParamTypeID= 10405010\t--证书类型 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on a.CertificateName = h.ParamValue and h.ParamTypeID= 10400537 and h.fatherParamTypeID=a.CertificateType\t--证书名称 \n"
                      + " left join System_ParamValue i WITH(NOLOCK) on a.CertificateLevel = i.ParamValue and i.ParamTypeID= 10400538 \t--证书等级 \n"
                      + " left join System_ParamValue j WITH(NOLOCK) on B.isDifficulty = j.ParamValue and j.ParamTypeID= 31  --员工状态 \n"
                      + " left join system_paramvalue q WITH(NOLOCK) on B.SalaryLevel = q.paramvalue and q.paramtypeid = '27'     --工资级别 \n"
                      + " left join System_Users BB WITH(NOLOCK) on cb.BorrowUserID = BB.UserID \n"
                      + " left join System_Department DD WITH(NOLOCK) ON BB.DepartmentID = DD.DepartmentID \n"
                      + " where 1=1 \n";

            ParameterList para = null;
            // ID is the HR_CertificateBorrow ID. When it is empty, no filter is added and every
            // borrow record is returned.
            if (ID != null && !ID.Equals(""))
            {
                sql = sql + " and cb.ID =@ID \n";
                para = new ParameterList();
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            }

            System.Data.DataTable dt = new System.Data.DataTable();

            DataSource.Query(sql, para, dt);
            return dt;
        }



        public System.Data.DataTable QueryHistory(string ID)
        {
            // Lists the borrow records of one certificate together with the borrower's name and
            // the department given by BorrowDeptNo.
            string sql = "  select A.*,case when A.IsGiveBack=1 then '是' else '否' end IsGiveBackName, B.UserName,D.DepartmentName,D.AncestorName \n"

                      + "  from HR_CertificateBorrow A WITH(NOLOCK) \n"
                      + " left join HR_Certificate C WITH(NOLOCK) on A.OwnUserID = C.UserID and A.CertificateNo = C.CertificateNo      --资格证书表 \n"
                      + " left join System_Users B WITH(NOLOCK) on a.BorrowUserID = b.UserID \n"
                      + " left join System_Department D WITH(NOLOCK) ON A.BorrowDeptNo = D.DepartmentID \n"
                      + " where 1=1 \n";

            ParameterList para = null;
            // ID here is the HR_Certificate ID (C.ID), not a borrow ID. The certificate is matched
            // through owner and certificate number, so a borrow whose owner and number match no
            // certificate never passes this filter.
            if (ID != null && !ID.Equals(""))
            {
                sql = sql + " and C.ID =@ID \n";
                para = new ParameterList();
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            }
            sql = sql + " order by A.ID ";

            System.Data.DataTable dt = new System.Data.DataTable();

            DataSource.Query(sql, para, dt);
            return dt;
        }

        public System.Data.DataTable QueryForRecheck(string ID)
        {
            // Reads recheck records with the certificate's display name. The name lookup goes
            // through HR_Certificate, because the recheck row holds only the owner and the
            // certificate number.
            string sql = "  select A.*,h.ParamValueName CertificateNameName,B.UserName \n"

                      + "  from HR_CertificateReCheck A WITH(NOLOCK) \n"
                      + " left join HR_Certificate C WITH(NOLOCK) on A.OwnUserID = C.UserID and A.CertificateNo = C.CertificateNo      --资格证书表 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on C.CertificateName = h.ParamValue and h.ParamTypeID= '10400537' and h.fatherParamTypeID=C.CertificateType\t--证书名称 \n"
                      + " left join System_Users B WITH(NOLOCK) on a.OwnUserID = b.UserID \n"
                      + " where 1=1 \n";

            ParameterList para = null;
            // In this overload ID filters on the recheck row's own ID (A.ID). QueryRecheckHistory
            // instead filters on the certificate ID.
            if (ID != null && !ID.Equals(""))
            {
                sql = sql + " and A.ID =@ID \n";
                para = new ParameterList();
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            }
            sql = sql + " order by A.ID ";

            System.Data.DataTable dt = new System.Data.DataTable();

            DataSource.Query(sql, para, dt);
            return dt;
        }

        public System.Data.DataTable QueryForRecheck(string UserID, string CertificateNo)
        {
            // This overload filters by owner and certificate number. Each filter is independent,
            // so passing only CertificateNo returns matching numbers for every owner.
            string sql = "  select A.*,h.ParamValueName CertificateNameName,B.UserName \n"

                      + "  from HR_CertificateReCheck A WITH(NOLOCK) \n"
                      + " left join HR_Certificate C WITH(NOLOCK) on A.OwnUserID = C.UserID and A.CertificateNo = C.CertificateNo      --资格证书表 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on C.CertificateName = h.ParamValue and h.ParamTypeID= '10400537' and h.fatherParamTypeID=C.CertificateType\t--证书名称 \n"
                      + " left join System_Users B WITH(NOLOCK) on a.OwnUserID = b.UserID \n"
                      + " where 1=1 \n";

            ParameterList para = null;
            if (UserID != null && !UserID.Equals(""))
            {
                sql = sql + " and A.OwnUserID =@OwnUserID \n";
                para = new ParameterList();
                para.addParameter("@OwnUserID", System.Data.SqlDbType.BigInt, 0, UserID);
            }
            if (CertificateNo != null && !CertificateNo.Equals(""))
            {
                sql = sql + " and A.CertificateNo =@CertificateNo \n";
                // para may still be null when no UserID was given, so it is created lazily here
                // and both parameters share one list.
                if (para == null) para = new ParameterList();
                para.addParameter("@CertificateNo", System.Data.SqlDbType.NVarChar, 100, CertificateNo);
            }
            sql = sql + " order by A.ID ";

            System.Data.DataTable dt = new System.Data.DataTable();

            DataSource.Query(sql, para, dt);
            return dt;
        }

        public ReturnCode Borrow(Hashtable ht, string ID)
        {
            // Records a new borrow and marks the certificate as lent, both in one batch between
            // Begin Transaction and Commit Transaction.
            ReturnCode rc = new ReturnCode();
            StringBuilder UpdateSql = new StringBuilder();
            StringBuilder InsertValues = new StringBuilder();

            String InsertSql = "Begin Transaction \n"
            + "Insert Into HR_CertificateBorrow \n"
            + "(";
            // Column names and values are appended in the same loop, so they stay paired whatever
            // order the Hashtable yields. For example, {BorrowUserID:"5", Remark:""} produces a
            // column list of [BorrowUserID],[Remark] with values '5',NULL, in either order. An
            // empty-string value becomes NULL, while a value of only spaces is inserted as is
            // because the value is not trimmed here.
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                UpdateSql.Append("[" + PublicFuction.CStrToSqlStr(myEnumerator.Key.ToString()) + "],");
                if (!myEnumerator.Value.ToString().Equals(""))
                {
                    InsertValues.Append("'" + PublicFuction.CStrToSqlStr(myEnumerator.Value.ToString()) + "',");
                }
                else InsertValues.Append("NULL,");
            }
            // Substring drops the trailing comma left by each loop. If ht is empty, no INSERT is
            // emitted at all and the batch only updates the certificate.
            if (!UpdateSql.ToString().Equals(""))
            {

                InsertSql = InsertSql + UpdateSql.ToString().Substring(0, UpdateSql.ToString().Length - 1)
                + "\n)Values(\n"
                + InsertValues.ToString().Substring(0, InsertValues.ToString().Length - 1) + ")\n";

            }

            // @ID is the HR_Certificate ID, not the borrow ID, and setting isBorrowed=1 is what
            // the list queries show as 是.
            InsertSql = InsertSql + " update HR_Certificate set isBorrowed=1 where ID=@ID \n";

            InsertSql += "Commit Transaction";
            ParameterList para = new ParameterList();
            para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            rc = DataSource.Execute(InsertSql, para);
            return rc;
        }


        public ReturnCode BorrowEdit(Hashtable ht, string ID)
        {
            // Updates one borrow record from the Hashtable. Values that are blank after Trim
            // become Null. Other values are quoted, with single quotes doubled. Keys go inside
            // brackets as given.
            StringBuilder UpdateSql = new StringBuilder();
            string strSql = "Begin Transaction \n"
            + "Update HR_CertificateBorrow Set ";
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                UpdateSql.Append("\n [" + myEnumerator.Key.ToString() + "]=");

                if (!myEnumerator.Value.ToString().Trim().Equals(""))
                {
                    UpdateSql.Append("'" + myEnumerator.Value.ToString().Replace("'", "''") + "',");
                }
                else

                    UpdateSql.Append("Null,");
            }

            ParameterList para = null;
            // The WHERE clause and @ID are added only when ht has at least one entry. Substring
            // removes the last comma before the WHERE.
            if (!UpdateSql.ToString().Equals(""))
            {
                strSql = strSql + UpdateSql.ToString().Substring(0, UpdateSql.ToString().Length - 1) +
                " \n Where ID=@ID \n";
                para = new ParameterList();
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);

            }

            strSql += "Commit Transaction";

            ReturnCode rc = DataSource.Execute(strSql, para);
            return rc;
        }


        public ReturnCode Back(Hashtable ht, string ID, string ID2)
        {
            // Closes a borrow: it updates the borrow record from ht and resets the certificate's
            // isBorrowed to 0 in the same batch. ID is the borrow ID and ID2 is the certificate
            // ID, for example the ID2 column from QueryForBack.
            StringBuilder UpdateSql = new StringBuilder();
            string strSql = "Begin Transaction \n"
            + "Update HR_CertificateBorrow Set ";
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                UpdateSql.Append("\n [" + myEnumerator.Key.ToString() + "]=");

                if (!myEnumerator.Value.ToString().Trim().Equals(""))
                {
                    UpdateSql.Append("'" + myEnumerator.Value.ToString().Replace("'", "''") + "',");
                }
                else

                    UpdateSql.Append("Null,");
            }

            // para is created up front here, unlike BorrowEdit, because @ID2 is always bound for
            // the isBorrowed reset, even when ht adds no columns.
            ParameterList para = new ParameterList();
            if (!UpdateSql.ToString().Equals(""))
            {
                strSql = strSql + UpdateSql.ToString().Substring(0, UpdateSql.ToString().Length - 1) +
                " \n Where ID=@ID \n";
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);

            }

            strSql = strSql + " update HR_Certificate set isBorrowed=0 where ID=@ID2 \n";
            para.addParameter("@ID2", System.Data.SqlDbType.BigInt, 0, ID2);

            strSql += "Commit Transaction";

            ReturnCode rc = DataSource.Execute(strSql, para);
            return rc;
        }


        public ReturnCode Delete(Int64 ID, int IsGiveBack,Int64 ID2)
        {
            StringBuilder SaveSql = new StringBuilder();
            // Both IDs are Int64, so concatenating them produces digits only. The borrow row is
            // removed and the certificate is marked not borrowed in one batch.
            string InsertSql = "Begin Transaction \n"
                 + "delete from HR_CertificateBorrow where id = "+ID;

            ReturnCode rc;
            InsertSql = InsertSql + " update HR_Certificate set isBorrowed=0 where ID=" + ID2 + " \n";

            InsertSql += "Commit Transaction";

            rc = DataSource.Execute(InsertSql, null);

            return rc;
        }

        public ReturnCode RecheckAdd(Hashtable ht)
        {
            // Inserts a recheck record from the Hashtable, using the same key/value pairing and
            // empty-to-NULL rule as Borrow. It runs with no parameters because every value is
            // inlined.
            ReturnCode rc = new ReturnCode();
            StringBuilder UpdateSql = new StringBuilder();
            StringBuilder InsertValues = new StringBuilder();

            String InsertSql = "Begin Transaction \n"
            + "Insert Into HR_CertificateReCheck \n"
            + "(";
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                UpdateSql.Append("[" + PublicFuction.CStrToSqlStr(myEnumerator.Key.ToString()) + "],");
                if (!myEnumerator.Value.ToString().Equals(""))
                {
                    InsertValues.Append("'" + PublicFuction.CStrToSqlStr(myEnumerator.Value.ToString()) + "',");
                }
                else InsertValues.Append("NULL,");
            }
            if (!UpdateSql.ToString().Equals(""))
            {
                // CreateDate is added only when there is at least one other column, and it is set
                // from the server clock through GETDATE().
                UpdateSql.Append("[CreateDate],");
                InsertValues.Append("GETDATE(),");
                
                InsertSql = InsertSql + UpdateSql.ToString().Substring(0, UpdateSql.ToString().Length - 1)
                + "\n)Values(\n"
                + InsertValues.ToString().Substring(0, InsertValues.ToString().Length - 1) + ")\n";

            }

            InsertSql += "Commit Transaction";
            rc = DataSource.Execute(InsertSql, null);
            return rc;
        }


        public ReturnCode RecheckUpdate(Hashtable ht, string ID)
        {
            // Updates one recheck record from ht using the BorrowEdit rules: trimmed-blank values
            // become Null and single quotes are doubled.
            StringBuilder UpdateSql = new StringBuilder();
            string strSql = "Begin Transaction \n"
            + "Update HR_CertificateReCheck Set ";
            IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                UpdateSql.Append("\n [" + myEnumerator.Key.ToString() + "]=");

                if (!myEnumerator.Value.ToString().Trim().Equals(""))
                {
                    UpdateSql.Append("'" + myEnumerator.Value.ToString().Replace("'", "''") + "',");
                }
                else

                    UpdateSql.Append("Null,");
            }

            ParameterList para = null;
            if (!UpdateSql.ToString().Equals(""))
            {
                // UpdateDate is appended before the trailing comma is cut, so the comma that
                // Substring removes is the one after GETDATE().
                UpdateSql.Append("UpdateDate=GETDATE(),");
                strSql = strSql + UpdateSql.ToString().Substring(0, UpdateSql.ToString().Length - 1) +
                " \n Where ID=@ID \n";
                para = new ParameterList();
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);

            }

            strSql += "Commit Transaction";

            ReturnCode rc = DataSource.Execute(strSql, para);
            return rc;
        }
        public ReturnCode RecheckDelete(Int64 ID)
        {
            StringBuilder SaveSql = new StringBuilder();
            // Deletes a recheck record by its numeric ID, which is inlined as digits since it is
            // Int64.
            string InsertSql = "Begin Transaction \n"
                 + "delete from HR_CertificateReCheck where id = " + ID;

            InsertSql += "Commit Transaction";
            ReturnCode rc = DataSource.Execute(InsertSql, null);

            return rc;
        }
        public System.Data.DataTable QueryRecheckHistory(string ID)
        {
            // Lists all rechecks of one certificate, with the certificate name and the
            // training-type name. When ID is given it matches the HR_Certificate ID through C.ID,
            // as QueryHistory does.
            string sql = "  select A.*,h.ParamValueName CertificateNameName,B.UserName,j.ParamValueName TrainingTypeName \n"

                      + "  from HR_CertificateReCheck A WITH(NOLOCK) \n"
                      + " left join HR_Certificate C WITH(NOLOCK) on A.OwnUserID = C.UserID and A.CertificateNo = C.CertificateNo      --资格证书表 \n"
                      + " left join System_ParamValue h WITH(NOLOCK) on C.CertificateName = h.ParamValue and h.ParamTypeID= '10400537' and h.fatherParamTypeID=C.CertificateType\t--证书名称 \n"
                      + " left join System_ParamValue j WITH(NOLOCK) on A.TrainingType = j.ParamValue and j.ParamTypeID= '10400540' \n"
                      + " left join System_Users B WITH(NOLOCK) on a.OwnUserID = b.UserID \n"
                      + " where 1=1 \n";

            ParameterList para = null;
            if (ID != null && !ID.Equals(""))
            {
                sql = sql + " and C.ID =@ID \n";
                para = new ParameterList();
                para.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            }
            sql = sql + " order by A.ID ";

            System.Data.DataTable dt = new System.Data.DataTable();

            DataSource.Query(sql, para, dt);
            return dt;
        }
        public System.Data.DataTable Query(string Condition)
        {
            // Uses the same select and joins as findByUserID but ends with "Where 1=1", so the
            // caller's condition is appended directly.
            string Sql = " SELECT A.*,B.ParamValueName CertificateTypeName,C.ParamValueName CertificateNameName,D.ParamValueName CertificateLevelName,E.UserName As RegisterPersonName FROM HR_Certificate A WITH(NOLOCK)  left join System_ParamValue B WITH(NOLOCK) on A.CertificateType = B.ParamValue and B.ParamTypeId='10405010' \n" +
                "left join System_ParamValue C WITH(NOLOCK) on A.CertificateName = C.ParamValue and C.ParamTypeId='10400537' and C.fatherParamTypeID=A.CertificateType \n"
           + " left join System_ParamValue D WITH(NOLOCK) on A.CertificateLevel = D.ParamValue and D.ParamTypeId='10400538' \n"
           + " LEFT JOIN System_Users E WITH(NOLOCK) ON A.RegisterPerson = E.UserID \n Where 1=1";

            // Condition is concatenated with no separator, so it must begin with a space and
            // "and", for example " and A.UserID=5". A null Condition also appends nothing, since
            // adding null to a string leaves it unchanged.
            if (Condition != "")
            {
                Sql += Condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }

        public ReturnCode Save(string SaveString)
        {
            // Inserts or updates one certificate from a packed string, reporting failure through
            // ReturnCode instead of throwing.
            ReturnCode rc = new ReturnCode();
            StringBuilder SaveSql = new StringBuilder();
            try
            {
                // Only the text before the first 'ζ' is turned into a Hashtable. Any later
                // segments are not read here.
                string[] saveAgrs = SaveString.Split('ζ');
                Hashtable ht = PublicFunction.Str2HashTable(saveAgrs[0]);
                // The presence of an ID key chooses between update and insert. The ID is taken out
                // of ht so it is not written as a column, and it is passed separately as the row
                // key.
                if (ht["ID"] != null)
                {
                    long ID = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    // Hashtable.Add throws ArgumentException if the parsed string already held
                    // RegisterPerson or RegisterDateTime. The catch below then turns that into
                    // code -100.
                    ht.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    ht.Add("RegisterDateTime", System.DateTime.Now.ToString());

                    SaveSql.Append(PublicFunction.GetUpdateSql(ht, "HR_Certificate", ID));
                }
                else
                {
                    ht.Add("RegisterPerson", SystemUsers.UserID.ToString());
                    ht.Add("RegisterDateTime", System.DateTime.Now.ToString());
                    SaveSql.Append(PublicFunction.GetInsertSql(ht, "HR_Certificate"));
                }

                // If the builders return empty text, nothing is executed and rc keeps the values
                // of a fresh ReturnCode.
                if (SaveSql.Length > 0)
                    rc = DataSource.Execute(SaveSql.ToString(), null);
            }
            catch (Exception e)
            {
                // Any exception, whether from parsing, ID conversion, SQL building or execution,
                // is reported as code -100 with the exception's message.
                rc.Code = -100;
                rc.Summary = e.Message;
            }
            return rc;
        }

        public ReturnCode Delete(string ID)
        {
            // Deletes one or more certificates from a comma-separated ID list in a single
            // statement.
            ReturnCode rc = new ReturnCode();
            StringBuilder DeleteSql = new StringBuilder();
            // Each piece goes through Convert.ToInt64 and back to text, so "3, 7" becomes
            // "in(3,7)". An empty or non-numeric piece throws FormatException; this method does
            // not catch it.
            DeleteSql.Append("Delete From HR_Certificate Where ID in(" + string.Join(",", Array.ConvertAll(ID.Split(','), s => Convert.ToString(Convert.ToInt64(s)))) + ")");
            rc = DataSource.Execute(DeleteSql.ToString(), null);
            return rc;

        }

        /// <summary>
        /// 增加(以前)
        /// </summary>
        /// <param name="userID">用户编号</param>
        /// <param name="transferDate">入职日期</param>
        /// <param name="certificateName">证书名称</param>
        /// <param name="certificateNo">证书编号</param>
        /// <param name="byDep">颁证部门</param>
        /// <param name="registerPerson">登记人</param>
        /// <returns>-1表示异常,></returns>
        public int add(string userID, string transferDate, string validDate, string certificateName, string certificateNo, string byDep, string remark, string registerPerson)
        {
            // Fills the base class's Parameters and inserts through submit with IUD logging. A
            // null argument is simply not added, so that column is left out of the insert.
            Parameters.addParameter("@userID", userID);
            if (transferDate != null) Parameters.addParameter("@transferDate", transferDate);
            if (transferDate != null) Parameters.addParameter("@transferDate", transferDate);
            // validDate is skipped when it is empty as well as when it is null, so an empty form
            // field leaves the column unset instead of sending an empty string.
            if(validDate!=null&&validDate!="") Parameters.addParameter("@validDate", validDate);
            if (certificateName != null) Parameters.addParameter("@certificateName", certificateName);
            if (certificateNo != null) Parameters.addParameter("@certificateNo", certificateNo);
            if (byDep != null) Parameters.addParameter("@byDep", byDep);
            if (remark != null) Parameters.addParameter("@remark", remark);
            Parameters.addParameter("@registerPerson", registerPerson);
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(System.DateTime.Now));
            return submit(BusinessBase.OperatorType.INSERT, LoggerType.IUD);
        }

        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="userID">用户编号</param>
        /// <param name="transferDate">入职日期</param>
        /// <param name="certificateName">证书名称</param>
        /// <param name="certificateNo">证书编号</param>
        /// <param name="byDep">颁证部门</param>
        /// <param name="registerPerson">登记人</param>
        /// <returns>-1表示异常,></returns>
        public int add(string userID, string certificateLevel, string transferDate, string validDateStart, string validDate, string certificateName, string certificateNo, string byDep, string certificateType, string remark, string reimburseAmount, string TrainingRule, string serviceTimeStart, string serviceTimeEnd, string registerPerson, String FileID, String FileName, String FileIDByContract, String FileNameByContract, string deductionAmount)
        {
            // The same pattern applies to the fuller insert. Date, amount and file fields are
            // skipped when null or empty, while text fields such as certificateName, byDep and
            // remark are skipped only when null, so an empty string is still stored for them.
            Parameters.addParameter("@userID", userID);
            if (certificateLevel != null) Parameters.addParameter("@certificateLevel", certificateLevel);
            if (transferDate != null && transferDate!="") Parameters.addParameter("@transferDate", transferDate);
            if (validDateStart != null && validDateStart != "") Parameters.addParameter("@validDateStart", validDateStart);
            if (validDate != null && validDate != "") Parameters.addParameter("@validDate", validDate);
            if (certificateName != null) Parameters.addParameter("@certificateName", certificateName);
            if (certificateNo != null) Parameters.addParameter("@certificateNo", certificateNo);
            if (byDep != null) Parameters.addParameter("@byDep", byDep);
            if (certificateType != null) Parameters.addParameter("@certificateType", certificateType);
            if (remark != null) Parameters.addParameter("@remark", remark);
            if (reimburseAmount != null && reimburseAmount != "") Parameters.addParameter("@reimburseAmount", reimburseAmount);
            if (TrainingRule != null) Parameters.addParameter("@TrainingRule", TrainingRule);
            if (serviceTimeStart != null && serviceTimeStart != "") Parameters.addParameter("@serviceTimeStart", serviceTimeStart);
            if (serviceTimeEnd != null && serviceTimeEnd != "") Parameters.addParameter("@serviceTimeEnd", serviceTimeEnd);
            if (deductionAmount != null && deductionAmount != "") Parameters.addParameter("@deductionAmount", deductionAmount);
            if (FileID != null && !FileID.Equals(String.Empty)) Parameters.addParameter("@FileID", FileID);
            if (FileName != null && !FileName.Equals(String.Empty)) Parameters.addParameter("@FileName", FileName);
            if(FileIDByContract!=null && !FileIDByContract.Equals(String.Empty)) Parameters.addParameter("@FileIDByContract", FileIDByContract);
            if (FileNameByContract != null && !FileNameByContract.Equals(String.Empty)) Parameters.addParameter("@FileNameByContract", FileNameByContract);

            Parameters.addParameter("@registerPerson", registerPerson);
            // registerDateTime is taken from the application server's clock and converted by
            // PublicFuction.CDateToStr, not from the database clock.
            Parameters.addParameter("@registerDateTime", PublicFuction.CDateToStr(System.DateTime.Now));
            return submit(BusinessBase.OperatorType.INSERT, LoggerType.IUD);
        }

        /// <summary>
        /// 删除(以前)
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns>小于0表示失败，大于0表示成功</returns>
        public int delete(long Id)
        {
            // Adds "ID=<id>" as an AND condition and lets the base class run the delete. Id is a
            // long, so the condition contains digits only.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            return submit(BusinessBase.OperatorType.DELETE);
        }

        public int update(string transferDate, string validDate, string certificateName, string certificateNo, string byDep, string remark, string Id)
        {
            // Only non-null arguments become SET values, so passing null leaves that column
            // unchanged. Passing an empty string is still sent as a value.
            if (transferDate != null) Parameters.addParameter("@transferDate", transferDate);
            if (validDate != null) Parameters.addParameter("@validDate", validDate);
            if (certificateName != null) Parameters.addParameter("@certificateName", certificateName);
            if (certificateNo != null) Parameters.addParameter("@certificateNo", certificateNo);
            if (byDep != null) Parameters.addParameter("@byDep", byDep);
            if (remark != null) Parameters.addParameter("@remark", remark);
            // Id is converted through Convert.ToInt64, so a non-numeric Id throws FormatException
            // before submit runs.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return submit(OperatorType.UPDATE, BusinessBase.LoggerType.IUD);
        }

    }
}
