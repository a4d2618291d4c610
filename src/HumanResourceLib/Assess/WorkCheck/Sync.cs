/*
 * Reports how far data synchronisation with attendance devices and the mobile app has got, and can
 * restart it. The two report methods return one row per synchronised entity, from a stored
 * procedure or an inline T-SQL batch. GoSync marks mismatched users and user-area rows as pending
 * (Flag=0) and then starts the App's sync run. Both the ZK report and GoSync only look at
 * device-side tables when an object named "userinfo" exists in the database.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;
using Newtonsoft.Json;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 同步操作
    /// </summary>
    public class Sync
    {
        public Sync()
        {
        }

        /// <summary>
        /// 手机APP同步
        /// </summary>
        /// <returns></returns>
        public DataTable GetMySyncReport(DateTime YM)
        {
            DataTable dt = new DataTable(); ;
            ParameterList pl = new ParameterList();
            // Only the date part of YM is sent, as text.
            pl.addParameter("@YM", SqlDbType.VarChar, 0, YM.ToString("yyyy-MM-dd"));
            DataSource.RunProc("HR_WorkCheckApp_SyncReport", pl, dt);
            return dt;
        }
        /// <summary>
        /// ZK同步
        /// </summary>
        /// <returns></returns>
        public DataTable GetZKSyncReport(DateTime YM)
        {
            // Each block fills @Wait with the Flag=0 count and @Finish with the Flag=1 count, adds
            // the latest OperationTime and ProcessingTime, and inserts one named row. The
            // variables are reused from block to block. An aggregate with no GROUP BY always
            // returns one row, so an empty table resets them to 0 or NULL. For User, UserArea and
            // Data, Finish counts only rows whose OperationTime falls on the report day. The
            // latest times look back one day from now for every block except Area. In the "Error"
            // block, Wait counts active user-area assignments whose device user has no area row.
            // Finish counts active users missing from userinfo. The "Error" row reuses the latest
            // times from the FingerDel block.
            string sql = @"
Declare 
	@Wait		int,
	@Finish	int,
    @LastCreateTime DateTime,
	@LastTime		DateTime,
    @BeginDate      DateTime,
    @EndDate        DateTime
	

Declare @SyncReport Table(
	Name	varchar(20),
	Wait	int,
	Finish	int,
    LastCreateTime DateTime,
	LastTime	DateTime
)
Select @BeginDate='{0}',@EndDate='{1}'

Select 
	@Wait=COUNT(ID)   
	From HR_WorkCheckArea A WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From HR_WorkCheckArea A WITH(NOLOCK) Where Flag=1
Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From HR_WorkCheckArea A WITH(NOLOCK)
	
Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'Area',@Wait,@Finish,@LastCreateTime,@LastTime



Select 
	@Wait=COUNT(ID)   
	From System_Department A WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From System_Department A WITH(NOLOCK) Where Flag=1
Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From System_Department A  WITH(NOLOCK) 
    Where OperationTime>=DateAdd(Day,-1,GetDate())

	
Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'Department',@Wait,@Finish,@LastCreateTime,@LastTime


Select 
	@Wait=COUNT(ID)   
	From HR_WorkCheckInstallation A WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From HR_WorkCheckInstallation A WITH(NOLOCK) Where Flag=1
Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From HR_WorkCheckInstallation A WITH(NOLOCK)
Where OperationTime>=DateAdd(Day,-1,GetDate())

Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'App',@Wait,@Finish,@LastCreateTime,@LastTime


Select 
	@Wait=COUNT(ID)   
	From System_Users A WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From System_Users A WITH(NOLOCK) Where Flag=1
    And OperationTime>=@BeginDate 
	And OperationTime<@EndDate
    
Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From System_Users A WITH(NOLOCK)
Where OperationTime>=DateAdd(Day,-1,GetDate())


Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'User',@Wait,@Finish,@LastCreateTime,@LastTime



Select 
	@Wait=COUNT(ID)   
	From HR_WorkCheckUserArea A WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From HR_WorkCheckUserArea A WITH(NOLOCK) Where Flag=1
    And OperationTime>=@BeginDate 
	And OperationTime<@EndDate
Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From HR_WorkCheckUserArea A WITH(NOLOCK)
Where OperationTime>=DateAdd(Day,-1,GetDate())
	
Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'UserArea',@Wait,@Finish,@LastCreateTime,@LastTime

Select 
	@Wait=COUNT(ID)   
	From HR_WorkCheckRecord A WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From HR_WorkCheckRecord A WITH(NOLOCK) Where Flag=1
And OperationTime>=@BeginDate And OperationTime<@EndDate


Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From HR_WorkCheckRecord A WITH(NOLOCK)
Where OperationTime>=DateAdd(Day,-1,GetDate())

	
Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'Data',@Wait,@Finish,@LastCreateTime,@LastTime

Select 
	@Wait=COUNT(ID)   
	From DEL_USERFP A  WITH(NOLOCK) Where Flag=0
Select 
	@Finish=COUNT(ID)	 
	From DEL_USERFP A WITH(NOLOCK) Where Flag=1
Select 
	 @LastCreateTime=Max(OperationTime),
	 @LastTime=MAX(ProcessingTime) 	  
	From DEL_USERFP A WITH(NOLOCK)
Where OperationTime>=DateAdd(Day,-1,GetDate())

Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'FingerDel',@Wait,@Finish,@LastCreateTime,@LastTime

IF EXISTS(
	SELECT 1 FROM DBO.SYSOBJECTS A  WITH(NOLOCK)
	LEFT JOIN DBO.SYSCOLUMNS B  WITH(NOLOCK) ON A.id =B.id 
	WHERE A.name='userinfo' )
BEGIN
Select @Wait=count(a.userid) from userinfo a  WITH(NOLOCK)
left join userinfo_attarea b WITH(NOLOCK) on a.userid=b.employee_id
inner join system_users u WITH(NOLOCK) on convert(bigint,a.badgenumber)=u.userid
inner join HR_WorkCheckUserArea ua WITH(NOLOCK) on u.userid=ua.userid and ua.status=1
left join HR_WorkCheckUserArea ua1 WITH(NOLOCK) on u.userid=ua1.userid and ua1.status=2
where b.id is null  and ua1.id Is null

Select @Finish=Count(u.id) from system_users u WITH(NOLOCK)
left join userinfo a WITH(NOLOCK) on convert(bigint,a.badgenumber)=u.userid
left join system_users u1 WITH(NOLOCK) on u.userid=u1.userid and u1.userstatus=2
where a.userid is null and u.userstatus=1
and u1.userid is null

Insert Into @SyncReport(Name,Wait,Finish,LastCreateTime,LastTime)
Select 'Error',@Wait,@Finish,@LastCreateTime,@LastTime
End

Select * From @SyncReport
";
            // {0} is the report day and {1} the next day, so the range for YM's day D is ">= D and
            // < D+1".
            return App.DataQuery(string.Format(sql, YM.ToString("yyyy-MM-dd"), YM.AddDays(1).ToString("yyyy-MM-dd")));
        }

        /// <summary>
        /// Returns Code 100 with a success message, or Code -100 with the exception message if any
        /// step throws.
        /// </summary>
        public ReturnCode GoSync()
        {
            // Sets Flag=0 on the same rows the "Error" row of GetZKSyncReport counts: user-area
            // assignments and users out of step with userinfo. This marks them as waiting, so the
            // next sync run picks them up again.
            string strSql = @"
Declare @Wait		int,
	@Finish	int
    
IF EXISTS(
	SELECT 1 FROM DBO.SYSOBJECTS A 
	LEFT JOIN DBO.SYSCOLUMNS B ON A.id =B.id 
	WHERE A.name='userinfo' )
BEGIN
    Update HR_WorkCheckUserArea
    set flag=0 where ID IN(
        Select ua.ID from userinfo a 
        left join userinfo_attarea b on a.userid=b.employee_id
        inner join system_users u on convert(bigint,a.badgenumber)=u.userid
        inner join HR_WorkCheckUserArea ua on u.userid=ua.userid and ua.status=1
        left join HR_WorkCheckUserArea ua1 on u.userid=ua1.userid and ua1.status=2
        where b.id is null  and ua1.id Is null
    )


    Update system_users
    set flag=0 where ID IN(
        Select u.id from system_users u 
        left join userinfo a on convert(bigint,a.badgenumber)=u.userid
        left join system_users u1 on u.userid=u1.userid and u1.userstatus=2
        where a.userid is null and u.userstatus=1
        and u1.userid is null 
    )
End

";
            ReturnCode rc = new ReturnCode();
            try
            {
                // The flag reset runs first, so the AutoRun started below already sees the rows as
                // pending.
                App.DataQuery(strSql);
                // IsRunSync is cleared before AutoRun is called.
                App.IsRunSync = false;
                App.AutoRun();
                rc.Code = 100;
                rc.Summary = "执行成功";
            }
            catch (Exception ex)
            {
                rc.Code = -100;
                rc.Summary = ex.Message;
                return rc;
            }

            return rc;
        }
        
      
    }
}
