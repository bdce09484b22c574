/*
 * Holds one detail line of an APCN. Most line behaviour comes from APDocDetail, while this class
 * links the line to its parent and supplies what the base asks of it. The parent supplies both the
 * deferred-VAT decision and the tax-field disabling rule.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.Attributes;
using PelriNo.BO.AR;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Inventory;
using PelriNo.BO.SharedPart;
using PelriNo.Common;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;

namespace PelriNo.BO.AP
{
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.None)]
    [System.ComponentModel.DisplayName("Supplier Credit Note Detail")]
    [ProcessCurrentObject(true)]
    [PurchasePermissions()]
    [ManagerPermissions("Navigate;Read")]
    [Appearance("IsNonTaxInvoice_DisableTax", Enabled = false, FontColor = "Gray", Criteria = "APCN.IsNonTaxInvoice = True", TargetItems = "TaxCode;WTaxCode;")]
    public class APCNDetails : APDocDetail, IPosition
    {
        public APCNDetails(Session session) : base(session)
        { }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Lets the base class reach the parent through the APDoc type. Assigning a master that is
        /// not an APCN stores null because of the `as` cast.
        /// </summary>
        protected override APDoc MasterObject { get => this.APCN; set => this.APCN = value as APCN; }

        [VisibleInListView(false),VisibleInDetailView(false),ExcelTemplateMember]
        public string Reason
        {
            // Stored through the generic property bag instead of a backing field. The attributes
            // hide it in list and detail views.
            get => GetPropertyValue<string>(nameof(Reason));
            set => SetPropertyValue(nameof(Reason), value);
        }

        /// <summary>
        /// Owning side of the APCN.Details association, stored in the APCNId column.
        /// </summary>
        [Association(typeof(APCN)), Persistent("APCNId"), VisibleInListView(false), VisibleInLookupListView(false), VisibleInDetailView(false)]
        public APCN APCN
        {
            get
            {
                return fAPCN;
            }
            set
            {
                SetPropertyValue<APCN>(nameof(APCN), ref fAPCN, value);
            }
        }
        APCN fAPCN;

        /// <summary>
        /// Reads the flag from the parent, so a line must be attached to an APCN before this is
        /// called.
        /// </summary>
        protected override bool IsDeferredVATTransaction ()
         => this.APCN.IsDeferredVAT;
    }
}
