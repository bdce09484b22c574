// Stand-in for the vendor's tree list (DevExpress.XtraTreeList): TreeList is a TreeView whose nodes
// are built from a data source by key and parent fields; each node shows its visible columns' text,
// and a cell of the focused node can be edited in place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }
    public enum HitInfoType { None, Empty, Cell, Column, RowIndicator, Button, SummaryFooter, Row }
    public enum DragNodesMode { None, Single, Multiple }
    public enum FilterMode { Default, Standard, Smart, Extended, ParentBranch, EntireBranch, Matches }
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool ExpandNodesOnIncrementalSearch { get; set; }
        public bool EnableFiltering { get; set; }
        public bool PopulateServiceColumns { get; set; }
        public bool ShowEditorOnMouseUp { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool ImmediateEditor { get; set; } = true;
    }
    public class TreeListOptionsNavigation { public bool EnterMovesNextColumn { get; set; } public bool AutoMoveRowFocus { get; set; } public bool UseTabKey { get; set; } public bool MoveOnEdit { get; set; } }
    public class TreeListOptionsView { public bool ShowSummaryFooter { get; set; } public bool ShowPreview { get; set; } public bool AutoWidth { get; set; } = true; public bool ShowIndicator { get; set; } = true; public bool ShowColumns { get; set; } = true; public bool ShowHorzLines { get; set; } = true; public bool ShowVertLines { get; set; } = true; }
    public class TreeListOptionsSelection { public bool UseIndicatorForSelection { get; set; } public bool MultiSelect { get; set; } public bool EnableAppearanceFocusedCell { get; set; } = true; }
    public class TreeListOptionsMenu { public bool EnableFooterMenu { get; set; } = true; public bool EnableColumnMenu { get; set; } = true; }
    public class TreeListOptionsFind { public bool AlwaysVisible { get; set; } public bool AllowFindPanel { get; set; } }
    public class TreeListOptionsFilter { public bool AllowFilterEditor { get; set; } public FilterMode FilterMode { get; set; } }
    public class TreeListOptionsDragAndDrop { public DragNodesMode DragNodesMode { get; set; } }
    public class TreeListViewInfo
    {
        readonly TreeList owner;
        internal TreeListViewInfo(TreeList owner) { this.owner = owner; }
        public int VisibleRowCount => Math.Max(1, owner.VisibleCount);
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) { Column = column; Node = node; Value = value; }
        public TreeListColumn Column { get; }
        public TreeListNode Node { get; }
        public object Value { get; set; }
        public object OldValue { get; internal set; }
        public bool ChangedByUser { get; internal set; } = true;
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class GetNodeDisplayValueEventArgs : EventArgs
    {
        public GetNodeDisplayValueEventArgs(TreeListColumn column, TreeListNode node, object value) { Column = column; Node = node; Value = value; }
        public TreeListColumn Column { get; }
        public TreeListNode Node { get; }
        public object Value { get; set; }
    }
    public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);

    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(Graphics graphics, Rectangle bounds) { Graphics = graphics; Bounds = bounds; }
        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool Handled { get; set; }
    }
    public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);

    public class CustomDrawNodeCellEventArgs : CustomDrawEventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListColumn column, TreeListNode node, string text) : base(null, Rectangle.Empty) { Column = column; Node = node; CellText = text; }
        public TreeListColumn Column { get; }
        public TreeListNode Node { get; }
        public string CellText { get; set; }
        public object CellValue => Node.GetValue(Column);
    }
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class CustomDrawFooterEventArgs : CustomDrawEventArgs
    {
        public CustomDrawFooterEventArgs(Graphics graphics, Rectangle bounds) : base(graphics, bounds) { }
    }
    public delegate void CustomDrawFooterEventHandler(object sender, CustomDrawEventArgs e);

    public class GetCustomSummaryValueEventArgs : EventArgs
    {
        public GetCustomSummaryValueEventArgs(TreeListColumn column, TreeListNodes nodes, bool isSummaryFooter) { Column = column; Nodes = nodes; IsSummaryFooter = isSummaryFooter; }
        public TreeListColumn Column { get; }
        public TreeListNodes Nodes { get; }
        public bool IsSummaryFooter { get; }
        public object CustomValue { get; set; }
    }
    public delegate void GetCustomSummaryValueEventHandler(object sender, GetCustomSummaryValueEventArgs e);

    public class GetStateImageEventArgs : EventArgs
    {
        public GetStateImageEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
        public int NodeImageIndex { get; set; } = -1;
    }
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class CompareNodeValuesEventArgs : EventArgs
    {
        public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, TreeListColumn column) { Node1 = node1; Node2 = node2; Column = column; }
        public TreeListNode Node1 { get; }
        public TreeListNode Node2 { get; }
        public TreeListColumn Column { get; }
        public int Result { get; set; }
    }
    public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; set; }
        public TreeListColumn Column { get; set; }
        public HitInfoType HitInfoType { get; set; }
    }

    /// <summary>A tree of data rows over a TreeView.</summary>
    public class TreeList : TreeView, ISupportInitialize
    {
        object dataSource;
        /// <summary>
        /// Key and parent field names start empty in this stub, so each node is keyed by its Id and
        /// every row becomes a root. DevExpress starts them as ID and ParentID.
        /// </summary>
        string keyFieldName = "", parentFieldName = "";
        int locks, nextId;
        TextBox editor;
        TreeListNode editorNode;
        TreeListColumn editorColumn;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            HideSelection = false;
            FullRowSelect = true;
            ViewInfo = new TreeListViewInfo(this);
            Nodes = new TreeListNodes(base.Nodes);
        }

        public new TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        public List<TreeListColumn> VisibleColumns => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
        public StyleFormatConditions.StyleFormatConditionCollection FormatConditions { get; } = new StyleFormatConditions.StyleFormatConditionCollection();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
        public TreeListViewInfo ViewInfo { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public Rectangle CustomizationFormBounds { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public string PreviewFieldName { get; set; }
        public TreeListColumn FocusedColumn { get; set; }

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event CustomDrawFooterEventHandler CustomDrawFooter;
        public event GetCustomSummaryValueEventHandler GetCustomSummaryValue;
        public event GetStateImageEventHandler GetStateImage;
        public event CompareNodeValuesEventHandler CompareNodeValues;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler TopVisibleNodeIndexChanged;
        public event EventHandler FocusedNodeChanged;

        public object DataSource { get => dataSource; set { dataSource = value; Reload(); } }
        public string KeyFieldName { get => keyFieldName; set { keyFieldName = value ?? ""; Reload(); } }
        public string ParentFieldName { get => parentFieldName; set { parentFieldName = value ?? ""; Reload(); } }

        public void LockReloadNodes() => locks++;
        public void UnlockReloadNodes() { if (locks > 0) locks--; Reload(); }
        public void RefreshDataSource() => Reload();
        /// <summary>
        /// These bodies are empty, and nodes keep the data source's order. SortIndex and SortOrder
        /// are stored but never applied, ClearSorting only resets SortIndex, and CompareNodeValues
        /// is never raised. DevExpress, by contrast, sorts nodes by their sort columns.
        /// </summary>
        public void BeginSort() { }
        public void EndSort() { }
        public void ClearSorting() { foreach (TreeListColumn c in Columns) c.SortIndex = -1; }
        /// <summary>
        /// Both overloads do nothing here. DevExpress resizes columns to fit their content.
        /// </summary>
        public void BestFitColumns() { }
        public void BestFitColumns(bool applyAutoWidth) { }
        /// <summary>
        /// Lists every node, collapsed or not, as a flat grid of the visible columns' display text
        /// in a dialog, with no tree levels. DevExpress instead previews the printed control
        /// through its printing library.
        /// </summary>
        public void ShowPrintPreview() => DevExpress.XtraPrinting.PrintableComponentPreview.Show(this, AllNodes().Select(n => VisibleColumns.Select(c => n.GetDisplayText(c)).ToArray()), VisibleColumns.Select(c => c.Caption).ToArray());
        public void BeginInit() { }
        public void EndInit() { }

        internal IEnumerable<TreeListNode> AllNodes()
        {
            IEnumerable<TreeListNode> Walk(TreeListNodes nodes)
            {
                foreach (TreeListNode n in nodes)
                {
                    yield return n;
                    foreach (TreeListNode c in Walk(n.Nodes)) yield return c;
                }
            }
            return Walk(Nodes);
        }

        IEnumerable<TreeListNode> VisibleNodes()
        {
            IEnumerable<TreeListNode> Walk(TreeListNodes nodes)
            {
                foreach (TreeListNode n in nodes)
                {
                    yield return n;
                    if (n.IsExpanded) foreach (TreeListNode c in Walk(n.Nodes)) yield return c;
                }
            }
            return Walk(Nodes);
        }

        /// <summary>Rebuilds the nodes from the data source: a row whose parent key matches no row is a root.</summary>
        protected void Reload()
        {
            if (locks > 0) return;
            object focusedKey = FocusedNode == null ? null : FocusedNode.KeyValue;
            BeginUpdate();
            try
            {
                base.Nodes.Clear();
                nextId = 0;
                IEnumerable rows = dataSource is IListSource ls ? ls.GetList() : dataSource as IEnumerable;
                if (rows == null) return;
                // PopulateServiceColumns is ignored, so the key and parent fields never get a
                // column here. DevExpress creates columns for them when that option is set.
                if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns) PopulateColumns(rows);
                if (BuildNodes(rows)) return;
                var nodes = rows.Cast<object>().Select(r => CreateNode(r)).ToList();
                var byKey = new Dictionary<object, TreeListNode>();
                if (keyFieldName.Length > 0)
                    foreach (TreeListNode n in nodes)
                        if (n.KeyValue != null && !byKey.ContainsKey(n.KeyValue)) byKey.Add(n.KeyValue, n);
                foreach (TreeListNode n in nodes)
                {
                    object parentKey = parentFieldName.Length == 0 ? null : Normalize(n.GetValue(parentFieldName));
                    if (parentKey != null && byKey.TryGetValue(parentKey, out TreeListNode parent) && parent != n) parent.Nodes.Add(n);
                    else Nodes.Add(n);
                }
            }
            finally
            {
                foreach (TreeListNode n in AllNodes()) RefreshNode(n);
                if (focusedKey != null) FocusedNode = FindNodeByKeyID(focusedKey);
                EndUpdate();
            }
        }

        void PopulateColumns(IEnumerable rows)
        {
            object first = rows.Cast<object>().FirstOrDefault();
            if (first == null) return;
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(first))
                if (p.IsBrowsable && p.Name != keyFieldName && p.Name != parentFieldName)
                    Columns.Add(new TreeListColumn { FieldName = p.Name, Caption = p.DisplayName, Visible = true });
        }

        protected virtual TreeListNode CreateNode(object row) => new TreeListNode(this, row, nextId++);
        protected TreeListNode CreateNextNode(object row) => CreateNode(row);
        /// <summary>Builds the nodes another way than by key fields; true when it did.</summary>
        protected virtual bool BuildNodes(IEnumerable rows) => false;
        protected bool IsLocked => locks > 0;

        internal static object Normalize(object value) => value == null || value == DBNull.Value ? null : value is IConvertible && !(value is string) && !(value is Enum) && !(value is DateTime) && !(value is bool) ? (object)Convert.ToDecimal(value) : value;

        /// <summary>Shows a node's visible columns as its text and applies the draw events' colours.</summary>
        internal void RefreshNode(TreeListNode node)
        {
            List<TreeListColumn> columns = VisibleColumns;
            // A node's cells are joined into its single line of text, four spaces apart, with
            // empty cells dropped. Column headers, widths and most OptionsView flags have no
            // effect. DevExpress draws each column in its own cell under a header row.
            node.Text = string.Join("    ", columns.Select(c => node.GetDisplayText(c)).Where(t => t.Length > 0));
            if (CustomDrawNodeCell != null)
                foreach (TreeListColumn c in columns)
                {
                    var e = new CustomDrawNodeCellEventArgs(c, node, node.GetDisplayText(c));
                    // Raised once per visible column when a node is refreshed, not while painting.
                    // Graphics is null, Bounds is empty, and Handled and a changed CellText are
                    // ignored. Only the fore colour and font are taken, and they apply to the
                    // whole node. DevExpress raises it for each cell as that cell is drawn.
                    CustomDrawNodeCell(this, e);
                    if (!e.Appearance.ForeColor.IsEmpty) node.ForeColor = e.Appearance.ForeColor;
                    if (e.Appearance.Font != null) node.NodeFont = e.Appearance.Font;
                }
            if (GetStateImage != null && StateImageList != null)
            {
                var e = new GetStateImageEventArgs(node);
                GetStateImage(this, e);
                node.StateImageIndex = e.NodeImageIndex;
            }
        }

        internal object RaiseGetNodeDisplayValue(TreeListNode node, TreeListColumn column, object value)
        {
            if (GetNodeDisplayValue == null) return value;
            var e = new GetNodeDisplayValueEventArgs(column, node, value);
            GetNodeDisplayValue(this, e);
            return e.Value;
        }

        internal void OnColumnsChanged() { if (locks == 0) foreach (TreeListNode n in AllNodes()) RefreshNode(n); }

        internal void OnNodeValueChanged(TreeListNode node)
        {
            for (TreeListNode n = node; n != null; n = n.ParentNode) RefreshNode(n);
        }

        public TreeListNode FocusedNode
        {
            get => SelectedNode as TreeListNode;
            set => SelectedNode = value;
        }
        public void SetFocusedNode(TreeListNode node) => FocusedNode = node;

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            // The bound source's current row follows the focused node.
            if (dataSource is BindingSource source && FocusedNode?.Row != null) source.Position = source.IndexOf(FocusedNode.Row);
            FocusedNodeChanged?.Invoke(this, EventArgs.Empty);
        }

        public TreeListNode FindNodeByKeyID(object keyID)
        {
            object key = Normalize(keyID);
            return key == null ? null : AllNodes().FirstOrDefault(n => Equals(n.KeyValue, key));
        }
        public TreeListNode FindNodeByFieldValue(string fieldName, object value)
        {
            object key = Normalize(value);
            return AllNodes().FirstOrDefault(n => Equals(Normalize(n.GetValue(fieldName)), key));
        }
        public TreeListNode FindNodeByID(int id) => AllNodes().FirstOrDefault(n => n.Id == id);
        public TreeListNode GetNodeByVisibleIndex(int index) => index < 0 ? null : VisibleNodes().Skip(index).FirstOrDefault();
        public int GetVisibleIndexByNode(TreeListNode node) => node == null ? -1 : VisibleNodes().TakeWhile(n => n != node).Count();

        public int TopVisibleNodeIndex
        {
            get => GetVisibleIndexByNode(TopNode as TreeListNode);
            set
            {
                TreeListNode node = GetNodeByVisibleIndex(Math.Max(0, value));
                if (node == null || node == TopNode) return;
                TopNode = node;
                TopVisibleNodeIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>A column's summary over all nodes: the footer value.</summary>
        public object GetSummaryValue(TreeListColumn column)
        {
            switch (column.SummaryFooter)
            {
                case SummaryItemType.Custom:
                    var e = new GetCustomSummaryValueEventArgs(column, Nodes, true);
                    GetCustomSummaryValue?.Invoke(this, e);
                    return e.CustomValue;
                case SummaryItemType.Count: return AllNodes().Count();
                case SummaryItemType.Sum: return AllNodes().Sum(n => ToDecimal(n.GetValue(column)));
                case SummaryItemType.Min: return AllNodes().Select(n => ToDecimal(n.GetValue(column))).DefaultIfEmpty().Min();
                case SummaryItemType.Max: return AllNodes().Select(n => ToDecimal(n.GetValue(column))).DefaultIfEmpty().Max();
                case SummaryItemType.Average: return AllNodes().Select(n => ToDecimal(n.GetValue(column))).DefaultIfEmpty().Average();
                default: return null;
            }
        }
        static decimal ToDecimal(object value) { try { return value == null || value == DBNull.Value ? 0m : Convert.ToDecimal(value); } catch (FormatException) { return 0m; } }

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            TreeViewHitTestInfo hit = HitTest(point);
            var info = new TreeListHitInfo { Node = hit.Node as TreeListNode, Column = FocusedColumn };
            if (hit.Node == null) info.HitInfoType = HitInfoType.Empty;
            else if (hit.Location == TreeViewHitTestLocations.StateImage || hit.Location == TreeViewHitTestLocations.Indent) info.HitInfoType = HitInfoType.RowIndicator;
            else if (hit.Location == TreeViewHitTestLocations.PlusMinus) info.HitInfoType = HitInfoType.Button;
            else info.HitInfoType = HitInfoType.Cell;
            return info;
        }

        bool IsEditable(TreeListColumn column) => column != null && OptionsBehavior.Editable && !OptionsBehavior.ReadOnly
            && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly && !(column.ColumnEdit?.ReadOnly ?? false);

        /// <summary>Opens a text box over the focused node to edit the focused (or first editable) column.</summary>
        public void ShowEditor()
        {
            TreeListNode node = FocusedNode;
            TreeListColumn column = IsEditable(FocusedColumn) ? FocusedColumn : VisibleColumns.FirstOrDefault(IsEditable);
            if (node == null || column == null || editor != null) return;
            var e = new CancelEventArgs();
            ShowingEditor?.Invoke(this, e);
            if (e.Cancel) return;
            editorNode = node;
            editorColumn = column;
            Rectangle bounds = node.Bounds;
            // The editor is a plain TextBox, 140 pixels wide, placed to the right of the node's
            // text, whatever the column or its ColumnEdit. DevExpress opens the column's
            // repository editor inside the cell.
            editor = new TextBox { Text = Convert.ToString(node.GetValue(column)), Left = bounds.Right + 8, Top = bounds.Top, Width = 140 };
            editor.KeyDown += (s, k) =>
            {
                if (k.KeyCode == Keys.Enter) { PostEditor(); k.Handled = true; }
                else if (k.KeyCode == Keys.Escape) { CloseEditor(); k.Handled = true; }
            };
            editor.Leave += (s, a) => PostEditor();
            Controls.Add(editor);
            editor.Focus();
            editor.SelectAll();
        }

        /// <summary>Writes the open editor's text into the node's cell.</summary>
        public void PostEditor()
        {
            if (editor == null) return;
            TreeListNode node = editorNode;
            TreeListColumn column = editorColumn;
            string text = editor.Text;
            CloseEditor();
            object old = node.GetValue(column);
            object value = text;
            Type type = (old == DBNull.Value ? null : old?.GetType()) ?? node.ValueType(column.FieldName);
            if (type != null && type != typeof(string))
                try { value = string.IsNullOrEmpty(text) ? (type.IsValueType ? Activator.CreateInstance(type) : null) : Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type); }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return; }
            if (Equals(old, value)) return;
            var changing = new CellValueChangedEventArgs(column, node, value) { OldValue = old };
            CellValueChanging?.Invoke(this, changing);
            value = changing.Value;
            node.SetValue(column, value);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(column, node, value) { OldValue = old });
        }
        public void CloseEditor()
        {
            if (editor == null) return;
            TextBox box = editor;
            editor = null;
            Controls.Remove(box);
            box.Dispose();
            Focus();
        }
        public void HideEditor() => CloseEditor();

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseDoubleClick(e);
            if (OptionsBehavior.Editable) ShowEditor();
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F2 || (e.KeyCode == Keys.Enter && editor == null)) ShowEditor();
        }
        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (OptionsDragAndDrop.DragNodesMode != DragNodesMode.None && e.Item is TreeListNode node)
            {
                var data = new DataObject();
                data.SetData(typeof(TreeListNode), node);
                data.SetData(node.GetType(), node);
                AllowDrop = true;
                DoDragDrop(data, DragDropEffects.Move);
            }
        }
        /// <summary>
        /// Every drag over the tree shows the move effect, but a drop is not handled here, so
        /// dropped nodes stay where they were. DevExpress moves dragged nodes when DragNodesMode
        /// allows it.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e) { base.OnDragOver(e); e.Effect = DragDropEffects.Move; }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>The nodes below a node (or the tree's roots).</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly TreeNodeCollection nodes;
        internal TreeListNodes(TreeNodeCollection nodes) { this.nodes = nodes; }
        public int Count => nodes.Count;
        public TreeListNode this[int index] => (TreeListNode)nodes[index];
        public TreeListNode FirstNode => Count > 0 ? this[0] : null;
        public TreeListNode LastNode => Count > 0 ? this[Count - 1] : null;
        internal void Add(TreeListNode node) => nodes.Add(node);
        internal void Clear() => nodes.Clear();
        public IEnumerator<TreeListNode> GetEnumerator() => nodes.Cast<TreeListNode>().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A node: one data row, with its values by column.</summary>
    public class TreeListNode : TreeNode
    {
        readonly Dictionary<string, object> unbound = new Dictionary<string, object>();
        readonly TreeList owner;
        public TreeListNode(TreeList treeList, object row, int id)
        {
            owner = treeList;
            Row = row;
            Id = id;
            Nodes = new TreeListNodes(base.Nodes);
        }
        internal object Row { get; }
        public int Id { get; }
        public TreeList TreeList => owner;
        public new TreeListNodes Nodes { get; }
        public TreeListNode ParentNode => Parent as TreeListNode;
        public bool HasChildren => base.Nodes.Count > 0;
        public bool Expanded { get => IsExpanded; set { if (value) Expand(); else Collapse(); } }
        public TreeListNode PrevVisibleNode => base.PrevVisibleNode as TreeListNode;
        public TreeListNode NextVisibleNode => base.NextVisibleNode as TreeListNode;
        public TreeListNode FirstNode => base.FirstNode as TreeListNode;
        public bool Selected => IsSelected;
        internal object KeyValue => owner.KeyFieldName.Length == 0 ? (object)Id : TreeList.Normalize(GetValue(owner.KeyFieldName));

        public object this[object column] { get => GetValue(column); set => SetValue(column, value); }
        public object GetValue(TreeListColumn column) => column == null ? null : GetValue(column.FieldName);
        public object GetValue(int columnIndex) => columnIndex >= 0 && columnIndex < owner.Columns.Count ? GetValue(owner.Columns[columnIndex]) : null;
        public object GetValue(object column)
        {
            if (column is TreeListColumn c) return GetValue(c);
            if (column is int i) return GetValue(i);
            string fieldName = column as string;
            if (string.IsNullOrEmpty(fieldName)) return null;
            if (unbound.TryGetValue(fieldName, out object value)) return value;
            PropertyDescriptor p = Row == null ? null : TypeDescriptor.GetProperties(Row).Find(fieldName, false);
            return p?.GetValue(Row);
        }
        internal Type ValueType(string fieldName) => Row == null ? null : TypeDescriptor.GetProperties(Row).Find(fieldName, false)?.PropertyType;

        public void SetValue(object column, object value)
        {
            string fieldName = column is TreeListColumn c ? c.FieldName : column is int i ? owner.Columns[i].FieldName : column as string;
            if (string.IsNullOrEmpty(fieldName)) return;
            PropertyDescriptor p = Row == null ? null : TypeDescriptor.GetProperties(Row).Find(fieldName, false);
            if (p != null && !p.IsReadOnly)
            {
                Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                object converted = value == null || value == DBNull.Value || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
                if (converted == null && p.PropertyType.IsValueType && Nullable.GetUnderlyingType(p.PropertyType) == null) converted = DBNull.Value;
                try { p.SetValue(Row, converted); } catch (ArgumentException) { p.SetValue(Row, value); }
            }
            else unbound[fieldName] = value;
            owner.OnNodeValueChanged(this);
        }

        /// <summary>The text a cell shows: the display value (GetNodeDisplayValue) formatted by the column's editor.</summary>
        public string GetDisplayText(object column)
        {
            TreeListColumn c = column as TreeListColumn ?? (column is int i ? owner.Columns[i] : owner.Columns[column as string]);
            object value = c == null ? GetValue(column) : owner.RaiseGetNodeDisplayValue(this, c, GetValue(c));
            if (c?.ColumnEdit != null) return c.ColumnEdit.GetDisplayText(value);
            if (c != null && !string.IsNullOrEmpty(c.Format.FormatString)) return c.Format.GetDisplayText(value);
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
        public void ExpandAll() => base.ExpandAll();
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowSort { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    /// <summary>A column of a tree list: the field it shows and its caption, place and editor.</summary>
    public class TreeListColumn : Component
    {
        bool visible;
        int visibleIndex = -1;
        string caption;
        public string Name { get; set; }
        public string FieldName { get; set; } = "";
        public string Caption { get => string.IsNullOrEmpty(caption) ? FieldName : caption; set => caption = value; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; }
        public int SortIndex { get; set; } = -1;
        public SortOrder SortOrder { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public FormatInfo Format { get; } = new FormatInfo();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public SummaryItemType SummaryFooter { get; set; }
        public string SummaryFooterStrFormat { get; set; }
        public TreeList TreeList { get; internal set; }
        public int AbsoluteIndex => TreeList?.Columns.IndexOf(this) ?? -1;
        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                if (value && visibleIndex < 0) visibleIndex = TreeList?.Columns.Count(c => c.Visible && c != this) ?? 0;
                if (!value) visibleIndex = -1;
                TreeList?.OnColumnsChanged();
            }
        }
        public int VisibleIndex
        {
            get => visibleIndex;
            set { visibleIndex = value; visible = value >= 0; TreeList?.OnColumnsChanged(); }
        }
        /// <summary>
        /// Does nothing here. DevExpress resizes the column to fit its content.
        /// </summary>
        public void BestFit() { }
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        readonly TreeList owner;
        public TreeListColumnCollection(TreeList owner) { this.owner = owner; }
        public TreeListColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
        public TreeListColumn ColumnByFieldName(string fieldName) => this[fieldName];
        public TreeListColumn ColumnByName(string name) => this.FirstOrDefault(c => c.Name == name);
        public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn c in columns) Add(c); }
        public TreeListColumn AddField(string fieldName)
        {
            var column = new TreeListColumn { FieldName = fieldName, Name = "col" + fieldName };
            Add(column);
            return column;
        }
        public TreeListColumn AddVisible(string fieldName) { TreeListColumn c = AddField(fieldName); c.Visible = true; return c; }
        protected override void InsertItem(int index, TreeListColumn item) { base.InsertItem(index, item); item.TreeList = owner; owner.OnColumnsChanged(); }
        protected override void RemoveItem(int index) { this[index].TreeList = null; base.RemoveItem(index); owner.OnColumnsChanged(); }
    }
}

namespace DevExpress.XtraTreeList.StyleFormatConditions
{
    /// <summary>A condition under which nodes take an appearance; the stand-in keeps it.</summary>
    public class StyleFormatCondition
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool ApplyToRow { get; set; }
        public TreeListColumn Column { get; set; }
        public DevExpress.XtraGrid.FormatConditionEnum Condition { get; set; }
        public string Expression { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
    }

    public class StyleFormatConditionCollection : Collection<StyleFormatCondition>
    {
        public void AddRange(StyleFormatCondition[] conditions) { foreach (StyleFormatCondition c in conditions) Add(c); }
    }
}

namespace DevExpress.XtraTreeList.Blending
{
    /// <summary>Blending (transparency) of a tree list's look; nothing to draw in the stand-in.</summary>
    public class XtraTreeListBlending : Component
    {
        public TreeList TreeListControl { get; set; }
        public bool Enabled { get; set; }
    }
}
