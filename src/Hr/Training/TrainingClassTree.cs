/*
 * Builds the training category hierarchy in memory from every HR_TrainingClass row when it is
 * constructed, and answers lookups by ID. Rows with LayerID 1 go under an empty root node. Every
 * other row is attached to the node whose ClassID matches its FatherID, and that node has to be
 * loaded already when the row is reached.
 */
using System.Data;


namespace Hr.Training
{
	/// <summary>
	/// 培训类别树
	/// </summary>
	public class TrainingClassTree
	{
        /// <summary>
        /// 根目录
        /// </summary>
		private TrainingClassItem root = new TrainingClassItem();

        /// <summary>
        /// 构造方法
        /// </summary>
		public TrainingClassTree()
		{
			// Because loading happens in the constructor, each new tree reads the whole table
			// again.
			load();
		}

        /// <summary>
        /// 根目录
        /// </summary>
		public TrainingClassItem Root
		{
			get{return root;}
		}

        /// <summary>
        /// 装载信息
        /// </summary>
		public void load()
		{
			TrainingClassSet set = new TrainingClassSet();
			set.findAll();
			TrainingClassItem item=null;
			// If findAll left no table, the root stays without children.
			if(set.Datatable==null)
				return;
			for(int i=0,n=set.Datatable.Rows.Count;i<n;i++)
			{
				DataRow dr = set.Datatable.Rows[i];

				item = new TrainingClassItem(dr);
                if (item.LayerID == 1)
				{
					root.addChild(item);
				}
				else
				{
					// The parent is found by searching from the root for the FatherID text; if
					// that parent has not been loaded yet, the search returns null and this call
					// throws.
					root.getChildById(dr["FatherID"].ToString()).addChild(item);
				}
			}
		}
        
        /// <summary>
        /// 根据编号查询
        /// </summary>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        public TrainingClassItem findById(string ClassID)
        {
            return root.getChildById(ClassID);
        }
        
        /// <summary>
        /// 根据编号查询父编号类型
        /// </summary>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        public TrainingClassItem findParentById(string ClassID)
        {
            // Two searches: one finds the item and one finds its ParentId. Null comes back when
            // either one is not in the tree, and the root itself is never returned.
            TrainingClassItem item = root.getChildById(ClassID);
            if (item != null)
                return (root.getChildById(item.ParentId));
            else
                return null;       
        }
	}
}
