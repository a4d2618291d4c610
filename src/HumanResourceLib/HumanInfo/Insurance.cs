/*
 * Keeps employee insurance records in HR_Insurance. find and Query read records with the
 * employee's name and display names from System_ParamValue, and Query also marks in IsEnd whether
 * a row is the latest for its user and insurance type. UserMaxDate reads the latest enrolled end
 * date. Writes go two ways: add, update and delete fill the base Parameters and call submit, while
 * Edit and EditBySalaryInfo build update SQL text and run it through DataSource.Execute. Before
 * removing a record, delete clears the link fields on rows that point to it.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Base;
using COSystemLib;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    public class Insurance : COSystemLib.BusinessBase
    {
        //当前系统所属表名
        public Insurance()
            : base("HR_Insurance")
        {
        }
        
        /// <summary>
        /// 获得Sql脚本查询返回的表集
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable find(String userId)
        {
            // insuranceinfo values 1 to 4 map to enrolled, withdrawn, terminated and transferred
            // to personal card; any other value gives a null infoName. A null or empty userId
            // returns every record.
            string selectString = @" SELECT A.*, 
case when a.insuranceinfo =1 then '参保' when a.insuranceinfo =2 then '退保' when a.insuranceinfo =3 then '终止' when a.insuranceinfo =4 then '转个人卡' end as infoName, " +
                                  "  CONVERT(VARCHAR(10),A.EndDate,120) AS EndDateTime, \n"+
                                  "B.UserName AS UserName,C.paramValueName as TypeName FROM HR_Insurance A WITH(NOLOCK) \n" +
                                  "LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID \n" +
                                  "left join system_paramValue c on a.InsuranceType = c.paramValue and c.paramTypeId=10400503 \n";

            if (userId != null && !userId.Equals(""))
            {
                selectString += " WHERE A.userId = '" + userId.Replace("'", "''") + "'";
            }

            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, (ParameterList)null, dataTable);
            return dataTable;
        }

        /// <summary>
        /// 按条件查询
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns>返回表</returns>
        public DataTable Query(String Condition)
        {
            // The derived table z keeps a row only when no other row of the same user and type has
            // an EndDate at or after its own and a larger ID, so IsEnd is 1 on the latest row of
            // each user and type. Example: for one user and type, ID 5 ends in March and ID 9 in
            // June. Row 5 finds row 9 and is dropped; row 9 finds no such row, so only row 9 gets
            // IsEnd 1.
            string selectString = @" SELECT A.*,Case When z.ID Is Not Null Then 1 Else 0 End As IsEnd, 
B.UserName AS UserName,C.paramValueName as TypeName,x.ParamValueName As InfoName
 FROM HR_Insurance A WITH(NOLOCK) 
LEFT JOIN System_users B WITH(NOLOCK) on A.UserID = B.UserID 
 Left Join ( 
select A.ID  from HR_Insurance A WITH(NOLOCK) Left Join 
      HR_Insurance B WITH(NOLOCK) On A.UserID=B.UserID And A.InsuranceType=B.InsuranceType and A.EndDate<=B.EndDate and A.ID<B.ID   
      Where B.ID Is Null ) z On A.ID=z.ID 
left join system_paramValue X on A.InsuranceInfo= X.paramValue and X.paramTypeId='10405008' 
left join system_paramValue c on a.InsuranceType = c.paramValue and c.paramTypeId=10400503 
 Where 1=1 ";
            // Condition follows Where 1=1, so it should begin with AND; a null or empty value
            // returns all rows.
            if (!String.IsNullOrEmpty(Condition))
            {
                selectString += Condition;
            }
            // Rows are ordered by EndDate, with ID breaking ties between rows that share an end
            // date.
            selectString += " Order By A.EndDate,A.ID \n";
            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, null, dataTable);
            return dataTable;
        }

        /// <summary>
        /// 取得用户的最大截止日期(参保的最大截止日期)
        /// </summary>
        /// <param name="UserID">员工ID</param>
        /// <returns>返回的日期</returns>
        public DateTime UserMaxDate(long UserID)
        {
            // Only rows with InsuranceInfo 1 count. UserID is a long, so it is placed in the text
            // as a plain number.
            string selectString = "Select Max(A.EndDate) EndDate From HR_Insurance A Where A.UserID=" + UserID + " And InsuranceInfo=1 ";
            DataTable dataTable = new DataTable();
            DataSource.Query(selectString, null, dataTable);
            if (dataTable.Rows.Count > 0)
            {
                // MAX over no matching rows still returns one row, holding DBNull, whose string is
                // empty. A user with no enrolled rows therefore gets DateTime.MinValue, the same
                // as when no row is returned.
                return dataTable.Rows[0][0].ToString().Trim().Equals(string.Empty) ? DateTime.MinValue : PublicFuction.CNullToDate(dataTable.Rows[0][0]);
            }
            else
                return DateTime.MinValue;
        }

        /// <summary>
        /// 修改保险记录
        /// </summary>
        /// <param name="ht">参数</param>
        /// <param name="ID">保险ID</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode Edit(System.Collections.Hashtable ht, long ID)
        {
            StringBuilder ParaName = new StringBuilder();
            // Every edit also sets RegisterTime to the server's current time, and the whole
            // statement is sent as one text batch.
            string sqlText = "Begin Transaction \nUpdate HR_Insurance Set RegisterTime=GETDATE(), ";
            System.Collections.IDictionaryEnumerator DicEnum = ht.GetEnumerator();
            while (DicEnum.MoveNext())
            {
                // Each key becomes a bracketed column name. A blank or whitespace value is written
                // as Null; anything else becomes a quoted literal with single quotes doubled. For
                // example, {Money:"12", Remark:" "} gives [Money]='12', [Remark]=Null.
                ParaName.Append("\n ["+DicEnum.Key.ToString()+"]=");
                if (!DicEnum.Value.ToString().Trim().Equals(""))
                {
                    ParaName.Append("'" + DicEnum.Value.ToString().Replace("'", "''") + "',");
                }
                else
                {
                    ParaName.Append("Null,");
                }
            }
            if (!ParaName.ToString().Equals(""))
            {
                // The trailing comma after the last assignment is cut off before the WHERE on ID
                // is added.
                sqlText += ParaName.ToString().Substring(0, ParaName.ToString().Length - 1) + " \n Where ID=" + ID + " \n";
            }
            // The update is wrapped in an explicit transaction inside the same batch.
            sqlText += "Commit Transaction";
            //提交
            ReturnCode Result = DataSource.Execute(sqlText, null);
            return Result;
        }

        public ReturnCode EditBySalaryInfo(string SaveString)
        {
            ReturnCode Result = new ReturnCode();

            System.Text.StringBuilder SqlText = new System.Text.StringBuilder();

            try
            {
                // Each ζ-separated segment describes one row, and blank segments are skipped.
                string[] TabStr = SaveString.Split('ζ');

                for (int i = 0; i < TabStr.Length; i++)
                {
                    string SingleGird = TabStr[i];
                    if (SingleGird.Trim().Length > 0)
                    {
                        System.Collections.Hashtable TabHash = COSystemLib.Base.PublicFunction.Str2HashTable(SingleGird);
                        // A missing ID gives 0 and a missing Money gives 0. Rows whose ID is not
                        // positive are skipped, but a positive ID without Money sets Money to 0.
                        long ID = TabHash["ID"] != null ? PublicFuction.CNullToInt64(TabHash["ID"]) : 0;
                        decimal Money = TabHash["Money"] != null ? PublicFuction.CNullToDec(TabHash["Money"]) : 0;
                        
                        if (ID > 0)
                        {
                            // Each row gets its own IF EXISTS block, so an ID with no record is
                            // passed over without an error. All the blocks run together as one
                            // batch.
                            SqlText.Append("IF Exists(Select 1 From HR_Insurance Where ID="+ID+" ) \n"+
                                           "Begin \n"+
                                           "    Update HR_Insurance Set Money="+Money+" where ID="+ID+" \n"+
                                           "End \n"
                                           );
                        }

                    }
                }
                // If no segment produced SQL, the database is not called and the default
                // ReturnCode is returned.
                if (SqlText.Length > 0)
                    Result = DataSource.Execute(SqlText.ToString(), (ParameterList)null);
            }
            catch (Exception exc)
            {
                Result.Code = -100;
                Result.Summary = exc.Message;
            }

            return Result;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="insuranceType"></param>
        /// <param name="userID"></param>
        /// <param name="insuranceInfo"></param>
        /// <param name="endDate"></param>
        /// <param name="money"></param>
        /// <param name="operatorUserID"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public int add(String insuranceType, String userID, String insuranceInfo, String endDate, String ChargeDate, 
                       String money, String operatorUserID, String remark,string DueDate,string InsuranceUnit)
        {
            Parameters.addParameter("@insuranceType", insuranceType);
            Parameters.addParameter("@userID", userID);
            Parameters.addParameter("@insuranceInfo", insuranceInfo);
            Parameters.addParameter("@endDate", endDate);
            // A null or empty ChargeDate is sent as a null parameter value rather than an empty
            // string; DueDate below follows the same rule.
            if (ChargeDate != null && !ChargeDate.Equals(""))
            {
                Parameters.addParameter("@ChargeDate", ChargeDate);
            }
            else
            {
                Parameters.addParameter("@ChargeDate", null);
            }
            Parameters.addParameter("@money", money);
            Parameters.addParameter("@RegisterPerson", operatorUserID);
            // RegisterTime uses the fixed yyyy-MM-dd HH:mm:ss format, so its text does not depend
            // on the culture.
            Parameters.addParameter("@RegisterTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            Parameters.addParameter("@InsuranceUnit", InsuranceUnit);
            if (DueDate != null && !DueDate.Equals(""))
            {
                Parameters.addParameter("@DueDate", DueDate);
            }
            else
            {
                Parameters.addParameter("@DueDate", null);
            }
            // A null remark leaves the column out of the insert.
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            // The insert uses the base submit without a LoggerType, unlike delete, which passes
            // Ignore.
            return base.submit(OperatorType.Insert);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id">要删除的ID</param>
        /// <returns>返回值</returns>
        public int delete(long Id)
        {
            //先清除退保信息
            string deleteString = "Update HR_Insurance Set OutDate=null , OutInfo=null , LinkID=null Where LinkID=" + Id;
            // Rows whose LinkID points at this record have OutDate, OutInfo and LinkID cleared
            // first, so they no longer refer to the removed ID.
            DataSource.Execute(deleteString, null);

            Parameters.addConditions("AND", "ID=" + Convert.ToString(Id));
            // The delete itself is submitted with LoggerType.Ignore.
            return ((BusinessBase)this).submit(OperatorType.Delete, LoggerType.Ignore);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="insuranceType"></param>
        /// <param name="insuranceInfo"></param>
        /// <param name="endDate"></param>
        /// <param name="money"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public int update(String insuranceType, String insuranceInfo, String endDate,String ChargeDate,String money,String remark,String DueDate,String Id,string InsuranceUnit)
        {
            // Unlike add, update does not change userID or RegisterPerson, while RegisterTime is
            // refreshed to the current time.
            Parameters.addParameter("@insuranceType", insuranceType);
            Parameters.addParameter("@insuranceInfo", insuranceInfo);
            Parameters.addParameter("@endDate", endDate);
            Parameters.addParameter("@InsuranceUnit", InsuranceUnit);
            Parameters.addParameter("@RegisterTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            if (ChargeDate != null && !ChargeDate.Equals(""))
            {
                Parameters.addParameter("@ChargeDate", ChargeDate); 
            }
            else
            {
                Parameters.addParameter("@ChargeDate", null);
            }
            Parameters.addParameter("@money", money);
            if (DueDate != null && !DueDate.Equals(""))
            {
                Parameters.addParameter("@DueDate", DueDate);
            }
            else
            {
                Parameters.addParameter("@DueDate", null);
            }
            if (remark != null)
                Parameters.addParameter("@remark", remark);
            // A non-numeric Id makes Convert.ToInt64 throw FormatException before anything is
            // submitted.
            Parameters.addConditions("AND", "ID=" + Convert.ToString(Convert.ToInt64(Id)));
            return ((BusinessBase)this).submit(OperatorType.Update);
        }
    }
}
