/*
 * Stores one company's withholding-agent and taxpayer classification as an XPO persistent object
 * with a GUID key, and drives the XAF form around it. New records get defaults in
 * AfterConstruction. The category, classification and type fields post back as soon as they
 * change, so the appearance rules update while the user edits. OnChanged keeps the top-agent flag
 * in line with the category. DisplayName is computed from the stored name fields and is not itself
 * stored.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.BaseImpl;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using PelriNo.BO.GST;

namespace PelriNo.BO.Maint
{
    /// <summary>
    /// The two Appearance rules show the company name for non-individuals and the three name parts
    /// for individuals.
    /// </summary>
    [DevExpress.ExpressApp.DC.XafDefaultProperty("Classification")]
    [XafDisplayName("Company BIR Classification")]
    [Appearance("Classification_NonIndividual", 
                TargetItems="FirstName;MiddleName;LastName", 
                Criteria="Classification = 'NonIndividual'", 
                Visibility=ViewItemVisibility.Hide)]
    [Appearance("Classification_Individual", 
                TargetItems="CompanyName", 
                Criteria="Classification = 'Individual'", 
                Visibility=ViewItemVisibility.Hide)]
    public class CompanyBIRClassification : XPBaseObject
    {
        /// <summary>
        /// Each instance belongs to the given XPO session, which tracks and saves its changes.
        /// </summary>
        public CompanyBIRClassification(Session session) : base(session) { }
        /// <summary>
        /// Defaults for a new record: private agent, non-individual, non-VAT. These match the
        /// hidden fields, so a new record shows the company name.
        /// </summary>
        public override void AfterConstruction()
        {
            // Base setup runs first, so the defaults below are assigned through SetPropertyValue
            // on an initialized object.
            base.AfterConstruction();
            WACate = WithholdingAgentCategory.Private;
            Classification = TaxpayerClassification.NonIndividual;
            TaxpayerType = TaxpayerType.NonVAT;
        }
        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            // The base call handles XPO's own change tracking. The rule below then changes a
            // second property, which raises its own change notification.
            base.OnChanged(propertyName, oldValue, newValue);
            // A government withholding agent is never a top withholding agent. Switching to
            // Government clears the flag, and the appearance rule on the property locks it.
            if(propertyName == "WACate")
            {
                // Only a switch to Government acts here. Switching back to Private leaves the flag
                // false until the user sets it again.
                if (WACate == WithholdingAgentCategory.Government)
                    IsTopWithholdingAgent = false;
            }
        }
        Guid _Id;
        /// <summary>
        /// Key(true) lets XPO generate the GUID, so nothing assigns it here and it is hidden in
        /// both views.
        /// </summary>
        [Key(true)]

        [VisibleInListView(false), VisibleInDetailView(false)]
        public Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue<Guid>(nameof(Id), ref _Id, value); }
        }
        WithholdingAgentCategory _WACate;
        [ToolTip("Category of Withholding Agent")]
        [XafDisplayName("Category")]
        [ImmediatePostData]
        public WithholdingAgentCategory WACate
        {
            get { return _WACate; }
            // The setter's change notification is what reaches OnChanged. With ImmediatePostData,
            // the Government reset happens as the user picks the value, not only on save.
            set { SetPropertyValue<WithholdingAgentCategory>(nameof(WACate), ref _WACate, value); }
        }
        TaxpayerClassification _Classification;
        [ToolTip("Taxpayer Classification")]
        [ImmediatePostData]
        public TaxpayerClassification Classification
        {
            get { return _Classification; }
            // Together with ImmediatePostData, this change lets the class-level appearance rules
            // swap the company-name and personal-name fields right away. Their criteria compare
            // against the enum member names.
            set { SetPropertyValue<TaxpayerClassification>(nameof(Classification), ref _Classification, value); }
        }
        TaxpayerType _TaxpayerType;
        [ToolTip("Taxpayer Type")]
        [ImmediatePostData]
        public TaxpayerType TaxpayerType
        {
            get { return _TaxpayerType; }
            // Defaults to NonVAT for new records. No rule in this class depends on it.
            set { SetPropertyValue<TaxpayerType>(nameof(TaxpayerType), ref _TaxpayerType, value); }
        }
        string _CompanyName;

        [VisibleInListView(false)]
        [Size(150)]
        public string CompanyName
        {
            get { return _CompanyName; }
            // Size caps the column at 150 characters. This is the only name shown while the
            // classification is NonIndividual.
            set { SetPropertyValue(nameof(CompanyName), ref _CompanyName, value); }
        }

        /// <summary>
        /// Each personal name part is capped at 30 characters and hidden while the classification
        /// is NonIndividual.
        /// </summary>
        string _LastName;

        [VisibleInListView(false)]
        [Size(30)]
        public string LastName
        {
            get { return _LastName; }
            set { SetPropertyValue(nameof(LastName), ref _LastName, value); }
        }

        string _FirstName;

        [VisibleInListView(false)]
        [Size(30)]
        public string FirstName
        {
            get { return _FirstName; }
            set { SetPropertyValue(nameof(FirstName), ref _FirstName, value); }
        }

        string _MiddleName;

        [VisibleInListView(false)]
        [Size(30)]
        public string MiddleName
        {
            get { return _MiddleName; }
            set { SetPropertyValue(nameof(MiddleName), ref _MiddleName, value); }
        }
        /// <summary>
        /// For a non-individual this uses CompanyName. Otherwise the name parts are joined with
        /// spaces, so an empty middle name leaves a double space, e.g. "Ana  Cruz".
        /// </summary>
        [PersistentAlias("Iif(Classification = 'NonIndividual', CompanyName, concat(FirstName, ' ', MiddleName, ' ', LastName))")]
        [VisibleInDetailView(false)]
        public string DisplayName
        {
            // EvaluateAlias evaluates the alias expression against the current field values, so it
            // reflects unsaved edits. For a non-individual with no company name, it returns null.
            get { return EvaluateAlias("DisplayName") as string; }
        }
        bool _IsTopWithholdingAgent;
        /// <summary>
        /// The appearance rule only disables the box on the form. Code that sets the value directly
        /// is not checked; the only reset is the one in OnChanged when WACate changes.
        /// </summary>
        [VisibleInListView(false)]
        [XafDisplayName("Top Withholding Agent")]
        [ImmediatePostData]
        [Appearance("IsTopWithholdingAgent_Enabled", Enabled = false, Criteria ="WACate = 'Government'")]
        public bool IsTopWithholdingAgent
        {
            get { return _IsTopWithholdingAgent; }
            set { SetPropertyValue(nameof(IsTopWithholdingAgent), ref _IsTopWithholdingAgent, value); }
        }
    }
}
