/*
 * Defines the persistent delivery-order document: a header with aggregated detail lines and
 * approval rows. On construction it fills the JomPay reference fields from the company profile,
 * and OnChanged keeps them in step as the debtor, document code or reference number changes.
 * OnChanged also pushes the tax-inclusive flag to the details and resets currency, rate and sales
 * person when the debtor changes. OnSaving requires a debtor when the system setting demands one,
 * assigns a code when empty and posts to the general ledger. OnDeleting clears transfer links,
 * deposit links, GL postings and serial-number stock-outs before the base delete. Several
 * interface members expose the same details collection so inventory, project, cost-centre,
 * location, serial-number and GL helpers can walk it.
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
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using PelriNo.Attributes;
using PelriNo.BO.Maint;
using PelriNo.BO.PointManagement;
using PelriNo.BO.Sales;
using PelriNo.Common;
using PelriNo.Common.Helpers;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Localization;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.Sales
{
    // The criteria strings below name members of this class such as
    // AllowModifyTransferredTransaction, IsExceed21Days and HasApproved, and are resolved by name
    // when evaluated, so renaming those properties changes the behaviour of these rules. The
    // Delete rule refuses deletion while any detail line has a Transferred quantity above zero.
    [SysaVelStarterPackModuleAttribute]
    [SysaVelModuleAttribute(ModuleValue.Account)]
    [NavigationItem("Sales")]
    [VisibleInReports(true)]
    [System.ComponentModel.DisplayName("Delivery Orders")]
    [ImageName("BO_Order_Item")]
    [DefaultClassOptions]
    [FriendlyKeyProperty("DeliveryOrderCode")]
    [XafDefaultProperty("DeliveryOrderCode")]
    [Appearance("DeliveryOrders_Transferred", TargetItems = "Debtor", Enabled = false, Context = "DetailView;ListView", FontColor = "Gray", Criteria = "DeliveryOrderDetailsCollection[Not IsNull(TransferLink) Or Transferred > 0].Count() > 0")]
    [Appearance("DeliveryOrders_NotAllowEditTransferred", TargetItems = "*;DeliveryOrderApprovalsCollection", Enabled = false, FontColor = "Gray", Criteria = "AllowModifyTransferredTransaction = False")]
    [Appearance("DeliveryOrders_IsTaxDeclared", TargetItems = "Debtor,CurrencyRate", Enabled = false, Criteria = "IsTaxDeclared")]
    [Appearance("DeliveryOrders_Exceed_21days", TargetItems = "*", FontColor = "Red", Context = "DetailView", Criteria = "IsExceed21Days And Not IsTaxDeclared")]
    [Appearance("HasApproved", TargetItems = "*;DeliveryOrderApprovalsCollection;Notes", Enabled = false, Criteria = "HasApproved = true")]
    [Appearance("HasApproved_Action", AppearanceItemType = "Action", TargetItems = "SalesTransfer;SalesPartialTransfer", Enabled = false, Criteria = "HasApproved = true")]
    [Appearance("Disable_AmortizedMonths_HasFinalized", TargetItems = "FixedCommissionInfo.AmortizedMonths", Enabled = false, Criteria = "Not IsNull(FixedCommissionInfo) And FixedCommissionInfo.HasFinalized = True")]
    [RuleCriteria(DefaultContexts.Delete, "DeliveryOrderDetailsCollection[Transferred > 0].Count() == 0", CustomMessageTemplate = "{DeliveryOrderCode} has been transferred.", ResultType = ValidationResultType.Error)]
    [ModelDefault("IsCloneable", "true")]
    [Appearance("Disable_PrintControl", TargetItems = "*", Enabled = false, Criteria = "AllowPrintControl = false", FontColor = "Gray")]
    [SalesPermissions]
    [ManagerPermissions("Navigate;Read")]
    [OnlineVideo(typeof(DeliveryOrders))]
    [ListViewFilter("All", "")]
    [ListViewFilter("Today", "[DeliveryOrderDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[DeliveryOrderDate] >= LocalDateTimeThisWeek() AND [DeliveryOrderDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[DeliveryOrderDate] >= LocalDateTimeThisMonth() AND [DeliveryOrderDate] < LocalDateTimeNextMonth()")]
    public class DeliveryOrders : SalesBaseObject, ITaxableAccountDoc, IAccountDoc, IDocBase, IBaseObject, IDocDate, IReferenceSimple, IUserDefineField, ISupportInventorySalesTransferByDoc, ISupportInventoryTransferByDoc, IStockDocBase, ISupportStockPosting, IMultiLocation, ICancellable, IGLPostingHistory, IMasterProject, IMasterCostCentre, ISerialNumberDoc, ISerialNumberDocBase, ISerialNumberDocStockOut, IDebtorCreditControl, ICreditControl, ITaxableDoc, IMasterLocation, ITransferFromInfo, ITransferToInfo, IGLPosting, ISupportDocBase, IBillingApprovalControl, ISupportZoomIn, IRecurring, ISupportBatchEmail, ISupportGroupFooter, IAfterKnockoffControl, IUniqueKey, ITransferableSalesDoc, ITransferableDoc, ISupportRulePosting
    {
        // Holds the date the document had before its first date change since it was loaded;
        // OnChanged sets it once for existing documents only, and it stays MinValue for new ones.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;

        // Gates the RulePostingPeriod check on DeliveryOrderDate through its TargetCriteria;
        // setting it to false skips that rule.
        [NonPersistent, Browsable(false)]
        public bool IsCheckValid { get; set; } = true;

        private string fDeliveryOrderCode;
        private DateTime fDeliveryOrderDate;
        private bool fIsDelivered;
        private bool fIsClosed;
        private string fBillerCode;
        private JomPayRefType fJomPayRefType1;
        private string fJomPayRef1;
        private JomPayRefType fJomPayRefType2;
        private string fJomPayRef2;
        private bool fUseCreditCard;
        private bool fIsTaxDeclared;

        // Lazily filled caches: qtyPrecision comes from the SalesQtyPrecision system setting
        // (default 0) and the two deposit totals from a query; nothing in this class clears them,
        // so a value once read stays for the life of the instance.
        private int? qtyPrecision;
        private decimal? _MatchedDeposit;
        private decimal? _MatchedDepositLocal;
        private PackingLists fPackingList;

        // Passed by ref to PointSetting.CanComputePoints so that call can store a setting here for
        // later reads of ComputePoints.
        private PointSetting pointSetting = null;

        public DeliveryOrders(Session session) : base(session) { }

        // Read from system data on every access, defaulting to true; when true, OnSaving refuses
        // to save a document without a debtor.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        public bool CompulsorySelectCustomerToTransfer { get { return SystemData.GetSystemData(Session, "CompulsorySelectCustomerToTransfer", true); } }

        // Tells the base class which property holds the document date.
        protected override string DocDatePropertyName { get { return nameof(DeliveryOrderDate); } }

        // XPO calls AfterConstruction only for newly created objects, so the JomPay defaults are
        // applied to new documents and not to loaded ones.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            LoadCompanyProfileJomPay();
        }

        // Uses the first CompanyProfile found (null criteria) and copies each reference type, then
        // picks the reference value by type: the manual text, the customer-based default or the
        // transaction-based default. Other type values leave the reference unchanged, and without
        // a profile nothing is set. Each assignment raises OnChanged.
        private void LoadCompanyProfileJomPay()
        {
            CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
            if (profile != null)
            {
                JomPayRefType1 = profile.JomPayRefType1;
                if (JomPayRefType1 == JomPayRefType.ManuallyDefined)
                    JomPayRef1 = profile.Ref1ManualDefine;
                else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                    JomPayRef1 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref1FromCustomerMain);
                else if (JomPayRefType1 == JomPayRefType.FromTransaction)
                    JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);

                JomPayRefType2 = profile.JomPayRefType2;
                if (JomPayRefType2 == JomPayRefType.ManuallyDefined)
                    JomPayRef2 = profile.Ref2ManualDefine;
                else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                    JomPayRef2 = profile.GetDefaultValueRefFromCustomerMain(profile.Ref2FromCustomerMain);
                else if (JomPayRefType2 == JomPayRefType.FromTransaction)
                    JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);

                BillerCode = profile.BillerCode;
                UseCreditCard = profile.UseCreditCard;
            }
        }

        // Builds a comma-separated list in a fixed order: Closed, Cancelled, Transferred, Tax
        // Declared, Exceed 21 Days (only when not tax-declared) and Past. For example a closed,
        // tax-declared document yields the two captions joined by ", "; when no flag applies it
        // returns null instead of an empty string.
        public override string GetObjectStatus()
        {
            List<string> statusList = new List<string>();
            if (IsClosed)
                statusList.Add(CaptionHelper.GetDisplayText(ObjectStatus.Closed));
            if (IsCancelled)
                statusList.Add(CaptionHelper.GetDisplayText(ObjectStatus.Cancelled));
            if (DeliveryOrderDetailsCollection.Where(o => (o.Transferred > 0)).Count() > 0)
                statusList.Add(CaptionHelper.GetDisplayText(ObjectStatus.Transferred));
            if (IsTaxDeclared)
                statusList.Add(CaptionHelper.GetDisplayText(ObjectStatus.IsTaxDeclared));
            if (IsExceed21Days && !IsTaxDeclared)
                statusList.Add(CaptionHelper.GetDisplayText(ObjectStatus.IsExceed21Days));
            if (IsPast)
                statusList.Add(CaptionHelper.GetDisplayText(ObjectStatus.IsPast));

            if (statusList.Count > 0)
                return string.Join(", ", statusList);
            else
                return null;
        }

        // Accounting identity of the document: debit side, journal type "DO", AR transaction type,
        // no header GL account, and the debtor name as description.
        DRCR IAccountDoc.DRCR { get { return DRCR.DR; } }
        string IDocBase.DocCode { get { return DeliveryOrderCode; } }
        DateTime IDocDate.DocDate { get { return DeliveryOrderDate; } set { DeliveryOrderDate = value; } }
        string IAccountDoc.JournalType { get { return "DO"; } }
        TranxType IAccountDoc.TransactionType { get { return TranxType.AR; } }
        GL.GLAccount IAccountDoc.GLAccount { get { return null; } }
        string IDocBase.Description { get { return DebtorName; } }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // Changes made while loading or saving are not reacted to, so persisted values are not
            // overwritten by the defaulting logic below.
            if (IsLoading || IsSaving)
                return;

            if (propertyName == "IsTaxInclusive")
            {
                // Each detail line gets the header's tax-inclusive flag so all lines follow the
                // same pricing basis.
                foreach (DeliveryOrderDetails l in DeliveryOrderDetailsCollection) l.IsTaxInclusive = IsTaxInclusive;
            }

            if (propertyName == "Debtor" || propertyName == "DeliveryOrderDate")
            {
                // Only the first date change on an existing document is recorded, because later
                // changes fail the MinValue check. Example: saved on day A, edited to day B then
                // day C, DefaultTransactionDate stays day A.
                if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "DeliveryOrderDate") DefaultTransactionDate = (DateTime)oldValue;

                if (propertyName == "Debtor")
                {
                    // A cleared debtor falls back to the local currency and the default sales
                    // person; otherwise both come from the debtor record.
                    Currency = Debtor == null ? Maint.Currencies.GetLocalCurrency(Session) : Debtor.Currency;
                    SalesPerson = Debtor == null ? AR.SalesPersons.GetDefault(Session) : Debtor.SalesPerson;

                    // Starts from the currency's default sales rates; for new foreign-currency
                    // documents the period rate below may replace CurrencyRate.
                    CurrencyRate = this.Currency.DefaultSalesRate;
                    ReverseRate = this.Currency.DefaultSalesReverseRate;

                    CompanyProfile doc = Session.FindObject<CompanyProfile>(null);
                    if (doc != null)
                    {
                        // The old reference is cleared first so a previous debtor's value does not
                        // remain. The debtor field named by the profile setting is copied, and
                        // when that is empty, the debtor is null or the setting matches no case,
                        // the profile's default value is used.
                        if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                        {
                            JomPayRef1 = null;
                            if (Debtor != null)
                            {
                                switch (doc.Ref1FromCustomerMain)
                                {
                                    case RefFromCustomerMain.CompanyCode:
                                        JomPayRef1 = Debtor.CompanyCode; break;
                                    case RefFromCustomerMain.PhoneNo1:
                                        JomPayRef1 = Debtor.PhoneNo1; break;
                                    case RefFromCustomerMain.PhoneNo2:
                                        JomPayRef1 = Debtor.PhoneNo2; break;
                                    case RefFromCustomerMain.Email:
                                        JomPayRef1 = Debtor.Email; break;
                                }
                            }

                            if (string.IsNullOrEmpty(JomPayRef1))
                                JomPayRef1 = doc.GetDefaultValueRefFromCustomerMain(doc.Ref1FromCustomerMain);
                        }

                        // Same rule as the first reference, driven by the profile's second
                        // customer-field setting.
                        if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                        {
                            JomPayRef2 = null;
                            if (Debtor != null)
                            {
                                switch (doc.Ref2FromCustomerMain)
                                {
                                    case RefFromCustomerMain.CompanyCode:
                                        JomPayRef2 = Debtor.CompanyCode; break;
                                    case RefFromCustomerMain.PhoneNo1:
                                        JomPayRef2 = Debtor.PhoneNo1; break;
                                    case RefFromCustomerMain.PhoneNo2:
                                        JomPayRef2 = Debtor.PhoneNo2; break;
                                    case RefFromCustomerMain.Email:
                                        JomPayRef2 = Debtor.Email; break;
                                }
                            }

                            if (string.IsNullOrEmpty(JomPayRef2))
                                JomPayRef2 = doc.GetDefaultValueRefFromCustomerMain(doc.Ref2FromCustomerMain);
                        }
                    }
                }

                // Without a debtor nothing further is done, which also ends a date change on a
                // document with no debtor.
                if (Debtor == null)
                    return;

                bool isNewObj = Session.IsNewObject(this);
                // Only new documents in a foreign currency with a date set look up the period rate
                // for the debtor's currency on DeliveryOrderDate. A date change also resets
                // Currency to the debtor's currency here, and a looked-up rate of zero or less
                // keeps the existing CurrencyRate.
                if (isNewObj && Currency.IsForeign && !IsLoading && !IsSaving && DeliveryOrderDate != DateTime.MinValue)
                {
                    this.Currency = Debtor.Currency;
                    decimal rate = Maint.Currencies.GetSalesCurrencyRateByPeriod(Session, Debtor.Currency.Id, DeliveryOrderDate);
                    if (rate > 0) this.CurrencyRate = rate;

                    // Re-applies the debtor's sales person only when the debtor itself changed,
                    // not on a date change.
                    if (isNewObj && propertyName == "Debtor")
                    {
                        this.SalesPerson = Debtor.SalesPerson;
                    }
                }
            }
            else if (propertyName == "DeliveryOrderCode")
            {
                // When a reference is set to come from the transaction's document code, the new
                // code is copied in; any reference still empty afterwards gets the profile's
                // transaction-based default.
                CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
                if (profile != null)
                {
                    if (JomPayRefType1 == JomPayRefType.FromTransaction && profile.Ref1FromTransaction == RefFromTransaction.DocCode)
                        JomPayRef1 = DeliveryOrderCode;
                    if (JomPayRefType2 == JomPayRefType.FromTransaction && profile.Ref2FromTransaction == RefFromTransaction.DocCode)
                        JomPayRef2 = DeliveryOrderCode;

                    if (string.IsNullOrEmpty(JomPayRef1))
                        JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);
                    if (string.IsNullOrEmpty(JomPayRef2))
                        JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);
                }
            }
            else if (propertyName == "ReferenceNo")
            {
                // Same as the code branch, but for references set to come from the reference
                // number.
                CompanyProfile profile = Session.FindObject<CompanyProfile>(null);
                if (profile != null)
                {
                    if (JomPayRefType1 == JomPayRefType.FromTransaction && profile.Ref1FromTransaction == RefFromTransaction.RefNo)
                        JomPayRef1 = ReferenceNo;
                    if (JomPayRefType2 == JomPayRefType.FromTransaction && profile.Ref2FromTransaction == RefFromTransaction.RefNo)
                        JomPayRef2 = ReferenceNo;

                    if (string.IsNullOrEmpty(JomPayRef1))
                        JomPayRef1 = profile.GetDefaultValueRefFromTransaction(profile.Ref1FromTransaction);
                    if (string.IsNullOrEmpty(JomPayRef2))
                        JomPayRef2 = profile.GetDefaultValueRefFromTransaction(profile.Ref2FromTransaction);
                }
            }
            else if (propertyName == "JomPayRef1" || propertyName == "JomPayRef2")
            {
                // Emptying a reference restores its default by type, so the references only stay
                // empty when the default itself is empty; the refill assignment raises OnChanged
                // again for the same property.
                CompanyProfile doc = Session.FindObject<CompanyProfile>(null);
                if (doc != null)
                {
                    if (string.IsNullOrEmpty(JomPayRef1))
                    {
                        if (JomPayRefType1 == JomPayRefType.ManuallyDefined)
                            JomPayRef1 = doc.Ref1ManualDefine;
                        else if (JomPayRefType1 == JomPayRefType.FromCustomerMaintenance)
                            JomPayRef1 = doc.GetDefaultValueRefFromCustomerMain(doc.Ref1FromCustomerMain);
                        else if (JomPayRefType1 == JomPayRefType.FromTransaction)
                            JomPayRef1 = doc.GetDefaultValueRefFromTransaction(doc.Ref1FromTransaction);
                    }
                    if (string.IsNullOrEmpty(JomPayRef2))
                    {
                        if (JomPayRefType2 == JomPayRefType.ManuallyDefined)
                            JomPayRef2 = doc.Ref2ManualDefine;
                        else if (JomPayRefType2 == JomPayRefType.FromCustomerMaintenance)
                            JomPayRef2 = doc.GetDefaultValueRefFromCustomerMain(doc.Ref2FromCustomerMain);
                        else if (JomPayRefType2 == JomPayRefType.FromTransaction)
                            JomPayRef2 = doc.GetDefaultValueRefFromTransaction(doc.Ref2FromTransaction);
                    }
                }
            }
        }

        // Runs before the base save, so the debtor check and GL posting happen before the base
        // class persists the object.
        protected override void OnSaving()
        {
            // Throwing here aborts the whole save before a code is generated or anything is
            // posted.
            if (Debtor == null && CompulsorySelectCustomerToTransfer) throw new UserFriendlyException(MessagesLocalizer.Active.GetLocalizedString("SelectCustomer"));

            // Code generation and GL posting happen only for objects not marked deleted and for
            // which ObjectSpaceHelper.IsRoot holds. The code is built from the date and project,
            // and a code already present is kept.
            if (!Session.IsObjectMarkedDeleted(this) && ObjectSpaceHelper.IsRoot(this))
            {
                if (string.IsNullOrEmpty(DeliveryOrderCode))
                    DeliveryOrderCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DeliveryOrderDate, Project);
                GLPostingHelper.PostDocToGL(Session, this, true);
            }

            base.OnSaving();
        }
        // Records the saved net total as PreviousNetTotalAmount, which credit control reads
        // through IDebtorCreditControl when the document is next edited.
        protected override void OnSaved()
        {
            base.OnSaved();
            fPreviousNetTotalAmount = NetTotalAmount;
        }

        protected override void OnDeleting()
        {
            // Removes the sales transfer links attached to any detail line of this order.
            XPCollection<BO.Inventory.SalesTransferLink> links = new XPCollection<BO.Inventory.SalesTransferLink>(Session, new BinaryOperator("DeliveryOrderDetail.DeliveryOrder", this));
            Session.Delete(links);

            // A deposit link that also belongs to a sales order is only detached from this
            // delivery order so the deposit stays with the sales order; links tied only to this
            // order are collected and deleted after the loop, not while iterating the collection.
            List<SalesDepositLink> delLinks = new List<SalesDepositLink>();
            XPCollection<SalesDepositLink> deposits = new XPCollection<SalesDepositLink>(Session, new BinaryOperator("DeliveryOrder", this));
            foreach (SalesDepositLink link in deposits)
            {
                if (link.SalesOrder != null)
                    link.DeliveryOrder = null;
                else
                    delLinks.Add(link);
            }
            if (delLinks.Count > 0)
                Session.Delete(delLinks);

            // Removes the GL entries posted for this document's Id.
            GLPostingHelper.CleanUp(Session, this.Id);

            // Serial-number stock-outs are keyed by DocId, so they are removed only when the
            // document has a real Id.
            if (Id != Guid.Empty)
            {
                XPCollection<BO.SerialNumber.StockOutSerialNo> stockOuts = new XPCollection<BO.SerialNumber.StockOutSerialNo>(Session, new BinaryOperator("DocId", Id));
                Session.Delete(stockOuts);
            }

            // update latest price
            foreach (DeliveryOrderDetails item in DeliveryOrderDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
                BO.Inventory.StockSalesPriceHistory.UpdateDeletedPrice(Session, item);

            // The base delete runs last, after all dependent records above are handled.
            base.OnDeleting();
        }

        // Unique by both validation rule and database index, at most 30 characters. NonCloneable
        // means a cloned document starts with no code, so OnSaving generates a fresh one.
        [RuleUniqueValue(CustomMessageTemplate = "Delivery Order '{DeliveryOrderCode}' already exists.")]
        [Size(30), Indexed(Name = "UQ_DeliveryOrders_DeliveryOrderCode", Unique = true)]
        [NonCloneable(), ImmediatePostData]
        [ExcelTemplateMember]
        [XafDisplayName("Doc #")]
        [EditorAlias(@"SysaVelAutoCodeEditor")]
        [AutoDocCode(TableName = "DeliveryOrders", DateField = "DeliveryOrderDate", ProjectField = "Project")]
        public string DeliveryOrderCode { get { return fDeliveryOrderCode; } set { SetPropertyValue(nameof(DeliveryOrderCode), ref fDeliveryOrderCode, value); } }

        // Checked against the cutoff date and, while IsCheckValid is true, the posting period.
        // ImmediatePostData makes OnChanged run at once, so rate lookups follow each date edit.
        [RuleCutoffDate]
        [RulePostingPeriod(TargetCriteria = "IsCheckValid = True")]
        [VisibleInLookupListView(true)]
        [NonCloneable(), ImmediatePostData]
        [ExcelTemplateMember]
        [XafDisplayName("Date")]
        [EditorAlias(@"DocDatePropertyEditor")]
        public DateTime DeliveryOrderDate { get { return fDeliveryOrderDate; } set { SetPropertyValue(nameof(DeliveryOrderDate), ref fDeliveryOrderDate, value); } }

        // Persisted flag that no logic in this class reads or sets.
        [VisibleInListView(false)]
        [NonCloneable()]
        public bool IsDelivered { get { return fIsDelivered; } set { SetPropertyValue(nameof(IsDelivered), ref fIsDelivered, value); } }

        // Not editable in the UI; a closed document adds Closed to its status and requires no
        // credit in ICreditControl.CreditRequired.
        [NonCloneable(), ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.DisplayName("Close")]
        public bool IsClosed { get { return fIsClosed; } set { SetPropertyValue(nameof(IsClosed), ref fIsClosed, value); } }

        // Payment fields marked with the "MY" country attribute; filled from the company profile
        // in AfterConstruction.
        [VisibleInListView(false)]
        [Country("MY")]
        [Size(50)]
        public string BillerCode { get { return fBillerCode; } set { SetPropertyValue("BillerCode", ref fBillerCode, value); } }
        // Chooses how OnChanged fills JomPayRef1: manual text, a debtor field or a transaction
        // field.
        [VisibleInListView(false)]
        [Country("MY")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public JomPayRefType JomPayRefType1 { get { return fJomPayRefType1; } set { SetPropertyValue("JomPayRefType1", ref fJomPayRefType1, value); } }
        [VisibleInListView(false)]
        [Country("MY")]
        [Size(50)]
        public string JomPayRef1 { get { return fJomPayRef1; } set { SetPropertyValue("JomPayRef1", ref fJomPayRef1, value); } }
        [VisibleInListView(false)]
        [Country("MY")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public JomPayRefType JomPayRefType2 { get { return fJomPayRefType2; } set { SetPropertyValue("JomPayRefType2", ref fJomPayRefType2, value); } }
        [VisibleInListView(false)]
        [Country("MY")]
        [Size(50)]
        public string JomPayRef2 { get { return fJomPayRef2; } set { SetPropertyValue("JomPayRef2", ref fJomPayRef2, value); } }
        [VisibleInListView(false)]
        [Country("MY")]
        public bool UseCreditCard { get { return fUseCreditCard; } set { SetPropertyValue("UseCreditCard", ref fUseCreditCard, value); } }

        // Not editable in the UI; when true it locks the debtor and rate fields, makes IsTaxable
        // possible and adds tax declaration items to the GL posting.
        [NonCloneable(), ModelDefault("AllowEdit", "False")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        [DevExpress.Xpo.DisplayName("Tax Declared")]
        public bool IsTaxDeclared { get { return fIsTaxDeclared; } set { SetPropertyValue(nameof(IsTaxDeclared), ref fIsTaxDeclared, value); } }

        // Computed on each read; true only when at least one stock line is still not fully
        // transferred more than 21 days after the document date.
        [NonPersistent, NonCloneable(), ModelDefault("AllowEdit", "False"), VisibleInListView(false), VisibleInDetailView(false)]
        public bool IsExceed21Days
        {
            get
            {
                if (!qtyPrecision.HasValue) qtyPrecision = SystemData.GetSystemData<int>(Session, "SalesQtyPrecision", 0);

                // Applies only with the Stock or StockAgro module enabled and the global country
                // code "MY"; otherwise it is always false.
                if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue.Stock) || SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.StockAgro)) && (GlobalData.CountryCode == "MY"))
                {
                    var isExceed = false;
                    // Whole days between the working date and the document date; 21 days still
                    // counts as within limit, 22 is exceeded.
                    var days = (AppData.WorkingDate - DeliveryOrderDate).Days;
                    if (days > 21)
                    {
                        foreach (DeliveryOrderDetails item in DeliveryOrderDetailsCollection.ToList())
                        {
                            // A stock line counts when nothing is transferred or its base quantity
                            // (UOM rate × Qty), rounded to the sales quantity precision, exceeds
                            // the rounded transferred quantity. Example: rate 12, Qty 2 gives 24,
                            // Transferred 20, so exceeded. Lines without stock are ignored.
                            if (item.Stock != null && (item.Transferred == 0 || Math.Round((item.UOM.Rate * item.Qty), qtyPrecision.Value) > Math.Round(item.Transferred, qtyPrecision.Value)))
                            {
                                isExceed = true;
                                break;
                            }
                        }
                    }
                    return isExceed;
                }
                else
                    return false;
            }
        }

        // Sum of DepositAmount over all deposit links pointing at this order, queried once and
        // then cached.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MatchedDeposit
        {
            get
            {
                if (!_MatchedDeposit.HasValue)
                    _MatchedDeposit = Session.Query<SalesDepositLink>().Where(o => o.DeliveryOrder.Id == this.Id).Sum(o => o.DepositAmount);
                return _MatchedDeposit.Value;
            }
        }
        // Same as MatchedDeposit but summing the local-currency amount.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal MatchedDepositLocal
        {
            get
            {
                if (!_MatchedDepositLocal.HasValue)
                    _MatchedDepositLocal = Session.Query<SalesDepositLink>().Where(o => o.DeliveryOrder.Id == this.Id).Sum(o => o.DepositAmountLocal);
                return _MatchedDepositLocal.Value;
            }
        }

        // Aggregated, so detail lines are saved and deleted together with the header.
        [Association("DeliveryOrderDetailsReferencesDeliveryOrders", typeof(DeliveryOrderDetails))]
        [Aggregated, ExcelTemplateMember]
        public XPCollection<DeliveryOrderDetails> DeliveryOrderDetailsCollection { get { return GetCollection<DeliveryOrderDetails>(nameof(DeliveryOrderDetailsCollection)); } }

        // Optional packing list, stored in the PackingListId column and not copied when the
        // document is cloned.
        [Association("DeliveryOrdersReferencesPackingLists"), Persistent("PackingListId")]
        [NonCloneable()]
        public PackingLists PackingList { get { return fPackingList; } set { SetPropertyValue("PackingList", ref fPackingList, value); } }

        // Hidden flag that adds the Past caption to GetObjectStatus.
        private bool fIsPast;
        [Browsable(false), NonCloneable()]
        public bool IsPast { get { return fIsPast; } set { SetPropertyValue(nameof(IsPast), ref fIsPast, value); } }

        // Tables this document spans: the header table and the detail table.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.DeliveryOrders, TableType.DeliveryOrderDetails };
        }
        // The interface views below return a new array from ToArray, so changing the returned
        // array does not change the details collection.
        IList<IInventoryTransferTo> ISupportInventoryTransferByDoc.Details { get { return DeliveryOrderDetailsCollection.ToArray(); } }

        IList<IStockTransactionItem> ISupportStockPosting.GetStockPosting()
        {
            return DeliveryOrderDetailsCollection.ToArray();
        }

        // Details exposed to the base class as inventory detail items.
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            IInventoryDetailItem[] items = DeliveryOrderDetailsCollection.ToArray();
            return items;
        }

        // Base-class access to the detail lines; TotalLocalOneCentsDiff reads it too.
        protected override IList DetailsCollection { get { return DeliveryOrderDetailsCollection; } }
        protected override ICollection<IStockSalesItem> GetStockSalesItems()
        {
            return DeliveryOrderDetailsCollection.ToArray();
        }

        // The GL posting history is keyed by this document's Id, matching the cleanup in
        // OnDeleting.
        Guid IGLPostingHistory.GetGLPostingDocumentId() { return Id; }

        #region IMasterProject
        Others.Project IMasterProject.Project { get { return this.Project; } }
        IList<IDetailProject> IMasterProject.Details { get { return DeliveryOrderDetailsCollection.ToArray(); } }
        #endregion

        #region IMasterCostCentre
        CostCentre IMasterCostCentre.CostCentre { get { return this.CostCentre; } }
        IList<IDetailCostCentre> IMasterCostCentre.Details { get { return DeliveryOrderDetailsCollection.ToArray(); } }
        #endregion

        #region ISupportToLocation
        Stock.StockLocations IMasterLocation.Location { get { return this.StockLocation; } }
        IList<IDetailLocation> IMasterLocation.Details { get { return DeliveryOrderDetailsCollection.ToArray(); } }
        #endregion

        #region ISerialNumberDoc
        // Each detail is cast to ISerialNumber, so a detail that does not implement it would throw
        // InvalidCastException.
        public IList<ISerialNumber> SerialNumbers
        {
            get
            {
                if (this.DeliveryOrderDetailsCollection != null)
                {
                    List<ISerialNumber> serNoList = this.DeliveryOrderDetailsCollection.Select(o => (ISerialNumber)o).ToList();
                    return serNoList;
                }
                return null;
            }
        }
        #endregion ISerialNumberDoc

        #region ICreditControl
        // Credit needed by this document: zero once closed, otherwise the document-currency total
        // for foreign currencies and the local total for local ones.
        decimal ICreditControl.CreditRequired
        {
            get
            {
                if (this.IsClosed)
                    return 0;
                return this.Currency.IsForeign ? NetTotalAmount : NetTotalAmountLocal;
            }
        }
        #endregion ICreditControl

        #region IDebtorCreditControl
        // Set in OnSaved and writable by credit control through the interface; not persisted.
        private decimal fPreviousNetTotalAmount;
        decimal IDebtorCreditControl.PreviousNetTotalAmount { get { return fPreviousNetTotalAmount; } set { fPreviousNetTotalAmount = value; } }
        #endregion

        #region ISupportZoomIn
        // Zoom-in uses the object's Id as its key.
        [Browsable(false)]
        string ISupportZoomIn.ZoomInObjectKey { get { return this.Id.ToString(); } }
        #endregion

        // Taxable only when declared and at least one detail line carries a tax code.
        bool ITaxableDoc.IsTaxable()
        {
            return this.IsTaxDeclared && DeliveryOrderDetailsCollection.Where(o => o.TaxCode != null).Count() > 0;
        }

        #region IGLPosting
        // No per-line posting items are supplied; the only GL items are the tax declaration items
        // added while IsTaxDeclared is true, so an undeclared order adds nothing.
        IEnumerable<IAccountDetailItem> IGLPosting.DetailItems { get { return new IAccountDetailItem[0]; } }
        void IGLPosting.OnCollectGLPostingItems(CollectGLPostingItemsArguments args)
        {
            if (this.IsTaxDeclared)
            {
                args.PostingItems.AddRange(InventoryHelper.DeclareTaxItemsFromDO(this));
            }
        }
        #endregion

        #region TransferFromInfo and TransferToInfo
        // Read-only text of up to 3000 characters kept in XPO's property store instead of a
        // private field.
        [EditorAlias("TransferFromInfoPropertyEditor")]
        [NonCloneable(), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.DisplayName("Transfer From"), Size(3000)]
        public string TransferFromInfo { get { return GetPropertyValue<string>(nameof(TransferFromInfo).ToString()); } set { SetPropertyValue(nameof(TransferFromInfo).ToString(), value); } }

        [EditorAlias("TransferToInfoPropertyEditor")]
        [NonCloneable(), VisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.DisplayName("Transfer To"), Size(3000)]
        public string TransferToInfo { get { return GetPropertyValue<string>(nameof(TransferToInfo).ToString()); } set { SetPropertyValue(nameof(TransferToInfo).ToString(), value); } }
        #endregion

        #region IBillingApprovalControl
        // The first DocumentInfo entry with a creator id wins; without one it falls back to the
        // current user, and to an empty string when there is no current user. An invalidated
        // object returns null.
        [Browsable(false)]
        public string RequestByUserId
        {
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                {
                    var firstCreatedUser = this.DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId))?.FirstOrDefault();
                    var requestByUserId = string.Empty;
                    if (firstCreatedUser != null && firstCreatedUser.FirstCreatedUserId != null && !string.IsNullOrEmpty(firstCreatedUser?.FirstCreatedUserId))
                        requestByUserId = firstCreatedUser.FirstCreatedUserId;
                    else
                        if (SecuritySystem.CurrentUserId != null)
                        requestByUserId = SecuritySystem.CurrentUserId.ToString();
                    return requestByUserId;
                }
                else
                    return null;
            }
        }

        // Hidden, read-only approval flag that no logic in this class sets.
        bool fIsApproved;
        [VisibleInListView(false), VisibleInDetailView(false), ModelDefault("AllowEdit", "False"), ExcelTemplateMember]
        public bool IsApproved { get { return fIsApproved; } set { SetPropertyValue(nameof(IsApproved), ref fIsApproved, value); } }

        // Null when the BillingApprovalControl module is off or no approval row has a non-zero
        // limit; otherwise the sum of the limits of the approved rows among those. Example: limits
        // 1000 approved, 5000 pending, 0 approved gives 1000.
        [Browsable(false), NonPersistent]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (DeliveryOrderApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl))
                {
                    var list = DeliveryOrderApprovalsCollection.Where(a => a.MaxAmountLimit != 0);
                    if (list.Any())
                        return list.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                    else
                        return null;
                }
                return null;
            }
        }

        // True as soon as any approval row is approved; the class appearance rules then disable
        // editing and the transfer actions.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasApproved
        {
            get
            {
                if (DeliveryOrderApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl))
                {
                    foreach (var item in DeliveryOrderApprovalsCollection)
                    {
                        if (item.IsApproved)
                            return true;
                    }
                }
                return false;
            }
        }

        // True when any approval row is rejected, and only with the BillingApprovalControl module
        // enabled.
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public bool HasRejected
        {
            get
            {
                if (DeliveryOrderApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl))
                {
                    foreach (var item in DeliveryOrderApprovalsCollection)
                    {
                        if (item.IsRejected)
                            return true;
                    }
                }
                return false;
            }
        }

        // Exposes HasRejected through a PersistentAlias and evaluates it with EvaluateAlias
        // instead of calling HasRejected directly.
        [PersistentAlias("HasRejected"), Browsable(false)]
        public bool IsRejected { get { return (bool)EvaluateAlias(nameof(IsRejected)); } }

        // Aggregated approval rows, saved and deleted with the document and not copied when
        // cloning.
        [Association("DeliveryOrderApprovalsReferencesDeliveryOrders", typeof(BO.BillingApprovalControl.DeliveryOrderApprovals)), SysaVelModule2Member(ModuleValue2.BillingApprovalControl), NonCloneable(), Aggregated]
        public XPCollection<BO.BillingApprovalControl.DeliveryOrderApprovals> DeliveryOrderApprovalsCollection
        {
            get { return GetCollection<BO.BillingApprovalControl.DeliveryOrderApprovals>(nameof(DeliveryOrderApprovalsCollection)); }
        }

        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails
        {
            get => DeliveryOrderApprovalsCollection;
        }

        // Does nothing if approval rows already exist. The query ranks approvers within each level
        // for the delivery-order table, default approvers first and then by user id, keeps rank 1
        // and adds one approval row per returned row in level order.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (DeliveryOrderApprovalsCollection.Count == 0)
            {
                string sql = string.Format("SELECT Level, ApproverUserID, MaxAmountLimit, Rank " +
                    "FROM (SELECT RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', " +
                    "BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId)" +
                    " Approver WHERE Rank = 1 AND TableId = {0} Order By Level", (int)TableType.DeliveryOrders);
                var sqlResult = Session.ExecuteQuery(sql);
                BO.BillingApprovalControl.DeliveryOrderApprovals approverDetails = null;
                Guid userId = Guid.Empty;
                foreach (var row in sqlResult.ResultSet[0].Rows)
                {
                    // Result columns are Level, ApproverUserID and MaxAmountLimit by index. An
                    // unparseable user id gives Guid.Empty and an unparseable amount gives zero,
                    // because TryParse sets its out value to the default on failure.
                    Guid.TryParse(row.Values[1].ToString(), out userId);
                    decimal amount = default(decimal);
                    decimal.TryParse(row.Values[2].ToString(), out amount);
                    approverDetails = new BO.BillingApprovalControl.DeliveryOrderApprovals(Session, userId);
                    approverDetails.Level = Convert.ToInt32(row.Values[0]);
                    approverDetails.MaxAmountLimit = amount;
                    DeliveryOrderApprovalsCollection.Add(approverDetails);
                }
            }
        }
        #endregion

        // Feeds a Save rule: it is false only for an existing, cancelled document with at least
        // one transferred line, which blocks the save; in every other case it is true.
        [NonPersistent, Browsable(false)]
        [RuleFromBoolProperty(ResultType = ValidationResultType.Error, CustomMessageTemplate = "This delivery order has been transferred. Transferred document cannot be cancelled.", TargetContextIDs = "Save")]
        public bool DisallowCancelledTransferredTo
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    if (IsCancelled)
                    {
                        bool result = DeliveryOrderDetailsCollection.Where(o => o.Transferred > 0).Count() == 0;
                        return result;
                    }
                }
                return true;
            }
        }

        #region IRecurring
        // Recurring generation reads and writes the code and date through these, and uses
        // NetTotalAmount as the amount.
        string IRecurring.DocCode { get => DeliveryOrderCode; set => DeliveryOrderCode = value; }
        decimal IRecurring.Amount => NetTotalAmount;
        DateTime IRecurring.DocDate { get => DeliveryOrderDate; set => DeliveryOrderDate = value; }
        #endregion

        #region ISupportBatchEmail
        // Batch email addresses the debtor and labels the message with the document code.
        ICompany ISupportBatchEmail.Company => Debtor;
        string ISupportBatchEmail.Code => DeliveryOrderCode;
        #endregion

        #region IAfterKnockoffControl
        // No AR detail lines are supplied, and only detail lines with a stock item are passed on
        // as stock item details.
        List<BO.SharedPart.ARDocDetail> IAfterKnockoffControl.ARDocDetails => null;

        List<BO.Base.DetailBaseObject> IAfterKnockoffControl.StockItemDetails => DeliveryOrderDetailsCollection.Where(o => o.Stock != null).ToList<BO.Base.DetailBaseObject>();
        #endregion

        #region IUniqueKey
        string IUniqueKey.GetCurrentCode()
        {
            return this.DeliveryOrderCode;
        }

        // Replaces the current code with the next generated one, using the same generator call as
        // OnSaving.
        void IUniqueKey.GetNextCode()
        {
            DeliveryOrderCode = AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, DeliveryOrderDate, Project);
        }

        string IUniqueKey.TableName => "DeliveryOrders";

        string IUniqueKey.DocCodeColumnName => "DeliveryOrderCode";

        string IUniqueKey.DocCodePropertyName => "DeliveryOrderCode";
        #endregion

        // False only when some line is transferred and the user lacks the
        // ModifyTransferredSalesTransaction permission; the class appearance rule then disables
        // every item and the approvals list.
        [Browsable(false)]
        public bool AllowModifyTransferredTransaction
        {
            get
            {
                if (DeliveryOrderDetailsCollection.Where(o => o.Transferred > 0).Count() > 0 && !SecuritySystem.IsGranted(new OperationPermissionRequest("ModifyTransferredSalesTransaction")))
                    return false;
                else
                    return true;
            }
        }

        // Delegates to PointSetting.CanComputePoints for the document date, reusing the cached
        // setting passed by ref.
        [NonPersistent, Browsable(false)]
        public bool ComputePoints
        {
            get
            {
                return PointSetting.CanComputePoints(Session, DeliveryOrderDate, ref pointSetting);
            }
        }

        // Sum of each detail line's TotalPoint when points can be computed and lines exist;
        // otherwise zero.
        [NonPersistent, VisibleInListView(false), ModelDefault("AllowEdit", "false")]
        [SysaVelModule1Member(ModuleValue.PointManagement)]
        public decimal TotalPoints
        {
            get
            {
                decimal rtn = default(decimal);
                if (ComputePoints && DeliveryOrderDetailsCollection.Count > 0)
                    rtn = DeliveryOrderDetailsCollection.Sum(a => a.TotalPoint);
                return rtn;
            }
        }

        // Sums each line's local one-cent rounding difference; every detail must be an
        // IAccountDetailItem or the cast throws.
        decimal IAccountDoc.TotalLocalOneCentsDiff
        {
            get
            {
                return DetailsCollection.Cast<IAccountDetailItem>().Sum(o => o.LocalOneCentsDiff);
            }
        }

        #region ISelectedToTransfer
        // Plain in-memory selection flag, not persisted and not raising change notifications.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false)]
        [XafDisplayName(" ")]
        public bool IsSelectedToTransfer { get; set; }
        #endregion
    }
}
