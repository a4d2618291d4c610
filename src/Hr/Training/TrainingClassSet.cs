/*
 * Reads and writes training categories in HR_TrainingClass, where each row has a ClassID, a
 * FatherID and a LayerID. findA walks one category's subtree in a single SQL batch. findAll and
 * findClass run selects through submit. getLayer reads a category's depth, and add uses it to set
 * a new child's LayerID to its parent's plus one. delete removes a category with all of its
 * descendants and shows a message, while update changes only the name, description and order.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Data.SqlClient;

using COSystemLib;
using COSystemLib.Base;


namespace Hr.Training
{
	/// <summary>
    /// 培训类别 设置
	/// </summary>
    public class TrainingClassSet : COSystemLib.BusinessBase
    {
        public TrainingClassSet()
            : base("HR_TrainingClass")
        {
        }


        /// <summary>
        /// 检索类别及其下级类别
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        public DataTable findA(string classID)
        {
				// Depth-first walk in T-SQL using #stack for pending nodes and their levels. While
				// the current level has a pending node, that node moves to #FileList with this
				// level, its children are pushed at level+1, and the level rises. When a level has
				// no pending node, the level drops by one, and the loop ends below 0. Example:
				// start 5 with children 6 and 7 gives 5 at level 0, then one child with its
				// subtree at level 1, then the other. LayerID here is the depth from classID, not
				// the stored LayerID.
				string strSQL=
					" DECLARE @lvl smallint          --层次关系 \n"+ 
					" DECLARE @c_ID int \n"+ 
					" DECLARE @title varchar(250)    --标题 \n"+ 
					" DECLARE @Child_node varchar(50) \n"+ 
					" select @Child_node="+SqlValue.Quote(classID)+" \n"+ 
					" --create temporary table  \n"+ 
					" CREATE TABLE #stack (Child_node varchar(50),Lvl smallint) \n"+ 
					" --create target table \n"+ 
					" CREATE TABLE #FileList( \n"+ 
					" LayerID smallint, \n"+ 
					" FatherID varchar(250), \n"+ 
					" ClassID int, \n"+ 
					" ClassName varchar(250)  \n"+ 
					" ) \n"+ 
					" --initial \n"+ 
					" INSERT INTO #stack VALUES(@Child_node,0) \n"+ 
					"  \n"+ 
					" SELECT @Lvl = 0 \n"+ 
					" --main loop \n"+ 
					" WHILE @Lvl > -1 \n"+ 
					" BEGIN \n"+ 
					"    IF EXISTS(SELECT * FROM #stack WHERE Lvl = @Lvl) \n"+ 
					"    BEGIN \n"+ 
					" 	SELECT @Child_node = Child_node \n"+ 
					" 	FROM #stack \n"+ 
					" 	WHERE Lvl = @Lvl \n"+ 
					" 	INSERT INTO #FileList (LayerID,FatherID,ClassID,ClassName ) \n"+ 
					" 	 ( SELECT @lvl,FatherID,ClassID,ClassName FROM hr_trainingclass WHERE ClassID = @Child_node ) \n"+ 
					" 	 DELETE FROM #stack \n"+ 
					" 	WHERE Lvl = @Lvl AND Child_node = @Child_node \n"+ 
					" 	INSERT INTO #stack \n"+ 
					" 	SELECT ClassID,@Lvl +1 \n"+ 
					" 	FROM hr_trainingclass \n"+ 
					" 	WHERE FatherID = @Child_node \n"+ 
					" 	IF @@ROWCOUNT > 0 \n"+ 
					"      	 SELECT @Lvl = @Lvl + 1 \n"+ 
					"    END \n"+ 
					"    ELSE \n"+ 
					"    	SELECT @Lvl = @Lvl - 1 \n"+ 
					" END \n"+ 
					" SELECT * FROM #FileList \n"+  
					"  \n"+ 
					" DROP Table #FileList \n"+ 
					" DROP Table #stack \n";

            DataTable result = new DataTable();
            DataSource.Query(strSQL, null, result);
            return result;
        }

        /// <summary>
        /// 查询所有类型
        /// </summary>
        /// <returns></returns>
        public override int findAll()
        {
            // TrainingClassTree.load attaches each row below layer 1 to a parent already in the
            // tree, so this ordering has to list parents before their children.
            string strSQL = " SELECT * FROM " + this.TableName + " ORDER BY OrderStr";
            return this.submit(strSQL, BusinessBase.OperatorType.Select);
        }

        /// <summary>
        /// 根据类型Id等级
        /// </summary>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        public int getLayer(string ClassID)
        {
            // ISNULL turns a null LayerID into 0, and an unknown ClassID also returns 0, so add
            // treats such a FatherID as having layer 0.
            string strSQL = " SELECT ISNULL(LayerID,0) AS LayerID FROM " + this.TableName + " WHERE ClassID = " + SqlValue.Quote(ClassID);
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);
            if (dt != null && dt.Rows.Count > 0)
                return PublicFuction.CNullToInt(dt.Rows[0].ItemArray[0]);
            else
                return 0;
         }

        /// <summary>
        /// 根据类型Id查询
        /// </summary>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        public int findClass(string ClassID)
        {
            string strSQL = " SELECT * From " + this.TableName + " Where ClassID = " + SqlValue.Quote(ClassID);
            return this.submit(strSQL, BusinessBase.OperatorType.Select);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <returns></returns>
        public int add(string ClassName, string Depict, string FatherID, string OrderID)
        {
            // The layer comes from the parent: a parent at layer 2 gives 3, and an unknown parent
            // gives 1, which TrainingClassTree then treats as a top-level category.
            int LayerID = getLayer(FatherID) + 1;
            Parameters.addParameter("@ClassName", ClassName);
            Parameters.addParameter("@Depict", Depict);
            Parameters.addParameter("@FatherID", FatherID);
            Parameters.addParameter("@OrderID", OrderID);
            Parameters.addParameter("@LayerID", PublicFuction.CNullToStr(LayerID));
            return this.submit(BusinessBase.OperatorType.Insert);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int delete(long Id)
        {
			// Collects the category and its descendants in #temp1 and then deletes them all at
			// once. Starting at the category's own layer and going up to the highest layer in the
			// table, each pass adds rows whose parent is already collected and whose LayerID
			// equals the current layer. Example: for a layer-1 category, pass 1 adds nothing, pass
			// 2 adds its children and pass 3 its grandchildren.
			string strSQLA =
				"declare @inID int \n"+
				"declare @curlayer int \n"+
				"declare @maxlayer int \n"+
				"set @inID="+Convert.ToString(Id)+" \n"+
				"select @curlayer=ISNULL(LayerID,0) from HR_TrainingClass where  ClassID= @inID \n"+
				"select @maxlayer=ISNULL(max(LayerID),0) from HR_TrainingClass  \n"+
				"CREATE TABLE  #temp1( \n"+
				"	ClassID bigint not null \n"+
				" ) \n"+
				"insert into #temp1 (ClassID) values(@inID) \n"+
				"while @curlayer<=@maxlayer \n"+
				"	begin \n"+
				"	insert into #temp1 (ClassID)  select ClassID from HR_TrainingClass where FatherID in(select ClassID from #temp1) and LayerID=@curlayer \n"+
				"	set @curlayer=@curlayer+1 \n"+
				"	end \n"+
				"Delete  HR_TrainingClass where ClassID in (select DISTINCT  ClassID from #temp1) \n"+
				"DROP Table #temp1 ";
			// A code above 0 counts as success for the popup message; the code is returned in
			// either case.
			ReturnCode result = DataSource.Execute(strSQLA, null);
			if (result.Code > 0)
			{
				PublicFuction.PopMsg("处理成功!");
			}
			else
			{
				PublicFuction.PopMsg("处理失败!"+result.Message);
			}
            return result.Code;
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public int update(string ClassName, string Depict ,string OrderID,long id)
        {
            Parameters.addParameter("@ClassName", ClassName);
            Parameters.addParameter("@Depict", Depict);
            Parameters.addParameter("@OrderID", OrderID);
            // id is a long, so it goes into the condition as a bare number without quotes.
            Parameters.addConditions("AND", "ClassID=" + Convert.ToString(id));
            return this.submit(BusinessBase.OperatorType.Update);
        }

    }


}
