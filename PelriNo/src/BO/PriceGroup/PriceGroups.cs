/*
 * Stores a price group: a code and description that owns a set of customer pricing rules and links
 * to the customers placed in it. DebtorPricingRules is the other side of
 * DebtorPricingRules.PriceGroup and is aggregated, so its rules are edited with the group and
 * deleted along with it. Debtors links customers through a separate association. Message is a
 * transient text shown in red bold.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.ValidationRules;
using System.ComponentModel;
using System.Drawing;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.PriceGroup
{
    /// <summary>
    /// GroupCode serves both as the default display text and as the friendly key, and the class is
    /// cloneable.
    /// </summary>
    [SysaVelModule(ModuleValue.TSMS)]
    [NavigationItem("Stocks")]
    [VisibleInReports]
    [ImageName("BO_PriceGroups")]
    [DefaultClassOptions]
    [ModelDefault("IsCloneable", "True")]
    [DefaultProperty("GroupCode")]
    [FriendlyKeyProperty("GroupCode")]
    [RuleObjectNotInUse("DebtorPricingRules")]
    public class PriceGroups : XPBaseObject, INotifyMessage
    {
        public PriceGroups(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        private int fId;
        [Key(true)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }

        private string fGroupCode;
        /// <summary>
        /// The code is required, unique and at most 20 characters. It is not copied when cloning,
        /// so each clone needs a new code.
        /// </summary>
        [Size(20)]
        [RuleUniqueValue]
        [RuleRequiredField()]
        [NonCloneable()]
        [ExcelTemplateMember()]
        public string GroupCode
        {
            get => fGroupCode;
            set => SetPropertyValue(nameof(GroupCode), ref fGroupCode, value);
        }
        private string fDescription;
        [ExcelTemplateMember()]
        public string Description
        {
            get => fDescription;
            set { SetPropertyValue(nameof(Description), ref fDescription, value); }
        }
        /// <summary>
        /// Only stored here; its display name ties it to applying pricing rules.
        /// </summary>
        private bool fShowToEveryone;
        /// <summary>
        /// This property is wired through SetPropertyValue.
        /// </summary>
        [DisplayName("Show To Everyone in Apply Pricing Rules")]
        [VisibleInListView(false)]
        public bool ShowToEveryone
        {
            get => fShowToEveryone;
            set => SetPropertyValue(nameof(ShowToEveryone), ref fShowToEveryone, value);
        }

        [SysaVelMultipleModuleMember(ModuleValue.TSMS, ModuleValue3.DMS)]
        [ExcelTemplateMember()]
        [Association("PriceGroup-DebtorPricingRules"), Aggregated]
        [DisplayName("Customer Price")]
        public XPCollection<DebtorPricingRules> DebtorPricingRules { get { return GetCollection<DebtorPricingRules>(nameof(DebtorPricingRules)); } }
        [DisplayName("Customers")]
        [Association("PriceGroup-Debtors")]
        public XPCollection<Debtors> Debtors { get { return GetCollection<Debtors>(nameof(Debtors)); } }

        /// <summary>
        /// Never saved and hidden in both views; it holds text only for the lifetime of the object.
        /// </summary>
        [NonPersistent()]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [EditorAlias("SysaVelLabelPropertyEditor")]
        [Appearance("WebNotifyMsg", FontColor = "Red", FontStyle = FontStyle.Bold)]
        public string Message { get; set; }

    }

}
