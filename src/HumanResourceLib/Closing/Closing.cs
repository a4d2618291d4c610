/*
 * Manages the month-closing calendar in HR_MonthClosing, where each row is one month with
 * CloseMonth as yyyymm, its own BeginDate and EndDate, and an IsClose flag. Add appends a run of
 * consecutive months after the last row. Del removes only months that are still open, and Close
 * passes closing to the HR_MonthClosing_Close procedure. Several readers depend on row ID order:
 * the lowest ID with IsClose=0 is taken as the current month and the highest ID with IsClose=1 as
 * the last closed one.
 */
using System;
using COSystemLib;
using System.Data;
using System.Collections;
using COSystemLib.Ado;
using System.Web;
using COSystemLib.Base;

namespace HumanResourceLib.Closing
{
    public class Closing:COSystemLib.BusinessBase
    {
        public Closing()
            : base("HR_MonthClosing")
        {

        }

        /// <summary>
        /// Returns BeginDate and EndDate strings for a yyyymm month. It uses the stored dates when
        /// the month has a row and the calendar month otherwise, e.g. 202402 gives 2024-02-01 and
        /// 2024-02-29. The fallback needs six digits, because Substring throws on a shorter number.
        /// </summary>
        public Hashtable GetCloseMonth(int CloseMonth)
        {
            Hashtable ht = new Hashtable();
            DataTable dt = GetMonth(CloseMonth);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                ht["BeginDate"] = PublicFuction.CNullToDate( dr["BeginDate"],"yyyy-MM-dd");
                ht["EndDate"] = PublicFuction.CNullToDate(dr["EndDate"], "yyyy-MM-dd");
            }
            else
            {
                DateTime dtTime = PublicFuction.CNullToDate(CloseMonth.ToString().Substring(0, 4) + "-" + CloseMonth.ToString().Substring(4, 2) + "-01");
                ht["BeginDate"] = dtTime.ToString("yyyy-MM-01");
                // Adding one month and then stepping back one day gives the last day of the
                // calendar month.
                ht["EndDate"] = dtTime.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            }
            return ht;
        }

        /// <summary>
        /// Condition goes directly in front of "Order By" with no separator, so it should begin
        /// with AND and end with a space.
        /// </summary>
        public DataTable Log(string Condition)
        {
            string sql = @"Select A.*,U.UserName,M.CloseMonth From HR_MonthClosingLog A 
Left Join HR_MonthClosing M On A.CloseID=M.ID 
Left Join System_Users U On A.CreateUserID=U.UserID 
 Where 1=1  ";
            sql += Condition;
            sql += "Order By A.ID Desc \n";
            DataTable dt=new DataTable ();
            DataSource.Query(sql, null, dt);
            return dt;
        }
        public DataTable GetMonth(int YM)
        {
            // YM is an int, so it is formatted straight into the filter.
            string sql = string.Format( "Select A.* From HR_MonthClosing A WITH(NOLOCK) Where A.CloseMonth={0} ",YM);
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        public DataTable Query(string Condition)
        {
            // IsDel is 1 only for the row with the highest ID and 0 for every other row.
            string sql = string.Format(@"Select 
A.*,
U.UserName CloseUserName,Case When C.ID>0 Then 1 Else 0 End As IsDel 
From HR_MonthClosing A WITH(NOLOCK)
Left Join System_Users U WITH(NOLOCK) On A.CloseUserID=U.UserID 
Left Join (Select Max(ID) ID From HR_MonthClosing ) C On A.ID=C.ID 
Where 1=1 {0}          
Order By A.ID Desc ",Condition);
            DataTable dt=new DataTable ();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 获取最后关闭月份
        /// </summary>
        /// <returns></returns>
        public DataTable GetLastClosing()
        {
            string sql = @"Select Top 1 * From HR_MonthClosing Order By ID Desc ";
            DataTable dt=new DataTable ();
            DataSource.Query(sql,null,dt );
            return dt;
        }

        /// <summary>
        /// 获取当前月份
        /// </summary>
        /// <returns></returns>
        public int GetCurMonth()
        {
            // MIN over no open rows still returns one row with a null ID, so the left join yields
            // one row of nulls. The case with no open month therefore reaches CNullToInt with a
            // null CloseMonth, and the else branch runs only if no row comes back at all.
            string sql = @"Select CM.* 
From (Select Min(ID) ID  From HR_MonthClosing Where IsClose=0) CU 
Left Join HR_MonthClosing CM On CU.ID=CM.ID 
";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                return PublicFuction.CNullToInt(dr["CloseMonth"]);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取最后关闭月月份
        /// </summary>
        /// <returns></returns>
        public DataTable GetLastCloseMonth()
        {
            // Picks the closed month with the highest ID, and returns an empty table when nothing
            // has been closed.
            string sql = @"Select CM.* 
From HR_MonthClosing CM Where CM.ID IN(Select Max(ID) ID  From HR_MonthClosing Where IsClose=1)
";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 获取关闭月份
        /// </summary>
        /// <returns></returns>
        public DataTable GetCloseMonth()
        {
            // Always returns one row that pairs the current open month (MonthID, CurCloseMonth,
            // CBeginDate, CEndDate) with every column of the last closed month and its closer's
            // name. The join ON 1=1 combines the two single-row aggregates, and either side is
            // null when no such month exists.
            string sql = @"
 Select  CU.ID MonthID, CM.CloseMonth CurCloseMonth,CM.BeginDate CBeginDate,CM.EndDate CEndDate,
B.*,U.UserName CloseUserName  
From (Select Min(ID) ID  From HR_MonthClosing Where IsClose=0) CU 
 Left Join HR_MonthClosing CM On CU.ID=CM.ID 
 Left Join (Select Max(ID) ID  From HR_MonthClosing Where IsClose=1) A ON 1=1 
 Left Join HR_MonthClosing B ON A.ID=B.ID 
 Left Join System_Users U On B.CloseUserID=U.UserID 
";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
 
        }

        /// <summary>
        /// 增加月结账月份
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode Add(string SaveString)
        {
            // SaveString is parsed into parameters for the batch, which reads @BeginMonth as
            // yyyymm, @CloseDay and @Number from them.
            Hashtable ht = PublicFunction.Str2HashTable(SaveString); 
            // With an empty table, @BeginMonth is the first month. A @CloseDay of 0 gives the
            // calendar month. Otherwise the month ends on @CloseDay and begins one day after the
            // same day a month earlier: 202401 with day 25 gives 2023-12-26 to 2024-01-25. With
            // existing rows, the first new month starts the day after the last EndDate. The loop
            // then inserts @Number rows, each one starting the day after the previous EndDate.
            string sql = @" Declare @LastDate DateTime,@i int,@BeginDate DateTime,@EndDate DateTime,@CloseMonth int,@CloseDate DateTime 
 Select Top 1 @LastDate=EndDate,@CloseMonth=CloseMonth From HR_MonthClosing  Order By ID Desc 
 Select @i=0 
 IF(@LastDate Is Null) 
Begin 
	Select @CloseMonth=@BeginMonth 
	Select @CloseDate= Convert(DateTime,Convert(varchar(20),@BeginMonth)+'01') 
IF(@CloseDay=0)
Begin
		Select @BeginDate=@CloseDate,@EndDate=DateAdd(Day,-1,DateAdd(Month,1,@CloseDate))		
	End
	Else
	Begin
		Select @EndDate=Convert(DateTime,Convert(varchar(20),@BeginMonth)+Convert(varchar(20),@CloseDay))
		Select @BeginDate=DateAdd(Day,1,DateAdd(Month,-1,@EndDate))
	End
End
Else
Begin
	Select @BeginDate=DateAdd(Day,1,@LastDate)
	Select @CloseDate= Convert(DateTime,Convert(varchar(20),@BeginMonth)+'01')
	IF(@CloseDay=0)
	Begin
		Select @EndDate=DateAdd(Day,-1,DateAdd(Month,1,@CloseDate))		
	End
	Else
	Begin
		Select @EndDate=Convert(DateTime,Convert(varchar(20),@BeginMonth)+Convert(varchar(20),@CloseDay))
	End
-- Select @CloseDate=DateAdd(Month,1,@CloseDate) 
 Select @CloseMonth=Year(@CloseDate)*100+Month(@CloseDate) 
End
While(@i<@Number)
Begin
	Insert Into HR_MonthClosing(BeginDate,EndDate,CloseMonth)
	Select @BeginDate,@EndDate,@CloseMonth	
	Select @i=@i+1,
		@BeginDate=DateAdd(Day,1,@EndDate),
		@EndDate=DateAdd(Day,-1,DateAdd(Month,1,@BeginDate)),
		@CloseDate=DateAdd(Month,1,@CloseDate)
	Select @CloseMonth=Year(@CloseDate)*100+Month(@CloseDate)
End ";
            return DataSource.Execute(sql, PublicFunction.Hashtable2Pl(ht));

        }

        /// <summary>
        /// 删除月份
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Del(string ID)
        {
            // Only open months (IsClose=0) are deleted, and an empty ID list becomes IN(-1), which
            // matches no row.
            string sql = " Delete From HR_MonthClosing " +
                        "Where IsClose=0 And ID IN(" + 
                                (ID.Length>0?PublicFuction.FormatIN(ID):"-1")  +
                                ")";
            return DataSource.Execute(sql, null);

        }

        /// <summary>
        /// 关闭月份
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public DataTable Close(string str)
        {
            ReturnCode rc = new ReturnCode();
            DataTable dt=new DataTable ();
            Hashtable htCloseData = PublicFunction.Str2HashTable(str);
            ParameterList htPara = new ParameterList();

            // Each key/value pair from the parsed string becomes a VarChar(2000) parameter named
            // by its key, so the keys must match the names the procedure expects.
            IDictionaryEnumerator idEn = htCloseData.GetEnumerator();
            while (idEn.MoveNext())
            {
                htPara.addParameter(idEn.Key.ToString(), System.Data.SqlDbType.VarChar, 2000, idEn.Value.ToString());

            }
            // The closing user is read from the web session, so this needs a current HttpContext
            // with a UserID in the session.
            htPara.addParameter("@UserID", System.Data.SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
                        
            // The procedure's result set is what the caller gets, and its ReturnCode is not passed
            // back.
            rc = DataSource.RunProc("HR_MonthClosing_Close", htPara,dt);
            htPara.clareParameters();
            return dt;

        }

    }

    /// <summary>
    /// Plain holder for one month's CloseMonth and its date range.
    /// </summary>
    public class _Closing {
        public int CloseMonth;
        public DateTime BeginDate;
        public DateTime EndDate;
    }
}
