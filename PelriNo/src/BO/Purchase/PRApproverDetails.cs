/*
 * Stores one detail row that links a user id string to a parent approver record. The parent owns
 * these rows through an aggregated collection under the same association name, so they are edited
 * and deleted along with it. This class carries the same purchase and manager permission
 * attributes as its parent.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using PelriNo.Attributes;
using PelriNo.Sys.Security;

namespace PelriNo.BO.Purchase
{
    [ProcessCurrentObject(false)]
    [PurchasePermissions]
    [ManagerPermissions("Navigate;Read")]
    public class PRApproverDetails : XPBaseObject
    {
        public PRApproverDetails(Session session) : base(session) { }

        public override void AfterConstruction() { base.AfterConstruction(); }


        private Guid fId;
        /// <summary>
        /// Key(true) tells XPO to generate the Guid itself when the object is first saved.
        /// </summary>
        [Key(true)]
        public Guid Id
        {
            get => fId;
            set => SetPropertyValue(nameof(Id), ref fId, value);
        }


        private PRApprovers fPRApprover;
        /// <summary>
        /// The association name must match the one on PRApprovers.PRApproverDetailsCollection
        /// exactly, or XPO cannot pair the two ends; the reference is stored in column
        /// PRApproverId.
        /// </summary>
        [Association("PRApproverDetailsReferencesPRApprovers")]
        [Persistent("PRApproverId")]
        public PRApprovers PRApprover
        {
            get => fPRApprover;
            set => SetPropertyValue(nameof(PRApprover), ref fPRApprover, value);
        }

        private string fApproverUserId;
        /// <summary>
        /// This is kept as a plain string with no SystemUser lookup, unlike the parent's
        /// ApproverUser property.
        /// </summary>
        public string ApproverUserId
        {
            get => fApproverUserId;
            set => SetPropertyValue(nameof(ApproverUserId), ref fApproverUserId, value);
        }
    }
}
