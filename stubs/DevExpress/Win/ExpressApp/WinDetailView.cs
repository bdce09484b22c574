// Stand-in for the vendor's Windows detail view layout (DevExpress.ExpressApp.Win): a detail view
// whose control is a layout control with one row a visible editor, under its caption; a collection's
// list takes the full width with a toolbar of its own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.XtraLayout;

namespace DevExpress.ExpressApp.Win
{
    internal class WinDetailView : DetailView
    {
        public WinDetailView(IModelDetailView model, IObjectSpace objectSpace, object obj, XafApplication application, bool isRoot)
            : base(model, objectSpace, obj, application, isRoot)
        {
            // A change the current object reports (a computed amount set by itself) is shown: each editor
            // whose value differs from its member's reads it again.
            if (objectSpace != null)
                objectSpace.ObjectChanged += (s, e) =>
                {
                    if (IsControlCreated && e.Object == CurrentObject)
                        foreach (PropertyEditor editor in GetItems<PropertyEditor>().Where(i => !Equals(i.ControlValue, i.PropertyValue))) editor.ReadValue();
                };
        }

        /// <summary>The toolbar of each collection's nested list, for the window to fill with the nested frame's actions.</summary>
        public Dictionary<ListPropertyEditor, ToolStrip> NestedToolbars { get; } = new Dictionary<ListPropertyEditor, ToolStrip>();

        protected override object CreateControlsCore()
        {
            base.CreateControlsCore();
            var layout = new LayoutControl { Root = new LayoutControlGroup { Name = "Root" } };
            const int captionWidth = 170, left = captionWidth + 16;
            int top = 8;
            foreach (ViewItem item in Items.Where(i => i.Visibility != ViewItemVisibility.Hide))
            {
                if (!(item.Control is Control control)) continue;
                var layoutItem = new LayoutControlItem { Name = item.Id, Text = item.Caption ?? item.Id, Control = control, TextSize = new Size(captionWidth, 20) };
                layout.Root.Items.Add(layoutItem);
                if (item is ListPropertyEditor list)
                {
                    var panel = new Panel { Left = 8, Top = top + 22, Width = 760, Height = 220, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
                    var toolbar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top };
                    control.Dock = DockStyle.Fill;
                    panel.Controls.Add(control);
                    panel.Controls.Add(toolbar);
                    layout.Controls.Add(new Label { Text = layoutItem.Text, Left = 8, Top = top, AutoSize = true });
                    layoutItem.TextVisible = false;
                    layout.Controls.Add(panel);
                    NestedToolbars[list] = toolbar;
                    top += panel.Height + 30;
                }
                else
                {
                    control.Left = left;
                    control.Top = top;
                    control.Width = Math.Max(control.Width, 260);
                    layout.Controls.Add(control);
                    top += Math.Max(control.Height, 20) + 8;
                }
            }
            LayoutManager = new WinLayoutManager(layout, this);
            return layout;
        }
    }
}
