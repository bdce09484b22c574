/*
 * Persists one commission rate for a sales person against a sales target description, as a child
 * row of SalesPersons through the named association. Validation requires the combination of sales
 * person, description and rate to be unique. Imports match existing rows on the sales person's
 * staff code, description and rate. The Id and Pos members are hidden from both views.
 */
using PelriNo.Sys;

using PelriNo.Sys.Security;
using DevExpress.ExpressApp.DC;
using PelriNo.Attributes;
using PelriNo.Sys.Interfaces;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;


namespace PelriNo.BO.AR
{
    [RuleCombinationOfPropertiesIsUnique("SalesPerson;SalesTargetDescription;Rate")]
    [ImportCompoundKey("SalesPerson.StaffCode,SalesTargetDescription,Rate")]
    [MasterMember("SalesPerson")]
    [SalesPermissions,ManagerPermissions("Navigate;Read")]
    public class SalesTargetCommissionRate : XPLiteObject, IPosition
    {
        
        public SalesTargetCommissionRate(Session session) : base(session) { }
        /// <summary>
        /// Only the base call runs, so a new row starts with Rate 0 and a null sales person and
        /// description.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Stored in column SalesPersonId and hidden in both views; MasterMember names this
        /// reference as the link to the parent.
        /// </summary>
        [Persistent("SalesPersonId"), Association("SalesTargetCommissionRateReferencesSalesPersons"), VisibleInListView(false), VisibleInDetailView(false)]
        public SalesPersons SalesPerson
        {
            get { return GetPropertyValue<SalesPersons>("SalesPerson"); }
            set { SetPropertyValue<SalesPersons>("SalesPerson", value); }
        }

        [Persistent("SalesTargetDescription"), VisibleInDetailView(false)]
        public string SalesTargetDescription
        {
            get { return GetPropertyValue<string>("SalesTargetDescription"); }
            set { SetPropertyValue<string>("SalesTargetDescription",value); }
        }

        /// <summary>
        /// The column is CommissionRate, so SQL or reports on the table see that name rather than
        /// Rate.
        /// </summary>
        [Persistent("CommissionRate"), EditorAlias("AgentCommissionRatePropertyEditor"), VisibleInDetailView(false)]
        public decimal Rate
        {
            get { return GetPropertyValue<decimal>("Rate"); }
            set { SetPropertyValue<decimal>("Rate",value); }
        }

        int fId;
        /// <summary>
        /// Key(true) makes the database generate the Id when the row is first saved.
        /// </summary>
        [Key(true), VisibleInDetailView(false), VisibleInListView(false)]
        public int Id
        {
            get
            {
                return fId;
            }
            set
            {
                SetPropertyValue<int>("Id", ref fId, value);

            }
        }

        /// <summary>
        /// Unlike the other properties, which XPO keeps in its own value store, Pos and Id keep
        /// their values in private fields passed to SetPropertyValue by ref.
        /// </summary>
        int fPos;
        [VisibleInDetailView(false), VisibleInListView(false)]
        public int Pos
        {
            get
            {
                return fPos;
            }
            set
            {
                SetPropertyValue<int>("Pos", ref fPos, value);

            }
        }
    }
}
