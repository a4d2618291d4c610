/*
 * Lists, edits and deletes a tree of resource kinds in WEB_ResourceKind, and fills web list
 * controls with them, by building T-SQL text and sending it through DataSource. Query narrows the
 * rows by the user's group or department rights, and QuerybyPower narrows them by a per-kind user
 * list. The three-argument KdSelect fills a control from the flat, indented list returned by
 * QueryKind. The two-argument KdSelect walks the in-memory KindTree through addTree into the
 * shared kList field. Save and SetStatus pass a Hashtable to stored procedures, and CheckDel and
 * Del act on a kind together with all its descendants.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using COSystemLib;
using COSystemLib.Business;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Web.UI.WebControls;

namespace HumanResourceLib
{
    public class Kind
    {
        /// <summary>
        /// Tree walked by the two-argument KdSelect; only the children of its Root are listed,
        /// never the root itself.
        /// </summary>
        KindTree kTree = new KindTree();
        /// <summary>
        /// Flattened nodes in pre-order, filled by addTree and cleared at the start of each
        /// two-argument KdSelect call.
        /// </summary>
        ArrayList kList = new ArrayList();

        public Kind()
        {
        }

        public DataTable Query(string Condition)
        {
            // With flag 0 the rows are filtered by the user's department rights, not by a group
            // ID.
            return Query(Condition, 0, 0);
        }

        /// <summary>
        /// 获取用户群组
        /// </summary>
        /// <param name="isCommon">是否公共 0：本部门；1：公共部门</param>
        /// <returns></returns>
        private string GetUserGroupID(int isCommon)
        {
            // Returns a T-SQL prefix that declares and sets @GroupID, to be sent in the same batch
            // as a query that reads @GroupID, as Query does when flag is 1.
            StringBuilder sbSql = new StringBuilder();
            string gourp = string.Empty;
            sbSql.AppendLine("DECLARE @GroupID VARCHAR(100)");
            if (isCommon == 1)
            {
                // Single quotes in the parameter value are doubled, so the value stays one string
                // literal.
                gourp = PublicFuction.CNullToStr(new SystemParamValue().getParamValue("10050503", "1"));
                sbSql.AppendLine("SELECT @GroupID = '" + gourp.Replace("'", "''") + "'");
            }
            else
            {
                sbSql.AppendLine("SELECT @GroupID=OwnerGroupID FROM dbo.System_Users WITH(NOLOCK) WHERE UserID=" + SystemUsers.UserID);
                // A missing user or a null OwnerGroupID becomes '', so the filter IN(@GroupID,'')
                // then matches only kinds that have no group.
                sbSql.AppendLine("SELECT @GroupID = ISNULL(@GroupID,'')");
            }
            return sbSql.ToString();
        }

        /// <summary>
        /// 查询指定部门的知识库
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <param name="flag">查询所有</param>
        /// <param name="isCommon">是否公共 0：本部门；1：公共部门</param>
        /// <returns></returns>
        public DataTable Query(string Condition,int flag,int isCommon)
        {
            DataTable dt = new DataTable();
            // Reads the user's OwnerGroupID separately, only to decide whether the caller's
            // arguments are overridden.
            string sql = "select OwnerGroupID from System_Users with (nolock) where UserID= " + SystemUsers.UserID;
            DataSet ds = new DataSet();
            DataSource.Query(sql, ds);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                string groupid = PublicFuction.CNullToStr(ds.Tables[0].Rows[0][0]);
                // For users in this one hard-coded group, the caller's flag and isCommon are
                // replaced, forcing the filter by the user's own group.
                if (groupid == "4651321")
                {
                    flag = 1;
                    isCommon = 0;
                }
            }

            StringBuilder sbSql = new StringBuilder();
            // @GroupID is declared only in group mode; the prefix and the query go out as one
            // string, so the variable stays in scope.
            if (flag == 1)
            {
                sbSql.AppendLine(GetUserGroupID(isCommon));
            }
            sbSql.AppendLine("Select A.*,B.KindName ParentName,d.DepartmentName AS GroupName ");
            sbSql.AppendLine("FROM WEB_ResourceKind A WITH(NOLOCK) ");
            // Rows whose Parent is '01000000' get no parent join, so their ParentName is null.
            sbSql.AppendLine("left join WEB_ResourceKind B WITH(NOLOCK) on A.Parent=B.KindID and A.parent<>'01000000' ");
            // Join c yields a row only when the current user has a right on the kind's GroupID;
            // the department filter below tests c.ID.
            sbSql.AppendLine("LEFT JOIN System_UserDepartmentRight c WITH(NOLOCK) ON c.UserID=" + SystemUsers.UserID + " and c.DepartmentID=a.GroupID");
            sbSql.AppendLine("LEFT JOIN dbo.System_Department d WITH(NOLOCK) ON d.DepartmentID=a.GroupID");
            sbSql.AppendLine("WHERE 1=1 ");
            // Condition is raw SQL appended after WHERE 1=1, so it must start with AND or OR.
            if (!string.IsNullOrEmpty(Condition))
            {
                sbSql.AppendLine(Condition);
            }
            // flag 1 keeps kinds of @GroupID plus ungrouped ones. Otherwise ungrouped kinds and
            // kinds in departments the user has a right on are kept: a user with rights on
            // departments 5 and 7 sees kinds with GroupID 5, 7 or none.
            if (flag == 1)
            {
                sbSql.AppendLine("AND ISNULL(a.GroupID,'') IN(@GroupID,'')");    
            }
            else
            {
                sbSql.AppendLine("AND (ISNULL(a.GroupID,'')='' OR c.ID IS NOT NULL)");
            }
            sbSql.AppendLine("Order By a.OrderStr, A.AncestorID, A.KindID ");

            DataSource.Query(sbSql.ToString(), null, dt);
            return dt;
        }

        /// <summary>
        /// 按权限查询
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns>DataTable</returns>
        public DataTable QuerybyPower( string Condition)
        {
            // PowerUsersID is a comma-separated list, and wrapping both sides in commas matches
            // whole IDs only. For user 12 and the list "3,12,40", ",3,12,40," contains ",12,";
            // user 112 would not match. An empty or null list makes the kind visible to all.
            string sql = @"Select A.*  From WEB_ResourceKind A WITH(NOLOCK) 
Where 1=1  and  ( ','+A.PowerUsersID+',' like  '%," + PublicFuction.CNullToStr(SystemUsers.UserID) + @",%'  or  isnull(A.PowerUsersID,'')='' ) 
";
            // User ID 1 gets every kind, with no power filter and no NOLOCK hint.
            if (SystemUsers.UserID == 1)
            {
                sql = @"Select A.*  From WEB_ResourceKind A 
 Where 1=1 
";
            }
            if (!string.IsNullOrEmpty(Condition)) sql = sql + Condition;
            sql = sql + " Order By A.KindID ";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }


        public DataTable QueryKind(string Flag)
        {
            // Layer 2 names get "--" and layer 3 names get "----"; other layers are left as they
            // are. Rows with layer 0 are excluded.
            string sql = @" Select ID,Kindid,case when layer = 2 then '--'+kindname when layer = 3 then '----'+kindname else kindname end KindName,Parent,Layer,IsLeaf,Flag,pageUrl,CompanyID,AncestorID,AncestorName From WEB_ResourceKind WITH(NOLOCK) Where 
 Layer>0 
";
            // "1" and "2" filter on the Flag column; "3", null or any other value adds no filter.
            switch (Flag)
            {
                case "1": sql = sql + " And Flag=1 \n"; break;
                case "2": sql = sql + " And Flag=2 \n"; break;
                case "3": break;
            }
            sql = sql + " Order By OrderStr,AncestorID,KindID  \n";

            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 组别状态修改
        /// </summary>
        public ReturnCode SetStatus(Hashtable ht)
        {
            ReturnCode RetCode = new ReturnCode();
            try
            {
                // Hashtable keys become procedure parameters, and Data2Code then reads the result
                // table into RetCode. Any exception becomes Code -100 with its message.
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                DataTable Result = new DataTable();
                RetCode = DataSource.RunProc("WEB_ResourceKind_StatusSet", pl, Result);
                RetCode = PublicFunction.Data2Code(Result, ref RetCode);
                pl.clareParameters();
            }
            catch (Exception f)
            {
                RetCode.Code = -100;
                RetCode.Summary = f.Message;
            }
            return RetCode;
        }


        /// <summary>
        /// 保存
        /// </summary>
        public ReturnCode Save(Hashtable ht)
        {
            // Hashtable.Add throws if the caller already put "@UserID" in ht, and unlike SetStatus
            // nothing here catches exceptions.
            ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            ReturnCode RetCode = new ReturnCode();
            DataTable Result = new DataTable();
            RetCode = DataSource.RunProc("WEB_ResourceKind_Save", pl, Result);
            // The return value is ignored, so the result depends on Data2Code updating RetCode
            // through ref.
            PublicFunction.Data2Code(Result, ref RetCode);
            return RetCode;
        }

        /// <summary>
        /// 检查删除
        /// </summary>
        /// <param name="ID">类别ID</param>
        /// <returns></returns>
        public bool CheckDel(long ID)
        {
            // Looks up the KindID for the row ID, then counts resources in that kind or any
            // descendant. A kind matches when AncestorID + its KindID + '|' contains
            // '|'+@KindID+'|'. Example: kind 30 with AncestorID '|10|20|' gives '|10|20|30|',
            // which matches when checking kind 20 or kind 30.
            string strSql = "Declare @KindID varchar(20) \nSelect @KindID=Convert(varchar(20),KindID) From WEB_ResourceKind WITH(NOLOCK) Where ID=" + ID + @" 
 Select Count(*) As UserCount From WEB_Resource A WITH(NOLOCK) Where A.KindID IN( 
  Select KindID From WEB_ResourceKind WITH(NOLOCK) Where AncestorID+Convert(varchar(20),KindID)+'|' Like '%|'+@KindID+'|%' 
  ) ";
            DataTable dt = new DataTable();
            DataSource.Query(strSql,null,dt);
            // Returns true when any resource is found, and also when no row comes back; false only
            // for a count of zero.
            if (dt != null && dt.Rows.Count > 0)
            {
                return (PublicFuction.CNullToInt(dt.Rows[0]["UserCount"]) > 0) ? true : false;
            }
            return true;
        }


        /// <summary>
        /// 删除
        /// </summary>
        public ReturnCode Del(Int64 Id)
        {
            // Collects the kind into #temp1, then re-adds the children of everything collected
            // once per layer, from its layer up to the deepest. This is enough passes to reach
            // every descendant, and DISTINCT drops the repeats before all are deleted. An Id with
            // no row leaves @curlayer NULL, so the loop never runs and nothing is deleted.
            // Resources are not checked here; CheckDel does that separately.
            string strSql = @" declare @curlayer int 
 declare @maxlayer int 
 select @curlayer=ISNULL(layer,0) from WEB_ResourceKind where  id=" + Convert.ToString(Id) + @"
 select @maxlayer=ISNULL(max(layer),0) from WEB_ResourceKind 
 select KindID into #temp1   from WEB_ResourceKind where  id=" + Convert.ToString(Id) + @"
 while @curlayer<=@maxlayer 
 begin 
 insert into #temp1 (KindID) (select KindID from WEB_ResourceKind where Parent in(select KindID from #temp1)) 
 select @curlayer=@curlayer+1 
 end 
 delete WEB_ResourceKind where KindID in (select DISTINCT  KindID from #temp1)
 DROP Table #temp1 ";
            ReturnCode RetCode = DataSource.Execute(strSql,null);
            return RetCode;
        }





        /// <summary>
        /// 实例化放置在下拉列表的类
        /// </summary>
        /// <param name="ddlTmp">下拉列表</param>
        /// <param name="General">当前选中值</param>
        public void KdSelect(ListControl ddlTmp, string General, string Flag)
        {
            // Text is AncestorName, or the indented KindName when AncestorName is empty or null;
            // value is KindID.
            DataTable dt = QueryKind(Flag);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ddlTmp.Items.Add(new ListItem(dt.Rows[i]["AncestorName"].ToString().Equals(string.Empty) ? dt.Rows[i]["KindName"].ToString() : dt.Rows[i]["AncestorName"].ToString(), dt.Rows[i]["KindID"].ToString()));
            }
            // Only a DropDownList gets the placeholder, with value "0", appended after the kinds.
            // The item matching General is selected when found; otherwise the placeholder is
            // selected. Other list controls keep their selection.
            if (ddlTmp is DropDownList)
            {
                if (General != null && General != "")
                {
                    ListItem temp = ddlTmp.Items.FindByValue(General);
                    if (temp != null)
                    {
                        ddlTmp.ClearSelection();
                        ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                        temp.Selected = true;
                    }
                    else
                    {
                        ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                        ddlTmp.SelectedIndex = ddlTmp.Items.Count - 1;
                    }
                }
                else
                {
                    ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                    ddlTmp.SelectedIndex = ddlTmp.Items.Count - 1;
                }
            }

        }

        /// <summary>
        /// 实例化放置在下拉列表的类
        /// </summary>
        /// <param name="ddlTmp">下拉列表</param>
        /// <param name="General">当前选中值</param>
        public void KdSelect(ListControl ddlTmp, string General)
        {
            // Cleared first so that repeated calls do not list the same nodes twice.
            kList.Clear();
            //循环操作类库内部的KindTree类中的合法数据
            for (int i = 0; i < kTree.Root.Childs.Length; i++)
            {
                addTree(kTree.Root.Childs[i]);
            }

            //转换类库中的数据格式为页面上面使用的类型
            foreach (KindItem p in kList)
            {
                // Layer 0 nodes are skipped, and layer n gets n-1 "--" pairs: layer 3 gives
                // "----Name".
                if (p.Layer > 0)
                {
                    ListItem lTemp = new ListItem();
                    if (p.Layer == 1)
                    {
                        lTemp.Text = p.KindName.ToString();
                    }
                    else
                    {
                        string tmp = "";
                        for (int i = 2; i <= p.Layer; i++)
                        {
                            tmp += "--";
                        }
                        lTemp.Text = tmp + p.KindName.ToString();
                    }
                    lTemp.Value = p.KindId.ToString();
                    ddlTmp.Items.Add(lTemp);
                }

            }

            // Same placeholder and selection rule as the other overload.
            if (ddlTmp is DropDownList)
            {
                if (General != null && General != "")
                {
                    ListItem lTemp = ddlTmp.Items.FindByValue(General);
                    if (lTemp != null)
                    {
                        ddlTmp.ClearSelection();
                        ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                        lTemp.Selected = true;
                    }
                    else
                    {
                        ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                        ddlTmp.SelectedIndex = ddlTmp.Items.Count - 1;
                    }
                }
                else
                {
                    ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                    ddlTmp.SelectedIndex = ddlTmp.Items.Count - 1;
                }
            }

        }


        /// <summary>
        /// 将树中的数据转换到表中
        /// </summary>
        /// <param name="item">节点数据</param>
        public void addTree(KindItem item)
        {

            // Pre-order: each node is appended before its children, so descendants follow their
            // parent. kList is not cleared here.
            kList.Add(item);
            for (int i = 0; i < item.Childs.Length; i++)
            {
                addTree(item.Childs[i]);
            }
        }


        /// <summary>
        /// 根据组别ID获取名称
        /// </summary>
        public string GetNameByKind(string kindID)
        {
            string templateName = string.Empty;
            // Quotes are doubled and the IN list holds a single literal. Returns the first
            // matching name, or an empty string when nothing matches.
            string sql = " SELECT KindName FROM WEB_ResourceKind WHERE KindID IN('" + PublicFuction.CNullToStr(kindID).Replace("'", "''") + "') ";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    templateName = PublicFuction.CNullToStr(dt.Rows[0][0]);
                }
            }
            return templateName;
        }





    }
}
