/*
 * Submits an attendance request. It looks up BPMNWCode for MTC's BSID and BTID in WF_Business2BPM,
 * loads header data from HR_BPM_GetWorkCheckInfo, and builds a JSON text that is only written to
 * the log. It then passes dtMain and dtMulti with that code to
 * SaveData.SendDataToObteLixWithSimulate. Message is empty on response code "1000" and holds the
 * error text otherwise.
 */
using COSystemLib.Base;
using HumanResourceLib.HumanInfo.BPM.CalvoTo;
using System;
using System.Data;
using COSystemLib.Tools.ESBEntity;

namespace HumanResourceLib.HumanInfo.BPM.Controller
{
    /// <summary>
    /// BPM出勤相关接口
    /// </summary>
    public class BPMCheckController
    {
        /// <summary>
        /// 新增待办结果
        /// </summary>
        /// <param name="UserID">操作者ID</param>
        /// <param name="SaveString">出勤登记ID串</param>
        /// <param name="dtMulti">新增待办数据集</param>
        /// <param name="MTC">盟拓配置参数</param>
        /// <param name="Message">输出返回信息</param>
        /// <returns></returns>
        public bool AddWorkCheck(long UserID, string SaveString, DataTable dtMulti, CalvoToConfiger MTC, ref string Message)
        {
            DataTable dtActionType = new DataTable();

            string strActionType = "Select BPMNWCode From WF_Business2BPM(nolock) Where BPMType = @BPMType And BPMBusinessCode = @BPMBusinessCode \r\n";

            ParameterList objPmAction = new ParameterList();
            objPmAction.addParameter("@BPMType", SqlDbType.VarChar, 100, MTC.BSID);
            objPmAction.addParameter("@BPMBusinessCode", SqlDbType.VarChar, 100, MTC.BTID);
            COSystemLib.DataSource.Query(strActionType, objPmAction, dtActionType);

            // Reads the first row with no row check, so a missing mapping throws here, outside the
            // try below.
            string strLocationID = dtActionType.Rows[0]["BPMNWCode"].ToString();

            DataTable dtMain = new DataTable();

            //获取待办信息
            string storProc = "HR_BPM_GetWorkCheckInfo";

            ParameterList objPmTmp = new ParameterList();
            objPmTmp.addParameter("@UserID", SqlDbType.BigInt, 8, UserID);
            objPmTmp.addParameter("@SaveString", SqlDbType.VarChar, 8000, SaveString);
            objPmTmp.addParameter("@ShowFlag", SqlDbType.SmallInt, 1, 1);
            // The Rows[0] reads that follow need this procedure to return at least one row.
            COSystemLib.DataSource.RunProc(storProc, objPmTmp, dtMain);


            string strJson = "{\"BPMType\":\"" + MTC.BSID + "\",\"BPMBusinessCode\":\"" + MTC.BTID + "\",\"TaskCode\":\"" + MTC.BOID + "\",\"ActionCode\":\"0\",";

            // Remark is included only when the column exists and its text is non-empty. A DBNull
            // value passes the null test, but its ToString() is "".
            if (dtMain.Columns.Contains("Remark") && dtMain.Rows[0]["Remark"] != null && dtMain.Rows[0]["Remark"].ToString() != "")
                strJson += "\"Remark\":\"" + dtMain.Rows[0]["Remark"].ToString() + "\",";

            // TypeID is "0" when InType contains the lowercase text "cancle", and the test is
            // case-sensitive. For example, "leavecancle" gives "0" while "LeaveCancle" gives "1".
            strJson += "\"UserID\":\""
                    + UserID + "\",\"UserName\":\""
                    + dtMain.Rows[0]["UserName"].ToString() + "\",\"InType\":\""
                    + dtMain.Rows[0]["InType"].ToString() + "\",\"TypeID\":\""
                    + (dtMain.Rows[0]["InType"].ToString().Contains("cancle") ? "0" : "1") + "\",";

            strJson += "\"Detail\":[";

            foreach (DataRow drTmp in dtMulti.Rows)
            {
                // InType is lower-cased here, so "ClockIn" matches. Clock-in rows send only
                // FillDate, and every other type sends the five leave columns.
                switch (dtMain.Rows[0]["InType"].ToString().ToLower())
                {
                    case "clockin":
                        strJson += "{\"UserID\":\""
                                        + UserID + "\",\"FillDate\":\""
                                        + drTmp["FillDate"] + "\"},";
                        break;
                    default:
                        strJson += "{\"UserID\":\"" + UserID
                                + "\",\"LeaveType\":\"" + drTmp["LeaveType"]
                                + "\",\"LeaveTypeID\":\"" + drTmp["LeaveTypeID"]
                                + "\",\"BeginDate\":\"" + drTmp["BeginDate"]
                                + "\",\"EndDate\":\"" + drTmp["EndDate"]
                                + "\",\"LeaveTime\":\"" + drTmp["LeaveTime"]
                                + "\"},";
                        break;
                }
            }

            // Removes the comma left after the last detail object before the array and object are
            // closed.
            strJson = strJson.Substring(0, strJson.Length - 1);
            strJson += "]";
            strJson += "}";

            new SystemEHRLog().addByBPM(strJson, "10087002", UserID.ToString(), MTC.Title, MTC.BOID);

            try
            {
                // The JSON text is not passed on; the send works from dtMain, dtMulti, the
                // looked-up code, MTC and UserID.
                ResponseData objRespData = new SaveData().SendDataToObteLixWithSimulate(strLocationID, MTC, dtMain, dtMulti, UserID);

                // "1000" is the only response code treated as success.
                if (objRespData.NWRespCode == "1000" && objRespData != null)
                {
                    Message = "";
                    return true;
                }

                Message = objRespData.NWErrMsg;
                return false;
            }
            catch (Exception ex)
            {
                // Only failures inside the send are caught. Failures in the lookups above
                // propagate to the caller.
                Message = ex.Message;
                return false;
            }
        }
    }
}
