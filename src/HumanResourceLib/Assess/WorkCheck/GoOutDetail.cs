/*
 * Reads and updates per-employee business-trip detail rows in HR_BPM_GoOutDetail. It applies
 * air-ticket and insurance order messages that arrive as JSON, and it logs area changes to
 * HR_BPM_GoOutDetailLog. The order-update methods deserialize a request into the plain field
 * classes declared below, validate it, and build one SQL batch. In that batch, per-passenger
 * parameters carry the loop index as a suffix and shared parameters are added once; the batch then
 * runs in a single DataSource.Execute call. Validation and parsing failures come back through
 * ReturnCode with Code -100 instead of as exceptions. Query methods either run a stored procedure
 * with the current SystemUsers.UserID added, or append a caller-supplied condition to a fixed
 * SELECT.
 */
using System;
using System.Collections.Generic;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using System.Collections;
using Newtonsoft.Json;
using System.Web;
using COSystemLib.Ado;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 请假单详情
    /// </summary>
    public class GoOutDetail : BusinessBase
    {
        /// <summary>
        /// Binds the class to the HR_BPM_GoOutDetail table through the BusinessBase constructor;
        /// the SQL in the methods below also names that table directly.
        /// </summary>
        public GoOutDetail()
            : base("HR_BPM_GoOutDetail")
        { }

        /// <summary>
        /// 查询
        /// </summary>
        public DataTable QueryBPMUserGoOut(Hashtable ht)
        {
            // Each hashtable entry becomes a parameter of HR_BPM_WorkCheckUserGoOutQuery, and the
            // current user's ID is appended afterwards as @opUserID.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckUserGoOutQuery", pl, dt);
            return dt;
        }

        public DataTable Query(string Condition)
        {
            // The condition is appended verbatim after WHERE 1=1, so it must bring its own
            // connector: " AND A.STATUS='1'" yields ...WHERE 1=1 AND A.STATUS='1'.
            string strSql = @"SELECT A.* FROM dbo.HR_BPM_GoOutDetail A WITH(NOLOCK) WHERE 1=1";

            // An empty Condition returns every row; a null one does too, because appending null to
            // a string adds nothing.
            if (Condition != "")
            {
                strSql += Condition;
            }
            DataTable dt = new DataTable();
            // No parameter list is passed, so any values the filter needs must already be written
            // into Condition.
            DataSource.Query(strSql, null, dt);
            return dt;
        }
        /// <summary>
        /// 修改机票订单
        /// </summary>
        public ReturnCode UpdateBPMUserGoOut(string RequestInfo, string msgType)
        {
            // rc is returned on every path: validation failures set Code -100 and a message, and
            // on success it is replaced by the ReturnCode from DataSource.Execute.
            ReturnCode rc = new ReturnCode();
            // strSql accumulates the batch for all passengers; every branch appends for each
            // passenger, so it stays empty only when the passenger list is empty.
            string strSql = "";
            // pl gathers the indexed per-passenger parameters inside the loops and the shared
            // parameters afterwards; both sets go to the one Execute call.
            ParameterList pl = new ParameterList();

            try
            {
                // JSON null, malformed JSON, or a request whose Passenger or FlightInfo list is
                // null ends in the catch block below through the resulting exception, giving the
                // generic -100 message.
                UserAirInfo inviteInfo = JsonConvert.DeserializeObject<UserAirInfo>(RequestInfo);
                // Only an empty string is rejected here; a missing OaSerialnumber is null, passes
                // this check and is then looked up as an empty TaskID.
                if (inviteInfo.OaSerialnumber == "")
                {
                    rc.Code = -100;
                    rc.Summary = "请传入外部工单号!";
                    return rc;
                }

                // Confirms the trip request already has detail rows; every branch below only
                // updates or copies existing rows of this TaskID, so without rows the batch would
                // change nothing.
                ParameterList plTask = new ParameterList();
                plTask.addParameter("@TaskID", SqlDbType.VarChar, 0, inviteInfo.OaSerialnumber ?? "");
                DataTable dt = new DataTable();
                DataSource.Query("SELECT A.* FROM dbo.HR_BPM_GoOutDetail A WITH(NOLOCK) WHERE 1=1 AND A.TaskID=@TaskID", plTask, dt);
                if (dt.Rows.Count == 0)
                {
                    rc.Code = -100;
                    rc.Summary = "传入工单号不存在!";
                    return rc;
                }

                List<Passenger> PassengerList = inviteInfo.Passenger;
                List<FlightInfo> FlightInfo = inviteInfo.FlightInfo;
                List<CostInfo> CostInfo = inviteInfo.CostInfo;

                // msgType is compared case-sensitively; the two TR values share one SQL shape, as
                // do the two TC values, and any other value, including null, takes the last branch
                // that fills in empty rows.
                if (msgType == "TROrderInfo" || msgType == "ITROrderInfo")
                {
                    // Each passenger is checked before its SQL is appended, and the batch runs
                    // only after the loop finishes, so one passenger with an empty OutsidePsngrId
                    // rejects the whole message with nothing written.
                    for (int i = 0, end = PassengerList.Count; i < end; i++)
                    {
                        if (PassengerList[i].OutsidePsngrId == "")
                        {
                            rc.Code = -100;
                            rc.Summary = "请传入旅客的外部系统编号!";
                            return rc;
                        }

                        // Marks this passenger's rows for the trip whose OrderNum equals
                        // RebackOrderNo with STATUS '2' and EffectiveState '1'. The UPDATE leaves
                        // OrderNum untouched, so the INSERT that follows it in the batch still
                        // selects those same source rows.
                        strSql += @"UPDATE HR_BPM_GoOutDetail SET ProcessTime=GETDATE(),STATUS='2',EffectiveState='1' WHERE TaskID=@TaskID AND UserCode=@UserCode" + i
                             + " AND Trip=@Trip  AND OrderNum=@RebackOrderNo ";

                        // Adds one copy per matched source row with the new OrderNo, RebackOrderNo
                        // as RefundOrderNum, zero Price and Tax, the refund and service fees, and
                        // STATUS '2' with EffectiveState 0. TotalMoney is @ReturnTotal plus the
                        // source serviceCommission, with null counted as 0: fees of 50 and 20 plus
                        // a serviceCommission of 10 give 80. CreateUserID comes from the
                        // System_Users row whose CertificateName equals OutsidePassengerId, and is
                        // null when none matches.
                        strSql += @" INSERT INTO HR_BPM_GoOutDetail(TaskID,UserID,UserCode,BeginDate,EndDate,AreaID,OrderNum,RefundOrderNum,CostID,
 CostName,FlightNum,Trip,Berth,FlightDate,AirLineCompany,Price,Tax,RefundFee,ServiceCharge,TotalMoney,IssueDate,
 TicketNo,ProcessTime,STATUS,SettlementState,EffectiveState,DepartureTime,discount,CreateUserID,CreateTime)
 SELECT @TaskID,A.UserID,@UserCode" + i + ",A.BeginDate,A.EndDate,A.AreaID,@OrderNo"
                                       + ",@RebackOrderNo,A.CostID,A.CostName,@FlightNum,@Trip,@Berth"
                                       + ",@FlightDate,@AirLineCompany,0,0,@SellReturnCommission,@SellServiceFee,@ReturnTotal+ ISNULL(A.serviceCommission,0),@IssueDate,@TicketNo" + i
                                       + @",GETDATE(),'2',0,0,@DepartureTime,@Discount,B.UserID,GETDATE() FROM  HR_BPM_GoOutDetail A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON B.CertificateName=@OutsidePassengerId  WHERE A.TaskID=@TaskID AND A.UserCode=@UserCode" + i + @" AND A.OrderNum=@RebackOrderNo AND A.Trip=@Trip 
";
                        // The loop index suffix (@UserCode0, @TicketNo0, @UserCode1, ...) keeps
                        // each passenger's values apart within one batch; the UserCode column
                        // holds the passenger's OutsidePsngrId.
                        pl.addParameter("@UserCode" + i, SqlDbType.VarChar, 0, PassengerList[i].OutsidePsngrId ?? "");
                        pl.addParameter("@TicketNo" + i, SqlDbType.VarChar, 0, PassengerList[i].TicketNo ?? "");
                    }
                }
                else if (msgType == "TCOrderInfo" || msgType == "ITCOrderInfo")
                {
                    for (int i = 0, end = PassengerList.Count; i < end; i++)
                    {
                        if (PassengerList[i].OutsidePsngrId == "")
                        {
                            rc.Code = -100;
                            rc.Summary = "请传入旅客的外部系统编号!";
                            return rc;
                        }

                        // Marks this passenger's rows for the trip whose OrderNum equals
                        // originalOrderNo with STATUS '3' and EffectiveState '1'; OrderNum is left
                        // as it is, so the following INSERT still selects those rows.
                        strSql += @"UPDATE HR_BPM_GoOutDetail SET ProcessTime=GETDATE(),STATUS='3',EffectiveState='1' WHERE TaskID=@TaskID AND UserCode=@UserCode" + i +
                            " AND OrderNum=@OriginalOrderNo AND Trip=@Trip \n";


                        // Copies each matched row under the new OrderNo with STATUS '1', keeping
                        // Price, Tax and ServiceCharge and adding SellAmount to TotalMoney: 1000
                        // with SellAmount 200 becomes 1200. CostID and CostName are read afresh
                        // from the employee's FinanceCompany and its System_ParamValue name, and
                        // serviceCommission receives SellAmount as text.
                        strSql += @" INSERT INTO HR_BPM_GoOutDetail(TaskID,UserID,UserCode,BeginDate,EndDate,AreaID,OrderNum,CostID,
 CostName,FlightNum,Trip,Berth,FlightDate,AirLineCompany,Price,Tax,ServiceCharge,TotalMoney,IssueDate,
 TicketNo,ProcessTime,STATUS,SettlementState,EffectiveState,DepartureTime,discount,serviceCommission,CreateUserID,CreateTime)
 SELECT @TaskID,A.UserID,@UserCode" + i + ",A.BeginDate,A.EndDate,A.AreaID,@OrderNo"
                                       + ",U.FinanceCompany,C.ParamValueName,@FlightNum,@Trip,@Berth"
                                       + ",@FlightDate,@AirLineCompany,A.Price,A.Tax,A.ServiceCharge,A.TotalMoney+@SellAmountValue,@IssueDate,@TicketNo" + i
                                       + ",GETDATE(),'1',0,0,@DepartureTime,@Discount"
                                       + @",@SellAmount,B.UserID,GETDATE() FROM  HR_BPM_GoOutDetail A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON B.CertificateName=@OutsidePassengerId  LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID=U.UserID  left join System_ParamValue C With(NOLOCK) ON U.FinanceCompany=C.ParamValue and C.ParamTypeID='1040051244' WHERE A.TaskID=@TaskID AND A.UserCode=@UserCode" + i + @" AND A.OrderNum=@OriginalOrderNo AND A.Trip=@Trip 
";
                        pl.addParameter("@UserCode" + i, SqlDbType.VarChar, 0, PassengerList[i].OutsidePsngrId ?? "");
                        pl.addParameter("@TicketNo" + i, SqlDbType.VarChar, 0, PassengerList[i].TicketNo ?? "");
                    }
                }
                else
                {
                    for (int i = 0, end = PassengerList.Count; i < end; i++)
                    {
                        if (PassengerList[i].OutsidePsngrId == "")
                        {
                            rc.Code = -100;
                            rc.Summary = "请传入旅客的外部系统编号!";
                            return rc;
                        }

                        // Takes the cost center of the CostInfo entry whose PassengerCode matches
                        // this passenger; if several match, the last one wins, and with no
                        // PassengerCode or no match it stays empty. A null CostInfo list throws
                        // here only when PassengerCode is set.
                        string CostCenterName = "";
                        if (!string.IsNullOrEmpty(PassengerList[i].PassengerCode))
                        {
                            for (int j = 0, endd = CostInfo.Count; j < endd; j++)
                            {
                                if (PassengerList[i].PassengerCode == CostInfo[j].PassengerCode)
                                {
                                    CostCenterName = CostInfo[j].CostCenterName;
                                }
                            }
                        }

                        // Fills one row of this passenger whose OrderNum is still null with the
                        // order, flight and price data, the cost-center name as AreaID, and
                        // CostID/CostName from the employee's FinanceCompany. OrderNo is sent as
                        // an empty string when missing, never null, so a filled row is not picked
                        // again. The next statement or message for the same UserCode therefore
                        // takes another empty row, and when none remains the statement changes
                        // nothing. TOP 1 has no ORDER BY, so which empty row is chosen is left to
                        // the database.
                        strSql += @"UPDATE A SET OrderNum=@OrderNo,CostID=B.FinanceCompany,CostName=C.ParamValueName,AreaID=@AreaID" +
                            i + ",FlightNum=@FlightNum,Trip=@Trip"
                             + ",Berth=@Berth,FlightDate=@FlightDate,AirLineCompany=@AirLineCompany"
                             + ",Price=@SalePrice,Tax=@AirPortFee,ServiceCharge=@SaleServicePrice"
                             + ",TotalMoney=@PriceTotal,IssueDate=@IssueDate,TicketNo=@TicketNo" + i
                             + ",DepartureTime=@DepartureTime,discount=@Discount,serviceCommission=@SellAmount,ProcessTime=GETDATE(),STATUS='1' FROM HR_BPM_GoOutDetail A " +
                             @" left join System_Users B With(NOLOCK) ON A.UserID=B.UserID 
 left join System_ParamValue C With(NOLOCK) ON B.FinanceCompany=C.ParamValue and C.ParamTypeID='1040051244' "+
                             @" WHERE A.ID IN (SELECT TOP 1 ID FROM HR_BPM_GoOutDetail WHERE TaskID=@TaskID AND UserCode=@UserCode" +
                             i + " AND OrderNum is null) \n";
                        pl.addParameter("@UserCode" + i, SqlDbType.VarChar, 0, PassengerList[i].OutsidePsngrId ?? "");
                        pl.addParameter("@TicketNo" + i, SqlDbType.VarChar, 0, PassengerList[i].TicketNo ?? "");
                        // AreaID is indexed per passenger because each passenger can have a
                        // different cost center, unlike the flight and price values, which are
                        // shared.
                        pl.addParameter("@AreaID" + i, SqlDbType.NVarChar, 0, CostCenterName ?? "");
                    }
                }

                // Shared values are added once after the loops; the statements of all passengers
                // refer to the same @TaskID, @OrderNo, flight and price parameters, and the
                // finished batch runs in a single Execute.
                if (strSql != "")
                {
                    pl.addParameter("@TaskID", SqlDbType.VarChar, 0, inviteInfo.OaSerialnumber ?? "");
                    pl.addParameter("@OrderNo", SqlDbType.VarChar, 0, inviteInfo.OrderNo ?? "");
                    pl.addParameter("@RebackOrderNo", SqlDbType.VarChar, 0, inviteInfo.RebackOrderNo ?? "");
                    pl.addParameter("@OriginalOrderNo", SqlDbType.VarChar, 0, inviteInfo.originalOrderNo ?? "");
                    pl.addParameter("@OutsidePassengerId", SqlDbType.NVarChar, 0, inviteInfo.OutsidePassengerId ?? "");
                    pl.addParameter("@IssueDate", SqlDbType.VarChar, 0, inviteInfo.ProcessTime ?? "");
                    // Only the first FlightInfo entry is used for every passenger; an empty list
                    // throws ArgumentOutOfRangeException, which the catch below turns into the
                    // generic error.
                    pl.addParameter("@FlightNum", SqlDbType.VarChar, 0, FlightInfo[0].FlightNo ?? "");
                    // Trip joins the origin and destination codes with a hyphen, so "AAA" and
                    // "BBB" give "AAA-BBB", and two nulls give "-". The refund and change branches
                    // find existing rows by this exact text.
                    pl.addParameter("@Trip", SqlDbType.NVarChar, 0, FlightInfo[0].OriginCityName + "-" + FlightInfo[0].DestinationCityName);
                    pl.addParameter("@Berth", SqlDbType.NVarChar, 0, FlightInfo[0].Clazz ?? "");
                    pl.addParameter("@FlightDate", SqlDbType.VarChar, 0, FlightInfo[0].DepartureDate ?? "");
                    pl.addParameter("@AirLineCompany", SqlDbType.NVarChar, 0, FlightInfo[0].AirlineName ?? "");
                    pl.addParameter("@DepartureTime", SqlDbType.VarChar, 0, FlightInfo[0].DepartureTime ?? "");
                    pl.addParameter("@Discount", SqlDbType.VarChar, 0, FlightInfo[0].Discount ?? "");
                    // Amounts that are assigned directly to columns are sent as text, while
                    // @ReturnTotal and @SellAmountValue are sent as decimal because the SQL adds
                    // them to existing column values.
                    pl.addParameter("@SellReturnCommission", SqlDbType.VarChar, 0, inviteInfo.SellReturnCommission.ToString());
                    pl.addParameter("@SellServiceFee", SqlDbType.VarChar, 0, inviteInfo.SellServiceFee.ToString());
                    // The two floats are summed as float before the conversion, so the decimal
                    // carries any float rounding of that sum.
                    pl.addParameter("@ReturnTotal", SqlDbType.Decimal, 0, Convert.ToDecimal(inviteInfo.SellReturnCommission + inviteInfo.SellServiceFee));
                    pl.addParameter("@SellAmount", SqlDbType.VarChar, 0, inviteInfo.SellAmount.ToString());
                    pl.addParameter("@SellAmountValue", SqlDbType.Decimal, 0, Convert.ToDecimal(inviteInfo.SellAmount));
                    pl.addParameter("@SalePrice", SqlDbType.VarChar, 0, inviteInfo.SalePrice.ToString());
                    pl.addParameter("@AirPortFee", SqlDbType.VarChar, 0, inviteInfo.AirPortFee.ToString());
                    pl.addParameter("@SaleServicePrice", SqlDbType.VarChar, 0, inviteInfo.SaleServicePrice.ToString());
                    pl.addParameter("@PriceTotal", SqlDbType.VarChar, 0, inviteInfo.PriceTotal.ToString());
                    rc = DataSource.Execute(strSql, pl);
                }
                else
                {
                    // Reached when the Passenger list is empty; a null list throws instead and
                    // lands in the catch.
                    rc.Code = -100;
                    rc.Summary = "传入的旅客参数有误!";
                }
            }
            catch
            {
                // Any exception inside the try, whether from deserialization, null lists, missing
                // flight data or the database calls, is reported with this one message and no
                // further detail.
                rc.Code = -100;
                rc.Summary = "传入的参数有误！";
            }

            return rc;
        }

        /// <summary>
        /// 修改保险订单
        /// </summary>
        public ReturnCode UpdateBPMUserGoOutInsurance(string RequestInfo)
        {
            ReturnCode rc = new ReturnCode();
            string strSql = "";
            ParameterList pl = new ParameterList();

            try
            {
                // Gives every passenger an equal share of the insurance total as Premium, on
                // detail rows whose TicketNo equals the airline ticket number and whose UserCode
                // equals the passenger's OutsidePassengerId; a passenger with no matching row
                // changes nothing.
                InsuranceInfo inviteInfo = JsonConvert.DeserializeObject<InsuranceInfo>(RequestInfo);
                List<PassengerInsurance> PassengerList = inviteInfo.PassengerList;

                for (int i = 0, end = PassengerList.Count; i < end; i++)
                {
                    // As in the flight update, one passenger with an empty OutsidePassengerId
                    // stops the whole message before anything runs; a null id passes this check.
                    if (PassengerList[i].OutsidePassengerId == "")
                    {
                        rc.Code = -100;
                        rc.Summary = "请传入旅客的外部系统编号!";
                        return rc;
                    }

                    // Every statement refers to the single shared @Premium, so all passengers
                    // receive the same value.
                    strSql += @"UPDATE HR_BPM_GoOutDetail SET Premium=@Premium WHERE TicketNo=@TicketNo" + i + " AND UserCode=@UserCode" + i + " \n";
                    pl.addParameter("@TicketNo" + i, SqlDbType.VarChar, 0, PassengerList[i].FlightTicketNo ?? "");
                    pl.addParameter("@UserCode" + i, SqlDbType.VarChar, 0, PassengerList[i].OutsidePassengerId ?? "");
                }

                if (strSql != "")
                {
                    // Premium is PriceTotal divided by the passenger count and rounded to two
                    // places: a total of 100 for 3 passengers gives 33.33 each, so the stored
                    // shares can miss the total by cents. The count is never zero here, because an
                    // empty list leaves strSql empty.
                    pl.addParameter("@Premium", SqlDbType.VarChar, 0, Math.Round(PublicFuction.CStrToDec(inviteInfo.PriceTotal) / PassengerList.Count, 2).ToString());
                    rc = DataSource.Execute(strSql, pl);
                }
                else
                {
                    // Reached for an empty PassengerList; a null list throws instead and is
                    // handled by the catch.
                    rc.Code = -100;
                    rc.Summary = "传入的旅客参数有误!";
                }
            }
            catch
            {
                rc.Code = -100;
                rc.Summary = "传入的参数有误！";
            }

            return rc;
        }

        public DataTable QueryCity(string Condition)
        {
            // Same pattern as Query: Condition is appended after WHERE 1=1 and must bring its own
            // AND, and B.UserName is the creating user's name, or null when no System_Users row
            // matches.
            string strSql = @"SELECT A.*,B.UserName FROM dbo.HR_WorkCheck_SyncCity A WITH(NOLOCK) 
                           LEFT JOIN dbo.System_Users B WITH(NOLOCK) ON A.CreateUserID=B.UserID
                           WHERE 1=1";

            if (Condition != "")
            {
                strSql += Condition;
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        public ReturnCode UpdateBPMUserGoOutDetail(string AreaID, string ID)
        {
            ReturnCode rc = new ReturnCode();
            
            // The log row is inserted before the UPDATE because its B join reads the row's current
            // AreaID to name the old area; with the order reversed, the log would name the new
            // area twice. Both names come from System_ParamValue under one parameter type. Under
            // SQL Server's default null concatenation, a missing user or area name makes the whole
            // summary null.
            string strSql = "INSERT INTO HR_BPM_GoOutDetailLog(TaskID,UserID,Summary,CreateUserID,CreateTime) \n"
                + "SELECT A.TaskID,A.UserID,'修改员工['+U.UserName+']出差申请单的对账区域，由:'''+B.ParamValueName+'''改为'''+C.ParamValueName +''''," 
                + "\t@OpUserID,GETDATE() \n" 
                + "FROM HR_BPM_GoOutDetail A WITH(NOLOCK) \n"
                + "LEFT JOIN System_Users U WITH(NOLOCK) ON A.UserID = U.UserID \n"
                + "LEFT JOIN System_ParamValue B WITH(NOLOCK) ON A.AreaID = B.ParamValue and B.ParamTypeID = '1040051428' \n"
                + "LEFT JOIN System_ParamValue C WITH(NOLOCK) ON @AreaID = C.ParamValue and C.ParamTypeID = '1040051428' \n"
                + "WHERE A.ID=@ID \n";
            // If ID matches no row, neither the log insert nor the update changes anything, and
            // the result is whatever Execute reports.
            strSql += "UPDATE HR_BPM_GoOutDetail SET AreaID=@AreaID WHERE ID=@ID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AreaID", SqlDbType.VarChar, 0, AreaID);
            pl.addParameter("@ID", SqlDbType.VarChar, 0, ID);
            // The acting user's ID becomes the log row's CreateUserID.
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            rc = DataSource.Execute(strSql, pl);

            return rc;
        }
    }

    /// <summary>
    /// Deserialization target for a flight-order message passed to UpdateBPMUserGoOut; Json.NET
    /// fills these public fields by name, leaving absent strings null and absent numbers 0. The
    /// update reads the order numbers, OaSerialnumber, OutsidePassengerId, ProcessTime (stored as
    /// IssueDate), the three lists and the price fields.
    /// </summary>
    public class UserAirInfo
    {
        /// <summary>
        /// Read by the new-order branch to find each passenger's cost center; it may be null as
        /// long as no passenger carries a PassengerCode.
        /// </summary>
        public List<CostInfo> CostInfo;
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderNo;
        /// <summary>
        /// 出票时间
        /// </summary>
        public string ProcessTime;
        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType;
        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderStatus;
        /// <summary>
        /// 航班信息
        /// </summary>
        public List<FlightInfo> FlightInfo;
        /// <summary>
        /// 商旅客户ID
        /// </summary>
        public string CompanyId;
        /// <summary>
        ///  商旅客户名称
        /// </summary>
        public string CompanyName;
        /// <summary>
        ///  操作人姓名
        /// </summary>
        public string OpName;
        /// <summary>
        /// 操作人id
        /// </summary>
        public string OpID;
        /// <summary>
        /// 操作人部门名称
        /// </summary>
        public string OpDepartmentName;
        /// <summary>
        /// 操作人部门ID
        /// </summary>
        public int OpDepartmentID;
        /// <summary>
        /// 外部系统营销者ID
        /// </summary>
        public string OutsidePassengerId;
        /// <summary>
        /// 传入的乘机人信息
        /// </summary>
        public List<Passenger> Passenger;
        /// <summary>
        /// 机票服务费总价
        /// </summary>
        public float SaleServicePrice;
        /// <summary>
        /// 机建费
        /// </summary>
        public float AirPortFee;
        /// <summary>
        /// 票面价总价
        /// </summary>
        public float SalePrice;
        /// <summary>
        /// 燃油价总价
        /// </summary>
        public float SaleTaxTwo;
        /// <summary>
        /// 运价出总计
        /// </summary>
        public float PriceTotal;
        /// <summary>
        /// 销售总额
        /// </summary>
        public float SellAmount;
        /// <summary>
        /// 订单改签识别使用"原机票订单号"
        /// </summary>
        public string originalOrderNo;
        /// <summary>
        /// 退票时使用"退票订单号"
        /// </summary>
        public string RebackOrderNo;
        /// <summary>
        /// 订单来源
        /// </summary>
        public int OrderSource;
        public string StartTime;
        /// <summary>
        /// 订票时预订最终审批人
        /// </summary>
        public string FinalApperer;
        /// <summary>
        /// 订票时最终审批时间
        /// </summary>
        public string FinalAppealtime;
        /// <summary>
        /// 外部系统请假申请单号
        /// </summary>
        public string OaSerialnumber;
        /// <summary>
        /// 退票手续费
        /// </summary>
        public float SellReturnCommission;
        /// <summary>
        /// Written as ServiceCharge on refund copies and added into their TotalMoney together with
        /// SellReturnCommission.
        /// </summary>
        public float SellServiceFee;
        public float SellTax;
    }
    /// <summary>
    /// One cost allocation per passenger, matched by PassengerCode; CostCenterName is what the
    /// new-order branch stores as AreaID.
    /// </summary>
    public class CostInfo
    {
        /// <summary>
        /// 客户id
        /// </summary>
        public string PassengerCode;
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string PassengerName;
        /// <summary>
        /// 消费金额
        /// </summary>
        public float Amount;
        /// <summary>
        /// 成本中心名称
        /// </summary>
        public string CostCenterName;
        /// <summary>
        /// 成本中心编码
        /// </summary>
        public string CostId;
    }
    /// <summary>
    /// The updates read FlightNo, OriginCityName, DestinationCityName, Clazz (stored as Berth),
    /// DepartureDate, DepartureTime, AirlineName and Discount from the first entry of the list.
    /// </summary>
    public class FlightInfo
    {
        /// <summary>
        /// 舱位类型
        /// </summary>
        public string Cabin;
        /// <summary>
        /// 舱位等级
        /// </summary>
        public string Clazz;
        /// <summary>
        /// 出发三字码
        /// </summary>
        public string OriginCityName;
        /// <summary>
        /// 出发一级城市编码
        /// </summary>
        public string OriginCode;
        /// <summary>
        /// 出发城市名称
        /// </summary>
        public string OrigintionName;
        /// <summary>
        /// 起飞日期
        /// </summary>
        public string DepartureDate;
        /// <summary>
        /// 起飞时间
        /// </summary>
        public string DepartureTime;
        /// <summary>
        /// 到达三字码
        /// </summary>
        public string DestinationCityName;
        /// <summary>
        /// 到达一级城市编码
        /// </summary>
        public string destinationCityCode;
        /// <summary>
        /// 到达城市
        /// </summary>
        public string DestinationCode;
        /// <summary>
        /// 目的城市名称
        /// </summary>
        public string DestinationName;
        /// <summary>
        /// 到达日期
        /// </summary>
        public string ArrivalDate;
        /// <summary>
        /// 到达时间
        /// </summary>
        public string ArrivalTime;
        /// <summary>
        /// 航班号
        /// </summary>
        public string FlightNo;
        /// <summary>
        /// 乘坐航空公司
        /// </summary>
        public string AirlineName;
        /// <summary>
        /// 优惠码
        /// </summary>
        public string AirlineYouHui;
        /// <summary>
        /// 折扣
        /// </summary>
        public string Discount;
    }
    /// <summary>
    /// OutsidePsngrId selects the passenger's detail rows through the UserCode column and must not
    /// be empty; TicketNo is written per passenger, and PassengerCode links to CostInfo.
    /// </summary>
    public class Passenger
    {
        /// <summary>
        /// 客户Id
        /// </summary>
        public string PassengerCode;
        /// <summary>
        /// 客户身份证号
        /// </summary>
        public string CertificateID;
        /// <summary>
        /// 客户身份证类型
        /// </summary>
        public string CertificateType;
        /// <summary>
        /// 客户部门
        /// </summary>
        public string DepartmentName;
        /// <summary>
        /// 客户部门id
        /// </summary>
        public string DepartmentID;
        /// <summary>
        /// 外部系统客户编码
        /// </summary>
        public string OutsidePsngrId;
        /// <summary>
        ///  客户名字
        /// </summary>
        public string PassengerName;
        /// <summary>
        /// 机票号
        /// </summary>
        public string TicketNo;
        /// <summary>
        /// 原机票号
        /// </summary>
        public string originalTicketNo;
        /// <summary>
        /// 航空公司机票号
        /// </summary>
        public string FlightTicketNo;
    }

    /// <summary>
    /// Deserialization target for UpdateBPMUserGoOutInsurance; PriceTotal arrives as a string, is
    /// converted with PublicFuction.CStrToDec and is then split evenly across PassengerList.
    /// </summary>
    public class InsuranceInfo
    {
        /// <summary>
        /// 区域代码
        /// </summary>
        public string RegionCode;
        /// <summary>
        /// 保险单总金额
        /// </summary>
        public string PriceTotal;
        /// <summary>
        /// 企业订单总金额
        /// </summary>
        public string SellAmount;
        /// <summary>
        ///销售服务费总金额
        /// </summary>
        public string SaleServiceFee;
        /// <summary>
        /// 保险限额
        /// </summary>
        public string Coverage;
        /// <summary>
        /// 保险产品生效时间
        /// </summary>
        public string StartTime;
        /// <summary>
        /// 下单用户姓名
        /// </summary>
        public string OpName;
        /// <summary>
        /// 下单部门编码
        /// </summary>
        public string OpPassengerDepart;
        /// <summary>
        /// 下单部门名称
        /// </summary>
        public string OpPassengerDepName;
        /// <summary>
        /// 下单人ID（预订代表用户的ID）
        /// </summary>
        public string OpID;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CompanyName;
        /// <summary>
        /// 客户ID
        /// </summary>
        public string CompanyId;
        /// <summary>
        /// 保险种类
        /// </summary>
        public string InsuranceType;
        /// <summary>
        /// 保险产品编号，如：CANZ001
        /// </summary>
        public string InsuranceNum;
        /// <summary>
        /// O:正常订单 Q:退单 C:作废订单
        /// </summary>
        public string OrderStatus;
        /// <summary>
        /// 保险下单类型 0 ：搭机     ；1：单买
        /// </summary>
        public string OrderType;
        /// <summary>
        /// 出单时间
        /// </summary>
        public string ProcessTime;
        /// <summary>
        /// 出单人
        /// </summary>
        public string ProcessName;
        /// <summary>
        /// 保险订单号
        /// </summary>
        public string OrderNo;
        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName;
        /// <summary>
        /// 航班类型（身故保额/航班取消险/运张延误/合成产品）
        /// </summary>
        public string ProductSubType;
        /// <summary>
        /// 航班类型(国内，国际，港澳台，去韩，去日，去东南亚，除东亚以外亚洲)
        /// </summary>
        public string ProductType;
        /// <summary>
        /// 种类：输入格式：01-1000-2,保障类型【01=身故，02=航班延误，03=航班取消】-保额-购买份数。 \n 如果某个订单购买了多个保险，则在一个订单给出多个保险种类的区分。 \n 产品分类说明：01-身故产品，02-航延，03-航取消，04-合成产品。 \n 当产品分类为合成产品时，保障类型数量要与购买产品数量一致。比如是购买2 \n 个身故保险，则身故这里传入两个01-保额-购买份数。
        /// </summary>
        public string Plan;
        /// <summary>
        /// 乘机旅客列表
        /// </summary>
        public List<PassengerInsurance> PassengerList;
    }
    /// <summary>
    /// FlightTicketNo and OutsidePassengerId together select the detail rows that receive the
    /// premium; the match uses FlightTicketNo, not TicketNo.
    /// </summary>
    public class PassengerInsurance
    {
        /// <summary>
        /// 保单过期时间
        /// </summary>
        public string ExpiryDate;
        /// <summary>
        /// 开始时间
        /// </summary>
        public string EffectiveDate;
        /// <summary>
        /// 以身份证：1或者护照：2为标识
        /// </summary>
        public string CertificateType;
        /// <summary>
        /// 身份证ID
        /// </summary>
        public string CertificateID;
        /// <summary>
        /// 员工编码
        /// </summary>
        public string StaffCode;
        /// <summary>
        /// 旅客姓名
        /// </summary>
        public string PassengerName;
        /// <summary>
        /// 旅客类型
        /// </summary>
        public string PassengerType;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string OutsidePassengerId;
        /// <summary>
        /// 乘机客户所属部门名称
        /// </summary>
        public string PassengerDepName;
        /// <summary>
        /// 客户所属部门编码
        /// </summary>
        public string PassengerDepart;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string PassengerCode;
        /// <summary>
        /// 机票号
        /// </summary>
        public string FlightTicketNo;
        /// <summary>
        /// 保险购买份数
        /// </summary>
        public string Days;
        /// <summary>
        /// 机票号
        /// </summary>
        public string TicketNo;
    }

    /// <summary>
    /// 任务单操作日志表
    /// </summary>
    public class GoOutDetailLog : BusinessBase
    {
        /// <summary>
        /// Binds the class to HR_BPM_GoOutDetailLog, the table that UpdateBPMUserGoOutDetail in
        /// GoOutDetail also writes to directly.
        /// </summary>
        public GoOutDetailLog()
            : base("HR_BPM_GoOutDetailLog")
        { }

        /// <summary>
        /// 任务单添加操作日志
        /// </summary>
        public ReturnCode Add(string TaskID, string Summary)
        {
            // Writes a log row stamped with the current user and the database time; the UserID
            // column is not set here, unlike the rows written by UpdateBPMUserGoOutDetail.
            string strSql = @"INSERT INTO HR_BPM_GoOutDetailLog(TaskID,Summary,CreateUserID,CreateTime) 
SELECT @TaskID,@Summary,@UserID,GETDATE()";

            ParameterList pl = new ParameterList();
            pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID);
            pl.addParameter("@Summary", SqlDbType.NText, 0, Summary);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID.ToString());

            return DataSource.Execute(strSql, pl);
        }

        /// <summary>
        /// 查询
        /// </summary>
        public DataTable Query(Hashtable ht)
        {
            // Like QueryBPMUserGoOut: hashtable entries become parameters of
            // HR_BPM_WorkCheckUserGoOutLogQuery, followed by the current user's ID as @opUserID.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            pl.addParameter("@opUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataSource.RunProc("HR_BPM_WorkCheckUserGoOutLogQuery", pl, dt);
            return dt;
        }

    }
}
