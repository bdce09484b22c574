/*
 * Stores a list of meter charges: a meter setup, a billing date, a description, charge and rate
 * values, two flags for what goes into descriptions, and an aggregated collection of detail rows.
 * AfterConstruction fills defaults only for newly created lists. Picking a meter in OnChanged
 * copies its values into the list, which can then be edited without affecting the meter. Every
 * property goes through XPO's GetPropertyValue and SetPropertyValue, so each change is tracked for
 * saving and is routed through OnChanged.
 */
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using System;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo.DB;
using PelriNo.Attributes;
using PelriNo.Sys;

namespace PelriNo.BO.AR
{
    [SysaVelModuleV2(ModuleValue2.COM_IS_MORTGAGE_REAL_ESTATE_INVESTMENT_APP_SHARED_RESERVATION)]
    [NavigationItem("AR")]
    [DevExpress.Persistent.Base.ImageName("BO_Bill")]
    [FriendlyKeyProperty("ListSerialNo")]
    [DefaultClassOptions]
    public class MeterBillingList : XPBaseObject
    {
        /// <summary>
        /// XPO uses this session constructor both when it creates a new list and when it loads a
        /// stored one.
        /// </summary>
        public MeterBillingList(Session session) : base(session) { }

        public override void AfterConstruction()
        {
            // The base call runs first so XPO has set up the object before the defaults are
            // assigned.
            base.AfterConstruction();

            // New lists default to the working date and to showing meter reading and reading date
            // in the description.
            MeterBillingDate = AppData.WorkingDate;

            IncludeMeterReadingInDescription = true;
            IncludeMeterReadingDateInDescription = true;
        }

        /// <summary>
        /// The serial number is the key and is generated on save, so it is zero on a new, unsaved
        /// list.
        /// </summary>
        [Key(AutoGenerate = true), ModelDefault("EditMask", "#,###,###,##;#,###,###,##; "), ModelDefault("DisplayFormat", "#,###,###,##0;#,###,###,##0; ")]
        public int ListSerialNo { get; set; }

        [ExcelTemplateMember]
        public BO.Maint.MeterBillingAccountSetup MeterCode
        {
            get { return GetPropertyValue<BO.Maint.MeterBillingAccountSetup>(nameof(MeterCode)); }
            set { SetPropertyValue(nameof(MeterCode), value); }
        }

        /// <summary>
        /// Only new lists get the working date; stored lists keep their saved date because
        /// AfterConstruction does not run on load.
        /// </summary>
        [ExcelTemplateMember]
        public DateTime MeterBillingDate
        {
            get { return GetPropertyValue<DateTime>(nameof(MeterBillingDate)); }
            set { SetPropertyValue(nameof(MeterBillingDate), value); }
        }

        [ExcelTemplateMember]
        public string Description
        {
            get { return GetPropertyValue<string>(nameof(Description)); }
            set { SetPropertyValue(nameof(Description), value); }
        }

        /// <summary>
        /// Charges are stored with two decimals, while the unit rate keeps eight so small per-unit
        /// rates are not lost.
        /// </summary>
        [DbType("decimal(28, 2)")]
        [ExcelTemplateMember]
        public decimal MinimumCharge
        {
            get { return GetPropertyValue<decimal>(nameof(MinimumCharge)); }
            set { SetPropertyValue(nameof(MinimumCharge), value); }
        }

        [DbType("decimal(28, 2)")]
        [ExcelTemplateMember]
        public decimal Surcharge
        {
            get { return GetPropertyValue<decimal>(nameof(Surcharge)); }
            set { SetPropertyValue(nameof(Surcharge), value); }
        }

        /// <summary>
        /// Unlike the two charges above it, this property keeps eight decimal places.
        /// </summary>
        [DbType("decimal(28, 8)")]
        [ExcelTemplateMember]
        public decimal UnitRate
        {
            get { return GetPropertyValue<decimal>(nameof(UnitRate)); }
            set { SetPropertyValue(nameof(UnitRate), value); }
        }

        /// <summary>
        /// This flag is only stored here; nothing in this class reads it.
        /// </summary>
        [ExcelTemplateMember, DisplayName("Cancelled/Hold")]
        public bool IsCancelled
        {
            get { return GetPropertyValue<bool>(nameof(IsCancelled)); }
            set { SetPropertyValue(nameof(IsCancelled), value); }
        }

        [ExcelTemplateMember]
        public bool IncludeMeterReadingInDescription
        {
            get { return GetPropertyValue<bool>(nameof(IncludeMeterReadingInDescription)); }
            set { SetPropertyValue(nameof(IncludeMeterReadingInDescription), value); }
        }

        [ExcelTemplateMember]
        public bool IncludeMeterReadingDateInDescription
        {
            get { return GetPropertyValue<bool>(nameof(IncludeMeterReadingDateInDescription)); }
            set { SetPropertyValue(nameof(IncludeMeterReadingDateInDescription), value); }
        }

        /// <summary>
        /// The association name must match the one on the detail class's back reference. Because
        /// the collection is Aggregated, its detail rows are deleted along with the list.
        /// </summary>
        [Association("MeterBillingList-Details"), Aggregated, DisplayName("Details")]
        [ExcelTemplateMember]
        public XPCollection<MeterBillingListDetails> Details
        {
            // There is no setter, so callers add and remove rows on the returned collection
            // instead of replacing it.
            get { return GetCollection<MeterBillingListDetails>(nameof(Details)); }
        }

        /// <summary>
        /// Selecting a meter copies its description, charges and rate; clearing it resets them to
        /// blank and zero. Editing these afterwards does not change the meter setup.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // While a stored list loads, XPO also sets MeterCode. Without the IsLoading check, the
            // saved description, charges and rate would be overwritten with the meter's current
            // values.
            if (propertyName == nameof(MeterCode) && !IsLoading)
            {
                if (MeterCode != null)
                {
                    // Each of these assignments re-enters OnChanged under a different property
                    // name, which the MeterCode check above ignores, so there is no recursion.
                    Description = MeterCode.Description;
                    MinimumCharge = MeterCode.MinimumCharge;
                    Surcharge = MeterCode.Surcharge;
                    UnitRate = MeterCode.UnitRate;
                }
                else
                {
                    // Description becomes an empty string here, not null.
                    Description = string.Empty;
                    MinimumCharge = decimal.Zero;
                    Surcharge = decimal.Zero;
                    UnitRate = decimal.Zero;
                }
            }
        }
    }
}
