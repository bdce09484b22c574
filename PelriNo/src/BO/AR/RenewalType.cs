/*
 * Defines a persisted renewal price entry identified by the pair of Type and Package, and that
 * pair must be unique when saved. Charges and ChargesPerUser are the base amounts that
 * RenewalTypeItem's default formula reads. The two formula flags decide whether items linked to
 * this type use that default formula or their own custom one. New objects start on the default
 * formula, and OnChanged keeps the two flags opposite each other.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base.General;
using DevExpress.ExpressApp;
using PelriNo.Sys;

namespace PelriNo.BO.AR
{
    [NavigationItem("AR")]
    [XafDefaultProperty("Type")]
    [ModelDefault("IsCloneable", "True")]
    [DefaultClassOptions]
    [System.ComponentModel.DisplayName("Renewal Types")]
    [Persistent("RenewalTypes"), VisibleInReports]
    [RuleCombinationOfPropertiesIsUnique("RuleTypeUniqueWithPackage", DefaultContexts.Save, "Type, Package")]
    [ImageName("DocumentMap")]
    [SysaVelModuleV3(ModuleValue3.POSService)]
    public class RenewalType : XPBaseObject
    {
        public RenewalType(Session session)
            : base(session)
        {
        }

		public override void AfterConstruction()
		{
			base.AfterConstruction();
            UseDefaultFormula = true;
            UseCustomFormula = false;
        }

        /// <summary>
        /// Mirrors each flag into the other. Setting UseCustomFormula to true sets
        /// UseDefaultFormula to false, which re-enters here and sets UseCustomFormula to true
        /// again; that value is unchanged, so SetPropertyValue raises no further change and the
        /// chain stops.
        /// </summary>
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
		{
			base.OnChanged(propertyName, oldValue, newValue);
            if (propertyName == nameof(UseDefaultFormula))
                UseCustomFormula = !UseDefaultFormula;
            else if (propertyName == nameof(UseCustomFormula))
                UseDefaultFormula = !UseCustomFormula;
        }

        /// <summary>
        /// Integer key with auto-generation, hidden from the UI.
        /// </summary>
        [DevExpress.Xpo.Key(true), System.ComponentModel.Browsable(false)]
        public int Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        [Size(50), DevExpress.Persistent.Base.EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
		[RuleRequiredField]
        public string Type
        {
            get { return fType; }
            set { SetPropertyValue(nameof(Type), ref fType, value); }
        }

        [Size(50), DevExpress.Persistent.Base.EditorAlias("SysaVelPredefinedValuesPropertyEditor")]
		[RuleRequiredField]
		public string Package
        {
            get { return fPackage; }
            set { SetPropertyValue(nameof(Package), ref fPackage, value); }
        }

        /// <summary>
        /// Base price stored with two decimals; the default formula on RenewalTypeItem charges this
        /// amount for the first user.
        /// </summary>
        [DbType("decimal(28,2)")]
        public decimal Charges
        {
            get { return fCharges; }
            set { SetPropertyValue(nameof(Charges), ref fCharges, value); }
        }

        /// <summary>
        /// Price per additional user: an item with 3 users adds 2 times this amount to Charges.
        /// </summary>
        [DbType("decimal(28,2)")]
        [XafDisplayName("User/Charges")]
        public decimal ChargesPerUser
        {
            get { return fChargesPerUser; }
            set { SetPropertyValue(nameof(ChargesPerUser), ref fChargesPerUser, value); }
        }

        [XafDisplayName("Default Formula")]
        [ImmediatePostData]
        public bool UseDefaultFormula
        {
            get { return fUseDefaultFormula; }
            set { SetPropertyValue(nameof(UseDefaultFormula), ref fUseDefaultFormula, value); }
        }

        [XafDisplayName("DIY Formula")]
        [ImmediatePostData]
        public bool UseCustomFormula
        {
            get { return fUseCustomFormula; }
            set { SetPropertyValue(nameof(UseCustomFormula), ref fUseCustomFormula, value); }
        }

        #region Declarations
        private int fId;
        private string fType;
        private string fPackage;
        private decimal fCharges;
        private decimal fChargesPerUser;
        private bool fUseDefaultFormula;
        private bool fUseCustomFormula;
        #endregion
    }
}
