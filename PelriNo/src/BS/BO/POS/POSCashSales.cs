/*
 * POSCashSales is a cash-sales document for point of sale, stored in the parent CashSales table
 * and always flagged as POS. A new sale gets its date, default interface accounts, term, local
 * currency at rate 1 and salesperson, and then any per-user defaults layered on top. Changing the
 * debtor copies or clears the debtor fields. The main logic is CollectGLPostingItems, which
 * rebuilds the GL posting list from stock detail lines and the attached POSPayment, then sets
 * UseMultiPayment and ReceiveAccount from the payment lines. A calculator registered for
 * NetTotalAmount is also updated when DiscountAmount changes on a POS sale.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using BS.BO.POS;
using PelriNo.BO;
using PelriNo.BO.Sales;
using System.ComponentModel.DataAnnotations;
using PelriNo.Sys;
using PelriNo.Common;
using DevExpress.ExpressApp.ConditionalAppearance;
using System.Drawing;
using Maint = PelriNo.BO.Maint;
using AR = PelriNo.BO.AR;
using Others = PelriNo.BO.Others;
using Stock = PelriNo.BO.Stock;
using GL = PelriNo.BO.GL;
using Helper = PelriNo.Helper;
using Exceptions = PelriNo.Exceptions;
using Calculators = PelriNo.Calculators;
using Common = PelriNo.Common;

namespace BS.BO.POS {
    /// <summary>
    /// The sale cannot be created from the generic New menu. Because rows share the CashSales
    /// table, CashSales queries read the same records. The Appearance rule shows the "Print And
    /// New" and "Preview and New" actions for this type.
    /// </summary>
    [SysaVelModule( ModuleValue.POS)]
    [NavigationItem("POS")]
    [XafDisplayName("Point Of Sales")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [CreatableItem(false)]
    [Appearance("POSNotAllowedNew", AppearanceItemType = "Action", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show, TargetItems = "Print And New; Preview and New")]
    [CalculatedMember("NetTotalAmount", typeof(POSCashSalesNetTotalAmountCalculator))]
    public class POSCashSales : CashSales,IStockPOSItem {
        /// <summary>
        /// Explicit interface member: IStockPOSItem consumers read Qty as the total of all
        /// detail-line quantities, computed fresh on every read.
        /// </summary>
        decimal IStockPOSItem.Qty => Quantity;

        private string _FullTaxInvoiceCode;
        private bool _IsFullTaxInvoice;
        private string _DebtorRegNo;
        private string _DebtorGSTRegNo;
        private decimal _PreviousChange;
        private POSPayment _Payment;

        /// <summary>
        /// Stored in the CashierId column and exposed only through the Cashier property below.
        /// </summary>
        [VisibleInListView(false)]
        [XafDisplayName("Cashier")]
        [Persistent("CashierId")]
        private POSCashier _CashierId;

        /// <summary>
        /// Not saved and hidden from the UI. CollectGLPostingItems reads its backing field and
        /// copies it onto Payment, so it must be set before GL posting when the payment needs a
        /// shift.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [NonPersistent]
        public PosShift PosShift {
            get => _fPosShift;
            set => SetPropertyValue(nameof(PosShift), ref _fPosShift, value);
        }

        private PosShift _fPosShift;

        /// <summary>
        /// XPO runs this constructor for loaded objects as well as new ones, so IsPOS is forced to
        /// true on every instance.
        /// </summary>
        public POSCashSales(Session session)
            : base(session) {
            IsPOS = true;
        }
        /// <summary>
        /// Runs only for newly created objects. The user defaults are applied after the system
        /// defaults so that they can override Project, CostCentre, StockLocation, SalesPerson and
        /// ReceiveAccount.
        /// </summary>
        public override void AfterConstruction() {
            CashSalesDate = DateTime.Now;
            BankChargesAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.BankCharges, Session);
            ReceiveAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashSales, Session);
            RoundingAdjustmentAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
            Term = Maint.Terms.GetDefault(Session);
            // The Id is also the key for the cash, rounding and discount posting items built in
            // CollectGLPostingItems.
            Id = Guid.NewGuid();
            Currency = Maint.Currencies.GetLocalCurrency(Session);
            CurrencyRate = 1.0M;
            SalesPerson = AR.SalesPersons.GetDefault(Session);
            if(SecuritySystem.CurrentUser != null)
                SetUserDefaultSettings(SecuritySystem.CurrentUser as DevExpress.ExpressApp.Security.ISecurityUserWithRoles);
            IsPostToAR = false;
            Others.Descriptions.SetDefaultDescription(this, "Title");
            Others.Descriptions.SetDefaultDescription(this, "Title2");
        }
        /// <summary>
        /// Each user default is applied only when its key is set, so a missing key keeps the value
        /// assigned earlier. The DepositToId default fills ReceiveAccount here. Nothing changes
        /// unless the personal-settings module is enabled and the user has a setting.
        /// </summary>
        private void SetUserDefaultSettings(DevExpress.ExpressApp.Security.ISecurityUserWithRoles user) {
            bool isModuleCOEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PersonalSettings, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.U2);
            if(isModuleCOEnabled) {
                // Each lookup uses the sale's own Session, so the assigned references belong to
                // the same session as the document.
                Session uow = Session;
                Helper.UserDefaultValues userDefaultValueSetting = Helper.UserDefaultValueHelper.GetUserDefaultValueSetting(uow, user);
                if(userDefaultValueSetting == null) return;
                if(userDefaultValueSetting.ProjectId != null) Project = uow.GetObjectByKey<Others.Project>(userDefaultValueSetting.ProjectId);
                if(userDefaultValueSetting.CostCentreId != null) CostCentre = uow.GetObjectByKey<CostCentre>(userDefaultValueSetting.CostCentreId);
                if(userDefaultValueSetting.LocationId != null) StockLocation = uow.GetObjectByKey<Stock.StockLocations>(userDefaultValueSetting.LocationId);
                if(userDefaultValueSetting.SalesPersonId != null) SalesPerson = uow.GetObjectByKey<AR.SalesPersons>(userDefaultValueSetting.SalesPersonId);
                if(userDefaultValueSetting.DepositToId != null) ReceiveAccount = uow.GetObjectByKey<GL.GLAccount>(userDefaultValueSetting.DepositToId);
            }
        }
        /// <summary>
        /// When a debtor is set, its GST and registration numbers are copied. When the debtor is
        /// cleared, name, address lines, attention, both registration numbers and SalesPerson are
        /// all blanked, so a default salesperson is lost too. A change to NetTotalAmountLocal
        /// raises DueAmount's change notification so bound views refresh it.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            if(propertyName == "Debtor") {
                if(Debtor!=null) { 
                    DebtorGSTRegNo = Debtor.GSTRegNo;
                    DebtorRegNo = Debtor.RegistrationNo;
                }
                else {
                    DebtorName = null; Address1 = null; Address2 = null; Address3 = null; Address4 = null; SalesPerson = null; Attention = null; DebtorGSTRegNo = null; DebtorRegNo = null;
                }
                    
            }
            else if(propertyName == "NetTotalAmountLocal") {
                RaisePropertyChangedEvent("DueAmount");
            }
        }
        protected override void OnLoaded() {
            base.OnLoaded();
        }
        protected override void OnSaving() {
            base.OnSaving();
        }
        /// <summary>
        /// The auto-code editor generates a code only when IsFullTaxInvoice is true, with numbering
        /// tied to CashSalesDate and Project. Uniqueness is checked only for non-empty codes, so
        /// any number of sales may leave it blank. NonCloneable keeps the code out of copies.
        /// </summary>
        [Size(30)]
        [AutoDocCode(DateField = "CashSalesDate", ProjectField = "Project", TableName = "CashSales", FormatTableType = TableType.POSFullTaxInvoice, TargetCriteria = "IsFullTaxInvoice"), NonCloneable]
        [EditorAlias("SysaVelAutoCodeEditor")]
        [VisibleInListView(false)]
        [ImmediatePostData]
        [RuleUniqueValue(TargetCriteria = "Not IsNullOrEmpty(FullTaxInvoiceCode)")]
        [Appearance("BoldFullTaxInvoiceCode", FontStyle = FontStyle.Bold)]
        public string FullTaxInvoiceCode {
            get { return _FullTaxInvoiceCode; }
            set { SetPropertyValue<string>(nameof(FullTaxInvoiceCode), ref _FullTaxInvoiceCode, value); }
        }
        /// <summary>
        /// Hidden and read-only in the model. It only switches FullTaxInvoiceCode generation
        /// through the auto-code TargetCriteria.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false), DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "false")]
        public bool IsFullTaxInvoice {
            get { return _IsFullTaxInvoice; }
            set { SetPropertyValue<bool>(nameof(IsFullTaxInvoice), ref _IsFullTaxInvoice, value); }
        }
        [VisibleInListView(false), XafDisplayName("Reg No")]
        public string DebtorRegNo {
            get { return _DebtorRegNo; }
            set { SetPropertyValue<string>(nameof(DebtorRegNo), ref _DebtorRegNo, value); }
        }
        [VisibleInListView(false), XafDisplayName("GST Reg No")]
        public string DebtorGSTRegNo {
            get { return _DebtorGSTRegNo; }
            set { SetPropertyValue<string>(nameof(DebtorGSTRegNo), ref _DebtorGSTRegNo, value); }
        }
        /// <summary>
        /// ItemCount counts every detail line, whatever its stock type. Neither it nor Quantity is
        /// cached; each read walks CashSalesDetailsCollection.
        /// </summary>
        [NonPersistent, XafDisplayName("Item")]
        public int ItemCount {
            get { return CashSalesDetailsCollection.Count(); }
        }
        [NonPersistent, EditorAlias("QtyPropertyEditor")]
        public decimal Quantity {
            get { return CashSalesDetailsCollection.Sum(o => o.Qty); }
        }
        /// <summary>
        /// Plain auto-properties, hidden and not saved. Setting them raises no property-change
        /// notification.
        /// </summary>
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsInTransaction { get; set; }
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public Guid HoldBillId { get; set; }
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsPermittedModifyUnitPrice { get; set; }
        [NonPersistent]
        [System.ComponentModel.Browsable(false)]
        public bool IsPermittedModifyItemDisc { get; set; }

        /// <summary>
        /// Not saved, and the setter writes the field directly, so bound editors are not notified
        /// of changes.
        /// </summary>
        [NonPersistent]
        public decimal PreviousChange {
            get { return _PreviousChange; }
            set { _PreviousChange = value; }
        }
        /// <summary>
        /// Aggregated, so the payment is saved and deleted together with the sale.
        /// </summary>
        [Aggregated, VisibleInDetailView(false), VisibleInListView(false)]
        public POSPayment Payment {
            get { return _Payment; }
            set { SetPropertyValue<POSPayment>(nameof(Payment), ref _Payment, value); }
        }
        /// <summary>
        /// Joins the received-account description of every payment line with ", ", for example
        /// "Bank A, Card B". It returns "" when there is no payment or it has no lines.
        /// </summary>
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        [XafDisplayName("POS Receive Account")]
        public string POSReceiveAccount {
            get {
                if (Payment != null && Payment.POSPaymentDetailsCollection.Count > 0)
                    return String.Join(", ", Payment.POSPaymentDetailsCollection.Select(o => o.POSAccountPreset.ReceivedAccount.Description));
                else
                    return "";
            }
        }
        /// <summary>
        /// Same joining rule as POSReceiveAccount, but using each line preset's Type.
        /// </summary>
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        [XafDisplayName("POS Payment Method")]
        public string POSPaymenMethod {
            get {
                if (Payment != null && Payment.POSPaymentDetailsCollection.Count > 0)
                    return String.Join(", ", Payment.POSPaymentDetailsCollection.Select(o => o.POSAccountPreset.Type));
                else
                    return "";
            }
        }

        /// <summary>
        /// A cancelled sale always shows the Void caption. Otherwise the base status applies.
        /// </summary>
        public override string GetObjectStatus() {
            if (IsCancelled) return DevExpress.ExpressApp.Utils.CaptionHelper.GetDisplayText(ObjectStatus.Void);
            else return base.GetObjectStatus();
        }
        public POSCashier Cashier {
            get { return _CashierId; }
            set { SetPropertyValue(nameof(Cashier), ref _CashierId, value); }
        }

        /// <summary>
        /// With no Payment the method returns without touching args.PostingItems. Otherwise the
        /// list is cleared and rebuilt, starting with detail lines that have a stock item whose
        /// ItemTypeCode is not "T" and that are not bundled (IsBundled null or false).
        /// </summary>
        protected override void CollectGLPostingItems(CollectGLPostingItemsArguments args) {
            if (Payment != null) {
                Payment.PosShift = _fPosShift;
                List<IAccountDetailItem> items = args.PostingItems;
                items.Clear();
                items.AddRange(CashSalesDetailsCollection.Where(o => o.Stock != null && o.Stock.ItemTypeCode != "T"
                    && (!o.IsBundled.HasValue || !o.IsBundled.Value)
                ));
                // Each non-cash payment line posts its negated Amount to its preset's received
                // account. A line lacking a preset or received account is skipped entirely,
                // including its bank charges.
                if (Payment.Other != 0)
                {
                    foreach (POSPaymentDetails posPaymentDetail in Payment.POSPaymentDetailsCollection)
                    {
                        if (posPaymentDetail.POSAccountPreset == null || posPaymentDetail.POSAccountPreset.ReceivedAccount == null)
                            continue;
                        AccountDetailItem item = new AccountDetailItem(posPaymentDetail.Oid)
                        {
                            GLAccount = posPaymentDetail.POSAccountPreset.ReceivedAccount,
                            Description = "SALES",
                            ReferenceNo = ReferenceNo,
                            Project = Project,
                            Department = Department,
                            CostCentre = CostCentre,
                            Amount = posPaymentDetail.Amount * -1,
                            AmountLocal = posPaymentDetail.Amount * -1,
                            Doc = this
                        };
                        items.Add(item);
                        // A bank charge adds two entries of equal and opposite amount, both keyed
                        // by the bank charge Id. The negated charge goes to the charge's GL
                        // account and the positive charge to the received account. AmountLocal is
                        // amount times rate, rounded to 2 places by RoundUp with AwayFromZero. For
                        // example, 2.50 at rate 4.123 gives -10.3075 before rounding for the
                        // charge entry.
                        if (posPaymentDetail.BankCharges != null)
                        {
                            AccountDetailItem bankChargeAmountDetailItem = new AccountDetailItem(posPaymentDetail.BankCharges.Id)
                            {
                                GLAccount = posPaymentDetail.BankCharges.GLAccount,
                                Description = posPaymentDetail.POSAccountPreset.ReceivedAccount.Description,
                                Doc = this,
                                Currency = posPaymentDetail.BankCharges.Currency,
                                CurrencyRate = posPaymentDetail.BankCharges.CurrencyRate,
                                Amount = posPaymentDetail.BankCharges.Amount * -1,
                                AmountLocal = Common.AdjustmentHelper.RoundUp(posPaymentDetail.BankCharges.Amount * posPaymentDetail.BankCharges.CurrencyRate * -1, 2, MidpointRounding.AwayFromZero),
                            };
                            items.Add(bankChargeAmountDetailItem);
                            AccountDetailItem bankChargeRefundDetailItem = new AccountDetailItem(posPaymentDetail.BankCharges.Id)
                            {
                                GLAccount = posPaymentDetail.POSAccountPreset.ReceivedAccount,
                                Description = posPaymentDetail.POSAccountPreset.ReceivedAccount.Description,
                                Doc = this,
                                Currency = posPaymentDetail.BankCharges.Currency,
                                CurrencyRate = posPaymentDetail.BankCharges.CurrencyRate,
                                Amount = posPaymentDetail.BankCharges.Amount,
                                AmountLocal = Common.AdjustmentHelper.RoundUp(posPaymentDetail.BankCharges.Amount * posPaymentDetail.BankCharges.CurrencyRate, 2, MidpointRounding.AwayFromZero)
                            };
                            items.Add(bankChargeRefundDetailItem);

                            // Tax entries are added only for a tax code with a positive TaxAmount.
                            // The received account gets +TaxAmount and the tax code's GL account
                            // gets the negated amount. TaxAmountLocal is used as stored, without
                            // the rounding applied to the charge itself.
                            if (posPaymentDetail.BankCharges.TaxCode != null && posPaymentDetail.BankCharges.TaxAmount > 0)
                            {
                                AccountDetailItem bankChargeRefundTaxAmountDetailItem = new AccountDetailItem(posPaymentDetail.BankCharges.Id)
                                {
                                    GLAccount = posPaymentDetail.POSAccountPreset.ReceivedAccount,
                                    Description = posPaymentDetail.POSAccountPreset.ReceivedAccount.Description,
                                    Doc = this,
                                    Currency = posPaymentDetail.BankCharges.Currency,
                                    CurrencyRate = posPaymentDetail.BankCharges.CurrencyRate,
                                    Amount = posPaymentDetail.BankCharges.TaxAmount,
                                    AmountLocal = posPaymentDetail.BankCharges.TaxAmountLocal
                                };
                                items.Add(bankChargeRefundTaxAmountDetailItem);
                                AccountDetailItem bankChargeTaxAmountDetailItem = new AccountDetailItem(posPaymentDetail.BankCharges.Id)
                                {
                                    GLAccount = posPaymentDetail.BankCharges.TaxCode.GLAccount,
                                    Description = posPaymentDetail.POSAccountPreset.ReceivedAccount.Description,
                                    Doc = this,
                                    Currency = posPaymentDetail.BankCharges.Currency,
                                    CurrencyRate = posPaymentDetail.BankCharges.CurrencyRate,
                                    Amount = posPaymentDetail.BankCharges.TaxAmount * -1,
                                    AmountLocal = posPaymentDetail.BankCharges.TaxAmountLocal * -1
                                };
                                items.Add(bankChargeTaxAmountDetailItem);
                            }

                        }
                    }
                }
                // The cash entry amount is NetTotal minus Other, not Payment.Cash. For example,
                // NetTotal 100 with Other 30 gives pAmo 70 and an item amount of -70. Payment.Cash
                // only decides whether the entry is made.
                if (Payment.Cash != 0) {
                    var pAmo = Payment.NetTotal - Payment.Other; //Cash amount
                    // The item key is taken from Id, so an empty Id is replaced first.
                    if (Id == Guid.Empty) Id = Guid.NewGuid();
                    // Same user-default rule as SetUserDefaultSettings, but resolved here for the
                    // user logged in at posting time rather than the creator.
                    var receiveAcc = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.CashFromCashSales, Session);
                    bool isModuleCOEnabled = SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.PersonalSettings, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.U2);
                    if (isModuleCOEnabled) {
                        Session uow = Session;
                        Helper.UserDefaultValues userDefaultValueSetting = Helper.UserDefaultValueHelper.GetUserDefaultValueSetting(uow, SecuritySystem.CurrentUser as DevExpress.ExpressApp.Security.ISecurityUserWithRoles);
                        if (userDefaultValueSetting != null && userDefaultValueSetting.DepositToId != null)
                            receiveAcc = uow.GetObjectByKey<GL.GLAccount>(userDefaultValueSetting.DepositToId);
                    }
                    // Unsaved sales, and sales with a non-cash payment (whose ReceiveAccount is set
                    // below to that payment's account, or cleared), use the account looked up just
                    // now, which may be the user's DepositToId. Other saved sales keep their stored
                    // ReceiveAccount.
                    AccountDetailItem item = new AccountDetailItem(Id)
                    {
                        CostCentre = CostCentre,
                        Department = Department,
                        Description = "SALES",
                        Doc = this,
                        GLAccount = IsNew || Payment.Other != 0 ? receiveAcc : ReceiveAccount,
                        Project = Project,
                        ReferenceNo = ReferenceNo,
                        Amount =  pAmo * -1,
                        AmountLocal =  pAmo * -1
                    };
                    items.Add(item);
                }
                // The rounding account falls back to the default interface account. If that is
                // also undefined, posting fails with DefaultInterfaceAccountNotDefined.
                if (Payment.Adjustment != 0) {
                    if (RoundingAdjustmentAccount == null) RoundingAdjustmentAccount = Maint.DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session); ;
                    if (RoundingAdjustmentAccount == null) throw new Exceptions.DefaultInterfaceAccountNotDefined(DIAType.RoundingAdjustment);
                    var item = new AccountDetailItem(Id)
                    {
                        GLAccount = RoundingAdjustmentAccount,
                        CostCentre = CostCentre,
                        Project = Project,
                        Doc = this,
                        ReferenceNo = ReferenceNo,
                        Department = Department,
                        Description = "ROUNDING ADJ"
                    };
                    // The adjustment is passed with its own sign, unlike the global discount
                    // below, which is negated.
                    item.SetAmount(Payment.Adjustment);
                    items.Add(item);
                }
                // A global discount needs both a discount item and a non-zero amount. It posts to
                // the cash-sales account of that item's stock account preset.
                if (Payment.DiscountItem != null && Payment.DiscountAmount != 0) {
                    var item = new AccountDetailItem(Id)
                    {
                        GLAccount = Payment.DiscountItem.StockAccountPreset.CashSalesAccount,
                        CostCentre = CostCentre,
                        Project = Project,
                        Doc = this,
                        ReferenceNo = ReferenceNo,
                        Department = Department,
                        Description = "GLOBAL DISCOUNT"
                    };
                    item.SetAmount(-Payment.DiscountAmount);
                    items.Add(item);
                }
                // This runs after all items are built, so the ReceiveAccount it sets affects the
                // stored document and later postings, not the cash item above. Exactly one payment
                // line makes that line's received account the ReceiveAccount. Any other count,
                // including zero, sets UseMultiPayment and clears ReceiveAccount.
                if (Payment.Other != 0) {
                    if (Payment.POSPaymentDetailsCollection.Count == 1) {
                        UseMultiPayment = false;
                        // ReceiveAccount is left unchanged when the single line has no preset.
                        if (Payment.POSPaymentDetailsCollection.FirstOrDefault().POSAccountPreset != null)
                            ReceiveAccount = Payment.POSPaymentDetailsCollection.FirstOrDefault().POSAccountPreset.ReceivedAccount;
                    }
                    else {
                        UseMultiPayment = true;
                        ReceiveAccount = null;
                    }
                }
                else {
                    UseMultiPayment = false;
                }
            }
        }



    }
    /// <summary>
    /// Registered on POSCashSales through CalculatedMember for NetTotalAmount, building on the
    /// inventory net-total calculation.
    /// </summary>
    public class POSCashSalesNetTotalAmountCalculator : Calculators.MasterCalculators.InventoryNetTotalAmountCalculator {
        public POSCashSalesNetTotalAmountCalculator() : base() { }
        public override object GetValue(object subject) {
            Decimal amt = 0;
            object val = base.GetValue(subject);
            if (val != null) amt = Convert.ToDecimal(val);
            // The direct cast throws InvalidCastException for any subject that is not a
            // POSCashSales.
            POSCashSales posCashSales = (POSCashSales)subject;
            amt = amt - posCashSales.DiscountAmount;
            return val;
        }
        /// <summary>
        /// A DiscountAmount change on a POS sale triggers a recalculation of that object. Every
        /// other change goes to the base calculator's handling.
        /// </summary>
        protected override void OnObjectChanged(IObjectSpace os, NotifyEvaluateEventArgs e) {
            if (e.Object is POSCashSales && e.PropertyName == "DiscountAmount") Update(e.Object);
            else base.OnObjectChanged(os, e);
        }
    }
}
