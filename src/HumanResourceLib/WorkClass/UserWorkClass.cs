/*
 * Reads and writes staff shift schedules (HR_UserWorkClass) and the data tied to them: each user's
 * default work class, monthly remark and work-day rows, per-punch check result rows and a change
 * log. The write paths (Save, SaveClassLog, CheckSave) split a 'ζ'-separated parameter string into
 * records, turn each record into SQL text with the SaveXxx builder methods, and send the joined
 * batch in one DataSource call. The builders only return text, so any temp tables they insert into
 * must already be created earlier in the same batch. The remaining methods either run ad-hoc
 * queries with a caller-supplied condition or pass Hashtable entries to stored procedures. The
 * acting user comes from SystemUsers.UserID or from the web session's "UserID" value, read at call
 * time.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using System.Web;
using COSystemLib.Ado;
namespace HumanResourceLib.WorkClass
{
    /// <summary>
    /// Holds no fields, so instances are interchangeable. Methods that read
    /// HttpContext.Current.Session depend on a live web request with a session.
    /// </summary>
    public class UserWorkClass
    {
        public UserWorkClass()
        {
        }
        /// <summary>
        /// Each record is routed by which key it holds: WorkClassID sets the user's default class,
        /// Remark upserts the monthly remark, and any other record upserts or deletes one day's
        /// shift. All generated statements run together in a single Execute call.
        /// </summary>
        public ReturnCode Save(string Param)
        {
            ReturnCode rc = new ReturnCode();
            try
            {
                // Splitting on 'ζ' yields one serialized key/value record per piece, parsed below
                // by Str2HashTable.
                string[] PArray = Param.Split(new char[] { 'ζ' });

                StringBuilder SB = new StringBuilder();
                for (int i = 0; i < PArray.Length; i++)
                {
                    // The first blank piece ends parsing and later pieces are ignored. A trailing
                    // separator, as in "aζbζ", therefore only produces a harmless empty last
                    // piece.
                    if (PArray[i].Trim().Equals(string.Empty))
                    {
                        break;
                    }
                    Hashtable ht = PublicFunction.Str2HashTable(PArray[i]);
                    // The order of the checks matters: a record with both WorkClassID and Remark
                    // is handled only as a default-class change.
                    if (ht["WorkClassID"] != null)
                    {
                        SB.Append(SaveWorkClass(ht));
                    }
                    else if (ht["Remark"] != null)
                    {
                        SB.Append(SaveRemark(ht));
                    }
                    else
                    {
                        SB.Append(SaveClass(ht));
                    }
                }
                // If every builder returned empty text (for example, SaveWorkClass with UserID 0),
                // nothing is executed and the default ReturnCode is returned.
                if (SB.Length > 0)
                    rc = DataSource.Execute(SB.ToString(), null);
            }
            catch (Exception e)
            {
                // -100 marks a caught exception, including a NullReferenceException from a builder
                // reading a key the record lacks.
                rc.Code = -100;
                rc.Summary = e.Message;
            }
            return rc;
        }
        /// <summary>
        /// Same record routing as Save, but shift rows are staged into temp tables and merged in
        /// sets, with an operation log and optional check-result regeneration. The batch order is:
        /// create temp tables, stage records, snapshot current rows into #Data, write the log,
        /// delete/update/insert schedule rows, rebuild check results, merge remarks, drop tables.
        /// Everything is sent in one Execute call.
        /// </summary>
        public ReturnCode SaveClassLog(string Param)
        {
            ReturnCode rc = new ReturnCode();
            try
            {
                string[] PArray = Param.Split(new char[] { 'ζ' });

                StringBuilder SB = new StringBuilder();
                // Distinct set of user IDs from shift records. Only its Count is used afterwards:
                // it decides whether the #Data, log and merge SQL is emitted.
                Hashtable Users = new Hashtable();

                 // The three temp tables are created unconditionally. SaveClasslog and
                 // SaveRemarkLog only emit INSERTs into #UserClass and #Info, and the closing DROP
                 // statements expect all three tables to exist.
                 SB.Append(@"
                    declare @RecordID int
                    Create Table #UserClass(UserID bigint,ClassID bigint,DepartmentID varchar(50),PostID VARCHAR(50),BusinessID VARCHAR(50),WorkDate DateTime,CycIndex INT,TaskID int,ChangeID bigint,AssistID bigint,Remark  varchar(1000),RecordID BIGINT)
                    Create Table #Info(UserID bigint,CheckMonth int,WorkDay Money,Remark varchar(1000),DepartmentID varchar(50),CreateUserID BIGINT,ChangeID bigint,AssistID bigint)
                    Create Table #UserClassDetail(UserID BIGINT,CheckDate DATETIME,ClassID BIGINT,InOffTypeID INT,InOff INT,CheckTime VARCHAR(20),CheckTimeBegin VARCHAR(20),CheckTimeEnd VARCHAR(20))
                    ");

                 // The session check comes after the batch header is built but before anything is
                 // sent. An expired login returns Code -1 with a fixed message and leaves the
                 // database untouched.
                 if (SystemUsers.UserID <= 0)
                 {
                     rc.Code = -1;
                     rc.Summary = "登录已过期，您可以打开新窗口重新登陆，以避免当前页面工作数据丢失！";
                     return rc;
                 }
                 // Kept as text because it is concatenated directly into UpdateUserID values in
                 // the merge SQL below.
                 string UserID = SystemUsers.UserID.ToString();

                 // Set when any remark record is staged. The HR_WorkClassInfo merge is appended
                 // only in that case, so #Info is never read when it is empty.
                 bool isSaveRemark = false;
             

                for (int i = 0; i < PArray.Length; i++)
                {
                    if (PArray[i].Trim().Equals(string.Empty))
                    {
                        break;
                    }
                    // Each record becomes a Hashtable. Later code reads its keys with ToString(),
                    // so a missing key throws and is caught as -100.
                    Hashtable ht = PublicFunction.Str2HashTable(PArray[i]);
                    if (ht["WorkClassID"] != null)
                    {
                        SB.Append(SaveWorkClass(ht));
                    }
                    else if (ht["Remark"] != null)
                    {
                        SB.Append(SaveRemarkLog(ht));

                        isSaveRemark = true;
                    }
                    else
                    {
                        // The Users[Key] == null test keeps Hashtable.Add from throwing
                        // ArgumentException when the same user appears on several days.
                        string Key = PublicFuction.CNullToInt64(ht["UserID"]).ToString();
                        if (Users[Key] == null)
                        {
                            Users.Add(Key, Key);
                        }
                        SB.Append(SaveClasslog(ht));
                    }
                }

                // Copies the current HR_UserWorkClass rows for each staged user, date and
                // department into #Data before they change. GetUserWorkClassOperationLog compares
                // this snapshot with #UserClass, so this SELECT must precede both the log insert
                // and the delete/update below.
                if (Users.Count > 0)
                {
                    SB.Append(@"
                        Select 
                        b.* INTO #Data 
                        From #UserClass a 
                        inner join HR_UserWorkClass b WITH(NOLOCK) on b.UserID =a.UserID and b.WorkDate=a.WorkDate and B.departmentid=A.departmentid
                        ");
                }
                // Returns empty text when Users is empty, so #Data, which is created only above,
                // is never referenced in that case.
                SB.Append(GetUserWorkClassOperationLog(Users));
                // Rows match on UserID, WorkDate, ChangeID and AssistID, with NULL IDs compared as
                // 0. The DELETE runs first so rows staged with ClassID <= 0 are gone before the
                // UPDATE, which would otherwise write class 0 into them. The INSERT then adds only
                // unmatched rows with ClassID > 0. Example: staged class 0 with an existing row →
                // deleted; class 12 with an existing row → updated; class 12 with no row →
                // inserted; class 0 with no row → no change.
                if (Users.Count > 0)
                {
                    SB.Append(@"
                        Delete A WITH(ROWLOCK) From HR_UserWorkClass A 
                        Inner Join #UserClass B On A.UserID=B.UserID And A.WorkDate=B.WorkDate and isnull(A.ChangeID,0)=isnull(B.ChangeID,0)
                        and  isnull(A.AssistID,0)=isnull(B.AssistID,0)
                        WHERE ISNULL(B.ClassID,0)<=0

                        UPDATE B SET ClassID=A.ClassID,CycIndex=A.CycIndex,DepartmentID=A.DepartmentID,BusinessID=A.BusinessID,PostID=A.PostID,
                            UpdateDate=GetDate(),UpdateUserID='" + UserID + @"'
                        FROM #UserClass A
                        INNER JOIN HR_UserWorkClass B ON A.UserID=B.UserID AND A.WorkDate=B.WorkDate and isnull(A.ChangeID,0)=isnull(B.ChangeID,0)
                        and  isnull(A.AssistID,0)=isnull(B.AssistID,0)

                        Insert Into HR_UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycIndex,WorkDate,UpdateUserID,UpdateDate,ChangeID,AssistID)
                        Select A.UserID,A.DepartmentID,A.PostID,A.BusinessID,A.ClassID,A.CycIndex,A.WorkDate,
                            '" + UserID + @"',GETDATE(),A.ChangeID,A.AssistID
                        FROM #UserClass A
                        LEFT JOIN HR_UserWorkClass B ON A.UserID=B.UserID AND A.WorkDate=B.WorkDate and isnull(A.ChangeID,0)=isnull(B.ChangeID,0)
                        and  isnull(A.AssistID,0)=isnull(B.AssistID,0)
                        WHERE B.ID IS NULL AND A.ClassID>0");

                    SystemParamValue svp = new SystemParamValue();
                    // Check results are rebuilt only when this system parameter reads "1".
                    string isCalWorkCheck = svp.getParamValue("10401599", "1");
                    if (isCalWorkCheck.Equals("1"))
                    {
                        // Expands each staged shift into punch points from its class definition:
                        // on times 1–3 get InOffTypeID 1, 3, 5 with InOff 1, and off times 1–3 get
                        // 2, 4, 6 with InOff 2. Each time is prefixed by WorkDate moved by its
                        // day-offset column (0 for the first on time). For example, on day D with
                        // OffTime1Type 1, the first off time falls on D plus one. The WHERE on
                        // B.TypeID=1 also drops staged rows whose class has no matching
                        // definition, despite the LEFT JOIN.
                        SB.Append(@"	Insert Into #UserClassDetail(UserID,CheckDate,ClassID,InOffTypeID,InOff,CheckTime,CheckTimeBegin,CheckTimeEnd)
                            Select A.UserID,A.WorkDate,A.ClassID,B.InOffTypeID,B.InOff,
                                    CONVERT(VARCHAR(10),DATEADD(DAY,B.CheckTimeType,A.WorkDate),121)+' '+ B.Checktime AS CheckTime,
	                                CONVERT(VARCHAR(10),DATEADD(DAY,B.CheckTimeBeginType,A.WorkDate),121)+' '+ B.CheckBeginTime AS CheckTimeBegin,
	                                CONVERT(VARCHAR(10),DATEADD(DAY,B.CheckTimeEndType,A.WorkDate),121)+' '+ B.CheckEndTime AS CheckTimeEnd
                            FROM #UserClass A
                            LEFT JOIN (
                                SELECT ID,ClassID,ClassName,OnTime1 AS Checktime,OnTime1Begin AS CheckBeginTime,
	                            OnTime1End AS CheckEndTime,0 AS CheckTimeType,OnTime1BeginType AS CheckTimeBeginType,
	                            OnTime1EndType AS CheckTimeEndType,1 AS InOffTypeID,1 AS InOff,TypeID
	                            FROM HR_WorkClass WITH(NOLOCK)
	                            WHERE ISNULL(OnTime1,'')<>''
	                            UNION
	                            SELECT ID,ClassID,ClassName,OnTime2 AS Checktime,OnTime2Begin AS CheckBeginTime,
	                            OnTime2End AS CheckEndTime,OnTime2Type AS CheckTimeType,OnTime2BeginType AS CheckTimeBeginType,
	                            OnTime2EndType AS CheckTimeEndType ,3 AS InOffTypeID,1 AS InOff,TypeID
	                            FROM HR_WorkClass WITH(NOLOCK)
	                            WHERE ISNULL(OnTime2,'')<>''
	                            UNION
	                            SELECT ID,ClassID,ClassName,OnTime3 AS Checktime,OnTime3Begin AS CheckBeginTime,
	                            OnTime3End AS CheckEndTime,OnTime3Type AS CheckTimeType,OnTime3BeginType AS CheckTimeBeginType,
	                            OnTime3EndType AS CheckTimeEndType,5 AS InOffTypeID,1 AS InOff,TypeID
	                            FROM HR_WorkClass WITH(NOLOCK)
	                            WHERE ISNULL(OnTime3,'')<>''
	                            UNION
	                            SELECT ID,ClassID,ClassName,OffTime1 AS Checktime,OffTime1Begin AS CheckBeginTime,
	                            OffTime1End AS CheckEndTime,OffTime1Type AS CheckTimeType,OffTime1BeginType AS CheckTimeBeginType,
	                            OffTime1EndType AS CheckTimeEndType,2 AS InOffTypeID,2 AS InOff,TypeID
	                            FROM HR_WorkClass WITH(NOLOCK)
	                            WHERE ISNULL(OnTime1,'')<>''
	                            UNION
	                            SELECT ID,ClassID,ClassName,OffTime2 AS Checktime,OffTime2Begin AS CheckBeginTime,
	                            OffTime2End AS CheckEndTime,OffTime2Type AS CheckTimeType,OffTime2BeginType AS CheckTimeBeginType,
	                            OffTime2EndType AS CheckTimeEndType,4 AS InOffTypeID,2 AS InOff,TypeID
	                            FROM HR_WorkClass WITH(NOLOCK)
	                            WHERE ISNULL(OnTime2,'')<>''
	                            UNION
	                            SELECT ID,ClassID,ClassName,OffTime3 AS Checktime,OffTime3Begin AS CheckBeginTime,
	                            OffTime3End AS CheckEndTime,OffTime3Type AS CheckTimeType,OffTime3BeginType AS CheckTimeBeginType,
	                            OffTime3EndType AS CheckTimeEndType,6 AS InOffTypeID,2 AS InOff,TypeID
	                            from HR_WorkClass WITH(NOLOCK)
	                            WHERE ISNULL(OnTime3,'')<>''
                            ) B ON A.ClassID=B.ID
                           WHERE B.TypeID=1
                        ");

                        // Syncs HR_WorkCheckRecordResult for each staged user and date. It deletes
                        // results where the new class is <= 0 or whose punch type no longer
                        // appears in #UserClassDetail. It updates the remaining matches and clears
                        // RecordID, RecordTime, Result and late/early minutes so they are
                        // evaluated again. Finally it inserts punch points that have no result row
                        // yet.
                        SB.Append(@"
                        Delete A WITH(ROWLOCK) From HR_WorkCheckRecordResult A 
                        Inner Join #UserClass B On A.UserID=B.UserID And A.CheckDate=B.WorkDate 
                        LEFT JOIN #UserClassDetail C ON A.UserID=C.UserID AND A.CheckDate=C.CheckDate AND A.InOffTypeID=C.InOffTypeID
                        WHERE ISNULL(B.ClassID,0)<=0 OR C.UserID IS NULL

                        UPDATE B SET ClassID=A.ClassID,CheckDate=A.CheckDate,InOffTypeID=A.InOffTypeID,InOff=A.InOff,CheckTime=A.CheckTime,
                            CheckTimeBegin=A.CheckTimeBegin,CheckTimeEnd=A.CheckTimeEnd,RecordID=NULL,RecordTime=NULL,Result=0,LaterMinutes=0,
                            EarlyMinutes=0,UpdateTime=GetDate(),UpdateUserID='" + UserID + @"'
                        FROM #UserClassDetail A
                        INNER JOIN HR_WorkCheckRecordResult B ON A.UserID=B.UserID AND A.CheckDate=B.CheckDate AND A.InOffTypeID=B.InOffTypeID

                        Insert Into HR_WorkCheckRecordResult(UserID,ClassID,CheckDate,InOffTypeID,InOff,CheckTime,CheckTimeBegin,CheckTimeEnd,
                            CreateUserID,CreateTime,UpdateUserID,UpdateTime)
                        Select A.UserID,A.ClassID,A.CheckDate,A.InOffTypeID,A.InOff,A.CheckTime,A.CheckTimeBegin,A.CheckTimeEnd,
                            '" + UserID + @"',GETDATE(),'" + UserID + @"',GETDATE()
                        FROM #UserClassDetail A
                        LEFT JOIN HR_WorkCheckRecordResult B ON A.UserID=B.UserID AND A.CheckDate=B.CheckDate AND A.InOffTypeID=B.InOffTypeID
                        WHERE B.ID IS NULL AND A.ClassID>0");
                    }
                }

                // Upsert keyed on UserID, CheckMonth, ChangeID and AssistID with plain equality,
                // unlike the isnull(...,0) matching used for shifts, so a NULL on either side
                // never matches.
                if (isSaveRemark)
                {
                    SB.Append(@"
                        UPDATE B SET Remark=A.Remark,WorkDay=A.WorkDay,CreateUserID=A.CreateUserID,CreateTime=GetDate()
                        FROM #Info A
                        INNER JOIN HR_WorkClassInfo B ON A.UserID=B.UserID AND A.CheckMonth=B.CheckMonth and  A.ChangeID=B.ChangeID and A.AssistID=B.AssistID
                        
                        Insert Into HR_WorkClassInfo(UserID,CheckMonth,WorkDay,Remark,CreateUserID,DepartmentID,ChangeID,AssistID)
                        SELECT A.UserID,A.CheckMonth,A.WorkDay,A.Remark,A.CreateUserID,A.DepartmentID,A.ChangeID,A.AssistID
                        FROM #Info A
                        LEFT JOIN HR_WorkClassInfo B ON A.UserID=B.UserID AND A.CheckMonth=B.CheckMonth and  A.ChangeID=B.ChangeID and A.AssistID=B.AssistID
                        WHERE B.ID IS NULL
                    ");
                }

                


                // SB always holds at least the CREATE TABLE text here, so a logged-in call always
                // executes, and the DROPs close the batch.
                if (SB.Length > 0)
                {
                    SB.Append(@"
                       drop table  #UserClass 
                       drop table  #Info 
                       drop table  #UserClassDetail ");
                    rc = DataSource.Execute(SB.ToString(), null);
                }
            }
            catch (Exception e)
            {
                rc.Code = -100;
                rc.Summary = e.Message;
            }
            return rc;
        }

        /// <summary>
        /// 排班日志操作
        /// </summary>
        /// <param name="User"></param>
        /// <returns></returns>
        public StringBuilder GetUserWorkClassOperationLog(Hashtable User)
        {
            // Appends one INSERT into HR_UserWorkClassLog. Only the Hashtable's Count is read, and
            // the SQL depends on #UserClass and #Data already existing in the same batch, so it
            // fits only inside SaveClassLog after the #Data snapshot.
            StringBuilder Sb = new StringBuilder();
            if (User.Count == 0)
                return Sb;
            // The first half logs OperateType 2 for snapshot rows whose class or department
            // differs from the staged row, meaning replaced or removed. The second half logs
            // OperateType 1 for staged rows with ClassID > 0 that match no snapshot row, meaning
            // added. A class change therefore writes one row of each type. {0} is filled with the
            // operator's SystemUsers.UserID.
            Sb.Append(string.Format(@"
insert into HR_UserWorkClassLog(UserID,WorkDate,Summary,OperatorDate,DepartmentID,DepartmentName,AncestorName,
 WCUserID,WCUserName,WCClassID,WCClassName,OperateType,AncestorID,TaskID)
select distinct {0},BB.WorkDate,'[界面修改]',GETDATE(),U.DepartmentID,D.DepartmentName,D.AncestorName,
AA.UserID,U.UserName,aa.ClassID,TT.ClassName,2,D.AncestorID,aa.TaskID
From #UserClass BB
Inner Join #Data aa WITH(NOLOCK) On aa.UserID=BB.UserID And aa.WorkDate=BB.WorkDate 
Left Join HR_WorkClass tt WITH(NOLOCK) on aa.ClassID=tt.ID
LEFT JOIN System_Users U WITH(NOLOCK) ON AA.UserID = U.UserID
LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID
where not exists(select 1 from #UserClass bb where aa.UserID = bb.UserID and aa.WorkDate=bb.WorkDate and aa.ClassID=bb.ClassID and aa.DepartmentID=bb.DepartmentID)
UNION ALL
select distinct {0},AA.WorkDate,'[界面修改]',GETDATE(),U.DepartmentID,D.DepartmentName,D.AncestorName,
AA.UserID,U.UserName,aa.ClassID,TT.ClassName,1,D.AncestorID,aa.TaskID
from #UserClass aa
LEFT JOIN HR_WorkClass tt WITH(NOLOCK) on aa.ClassID=tt.ID 
LEFT JOIN System_Users U WITH(NOLOCK) ON AA.UserID = U.UserID
LEFT JOIN System_Department D WITH(NOLOCK) ON U.DepartmentID = D.DepartmentID
Where aa.ClassID>0
and not exists(select 1 from #Data bb where aa.UserID = bb.UserID and aa.WorkDate=bb.WorkDate and aa.ClassID=bb.ClassID and aa.DepartmentID=bb.DepartmentID)
", SystemUsers.UserID));
            return Sb;
        }
        /// <summary>
        /// Produces an UPDATE of System_Users.WorkClassID. A WorkClassID &lt;= 0 writes NULL, and a
        /// UserID &lt;= 0 produces empty text, which Save then skips.
        /// </summary>
        public StringBuilder SaveWorkClass(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            Int64 UserID = PublicFuction.CNullToInt64(ht["UserID"].ToString());
            Int64 WorkClassID = PublicFuction.CNullToInt64(ht["WorkClassID"].ToString());
            if (UserID > 0)
            {
                Sb.Append(@" Update System_Users 
		Set WorkClassID=" + (WorkClassID > 0 ? WorkClassID.ToString() : "Null") + @" 
	Where UserID=" + UserID + @"  
");
            }
            return Sb;
        }
        /// <summary>
        /// Builds a direct one-day upsert or delete for HR_UserWorkClass, used by Save. Existence
        /// is tested on UserID and WorkDate only, so department, ChangeID and AssistID do not
        /// separate rows here.
        /// </summary>
        public StringBuilder SaveClass(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            string UserID = PublicFuction.CNullToInt64(ht["UserID"].ToString()).ToString();
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            string BusinessID =PublicFunction.IsNull(PublicFuction.CStrToSqlStr(ht["BusinessID"].ToString()));
            string PostID = PublicFuction.CStrToSqlStr(ht["PostID"].ToString());
            string ClassID = PublicFuction.CStrToSqlStr(ht["ClassID"].ToString());
            int CycIDX = PublicFuction.CNullToInt(ht["CycIDX"].ToString());
            string Date = PublicFuction.CNullToDate(ht["Date"], "yyyy-MM-dd");
            // Falls back to -1 as the updating user when the session has no UserID.
            string CreateUserID =HttpContext.Current.Session["UserID"] != null ? HttpContext.Current.Session["UserID"].ToString() : "-1";
            // A ClassID that converts to a positive number writes the shift. Zero or below deletes
            // that day's row instead.
            if (PublicFuction.CNullToInt(ClassID) > 0)
            {
                Sb.Append(@"IF Exists(select 1 From HR_UserWorkClass WITH(NOLOCK) Where UserID=" + UserID + @" And WorkDate='" + Date + @"' ) 
Begin 
 Update HR_UserWorkClass 
		Set ClassID=" + ClassID + @",CycIndex=" + CycIDX + @",
          DepartmentID='" + DepartmentID + @"',BusinessID=" + BusinessID + @",PostID='" + PostID + @"',
          UpdateDate=GetDate(),UpdateUserID=" + CreateUserID + @"
	Where UserID=" + UserID + @"  And WorkDate='" + Date + @"'  
End 
Else 
Begin
	Insert Into HR_UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycIndex,WorkDate,UpdateUserID,UpdateDate) 
	Select " + UserID + ",'" + DepartmentID + "','" + PostID + "'," + BusinessID + "," + ClassID + "," + CycIDX + ",'" + Date + "'," + CreateUserID + @",GetDate() 
End 
");
            }
            else
            {
                Sb.Append(@"Delete HR_UserWorkClass Where UserID=" + UserID + @" And WorkDate='" + Date + @"'  
");
            }
            return Sb;
        }
        /// <summary>
        /// Emits no statement against real tables, only one INSERT into #UserClass. It is usable
        /// only inside the SaveClassLog batch that creates that table.
        /// </summary>
        public StringBuilder SaveClasslog(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            string UserID = PublicFuction.CNullToInt64(ht["UserID"].ToString()).ToString();
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            string BusinessID = PublicFunction.IsNull(PublicFuction.CStrToSqlStr(ht["BusinessID"].ToString()));
            string PostID = PublicFuction.CStrToSqlStr(ht["PostID"].ToString());
            Int64 ChangeID = PublicFuction.CNullToInt64(ht["ChangeID"].ToString());
            Int64 AssistID = PublicFuction.CNullToInt64(ht["AssistID"].ToString());
            string ClassID = PublicFuction.CStrToSqlStr(ht["ClassID"].ToString());
            int CycIDX = PublicFuction.CNullToInt(ht["CycIDX"].ToString());
            string Date = PublicFuction.CNullToDate(ht["Date"], "yyyy-MM-dd");
            string CreateUserID = SystemUsers.UserID.ToString();
            Sb.Append("	Insert Into #UserClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycIndex,WorkDate,ChangeID,AssistID)");
            // ClassID is converted to a number and written quoted, so SQL Server converts the text
            // into the bigint column. ChangeID and AssistID are always numeric here (never NULL),
            // and the merge treats 0 like NULL.
            Sb.Append("	Select " + UserID + ",'" + DepartmentID + "','" + PostID + "'," + BusinessID + ",'" + PublicFuction.CNullToInt(ClassID) + "'," + CycIDX + ",'" + Date + "'," + ChangeID + "," + AssistID + " \n");
            return Sb;
        }

        /// <summary>
        /// Immediate upsert of a monthly remark and work-day count, used by Save. It is keyed on
        /// UserID, DepartmentID and CheckMonth.
        /// </summary>
        public StringBuilder SaveRemark(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            string UserID = PublicFuction.CNullToInt64(ht["UserID"].ToString()).ToString();
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            string Remark = PublicFuction.CStrToSqlStr(ht["Remark"].ToString());
            decimal WorkDay = PublicFuction.CNullToDec(ht["WorkDay"].ToString());
            // CheckMonth is stored as the "yyyyMM" text of this date, so any day in a given month
            // maps to the same key.
            DateTime CheckMonth = PublicFuction.CNullToDate(ht["CheckMonth"]);
            Int64 CreateUserID = SystemUsers.UserID;

            Sb.Append(@"IF Exists(select 1 From HR_WorkClassInfo WITH(NOLOCK) Where UserID=" + UserID + @" AND DepartmentID='" + DepartmentID + @"' And CheckMonth='" + CheckMonth.ToString("yyyyMM") + @"' ) 
Begin 
 Update HR_WorkClassInfo 
		Set Remark='" + Remark + @"',WorkDay=" + WorkDay.ToString() + @",CreateUserID=" + CreateUserID + @",CreateTime=GetDate()
	Where UserID=" + UserID + @" AND DepartmentID='" + DepartmentID + @"' And CheckMonth='" + CheckMonth.ToString("yyyyMM") + @"' 
End 
Else 
Begin
	Insert Into HR_WorkClassInfo(UserID,CheckMonth,WorkDay,Remark,CreateUserID,DepartmentID) 
	Select " + UserID + ",'" + CheckMonth.ToString("yyyyMM") + "'," + WorkDay.ToString() + ",'" + Remark + "'," + CreateUserID + ",'" + DepartmentID + "' \n" +
@"End 
");
            return Sb;
        }

        /// <summary>
        /// Stages a remark row into #Info for SaveClassLog, which merges it only when isSaveRemark
        /// is set. Unlike SaveRemark, the later merge keys on ChangeID and AssistID instead of
        /// DepartmentID.
        /// </summary>
        public StringBuilder SaveRemarkLog(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            string UserID = PublicFuction.CNullToInt64(ht["UserID"].ToString()).ToString();
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            string Remark = PublicFuction.CStrToSqlStr(ht["Remark"].ToString());
            decimal WorkDay = PublicFuction.CNullToDec(ht["WorkDay"].ToString());
            DateTime CheckMonth = PublicFuction.CNullToDate(ht["CheckMonth"]);
            Int64 ChangeID = PublicFuction.CNullToInt64(ht["ChangeID"].ToString());
            Int64 AssistID = PublicFuction.CNullToInt64(ht["AssistID"].ToString());
            Int64 CreateUserID = SystemUsers.UserID;

            Sb.Append(@"Insert Into #Info(UserID,CheckMonth,WorkDay,Remark,CreateUserID,DepartmentID,ChangeID,AssistID) 
	Select " + UserID + ",'" + CheckMonth.ToString("yyyyMM") + "'," + WorkDay.ToString() + ",'" + Remark + "'," + CreateUserID + ",'" + DepartmentID + "'," + ChangeID + "," + AssistID + " \n" 
);
            return Sb;
        }


        /// <summary>
        /// Returns the users' schedule rows inside an inclusive date range, joined with class times
        /// and department names.
        /// </summary>
        public DataTable Query(string UserID, DateTime BeginDate, DateTime EndDate)
        {
            // Strips the list down to digits, commas and hyphens before it is placed inside
            // IN(...).
            UserID = SafeIdList(UserID);
            // Department and post come from the assist detail when AssistID is set, otherwise from
            // the change detail when ChangeID is set. Each falls back to the user's current values
            // when the detail row is missing.
            string Sql = @"Select A.UserID,case when A.AssistID is not null then isnull(E.DepartmentID,u.DepartmentID) when A.ChangeID is not null then isnull(F.NewDep,u.DepartmentID) else u.DepartmentID end as DepartmentID, 
 case when A.AssistID is not null then isnull(E.Post,u.Post) when A.ChangeID is not null then isnull(F.NewPost,u.Post) else u.Post end as PostID, 
A.BusinessID,A.AssistID,A.ChangeID, 
A.WorkDate,A.ClassID,A.CycIndex,A.IsCheck,
W.ClassShortName,W.ClassName,W.TypeID, 
W.OnTime1,W.OffTime1,D.AncestorName,D.DepartmentName,W.OnTime2, 
W.OffTime2,W.OnTime3,W.OffTime3,W.OnTime1Type,W.OffTime1Type,W.OnTime2Type, 
W.OffTime2Type,W.OnTime3Type,W.OffTime3Type 
From HR_UserWorkClass A WITH(NOLOCK) 
Left Join HR_WorkClass W WITH(NOLOCK) On A.ClassID=W.ID 
Left Join system_users u WITH(NOLOCK) On A.userid=u.userid 
Left Join System_Department D WITH(NOLOCK) On W.DepartmentID=D.DepartmentID 
Left Join HR_Assist_Detail E WITH(NOLOCK) On A.AssistID=E.ID 
Left Join HR_ChangeDetail F WITH(NOLOCK) On A.ChangeID=F.ID 
";
            // An empty list becomes IN(-1). The date bounds are written as dates only, and both
            // ends are included.
            Sql += @"Where 1=1 And A.UserID IN(" + (UserID.Length > 0 ? UserID : "-1") + @") 
And A.WorkDate>='" + BeginDate.ToString("yyyy-MM-dd") + "' And A.WorkDate<='" + EndDate.ToString("yyyy-MM-dd") + "' \n";
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        public ReturnCode LoadExcel(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            return DataSource.RunProc("HR_WorkClass_LoadExcel", pl);
        }
        /// <summary>
        /// The condition is appended after "Where 1=1", so it must begin with a connective such as
        /// "And" and may refer to alias A.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string Sql = @"Select A.* From HR_UserWorkClass A WITH(NOLOCK) 
 Where 1=1 
";
            Sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        public DataTable QueryWorkClass(Hashtable ht)
        {
            ParameterList pl = new ParameterList();
            IDictionaryEnumerator EnumSet = ht.GetEnumerator();
            while (EnumSet.MoveNext())
            {
                pl.addParameter(EnumSet.Key.ToString(), SqlDbType.VarChar, 99000, EnumSet.Value.ToString());
            }
            // Reads the operator straight from the session, so a session without UserID throws
            // here.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_WorkClass_Query", pl, dt);
            return dt;
        }
        /// <summary>
        /// 排班复制
        /// </summary>
        /// <param name="ht">需要复制的时间段</param>
        /// <returns></returns>
        public ReturnCode CopyUser(Hashtable ht, out DataTable dt)
        {
            // Copies another user's schedule for the given period. The result table is handed back
            // through dt.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);

            pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_WorkClass_CopyUser", pl, dt);
            // Exactly one result row is taken as a status row and passed to Data2Code, which may
            // rewrite rc. Any other row count leaves rc as the procedure returned it.
            if (dt.Rows.Count == 1)
                PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 排班复制（原来排班）
        /// </summary>
        /// <param name="ht">需要复制的时间段</param>
        /// <returns></returns>
        public ReturnCode Copy(Hashtable ht)
        {
            // Same parameter building as QueryWorkClass(Hashtable), but the target is the copy
            // procedure.
            ParameterList pl = new ParameterList();
            IDictionaryEnumerator EnumSet = ht.GetEnumerator();
            while (EnumSet.MoveNext())
            {
                pl.addParameter(EnumSet.Key.ToString(), SqlDbType.VarChar, 99000, EnumSet.Value.ToString());
            }
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_WorkClass_Copy", pl, dt);
            // Only a single-row result is treated as status, the same rule as CopyUser.
            if (dt.Rows.Count == 1)
                PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 生成审批排班
        /// </summary>
        /// <param name="ht">需要复制的时间段</param>
        /// <returns></returns>
        public ReturnCode LoadClass(Hashtable ht)
        {
            // Calls the same procedure as Copy(Hashtable) but reads its result differently.
            ParameterList pl = new ParameterList();
            IDictionaryEnumerator EnumSet = ht.GetEnumerator();
            while (EnumSet.MoveNext())
            {
                pl.addParameter(EnumSet.Key.ToString(), SqlDbType.VarChar, 99000, EnumSet.Value.ToString());
            }
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_WorkClass_Copy", pl, dt);
            // When rows come back, Data2Code runs first. If the code is still non-negative, the
            // first cell of the first row becomes both Code and Summary; for example, a cell of 37
            // gives Code 37 and Summary "37".
            if (dt.Rows.Count > 0)
            {
                PublicFunction.Data2Code(dt, ref rc);
                if (rc.Code >= 0)
                {
                    rc.Code = PublicFuction.CNullToInt(dt.Rows[0][0]);
                    rc.Summary = PublicFuction.CNullToInt(dt.Rows[0][0]).ToString();
                }
            }
            else
            {
                // An empty result is an error only when @TrialMonth was supplied. The message says
                // there is no schedule data in the department to submit for approval. Without that
                // key, rc stays as the procedure returned it.
                if (ht["@TrialMonth"] != null)
                {
                    rc.Code = -100;
                    rc.Summary = "当前部门范围内没有排班数据可以提交审批！";
                }
            }
            return rc;
        }
        /// <summary>
        /// 生成审批流程
        /// </summary>
        /// <param name="ht">需要复制的时间段</param>
        /// <returns></returns>
        public ReturnCode CopyProcess(Hashtable ht)
        {
            // The operator goes in as @CreateUserID, and Data2Code runs even when no rows come
            // back.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@CreateUserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("HR_WorkClass_CopyProcess", pl, dt);
            PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }
        /// <summary>
        /// 排班变更
        /// </summary>
        /// <returns></returns>
        public ReturnCode AddWorkClass(string BeginCyc, string CycClassID, string CycID, DateTime BeginDate, DateTime EndDate, string UserID)
        {
            // Rebuilds schedules from a class cycle. It deletes the users' rows from BeginDate to
            // EndDate inclusive, then fills day by day: first the leftover entries of the previous
            // round (BeginCyc), then CycClassID repeated until EndDate. Department, post and
            // business come from each user's current System_Users row.
            UserID = SafeIdList(UserID);
            CycID = SafeIdList(CycID);
            ReturnCode rc = new ReturnCode();
            StringBuilder Sb = new StringBuilder();
            Sb.Append(@"Delete HR_UserWorkClass Where UserID IN(" + UserID + @") 
And DateDiff(Day,WorkDate,'" + BeginDate.ToString("yyyy-MM-dd") + @"')<=0 
And  DateDiff(Day,WorkDate,'" + EndDate.ToString("yyyy-MM-dd") + @"')>=0 
");
            // Example: BeginCyc "3,0", CycClassID "5,6" and a five-day range give day 1 class 3,
            // day 2 no row, then 5, 6, 5.
            string[] CycWork = BeginCyc.Split(new char[] { ',' });//上一轮余下
            // Stops at EndDate even if leftover entries remain.
            for (int i = 0; i < CycWork.Length && BeginDate <= EndDate; i++)
            {
                // Only entries that convert to a positive number insert a row. "0" leaves the day
                // without a schedule row.
                if (!CycWork[i].Equals(string.Empty) && PublicFuction.CNullToInt(CycWork[i]) > 0)
                {
                    string ClassID = CycWork[i].Trim();
                    Sb.Append(@"Insert Into HR_UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycWorkClassID,WorkDate,UpdateUserID)
Select A.UserID,A.DepartmentID,A.Post,A.Business, 
" + ClassID + "," + CycID + @",'" + BeginDate.ToString("yyyy-MM-dd") + "'," + (HttpContext.Current.Session["UserID"] != null ? HttpContext.Current.Session["UserID"].ToString() : "0") + @" 
 From System_Users A WITH(NOLOCK) Where A.UserID IN(" + UserID + @") 
");
                }
                // Empty entries, such as the one from a trailing comma, are skipped without using
                // up a day. Any non-empty entry, including "0", moves to the next day.
                if (!CycWork[i].Equals(string.Empty))
                    BeginDate = BeginDate.AddDays(1);
            }
            string[] CycClass = CycClassID.Split(new char[] { ',' });
            int Idx = 0;
            while (BeginDate <= EndDate)
            {
                string ClassID = CycClass[Idx];
                // A non-positive cycle entry still uses up its day at the increment below.
                if (PublicFuction.CNullToInt(ClassID) > 0)
                {
                    Sb.Append(@"Insert Into HR_UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycWorkClassID,WorkDate,UpdateUserID)
Select A.UserID,A.DepartmentID,A.Post,A.Business, 
" + ClassID + "," + CycID + @",'" + BeginDate.ToString("yyyy-MM-dd") + "'," + (HttpContext.Current.Session["UserID"] != null ? HttpContext.Current.Session["UserID"].ToString() : "0") + @" 
 From System_Users A WITH(NOLOCK) Where A.UserID IN(" + UserID + @") 
");
                }
                BeginDate = BeginDate.AddDays(1);
                // Wraps to the first entry after the last one, so the cycle repeats.
                Idx = Idx < CycClass.Length - 1 ? Idx + 1 : 0;
            }
            // All deletes and inserts go to the database as one Execute call.
            rc = DataSource.Execute(Sb.ToString(), null);
            return rc;
        }
        /// <summary>
        /// Copies the users' schedule rows from one date range to another, shifting each WorkDate
        /// by the gap between the two start dates.
        /// </summary>
        public ReturnCode Copy(DateTime FromBeginDate, DateTime FromEndDate, DateTime ToBeginDate, DateTime ToEndDate, string UserID)
        {
            UserID = SafeIdList(UserID);
            ReturnCode rc = new ReturnCode();
            StringBuilder Sb = new StringBuilder();
            // The source length is clipped to the target length. For example, a 7-day source
            // (FromDays 6) into a 3-day target (ToDays 2) moves @FromEndDate to FromBegin+2, so
            // only three source days are copied. Target days beyond a shorter source stay empty
            // because the whole target range is deleted first.
            Sb.Append(@" Declare @FromDays int,@ToDays int,@DiffDays int
Select @FromDays=DateDiff(Day,@FromBeginDate,@FromEndDate),@ToDays=DateDiff(Day,@ToBeginDate,@ToEndDate),@DiffDays=DateDiff(Day,@FromBeginDate,@ToBeginDate) 
Select @FromDays=Case When @FromDays>@ToDays Then @ToDays Else @FromDays End 
Select @FromEndDate=DateAdd(Day,@FromDays,@FromBeginDate) 
Delete HR_UserWorkClass Where UserID IN(" + UserID + @") And  DateDiff(Day,WorkDate,@ToBeginDate)<=0 And  DateDiff(Day,WorkDate,@ToEndDate)>=0 

Insert Into HR_UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycWorkClassID,WorkDate,UpdateUserID) 
 Select  A.UserID,A.DepartmentID,A.Post,A.Business,D.ClassID,D.CycWorkClassID,DateAdd(Day,@DiffDays,D.WorkDate),@UserID 
 From HR_UserWorkClass D WITH(NOLOCK) 
Left Join System_Users A WITH(NOLOCK) On D.UserID=A.UserID 
 Where D.UserID IN(" + UserID + @")  
 And D.WorkDate>=@FromBeginDate And  D.WorkDate<=@FromEndDate 
");
            // The dates are passed as yyyy-MM-dd text parameters. The batch itself reassigns
            // @FromEndDate after clipping.
            ParameterList pl = new ParameterList();
            pl.addParameter("@FromBeginDate", SqlDbType.VarChar, 0, FromBeginDate.ToString("yyyy-MM-dd"));
            pl.addParameter("@FromEndDate", SqlDbType.VarChar, 0, FromEndDate.ToString("yyyy-MM-dd"));
            pl.addParameter("@ToBeginDate", SqlDbType.VarChar, 0, ToBeginDate.ToString("yyyy-MM-dd"));
            pl.addParameter("@ToEndDate", SqlDbType.VarChar, 0, ToEndDate.ToString("yyyy-MM-dd"));
            // The session user becomes UpdateUserID, or "0" when the session has none.
            pl.addParameter("@UserID", SqlDbType.VarChar, 0, (HttpContext.Current.Session["UserID"] != null ? HttpContext.Current.Session["UserID"].ToString() : "0"));
            rc = DataSource.Execute(Sb.ToString(), pl);
            pl.clareParameters();
            return rc;
        }
        public DataTable QueryWorkClass(string Condition)
        {
            // Returns class definitions (B.*) rather than schedule rows. Each matching schedule
            // row yields one row, so repeated classes repeat, and a row with no matching class
            // yields NULLs.
            string Sql = @"Select B.* From HR_UserWorkClass A WITH(NOLOCK) 
 LEFT JOIN HR_WorkClass B WITH(NOLOCK) ON A.ClassID=B.ID 
 Where 1=1 
";
            Sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        public DataTable QueryUserWorkClass(Int64 UserID, string Condition)
        {
            // The user filter sits inside derived table A. Condition is appended after "Where 1=1"
            // and may refer to A's UserID, ClassID and WorkDate or to B's columns.
            string Sql = @"Select A.*, B.* From ( Select UserID,ClassID,WorkDate From HR_UserWorkClass WITH(NOLOCK) Where UserID=" + UserID + @" ) A  
 LEFT JOIN HR_WorkClass B WITH(NOLOCK) ON A.ClassID=B.ID 
 Where 1=1 
";
            Sql += Condition;
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        /// <summary>
        /// Validates a submitted month grid, saves the valid rows and returns the rows that failed
        /// the rest-gap rule. A negative result code is raised as an exception instead of being
        /// returned.
        /// </summary>
        public DataTable CheckSave(string Param, string Month)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            try
            {
                // Turns Month into the number 100 × year + month, so month 7 of a year ends in
                // "07".
                int CheckMonth = PublicFuction.CNullToDate(Month).Year * 100 + PublicFuction.CNullToDate(Month).Month;
                string[] PArray = Param.Split(new char[] { 'ζ' });

                StringBuilder SB = new StringBuilder();
                // TypeID 0 marks submitted rows, and TypeID 1 marks stored rows loaded only for
                // comparison. IsError flags rows that break the rest-gap rule.
                SB.Append(@"CREATE TABLE #UserWorkClass ( 
 ID				BIGINT IDENTITY(1,1), 
 UserID			BIGINT, 
 DepartmentID	varchar(50), 
 BusinessID		varchar(50), 
 PostID			varchar(50), 
 WorkDate		DATETIME, 
 ClassID		BIGINT, 
 CycIndex		BIGINT, 
 ontime1		DATETIME, 
 ontime2		DATETIME, 
 ontime3		DATETIME, 
 offtime1		DATETIME, 
 offtime2		DATETIME, 
 offtime3		DATETIME, 
 ontime			DATETIME, 
 offtime		DATETIME, 
 R				INT, 
 C				INT, 
 TypeID          INT DEFAULT 0, 
 IsError		INT DEFAULT 0 
 )
");
                // The unique index makes a repeated user, date and class in the submission fail
                // the batch.
                SB.Append(@"create unique index UserWorkClass_idx1 on #UserWorkClass ( UserID,WorkDate,ClassID)");
                for (int i = 0; i < PArray.Length; i++)
                {
                    if (PArray[i].Trim().Equals(string.Empty))
                    {
                        break;
                    }
                    Hashtable ht = PublicFunction.Str2HashTable(PArray[i]);
                    // Each record becomes one INSERT into #UserWorkClass.
                    SB.Append(SaveCheckClass(ht));
                }


                SB.Append(@"Declare @Sql Varchar(max)='' 
");
                SB.Append(@"Declare @BeginDate Varchar(20)='' 
");
                SB.Append(@"Declare @EndDate Varchar(30)='' 
");
                // The procedure writes the month's period bounds into @BeginDate and @EndDate as
                // text.
                SB.Append(@"exec HR_MonthClosing_GetDate @Month=" + CheckMonth + @",@BeginDate=@BeginDate output,@EndDate=@EndDate output  
");

                // The query is assembled as text so the period bounds can be embedded as literals.
                // It selects stored rows for the submitted users from one day before the period to
                // one day after, leaving out dates already in the submission.
                SB.Append(@"Select @Sql='SELECT A.UserID,A.ClassID,A.WorkDate,1 
 FROM HR_UserWorkClass A WITH(NOLOCK) 
 LEFT JOIN #UserWorkClass B on A.UserID=B.UserID and A.WorkDate=B.WorkDate 
 Where A.WorkDate >= DATEADD(D,-1,'''+@BeginDate+''') And A.WorkDate <=DATEADD(D,1,'''+@EndDate+''') 
 and B.ID is null and A.UserID in(select distinct UserID from #UserWorkClass )' 
");
                // The trailing constant 1 fills TypeID, so these stored rows take part in the
                // rest-gap check but are never written back.
                SB.Append(@"Insert Into #UserWorkClass(UserID,ClassID,WorkDate,TypeID) 
Exec(@Sql) 
");
                // Gives each row with a class real on/off datetimes. A missing on time becomes
                // '9999-12-31' and a missing off time '1900-01-01', so an empty slot never wins
                // the earliest or latest comparison below.
                SB.Append(@" Update A set  
 ontime1=CASE WHEN B.OnTime1 IS NULL THEN '9999-12-31' ELSE DATEADD(D,B.OnTime1Type,CONVERT(VARCHAR(20),A.WorkDate,23) + ' ' + B.OnTime1) END, 
 ontime2=CASE WHEN B.OnTime2 IS NULL THEN '9999-12-31' ELSE DATEADD(D,B.OnTime2Type,CONVERT(VARCHAR(20),A.WorkDate,23) + ' ' + B.OnTime2) END, 
 ontime3=CASE WHEN B.OnTime3 IS NULL THEN '9999-12-31' ELSE DATEADD(D,B.OnTime3Type,CONVERT(VARCHAR(20),A.WorkDate,23) + ' ' + B.OnTime3) END, 
 offtime1=CASE WHEN B.OffTime1 IS NULL THEN '1900-01-01' ELSE DATEADD(D,B.OffTime1Type,CONVERT(VARCHAR(20),A.WorkDate,23) + ' ' + B.OffTime1) END, 
 offtime2=CASE WHEN B.OffTime2 IS NULL THEN '1900-01-01' ELSE DATEADD(D,B.OffTime2Type,CONVERT(VARCHAR(20),A.WorkDate,23) + ' ' + B.OffTime2) END, 
 offtime3=CASE WHEN B.OffTime3 IS NULL THEN '1900-01-01' ELSE DATEADD(D,B.OffTime3Type,CONVERT(VARCHAR(20),A.WorkDate,23) + ' ' + B.OffTime3) END 
 From #UserWorkClass A 
 LEFT JOIN dbo.HR_WorkClass B WITH(NOLOCK) ON A.ClassID=B.ID 
 Where ISNULL(A.ClassID,0)>0 ");

                // ontime is the earliest of the three starts and offtime the latest of the three
                // ends. Because the comparisons are strict, a class with no on times at all (three
                // equal placeholders) gets a NULL ontime.
                SB.Append(@"Update #UserWorkClass Set 
 ontime= case when ontime1<ontime2 and ontime1<ontime3 then ontime1 
 when ontime2<ontime1 and ontime2<ontime3 then ontime2 
 when ontime3<ontime1 and ontime3<ontime2 then ontime3 end, 
 offtime= case when offtime1>offtime2 and offtime1>offtime3 then offtime1 
 when offtime2>offtime1 and offtime2>offtime3 then offtime2 
 when offtime3>offtime1 and offtime3>offtime2 then offtime3 end 
 Where ISNULL(ClassID,0)>0 ");

                // Flags both rows of any pair for one user where the later-dated row starts less
                // than 480 minutes (8 hours) after the other ends. Overlaps give negative minutes
                // and count too. For example, an end at 22:00 and a start at 05:00 the next day is
                // 420 minutes, so both rows are flagged. Stored TypeID 1 rows can cause submitted
                // rows to be flagged.
                SB.Append(@"UPDATE #UserWorkClass SET IsError=1 
 WHERE ID IN( 
 SELECT A.ID FROM #UserWorkClass A 
 LEFT JOIN #UserWorkClass B ON A.UserID=B.UserID AND A.ID <> B.ID AND A.WorkDate<=B.WorkDate 
 WHERE DATEDIFF(Minute,A.offtime,B.ontime) < 480 AND ISNULL(A.CLassID,0)>0 AND ISNULL(B.ClassID,0)>0  
 union 
 SELECT B.ID FROM #UserWorkClass A 
 LEFT JOIN #UserWorkClass B ON A.UserID=B.UserID AND A.ID <> B.ID AND A.WorkDate<=B.WorkDate 
 WHERE DATEDIFF(Minute,A.offtime,B.ontime) < 480 AND ISNULL(A.CLassID,0)>0 AND ISNULL(B.ClassID,0)>0 
) 
");


                // Inserts submitted, unflagged rows with a class for dates that have no stored row
                // yet.
                SB.Append(@"Insert Into HR_UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycIndex,WorkDate,UpdateUserID,UpdateDate) 
	Select A.UserID,A.DepartmentID,A.PostID,A.BusinessID,A.ClassID,A.CycIndex,A.WorkDate, 
" + SystemUsers.UserID.ToString() + @",GetDate() 
 From  #UserWorkClass A 
 LEFT JOIN HR_UserWorkClass B ON A.UserID=B.UserID AND A.WorkDate=B.WorkDate 
 Where ISNULL(A.ClassID,0)>0 AND ISNULL(A.TypeID,0)=0 AND ISNULL(A.IsError,0)=0 AND B.ID IS NULL 
");

                // Runs after the INSERT, so it also rewrites the rows just inserted with the same
                // values.
                SB.Append(@" Update A 
		Set ClassID=B.ClassID ,CycIndex=B.CycIndex ,
          DepartmentID=B.DepartmentID,BusinessID=B.BusinessID,PostID=B.PostID,
          UpdateDate=GetDate(),UpdateUserID=" + SystemUsers.UserID.ToString() + @"
 From  HR_UserWorkClass A 
 inner JOIN #UserWorkClass B ON A.UserID=B.UserID AND A.WorkDate=B.WorkDate 
	Where ISNULL(B.ClassID,0)>0 AND ISNULL(B.TypeID,0)=0 AND ISNULL(B.IsError,0)=0 
");
                // A submitted ClassID of 0 or NULL clears that user's stored row for the date,
                // unless the row was flagged.
                SB.Append(@"Delete From HR_UserWorkClass Where ID in( 
	Select B.ID 
 From  #UserWorkClass A 
 inner JOIN HR_UserWorkClass B ON A.UserID=B.UserID AND A.WorkDate=B.WorkDate 
 Where ISNULL(A.ClassID,0)=0 AND ISNULL(A.TypeID,0)=0 AND ISNULL(A.IsError,0)=0 )
");
                // Only flagged rows with positive R and C, which come from the submitted records,
                // are returned, so stored comparison rows never appear.
                SB.Append(@"select * from #UserWorkClass Where IsError=1 and isnull(R,0)>0 and Isnull(C,0)>0 
");
                SB.Append(@"Drop Table #UserWorkClass 
");
                if (SB.Length > 0)
                {
                    rc = DataSource.Query(SB.ToString(), null, dt);
                }
            }
            catch (Exception e)
            {
                rc.Code = -100;
                rc.Summary = e.Message;
            }
            // Callers receive either the flagged rows or an exception carrying the summary.
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            return dt;
        }
        /// <summary>
        /// Every value, ClassID, CycIDX, R and C included, is written as a quoted literal and
        /// converted by SQL Server to the temp table's column types.
        /// </summary>
        public StringBuilder SaveCheckClass(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            string UserID = PublicFuction.CStrToSqlStr(ht["UserID"].ToString());
            string DepartmentID = PublicFuction.CStrToSqlStr(ht["DepartmentID"].ToString());
            string BusinessID =PublicFunction.IsNull(PublicFuction.CStrToSqlStr(ht["BusinessID"].ToString()));
            string PostID = PublicFuction.CStrToSqlStr(ht["PostID"].ToString());
            string ClassID = PublicFuction.CStrToSqlStr(ht["ClassID"].ToString());
            int CycIDX = PublicFuction.CNullToInt(ht["CycIDX"].ToString());
            string Date = PublicFuction.CNullToDate(ht["Date"], "yyyy-MM-dd");
            string R = PublicFuction.CStrToSqlStr(ht["R"].ToString());
            string C = PublicFuction.CStrToSqlStr(ht["C"].ToString());
            Sb.Append(@"	Insert Into #UserWorkClass(UserID,DepartmentID,PostID,BusinessID,ClassID,CycIndex,WorkDate,R,C) 
	Select '" + UserID + @"','" + DepartmentID + @"','" + PostID + @"'," + BusinessID + @",'" + ClassID + @"','" + CycIDX + @"','" + Date + @"','" + R + @"','" + C + @"' 
");

            return Sb;
        }

        public ReturnCode Del(Hashtable ht)
        {
            StringBuilder Sb = new StringBuilder();
            Int64 UserID = PublicFuction.CNullToInt64(ht["UserID"].ToString());
            // A missing UserID or ForceDate key throws, since neither is checked before
            // ToString().
            DateTime ForceDate = PublicFuction.CNullToDate(ht["ForceDate"].ToString());


            ReturnCode rc = new ReturnCode();
            ParameterList Pl = new ParameterList();
            Pl.addParameter("@ForceDate", SqlDbType.VarChar, 0, ForceDate.ToString("yyyy-MM-dd"));
            Pl.addParameter("@UUserID", SqlDbType.BigInt, 0, UserID);
            Pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            rc = DataSource.RunProc("HR_Resign_DelWorkClass", Pl);
            Pl.clareParameters();

            return rc;
        }

        /// <summary>
        /// 出勤汇总数据重算
        /// </summary>
        /// <param name="Users">人员ID</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <returns></returns>
        public ReturnCode WorkClassInfoReset(string Users,string BeginDate,string EndDate)
        {
            // Users is passed to the procedure unchanged. The two dates are passed as text of up
            // to 20 characters.
            ParameterList pl = new ParameterList();
            pl.addParameter("@Users", SqlDbType.VarChar, 0, Users);
            pl.addParameter("@BeginDate", SqlDbType.VarChar, 20, BeginDate);
            pl.addParameter("@EndDate", SqlDbType.VarChar, 20, EndDate);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            return DataSource.RunProc("HR_WorkClassInfoReset", pl);
        }

        /// <summary>
        /// 查询排班日志
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <param name="PageSize">分页大小</param>
        /// <param name="Page">当前页数</param>
        /// <returns></returns>
        public DataTable QueryLog(string Condition, int PageSize, int Page)
        {
            DataTable dt = new DataTable();
            // Collects matching log IDs newest first into #Temp_log, whose identity column numbers
            // them in that order. Only changes to users in departments granted to @UserID in
            // System_UserDepartmentRight are included. Condition is appended after "WHERE 1=1" and
            // may refer to aliases A, U, DR and B.
            string Sql = @"CREATE TABLE #Temp_log(ID	BIGINT IDENTITY(1,1),UserWorkClassLogkLogID	BIGINT) 
 DECLARE @Obtelix_count INT 
 INSERT INTO #Temp_log(UserWorkClassLogkLogID)
 SELECT A.ID 
FROM HR_UserWorkClassLog A WITH(NOLOCK) 
Inner Join System_Users U WITH(NOLOCK) On A.WCUserID=U.UserID
Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.DepartmentID=U.DepartmentID 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID = B.UserID 
 WHERE 1=1 " + Condition + @" 
 ORDER BY A.OperatorDate DESC 
";
            // The total match count is repeated on every returned row as Obtelix_count.
            Sql += " SELECT @Obtelix_count=COUNT(*) FROM #Temp_log \n";
            // Page is zero-based. With PageSize 20, Page 0 returns positions 1–20 and Page 2
            // returns 41–60. OperateType '1' is shown as an add and any other value as a delete.
            Sql += @" SELECT @Obtelix_count AS Obtelix_count,A.*,
B.UserName,
CASE WHEN A.OperateType='1' THEN '新增' ELSE '删除' END AS OperateTypeName 
FROM HR_UserWorkClassLog A WITH(NOLOCK) 
Inner JOIN #Temp_log T ON T.UserWorkClassLogkLogID=A.ID 
LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID = B.UserID 
WHERE T.ID Between (@Page*@PageSize+1) AND (@Page*@PageSize+@PageSize)";
            Sql += @" ORDER BY A.OperatorDate DESC 
";
            Sql += @" Drop Table #Temp_log ";

            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            pl.addParameter("@Page", SqlDbType.Int, 0, Page);
            pl.addParameter("@PageSize", SqlDbType.Int, 0, PageSize);

            DataSource.Query(Sql, pl, dt);
            // Clears the parameter list after the query has run.
            pl.clare();
            return dt;
        }

        //排班人员队别人员上下班打卡情况管理
        public DataTable QueryWorkCheckInfoByMonth(string Condition)
        {
            // typeid is '7' for KindID 7 or 8, '8' when RecordID is 1 and there is no kind, and
            // '0' when there is no kind and RecordID is not 1. Otherwise it is KindID itself.
            string Sql = @"select U.UserID,U.UserName,U.account,A.number,checkdate,B.workcheckname, 
 case when B.KindID=7 or B.KindID=8 then '7' when A.RecordID=1 and isnull(B.KindID,0)=0 then '8' when 
  isnull(A.RecordID,0)!=1 and isnull(B.KindID,0)=0 then '0' else 
  B.KindID end as typeid 
  from HR_WorkCheck A with(nolock) 
  left join hr_workchecktype B with(nolock) on B.ID=A.WorkCheckType
  left join system_Users u with(nolock) on u.userid=A.UserID 
";
            // Condition follows "where 1=1" and may refer to aliases A, B and u.
            Sql += " where 1=1 " + Condition;
            DataTable dt = new DataTable();
            DataSource.Query(Sql, null, dt);
            return dt;
        }
        //根据人员编号查询信息
        public DataTable QueryWorkCheckYearByAccount(string account)
        {
            // Uses the current clock: the year row is for the current year, and the counts cover
            // the current calendar month.
            DateTime dt = DateTime.Now;
            // Sums Number for KindID 4 into LaterDays and KindID 6 into AbsentDays over the
            // current month. The upper bound is the first day of the next month, and AddMonths
            // rolls December over to January. Users without a year row for the current year return
            // nothing, because that row drives the join.
            string Sql = @"select A.LastSum,A.LeftHoliday,b.LaterDays,b.AbsentDays,U.UserID,U.UserName,U.Account from 
 (
  select LastSum,LeftHoliday,UserID 
  from HR_WorkCheckYear with(nolock) 
  where CheckYear='" + dt.ToString("yyyy") + @"') A 
  left 
  join 
( 
  select sum(case when b.KindID=4 then A.Number else 0 end) as LaterDays,
 sum(case when b.KindID=6 then A.Number else 0 end) as AbsentDays ,A.UserID
  from 
  HR_WorkCheck A with(nolock) 
  left join hr_workchecktype B with(nolock) on B.ID=A.WorkCheckType
  where  A.CheckDate>='" + dt.ToString("yyyy-MM") + @"-01' and A.CheckDate<'" + dt.AddMonths(1).ToString("yyyy-MM") + @"-01'
 group by  A.UserID) B 
on A.UserID=b.UserID 
left join system_users U with(nolock) on A.UserID=U.UserID
where U.account=@Account";
            ParameterList pl = new ParameterList();
            // The account is passed as a parameter, and null becomes an empty string.
            pl.addParameter("@Account", SqlDbType.VarChar, 0, account ?? string.Empty);
            DataTable d = new DataTable();
            DataSource.Query(Sql, pl, d);
            return d;
        }

        /// <summary>
        /// Keeps only digits, commas and hyphens, so "1, 2;3" becomes "1,23". Removed separators
        /// can merge IDs, and null is returned unchanged.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            if (ids == null)
                return ids;
            return System.Text.RegularExpressions.Regex.Replace(ids, @"[^0-9,\-]", "");
        }
    }
}
