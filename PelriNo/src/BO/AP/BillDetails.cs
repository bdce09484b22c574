/*
 * Represents one detail line of an accounts-payable bill, persisted through XPO and linked to its
 * parent Bills record. The MasterObject override exposes that bill to the APDocDetail base as its
 * generic APDoc. Three validation properties query helper classes on each read and store the
 * matching document list in fields named in their rule messages, so saving or deleting fails while
 * the line is declared in K1 goods removed or imported-service payments. The Old* properties hold
 * a snapshot of GL account, description and tax code, taken by ReadOriginalValues, for later
 * comparison.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using PelriNo.BO.SharedPart;
using DevExpress.Xpo;
using PelriNo.BO.GL;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.BO.GST;
using DevExpress.Persistent.Validation;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using System.Data.SqlClient;
using Newtonsoft.Json;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
    /// <summary>
    /// Besides showing Delete for K1-linked lines, the rules disable every item when
    /// DisableIsK1PaymentDetail is true, grey out both tax codes on non-tax-invoice bills, and lock
    /// GLAccount when the bill disallows detail changes after knock-off.
    /// </summary>
    [DefaultListViewOptions(masterDetailMode: MasterDetailMode.ListViewOnly, allowEdit: true, newItemRowPosition: NewItemRowPosition.None)]
    [ProcessCurrentObject(true)]
    [Appearance("IsK1BillDetail", AppearanceItemType.Action, "K1GoodsRemoved != null", TargetItems = "Delete", Visibility = ViewItemVisibility.Show)]
    [Appearance("IsK1BillDetail_DisabledAll_BillDetail", TargetItems = "*", Criteria = "DisableIsK1PaymentDetail = True", Enabled = false)]
    [PurchasePermissions()]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("IsNonTaxInvoice_DisableTax", TargetItems = "TaxCode;WTaxCode;", Criteria = "Bill.IsNonTaxInvoice = True", Enabled = false, FontColor = "Gray")]
    [Appearance("Disable_GLAccount_KnockOff",TargetItems = "GLAccount", Criteria = "Bill.AllowChangeDetailItemAfterKnockoff = False", Enabled = false, FontColor = "Gray")]
    public class BillDetails : APDocDetail,IPosition,IIsObjectToAudit
    {
        public BillDetails(Session session) : base(session) { }

        private bool _isObjectToAudit;
        private Bills fBill;
        private K1GoodsRemoved _K1GoodsRemoved = null;
        private bool _FromReliefImportation = false;
        /// <summary>
        /// Each line creates its own helpers; the three strings below keep only the result of the
        /// latest validation lookup.
        /// </summary>
        K1GoodsRemovedValidationHelper k1Helper = new K1GoodsRemovedValidationHelper();
        ImportedServiceValidationHelper imsHelper = new ImportedServiceValidationHelper();
        string k1Payments, imsPayments, imsPayments2;

        /// <summary>
        /// The setter uses "as", so assigning an APDoc that is not a Bills leaves Bill null.
        /// </summary>
        protected override PelriNo.BO.SharedPart.APDoc MasterObject
        {
            get { return Bill; }
            set { Bill = value as Bills; }
        }

        [Association(typeof(Bills))]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [Persistent("BillId")]
        public Bills Bill
        {
            get { return fBill; }
            set
            {
                SetPropertyValue("Bill", ref fBill, value);
                // The audit flag is set only when a user or code assigns the bill, not while XPO
                // loads or saves the object; IsObjectToAudit reads a loaded line's bill itself.
                if (!IsLoading && !IsSaving && Bill != null)
                {
                    // A null or empty FromDocType marks the line for audit; any other value clears
                    // the flag.
                    _isObjectToAudit = string.IsNullOrEmpty(Bill.FromDocType);
                }
            }
        }

        [Browsable(false)]
        protected override bool IsDeferredVATTransaction()
        {
            // Reads the parent bill directly, so Bill must be assigned before this is called.
            return Bill.IsDeferredVAT;
        }

        [Browsable(false)]
        [Persistent("K1GoodsRemovedId")]
        [NonCloneable]
        public K1GoodsRemoved K1GoodsRemoved
        {
            get { return _K1GoodsRemoved; }
            set
            {
                SetPropertyValue("K1GoodsRemoved", ref _K1GoodsRemoved, value);
            }
        }

        [NonPersistent, Browsable(false)]
        public bool DisableIsK1PaymentDetail
        {
            // True only for a line linked to K1 goods removed when GlobalData.CountryCode is not
            // "SG"; for "SG" a linked line stays editable.
            get { return (K1GoodsRemoved != null && GlobalData.CountryCode != "SG") ? true : false; }
        }

        [Browsable(false)]
        public bool FromReliefImportation
        {
            get { return _FromReliefImportation; }
            set { SetPropertyValue("FromReliefImportation", ref _FromReliefImportation, value); }
        }
        
       
        [NonPersistent,Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", InvertResult =true, CustomMessageTemplate ="This bill has been declared in K1 Goods Removed{k1Payments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsK1GoodsRemovedDeclared
        {
            get
            {
                // With InvertResult set, the rule fails when this returns true, that is, when the
                // helper finds at least one declaring document.
                var a = false;
                // Queries by this line's Id on every read, so a line not yet saved is checked
                // against its current Id.
                k1Payments = k1Helper.GetK1GoodsRemovedDocuments(Session, Id);
                if (!string.IsNullOrEmpty(k1Payments))  a = true;
                return a;
            }
        }

        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", InvertResult = true, CustomMessageTemplate = "This bill has been declared in Payment's Imported Service{imsPayments}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsIMSPaymentDeclaredOnSave
        {
            get
            {
                var a = false;
                // Unlike the delete check, the save lookup also receives NetAmount.
                imsPayments = imsHelper.GetImportedServiceDocumentsOnSave(Session, Id, NetAmount);
                if (!string.IsNullOrEmpty(imsPayments)) a = true;
                return a;
            }
        }

        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Delete", InvertResult = true, CustomMessageTemplate = "This bill has been declared in Payment's Imported Service{imsPayments2}. Modification is not allowed.", ResultType = ValidationResultType.Error)]
        public bool IsIMSPaymentDeclaredOnDelete
        {
            get
            {
                var a = false;
                // Uses a separate field from the save rule so each message shows the list from its
                // own lookup.
                imsPayments2 = imsHelper.GetImportedServiceDocumentsOnDelete(Session, Id);
                if (!string.IsNullOrEmpty(imsPayments2)) a = true;
                return a;
            }
        }

        /// <summary>
        /// Returns whether the line's bill has no FromDocType; without a bill, returns the flag
        /// last set by the Bill setter.
        /// </summary>
        bool IIsObjectToAudit.IsObjectToAudit()
        {
            return Bill != null ? string.IsNullOrEmpty(Bill.FromDocType) : _isObjectToAudit;
        }

        /// <summary>
        /// Not persisted, so the snapshot is lost when the object is reloaded.
        /// </summary>
        private GLAccount _OldGLAccount;
        [Browsable(false), NonPersistent]
        public GLAccount OldGLAccount
        {
            get { return _OldGLAccount; }
            set
            {
                _OldGLAccount = value;
            }
        }

        private string _OldDescription;
        [Browsable(false), NonPersistent]
        public string OldDescription
        {
            get { return _OldDescription; }
            set
            {
                _OldDescription = value;
            }
        }

        private TaxCodes _OldTaxCode;
        [Browsable(false), NonPersistent]
        public TaxCodes OldTaxCode
        {
            get { return _OldTaxCode; }
            set
            {
                _OldTaxCode = value;
            }
        }

        /// <summary>
        /// Writes the backing fields directly, so no property-change notification is raised. Only
        /// edits made after this call differ from the stored values.
        /// </summary>
        public void ReadOriginalValues()
        {
            _OldGLAccount = GLAccount;
            _OldDescription = Description;
            _OldTaxCode = TaxCode;
        }

    }
}
