/*
 * Holds the inputs and working collections for a cash flow forecast inquiry: date, frequency,
 * column count, project and cost centre choices, AR and AP due-date ranges, and aggregated
 * adjustment and expense rows. The project and cost centre drop-downs are built once per object
 * from raw SQL and then cached. The static helpers build the six summary rows of the inquiry,
 * keyed 0 to 5. UpdateInquiryMasterDataValue then rolls those rows across twelve amount columns,
 * carrying each column's closing balance into the next column's opening balance.
 * ChartOfAccountDataHelper separately loads GL accounts and tax code links into flat arrays.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Enums;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using Xpand.Persistent.Base.UserModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.GL
{
    [SysaVelModuleV3(new[] { ModuleValue3.CashFlowForecastAdvisor })]
    [NavigationItem("GL")]
    [DisplayName("Cash Flow Forecast Advisor")]
    [ImageName("Exponential")]
    [CreatableItem(false)]
    [Appearance("CashFlowForecastAdvisor_HiddenActions",
        AppearanceItemType = "Action",
        Visibility = ViewItemVisibility.Hide,
        TargetItems = "New;Delete;SaveAndNew;PreviousObject;NextObject;ShowListView;Resave;IO")]
    [Appearance("CashFlowForecastAdvisor_Frequency",
        Enabled = false,
        TargetItems = "ColumnNumber",
        Criteria = "Frequency = 'OneTime'")]
    public class CashFlowForecastAdvisor : XPBaseObject
    {
        public CashFlowForecastAdvisor(Session session) : base(session) { }


        int fId;
        [Browsable(false)]
        [Key(AutoGenerate = false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        DateTime fDate = AppData.WorkingDate;
        [InPlaceReportFilterMember("Date")]
        [NonPersistent]
        public DateTime Date
        {
            get { return fDate; }
            set { SetPropertyValue<DateTime>(nameof(Date), ref fDate, value); }
        }

        ForecastFrequency fFrequency = ForecastFrequency.Weekly;
        [NonPersistent]
        [ImmediatePostData]
        [InPlaceReportFilterMember("Frequency")]
        public ForecastFrequency Frequency
        {
            get { return fFrequency; }
            set { SetPropertyValue<ForecastFrequency>(nameof(Frequency), ref fFrequency, value); }
        }

        // Defaults to five columns. When Frequency becomes OneTime, OnChanged forces this to 1,
        // and the class appearance rule disables the editor in that state.
        int fColumnNumber = 5;
        [XafDisplayName("No. Of Columns")]
        [InPlaceReportFilterMember("ColumnNumber")]
        [NonPersistent]
        public int ColumnNumber
        {
            get { return fColumnNumber; }
            set { SetPropertyValue<int>(nameof(ColumnNumber), ref fColumnNumber, value); }
        }

        // -2 matches the 'ALL PROJECTS' row that AllProjects adds, and -1 matches 'NO PROJECT', so
        // the default selects no single project.
        int _Project = -2;
        [VisibleInListView(false)]
        [NonPersistent]
        [InPlaceReportFilterMember("Project")]
        [SysaVelModule1Member(ModuleValue.Projects)]
        [DataSourceProperty(nameof(AllProjects))]
        [EditorAlias("DropDownPropertyEditor")]
        public int Project
        {
            get { return _Project; }
            set { SetPropertyValue(nameof(Project), ref _Project, value); }
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // The list is built on first read and cached in _AllProjects for the life of this
                // object. Projects added or deactivated afterwards are not seen until a new
                // advisor instance is used.
                if (_AllProjects == null)
                {
                    List<DropDownValueItem> data = new List<DropDownValueItem>();
                    // The union places the two sentinel rows (-1 and -2) next to active leaf
                    // projects, meaning projects that no other project names as its parentid. Only
                    // Id and ProjectCode reach the drop-down; Description is not used.
                    var lst = Session.GetObjectsFromQuery<ProjectFilterItem>(
                        "Select -1 as Id, 'NO PROJECT' as ProjectCode, 'NO PROJECTS' as Description union " +
                        "Select -2 as Id, 'ALL PROJECTS' as ProjectCode, 'ALL PROJECTS' as Description union " +
                        "Select Id, ProjectCode, Description from Projects Where IsActive = 1 and id not in (select parentid from projects where parentid is not null)");
                    foreach (var i in lst)
                    {
                        data.Add(new DropDownValueItem(i.Id, i.ProjectCode));
                    }
                    _AllProjects = data;
                }
                return _AllProjects;
            }
        }

        // Uses the same sentinel scheme as Project: -2 is the 'ALL COST CENTRE' row and -1 is 'NO
        // COST CENTRE'.
        int _CostCentre = -2;
        [VisibleInListView(false)]
        [NonPersistent]
        [InPlaceReportFilterMember("CostCentre")]
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        [DataSourceProperty(nameof(AllCostCentres))]
        [EditorAlias("DropDownPropertyEditor")]
        public int CostCentre
        {
            get { return _CostCentre; }
            set { SetPropertyValue(nameof(CostCentre), ref _CostCentre, value); }
        }

        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllCostCentres
        {
            get
            {
                if (_AllCostCentres == null)
                {
                    List<DropDownValueItem> data = new List<DropDownValueItem>();
                    // Offers only active cost centres that are not a ParentId of another cost
                    // centre, plus the two sentinel rows. The result is cached like AllProjects.
                    var lst = Session.GetObjectsFromQuery<CostCentreFilterItem>(
                        "select -1 as Id, 'NO COST CENTRE' as CostCentreCode, 'NO COST CENTRES' as Description union " +
                        "select -2 as Id, 'ALL COST CENTRE' as CostCentreCode, 'ALL COST CENTRES' as Description union " +
                        "Select Id, CostCentreCode, Description from CostCentre where IsActive = 1 and Id not in (select ParentId from CostCentre where ParentId is not null)");
                    foreach (var i in lst)
                    {
                        data.Add(new DropDownValueItem(i.Id, i.CostCentreCode));
                    }
                    _AllCostCentres = data;
                }
                return _AllCostCentres;
            }
        }

        private IEnumerable<DropDownValueItem> _AllProjects;
        private IEnumerable<DropDownValueItem> _AllCostCentres;

        // Aggregated, so adjustment rows are owned by the advisor and deleted with it. The
        // association name must match the one on ForecastAdjustmentDetail.ForecastAdvisor.
        [Association("ForecastAdjustmentDetailReferencesCashFlowForecastAdvisor"), Aggregated]
        public XPCollection<ForecastAdjustmentDetail> AdjustmentDetails
        {
            get { return GetCollection<ForecastAdjustmentDetail>(nameof(AdjustmentDetails)); }
        }

        [Association("ForecastExpensesDetailReferencesCashFlowForecastAdvisor"), Aggregated]
        public XPCollection<ForecastExpensesDetail> ExpensesDetails
        {
            get { return GetCollection<ForecastExpensesDetail>(nameof(ExpensesDetails)); }
        }

        // By default the AR range starts at the date GlobalData.AccountDate.FirstDayOfCurrentMonth
        // gives for the working date and ends at the working date itself.
        DateTime fARDueDateFrom = GlobalData.AccountDate.FirstDayOfCurrentMonth(AppData.WorkingDate);
        [NonPersistent]
        public DateTime ARDueDateFrom
        {
            get { return fARDueDateFrom; }
            set { SetPropertyValue<DateTime>(nameof(ARDueDateFrom), ref fARDueDateFrom, value); }
        }

        DateTime fARDueDateTo = AppData.WorkingDate;
        [NonPersistent]
        public DateTime ARDueDateTo
        {
            get { return fARDueDateTo; }
            set { SetPropertyValue<DateTime>(nameof(ARDueDateTo), ref fARDueDateTo, value); }
        }
        // Getter-only, so callers fill or clear this list in place; they never replace it.
        List<ForecastARDetail> fARDetails = new List<ForecastARDetail>();
        [CollectionOperationSet(AllowAdd = true, AllowRemove = true)]
        public List<ForecastARDetail> ARDetails
        {
            get { return fARDetails; }
        }

        bool fIsARForecastDueDateChanged = false;
        [NonPersistent]
        [Browsable(false)]
        public bool IsARForecastDueDateChanged
        {
            get { return fIsARForecastDueDateChanged; }
            set { SetPropertyValue<bool>(nameof(IsARForecastDueDateChanged), ref fIsARForecastDueDateChanged, value); }
        }

        // The AP range uses the same defaults as the AR range.
        DateTime fAPDueDateFrom = GlobalData.AccountDate.FirstDayOfCurrentMonth(AppData.WorkingDate);
        [NonPersistent]
        public DateTime APDueDateFrom
        {
            get { return fAPDueDateFrom; }
            set { SetPropertyValue<DateTime>(nameof(APDueDateFrom), ref fAPDueDateFrom, value); }
        }

        DateTime fAPDueDateTo = AppData.WorkingDate;
        [NonPersistent]
        public DateTime APDueDateTo
        {
            get { return fAPDueDateTo; }
            set { SetPropertyValue<DateTime>(nameof(APDueDateTo), ref fAPDueDateTo, value); }
        }
        List<ForecastAPDetail> fAPDetails = new List<ForecastAPDetail>();
        [CollectionOperationSet(AllowAdd = true, AllowRemove = true)]
        public List<ForecastAPDetail> APDetails
        {
            get { return fAPDetails; }
        }

        bool fIsAPForecastDueDateChanged = false;
        [NonPersistent]
        [Browsable(false)]
        public bool IsAPForecastDueDateChanged
        {
            get { return fIsAPForecastDueDateChanged; }
            set { SetPropertyValue<bool>(nameof(IsAPForecastDueDateChanged), ref fIsAPForecastDueDateChanged, value); }
        }

        List<CashFlowForecastAdvisorInquiryMasterData> fInquiryData = new List<CashFlowForecastAdvisorInquiryMasterData>();
        [CollectionOperationSet(AllowAdd = true, AllowRemove = true)]
        public List<CashFlowForecastAdvisorInquiryMasterData> InquiryData
        {
            get { return fInquiryData; }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(Frequency))
            {
                // Only the OneTime case is handled. Switching back to another frequency leaves
                // ColumnNumber at 1 until the user changes it.
                if ((ForecastFrequency)newValue == ForecastFrequency.OneTime)
                    ColumnNumber = 1;
            }
            base.OnChanged(propertyName, oldValue, newValue);
        }

        #region Static Methods
        // Matching is case-insensitive. Any type not listed falls through to the closing-balance
        // label, and a null type throws on ToUpper.
        public static string GetForecastTypeName(string type)
        {
            switch (type.ToUpper())
            {
                case "BALANCE":
                    return "CASH BALANCE B/F";
                case "INFLOWS":
                    return "CASH INFLOWS";
                case "EXPENSES":
                    return "EXPENSES";
                case "AVAILABLE":
                    return "CASH AVAILABLE";
                case "OUTFLOWS":
                    return "CASH OUTFLOWS";
                default:
                    return "CASH BALANCE C/F";
            }
        }

        // The Ids are the row keys that UpdateInquiryMasterDataValue looks up: 0 is the opening
        // balance and 5 is the closing balance. Every unrecognised type maps to 5, so two
        // different unknown types both become row 5.
        public static int GetForecastMasterId(string type)
        {
            switch (type.ToUpper())
            {
                case "BALANCE":
                    return 0;
                case "INFLOWS":
                    return 1;
                case "EXPENSES":
                    return 2;
                case "AVAILABLE":
                    return 3;
                case "OUTFLOWS":
                    return 4;
                default:
                    return 5;
            }
        }

        // Builds a blank summary row with all twelve amount columns at zero. Its Id and label come
        // from the same type string, so the row lines up with the Id lookups in
        // UpdateInquiryMasterDataValue.
        public static CashFlowForecastAdvisorInquiryMasterData GetEmptyForecastMaster(Session session, string type)
        {
            var data = new CashFlowForecastAdvisorInquiryMasterData(session)
            {
                Id = GetForecastMasterId(type),
                ForecastType = GetForecastTypeName(type),
                Amount1 = 0,
                Amount2 = 0,
                Amount3 = 0,
                Amount4 = 0,
                Amount5 = 0,
                Amount6 = 0,
                Amount7 = 0,
                Amount8 = 0,
                Amount9 = 0,
                Amount10 = 0,
                Amount11 = 0,
                Amount12 = 0
            };
            
            return data;
        }

        public static void UpdateInquiryMasterDataValue(List<CashFlowForecastAdvisorInquiryMasterData> results)
        {
            // Expects results to hold rows with Ids 0 to 5. If one is missing, FirstOrDefault
            // returns null and the member access below throws NullReferenceException.
            CashFlowForecastAdvisorInquiryMasterData BALANCE = results.Where(o => o.Id == 0).FirstOrDefault();
            // The 'BALANCE B/F' detail may be absent. In that case the carry-forward writes to no
            // detail, and the next column's BALANCE is just the sum of its other details.
            CashFlowForecastAdvisorInquiryDetailData BALANCE_DETAIL = BALANCE.Details.Where(o => o.GLAccountName == "BALANCE B/F").FirstOrDefault();
            CashFlowForecastAdvisorInquiryMasterData INFLOWS = results.Where(o => o.Id == 1).FirstOrDefault();
            CashFlowForecastAdvisorInquiryMasterData EXPENSES = results.Where(o => o.Id == 2).FirstOrDefault();
            CashFlowForecastAdvisorInquiryMasterData AVAILABLE = results.Where(o => o.Id == 3).FirstOrDefault();
            CashFlowForecastAdvisorInquiryMasterData OUTFLOWS = results.Where(o => o.Id == 4).FirstOrDefault();
            CashFlowForecastAdvisorInquiryMasterData BALANCECF = results.Where(o => o.Id == 5).FirstOrDefault();

            // Columns are processed left to right because the opening balance of column i+1
            // depends on the closing balance of column i. Example: B/F 100, inflows 50 and
            // expenses 30 give available 120; outflows of 20 then give C/F 100, which becomes the
            // B/F detail of the next column.
            for (int i = 1; i <= 12; i++)
            {
                // Amounts are read by member name, "Amount1" through "Amount12". The cast assumes
                // each AmountN member holds a decimal.
                decimal amount_b = (decimal)BALANCE.GetMemberValue("Amount" + i.ToString());
                decimal amount_i = (decimal)INFLOWS.GetMemberValue("Amount" + i.ToString());
                decimal amount_e = (decimal)EXPENSES.GetMemberValue("Amount" + i.ToString());
                decimal amount_a = amount_b + amount_i - amount_e;
                AVAILABLE.SetMemberValue("Amount" + i.ToString(), amount_a);
                decimal amount_o = (decimal)OUTFLOWS.GetMemberValue("Amount" + i.ToString());
                decimal amount_bcf = amount_a - amount_o;
                BALANCECF.SetMemberValue("Amount" + i.ToString(), amount_bcf);
                // The closing balance of the twelfth column has no next column to carry into.
                if (i + 1 <= 12)
                {
                    BALANCE_DETAIL?.SetMemberValue("Amount" + (i + 1).ToString(), amount_bcf);
                    // The next column's BALANCE is recomputed from its detail sum instead of being
                    // set to amount_bcf directly. Any other opening-balance detail rows are
                    // therefore added on top of the carried balance.
                    BALANCE.SetMemberValue("Amount" + (i + 1).ToString(), BALANCE.GetDetailSumAmount("Amount" + (i + 1).ToString()));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// FillData must run before either collection is read. Both are null until then, and each call
    /// replaces them rather than appending.
    /// </summary>
    public class ChartOfAccountDataHelper
    {
        public ICollection<AccountData> GLAccounts { get; private set; }
        public ICollection<GLAccountTaxCodeLinkData> GLAccountTaxCodeLinks { get; private set; }

        public void FillData(Session session, bool includeDebtorCreditor = false)
        {
            // With includeDebtorCreditor false, keeps accounts that have an AccountType and whose
            // SpecialAccount is null or has an Id other than 14 or 15. With true, keeps every
            // account, including those without an AccountType. ToArray runs the query once, so
            // later reads do not go back to the session.
            GLAccounts = session.Query<GLAccount>()
                .Where(o => (!includeDebtorCreditor && o.AccountType != null && (o.SpecialAccount == null || (o.SpecialAccount.Id != 14 && o.SpecialAccount.Id != 15))) || includeDebtorCreditor)
                .Select(o => new AccountData()
                {
                    Id = o.Id,
                    AccountCode = o.GLAccountCode,
                    Description = o.Description,
                    DRCR = o.strDRCR,
                    ParentId = o.ParentId,
                    SACode = o.SpecialAccount.SpecialAccountCode,
                    CurrencyCode = o.Currency.CurrencyCode,
                    AccountTypeCode = o.AccountType.AccountCode,
                    DefaultCurrencySalesRate = o.Currency.DefaultSalesRate
                })
                .ToArray();
            // Every tax code link is loaded with no filter, whatever includeDebtorCreditor is, so
            // a link may refer to an account that is not in GLAccounts.
            this.GLAccountTaxCodeLinks = session.Query<GLAccountTaxCodeLinks>()
                .Select(o => new GLAccountTaxCodeLinkData()
                {
                    GLAccountId = o.GLAccount.Id,
                    InputTaxCode = o.DefaultInputTaxCode.TaxCode,
                    OutputTaxCode = o.DefaultOutputTaxCode.TaxCode
                })
                .ToArray();
        }
    }

    /// <summary>
    /// Flat copy of GL account fields for use away from the session. FillData does not set
    /// ChartSequence.
    /// </summary>
    public class AccountData
    {
        public Int32? ChartSequence { get; set; }
        public string AccountCode { get; set; }
        public string Description { get; set; }
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string DRCR { get; set; }
        public string SACode { get; set; }
        public string CurrencyCode { get; set; }
        public string AccountTypeCode { get; set; }
        public decimal DefaultCurrencySalesRate { get; set; }
    }

    public class GLAccountTaxCodeLinkData
    {
        public Guid GLAccountId { get; set; }
        public string OutputTaxCode { get; set; }
        public string InputTaxCode { get; set; }
    }
}
