/*
 * Links a matched AP record to one detail line of the paid-for document, identified by PayForId,
 * PayForDocDetailId and PayForType. It carries the paid amount in document and local currency and
 * an in-memory taxable detail item. PayTotalAmount is computed lazily and cached in a nullable
 * field. The class has no access modifier, so it is internal to its assembly.
 */
using DevExpress.Xpo;
using System;
using PelriNo.Interfaces;
using PelriNo.Sys;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ConditionalAppearance;
using PelriNo.Sys.Attributes;
using PelriNo.Sys.Security;
using PelriNo.BO.Others;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.Base;
using PelriNo.Helpers;
using PelriNo.Exceptions;
using PelriNo.Common;

namespace PelriNo.BO.AP
{
    #region APMatchedDetailData

    class APMatchedDetailData : XPBaseObject,IMatchedDetailData
    {
        public APMatchedDetailData(Session session) : base(session) { }

        /// <summary>
        /// Gives each new instance its own Guid key.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = Guid.NewGuid();
            base.AfterConstruction();
        }

        /// <summary>
        /// Writes the field directly, so no change notification is raised for PayForId.
        /// </summary>
        public APMatchedDetailData(Session session, Guid docPayForId) : base(session)
        {
            fPayForId = docPayForId;
        }

        private Guid fId;
        [Key(true)]
        [VisibleInListView(false)]
        public Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }

        private Guid fPayForId;
        [VisibleInListView(false)]

        public Guid PayForId
        {
            get { return fPayForId; }
            set { SetPropertyValue("PayForId", ref fPayForId, value); }
        }

        private decimal fPayAmount;

        public decimal PayAmount
        {
            get { return fPayAmount; }
            set { SetPropertyValue("PayAmount", ref fPayAmount, value); }
        }

        private decimal fPayAmountLocal;

        public decimal PayAmountLocal
        {
            get { return fPayAmountLocal; }
            set { SetPropertyValue("PayAmountLocal", ref fPayAmountLocal, value); }
        }

        /// <summary>
        /// Nullable so that "not loaded yet" is distinct from a loaded value of 0.
        /// </summary>
        private decimal? fPayTotalAmount;
        [NonPersistent]
        [VisibleInListView(false)]

        public decimal PayTotalAmount
        {
            get
            {
                // Only saved objects trigger loading; new objects read 0.
                if (fPayTotalAmount == null && !Session.IsNewObject(this))
                    GetPayDocDetails(PayForId);
                return fPayTotalAmount ?? 0;
            }
        }

        /// <summary>
        /// Fills the cache with 0, so later reads of PayTotalAmount do not call it again.
        /// </summary>
        private void GetPayDocDetails(Guid id)
        {
            fPayTotalAmount = default(decimal);
        }

        /// <summary>
        /// Persisted as APMatchedId and hidden in every view. Unlike its sibling rows, it is not
        /// declared as an association.
        /// </summary>
        private APMatchedData fAPMatchedData;
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [Persistent("APMatchedId")]
        public APMatchedData APMatchedData
        {
            get { return fAPMatchedData; }
            set { SetPropertyValue("APMatchedData", ref fAPMatchedData, value); }
        }

        /// <summary>
        /// Kept only in memory; it is empty again whenever the object is reloaded.
        /// </summary>
        private ITaxableAccountDetailItem fTaxableAccountDetailItem;
        [NonPersistent]
        public ITaxableAccountDetailItem TaxableAccountDetailItem
        {
            get { return fTaxableAccountDetailItem; }
            set { SetPropertyValue("TaxableAccountDetailItem", ref fTaxableAccountDetailItem, value); }
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
        }

        protected override void OnSaving()
        {
            base.OnSaving();
        }

        /// <summary>
        /// Together with PayForType, identifies which detail line of the paid-for document this row
        /// covers.
        /// </summary>
        private Guid fPayForDocDetailId;

        public Guid PayForDocDetailId
        {
            get { return fPayForDocDetailId; }
            set { SetPropertyValue("PayForDocDetailId", ref fPayForDocDetailId, value); }
        }

        private string fPayForType;

        public string PayForType
        {
            get { return fPayForType; }
            set { SetPropertyValue("PayForType", ref fPayForType, value); }
        }

    }
    #endregion
}
