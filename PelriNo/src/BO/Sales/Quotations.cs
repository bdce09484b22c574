/*
 * Defines the persistent sales quotation. It is an XPO object that owns its detail lines and
 * approval rows, and it takes currency, sales person and payment references from the chosen debtor
 * and the company profile. Most behaviour runs in OnChanged, which reacts to edits of the debtor,
 * date, code, reference number, payment references, totals and sales person, but only while the
 * object is neither loading nor saving. OnSaving requires a debtor, fills a blank code and removes
 * a commission record whose price is zero; OnSaved then records the net total for credit checks.
 * Deleting first removes transfer links and updates price history for stocked lines. Transferred
 * details and granted approvals drive the read-only appearance rules and the save validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Sales
{
    // Appearance rules grey out the debtor once any detail has a positive Transferred value. They
    // lock the whole view when AllowModifyTransferredTransaction is false or HasApproved is true,
    // and they lock AmortizedMonths after the commission record is finalized. The save rule
    // rejects the quotation whenever any detail has been transferred and puts the code in the
    // message.
    [SysaVelStarterPackModule("Sales")]
    [SysaVelModule(ModuleValue.SysaVelBusinessSuites)]
    [NavigationItem("Sales"), VisibleInReports]
    [System.ComponentModel.DisplayName("Quotations")]
    [ImageName("Sales_QT")]
    [XafDefaultProperty("QuotationCode"), FriendlyKeyProperty("QuotationCode")]
    [Appearance("Disable_Debtor_Transferred", Enabled = false, FontColor = "Gray", TargetItems = "Debtor", Context = "DetailView;ListView", Criteria = "QuotationDetailsCollection[Transferred > 0].Count() > 0")]
    [Appearance("Quotations_NotAllowEditTransferred",
    TargetItems = "*;QuotationDetailsCollection", FontColor = "Gray",
    Criteria = "AllowModifyTransferredTransaction = False", Enabled = false)]
    [Appearance("HasApproved", Criteria = "HasApproved = true",
    TargetItems = "*;QuotationApprovalsCollection;Notes", Enabled = false)]
    [Appearance("Disable_AmortizedMonths_HasFinalized",
    TargetItems = "FixedCommissionInfo.AmortizedMonths", Criteria = "Not IsNull(FixedCommissionInfo) And FixedCommissionInfo.HasFinalized = True",
    Enabled = false)]
    [RuleCriteria(DefaultContexts.Save,
    "QuotationDetailsCollection[Transferred > 0].Count() == 0",
    ResultType = ValidationResultType.Error,
    CustomMessageTemplate = "{QuotationCode} has been transferred.")]
    [ModelDefault("IsCloneable", "true")]
    [DefaultClassOptions]
    [PelriNo.Sys.Security.SalesPermissions]
    [PelriNo.Sys.Security.ManagerPermissions("Navigate;Read")]
    [ListViewFilter("All", ""), ListViewFilter("Today", "[QuotationDate] = LocalDateTimeToday()")]
    [ListViewFilter("This week", "[QuotationDate] >= LocalDateTimeThisWeek() AND [QuotationDate] < LocalDateTimeNextWeek()")]
    [ListViewFilter("This month", "[QuotationDate] >= LocalDateTimeThisMonth() AND [QuotationDate] < LocalDateTimeNextMonth()")]
    [PelriNo.Attributes.OnlineVideo(typeof(Quotations))]
    public class Quotations : SalesBaseObject, IDocBase, IDocDate, IUserDefineField, IMasterProject, IMasterCostCentre, IDebtorCreditControl, ICreditControl, IMasterLocation,
        ITransferToInfo, ISupportDocBase, IBillingApprovalControl, IRecurring, ISupportBatchEmail, ISupportGroupFooter, IAfterKnockoffControl, IUniqueKey, ITransferableSalesDoc
        , ISupportRulePosting

    {
        // Holds the date a saved quotation had before its first date edit. OnChanged writes it
        // only while it still equals DateTime.MinValue, so it is set once. The private setter
        // means only this class writes it.
        [NonPersistent, Browsable(false)]
        public DateTime DefaultTransactionDate { get; private set; } = DateTime.MinValue;
        // Feeds the TargetCriteria of the posting-period rule on QuotationDate, so setting it
        // false skips that rule. It is not stored in the database.
        [NonPersistent, Browsable(false)]
        public bool IsCheckValid { get; set; } = true;

        // XPO creates and loads instances through this session constructor; defaults for new
        // quotations are set in AfterConstruction instead.
        public Quotations(Session session) : base(session) { }

        protected override string DocDatePropertyName => "QuotationDate";

        // Hands the base class the detail lines as a plain IList.
        protected override System.Collections.IList DetailsCollection
        {
            get { return this.QuotationDetailsCollection; }
        }
        // XPO calls this only for newly created objects, not for loaded ones. So the payment
        // defaults are copied from the company profile once, and a commission record is attached
        // only when the business suite module is enabled.
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            LoadCompanyProfileJomPay();
            if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue3.SysaVelBusinessSuites))
                FixedCommissionInfo = new PelriNo.BO.AR.FixedCommissionInfo(Session);
        }

        // Copies both reference types from the company profile and fills each reference to match
        // its type: the manual text for ManuallyDefined, or the profile default for the configured
        // customer or transaction field. Any other type leaves the reference as it was. If
        // FindObject finds no profile, nothing is set.
        void LoadCompanyProfileJomPay()
        {
            var companyProfile = Session.FindObject<PelriNo.BO.Maint.CompanyProfile>(null);
            if (companyProfile != null)
            {
                JomPayRefType1 = companyProfile.JomPayRefType1;
                if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.ManuallyDefined)
                    JomPayRef1 = companyProfile.Ref1ManualDefine;
                else if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromCustomerMaintenance)
                    JomPayRef1 = companyProfile.GetDefaultValueRefFromCustomerMain(companyProfile.Ref1FromCustomerMain);
                else if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromTransaction)
                    JomPayRef1 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref1FromTransaction);

                JomPayRefType2 = companyProfile.JomPayRefType2;
                if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.ManuallyDefined)
                    JomPayRef2 = companyProfile.Ref2ManualDefine;
                else if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromCustomerMaintenance)
                    JomPayRef2 = companyProfile.GetDefaultValueRefFromCustomerMain(companyProfile.Ref2FromCustomerMain);
                else if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromTransaction)
                    JomPayRef2 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref2FromTransaction);

                // The biller code and the credit-card flag are copied unchanged.
                BillerCode = companyProfile.BillerCode;
                UseCreditCard = companyProfile.UseCreditCard;
            }
        }

        #region IDocument
        // Explicit interface members map the generic document code, date and description onto this
        // class; the description is the debtor's name.
        string IDocBase.DocCode { get { return QuotationCode; } }
        DateTime IDocDate.DocDate
        {
            get { return QuotationDate; }
            set { QuotationDate = value; }
        }
        string IDocBase.Description { get { return DebtorName; } }
        #endregion

        // Derives dependent fields after a property changes. The IsLoading and IsSaving guard
        // keeps database loads and the save pipeline from re-running these defaults. The branches
        // are exclusive. Assignments made here raise OnChanged again; for example, setting
        // Currency re-enters with propertyName Currency and matches no branch.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            if (!IsLoading && !IsSaving)
            {
                if ((propertyName == nameof(Debtor)) || (propertyName == nameof(QuotationDate)))
                {
                    // Keeps only the first previous date, and only for saved objects. Example: a
                    // quotation loaded with date A and edited to B stores A; a later edit to C
                    // still keeps A.
                    if (!IsNew && DefaultTransactionDate == DateTime.MinValue && propertyName == "QuotationDate")
                        DefaultTransactionDate = (DateTime)oldValue;

                    if (propertyName == "Debtor")
                    {
                        // When the debtor changes, currency and sales person follow the debtor. If
                        // the debtor is cleared they fall back to the local currency and the
                        // default sales person. The rates are then taken from whichever currency
                        // was chosen.
                        Currency = this.Debtor == null ? PelriNo.BO.Maint.Currencies.GetLocalCurrency(Session) : Debtor.Currency;
                        SalesPerson = this.Debtor == null ? PelriNo.BO.AR.SalesPersons.GetDefault(Session) : Debtor.SalesPerson;
                        CurrencyRate = Currency.DefaultSalesRate;
                        ReverseRate = Currency.DefaultSalesReverseRate;
                        var companyProfile = Session.FindObject<PelriNo.BO.Maint.CompanyProfile>(null);
                        if (companyProfile != null)
                        {
                            // A reference of type FromCustomerMaintenance is rebuilt from the new
                            // debtor. It is cleared, then filled from the debtor field the profile
                            // selects. If it is still empty, the profile default is used. That
                            // happens when there is no debtor, the field is blank, or the
                            // profile's choice has no case in the switch.
                            if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromCustomerMaintenance)
                            {
                                this.JomPayRef1 = null;
                                if (Debtor != null)
                                {
                                    switch (companyProfile.Ref1FromCustomerMain)
                                    {
                                        case PelriNo.BO.Maint.RefFromCustomerMain.CompanyCode:
                                            JomPayRef1 = Debtor.CompanyCode;
                                            break;
                                        case PelriNo.BO.Maint.RefFromCustomerMain.PhoneNo1:
                                            JomPayRef1 = Debtor.PhoneNo1;
                                            break;
                                        case PelriNo.BO.Maint.RefFromCustomerMain.PhoneNo2:
                                            JomPayRef1 = Debtor.PhoneNo2;
                                            break;
                                        case PelriNo.BO.Maint.RefFromCustomerMain.Email:
                                            JomPayRef1 = Debtor.Email;
                                            break;
                                    }
                                }
                                if (string.IsNullOrEmpty(this.JomPayRef1))
                                    this.JomPayRef1 = companyProfile.GetDefaultValueRefFromCustomerMain(companyProfile.Ref1FromCustomerMain);
                            }

                            // The same rebuild runs for the second reference, using the profile's
                            // second field choice.
                            if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromCustomerMaintenance)
                            {
                                this.JomPayRef2 = null;
                                if (Debtor != null)
                                {
                                    switch (companyProfile.Ref2FromCustomerMain)
                                    {
                                        case PelriNo.BO.Maint.RefFromCustomerMain.CompanyCode:
                                            JomPayRef2 = Debtor.CompanyCode;
                                            break;
                                        case PelriNo.BO.Maint.RefFromCustomerMain.PhoneNo1:
                                            JomPayRef2 = Debtor.PhoneNo1;
                                            break;
                                        case PelriNo.BO.Maint.RefFromCustomerMain.PhoneNo2:
                                            JomPayRef2 = Debtor.PhoneNo2;
                                            break;
                                        case PelriNo.BO.Maint.RefFromCustomerMain.Email:
                                            JomPayRef2 = Debtor.Email;
                                            break;
                                    }
                                }
                                if (string.IsNullOrEmpty(JomPayRef2))
                                    JomPayRef2 = companyProfile.GetDefaultValueRefFromCustomerMain(companyProfile.Ref2FromCustomerMain);
                            }
                        }
                    }

                    // For a debtor or date change on an unsaved quotation in a foreign currency
                    // with a real date, the period rate replaces CurrencyRate. A lookup that
                    // returns zero or less keeps the current rate, such as the default rate set
                    // just above.
                    if (Debtor != null)
                    {
                        var isNew = Session.IsNewObject(this);
                        if (isNew && Currency.IsForeign && !IsLoading && !IsSaving && QuotationDate != DateTime.MinValue)
                        {
                            // The lookup uses the quotation's own currency, so a manually chosen
                            // currency is respected after a date-only change.
                            decimal rate = PelriNo.BO.Maint.Currencies.GetSalesCurrencyRateByPeriod(Session, Currency.Id, QuotationDate);
                            if (rate > 0)
                                CurrencyRate = rate;
                        }
                    }
                }
                else if (propertyName == "QuotationCode")
                {
                    // When the code changes, each reference of type FromTransaction whose profile
                    // field is DocCode takes the new code. Afterwards, any reference that is still
                    // empty gets the profile's transaction default, whatever its type.
                    var companyProfile = Session.FindObject<PelriNo.BO.Maint.CompanyProfile>(null);
                    if (companyProfile != null)
                    {
                        if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromTransaction && companyProfile.Ref1FromTransaction == PelriNo.BO.Maint.RefFromTransaction.DocCode)
                            JomPayRef1 = this.QuotationCode;
                        if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromTransaction && companyProfile.Ref2FromTransaction == PelriNo.BO.Maint.RefFromTransaction.DocCode)
                            JomPayRef2 = this.QuotationCode;

                        if (string.IsNullOrEmpty(JomPayRef1))
                            JomPayRef1 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref1FromTransaction);
                        if (string.IsNullOrEmpty(JomPayRef2))
                            JomPayRef2 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref2FromTransaction);
                    }
                }
                else if (propertyName == "ReferenceNo")
                {
                    // ReferenceNo gets the same handling, for references whose profile field is
                    // RefNo, and empty references again fall back to the transaction default.
                    var companyProfile = Session.FindObject<PelriNo.BO.Maint.CompanyProfile>(null);
                    if (companyProfile != null)
                    {
                        if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromTransaction && companyProfile.Ref1FromTransaction == PelriNo.BO.Maint.RefFromTransaction.RefNo)
                            JomPayRef1 = this.ReferenceNo;
                        if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromTransaction && companyProfile.Ref2FromTransaction == PelriNo.BO.Maint.RefFromTransaction.RefNo)
                            JomPayRef2 = this.ReferenceNo;

                        if (string.IsNullOrEmpty(JomPayRef1))
                            JomPayRef1 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref1FromTransaction);
                        if (string.IsNullOrEmpty(JomPayRef2))
                            JomPayRef2 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref2FromTransaction);
                    }
                }
                else if (propertyName == "JomPayRef1" || propertyName == "JomPayRef2")
                {
                    // When a user empties either reference, the empty one is refilled from the
                    // profile according to its type, the same way LoadCompanyProfileJomPay fills
                    // it. The refill raises OnChanged again, which finds the value set and does
                    // nothing more when the default is not empty.
                    var companyProfile = Session.FindObject<PelriNo.BO.Maint.CompanyProfile>(null);
                    if (companyProfile != null)
                    {
                        if (string.IsNullOrEmpty(JomPayRef1))
                        {
                            if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.ManuallyDefined)
                                JomPayRef1 = companyProfile.Ref1ManualDefine;
                            else if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromCustomerMaintenance)
                                JomPayRef1 = companyProfile.GetDefaultValueRefFromCustomerMain(companyProfile.Ref1FromCustomerMain);
                            else if (JomPayRefType1 == PelriNo.BO.Maint.JomPayRefType.FromTransaction)
                                JomPayRef1 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref1FromTransaction);
                        }

                        if (string.IsNullOrEmpty(JomPayRef2))
                        {
                            if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.ManuallyDefined)
                                JomPayRef2 = companyProfile.Ref2ManualDefine;
                            else if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromCustomerMaintenance)
                                JomPayRef2 = companyProfile.GetDefaultValueRefFromCustomerMain(companyProfile.Ref2FromCustomerMain);
                            else if (JomPayRefType2 == PelriNo.BO.Maint.JomPayRefType.FromTransaction)
                                JomPayRef2 = companyProfile.GetDefaultValueRefFromTransaction(companyProfile.Ref2FromTransaction);
                        }
                    }
                }
                else if (propertyName == nameof(NetTotalAmount) ||
                    propertyName == nameof(NetTotalAmountLocal) ||
                    propertyName == nameof(SalesPerson))
                {
                    // With the business suite module enabled, a sales person with fixed commission
                    // gets a commission record, created if missing, at that person's rate.
                    // Otherwise an existing record is zeroed, and OnSaving later deletes a record
                    // with a zero contract price.
                    if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue3.SysaVelBusinessSuites))
                    {
                        if (this.SalesPerson != null &&
                            this.SalesPerson.IsFixedCommissionEnabled)
                        {
                            if (FixedCommissionInfo == null)
                                FixedCommissionInfo = new PelriNo.BO.AR.FixedCommissionInfo(Session);
                            // The contract price uses DueAmountLocal, not the net total whose
                            // change triggered this branch.
                            FixedCommissionInfo.TotalContractPrice = this.DueAmountLocal;
                            FixedCommissionInfo.CommissionRate = SalesPerson.FixedCommissionRate;
                        }
                        else
                        {
                            if (FixedCommissionInfo != null)
                            {
                                FixedCommissionInfo.TotalContractPrice = 0;
                                FixedCommissionInfo.CommissionRate = 0;
                            }
                        }
                    }
                }
            }
        }

        #region ICreditControl Members
        // A closed quotation needs no credit. Otherwise the amount is in the document currency for
        // a foreign currency and in local currency for the local one.
        decimal ICreditControl.CreditRequired
        {
            get
            {
                if (IsClosed)
                    return 0;
                return this.Currency.IsForeign ? this.NetTotalAmount : this.NetTotalAmountLocal;
            }
        }
        // Credit control reads and writes the net total from the last save here. OnSaved refreshes
        // it, so during a save it still holds the previously saved value.
        decimal IDebtorCreditControl.PreviousNetTotalAmount
        {
            get { return fPreviousNetTotalAmount; }
            set { fPreviousNetTotalAmount = value; }
        }
        #endregion

        // Deletes the transfer links that point at this quotation's details, updates price history
        // for each detail that has both a stock and a UOM, and deletes the commission record. The
        // base call comes last, so the details are still reachable while this runs.
        protected override void OnDeleting()
        {
            var links = new XPCollection<PelriNo.BO.Inventory.SalesTransferLink>(Session, new BinaryOperator("QuotationDetail.Quotation", this));
            Session.Delete(links);
            foreach (QuotationDetails item in QuotationDetailsCollection.Where(o => o.Stock != null && o.UOM != null))
            {
                PelriNo.BO.Inventory.StockSalesPriceHistory.UpdateDeletedPrice(Session, item);
            }
            Session.Delete(FixedCommissionInfo);
            base.OnDeleting();
        }

        // Saving without a debtor fails with a localized message. A code is generated only when
        // the helper reports a root object that is not marked deleted, and only when the code is
        // blank, so a code the user typed is kept. The generator takes the date and project.
        protected override void OnSaving()
        {
            if (this.Debtor == null)
                throw new UserFriendlyException(PelriNo.Localization.MessagesLocalizer.Active.GetLocalizedString("SelectCustomer"));
            if (Helpers.ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
                if (string.IsNullOrEmpty(QuotationCode))
                    this.QuotationCode = Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, ClassInfo, this.QuotationDate, this.Project);

            // A commission record with a zero contract price, as OnChanged leaves it when fixed
            // commission no longer applies, is deleted and detached before the base save.
            if (PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(ModuleValue3.SysaVelBusinessSuites))
                if (FixedCommissionInfo != null && FixedCommissionInfo.TotalContractPrice == 0)
                {
                    Session.Delete(FixedCommissionInfo);
                    FixedCommissionInfo = null;
                }

            base.OnSaving();
        }

        // Records the net total after the base save completes, for the next credit check.
        protected override void OnSaved()
        {
            base.OnSaved();
            fPreviousNetTotalAmount = this.NetTotalAmount;
        }

        // Builds a list of captions for the closed, cancelled, transferred and past states, in
        // that order, separated by a comma and space. Example: a closed quotation with one
        // transferred line yields the Closed caption, then ", ", then the Transferred caption. It
        // returns an empty string when no state applies.
        public override string GetObjectStatus()
        {
            string status = string.Empty;

            if (IsClosed)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Closed);

            if (IsCancelled)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Cancelled);

            if (QuotationDetailsCollection.Where(o => o.Transferred > 0).Count() > 0)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.Transferred);

            if (IsPast)
                status += (status == string.Empty ? string.Empty : ", ") + CaptionHelper.GetDisplayText(ObjectStatus.IsPast);

            return status;
        }

        // The code is unique both in the database index and in validation, and holds at most 30
        // characters. It is not copied on clone; OnSaving or IUniqueKey.GetNextCode fill it from
        // the date and project. ImmediatePostData sends each edit straight to OnChanged, so the
        // payment references follow the new code.
        [Indexed(Name = "UQ_Quotations_QuotationCode", Unique = true), Size(30)]
        [AutoDocCode(DateField = "QuotationDate", ProjectField = "Project", TableName = "Quotations"), EditorAlias("SysaVelAutoCodeEditor"), NonCloneable, ImmediatePostData]
        [RuleUniqueValue(CustomMessageTemplate = "Quotation '{QuotationCode}' already exists.")]
        [Attributes.ExcelTemplateMember]
        public string QuotationCode
        {
            get { return fQuotationCode; }
            set { SetPropertyValue("QuotationCode", ref fQuotationCode, value); }
        }

        // The posting-period rule runs only when IsCheckValid is true; the cutoff-date rule always
        // runs. ImmediatePostData lets a date edit reach the currency rate lookup in OnChanged at
        // once.
        [VisibleInLookupListView(true)]
        [PelriNo.ValidationRules.RulePostingPeriod(TargetCriteria = "IsCheckValid = True")]
        [PelriNo.ValidationRules.RuleCutoffDate]
        [NonCloneable, ImmediatePostData]
        [Attributes.ExcelTemplateMember]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime QuotationDate
        {
            get
            {
                return fQuotationDate;
            }
            set
            {
                SetPropertyValue("QuotationDate", ref fQuotationDate, value);
            }
        }

        // Free text of up to 50 characters, hidden from the list view.
        [VisibleInListView(false)]
        [Size(50)]
        [Attributes.ExcelTemplateMember]
        public string Validity
        {
            get
            {
                return fValidity;
            }
            set
            {
                SetPropertyValue("Validity", ref fValidity, value);
            }
        }

        // Read-only in the UI and not cloned. When it is true, the credit required drops to zero
        // and the status list shows Closed.
        [VisibleInListView(false)]
        [NonCloneable, ModelDefault("AllowEdit", "False"), DisplayName("Close")]
        public bool IsClosed
        {
            get
            {
                return fIsClosed;
            }
            set
            {
                SetPropertyValue("IsClosed", ref fIsClosed, value);
            }
        }


        // Aggregated, so the details belong to this quotation and are saved and deleted with it.
        // Their Transferred values drive the locking, validation and status logic throughout the
        // class.
        [Aggregated, Association("QuotationDetailsReferencesQuotations", typeof(QuotationDetails))]
        [Attributes.ExcelTemplateMember]
        public XPCollection<QuotationDetails> QuotationDetailsCollection
        {
            get { return GetCollection<QuotationDetails>("QuotationDetailsCollection"); }
        }

        // Hidden flag that is not cloned; in this class it only adds the past caption in
        // GetObjectStatus.
        [NonCloneable, Browsable(false)]
        public bool IsPast
        {
            get
            {
                return fIsPast;
            }
            set
            {
                SetPropertyValue("IsPast", ref fIsPast, value);
            }
        }

        // Copied from the company profile when a quotation is created; at most 50 characters.
        [Size(50), PelriNo.Sys.Attributes.Country("MY"), VisibleInListView(false)]
        public string BillerCode
        {
            get { return fBillerCode; }
            set { SetPropertyValue(nameof(BillerCode), ref fBillerCode, value); }
        }

        // Chooses how JomPayRef1 is derived: manual text, a debtor field or a transaction field.
        // OnChanged consults it, but changing it does not by itself refill the reference.
        [VisibleInListView(false), PelriNo.Sys.Attributes.Country("MY")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public PelriNo.BO.Maint.JomPayRefType JomPayRefType1
        {
            get { return fJomPayRefType1; }
            set { SetPropertyValue(nameof(JomPayRefType1), ref fJomPayRefType1, value); }
        }

        // At most 50 characters. Emptying it makes OnChanged refill it from the profile.
        [Size(50), PelriNo.Sys.Attributes.Country("MY"), VisibleInListView(false)]
        public string JomPayRef1
        {
            get { return fJomPayRef1; }
            set { SetPropertyValue(nameof(JomPayRef1), ref fJomPayRef1, value); }
        }

        // Plays the same role for JomPayRef2 as JomPayRefType1 does for the first reference.
        [VisibleInListView(false), PelriNo.Sys.Attributes.Country("MY")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public PelriNo.BO.Maint.JomPayRefType JomPayRefType2
        {
            get { return fJomPayRefType2; }
            set { SetPropertyValue(nameof(JomPayRefType2), ref fJomPayRefType2, value); }
        }

        [Size(50), PelriNo.Sys.Attributes.Country("MY"), VisibleInListView(false)]
        public string JomPayRef2
        {
            get { return fJomPayRef2; }
            set { SetPropertyValue(nameof(JomPayRef2), ref fJomPayRef2, value); }
        }

        // Copied from the company profile at creation only.
        [VisibleInListView(false), PelriNo.Sys.Attributes.Country("MY")]
        public bool UseCreditCard
        {
            get { return fUseCreditCard; }
            set { SetPropertyValue(nameof(UseCreditCard), ref fUseCreditCard, value); }
        }

        #region ITableType Members
        // Names the header and detail table types of this document.
        public TableType[] TableTypes()
        {
            return new TableType[] { TableType.Quotations, TableType.QuotationDetails };
        }
        #endregion

        #region IInventory Members
        // Returns the details as inventory items in a new array, so later changes to the
        // collection are not reflected in it.
        protected override IInventoryDetailItem[] GetInventoryDetailItems()
        {
            var items = this.QuotationDetailsCollection.ToArray();
            return items;
        }
        #endregion

        #region IStockSales Members
        protected override System.Collections.Generic.ICollection<IStockSalesItem> GetStockSalesItems()
        {
            return this.QuotationDetailsCollection.ToArray();
        }
        #endregion

        #region IProject Members

        // Each master interface gets the header value plus all details as a freshly built array.
        PelriNo.BO.Others.Project IMasterProject.Project { get { return Project; } }

        IList<IDetailProject> IMasterProject.Details { get { return this.QuotationDetailsCollection.ToArray(); } }

        #endregion

        #region ICostCentre Members

        CostCentre IMasterCostCentre.CostCentre{ get {return this.CostCentre; } }

        IList<IDetailCostCentre> IMasterCostCentre.Details { get { return this.QuotationDetailsCollection.ToArray(); } }

        // The location interface maps onto StockLocation and reuses every detail line.
        PelriNo.BO.Stock.StockLocations IMasterLocation.Location { get { return StockLocation; } }

        IList<IDetailLocation> IMasterLocation.Details { get { return this.QuotationDetailsCollection.ToArray(); } }

        #endregion

        // Read-only text of up to 3000 characters, kept in the generic property store instead of a
        // backing field; it is not cloned.
        [DisplayName("Transfer To"), EditorAlias("TransferToInfoPropertyEditor"), NonCloneable, VisibleInListView(false), ModelDefault("AllowEdit", "False"), Size(3000)]
        public string TransferToInfo
        {
            get { return GetPropertyValue<string>("TransferToInfo"); }
            set { SetPropertyValue("TransferToInfo", value); }
        }
        [Browsable(false)]
        public string RequestByUserId
        {
            // Returns null once the object is invalidated. Otherwise it uses the first document
            // info entry with a non-empty creator id, then falls back to the current security
            // user. It returns an empty string when neither gives an id.
            get
            {
                if (!((IXPInvalidateableObject)this).IsInvalidated)
                {
                    DocumentInfo docinfo = DocumentInfo?.Where(o => !string.IsNullOrEmpty(o.FirstCreatedUserId))?.FirstOrDefault();
                    string UserId = string.Empty;
                    if (docinfo != null && docinfo.FirstCreatedUserId != null && !(String.IsNullOrEmpty(docinfo?.FirstCreatedUserId)))
                    {
                        UserId = docinfo.FirstCreatedUserId;
                    }
                    else
                    {
                        if (SecuritySystem.CurrentUserId != null)
                            UserId = SecuritySystem.CurrentUserId?.ToString();
                    }
                    return UserId;
                }
                return null;
            }
        }

        #region IBillingApprovalControl
        bool fIsApproved;

        // Persisted approval flag; it is hidden from both views and read-only in the model.
        [VisibleInDetailView(false), VisibleInListView(false), ModelDefault("AllowEdit", "False")]
        [Attributes.ExcelTemplateMember]
        public bool IsApproved { get => fIsApproved; set => SetPropertyValue(nameof(IsApproved), ref fIsApproved, value); }

        // Null when the approval module is off or no approval row has a non-zero limit. Otherwise
        // it is the sum of limits over the approved rows. Example: limits of 1000 and 5000 with
        // only the first approved give 1000.
        [Browsable(false), NonPersistent]
        public decimal? ApprovedTotalAmount
        {
            get
            {
                if (QuotationApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl))
                {
                    if (QuotationApprovalsCollection.Where(a => a.MaxAmountLimit != 0).Any())
                        return QuotationApprovalsCollection.Where(o => o.IsApproved).Sum(o => o.MaxAmountLimit);
                }
                return null;
            }
        }

        // True once any approval row is approved and the module is enabled; the class appearance
        // rule then locks most fields.
        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public bool HasApproved
        {
            get
            {
                if (QuotationApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl))
                {
                    foreach (var item in QuotationApprovalsCollection)
                    {
                        if (item.IsApproved)
                            return true;
                    }
                }
                return false;
            }
        }

        // True once any approval row is rejected and the module is enabled; otherwise false.
        [VisibleInDetailView(false), VisibleInListView(false), NonPersistent]
        public bool HasRejected
        {
            get
            {
                if (QuotationApprovalsCollection != null && SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.BillingApprovalControl))
                {
                    foreach (var item in QuotationApprovalsCollection)
                    {
                        if (item.IsRejected)
                            return true;
                    }
                }
                return false;
            }
        }

        // Reads HasRejected through the persistent-alias mechanism.
        [PersistentAlias(nameof(HasRejected)), Browsable(false)]
        public bool IsRejected => (bool)base.EvaluateAlias(nameof(IsRejected));

        // Aggregated approval rows; they are not cloned and are shown only with the approval
        // module.
        [Association("QuotationApprovalsReferencesQuotations"), Aggregated, NonCloneable]
        [PelriNo.Sys.SysaVelModule2Member(ModuleValue2.BillingApprovalControl)]
        public XPCollection<PelriNo.BO.BillingApprovalControl.QuotationApprovals> QuotationApprovalsCollection
        {
            get { return GetCollection<PelriNo.BO.BillingApprovalControl.QuotationApprovals>(nameof(QuotationApprovalsCollection)); }
        }
        IEnumerable<IBillingApprovalProcess> IBillingApprovalControl.ApprovalDetails => QuotationApprovalsCollection;

        // Fills the list only when it is empty. The query ranks approvers within each level of
        // each approval setup, default approvers first and then by user id. It keeps rank 1 for
        // the given table id and orders by level, so one approval row per level is added with that
        // level's approver and limit.
        void IBillingApprovalControl.GetDefaultApprover()
        {
            if (QuotationApprovalsCollection.Count == 0)
            {
                var query = $"SELECT Level, ApproverUserID, MaxAmountLimit, Rank FROM (SELECT " +
                    "RANK() over (Partition By BA.LEVEL, BA.TableId ORDER BY IsDefaultApprover desc, ApproverUserId) 'Rank', " +
                    "BAD.ApproverUserId, BA.LEVEL, BA.TableId, BA.MaxAmountLimit " +
                    "FROM BillingApprovalDetails BAD JOIN BillingApprovals BA ON BA.Id = BAD.BillingApprovalId) Approver " +
                    "WHERE Rank = 1 AND TableId = {0} Order By Level";
                query = string.Format(query, 61);
                var rows = Session.ExecuteQuery(query);

                PelriNo.BO.BillingApprovalControl.QuotationApprovals approval = null;
                Guid userid = Guid.Empty;

                foreach (DevExpress.Xpo.DB.SelectStatementResultRow r in rows.ResultSet[0].Rows)
                {
                    // A value that fails to parse leaves Guid.Empty for the user or zero for the
                    // limit.
                    Guid.TryParse(r.Values[1].ToString(), out userid);
                    decimal maxAmountLimit = 0;
                    decimal.TryParse(r.Values[2].ToString(), out maxAmountLimit);
                    approval = new PelriNo.BO.BillingApprovalControl.QuotationApprovals(Session, userid);
                    approval.Level = (int)r.Values[0];
                    approval.MaxAmountLimit = maxAmountLimit;
                    QuotationApprovalsCollection.Add(approval);
                }
            }
        }

        // Save fails when a saved quotation is cancelled while any detail has been transferred.
        // New quotations and quotations that are not cancelled always pass.
        [NonPersistent, Browsable(false), RuleFromBoolProperty(TargetContextIDs = "Save", CustomMessageTemplate = "This quotation has been transferred. Transferred document cannot be cancelled.", ResultType = ValidationResultType.Error)]
        public bool DisallowCancelledTransferredTo
        {
            get
            {
                if (!Session.IsNewObject(this))
                {
                    if (IsCancelled)
                    {
                        int count = QuotationDetailsCollection.Where(o => o.Transferred > 0).Count();
                        return count == 0;
                    }
                }
                return true;
            }
        }
        #endregion

        #region IRecurring
        // Recurring generation reads and writes the code and date through these members and uses
        // the net total as the amount.
        string IRecurring.DocCode {
            get => QuotationCode;
            set { QuotationCode = value; }
        }
        decimal IRecurring.Amount => NetTotalAmount;
        DateTime IRecurring.DocDate {
            get => QuotationDate;
            set { QuotationDate = value; }
        }
        #endregion

        #region ISupportBatchEmail
        // Batch email addresses the debtor and labels each message with the quotation code.
        Interfaces.ICompany ISupportBatchEmail.Company => Debtor;
        string ISupportBatchEmail.Code => QuotationCode;
        #endregion

        #region IAfterKnockoffControl

        // No AR document details are returned, and only lines with a stock count as item details.
        List<BO.SharedPart.ARDocDetail> IAfterKnockoffControl.ARDocDetails => null;
        List<BO.Base.DetailBaseObject> IAfterKnockoffControl.StockItemDetails
            => this.QuotationDetailsCollection.Where(o => o.Stock != null).ToList<BO.Base.DetailBaseObject>();

        #endregion

        #region IUniqueKey
        string IUniqueKey.GetCurrentCode()
        {
            return QuotationCode;
        }

        // Always replaces the current code with a newly generated one, unlike OnSaving, which only
        // fills a blank code.
        void IUniqueKey.GetNextCode()
        {
            QuotationCode = global::PelriNo.Helpers.AutoCodeGenerator.GenerateNextDocCode(Session, this.ClassInfo, this.QuotationDate, this.Project);
        }

        // The table and column names used for the code uniqueness check match the unique index on
        // QuotationCode.
        string IUniqueKey.TableName => "Quotations";

        string IUniqueKey.DocCodeColumnName => "QuotationCode";

        string IUniqueKey.DocCodePropertyName => nameof(QuotationCode);
        #endregion

        #region IDocTransferLink

        // False only when some detail has been transferred and the current user lacks the
        // ModifyTransferredSalesTransaction permission; the appearance rule then greys out every
        // field.
        [Browsable(false)]
        public bool AllowModifyTransferredTransaction
        {
            get
            {
                if (QuotationDetailsCollection.Where(o => o.Transferred > 0).Count() > 0 && !DevExpress.ExpressApp.SecuritySystem.IsGranted(new PelriNo.Sys.Security.OperationPermissionRequest("ModifyTransferredSalesTransaction")))
                    return false;
                return true;
            }
        }

        #endregion

        #region IPoint

        // Asks the point setting helper whether points apply on the quotation date. The cached
        // pointSetting is passed by reference, so the helper can write the setting it finds back
        // into the field.
        [NonPersistent, Browsable(false)]
        public bool ComputePoints
        {
            get
            {
                return BO.PointManagement.PointSetting.CanComputePoints(Session, QuotationDate, ref pointSetting);
            }
        }

        // The sum of detail points when points apply and details exist, otherwise 0; it is
        // recomputed on each read.
        [SysaVelModule1Member(ModuleValue.PointManagement)]
        [NonPersistent, ModelDefault("AllowEdit", "false"), VisibleInListView(false)]
        public decimal TotalPoints
        {
            get
            {
                decimal points = 0;
                if (ComputePoints && QuotationDetailsCollection.Count > 0)
                    points = QuotationDetailsCollection.Sum(a => a.TotalPoint);
                return points;
            }
        }

        // Private cache filled through the ref argument in ComputePoints; XPO does not store it.
        BO.PointManagement.PointSetting pointSetting = null;

        #endregion IPoint

        #region Transfer to SO
        // Transient selection flag with a blank caption, hidden in both views.
        [NonPersistent, VisibleInDetailView(false), VisibleInListView(false), DevExpress.ExpressApp.DC.XafDisplayName(" ")]
        public bool IsSelectedToTransfer { get; set; }
        #endregion

        // Backing fields for the persistent properties above. Write them through the property
        // setters so that change notification and OnChanged run.
        string fQuotationCode;
        DateTime fQuotationDate;
        string fValidity;
        bool fIsClosed;
        bool fIsPast;
        string fBillerCode;
        PelriNo.BO.Maint.JomPayRefType fJomPayRefType1;
        string fJomPayRef1;
        PelriNo.BO.Maint.JomPayRefType fJomPayRefType2;
        string fJomPayRef2;
        bool fUseCreditCard;
        // No property wraps this field; only OnSaved and the credit-control interface write it.
        decimal fPreviousNetTotalAmount;
    }
}
