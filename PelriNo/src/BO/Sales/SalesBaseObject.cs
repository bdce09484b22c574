/*
 * Holds the header shared by sales documents: customer and delivery details, currency and rates,
 * agent, term, project, location, totals, cash rounding, withholding tax and audit data. Concrete
 * document classes supply their lines through the abstract DetailsCollection,
 * GetInventoryDetailItems and GetStockSalesItems, and most interface members here route through
 * those. AfterConstruction fills defaults, OnChanged copies customer data and keeps the tax date
 * and exchange rates in step, OnSaving posts stock for root documents, and OnDeleting removes
 * those postings and the audit rows. Totals are written by the calculator types named in the
 * CalculatedValue attributes, and ICalculatable hands over the lines in Pos order with the header
 * last.
 */
namespace PelriNo.BO.Sales;

using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Inventory;
using PelriNo.BO.Maint;
using PelriNo.BO.Others;
using PelriNo.BO.Stock;
using DevExpress.ExpressApp.ConditionalAppearance;
using System.Drawing;
using PelriNo.Sys.Attributes;
using PelriNo.ValidationRules;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using PelriNo.Sys.Interfaces;
using PelriNo.Calculators;
using System.Collections.Generic;
using System.Linq;
using PelriNo.Helpers;
using PelriNo.Attributes;
using PelriNo.Sys;
using PelriNo.Interfaces;
using PelriNo.Common;
using PelriNo.Calculators.MasterCalculators;
using DevExpress.ExpressApp.Utils;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

// With XPO, NonPersistent on a class means it gets no table of its own and its members are stored
// with each concrete subclass. The attributes also make cancelled documents show in red, and they
// disable the advance commission and amortized months fields when there is no agent, when the
// agent has fixed commission switched off, or when the contract price is zero. UserDefaultValue
// fills the agent, project, cost centre and location from per-user defaults; the location default
// is read under the key "Location".
[NonPersistent]
[ExpandObjectMembers(ExpandObjectMembers.Always)]
[UserDefaultValue(nameof(SalesPerson), nameof(SalesPerson))]
[UserDefaultValue(nameof(Project), nameof(Project))]
[UserDefaultValue(nameof(StockLocation), "Location")]
[UserDefaultValue(nameof(CostCentre), nameof(CostCentre))]
[Appearance("HighlightCancelledSalesObject", TargetItems = "*", FontColor = "Red", Criteria = "IsCancelled = True")]
[Appearance("SalesBaseObject_FixedCommissionInfo_Disabled", TargetItems="FixedCommissionInfo.AdvanceCommission;FixedCommissionInfo.AmortizedMonths", Enabled = false, Criteria = "IsNull(SalesPerson) Or SalesPerson.IsFixedCommissionEnabled = False OR (Not IsNull(FixedCommissionInfo) And FixedCommissionInfo.TotalContractPrice = 0)")]
[CopyAlias("StkDocHeader")]
[CopyMemberAlias(nameof(Address1), "S_Address1")]
[CopyMemberAlias(nameof(Address2), "S_Address2")]
[CopyMemberAlias(nameof(Address3), "S_Address3")]
[CopyMemberAlias(nameof(Address4), "S_Address4")]
[CopyMemberAlias(nameof(Phone), "S_Phone")]
[CopyMemberAlias(nameof(Fax), "S_Fax")]
[CopyMemberAlias(nameof(DOAddress1), "S_DOAddress1")]
[CopyMemberAlias(nameof(DOAddress2), "S_DOAddress2")]
[CopyMemberAlias(nameof(DOAddress3), "S_DOAddress3")]
[CopyMemberAlias(nameof(DOAddress4), "S_DOAddress4")]
[CopyMemberAlias(nameof(DOPhone), "S_DOPhone")]
[CopyMemberAlias(nameof(DOFax), "S_DOFax")]
[CopyMemberAlias(nameof(DOContact), "S_DOContact")]
[CopyMemberAlias(nameof(Attention), "S_Attention")]
[CopyMemberAlias(nameof(Title), "S_Title")]
[CopyMemberAlias(nameof(ReferenceNo), "S_ReferenceNo")]
[CopyMemberAlias(nameof(Ref1), "S_Ref1")]
[CopyMemberAlias(nameof(Ref2), "S_Ref2")]
[CopyMemberAlias(nameof(Remark1), "S_Remark1")]
[CopyMemberAlias(nameof(Remark2), "S_Remark2")]
public abstract class SalesBaseObject : XPBaseObject, ITaxInclusive, IObjectStatus, IMultiCurrency,
    IMultiLocation, ISupportCostCentre, ISupportProject, IInventoryDoc, IMasterObject, IDOAddress, ICashRounding, INegativeStockControl,
    ITaxDate, ISupportWTax, IPrintedControl, IStockReorderLevelControl, INegativeBatchNoControl, INotifyMessage, ICalculatable,
    IStockBundleMasterObject, ISupportProjectHeader, IIsSalesType, ISupportNonTaxInvoice, IStockSalesDoc, ISupportMasterDiscount
    , ISupportStockLastPrices, IStockPostingDoc, ISupportOneCentsDiff, ISelfBearWTax
{
    // Backing fields for the rounding, tax-inclusive and subtotal properties declared further
    // down. Every write goes through SetPropertyValue, so XPO tracks the change and OnChanged runs
    // for it.
    decimal _RoundingAdjustmentLocal;
    bool _IsRounding;
    decimal _RoundingAdjustment;
    GLAccount _RoundingAdjustmentAccount;
    bool _IsTaxInclusive;
    decimal _SubtotalAmountLocal;
    decimal _SubtotalAmount;
    // Builds the collection anew from the subclass on every read of the interface member.
    ICollection<IStockSalesItem> IStockSalesDoc.StockSalesDetailItems => GetStockSalesItems();
    // The subclass's line collection. Its items are cast to IPosition, IWTax and
    // IAccountDetailItem elsewhere in this class. LINQ Cast throws InvalidCastException if a line
    // does not implement the type being asked for.
    protected abstract IList DetailsCollection { get; }
    // Name of the subclass's own document date property. AfterConstruction writes it through
    // SetMemberValue, and a change to it copies the new value into TaxDate in OnChanged.
    protected abstract string DocDatePropertyName { get; }
    // Source for DetailItems and the stock, batch and non-tax interface members. Those members
    // filter it with OfType, so lines that lack an interface are skipped rather than rejected.
    protected abstract IInventoryDetailItem[] GetInventoryDetailItems();
    protected abstract ICollection<IStockSalesItem> GetStockSalesItems();
    protected SalesBaseObject(Session session):base(session){}
    // Stock is posted only when ObjectSpaceHelper.IsRoot is true for this object and the object is
    // not marked deleted. A deleted document is handled by OnDeleting instead. Posting runs before
    // base.OnSaving, inside the same save.
    protected override void OnSaving()
    {
        if (ObjectSpaceHelper.IsRoot(this) && !Session.IsObjectMarkedDeleted(this))
        {
            // Documents that do not implement IStockDocBase save without posting anything.
            if (this is IStockDocBase docBase)
                StockPostingHelper.PostDoc(Session, docBase);
        }
        base.OnSaving();
    }
    // Reloads the audit collection only if it has already been created, so FirstCreatedUser,
    // LastModifiedDate and PrintCount read the rows as they stand after the save instead of a
    // stale cached copy.
    protected override void OnSaved()
    {
        if(_DocumentInfo != null)
            _DocumentInfo.Reload();
        base.OnSaved();
    }
    // Clears the stock postings keyed by this document's Id before the document itself goes. It
    // then deletes the DocumentInfo rows with it, which is skipped while Id is still the empty
    // Guid.
    protected override void OnDeleting()
    {
        if(this is IStockDocBase)
            StockPostingHelper.CleanUpByDocId(Session, Id);
        
        if (Id != Guid.Empty)
        {
            Session.Delete(DocumentInfo);
        }
        base.OnDeleting();
    }
    // Runs once for a newly created document. It assigns a fresh Guid key, sets both the document
    // date and TaxDate to the working date, and selects the local currency at a rate of 1. It also
    // sets the default term and agent, the rounding account taken from the default interface
    // accounts, and the default Title and Title2 texts. A customer is not set, so choosing one
    // later may replace the default agent and term.
    public override void AfterConstruction()
    {
        Id = Guid.NewGuid();
        SetMemberValue(DocDatePropertyName, AppData.WorkingDate);
        TaxDate =  AppData.WorkingDate;
        Currency = Currencies.GetLocalCurrency(Session);
        CurrencyRate = 1;
        Term = Terms.GetDefault(Session);
        SalesPerson = SalesPersons.GetDefault(Session);
        RoundingAdjustmentAccount = DefaultInterfaceAccounts.GetDIA(DIAType.RoundingAdjustment, Session);
        Descriptions.SetDefaultDescription(this, nameof(Title));
        Descriptions.SetDefaultDescription(this, nameof(Title2));
        base.AfterConstruction();
    }
    // base.OnChanged runs first so that normal change notification happens before the dependent
    // fields below are adjusted. Each assignment here goes through SetPropertyValue and re-enters
    // this method with its own property name.
    protected override void OnChanged(string propertyName, object oldValue, object newValue)
    {
        base.OnChanged(propertyName, oldValue, newValue);

        // Choosing a customer overwrites the name, addresses, attention, phone and fax. Clearing
        // the customer sets them to empty strings rather than null.
        if (propertyName == nameof(Debtor))
        {
            DebtorName = Debtor == null ? string.Empty : Debtor.CompanyName;
            Address1 = Debtor == null ? string.Empty : Debtor.Address1;
            Address2 = Debtor == null ? string.Empty : Debtor.Address2;
            Address3 = Debtor == null ? string.Empty : Debtor.Address3;
            Address4 = Debtor == null ? string.Empty : Debtor.Address4;
            Attention = Debtor == null ? string.Empty : Debtor.ContactPerson;
            Phone = Debtor == null ? string.Empty : Debtor.PhoneNo1;
            Fax = Debtor == null ? string.Empty : Debtor.FaxNo1;
            // This chained assignment sets eleven delivery fields to null before DOAddressLogic
            // fills them from the new customer. DOBranchCode, DOBranchName, DOEmail and DOArea are
            // not touched by it.
            DOFax = DOPhone2 = DOPhone = DOAddress4 = DOAddress3 = DOAddress2 = DOAddress1 = DOContact = DORemark = DORegistationNo = DOGSTRegNo = null;
            if (Debtor != null)
                DOAddressLogic.AfterChange_Debtor(this);
            // The agent and term are replaced only when the customer has one. Clearing the
            // customer leaves the current agent and term in place.
            if (Debtor != null)
            {
                if (Debtor.SalesPerson != null)
                    SalesPerson = Debtor.SalesPerson;
                if (Debtor.Term != null)
                    Term = Debtor.Term;
            }
        }
        else if (propertyName == nameof(NetTotalAmount) || propertyName == nameof(NetTotalAmountLocal) || propertyName == nameof(IsRounding) || propertyName == nameof(WTaxTotalAmount) || propertyName == nameof(WTaxTotalAmountLocal))
        {
            RaisePropertyChangedEvent(nameof(DueAmount));
            RaisePropertyChangedEvent(nameof(DueAmountLocal));
            RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmount));
            RaisePropertyChangedEvent(nameof(TaxExclusiveTotalAmountLocal));
        }
        else if (propertyName == DocDatePropertyName && newValue != null)
        {
            TaxDate = (DateTime)newValue;
        }
        else if (propertyName == nameof(ReverseRate))
        {
            if (ReverseRate != 0)
                CurrencyRate = 1 / ReverseRate;
        }
    }
    [NonPersistent, Browsable(false)]
    public bool IsNew => Session.IsNewObject(this);

    // Primary key for the document. DocumentInfo, the attachment links and the stock postings all
    // find their rows through this value.
    Guid fId;
    [DevExpress.Xpo.Key(true), VisibleInDetailView(false), VisibleInListView(false)]
    public Guid Id
    {
        get => fId;
        set => SetPropertyValue(nameof(Id), ref fId, value);
    }

    

    // Stored as a date-only column and left out when the document is cloned. It is checked by
    // RuleTaxableDate.
    DateTime _TaxDate;
    [DbType("date"), RuleTaxableDate, VisibleInListView(false), VisibleInDetailView(false), ExcelTemplateMember, NonCloneable]
    public DateTime TaxDate
    {
        get => _TaxDate;
        set => SetPropertyValue(nameof(TaxDate), ref _TaxDate, value);
    }


    // ImmediatePostData sends each pick straight back to the object, so the customer copy in
    // OnChanged happens while the user is still editing. The lookup lists only ACTIVE or SUSPENDED
    // customers that are not group companies.
    Debtors fDebtor;
    [Persistent("DebtorId"), LookupEditorMode(LookupEditorMode.Search), DevExpress.Persistent.Base.ImmediatePostData]
    [VisibleInListView(true), DisplayName("Customer"), DataSourceCriteria("([StatusValue] = 'ACTIVE' Or [StatusValue] = 'SUSPENDED') And (IsNull(IsGroupCompany) Or IsGroupCompany = false)")]
    [ExcelTemplateMember, CopyAlias(nameof(Debtor))]
    public Debtors Debtor
    {
        get => fDebtor;
        set => SetPropertyValue(nameof(Debtor), ref fDebtor, value);
    }

    // A stored copy of the customer's company name. It can be edited on its own and is refreshed
    // only when Debtor changes.
    string fDebtorName;
    [Size(250), VisibleInListView(true), VisibleInLookupListView(true), DisplayName("Customer Name")]
    public string DebtorName
    {
        get => fDebtorName;
        set => SetPropertyValue(nameof(DebtorName), ref fDebtorName, value);
    }

    Currencies _Currency;
    [Persistent("CurrencyId")]
    public Currencies Currency
    {
        get => _Currency;
        set => SetPropertyValue(nameof(Currency), ref _Currency, value);
    }

    // Multiplies foreign amounts into local ones; see RoundingAdjustmentLocal. It cannot be edited
    // when there is no currency, the currency is local, or the currency uses reverse rates. In the
    // last case it is derived from ReverseRate in OnChanged.
    decimal fCurrencyRate;
    [ExcelTemplateMember(NumberFormat = "N8")]
    [DisplayName("Rate")]
    [ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8")]
    [Appearance("DisableCurrencyRate", Enabled = false, Criteria = "Currency Is Null Or Currency.IsForeign = False Or Currency.ReverseRate = True")]
    [SysaVelModule1Member(ModuleValue.Latest_Exchange_Rate)]
    [EditorAlias("SysaVelGetLatestExchangeRateEditor")]
    public decimal CurrencyRate
    {
        get => fCurrencyRate;
        set => SetPropertyValue(nameof(CurrencyRate), ref fCurrencyRate, value);
    }

    // Entered as local units per foreign unit and turned into CurrencyRate in OnChanged.
    decimal fReverseRate;
    [ExcelTemplateMember(NumberFormat = "N8")]
    [ModelDefault("DisplayFormat", "N8"), ModelDefault("EditMask", "N8")]
    [VisibleInListView(false), Appearance("ReverseRate", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show, Criteria = "Currency Is Null Or Currency.IsForeign = False Or (Currency.IsForeign = True And Currency.ReverseRate = False)")]
    [DevExpress.Persistent.Base.ImmediatePostData]
    [SysaVelModule1Member(ModuleValue.Latest_Exchange_Rate)]
    public decimal ReverseRate
    {
        get => fReverseRate;
        // Zero or negative values are dropped without notice: the field keeps its old value and no
        // change event fires.
        set
        {
            if (value <= 0)
                return;
            SetPropertyValue(nameof(ReverseRate), ref fReverseRate, value);
        }
    }

    // Defaulted on construction and replaced by the customer's own agent, when the customer has
    // one, whenever the customer changes.
    SalesPersons fSalesPerson;
    [VisibleInListView(true), DisplayName("Agent"), Persistent("SalesPersonId"), DevExpress.Persistent.Base.DataSourceCriteria("IsActive = True")]
    [RuleCompulsorySelectAgent,ExcelTemplateMember, DevExpress.Persistent.Base.ImmediatePostData]
    public SalesPersons SalesPerson
    {
        get => fSalesPerson;
        set => SetPropertyValue(nameof(SalesPerson), ref fSalesPerson, value);
    }

    // Required by validation. It is defaulted on construction and replaced by the customer's term,
    // when present, on a customer change.
    Terms fTerm;
    [Persistent("TermId"), VisibleInListView(true), RuleRequiredField, ExcelTemplateMember]
    public Terms Term
    {
        get => fTerm;
        set => SetPropertyValue(nameof(Term), ref fTerm, value);
    }

    string fAttention;
    [VisibleInListView(true)]
    public string Attention
    {
        get => fAttention;
        set => SetPropertyValue(nameof(Attention), ref fAttention, value);
    }

    // Given a default description in AfterConstruction; Title2 below gets the same treatment.
    string fTitle;
    [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
    public string Title
    {
        get => fTitle;
        set => SetPropertyValue(nameof(Title), ref fTitle, value);
    }

    string fTitle2;
    [EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
    public string Title2
    {
        get => fTitle2;
        set => SetPropertyValue(nameof(Title2), ref fTitle2, value);
    }

    string fPhone;
    [Size(100)]
    public string Phone
    {
        get => fPhone;
        set => SetPropertyValue(nameof(Phone), ref fPhone, value);
    }

    string fFax;
    [Size(100)]
    public string Fax
    {
        get => fFax;
        set => SetPropertyValue(nameof(Fax), ref fFax, value);
    }

    // Address1 to Address4 are copied from the customer on a customer change and may then be
    // edited freely.
    string fAddress1;
    public string Address1
    {
        get => fAddress1;
        set => SetPropertyValue(nameof(Address1), ref fAddress1, value);
    }

    string fAddress2;
    public string Address2
    {
        get => fAddress2;
        set => SetPropertyValue(nameof(Address2), ref fAddress2, value);
    }

    string fAddress3;
    public string Address3
    {
        get => fAddress3;
        set => SetPropertyValue(nameof(Address3), ref fAddress3, value);
    }

    string fAddress4;
    public string Address4
    {
        get => fAddress4;
        set => SetPropertyValue(nameof(Address4), ref fAddress4, value);
    }

    string fReferenceNo;
    [Size(50), ExcelTemplateMember]
    public string ReferenceNo
    {
        get => fReferenceNo;
        set => SetPropertyValue(nameof(ReferenceNo), ref fReferenceNo, value);
    }

    string fRef1;
    [Size(50), DisplayName("Reference 1"), ExcelTemplateMember]
    public string Ref1
    {
        get => fRef1;
        set => SetPropertyValue(nameof(Ref1), ref fRef1, value);
    }

    string fRef2;
    [Size(50), DisplayName("Reference 2"), ExcelTemplateMember]
    public string Ref2
    {
        get => fRef2;
        set => SetPropertyValue(nameof(Ref2), ref fRef2, value);
    }

    string fRef3;
    [Size(50), DisplayName("Reference 3"), ExcelTemplateMember]
    public string Ref3
    {
        get => fRef3;
        set => SetPropertyValue(nameof(Ref3), ref fRef3, value);
    }

    string fRef4;
    [Size(50), DisplayName("Reference 4"), ExcelTemplateMember]
    public string Ref4
    {
        get => fRef4;
        set => SetPropertyValue(nameof(Ref4), ref fRef4, value);
    }

    string fRef5;
    [Size(50), DisplayName("Reference 5"), ExcelTemplateMember]
    public string Ref5
    {
        get => fRef5;
        set => SetPropertyValue(nameof(Ref5), ref fRef5, value);
    }

    string fSIRef1;
    [Size(50), DisplayName("SI Ref 1")]
    public string SIRef1
    {
        get => fSIRef1;
        set => SetPropertyValue(nameof(SIRef1), ref fSIRef1, value);
    }

    string fSIRef2;
    [Size(50), DisplayName("SI Ref 2")]
    public string SIRef2
    {
        get => fSIRef2;
        set => SetPropertyValue(nameof(SIRef2), ref fSIRef2, value);
    }

    string fRemark1;
    [ExcelTemplateMember]
    public string Remark1
    {
        get => fRemark1;
        set => SetPropertyValue(nameof(Remark1), ref fRemark1, value);
    }

    string fRemark2;
    [ExcelTemplateMember]
    public string Remark2
    {
        get => fRemark2;
        set => SetPropertyValue(nameof(Remark2), ref fRemark2, value);
    }

    string fRemark3;
    [ExcelTemplateMember]
    public string Remark3
    {
        get => fRemark3;
        set => SetPropertyValue(nameof(Remark3), ref fRemark3, value);
    }

    string fRemark4;
    [ExcelTemplateMember]
    public string Remark4
    {
        get => fRemark4;
        set => SetPropertyValue(nameof(Remark4), ref fRemark4, value);
    }

    string fRemark5;
    [ExcelTemplateMember]
    public string Remark5
    {
        get => fRemark5;
        set => SetPropertyValue(nameof(Remark5), ref fRemark5, value);
    }

    string fDeliveryTerm;
    [Size(50)]
    public string DeliveryTerm
    {
        get => fDeliveryTerm;
        set => SetPropertyValue(nameof(DeliveryTerm), ref fDeliveryTerm, value);
    }

    string _Notes;
    [Size(SizeAttribute.Unlimited), VisibleInListView(false), EditorAlias("MemoPropertyEditor")]
    public string Notes
    {
        get => _Notes;
        set => SetPropertyValue(nameof(Notes), ref _Notes, value);
    }

    // Restricted to active projects and checked by RuleCompulsorySelectProject. It is also filled
    // from the per-user default named in the class attributes.
    Project fProject;
    [Persistent("Projectid"), VisibleInListView(false), DevExpress.Persistent.Base.ImmediatePostData, ExcelTemplateMember,
    RuleCompulsorySelectProject, DevExpress.Persistent.Base.DataSourceCriteria("IsActive = True")]
    public Project Project
    {
        get => fProject;
        set => SetPropertyValue(nameof(Project), ref fProject, value);
    }

    Department fDepartment;
    [Persistent("DepartmentId"), VisibleInListView(false), Browsable(false)]
    public Department Department
    {
        get => fDepartment;
        set => SetPropertyValue(nameof(Department), ref fDepartment, value);
    }

    // Stored in the StockLocationId column. The per-user default for it is read under the key
    // "Location".
    StockLocations fStockLocation;
    [Persistent("StockLocationId"), VisibleInListView(false), DisplayName("Location"), ExcelTemplateMember,
    RuleCompulsorySelectLocation, DevExpress.Persistent.Base.DataSourceCriteria("IsActive = True")]
    public StockLocations StockLocation
    {
        get => fStockLocation;
        set => SetPropertyValue(nameof(StockLocation), ref fStockLocation, value);
    }

    // The branch code and name are kept when the customer changes, unlike the delivery address
    // fields.
    string fDOBranchCode;
    [Size(20), DisplayName("DO Branch Code"), VisibleInListView(false)]
    public string DOBranchCode
    {
        get => fDOBranchCode;
        set => SetPropertyValue(nameof(DOBranchCode), ref fDOBranchCode, value);
    }

    string fDOBranchName;
    [DisplayName("DO Branch Name"), VisibleInListView(false)]
    public string DOBranchName
    {
        get => fDOBranchName;
        set => SetPropertyValue(nameof(DOBranchName), ref fDOBranchName, value);
    }

    // Hidden in both views. It is reset to null whenever the customer changes.
    string fDORegistationNo;
    [Size(30), ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false)]
    public string DORegistationNo
    {
        get => fDORegistationNo;
        set => SetPropertyValue(nameof(DORegistationNo), ref fDORegistationNo, value);
    }

    string fDOGSTRegNo;
    [Size(30), VisibleInListView(false), VisibleInDetailView(false)]
    public string DOGSTRegNo
    {
        get => fDOGSTRegNo;
        set => SetPropertyValue(nameof(DOGSTRegNo), ref fDOGSTRegNo, value);
    }

    string fDOContact;
    [Size(50), DisplayName("DO Contact"), VisibleInListView(false)]
    public string DOContact
    {
        get => fDOContact;
        set => SetPropertyValue(nameof(DOContact), ref fDOContact, value);
    }

    string fDOPhone;
    [Size(100), DisplayName("DO Phone"), VisibleInListView(false)]
    public string DOPhone
    {
        get => fDOPhone;
        set => SetPropertyValue(nameof(DOPhone), ref fDOPhone, value);
    }
    
    string fDOPhone2;
    [Size(100), DisplayName("DO Phone2"), VisibleInListView(false), VisibleInDetailView(false)]
    public string DOPhone2
    {
        get => fDOPhone2;
        set => SetPropertyValue(nameof(DOPhone2), ref fDOPhone2, value);
    }

    string fDOFax;
    [Size(100), DisplayName("DO Fax"), VisibleInListView(false)]
    public string DOFax
    {
        get => fDOFax;
        set => SetPropertyValue(nameof(DOFax), ref fDOFax, value);
    }

    string fDOEmail;
    [Size(50), VisibleInListView(false), VisibleInDetailView(false)]
    public string DOEmail
    {
        get => fDOEmail;
        set => SetPropertyValue(nameof(DOEmail), ref fDOEmail, value);
    }

    string fDORemark;
    [Size(100), VisibleInListView(false), VisibleInDetailView(false)]
    public string DORemark
    {
        get => fDORemark;
        set => SetPropertyValue(nameof(DORemark), ref fDORemark, value);
    }

    // Stored in the DeliveryArea column. The lookup offers only active areas whose AreaType is not
    // 2.
    Areas fDOArea;
    [Persistent("DeliveryArea"), ExcelTemplateMember, VisibleInListView(false), VisibleInDetailView(false)]
    [DataSourceCriteria("AreaType <> 2 and IsActive = 1")]
    public Areas DOArea
    {
        get => fDOArea;
        set => SetPropertyValue(nameof(DOArea), ref fDOArea, value);
    }

    string fDOAddress1;
    [DisplayName("DO Address1"), VisibleInListView(false)]
    public string DOAddress1
    {
        get => fDOAddress1;
        set => SetPropertyValue(nameof(DOAddress1), ref fDOAddress1, value);
    }

    string fDOAddress2;
    [DisplayName("DO Address2"), VisibleInListView(false)]
    public string DOAddress2
    {
        get => fDOAddress2;
        set => SetPropertyValue(nameof(DOAddress2), ref fDOAddress2, value);
    }

    string fDOAddress3;
    [DisplayName("DO Address3"), VisibleInListView(false)]
    public string DOAddress3
    {
        get => fDOAddress3;
        set => SetPropertyValue(nameof(DOAddress3), ref fDOAddress3, value);
    }

    string fDOAddress4;
    [DisplayName("DO Address4"), VisibleInListView(false)]
    public string DOAddress4
    {
        get => fDOAddress4;
        set => SetPropertyValue(nameof(DOAddress4), ref fDOAddress4, value);
    }

    CostCentre fCostCentre;
    [RuleCompulsorySelectCostCentre, Persistent("CostCentreId"), VisibleInListView(false), ExcelTemplateMember, DevExpress.Persistent.Base.DataSourceCriteria("IsActive = True")]
    public CostCentre CostCentre
    {
        get => fCostCentre;
        set => SetPropertyValue(nameof(CostCentre), ref fCostCentre, value);
    }

    // Filled by the named calculator and read-only in the UI. The public setter lets the
    // calculator write the result; each Local twin holds the same figure in local currency.
    decimal fTotalAmount;
    [VisibleInListView(false), ModelDefault("AllowEdit", "false"), DevExpress.ExpressApp.DC.XafDisplayName("Total Amt"),
        CalculatedValue(typeof(InventoryTotalAmountCalculator))]
    public decimal TotalAmount
    {
        get => fTotalAmount;
        set => SetPropertyValue(nameof(TotalAmount), ref fTotalAmount, value);
    }

    decimal fTotalAmountLocal;
    [VisibleInListView(false), ModelDefault("AllowEdit", "false"),
        CalculatedValue(typeof(InventoryTotalAmountLocalCalculator))]
    public decimal TotalAmountLocal
    {
        get => fTotalAmountLocal;
        set => SetPropertyValue(nameof(TotalAmountLocal), ref fTotalAmountLocal, value);
    }

    // Read-only in the UI but, unlike the totals around it, it carries no CalculatedValue
    // attribute.
    decimal fDiscountAmount;
    [VisibleInListView(false), ModelDefault("AllowEdit", "false"), DevExpress.ExpressApp.DC.XafDisplayName("Disc Amt"),
        ToolTip("Total discount amount")]
    public decimal DiscountAmount
    {
        get => fDiscountAmount;
        set => SetPropertyValue(nameof(DiscountAmount), ref fDiscountAmount, value);
    }

    decimal fDiscountAmountLocal;
    [VisibleInListView(false), ModelDefault("AllowEdit", "false"), DevExpress.ExpressApp.DC.XafDisplayName("Disc AmtL"),
        ToolTip("Total discount amount local")]
    public decimal DiscountAmountLocal
    {
        get => fDiscountAmountLocal;
        set => SetPropertyValue(nameof(DiscountAmountLocal), ref fDiscountAmountLocal, value);
    }

    // The backing field names differ from the property name. OnChanged raises this property's
    // notification when the net total, rounding or withholding totals change.
    decimal _TaxableTotalAmount;
    [ModelDefault("AllowEdit", "false"), DevExpress.ExpressApp.DC.XafDisplayName("Taxable Amt"),
    SysaVelMultipleModuleMember(ModuleValue.MultipleTax, ModuleValue2.MultipleTax),
    CalculatedValue(typeof(InventoryTotalTaxExclusiveTotalAmountCalculator))]
    public decimal TaxExclusiveTotalAmount
    {
        get => _TaxableTotalAmount;
        set => SetPropertyValue(nameof(TaxExclusiveTotalAmount), ref _TaxableTotalAmount, value);
    }

    decimal _TaxableTotalAmountLocal;
    [ModelDefault("AllowEdit", "false"), DevExpress.ExpressApp.DC.XafDisplayName("Taxable Amt Local"),
    SysaVelMultipleModuleMember(ModuleValue.MultipleTax, ModuleValue2.MultipleTax),
    CalculatedValue(typeof(InventoryTotalTaxExclusiveTotalAmountLocalCalculator))]
    public decimal TaxExclusiveTotalAmountLocal
    {
        get => _TaxableTotalAmountLocal;
        set => SetPropertyValue(nameof(TaxExclusiveTotalAmountLocal), ref _TaxableTotalAmountLocal, value);
    }

    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventorySubtotalAmountCalculator))]
    public decimal SubtotalAmount
    {
        get => _SubtotalAmount;
        set => SetPropertyValue(nameof(SubtotalAmount), ref _SubtotalAmount, value);
    }

    [VisibleInDetailView(false), CalculatedValue(typeof(InventorySubtotalAmountLocalCalculator))]
    public decimal SubtotalAmountLocal
    {
        get => _SubtotalAmountLocal;
        set => SetPropertyValue(nameof(SubtotalAmountLocal), ref _SubtotalAmountLocal, value);
    }

    decimal fTaxTotalAmount;
    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(true),
    SysaVelMultipleModuleMember(ModuleValue.MultipleTax, ModuleValue2.MultipleTax),
    CalculatedValue(typeof(InventoryTaxTotalAmountCalculator))]
    public decimal TaxTotalAmount
    {
        get => fTaxTotalAmount;
        set => SetPropertyValue(nameof(TaxTotalAmount), ref fTaxTotalAmount, value);
    }

    decimal fTaxTotalAmountLocal;
    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"),
    SysaVelMultipleModuleMember(ModuleValue.MultipleTax, ModuleValue2.MultipleTax),
    CalculatedValue(typeof(InventoryTaxTotalAmountLocalCalculator))]
    public decimal TaxTotalAmountLocal
    {
        get => fTaxTotalAmountLocal;
        set => SetPropertyValue(nameof(TaxTotalAmountLocal), ref fTaxTotalAmountLocal, value);
    }

    // The CGST, SGST and IGST totals keep no field of their own and use XPO's value store through
    // GetPropertyValue and SetPropertyValue. They apply only to the IN country setting.
    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false),
    SysaVelModule1Member(ModuleValue.MultipleTax), Country("IN"),
    CalculatedValue(typeof(InventorySgstTotalAmountCalculator))]
    public decimal SgstTotalAmount
    {
        get => GetPropertyValue<decimal>(nameof(SgstTotalAmount));
        set => SetPropertyValue(nameof(SgstTotalAmount), value);
    }

    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false),
    SysaVelModule1Member(ModuleValue.MultipleTax), Country("IN"),
    CalculatedValue(typeof(InventorySgstTotalAmountLocalCalculator))]
    public decimal SgstTotalAmountLocal
    {
        get => GetPropertyValue<decimal>(nameof(SgstTotalAmountLocal));
        set => SetPropertyValue(nameof(SgstTotalAmountLocal), value);
    }

    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false),
    SysaVelModule1Member(ModuleValue.MultipleTax), Country("IN"),
    CalculatedValue(typeof(InventoryCgstTotalAmountCalculator))]
    public decimal CgstTotalAmount
    {
        get => GetPropertyValue<decimal>(nameof(CgstTotalAmount));
        set => SetPropertyValue(nameof(CgstTotalAmount), value);
    }

    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false),
    SysaVelModule1Member(ModuleValue.MultipleTax), Country("IN"),
    CalculatedValue(typeof(InventoryCgstTotalAmountLocalCalculator))]
    public decimal CgstTotalAmountLocal
    {
        get => GetPropertyValue<decimal>(nameof(CgstTotalAmountLocal));
        set => SetPropertyValue(nameof(CgstTotalAmountLocal), value);
    }

    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false),
    SysaVelModule1Member(ModuleValue.MultipleTax), Country("IN"),
    CalculatedValue(typeof(InventoryIgstTotalAmountCalculator))]
    public decimal IgstTotalAmount
    {
        get => GetPropertyValue<decimal>(nameof(IgstTotalAmount));
        set => SetPropertyValue(nameof(IgstTotalAmount), value);
    }

    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(false),
    SysaVelModule1Member(ModuleValue.MultipleTax), Country("IN"),
    CalculatedValue(typeof(InventoryIgstTotalAmountLocalCalculator))]
    public decimal IgstTotalAmountLocal
    {
        get => GetPropertyValue<decimal>(nameof(IgstTotalAmountLocal));
        set => SetPropertyValue(nameof(IgstTotalAmountLocal), value);
    }

    // Subtracted in DueAmount after being rounded to two places.
    decimal fWTaxTotalAmount;
    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"), VisibleInListView(true),
    SysaVelModule2Member(ModuleValue2.WTax),
    CalculatedValue(typeof(InventoryWTaxTotalAmountCalculator))]
    public decimal WTaxTotalAmount
    {
        get => fWTaxTotalAmount;
        set => SetPropertyValue(nameof(WTaxTotalAmount), ref fWTaxTotalAmount, value);
    }

    decimal fWTaxTotalAmountLocal;
    [VisibleInDetailView(false), ModelDefault("AllowEdit", "false"),
    SysaVelModule2Member(ModuleValue2.WTax),
    CalculatedValue(typeof(InventoryWTaxTotalAmountLocalCalculator))]
    public decimal WTaxTotalAmountLocal
    {
        get => fWTaxTotalAmountLocal;
        set => SetPropertyValue(nameof(WTaxTotalAmountLocal), ref fWTaxTotalAmountLocal, value);
    }

    // Base for the rounding adjustment and for DueAmount. A change to it triggers their
    // notifications in OnChanged.
    decimal fNetTotalAmount;
    [ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventoryNetTotalAmountCalculator))]
    public decimal NetTotalAmount
    {
        get => fNetTotalAmount;
        set => SetPropertyValue(nameof(NetTotalAmount), ref fNetTotalAmount, value);
    }

    decimal fNetTotalAmountLocal;
    [ModelDefault("AllowEdit", "false"), CalculatedValue(typeof(InventoryNetTotalAmountLocalCalculator))]
    public decimal NetTotalAmountLocal
    {
        get => fNetTotalAmountLocal;
        set => SetPropertyValue(nameof(NetTotalAmountLocal), ref fNetTotalAmountLocal, value);
    }

    decimal fTotalServiceAmount;
    [CalculatedValue(typeof(InventoryTotalServiceAmountCalculator)), ModelDefault("AllowEdit", "false")]
    public decimal TotalServiceAmount
    {
        get => fTotalServiceAmount;
        set => SetPropertyValue(nameof(TotalServiceAmount), ref fTotalServiceAmount, value);
    }

    decimal fTotalServiceAmountLocal;
    [CalculatedValue(typeof(InventoryTotalServiceAmountLocalCalculator)), ModelDefault("AllowEdit", "false")]
    public decimal TotalServiceAmountLocal
    {
        get => fTotalServiceAmountLocal;
        set => SetPropertyValue(nameof(TotalServiceAmountLocal), ref fTotalServiceAmountLocal, value);
    }

    // Drives the red highlight in the class attributes and the text returned by GetObjectStatus.
    // It is not copied when the document is cloned.
    bool fIsCancelled;
    [VisibleInListView(false)]
    [DisplayName("Cancelled"), ExcelTemplateMember, NonCloneable]
    public bool IsCancelled
    {
        get => fIsCancelled;
        set => SetPropertyValue(nameof(IsCancelled), ref fIsCancelled, value);
    }

    [NonPersistent, Browsable(false)]
    public bool AllowPrintControl => true;

    // Returns the localized display text for Cancelled, or an empty string for any other document.
    // Subclasses may override it to report further states.
    public virtual string GetObjectStatus()
    {
        return IsCancelled ? CaptionHelper.GetDisplayText(ObjectStatus.Cancelled) : string.Empty;
    }

    bool ICalculatable.CanRecalculate()
    {
        return true;
    }

    // Returns the lines sorted by Pos ascending with the header last, so the header totals are
    // computed after every line. For example, lines with Pos 3, 1 and 2 come back as 1, 2, 3 and
    // then this object.
    IEnumerable<IXPSimpleObject> ICalculatable.GetObjectsToCalculate()
    {
        List<IXPSimpleObject> objs = new List<IXPSimpleObject>();
        objs.AddRange(DetailsCollection.Cast<IPosition>().OrderBy(dtl => dtl.Pos).Cast<IXPSimpleObject>());
        objs.Add(this);
        return objs;
    }

    #region IMasterObject

    // Created on first access and filtered by DocumentId equal to this Id. It is reloaded in
    // OnSaved and deleted in OnDeleting.
    private XPCollection<DocumentInfo> _DocumentInfo;

    [DevExpress.ExpressApp.CollectionOperationSet(AllowAdd = false, AllowRemove = false)]
    [Aggregated, VisibleInListView(false), VisibleInDetailView(false), NonCloneable]
    public XPCollection<DocumentInfo> DocumentInfo
    {
        get
        {
            if (_DocumentInfo == null)
                _DocumentInfo = new XPCollection<DocumentInfo>(Session, CriteriaOperator.Parse("DocumentId = ?", Id));
            return _DocumentInfo;
        }
    }
    // These audit properties read only the first DocumentInfo row. With no rows the user
    // properties return null, and PrintCount returns 0.
    public string FirstCreatedUser
    {
        get => DocumentInfo.Select(o => o.FirstCreatedUser).FirstOrDefault()?.UserName;
    }
    public DateTime? FirstCreatedDate
    {
        // The cast to DateTime? makes an empty collection give null instead of DateTime.MinValue.
        get => DocumentInfo.Select(o => (DateTime?)o.FirstCreatedDate).FirstOrDefault();
    }
    public string LastModifiedUser
    {
        get => DocumentInfo.Select(o => o.LastModifiedUser).FirstOrDefault()?.UserName;
    }
    public DateTime? LastModifiedDate
    {
        get => DocumentInfo.Select(o => (DateTime?)o.LastModifiedDate).FirstOrDefault();
    }
    public int PrintCount
    {
        get => DocumentInfo.Select(o => o.PrintCount).FirstOrDefault();
    }

    private XPCollection<AttachmentLink> _Files;

    // Created lazily from this document on first access and owned by it through Aggregated.
    [Aggregated]
    public XPCollection<AttachmentLink> Files
    {
        get
        {
            if (_Files == null)
            {
                _Files = new AttachmentCollection(this);
            }
            return _Files;
        }
    }

    // Its advance commission and amortized months are disabled by the class appearance rule
    // described above.
    FixedCommissionInfo fFixedCommissionInfo;
    [Persistent("FixedCommissionInfoId"), VisibleInListView(false), ExcelTemplateMember, SysaVelModule3Member(ModuleValue3.FixedCommission)]
    public FixedCommissionInfo FixedCommissionInfo
    {
        get => fFixedCommissionInfo;
        set => SetPropertyValue(nameof(FixedCommissionInfo), ref fFixedCommissionInfo, value);
    }

    #endregion

    [VisibleInListView(false), DevExpress.Persistent.Base.ImmediatePostData, ExcelTemplateMember, DisplayName("Tax Inclusive")]
    [SysaVelMultipleModuleMember(ModuleValue.MultipleTax, ModuleValue2.MultipleTax)]
    public bool IsTaxInclusive
    {
        get => _IsTaxInclusive;
        set => SetPropertyValue(nameof(IsTaxInclusive), ref _IsTaxInclusive, value);
    }

    #region ISupportWTax

    // Sales documents always report creditable withholding tax. Their lines supply the details
    // through an IWTax cast.
    PelriNo.BO.WTax.WTaxType ISupportWTax.WTaxType => PelriNo.BO.WTax.WTaxType.Creditable;
    IEnumerable<IWTax> ISupportWTax.WTaxDetails => DetailsCollection.Cast<IWTax>();
    #endregion
    #region Localization
    // The customer's GL account, or null when no customer is set.
    GLAccount ICashRounding.FromAccount
    {
        get => Debtor == null ? null : Debtor.GLAccount;
    }

    #endregion
    #region CashRounding
    #region Malaysia
    // Defaulted in AfterConstruction from the rounding adjustment interface account. Shown only
    // for the MY, BN, SG and KH country settings.
    [Country("MY;BN;SG;KH")]
    #endregion
    public GLAccount RoundingAdjustmentAccount
    {
        get => _RoundingAdjustmentAccount;
        set => SetPropertyValue(nameof(RoundingAdjustmentAccount), ref _RoundingAdjustmentAccount, value);
    }

    // The calculator is given the expression IIf(IsRounding, NetTotalAmount, 0), so its input is 0
    // whenever rounding is off.
    [ModelDefault("AllowEdit", "false"), DevExpress.ExpressApp.DC.XafDisplayName("Rounding Adj"), CalculatedValue(typeof(RoundingAdjustmentCalculator), "IIf(IsRounding, NetTotalAmount, 0)")]
    #region Malaysia
    [Country("MY;BN;SG;KH")]
    #endregion
    public decimal RoundingAdjustment
    {
        get => _RoundingAdjustment;
        set => SetPropertyValue(nameof(RoundingAdjustment), ref _RoundingAdjustment, value);
    }

    // The local figure is RoundingAdjustment times CurrencyRate. For example, an adjustment of
    // 0.02 at a rate of 4.2 gives 0.084.
    [ModelDefault("AllowEdit", "false"), VisibleInDetailView(false), VisibleInListView(false), CalculatedValue(typeof(CurrencyCalculator), "RoundingAdjustment * CurrencyRate")]
    #region Malaysia
    [Country("MY;BN;SG;KH")]
    #endregion
    public decimal RoundingAdjustmentLocal
    {
        get => _RoundingAdjustmentLocal;
        set => SetPropertyValue(nameof(RoundingAdjustmentLocal), ref _RoundingAdjustmentLocal, value);
    }

    // The getter rounds the withholding tax to two places, away from zero, before subtracting it.
    // For example, a net total of 100.00, an adjustment of -0.02 and withholding tax of 2.125 give
    // 100.00 - 0.02 - 2.13 = 97.85.
    [PersistentAlias("NetTotalAmount+RoundingAdjustment-WTaxTotalAmount")]
    public decimal DueAmount => NetTotalAmount + RoundingAdjustment - Math.Round(WTaxTotalAmount, 2, MidpointRounding.AwayFromZero);

    [PersistentAlias("NetTotalAmountLocal+RoundingAdjustmentLocal-WTaxTotalAmountLocal"), VisibleInDetailView(false), VisibleInListView(false)]
    public decimal DueAmountLocal => NetTotalAmountLocal + RoundingAdjustmentLocal - Math.Round(WTaxTotalAmountLocal, 2, MidpointRounding.AwayFromZero);

    // Rounding works on the net total before withholding tax is taken off.
    decimal ICashRounding.BaseTotalAmount => NetTotalAmount;

    // Toggling it posts back immediately. OnChanged then refreshes DueAmount and the tax-exclusive
    // totals.
    [DevExpress.Persistent.Base.ImmediatePostData, ExcelTemplateMember, DevExpress.ExpressApp.DC.XafDisplayName("Rounding")]
    #region Malaysia
    [Country("MY;BN;SG;KH")]
    #endregion
    public bool IsRounding
    {
        get => _IsRounding;
        set => SetPropertyValue(nameof(IsRounding), ref _IsRounding, value);
    }
    #endregion
    
    #region INegativeStockControl

    // Each stock control interface keys on the same document Id. Each uses only the lines that
    // implement its item interface.
    Guid INegativeStockControl.DocumentId => Id;
    IEnumerable<INegativeStockControlItem> INegativeStockControl.StockControlItems =>
        GetInventoryDetailItems().OfType<INegativeStockControlItem>();
    #endregion
    #region IStockReorderLevelControl
    Guid IStockReorderLevelControl.DocumentId => Id;
    IEnumerable<IStockReorderLevelControlItem> IStockReorderLevelControl.StockReorderControlItems =>
        GetInventoryDetailItems().OfType<IStockReorderLevelControlItem>();
    #endregion
    #region NegativeBatchCount
    IEnumerable<INegativeBatchNoItem> INegativeBatchNoControl.StockBatchNoItems =>
      GetInventoryDetailItems().OfType<INegativeBatchNoItem>();
    #endregion

    // Exposes the subclass's protected line collection through IMasterObject.
    IList IMasterObject.DetailsCollection => DetailsCollection;

    // A plain, unpersisted property shown as a red bold label. Nothing in this class sets it.
    [NonPersistent, DevExpress.Persistent.Base.EditorAlias("SysaVelLabelPropertyEditor"), VisibleInDetailView(false), VisibleInListView(false), Appearance("WebNotifyMsg",
    FontColor = "Red", FontStyle = FontStyle.Bold)]
    public string Message { get; set; }

    #region MalaysiaInvoice
    // A KH-only flag. Its lines reach ISupportNonTaxInvoice through an OfType filter.
    private bool fIsNonTaxInvoice;
    [VisibleInListView(false), ExcelTemplateMember, DevExpress.Persistent.Base.ImmediatePostData, DevExpress.ExpressApp.DC.XafDisplayName("Non Tax Invoice")]
    [Country("KH")]
    public bool IsNonTaxInvoice
    {
        get => fIsNonTaxInvoice;
        set => SetPropertyValue(nameof(IsNonTaxInvoice), ref fIsNonTaxInvoice, value);
    }

    IEnumerable<ITaxableAccountDetailItem> ISupportNonTaxInvoice.TaxableDetailItems =>
        GetInventoryDetailItems().OfType<ITaxableAccountDetailItem>();
    #endregion
    
    // Calls the subclass's GetInventoryDetailItems on every read, so repeated reads build the
    // array again each time.
    public IInventoryDetailItem[] DetailItems => GetInventoryDetailItems();

    IEnumerable<IAccountDetailItem> ISupportOneCentsDiff.DetailsCollection => DetailsCollection.Cast<IAccountDetailItem>();

    #region Recurring

    // Held only in memory and never saved with the document.
    [NonPersistent]
    public Guid RecurID { get; set; }

    // Forced back to false by the HasSelfBearWTax getter whenever no line qualifies.
    bool fIsSelfBearWTax;
    [VisibleInListView(false), SysaVelModule2Member(ModuleValue2.WTax), ImmediatePostData, DevExpress.ExpressApp.DC.XafDisplayName("Self Borne W/Tax")]
    #region Malaysia
    [Country("MY")]
    #endregion
    [Appearance("SelfBearWTax_Hide", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Show, Criteria = "HasSelfBearWTax = False")]
    public bool IsSelfBearWTax
    {
        get => fIsSelfBearWTax;
        set => SetPropertyValue(nameof(IsSelfBearWTax), ref fIsSelfBearWTax, value);
    }
      

    #region Malaysia
    // Reading this property can change data. It is true only if some line's withholding tax code
    // is exactly "ROYALTY-10%". Otherwise it also sets IsSelfBearWTax to false. Each line is cast
    // to IWTax, which throws for a line that does not implement it. With no lines the result is
    // false, and IsSelfBearWTax is cleared.
    [Country("MY")]
    #endregion
    public bool HasSelfBearWTax
    {
        get
        {
            var result = false;
            if (DetailItems.Any())
                result = DetailItems.Where(a => ((IWTax)a).WTaxCode != null && ((IWTax)a).WTaxCode.Code == "ROYALTY-10%").Any();
            if (!result) 
                IsSelfBearWTax = false;
            return result;
        }
    }
    #endregion
}
