/*
 * Fills a list control with the training category hierarchy. A TrainingClassTree is loaded when
 * the object is created. DepSelect flattens that tree depth-first into depList, so each category
 * follows its parent, and adds one ListItem per category with its text indented by its layer. For
 * a DropDownList it also appends a prompt item with value 0 and selects either the given value or
 * that prompt. userSelect has an empty body.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;
using System.Collections;


using COSystemLib;
using COSystemLib.Base;

namespace Hr.Training
{
	/// <summary>
    /// 培训类别 选择列表
	/// </summary>
    public class TrainingClass
    {
        /// <summary>
        /// Created once for each TrainingClass, so the list shows the categories as they stood when
        /// this object was built.
        /// </summary>
        private TrainingClassTree depTree = new TrainingClassTree();
        /// <summary>
        /// Holds every category in parent-before-child order; it is rebuilt on each DepSelect call.
        /// </summary>
        private ArrayList depList = new ArrayList();

        public TrainingClass()
        {
            
        }

        #region 类别信息
        /// <summary>
        /// 填充培训类别信息
        /// </summary>
        /// <param name="ddlTmp"></param>
        /// <param name="General"></param>
        public void DepSelect(ListControl ddlTmp, string General)
        {
            // Clearing first keeps repeated calls from adding the same categories to depList
            // again.
            depList.Clear();
            for (int i = 0; i < depTree.Root.Childs.Length; i++)
            {
                depList.Add(depTree.Root.Childs[i]);
                addTree(depTree.Root.Childs[i]);
            }

            ListItem li;
            string str;
            foreach (TrainingClassItem dep in depList)
            {
                li = new ListItem();
                if (dep.LayerID == 1)
                {
                    li.Text = dep.ClassName.ToString();
                }
                else
                {
                    str = "";
                    // Adds two dashes for each level below the first; LayerID 3 gives "----"
                    // before the name.
                    for (int i = 2; i <= dep.LayerID; i++)
                    {
                        str += "--";
                    }
                    li.Text = str + dep.ClassName.ToString();
                }
                li.Value = dep.ClassID.ToString();
                ddlTmp.Items.Add(li);
            }

            // Only a DropDownList gets the prompt item; other list controls get just the
            // categories.
            if (ddlTmp is System.Web.UI.WebControls.DropDownList)
            {
                if (General != null && General != "")
                {
                    // When General matches an item, the prompt is appended last but the matching
                    // item stays selected. When it matches nothing, no prompt is added and the
                    // selection is left as it was.
                    ListItem liSel = ddlTmp.Items.FindByValue(General);

                    if (liSel != null)
                    {
                        ddlTmp.ClearSelection();
                        ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                        liSel.Selected = true;
                    }
                }
                else
                {
                    // With no value to preselect, the prompt is appended last and selected, so
                    // SelectedIndex points at it.
                    ddlTmp.Items.Add(new ListItem("---请选择---", "0"));
                    ddlTmp.SelectedIndex = ddlTmp.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// 递归添加下级类别
        /// </summary>
        /// <param name="item"></param>
        public void addTree(TrainingClassItem item)
        {
            // Pre-order recursion: each child is listed, then all of its descendants, before its
            // next sibling.
            for (int i = 0; i < item.Childs.Length; i++)
            {
                depList.Add(item.Childs[i]);
                addTree(item.Childs[i]);
            }
        }
        #endregion

        #region 查询填充
        public void userSelect(string ClassID, ListControl ddlTmp)
        {
        }
        #endregion
    }
}
