/*
 * Represents one node in a tree of talent categories. Each node holds its ID, code, name and
 * parent ID, and can be built from a data row with columns ID, TalentsClassCode, TalentsClassName
 * and ParentID. Children are attached by hand with addChild and are searched depth-first by ID.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib;

namespace HumanResourceLib.Recruitting
{
    /// <summary>
    /// 人才类别
    /// </summary>
    public class TalentsClassItem : BusinessBase
    {	

        private int id;
        private string code;
        private string classname;
        private int parentID;
        private string ancestorID;
        /// <summary>
        /// Holds the direct children in insertion order. Every item added must be a
        /// TalentsClassItem, because Childs copies them into a typed array.
        /// </summary>
        private ArrayList childs = new ArrayList();
        /// <summary>
        /// Passes the table name to BusinessBase. The DataRow constructor does not pass it.
        /// </summary>
        public TalentsClassItem()
            : base("WEB_TalentsClassItem")
		{
		}

        /// <summary>
        /// Fills only the scalar fields. Children are not loaded from the row and must be attached
        /// with addChild.
        /// </summary>
        public TalentsClassItem(DataRow dr)
        {
            this.id = COSystemLib.Base.PublicFuction.CNullToInt(dr["ID"]);
            this.code = COSystemLib.Base.PublicFuction.CNullToStr(dr["TalentsClassCode"]);
            this.classname = COSystemLib.Base.PublicFuction.CNullToStr(dr["TalentsClassName"]);
            this.parentID = COSystemLib.Base.PublicFuction.CNullToInt(dr["ParentID"]);
        }
        /// <summary>
        /// 人才类别Id
        /// </summary>
        public int ID
        {
            get { return this.id; }
        }

        /// <summary>
        /// 人才类别代码
        /// </summary>
        public string Code
        {
            get { return code; }
            set { this.code=value; }
        }
        /// <summary>
        /// 人才类别名称
        /// </summary>
        public string ClassName
        {
            get { return classname;}
            set { this.classname=value;}
        }

        /// <summary>
        /// 上级人才类别Id
        /// </summary>
        public int ParentID
        {
            get { return parentID; }
            set { this.parentID = value; }
        }
        /// <summary>
        /// 判断是否有子类
        /// </summary>
        public bool hasChild
        {
            // Builds a full copy through Childs just to test whether any children exist.
            get { return this.Childs.Length > 0; }
        }

        /// <summary>
        /// 所有下级人才类型
        /// </summary>
        public TalentsClassItem[] Childs
        {
            get
            {
                // Returns a new array each time, so changing the array does not change the node's
                // children.
                TalentsClassItem[] result = new TalentsClassItem[this.childs.Count];
                childs.CopyTo(result);
                return result;
            }
        }

        /// <summary>
        /// 增加下级人才类型
        /// </summary>
        /// <param name="item">人才类型</param>
        public void addChild(TalentsClassItem item)
        {
            // Adds without checking for duplicates, so adding the same item twice lists it twice.
            childs.Add(item);
        }


        /// <summary>
        /// 给定id找到下面的这个人才类型
        /// </summary>
        /// <param name="id">人才类型id</param>
        public TalentsClassItem getChildById(int id)
        {
            // Checks only descendants, never this node itself. Each child is tested by ID first,
            // and a non-matching child with children is searched recursively. With children A(2)
            // and B(3), where B holds C(5), a call with 5 misses A, then finds C inside B.
            TalentsClassItem result = null;
            for (int i = 0; i < childs.Count; i++)
            {
                if (this.Childs[i].ID.Equals(id))
                    result = this.Childs[i];
                else if (this.Childs[i].hasChild)
                    result = this.Childs[i].getChildById(id);
                // Stops at the first match, so with duplicate IDs the earliest one in depth-first
                // order is returned; if nothing matches, the result is null.
                if (result != null)
                    break;
            }
            return result;
        }
    }
}
