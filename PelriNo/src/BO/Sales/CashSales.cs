/*
 * Models a cash sale and turns it into postings when it is saved. A save takes one of two routes,
 * chosen by IsPostToAR: a direct GL post through the receive account or multi-payment lines, or an
 * AR invoice that uses this document's Id as its own key. OnChanged passes changes to the
 * customer, date, code, reference and payment mode on to currency and rates, JomPay references,
 * the receive account and bank charges. Bank charges live on an aggregated BankCharges object that
 * is created on demand. For knock-off checking, ReadKnockoffObjectValues must take its snapshot
 * before editing starts; the validation properties compare against it, and OnSaved refreshes the
 * invoice baseline. The remaining interface members expose the detail lines to stock, GL, project,
 * location, serial-number and payment helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.MultiPayment;
using PelriNo.BO.Others;
using PelriNo.BO.PointManagement;
using PelriNo.BO.SharedPart;
using PelriNo.Calculators;
using PelriNo.Calculators.MasterCalculators;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;
using PelriNo.Interfaces;
using BS.BO.POS;
using PelriNo.Exceptions;
using DevExpress.ExpressApp.Utils;
using PelriNo.BO.Stock;
using PelriNo.BO.SerialNumber;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.BO.Sales
{
    // Beyond the appearance rules, the class-level rules make a customer required only when
    // posting to AR. The multi-payment total must equal DueAmount except on POS documents. The
    // customer is locked once any line has a TransferLink. The RuleObjectExists rule fails when an
    // invoice with a different Id already uses this CashSalesCode as its DocCode; the invoice that
    // shares this Id does not count.
    [SysaVelStarterPackModuleAttribute("")]
    [SysaVelModuleAttribute(ModuleValue._52_Sales_CashSales)]
    [NavigationItem("Sales")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Cash Sales")]
    [ImageName("Sales_CS")]
    [FriendlyKeyProperty("CashSalesCode")]
    [XafDefaultProperty("CashSalesCode")]
    [Appearance("Disable_Debtor_Transferred", AppearanceItemType = "ViewItem", TargetItems = "Debtor", Context = "DetailView", Criteria = "CashSalesDetailsCollection[Not IsNull(TransferLink)].Count() > 0", Enabled = false, FontColor = "Gray")]
    [DefaultClassOptions, ModelDefault("IsCloneable", "true")]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[CashSalesDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[CashSalesDate] >= LocalDateTimeThisWeek() AND [CashSalesDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[CashSalesDate] >= LocalDateTimeThisMonth() AND [CashSalesDate] < LocalDateTimeNextMonth()")]
    [UserDefaultValue("ReceiveAccount", "DepositTo")]
    [RuleCriteria("CashSales.Debtor_Required", "Save", "Not IsNull(Debtor)", "Customer is required.", TargetCriteria = "IsPostToAR = True")]
    [RuleCriteria("CashSales.MultiPayments_CompareDueAmount", "Save", "MultiPayments.Sum(Amount) = DueAmount", "Due amount does not equal to the received amount from multi-payments.", ResultType = DevExpress.Persistent.Validation.ValidationResultType.Error, TargetContextIDs = "Save", TargetCriteria = "UseMultiPayment = True And IsPOS = False")]
    [Appearance("UseMultiPayment_True", Enabled = false, TargetItems = "ReceiveAccount", Criteria = "UseMultiPayment = True")]
    [Appearance("UseMultiPayment_True_Hide", Visibility = ViewItemVisibility.Hide, TargetItems = "BankChargesAmount;BankCharges;BankChargesAccount", Criteria = "UseMultiPayment = True")]
    [Appearance("PostToAR", Enabled = false, TargetItems = "ReceiveAccount;BankChargesAccount;BankCharges;BankChargesAmount;UseMultiPayment;MultiPayments", Criteria = "IsPostToAR = True")]
    [CopyMemberAlias("ChequeNo", "S_ChequeNo")]
    [RuleObjectExists("Id != '@This.Id' And DocCode = '@This.CashSalesCode'", LooksFor = typeof(Invoices), CustomMessageTemplate = "Invoice '{CashSalesCode}' already exists.", InvertResult = true, SkipNullOrEmptyValues = true)]
    [OnlineVideo(typeof(CashSales))]
    [Appearance("CashSales.NotAllowCancelDeletePOS", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, Criteria = "POSAllowEditInCashSales <> True", Context = "Any", TargetItems = "Delete;Mark As")]
    [Appearance("CashSales.NotAllowEditPOS", Enabled = false, Criteria = "POSAllowEditInCashSales <> True", Context = "Any", TargetItems = "*")]
    [RuleModifyAfterBankRecon]
    public class CashSales : SalesBaseObject, IPaymentMethod, IAccountDoc, ISupportInventorySalesTransferByDoc, ISupportStockPosting, IGLPostingHistory, ICancellable, IBarcodeScan, IMasterProject, IMasterCostCentre, ISerialNumberDoc, IGLPosting, IDebtorCreditControl, ICreditControl, ISupportBankCharges, ITaxableDoc, IMasterLocation, ISupportMultiPayment, ICashRounding, IKnockoffObjectValidator, IUniqueKey, IDocDate, ISupportPrintBarcode, ITransferFromInfo, IPostToAccounting, IDeferredVAT, IRecurring, IGLPostingFromAccount, IStockSalesMinPriceControl, ISupportBatchEmail, ISupportGroupFooter, IAfterKnockoffControl, IGLPostingDetailDescription, ISupportWVat, IPostingDate, ISupportKnockoffValidation
    {
        #region Fields
        // These five fields are the knock-off snapshot that ReadKnockoffObjectValues fills and the
        // validation properties compare against. Only _oldIsPostToAR is captured when no invoice
        // exists, so the others keep their defaults (false or null) until an invoice is found.
        private bool _oldDeferredVAT;
        private string _oldReferenceNo;
        private bool _oldIsPostToAR;
        private string _oldTitle;
        private Project _oldProject;
        // Backing fields for the persistent properties below. Each one is assigned through
        // SetPropertyValue, so XPO tracks the change and OnChanged runs.
        private string fCashSalesCode;
        private DateTime fCashSalesDate;
        private DateTime fPostingDate;
        private string fSalesTaxexEmptionno;
        private DateTime fSalesTaxExpiryDate;
        private decimal fMisccharges;
        private decimal fLessDeposit;
        private bool fUseMultiPayment;
        private GLAccount fReceiveAccount;
        private string fBillerCode;
        private JomPayRefType fJomPayRefType1;
        private string fJomPayRef1;
        private JomPayRefType fJomPayRefType2;
        private string fJomPayRef2;
        private bool fUseCreditCard;
        private BankCharges _BankCharges;
        private string fChequeNo;
        private string fSalesTypeCode;
        private string fPriceTag;
        private POSCounter fCounter;
        private bool fIsprocessed;
        private bool fIsPostToAR;
        private GLBIRClsInfo _GLBIRClsInfo;
        private bool fIsSSTBadDebt = false;
        private bool _IsPOS = false;

        // This is not persisted, so a reloaded document starts again at MinValue and captures the
        // date afresh on its first date edit.
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        #endregion

        #region TransferFrom
        // NonCloneable means a copied document starts without this text, and the model default
        // makes it read-only in views.
        [DevExpress.Xpo.DisplayName("Transfer From")]
        [EditorAlias("TransferFromInfoPropertyEditor")]
        [NonCloneable]
        [VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(3000)]
        public string TransferFromInfo
        {
            // No backing field is used here. The value lives in XPO's own property store under the
            // string name, so that name must match the property.
            get { return GetPropertyValue<string>("TransferFromInfo"); }
            set { SetPropertyValue<string>("TransferFromInfo", value); }
        }

        [NonPersistent]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public bool CompulsorySelectCustomerToTransfer
        {
            // The system option is read on every access and is not cached. When the option has
            // never been stored, the result is true.
            get { return SystemData.GetSystemData<bool>(Session, "CompulsorySelectCustomerToTransfer", true); }
        }
        #endregion

        #region POS
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool POSAllowEditInCashSales
        {
            get
            {
                // New documents and documents not created from POS are always editable. Saved POS
                // documents follow the "POSAllowEditInCashSales" setting, which defaults to false.
                // The class-level appearance rules use this value to lock every field and hide
                // Delete and Mark As.
                if (!IsPOS || this.IsNew) return true;
                else return SystemData.GetSystemData<bool>(Session, "POSAllowEditInCashSales", false);
            }
        }
        #endregion

        #region Constructor/AfterConstruction
        // The constructor only forwards the session. Defaults for new documents are set in
        // AfterConstruction, which XPO calls only when an object is created, not when one is
        // loaded.
        public CashSales(Session session) : base(session) { }
        #endregion
        #region IDocDate
        protected override string DocDatePropertyName
        {
            // The base class receives this name as a string. Renaming CashSalesDate without
            // changing this text would break the link to the document date.
            get { return "CashSalesDate"; }
        }
        #endregion
        #region Details
        protected override IList DetailsCollection
        {
            // TotalLocalOneCentsDiff reads the lines through this property, and it returns the
            // same collection as CashSalesDetailsCollection.
            get { return CashSalesDetailsCollection; }
        }
        #endregion

        #region Properties
        // Because of InvertResult, the rule fails when the flag is true. Once a document is marked
        // as bad debt relief, both save and delete stop with an error until the flag is cleared.
        [System.ComponentModel.Browsable(false), ImmediatePostData, Country("MY"), SysaVelModule1Member(ModuleValue._7_Sales_CashSales)]
        [RuleFromBoolProperty(TargetContextIDs = "Save;Delete", InvertResult = true, ResultType = ValidationResultType.Error,
            CustomMessageTemplate = "This invoice has been set as bad debt relief. Modification is not allowed.")]
        public bool IsSSTBadDebt
        {
            get { return fIsSSTBadDebt; }
            set { SetPropertyValue("IsSSTBadDebt", ref fIsSSTBadDebt, value); }
        }
        #endregion

        #region Actions
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // A fresh Guid is set here because the linked AR invoice, the serial-number stock-out
            // rows and the GL posting history all find this document by this Id.
            this.Id = Guid.NewGuid();
            // With no customer set yet, this assignment goes through OnChanged's date branch. That
            // branch copies the date into PostingDate and then resets the currency to local
            // through ResetCurrencyIfAdvanceCurrency.
            CashSalesDate = AppData.WorkingDate;
            PostingDate = AppData.WorkingDate;
            // Setting the account outside load and save goes through EnsureBankCharges, so a new
            // document gets a BankCharges object from the start.
            BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, this.Session);
            ReceiveAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashSales, this.Session);
            RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, this.Session);
            Term = Terms.GetDefault(this.Session);
            // This restores the user's last Post To AR choice, which OnSaving stores as a string.
            // bool.Parse throws if the stored value is not "True" or "False".
            var storedPostToAR = Session.Query<UserData>().Where(o => o.UserDataCode == "CS_PostToAR" && o.UserId == SecuritySystem.CurrentUserId.ToString()).Select(o => o.UserDataValue).FirstOrDefault();
            // When no value has been stored for the current user, IsPostToAR keeps its default of
            // false. A stored "True" goes through OnChanged and ResetReceiveAccount, which clears
            // the receive account and deletes the bank charges set above.
            if (storedPostToAR != null)
                IsPostToAR = bool.Parse(storedPostToAR);

            // JomPay setup runs last, after the other defaults are in place.
            LoadCompanyProfileJomPay();
        }

        // This fills the two JomPay references from the company profile. Each reference follows
        // its own source type: a manual value, a customer field, or a transaction field. It does
        // nothing when no company profile exists.
        private void LoadCompanyProfileJomPay()
        {
            // With null criteria, FindObject returns whichever profile row it finds first, so only
            // one profile is ever used here.
            CompanyProfile cp = this.Session.FindObject<CompanyProfile>(null);
            if (cp != null)
            {
                // Each reference assignment below also triggers OnChanged's JomPay branch. That
                // branch refills whichever reference is still empty from the same profile.
                JomPayRefType1 = cp.JomPayRefType1;
                if (JomPayRefType1 == JomPayRefType.ManuallyDefined)
                    JomPayRef1 = cp.Ref1ManualDefine;
                else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                    JomPayRef1 = cp.GetDefaultValueRefFromCustomerMain(cp.Ref1FromCustomerMain);
                else if (JomPayRefType1 == JomPayRefType.FromTransaction)
                    JomPayRef1 = cp.GetDefaultValueRefFromTransaction(cp.Ref1FromTransaction);

                // The second reference is resolved independently of the first. A type outside the
                // three handled values leaves JomPayRef2 unchanged.
                JomPayRefType2 = cp.JomPayRefType2;
                if (JomPayRefType2 == JomPayRefType.ManuallyDefined)
                    JomPayRef2 = cp.Ref2ManualDefine;
                else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                    JomPayRef2 = cp.GetDefaultValueRefFromCustomerMain(cp.Ref2FromCustomerMain);
                else if (JomPayRefType2 == JomPayRefType.FromTransaction)
                    JomPayRef2 = cp.GetDefaultValueRefFromTransaction(cp.Ref2FromTransaction);

                // These two values are copied from the profile as they are, with no per-customer
                // override.
                BillerCode = cp.BillerCode;
                UseCreditCard = cp.UseCreditCard;
            }
        }

        protected override void OnSaving()
        {
            // Everything below runs only for an object that is not marked deleted and for which
            // ObjectSpaceHelper.IsRoot returns true. In every other case only base.OnSaving runs.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                // A new document has no stored invoice with matches to protect, so the knock-off
                // clearing step is skipped.
                if (!IsNew)
                {
                    Invoices invoice = Session.GetObjectByKey<Invoices>(Id);
                    if (invoice != null)
                    {
                        // The linked AR invoice shares this document's Id. Knock-off (matched
                        // payment) data is cleared when the helper reports that clearing is
                        // needed, or that a tracked property changed after matching.
                        // CanSkipKnockoffValidation suppresses this for callers that set it.
                        if (!CanSkipKnockoffValidation && (knockoffHelper.IsClearKnockoffNeeded(this.Session, invoice) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, invoice, null)))
                        {
                            knockoffHelper.ClearKnockoff(Session, invoice);
                        }
                    }
                }

                foreach (CashSalesDetails c in CashSalesDetailsCollection)
                {
                    // Each stock line resolves its posting account before GL posting runs below.
                    // Lines without stock are left unchanged.
                    if (c.Stock != null) c.EnsurePostingAccount();
                }
                // The document code is generated only when it is still empty. It depends on
                // CashSalesDate and Project, so both should be set before saving.
                if (string.IsNullOrEmpty(CashSalesCode))
                {
                    CashSalesCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, CashSalesDate, Project);
                }

                // A cash sale has two mutually exclusive outcomes. Either it posts directly to the
                // GL, or it becomes an AR invoice. When it is not posted to AR, any invoice left
                // over from an earlier AR save is deleted so that the two never coexist.
                if (!IsPostToAR)
                {
                    Invoices arInvoice;
                    // The lookup uses the shared Id, so only the invoice made for this document
                    // can be found and deleted.
                    arInvoice = Session.GetObjectByKey<Invoices>(Id);
                    if (arInvoice != null)
                        arInvoice.Delete();
                    // WaitingForPayment is non-persistent. While it is true, the save writes no GL
                    // entries for this document.
                    if (!WaitingForPayment)
                    {
                        DateTime orgPostingDate;
                        orgPostingDate = PostingDate;
                        // The GL posting uses CashSalesDate as its posting date. PostingDate is
                        // swapped in temporarily and restored right after the post, so the stored
                        // PostingDate is unchanged. If PostDocToGL throws, the restore line is not
                        // reached.
                        PostingDate = CashSalesDate;
                        // With UseMultiPayment off, or with only one payment line, this stays true
                        // whatever the system setting says. For example, three payment lines with
                        // the setting on give false.
                        bool includeMultiPayment = true;
                        // With more than one multi-payment line, the "MultiPaymentMultiGLPosting"
                        // setting controls whether the payment lines go into this document's GL
                        // entries. When that setting is on, the payment lines are excluded here.
                        if (UseMultiPayment && MultiPayments.Count > 1)
                            includeMultiPayment = !SystemData.GetSystemData<bool>(Session, "MultiPaymentMultiGLPosting", false);
                        GLPostingHelper.PostDocToGL<CashSales>(this.Session, this, includeMultiPayment);
                        PostingDate = orgPostingDate;
                    }
                }
                else
                    InheritanceHelper.PostCashSalesToInvoice(this);

                // The AR choice is remembered per user under "CS_PostToAR", and AfterConstruction
                // reads it back as the default for new documents. POS saves do not overwrite this
                // stored choice.
                if (!IsPOS)
                    UserData.SetUserData(Session, "CS_PostToAR", IsPostToAR, true);
            }
            // The base save logic always runs, including for deleted or non-root objects that
            // skipped the block above.
            base.OnSaving();
        }

        protected override void OnDeleting()
        {
            // The AR invoice is matched by the shared Id. Serial-number stock-out rows are matched
            // by DocId. Both are removed with the document.
            Session.Delete(new XPCollection<Invoices>(Session, new BinaryOperator("Id", Id)));
            XPCollection<StockOutSerialNo> stockOutSerialNos = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator("DocId", Id));
            this.Session.Delete(stockOutSerialNos);
            // Only lines with both a stock item and a UOM update the price history. This matches
            // the filter used for stock posting.
            foreach (CashSalesDetails cashSalesDetails in CashSalesDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                StockSalesPriceHistory.UpdateDeletedPrice(Session, cashSalesDetails);
            // The base deletion runs after the invoice, the serial-number rows and the price
            // history have been handled.
            base.OnDeleting();
        }
        #endregion
        // This helper holds the invoice's original values for the knock-off comparisons. It is not
        // persisted, so after a reload it holds nothing until ReadKnockoffObjectValues or OnSaved
        // fills it again.
        PayForObjectValidationHelper<ARMatchedData> knockoffHelper = new PayForObjectValidationHelper<ARMatchedData>();
        // This starts as null. ComputePoints passes it by ref so that the first lookup's result is
        // kept on this instance.
        PointSetting pointSetting = null;
        // This snapshots the values that the knock-off rules compare against. These are the
        // invoice's original values, the header fields checked for PH, and each line's old stock,
        // description and tax code. It must run before editing, or the comparisons below see stale
        // values. _oldIsPostToAR is captured even when no invoice exists.
        public void ReadKnockoffObjectValues()
        {
            Invoices arInvoice = Session.GetObjectByKey<Invoices>(Id);
            if (arInvoice != null)
            {
                knockoffHelper.ReadOriginalValues(arInvoice);
                _oldDeferredVAT = IsDeferredVAT;
                _oldReferenceNo = ReferenceNo;
                _oldTitle = Title;
                _oldProject = Project;
                // A new document skips the per-line snapshot, so its lines have no old stock,
                // description or tax code to compare yet.
                if (!Session.IsNewObject(this))
                    CashSalesDetailsCollection.ToList().ForEach(a => a.ReadOriginalValues());
            }
            this._oldIsPostToAR = this.IsPostToAR;
        }
        protected override void OnSaved()
        {
            // After a save, the invoice's current values become the new baseline for later
            // knock-off checks.
            Invoices arInvoice = Session.GetObjectByKey<Invoices>(Id);
            if (arInvoice != null) knockoffHelper.ReadOriginalValues(arInvoice);
            base.OnSaved();
            // Credit control compares the next edit against the total as of this save.
            fPreviousNetTotalAmount = NetTotalAmount;
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The base handler runs first, so any change handling in the base class is done before
            // the cascades below read the new values.
            base.OnChanged(propertyName, oldValue, newValue);
            // Changes made while the object is loading or saving are ignored here. Only edits
            // outside those phases start the cascades below.
            if (!IsLoading && !IsSaving)
            {

                // This is captured once per change and reused by the spot-rate and bank-charge
                // branches, which act only on new documents.
                var new_object = Session.IsNewObject(this);

                // DefaultTransactionDate keeps the first date value seen before any edit on a
                // saved document. It holds PostingDate when posting to AR, or CashSalesDate
                // otherwise. MinValue means nothing has been captured yet, and it is only set
                // once.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "PostingDate" && IsPostToAR)
                    DefaultTransactionDate = (DateTime)oldValue;
                else if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "CashSalesDate" && !IsPostToAR)
                    DefaultTransactionDate = (DateTime)oldValue;

                // The branches form one else-if chain, so each property change runs at most one of
                // them.
                if (propertyName == "Debtor" || propertyName == "CashSalesDate")
                {
                    // Changing the document date resets PostingDate to the same value. A separate
                    // posting date has to be set after the document date.
                    if (propertyName == "CashSalesDate") PostingDate = CashSalesDate;

                    if (propertyName == "Debtor")
                    {
                        // Choosing a customer resets currency, salesperson and rates to that
                        // customer's defaults. Clearing the customer falls back to the local
                        // currency and the default salesperson.
                        Currency = Debtor == null ? Currencies.GetLocalCurrency(Session) : Debtor.Currency;
                        SalesPerson = Debtor == null ? SalesPersons.GetDefault(Session) : Debtor.SalesPerson;
                        // These are the currency's default sales rates. For a new foreign-currency
                        // document, the period rate below can replace CurrencyRate. For example, a
                        // default of 4.20 and a period rate of 4.35 give 4.35, while a period rate
                        // of 0 keeps 4.20.
                        CurrencyRate = Currency.DefaultSalesRate;
                        ReverseRate = Currency.DefaultSalesReverseRate;

                        CompanyProfile cp = this.Session.FindObject<CompanyProfile>(null);
                        if (cp != null)
                        {
                            // Only references whose type is FromCustomerMaintenance are rebuilt
                            // for the new customer. Manual and transaction-based references are
                            // left as they are.
                            if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                            {
                                // The old customer's value is cleared first, so a customer with an
                                // empty field gets the company default rather than a stale
                                // reference.
                                JomPayRef1 = null;
                                if (Debtor != null)
                                {
                                    // A source value not listed in the switch leaves the reference
                                    // null, and the fallback below then fills it with the company
                                    // default.
                                    switch (cp.Ref1FromCustomerMain)
                                    {
                                        case RefFromCustomerMain.CompanyCode:
                                            JomPayRef1 = Debtor.CompanyCode;
                                            break;
                                        case RefFromCustomerMain.PhoneNo1:
                                            JomPayRef1 = Debtor.PhoneNo1;
                                            break;
                                        case RefFromCustomerMain.PhoneNo2:
                                            JomPayRef1 = Debtor.PhoneNo2;
                                            break;
                                        case RefFromCustomerMain.Email:
                                            JomPayRef1 = Debtor.Email;
                                            break;
                                    }
                                }
                                if (string.IsNullOrEmpty(JomPayRef1)) JomPayRef1 = cp.GetDefaultValueRefFromCustomerMain(cp.Ref1FromCustomerMain);
                            }

                            // The second reference follows the same rule, using its own source
                            // setting from the profile.
                            if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                            {
                                JomPayRef2 = null;
                                if (Debtor != null)
                                {
                                    switch (cp.Ref2FromCustomerMain)
                                    {
                                        case RefFromCustomerMain.CompanyCode:
                                            JomPayRef2 = Debtor.CompanyCode;
                                            break;
                                        case RefFromCustomerMain.PhoneNo1:
                                            JomPayRef2 = Debtor.PhoneNo1;
                                            break;
                                        case RefFromCustomerMain.PhoneNo2:
                                            JomPayRef2 = Debtor.PhoneNo2;
                                            break;
                                        case RefFromCustomerMain.Email:
                                            JomPayRef2 = Debtor.Email;
                                            break;
                                    }
                                }
                                if (string.IsNullOrEmpty(JomPayRef2)) JomPayRef2 = cp.GetDefaultValueRefFromCustomerMain(cp.Ref2FromCustomerMain);
                            }
                        }
                    }

                    // Without a customer, only the currency is reset and the rest of this branch
                    // is skipped. The method returns here, so no later branch runs for this
                    // change.
                    if (Debtor == null)
                    {
                        this.ResetCurrencyIfAdvanceCurrency();
                        return;
                    }
                    // Spot rates are only looked up for new foreign-currency documents that have a
                    // date. When the receive-payment module is on and a receive account is set,
                    // the account's currency drives the rate instead.
                    if (new_object && Currency.IsForeign && !IsLoading && !IsSaving && CashSalesDate != DateTime.MinValue)
                    {
                        // The spot-rate lookup also runs when only the date changed on a new
                        // document that has a customer, because this block is shared by both
                        // properties.
                        if (SysaVelModuleHelper.IsModuleEnabled(ModuleValue._29_Sales_ReceivePayment, ModuleType.RuntimeControl) && ReceiveAccount != null)
                            ResetCurrencyIfAdvanceCurrency();
                        else
                        {
                            decimal spotRateByPeriod = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, CashSalesDate);
                            // A zero or negative period rate means no rate was defined. In that
                            // case the customer-default rate set above stays in effect.
                            if (spotRateByPeriod > 0) CurrencyRate = spotRateByPeriod;
                        }

                        //Set DeferredVAT when inserting
                        if (new_object && propertyName == "Debtor") IsDeferredVAT = Debtor.IsDeferredVAT;
                    }
                }
                else if (propertyName == "CashSalesCode")
                {
                    // When no invoice shares this Id, only the JomPay update below runs.
                    Invoices arInvoice = Session.GetObjectByKey<Invoices>(Id);
                    // This keeps the linked AR invoice's code in step with the document code.
                    if (arInvoice != null) arInvoice.DocCode = CashSalesCode;
                    //update JomPay Ref
                    CompanyProfile cp = this.Session.FindObject<CompanyProfile>(null);
                    if (cp != null)
                    {
                        // For example, with Ref1 set to FromTransaction and a DocCode source, a
                        // new code of CS-0001 becomes JomPayRef1 = CS-0001.
                        if (JomPayRefType1 == JomPayRefType.FromTransaction && cp.Ref1FromTransaction == RefFromTransaction.DocCode)
                            JomPayRef1 = CashSalesCode;
                        if (JomPayRefType2 == JomPayRefType.FromTransaction && cp.Ref2FromTransaction == RefFromTransaction.DocCode)
                            JomPayRef2 = CashSalesCode;

                        // Any JomPay reference left empty falls back to the company's transaction
                        // default, whichever field changed.
                        if (string.IsNullOrEmpty(JomPayRef1)) JomPayRef1 = cp.GetDefaultValueRefFromTransaction(cp.Ref1FromTransaction);
                        if (string.IsNullOrEmpty(JomPayRef2)) JomPayRef2 = cp.GetDefaultValueRefFromTransaction(cp.Ref2FromTransaction);
                    }
                }
                else if (propertyName == "ReferenceNo")
                {
                    //update JomPay Ref
                    CompanyProfile cp = this.Session.FindObject<CompanyProfile>(null);
                    if (cp != null)
                    {
                        // This mirrors the code branch, but for references whose transaction
                        // source is RefNo. It copies the new ReferenceNo into them.
                        if (JomPayRefType1 == JomPayRefType.FromTransaction && cp.Ref1FromTransaction == RefFromTransaction.RefNo)
                            JomPayRef1 = ReferenceNo;
                        if (JomPayRefType2 == JomPayRefType.FromTransaction && cp.Ref2FromTransaction == RefFromTransaction.RefNo)
                            JomPayRef2 = ReferenceNo;

                        if (string.IsNullOrEmpty(JomPayRef1)) JomPayRef1 = cp.GetDefaultValueRefFromTransaction(cp.Ref1FromTransaction);
                        if (string.IsNullOrEmpty(JomPayRef2)) JomPayRef2 = cp.GetDefaultValueRefFromTransaction(cp.Ref2FromTransaction);
                    }
                }
                else if (propertyName == "IsPostToAR")
                {
                    // Posting to AR and multi-payment both make the receive account and bank
                    // charges inapplicable. See ResetReceiveAccount.
                    ResetReceiveAccount();
                    // ResetReceiveAccount runs first so that the currency reset sees the new
                    // receive account: null when posting to AR, or the default cash account
                    // otherwise.
                    ResetCurrencyIfAdvanceCurrency();
                }
                else if (propertyName == "UseMultiPayment")
                {
                    // Unlike the AR toggle, switching multi-payment leaves the currency and rates
                    // as they are.
                    ResetReceiveAccount();
                }
                else if (propertyName == "ReceiveAccount")
                {
                    ResetCurrencyIfAdvanceCurrency();
                    // Bank-charge defaults come from the bank settings of the chosen account. This
                    // applies only to new documents, so saved charges are not overwritten.
                    if (new_object && BankSetting != null)
                    {
                        if (BankSetting.BankChargesAccount != null) BankChargesAccount = BankSetting.BankChargesAccount;
                        else BankChargesAccount = DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, this.Session);

                        // When the bank setting has no charge text, the amount is not recalculated
                        // and any previous amount stays.
                        if (!string.IsNullOrEmpty(BankSetting.BankCharges))
                            GetBankChargesAmount();
                    }
                }
                else if (propertyName == "NetTotalAmount")
                {
                    // On new documents, percentage bank charges track the net total.
                    if (new_object)
                        GetBankChargesAmount();
                }
                else if (propertyName == "JomPayRef1" || propertyName == "JomPayRef2")
                {
                    CompanyProfile cp = this.Session.FindObject<CompanyProfile>(null);
                    if (cp != null)
                    {
                        // A JomPay reference cleared by the user is refilled from its configured
                        // source, so it never stays empty while a company profile exists.
                        if (string.IsNullOrEmpty(JomPayRef1))
                        {
                            if (JomPayRefType1 == JomPayRefType.ManuallyDefined)
                                JomPayRef1 = cp.Ref1ManualDefine;
                            else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                                JomPayRef1 = cp.GetDefaultValueRefFromCustomerMain(cp.Ref1FromCustomerMain);
                            else if (JomPayRefType1 == JomPayRefType.FromTransaction)
                                JomPayRef1 = cp.GetDefaultValueRefFromTransaction(cp.Ref1FromTransaction);
                        }
                        if (string.IsNullOrEmpty(JomPayRef2))
                        {
                            if (JomPayRefType2 == JomPayRefType.ManuallyDefined)
                                JomPayRef2 = cp.Ref2ManualDefine;
                            else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                                JomPayRef2 = cp.GetDefaultValueRefFromCustomerMain(cp.Ref2FromCustomerMain);
                            else if (JomPayRefType2 == JomPayRefType.FromTransaction)
                                JomPayRef2 = cp.GetDefaultValueRefFromTransaction(cp.Ref2FromTransaction);
                        }
                    }
                }
            }
        }
        // The bank setting's charge text is either a percentage ending in "%" or a fixed amount.
        // For example, "2%" on a net total of 500 gives 10. Fixed text goes through decimal.Parse
        // and throws if it is not a number. With no setting, or empty text, the charge is zero.
        private void GetBankChargesAmount()
        {
            if (this.BankSetting != null && !string.IsNullOrEmpty(this.BankSetting.BankCharges))
            {
                //Use DiscountHelper to calculate percentage
                if (this.BankSetting.BankCharges.EndsWith("%"))
                    BankChargesAmount = DiscountHelper.GetDiscountAmount(NetTotalAmount, this.BankSetting.BankCharges, DiscountMethod.ByValueAndPercentage);
                else
                    BankChargesAmount = decimal.Parse(this.BankSetting.BankCharges);
            }
            else
                BankChargesAmount = decimal.Zero;

            // The amount is written to the BankCharges object and not through this object's
            // SetPropertyValue. Without this event, views bound to BankChargesAmount would not see
            // the new value.
            base.RaisePropertyChangedEvent("BankChargesAmount");
        }
        // With the receive-payment module on, the rate follows the period rate for the date. If
        // the period rate is not above zero, it falls back to the currency default. When a receive
        // account exists, its currency replaces the customer's currency.
        private void ResetCurrencyIfAdvanceCurrency()
        {
            bool _isAFModuleEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue._29_Sales_ReceivePayment, ModuleType.RuntimeControl);
            // The currency is first reset to the customer's currency, or to local when there is no
            // customer, before either of the branches below applies.
            Currency = Debtor == null ? Currencies.GetLocalCurrency(Session) : Debtor.Currency;

            if (_isAFModuleEnabled && ReceiveAccount == null)
            {
                decimal spotrate = Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, CashSalesDate);
                if (spotrate > decimal.Zero) this.CurrencyRate = spotrate;
                else if (Currency.DefaultSalesRate > decimal.Zero) CurrencyRate = Currency.DefaultSalesRate;

                // Unlike CurrencyRate, ReverseRate has no fallback here and takes the period value
                // exactly as it is returned.
                ReverseRate = Currencies.GetSalesCurrencyReverseRateByPeriod(Session, Currency.Id, CashSalesDate);
            }
            // Without a receive account, the customer's currency and the rates set above stay in
            // effect.
            if (ReceiveAccount == null) return;
            var new_object = Session.IsNewObject(this);
            // When this is called from OnChanged, loading and saving are both false, so the second
            // operand is true and only the module flag decides whether the receive account's
            // currency is applied.
            if ((!(!new_object && Currency == ReceiveAccount.Currency) || !IsLoading && !IsSaving) && _isAFModuleEnabled)
            {
                Currency = ReceiveAccount.Currency;
                decimal spotrate = Currencies.GetSalesCurrencyRateByPeriod(Session, ReceiveAccount.Currency.Id, CashSalesDate);
                if (spotrate > decimal.Zero) this.CurrencyRate = spotrate;
                else if (Currency.DefaultSalesRate > decimal.Zero) CurrencyRate = Currency.DefaultSalesRate;

                ReverseRate = Currencies.GetSalesCurrencyReverseRateByPeriod(Session, ReceiveAccount.Currency.Id, CashSalesDate);
            }
        }

        private void ResetReceiveAccount()
        {
            // The bank charge object is deleted, not just unlinked, so no orphan charge row
            // survives.
            if (IsPostToAR || UseMultiPayment)
            {
                // Clearing the account fires OnChanged's ReceiveAccount branch, which resets the
                // currency again for the new state.
                ReceiveAccount = null;
                if (BankCharges != null) Session.Delete(BankCharges);
                BankCharges = null;
            }
            else
            {
                // Restoring the default cash account also fires OnChanged's ReceiveAccount branch.
                // On new documents, that branch can reload bank-charge defaults from the account's
                // bank settings.
                ReceiveAccount = DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashSales, this.Session);
                if (BankCharges != null)
                {
                    // An existing charge is kept in the document's current currency and rate.
                    BankCharges.Currency = Currency;
                    BankCharges.CurrencyRate = CurrencyRate;
                }
            }
        }
        #region IDocBase Members
        // Uniqueness is checked in two places: a unique database index and a validation rule with
        // a readable message. Codes are limited to 30 characters. The auto-code setup takes the
        // date, project, location and counter from the named properties.
        [
Indexed(Name = "UQ__CASHSALE__F829FC9D5FD3FEBE", Unique = true),
RuleUniqueValue(CustomMessageTemplate = "Cash Sales '{CashSalesCode}' already exists."),
Size(30), DevExpress.Xpo.DisplayName("CS #"),
PelriNo.Common.AutoDocCode(DateField = "CashSalesDate", ProjectField = "Project", LocationField = "StockLocation", CounterField = "Counter", TableName = "CashSales"),
EditorAlias("SysaVelAutoCodeEditor"), NonCloneable, ImmediatePostData,
ExcelTemplateMember]
        public string CashSalesCode
        {
            get { return fCashSalesCode; }
            // Each change runs OnChanged's code branch, which keeps the linked invoice's DocCode
            // and any DocCode-based JomPay reference in step.
            set { SetPropertyValue<string>("CashSalesCode", ref fCashSalesCode, value); }
        }
        #endregion
        #region IDocDate Members
        // The date is checked against the posting-period and cutoff-date rules, and it is not
        // copied when the document is cloned.
        [VisibleInLookupListView(true), RulePostingPeriod, RuleCutoffDate, NonCloneable, ImmediatePostData, DevExpress.Xpo.DisplayName("Date"), ExcelTemplateMember, EditorAlias("DocDatePropertyEditor")]
        public DateTime CashSalesDate
        {
            get { return fCashSalesDate; }
            // Setting the date outside load and save also overwrites PostingDate with the same
            // value through OnChanged.
            set { SetPropertyValue<DateTime>("CashSalesDate", ref fCashSalesDate, value); }
        }
        // PostingDate is required and checked by the same period and cutoff rules. On a non-AR
        // save it is temporarily replaced by CashSalesDate while the GL post runs.
        [NonCloneable, RuleRequiredField, RulePostingPeriod, RuleCutoffDate, ExcelTemplateMember, VisibleInListView(false)]
        public DateTime PostingDate
        {
            get { return fPostingDate; }
            set { SetPropertyValue("PostingDate", ref fPostingDate, value); }
        }
        #endregion
        #region Sales Related Fields
        [Size(50)]
        public string SalesTaxexEmptionno
        {
            get { return fSalesTaxexEmptionno; }
            set { SetPropertyValue<string>("SalesTaxexEmptionno", ref fSalesTaxexEmptionno, value); }
        }
        public DateTime SalesTaxExpiryDate
        {
            get { return fSalesTaxExpiryDate; }
            set { SetPropertyValue<DateTime>("SalesTaxExpiryDate", ref fSalesTaxExpiryDate, value); }
        }
        public decimal Misccharges
        {
            get { return fMisccharges; }
            set { SetPropertyValue<decimal>("Misccharges", ref fMisccharges, value); }
        }
        public decimal LessDeposit
        {
            get { return fLessDeposit; }
            set { SetPropertyValue<decimal>("LessDeposit", ref fLessDeposit, value); }
        }
        // ImmediatePostData sends the change at once, so ResetReceiveAccount and the appearance
        // rules that hide the bank-charge fields react before the document is saved.
        [VisibleInListView(false), ImmediatePostData]
        public bool UseMultiPayment
        {
            get { return fUseMultiPayment; }
            set { SetPropertyValue<bool>("UseMultiPayment", ref fUseMultiPayment, value); }
        }
        // The account is required only when neither AR posting nor multi-payment is used. The
        // lookup lists only active, non-sub accounts whose special account Id is in the listed
        // set.
        [RuleRequiredField(CustomMessageTemplate = "Receive Account must not be empty.", TargetCriteria = "IsPostToAR = false And UseMultiPayment = false"),
        DataSourceCriteria("IsActive = True AND IsSubAccount = False AND SpecialAccount.Id In(3, 4, 5)"),
        ExcelTemplateMember,
        Persistent("ReceiveAccountId"), ModelDefault("LookupProperty", "Description")]
        public GLAccount ReceiveAccount
        {
            get { return fReceiveAccount; }
            set { SetPropertyValue<GLAccount>("ReceiveAccount", ref fReceiveAccount, value); }
        }
        [VisibleInListView(false), Country("MY"), Size(50)]
        public string BillerCode
        {
            get { return fBillerCode; }
            set { SetPropertyValue<string>("BillerCode", ref fBillerCode, value); }
        }
        // Each reference type selects where its JomPay reference is refilled from: a manual value,
        // a customer field or a transaction field. See LoadCompanyProfileJomPay and OnChanged.
        [VisibleInListView(false), Country("MY"), EditorAlias("EnumRadioGroupPropertyEditor")]
        public JomPayRefType JomPayRefType1
        {
            get { return fJomPayRefType1; }
            set { SetPropertyValue("JomPayRefType1", ref fJomPayRefType1, value); }
        }
        [VisibleInListView(false), Country("MY"), Size(50)]
        public string JomPayRef1
        {
            get { return fJomPayRef1; }
            set { SetPropertyValue("JomPayRef1", ref fJomPayRef1, value); }
        }
        [VisibleInListView(false), Country("MY"), EditorAlias("EnumRadioGroupPropertyEditor")]
        public JomPayRefType JomPayRefType2
        {
            get { return fJomPayRefType2; }
            set { SetPropertyValue("JomPayRefType2", ref fJomPayRefType2, value); }
        }
        [VisibleInListView(false), Country("MY"), Size(50)]
        public string JomPayRef2
        {
            get { return fJomPayRef2; }
            set { SetPropertyValue("JomPayRef2", ref fJomPayRef2, value); }
        }
        [VisibleInListView(false), Country("MY")]
        public bool UseCreditCard
        {
            get { return fUseCreditCard; }
            set { SetPropertyValue("UseCreditCard", ref fUseCreditCard, value); }
        }
        ///<summary>
        ///Bank Charges
        ///</summary>
        [VisibleInListView(false), VisibleInDetailView(false), VisibleInLookupListView(false), Aggregated, ExpandObjectMembers(ExpandObjectMembers.Never)]
        public BankCharges BankCharges
        {
            // Being aggregated, the charge object is saved and deleted together with this
            // document. CreateBankCharges assigns the backing field directly and does not go
            // through this setter.
            get { return _BankCharges; }
            set { SetPropertyValue("BankCharges", ref _BankCharges, value); }
        }
        // The lookup lists only active, non-sub accounts with either no special account or one
        // whose Id is in the listed set.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false), DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))"), ModelDefault("LookupProperty", "GLAccountCode"), ImmediatePostData]
        public GLAccount BankChargesAccount
        {
            get
            {
                // The account lives on the aggregated BankCharges object. Reading it never creates
                // one, but setting it outside load or save creates one on demand.
                if (_BankCharges != null) return _BankCharges.GLAccount;
                return null;
            }
            set
            {
                // Values assigned while loading or saving are dropped, because the account is
                // stored on the BankCharges object and not on this document.
                if (!IsSaving && !IsLoading)
                {
                    EnsureBankCharges();
                    _BankCharges.GLAccount = value;
                }
            }
        }
        [NonPersistent, XafDisplayName("Bank Charges"), EditorAlias("BankChargesPropertyEditor"), ImmediatePostData]
        public decimal BankChargesAmount
        {
            get
            {
                if (_BankCharges != null)
                {
                    return _BankCharges.Amount;
                }
                return decimal.Zero;
            }
            // Setting the amount always creates the charge object if it is missing, even to store
            // zero.
            set
            {
                // Unlike the account setter, this setter has no load or save guard, so assigning
                // an amount at any time creates the charge object if it is missing.
                EnsureBankCharges();
                _BankCharges.Amount = value;
            }
        }
        private void EnsureBankCharges()
        {
            if (_BankCharges == null)
            {
                CreateBankCharges();
            }
        }
        private void CreateBankCharges()
        {
            // The new charge object receives this document as its owner. It is stored straight
            // into the field, so no property-change notification is raised for BankCharges.
            _BankCharges = new BankCharges(Session, this);
        }

        // This value is not cached. Each read runs a session query, and a single change can read
        // it several times through OnChanged and GetBankChargesAmount.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        public BankAccountSettings BankSetting
        {
            get
            {
                // This returns the first bank settings row for the receive account, or null when
                // there is no account or no matching row.
                if (ReceiveAccount != null) return Session.Query<BankAccountSettings>().Where(o => o.GLAccount == ReceiveAccount).FirstOrDefault();
                return null;
            }
        }
        // The explicit IReferenceSimple.ReferenceNo returns this value, and the class-level
        // CopyMemberAlias maps ChequeNo to S_ChequeNo.
        [Size(50), ExcelTemplateMember]
        public string ChequeNo
        {
            get { return fChequeNo; }
            set { SetPropertyValue("ChequeNo", ref fChequeNo, value); }
        }
        [Size(20)]
        public string SalesTypeCode
        {
            get { return fSalesTypeCode; }
            set { SetPropertyValue<string>("SalesTypeCode", ref fSalesTypeCode, value); }
        }
        [Size(20)]
        public string PriceTag
        {
            get { return fPriceTag; }
            set { SetPropertyValue<string>("PriceTag", ref fPriceTag, value); }
        }
        // The auto-code attribute on CashSalesCode names this property as its counter field.
        [Persistent("CounterId")]
        public POSCounter Counter
        {
            get { return fCounter; }
            set { SetPropertyValue<POSCounter>("Counter", ref fCounter, value); }
        }
        [DevExpress.Xpo.DisplayName("Processed")]
        public bool Isprocessed
        {
            get { return fIsprocessed; }
            set { SetPropertyValue<bool>("Isprocessed", ref fIsprocessed, value); }
        }

        // This flag picks the save route in OnSaving, the required-field and appearance rules, and
        // the knock-off checks. OnSaving stores it per user as the default for that user's next
        // new document.
        [XafDisplayName("Post To AR"), ImmediatePostData, ExcelTemplateMember]
        public bool IsPostToAR
        {
            get { return fIsPostToAR; }
            set { SetPropertyValue<bool>("IsPostToAR", ref fIsPostToAR, value); }
        }
        // The setter is protected, so only this class or a derived class can mark a document as
        // POS. Because the flag is not persisted, it is false again after a reload unless it is
        // set again.
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool IsPOS
        {
            get { return _IsPOS; }
            protected set { _IsPOS = value; }
        }
        // This is not persisted and defaults to false. While it is true, a non-AR save skips the
        // GL post.
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool WaitingForPayment { get; set; }

        // The lines are aggregated, so they are saved and deleted with the document. Almost every
        // interface member below works on this collection.
        [Association("CashSalesDetailsReferencesCashSales", typeof(CashSalesDetails)), Aggregated, ExcelTemplateMember]
        public XPCollection<CashSalesDetails> CashSalesDetailsCollection
        {
            get { return GetCollection<CashSalesDetails>("CashSalesDetailsCollection"); }
        }
        // The payment lines are aggregated. The class-level rule requires their amounts to add up
        // to DueAmount when multi-payment is used outside POS.
        [Association("CS-MultiPayments", typeof(CSPaymentMethod)), Aggregated]
        public XPCollection<CSPaymentMethod> MultiPayments
        {
            get { return GetCollection<CSPaymentMethod>("MultiPayments"); }
        }
        // This aggregated classification object, when present, is the one IsBIRGovernment reads in
        // place of the customer's classification.
        [Aggregated, ExpandObjectMembers(ExpandObjectMembers.Never), DevExpress.Xpo.DisplayName("BIR Classification"), Country("PH"), ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false)]
        public GLBIRClsInfo GLBIRClsInfo
        {
            get { return _GLBIRClsInfo; }
            set { SetPropertyValue("GLBIRClsInfo", ref _GLBIRClsInfo, value); }
        }
        #endregion

        #region IReferenceSimple Members
        string IReferenceSimple.ReferenceNo
        {
            // For IReferenceSimple, the document's reference is its cheque number and not
            // ReferenceNo.
            get { return ChequeNo; }
        }
        #endregion
        #region IAccountDoc Members
        DRCR IAccountDoc.DRCR
        {
            // A cash sale is reported as a debit document.
            get { return PelriNo.Common.DRCR.DR; }
        }
        #endregion

        #region IDocBase Members
        string IDocBase.DocCode
        {
            get { return CashSalesCode; }
        }
        DateTime IDocDate.DocDate
        {
            get { return CashSalesDate; }
            set { CashSalesDate = value; }
        }
        #endregion
        #region IAccountDoc Members
        string IAccountDoc.JournalType
        {
            // GL entries from this document use journal type "CS".
            get { return "CS"; }
        }
        TranxType IAccountDoc.TransactionType
        {
            get { return TranxType.Sales; }
        }
        GLAccount IAccountDoc.GLAccount
        {
            // The document's own account is the receive account. It is null when posting to AR or
            // using multi-payment, because ResetReceiveAccount clears it in those cases.
            get { return this.ReceiveAccount; }
        }
        #endregion
        #region IDocBase Members
        string IDocBase.Description
        {
            // Both this and IPaymentMethod.Description use the customer's name as the document
            // description.
            get { return DebtorName; }
        }
        #endregion
        #region ISupportStockPosting Members
        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            // Stock posting skips lines with no stock, no UOM or zero quantity. It also skips
            // lines transferred from a delivery order, because those lines already carry their own
            // stock movement.
            CashSalesDetails[] items = this.CashSalesDetailsCollection.Where(o => o.Stock != null && o.UOM != null && o.Qty != decimal.Zero && (o.TransferLink == null || o.TransferLink.DeliveryOrderDetail == null)).ToArray();
            return items;
        }
        #endregion
        #region IGLPostingHistory Members
        Guid IGLPostingHistory.GetGLPostingDocumentId()
        {
            // GL posting history is keyed by the same Id that the linked invoice uses.
            return Id;
        }
        #endregion
        #region ISupportInventoryTransferByDoc Members
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details
        {
            // Inventory transfer receives all lines, including lines without stock, unlike stock
            // posting.
            get { return CashSalesDetailsCollection.ToArray(); }
        }
        #endregion

        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            // Inventory detail items include every line, and the minimum-price control below
            // filters them further.
            IInventoryDetailItem[] details = CashSalesDetailsCollection.ToArray();
            return details;
        }
        protected override ICollection<IStockSalesItem> GetStockSalesItems()
        {
            return CashSalesDetailsCollection.ToArray();
        }
        #region ObjectStatus

        public override string GetObjectStatus()
        {
            var status = base.GetObjectStatus();
            // Statuses are joined with ", " only when text already exists. For example, an empty
            // base status with AR posting gives just the AR text, and a non-empty base status
            // gives "base, AR text".
            if (IsPostToAR) status += (status == String.Empty ? String.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.PostedToAR);
            if (IsSSTBadDebt) status += (status == String.Empty ? String.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.SSTBadDebt);
            return status;
        }

        #endregion
        #region IKnockoffObjectValidator Members
        // This is an error rule on save and delete. It returns false, and so blocks the change,
        // when a matched invoice changes its post-to-AR mode. It also blocks when tracked fields
        // change after knock-off, unless "AllowModifyAfterKnockOff" is on. The PH check also
        // covers deferred VAT, reference, title, project and line fields.
        [NonPersistent, System.ComponentModel.Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save;Delete", ResultType = ValidationResultType.Error, CustomMessageTemplate = "Invoice '{CashSalesCode}' is already knocked-off. Modification is not allowed.")]
        public bool AllowModifyAfterKnockoff
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    Invoices inv = Session.GetObjectByKey<Invoices>(Id);
                    if (inv != null)
                    {
                        // The matches are reloaded from the database, so matches made elsewhere
                        // since the invoice was loaded are counted.
                        inv.MatchedDataCollection.Reload();
                        if (inv.MatchedDataCollection.Count > 0 && !SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                        {
                            // A change of posting mode is blocked only when the invoice has
                            // matches and modifying after knock-off is not allowed.
                            if (this._oldIsPostToAR != this.IsPostToAR) return false;
                        }
                        if (IsPostToAR)
                        {
                            if (GlobalData.CountryCode == "PH" && !Session.IsNewObject(this))
                            {
                                if (inv.MatchedDataCollection.Count > 0 && !SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                                {
                                    if (_oldDeferredVAT != IsDeferredVAT) return false;
                                    if (_oldReferenceNo != ReferenceNo) return false;
                                    if (_oldTitle != Title) return false;
                                    if (_oldProject != Project) return false;
                                    foreach (CashSalesDetails detail in CashSalesDetailsCollection)
                                    {
                                        // These line comparisons depend on each line's
                                        // ReadOriginalValues having run through
                                        // ReadKnockoffObjectValues. Otherwise the old values are
                                        // stale.
                                        if (detail.OldStock != detail.Stock) return false;
                                        if (detail.OldDescription != detail.Description) return false;
                                        if (detail.OldTaxCode != detail.TaxCode) return false;
                                    }
                                }
                            }
                            // The invoice is refreshed from this document before the helper
                            // compares it. Reading this property therefore changes the in-session
                            // invoice.
                            inv.NetTotalAmount = this.NetTotalAmount;
                            inv.NetTotalAmountLocal = this.NetTotalAmountLocal;
                            inv.IsCancelled = this.IsCancelled;
                            inv.DocCode = CashSalesCode;
                            inv.CurrencyRate = this.CurrencyRate;
                            inv.Debtor = this.Debtor;
                            inv.TaxDate = this.TaxDate;
                            inv.DocDate = this.CashSalesDate;
                            inv.TotalServiceAmount = this.TotalServiceAmount;

                            // The helper compares the refreshed invoice against the originals that
                            // knockoffHelper holds, including the lines.
                            var isKnockedOff = knockoffHelper.IsClearKnockoffNeeded(Session, inv) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, inv, CashSalesDetailsCollection.ToList<AccountSalesDetailBaseObject>());
                            if (isKnockedOff)
                            {
                                bool getsystemdata = SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false);
                                // When a change is found, the result is the
                                // AllowModifyAfterKnockOff option itself: false blocks the save
                                // with an error, and true lets ClearMatchedNeeded warn instead.
                                return getsystemdata;
                            }
                        }
                    }
                }
                // A new document, a document with no invoice, or one not posted to AR with no mode
                // change passes this check.
                return true;
            }
        }
        // This is the warning counterpart. It only applies when modifying after knock-off is
        // allowed, and it reports that the matched data will be cleared on save.
        [NonPersistent, System.ComponentModel.Browsable(false), RuleFromBoolProperty(DefaultContexts.Save, TargetContextIDs = "Save", InvertResult = true, ResultType = ValidationResultType.Warning, CustomMessageTemplate = "{CashSalesCode} is already knocked-off. Matched data will be cleared.")]
        public bool ClearMatchedNeeded
        {
            get
            {
                // The warning is considered only when modifying after knock-off is allowed, so it
                // never appears together with the error from AllowModifyAfterKnockoff.
                if (!Session.IsNewObject(this) && SystemData.GetSystemData<bool>(Session, "AllowModifyAfterKnockOff", false))
                {
                    Invoices inv = Session.GetObjectByKey<Invoices>(Id);
                    if (inv != null)
                    {
                        inv.MatchedDataCollection.Reload();
                        if (inv.MatchedDataCollection.Count > 0)
                        {
                            // This returns true where AllowModifyAfterKnockoff would return false.
                            // Because of InvertResult, true shows the warning. For example, with
                            // the option on, matches present and the mode switched, the user is
                            // warned that matches will be cleared.
                            if (this._oldIsPostToAR != this.IsPostToAR) return true;
                        }
                        if (IsPostToAR)
                        {
                            if (GlobalData.CountryCode == "PH" && !Session.IsNewObject(this))
                            {
                                if (inv.MatchedDataCollection.Count > 0)
                                {
                                    if (_oldDeferredVAT != IsDeferredVAT) return true;
                                    if (_oldReferenceNo != ReferenceNo) return true;
                                    if (_oldTitle != Title) return true;
                                    if (_oldProject != Project) return true;
                                    foreach (CashSalesDetails detail in CashSalesDetailsCollection)
                                    {
                                        if (detail.OldStock != detail.Stock) return true;
                                        if (detail.OldDescription != detail.Description) return true;
                                        if (detail.OldTaxCode != detail.TaxCode) return true;
                                    }
                                }
                            }
                            // The invoice is refreshed the same way as in
                            // AllowModifyAfterKnockoff, so reading this property also changes the
                            // in-session invoice.
                            inv.NetTotalAmount = this.NetTotalAmount;
                            inv.NetTotalAmountLocal = this.NetTotalAmountLocal;
                            inv.IsCancelled = this.IsCancelled;
                            inv.DocCode = CashSalesCode;
                            inv.CurrencyRate = this.CurrencyRate;
                            inv.Debtor = this.Debtor;
                            inv.TaxDate = this.TaxDate;
                            inv.DocDate = this.CashSalesDate;
                            inv.TotalServiceAmount = this.TotalServiceAmount;

                            var isKnockedOff = knockoffHelper.IsClearKnockoffNeeded(Session, inv) || knockoffHelper.IsPropertyChangedAfterKnockoff(Session, inv, CashSalesDetailsCollection.ToList<AccountSalesDetailBaseObject>());
                            return isKnockedOff;
                        }
                    }
                }
                return false;
            }
        }
        // Deleting an AR-posted document that has matches only warns, because OnDeleting removes
        // the invoice anyway.
        [NonPersistent, System.ComponentModel.Browsable(false), RuleFromBoolProperty(DefaultContexts.Delete, TargetContextIDs = "Delete", InvertResult = true, ResultType = ValidationResultType.Warning, CustomMessageTemplate = "{CashSalesCode} is already knocked-off. Matched data will be cleared.")]
        public bool IsDeletingMatched
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    if (IsPostToAR)
                    {
                        Invoices inv = Session.GetObjectByKey<Invoices>(Id);
                        if (inv != null)
                        {
                            // Only AR-posted documents can have matches, so a document posted
                            // directly to the GL never warns on delete.
                            bool isMatched = knockoffHelper.IsMatched(Session, inv);
                            return isMatched;
                        }
                    }
                }
                return false;
            }
        }
        #endregion
        #region IBarcodeScan Members
        IStockDetailWithUOM[] IBarcodeScan.ScannedDetailItems
        {
            get { return GetScannedDetailItems(); }
        }
        IStockDetailWithUOM IBarcodeScan.CreateNewItem()
        {
            return CreateNewItem();
        }
        void IBarcodeScan.AddItem(IStockDetailWithUOM item)
        {
            // The item must be a CashSalesDetails, such as one from CreateNewItem. Any other type
            // throws InvalidCastException at this cast.
            AddItem((CashSalesDetails)item);
        }

        // Scanned items are all current lines, so a scan can find a line already on the document.
        protected virtual IStockDetailWithUOM[] GetScannedDetailItems()
        {
            IStockDetailWithUOM[] details = CashSalesDetailsCollection.ToArray();
            return details;
        }
        protected virtual IStockDetailWithUOM CreateNewItem()
        {
            // The new line is created in this document's session but is not attached until AddItem
            // adds it.
            return new CashSalesDetails(Session);
        }
        protected virtual void AddItem(CashSalesDetails item)
        {
            CashSalesDetailsCollection.Add(item);
        }
        #endregion
        #region IMasterProject Members
        Project IMasterProject.Project
        {
            get { return Project; }
        }
        // The master project, cost-centre and location helpers receive every line, so header
        // values can be pushed to lines without stock too.
        IList<IDetailProject> IMasterProject.Details
        {
            get { return CashSalesDetailsCollection.ToArray(); }
        }
        #endregion
        #region IMasterCostCentre Members
        CostCentre IMasterCostCentre.CostCentre
        {
            get { return this.CostCentre; }
        }
        IList<IDetailCostCentre> IMasterCostCentre.Details
        {
            get { return CashSalesDetailsCollection.ToArray(); }
        }
        #endregion
        #region IMasterLocation Members
        StockLocations IMasterLocation.Location
        {
            get { return StockLocation; }
        }
        IList<IDetailLocation> IMasterLocation.Details
        {
            get { return CashSalesDetailsCollection.ToArray(); }
        }
        #endregion
        #region ISerialNumberDoc
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (CashSalesDetailsCollection != null)
                {
                    // Every line is exposed as a serial-number item, whether or not it has stock.
                    List<ISerialNumber> details = CashSalesDetailsCollection.Select(o => o).ToList<ISerialNumber>();
                    return details;
                }
                return null;
            }
        }
        #endregion
        #region IGLPosting Members
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems
        {
            get
            {
                // GL detail lines exclude lines without stock, items of type "T", and bundled
                // lines.
                return CashSalesDetailsCollection.Where(o => o.Stock != null && o.Stock.ItemTypeCode != "T" && (!o.IsBundled.HasValue || !o.IsBundled.Value));
            }
        }
        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            List<IAccountDetailItem> postingItems = args.PostingItems;
            // GL item collection goes through the virtual method, so derived classes can change
            // which items are posted.
            CollectGLPostingItems(args);
        }
        protected virtual void CollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            List<IAccountDetailItem> postingItems = args.PostingItems;
            // AR-posted documents contribute no GL items here, because the invoice carries the
            // posting.
            postingItems.Clear();
            if (!IsPostToAR)
            {
                // These are the owner's filtered detail items, meaning the lines kept by
                // IGLPosting.DetailItems.
                postingItems.AddRange(args.Owner.DetailItems);
                // Local amounts of the payment lines are adjusted to DueAmountLocal before the
                // multi-payment items are collected, so those items use the adjusted values.
                if (UseMultiPayment)
                    PaymentMethod.AdjustPaymentLocalAmount(MultiPayments, DueAmount, DueAmountLocal);

                postingItems.AddRange(GLPostingHelper.GetMultiPaymentPostingItems<CashSales>(Session, this));
                if (RoundingAdjustment != decimal.Zero)
                {
                    // A non-zero rounding needs an account. The default is tried first, and if it
                    // is still missing the method throws DefaultInterfaceAccountNotDefined.
                    if (RoundingAdjustmentAccount == null)
                        RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
                    if (RoundingAdjustmentAccount == null)
                        throw new DefaultInterfaceAccountNotDefined(DIAType.RoundingAdjustment);

                    postingItems.AddRange(GLPostingHelper.GetRoundingAdjustmentPostingItems(Session, this, this));
                }
                // Withholding tax and withholding VAT items are added last, after the lines,
                // payments and rounding.
                postingItems.AddRange(GLPostingHelper.GetWTaxPostingItems(Session, this, ((ISupportWTax)this).WTaxType, this.CashSalesDetailsCollection, false));
                postingItems.AddRange(GLPostingHelper.GetWVatPostingItems(Session, this, this.CashSalesDetailsCollection));
            }
        }
        #endregion
        #region ICreditControl Members
        decimal ICreditControl.CreditRequired
        {
            get
            {
                decimal cashSalesAmount;
                // Foreign-currency documents report credit in document currency. Local documents
                // report it in local amount.
                if (Currency.IsForeign) cashSalesAmount = NetTotalAmount;
                else cashSalesAmount = NetTotalAmountLocal;
                return cashSalesAmount;
            }
        }
        #endregion
        // OnSaved sets this, and IDebtorCreditControl can also set it. A document that has just
        // loaded has 0 here until one of those runs.
        decimal fPreviousNetTotalAmount;
        #region IDebtorCreditControl Members
        decimal IDebtorCreditControl.PreviousNetTotalAmount
        {
            get { return fPreviousNetTotalAmount; }
            set { fPreviousNetTotalAmount = value; }
        }
        #endregion
        #region TotalPaid
        // This is a stored amount that is hidden and not copied on clone. The parameterless
        // Get/SetPropertyValue calls use the calling property's name.
        [VisibleInDetailView(false), VisibleInListView(false), NonCloneable]
        public decimal TotalPaid
        {
            get { return GetPropertyValue<decimal>(); }
            set { SetPropertyValue<decimal>(value); }
        }
        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public decimal Outstanding
        {
            // The outstanding amount subtracts payments and both withholdings from the due amount.
            // For example, due 1000, paid 600, WTax 20 and WVat 30 leave 350.
            get => this.DueAmount - this.TotalPaid - WTaxTotalAmount - WVatTotalAmount;
        }
        #endregion
        #region ISupportBankCharges Members
        GLAccount ISupportBankCharges.BankAccount
        {
            // Bank charges are drawn against the receive account, which is null under AR or
            // multi-payment.
            get { return ReceiveAccount; }
        }
        IBankCharges ISupportBankCharges.BankCharges
        {
            get { return BankCharges; }
        }
        void ISupportBankCharges.CreateBankCharges()
        {
            CreateBankCharges();
        }
        PelriNo.Interfaces.BankChargesType ISupportBankCharges.ChargesType
        {
            // Charges on a cash sale are classed as receive-payment charges.
            get { return PelriNo.Interfaces.BankChargesType.ReceivePayment; }
        }
        #endregion
        #region ISupportMultiPayment Members
        bool ISupportMultiPayment.UseMultiPayment
        {
            get { return UseMultiPayment; }
            set
            {
                // The value is set through the property, so OnChanged runs ResetReceiveAccount as
                // it does for a UI edit.
                UseMultiPayment = value;
            }
        }
        decimal ISupportMultiPayment.TotalPayment
        {
            // Multi-payment totals use DueAmount, the same amount the class-level rule compares
            // the payment lines against.
            get { return DueAmount; }
        }
        decimal ISupportMultiPayment.TotalPaymentLocal
        {
            get { return DueAmountLocal; }
        }
        IEnumerable<IPaymentMethod> ISupportMultiPayment.MultiPayments
        {
            get { return MultiPayments; }
        }
        #endregion
        #region ITaxableDoc Members
        bool ITaxableDoc.IsTaxable()
        {
            // The document counts as taxable when any line has a tax code or the bank charge has
            // one, so charges alone can make it taxable.
            return CashSalesDetailsCollection.Where(o => o.TaxCode != null).Count() > 0 || (BankCharges != null && BankCharges.TaxCode != null);
        }
        #endregion
        #region IUniqueKey Members
        string IUniqueKey.GetCurrentCode()
        {
            return CashSalesCode;
        }
        void IUniqueKey.GetNextCode()
        {
            // Unlike OnSaving, this overwrites the current code even when one is already set.
            CashSalesCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, CashSalesDate, Project);
        }
        string IUniqueKey.TableName
        {
            // These names must match the table and column that AutoDocCode uses, which is also
            // "CashSales".
            get { return "CashSales"; }
        }
        string IUniqueKey.DocCodeColumnName
        {
            get { return "CashSalesCode"; }
        }
        string IUniqueKey.DocCodePropertyName
        {
            get { return "CashSalesCode"; }
        }
        #endregion
        #region IPaymentMethod Members
        GLAccount IPaymentMethod.DepositTo
        {
            // As a payment method, the whole document is one receipt of NetTotalAmount into the
            // receive account.
            get { return ReceiveAccount; }
        }
        string IPaymentMethod.Description
        {
            get { return DebtorName; }
        }
        decimal IPaymentMethod.Amount
        {
            get { return NetTotalAmount; }
        }
        decimal IPaymentMethod.AmountLocal
        {
            get { return NetTotalAmountLocal; }
        }
        #endregion
        #region ICashRounding Members
        GLAccount ICashRounding.FromAccount
        {
            get
            {
                // Cash rounding draws from the receive account only for single-payment cash
                // posting.
                if (!IsPostToAR && !UseMultiPayment)
                {
                    return ReceiveAccount;
                }
                return null;
            }
        }
        #endregion
        #region IPostToAccounting Members
        bool IPostToAccounting.IsPostToAccounting
        {
            // Posting to accounting here means posting to AR, not posting to the GL.
            get { return IsPostToAR; }
        }
        #endregion
        #region IDeferredVAT Members
        private bool _IsDeferredVAT;
        // New foreign-currency documents take this from the customer in OnChanged, and the PH
        // knock-off checks compare it with the snapshot.
        [VisibleInListView(false), ImmediatePostData, ExcelTemplateMember(Index = 30), DevExpress.Xpo.DisplayName("Deferred VAT"), SysaVelModule1Member(ModuleValue._7_Sales_CashSales), Country("PH")]
        public bool IsDeferredVAT
        {
            get { return this._IsDeferredVAT; }
            set { SetPropertyValue("IsDeferredVAT", ref this._IsDeferredVAT, value); }
        }
        ICollection<ITaxableAccountDetailItem> IDeferredVAT.TaxableDetailItems
        {
            // All lines are offered for deferred VAT, and each taxable line decides for itself.
            get { return CashSalesDetailsCollection.ToArray(); }
        }
        #endregion
        #region IRecurring Members
        string IRecurring.DocCode
        {
            get { return CashSalesCode; }
            // Setting the code from a recurring schedule runs the same OnChanged code branch as a
            // manual edit.
            set { CashSalesCode = value; }
        }
        decimal IRecurring.Amount
        {
            get { return NetTotalAmount; }
        }
        DateTime IRecurring.DocDate
        {
            get { return CashSalesDate; }
            // Setting the date from a recurring schedule also resets PostingDate through
            // OnChanged.
            set { CashSalesDate = value; }
        }
        #endregion
        #region IGLPostingFromAccount Members
        GLAccount IGLPostingFromAccount.FromAccount
        {
            get
            {
                // The customer's control account is preferred. The receive account is used only
                // when there is no customer.
                if (this.Debtor != null) return this.Debtor.GLAccount;
                return this.ReceiveAccount;
            }
        }
        #endregion
        #region IStockSalesMinPriceControl Members
        IEnumerable<IStockSalesMinPriceControlItem> IStockSalesMinPriceControl.StockSalesMinPriceControlItems
        {
            // Only lines that implement the minimum-price interface are returned. OfType drops the
            // rest without raising an error.
            get { return GetInventoryDetailItems().OfType<IStockSalesMinPriceControlItem>(); }
        }
        #endregion
        #region ISupportBatchEmail Members
        ICompany ISupportBatchEmail.Company
        {
            // The batch-email company is the customer, which can be null on a cash sale.
            get { return Debtor; }
        }
        string ISupportBatchEmail.Code
        {
            get { return CashSalesCode; }
        }
        #endregion
        #region IAfterKnockoffControl Members
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails
        {
            // This returns null, not an empty list, so callers must handle null.
            get { return null; }
        }

        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails
        {
            // Only lines with stock are handed to the after-knockoff control.
            get { return CashSalesDetailsCollection.Where(o => o.Stock != null).ToList<DetailBaseObject>(); }
        }

        #endregion
        #region IGLPostingDetailDescription Members
        string IGLPostingDetailDescription.DetailDescription
        {
            get
            {
                // The GL detail description is built from every line's description, including
                // lines that are excluded from posting.
                return GLPostingHelper.GetDetailDescription(CashSalesDetailsCollection.Select(o => o.Description));
            }
        }
        #endregion
        #region ISupportWVat Members

        // Every line is a WVat detail, and HasWVat checks whether any of them has a code.
        IEnumerable<IWVat> ISupportWVat.WVatDetails => CashSalesDetailsCollection;

        // The calculator fills this total. It is read-only in the model and hidden in views.
        [VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), SysaVelModule2Member(ModuleValue2._16_Sales_CashSales_WVAT), CalculatedValue(typeof(WVatTotalAmountCalculator))]
        public decimal WVatTotalAmount
        {
            get => GetPropertyValue<decimal>(); 
            set => SetPropertyValue<decimal>(value);
        }

        // The local total is filled by the same calculator as WVatTotalAmount.
        [VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), SysaVelModule2Member(ModuleValue2._16_Sales_CashSales_WVAT), CalculatedValue(typeof(WVatTotalAmountCalculator))]
        public decimal WVatTotalAmountLocal
        {
            get => GetPropertyValue<decimal>();
            set => SetPropertyValue<decimal>(value);
        }

        #endregion

        #region IPointManagement Members
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool ComputePoints
        {
            // pointSetting is passed by ref, so a point setting looked up once is reused on later
            // reads.
            get { return PointSetting.CanComputePoints(Session, CashSalesDate, ref pointSetting); }
        }
        [NonPersistent, SysaVelModule1Member(ModuleValue._23_Mmaint_PointManagement), ModelDefault("AllowEdit", "false"), VisibleInListView(false)]
        public Decimal TotalPoints
        {
            get
            {
                // A new Decimal is zero, and that is the result when points are not computed.
                Decimal _TotalPoints = new Decimal();
                // Points are zero when point computation is not active for the date, or when there
                // are no lines.
                if (ComputePoints && CashSalesDetailsCollection.Count > 0)
                    _TotalPoints = CashSalesDetailsCollection.Sum(a => a.TotalPoint);
                // For example, lines with 5, 0 and 12.5 points give 17.5 when point computation is
                // active for the date.
                return _TotalPoints;
            }
        }
        #endregion
        #region IAccountDoc Members
        decimal IAccountDoc.TotalLocalOneCentsDiff
        {
            // The one-cent local differences are summed across all lines.
            get { return DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff); }
        }
        #endregion

        #region ISupportKnockoffValidation Members
        // This is not persisted, so it is false again after a reload. It must be set in the same
        // session before the save that needs to skip knock-off clearing.
        private bool _CanSkipKnockoffValidation = false;
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool CanSkipKnockoffValidation
        {
            get { return _CanSkipKnockoffValidation; }
            set { SetPropertyValue("CanSkipKnockoffValidation", ref _CanSkipKnockoffValidation, value); }
        }
        #endregion

        #region WVAT, ESales (MY)
        // This is true when at least one line has a WVat code. It is the TargetCriteria of the
        // IsBIRGovernment warning.
        [NonPersistent, System.ComponentModel.Browsable(false)]
        public bool HasWVat => this.CashSalesDetailsCollection.Where(a => a.WVatCode != null).Any();

        // For example, a document with a WVat line whose classification is not Government returns
        // false from the getter, so the save warns but still goes ahead.
        [NonPersistent, System.ComponentModel.Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save", TargetCriteria = "HasWVat = True", ResultType = ValidationResultType.Warning, CustomMessageTemplate = "Witbholding VAT Amount is reflected but Customer BIR Classification is not categorized as 'Government'.")]
        public bool IsBIRGovernment
        {
            get
            {
                if (this.GLBIRClsInfo != null)
                {
                    // A classification on the document overrides the customer's classification.
                    return this.GLBIRClsInfo.WACate == GLBIRClsInfo.WithholdingAgentCategory.Government;
                }
                else if (this.Debtor != null)
                {
                    // A customer with no BIR classification counts as not Government.
                    return this.Debtor.BIRClassification?.WACate == WithholdingAgentCategory.Government;
                }
                return false;
            }
        }

        private bool _IsESales;
        [VisibleInListView(false), ImmediatePostData, DevExpress.Xpo.DisplayName("e-Sales"), Country("PH")]
        public bool IsESales
        {
            get { return this._IsESales; }
            set { SetPropertyValue("IsESales", ref this._IsESales, value); }
        }
        #endregion
    }
}
