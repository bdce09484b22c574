/*
 * Holds the fiscal-year settings edited on one system options screen: the first fiscal period's
 * start month, start year and length, plus an account start month and year that give the cutoff
 * date. Loading checks whether any general-ledger transaction exists. If one does, the appearance
 * rules lock the date fields until EnableEdit is called, after which the fields stay editable but
 * show in red. Each year or month setter raises a change for the date it feeds, so dependent
 * displays refresh, and a criteria rule rejects a fiscal start later than the cutoff.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Sys.Interfaces;
using PelriNo.BO.Posting;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace PelriNo.BO.Maint
{
    [NonPersistent]
    [NavigationItem("System")]
    [Appearance("ReadOnly", Enabled = false, Criteria = "HasTransactions = True And AllowEdit = False", TargetItems = "AccountStartMonth;AccountStartYear;FiscalStartYear;FiscalStartMonth;FirstFinancialPeriodLength")]
    [Appearance("Highlight_Red", FontColor = "Red", Criteria = "HasTransactions = True And AllowEdit = True", TargetItems = "AccountStartMonth;AccountStartYear;FiscalStartYear;FiscalStartMonth;FirstFinancialPeriodLength")]
    [RuleCriteria("FirstFinancialPeriodStartDate <= CutoffDate", CustomMessageTemplate = "Financial start date cannot later than cut off date.")]
    [ImageName("FinancialPeriod")]
    [Appearance("HidePersistentTypeActions", AppearanceItemType = "Action", Visibility = ViewItemVisibility.Hide, TargetItems = "New;SaveAndNew;Delete;PreviousObject;NextObject;Refresh")]

    public class FinancialPeriod : BaseSystemOptions, IDefaultEditMode
    {
        public FinancialPeriod(Session session)
            : base(session)
        {
        }
        /// <summary>
        /// Set only in LoadDataCore and exposed without a setter, so the UI cannot change it. The
        /// ReadOnly and Highlight_Red appearance criteria read it.
        /// </summary>
        bool _HasTransactions;
        /// <summary>
        /// Starts false on every new instance and only EnableEdit sets it, so an unlock lasts for
        /// this object's lifetime.
        /// </summary>
        bool _AllowEdit;
        int _FiscalStartYear = 2011;
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [Sys.Attributes.ValueRange(1900, 2090)]
        [ImmediatePostData]
        public int FiscalStartYear
        {
            get { return _FiscalStartYear; }
            set
            {
                // Values outside 2000–9999 are dropped without error and the previous year is
                // kept. For example, 1950 passes the 1900–2090 range attribute but is not stored.
                if (value >= 2000 && value <= 9999)
                {
                    SetPropertyValue(nameof(FiscalStartYear), ref _FiscalStartYear, value);
                    RaisePropertyChangedEvent(nameof(FirstFinancialPeriodStartDate));
                }
            }
        }

        int _FiscalStartMonth = 1;
        [Sys.Attributes.ValueRange(1, 12)]
        [ImmediatePostData]
        public int FiscalStartMonth
        {
            get { return _FiscalStartMonth; }
            set
            {
                // Out-of-range months are clamped rather than dropped: 0 or -3 becomes 1, and 13
                // becomes 12.
                if (value <= 0)
                    value = 1;
                if (value > 12)
                    value = 12;
                SetPropertyValue(nameof(FiscalStartMonth), ref _FiscalStartMonth, value);
                RaisePropertyChangedEvent(nameof(FirstFinancialPeriodStartDate));
            }
        }

        int _FirstFinancialPeriodLength = 12;
        [Sys.Attributes.ValueRange(1, 18)]
        [ImmediatePostData]
        [XafDisplayName("Length Of First Fiscal Period")]
        public int FirstFinancialPeriodLength
        {
            get { return _FirstFinancialPeriodLength; }
            set
            {
                // Lengths outside 1–18 are ignored and the previous length is kept.
                if (value >= 1 &&
                    value <= 18 )
                    SetPropertyValue(nameof(FirstFinancialPeriodLength), ref _FirstFinancialPeriodLength, value);
            }
        }

        int _AccountStartMonth = 1;
        int _AccountStartYear = 2011;
        [ModelDefault("DisplayFormat", "####")]
        [ModelDefault("EditMask", "####")]
        [Sys.Attributes.ValueRange(1900, 2090)]
        public int AccountStartYear
        {
            get { return _AccountStartYear; }
            set
            {
                if (value >= 2000 &&
                    value <= 9999)
                {
                    SetPropertyValue(nameof(AccountStartYear), ref _AccountStartYear, value);
                    RaisePropertyChangedEvent(nameof(CutoffDate));
                }
            }
        }
        [Sys.Attributes.ValueRange(1, 12)]
        public int AccountStartMonth
        {
            get { return _AccountStartMonth; }
            set
            {
                if (value >= 1 &&
                    value <= 12)
                {
                    SetPropertyValue(nameof(AccountStartMonth), ref _AccountStartMonth, value);
                    RaisePropertyChangedEvent(nameof(CutoffDate));
                }
            }
        }

        [Browsable(false)]
        public bool HasTransactions { get => _HasTransactions; }
        [Browsable(false)]
        public bool AllowEdit { get => _AllowEdit; }

        /// <summary>
        /// Always the first day of the month, e.g. year 2011 and month 4 give 2011-04-01.
        /// </summary>
        public DateTime CutoffDate { get { return new DateTime(AccountStartYear, AccountStartMonth, 1); } }
        public DateTime FirstFinancialPeriodStartDate { get { return new DateTime(FiscalStartYear, FiscalStartMonth, 1); } }
        /// <summary>
        /// Adds the length in months and steps back one day. A start of 2011-01-01 with length 12
        /// gives 2012-01-01 minus a day, 2011-12-31; a start of 2011-07-01 with length 18 gives
        /// 2012-12-31.
        /// </summary>
        public DateTime FirstFinancialPeriodEndDate { get { return FirstFinancialPeriodStartDate.AddMonths(FirstFinancialPeriodLength).AddDays(-1); } }

        protected override void LoadDataCore(SystemData[] data)
        {
            // A single GLTransaction is enough to lock the date fields. The check runs on every
            // load, so the flag reflects the transactions that exist at that time.
            _HasTransactions = Session.Query<GLTransaction>().Any();
            base.LoadDataCore(data);
        }
        
        public void EnableEdit()
        {
            // Raising the change makes the appearance rules re-evaluate, so the locked fields
            // become editable at once.
            _AllowEdit = true;
            RaisePropertyChangedEvent(nameof(AllowEdit));
        }
    }
}
