/*
 * Saves assessment results, one DetailEntity per department and target. Save writes each entity
 * through the HR_Assess_Detail_Save procedure. SaveAll stages a batch in HR_AssessDetailTemp with
 * SaveTemp and then calls HR_Assess_Detail_SaveAll once. The JSON overloads deserialize a list and
 * stop at the first entity whose code is negative. They turn any exception into code -99 with its
 * message, and always write the raw JSON to the operation log.
 */
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace HR.Assess
{
    /// <summary>
    /// 绩效考核结果
    /// </summary>
    public class Detail : BusinessBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Detail()
            : base("HR_AssessDetail") { }

        #region 一般处理
        /// <summary>
        /// 返回状态
        /// </summary>
        /// <param name="Ent">考核结果实体(AssessID 考核内部ID)</param>
        /// <returns></returns>
        public ReturnCode Save(DetailEntity Ent)
        {
            // Each of the three keys must be positive. A failed check throws instead of returning
            // a code; the JSON overloads turn that into -99.
            if (Ent.AssessID <= 0)
            {
                throw new Exception(string.Format("考核主题AssessID{0}不正确!", Ent.AssessID));
            }
            if (Ent.AssessDepartmentID <= 0)
            {
                throw new Exception(string.Format("考核单位AssessDepartmentID{0}不正确!", Ent.AssessDepartmentID));
            }
            if (Ent.TargetID <= 0)
            {
                throw new Exception(string.Format("考核指标TargetID{0}不正确!", Ent.TargetID));
            }

            ParameterList P = new ParameterList();
            P.addParameter("@AssessID", SqlDbType.BigInt, 0, Ent.AssessID);
            P.addParameter("@AssessDepartmentID", SqlDbType.BigInt, 0, Ent.AssessDepartmentID);
            P.addParameter("@TargetID", SqlDbType.BigInt, 0, Ent.TargetID);
            P.addParameter("@FillInfo", SqlDbType.VarChar, 0, Ent.FillInfo);
            P.addParameter("@OtherInfo", SqlDbType.VarChar, 0, Ent.OtherInfo);
            P.addParameter("@Remark", SqlDbType.VarChar, 0, Ent.Remark);
            P.addParameter("@Tip", SqlDbType.VarChar, 0, Ent.Tip);
            // The saving user comes from SystemUsers.UserID, not from the entity.
            P.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable D = new DataTable();
            ReturnCode C = DataSource.RunProc("HR_Assess_Detail_Save", P, D);
            // Data2Code gets the procedure's result table together with C by reference, so the
            // code returned can reflect what the procedure selected.
            PublicFunction.Data2Code(D, ref C);
            return C;
        }
        #endregion
        /// <summary>
        /// 暂存
        /// </summary>
        /// <param name="Ent">考核结果实体(AssessID 考核内部ID)</param>
        /// <returns></returns>
        public ReturnCode SaveTemp(DetailEntity Ent)
        {
            if (Ent.AssessID <= 0)
            {
                throw new Exception(string.Format("考核主题AssessID{0}不正确!", Ent.AssessID));
            }
            if (Ent.AssessDepartmentID <= 0)
            {
                throw new Exception(string.Format("考核单位AssessDepartmentID{0}不正确!", Ent.AssessDepartmentID));
            }
            if (Ent.TargetID <= 0)
            {
                throw new Exception(string.Format("考核指标TargetID{0}不正确!", Ent.TargetID));
            }

            // Staged rows get the database time and the caller's GUID; HR_Assess_Detail_SaveAll
            // later receives a GUID of its own as a separate argument.
            string Sql = @"INSERT INTO HR_AssessDetailTemp(AssessID,AssessDepartmentID,TargetID,
                    FillInfo,OtherInfo,Remark,Tip,CreateUserID,CreateDate,GUID)
                    SELECT @AssessID,@AssessDepartmentID,@TargetID,
                    @FillInfo,@OtherInfo,@Remark,@Tip,@CreateUserID,GETDATE(),@GUID";

            ParameterList P = new ParameterList();
            P.addParameter("@AssessID", SqlDbType.BigInt, 0, Ent.AssessID);
            P.addParameter("@AssessDepartmentID", SqlDbType.BigInt, 0, Ent.AssessDepartmentID);
            P.addParameter("@TargetID", SqlDbType.BigInt, 0, Ent.TargetID);
            P.addParameter("@FillInfo", SqlDbType.VarChar, 0, Ent.FillInfo);
            P.addParameter("@OtherInfo", SqlDbType.VarChar, 0, Ent.OtherInfo);
            P.addParameter("@Remark", SqlDbType.VarChar, 0, Ent.Remark);
            P.addParameter("@Tip", SqlDbType.VarChar, 0, Ent.Tip);
            P.addParameter("@CreateUserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            P.addParameter("@GUID", SqlDbType.VarChar, 0, Ent.GUID);
            // The code from Execute is returned as is, without Data2Code.
            ReturnCode C = DataSource.Execute(Sql, P);
            return C;
        }

        public ReturnCode Save(string JsonObject)
        {
            ReturnCode CD = new ReturnCode();
            try
            {
                // A JSON "null" gives a null list, and the Count read then throws into the catch
                // below. An empty array skips the loop and returns the default ReturnCode.
                List<DetailEntity> List = JsonConvert.DeserializeObject<List<DetailEntity>>(JsonObject);
                for (int i = 0, k = List.Count; i < k; i++)
                {
                    CD = this.Save(List[i]);
                    // Entities saved before the failing one are not undone by this method; the
                    // loop just stops.
                    if (CD.Code < 0)
                    {
                        string e = string.Format("绩效考核结果保存失败!\n错误信息：{0}\n输入信息:{1}", CD.Summary, List[i].ToString());
                        // The failure is logged here before being rethrown, so the catch below
                        // only rewrites the code and summary.
                        new SystemOperationLog().add(e);
                        throw new Exception(e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is turned into -99, including deserialization errors and the key
                // checks in Save.
                CD.Code = -99;
                CD.Summary = ex.Message;
            }
            finally
            {
                // Runs on success and failure alike, so each call logs its full input.
                new SystemOperationLog().add(string.Format("绩效考核结果保存{0}", JsonObject));
            }
            return CD;
        }

        /// <summary>
        /// 月绩效导入暂存
        /// </summary>
        /// <param name="JsonObject"></param>
        /// <returns></returns>
        public ReturnCode SaveAll(string JsonObject, string AssessID, string GUID)
        {
            ReturnCode CD = new ReturnCode();
            try
            {
                List<DetailEntity> List = JsonConvert.DeserializeObject<List<DetailEntity>>(JsonObject);
                for (int i = 0, k = List.Count; i < k; i++)
                {
                    // Only stages rows; nothing reaches the main results until the procedure call
                    // below succeeds.
                    CD = this.SaveTemp(List[i]);
                    if (CD.Code < 0)
                    {
                        string e = string.Format("绩效考核结果保存失败!\n错误信息：{0}\n输入信息:{1}", CD.Summary, List[i].ToString());
                        new SystemOperationLog().add(e);
                        throw new Exception(e);
                    }
                }
                ParameterList P = new ParameterList();
                // AssessID is bound as text here, unlike the BigInt keys in the entities.
                P.addParameter("@AssessID", SqlDbType.VarChar, 0, AssessID);
                P.addParameter("@GUID", SqlDbType.VarChar, 0, GUID);
                P.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
                DataTable D = new DataTable();
                // Runs only after every entity has been staged without a negative code.
                CD = DataSource.RunProc("HR_Assess_Detail_SaveAll", P, D);
                PublicFunction.Data2Code(D, ref CD);
                // This return still passes through finally, so the input is logged on the success
                // path as well.
                return CD;
            }
            catch (Exception ex)
            {
                CD.Code = -99;
                CD.Summary = ex.Message;
            }
            finally
            {
                new SystemOperationLog().add(string.Format("绩效考核结果保存{0}", JsonObject));
            }
            // Reached only after the catch, so CD holds -99 and the exception message.
            return CD;
        }
    }
}
