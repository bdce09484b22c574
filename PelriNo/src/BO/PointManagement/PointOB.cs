/*
 * Holds a customer's opening point balance as a stored record with an automatically generated Guid
 * key. Each record links to one customer account and keeps a member-since date and a starting
 * number of points. The customer's company name is computed for display and is never stored. The
 * constructor and both overrides only call the base class and add no logic.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.XtraReports.UI;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Maint;
using PelriNo.BO.Stock;
using PelriNo.Sys;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.ValidationRules;

namespace PelriNo.BO.PointManagement {
    [NavigationItem("PointManagement")]
    [SysaVelModule(ModuleValue.PointManagement)]
    [DefaultPermissions("Read")]
    [ImageName("BO_OpeningBalance")]
    [System.ComponentModel.DisplayName("Points O/B")]
    [Country("PH;MM;VN;TH;LA;KH;ID;US;MY")]
    public class PointOB : XPBaseObject {
        public PointOB(Session session)
            : base(session) {
        }
        /// <summary>
        /// Only the base call runs here, so a property change gets the standard change notification
        /// and no extra handling.
        /// </summary>
        protected override void OnChanged(string propertyName, Object oldValue, Object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
        }

        public override void AfterConstruction() {
            base.AfterConstruction();
        }

        #region Properties
        private Guid fId;
        /// <summary>
        /// Passing true to Key lets the persistence layer generate the Guid, so no code here has to
        /// assign Id.
        /// </summary>
        [Browsable(false), VisibleInListView(false), VisibleInDetailView(false)]
        [Key(true)]
        public Guid Id {
            get { return fId; }
            set { SetPropertyValue(nameof(Id), ref fId, value); }
        }

        private Debtors fDebtor;
        /// <summary>
        /// Only one opening balance may exist for each customer. A second record for the same
        /// customer fails validation.
        /// </summary>
        [XafDisplayName("Account #"), RuleUniqueValue()]
        public Debtors Debtor {
            get { return fDebtor; }
            set {
                SetPropertyValue(nameof(Debtor), ref fDebtor, value);
            }
        }

        /// <summary>
        /// Name is worked out again on every read from Debtor and never saved, so it always follows
        /// the linked customer's current company name.
        /// </summary>
        [NonPersistent]
        public string Name {
            get {
                // Without a customer it gives an empty string, so views show a blank and do not
                // fail on a null customer.
                if (Debtor != null)
                    return Debtor.CompanyName;
                else
                    return string.Empty;
            }
        }

        private DateTime fMemberSinceDate;
        [RuleRequiredField]
        [XafDisplayName("Member Since")]
        [ModelDefault("Width", "50")]
        [NonCloneable, ImmediatePostData]
        [ExcelTemplateMember()]
        [EditorAlias("DocDatePropertyEditor")]
        public DateTime MemberSinceDate {
            get { return fMemberSinceDate; }
            set { SetPropertyValue(nameof(MemberSinceDate), ref fMemberSinceDate, value); }
        }

        private decimal fPoints;
        /// <summary>
        /// No validation rule applies to Points, so zero and negative balances are accepted.
        /// </summary>
        public decimal Points {
            get { return fPoints; }
            set { SetPropertyValue(nameof(Points), ref fPoints, value); }
        }
        #endregion
    }
}
