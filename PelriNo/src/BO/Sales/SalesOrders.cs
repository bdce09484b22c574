/*
 * Holds a sales order: header fields, detail lines and approval lines, all stored through XPO
 * sessions. OnChanged reacts to user edits while the object is neither loading nor saving. It
 * copies the tax-inclusive flag to the lines, resets currency, rates and salesperson from the
 * debtor, and keeps the two payment reference fields in step with the CompanyProfile settings.
 * OnSaving requires a customer and generates a missing code, while OnDeleting clears transfer,
 * deposit, serial-number and price-history records before the base deletion runs. Explicit
 * interface members expose header values and detail lines to the transfer, credit, recurring,
 * approval and pricing code, and the status, approval, point and transfer-rule values are
 * recomputed from the collections on every read.
 */
using Xpand.Persistent.Base.General;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Data.Filtering;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.Base;
using DevExpress.ExpressApp.Utils;
using PelriNo.BO.Inventory;
using PelriNo.Localization;
using DevExpress.ExpressApp.DC;
using PelriNo.Helpers;
using DevExpress.ExpressApp;
using PelriNo.Sys;
using PelriNo.Sys.Security;
using PelriNo.Sys.Attributes;
using DevExpress.ExpressApp.SystemModule;
using PelriNo.ValidationRules;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using DevExpress.ExpressApp.Security;
using PelriNo.BO.Others;
using PelriNo.BO.PointManagement;
using DevExpress.Xpo.DB;
using PelriNo.BO.AR;
using PelriNo.BO.BillingApprovalControl;
using PelriNo.Attributes;
using PelriNo.BO.Stock;
using PelriNo.BO.SerialNumber;
using PelriNo.BO.SharedPart;
using PelriNo.Common;
using SYSAVEL.ERP.Sys.Plugin.Base;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Sales
{
    // The appearance rules disable Debtor once any line has a TransferLink or a Transferred count
    // above zero. They make everything read-only when AllowModifyTransferredTransaction is false
    // or when HasApproved is true, and they disable the transfer actions after approval. The
    // delete rule rejects deletion while any detail line has Transferred > 0, and reports the
    // order's code in the message.
    [SysaVelStarterPackModule("")]
    [SysaVelModule(ModuleValue.Sales)]
    [NavigationItem("Sales")]
    [VisibleInReports]
    [System.ComponentModel.DisplayName("Sales Orders")]
    [ImageName("Sales_SO")]
    [FriendlyKeyProperty("SalesOrderCode")]
    [XafDefaultProperty("SalesOrderCode")]
    [Appearance("Disable_Debtor_Transferred",
            Criteria = "SalesOrderDetailsCollection[Not IsNull(TransferLink) Or Transferred > 0].Count() > 0", Context = "DetailView;ListView", TargetItems = "Debtor",
            Enabled = false, FontColor = "Gray")]
    [Appearance("SalesOrders_NotAllowEditTransferred", Criteria = "AllowModifyTransferredTransaction = False",
            TargetItems = "*;SalesOrderDetailsCollection",
            Enabled = false, FontColor = "Gray")]
    [Appearance("HasApproved",
            Criteria = "HasApproved = true", TargetItems = "*;SalesOrderApprovalsCollection;Notes",
            Enabled = false)]
    [Appearance("HasApproved_Action",
            Criteria = "HasApproved = true",
            TargetItems = "SalesTransfer;SalesPartialTransfer", AppearanceItemType = "Action",
            Enabled = false)]
    [Appearance("Disable_AmortizedMonths_HasFinalized", Criteria = "Not IsNull(FixedCommissionInfo) And FixedCommissionInfo.HasFinalized = True", TargetItems = "FixedCommissionInfo.AmortizedMonths", Enabled = false)]
    [RuleCriteria(DefaultContexts.Delete, "SalesOrderDetailsCollection[Transferred > 0].Count() == 0", ResultType = ValidationResultType.Error, CustomMessageTemplate = "{SalesOrderCode} has been transferred.")]

    [ModelDefault("IsCloneable", "true")]
    [DefaultClassOptions]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[SalesOrderDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[SalesOrderDate] >= LocalDateTimeThisWeek() AND [SalesOrderDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[SalesOrderDate] >= LocalDateTimeThisMonth() AND [SalesOrderDate] < LocalDateTimeNextMonth()")]
    [OnlineVideo(typeof(SalesOrders))]
    public class SalesOrders : SalesBaseObject, IUserDefineField, ISupportInventorySalesTransferByDoc, ISupportInventoryTransferByDoc, IMasterProject, IMasterCostCentre, ISerialNumberDocStockOut, IDebtorCreditControl, ICreditControl, ISerialNumberDoc, IMasterLocation, ITransferFromInfo, ITransferToInfo, ISupportDocBase, IBillingApprovalControl, IRecurring, ISupportInventorySalesToPurchase, ISupportBatchEmail, ITransferToPurchaseInfo, ISupportGroupFooter, IAfterKnockoffControl, ISupportPricingRule, IUniqueKey, ITransferableSalesDoc, ISupportRulePosting
    {
        // Holds the SalesOrderDate value from before the first date edit on an already saved
        // order, as captured in OnChanged. It stays DateTime.MinValue for new orders and until
        // such an edit happens, and only this class can set it.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Gates the posting-period rule on SalesOrderDate through its TargetCriteria "IsCheckValid
        // = True". Setting it to false skips that check for this instance only, because the flag
        // is not persisted.
        [NonPersistent, Browsable(false)]
        public bool IsCheckValid { get; set; } = true;

        // Read from system data on every access, defaulting to true when no setting exists.
        // OnSaving uses it to refuse saving an order that has no Debtor.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public bool CompulsorySelectCustomerToTransfer => SystemData.GetSystemData<bool>(Session, "CompulsorySelectCustomerToTransfer", true);

        string fSalesOrderCode;
        // Must be unique both through the database index and the validation rule, and is limited
        // to 30 characters. It is not cloned, so a copied order starts with an empty code, which
        // OnSaving then fills from AutoCodeGenerator. A change to it also refreshes any payment
        // reference taken from the document code.
        [Indexed(Name = "UQ_SalesOrders_SalesOrderCode", Unique = true), RuleUniqueValue(CustomMessageTemplate = "Sales Order '{SalesOrderCode}' already exists."), Size(30)]
        [AutoDocCode(DateField = "SalesOrderDate", ProjectField = "Project", TableName = "SalesOrders")]
        [EditorAlias("SysaVelAutoCodeEditor"), DisplayName("SO #"), NonCloneable, ImmediatePostData]
        [ExcelTemplateMember]
        public string SalesOrderCode
        {
            get { return fSalesOrderCode; }
            set { SetPropertyValue<string>("SalesOrderCode", ref fSalesOrderCode, value); }
        }
        DateTime fSalesOrderDate;
        // The posting-period rule runs only while IsCheckValid is true, and the cutoff-date rule
        // always runs. Changes to the date feed the foreign-currency rate lookup and the one-time
        // capture of DefaultTransactionDate in OnChanged.
        [VisibleInLookupListView(true), RulePostingPeriod(TargetCriteria = "IsCheckValid = True"), RuleCutoffDate, NonCloneable, ImmediatePostData]
        [DisplayName("Date"), ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime SalesOrderDate
        {
            get { return fSalesOrderDate; }
            set { SetPropertyValue("SalesOrderDate", ref fSalesOrderDate, value); }
        }
        DateTime fRequireDate;
        [VisibleInListView(false)]
        public DateTime RequireDate
        {
            get { return fRequireDate; }
            set { SetPropertyValue("RequireDate", ref fRequireDate, value); }
        }

        // Lets the base class reach this order's detail lines without knowing the concrete
        // collection.
        protected override IList DetailsCollection
        {
            get
            {
                return SalesOrderDetailsCollection;
            }
        }
        // Names the date property that base-class logic should treat as the document date.
        protected override string DocDatePropertyName => "SalesOrderDate";
        bool fIsClosed;
        // Users cannot edit it in the UI. A closed order shows "Closed" in its status and reports
        // zero credit required.
        [DisplayName("Close")]
        [ModelDefault("AllowEdit", "False"), NonCloneable]
        public bool IsClosed
        {
            get { return fIsClosed; }
            set { SetPropertyValue("IsClosed", ref fIsClosed, value); }
        }
        string fBillerCode;
        // This field and the payment fields below are marked for country "MY". AfterConstruction
        // seeds their defaults from CompanyProfile.
        [VisibleInListView(false), Size(50)]
        [Country("MY")]
        public string BillerCode
        {
            get { return fBillerCode; }
            set { SetPropertyValue<string>("BillerCode", ref fBillerCode, value); }
        }
        // Chooses how JomPayRef1 gets filled: typed manually, taken from a debtor field, or taken
        // from a transaction field. OnChanged checks this value before it overwrites the
        // reference.
        JomPayRefType fJomPayRefType1;
        [VisibleInListView(false)]
        [Country("MY")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public JomPayRefType JomPayRefType1
        {
            get { return fJomPayRefType1; }
            set { SetPropertyValue("JomPayRefType1", ref fJomPayRefType1, value); }
        }
        string fJomPayRef1;
        [VisibleInListView(false), Size(50)]
        [Country("MY")]
        public string JomPayRef1
        {
            get { return fJomPayRef1; }
            set { SetPropertyValue<string>("JomPayRef1", ref fJomPayRef1, value); }
        }
        JomPayRefType fJomPayRefType2;
        [VisibleInListView(false)]
        [Country("MY")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public JomPayRefType JomPayRefType2
        {
            get { return fJomPayRefType2; }
            set { SetPropertyValue("JomPayRefType2", ref fJomPayRefType2, value); }
        }
        string fJomPayRef2;
        [VisibleInListView(false), Size(50)]
        [Country("MY")]
        public string JomPayRef2
        {
            get { return fJomPayRef2; }
            set { SetPropertyValue<string>("JomPayRef2", ref fJomPayRef2, value); }
        }
        bool fUseCreditCard;
        [VisibleInListView(false)]
        [Country("MY")]
        public bool UseCreditCard
        {
            get { return fUseCreditCard; }
            set { SetPropertyValue("UseCreditCard", ref fUseCreditCard, value); }
        }

        // Sums DepositAmount over every SalesDepositLink that points at this order's Id. It runs
        // as a query on each read, so values that are not yet saved are not counted.
        decimal _MatchedDeposit;
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MatchedDeposit
        {
            get { return _MatchedDeposit = new XPQuery<SalesDepositLink>(Session).Where(o => o.SalesOrder.Id == Id).Sum(o => o.DepositAmount); }
        }
        decimal _MatchedDepositLocal;
        // Works the same way as MatchedDeposit, but sums the local-currency deposit amounts.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MatchedDepositLocal
        {
            get { return _MatchedDepositLocal = new XPQuery<SalesDepositLink>(Session).Where(o => o.SalesOrder.Id == Id).Sum(o => o.DepositAmountLocal); }
        }

        // The collection is aggregated, so the lines are saved and deleted together with the
        // order. Most derived values in this class, such as status, points, credit and the
        // interface detail lists, are computed from it.
        [Association("SalesOrderDetailsReferencesSalesOrders", typeof(SalesOrderDetails)), Aggregated, ExcelTemplateMember]
        public XPCollection<SalesOrderDetails> SalesOrderDetailsCollection
        {
            get { return GetCollection<SalesOrderDetails>("SalesOrderDetailsCollection"); }
        }

        // A hidden flag that is not cloned. When set, it adds the IsPast label to GetObjectStatus.
        bool fIsPast;
        [Browsable(false), NonCloneable]
        public bool IsPast
        {
            get { return fIsPast; }
            set { SetPropertyValue("IsPast", ref fIsPast, value); }
        }

        // Passed by ref to PointSetting.CanComputePoints, so that call can store a setting here
        // for later reads of ComputePoints.
        private PointSetting pointSetting = null;

        public SalesOrders(Session session) : base(session) { }
        // XPO calls this only for newly created objects, not for loaded ones, so the payment
        // defaults are seeded once per new order.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            LoadCompanyProfileJomPay();
        }
        // Reads the first CompanyProfile found. For each reference it copies the type and then
        // fills the reference according to that type, leaving it unchanged for any other type
        // value. If no profile exists, nothing is set. Each assignment goes through
        // SetPropertyValue, so it raises OnChanged, and the JomPayRef branch there can refill a
        // reference that is still empty.
        void LoadCompanyProfileJomPay()
        {
            var Coa = Session.FindObject<CompanyProfile>(null);
            if (Coa != null)
            {
                JomPayRefType1 = Coa.JomPayRefType1;
                if (JomPayRefType1 == JomPayRefType.ManuallyDefined) JomPayRef1 = Coa.Ref1ManualDefine;
                else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance) JomPayRef1 = Coa.GetDefaultValueRefFromCustomerMain(Coa.Ref1FromCustomerMain);
                else if (JomPayRefType1 == JomPayRefType.FromTransaction) JomPayRef1 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref1FromTransaction);

                JomPayRefType2 = Coa.JomPayRefType2;
                if (JomPayRefType2 == JomPayRefType.ManuallyDefined) JomPayRef2 = Coa.Ref2ManualDefine;
                else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance) JomPayRef2 = Coa.GetDefaultValueRefFromCustomerMain(Coa.Ref2FromCustomerMain);
                else if (JomPayRefType2 == JomPayRefType.FromTransaction) JomPayRef2 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref2FromTransaction);

                BillerCode = Coa.BillerCode;
                UseCreditCard = Coa.UseCreditCard;
            }
        }
        // Recomputed on each read from the order date. TotalPoints uses it to decide whether to
        // sum the line points.
        [NonPersistent, Browsable(false)]
        public bool ComputePoints
        {
            get
            {
                return PointSetting.CanComputePoints(Session, SalesOrderDate, ref pointSetting);
            }
        }

        #region IDocBase Members
        // For shared document code, the code is the document code, the order date is the editable
        // document date, and the description is the debtor name.
        string IDocBase.DocCode { get { return SalesOrderCode; } }
        DateTime IDocDate.DocDate
        {
            get { return SalesOrderDate; }
            set { SalesOrderDate = value; }
        }
        string IDocBase.Description { get { return DebtorName; } }
        #endregion

        // Joins the labels with ", " in a fixed order: Closed, Cancelled, Transferred, then
        // IsPast. For example, a closed order with one transferred line gives "Closed,
        // Transferred" in display text. An order with no flags returns an empty string, and
        // "Transferred" appears as soon as any line has Transferred > 0.
        public override string GetObjectStatus()
        {
            string Status = string.Empty;
            if (IsClosed) Status += (Status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Closed);
            if (IsCancelled) Status += (Status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);
            if (SalesOrderDetailsCollection.Where(o => o.Transferred > 0).Count() > 0) Status += (Status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);
            if (IsPast) Status += (Status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.IsPast);
            return Status;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);
            // Skipping this logic while loading or saving keeps stored values from being
            // overwritten by defaults when an order is fetched or written.
            if (!IsLoading && !IsSaving)
            {
                // Copies the header flag to every existing line so the lines compute tax the same
                // way as the header.
                if (propertyName == "IsTaxInclusive")
                {
                    foreach (var Item in SalesOrderDetailsCollection)
                        Item.IsTaxInclusive = IsTaxInclusive;
                }
                if (propertyName == "Debtor" || propertyName == "SalesOrderDate")
                {
                    // Only the first date change on a saved order is captured, because later
                    // changes find DefaultTransactionDate already set. New orders never capture a
                    // value.
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "SalesOrderDate") DefaultTransactionDate = (DateTime)oldValue;

                    if (propertyName == "Debtor")
                    {
                        // Clearing the debtor falls back to the local currency and the default
                        // salesperson. The rates are then reset to the chosen currency's default
                        // sales rates, so a currency must be found here.
                        Currency = (Debtor == null ? Currencies.GetLocalCurrency(Session) : Debtor.Currency);
                        SalesPerson = (Debtor == null ? SalesPersons.GetDefault(Session) : Debtor.SalesPerson);
                        CurrencyRate = Currency.DefaultSalesRate;
                        ReverseRate = Currency.DefaultSalesReverseRate;

                        var Coa = Session.FindObject<CompanyProfile>(null);
                        if (Coa != null)
                        {
                            // A reference sourced from customer data is first cleared and then
                            // filled from the debtor field named by Ref1FromCustomerMain. Clearing
                            // it raises OnChanged again, whose JomPayRef branch may fill in the
                            // profile default before the switch overwrites it. When there is no
                            // debtor, the chosen field is empty, or the option is not handled by
                            // the switch, the profile default is used. For example, with Email
                            // chosen and a debtor without an email, the default is used.
                            if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                            {
                                JomPayRef1 = null;
                                if (Debtor != null)
                                {
                                    switch (Coa.Ref1FromCustomerMain)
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
                                if (string.IsNullOrEmpty(JomPayRef1)) JomPayRef1 = Coa.GetDefaultValueRefFromCustomerMain(Coa.Ref1FromCustomerMain);
                            }
                            // Same steps as for the first reference, but driven by
                            // Ref2FromCustomerMain.
                            if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                            {
                                JomPayRef2 = null;
                                if (Debtor != null)
                                {
                                    switch (Coa.Ref2FromCustomerMain)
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
                                if (string.IsNullOrEmpty(JomPayRef2)) JomPayRef2 = Coa.GetDefaultValueRefFromCustomerMain(Coa.Ref2FromCustomerMain);
                            }
                        }
                    }

                    // From here on, the code needs a debtor, for both a debtor change and a date
                    // change.
                    if (Debtor == null)
                        return;

                    // Only new, foreign-currency orders that already have a date look up the
                    // period rate for SalesOrderDate. A result of zero or less keeps the current
                    // rate. For example, after a debtor change with no period rate found, the
                    // order keeps the currency's DefaultSalesRate set above.
                    var IsNewObject = Session.IsNewObject(this);
                    if (IsNewObject && Currency.IsForeign && !IsLoading && !IsSaving && fSalesOrderDate != DateTime.MinValue)
                    {
                        decimal Rate = Currencies.GetSalesCurrencyRateByPeriod(this.Session, Currency.Id, SalesOrderDate);
                        if (Rate > 0)
                            this.CurrencyRate = Rate;
                    }
                }
                else if (propertyName == "SalesOrderCode")
                {
                    // A reference whose option is DocCode takes the new order code. After that,
                    // any reference that is still empty gets the profile's transaction default,
                    // whatever that reference's type is.
                    var Coa = Session.FindObject<CompanyProfile>(null);
                    if (Coa != null)
                    {
                        if (JomPayRefType1 == JomPayRefType.FromTransaction
                            && Coa.Ref1FromTransaction == RefFromTransaction.DocCode) JomPayRef1 = SalesOrderCode;
                        if (JomPayRefType2 == JomPayRefType.FromTransaction
                            && Coa.Ref2FromTransaction == RefFromTransaction.DocCode) JomPayRef2 = SalesOrderCode;

                        if (string.IsNullOrEmpty(JomPayRef1)) JomPayRef1 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref1FromTransaction);
                        if (string.IsNullOrEmpty(JomPayRef2)) JomPayRef2 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref2FromTransaction);
                    }
                }
                else if (propertyName == "ReferenceNo")
                {
                    // Same as the code branch, but references set to the RefNo option follow
                    // ReferenceNo instead.
                    var Coa = Session.FindObject<CompanyProfile>(null);
                    if (Coa != null)
                    {
                        if (JomPayRefType1 == JomPayRefType.FromTransaction
                            && Coa.Ref1FromTransaction == RefFromTransaction.RefNo) JomPayRef1 = ReferenceNo;
                        if (JomPayRefType2 == JomPayRefType.FromTransaction
                            && Coa.Ref2FromTransaction == RefFromTransaction.RefNo) JomPayRef2 = ReferenceNo;

                        if (string.IsNullOrEmpty(JomPayRef1)) JomPayRef1 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref1FromTransaction);
                        if (string.IsNullOrEmpty(JomPayRef2)) JomPayRef2 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref2FromTransaction);
                    }
                }
                else if (propertyName == "JomPayRef1" || propertyName == "JomPayRef2")
                {
                    // Clearing either reference by hand restores the profile value for its type,
                    // so a reference never stays empty while a profile exists and supplies a
                    // value. Both references are checked on either edit.
                    var Coa = Session.FindObject<CompanyProfile>(null);
                    if (Coa != null)
                    {
                        if (string.IsNullOrEmpty(JomPayRef1))
                        {
                            if (JomPayRefType1 == JomPayRefType.ManuallyDefined) JomPayRef1 = Coa.Ref1ManualDefine;
                            else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance) JomPayRef1 = Coa.GetDefaultValueRefFromCustomerMain(Coa.Ref1FromCustomerMain);
                            else if (JomPayRefType1 == JomPayRefType.FromTransaction) JomPayRef1 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref1FromTransaction);
                        }
                        if (string.IsNullOrEmpty(JomPayRef2))
                        {
                            if (JomPayRefType2 == JomPayRefType.ManuallyDefined) JomPayRef2 = Coa.Ref2ManualDefine;
                            else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance) JomPayRef2 = Coa.GetDefaultValueRefFromCustomerMain(Coa.Ref2FromCustomerMain);
                            else if (JomPayRefType2 == JomPayRefType.FromTransaction) JomPayRef2 = Coa.GetDefaultValueRefFromTransaction(Coa.Ref2FromTransaction);
                        }
                    }
                }
            }
        }

        // Throwing here aborts the save with the localized "SelectCustomer" message when there is
        // no debtor and the system setting requires one.
        protected override void OnSaving()
        {
            if (Debtor == null && CompulsorySelectCustomerToTransfer)
                throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectCustomer"));

            // The code is generated only when ObjectSpaceHelper.IsRoot reports this object, the
            // object is not marked deleted, and the code is still empty. This happens before
            // base.OnSaving, so the base logic sees the final code.
            if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
                if (string.IsNullOrEmpty(SalesOrderCode)) SalesOrderCode = PelriNo.Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, SalesOrderDate, Project);

            base.OnSaving();
        }

        // Holds NetTotalAmount as it was after the most recent save in this instance, and stays
        // zero before that. It can be read and written through
        // IDebtorCreditControl.PreviousNetTotalAmount.
        decimal fPreviousNetTotalAmount;
        protected override void OnSaved()
        {
            base.OnSaved();
            fPreviousNetTotalAmount = NetTotalAmount;
        }

        // Clears records that point at this order or its lines before base.OnDeleting runs. Sales
        // transfer links for any line are deleted. Each SO-to-PO link is first passed to
        // TransferHelper.RemoveSOTOPOLink and then deleted.
        protected override void OnDeleting()
        {
            var SalesTransferLinkXPC = new XPCollection<SalesTransferLink>(Session, new BinaryOperator("SalesOrderDetail.SalesOrder", this));
            Session.Delete(SalesTransferLinkXPC);

            var SOTOPOLinkXPC = new XPCollection<SOTOPOTransferLink>(Session, new BinaryOperator("SalesOrderDetails.SalesOrder", this));
            foreach (var Item in SOTOPOLinkXPC)
            {
                TransferHelper.RemoveSOTOPOLink(this.Session, Item);
            }
            Session.Delete(SOTOPOLinkXPC);

            List<SalesDepositLink> DepositLink = new List<SalesDepositLink>();
            var SalesDepositLinkXPC = new XPCollection<SalesDepositLink>(Session, new BinaryOperator("SalesOrder", this));
            // Deposit links already used by a delivery order are kept but detached from this
            // order, and all other deposit links are deleted. For example, with two links where
            // only one has a DeliveryOrder, the first is kept with SalesOrder set to null and the
            // second is deleted.
            foreach (var item in SalesDepositLinkXPC)
            {
                if (item.DeliveryOrder != null)
                    item.SalesOrder = null;
                else
                    DepositLink.Add(item);
            }
            if (DepositLink.Count > 0) Session.Delete(DepositLink);

            // Serial-number stock-out rows are found by DocId, so the lookup is skipped while the
            // Id is still empty.
            if (Id != Guid.Empty)
            {
                XPCollection<StockOutSerialNo> SOSNXPC = new XPCollection<StockOutSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(SOSNXPC);
            }

            // Price history is updated only for lines that have both a stock item and a UOM.
            foreach (var item in SalesOrderDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                StockSalesPriceHistory.UpdateDeletedPrice(Session, item);

            base.OnDeleting();
        }
        // A stored flag that cannot be edited and is hidden from views. The approval state shown
        // in the UI comes from the computed HasApproved and HasRejected instead.
        [VisibleInDetailView(false), VisibleInListView(false),
        ModelDefault("AllowEdit", "False")]
        [ExcelTemplateMember]
        public bool IsApproved
        {
            get { return fIsApproved; }
            set { SetPropertyValue("IsApproved", ref fIsApproved, value); }
        }
        bool fIsApproved;

        // Returns null unless the billing-approval module is enabled and at least one approval
        // line has a non-zero MaxAmountLimit. Otherwise it sums MaxAmountLimit over the approved
        // lines only. For example, an approved line of 1000 and an unapproved line of 5000 give
        // 1000.
        [NonPersistent, Browsable(false)]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (SalesOrderApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Ext_Billing_Approval, ModuleType.Sys) && SalesOrderApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any())
                {
                    return SalesOrderApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                }
                return null;
            }
        }
        // True once any approval line is approved, but only while the billing-approval module is
        // enabled. It drives the appearance rules that lock the order and its transfer actions.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public bool HasApproved
        {
            get
            {
                if (SalesOrderApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Ext_Billing_Approval, ModuleType.Sys))
                {
                    foreach (SalesOrderApprovals Approval in SalesOrderApprovalsCollection)
                    {
                        if (Approval.IsApproved) return true;
                    }
                }
                return false;
            }
        }
        // True once any approval line is rejected, with the same module condition as HasApproved.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public bool HasRejected
        {
            get
            {
                if (SalesOrderApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.Ext_Billing_Approval, ModuleType.Sys))
                {
                    foreach (SalesOrderApprovals Approval in SalesOrderApprovalsCollection)
                    {
                        if (Approval.IsRejected) return true;
                    }
                }
                return false;
            }
        }
        // Evaluates the alias expression "HasRejected", so criteria can refer to the rejection
        // state under this name.
        [PersistentAlias("HasRejected"), Browsable(false)]
        public bool IsRejected { get => (bool)EvaluateAlias("IsRejected"); }

        // The approval lines are aggregated with the order, and the member is tied to the
        // billing-approval module.
        [Association("SalesOrderApprovalsReferencesSalesOrders", typeof(SalesOrderApprovals)), Aggregated]
        [SysaVelModule2Member(ModuleValue2.Ext_Billing_Approval)]
        public XPCollection<SalesOrderApprovals> SalesOrderApprovalsCollection
        {
            get { return GetCollection<SalesOrderApprovals>("SalesOrderApprovalsCollection"); }
        }

        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails => (IEnumerable<IBillingApprovalProcess>)SalesOrderApprovalsCollection;

        // Does nothing when approval lines already exist, so repeated calls do not add duplicates.
        // The query ranks approver rows within each level for this table type, putting default
        // approvers first and then ordering by user id. It keeps the rows ranked 1 and adds one
        // approval line per row, in level order.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (SalesOrderApprovalsCollection.Count == 0)
            {
                string Query = string.Format(
@"SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver WHERE Rank = 1 AND TableId = {0} Order By Level", (int)TableType.SalesOrders);
                SelectedData collection = Session.ExecuteQuery(Query);

                foreach (var row in collection.ResultSet[0].Rows)
                {
                    Guid ApproverUserId;
                    // The column indexes follow the SELECT list: Level, ApproverUserID,
                    // MaxAmountLimit. A value that fails to parse leaves Guid.Empty or 0. The
                    // direct cast of Level requires that column to come back as an int.
                    Guid.TryParse(row.Values[1].ToString(), out ApproverUserId);
                    decimal MaxAmountLimit;
                    decimal.TryParse(row.Values[2].ToString(), out MaxAmountLimit);
                    SalesOrderApprovalsCollection.Add(new SalesOrderApprovals(Session, ApproverUserId) { Level = (int)row.Values[0], MaxAmountLimit = MaxAmountLimit });
                }
            }
        }

        #region ITransferableSalesDoc
        // Recurring-document code reads and writes the order code and date through these members.
        // Its Amount is NetTotalAmount, in the document currency.
        string IRecurring.DocCode
        {
            get
            {
                return SalesOrderCode;
            }
            set
            {
                SalesOrderCode = value;
            }
        }
        decimal IRecurring.Amount
        {
            get
            {
                return NetTotalAmount;
            }
        }
        DateTime IRecurring.DocDate
        {
            get
            {
                return SalesOrderDate;
            }
            set
            {
                SalesOrderDate = value;
            }
        }
        // Batch email addresses the order to its debtor and labels it with the order code.
        ICompany ISupportBatchEmail.Company => Debtor;
        string ISupportBatchEmail.Code => SalesOrderCode;
        // A sales order supplies no AR lines for after-knockoff checks. Only the lines that carry
        // a stock item are returned.
        List<ARDocDetail> IAfterKnockoffControl.ARDocDetails => null;
        List<DetailBaseObject> IAfterKnockoffControl.StockItemDetails
               => SalesOrderDetailsCollection.Where(o => o.Stock != null).ToList<DetailBaseObject>();
        // Pricing rules see only stock lines, and lines whose ItemTypeCode is "D" or "T" are left
        // out.
        List<NonAccountInventoryDetailBaseObject> ISupportPricingRule.DetailItems => SalesOrderDetailsCollection.Where(o => o.Stock != null && o.ItemTypeCode != "D" && o.ItemTypeCode != "T").ToList<NonAccountInventoryDetailBaseObject>();
        #endregion

        // ToArray returns a snapshot of the lines at call time, so lines added afterwards are not
        // in the returned list.
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details { get { return SalesOrderDetailsCollection.ToArray<IInventoryTransferTo>(); } }

        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            var Result = SalesOrderDetailsCollection.ToArray<IInventoryDetailItem>();
            return Result;
        }
        protected override ICollection<IStockSalesItem> GetStockSalesItems()
        {
            return SalesOrderDetailsCollection.ToArray<IStockSalesItem>();
        }
        // Lists the header and detail table types that belong to this document.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.SalesOrders, TableType.SalesOrderDetails };
        }

        #region IMasterProject Members
        Project IMasterProject.Project { get { return Project; } }
        IList<IDetailProject> IMasterProject.Details { get { return SalesOrderDetailsCollection.ToArray<IDetailProject>(); } }
        #endregion
        #region IMasterCostCentre Members
        CostCentre IMasterCostCentre.CostCentre { get { return CostCentre; } }
        IList<IDetailCostCentre> IMasterCostCentre.Details { get { return SalesOrderDetailsCollection.ToArray<IDetailCostCentre>(); } }
        #endregion
        #region ISerialNumber Members
        // Builds a new list of all detail lines on each read. It returns null only when the
        // collection itself is null.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (SalesOrderDetailsCollection != null)
                {
                    var SerialNumber = new List<ISerialNumber>(this.SalesOrderDetailsCollection.Select(o => o));
                    return SerialNumber;
                }
                return null;
            }
        }
        #endregion
        #region ICreditControl Members
        // A closed order requires no credit, so a closed 500 order reports 0. Otherwise a
        // foreign-currency order reports NetTotalAmount in its own currency, and a local order
        // reports NetTotalAmountLocal.
        decimal ICreditControl.CreditRequired
        {
            get
            {
                if (IsClosed) return 0;
                else
                {
                    decimal fCreditRequired;
                    if (Currency.IsForeign)
                        fCreditRequired = NetTotalAmount;
                    else
                        fCreditRequired = NetTotalAmountLocal;
                    return fCreditRequired;
                }
            }
        }
        decimal IDebtorCreditControl.PreviousNetTotalAmount
        {
            get { return fPreviousNetTotalAmount; }
            set { fPreviousNetTotalAmount = value; }
        }
        #endregion
        #region IMasterLocation Members
        // Returns null once the object has been invalidated. Otherwise it prefers the first
        // DocumentInfo entry that has a FirstCreatedUserId. If there is none, it uses the current
        // security user id as a string, and gives an empty string when no user is set.
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                {
                    var FirstCreatedUser = this.DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId)).FirstOrDefault();
                    string UserId = string.Empty;
                    if (FirstCreatedUser != null && FirstCreatedUser.FirstCreatedUserId != null && !string.IsNullOrEmpty(FirstCreatedUser?.FirstCreatedUserId))
                        UserId = FirstCreatedUser.FirstCreatedUserId;
                    else
                    {
                        if (SecuritySystem.CurrentUserId != null)
                            UserId = SecuritySystem.CurrentUserId.ToString();
                    }
                    return UserId;
                }
                return null;
            }
        }
        // Exposes the order's stock location and its lines as location details.
        StockLocations IMasterLocation.Location { get { return StockLocation; } }
        IList<IDetailLocation> IMasterLocation.Details { get { return SalesOrderDetailsCollection.ToArray<IDetailLocation>(); } }
        #endregion
        #region ITransferFromInfo Interface
        // Stored without an explicit field through GetPropertyValue and SetPropertyValue, up to
        // 3000 characters. It is read-only in the UI and not cloned, and the transfer-to
        // properties below follow the same pattern.
        [EditorAlias("TransferFromInfoPropertyEditor"), DisplayName("Transfer From"), NonCloneable]
        [Size(3000), VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        public string TransferFromInfo
        {
            get { return GetPropertyValue<string>("TransferFromInfo"); }
            set { SetPropertyValue<string>("TransferFromInfo", value); }
        }
        #endregion
        #region ITransferToInfo Interface
        [EditorAlias("TransferToInfoPropertyEditor"), DisplayName("Transfer To"), NonCloneable]
        [Size(3000), VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        public string TransferToInfo
        {
            get { return GetPropertyValue<string>("TransferToInfo"); }
            set { SetPropertyValue<string>("TransferToInfo", value); }
        }
        #endregion
        #region ITransferToPurchaseInfo Interface
        [EditorAlias("TransferToInfoPropertyEditor"), DisplayName("Transfer To PO"), NonCloneable]
        [Size(3000), VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        public string TransferToPOInfo
        {
            get { return GetPropertyValue<string>("TransferToPOInfo"); }
            set { SetPropertyValue<string>("TransferToPOInfo", value); }
        }
        #endregion

        #region IUniqueKey
        // GetNextCode always replaces the current code with a new one from the same generator
        // OnSaving uses, based on the order date and project. The name members report the table
        // and code column as the literal names of this class and property.
        string IUniqueKey.GetCurrentCode()
        {
            return SalesOrderCode;
        }

        void IUniqueKey.GetNextCode()
        {
            SalesOrderCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, SalesOrderDate, Project);
        }

        string IUniqueKey.TableName => nameof(SalesOrders);

        string IUniqueKey.DocCodeColumnName => nameof(SalesOrderCode);

        string IUniqueKey.DocCodePropertyName => nameof(SalesOrderCode);

        // False only when some line has been transferred and the current user lacks the
        // "ModifyTransferredSalesTransaction" permission. The appearance rule uses it to make the
        // whole order read-only.
        [Browsable(false)]
        public bool AllowModifyTransferredTransaction
        {
            get
            {
                if (SalesOrderDetailsCollection.Where(o => o.Transferred > 0).Count() > 0 && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyTransferredSalesTransaction"))) return false;
                return true;
            }
        }
        #endregion

        #region Cancellation
        // Checked in the Save context, where false raises the error. Only a saved order that is
        // cancelled while any line has been transferred fails, and new or uncancelled orders
        // always pass.
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This sales order has been transferred. Transferred document cannot be cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowCancelledTransferredTo
        {
            get
            {
                if (!Session.IsNewObject(this) && IsCancelled)
                {
                    bool Result = this.SalesOrderDetailsCollection.Where(o => o.Transferred > 0).Count() == 0;
                    return Result;
                }
                return true;
            }
        }

        #endregion

        #region Loyalty
        // Sums TotalPoint over the lines only when points can be computed for the order date and
        // at least one line exists. In every other case it stays 0.
        [NonPersistent]
        [SysaVelModule1Member(ModuleValue.Ext_Customer_Loyalty), ModelDefault("AllowEdit", "false"), VisibleInListView(false)]
        public decimal TotalPoints
        {
            get
            {
                decimal Result = default(decimal);
                if (ComputePoints && SalesOrderDetailsCollection.Count > 0)
                    Result = SalesOrderDetailsCollection.Sum(a => a.TotalPoint);
                return Result;
            }
        }
        #endregion
        #region BulkObjectsToUpdate
        // A transient, unstored selection flag that is hidden in both views. Its blank display
        // name keeps it without a caption.
        [NonPersistent]
        [DevExpress.ExpressApp.DC.XafDisplayName(" "), VisibleInDetailView(false), VisibleInListView(false)]
        public bool IsSelectedToTransfer { get; set; }
        #endregion

    }
}
