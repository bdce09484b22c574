/*
 * Holds the options and results of a statement of account run for one debtor, stored in the
 * StatementOfAccount table with aggregated detail lines. The user picks a date range, a debtor, a
 * project from a list read straight from the Projects table, and flags that shape the statement.
 * Summary and PostDatedChequeReceived then read figures from the database each time they are
 * accessed. Summary calls a table-valued function for the ageing totals of every company and
 * caches those rows per instance, keyed by as-of date, project and open-credit flag. When the
 * debtor heads a group, Summary folds in the totals of its child companies.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using PelriNo.Attributes;
using PelriNo.BO.Others;
using PelriNo.Common;
using PelriNo.Sys;
using Xpand.Persistent.Base;
using Newtonsoft.Json.Linq;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.DC;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

#pragma warning disable CS1591
namespace PelriNo.BO.AR
{
    [DisplayName("Statement of Account With Running Number")]
    [DefaultProperty("TransferCode")]
    [DocType("SOA")]
    [VisibleInReports]
    [Persistent("StatementOfAccount")]
    [Appearance("HideActions", AppearanceItemType = "Action", TargetItems = "New,Save,SaveAndNew,SaveAndClose",
        Visibility = ViewItemVisibility.Hide)]
    public class StatementOfAccountData : XPBaseObject
    {
        private IEnumerable<DropDownValueItem> _AllProjects;
        /// <summary>
        /// -2 matches the '-- ALL --' entry built in AllProjects, so a new statement covers all
        /// projects; -1 is the 'No Project' entry.
        /// </summary>
        private int _Project = -2;
        /// <summary>
        /// Maps query columns to SOASummary members for the summary query; built on the first
        /// Summary read and kept for the life of the instance.
        /// </summary>
        private List<XPMemberInfo> loadMembers;
        /// <summary>
        /// Holds the summary rows of every company from the last query, together with the as-of
        /// date, project and open-credit values that produced them; GetSummaryValue compares these
        /// values to decide whether to query again.
        /// </summary>
        private List<SOASummary> debtorSummary;
        private object[] debtorSummaryParameters;

        [VisibleInListView(false)]
        public bool StatementCycle { get; set; } = false;
        [VisibleInListView(false)]
        public PelriNo.Common.StatementCycle StatementCycleType { get; set; } = PelriNo.Common.StatementCycle.NA;

        public StatementOfAccountData(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Key(true) lets XPO generate the Guid when the object is saved.
        /// </summary>
        [Key(true)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public Guid Id { get; set; }
        [XafDisplayName("SOA Billing Date")]
        public DateTime BillDate { get; set; }
        [XafDisplayName("SOA #")]
        public string DocCode { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public Debtors Debtor { get; set; }
        [Association("StatementOfAccountDetailsReferencesStatementOfAccount", typeof(StatementOfAccountDetails))]
        [Aggregated]
        [ExcelTemplateMember]
        public XPCollection<StatementOfAccountDetails> StatementOfAccountDetailsCollection
        {
            get { return GetCollection<StatementOfAccountDetails>("StatementOfAccountDetailsCollection"); }
        }
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public StatementType StatementType { get; set; }
        [ImmediatePostData]
        [VisibleInListView(false)]
        [XafDisplayName("Project")]
        [SysaVelModule1Member(ModuleValue.TelephoneManagement)]
        [DataSourceProperty("AllProjects")]
        [EditorAlias("DropDownPropertyEditor")]
        public int Project
        {
            get { return _Project; }
            // Goes through SetPropertyValue, so changing the project raises a property-change
            // notification.
            set { SetPropertyValue(nameof(Project), ref _Project, value); }
        }
        [Browsable(false)]
        public IEnumerable<DropDownValueItem> AllProjects
        {
            get
            {
                // The list is read once per instance and kept; projects added or deactivated later
                // are not seen by this instance.
                if (_AllProjects == null)
                {
                    List<DropDownValueItem> d = new List<DropDownValueItem>();
                    // Two fixed entries, -1 for no project and -2 for all projects, are joined by
                    // union with active projects that are not the parent of any other project, so
                    // only leaf projects can be picked. 'Select - 1' parses as minus one.
                    ICollection<ProjectFilterItem> p = Session.GetObjectsFromQuery<ProjectFilterItem>(
                                                                                                       "Select - 1 as Id, '-- NONE --' as ProjectCode, 'No Project' as Description union " +
                                                                                                       "Select -2 as Id, '-- ALL --' as ProjectCode, 'All Projects' as Description union " +
                                                                                                       "Select Id, ProjectCode, Description from Projects " +
                                                                                                       "Where IsActive = 1 and id not in (select parentid from projects where parentid is not null)");
                    foreach (ProjectFilterItem i in p)
                    {
                        d.Add(new DropDownValueItem(i.Id, i.ProjectCode));
                    }
                    _AllProjects = d;
                }
                return _AllProjects;
            }
        }
        [VisibleInListView(false)]
        [ImmediatePostData]
        public bool UseOpenCredit { get; set; }
        [VisibleInListView(false)]
        public bool IncludePDCheque { get; set; }
        [Browsable(false)]
        [VisibleInListView(false)]
        public bool IncludeFutureKnockoff { get; set; }
        [VisibleInListView(false)]
        public bool DisplayAllTransactions { get; set; }
        [VisibleInListView(false)]
        public bool IncludeZeroBalance { get; set; }
        [ImmediatePostData]
        [VisibleInListView(false)]
        public bool ShowGroupCompany { get; set; }
        [VisibleInListView(false)]
        public bool IncludeSubCompany { get; set; }
        [XafDisplayName("Title View By")]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        [VisibleInListView(false)]
        public MonthDayViewType MonthDayViewType { get; set; }

        [Browsable(false)]
        public CriteriaOperator StatementCycleCriteria
        {
            get
            {
                // With StatementCycle on, this gives an equality test of the StatementCycle
                // property against the chosen StatementCycleType; with it off, it gives null,
                // meaning no cycle filter.
                if (StatementCycle)
                    return new BinaryOperator("StatementCycle", StatementCycleType);
                else
                    return null;
            }
        }

        [VisibleInListView(false)]
        public List<SOAPostDatedChequeReceived> PostDatedChequeReceived
        {
            // Passes whether any detail line is a group company, not the debtor's own flag, so
            // child companies' cheques are added only when such a line exists; the result is null
            // when IncludePDCheque is off.
            get
            {
                // Debtor must be set before this is read.
                return GetSummaryValue(Debtor.CompanyCode,
                   Debtor.Id,
                   StatementOfAccountDetailsCollection.Any(a => a.IsGroupCompany),
                   IncludePDCheque);
            }
        }
        [VisibleInListView(false)]
        public SOASummary Summary
        {
            get
            {
                // Each read runs GetSummaryValue again, which may query the database, subject to
                // its caching rules.
                return GetSummaryValue(this);
            }
        }


        /// <summary>
        /// Builds the ageing summary for the statement's debtor. It loads or reuses the per-company
        /// rows from FN_GetARStatementSummary and picks the debtor's row, or a zeroed one if there
        /// is none. When the debtor heads a group, it adds the rows of the companies grouped under
        /// it. Finally it stamps the company, currency and as-of date onto the result.
        /// </summary>
        private SOASummary GetSummaryValue(StatementOfAccountData statementItem)
        {
            // 1753 is the lowest year SQL Server's datetime type accepts, so a DateTo left at its
            // default (DateTime.MinValue, year 1) falls back to BillDate.
            DateTime asOfDate = statementItem.DateTo.Year >= 1753 ? statementItem.DateTo : statementItem.BillDate;
            int Project = statementItem.Project;
            bool UseOpenCredit = statementItem.UseOpenCredit;
            // Max over strings returns the greatest code in string order, which is the only code
            // when all lines share one currency; with no detail lines it is null.
            string CurrencyCode = statementItem.StatementOfAccountDetailsCollection.Max(a => a.CurrencyCode);
            string CurrencyName = statementItem.StatementOfAccountDetailsCollection.Max(a => a.CurrencyName);
            // True if any detail line is flagged as a group company; false with no detail lines.
            bool isGroupCompany = statementItem.StatementOfAccountDetailsCollection.Any(a => a.IsGroupCompany);

            // The member list must follow the column order of the select below: company code
            // first, then current month, the eleven ageing months, open credit and ageing balance.
            // Change both together.
            if (loadMembers == null)
            {
                loadMembers = new List<XPMemberInfo>();
                XPClassInfo cInfo = Session.GetClassInfo<SOASummary>();
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.CompanyCode)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.CurrentMonth)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age1Month)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age2Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age3Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age4Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age5Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age6Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age7Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age8Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age9Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age10Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.Age11Months)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.OpenCredit)));
                loadMembers.Add(cInfo.GetMember(nameof(SOASummary.AgeingBalance)));
            }
            // The summary rows for every company are loaded once per instance and reused until the
            // as-of date, Project or UseOpenCredit change, which load them again (as does a read
            // for a group company, below).
            object[] parameters = { asOfDate, Project, UseOpenCredit };
            // SequenceEqual compares the boxed date, int and bool by Equals, so equal values count
            // as a match even though parameters is a new array on each call.
            if (debtorSummary == null || !parameters.SequenceEqual(debtorSummaryParameters))
            {
                // The function returns rows for all companies at once, and the debtor's row is
                // picked afterwards, so one query serves later reads even if the Debtor changes.
                debtorSummary = Session.GetObjectsFromQuery<SOASummary>(loadMembers
                        , "select companycode,currentmonth,age1month,age2months\r\n" +
                          ", age3months, age4months, age5months, age6months, age7months\r\n" +
                          ", age8months, age9months, age10months, age11months, opencredit\r\n" +
                          ", ageingbalance from [FN_GetARStatementSummary](@AsOfDate ,1, @ProjectId, @UseOpenCredit)"
                        , new string[] { "@AsOfDate", "@ProjectId", "@UseOpenCredit" }
                        , parameters).ToList();
                // Stored so the next call can tell whether these rows still match its inputs.
                debtorSummaryParameters = parameters;
            }

            SOASummary result = debtorSummary.Where(o => o.CompanyCode == statementItem.Debtor.CompanyCode).FirstOrDefault();

            // A debtor with no row from the function gets a summary with every amount at zero,
            // created in the same Session.
            if (result == null)
                result = new SOASummary(Session)
                {
                    CompanyCode = statementItem.Debtor.CompanyCode,
                    CurrencyCode = CurrencyCode,
                    CurrencyName = CurrencyName,
                    AsOfDate = asOfDate,
                    CurrentMonth = 0,
                    Age1Month = 0,
                    Age2Months = 0,
                    Age3Months = 0,
                    Age4Months = 0,
                    Age5Months = 0,
                    Age6Months = 0,
                    Age7Months = 0,
                    Age8Months = 0,
                    Age9Months = 0,
                    Age10Months = 0,
                    Age11Months = 0,
                    OpenCredit = 0,
                    AgeingBalance = 0
                };

            // The debtor is looked up again by company code to read its IsGroupCompany flag.
            Debtors debtor = Session.Query<Debtors>().Where(a => a.CompanyCode == statementItem.Debtor.CompanyCode).FirstOrDefault();
            // Either a group-company detail line or the debtor's own flag turns on the roll-up.
            if (isGroupCompany || debtor.IsGroupCompany)
            {
                // Children are found by GroupCompany.CompanyCode matching this debtor's code; a
                // child without a summary row is skipped.
                IQueryable<Debtors> dd = Session.Query<Debtors>().Where(a => a.GroupCompany.CompanyCode == statementItem.Debtor.CompanyCode);
                foreach (var company in dd)
                {
                    SOASummary item = debtorSummary.Where(o => o.CompanyCode == company.CompanyCode).FirstOrDefault();
                    if (item == null)
                        continue;
                    // Example: if the debtor's row holds 100 in CurrentMonth and one child's row
                    // holds 40, the result shows 140. Every ageing bucket, the ageing balance and
                    // open credit add up the same way.
                    result.CurrentMonth += item.CurrentMonth;
                    result.Age1Month += item.Age1Month;
                    result.Age2Months += item.Age2Months;
                    result.Age3Months += item.Age3Months;
                    result.Age4Months += item.Age4Months;
                    result.Age5Months += item.Age5Months;
                    result.Age6Months += item.Age6Months;
                    result.Age7Months += item.Age7Months;
                    result.Age8Months += item.Age8Months;
                    result.Age9Months += item.Age9Months;
                    result.Age10Months += item.Age10Months;
                    result.Age11Months += item.Age11Months;
                    result.AgeingBalance += item.AgeingBalance;
                    result.OpenCredit += item.OpenCredit;
                }
                // The members were added into the loaded row itself, so the rows are loaded again
                // on the next read rather than adding them a second time.
                debtorSummary = null;
            }

            // Rows read from the function carry only the mapped members, so company, currency and
            // as-of date are set here on every call, whether the row was loaded or newly created.
            result.CompanyCode = statementItem.Debtor.CompanyCode;
            result.CurrencyCode = CurrencyCode;
            result.CurrencyName = CurrencyName;
            result.AsOfDate = asOfDate;

            return result;
        }


        /// <summary>
        /// Reads non-cancelled post-dated cheque receipts for a company from
        /// VW_PostDatedChequeReceivedListing. When isGroupCompany is true, it also reads those of
        /// every debtor grouped under debtorId. It returns null rather than an empty list when
        /// includePDC is false.
        /// </summary>
        private List<SOAPostDatedChequeReceived> GetSummaryValue(string companyCode, Guid debtorId, bool isGroupCompany, bool includePDC)
        {
            if (includePDC)
            {
                // ISNULL(IsCancelled,0) = 0 treats a null cancellation flag as not cancelled.
                string qryPDC = "SELECT ReceiptCode, ReceiptDate, GLAccountCode, GLAccountName, ReferenceNo, ProjectCode, ProjectName, CurrencyCode, CurrencyRate,\r\n" +
                                "TotalAmount, TotalAmountLocal, IsCancelled, IsPostDatedCheque, Pos, DetailAccountCode, DetailAccountName, DetailDescription, DetailReference, Amount, AmountLocal,\r\n" +
                                "CompanyCode, CompanyName\r\n" +
                                "FROM dbo.VW_PostDatedChequeReceivedListing\r\n" +
                                "WHERE CompanyCode = @CompanyCode And ISNULL(IsCancelled,0) = 0";
                // The rows are copied into a List so that child companies' rows can be appended to
                // it.
                List<SOAPostDatedChequeReceived> result = Session.GetObjectsFromQuery<SOAPostDatedChequeReceived>(qryPDC,
                    new[] { "@CompanyCode", "@StartDate", "@EndDate" },
                    new object[] { companyCode, DateFrom.ToString("yyyy-MM-dd"), DateTo.ToString("yyyy-MM-dd") }).ToList();

                if (isGroupCompany)
                {
                    // Children here are matched by GroupCompany.Id, with one query per child, and
                    // their rows are appended after the parent's in the order the debtors are
                    // returned.
                    IQueryable<Debtors> gc1 = Session.Query<Debtors>().Where(a => a.GroupCompany.Id == debtorId);
                    foreach (Debtors gc in gc1)
                    {
                        List<SOAPostDatedChequeReceived> temp = Session.GetObjectsFromQuery<SOAPostDatedChequeReceived>(qryPDC,
                            new[] { "@CompanyCode", "@StartDate", "@EndDate" },
                            new object[] { gc.CompanyCode, DateFrom.ToString("yyyy-MM-dd"), DateTo.ToString("yyyy-MM-dd") }).ToList();
                        result.AddRange(temp);
                    }
                }
                return result;
            }
            return null;
        }
    }
}
