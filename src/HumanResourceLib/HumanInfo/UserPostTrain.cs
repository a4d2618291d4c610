/*
 * Keeps training records for staff moving to a new business or department in HR_PostTrain, and
 * mirrors the current training window onto the person's System_Users row. Records are soft-deleted
 * through IsDel, and both find and Query hide deleted rows. Save picks insert or update from
 * ht["ID"] and snapshots the person's current business, department, post and grade from
 * System_Users. In the same batch it sets or clears IsTrain and the training dates on that user,
 * depending on whether TrainEndDate has passed. Delete marks a record deleted and clears the
 * user's training flag in one batch.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib;
using System.Web;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 职务调动培训记录
    /// </summary>
    public class UserPostTrain : BusinessBase
    {
        public UserPostTrain()
            : base("HR_PostTrain")
        {
        }

        /// <summary>
        /// 按职工查询
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public DataTable find(string userId)
        {
            // The Now* columns hold the snapshot taken at save time; each System_ParamValue join
            // is limited to its own ParamTypeID, so the same ParamValue can resolve to different
            // names per column.
            string sql = @" SELECT A.*,B.UserName,D.DepartmentName AS NowDepName,D1.DepartmentName AS NewDepName, 
 E.ParamValueName AS NowBusinessName,E1.ParamValueName AS NewBusinessName, 
 E2.ParamValueName AS NowPostName,E3.ParamValueName AS NowGradeLevelName, 
 B1.UserName AS UpdateUserName 
 FROM HR_PostTrain A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID 
 LEFT JOIN System_Users B1 WITH(NOLOCK) ON A.UpdateUserID=B1.UserID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON A.NowDep = D.DepartmentID 
 LEFT JOIN System_Department D1 WITH(NOLOCK) ON A.NewDep = D1.DepartmentID 
 LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.NowBusinessID = E.ParamValue AND E.ParamTypeID='10400501' 
 LEFT JOIN System_ParamValue E1 WITH(NOLOCK) ON A.NewBusinessID = E1.ParamValue AND E1.ParamTypeID='10400501' 
 LEFT JOIN System_ParamValue E2 WITH(NOLOCK) ON A.NowPostID = E2.ParamValue AND E2.ParamTypeID='30' 
 LEFT JOIN System_ParamValue E3 WITH(NOLOCK) ON A.NowGradeLevelID = E3.ParamValue AND E3.ParamTypeID='1040051170' 
 WHERE 1=1 AND IsNull(A.IsDel,0)=0 
";
            ParameterList p = new ParameterList();
            // Here the user filter is bound as a parameter; a null or empty userId returns all
            // non-deleted records.
            if (userId != null && !userId.Equals(""))
            {
                sql = sql + " And A.userId = @UserID";		//条件
                p.addParameter("@UserID", userId);
            }
            sql = sql + " Order by A.ID ";										 //排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, p, dt);

            return dt;


        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string sql = @" SELECT A.*,B.UserName,D.DepartmentName AS NowDepName,D1.DepartmentName AS NewDepName, 
 E.ParamValueName AS NowBusinessName,E1.ParamValueName AS NewBusinessName, 
 E2.ParamValueName AS NowPostName,E3.ParamValueName AS NowGradeLevelName, 
 B1.UserName AS UpdateUserName 
 FROM HR_PostTrain A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID 
 LEFT JOIN System_Users B1 WITH(NOLOCK) ON A.UpdateUserID=B1.UserID 
 LEFT JOIN System_Department D WITH(NOLOCK) ON A.NowDep = D.DepartmentID 
 LEFT JOIN System_Department D1 WITH(NOLOCK) ON A.NewDep = D1.DepartmentID 
 LEFT JOIN System_ParamValue E WITH(NOLOCK) ON A.NowBusinessID = E.ParamValue AND E.ParamTypeID='10400501' 
 LEFT JOIN System_ParamValue E1 WITH(NOLOCK) ON A.NewBusinessID = E1.ParamValue AND E1.ParamTypeID='10400501' 
 LEFT JOIN System_ParamValue E2 WITH(NOLOCK) ON A.NowPostID = E2.ParamValue AND E2.ParamTypeID='30' 
 LEFT JOIN System_ParamValue E3 WITH(NOLOCK) ON A.NowGradeLevelID = E3.ParamValue AND E3.ParamTypeID='1040051170' 
 WHERE 1=1 AND IsNull(A.IsDel,0)=0 
";
            // Condition is appended after the IsDel filter, so it must start with " AND ...".
            if (!string.IsNullOrEmpty(Condition))
            {
                sql = sql + Condition;		//条件
            }
            sql = sql + " Order by A.ID ";										 //排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;


        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Save(Hashtable ht)
        {

            ReturnCode rc = new ReturnCode();
            string sql = "";
            ParameterList p = new ParameterList();
            // ht must contain ID, or ToString throws; an empty string means insert, and any other
            // value updates the row with that ID.
            if (ht["ID"].ToString() == "")
            {
                // INSERT ... SELECT copies Business, DepartmentID, Post and GradeLevel from
                // System_Users into the Now* columns; if no user matches @UserID, no row is
                // inserted.
                sql = @"Insert into HR_PostTrain(UserID ,NowBusinessID ,NewBusinessID , 
 NowDep ,NewDep ,TrainBeginDate ,TrainEndDate ,NowPostID , NowGradeLevelID , 
 Summary ,GreateUserID ,CreateDate ,UpdateUserID ,UpdateDate ) 
 Select @UserID,Business,@NewBusinessID,DepartmentID,@NewDep,@TrainBeginDate, 
 @TrainEndDate,Post,GradeLevel,@Summary,@GreateUserID,GetDate(),@UpdateUserID,GetDate() 
 FROM System_Users  
 Where UserID = @UserID 
";

                p.addParameter("@NewBusinessID", ht["NewBusinessID"].ToString());
                p.addParameter("@NewDep", ht["NewDep"].ToString());
                p.addParameter("@TrainBeginDate", ht["TrainBeginDate"].ToString());
                p.addParameter("@TrainEndDate", ht["TrainEndDate"].ToString());
                p.addParameter("@Summary", ht["Summary"].ToString());
                // Both creator and updater are the current SystemUsers.UserID.
                p.addParameter("@GreateUserID", SystemUsers.UserID.ToString());
                p.addParameter("@UpdateUserID", SystemUsers.UserID.ToString());




            }
            else
            {
                // Every update refreshes the Now* snapshot from System_Users; because of the LEFT
                // JOIN, a missing user sets them to NULL.
                sql = @"Update A Set NewBusinessID=@NewBusinessID, NewDep=@NewDep,TrainBeginDate=@TrainBeginDate, 
 TrainEndDate=@TrainEndDate,Summary=@Summary,UpdateUserID=@UpdateUserID,UpdateDate=GetDate(), 
 NowBusinessID=B.Business,NowDep= B.DepartmentID,NowPostID=B.Post,NowGradeLevelID=B.GradeLevel 
 FROM HR_PostTrain A 
 LEFT JOIN System_Users B ON A.UserID=B.UserID 
 Where A.ID=@ID 
";

                p.addParameter("@ID", ht["ID"].ToString());
                p.addParameter("@NewBusinessID", ht["NewBusinessID"].ToString());
                p.addParameter("@NewDep", ht["NewDep"].ToString());
                p.addParameter("@TrainBeginDate", ht["TrainBeginDate"].ToString());
                p.addParameter("@TrainEndDate", ht["TrainEndDate"].ToString());
                p.addParameter("@Summary", ht["Summary"].ToString());
                p.addParameter("@UpdateUserID", SystemUsers.UserID.ToString());

            }

            // The window is compared with today: an end date of today or earlier clears the user's
            // flag and dates, while tomorrow or later sets IsTrain=1 with this record's dates.
            if (PublicFuction.CNullToDate(ht["TrainEndDate"]) <= DateTime.Today)
            {
                // This statement runs after the insert or update in the same batch and shares its
                // @UserID.
                sql += " Update System_Users Set IsTrain=0,TrainBeginDate=null,TrainEndDate=null where UserID = @UserID \n";

            }
            else
            {
                sql += " Update System_Users Set IsTrain=1,TrainBeginDate=@TrainBeginDate,TrainEndDate=@TrainEndDate where UserID = @UserID \n";

            }

            // @UserID is bound once for both branches, because the insert's SELECT and the
            // System_Users update both use it.
            p.addParameter("@UserID", ht["UserID"].ToString());



            rc = DataSource.Execute(sql, p);
            return rc;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public ReturnCode Delete(string ID, string UserID)
        {
            ReturnCode rc = new ReturnCode();
            string sql = "";
            ParameterList p = new ParameterList();

            // The row stays in the table, but find and Query skip it through IsNull(IsDel,0)=0.
            sql = "Update HR_PostTrain Set IsDel=1 Where ID=@ID \n";

            // The flag is cleared for the UserID passed in, not for the one stored on the record,
            // and this happens whichever record is deleted.
            sql += " Update System_Users Set IsTrain=0,TrainBeginDate=null,TrainEndDate=null where UserID = @UserID \n";
            p.addParameter("@ID", ID);
            p.addParameter("@UserID", UserID);
            rc = DataSource.Execute(sql, p);
            return rc;
        }
     
     
      
    }
}
