// Stand-in for the vendor's layout control (DevExpress.XtraLayout): LayoutControl is a Panel that
// keeps its items' tree (groups, items, tabs) as the designer files build it; the designer already
// places each control, and the stand-in adds each item's caption as a label, hides the items that
// are not visible and lets tabbed groups switch their pages.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }
    public enum LayoutType { Horizontal, Vertical }

    /// <summary>Padding of a layout item.</summary>
    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize }
    public enum TextAlignModeGroup { UseParentOptions, AlignLocal, AlignWithChildren, AutoSize, CustomSize }

    /// <summary>An item of a layout: its place, size, caption and visibility.</summary>
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        LayoutVisibility visibility;
        string text;
        public string Name { get; set; }
        public string Text { get => text ?? Name; set => text = value; }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public int Width { get => Size.Width; set => Size = new Size(value, Size.Height); }
        public int Height { get => Size.Height; set => Size = new Size(Size.Width, value); }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public Locations TextLocation { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public Utils.Padding Padding { get; set; }
        public Utils.Padding Spacing { get; set; }
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public bool AllowHotTrack { get; set; }
        public bool AllowHtmlStringInCaption { get; set; }
        public string OptionsToolTip { get; set; }
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();
        public object Tag { get; set; }
        public LayoutControlGroup Parent { get; internal set; }
        public LayoutControl Owner => Parent?.OwnerControl ?? (this as LayoutControlGroup)?.OwnerControl;
        public LayoutVisibility Visibility
        {
            get => visibility;
            set { visibility = value; Owner?.ApplyVisibility(); }
        }
        public bool Visible => visibility != LayoutVisibility.Never && (Parent == null || Parent.Visible && Parent.IsShownChild(this));
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>An item that holds one control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; }
        public Control Control { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        /// <summary>Whether the item's control shows (its caption stays).</summary>
        public bool ContentVisible { get => Control?.Visible ?? true; set { if (Control != null) Control.Visible = value; } }
        internal Label CaptionLabel { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem { }
    public class SimpleSeparator : BaseLayoutItem { }
    public class SimpleLabelItem : BaseLayoutItem { }
    public class SplitterItem : BaseLayoutItem { }

    public class LayoutGroupItemCollection : Collection<BaseLayoutItem>
    {
        readonly LayoutControlGroup group;
        internal LayoutGroupItemCollection(LayoutControlGroup group) { this.group = group; }
        public void AddRange(BaseLayoutItem[] items) { foreach (BaseLayoutItem i in items) Add(i); }
        public BaseLayoutItem FindByName(string name) => this.FirstOrDefault(i => i.Name == name);
        protected override void InsertItem(int index, BaseLayoutItem item) { base.InsertItem(index, item); if (group != null) item.Parent = group; }
    }

    /// <summary>A group of layout items.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup() { Items = new LayoutGroupItemCollection(this); }
        public LayoutGroupItemCollection Items { get; }
        public bool GroupBordersVisible { get; set; } = true;
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool ExpandButtonVisible { get; set; }
        /// <summary>
        /// Only stored in this stub: Visible and ApplyVisibility never read it, so a group set to
        /// collapsed still shows its items, whereas in DevExpress a group with Expanded false hides
        /// its content.
        /// </summary>
        public bool Expanded { get; set; } = true;
        public LayoutType DefaultLayoutType { get; set; }
        public TextAlignModeGroup TextAlignMode { get; set; }
        internal LayoutControl OwnerControl { get; set; }
        internal virtual bool IsShownChild(BaseLayoutItem item) => true;

        public LayoutControlItem AddItem(string text, Control control)
        {
            var item = new LayoutControlItem { Text = text, Control = control };
            Items.Add(item);
            Owner?.Controls.Add(control);
            return item;
        }
        public LayoutControlItem AddItem() { var item = new LayoutControlItem(); Items.Add(item); return item; }
        public LayoutControlGroup AddGroup(string text) { var group = new LayoutControlGroup { Text = text }; Items.Add(group); return group; }
        public TabbedControlGroup AddTabbedGroup() { var group = new TabbedControlGroup(); Items.Add(group); return group; }

        /// <summary>This group and every item below it.</summary>
        internal IEnumerable<BaseLayoutItem> AllItems()
        {
            foreach (BaseLayoutItem item in Items)
            {
                yield return item;
                if (item is LayoutControlGroup group) foreach (BaseLayoutItem child in group.AllItems()) yield return child;
                if (item is TabbedControlGroup tabs)
                    foreach (LayoutControlGroup page in tabs.TabPages)
                    {
                        yield return page;
                        foreach (BaseLayoutItem child in page.AllItems()) yield return child;
                    }
            }
        }
    }

    public class TabbedGroupPageCollection : Collection<LayoutControlGroup>
    {
        readonly TabbedControlGroup owner;
        internal TabbedGroupPageCollection(TabbedControlGroup owner) { this.owner = owner; }
        public void AddRange(BaseLayoutItem[] pages) { foreach (LayoutControlGroup p in pages.OfType<LayoutControlGroup>()) Add(p); }
        protected override void InsertItem(int index, LayoutControlGroup item) { base.InsertItem(index, item); item.Parent = owner; }
    }

    /// <summary>A group whose pages show one at a time.</summary>
    public class TabbedControlGroup : LayoutControlGroup
    {
        LayoutControlGroup selected;
        public TabbedControlGroup() { TabPages = new TabbedGroupPageCollection(this); }
        public TabbedGroupPageCollection TabPages { get; }
        /// <summary>
        /// This stub ignores the value: ShowCaptions builds a radio-button header for every tabbed
        /// group that has pages, whereas in DevExpress setting it to False hides the tab header.
        /// </summary>
        public DefaultBoolean ShowTabHeader { get; set; }
        public LayoutControlGroup SelectedTabPage
        {
            get => selected ?? TabPages.FirstOrDefault();
            set { selected = value; Owner?.ApplyVisibility(); SelectedPageChanged?.Invoke(this, EventArgs.Empty); }
        }
        public int SelectedTabPageIndex
        {
            get => TabPages.IndexOf(SelectedTabPage);
            set => SelectedTabPage = value >= 0 && value < TabPages.Count ? TabPages[value] : null;
        }
        public event EventHandler SelectedPageChanged;
        internal override bool IsShownChild(BaseLayoutItem item) => !(item is LayoutControlGroup) || !TabPages.Contains((LayoutControlGroup)item) || item == SelectedTabPage;
        internal FlowLayoutPanel Header { get; set; }
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
        public bool ShowPropertyGrid { get; set; }
    }
    /// <summary>
    /// Both flags are only stored in this stub and nothing here changes focus or tab order because
    /// of them, whereas in DevExpress EnableAutoTabOrder makes the layout set its controls' tab
    /// order.
    /// </summary>
    public class OptionsFocus { public bool AllowFocusReadonlyEditors { get; set; } = true; public bool EnableAutoTabOrder { get; set; } = true; }
    /// <summary>
    /// These options are only stored in this stub and change nothing it draws.
    /// </summary>
    public class LayoutOptionsView { public bool UseDefaultDragAndDropRendering { get; set; } = true; public bool ShareLookAndFeelWithChildren { get; set; } = true; }

    /// <summary>Brings an item's control into view.</summary>
    public class LayoutFocusHelper
    {
        readonly LayoutControl owner;
        internal LayoutFocusHelper(LayoutControl owner) { this.owner = owner; }
        public void PlaceItemIntoView(BaseLayoutItem item)
        {
            for (BaseLayoutItem i = item; i?.Parent != null; i = i.Parent)
                if (i.Parent is TabbedControlGroup tabs && i is LayoutControlGroup page) tabs.SelectedTabPage = page;
            if (item is LayoutControlItem ci && ci.Control != null) owner.ScrollControlIntoView(ci.Control);
        }
    }

    /// <summary>A layout of controls over a Panel.</summary>
    public class LayoutControl : Panel, ISupportInitialize
    {
        LayoutControlGroup root;
        public LayoutControl() { AutoScroll = true; FocusHelper = new LayoutFocusHelper(this); }
        /// <summary>Validates the focused editor of the layout's form, so its value is written; false when it is refused.</summary>
        public bool Validate() => !(FindForm() is Form form) || form.Validate();
        public LayoutControlGroup Root
        {
            get => root;
            set { root = value; if (value != null) value.OwnerControl = this; }
        }
        public List<BaseLayoutItem> Items => root == null ? new List<BaseLayoutItem>() : new[] { (BaseLayoutItem)root }.Concat(root.AllItems()).ToList();
        public LayoutGroupItemCollection HiddenItems { get; } = new LayoutGroupItemCollection(null);
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();
        public OptionsFocus OptionsFocus { get; } = new OptionsFocus();
        public LayoutOptionsView OptionsView { get; } = new LayoutOptionsView();
        /// <summary>
        /// Only stored in this stub: no customization menu or form opens, whereas in DevExpress
        /// this setting lets the user open the customization form at runtime.
        /// </summary>
        public bool AllowCustomization { get; set; } = true;
        public LayoutFocusHelper FocusHelper { get; }
        /// <summary>The control of this layout that has the focus; the layout itself when none has.</summary>
        public Control ActiveControl
        {
            get
            {
                Control active = FindForm()?.ActiveControl;
                while (active is ContainerControl container && container.ActiveControl != null) active = container.ActiveControl;
                return active != null && Contains(active) ? active : this;
            }
            set => value?.Focus();
        }
        public object DataSource { get; set; }
        public void BeginUpdate() => SuspendLayout();
        public void EndUpdate() { ResumeLayout(true); ApplyVisibility(); }
        public LayoutControlItem GetItemByControl(Control control) => Items.OfType<LayoutControlItem>().FirstOrDefault(i => i.Control == control);
        public void BestFit() { }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ShowCaptions();
            ApplyVisibility();
        }

        /// <summary>Adds a label with each visible item caption to the left of (or above) its control.</summary>
        void ShowCaptions()
        {
            foreach (LayoutControlItem item in Items.OfType<LayoutControlItem>())
            {
                Control control = item.Control;
                if (control == null || !item.TextVisible || string.IsNullOrEmpty(item.Text) || item.CaptionLabel != null || control.Parent != this) continue;
                int width = Math.Max(item.TextSize.Width, TextRenderer.MeasureText(item.Text, Font).Width + 4);
                var label = new Label { Text = item.Text, AutoSize = false, Width = width, Height = Math.Max(16, item.TextSize.Height), TextAlign = ContentAlignment.MiddleLeft };
                if (item.TextLocation == Locations.Top) label.Location = new Point(control.Left, control.Top - label.Height);
                else if (item.TextLocation == Locations.Right) label.Location = new Point(control.Right + item.TextToControlDistance, control.Top);
                else label.Location = new Point(Math.Max(0, control.Left - width - item.TextToControlDistance), control.Top);
                item.CaptionLabel = label;
                Controls.Add(label);
            }
            foreach (TabbedControlGroup tabs in Items.OfType<TabbedControlGroup>())
            {
                if (tabs.Header != null || tabs.TabPages.Count == 0) continue;
                var header = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Location = TabHeaderLocation(tabs), WrapContents = false };
                foreach (LayoutControlGroup page in tabs.TabPages)
                {
                    var button = new RadioButton { Text = page.Text, Appearance = Appearance.Button, AutoSize = true, Checked = page == tabs.SelectedTabPage, Tag = page };
                    button.CheckedChanged += (s, e) => { if (button.Checked) tabs.SelectedTabPage = (LayoutControlGroup)button.Tag; };
                    header.Controls.Add(button);
                }
                tabs.Header = header;
                Controls.Add(header);
                header.BringToFront();
            }
        }

        /// <summary>Places a tab header just above the topmost control of the selected page.</summary>
        Point TabHeaderLocation(TabbedControlGroup tabs)
        {
            Control[] controls = (tabs.SelectedTabPage?.AllItems() ?? Enumerable.Empty<BaseLayoutItem>()).OfType<LayoutControlItem>()
                .Select(i => i.Control).Where(c => c != null && c.Parent == this).ToArray();
            if (controls.Length == 0) return new Point(tabs.Location.X, tabs.Location.Y);
            return new Point(Math.Max(0, controls.Min(c => c.Left) - 20), Math.Max(0, controls.Min(c => c.Top) - 30));
        }

        /// <summary>Shows the controls of visible items (and selected tab pages) only.</summary>
        internal void ApplyVisibility()
        {
            foreach (LayoutControlItem item in Items.OfType<LayoutControlItem>())
            {
                bool visible = item.Visible && !HiddenItems.Contains(item);
                if (item.Control != null && item.Control.Parent == this) item.Control.Visible = visible;
                if (item.CaptionLabel != null) item.CaptionLabel.Visible = visible;
            }
            foreach (LayoutControlItem hidden in HiddenItems.OfType<LayoutControlItem>())
                if (hidden.Control != null) hidden.Control.Visible = false;
        }
    }
}

namespace DevExpress.XtraDataLayout
{
    /// <summary>A layout control that the designer fills from a data source.</summary>
    public class DataLayoutControl : DevExpress.XtraLayout.LayoutControl
    {
    }
}
