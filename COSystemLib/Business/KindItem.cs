/*
 * Represents one node of a resource category tree read from a DataRow. Parents collect children
 * with addChild, and getChildById searches depth first, checking the node itself before its
 * children in insertion order.
 */
using System.Collections.Generic;
using System.Data;
using COSystemLib.Base;

namespace COSystemLib.Business
{
    /// <summary>
    /// 资料类别项（表 WEB_ResourceKind 的一行）
    /// </summary>
    public class KindItem
    {
        private readonly List<KindItem> childs = new List<KindItem>();

        public KindItem()
        {
        }

        public KindItem(DataRow dr)
        {
            KindId = PublicFuction.CNullToStr(dr["KindID"]);
            KindName = PublicFuction.CNullToStr(dr["KindName"]);
            Parent = PublicFuction.CNullToStr(dr["Parent"]);
            // A NULL or non-numeric Layer reads as 0.
            Layer = PublicFuction.CNullToInt(dr["Layer"]);
        }

        public string KindId { get; set; }

        public string KindName { get; set; }

        public string Parent { get; set; }

        /// <summary>
        /// 层级，根为 0
        /// </summary>
        public int Layer { get; set; }

        public KindItem[] Childs
        {
            // Returns a copy, so changing the array does not change the tree; use addChild to add
            // children.
            get { return childs.ToArray(); }
        }

        public void addChild(KindItem item)
        {
            childs.Add(item);
        }

        /// <summary>
        /// 在本项及其下级中按编号查找
        /// </summary>
        public KindItem getChildById(string kindId)
        {
            // The comparison is ordinal and case-sensitive, and the first match wins when IDs
            // repeat.
            if (KindId == kindId)
                return this;
            foreach (KindItem child in childs)
            {
                KindItem item = child.getChildById(kindId);
                if (item != null)
                    return item;
            }
            return null;
        }
    }
}
