/*
 * Persists credit rules per GL account, plus a set of owned detail rows. Each detail row records,
 * for one ApplyTo target, the action to take when the credit limit or the overdue limit is
 * exceeded and whether the target is suspended. CreditControl keys on a generated Guid and links
 * to its GLAccount through the GLAccountId column. It keeps the overdue period as either days or
 * months, and OnChanged clears one whenever the other is set above zero. Detail rows belong to
 * their parent through the CreditControl-CreditControlDetails association, and because that
 * collection is aggregated they are saved and deleted with it.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.Common;
using PelriNo.Sys;
using System.ComponentModel;
using DisplayNameAttribute = DevExpress.Xpo.DisplayNameAttribute;

namespace PelriNo.BO.Others
{
    [SysaVelModuleV2(new ModuleValue2[] { ModuleValue2.CreditControl })]
    [ImportCompoundKey("GLAccount.GLAccountCode=@GLAccountCode")]
    [ExcelImportCompoundKey("GLAccount.GLAccountCode=@GLAccount")]
    [MasterMember("GLAccount")]
    public class CreditControl : XPBaseObject
    {
        #region fields
        private ushort _OverDueMonths;
        private ushort _OverDueDays;
        private DateTime _AdditionalCreditLimitExpiryDate;
        private decimal _AdditionalCreditLimit;
        private GLAccount _GLAccount;
        private decimal _OverDueLimit;
        private decimal _CreditLimit;
        private Guid _Id;
        private bool _IsPDChequeAdded;
        #endregion

        public CreditControl(Session session) : base(session) { }

        // Keeps days and months mutually exclusive. Example: setting OverDueDays to 30 while
        // OverDueMonths is 2 sets OverDueMonths to 0. That assignment re-enters OnChanged, but its
        // new value is 0, so neither branch fires and the recursion stops. Setting either field to
        // 0 leaves the other one unchanged. The base call runs after the adjustment, so the
        // original change is still reported.
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (propertyName =="OverDueDays" && OverDueDays > 0)
            {
                OverDueMonths = 0;
            }
            else if (propertyName =="OverDueMonths" && OverDueMonths > 0)
            {
                OverDueDays = 0;
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }

        // Key(true) makes the Guid generated automatically when the object is saved;
        // Browsable(false) hides it from the UI.
        [Key(true)]
        [Browsable(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        // Stored in the GLAccountId column. Both import compound keys on the class match existing
        // rows through this account's GLAccountCode, so an import updates the control of the
        // account it names.
        [Persistent("GLAccountId")]
        [ExcelTemplateMember]
        public GLAccount GLAccount
        {
            get { return _GLAccount; }
            set { SetPropertyValue(nameof(GLAccount), ref _GLAccount, value); }
        }

		[ExcelTemplateMember]
        public decimal CreditLimit
        {
            get { return _CreditLimit; }
            set { SetPropertyValue( "CreditLimit", ref _CreditLimit, value); }
        }

		[ExcelTemplateMember]
        public ushort OverDueDays
        {
            get { return _OverDueDays; }
            set { SetPropertyValue(nameof(OverDueDays), ref _OverDueDays, value); }
        }

		[ExcelTemplateMember]
        public ushort OverDueMonths
        {
            get { return _OverDueMonths; }
            set { SetPropertyValue(nameof(OverDueMonths), ref _OverDueMonths, value); }
        }

        [ExcelTemplateMember]
        [DisplayName("Terms Limit")]
        public decimal OverDueLimit
        {
            get { return _OverDueLimit; }
            set { SetPropertyValue("OverDueLimit", ref _OverDueLimit, value); }
        }

        // Hidden from views but still exported and imported as part of the Excel template.
        [Browsable(false)]
		[ExcelTemplateMember]
        public decimal AdditionalCreditLimit
        {
            get { return _AdditionalCreditLimit; }
            set { SetPropertyValue("AdditionalCreditLimit", ref _AdditionalCreditLimit, value); }
        }

        // Hidden and left out of the Excel template; until it is assigned it holds
        // default(DateTime), which is DateTime.MinValue.
        [Browsable(false)]
        public DateTime AdditionalCreditLimitExpiryDate
        {
            get { return _AdditionalCreditLimitExpiryDate; }
            set { SetPropertyValue("AdditionalCreditLimitExpiryDate", ref _AdditionalCreditLimitExpiryDate, value); }
        }


        [ExcelTemplateMember]
        [XafDisplayName("Include PD Cheque ")]
        public bool IsPDChequeIncluded
        {
            get { return _IsPDChequeAdded; }
            set { SetPropertyValue( "IsPDChequeAdded", ref _IsPDChequeAdded, value); }
        }

        //Period Type
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        [EditorAlias("EnumRadioGroupPropertyEditor")]
        public PeriodType OverdueType { get; set; }

        //Days More than
        [NonPersistent]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public ushort OverdueMoreThan { get; set; }

        // Aggregated marks the details as owned by this object, so they are deleted with it and
        // edited as part of it. GetCollection builds the collection lazily and keeps it in step
        // with the CreditControl reference on each detail.
        [Aggregated]
        [Association("CreditControl-CreditControlDetails")]
        public XPCollection<CreditControlDetail> CreditControlDetails => GetCollection<CreditControlDetail>(nameof(CreditControlDetails));

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
    }

    /// <summary>
    /// Holds one row per ApplyTo target under a CreditControl; in a row whose ApplyTo is 'All',
    /// every item is drawn in blue.
    /// </summary>
    [Appearance("Highlight_All", FontColor = "BLUE", TargetItems = "*", Criteria = "ApplyTo == 'All'")]
    public class CreditControlDetail : XPBaseObject
    {
        #region fields
        private string _SuspendReason;
        private bool _IsSuspended;
        private CreditControlAction _IfOverdueExceeds;
        private CreditControlAction _IfCreditLimitExceeds;
        private string _ApplyTo;
        private CreditControl _CreditControl;
        private Guid _Id;
        private bool _IsSelected;
        #endregion

        public CreditControlDetail(Session session) : base(session) { }

        [Key(true)]
        [Browsable(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue("Id", ref _Id, value); }
        }

        /// <summary>
        /// Other end of the association; XPO keeps the parent's CreditControlDetails in step when
        /// this reference is assigned.
        /// </summary>
        [Association("CreditControl-CreditControlDetails")]
        [Persistent("CreditControlId")]
        public CreditControl CreditControl
        {
            get { return _CreditControl; }
            set { SetPropertyValue(nameof(CreditControl), ref _CreditControl, value); }
        }

        /// <summary>
        /// Names the target this row configures; matrix items look the value up as a member name on
        /// themselves when they read the row back.
        /// </summary>
        public string ApplyTo
        {
            get { return _ApplyTo; }
            set { SetPropertyValue(nameof(ApplyTo), ref _ApplyTo, value); }
        }

        [XafDisplayName("Select")]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { SetPropertyValue(nameof(IsSelected), ref _IsSelected, value); }
        }

        public CreditControlAction IfCreditLimitExceeds
        {
            get { return _IfCreditLimitExceeds; }
            set { SetPropertyValue(nameof(IfCreditLimitExceeds), ref _IfCreditLimitExceeds, value); }
        }

        public CreditControlAction IfOverdueExceeds
        {
            get { return _IfOverdueExceeds; }
            set { SetPropertyValue(nameof(IfOverdueExceeds), ref _IfOverdueExceeds, value); }
        }

        [XafDisplayName("Suspend")]
        public bool IsSuspended
        {
            get { return _IsSuspended; }
            set { SetPropertyValue(nameof(IsSuspended), ref _IsSuspended, value); }
        }

        /// <summary>
        /// Disabled in the UI while IsSelected is false, so a reason can only be entered on
        /// selected rows.
        /// </summary>
        [Appearance("EnableSuspendReason", Enabled = false, Criteria = "IsSelected = False")]
        public string SuspendReason
        {
            get { return _SuspendReason; }
            set { SetPropertyValue(nameof(SuspendReason), ref _SuspendReason, value); }
        }
    }
}
