/*
 * Submits a department post fixed-number request in the same sequence as
 * BPMCheckController.AddWorkCheck. That sequence is a code lookup in WF_Business2BPM, header data
 * from HR_BPM_GetLaborContractInfo, a JSON text written only to the log, and a call to
 * SaveData.SendDataToObteLixWithSimulate.
 */
using COSystemLib.Base;
using HumanResourceLib.HumanInfo.BPM.CalvoTo;
using System;
using System.Collections;
using System.Data;
using COSystemLib.Tools.ESBEntity;

namespace HumanResourceLib.HumanInfo.BPM.Controller
{
    /// <summary>
    /// BPM员工相关接口
    /// </summary>
    public class BPMHRController
    {
        #region 添加编制申请

        public bool AddDepPostFixedNumber(long OpUserID, string SaveString, CalvoToConfiger MTC, ref string Message)
        {
            DataTable dtActionType = new DataTable();

            string strActionType = "Select BPMNWCode From WF_Business2BPM(nolock) Where BPMType = @BPMType And BPMBusinessCode = @BPMBusinessCode \r\n";

            ParameterList objPmAction = new ParameterList();
            objPmAction.addParameter("@BPMType", SqlDbType.VarChar, 100, MTC.BSID);
            objPmAction.addParameter("@BPMBusinessCode", SqlDbType.VarChar, 100, MTC.BTID);
            COSystemLib.DataSource.Query(strActionType, objPmAction, dtActionType);

            // Throws outside the try when no mapping row exists for this BSID and BTID.
            string strLocationID = dtActionType.Rows[0]["BPMNWCode"].ToString();

            DataTable dtMain = new DataTable();

            //获取待办信息
            string storProc = "HR_BPM_GetLaborContractInfo";

            ParameterList objPmTmp = new ParameterList();
            objPmTmp.addParameter("@UserID", SqlDbType.BigInt, 8, OpUserID);
            objPmTmp.addParameter("@SaveString", SqlDbType.VarChar, 8000, SaveString);
            objPmTmp.addParameter("@ShowFlag", SqlDbType.SmallInt, 1, 1);
            // Only the first returned row is read below, so any further rows are ignored.
            COSystemLib.DataSource.RunProc(storProc, objPmTmp, dtMain);

            string strJson = "{\"BPMType\":\"" + MTC.BSID + "\",\"BPMBusinessCode\":\"" + MTC.BTID + "\",\"TaskCode\":\"" + MTC.BOID + "\",\"ActionCode\":\"0\",";

            // DepPostDetail is always a one-element array built from row 0's seven columns. A
            // missing column makes the indexer throw.
            strJson += "\"DepPostDetail\":[{";

            strJson += "\"DepartmentID\":\"" + dtMain.Rows[0]["DepartmentID"].ToString() +
                        "\",\"DepartmentName\":\"" + dtMain.Rows[0]["DepartmentName"].ToString() +
                        "\",\"PostID\":\"" + dtMain.Rows[0]["PostID"].ToString() +
                        "\",\"PostName\":\"" + dtMain.Rows[0]["PostName"].ToString() +
                        "\",\"ExistingNumber\":\"" + dtMain.Rows[0]["ExistingNumber"].ToString() +
                        "\",\"FixedNumber\":\"" + dtMain.Rows[0]["FixedNumber"].ToString() +
                        "\",\"Remark\":\"" + dtMain.Rows[0]["Remark"].ToString() +
                        "\"";

            strJson += "}]";

            strJson += "}";

            // Logs the text under the same log code that AddWorkCheck uses, before the send.
            new SystemEHRLog().addByBPM(strJson, "10087002", OpUserID.ToString(), MTC.Title, MTC.BOID);
            try
            {
                // An empty Hashtable takes the detail position that AddWorkCheck fills with
                // dtMulti.
                ResponseData objRespData = new SaveData().SendDataToObteLixWithSimulate(strLocationID, MTC, dtMain, new Hashtable(), OpUserID);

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
                // Only exceptions from the send reach here. Earlier lookups propagate to the
                // caller.
                Message = ex.Message;
                return false;
            }
        }

        #endregion
    }
}
