/*
 * Represents one renewal entry of a debtor, priced from a RenewalType. OnChanged drives all
 * derived state: a new StartDate sets RenewalMonth, a new EndDate sets Status, and changes
 * recompute RenewalCharges with either the fixed DEFAULT_FORMULA or the item's CustomFormula,
 * following the linked type's flags. Both paths first refresh DiscountAmount and LateChargesAmount
 * from the Discount and LateCharges text. They then evaluate the formula as an XPO criteria
 * expression against this object, so a formula can name its properties directly.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.Metadata;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Persistent.Base.General;
using DevExpress.ExpressApp;
using DevExpress.XtraReports.UI;
using PelriNo.Attributes;
using PelriNo.Common;
using PelriNo.Sys.Attributes;

namespace PelriNo.BO.AR
{
    [DevExpress.ExpressApp.DC.XafDefaultProperty("RenewalType")]
    [MasterMember(nameof(Debtor))]

    [Appearance("RenewalTypeItem_Status_Inactive_Red", FontColor="RED", TargetItems = "Status", Criteria = "Status = 'INACTIVE'")]
    [Appearance("RenewalTypeItem_CustomFormula_Disabled", Enabled = false, TargetItems = "CustomFormula", Criteria = "UseCustomFormula = False")]

    [ImageName("DocumentMap")]
    public class RenewalTypeItem : XPBaseObject
    {
        /// <summary>
        /// Charges the base price for the first user plus ChargesPerUser for each further user,
        /// subtracts DiscountAmount and adds LateChargesAmount. With Charges 100, ChargesPerUser
        /// 20, NumberOfUsers 3, DiscountAmount 10 and LateChargesAmount 5, the result is 100 + 2 *
        /// 20 - 10 + 5 = 135.
        /// </summary>
        const string DEFAULT_FORMULA = "RenewalType.Charges + ((NumberOfUsers - 1) * RenewalType.ChargesPerUser) - DiscountAmount + LateChargesAmount";

        public RenewalTypeItem(Session session) : base(session) { }
        
		public override void AfterConstruction()
		{
			base.AfterConstruction();
            // Each assignment passes through OnChanged. A new item therefore gets RenewalMonth
            // from today's month and Status ACTIVE, since today is not later than an EndDate of
            // today, and RenewalCharges 0 because no RenewalType is set yet.
            StartDate = EndDate = PurchaseDate = System.DateTime.Today;
            // One is the lowest value the range rule accepts, and it makes the per-user term of
            // the default formula zero.
            NumberOfUsers = 1;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);
            // Casts the month number of StartDate, 1 to 12, to Months.
            if (propertyName == nameof(StartDate))
                RenewalMonth = (Months)StartDate.Month;
            else if (propertyName == nameof(EndDate))
            {
                // INACTIVE only when today is strictly after EndDate: an EndDate of yesterday
                // gives INACTIVE, while an EndDate of today still gives ACTIVE.
                if (DateTime.Today > (System.DateTime)newValue)
                    Status = RenewalTypeStatus.INACTIVE;
                else
                    Status = RenewalTypeStatus.ACTIVE;
            }

            // With no RenewalType, any property change sets RenewalCharges to 0.
            if (RenewalType != null)
            {
                // The default formula is rerun only when RenewalType, NumberOfUsers, Discount or
                // LateCharges change. A custom formula is rerun on every property change,
                // including the writes this recalculation makes, and that re-entry stops once
                // SetPropertyValue sees an unchanged value. When the default formula is active and
                // some other property changed, the else branch runs only if UseCustomFormula is
                // also true.
                if (RenewalType.UseDefaultFormula & (propertyName == nameof(RenewalType) ||
                    propertyName == nameof(NumberOfUsers) || (propertyName == nameof(Discount)) || 
                    propertyName == nameof(LateCharges)))
                    CalculateDefaultRenewalCharges();
                else if (RenewalType.UseCustomFormula)
                    CalculateCustomRenewalCharges();
            }
            else
                RenewalCharges = 0;
        }

        /// <summary>
        /// Both amounts use the same base, Charges + (NumberOfUsers - 1) * ChargesPerUser, so the
        /// late charge does not depend on the discount. With the figures above the base is 140, and
        /// each text is passed with it to DiscountHelper in ByValueAndPercentage mode. An empty or
        /// null text gives 0. RenewalType must not be null here; OnChanged checks this before
        /// calling.
        /// </summary>
        private void UpdateDiscountAndLateChargesAmount()
        {
			if (!string.IsNullOrEmpty(Discount))
                DiscountAmount = Helpers.DiscountHelper.GetDiscountAmount(RenewalType.Charges +
                    ((NumberOfUsers - 1) * RenewalType.ChargesPerUser), Discount, DiscountMethod.ByValueAndPercentage);
            else
                DiscountAmount = 0;

            if (!string.IsNullOrEmpty(LateCharges))
                LateChargesAmount = Helpers.DiscountHelper.GetDiscountAmount(RenewalType.Charges +
                    ((NumberOfUsers - 1) * RenewalType.ChargesPerUser), LateCharges, DiscountMethod.ByValueAndPercentage);
            else
                LateChargesAmount = 0;
        }

        private void CalculateDefaultRenewalCharges()
        {
            UpdateDiscountAndLateChargesAmount();

            // The class metadata supplies the evaluator context, so property paths such as
            // RenewalType.Charges in the formula resolve against this object.
            XPClassInfo currentClassInfo = ((DevExpress.Xpo.Helpers.IXPClassInfoProvider)this).ClassInfo;
            CriteriaOperator co = CriteriaOperator.Parse(DEFAULT_FORMULA);
            ExpressionEvaluator evaluator = new ExpressionEvaluator(currentClassInfo.GetEvaluatorContextDescriptor(), co);
            // The result is unboxed straight to decimal, so the expression must yield a decimal
            // value.
            RenewalCharges = (decimal)evaluator.Evaluate(this);
        }

        private void CalculateCustomRenewalCharges()
        {
            // Any failure while refreshing the amounts, parsing or evaluating, including a
            // malformed formula typed by the user, surfaces as one UserFriendlyException with a
            // generic message. The underlying exception is not passed on.
            try
            {
                UpdateDiscountAndLateChargesAmount();

                // An empty formula gives a charge of 0 rather than falling back to the default
                // formula.
                if (!string.IsNullOrEmpty(CustomFormula))
                {
                    XPClassInfo currentClassInfo = ((DevExpress.Xpo.Helpers.IXPClassInfoProvider)this).ClassInfo;
                    CriteriaOperator co = CriteriaOperator.Parse(CustomFormula);
                    ExpressionEvaluator evaluator = new ExpressionEvaluator(currentClassInfo.GetEvaluatorContextDescriptor(), co);
                    // Convert.ToDecimal accepts any numeric result, so a formula such as
                    // NumberOfUsers * 50 that yields an integer still works, and a null result
                    // becomes 0.
                    RenewalCharges = Convert.ToDecimal(evaluator.Evaluate(this));
                }
                else RenewalCharges = 0;
            }
            catch 
            {
                throw new UserFriendlyException("Unable to evaluate expression");
            }
        }

        [DevExpress.Xpo.Key(true), System.ComponentModel.Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        /// <summary>
        /// Owning debtor, stored in the DebtorId column and linked to the debtor's collection
        /// through the named association.
        /// </summary>
        [DevExpress.Xpo.Association("Debtor-RenewalTypeItems"), DisplayName("Customer")]
        [DevExpress.Xpo.Persistent("DebtorId"), VisibleInListView(false), VisibleInDetailView(false)]
        public Debtors Debtor
        {
            get { return fDebtor; }
            set { SetPropertyValue(nameof(Debtor), ref fDebtor, value); }
        }

        [ImmediatePostData()]
        public RenewalType RenewalType
        {
            get { return fRenewalType; }
            set 
            { 
                SetPropertyValue(nameof(RenewalType), ref fRenewalType, value);
                // Raises a change event for RenewalType even when the assigned value equals the
                // current one, which SetPropertyValue alone would not do.
                RaisePropertyChangedEvent("RenewalType");
            }
        }

        [ImmediatePostData]
        [VisibleInListView(false)]
        public Months RenewalMonth
        {
            get { return fRenewalMonth; }
            set { SetPropertyValue(nameof(RenewalMonth), ref fRenewalMonth, value); }
        }

        public DateTime StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue("StartDate", ref fStartDate, value); }
        }

        public DateTime EndDate
        {
            get { return fEndDate; }
            set { SetPropertyValue("EndDate", ref fEndDate, value); }
        }

        [ModelDefault("AllowEdit", "false")]
        [ImmediatePostData()]
        public RenewalTypeStatus Status
        {
            get { return fStatus; }
            set { SetPropertyValue(nameof(Status), ref fStatus, value); }
        }        

        /// <summary>
        /// Read through from RenewalType; null when no type is set.
        /// </summary>
        public string Package => RenewalType?.Package;

        [XafDisplayName("NOU")]
        [DevExpress.Persistent.Base.ToolTip("Number of Users")]
		[RuleRange(1,9999)]
        public int NumberOfUsers
        {
            get { return fNumberOfUsers; }
            set { SetPropertyValue("NumberOfUsers", ref fNumberOfUsers, value); }
        }

        /// <summary>
        /// Free text that the regex edit mask restricts to digits and the characters / , ; % and .
        /// and that UpdateDiscountAndLateChargesAmount turns into DiscountAmount.
        /// </summary>
        [Size(20)]
		[ModelDefault("EditMask", "[\\/\\,\\;\\%\\.0-9]+")]
        [ModelDefault("EditMaskType", "RegEx")]
		[RenewalChargesMember]
        public string Discount
        {
            get { return fDiscount; }
            set { SetPropertyValue(nameof(Discount), ref fDiscount, value); }
        }

        [ModelDefault("AllowEdit", "false")]
        [DbType("decimal(28,8)")]
        [VisibleInListView(false)]
        [ImmediatePostData()]
		[RenewalChargesMember]
        public decimal DiscountAmount
        {
            get { return fDiscountAmount; }
            set { SetPropertyValue(nameof(DiscountAmount), ref fDiscountAmount, value); }
        }

        [Size(20)]
        [ModelDefault("EditMask", "[\\/\\,\\;\\%\\.0-9]+")]
        [ModelDefault("EditMaskType", "RegEx")]
        [RenewalChargesMember]
        public string LateCharges
        {
            get { return fLateCharges; }
            set { SetPropertyValue(nameof(LateCharges), ref fLateCharges, value); }
        }        

		[ModelDefault("AllowEdit", "false")]
		[DbType("decimal(28,8)")]
        [VisibleInListView(false)]
        [ImmediatePostData()]
		[RenewalChargesMember]
        public decimal LateChargesAmount
        {
            get { return fLateChargesAmount; }
            set { SetPropertyValue(nameof(LateChargesAmount), ref fLateChargesAmount, value); }
        }

        /// <summary>
        /// Result of the active formula, stored with two decimals, while DiscountAmount and
        /// LateChargesAmount keep eight.
        /// </summary>
        [DbType("decimal(28,2)")]
        [ModelDefault("AllowEdit", "false"), ImmediatePostData()]
		[RenewalChargesMember]
        public decimal RenewalCharges
        {
            get { return fRenewalCharges; }
            set { SetPropertyValue(nameof(RenewalCharges), ref fRenewalCharges, value); }
        }

        [Size(100), DevExpress.Persistent.Base.EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
        public string TerminateReason
        {
            get { return fTerminateReason; }
            set { SetPropertyValue(nameof(TerminateReason), ref fTerminateReason, value); }
        }

        [XafDisplayName("Purchase From")]
        public DateTime PurchaseDate
        {
            get { return fPurchaseDate; }
            set { SetPropertyValue(nameof(PurchaseDate), ref fPurchaseDate, value); }
        }

        /// <summary>
        /// Whole years since PurchaseDate, computed on each read with an average year length and
        /// truncated toward zero. 800 days gives 2.19, shown as 2; a PurchaseDate 100 days ahead
        /// gives 0, and 400 days ahead gives -1.
        /// </summary>
        [XafDisplayName("Year")]
        [VisibleInListView(false)]
        public int TotalYear => (int)((DateTime.Today - PurchaseDate).TotalDays / 365.2425);

        /// <summary>
        /// Mirrors the linked type's flags for the view; the CustomFormula appearance rule reads
        /// UseCustomFormula. With no type it reports the default formula, matching how a new
        /// RenewalType starts.
        /// </summary>
        [XafDisplayName("Default Formula")]
        [VisibleInListView(false)]
        public bool UseDefaultFormula
        {
            get { return RenewalType?.UseDefaultFormula ?? true; }
        }

        [XafDisplayName("DIY Formula")]
        [VisibleInListView(false)]
        public bool UseCustomFormula
        {
            get { return RenewalType?.UseCustomFormula ?? false; }
        }

        [XafDisplayName("Formula")]
        [Size(200)]
        public string CustomFormula
        {
            get { return fCustomFormula; }
            set { SetPropertyValue(nameof(CustomFormula), ref fCustomFormula, value); }
        }

        [Size(100)]
        [VisibleInListView(false)]
        public string ProductId
        {
            get { return fProductId; }
            set { SetPropertyValue(nameof(ProductId), ref fProductId, value); }
        }

        /// <summary>
        /// NumRef1 to NumRef5, DateRef1 to DateRef3 and Ref1 to Ref5 are persisted but hidden from
        /// both list and detail views.
        /// </summary>
        [DbType("decimal(28,8)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal NumRef1
        {
            get { return fNumRef1; }
            set { SetPropertyValue(nameof(NumRef1), ref fNumRef1, value); }
        }

        [DbType("decimal(28,8)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal NumRef2
        {
            get { return fNumRef2; }
            set { SetPropertyValue(nameof(NumRef2), ref fNumRef2, value); }
        }

        [DbType("decimal(28,8)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal NumRef3
        {
            get { return fNumRef3; }
            set { SetPropertyValue(nameof(NumRef3), ref fNumRef3, value); }
        }

        [DbType("decimal(28,8)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal NumRef4
        {
            get { return fNumRef4; }
            set { SetPropertyValue(nameof(NumRef4), ref fNumRef4, value); }
        }

        [DbType("decimal(28,8)")]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public decimal NumRef5
        {
            get { return fNumRef5; }
            set { SetPropertyValue(nameof(NumRef5), ref fNumRef5, value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public DateTime DateRef1
        {
            get { return fDateRef1; }
            set { SetPropertyValue(nameof(DateRef1), ref fDateRef1, value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public DateTime DateRef2
        {
            get { return fDateRef2; }
            set { SetPropertyValue(nameof(DateRef2), ref fDateRef2, value); }
        }

        [VisibleInDetailView(false), VisibleInListView(false)]
        public DateTime DateRef3
        {
            get { return fDateRef3; }
            set { SetPropertyValue(nameof(DateRef3), ref fDateRef3, value); }
        }

        /// <summary>
        /// Stored as varchar(20), the same length as its Size limit.
        /// </summary>
        [DbType("varchar(20)")]
        [Size(20)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string Ref1
        {
            get { return fRef1; }
            set { SetPropertyValue(nameof(Ref1), ref fRef1, value); }
        }

        [DbType("varchar(20)")]
        [Size(20)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string Ref2
        {
            get { return fRef2; }
            set { SetPropertyValue(nameof(Ref2), ref fRef2, value); }
        }

        [DbType("varchar(20)")]
        [Size(20)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string Ref3
        {
            get { return fRef3; }
            set { SetPropertyValue(nameof(Ref3), ref fRef3, value); }
        }

        [DbType("varchar(20)")]
        [Size(20)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string Ref4
        {
            get { return fRef4; }
            set { SetPropertyValue(nameof(Ref4), ref fRef4, value); }
        }

        [DbType("varchar(20)")]
        [Size(20)]
        [VisibleInDetailView(false), VisibleInListView(false)]
        public string Ref5
        {
            get { return fRef5; }
            set { SetPropertyValue(nameof(Ref5), ref fRef5, value); }
        }

        #region Declarations
        private int fId;
        private Debtors fDebtor;
        private RenewalType fRenewalType;
        private Months fRenewalMonth;
        private DateTime fStartDate;
        private DateTime fEndDate;
        private RenewalTypeStatus fStatus;
        private int fNumberOfUsers;
        private string fDiscount;
        private decimal fDiscountAmount;        
		private string fLateCharges;
        private decimal fLateChargesAmount;
        private decimal fRenewalCharges;
        private string fTerminateReason;
        private DateTime fPurchaseDate;
        private string fCustomFormula;
        private string fProductId;
        private decimal fNumRef1;
        private decimal fNumRef2;
        private decimal fNumRef3;
        private decimal fNumRef4;
        private decimal fNumRef5;
        private DateTime fDateRef1;
        private DateTime fDateRef2;
        private DateTime fDateRef3;
        private string fRef1;
        private string fRef2;
        private string fRef3;
        private string fRef4;
        private string fRef5;
        #endregion
    }
}
