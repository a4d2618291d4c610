/*
 * Reads and writes the item rows of one assessment. findA runs a single SQL batch that walks the
 * item tree in Hr_AssessSetList through FatherID links and returns the visited rows joined with
 * item names. add, update and delete put values on the inherited Parameters and pass them to
 * submit with the matching operation type. Update and delete build their WHERE text from caller
 * strings, so those strings first go through ToIdList, which keeps only the comma-separated pieces
 * that parse as whole numbers.
 */
using COSystemLib;
using COSystemLib.Base;
using System;
using System.Collections.Generic;
using System.Data;

namespace Hr.Assess
{
    
    
    public class AssessSetListSet : BusinessBase
    {
        
        /// <summary>
        /// Passes the table name Hr_AssessSetList to BusinessBase, which add, update and delete
        /// then work against through submit.
        /// </summary>
        public AssessSetListSet() : 
                base("Hr_AssessSetList")
        {
        }

        /// <summary>
        /// Returns the tree of items for one assessment in visit order, starting from items whose
        /// FatherID is the empty string.
        /// </summary>
        public DataTable findA(string AssessID)
        {
            // #stack holds the nodes still to visit, each tagged with its depth. Each pass takes
            // one node at the current depth, copies its matching row into #FileList, removes it
            // from the stack and pushes its children one level deeper. If any children were pushed
            // (@@ROWCOUNT > 0) the loop moves down a level; when a level is empty it moves back
            // up. The loop ends at -1, after the root level is drained. For example, root '' has
            // children 1 and 2, and 1 has child 3: one of 1 or 2 is visited, then its subtree,
            // then the other.
            string Sql = "DECLARE @lvl smallint          --层次关系  \n DECLARE @c_ID int \n DECLARE @title varchar(250)    --标题 \n DECLARE @Child_node varchar(50) \n select @Child_node=''\n DECLARE @AssessID int\n select @AssessID=@InputAssessID \n --create temporary table  \n CREATE TABLE #stack (Child_node varchar(50),Lvl smallint) \n  --create target table \n CREATE TABLE #FileList( \n LayerID smallint, \n FatherID varchar(250),\n ID int, \n ) \n --initial \n  INSERT INTO #stack VALUES(@Child_node,0) \n SELECT @Lvl = 0 \n  --main loop \n WHILE @Lvl > -1\n BEGIN \n  IF EXISTS(SELECT * FROM #stack WHERE Lvl = @Lvl) \n  BEGIN \n \n SELECT @Child_node = Child_node \n FROM #stack \n WHERE Lvl = @Lvl \n INSERT INTO #FileList (LayerID,FatherID,ID ) \n  ( SELECT @lvl,FatherID,AssessListID FROM hr_AssessSetList WHERE AssessListID = @Child_node And AssessID=@AssessID ) \n DELETE FROM #stack \n WHERE Lvl = @Lvl AND Child_node = @Child_node \n INSERT INTO #stack \n SELECT AssessListID,@Lvl +1 \n FROM Hr_AssessSetList \n WHERE (FatherID = @Child_node And  AssessID= @AssessID)  Order by AssessListID Desc \n IF @@ROWCOUNT > 0 \n  SELECT @Lvl = @Lvl + 1 \n END \n  ELSE \n SELECT @Lvl = @Lvl - 1 \n  END \n SELECT B.* ,C.AssessListName FROM #FileList A LEFT JOIN hr_AssessSetList B ON A.ID=B.ASSESSLISTID AND B.ASSESSID=@AssessID \n left join Hr_AssessOfSet C on B.AssessListID=C.AssessListID  \n  DROP Table #FileList \n DROP Table #stack \n";

            ParameterList P = new ParameterList();
            // The value is sent as text and assigned to the int @AssessID inside the batch, so SQL
            // Server converts it there and the batch fails on non-numeric input.
            P.addParameter("@InputAssessID", SqlDbType.VarChar, 0, AssessID);
            DataTable D = new DataTable();
            DataSource.Query(Sql, P, D);
            return D;
        }

        /// <summary>
        /// 返回执行结果
        /// </summary>
        /// <returns></returns>
        public int add
        (
            string AssessID  ///考核设置内部ID
           , string AssessListID  ///考核项目内部ID
           , string FatherID  ///上级编号
           , string LayerID  ///层次
           , string AssessScore  ///考核分数公式
           , string Formula  ///加权总分公式
        , string IsAdd
           , string AssessDepict  ///考核说明
           , string Remark  ///备注
        )
        {

            // Values collect on the instance's Parameters and are not cleared here; submit below
            // is what sends them.
            this.Parameters.addParameter("@AssessID", AssessID);
            this.Parameters.addParameter("@AssessListID", AssessListID);
            this.Parameters.addParameter("@FatherID", FatherID);
            this.Parameters.addParameter("@LayerID", LayerID);
            this.Parameters.addParameter("@AssessScore", AssessScore);
            this.Parameters.addParameter("@Formula", Formula);
            // IsAdd arrives as a string and is converted with CNullToInt before being bound as a
            // one-bit flag.
            this.Parameters.addParameter("@IsAdd", SqlDbType.Bit, 1, PublicFuction.CNullToInt(IsAdd));
            this.Parameters.addParameter("@AssessDepict", AssessDepict);
            this.Parameters.addParameter("@Remark", Remark);

            int result = this.submit(OperatorType.Add, LoggerType.AddLog);

            return result;
        }
        /// <summary>
        /// 返回执行结果
        /// </summary>
        /// <returns></returns>
        public int update
        (
            string AssessID  ///考核设置内部ID
           , string AssessListID  ///考核项目内部ID
           , string FatherID  ///上级编号
           , string LayerID  ///层次
           , string AssessScore  ///考核分数公式
           , string Formula  ///加权总分公式
        , string IsAdd
           , string AssessDepict  ///考核说明
           , string Remark  ///备注
            , string ID

        )
        {

            this.Parameters.addParameter("@AssessID", AssessID);
            this.Parameters.addParameter("@AssessListID", AssessListID);
            this.Parameters.addParameter("@FatherID", FatherID);
            this.Parameters.addParameter("@LayerID", LayerID);
            this.Parameters.addParameter("@AssessScore", AssessScore);
            this.Parameters.addParameter("@Formula", Formula);
            this.Parameters.addParameter("@IsAdd", SqlDbType.Bit, 1, PublicFuction.CNullToInt(IsAdd));
            this.Parameters.addParameter("@AssessDepict", AssessDepict);
            this.Parameters.addParameter("@Remark", Remark);
            // Only digits, signs and commas from ID reach this condition text, because ToIdList
            // drops every other piece.
            this.Parameters.addConditions("AND", "ListID=" + ToIdList(ID));
            int result = this.submit(OperatorType.Update, LoggerType.AddLog);

            return result;
        }
        public int delete(string AssessID, string ListID
        )
        {
            string KeepIds = ToIdList(ListID);
            // Deletes every row of the assessment except the listed ones. For example, AssessID
            // "5" and ListID "3, x,7" give "AssessID=5 And ListID NOT IN (3,7)". An empty or
            // all-invalid ListID drops the NOT IN part, so all rows of that assessment match.
            this.Parameters.addConditions("AND", "AssessID=" + ToIdList(AssessID) + (KeepIds.Length > 0 ? " And ListID NOT IN (" + KeepIds + ")" : ""));
            int result = this.submit(OperatorType.Delete, LoggerType.AddLog);
            return result;
        }

        /// <summary>
        /// 只保留逗号分隔的数字编号
        /// </summary>
        private static string ToIdList(string Ids)
        {
            List<string> Result = new List<string>();
            // A null input is treated as empty, giving an empty result.
            foreach (string Item in (Ids ?? string.Empty).Split(','))
            {
                long Value;
                // TryParse allows surrounding spaces and a leading sign, so " 12" and "-3" pass
                // while "abc" and "" are skipped.
                if (long.TryParse(Item.Trim(), out Value))
                {
                    // Re-formatting the parsed number normalizes the text, for example "007"
                    // becomes "7".
                    Result.Add(Value.ToString());
                }
            }
            // For example, " 12,abc,-3," gives "12,-3".
            return string.Join(",", Result.ToArray());
        }
    }
}
