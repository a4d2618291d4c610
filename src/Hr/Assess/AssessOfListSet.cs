/*
 * Reads and scores the per-item entries of an assessment. Three queries flatten one assessment
 * type's item tree from hr_AssessSetList into rows carrying LayerID and FatherID; two of them also
 * join the saved scores in Hr_AssessOfList for one AssessOfID. Formula then walks those rows and
 * evaluates each item formula through FormulaValue, which mixes literal arithmetic (markCount)
 * with summed earlier item scores (SumAssessScore). FatherArrange pushes each resulting score
 * change up into the ancestor rows. SearchAssess builds a query from a pipe-separated Config
 * string read from a row, and the add, update and delete overloads fill the inherited Parameters
 * and call submit against Hr_AssessOfList.
 */
using System;
using System.Data;
using COSystemLib;
using COSystemLib.Base;

namespace Hr.Assess
{
    /// <summary>
    /// 业务类: AssessOfListSet 
    /// </summary>
    public class AssessOfListSet : COSystemLib.BusinessBase
    {
        //构造方法
        public AssessOfListSet()
            : base("Hr_AssessOfList")
        {

        }
        /// <summary>
        /// 查询考核项目
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable selectAssess(string AssessID)
        {
            // The batch walks the item tree with a temp-table stack. #stack starts with the empty
            // string at level 0. Each pass takes a node at the current level, copies its
            // hr_AssessSetList row (if any) into #FileList with that level, removes it and pushes
            // its children one level deeper. When a level is empty the level drops by one, and the
            // loop ends at -1. Items whose FatherID is '' are the roots, and #FileList receives
            // rows in depth-first order. This variant returns placeholder score columns ('' ID,
            // zeros, '' Remark), so no saved scores are read.
            string sSql = @"DECLARE @lvl smallint          --层次关系  
 DECLARE @c_ID int 
 DECLARE @title varchar(250)    --标题 
 DECLARE @Child_node varchar(50) 
 select @Child_node=''
 DECLARE @AssessID int
 select @AssessID=@AssessIDValue 
 --create temporary table  
 CREATE TABLE #stack (Child_node varchar(50),Lvl smallint) 
  --create target table 
 CREATE TABLE #FileList( 
 LayerID smallint, 
 FatherID varchar(250),
 ID int, 
 ) 
 --initial 
  INSERT INTO #stack VALUES(@Child_node,0) 
 SELECT @Lvl = 0 
  --main loop 
 WHILE @Lvl > -1
 BEGIN 
  IF EXISTS(SELECT * FROM #stack WHERE Lvl = @Lvl) 
  BEGIN 
 
 SELECT @Child_node = Child_node 
 FROM #stack 
 WHERE Lvl = @Lvl 
 INSERT INTO #FileList (LayerID,FatherID,ID ) 
  ( SELECT @lvl,FatherID,AssessListID FROM hr_AssessSetList WHERE AssessListID = @Child_node And AssessID=@AssessID ) 
 DELETE FROM #stack 
 WHERE Lvl = @Lvl AND Child_node = @Child_node 
 INSERT INTO #stack 
 SELECT AssessListID,@Lvl +1 
 FROM hr_AssessSetList 
 WHERE (FatherID = @Child_node And  AssessID= @AssessID)  Order by AssessListID Desc 
 IF @@ROWCOUNT > 0 
  SELECT @Lvl = @Lvl + 1 
 END 
  ELSE 
 SELECT @Lvl = @Lvl - 1 
  END 
 SELECT C.IsDefault,C.Config,B.AssessID,B.ListID,B.AssessListID,B.AssessScore as MaxAssessScore,B.Remark As AssessDepict,B.FatherID,B.LayerID,B.IsAdd,C.AssessListName 
 ,B.Formula,'' AS ID,0 AS ListScore,0 As OwnScore,0 As AssessScore,'' AS Remark FROM #FileList A LEFT JOIN hr_AssessSetList B ON A.ID=B.ASSESSLISTID AND B.ASSESSID=@AssessID 
 Left join Hr_AssessOfSet C on B.AssessListID=C.AssessListID  
  DROP Table #FileList 
 DROP Table #stack 
";
            ParameterList pl = new ParameterList();
            // The id goes in as varchar and is assigned to the int @AssessID inside the batch;
            // null is passed as an empty string.
            pl.addParameter("@AssessIDValue", SqlDbType.VarChar, 50, AssessID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 编辑考核项目
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable selectAssessEdit(string AssessID,string AssessOfID)
        {
            // Same tree walk as selectAssess, but the final SELECT also left-joins Hr_AssessOfList
            // on ListID for the given AssessOfID. Items that already have a saved entry return its
            // ID, scores and Remark, and the rest return NULLs in those columns.
            string sSql = @"DECLARE @lvl smallint          --层次关系  
 DECLARE @c_ID int 
 DECLARE @title varchar(250)    --标题 
 DECLARE @Child_node varchar(50) 
 select @Child_node=''
 DECLARE @AssessID int
 select @AssessID=@AssessIDValue 
 --create temporary table  
 CREATE TABLE #stack (Child_node varchar(50),Lvl smallint) 
  --create target table 
 CREATE TABLE #FileList( 
 LayerID smallint, 
 FatherID varchar(250),
 ID int, 
 ) 
 --initial 
  INSERT INTO #stack VALUES(@Child_node,0) 
 SELECT @Lvl = 0 
  --main loop 
 WHILE @Lvl > -1
 BEGIN 
  IF EXISTS(SELECT * FROM #stack WHERE Lvl = @Lvl) 
  BEGIN 
 
 SELECT @Child_node = Child_node 
 FROM #stack 
 WHERE Lvl = @Lvl 
 INSERT INTO #FileList (LayerID,FatherID,ID ) 
  ( SELECT @lvl,FatherID,AssessListID FROM hr_AssessSetList WHERE AssessListID = @Child_node And AssessID=@AssessID ) 
 DELETE FROM #stack 
 WHERE Lvl = @Lvl AND Child_node = @Child_node 
 INSERT INTO #stack 
 SELECT AssessListID,@Lvl +1 
 FROM hr_AssessSetList 
 WHERE (FatherID = @Child_node And  AssessID= @AssessID)  Order by AssessListID Desc 
 IF @@ROWCOUNT > 0 
  SELECT @Lvl = @Lvl + 1 
 END 
  ELSE 
 SELECT @Lvl = @Lvl - 1 
  END 
 SELECT C.IsDefault,C.Config,B.AssessID,B.ListID,B.AssessListID,B.AssessScore as MaxAssessScore,B.Remark As AssessDepict,B.FatherID,B.LayerID,B.IsAdd,C.AssessListName 
 ,B.Formula,D.ID,D.ListScore,D.OwnScore,D.AssessScore ,D.Remark 
 FROM #FileList A LEFT JOIN hr_AssessSetList B ON ( A.ID=B.ASSESSLISTID AND B.ASSESSID=@AssessID ) 
 Left join Hr_AssessOfSet C on B.AssessListID=C.AssessListID 
 Left join Hr_AssessOfList D ON ( B.ListID=D.ListID And D.AssessOfID=@AssessOfID)
 DROP Table #FileList 
 DROP Table #stack 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessIDValue", SqlDbType.VarChar, 50, AssessID ?? "");
            pl.addParameter("@AssessOfID", SqlDbType.VarChar, 50, AssessOfID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询自添项目
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable selectAssessOwnEdit(string AssessID, string AssessOfID)
        {
            // Identical to selectAssessEdit except that C.Config is not among the result columns.
            string sSql = @"DECLARE @lvl smallint          --层次关系  
 DECLARE @c_ID int 
 DECLARE @title varchar(250)    --标题 
 DECLARE @Child_node varchar(50) 
 select @Child_node=''
 DECLARE @AssessID int
 select @AssessID=@AssessIDValue 
 --create temporary table  
 CREATE TABLE #stack (Child_node varchar(50),Lvl smallint) 
  --create target table 
 CREATE TABLE #FileList( 
 LayerID smallint, 
 FatherID varchar(250),
 ID int, 
 ) 
 --initial 
  INSERT INTO #stack VALUES(@Child_node,0) 
 SELECT @Lvl = 0 
  --main loop 
 WHILE @Lvl > -1
 BEGIN 
  IF EXISTS(SELECT * FROM #stack WHERE Lvl = @Lvl) 
  BEGIN 
 
 SELECT @Child_node = Child_node 
 FROM #stack 
 WHERE Lvl = @Lvl 
 INSERT INTO #FileList (LayerID,FatherID,ID ) 
  ( SELECT @lvl,FatherID,AssessListID FROM hr_AssessSetList WHERE AssessListID = @Child_node And AssessID=@AssessID ) 
 DELETE FROM #stack 
 WHERE Lvl = @Lvl AND Child_node = @Child_node 
 INSERT INTO #stack 
 SELECT AssessListID,@Lvl +1 
 FROM hr_AssessSetList 
 WHERE (FatherID = @Child_node And  AssessID= @AssessID)  Order by AssessListID Desc 
 IF @@ROWCOUNT > 0 
  SELECT @Lvl = @Lvl + 1 
 END 
  ELSE 
 SELECT @Lvl = @Lvl - 1 
  END 
 SELECT C.IsDefault,B.AssessID,B.ListID,B.AssessListID,B.AssessScore as MaxAssessScore,B.Remark As AssessDepict,B.FatherID,B.LayerID,B.IsAdd,C.AssessListName 
 ,B.Formula,D.ID,D.ListScore,D.OwnScore,D.AssessScore ,D.Remark 
 FROM #FileList A LEFT JOIN hr_AssessSetList B ON ( A.ID=B.ASSESSLISTID AND B.ASSESSID=@AssessID ) 
 Left join Hr_AssessOfSet C on B.AssessListID=C.AssessListID 
 Left join Hr_AssessOfList D ON ( B.ListID=D.ListID And D.AssessOfID=@AssessOfID)
 DROP Table #FileList 
 DROP Table #stack 
";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessIDValue", SqlDbType.VarChar, 50, AssessID ?? "");
            pl.addParameter("@AssessOfID", SqlDbType.VarChar, 50, AssessOfID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sSql, pl, dt);
            return dt;
        }
        /// <summary>
        /// /考核查询
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable SearchAssess(string UserID,string BeginDate,string EndDate,DataRow dr)
        {
            //获取查询配置信息
            string conf = dr["Config"].ToString();
            string sqlSearch = string.Empty;
            // Config must hold at least seven '|'-separated parts, each of the form key=column;
            // fewer parts, or a used part without '=', throws IndexOutOfRangeException. Part 0
            // gives the table, parts 1 to 3 the columns tested against @EndDate, @BeginDate and
            // @UserID, and parts 4 to 6 three extra projected columns.
            string[] configArr = conf.Split("|".ToCharArray());
            // Projected parts are written as value As key, so a part "Score=TotalScore" yields
            // "TotalScore As Score". Only the dates and the user are bound as parameters; the
            // table and column names go into the text as they stand. Rows must also have
            // IsAssess=1, and the table needs an ID column.
            sqlSearch = "Select ID," +
                        configArr[4].Split("=".ToCharArray())[1] +
                        " As " +
                        configArr[4].Split("=".ToCharArray())[0] +
                        ",\n" +
                        configArr[5].Split("=".ToCharArray())[1] +
                        " As " +
                        configArr[5].Split("=".ToCharArray())[0] +
                        ", \n" +
                        configArr[6].Split("=".ToCharArray())[1] +
                        " As " +
                        configArr[6].Split("=".ToCharArray())[0] +
                        ", \n * FROM " +
                        configArr[0].Split("=".ToCharArray())[1] +
                        " Where IsAssess=1 And \n" +
                        configArr[1].Split("=".ToCharArray())[1] +
                        "<=@EndDate And \n" +
                        configArr[2].Split("=".ToCharArray())[1] +
                        ">=@BeginDate And \n" +
                        configArr[3].Split("=".ToCharArray())[1] +
                        "=@UserID \n";
            // Rows are ordered by the part-1 column, then by the part-2 column.
            sqlSearch+=" Order by " +
                       configArr[1].Split("=".ToCharArray())[1] +
                       "," +
                       configArr[2].Split("=".ToCharArray())[1] +
                       " ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@EndDate", SqlDbType.VarChar, 50, EndDate ?? "");
            pl.addParameter("@BeginDate", SqlDbType.VarChar, 50, BeginDate ?? "");
            pl.addParameter("@UserID", SqlDbType.VarChar, 50, UserID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sqlSearch, pl, dt);
            return dt;
        }
        /// <summary>
        /// /考核查询
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable SearchAssessOwnEdit(string AssessOfID, string ListID)
        {
            // Returns the self-added entries of one assessment (stored with ListID '0') that hang
            // under the given item; the ListID argument is bound to the FatherID filter.
            string sql = "Select * from Hr_AssessOfList Where  ListID='0' And AssessOfID=@AssessOfID And FatherID=@FatherID ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessOfID", SqlDbType.VarChar, 50, AssessOfID ?? "");
            pl.addParameter("@FatherID", SqlDbType.VarChar, 50, ListID ?? "");
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 公式计算
        /// </summary>
        /// <returns>数据表</returns>
        public DataTable Formula(DataTable dt, string UserID, string DepartmentID, string PostID,string BeginDate,string EndDate)
        {
            //公式的值
            decimal FormulaScore = 0;
            //未计算公式之前的值
            decimal OldListScore = 0;
            // Rows are visited top to bottom and the same table is updated in place. When
            // ancestors precede their descendants, a row with its own formula is computed first,
            // and later changes from its children are then added on top of that result.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A DBNull Formula turns into "" through ToString and is skipped like an empty
                // one.
                if (dt.Rows[i]["Formula"] != null && !dt.Rows[i]["Formula"].ToString().Equals(""))
                {
                    // The old score is kept so that only the difference (new minus old) is carried
                    // into the ancestors.
                    OldListScore = Convert.ToDecimal(dt.Rows[i]["ListScore"]);
                    //调用计算公式函数
                    FormulaScore = FormulaValue(dt.Rows[i]["Formula"].ToString(),UserID,DepartmentID,PostID,BeginDate,EndDate);
                    // The rounded formula result replaces the item's own score before the
                    // difference is propagated.
                    dt.Rows[i]["ListScore"] = FormulaScore.ToString();
                    //重排父节点
                    dt = FatherArrange(dt, i, OldListScore, FormulaScore);
                }
            }
            return dt;
        }
        /// <summary>
        /// 重排父节点
        /// </summary>
        /// <param name="OldListScore">原得分</param>
        /// <param name="NewListScore">新得分</param>
        /// <returns>数据表</returns>
        private DataTable FatherArrange(DataTable dt, int i, decimal OldListScore, decimal NewListScore)
        {
            // Ancestors are found by walking backwards from row i. Each earlier row whose LayerID
            // is below the last matched level is the next ancestor and gets ListScore - old + new,
            // and the walk stops once it stands on a row with LayerID 1. Example: rows A (layer 1,
            // score 10), B (layer 2, score 4) and C (layer 3, old 2, new 5), with i at C. B
            // becomes 4-2+5=7, then A becomes 10-2+5=13, and the loop stops on A. This relies on
            // every row's ancestors coming before it with lower LayerID values.
            long layerId = Convert.ToInt64(dt.Rows[i]["LayerID"]);
            //非最外层循环
            while (Convert.ToInt64(dt.Rows[i]["LayerID"])!= 1 && i>=0)
            {
                i -= 1;
                // Rows at the same or a deeper level are siblings or their subtrees and are passed
                // over.
                if (Convert.ToInt64(dt.Rows[i]["LayerID"]) < layerId)
                {
                    dt.Rows[i]["ListScore"] = (Convert.ToDecimal(dt.Rows[i]["ListScore"]) - OldListScore + NewListScore).ToString();
                    layerId = Convert.ToInt64(dt.Rows[i]["LayerID"]);
                }
            }
            return dt;
        }
        /// <summary>
        /// 计算公式的值
        /// </summary>
        /// <param name="Formula">公式</param>
        /// <param name="UserID">员工ID</param>
        /// <param name="DepartmentID">部门ID</param>
        /// <param name="PostID">岗位ID</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <returns>公式的值</returns>
        public decimal FormulaValue(string Formula,string UserID,string DepartmentID, string PostID, string BeginDate, string EndDate)
        {
            // Parentheses are dropped, so grouping has no effect and the running total is built
            // strictly left to right. The bracket pairs ]}, ][ and {[ are swapped for single
            // marker characters so plain Split calls can cut the text: ж ends an item reference, з
            // separates its name from its ListID and и opens it. For example "[加]{[Sales][12]}"
            // becomes "[加]иSalesз12ж".
            Formula = Formula.Replace(")", "").Replace("(", "");
            Formula = Formula.Replace("]}", "ж");
            Formula = Formula.Replace("][", "з");
            Formula = Formula.Replace("{[", "и");
            // Each ж-separated segment is either arithmetic text followed by an item reference, or
            // plain arithmetic text such as what trails the last reference.
            string[] FormulaData = Formula.Split("ж".ToCharArray());
            decimal SumScore = new decimal(0);//公式运算后的值
            decimal AssessScore = new decimal(0);//考核项运算后的值
            for (int i = 0; i < FormulaData.Length; i++)
            {
                string[] ListData = FormulaData[i].Split("з".ToCharArray());
                // Two parts mean the segment holds an item reference: ListData[1] is the ListID
                // whose scores are summed, and ListData[0] is the preceding text up to the item
                // name.
                if (ListData.Length == 2)
                {
                    string[] data = ListData[0].Split("и".ToCharArray());
                    string Data2 = ListData[1];
                    // The text before и is empty when the reference starts the formula or directly
                    // follows the previous one, and then the item's sum is simply added. In the
                    // example above ListData[0] is "[加]иSales", so data[0] is "[加]" and the else
                    // branch runs.
                    if (data[0].Equals(""))
                    {
                        AssessScore = SumAssessScore(Data2, UserID, DepartmentID, PostID, BeginDate, EndDate);
                        SumScore = SumScore + AssessScore;

                    }
                    else
                    {
                        // Any literal operations in front of the reference, such as "[加]5" in
                        // "[加]5[减]{...", are applied first by markCount.
                        SumScore = markCount(SumScore, data[0]);
                        // The operator for the reference is the last bracketed word before it. For
                        // "[加]5[减]", Split(']') gives "[加", "5[减" and "". The second-to-last part
                        // split on '[' ends with 减, so the item sum is subtracted. 加, 减, 乘 and 除
                        // select +, -, * and /, and any other word leaves SumScore unchanged.
                        string[] data2 = data[0].Split("]".ToCharArray());
                        string[] data3 = data2[data2.Length - 2].Split("[".ToCharArray());
                        if (data3[data3.Length - 1] == "加")
                        {
                            AssessScore = SumAssessScore(Data2, UserID, DepartmentID, PostID, BeginDate, EndDate);
                            SumScore = (SumScore + AssessScore);
                        }
                        if (data3[data3.Length - 1] == "减")
                        {
                            AssessScore = SumAssessScore(Data2, UserID, DepartmentID, PostID, BeginDate, EndDate);
                            SumScore = (SumScore - AssessScore);
                        }
                        if (data3[data3.Length - 1] == "乘")
                        {
                            AssessScore = SumAssessScore(Data2, UserID, DepartmentID, PostID, BeginDate, EndDate);
                            SumScore = SumScore * AssessScore;
                        }
                        if (data3[data3.Length - 1] == "除")
                        {
                            AssessScore = SumAssessScore(Data2, UserID, DepartmentID, PostID, BeginDate, EndDate);
                            // A zero item sum skips the division and leaves SumScore as it was.
                            if (AssessScore != new decimal(0))
                            {
                                SumScore = SumScore / AssessScore;
                            }
                        }
                    }
                }
                //非考核项公式计算
                else if (ListData.Length == 1)
                {
                    // A segment with no item reference, such as the trailing "[乘]2" in
                    // "{[X][1]}[乘]2", is pure arithmetic on the running total.
                    SumScore = markCount(SumScore, ListData[0]);
                }
            }
            // The total is rounded to a whole number with decimal.Round's default midpoint rule
            // (to even), so 2.5 becomes 2 and 3.5 becomes 4.
            return decimal.Round(SumScore, 0);
        }
        /// <summary>
        /// 计算非考核项公式的值
        /// </summary>
        /// <param name="SumScore">初始值</param>
        /// <param name="Formula_i">第i个公式</param>
        /// <returns>计算后的值</returns>
        public decimal markCount(decimal SumScore, string Formula_i)
        {
            // Splitting on '[' leaves pieces like "加]5", and each piece is split on ']' into the
            // operator word and its number. Example with SumScore 0 and "[加]5[乘]2": the pieces "",
            // "加]5" and "乘]2" give 0+5=5, then 5*2=10. Empty numbers are skipped.
            string[] ListName = Formula_i.Split("[".ToCharArray());
            for (int i = 0; i < ListName.Length; i++)
            {
                string[] m = ListName[i].Split("]".ToCharArray());
                if (m[0] == "加")
                {
                    if (m[1] != null && !m[1].Equals(""))
                    {
                        SumScore += COSystemLib.Base.PublicFuction.CStrToDec(m[1]);
                    }
                }
                if (m[0] == "减")
                {
                    if (m[1] != null && !m[1].Equals(""))
                    {
                        SumScore -= COSystemLib.Base.PublicFuction.CStrToDec(m[1]);
                    }
                }
                if (m[0] == "乘")
                {
                    if (m[1] != null && !m[1].Equals(""))
                    {
                        SumScore *= COSystemLib.Base.PublicFuction.CStrToDec(m[1]);
                    }
                }
                if (m[0] == "除")
                {
                    // Division is skipped for an empty operand or the exact text "0", which leaves
                    // SumScore unchanged.
                    if (m[1] != null && !m[1].Equals("") && !m[1].Equals("0"))
                    {
                        SumScore /= COSystemLib.Base.PublicFuction.CStrToDec(m[1]);
                    }
                }
            }
            return SumScore;
        }
        /// <summary>
        /// 计算考核项公式的值
        /// </summary>
        /// <param name="ListID">考核项ID</param>
        /// <returns>得分合计</returns>
        public decimal SumAssessScore(string ListID, string UserID, string DepartmentID, string PostID, string BeginDate, string EndDate)
        {
            string sql = "";
            ParameterList pl = new ParameterList();
            // Sums ListScore over the saved entries of the given ListID. The ListID test sits in
            // the LEFT JOIN condition, so entries of other items get NULL B columns and are
            // dropped by the B filters added below. The CASE turns an empty sum into 0.
            sql += "SELECT CASE " +
                   " WHEN Sum(A.ListScore) IS NULL THEN 0 ELSE " +
                   " Sum(A.ListScore) END AS SumAssessScore FROM Hr_AssessOfList A " +
                   "LEFT JOIN Hr_AssessOf B On (A.AssessOfID=B.AssessOfID And A.ListID=@ListID) Where 1=1 \n";
            pl.addParameter("@ListID", SqlDbType.VarChar, 50, ListID ?? "");
            // Only one scope filter is applied, chosen in the order user, post, department. "0"
            // counts as not given, and with none of the three the method returns 0 without
            // querying.
            if ((UserID != null && !UserID.Equals("") && !UserID.Equals("0")))
            {
                sql += " And B.UserID=@UserID";
                pl.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
            }
            else if ((PostID != null && !PostID.Equals("") && !PostID.Equals("0")))
            {
                sql += " And B.PostID=@PostID";
                pl.addParameter("@PostID", SqlDbType.VarChar, 50, PostID);
            }
            else if ((DepartmentID != null && !DepartmentID.Equals("") && !DepartmentID.Equals("0")))
            {
                sql += " And B.DepartmentID=@DepartmentID";
                pl.addParameter("@DepartmentID", SqlDbType.VarChar, 50, DepartmentID);
            }
            else { return new decimal(0); }
            // A begin date is required, or 0 is returned. DATEDIFF(day, AssessDate, @BeginDate) <=
            // 0 keeps assessments dated on or after the begin day.
            if ((BeginDate != null && !BeginDate.Equals("")))
            {
                sql += " And DATEDIFF(day,B.AssessDate,@BeginDate)<=0 \n";
                pl.addParameter("@BeginDate", SqlDbType.VarChar, 50, BeginDate);
            }
            else { return new decimal(0); }
            // The end date is optional. When given, DATEDIFF >= 0 keeps assessments on or before
            // the end day, with the time of day ignored.
            if ((EndDate != null && !EndDate.Equals("")))
            {
                sql += " And DATEDIFF(day,B.AssessDate,@EndDate)>=0 \n";
                pl.addParameter("@EndDate", SqlDbType.VarChar, 50, EndDate);
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToDecimal(dt.Rows[0].ItemArray[0]);
            }
            return new decimal(0);
        }

        /// <summary>
        /// 新增方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int add( string AssessOfID,   string ListID,  string ListScore,string Remark)
        {

            // Values collect on the inherited Parameters, and submit writes them to
            // Hr_AssessOfList, the table named in the constructor. All four values are set, even
            // when null or empty.
            this.Parameters.addParameter("@AssessOfID",AssessOfID);
            this.Parameters.addParameter("@ListID",ListID);
            this.Parameters.addParameter("@ListScore", ListScore);
            this.Parameters.addParameter("@Remark", Remark);
            return this.submit(BusinessBase.OperatorType.Add, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 新增方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int add(string AssessOfID, string ListID, string ListName, string Account,
            string OwnScore, string AssessScore, string ListScore, string FatherID, string SourceID, string MaxScore, string Remark)
        {

            this.Parameters.addParameter("@AssessOfID", AssessOfID);
            // Optional values are set only when non-empty, so their columns are left out of the
            // insert; the three score fields instead default to "0".
            if((ListID != null && !ListID.Equals("")))
            this.Parameters.addParameter("@ListID", ListID);
            if ((ListName != null && !ListName.Equals("")))
            this.Parameters.addParameter("@ListName", ListName);
            if ((Account != null && !Account.Equals("")))
            this.Parameters.addParameter("@Account", Account);
            if ((OwnScore != null && !OwnScore.Equals("")))
            {
                this.Parameters.addParameter("@OwnScore", OwnScore);
            }
            else
            {
                this.Parameters.addParameter("@OwnScore", "0");
            }
            if ((AssessScore != null && !AssessScore.Equals("")))
            {
                this.Parameters.addParameter("@AssessScore", AssessScore);
            }
            else
            {
                this.Parameters.addParameter("@AssessScore", "0");
            }
            if ((ListScore != null && !ListScore.Equals("")))
            {
                this.Parameters.addParameter("@ListScore", ListScore);
            }
            else
            {
                this.Parameters.addParameter("@ListScore", "0");
            }
            if ((FatherID != null && !FatherID.Equals("")))
                this.Parameters.addParameter("@FatherID", FatherID);
            if ((SourceID != null && !SourceID.Equals("")))
                this.Parameters.addParameter("@SourceID", SourceID);
            if ((MaxScore != null && !MaxScore.Equals("")))
                this.Parameters.addParameter("@MaxScore", MaxScore);
            if ((Remark != null && !Remark.Equals("")))
                this.Parameters.addParameter("@Remark", Remark);
            return this.submit(BusinessBase.OperatorType.Add, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 编辑方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int update( string AssessOfID,   string ListID,   string ListScore,  string Remark,string id)
        {

            this.Parameters.addParameter("@AssessOfID",AssessOfID);
            this.Parameters.addParameter("@ListID",ListID);
            this.Parameters.addParameter("@ListScore", ListScore);
            this.Parameters.addParameter("@Remark", Remark);
            // The id is parsed as a long before it enters the condition text, so a non-numeric id
            // throws FormatException and nothing is submitted.
            this.Parameters.addConditions("AND", "ID=" + long.Parse(id));
            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 编辑方法
        /// </summary>
        /// <param name="Remark">备注</param>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int update(string AssessOfID, string ListID, string ListName, string Account,
                         string OwnScore, string AssessScore, string ListScore, string FatherID, string SourceID, string MaxScore, string Remark, string id)
        {
            if ((AssessOfID != null && !AssessOfID.Equals("")))
                this.Parameters.addParameter("@AssessOfID", AssessOfID);
            if ((ListID != null && !ListID.Equals("")))
                this.Parameters.addParameter("@ListID", ListID);
            if ((ListName != null && !ListName.Equals("")))
                this.Parameters.addParameter("@ListName", ListName);
            if ((Account != null && !Account.Equals("")))
                this.Parameters.addParameter("@Account", Account);
            // Unlike the add overload, a null score leaves that column out of the update, while an
            // empty string writes "0".
            if (OwnScore != null)
            {
                if (!OwnScore.Equals(""))
                {
                    this.Parameters.addParameter("@OwnScore", OwnScore);
                }
                else
                {
                    this.Parameters.addParameter("@OwnScore", "0");
                }
            }
            if (AssessScore != null)
            {
                if (!AssessScore.Equals(""))
                {
                    this.Parameters.addParameter("@AssessScore", AssessScore);
                }
                else
                {
                    this.Parameters.addParameter("@AssessScore", "0");
                }
            }
            if (ListScore != null)
            {
                if (!ListScore.Equals(""))
                {
                    this.Parameters.addParameter("@ListScore", ListScore);
                }
                else
                {
                    this.Parameters.addParameter("@ListScore", "0");
                }
            }
            if ((FatherID != null && !FatherID.Equals("")))
                this.Parameters.addParameter("@FatherID", FatherID);
            if ((SourceID != null && !SourceID.Equals("")))
                this.Parameters.addParameter("@SourceID", SourceID);
            if ((MaxScore != null && !MaxScore.Equals("")))
                this.Parameters.addParameter("@MaxScore", MaxScore);
            if ((Remark != null && !Remark.Equals("")))
                this.Parameters.addParameter("@Remark", Remark);
            this.Parameters.addConditions("AND", "ID=" + long.Parse(id));
            return this.submit(BusinessBase.OperatorType.Update, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int delete(string ID)
        {

            // The condition is on AssessOfID, not the row ID, so every entry of that assessment is
            // removed.
            this.Parameters.addConditions("AND", "AssessOfID=" + long.Parse(ID));
            return this.submit(BusinessBase.OperatorType.Delete);
        }
        /// <summary>
        /// 删除方法
        /// </summary>
        /// <returns>操作结果:成功 1,不成功 0</returns>
        public int delete(string ID, string noMsg)
        {

            // Same delete, but submit receives LoggerType.OnlyLogger instead of going through the
            // single-argument overload.
            this.Parameters.addConditions("AND", "AssessOfID=" + long.Parse(ID));
            return this.submit(BusinessBase.OperatorType.Delete, BusinessBase.LoggerType.OnlyLogger);
        }
        /// <summary>
        /// 查询指标树是否调用
        /// </summary>
        /// <param name="AssessID">考核种类唯一标识字段</param>
        /// <returns>判断考核种类是否有考核指标树，如果有返回为1，否则为0</returns>
        public string IsAssessSetList(string AssessID)
        {
            string sql = "SELECT * FROM hr_AssessSetList WHERE AssessID=@AssessID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@AssessID", SqlDbType.BigInt, 0, AssessID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            // Returns the string "1" when the assessment type has any tree rows, and "0"
            // otherwise.
            string value = "0";
            if (dt.Rows.Count > 0)
            {
                value = "1";
            }
            return value;
        }

    }
}
