// Stand-in for the vendor's object tree (DevExpress.ExpressApp.TreeListEditors.Win): a tree list of
// tree-node objects (ITreeNode), each node built from an object's Children.
using System.Collections;
using System.Linq;
using DevExpress.Persistent.Base.General;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.ExpressApp.TreeListEditors.Win
{
    public class ObjectTreeListNode : TreeListNode
    {
        public ObjectTreeListNode(TreeList treeList, object obj, int id) : base(treeList, obj, id) { }
        public object Object => Row;
    }

    /// <summary>A tree of the data source's root objects (those without a parent) and their children.</summary>
    public class ObjectTreeList : TreeList
    {
        int nextId;
        protected override TreeListNode CreateNode(object row) => new ObjectTreeListNode(this, row, nextId++);

        protected override bool BuildNodes(IEnumerable rows)
        {
            var objects = rows.Cast<object>().ToList();
            if (!objects.OfType<ITreeNode>().Any()) return false;
            foreach (ITreeNode root in objects.OfType<ITreeNode>().Where(o => o.Parent == null || !objects.Contains(o.Parent)))
            {
                TreeListNode node = CreateNode(root);
                Nodes.Add(node);
                AddChildren((ObjectTreeListNode)node);
            }
            return true;
        }

        void AddChildren(ObjectTreeListNode node)
        {
            if (!(node.Object is ITreeNode treeNode) || treeNode.Children == null) return;
            foreach (object child in treeNode.Children)
            {
                TreeListNode childNode = CreateNode(child);
                node.Nodes.Add(childNode);
                AddChildren((ObjectTreeListNode)childNode);
            }
        }

        /// <summary>Builds a node's children again from its object's Children.</summary>
        public void ReBuildChildNodes(ObjectTreeListNode node)
        {
            if (node == null) return;
            node.Nodes.Clear();
            AddChildren(node);
            foreach (TreeListNode n in AllNodes()) RefreshNode(n);
        }
    }
}
