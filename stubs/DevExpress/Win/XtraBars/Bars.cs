// Stand-in for the vendor's bars and menus (DevExpress.XtraBars): bar items and pop-up menus, shown
// as Windows Forms context menus; clicking a menu entry raises the item's ItemClick.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command of a bar or menu.</summary>
    public class BarItem : Component
    {
        public string Caption { get; set; } = "";
        public string Name { get; set; }
        public int Id { get; set; }
        public bool Enabled { get; set; } = true;
        public BarItemVisibility Visibility { get; set; }
        public string Hint { get; set; }
        public int ImageIndex { get; set; } = -1;
        public Image Glyph { get; set; }
        public object Tag { get; set; }
        public BarManager Manager { get; set; }
        public event ItemClickEventHandler ItemClick;
        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this, null));

        /// <summary>A menu entry for this item, built when a menu opens.</summary>
        internal virtual ToolStripItem CreateMenuItem()
        {
            // The entry is visible for OnlyInCustomizing and OnlyInRuntime alike, unlike
            // DevExpress, where an OnlyInCustomizing item is hidden at run time. Glyph and
            // ImageIndex are not carried into the entry either, while DevExpress menus show the
            // item's image.
            var entry = new ToolStripMenuItem(Caption) { Enabled = Enabled, Visible = Visibility != BarItemVisibility.Never, Tag = this };
            entry.Click += (s, e) => PerformClick();
            return entry;
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
        public int GroupIndex { get; set; }
        public bool Down { get; set; }
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo : Collection<LinkPersistInfo>
    {
        public void AddRange(LinkPersistInfo[] links) { foreach (LinkPersistInfo l in links) Add(l); }
    }

    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        public BarItemLink Add(BarItem item) { var link = new BarItemLink(item, false); Add(link); return link; }
        public BarItemLink Add(BarItem item, bool beginGroup) { var link = new BarItemLink(item, beginGroup); Add(link); return link; }
    }

    /// <summary>Shared menu building of sub items and pop-up menus.</summary>
    internal static class MenuBuilder
    {
        public static IEnumerable<BarItemLink> Links(LinksInfo persisted, BarItemLinkCollection links) =>
            persisted.Select(p => new BarItemLink(p.Item, p.BeginGroup)).Concat(links);

        public static void Fill(ToolStripItemCollection target, IEnumerable<BarItemLink> links)
        {
            target.Clear();
            foreach (BarItemLink link in links)
            {
                if (link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(link.Item.CreateMenuItem());
            }
        }
    }

    public class BarSubItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public void AddItems(BarItem[] items) { foreach (BarItem i in items) ItemLinks.Add(i); }
        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        internal override ToolStripItem CreateMenuItem()
        {
            var entry = (ToolStripMenuItem)base.CreateMenuItem();
            MenuBuilder.Fill(entry.DropDownItems, MenuBuilder.Links(LinksPersistInfo, ItemLinks));
            return entry;
        }
    }

    public class BarItems : Collection<BarItem>
    {
        public void AddRange(BarItem[] items) { foreach (BarItem i in items) Add(i); }
        public BarItem FindById(int id) => this.FirstOrDefault(i => i.Id == id);
    }

    /// <summary>The holder of a form's bars, items and pop-up menus.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { }
        public BarManager(IContainer container) { container.Add(this); }
        public Control Form { get; set; }
        public BarItems Items { get; } = new BarItems();
        public Collection<BarDockControl> DockControls { get; } = new Collection<BarDockControl>();
        public int MaxItemId { get; set; }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public void SetPopupContextMenu(Control control, PopupMenu menu) => control.ContextMenuStrip = menu?.Strip;
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The place where bars dock; empty in the stand-in.</summary>
    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    /// <summary>A pop-up menu of bar items, shown as a ContextMenuStrip.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu() { Strip.Opening += OnOpening; }
        public PopupMenu(IContainer container) : this() { container.Add(this); }
        internal ContextMenuStrip Strip { get; } = new ContextMenuStrip();
        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public event CancelEventHandler BeforePopup;
        public void AddItems(BarItem[] items) { foreach (BarItem i in items) ItemLinks.Add(i); }
        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void ShowPopup(Point screenPoint) => Strip.Show(screenPoint);
        public void HidePopup() => Strip.Close();
        void OnOpening(object sender, CancelEventArgs e)
        {
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            MenuBuilder.Fill(Strip.Items, MenuBuilder.Links(LinksPersistInfo, ItemLinks));
            if (Strip.Items.Count == 0) { Strip.Items.Add(new ToolStripSeparator()); e.Cancel = true; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Alerter
{
    /// <summary>The caption and text of an alert.</summary>
    public class AlertInfo
    {
        public AlertInfo(string caption, string text) { Caption = caption; Text = text; }
        public string Caption { get; set; }
        public string Text { get; set; }
    }
}

namespace DevExpress.XtraNavBar
{
    public class NavBarLinkEventArgs : EventArgs
    {
        public NavBarLinkEventArgs(NavBarItemLink link) { Link = link; }
        public NavBarItemLink Link { get; }
    }
    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    /// <summary>A command of a navigation bar.</summary>
    public class NavBarItem : Component
    {
        public NavBarItem() { }
        public NavBarItem(string caption) { Caption = caption; }
        public string Caption { get; set; } = "";
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public Image SmallImage { get; set; }
        public object Tag { get; set; }
        public event NavBarLinkEventHandler LinkClicked;
        public void PerformClick(NavBarItemLink link) => LinkClicked?.Invoke(this, new NavBarLinkEventArgs(link));
    }

    public class NavBarItemLink
    {
        public NavBarItemLink(NavBarItem item) { Item = item; }
        public NavBarItem Item { get; }
        public string Caption => Item.Caption;
        public void PerformClick() => Item.PerformClick(this);
    }
}
