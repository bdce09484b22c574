/*
 * Holds one line of a customer invoice, tied to its parent Invoices through the Invoice-Details
 * association, and adds withholding-VAT and audit behaviour to the shared AR detail logic.
 * Choosing a WVat code starts a chain of calculated values: the rate comes from the code, the
 * amount from the sub-amount, rate and tax rate, and the local amount from that amount. Whether
 * the line is audited depends on the invoice's FromDocType. Changing the GL account refreshes the
 * ATC code, and ReadOriginalValues copies three fields into memory.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using PelriNo.Attributes;
using PelriNo.BO.WTax;
using PelriNo.Calculators;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System;
using System.ComponentModel;
using PelriNo.BO.SharedPart;
using DevExpress.Persistent.Base;
using PelriNo.BO.Maint;
using PelriNo.BO.GL;
using PelriNo.BO.GST;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// TaxCode and WTaxCode are greyed out for non-tax invoices. GLAccount is locked when the
    /// invoice does not allow detail items to change after knock-off.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read"), ProcessCurrentObject(true)]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", TargetItems = "TaxCode;WTaxCode;", Criteria = "Invoice.IsNonTaxInvoice = True")]
    [Appearance("Disable_GLAccount_KnockOff", Enabled = false, FontColor = "Gray", TargetItems = "GLAccount", Criteria = "Invoice.AllowChangeDetailItemAfterKnockoff = False")]
    public class InvoiceDetails : ARDocDetail, IPosition, IIsObjectToAudit, IWVat
    {
        /// <summary>
        /// Audit decision cached from the last non-null invoice assigned outside loading or saving.
        /// It is read only while Invoice is null.
        /// </summary>
        private bool _isObjectToAudit;
        private Invoices _invoice;
        private GLAccount _OldGLAccount;
        private string _OldDescription;
        private TaxCodes _OldTaxCode;

        public InvoiceDetails(Session session) : base(session) { }

        /// <summary>
        /// After base handling, a GLAccount change copies the account's ATC code, or null when the
        /// account is cleared, replacing whatever ATCCode held.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "GLAccount")
            {
                ATCCode = this.GLAccount?.ATCCode;
            }
        }

        /// <summary>
        /// Because of the as cast, assigning a value that is not an Invoices sets Invoice to null.
        /// </summary>
        protected override ARDoc MasterObject { get => Invoice; set => Invoice = value as Invoices; }

        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Association("Invoice-Details")]
        [Persistent("InvoiceId")]
        public Invoices Invoice
        {
            get => _invoice;
            set
            {
                SetPropertyValue("Invoice", ref _invoice, value);
                // Skipped while loading or saving; IsObjectToAudit reads a loaded line's invoice
                // itself.
                if (!IsLoading && !IsSaving && Invoice != null)
                {
                    // A null or empty FromDocType gives true, and any other value gives false.
                    // Clearing Invoice later keeps the last cached result.
                    _isObjectToAudit = string.IsNullOrEmpty(Invoice.FromDocType);
                }
            }
        }

        /// <summary>
        /// Deferred VAT is a per-invoice flag, and every line returns its parent's value.
        /// </summary>
        protected override bool IsDeferredVATTransaction()
        {
            return Invoice.IsDeferredVAT;
        }

        /// <summary>
        /// Uses the live invoice first, so a FromDocType change after assignment is still seen.
        /// Only a line without an invoice falls back to the cached flag.
        /// </summary>
        bool IIsObjectToAudit.IsObjectToAudit() => Invoice != null ? string.IsNullOrEmpty(Invoice.FromDocType) : _isObjectToAudit;

        /// <summary>
        /// The lookup offers only active codes that are flagged as WVat and have a creditable
        /// account set.
        /// </summary>
        [DataSourceCriteria("IsActive = True And IsWVat = True And Not IsNull(CreditableAccount)")]
        [SysaVelModule2Member(ModuleValue2.QWVatInv)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH")]
        [ExcelTemplateMember(Index = 80)]
        public WTaxCodes WVatCode
        {
            get => GetPropertyValue<WTaxCodes>(nameof(WVatCode));
            set => SetPropertyValue(nameof(WVatCode), value);
        }

        /// <summary>
        /// This value is calculated, not entered: 0 when there is no WVat code, otherwise the
        /// code's rate. It displays as a percent, so a rate of 0.05 shows as 5%.
        /// </summary>
        [SysaVelModule2Member(ModuleValue2.QWVatInv)]
        [CalculatedValue(typeof(ExpressionCalculator), "Iif(IsNull(WVatCode), 0m, WVatCode.Rate)")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH")]
        [ModelDefault("DisplayFormat", "P")]
        [ModelDefault("EditMask", "p")]
        [ExcelTemplateMember(Index = 81)]
        public decimal WVatRate
        {
            get => GetPropertyValue<decimal>(nameof(WVatRate));
            set => SetPropertyValue(nameof(WVatRate), value);
        }

        /// <summary>
        /// WVatAmountCalculator recomputes this whenever SubAmount, WVatRate or TaxRate changes, so
        /// picking a WVat code reaches this amount through WVatRate.
        /// </summary>
        [CalculatedValue(typeof(WVatAmountCalculator), Dependencies = nameof(SubAmount) + ";" + nameof(WVatRate) + ";" + nameof(TaxRate))]
        [SysaVelModule2Member(ModuleValue2.QWVatInv)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH")]
        [XafDisplayName("WVat")]
        [ToolTip("WVat Amount")]
        public decimal WVatAmount
        {
            get => GetPropertyValue<decimal>(nameof(WVatAmount));
            set => SetPropertyValue(nameof(WVatAmount), value);
        }

        /// <summary>
        /// WVatAmountLocalCalculator recomputes this whenever WVatAmount changes, which makes it
        /// the last step of the WVat chain.
        /// </summary>
        [CalculatedValue(typeof(WVatAmountLocalCalculator), Dependencies = nameof(WVatAmount))]
        [SysaVelModule2Member(ModuleValue2.QWVatInv)]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [Country("PH")]
        [XafDisplayName("WVat.L")]
        [ToolTip("WVat Amount Local")]
        public decimal WVatAmountLocal
        {
            get => GetPropertyValue<decimal>(nameof(WVatAmountLocal));
            set => SetPropertyValue(nameof(WVatAmountLocal), value);
        }

        [Persistent("ATCCodeId"), XafDisplayName("VAT ATC")]
        [LookupEditorMode(LookupEditorMode.AllItems)]
        [ModelDefault("LookupProperty", nameof(PelriNo.BO.Maint.ATCCodes.ATCCode)), VisibleInListView(false), ImmediatePostData]
        [Country("PH")]
        public PelriNo.BO.Maint.ATCCodes ATCCode
        {
            get => GetPropertyValue<PelriNo.BO.Maint.ATCCodes>(nameof(ATCCode));
            set => SetPropertyValue(nameof(ATCCode), value);
        }

        /// <summary>
        /// The three Old* properties are hidden and non-persistent. They hold only what
        /// ReadOriginalValues last copied.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public GLAccount OldGLAccount { get => _OldGLAccount; set => _OldGLAccount = value; }

        [Browsable(false)]
        [NonPersistent]
        public string OldDescription { get => _OldDescription; set => _OldDescription = value; }

        [Browsable(false)]
        [NonPersistent]
        public TaxCodes OldTaxCode { get => _OldTaxCode; set => _OldTaxCode = value; }

        /// <summary>
        /// Call this before editing so the current GL account, description and tax code can later
        /// be compared with the edited values.
        /// </summary>
        public void ReadOriginalValues()
        {
            OldGLAccount = GLAccount;
            OldDescription = Description;
            OldTaxCode = TaxCode;
        }
    }
}
