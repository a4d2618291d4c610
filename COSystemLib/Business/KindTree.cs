/*
 * Builds the resource kind tree in the constructor from WEB_ResourceKind rows sorted by Layer, so
 * a parent row is added before its children.
 */
using System.Data;

namespace COSystemLib.Business
{
    /// <summary>
    /// 资料类别树：第 1 层挂在根下，其余挂在 Parent 所指的类别下
    /// </summary>
    public class KindTree
    {
        private readonly KindItem root = new KindItem { Layer = 0 };

        public KindTree()
        {
            DataTable dt = new DataTable();
            DataSource.Query("SELECT KindID,KindName,Parent,Layer FROM WEB_ResourceKind WITH(NOLOCK) WHERE Layer>0 ORDER BY Layer,OrderStr,KindID", null, dt);
            foreach (DataRow dr in dt.Rows)
            {
                KindItem item = new KindItem(dr);
                // A row whose parent getChildById does not find under root is skipped silently,
                // along with any rows that would hang below it.
                KindItem parent = item.Layer == 1 ? root : root.getChildById(item.Parent);
                if (parent != null)
                    parent.addChild(item);
            }
        }

        public KindItem Root
        {
            get { return root; }
        }
    }
}
