/*
 * Stores one line of a customer credit note (ARCN), tied to its parent note by an association and
 * handed to the shared ARDocDetail logic as its master document. It keeps optional links to
 * bad-debt journal, invoice and debit-note detail lines, which are left out when a line is cloned.
 * A non-persistent flag looks up bad-debt recover documents each time it is read, and an inverted
 * rule uses it to block Save and Delete while any exist. Tax fields and deferred VAT both follow
 * settings on the parent note.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.SharedPart;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// The appearance rule below grays out and disables TaxCode and WTaxCode whenever the parent
    /// note has IsNonTaxInvoice set to true.
    /// </summary>
    [ProcessCurrentObject(true)]
    [ManagerPermissions(SecurityOperations.Navigate + ";" + SecurityOperations.Read)]
    [SalesPermissions()]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [DisplayName("Customer Credit Notes Detail")]
    [AppearanceAttribute("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "ARCN.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    [ImageName("BO_Note")]
    public class ARCNDetails : ARDocDetail, IPosition, IReason
    {
        ARCN fARCN;
        BadDebtValidationHelper badDebtHelper = new BadDebtValidationHelper();
        /// <summary>
        /// Set as a side effect of reading IsBadDebtRecoverDeclared; the rule's message template
        /// carries a placeholder with the same name.
        /// </summary>
        private string badDebtRecoverDocuments;
        private ARDNDetails _BDARDNDetail;
        private InvoiceDetails _BDInvoiceDetail;
        private JournalDetail _BDJournalDetail;

        public ARCNDetails(Session session) : base(session) { }

        public override void AfterConstruction() { base.AfterConstruction(); }

        /// <summary>
        /// Assigning a master that is not an ARCN stores null, because of the as cast.
        /// </summary>
        protected override ARDoc MasterObject { get { return ARCN; } set { ARCN = value as ARCN; } }

        [Association(typeof(ARCN)), Persistent("ARCNId"), VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false)]
        public ARCN ARCN { get { return fARCN; } set { SetPropertyValue("ARCN", ref fARCN, value); } }

        /// <summary>
        /// The three BD links below are NonCloneable, so a copied line starts with none of them.
        /// </summary>
        [NonCloneable()]
        [Persistent("BDJournalDetailId"),VisibleInDetailView(false), VisibleInListView(false)]
        public JournalDetail BDJournalDetail { get { return _BDJournalDetail; } set { SetPropertyValue<JournalDetail>(nameof(BDJournalDetail), ref _BDJournalDetail, value); } }

        [NonCloneable()]
        [Persistent("BDInvoiceDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
        public InvoiceDetails BDInvoiceDetail { get { return _BDInvoiceDetail; } set { SetPropertyValue<InvoiceDetails>(nameof(BDInvoiceDetail), ref _BDInvoiceDetail, value); } }

        [NonCloneable()]
        [Persistent("BDARDNDetailId"), VisibleInDetailView(false), VisibleInListView(false)]
        public ARDNDetails BDARDNDetail { get { return _BDARDNDetail; } set { SetPropertyValue(nameof(BDARDNDetail), ref _BDARDNDetail, value); } }

        /// <summary>
        /// InvertResult makes this rule fail on Save or Delete when the getter returns true, that
        /// is, when the helper returns a non-empty string for this line's Id.
        /// </summary>
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", CustomMessageTemplate = "This credit note has been set as bad debt recover{badDebtRecoverDocuments}. Modification is not allowed.", InvertResult = true)]
        public bool IsBadDebtRecoverDeclared
        {
            get
            {
                bool result = false;
                // The lookup runs on every read, so the result tracks the current session rather
                // than a cached value, and the text is refreshed before the check.
                this.badDebtRecoverDocuments = this.badDebtHelper.GetBadDebtRecoverDocuments(this.Session, this.Id);
                if (!string.IsNullOrEmpty(this.badDebtRecoverDocuments)) result = true;
                return result;
            }
        }

        #region IReason
        [ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false)]
        public string Reason { get => GetPropertyValue<string>(nameof(Reason)); set => SetPropertyValue<string>(nameof(Reason), value); }
        #endregion
        protected override bool IsDeferredVATTransaction()
        {
            // Deferred VAT is decided by the parent note's flag, so every line of one note gets
            // the same answer.
            return this.ARCN.IsDeferredVAT;
        }
    }
}
