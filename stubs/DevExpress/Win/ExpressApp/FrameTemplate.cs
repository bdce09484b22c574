// Stand-in for the vendor's Windows window templates (DevExpress.ExpressApp.Win): the form of a
// window: a toolbar with its frame's active actions, the view (a list view's grid, a detail view's
// editors with a caption each), navigation in the main window, and OK and Cancel in a popup window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.XtraGrid;
using DevExpress.XtraLayout;

namespace DevExpress.ExpressApp.Win
{
    internal class FrameTemplate : Form, IFrameTemplate
    {
        readonly WinApplication application;
        readonly Frame frame;
        readonly ToolStrip toolbar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        readonly Panel viewHost = new Panel { Dock = DockStyle.Fill };
        readonly FlowLayoutPanel dialogButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36, Visible = false };
        View view;
        bool closingByFrame, closing;

        public FrameTemplate(WinApplication application, Frame frame)
        {
            this.application = application;
            this.frame = frame;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(viewHost);
            Controls.Add(dialogButtons);
            Controls.Add(toolbar);
            if (frame is Window window)
            {
                window.Closed += (s, e) => { closingByFrame = true; Close(); };
                FormClosing += (s, e) => { if (!closingByFrame && !e.Cancel) e.Cancel = !Run(() => window.Close()); };
            }
            Activated += (s, e) => RefreshList();
        }

        /// <summary>Shows a root list view's objects again from the store (as others may have saved them), unless it has changes of its own.</summary>
        internal void RefreshList()
        {
            if (view is ListView list && list.IsRoot && !list.IsDisposed && list.ObjectSpace != null && !list.ObjectSpace.IsModified)
                Run(() => { list.ObjectSpace.Refresh(); list.Refresh(); });
        }

        /// <summary>Adds the navigation of the main window: a tree of groups and classes that opens a class's navigation item.</summary>
        public void AddNavigation(IEnumerable<IGrouping<string, Type>> groups)
        {
            var tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
            foreach (IGrouping<string, Type> group in groups)
            {
                TreeNode node = tree.Nodes.Add(group.Key);
                foreach (Type type in group) node.Nodes.Add(new TreeNode(CaptionOf(type)) { Tag = type });
            }
            tree.ExpandAll();
            tree.AfterSelect += (s, e) => { if (e.Node.Tag is Type type) Run(() => application.ShowNavigationItem(type)); };
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(tree);
            toolbar.SendToBack();
        }

        string CaptionOf(Type type) => ((Model.ModelApplication)application.Model)[type].Caption;

        /// <summary>Shows the frame's (new) view.</summary>
        public void SetView(View newView)
        {
            if (view != null) { view.SelectionChanged -= OnViewChanged; view.Closed -= OnViewClosed; }
            viewHost.Controls.Clear();
            view = newView;
            if (view == null) { UpdateActions(); return; }
            view.CreateControls();
            Control control = ControlOf(view, frame);
            control.Dock = DockStyle.Fill;
            viewHost.Controls.Add(control);
            if (frame is Window) Text = view.Caption ?? Text;
            view.SelectionChanged += OnViewChanged;
            view.CurrentObjectChanged += OnViewChanged;
            view.Closed += OnViewClosed;
            if (view.ObjectSpace != null) view.ObjectSpace.ObjectChanged += (s, e) => UpdateActions();
            UpdateActions();
        }

        void OnViewChanged(object sender, EventArgs e) => UpdateActions();

        /// <summary>A view closed by the program (Save and Close, Delete) closes the window it is shown in, unless the window is closing already.</summary>
        void OnViewClosed(object sender, EventArgs e)
        {
            if (!(frame is Window window) || window.IsMain || !IsHandleCreated) return;
            BeginInvoke((Action)(() =>
            {
                if (closing || window.IsDisposed) return;
                closing = true;
                window.Close();
            }));
        }

        /// <summary>The control of a view: a list view's grid, or a detail view's editors in a layout.</summary>
        Control ControlOf(View shown, Frame owner)
        {
            if (shown is ListView list)
            {
                Control grid = list.Editor.Control as Control ?? new Label { Text = "" };
                if (list.Editor is GridListEditor gridEditor && gridEditor.GridView != null)
                    gridEditor.GridView.DoubleClick += (s, e) => ProcessCurrentObject(owner);
                if (list.Editor is TreeListEditors.Win.TreeListEditor treeEditor && treeEditor.TreeList != null)
                    treeEditor.TreeList.DoubleClick += (s, e) => ProcessCurrentObject(owner);
                return grid;
            }
            if (shown is WinDetailView detail)
                foreach (KeyValuePair<ListPropertyEditor, ToolStrip> nested in detail.NestedToolbars)
                    if (nested.Key.Frame != null) nested.Key.Frame.SetTemplate(new NestedTemplate(this, nested.Key.Frame, nested.Value));
            return shown.Control as Control ?? new Label { Text = shown.Caption };
        }

        void ProcessCurrentObject(Frame owner)
        {
            SimpleAction action = owner.GetController<ListViewProcessCurrentObjectController>()?.ProcessCurrentObjectAction;
            if (action != null) Run(() => action.DoExecute());
        }

        /// <summary>Rebuilds the toolbar (and a popup's OK and Cancel) from the frame's active actions.</summary>
        public void UpdateActions()
        {
            FillToolbar(toolbar, frame, dialogButtons);
        }

        internal void FillToolbar(ToolStrip bar, Frame owner, FlowLayoutPanel buttons)
        {
            bar.Items.Clear();
            buttons?.Controls.Clear();
            foreach (ActionBase action in owner.Actions.ToList())
            {
                action.UpdateState();
                if (!action.Active) continue;
                if (buttons != null && action.Controller is DialogController dialog && (action == dialog.AcceptAction || action == dialog.CancelAction))
                {
                    var button = new Button { Text = action.Caption ?? action.Id, Enabled = action.Enabled, AutoSize = true };
                    SimpleAction simple = (SimpleAction)action;
                    button.Click += (s, e) => Run(() => simple.DoExecute());
                    buttons.Controls.Add(button);
                    continue;
                }
                ToolStripItem item = ItemFor(action);
                if (item == null) continue;
                item.Enabled = action.Enabled;
                item.ToolTipText = action.ToolTip;
                bar.Items.Add(item);
            }
            if (buttons != null) buttons.Visible = buttons.Controls.Count > 0;
            bar.Visible = bar.Items.Count > 0;
        }

        /// <summary>A toolbar entry that runs the action when clicked; none for a choice action without items.</summary>
        ToolStripItem ItemFor(ActionBase action)
        {
            string caption = action.Caption ?? action.Id;
            switch (action)
            {
                case SingleChoiceAction choice:
                    var menu = new ToolStripDropDownButton(caption);
                    foreach (ChoiceActionItem choiceItem in choice.Items.Where(i => i.Active))
                        menu.DropDownItems.Add(MenuItemFor(choice, choiceItem));
                    return menu.DropDownItems.Count == 0 ? null : menu;
                case ParametrizedAction parametrized:
                    var host = new ToolStripTextBox { ToolTipText = caption };
                    host.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) Run(() => parametrized.DoExecute(ParameterValue(parametrized, host.Text))); };
                    var go = new ToolStripSplitButton(caption);
                    go.ButtonClick += (s, e) => Run(() => parametrized.DoExecute(ParameterValue(parametrized, host.Text)));
                    go.DropDownItems.Add(new ToolStripControlHost(host.Control));
                    return go;
                case PopupWindowShowAction popup:
                    return new ToolStripButton(caption, null, (s, e) => Run(() => popup.DoExecute()));
                case SimpleAction simple:
                    return new ToolStripButton(caption, null, (s, e) => Run(() => simple.DoExecute()));
                default:
                    return new ToolStripLabel(caption);
            }
        }

        ToolStripMenuItem MenuItemFor(SingleChoiceAction action, ChoiceActionItem choiceItem)
        {
            var entry = new ToolStripMenuItem(choiceItem.Caption) { Enabled = choiceItem.Enabled };
            foreach (ChoiceActionItem child in choiceItem.Items.Where(i => i.Active)) entry.DropDownItems.Add(MenuItemFor(action, child));
            if (entry.DropDownItems.Count == 0) entry.Click += (s, e) => Run(() => action.DoExecute(choiceItem));
            return entry;
        }

        static object ParameterValue(ParametrizedAction action, string text) =>
            Editors.DXPropertyEditor.ConvertValue(text, action.ValueType ?? typeof(string));

        /// <summary>Runs a step of the user's; an error is shown in a message box. True when it ran without one.</summary>
        internal bool Run(Action step) => Run(() => { step(); return true; });

        internal bool Run(Func<bool> step)
        {
            try { return step(); }
            catch (Exception e) { application.HandleException(e); return false; }
            finally { if (!IsDisposed) UpdateActions(); }
        }

        /// <summary>The template of a nested frame (a collection in a detail view): its actions in the collection's toolbar.</summary>
        class NestedTemplate : IFrameTemplate
        {
            readonly FrameTemplate owner;
            readonly Frame nested;
            readonly ToolStrip bar;
            public NestedTemplate(FrameTemplate owner, Frame nested, ToolStrip bar)
            {
                this.owner = owner; this.nested = nested; this.bar = bar;
            }
            void Watch(View shown)
            {
                shown.SelectionChanged += (s, e) => owner.FillToolbar(bar, nested, null);
                if (shown is ListView list && list.Editor is GridListEditor grid && grid.GridView != null)
                    grid.GridView.DoubleClick += (s, e) => owner.ProcessCurrentObject(nested);
            }
            public void SetView(View view) { if (view != null) Watch(view); owner.FillToolbar(bar, nested, null); }
        }
    }
}
