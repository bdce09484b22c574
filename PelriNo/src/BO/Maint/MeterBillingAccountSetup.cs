/*
 * Maintenance record that ties a meter code to a required GL account and to the amounts billed
 * against it: a minimum charge, a surcharge and a per-unit rate. Apart from Oid, each property
 * keeps its value in XPO's internal property store through GetPropertyValue and SetPropertyValue,
 * with no backing field. Records are shown and referenced by MeterCode, and RuleObjectNotInUse is
 * applied to the whole class.
 */
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.GL;
using PelriNo.BO.Others;
using PelriNo.Sys;
using PelriNo.ValidationRules;
using System;

namespace PelriNo.BO.Maint
{
    [NavigationItem("Maintenance")]
    [ImageName("BO_COA")]
    [SysaVelModuleV2(ModuleValue2.CustomerMeter)]
    [System.ComponentModel.DefaultProperty("MeterCode")]
    [FriendlyKeyProperty("MeterCode")]
    [RuleObjectNotInUse()]
    public class MeterBillingAccountSetup : XPBaseObject
    {
        public MeterBillingAccountSetup(Session session) : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// An auto-property with its own backing field, unlike the store-based properties below; it
        /// maps to column OID, XPO generates it on save, and it is hidden in both list and detail
        /// views.
        /// </summary>
        [Key(AutoGenerate = true), Persistent("OID")]
        [VisibleInListView(false)]
        [VisibleInDetailView(false)]
        public int Oid { get; set; }

        [Size(20)]
        [ExcelTemplateMember]
        public string MeterCode { get => GetPropertyValue<string>("MeterCode"); set => SetPropertyValue<string>("MeterCode", value); }

        [ExcelTemplateMember]
        public string Description { get => GetPropertyValue<string>("Description"); set => SetPropertyValue<string>("Description", value); }

        /// <summary>
        /// The lookup offers only active accounts that are not sub-accounts and whose
        /// SpecialAccount is either null or one of the listed ids. The account fields of
        /// PostingAccountGroups use the same filter. RuleRequiredField blocks saving while no
        /// account is set.
        /// </summary>
        [VisibleInListView(false)]
        [DataSourceCriteria("IsActive = True AND IsSubAccount = False AND (SpecialAccount Is Null OR SpecialAccount.Id In(1, 3, 4, 5, 9, 11, 13))")]
        [RuleRequiredField]
        [ExcelTemplateMember]
        [Persistent("GLAccountId")]
        [DisplayName("Account Code")]
        public GLAccount GLAccount { get => GetPropertyValue<GLAccount>("GLAccount"); set => SetPropertyValue<GLAccount>("GLAccount", value); }

        /// <summary>
        /// Charges are stored with two decimal places. UnitRate below keeps eight, so a rate such
        /// as 0.12345678 fits its column, while a charge written to that precision would not.
        /// </summary>
        [DbType("decimal(28, 2)")]
        [ExcelTemplateMember]
        public Decimal MinimumCharge { get => GetPropertyValue<Decimal>("MinimumCharge"); set => SetPropertyValue<Decimal>("MinimumCharge", value); }

        [DbType("decimal(28, 2)")]
        [ExcelTemplateMember]
        public Decimal Surcharge { get => GetPropertyValue<Decimal>("Surcharge"); set => SetPropertyValue<Decimal>("Surcharge", value); }

        [DbType("decimal(28, 8)")]
        [ExcelTemplateMember]
        public decimal UnitRate { get => GetPropertyValue<decimal>("UnitRate"); set => SetPropertyValue<decimal>("UnitRate", value); }
    }
}
