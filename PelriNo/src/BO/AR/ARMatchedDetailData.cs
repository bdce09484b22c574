/*
 * Persists one matched line under an ARMatchedData parent, in table ARMatchedDetail, linked
 * through the ARMatchedId column of the ARMatchedData-Details association. Each line names the
 * paid-for document by Guid, detail Guid, type and code. It also carries the paid amount in
 * document and local currency, a payment code and a GL account. A new line gets its Guid key in
 * AfterConstruction. PayTotalAmount is a read-only figure that is filled lazily on first read and
 * held in a nullable cache.
 */
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using PelriNo.BO.GL;
using PelriNo.Interfaces;
using DevExpress.Data.Filtering;
using PelriNo.Common;

namespace PelriNo.BO.AR
{
    [Persistent("ARMatchedDetail")]
    [ImageName("Info")]
    public class ARMatchedDetailData : XPBaseObject, IMatchedDetailData
    {
        System.Guid fId;
        /// <summary>
        /// Key(true) lets XPO generate the key, but AfterConstruction already fills it, so the Id
        /// is known before the first save.
        /// </summary>
        [DevExpress.Xpo.Key(true)]
        [VisibleInListView(false)]
        public System.Guid Id
        {
            get { return fId; }
            set { SetPropertyValue("Id", ref fId, value); }
        }
        ARMatchedData fARMatchedData;
        /// <summary>
        /// This is the owning header. The association pairs this reference with the parent's
        /// ARMatchedData-Details collection, and the value is stored in column ARMatchedId.
        /// </summary>
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        [VisibleInDetailView(false)]
        [Association("ARMatchedData-Details"), Persistent("ARMatchedId")]
        public ARMatchedData ARMatchedData
        {
            get { return fARMatchedData; }
            set
            {
                SetPropertyValue("ARMatchedData", ref fARMatchedData, value);
            }
        }
        System.Guid fPayForId;
        [VisibleInListView(false)]
        public System.Guid PayForId
        {
            get { return fPayForId; }
            set { SetPropertyValue("PayForId", ref fPayForId, value); }
        }
        decimal fPayAmount;
        public decimal PayAmount
        {
            get { return fPayAmount; }
            set { SetPropertyValue("PayAmount", ref fPayAmount, value); }
        }
        decimal fPayAmountLocal;
        public decimal PayAmountLocal
        {
            get { return fPayAmountLocal; }
            set { SetPropertyValue("PayAmountLocal", ref fPayAmountLocal, value); }
        }
        /// <summary>
        /// Null means the total has not been computed yet; the getter fills it once and later reads
        /// reuse it.
        /// </summary>
        decimal? fPayTotalAmount;
        [NonPersistent]
        [VisibleInListView(false)]
        public decimal PayTotalAmount
        {
            get
            {
                // Only lines already loaded from storage trigger the lookup. For a new, unsaved
                // line the cache stays null and every read returns 0. Once set, the value is not
                // recomputed if PayForId changes later.
                if (!fPayTotalAmount.HasValue && !Session.IsNewObject(this)) GetPayDocDetails(this.PayForId);
                return fPayTotalAmount.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Fills the cache with 0, so PayTotalAmount reads 0 for stored lines as well as new ones.
        /// </summary>
        void GetPayDocDetails(System.Guid id)
        {
            fPayTotalAmount = 0;
        }

        /// <summary>
        /// Held only in memory: NonPersistent keeps it out of the table, so it is null again after
        /// the line is reloaded. Its backing field is declared further down.
        /// </summary>
        [NonPersistent]
        public ITaxableAccountDetailItem TaxableAccountDetailItem
        {
            get { return fTaxableAccountDetailItem; }
            set { SetPropertyValue("TaxableAccountDetailItem", ref fTaxableAccountDetailItem, value); }
        }

        System.Guid fPayForDocDetailId;
        public System.Guid PayForDocDetailId
        {
            get { return fPayForDocDetailId; }
            set { SetPropertyValue("PayForDocDetailId", ref fPayForDocDetailId, value); }
        }

        string fPayForType;
        public string PayForType
        {
            get { return fPayForType; }
            set { SetPropertyValue("PayForType", ref fPayForType, value); }
        }

        GLAccount fGLAccount;
        public GLAccount GLAccount
        {
            get { return fGLAccount; }
            set { SetPropertyValue("GLAccount", ref fGLAccount, value); }
        }

        ITaxableAccountDetailItem fTaxableAccountDetailItem;

        public ARMatchedDetailData(Session session) : base(session) { }

        /// <summary>
        /// Runs only for lines created in code, not for lines loaded from the database, so a stored
        /// Id is never overwritten.
        /// </summary>
        public override void AfterConstruction()
        {
            Id = System.Guid.NewGuid();
            base.AfterConstruction();
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();
        }

        protected override void OnSaving()
        {
            base.OnSaving();
        }

        string fPaymentCode;

        public string PaymentCode
        {
            get { return fPaymentCode; }
            set { SetPropertyValue("PaymentCode", ref fPaymentCode, value); }
        }

        string fPayForCode;
        public string PayForCode
        {
            get { return fPayForCode; }
            set { SetPropertyValue("PayForCode", ref fPayForCode, value); }
        }

        /// <summary>
        /// Writes the field directly instead of through SetPropertyValue, so no property-change
        /// notification is raised for PayForId.
        /// </summary>
        public ARMatchedDetailData(Session session, System.Guid DocPayForId) : base(session)
        {
            fPayForId = DocPayForId;
        }
    }
}
