/*
 * Reads and writes HR_TrainingLayout rows, joining them to System_Department for the department
 * name and ancestor. The two joined listings, findA and Query, narrow the rows when the session
 * holds a non-empty ManageDepartmentsID. They then keep only departments granted to the session
 * UserID in System_UserDepartmentRight, plus department 0. queryLyaout reads the bare table with
 * no join and no department filter. add and update fill the inherited Parameters collection and
 * then call submit, while Del builds its own ParameterList and runs the delete directly.
 */
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;
using Newtonsoft.Json;


namespace Hr.Training
{
    public class TrainingLayoutSet : BusinessBase
    {
        public TrainingLayoutSet()
            : base("HR_TrainingLayout")
        {
        }


        /// <summary>
        /// Returns every layout the session may see, newest year and month first, with LayoutID
        /// breaking ties.
        /// </summary>
        public DataTable findA()//查找所有
        {
            string SqlStr = @" Select A.*,D.DepartmentName,D.AncestorName From HR_TrainingLayout A
 Left Join System_Department D On A.DepartmentID=D.DepartmentID
 Where 1=1
";
            #region 分公司权限验证
            // The filter is added only when ManageDepartmentsID is non-null and non-empty;
            // otherwise all layouts come back. The unioned 0, compared with
            // IsNull(A.DepartmentID,0), keeps rows whose DepartmentID is null or 0 visible to
            // every filtered user.
            if (HttpContext.Current.Session["ManageDepartmentsID"] != null && HttpContext.Current.Session["ManageDepartmentsID"].ToString().Length > 0)
            {
                SqlStr += @" And Exists(Select 1 From (
  Select 0 DepartmentID 
  Union 
  Select DepartmentID From System_UserDepartmentRight Where UserID=" + HttpContext.Current.Session["UserID"].ToString() + @" 
) DR Where IsNull(A.DepartmentID,0)=DR.DepartmentID  )
";
            }

            #endregion
            SqlStr +=@" Order By  A.LayoutYear Desc,A.LayoutMonth Desc,A.LayoutID Desc ";
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Same listing as findA, but Condition is appended after the filter and before Order By,
        /// so it must begin with a connector such as " And ...". A null Condition concatenates as
        /// nothing, so no extra filter is applied.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string SqlStr = @" Select A.*,D.DepartmentName,D.AncestorName
From HR_TrainingLayout A
 Left Join System_Department D On A.DepartmentID=D.DepartmentID
 Where 1=1
";
            #region 分公司权限验证
            if (HttpContext.Current.Session["ManageDepartmentsID"] != null && HttpContext.Current.Session["ManageDepartmentsID"].ToString().Length > 0)
            {
                SqlStr += @" And Exists(Select 1 From (
  Select 0 DepartmentID 
  Union 
  Select DepartmentID From System_UserDepartmentRight Where UserID=" + HttpContext.Current.Session["UserID"].ToString() + @" 
) DR Where IsNull(A.DepartmentID,0)=DR.DepartmentID  )
";
            }

            #endregion
            SqlStr += Condition;
            // Sorts on one number, for example year 12 month 3 gives 1203, which ranks above year
            // 11 month 12 at 1112; this matches year-then-month order while months stay below 100.
            SqlStr += @" Order By  (A.LayoutYear*100+A.LayoutMonth) Desc,A.LayoutID Desc ";
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Condition is skipped when null; unlike Query there is no department join and no
        /// permission filter.
        /// </summary>
        public DataTable queryLyaout(string Condition)
        {
            string SqlStr = @" Select * From HR_TrainingLayout Where 1=1 
";
            if (Condition != null)
            {
                SqlStr += Condition;

            }

            SqlStr += @" Order By  LayoutYear Desc,LayoutMonth Desc ";
            DataTable dt = new DataTable();
            DataSource.Query(SqlStr, null, dt);
            return dt;
        }


        public int add(string LayoutName, string Year, string Month, string LessonID, string LessonName, string Remark,string DepartmentID)
        {
            Parameters.addParameter("@LayoutName", LayoutName);
            Parameters.addParameter("@LayoutYear", SqlDbType.Int, 4, PublicFuction.CNullToInt(Year));
            Parameters.addParameter("@LayoutMonth", SqlDbType.Int, 2, PublicFuction.CNullToInt(Month));
            // PlanMonth is stored with the same year*100+month packing that Query sorts on, so
            // both stay consistent.
            Parameters.addParameter("@PlanMonth", SqlDbType.Int, 0, PublicFuction.CNullToInt(Year) * 100 + PublicFuction.CNullToInt(Month));

            Parameters.addParameter("@LessonID", LessonID);
            // An empty DepartmentID is stored as "0", the value the permission filter's union
            // always lets through.
            Parameters.addParameter("@DepartmentID", DepartmentID!="" ? DepartmentID:"0");
            Parameters.addParameter("@LessonName", LessonName);
            Parameters.addParameter("@CreateUserID", SqlDbType.Int, 0, SystemUsers.UserID);
            Parameters.addParameter("@Remark", Remark);
            return submit(OperatorType.Insert, LoggerType.AddLog);
        }

        /// <summary>
        /// Sets the same columns as add except CreateUserID. If id does not parse, layoutId stays 0
        /// and the condition becomes LayoutID=0.
        /// </summary>
        public int update(string LayoutName, string Year, string Month, string LessonID, string LessonName, string Remark, string DepartmentID, string id)
        {
            Parameters.addParameter("@LayoutName", LayoutName);
            Parameters.addParameter("@LayoutYear", SqlDbType.Int, 4, PublicFuction.CNullToInt(Year));
            Parameters.addParameter("@LayoutMonth", SqlDbType.Int, 2, PublicFuction.CNullToInt(Month));
            Parameters.addParameter("@PlanMonth", SqlDbType.Int, 0, PublicFuction.CNullToInt(Year) * 100 + PublicFuction.CNullToInt(Month));

            Parameters.addParameter("@LessonID", LessonID);
            Parameters.addParameter("@LessonName", LessonName);
            Parameters.addParameter("@Remark", Remark);
            Parameters.addParameter("@DepartmentID", DepartmentID != "" ? DepartmentID : "0");
            long layoutId;
            long.TryParse(id, out layoutId);
            Parameters.addConditions("AND", "LayoutID=" + layoutId);
            return submit(OperatorType.Update, LoggerType.AddLog);
        }

        /// <summary>
        /// Unlike add and update, this uses a local ParameterList and returns the ReturnCode from
        /// DataSource.Execute instead of an int from submit.
        /// </summary>
        public ReturnCode Del(long LayerID)
        {
            string LayerDelSql = "Delete HR_TrainingLayout Where LayoutID=@LayerID";
            ParameterList plList = new ParameterList();
            plList.addParameter("@LayerID", SqlDbType.BigInt, 0, LayerID);
            return DataSource.Execute(LayerDelSql, plList);
        }
    }
}
