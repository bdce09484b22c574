/*
 * Persists one forecast adjustment line owned by a CashFlowForecastAdvisor: a type, description,
 * amount, frequency, start date, optional end date, and optional active project and cost centre.
 * OnChanged keeps EndDate equal to StartDate while the frequency is OneTime. A class appearance
 * rule disables the EndDate editor in that state, so the user cannot pull the two dates apart.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.Others;
using PelriNo.Enums;
using PelriNo.Sys;

namespace PelriNo.BO.GL
{
    [Persistent("ForecastAdjustmentDetails")]
    [Appearance("ForecastAdjustmentDetail_HiddenActions",
        AppearanceItemType = "Action",
        Visibility = ViewItemVisibility.Hide,
        TargetItems = "PreviousObject;NextObject")]
    [Appearance("ForecastAdjustmentDetail_Frequency",
        Enabled = false,
        TargetItems = "EndDate",
        Criteria = "Frequency = 'OneTime'")]
    public class ForecastAdjustmentDetail : XPBaseObject
    {
        /// <summary>
        /// Text given to new adjustment lines until the user enters their own description.
        /// </summary>
        private const string ADJUSTMENT_DEFAULT_DESCRIPTION = "Adjustment";
        public ForecastAdjustmentDetail(Session session) : base(session) { }

        /// <summary>
        /// The key is generated on save, so new lines need no Id from the caller.
        /// </summary>
        int fId;
        [Browsable(false)]
        [Key(AutoGenerate = true)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue<int>(nameof(Id), ref fId, value); }
        }

        /// <summary>
        /// Stored in the CashFlowForecastAdvisorId column. RuleRequiredField makes saving a line
        /// without an owning advisor fail validation.
        /// </summary>
        CashFlowForecastAdvisor fForecastAdvisor;
        [Association("ForecastAdjustmentDetailReferencesCashFlowForecastAdvisor")]
        [Persistent("CashFlowForecastAdvisorId")]
        [RuleRequiredField]
        [Browsable(false)]
        public CashFlowForecastAdvisor ForecastAdvisor
        {
            get { return fForecastAdvisor; }
            set { SetPropertyValue<CashFlowForecastAdvisor>(nameof(ForecastAdvisor), ref fForecastAdvisor, value); }
        }

        ForecastType fAdjustmentType;
        [XafDisplayName("Type")]
        public ForecastType AdjustmentType
        {
            get { return fAdjustmentType; }
            set { SetPropertyValue<ForecastType>(nameof(AdjustmentType), ref fAdjustmentType, value); }
        }

        string fDescription = ADJUSTMENT_DEFAULT_DESCRIPTION;
        [Size(250)]
        public string Description
        {
            get { return fDescription; }
            set { SetPropertyValue<string>(nameof(Description), ref fDescription, value); }
        }

        decimal fAmount;
        /// <summary>
        /// The database column holds two decimal places.
        /// </summary>
        [DbType("decimal(28,2)")]
        public decimal Amount
        {
            get { return fAmount; }
            set { SetPropertyValue<decimal>(nameof(Amount), ref fAmount, value); }
        }

        ForecastFrequency fFrequency = ForecastFrequency.Weekly;
        [ImmediatePostData]
        public ForecastFrequency Frequency
        {
            get { return fFrequency; }
            set { SetPropertyValue<ForecastFrequency>(nameof(Frequency), ref fFrequency, value); }
        }

        /// <summary>
        /// Defaults to the working date. ImmediatePostData sends each edit to OnChanged at once, so
        /// EndDate follows it while the user is still editing.
        /// </summary>
        DateTime? fStartDate = AppData.WorkingDate;
        [ImmediatePostData]
        public DateTime? StartDate
        {
            get { return fStartDate; }
            set { SetPropertyValue<DateTime?>(nameof(StartDate), ref fStartDate, value); }
        }
        
        /// <summary>
        /// Starts empty. Under OneTime it is kept equal to StartDate; under other frequencies the
        /// user sets it.
        /// </summary>
        DateTime? fEndDate = null;
        public DateTime? EndDate
        {
            get { return fEndDate; }
            set { SetPropertyValue<DateTime?>(nameof(EndDate), ref fEndDate, value); }
        }

        Project fProject;
        [SysaVelModule1Member(ModuleValue.Projects)]
        [Persistent("ProjectId")]
        [DataSourceCriteria("IsActive = True")]
        public Project Project
        {
            get { return fProject; }
            set { SetPropertyValue<Project>(nameof(Project), ref fProject, value); }
        }

        CostCentre fCostCentre;
        [SysaVelModule1Member(ModuleValue.CostCentres)]
        [Persistent("CostCentreId")]
        [DataSourceCriteria("IsActive = True")]
        public CostCentre CostCentre
        {
            get { return fCostCentre; }
            set { SetPropertyValue<CostCentre>(nameof(CostCentre), ref fCostCentre, value); }
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // Both branches are needed. Switching to OneTime copies the current StartDate, and
            // editing StartDate while OneTime keeps EndDate following it. Under Weekly, a
            // StartDate edit leaves EndDate untouched, and leaving OneTime does not clear the
            // copied date.
            if (propertyName == nameof(Frequency))
            {
                if ((ForecastFrequency)newValue == ForecastFrequency.OneTime)
                    EndDate = StartDate;
            }
            else if (propertyName == nameof(StartDate))
            {
                if (Frequency == ForecastFrequency.OneTime)
                    EndDate = StartDate;
            }

            base.OnChanged(propertyName, oldValue, newValue);
        }
    }
}
