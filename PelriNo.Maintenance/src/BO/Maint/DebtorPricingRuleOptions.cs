/*
 * Holds the debtor pricing rule settings as a non-persistent XPO object based on
 * BaseSystemOptions, shown with its toolbar hidden. Two string properties record which sales
 * document types minimum and maximum selling prices are drawn from, and an enum picks between the
 * two when both are found. Two flags switch rule merging and whether multi-UOM rules follow
 * base-UOM rules. Field-backed properties pass a ref field to SetPropertyValue, while the two
 * flags keep their values in XPO's named property store; both routes raise change notifications.
 */
using System.ComponentModel;
using System.Linq;
using System.Security.Permissions;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Sys.Common;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using PelriNo.BO.Sales;
using PelriNo.Sys.Attributes;
using PelriNo.Enums;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Maint
{
    [NonPersistent]
    [DevExpress.ExpressApp.Model.ModelDefault("HideToolBar", "True")]
    public class DebtorPricingRuleOptions : BaseSystemOptions
    {
        public DebtorPricingRuleOptions(Session session) : base(session) { }

        string _GetMinSellingPriceFrom;
        /// <summary>
        /// Stores the chosen document types as one comma-separated string, and the default names
        /// all five types the editor offers. DefaultValue is metadata and does not itself assign
        /// the field, which starts as null.
        /// </summary>
        [DefaultValue("Quotations, SalesOrders, DeliveryOrders, SalesInvoices, CashSales")]
        [CheckedComboBoxEditor(
            typeof(Quotations),
            typeof(SalesOrders),
            typeof(DeliveryOrders),
            typeof(SalesInvoices),
            typeof(CashSales))]
        public string GetMinSellingPriceFrom
        {
            get { return _GetMinSellingPriceFrom; }
            set
            {
                SetPropertyValue(nameof(GetMinSellingPriceFrom), ref _GetMinSellingPriceFrom, value);
            }
        }

        string _GetMaxSellingPriceFrom;
        /// <summary>
        /// Same format and choices as GetMinSellingPriceFrom, kept as a separate setting so the
        /// maximum price can be drawn from a different set of documents.
        /// </summary>
        [DefaultValue("Quotations, SalesOrders, DeliveryOrders, SalesInvoices, CashSales")]
        [CheckedComboBoxEditor(
            typeof(Quotations),
            typeof(SalesOrders),
            typeof(DeliveryOrders),
            typeof(SalesInvoices),
            typeof(CashSales))]
        public string GetMaxSellingPriceFrom
        {
            get { return _GetMaxSellingPriceFrom; }
            set
            {
                SetPropertyValue(nameof(GetMaxSellingPriceFrom), ref _GetMaxSellingPriceFrom, value);
            }
        }

        /// <summary>
        /// Decides whether the minimum or the maximum price is taken when both are found; declared
        /// default is LowerPrice.
        /// </summary>
        PreferredPrice _PreferredSellingPrice;
        [DefaultValue(PreferredPrice.LowerPrice)]
        public PreferredPrice PreferredSellingPrice
        {
            get { return _PreferredSellingPrice; }
            set
            {
                SetPropertyValue(nameof(PreferredSellingPrice), ref _PreferredSellingPrice, value);
            }
        }
        /// <summary>
        /// ImmediatePostData posts the checkbox value to the object as soon as it changes, so a
        /// view that depends on this flag refreshes without leaving the editor.
        /// </summary>
        [DefaultValue(false)]
        [ImmediatePostData]
        [DisplayName("Merge Pricing Rules")]
        public bool UseMergeDebtorPricingRules
        {
            get { return GetPropertyValue<bool>(nameof(UseMergeDebtorPricingRules)); }
            set { SetPropertyValue(nameof(UseMergeDebtorPricingRules), value); }
        }
        [DefaultValue(false)]
        [ImmediatePostData]
        [DisplayName("Multi UOM Pricing Rules follow Base UOM Pricing Rules")]
        public bool UseMultiUOMToFollowBaseUOMPricingRule
        {
            get { return GetPropertyValue<bool>(nameof(UseMultiUOMToFollowBaseUOMPricingRule)); }
            set { SetPropertyValue(nameof(UseMultiUOMToFollowBaseUOMPricingRule), value); }
        }
    }
}
