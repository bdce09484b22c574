using System.Collections.Generic;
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
    /// Refresh, Inquiry, Print, Close) and any links added, each shown as a link when it has an
    /// action.
    /// </summary>
    public class GenericNavBar : UserControl
    {
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private bool _editing = true;

        public GenericNavBar()
        {
            Controls.Add(_panel);
            NavItemNew = AddStandard("New");
            NavItemEdit = AddStandard("Edit");
            NavItemDelete = AddStandard("Delete");
            NavItemSave = AddStandard("Save");
            NavItemCancel = AddStandard("Cancel");
            NavItemRefresh = AddStandard("Refresh");
            NavItemInquiry = AddStandard("Inquiry");
            NavItemPrint = AddStandard("Print");
            NavItemClose = AddStandard("Close");
        }

        public List<SysavelNavBarItem> NavButtons { get; } = new List<SysavelNavBarItem>();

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

        private SysavelNavBarItem AddStandard(string caption)
        {
            var item = new SysavelNavBarItem(new NavBarItem { Caption = caption }, null);
            NavButtons.Add(item);
            return item;
        }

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
            var item = new SysavelNavBarItem(new NavBarItem { Caption = action.Caption }, null)
            {
                Action = new BaseAction(null, null, null, (s, e) => action.DoExecute())
            };
            NavButtons.Add(item);
        }

        public void SetEditing(bool editing)
        {
            _editing = editing;
            RefreshLinks();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            RefreshLinks();
        }

        private void RefreshLinks()
        {
            _panel.Controls.Clear();
            foreach (var button in NavButtons.Where(o => o.Action != null && (_editing || !o.ShowOnEditOnly)))
            {
                var link = new LinkLabel { Text = button.Item.Caption, AutoSize = true };
                link.LinkClicked += (s, e) => button.PerformClick();
                _panel.Controls.Add(link);
            }
        }
    }
}
