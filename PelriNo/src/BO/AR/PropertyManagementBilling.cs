/*
 * A billing document that groups Invoices as aggregated, read-only details, with a unique code
 * that AutoDocCode ties to the billing date. Persisted DateFrom and DateTo sit beside
 * non-persistent From/To bounds for invoice, debtor, agent, document agent, area, category and
 * control account. These bounds live only on the object in memory. The constructor sets the date
 * fields from AppData.WorkingDate, and before deletion every invoice is taken out of Details.
 */
using System;
using System.ComponentModel;
using System.Linq;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using PelriNo.Common;
using PelriNo.Sys;
using PelriNo.BO.GL;
using DevExpress.XtraReports.UI;
using PelriNo.BO.Maint;
using DevExpress.Xpo.DB;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Data.Filtering;

namespace PelriNo.BO.AR
{
    [NavigationItem("AR")]
    [DefaultClassOptions]
    [ImageName("BO_Receipt")]
    [FriendlyKeyProperty("PropertyManagementBillingCode")]
    [XafDefaultProperty("PropertyManagementBillingCode")]
    [Appearance("PropertyManagementBilling_HideAction_IsNotNew", AppearanceItemType.Action, "!IsNew", TargetItems = "Save;SaveAndClose;SaveAndNew;Property Management Billing Inquiry;", Visibility = ViewItemVisibility.Show)]
    [Appearance("PropertyManagementBilling_HideAction", AppearanceItemType = "Action", TargetItems = "SaveAndClose;SaveAndNew;", Visibility = ViewItemVisibility.Show)]
    [VisibleInReports]
    [SysaVelModuleV2(PelriNo.Sys.ModuleValue2.PM)]
    [XafDisplayName("Property Management Billing")]

    public class PropertyManagementBilling : XPBaseObject
    {
        /// <summary>
        /// Example: a working date of 15 March gives a billing date and DateTo of 15 March and a
        /// DateFrom of 1 March, so the default range runs from the first of the month to the
        /// working date.
        /// </summary>
        public PropertyManagementBilling(Session session) : base(session)
        {
            var workingDate = AppData.WorkingDate;

            PropertyManagementBillingDate = DateTo = workingDate;
            DateFrom = new DateTime(workingDate.Year, workingDate.Month, 1);
        }

        /// <summary>
        /// ToList takes a copy first, because BaseRemove changes Details while the loop runs.
        /// </summary>
        protected override void OnDeleting()
        {
            foreach (var item in Details.ToList())
                Details.BaseRemove(item);
        }

        /// <summary>
        /// True until the object is first saved; the class appearance rule and the required-field
        /// rule on the code both read it.
        /// </summary>
        [NonPersistent]
        [Browsable(false)]
        public bool IsNew { get { return Session.IsNewObject(this); } }

        [Key(AutoGenerate = true)]
        [Browsable(false)]
        public int Id { get; set; }

        string fPropertyManagementBilling;
        /// <summary>
        /// While the record is new the code may be empty; the required check applies only once
        /// IsNew is false. Uniqueness is enforced twice, by the validation rule and by a unique
        /// database index.
        /// </summary>
        [RuleUniqueValue(CustomMessageTemplate = "Property Management Billing '{PropertyManagementBillingCode}' already exists.")]
        [RuleRequiredField(TargetCriteria = "IsNew = False")]
        [Size(30)]
        [Indexed(Unique = true, Name = "UQ_PropertyManagementBilling_PropertyManagementBillingCode")]
        [XafDisplayName("Property Management Billing No.")]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [AutoDocCode(DateField = "PropertyManagementBillingDate", CodeField = "PropertyManagementBillingCode", TableName = "PropertyManagementBilling", FormatTableType = TableType.PropertyManagementBilling)]
        [ImmediatePostData]
        public string PropertyManagementBillingCode { get { return fPropertyManagementBilling; } set { SetPropertyValue("PropertyManagementBillingCode", ref fPropertyManagementBilling, value); } }

        DateTime fPropertyManagementBillingDate;
        /// <summary>
        /// ImmediatePostData posts a date change at once; AutoDocCode names this field as the date
        /// used for the code.
        /// </summary>
        [ImmediatePostData]
        public DateTime PropertyManagementBillingDate { get { return fPropertyManagementBillingDate; } set { SetPropertyValue("PropertyManagementBillingDate", ref fPropertyManagementBillingDate, value); } }

        /// <summary>
        /// Invoices cannot be added, cleared or edited here through the UI, so Details is filled
        /// only from code.
        /// </summary>
        [Association(typeof(Invoices))]
        [Aggregated, ModelDefault("AllowAdd", "False"), ModelDefault("AllowClear", "False"), ModelDefault("AllowEdit", "False")]
        public XPCollection<Invoices> Details { get { return GetCollection<Invoices>("Details"); } }

        /// <summary>
        /// Unlike the bounds below, the date range is not marked NonPersistent, so it is stored
        /// with the billing.
        /// </summary>
        [VisibleInListView(false)]
        public DateTime DateFrom { get; set; }

        [VisibleInListView(false)]
        public DateTime DateTo { get; set; }

        /// <summary>
        /// These bounds are NonPersistent: they are lost when the billing is reloaded from the
        /// database.
        /// </summary>
        [NonPersistent, VisibleInListView(false)]
        public Invoices InvoiceFrom { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public Invoices InvoiceTo { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public Debtors CompanyFrom { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public Debtors CompanyTo { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public SalesPersons AgentFrom { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public SalesPersons AgentTo { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public SalesPersons DocAgentFrom { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public SalesPersons DocAgentTo { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public Areas AreaFrom { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public Areas AreaTo { get; set; }

        [NonPersistent,VisibleInListView(false)]
        public DebtorCategory CategoryFrom { get; set; }

        [NonPersistent, VisibleInListView(false)]
        public DebtorCategory CategoryTo { get; set; }

        /// <summary>
        /// The lookup lists every active GL account with SpecialAccount.Id equal to 8 and no
        /// children in the chart of accounts, shown by Description.
        /// </summary>
        [NonPersistent, VisibleInListView(false),
        DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false"),
        ModelDefault("LookupProperty", "Description"), LookupEditorMode(LookupEditorMode.AllItems)]
        public GLAccount ControlAccountFrom { get; set; }

        /// <summary>
        /// Same filter as ControlAccountFrom, so both bounds are picked from the same list.
        /// </summary>
        [NonPersistent, VisibleInListView(false),
        DataSourceCriteria("IsActive = True AND SpecialAccount.Id = 8 AND HasChildInCoa = false"),
        ModelDefault("LookupProperty", "Description"), LookupEditorMode(LookupEditorMode.AllItems)]
        
        public GLAccount ControlAccountTo { get; set; }
    }
}
