/*
 * Records interview invitations and interview rounds for job seekers, and reads them back as
 * lists. Save writes one invitation row per seeker ID in a comma-separated @CID and clears queued
 * reminders that have not fired. When asked, it then queues one reminder message per seeker and
 * recipient. MianSave builds one SQL batch that creates or updates an interview round per entry
 * and can move seekers into the pool first. Back deletes invitations, and the Query overloads and
 * QueryForDetail return lists. Callers pass parameters in a Hashtable keyed by "@"-prefixed names,
 * and the writing methods add the current user as @UserID before Hashtable2Pl turns the keys into
 * SQL parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Data.Common;
using System.Data.SqlClient;

namespace HumanResourceLib.Recruitting
{
   public  class Invitations:COSystemLib.BusinessBase
    {
        /// <summary>
        /// Passes a table name to the base class, but the SQL in every method here names its tables
        /// directly.
        /// </summary>
        public Invitations() : base("WEB_JobInvitations") { }

        /// <summary>
        /// 录入面试状态
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
       public ReturnCode Save(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            DataSet ds = new DataSet();
            string sqlstr = string.Empty;
            // The message template and the day offset are read from system parameters on every
            // call, even when no reminder is sent.
            string smsString= COSystemLib.Base.PublicFuction.CNullToStr(new SystemParamValue().getParamValue("1040051530", "2"));  //    短信内容
            int D = COSystemLib.Base.PublicFuction.CNullToInt(new SystemParamValue().getParamValue("1040051530", "3"));        //    去前D天推送短信
            // Hashtable.Add throws if "@UserID" is already present, so a caller's table cannot be
            // passed to Save twice without removing that key.
            ht.Add("@UserID", SystemUsers.UserID);
            // The branch depends on whether the key exists, not on its value. This form also
            // writes Remind and the inviting user's columns, so @Remind and @InvitationUserName
            // must then be supplied too.
            if (ht.ContainsKey("@InvitationUserID"))
            {
                // The UPDATE changes every existing invitation row whose JobID is in @CID. The
                // INSERT adds rows only for seekers with no invitation yet (left join with B.ID Is
                // Null), so a seeker never gets a second invitation row from here.
                sqlstr = "Update HR_JobInvitations \nSet InterviewTime=@MianTime,\nStatus=@Status,Remark=@Remark,CreateTime=@YaoTime,CreateUserID=@UserID,  Remind=@Remind,InvitationUserID=@InvitationUserID,InvitationUserName=@InvitationUserName \nFrom HR_JobInvitations A \nWhere Exists(Select 1 From f_splitstr(@CID,',') F Where F.F1=A.JobID) ";
                sqlstr += "Insert Into HR_JobInvitations(JobID,InterviewTime,Status,Remark,CreateTime,CreateUserID,Remind,InvitationUserID,InvitationUserName) \nSelect A.ID,@MianTime,@Status,@Remark,@YaoTime,@UserID,@Remind,@InvitationUserID,@InvitationUserName From WEB_JobSeeker A WITH(NOLOCK)\nLeft Join HR_JobInvitations B WITH(NOLOCK) On A.ID=B.JobID \nWhere Exists(Select 1 From f_splitstr(@CID,',') F Where F.F1=A.ID) And B.ID Is Null ";
            }
            else
            {
                sqlstr = "Update HR_JobInvitations \nSet InterviewTime=@MianTime,\nStatus=@Status,Remark=@Remark,CreateTime=@YaoTime,CreateUserID=@UserID From HR_JobInvitations A \nWhere Exists(Select 1 From f_splitstr(@CID,',') F Where F.F1=A.JobID) ";
                sqlstr += "Insert Into HR_JobInvitations(JobID,InterviewTime,Status,Remark,CreateTime,CreateUserID) \nSelect A.ID,@MianTime,@Status,@Remark,@YaoTime,@UserID From WEB_JobSeeker A WITH(NOLOCK)\nLeft Join HR_JobInvitations B WITH(NOLOCK) On A.ID=B.JobID \nWhere Exists(Select 1 From f_splitstr(@CID,',') F Where F.F1=A.ID) And B.ID Is Null ";
            }
            // Deletes queued messages that have not fired (IsWake null or 0) for these seekers, so
            // re-saving replaces reminders instead of adding more. Messages already fired are
            // kept.
            sqlstr += "Delete from HR_JobInterviews_TimeMessage  Where  Exists(Select 1 From f_splitstr(@CID,',') F Where F.F1=JobID) and  ISNULL(IsWake,0)=0 ";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            rc = DataSource.Execute(sqlstr, pl);
            // Reminders are queued only when the whole batch above reports a positive code.
            if (rc.Code > 0)
            {
                // Messages are built only when @Remind is the string "1" and at least one
                // recipient is given in @InvitationUserID.
                if (ht.ContainsKey("@Remind") && COSystemLib.Base.PublicFuction.CNullToStr(ht["@Remind"]) == "1")
                {
                    string[] arr = COSystemLib.Base.PublicFuction.CNullToStr(ht["@CID"]).Split(',');
                    if (ht.ContainsKey("@InvitationUserID") && COSystemLib.Base.PublicFuction.CNullToStr(ht["@InvitationUserID"]).Length > 0)
                    {
                        for (int i = 0; i < arr.Length; i++)
                        {
                            // Re-reads each seeker together with the invitation row just saved, so
                            // the template is filled from stored values, along with the channel
                            // name and department name.
                            sqlstr = " select A.*,B.*,P1.paramValueName as RecruitChannelName,D.departmentName from WEB_JobSeeker  A with(nolock) left join HR_JobInvitations B WITH(NOLOCK) On A.ID=B.JobID ";
                            sqlstr += " LEFT JOIN system_paramvalue P1 WITH(NOLOCK) On P1.ParamValue=A.RecruitChannel and P1.ParamTypeid='1040051204' ";
                            sqlstr += " LEFT JOIN system_department D WITH(NOLOCK) On D.DepartmentId=A.DepartmentId ";
                            sqlstr = sqlstr + " where A.ID=@JobID";
                            Hashtable htJob = new Hashtable();
                            htJob.Add("@JobID", arr[i]);
                            DataTable dtTable = new DataTable();
                            
                            // rc is overwritten here and after each insert, so the code returned
                            // is from the last statement run. A seeker ID that matches no row is
                            // skipped without a message.
                            rc = DataSource.Query(sqlstr, PublicFunction.Hashtable2Pl(htJob), dtTable);
                            if (dtTable != null && dtTable.Rows.Count > 0)
                            {
                                string[] arru = COSystemLib.Base.PublicFuction.CNullToStr(ht["@InvitationUserID"]).Split(',');
                                // An empty template skips message creation for this seeker, but
                                // the Save result still stands.
                                if (!string.IsNullOrEmpty(smsString))
                                {
                                    string mianTime = COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["InterviewTime"]);    // 面试时间

                                    // Each placeholder is replaced with its column value, and a
                                    // null column becomes an empty string. For example "{Name}:
                                    // {InterviewTime}" becomes the seeker's name, a colon and the
                                    // stored interview time.
                                    string content = smsString.Replace("{RecruitChannel}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["RecruitChannelName"]));
                                    content = content.Replace("{Department}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["departmentName"]));
                                    content = content.Replace("{Post}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["Post"]));
                                    content = content.Replace("{Name}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["Name"]));
                                    content = content.Replace("{Mobile}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["Mobile"]));
                                    content = content.Replace("{InterviewTime}", mianTime);
                                    content = content.Replace("{InterviewUser}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["InvitationUserName"]));
                                    content = content.Replace("{Remark}", COSystemLib.Base.PublicFuction.CNullToStr(dtTable.Rows[0]["Remark"]));

                                    // The wake date is the interview day moved back D days and
                                    // formatted as a date only, so any time of day is dropped.
                                    // With D = 2, an interview on day N wakes on day N−2.
                                    string wakeDate = COSystemLib.Base.PublicFuction.CStrToDate(mianTime).AddDays(-D).ToString("yyyy-MM-dd");
                                    Hashtable htMessage = new Hashtable();
                                    htMessage.Add("@JobID", arr[i]);
                                    htMessage.Add("@SendUserID", SystemUsers.UserID);
                                    htMessage.Add("@Content", content);
                                    htMessage.Add("@WakeDate", wakeDate);
                               
                                    sqlstr = string.Empty;
                                    // Each recipient gets its own numbered parameter and INSERT in
                                    // one batch. For example "12,34" gives @ToUserID0=12 and
                                    // @ToUserID1=34, and two rows share the same content and
                                    // dates.
                                    for (int j = 0; j < arru.Length; j++)
                                    {
                                        htMessage.Add("@ToUserID" + j, arru[j]);
                                        // The send, wake and business dates all take the same wake
                                        // date.
                                        sqlstr = sqlstr + "Insert Into HR_JobInterviews_TimeMessage(JobID,ToUserID,SendUserID,Content,SendDateTime,WakeDateTime,BusinessDateTime,CreateUserID,CreateDateTime) \nValues(@JobID,@ToUserID" + j + ",@SendUserID,@Content,@WakeDate,@WakeDate,@WakeDate,@SendUserID,GetDate())";
                                    }
                                    rc = DataSource.Execute(sqlstr, PublicFunction.Hashtable2Pl(htMessage));
                                }
                            }
                        }
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// 录入面试时间
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
       public ReturnCode MianSave(Hashtable ht)
       {
           // @CID must be present, because ToString on a missing key throws. Each comma-separated
           // entry is "first_status_ID": "15_0_7" gives 15, status 0 and seeker ID 7. An entry
           // with fewer than three parts throws an index error.
           string CID = ht["@CID"].ToString();
           string[] arr = CID.Split(',');

           // @CID is removed so it is not turned into a parameter. Its numbers are written
           // straight into the batch text.
           ht.Remove("@CID");
           StringBuilder sb = new StringBuilder();
           // The variable is declared once for the whole batch and reset for each entry, so an
           // earlier entry's ID cannot leak into a later one.
           sb.Append("DECLARE @InterviewID BIGINT \n");
           for (int i = 0; i < arr.Length; i++)
           {
               string[] arru =  arr[i].Split('_');
               Int64 InvitationID = PublicFuction.CNullToInt64(arru[0]);
               Int64 InvitationStatus = PublicFuction.CNullToInt64(arru[1]);
               Int64 ID = PublicFuction.CNullToInt64(arru[2]);

               // When status is above zero, the first number is read as an existing interview
               // round's ID, and the new row copies that round with Number+1. Otherwise it is an
               // invitation ID and the new row has Number 1.
               if (InvitationStatus > 0)
               {
                   sb.Append("SET @InterviewID=NULL \n");
                   // If a later round already exists for this ID, it is updated and its
                   // interviewer rows are deleted. If not, a round is inserted and SCOPE_IDENTITY
                   // links it as NextID of the source round. The insert stores @NextMianTime only
                   // when @InterviewStatus is "2" and stores Null otherwise. The update always
                   // writes @NextMianTime.
                   sb.Append(" IF Exists(Select 1 From HR_JobInterviews WITH(NOLOCK) Where InvitationID=" + InvitationID + " And Number>1) \nBegin \n    SELECT @InterviewID=ID FROM HR_JobInterviews WITH(NOLOCK) WHERE InvitationID=" + InvitationID + " And Number>1 \n    Update HR_JobInterviews Set InterviewTime=@MianTime,InvitationUserID=@InterviewUserID,\n        InvitationUserName=@InterviewUserName,InvitationDepartmentID=@InvitationDepartmentID,Status=@InterviewStatus,NextInterviewTime=@NextMianTime, \n        Remark=@Remark \n    Where InvitationID=" + InvitationID + "  And Number>1 \n    DELETE FROM HR_JobInterviewsDetail WHERE InterviewsID=@InterviewID \nEnd \nElse \nBegin \n    Insert Into HR_JobInterviews(JobID,InvitationID,Number,InterviewTime,Status,NextInterviewTime,Remark,InvitationUserID,InvitationUserName,InvitationDepartmentID,CreateUserID,Reason) \n    Select JobID,ID,Number+1,@MianTime,@InterviewStatus," + (ht["@InterviewStatus"].ToString().Equals("2") ? "@NextMianTime" : "Null") + "    ,@Remark,@InterviewUserID,@InterviewUserName,@InvitationDepartmentID,@UserID,@Reason From HR_JobInterviews Where ID=" + InvitationID + " \n    SELECT @InterviewID=SCOPE_IDENTITY()    Update HR_JobInterviews Set NextID=@InterviewID Where ID=" + InvitationID + "\nEnd \n");
                   sb.Append("INSERT INTO HR_JobInterviewsDetail(InterviewsID,UserID,CreateUserID,CreateTime)");
                   // Writes one interviewer detail row per comma-separated user in
                   // @InterviewUserID for the round held in @InterviewID.
                   sb.Append("SELECT @InterviewID,F1,@UserID,GETDATE() \n FROM f_splitstr(@InterviewUserID,',') \n");
               }
               else
               {
                   sb.Append("SET @InterviewID=NULL \n");
                   // This is the first-round version of the step above: it matches Number=1,
                   // copies JobID from the invitation row, and sets NextID on the invitation.
                   sb.Append(" IF Exists(Select 1 From HR_JobInterviews WITH(NOLOCK) Where InvitationID=" + InvitationID + " And Number=1) \nBegin \n    SELECT @InterviewID=ID FROM HR_JobInterviews WITH(NOLOCK) WHERE InvitationID=" + InvitationID + " And Number=1 \n    Update HR_JobInterviews Set InterviewTime=@MianTime,InvitationUserID=@InterviewUserID,\n     InvitationUserName=@InterviewUserName,InvitationDepartmentID=@InvitationDepartmentID,Status=@InterviewStatus,NextInterviewTime=@NextMianTime,Remark=@Remark\n    Where InvitationID=" + InvitationID + "  And Number=1 \n    DELETE FROM HR_JobInterviewsDetail WHERE InterviewsID=@InterviewID \nEnd\nElse \nBegin \n    Insert Into HR_JobInterviews(JobID,InvitationID,Number,InterviewTime,Status,NextInterviewTime,Remark,InvitationUserID,InvitationUserName,InvitationDepartmentID,CreateUserID,Reason) \n    Select JobID,ID,1,@MianTime,@InterviewStatus," + (ht["@InterviewStatus"].ToString().Equals("2") ? "@NextMianTime" : "Null") + "    ,@Remark,@InterviewUserID,@InterviewUserName,@InvitationDepartmentID,@UserID,@Reason From HR_JobInvitations Where ID=" + InvitationID + " \n    SELECT @InterviewID=SCOPE_IDENTITY()    Update HR_JobInvitations Set NextID=@InterviewID Where ID=" + InvitationID + "\nEnd \n");
                   sb.Append("INSERT INTO HR_JobInterviewsDetail(InterviewsID,UserID,CreateUserID,CreateTime)");
                   sb.Append("SELECT @InterviewID,F1,@UserID,GETDATE() \n FROM f_splitstr(@InterviewUserID,',') \n");
               }
               // For status "3" the seeker is saved to the pool at once, once per entry, before
               // the batch below runs. The pool result is not checked.
               if (ht["@InterviewStatus"].ToString().Equals("3"))
               {
                   Hashtable htPool = new Hashtable();
                   htPool.Add("@CID", ID);
                   htPool.Add("@IsPool", 1);
                   ReturnCode rcPool = new Pool().Save(htPool);
               }
           }
           
           // @UserID is added only after the loop, and Add throws if the caller already supplied
           // it.
           ht.Add("@UserID", SystemUsers.UserID);
           ParameterList pl = PublicFunction.Hashtable2Pl(ht);
           // All entries run as one batch, so a failure partway stops the statements after it,
           // while the pool saves above have already run.
           return DataSource.Execute(sb.ToString(), pl);

       }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Back(Hashtable ht)
        {
            ht.Add("@UserID", SystemUsers.UserID);
            // Matches invitation IDs, not seeker IDs as Save does, so @CID here must hold
            // HR_JobInvitations.ID values.
            string sqlstr = "Delete From HR_JobInvitations  \nWhere ID IN(Select F.F1 From f_splitstr(@CID,',') F ) ";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            return DataSource.Execute(sqlstr, pl);
        }


        /// <summary>
       /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
       public DataTable Query(string Condition)
       {
           // The union keeps invitations with Status=1 and no round recorded yet (InvitationID
           // shown as 0), plus each seeker's newest round (largest ID per JobID). The reason name
           // comes from one parameter type for status 1 and another for status 4. The inner join
           // keeps only seekers in departments the current user has rights to, and a seeker with
           // no department maps to '0', which is always included.
           string sqlstr = " Select A.*,U.Name,U.Mobile,U.Station ,U.Name,U.post,\nP.ParamValueName StationName,U.BusinessName,B.NextID InterViewID, \nB.InterviewTime,B.NextInterviewTime,B.Status,B.Number,B.Remark InterViewRemark,\nB.InvitationUserID,U.IsPool,P2.ParamValueName InterviewStatusName,d.reasonName \nFrom ( \nSelect A.ID,0 InvitationID,A.JobID,A.NextID,A.InterviewTime FInterviewTime From HR_JobInvitations A WITH(NOLOCK) Where A.Status=1 and NextID is null \nUnion  \nSelect A.ID,A.InvitationID,A.JobID,A.NextID,A.NextInterviewTime FInterviewTime From HR_JobInterviews A WITH(NOLOCK) Where A.id in (select  max(id) from HR_JobInterviews group by JobID) \n) A \nLeft Join HR_JobInterviews B WITH(NOLOCK) On A.id=B.id \nLeft Join WEB_JobSeeker U WITH(NOLOCK) On A.JobID=U.Id \nLeft Join System_ParamValue P On P.ParamTypeID='30' And U.Station=P.ParamValue \nLeft Join System_ParamValue P2 On P2.ParamTypeID='10401002' And B.Status=P2.ParamValue \n Left Join ( \n select B.ID,P2.ParamValueName ReasonName from HR_JobInterviews B WITH(NOLOCK) inner join System_ParamValue P2 On P2.ParamTypeID='1040051449' And B.Status=1 and B.Reason=P2.ParamValue  \nunion  \nselect C.ID,P3.ParamValueName ReasonName from HR_JobInterviews C WITH(NOLOCK) inner join System_ParamValue P3 On P3.ParamTypeID='1040051450' And C.Status=4 and C.Reason=P3.ParamValue  \n) D on \n d.id=b.id \n Left Join HR_TalentsClass tc   with (nolock) on U.TalentsClassID=tc.ID \n INNER JOIN (select DepartmentID from System_UserDepartmentRight WITH(NOLOCK) where UserID=" + SystemUsers.UserID.ToString() + " UNION  SELECT '0') ur on ur.DepartmentID=isnull(u.DepartmentID,0)  Where 1=1 \n";
           if (!string.IsNullOrEmpty(Condition))
           {
                // Condition is appended as it stands after "Where 1=1", so it must start with a
                // connector such as " And ".
                sqlstr += Condition;
           }
           // Descending InvitationID puts interview rounds ahead of open invitations, which carry
           // 0.
           sqlstr += " Order By A.InvitationID Desc ,A.ID Desc,A.JobID  ";
           DataTable dt = new DataTable();
           DataSource.Query(sqlstr, null, dt);
           return dt;
       }



        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Query(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // The current user goes to the stored procedure as @opUserID. The other parameters
            // come from the caller's table unchanged.
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_Interviews_Query", pl, dt);
            return dt;
        }

        /// <summary>
       /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
       public DataTable QueryForDetail(string Condition)
        {
            // Lists every interview round, not only the newest, with its department and reason
            // names. Unlike Query(string), no department-right filter is applied.
            string sqlstr = " Select A.*,U.Name,U.Mobile,U.Station ,U.post,\nP.ParamValueName StationName,U.BusinessName,A.NextID InterViewID, \nA.Remark InterViewRemark,\nSD.DepartmentName InvitationDepartmentName,U.IsPool,P2.ParamValueName InterviewStatusName,d.reasonName\nFrom \nHR_JobInterviews A WITH(NOLOCK)  \nLeft Join WEB_JobSeeker U WITH(NOLOCK) On A.JobID=U.Id \nLeft Join System_Department SD WITH(NOLOCK) On SD.DepartmentID=A.InvitationDepartmentID \nLeft Join System_ParamValue P On P.ParamTypeID='30' And U.Station=P.ParamValue \nLeft Join System_ParamValue P2 On P2.ParamTypeID='10401002' And A.Status=P2.ParamValue \n Left Join ( \n select B.ID,P2.ParamValueName ReasonName from HR_JobInterviews B WITH(NOLOCK) inner join System_ParamValue P2 On P2.ParamTypeID='1040051449' And B.Status=1 and B.Reason=P2.ParamValue  \nunion  \nselect C.ID,P3.ParamValueName ReasonName from HR_JobInterviews C WITH(NOLOCK) inner join System_ParamValue P3 On P3.ParamTypeID='1040051450' And C.Status=4 and C.Reason=P3.ParamValue  \n) D on \n d.id=A.id \n Where 1=1 \n";
            if (!string.IsNullOrEmpty(Condition))
            {
                sqlstr += Condition;
            }
            // Newest interview time first. ID and JobID break ties so the order stays stable.
            sqlstr += " Order By A.InterviewTime Desc,A.ID Desc,A.JobID  ";
            DataTable dt = new DataTable();
            DataSource.Query(sqlstr, null, dt);
            return dt;        
        }
    
        
    }
}
