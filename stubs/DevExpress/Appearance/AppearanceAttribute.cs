// Stand-in for the vendor's conditional appearance (DevExpress.ExpressApp.ConditionalAppearance):
// the Appearance rule declared on a class or a member, holding what it sets and where.
using System;
using System.Drawing;
using DevExpress.ExpressApp.Editors;

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    public enum AppearanceItemType { ViewItem, Action, LayoutItem }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class AppearanceAttribute : Attribute
    {
        private bool? enabled;
        private ViewItemVisibility? visibility;
        private FontStyle? fontStyle;

        public AppearanceAttribute(string id) { Id = id; }
        public AppearanceAttribute(string id, string criteria) : this(id) { Criteria = criteria; }
        public AppearanceAttribute(string id, AppearanceItemType appearanceItemType, string criteria) : this(id, criteria)
        {
            AppearanceItemType = appearanceItemType.ToString();
        }

        public string Id { get; }
        public string Criteria { get; set; }
        /// <summary>"ViewItem" (the default), "Action" or "LayoutItem".</summary>
        public string AppearanceItemType { get; set; } = ConditionalAppearance.AppearanceItemType.ViewItem.ToString();
        /// <summary>Item ids separated by ';' ("*" for all); a member rule without them targets its member.</summary>
        public string TargetItems { get; set; }
        /// <summary>"Any", "DetailView", "ListView" or view ids, separated by ';'.</summary>
        public string Context { get; set; } = "Any";
        public int Priority { get; set; }
        public string FontColor { get; set; }
        public string BackColor { get; set; }
        public bool Enabled { get => enabled ?? true; set => enabled = value; }
        public ViewItemVisibility Visibility { get => visibility ?? ViewItemVisibility.Show; set => visibility = value; }
        public FontStyle FontStyle { get => fontStyle ?? FontStyle.Regular; set => fontStyle = value; }

        internal bool? EnabledValue => enabled;
        internal ViewItemVisibility? VisibilityValue => visibility;
        internal FontStyle? FontStyleValue => fontStyle;
    }
}
