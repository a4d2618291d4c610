/*
 * Holds one training category row and its child categories as a tree node. The DataRow constructor
 * copies the row's columns through null-tolerant conversions, while the parameterless one gives an
 * empty node that TrainingClassTree uses as its root. Children are kept in an ArrayList and
 * exposed as a fresh array copy, and getChildById searches the subtree depth-first.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib.Base;

namespace Hr.Training
{
	/// <summary>
	/// 培训类别项
	/// </summary>
	public class TrainingClassItem
	{
        private int id;
        private string classID;
        private string className;
        private string fatherId;
        private long layerID;
        private string depict;

        /// <summary>
        /// 子类
        /// </summary>
		private ArrayList childs=new ArrayList();

        /// <summary>
        /// 构造方法
        /// </summary>
		public TrainingClassItem()
		{
		}

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dr"></param>
		public TrainingClassItem(DataRow dr)
		{
			// Id and ClassID both come from the ClassID column, one as an int and one as text.
			id = PublicFuction.CNullToInt(dr["ClassID"]);
			classID = PublicFuction.CNullToStr(dr["ClassID"]);
			className = PublicFuction.CNullToStr(dr["ClassName"]);
			fatherId = PublicFuction.CNullToStr(dr["FatherId"]);
			layerID = PublicFuction.CNullToInt64(dr["LayerID"]);
			depict = PublicFuction.CNullToStr(dr["Depict"]);
		}


        /// <summary>
        /// Id属性
        /// </summary>
		public int Id
		{
			get
			{
				return id;
			}
		}

        /// <summary>
        /// 类型Id属性
        /// </summary>
		public string ClassID
		{
			get{return classID;}
            set { classID = value;}
		}

        /// <summary>
        /// 类型名称属性
        /// </summary>
		public string ClassName
		{
			get{return className;}
			set { className = value;}
		}

        /// <summary>
        /// 等级
        /// </summary>
		public long LayerID
		{
			get{return layerID;}
            set { layerID = value;}
		}

        /// <summary>
        /// 类型描述属性
        /// </summary>
		public string Depict
		{
			get{return depict;}
            set { depict = value;}
		}

        /// <summary>
        /// 父Id属性
        /// </summary>
		public string ParentId
		{
            get { return fatherId; }
			set { fatherId = value; }
		}

        /// <summary>
        /// 是否有子类
        /// </summary>
		public bool hasChild
		{
			// Builds a full copy of the child list on each call just to count it.
			get{return Childs.Length>0;}
		}

        /// <summary>
        /// 获取所以子类
        /// </summary>
		public TrainingClassItem[] Childs
		{
			// Copies into a new array on every access, so code that indexes Childs in a loop makes
			// a copy on each index.
			get
			{
				TrainingClassItem[] result = new TrainingClassItem[childs.Count];
				childs.CopyTo(result);
				return result;
			}
		}

        /// <summary>
        /// 添加一个子类
        /// </summary>
        /// <param name="item"></param>
		public void addChild(TrainingClassItem item)
		{
			childs.Add(item);
		}

        
        /// <summary>
        /// 通过类型Id获取子类
        /// </summary>
        /// <param name="ClassID"></param>
        /// <returns></returns>
        public TrainingClassItem getChildById(string ClassID)
        {
            // Depth-first: each child is compared first, then its subtree is searched, and the
            // first match is returned. The node itself is never compared, only its descendants,
            // and null comes back when none matches.
            TrainingClassItem result = null;
            
            for (int i = 0; i < childs.Count; i++)
            {
                if (Childs[i].ClassID.Equals(ClassID))
                    result = Childs[i];
                else if (Childs[i].hasChild)
                {
                    result = Childs[i].getChildById(ClassID);
                }
                // Stopping at the first hit matters: without the break, a later sibling's subtree
                // search would set result back to null.
                if (result != null)
                    break;
            }
            return result;
        }

	}
}
