// Stand-in for the vendor's tree node (DevExpress.Persistent.Base.General): an object shown in a tree.
using System.ComponentModel;

namespace DevExpress.Persistent.Base.General
{
    public interface ITreeNode
    {
        string Name { get; }
        ITreeNode Parent { get; }
        IBindingList Children { get; }
    }
}
