// Stand-in for the vendor's Windows view parts (DevExpress.ExpressApp.Win.Layout, .SystemModule,
// DevExpress.ExpressApp.TreeListEditors.Win, DevExpress.ExpressApp.PivotGrid.Win): a detail view's
// layout, the Windows save controller, and the tree and pivot list editors.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraLayout;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.ExpressApp.Win.Layout
{
    /// <summary>A detail view's layout: the layout control and the view item of each layout item.</summary>
    public class WinLayoutManager
    {
        readonly CompositeView view;
        public WinLayoutManager(LayoutControl container, CompositeView view) { Container = container; this.view = view; }
        public LayoutControl Container { get; }
        public ViewItem FindViewItem(LayoutControlItem item) => item == null ? null : view.Items.FirstOrDefault(i => i.Id == item.Name || i.Control == item.Control);
    }
}

namespace DevExpress.ExpressApp.Win.SystemModule
{
    /// <summary>Saving and cancelling the changes of a view in a Windows window.</summary>
    public class WinModificationsController : ModificationsController { }
}

namespace DevExpress.ExpressApp.TreeListEditors.Win
{
    /// <summary>The tree of a list view of tree-node objects.</summary>
    public class TreeListEditor : ListEditor
    {
        object focusedObject;
        public TreeListEditor(IModelListView model) : base(model) { }
        public ObjectTreeList TreeList { get; private set; }

        protected override object CreateControlsCore()
        {
            TreeList = new ObjectTreeList { Dock = DockStyle.Fill };
            int index = 0;
            foreach (IModelColumn column in Model?.Columns.Where(c => (c.Index ?? 0) >= 0 && !(c.MemberInfo?.IsList ?? false)).OrderBy(c => c.Index ?? 0) ?? Enumerable.Empty<IModelColumn>())
            {
                var treeColumn = TreeList.Columns.AddField(column.PropertyName);
                treeColumn.Caption = column.Caption;
                treeColumn.VisibleIndex = index++;
            }
            TreeList.OptionsBehavior.Editable = false;
            TreeList.DataSource = DataSource;
            TreeList.FocusedNodeChanged += (s, e) => FocusedObject = (TreeList.FocusedNode as ObjectTreeListNode)?.Object;
            return TreeList;
        }

        public override object FocusedObject
        {
            get => focusedObject;
            set
            {
                if (ReferenceEquals(focusedObject, value)) return;
                focusedObject = value;
                if (TreeList != null && (TreeList.FocusedNode as ObjectTreeListNode)?.Object != value)
                    TreeList.FocusedNode = TreeList.Nodes.SelectMany(Walk).FirstOrDefault(n => ReferenceEquals(n.Object, value));
                OnSelectionChanged();
            }
        }

        static System.Collections.Generic.IEnumerable<ObjectTreeListNode> Walk(TreeListNode node) =>
            new[] { (ObjectTreeListNode)node }.Concat(node.Nodes.SelectMany(Walk));

        public override void Refresh()
        {
            if (TreeList != null) TreeList.DataSource = DataSource;
        }
    }
}

namespace DevExpress.ExpressApp.PivotGrid.Win
{
    /// <summary>The pivot grid of a list view.</summary>
    public class PivotGridListEditor : ListEditor
    {
        public PivotGridListEditor(IModelListView model) : base(model) { }
        public PivotGridControl PivotGridControl { get; private set; }

        protected override object CreateControlsCore()
        {
            PivotGridControl = new PivotGridControl { Dock = DockStyle.Fill };
            foreach (IModelColumn column in Model?.Columns.Where(c => (c.Index ?? 0) >= 0) ?? Enumerable.Empty<IModelColumn>())
                PivotGridControl.Fields.Add(new PivotGridField(column.PropertyName, PivotArea.RowArea) { Caption = column.Caption, Name = column.Id });
            PivotGridControl.DataSource = DataSource;
            return PivotGridControl;
        }

        public override void Refresh()
        {
            if (PivotGridControl != null) PivotGridControl.DataSource = DataSource;
        }
    }

    /// <summary>The module of the pivot list editor.</summary>
    public sealed class PivotGridWindowsFormsModule : ModuleBase { }
}
