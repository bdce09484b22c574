/*
 * PurchaseTransferLink is an XPO record that ties an amount in base units to one source detail
 * line: a purchase requisition detail, a purchase order detail or a goods received note detail.
 * When a link is linked to a source, SourceKey is set to that detail's key. When a link is saved
 * or deleted, it adds up TransferredBaseUnit over every link on the same detail and writes the
 * total into the detail's Transferred. Balance works out how much of the source is left for this
 * link, leaving this link out of the sum. Serialize stores only the detail keys and the amount as
 * JSON, and Deserialize finds those details again through LinkSource. PurchaseTransferPath follows
 * the TransferLink chain of detail lines backwards to find the order and requisition a link came
 * from.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using Newtonsoft.Json;
using PelriNo.BO.Purchase;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using PelriNo.Sys.Security;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.BO.Inventory
{
    [PurchasePermissions, ManagerPermissions("Navigate;Read")]
    public class PurchaseTransferLink : XPBaseObject, IInventoryTransferLink, IKivSerializable
    {
        /// <summary>
        /// Backing fields; _FromPurchaseRequisitionDetail and _FromPurchaseOrderDetail back the
        /// PurchaseRequisitionDetail and PurchaseOrderDetail properties.
        /// </summary>
        private PurchaseRequisitionDetails _FromPurchaseRequisitionDetail;
        private PurchaseOrderDetails _FromPurchaseOrderDetail;
        private GoodsReceivedNoteDetails _GoodsReceivedNoteDetail;
        private System.Guid _Id;
        /// <summary>
        /// Holds the key of the linked detail, so Balance can filter links by one Guid whichever of
        /// the three references is set.
        /// </summary>
        private System.Guid _SourceKey;
        /// <summary>
        /// Not persisted; TransferPath creates it on first access.
        /// </summary>
        private PurchaseTransferPath _TransferPath;
        private decimal _TransferredBaseUnit;

        public PurchaseTransferLink(Session session) : base(session) { }

        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public decimal Balance
        {
            get
            {
                // The source is picked in the order requisition, then order, then goods received
                // note; with no source the balance is 0.
                var source = GetSourceDetail();
                if (source != null)
                {
                    decimal transferred = 0;
                    decimal balance = 0;
                    // All three detail kinds are read through IInventoryTransferFrom for their Qty
                    // and UOM; a detail with no UOM leaves the balance at 0.
                    var detailQty = (IInventoryTransferFrom)source;
                    if (detailQty.UOM != null)
                    {
                        var sourceId = (System.Guid)Session.GetKeyValue(source);
                        // QueryInTransaction also sees changes in this session that are not yet
                        // committed, and this link is left out, so the result is what remains for
                        // this link to use.
                        var links = (from links2 in Session.QueryInTransaction<PurchaseTransferLink>()
                                     where links2.Id != this.Id
                                     && links2.SourceKey == sourceId
                                     select links2).ToArray();
                        var largerTransferredBaseUnit = links.Sum(o => o.TransferredBaseUnit);
                        transferred = largerTransferredBaseUnit;
                        // Example: Qty 10 at a UOM rate of 12 gives 120 base units; if the other
                        // links total 50, the balance is 70. With no other links, Sum gives 0 and
                        // the balance is the whole 120.
                        balance = detailQty.UOM.Rate * detailQty.Qty - transferred;
                    }
                    return balance;
                }
                else
                    return 0;
            }
        }

        [Key(true)]
        public System.Guid Id
        {
            get { return _Id; }
            set { SetPropertyValue(nameof(Id), ref _Id, value); }
        }

        /// <summary>
        /// Returns the parent document of whichever detail is set, in the same order of preference
        /// as GetSourceDetail.
        /// </summary>
        public IDocBase SourceDocument
        {
            get
            {
                if (PurchaseRequisitionDetail != null)
                    return PurchaseRequisitionDetail.PurchaseRequisition;
                else if (PurchaseOrderDetail != null)
                    return PurchaseOrderDetail.PurchaseOrder;
                else if (GoodsReceivedNoteDetail != null)
                    return GoodsReceivedNoteDetail.GoodsReceivedNote;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets SourceDocument by evaluating it as an alias expression instead of calling the
        /// property directly.
        /// </summary>
        [PersistentAlias(nameof(SourceDocument)), System.ComponentModel.Browsable(false)]
        public IDocBase SourceDoc => (IDocBase)(EvaluateAlias(nameof(SourceDoc)));

        /// <summary>
        /// Indexed because Balance looks up links by SourceKey.
        /// </summary>
        [Indexed]
        public System.Guid SourceKey
        {
            get { return _SourceKey; }
            set { SetPropertyValue(nameof(SourceKey), ref _SourceKey, value); }
        }

        /// <summary>
        /// The amount this link moves, in base units; UpdateTransferred adds it into the source
        /// detail's Transferred.
        /// </summary>
        public decimal TransferredBaseUnit
        {
            get { return _TransferredBaseUnit; }
            set { SetPropertyValue(nameof(TransferredBaseUnit), ref _TransferredBaseUnit, value); }
        }

        /// <summary>
        /// Exposes XPO's IsDeleted flag through an alias expression.
        /// </summary>
        [PersistentAlias("IsDeleted")]
        public bool IsDeletedLink => (bool)(EvaluateAlias(nameof(IsDeletedLink)));

        /// <summary>
        /// Gathers the links that take their source from the details of doc, and adds the links
        /// held by doc's own detail lines when doc supports transfer by document.
        /// </summary>
        public static ICollection<PurchaseTransferLink> GetRelatedLinks(PurchaseBaseObject doc)
        {
            var uow = doc.Session;
            List<PurchaseTransferLink> result = new List<PurchaseTransferLink>();
            // A new document is skipped here because no stored link can point at its details yet;
            // the links on its detail lines are still added below.
            if (!uow.IsNewObject(doc))
            {
                // Any other PurchaseBaseObject type adds nothing at this step.
                if (doc is PurchaseRequisitions)
                {
                    result = (from links in uow.QueryInTransaction<PurchaseTransferLink>()
                              where links.PurchaseRequisitionDetail.PurchaseRequisition.Id == doc.Id
                              select links).ToList();
                }
                else if (doc is PurchaseOrders)
                {
                    result = (from links in uow.QueryInTransaction<PurchaseTransferLink>()
                              where links.PurchaseOrderDetail.PurchaseOrder.Id == doc.Id
                              select links).ToList();
                }
                else if (doc is GoodsReceivedNotes)
                {
                    result = (from links in uow.QueryInTransaction<PurchaseTransferLink>()
                              where links.GoodsReceivedNoteDetail.GoodsReceivedNote.Id == doc.Id
                              select links).ToList();
                }
            }

            // The links held on the detail lines are added whether or not doc is new; each one is
            // cast to PurchaseTransferLink.
            if (doc is ISupportInventoryTransferByDoc)
            {
                result.AddRange((from details in ((ISupportInventoryTransferByDoc)doc).Details.Where(o => o.TransferLink != null) select details.TransferLink).Cast<PurchaseTransferLink>().ToArray());
            }

            return result;
        }

        public override void AfterConstruction()
        {
            // Id is assigned before base.AfterConstruction runs.
            Id = System.Guid.NewGuid();
            base.AfterConstruction();
        }

        /// <summary>
        /// Returns the first detail reference that is set, in the order requisition, order, goods
        /// received note; returns null if none is set.
        /// </summary>
        public object GetSourceDetail()
        {
            if (PurchaseRequisitionDetail != null)
                return PurchaseRequisitionDetail;
            else if (PurchaseOrderDetail != null)
                return PurchaseOrderDetail;
            else if (GoodsReceivedNoteDetail != null)
                return GoodsReceivedNoteDetail;
            else
                return null;
        }

        /// <summary>
        /// Same choice as SourceDocument, but typed as object.
        /// </summary>
        public object GetSourceDocument()
        {
            if (PurchaseRequisitionDetail != null)
                return PurchaseRequisitionDetail.PurchaseRequisition;
            else if (PurchaseOrderDetail != null)
                return PurchaseOrderDetail.PurchaseOrder;
            else if (GoodsReceivedNoteDetail != null)
                return GoodsReceivedNoteDetail.GoodsReceivedNote;
            else
                return null;
        }

        /// <summary>
        /// Sets the reference that matches the detail's runtime type and copies that detail's Id
        /// into SourceKey; any other type, null included, leaves the link unchanged.
        /// </summary>
        public void LinkSource(object detail)
        {
            if (detail is PurchaseRequisitionDetails)
            {
                PurchaseRequisitionDetail = detail as PurchaseRequisitionDetails;
                SourceKey = PurchaseRequisitionDetail.Id;
            }
            else if (detail is PurchaseOrderDetails)
            {
                PurchaseOrderDetail = detail as PurchaseOrderDetails;
                SourceKey = PurchaseOrderDetail.Id;
            }
            else if (detail is GoodsReceivedNoteDetails)
            {
                GoodsReceivedNoteDetail = detail as GoodsReceivedNoteDetails;
                SourceKey = GoodsReceivedNoteDetail.Id;
            }
        }

        /// <summary>
        /// Only the first reference that is set gets updated. Its Transferred becomes the sum of
        /// TransferredBaseUnit over every link on that detail in this session, this link included.
        /// Example: links of 30 and 40 give Transferred = 70.
        /// </summary>
        public void UpdateTransferred()
        {
            if (PurchaseRequisitionDetail != null)
            {
                var links = (from links2 in this.Session.QueryInTransaction<PurchaseTransferLink>()
                             where links2.PurchaseRequisitionDetail.Id == PurchaseRequisitionDetail.Id
                             select links2).ToList();
                var largerTransferredBaseUnit = links.Sum(o => o.TransferredBaseUnit);
                PurchaseRequisitionDetail.Transferred = largerTransferredBaseUnit;
            }
            else if (PurchaseOrderDetail != null)
            {
                var links = (from links2 in this.Session.QueryInTransaction<PurchaseTransferLink>()
                             where links2.PurchaseOrderDetail.Id == PurchaseOrderDetail.Id
                             select links2).ToList();
                var largerTransferredBaseUnit = links.Sum(o => o.TransferredBaseUnit);
                PurchaseOrderDetail.Transferred = largerTransferredBaseUnit;
            }
            else if (GoodsReceivedNoteDetail != null)
            {
                var links = (from links2 in this.Session.QueryInTransaction<PurchaseTransferLink>()
                             where links2.GoodsReceivedNoteDetail.Id == GoodsReceivedNoteDetail.Id
                             select links2).ToList();
                var largerTransferredBaseUnit = links.Sum(o => o.TransferredBaseUnit);
                GoodsReceivedNoteDetail.Transferred = largerTransferredBaseUnit;
            }
        }

        /// <summary>
        /// Recalculates the source detail's total when this link is deleted, before the base
        /// deletion handling runs.
        /// </summary>
        protected override void OnDeleted()
        {
            UpdateTransferred();
            base.OnDeleted();
        }

        /// <summary>
        /// Recalculates before saving, so the detail's Transferred is saved in the same commit.
        /// </summary>
        protected override void OnSaving()
        {
            UpdateTransferred();
            base.OnSaving();
        }

        void IKivSerializable.Deserialize(string valueAsString)
        {
            // A null or empty string leaves the link as it is.
            if (string.IsNullOrEmpty(valueAsString)) return;
            var params2 = JsonConvert.DeserializeObject<PurchaseTransferLinkSerializableValues>(valueAsString);

            object detail = null;
            // Only the first key that is present is used. If that key finds no object, detail
            // stays null, LinkSource does nothing, and TransferredBaseUnit is still set.
            if (params2.PurchaseRequisitionDetail.HasValue)
            {
                detail = Session.GetObjectByKey<PurchaseRequisitionDetails>(params2.PurchaseRequisitionDetail);
            }
            else if (params2.PurchaseOrderDetail.HasValue)
            {
                detail = Session.GetObjectByKey<PurchaseOrderDetails>(params2.PurchaseOrderDetail);
            }
            else if (params2.GoodsReceivedNoteDetail.HasValue)
            {
                detail = Session.GetObjectByKey<GoodsReceivedNoteDetails>(params2.GoodsReceivedNoteDetail);
            }
            LinkSource(detail);
            TransferredBaseUnit = params2.TransferredBaseUnit;
        }

        string IKivSerializable.Serialize()
        {
            // A reference that is not set is written as a null key.
            PurchaseTransferLinkSerializableValues params2 = new PurchaseTransferLinkSerializableValues()
            {
                PurchaseRequisitionDetail = PurchaseRequisitionDetail?.Id,
                PurchaseOrderDetail = PurchaseOrderDetail?.Id,
                GoodsReceivedNoteDetail = GoodsReceivedNoteDetail?.Id,
                TransferredBaseUnit = TransferredBaseUnit
            };
            return JsonConvert.SerializeObject(params2);
        }

        /// <summary>
        /// Evaluates the requisition code if a requisition detail is set, else the order code if an
        /// order detail is set, else the goods received note code.
        /// </summary>
        [PersistentAlias("Iif(Not IsNull(PurchaseRequisitionDetail), PurchaseRequisitionDetail.PurchaseRequisition.PurchaseRequisitionCode, Iif(Not IsNull(PurchaseOrderDetail), PurchaseOrderDetail.PurchaseOrder.PurchaseOrderCode, GoodsReceivedNoteDetail.GoodsReceivedNote.GoodsReceivedNoteCode))"), System.ComponentModel.Browsable(false)]
        public string FromDocCode => EvaluateAlias(nameof(FromDocCode)) as string;

        public GoodsReceivedNoteDetails GoodsReceivedNoteDetail
        {
            get { return _GoodsReceivedNoteDetail; }
            set { SetPropertyValue(nameof(GoodsReceivedNoteDetail), ref _GoodsReceivedNoteDetail, value); }
        }
        public PurchaseOrderDetails PurchaseOrderDetail
        {
            get { return _FromPurchaseOrderDetail; }
            set { SetPropertyValue(nameof(PurchaseOrderDetail), ref _FromPurchaseOrderDetail, value); }
        }
        public PurchaseRequisitionDetails PurchaseRequisitionDetail
        {
            get { return _FromPurchaseRequisitionDetail; }
            set { SetPropertyValue(nameof(PurchaseRequisitionDetail), ref _FromPurchaseRequisitionDetail, value); }
        }

        /// <summary>
        /// Created lazily and kept for the life of this object; it reads the link's references live
        /// each time.
        /// </summary>
        [VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseTransferPath TransferPath {
            get {
                if (_TransferPath == null) _TransferPath = new PurchaseTransferPath(this);
                return _TransferPath;
            }
        }

        /// <summary>
        /// JSON shape used by Serialize and Deserialize: one nullable key for each kind of source
        /// detail, plus the amount.
        /// </summary>
        class PurchaseTransferLinkSerializableValues
        {
            public System.Guid? PurchaseRequisitionDetail { get; set; }
            public System.Guid? PurchaseOrderDetail { get; set; }
            public System.Guid? GoodsReceivedNoteDetail { get; set; }
            public decimal TransferredBaseUnit { get; set; }
        }
    }

    /// <summary>
    /// A helper that is not persisted and walks back from one link to the documents it came from.
    /// </summary>
    [DomainComponent]
    public class PurchaseTransferPath
    {
        #region Ctor
        private PurchaseTransferLink _TransferLink;
        public PurchaseTransferPath(PurchaseTransferLink transferLink)
        {
            this._TransferLink = transferLink;
        }
        #endregion

        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public GoodsReceivedNoteDetails FromGoodsReceivedNoteDetail
        {
            get
            {
                if (_TransferLink != null)
                    return _TransferLink.GoodsReceivedNoteDetail;
                return null;
            }
        }

        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseOrders FromPurchaseOrder {
            get {
                if (FromPurchaseOrderDetail != null)
                    return FromPurchaseOrderDetail.PurchaseOrder;
                return null;
            }
        }

        /// <summary>
        /// Returns the link's own order detail. If there is none, it goes one step back: the goods
        /// received note detail's own TransferLink, if that link points at an order detail.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseOrderDetails FromPurchaseOrderDetail
        {
            get
            {
                if (_TransferLink != null)
                {
                    if (_TransferLink.PurchaseOrderDetail != null)
                        return _TransferLink.PurchaseOrderDetail;
                    else if (_TransferLink.GoodsReceivedNoteDetail != null && _TransferLink.GoodsReceivedNoteDetail.TransferLink != null && _TransferLink.GoodsReceivedNoteDetail.TransferLink.PurchaseOrderDetail != null)
                        return _TransferLink.GoodsReceivedNoteDetail.TransferLink.PurchaseOrderDetail;
                }
                return null;
            }
        }

        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseRequisitions FromPurchaseRequisition
        {
            get
            {
                // Null when no requisition detail can be reached.
                if (FromPurchaseRequisitionDetail != null)
                    return FromPurchaseRequisitionDetail.PurchaseRequisition;
                return null;
            }
        }

        /// <summary>
        /// Checks in this order: the link's own requisition detail; the requisition on the
        /// TransferLink of the order detail found by FromPurchaseOrderDetail; the goods received
        /// note detail's link to a requisition; then a two-step route from goods received note to
        /// order to requisition.
        /// </summary>
        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public PurchaseRequisitionDetails FromPurchaseRequisitionDetail
        {
            get
            {
                if (_TransferLink != null)
                {
                    if (_TransferLink.PurchaseRequisitionDetail != null)
                        return _TransferLink.PurchaseRequisitionDetail;
                    var purchaseOrderDetail = FromPurchaseOrderDetail;
                    if (purchaseOrderDetail != null && purchaseOrderDetail.TransferLink != null && purchaseOrderDetail.TransferLink.PurchaseRequisitionDetail != null)
                        return purchaseOrderDetail.TransferLink.PurchaseRequisitionDetail;
                    var goodsReceivedNoteDetail = FromGoodsReceivedNoteDetail;
                    if (goodsReceivedNoteDetail != null && goodsReceivedNoteDetail.TransferLink != null)
                    {
                        if (goodsReceivedNoteDetail.TransferLink.PurchaseRequisitionDetail != null)
                            return goodsReceivedNoteDetail.TransferLink.PurchaseRequisitionDetail;
                        else if (goodsReceivedNoteDetail.TransferLink.PurchaseOrderDetail != null && goodsReceivedNoteDetail.TransferLink.PurchaseOrderDetail.TransferLink != null)
                            return goodsReceivedNoteDetail.TransferLink.PurchaseOrderDetail.TransferLink.PurchaseRequisitionDetail;
                    }
                }
                return null;
            }
        }

        [NonPersistent, VisibleInListView(false), VisibleInDetailView(false)]
        public GoodsReceivedNotes GoodsReceivedNote
        {
            get
            {
                // Null when the link has no goods received note detail.
                if (FromGoodsReceivedNoteDetail == null)
                    return null;
                return FromGoodsReceivedNoteDetail.GoodsReceivedNote;
            }
        }
    }
}
