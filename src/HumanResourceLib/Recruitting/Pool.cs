/*
 * Builds and runs SQL over WEB_JobSeeker and its lookup tables, returning DataTables for listing,
 * paging and auditing job seekers. It also passes lock, blacklist, resume, job-seek and
 * direct-join requests to stored procedures. Several list queries first check
 * System_RoleRight/System_RoleUser for a menu right held by SystemUsers.UserID; without that
 * right, IDCard and Mobile come back masked. A system parameter read through SystemParamValue
 * decides whether recruitment status comes from WEB_JobSeeker.ReportStatus itself or from the
 * newest HR_Recruitting_Entrant row per IDCard. Caller Condition text is appended verbatim after a
 * WHERE predicate, so it must begin with a connective such as " and " and use the aliases of the
 * query it lands in.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Recruitting
{
   /// <summary>
   /// Declares no fields of its own. Each method creates its own ParameterList and DataTable and
   /// reads SystemUsers.UserID when it runs, so calls can be made in any order and share no
   /// per-instance state here.
   /// </summary>
   public  class Pool:BusinessBase
   {
       /// <summary>
       /// Hands the name WEB_JobSeeker to the BusinessBase constructor; every query below still
       /// names that table explicitly in its SQL text.
       /// </summary>
       public Pool() : base("WEB_JobSeeker") { }

       /// <summary>
       /// 查询人员库
       /// </summary>
       /// <param name="Condition">查询条件</param>
       /// <returns></returns>
       public DataTable Query(string Condition)
       {
           // Permission probe: any row joining a role that has menu '1040102010' to
           // SystemUsers.UserID counts as having the right. Only the row count is used, not the
           // columns, and the user id is embedded as its numeric text.
           string Query = "select * from System_RoleRight sr with(nolock) \r\n                              inner join System_RoleUser su with(nolock) on sr.RoleID=su.RoleID  \r\n                              where sr.MenuID='1040102010' and su.UserID=" + SystemUsers.UserID;
           DataTable Roledt = new DataTable();
           DataSource.Query(Query, null, Roledt);
           DataTable dt = new DataTable();
           // With the right, the query returns full IDCard and Mobile plus SyncDate and
           // SyncResult. Without it, the masked branch below drops both Sync columns, so callers
           // must not assume the same column set in both cases.
           if (Roledt.Rows.Count > 0)
           {
               Query = "";
               // A parameter value of exactly "1" reads status from A.ReportStatus with no entrant
               // join. Any other returned value switches to the HR_Recruitting_Entrant subquery R.
               // The string comparison is case-sensitive and exact.
               if (new SystemParamValue().getParamValue("1040051368", "1").Equals("1"))
               {
                   // Every lookup is a LEFT JOIN, so a seeker with a missing department, station,
                   // education, ID type or sex code still appears, with NULL names. SexName falls
                   // back to a fixed literal when the sex code has no match. Age is a DateDiff in
                   // years, which counts calendar-year boundaries: someone born on the last day of
                   // one year shows 1 on the next day. A NULL CheckStatus is treated as 1, so rows
                   // that were never audited are listed.
                   Query = @"SELECT A.Id,A.Name,A.IDCard,A.Mobile,A.School,A.speciality,A.CreateTime,
                        A.ReportStatus,A.IsLocked, A.LockUpdateUserID,A.TaskID,A.IsBlacklist,A.IsLocked,
                        isnull(P.paramValueName,'男') As SexName,
                        DateDiff(Year,A.Birthday,GetDate()) Age,
                        C.AncestorName,C.departmentName,D.paramvalueName as StationName,
                        E.paramValueName as eduLevelName, 
                        U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,
                        ISNULL(A.ReportStatus,-1) AS RecruittingStatus,A.SyncDate,A.SyncResult
                        From WEB_JobSeeker A WITH(NOLOCK) 
                        left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                        left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID 
                        left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' 
                        left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' 
                        left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                        left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'
                        Where isnull(A.CheckStatus,1)=1 ";
                   // Condition is spliced in before the ORDER BY. For example, " and A.Name like
                   // '%x%'" gives "...CheckStatus,1)=1 and A.Name like '%x%' Order By A.ID Desc".
                   // In this branch R is not joined, so a Condition that names R fails.
                   if (!string.IsNullOrEmpty(Condition))
                   {
                       Query += Condition;
                   }
                   Query += " Order By A.ID Desc ";
               }
               else
               {
                   // R keeps only the entrant row with the highest ID for each IDCard, then
                   // matches it to the seeker by JobSeekerID. Example: if IDCard X has entrant
                   // rows 7 and 12, only row 12 survives. If row 12 carries a different
                   // JobSeekerID, this seeker gets no match. When R has no match,
                   // RecruittingStatus is -1.
                   Query = @"SELECT A.Id,A.Name,A.IDCard,A.Mobile,A.School,A.speciality,A.CreateTime,
                        A.ReportStatus,A.IsLocked, A.LockUpdateUserID,A.TaskID,A.IsBlacklist,A.IsLocked,
                        isnull(P.paramValueName,'男') As SexName,
                        DateDiff(Year,A.Birthday,GetDate()) Age,
                        C.AncestorName,C.departmentName,D.paramvalueName as StationName,
                        E.paramValueName as eduLevelName, 
                        U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,
                        ISNULL(R.ReportStatus,-1) AS RecruittingStatus,A.SyncDate,A.SyncResult
                        From WEB_JobSeeker A WITH(NOLOCK) 
                        left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                        left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID 
                        left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' 
                        left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' 
                        left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                        Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)
                          INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID 
                        left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'
                        Where isnull(A.CheckStatus,1)=1 ";
                   if (!string.IsNullOrEmpty(Condition))
                   {
                       Query += Condition;
                   }
                   Query += " Order By A.ID Desc ";
               }
               // The row set is newest first (A.ID descending) and unpaged, so every matching
               // seeker is loaded into memory.
               dt = new DataTable();
               DataSource.Query(Query, null, dt);
               return dt;
           }
           else
           {
               // Masked branch for users without the menu right. Its column layout, joins and
               // Condition handling otherwise mirror the branch above.
               Query = "";
               if (new SystemParamValue().getParamValue("1040051368", "1").Equals("1"))
               {
                   // IDCard keeps its first and last 4 characters around six asterisks, and Mobile
                   // keeps its first and last 3 around three. An 18-character ID returns 14
                   // characters, and an 11-digit mobile returns 9. A NULL IDCard or Mobile
                   // concatenates to NULL under SQL Server's default null concatenation.
                   Query = @"SELECT A.Id,A.Name,
                         LEFT(A.IDCard,4) + '******' + RIGHT(A.IDCard,4) AS IDCard,
                         LEFT(A.Mobile,3) + '***' + RIGHT(A.Mobile,3) AS Mobile,A.School,A.speciality,A.CreateTime,
                        A.ReportStatus,A.IsLocked, A.LockUpdateUserID,A.TaskID,A.IsBlacklist,A.IsLocked,
                        isnull(P.paramValueName,'男') As SexName,
                        DateDiff(Year,A.Birthday,GetDate()) Age,
                        C.AncestorName,C.departmentName,D.paramvalueName as StationName,
                        E.paramValueName as eduLevelName, 
                        U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,
                        ISNULL(A.ReportStatus,-1) AS RecruittingStatus
                        From WEB_JobSeeker A WITH(NOLOCK) 
                        left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                        left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID 
                        left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' 
                        left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' 
                        left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                        left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'
                        Where isnull(A.CheckStatus,1)=1 ";
                   if (!string.IsNullOrEmpty(Condition))
                   {
                       Query += Condition;
                   }
                   Query += " Order By A.ID Desc ";
               }
               else
               {
                   // Same masked columns, with status taken from the latest-entrant subquery R as
                   // described for the unmasked variant.
                   Query = @"SELECT A.Id,A.Name,
                         LEFT(A.IDCard,4) + '******' + RIGHT(A.IDCard,4) AS IDCard,
                         LEFT(A.Mobile,3) + '***' + RIGHT(A.Mobile,3) AS Mobile,A.School,A.speciality,A.CreateTime,
                         A.ReportStatus,A.IsLocked, A.LockUpdateUserID,A.TaskID,A.IsBlacklist,A.IsLocked,
                        isnull(P.paramValueName,'男') As SexName,
                        DateDiff(Year,A.Birthday,GetDate()) Age,
                        C.AncestorName,C.departmentName,D.paramvalueName as StationName,
                        E.paramValueName as eduLevelName, 
                        U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,
                        ISNULL(R.ReportStatus,-1) AS RecruittingStatus
                        From WEB_JobSeeker A WITH(NOLOCK) 
                        left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                        left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID 
                        left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' 
                        left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' 
                        left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                        Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)
                          INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID
                        left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'
                        Where isnull(A.CheckStatus,1)=1 ";
                   if (!string.IsNullOrEmpty(Condition))
                   {
                       Query += Condition;
                   }
                   Query += " Order By A.ID Desc ";
               }

               dt = new DataTable();
               DataSource.Query(Query, null, dt);
               return dt;
           }
        
       }

       /// <summary>
       /// Resume list for auditing. The permission probe uses menu '1040101810', and unlike
       /// Query(string) there is no CheckStatus filter by default (Where 1=1), so pending and
       /// audited rows both appear unless state narrows them. There is no parameter-driven branch
       /// here.
       /// </summary>
       public DataTable QueryResume(string Condition,string state)
       {
           string Query = "select * from System_RoleRight sr with(nolock) \r\n                              inner join System_RoleUser su with(nolock) on sr.RoleID=su.RoleID  \r\n                              where sr.MenuID='1040101810' and su.UserID=" + SystemUsers.UserID;
           DataTable Roledt = new DataTable();
           DataSource.Query(Query, null, Roledt);
           DataTable dt = new DataTable();
           // Stays empty unless state is supplied; DataSource.Query then receives an empty list
           // rather than null.
           ParameterList pl = new ParameterList();
           if (Roledt.Rows.Count > 0)
           {
               // CheckStatusName is the first fixed label when CheckStatus is 1 or NULL and the
               // second label for any other value. AuditUserName comes from a second join to
               // System_Users on AuditUserID, aliased SU.
               Query = @"Select A.Id,A.Name,A.IDCard,A.Mobile, A.School,A.speciality,A.CreateTime,A.AuditTime,A.CheckStatus,
                isnull(P.paramValueName,'男') As SexName,
                Case When isnull(A.CheckStatus,1)=1 Then '已审核' Else '待审核' End CheckStatusName,
                DateDiff(Year,A.Birthday,GetDate()) Age,
                C.AncestorName,C.departmentName,D.paramvalueName as StationName,
                E.paramValueName as eduLevelName,F.paramvalueName AS IDTypeName,
                U.UserName As CreateUserName,SU.UserName As AuditUserName
                From WEB_JobSeeker A WITH(NOLOCK) 
                left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID 
                left join system_paramValue D on A.station = D.paramvalue and D.paramTypeid = '30' 
                left join system_paramValue E on A.eduLevel = e.paramvalue and e.paramTypeid = '5'
                left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)
                  INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID
                left join System_Users SU WITH(NOLOCK) on A.AuditUserID= SU.UserID 
                left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'
                Where 1=1 ";
               // Condition lands after "Where 1=1", so it must start with a connective; it can use
               // alias R and SU because both are joined here.
               if (!string.IsNullOrEmpty(Condition))
               {
                   Query += Condition;
               }
               // state is bound as @State (varchar up to 8000) and handed with ',' to f_splitstr;
               // CheckStatus, with NULL read as 1, must equal one of the F1 values it yields. An
               // empty or null state applies no status filter at all.
               if (!string.IsNullOrEmpty(state))
               {
                   Query += " and isnull(A.CheckStatus,1) in (Select F.F1 From f_splitstr(@State,',') F)";
                   pl.addParameter("@State", SqlDbType.VarChar, 8000, state);
               }
               Query += " Order By A.ID Desc ";
               dt = new DataTable();
               DataSource.Query(Query, pl, dt);
               return dt;
           }
           else
           {
               // Masked variant of the resume list, with the same IDCard/Mobile masking as
               // Query(string) and the same state handling.
               Query = @"Select A.Id,A.Name,
		                         LEFT(A.IDCard,4) + '******' + RIGHT(A.IDCard,4) AS IDCard, LEFT(A.Mobile,3) + '***' + RIGHT(A.Mobile,3) AS Mobile,
		                         A.School,A.speciality,A.CreateTime,A.AuditTime,A.CheckStatus,
                isnull(P.paramValueName,'男') As SexName,
                Case When isnull(A.CheckStatus,1)=1 Then '已审核' Else '待审核' End CheckStatusName,
                DateDiff(Year,A.Birthday,GetDate()) Age,
                C.AncestorName,C.departmentName,D.paramvalueName as StationName,
                E.paramValueName as eduLevelName,F.paramvalueName AS IDTypeName,
                U.UserName As CreateUserName,SU.UserName As AuditUserName
                From WEB_JobSeeker A WITH(NOLOCK) 
                left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID 
                left join system_paramValue D on A.station = D.paramvalue and D.paramTypeid = '30' 
                left join system_paramValue E on A.eduLevel = e.paramvalue and e.paramTypeid = '5'
                left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)
                  INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID 
                left join System_Users SU WITH(NOLOCK) on A.AuditUserID= SU.UserID 
                left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'
                Where 1=1 ";
               if (!string.IsNullOrEmpty(Condition))
               {
                   Query += Condition;
               }
               if (!string.IsNullOrEmpty(state))
               {
                   Query += " and isnull(A.CheckStatus,1) in (Select F.F1 From f_splitstr(@State,',') F)";
                   pl.addParameter("@State", SqlDbType.VarChar, 8000, state);
               }
               Query += " Order By A.ID Desc ";
               dt = new DataTable();
               DataSource.Query(Query, pl, dt);
               return dt;
           }
       
       }
       /// <summary>
       /// 查询人员库
       /// </summary>
       /// <param name="Condition"></param>
       /// <param name="state"></param>
       /// <returns></returns>
       public DataTable Query(string Condition,int state,long UserID)
       {
           // Has no permission probe and no masking: it always returns A.* with full IDCard and
           // Mobile. It also always joins R, whatever the system parameter says, so status filters
           // 2 and 3 below refer to the latest entrant row.
           string Query = "Select A.*,\r\n                isnull(P.paramValueName,'男') As SexName,\r\n                DateDiff(Year,A.Birthday,GetDate()) Age,\r\n                C.AncestorName,C.departmentName,D.paramvalueName as StationName,\r\n                E.paramValueName as eduLevelName, \r\n                U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,\r\n                ISNULL(R.ReportStatus,-1) AS RecruittingStatus\r\n                From WEB_JobSeeker A WITH(NOLOCK) \r\n                left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId \r\n                left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID \r\n                left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' \r\n                left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' \r\n                left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' \r\n                Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)\r\n                  INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID \r\n                left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6'\r\n                Where  isnull(A.CheckStatus,1)=1 ";
           // The Condition predicate comes before the state predicate; both end up ANDed with the
           // audited-only filter.
           if (!string.IsNullOrEmpty(Condition))
           {
               Query += Condition;
           }
           string Con = "";
           // state 1: locked by UserID. 2: latest entrant ReportStatus 0. 3: latest entrant
           // ReportStatus 1. 5: blacklisted. 6: open to this user. Any other value, including 0
           // and 4, adds nothing and returns all audited seekers.
           switch (state)
           {
               case 1:
                   // UserID is a long, so it is embedded as plain digits. LockUpdateUserID is
                   // unqualified and resolves to A, since no other joined table in this query is
                   // shown with that column.
                   Con = " and a.IsLocked=1 and LockUpdateUserID= " + UserID;
                   break;
               case 2:
                   Con = " and R.ReportStatus=0";
                   break;
               case 3:
                   Con = " and R.ReportStatus=1";
                   break;
               case 5:
                   Con = " and a.IsBlacklist=1";
                   break;
               case 6:
                   // Case 6 keeps rows unlocked or locked by UserID, not blacklisted, and with
                   // A.ReportStatus equal to -1. A NULL ReportStatus or IsLocked fails these
                   // equality tests, so such rows are excluded.
                   Con = " and ((a.IsLocked=1 and LockUpdateUserID= " + UserID + ") or a.IsLocked=0) and a.ReportStatus=-1 and a.IsBlacklist=0";
                   break;
           }
           Query += Con;
           Query += " Order By A.ID Desc ";
           DataTable dt = new DataTable();
           DataSource.Query(Query, null, dt);
           return dt;
       }
       public DataTable Query(string Condition, int state, long UserID, int PageSize, int PageIndex)
       {
           string Query = "";
           // Same parameter switch as Query(string). With "1", neither the count nor the page
           // query joins R, and status cases 2 and 3 test A.ReportStatus instead.
           if (new SystemParamValue().getParamValue("1040051368", "1").Equals("1"))
           {
               // The count statement joins only C, U, D, E and F. Condition and the state
               // predicate are appended to both statements, so they may only use aliases present
               // in both: P is missing here, and a Condition naming it fails.
               Query = @" declare @SumCount bigint 
                  Select @SumCount=count(1) From WEB_JobSeeker A WITH(NOLOCK) left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                  left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid ='30' 
                  left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5'  
                  left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                  Where isnull(A.CheckStatus,1)=1 ";
               if (!string.IsNullOrEmpty(Condition))
               {
                   Query += Condition;
               }
               // Same state codes as the unpaged overload; the resulting Con is reused verbatim in
               // the count and page statements so SumCount matches the rows being paged.
               string Con = "";
               switch (state)
               {
                   case 1:
                       Con = " and a.IsLocked=1 and LockUpdateUserID= " + UserID;
                       break;
                   case 2:
                       Con = " and A.ReportStatus=0";
                       break;
                   case 3:
                       Con = " and A.ReportStatus=1";
                       break;
                   case 5:
                       Con = " and a.IsBlacklist=1";
                       break;
                   case 6:
                       Con = " and ((a.IsLocked=1 and LockUpdateUserID= " + UserID + ") or a.IsLocked=0) and a.ReportStatus=-1 and a.IsBlacklist=0";
                       break;
               }
               Query += Con;
               // The leading newline starts a second SELECT in the same batch, and it reads
               // @SumCount set by the first. The inner row_number defines the order, and the outer
               // select filters on RowIndex.
               Query += " \n select * from ( Select row_number() over( Order By A.ID Desc ) RowIndex,@SumCount as SumCount,A.ID,A.TaskID,A.LockUpdateUserID, ";
               Query += " A.Name,A.IDCard,A.Mobile,A.Post,A.CreateTime,A.speciality,A.School,";
               Query += " A.LockDepartmentID,A.IsBlacklist,A.IsLocked,isnull(P.paramValueName,'男') As SexName,DateDiff(Year,A.Birthday,GetDate()) Age, \n";
               Query += " C.AncestorName,C.departmentName,D.paramvalueName as StationName,E.paramValueName as eduLevelName,";
               Query += " U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,ISNULL(A.ReportStatus,-1) AS RecruittingStatus,A.SyncDate,A.SyncResult ";
               Query += " From WEB_JobSeeker A WITH(NOLOCK) ";
               Query += " left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId ";
               Query += " left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID ";
               Query += " left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' ";
               Query += " left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' ";
               Query += " left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6' ";
               Query += " left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' ";
               Query += " Where isnull(A.CheckStatus,1)=1 ";
               if (!string.IsNullOrEmpty(Condition))
               {
                   Query += Condition;
               }
               Query += Con;

               // Page bounds are inlined as arithmetic. PageIndex 3 with PageSize 20 gives rows 41
               // to 60. PageIndex 0 gives -19 to 0, and a PageSize of 0 gives an empty range, so
               // neither returns any rows.
               Query += " ) t  where( RowIndex between ((" + PageIndex + "-1)*" + PageSize + "+1) and (" + PageIndex + "*" + PageSize + ")) ";
           }
           else
           {
               // This branch joins R in both statements, so Condition and status cases 2 and 3 can
               // refer to R in either.
               Query = @" declare @SumCount bigint 
                  Select @SumCount=count(1) From WEB_JobSeeker A WITH(NOLOCK) left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                  left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid ='30' 
                  left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5'  
                  left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                  Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)
                    INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID
                  Where isnull(A.CheckStatus,1)=1 ";
               if (!string.IsNullOrEmpty(Condition))
               {
                   Query += Condition;
               }
               string Con = "";
               switch (state)
               {
                   case 1:
                       Con = " and a.IsLocked=1 and LockUpdateUserID= " + UserID;
                       break;
                   case 2:
                       Con = " and R.ReportStatus=0";
                       break;
                   case 3:
                       Con = " and R.ReportStatus=1";
                       break;
                   case 5:
                       Con = " and a.IsBlacklist=1";
                       break;
                   case 6:
                       Con = " and ((a.IsLocked=1 and LockUpdateUserID= " + UserID + ") or a.IsLocked=0) and a.ReportStatus=-1 and a.IsBlacklist=0";
                       break;
               }
               Query += Con;
               // Mirrors the page statement above, with status from R and the R join added at the
               // end of the join list.
               Query += " \n select * from ( Select row_number() over( Order By A.ID Desc ) RowIndex,@SumCount as SumCount,A.ID,A.TaskID,A.LockUpdateUserID, ";
               Query += " A.Name,A.IDCard,A.Mobile,A.Post,A.CreateTime,A.speciality,A.School,";
               Query += " A.LockDepartmentID,A.IsBlacklist,A.IsLocked,isnull(P.paramValueName,'男') As SexName,DateDiff(Year,A.Birthday,GetDate()) Age, \n";
               Query += " C.AncestorName,C.departmentName,D.paramvalueName as StationName,E.paramValueName as eduLevelName,";
               Query += " U.UserName As CreateUserName ,F.paramvalueName AS IDTypeName,ISNULL(R.ReportStatus,-1) AS RecruittingStatus,A.SyncDate,A.SyncResult ";
               Query += " From WEB_JobSeeker A WITH(NOLOCK) ";
               Query += " left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId ";
               Query += " left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID ";
               Query += " left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' ";
               Query += " left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' ";
               Query += " left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6' ";
               Query += " left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' ";
               Query += " Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK) \n ";
               Query += "  INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID  \n";
               Query += " Where isnull(A.CheckStatus,1)=1 ";
               if (!string.IsNullOrEmpty(Condition))
               {
                   Query += Condition;
               }
               Query += Con;

               Query += " ) t  where( RowIndex between ((" + PageIndex + "-1)*" + PageSize + "+1) and (" + PageIndex + "*" + PageSize + ")) ";
           }

           DataTable dt = new DataTable();
           DataSource.Query(Query, null, dt);
           return dt;
       }
       public DataTable Query(string Condition, string state, int PageSize, int PageIndex, string menuid)
       {
           ParameterList pl = new ParameterList();
           pl.addParameter("@MenuID", SqlDbType.VarChar, 100, menuid);
           // The count statement has no WHERE keyword. Condition and the state predicate are
           // therefore appended to the ON clause of the DR inner join, which still removes
           // non-matching rows because the join is inner. Its joins are C, U, D, E, F, R, b and
           // DR, so a Condition naming P, JP or SU fails here.
           string Query = @" declare @SumCount bigint 
                  Select @SumCount=count(1) From WEB_JobSeeker A WITH(NOLOCK) left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId 
                  left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid ='30' 
                  left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5'  
                  left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' 
                  Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK)
                    INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID
                    Left Join HR_TalentsClass b with (nolock) on a.TalentsClassID=b.ID 
                 INNER JOIN ( select DepartmentID from F_GetUserDeparetmentRight(@MenuID,'" + SystemUsers.UserID + "') UNION  SELECT '0' ) DR ON isnull(a.DepartmentID,0)=DR.DepartmentID \n";

          
           if (!string.IsNullOrEmpty(Condition))
           {
               Query += Condition;
           }
           string Con = "";
           // Same state handling as QueryResume: state goes to f_splitstr as @State, and
           // CheckStatus NULL is read as 1. An empty state leaves Con empty, so neither statement
           // filters by status.
           if (!string.IsNullOrEmpty(state))
           {
               Con = " and isnull(A.CheckStatus,1) in (Select F.F1 From f_splitstr(@State,',') F)";
               pl.addParameter("@State", SqlDbType.VarChar, 8000, state);
           }
           Query += Con;
           Query += " \n select * from ( Select row_number() over( Order By A.ID Desc ) RowIndex,@SumCount as SumCount,A.*,isnull(P.paramValueName,'男') As SexName,DateDiff(Year,A.Birthday,GetDate()) Age, ";
           Query += " C.AncestorName,C.departmentName,D.paramvalueName as StationName,E.paramValueName as eduLevelName,U.UserName As CreateUserName,F.paramvalueName AS IDTypeName,ISNULL(R.ReportStatus,-1) AS RecruittingStatus ";
           Query += " ,SU.UserName As AuditUserName ,Case When isnull(A.CheckStatus,1)=1 Then '已审核' Else '待审核' End CheckStatusName ";
           // IsExistsInvest is 0 when the JobSeeker_InvestPlan left join found nothing and 1
           // otherwise.
           Query += " ,CASE WHEN JP.ID IS NULL Then 0 ELSE 1 END AS IsExistsInvest";
           Query += " From WEB_JobSeeker A WITH(NOLOCK) left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID ";
           Query += " left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' ";
           Query += " left join system_paramValue F WITH(NOLOCK) on A.IDType = F.paramvalue and F.paramTypeid = '1040051216' ";
           Query += " Left JOIN ( SELECT HC.* FROM HR_Recruitting_Entrant HC WITH(NOLOCK) \n ";
           Query += "  INNER JOIN ( SELECT MAX(ID) ID FROM HR_Recruitting_Entrant WITH(NOLOCK) GROUP BY IDCard )T ON HC.ID=T.ID ) R ON A.Id=R.JobSeekerID  \n";
           Query += " left join system_paramValue P on A.Sex = P.paramvalue and P.paramTypeid = '6' ";
           Query += "  Left Join HR_TalentsClass b   with (nolock) on a.TalentsClassID=b.ID ";
           Query += "  Left join JobSeeker_InvestPlan JP WITH(NOLOCK) ON A.ID=JP.JobSeekerID ";
           // The UNION with '0' and isnull(a.DepartmentID,0) let seekers with no department match
           // the extra row. Example: with rights to departments 12 and 15, rows in 12, 15 or with
           // NULL DepartmentID pass, while those in 20 drop.
           Query += " INNER JOIN ( select DepartmentID from F_GetUserDeparetmentRight(@MenuID,'" + SystemUsers.UserID + "') UNION  SELECT '0' ) DR ON isnull(a.DepartmentID,0)=DR.DepartmentID \n";
           // The SU join sits after DR, and the page statement's "Where 1=1" gives Condition and
           // Con a normal WHERE here, unlike the count statement.
           Query += " left join System_Users SU WITH(NOLOCK) on A.AuditUserID= SU.UserID  Where 1=1 ";
           if (!string.IsNullOrEmpty(Condition))
           {
               Query += Condition;
           }
           Query += Con;

           // Same inlined RowIndex window as the other paged overload; the @MenuID and @State
           // parameters are shared by both statements of the batch.
           Query += " ) t  where( RowIndex between ((" + PageIndex + "-1)*" + PageSize + "+1) and (" + PageIndex + "*" + PageSize + ")) ";

           DataTable dt = new DataTable();
           DataSource.Query(Query, pl, dt);
           return dt;
       }
       public DataTable ResumeQuery(Hashtable ht)
       {
           ParameterList para = PublicFunction.Hashtable2Pl(ht);
           para.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
           DataTable dt = new DataTable();
           DataSource.RunProc("HR_JobSeekerResumeQuery", para, dt);
           return dt;
       }
       /// <summary>
       /// 查询人员明细
       /// </summary>
       /// <param name="Condition"></param>
       /// <returns></returns>
       public DataTable QueryForImport(string Condition)
       {
           // Has no CheckStatus filter and no ORDER BY, so it returns every matching WEB_JobSeeker
           // column and row, audited or not, in whatever order the server produces.
           string Query = " select * from WEB_JobSeeker  WITH(NOLOCK)";
           Query += " Where 1=1 ";
           if (!string.IsNullOrEmpty(Condition))
           {
               Query += Condition;
           }
           DataTable dt = new DataTable();
           DataSource.Query(Query, null, dt);
           return dt;
       }
       /// <summary>
       /// 求职查询
       /// </summary>
       /// <param name="ht"></param>
       /// <returns></returns>
       public DataTable QueryJobSeek(Hashtable ht)
       {
           // Same pattern as ResumeQuery, against HR_JobSeekerQuery, with the Hashtable converted
           // first and @UserID appended.
           ParameterList para = PublicFunction.Hashtable2Pl(ht);
           para.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
           DataTable dt = new DataTable();
           DataSource.RunProc("HR_JobSeekerQuery", para, dt);
           return dt;
       }
       /// <summary>
       /// 将人员加入人员库
       /// </summary>
       /// <returns></returns>
       public ReturnCode Save(Hashtable ht)
       {
           // Hashtable.Add throws ArgumentException if ht already holds "@UserID". Because the
           // caller's table is changed in place, passing the same Hashtable to Save twice fails on
           // the second call.
           ht.Add("@UserID", SystemUsers.UserID);
           // Expects ht to supply @IsPool and @CID, which f_splitstr turns into the ID list.
           // PoolTime is the database server's clock, and PoolUserID is the current user. An @CID
           // that matches no row updates nothing.
           string Query = "Update WEB_JobSeeker \n  Set IsPool=@IsPool,PoolTime=GetDate(),PoolUserID=@UserID Where ID IN(Select F.F1 From f_splitstr(@CID,',') F ) ";
           ParameterList pl = PublicFunction.Hashtable2Pl(ht);
           return DataSource.Execute(Query, pl);
       }
       /// <summary>
       /// 修改附件
       /// </summary>
       /// <param name="FileID"></param>
       /// <returns></returns>
       public ReturnCode FileSave(long FileID,long ID)
       {
           // Both values are long, so only digits are spliced in. AttachmentID is written as a
           // quoted literal and converted by the server, and exactly the row with this ID is
           // touched.
           string Query = "Update WEB_JobSeeker \n  Set AttachmentID='" + FileID + "',UpdateTime=GETDATE(),UpdateUserID='" + SystemUsers.UserID + "' where ID=" + ID;
           return DataSource.Execute(Query, null);
       }

       #region 锁定、黑名单操作
       public ReturnCode Lock(long id, string remark, long UserID)
       {
           ParameterList pl = new ParameterList();
           pl.addParameter("@JobSeekerID", SqlDbType.BigInt, 0, id);
           pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
           pl.addParameter("@IsLock", SqlDbType.Int, 0, 1);
           pl.addParameter("@Remark", SqlDbType.VarChar, 1000, remark);
           DataTable dt = new DataTable();
           return DataSource.RunProc("HR_JobSeeker_Lock", pl, dt);
       }

       public ReturnCode UnLock(long id, string remark, long UserID)
       {
           ParameterList pl = new ParameterList();
           pl.addParameter("@JobSeekerID", SqlDbType.BigInt, 0, id);
           pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
           pl.addParameter("@IsLock", SqlDbType.Int, 0, 0);
           pl.addParameter("@Remark", SqlDbType.VarChar, 1000, remark);
           DataTable dt = new DataTable();
           return DataSource.RunProc("HR_JobSeeker_Lock", pl, dt);
       }

       public ReturnCode SetBlackList(long id, string blackListCause, long UserID)
       {
           ParameterList pl = new ParameterList();
           pl.addParameter("@JobSeekerID", SqlDbType.BigInt, 0, id);
           pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
           pl.addParameter("@IsBlackList", SqlDbType.Int, 0, 1);
           pl.addParameter("@BlackListCause", SqlDbType.VarChar, 1000, blackListCause);
           DataTable dt = new DataTable();
           return DataSource.RunProc("HR_JobSeeker_BlackList", pl, dt);
       }

       /// <summary>
       /// Removes the blacklist flag; the cause is still sent, so callers can record why the flag
       /// was cleared.
       /// </summary>
       public ReturnCode UnBlackList(long id, string blackListCause, long UserID)
       {
           ParameterList pl = new ParameterList();
           pl.addParameter("@JobSeekerID", SqlDbType.BigInt, 0, id);
           pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
           pl.addParameter("@IsBlackList", SqlDbType.Int, 0, 0);
           pl.addParameter("@BlackListCause", SqlDbType.VarChar, 1000, blackListCause);
           DataTable dt = new DataTable();
           return DataSource.RunProc("HR_JobSeeker_BlackList", pl, dt);
       }
       #endregion

       /// <summary>
       /// id may hold several IDs separated by commas, split by f_splitstr, so one call audits many
       /// seekers. All of them get the same CheckStatus, AuditTime from the server clock, and the
       /// current user as AuditUserID.
       /// </summary>
       public ReturnCode Audit(string id,string CheckStatus)
       {
           ParameterList pl = new ParameterList();
           ReturnCode rc = new ReturnCode();

           pl.addParameter("@CheckStatus", SqlDbType.VarChar, 50, CheckStatus);
           pl.addParameter("@ID", SqlDbType.VarChar, 8000, id);
           string Query = "update Web_JobSeeker set CheckStatus=@CheckStatus,AuditUserID=" + SystemUsers.UserID + ",AuditTime=getdate() Where ID in (Select F.F1 From f_splitstr(@ID,',') F)";
           DataTable res = new DataTable();
          // The UPDATE goes through DataSource.Query with an empty result table, and its
          // ReturnCode is passed back to the caller.
          return DataSource.Query(Query, pl, res);
           
       }
       /// <summary>
       /// 删除单表记录
       /// </summary>
       /// <param name="id"></param>
       /// <returns></returns>
       public ReturnCode Del(string id)
       {
           // rc is returned only when the delete is refused. Otherwise the method returns the
           // ReturnCode from Execute.
           ReturnCode rc = new ReturnCode();
           ParameterList pl = new ParameterList();
           pl.addParameter("@ID", SqlDbType.VarChar, 8000, id);
           // Guard read before deleting: loads every seeker named in the comma-separated id list.
           string select = "select * from Web_JobSeeker WITH(NOLOCK) Where ID in (Select F.F1 From f_splitstr(@ID,',') F)";
           DataTable dt = new DataTable();
           DataSource.Query(select, pl, dt);
           if (dt.Rows.Count > 0)
           {
               // DBNull.ToString() gives "", so rows with a NULL TaskID pass. One row with a
               // TaskID blocks the whole request. Example: for "5,6" where only 6 has a TaskID,
               // neither row is deleted.
               if (dt.Rows.Cast<DataRow>().Any(r => r["TaskID"].ToString() != ""))
               {
                   // Returns code -100 with a fixed message, and no DELETE is issued.
                   rc.Code = -100;
                   rc.Summary = "该人员已经发起录用流程，不能删除！";
                   return rc;
               }
           }           
           // The delete binds the same id string again in a list of its own, so the row set
           // matches what the guard checked.
           ParameterList delPl = new ParameterList();
           delPl.addParameter("@ID", SqlDbType.VarChar, 8000, id);
           string Query = " delete Web_JobSeeker where ID in (Select F.F1 From f_splitstr(@ID,',') F)";
           return DataSource.Execute(Query, delPl);
       }
       #region 可入职人员
       /// <summary>
       /// 查询可入职人员
       /// </summary>
       /// <param name="Condition"></param>
       /// <returns></returns>
       public DataTable QueryRecruitting(string Condition)
       {
           // Reads HR_Recruitting_Entrant with alias A, not WEB_JobSeeker, so Condition must use
           // that table's columns.
           string Query = @"select * from HR_Recruitting_Entrant A WITH(NOLOCK) Where 1=1";
           // A null Condition is not "" and is appended, but C# string concatenation treats null
           // as empty, so the query is unchanged. An empty string is skipped.
           if (Condition != "")
               Query += Condition;
           DataTable dt = new DataTable();
           DataSource.Query(Query, null, dt);
           return dt;
       }
       /// <summary>
       /// 直接入职
       /// </summary>
       /// <param name="id"></param>
       /// <param name="UserID"></param>
       /// <returns></returns>
       public ReturnCode DirectJoin(long id,long UserID)
       {
           // The procedure parameters here are @JobSeekID and @opUserID, spelled differently from
           // the @JobSeekerID and @UserID used by Lock and BlackList. The operator id comes from
           // the caller.
           ParameterList pl = new ParameterList();
           pl.addParameter("@JobSeekID", SqlDbType.BigInt, 0, id);
           pl.addParameter("@opUserID", SqlDbType.BigInt, 0, UserID);
           DataTable dt = new DataTable();
           // The filled table is discarded; only the ReturnCode from HR_JobSeeker_JoinWithDirect
           // goes back to the caller.
           return DataSource.RunProc("HR_JobSeeker_JoinWithDirect", pl, dt);
       }
       #endregion
   }
}
