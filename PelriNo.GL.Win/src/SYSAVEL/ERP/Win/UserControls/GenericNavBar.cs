/*
 * Shows a form's commands as link labels in a single top-down column. The constructor creates the
 * nine standard items without actions. A form makes an item appear by setting its Action, and
 * Register adds items bound to an XAF SimpleAction. The links are rebuilt from NavButtons whenever
 * the bar becomes visible or SetEditing is called, so an action set later only shows at the next
 * rebuild. A click calls PerformClick, which runs the action only while the item's NavBarItem is
 * enabled.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraNavBar;
using SYSAVEL.ERP.Sys.Utils.AccessRight;

namespace SYSAVEL.ERP.Win.UserControls
{
    /// <summary>
    /// The navigation bar of a form: its standard commands (New, Edit, Delete, Save, Cancel,
    /// Refresh, Inquiry, Print, Close, named "new_btn" to "close_btn") and any links added, each
    /// shown as a link when it has an action.
    /// </summary>
    public class GenericNavBar : UserControl
    {
        /// <summary>
        /// With wrapping off, all links stay in one column; a long list runs past the bottom
        /// instead of starting a second column.
        /// </summary>
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        /// <summary>
        /// Starts true, so items marked ShowOnEditOnly are shown until SetEditing(false) is called.
        /// </summary>
        private bool _editing = true;

        public GenericNavBar()
        {
            Controls.Add(_panel);
            NavItemNew = AddStandard("New", "new_btn");
            NavItemEdit = AddStandard("Edit", "edit_btn");
            NavItemDelete = AddStandard("Delete", "delete_btn");
            NavItemSave = AddStandard("Save", "save_btn");
            NavItemCancel = AddStandard("Cancel", "cancel_btn");
            NavItemRefresh = AddStandard("Refresh", "refresh_btn");
            NavItemInquiry = AddStandard("Inquiry", "inquiry_btn");
            NavItemPrint = AddStandard("Print", "print_btn");
            NavItemClose = AddStandard("Close", "close_btn");
        }

        public SysavelNavBarItemCollection NavButtons { get; } = new SysavelNavBarItemCollection();

        public SysavelNavBarItem NavItemNew { get; }
        public SysavelNavBarItem NavItemEdit { get; }
        public SysavelNavBarItem NavItemDelete { get; }
        public SysavelNavBarItem NavItemSave { get; }
        public SysavelNavBarItem NavItemCancel { get; }
        public SysavelNavBarItem NavItemRefresh { get; }
        public SysavelNavBarItem NavItemInquiry { get; }
        public SysavelNavBarItem NavItemPrint { get; }
        public SysavelNavBarItem NavItemClose { get; }

        public string ContainerId { get; set; }

        public Control DockParent { get; set; }

        /// <summary>
        /// Standard items have no right name and no action; their name lets a form find them, as in
        /// NavButtons["save_btn"].
        /// </summary>
        private SysavelNavBarItem AddStandard(string caption, string name)
        {
            var item = new SysavelNavBarItem(new NavBarItem { Caption = caption, Name = name }, null);
            NavButtons.Add(item);
            return item;
        }

        /// <summary>
        /// The returned link is neither added to NavButtons nor placed on the panel, so the bar
        /// itself never shows it.
        /// </summary>
        public NavBarItemLink AddLinkButton(string caption, Image image)
        {
            return new NavBarItemLink(new NavBarItem { Caption = caption, SmallImage = image });
        }

        public NavBarItemLink AddLinkButton(string caption, Image image, int position)
        {
            return AddLinkButton(caption, image);
        }

        /// <summary>
        /// Adds a link that runs an application action.
        /// </summary>
        public void Register(SimpleAction action)
        {
            // The caption is read once here; the link keeps the caption the action had at
            // registration.
            var item = new SysavelNavBarItem(new NavBarItem { Caption = action.Caption }, null)
            {
                // The handler given to BaseAction calls the XAF action's DoExecute, so
                // PerformClick on this item runs that action.
                Action = new BaseAction(null, null, null, (s, e) => action.DoExecute())
            };
            // A registered item only appears at the next rebuild, from OnVisibleChanged or
            // SetEditing.
            NavButtons.Add(item);
        }

        public void SetEditing(bool editing)
        {
            _editing = editing;
            RefreshLinks();
        }

        /// <summary>
        /// The links are laid out when the bar is shown, after the form has set the actions.
        /// </summary>
        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                RefreshLinks();
        }

        private void RefreshLinks()
        {
            // Clearing first keeps a rebuild from adding the links a second time.
            _panel.Controls.Clear();
            // Items without an action are skipped, and ShowOnEditOnly items are skipped while not
            // editing; Save with an action and ShowOnEditOnly shows after SetEditing(true) and
            // disappears after SetEditing(false).
            foreach (var button in NavButtons.Where(o => o.Action != null && (_editing || !o.ShowOnEditOnly)))
            {
                var link = new LinkLabel { Text = button.BarItem.Caption, AutoSize = true };
                // Each iteration's variable is captured separately, so every link clicks its own
                // item.
                link.LinkClicked += (s, e) => button.PerformClick();
                _panel.Controls.Add(link);
            }
        }
    }
}
