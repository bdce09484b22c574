/*
 * Holds one line of a customer debit note and links it to its parent ARDN, which also acts as the
 * master object for the shared AR detail logic. Changing the line's GL account copies that
 * account's ATC code onto the line. The deferred-VAT check is answered by the parent.
 * ReadOriginalValues copies the GL account, description and tax code into in-memory fields so
 * later edits can be compared with them.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using DevExpress.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Validation;
using DevExpress.Persistent.AuditTrail;

using DevExpress.Xpo;
using DevExpress.Persistent.Validation;
using PelriNo.Attributes;
using PelriNo.Calculators.DetailCalculators;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using DevExpress.Xpo.DB;
using PelriNo.BO.SharedPart;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Xpo;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// TaxCode and WTaxCode are greyed out when the parent debit note is non-tax. GLAccount is
    /// locked when the parent does not allow detail items to change after knock-off.
    /// </summary>
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [DisplayName("Customer Debit Notes Detail"), ImageName("BO_Note")]
    [ProcessCurrentObject(true)]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", TargetItems = "TaxCode;WTaxCode;", Criteria = "ARDN.IsNonTaxInvoice = True")]
    [Appearance("Disable_GLAccount_KnockOff", Enabled = false, FontColor = "Gray", TargetItems = "GLAccount", Criteria = "ARDN.AllowChangeDetailItemAfterKnockoff = False")]
    public class ARDNDetails : ARDocDetail, IPosition 
    {
        private ARCNDetails _RecoveredARCNDetail;
        private ARDN fARDN;
        private GLAccount _OldGLAccount;
        private string _OldDescription;
        private TaxCodes _OldTaxCode;

        public ARDNDetails(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Base handling runs first. Then any GLAccount change replaces ATCCode with the new
        /// account's ATC code, or with null when the account is cleared, so a hand-picked ATC code
        /// is overwritten by the next account change.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == "GLAccount")
            {
                ATCCode = this.GLAccount?.ATCCode;
            }
        }

        [Association(typeof(ARDN))]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInLookupListView(false)]
        [Persistent("ARDNId")]
        public ARDN ARDN
        {
            get { return fARDN; }
            set { SetPropertyValue<ARDN>(nameof(ARDN), ref fARDN, value); }
        }
        /// <summary>
        /// Gives the parent to the base detail class. The setter casts with as, so assigning an
        /// ARDoc that is not an ARDN leaves the line with no parent.
        /// </summary>
        protected override ARDoc MasterObject { get => ARDN; set => ARDN = value as ARDN; }

        /// <summary>
        /// Deferred VAT is decided per document, so every debit note line returns its parent's
        /// IsDeferredVAT flag.
        /// </summary>
        protected override bool IsDeferredVATTransaction()
        {
            return ARDN.IsDeferredVAT;
        }

        /// <summary>
        /// Optional link to a credit note line, stored in the RecoveredARCNDetailId column.
        /// </summary>
        [Persistent("RecoveredARCNDetailId")]
        public ARCNDetails RecoveredARCNDetail
        {
            get => _RecoveredARCNDetail;
            set => SetPropertyValue("RecoveredARCNDetail", ref _RecoveredARCNDetail, value);
        }

        /// <summary>
        /// Hidden in list and detail views but still exported through Excel templates.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        [ExcelTemplateMember]
        public string Reason
        {
            get => GetPropertyValue<string>(nameof(Reason));
            set => SetPropertyValue(nameof(Reason), value);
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
        /// The three Old* properties are hidden and non-persistent, so they live only in this
        /// object instance and stay null until ReadOriginalValues runs.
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
        /// Call this before editing to capture the current GL account, description and tax code. A
        /// later call overwrites the copy.
        /// </summary>
        public void ReadOriginalValues()
        {
            OldGLAccount = GLAccount;
            OldDescription = Description;
            OldTaxCode = TaxCode;
        }
    }
}
